/*
 * Changes a WPF window's native state through its Win32 handle: it can clear the minimize and
 * maximize style bits, or make a WinForms form the window's owner.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace VisualComponents.WPF
{
    public static class WindowExtensions
    {
        private const int GWL_STYLE = -16;

        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private extern static int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private extern static int SetWindowLong(IntPtr hwnd, int index, int value);

        public static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);

            // ANDing with the complements clears just those two bits and keeps the rest, e.g. a
            // style of 0x30000 becomes 0.
            _ = SetWindowLong(hwnd, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
        public static void SetWindowOwner(this Window window, Form owner)
        {
            // Setting Owner ties the window to the form's handle, and the helper object is not
            // kept.
            WindowInteropHelper hp = new WindowInteropHelper(window)
            {
                Owner = owner.Handle
            };
        }
    }
}
