/*
 * Declares P/Invoke signatures for two user32.dll calls that show a window and bring it to the
 * foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.Browser.Windows {

	internal static class WinApi {

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

	}

}
