/*
 * Carries the code of one joystick button as event data, set once by the constructor.
 */
using System;

namespace Peldatro.JoystickManagement
{
    public class JoystickButtonEventArgs : EventArgs
    {
        public JoystickPressButtons ButtonCode { get; protected set; }

        public JoystickButtonEventArgs(JoystickPressButtons buttonCode)
        {
            this.ButtonCode = buttonCode;
        }
    }
}
