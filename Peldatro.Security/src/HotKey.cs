using System.Windows.Forms;

namespace Peldatro.Security
{
    /// <summary>
    /// A key combination: the modifier keys (Control, Shift, Alt) held, the key pressed, and whether
    /// a Windows key is held as well.
    /// </summary>
    public class HotKey
    {
        public HotKey(Keys modifier, Keys pressed, bool winPressed)
        {
            Modifier = modifier;
            Pressed = pressed;
            WinPressed = winPressed;
        }

        public Keys Modifier { get; }
        public Keys Pressed { get; }
        public bool WinPressed { get; }

        public bool Matches(Keys modifier, Keys pressed, bool winPressed)
        {
            return Modifier == modifier && Pressed == pressed && WinPressed == winPressed;
        }
    }
}
