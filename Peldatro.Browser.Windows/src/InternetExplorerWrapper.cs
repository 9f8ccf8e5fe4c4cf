/*
 * Opens URLs in Internet Explorer, either through the base BrowserWrapper launch or through COM
 * automation via SHDocVw. Instance locates Internet Explorer lazily, under a lock, by enumerating
 * installed browsers and matching on the name. It caches the result even when it is null, so the
 * enumeration runs at most once. With UseCom set, a URL goes either to a new automation window or
 * to an existing window, in a new tab. An existing window is chosen when its handle equals the
 * main window of a running iexplore process. A new window fills the primary screen's working area.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using SHDocVw;

namespace Peldatro.Browser.Windows {
	public class InternetExplorerWrapper : BrowserWrapper {

		public const string InternetExplorerName = "Internet Explorer";

		public const string InternetExplorerProcessName = "iexplore";

		private const int ShowWindowRestore = 9;

		private static BrowserWrapper instance = null;

		private static bool instanceInitialized = false;

		private static readonly object instanceLock = new object();

		public static BrowserWrapper Instance {
			get {

				lock (InternetExplorerWrapper.instanceLock) {

					// The separate flag lets a null result count as initialized, so a missing
					// browser is not searched for on every call.
					if (!InternetExplorerWrapper.instanceInitialized) {
						InternetExplorerWrapper.instance = new InstalledBrowserEnumerator().Enumerate().FirstOrDefault(x => InternetExplorerWrapper.CheckIsInternetExplorer(x));
						InternetExplorerWrapper.instanceInitialized = true;
					}

					return InternetExplorerWrapper.instance;

				}

			}
		}

		public bool UseCom {
			get;
			set;
		}

		public bool UseExistingWindowViaCom {
			get;
			set;
		}

		public InternetExplorerWrapper(string exePath) : base(InternetExplorerWrapper.InternetExplorerName, exePath) {

		}

		public static bool CheckIsInternetExplorer(BrowserWrapper browser) {
			// Both sides are lowercased, so "INTERNET EXPLORER" matches too.
			return browser.Name.ToLower() == InternetExplorerWrapper.InternetExplorerName.ToLower();
		}

		protected override void DoOpenUrl(string url) {

			// UseExistingWindowViaCom only matters when UseCom is true.
			if (this.UseCom) {

				if (this.UseExistingWindowViaCom) {
					this.OpenInExistingOrNewWindow(url);
				} else {
					this.OpenInNewWindow(url);
				}


			} else {
				base.DoOpenUrl(url);
			}

		}

		private void OpenInExistingOrNewWindow(string url) {

			object navigateFlags = 0;

			InternetExplorer ie = null;

			// The process list is read once and compared against every shell window below.
			Process[] processes = Process.GetProcessesByName(InternetExplorerProcessName);

			foreach (InternetExplorer currentBrowser in new ShellWindows()) {
				foreach (Process process in processes) {

					// Any exception from reading a process's window handle is swallowed and only
					// that pairing is skipped.
					try {
						if (process.MainWindowHandle == new IntPtr(currentBrowser.HWND)) {

							navigateFlags = 0x00000800; //open in a new tab

							ie = currentBrowser;

							break;

						}
					} catch { }

				}

				// This leaves the outer loop once the inner loop found a match.
				if (ie != null) {
					break;
				}
			}

			// With no matching window, navigateFlags stays 0, so the URL opens in this fresh
			// window rather than a tab.
			if (ie == null) {

				ie = new InternetExplorerClass();

				Rectangle appSize = Screen.PrimaryScreen.WorkingArea;

				ie.Left = appSize.Left;
				ie.Top = appSize.Top;
				ie.Width = appSize.Width;
				ie.Height = appSize.Height;

				ie.Visible = true;

			}

			if (ie != null) {

				IntPtr ieHandle = new IntPtr(ie.HWND);

				// The window is restored before it is focused, so a minimized window comes back
				// into view.
				WinApi.ShowWindow(ieHandle, InternetExplorerWrapper.ShowWindowRestore);
				WinApi.SetForegroundWindow(ieHandle);

				ie.Navigate(url, ref navigateFlags, Type.Missing, Type.Missing, Type.Missing);

			}

		}

		private void OpenInNewWindow(string url) {

			object navigateFlags = 0;

			Rectangle appSize = Screen.PrimaryScreen.WorkingArea;
			InternetExplorer ie = new InternetExplorerClass();

			// The handle is read right after creation and used below to bring the new window to
			// the front.
			IntPtr ieHandle = new IntPtr(ie.HWND);

			ie.Left = appSize.Left;
			ie.Top = appSize.Top;
			ie.Width = appSize.Width;
			ie.Height = appSize.Height;

			ie.Visible = true;

			WinApi.SetForegroundWindow(ieHandle);

			ie.Navigate(url, ref navigateFlags, Type.Missing, Type.Missing, Type.Missing);

		}

	}

}
