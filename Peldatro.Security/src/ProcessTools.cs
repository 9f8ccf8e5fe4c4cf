using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Peldatro.Security
{
    /// <summary>
    /// The Windows session calls of kiosk and shell mode: the task bar, Task Manager and log-off.
    /// Under Mono on Linux none of them has a counterpart (the desktop's panels belong to the window
    /// manager, there is no Task Manager policy, and the program is not the session's shell), so
    /// there they do nothing.
    /// </summary>
    public static class ProcessTools
    {
        private const uint EWX_LOGOFF = 0;
        private const string TaskBarClass = "Shell_TrayWnd";
        private const string SystemPoliciesKey = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
        private const string DisableTaskMgrValue = "DisableTaskMgr";
        private const string TaskManagerProcess = "taskmgr";

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static void HideTaskBar()
        {
            SetTaskBarWindowPos(SetWindowPosFlags.SWP_HIDEWINDOW);
        }

        public static void ShowTaskBar()
        {
            SetTaskBarWindowPos(SetWindowPosFlags.SWP_SHOWWINDOW);
        }

        private static void SetTaskBarWindowPos(SetWindowPosFlags show)
        {
            if (!IsWindows)
            {
                return;
            }
            IntPtr taskBar = FindWindow(TaskBarClass, null);
            if (taskBar != IntPtr.Zero)
            {
                SetWindowPos(taskBar, IntPtr.Zero, 0, 0, 0, 0, show | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOACTIVATE);
            }
        }

        /// <summary>
        /// Makes Task Manager unavailable to the user (the DisableTaskMgr policy of the current user).
        /// </summary>
        public static void HideTaskManager()
        {
            if (!IsWindows)
            {
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SystemPoliciesKey))
            {
                key.SetValue(DisableTaskMgrValue, 1, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Ends a running Task Manager and lifts the policy that HideTaskManager set.
        /// </summary>
        public static void KillTaskManager()
        {
            if (!IsWindows)
            {
                return;
            }
            foreach (Process process in Process.GetProcessesByName(TaskManagerProcess))
            {
                using (process)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // It has ended meanwhile.
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // An elevated Task Manager may not be ended from here.
                    }
                }
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SystemPoliciesKey, true))
            {
                key?.DeleteValue(DisableTaskMgrValue, false);
            }
        }

        /// <summary>
        /// Ends the Windows session (shell mode ends with the program).
        /// </summary>
        public static void LogOffWindows()
        {
            if (!IsWindows)
            {
                return;
            }
            ExitWindowsEx(EWX_LOGOFF, 0);
        }
    }
}
