/*
 * Delegate signatures for movement and button notifications, plus enums naming movement
 * directions, zoom and focus changes, and button numbers.
 */
namespace Peldatro.JoystickManagement
{
    public delegate void JoystickMoveEventHandler(int offsetx, int offsety);
    public delegate void JoystickButtonEventHandler(object sender, JoystickButtonEventArgs e);

    public enum JoystickMovingState
    {
        None = 0,
        Up,
        Down,
        Left,
        Right
    }

    public enum JoystickZoomFocusState
    {
        /// <summary>
        /// Not changing. Zoom or focus, plus or minus, follow the button pressed.
        /// </summary>
        None = 0,
        ZoomPlus,
        ZoomMinus,
        FocusPlus,
        FocusMinus
    }

    public enum JoystickPressButtons
    {
        /// <summary>
        /// None is -1 and Btn1 is 0, so each value matches a zero-based index into
        /// Joystick.Buttons, and -1 equals the value JoystickSettings gives to presets without a
        /// button.
        /// </summary>
        None = -1,
        Btn1 = 0,
        Btn2,
        Btn3,
        Btn4,
        Btn5,
        Btn6,
        Btn7,
        Btn8,
        Btn9,
        Btn10
    }
}
