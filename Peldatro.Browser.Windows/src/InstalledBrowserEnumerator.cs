/*
 * Finds the browsers registered under the StartMenuInternet registry keys of both the
 * local-machine and current-user hives. For each registered browser, the default value of its
 * subkey gives the name and the default value of shell\open\command gives the executable path.
 * Entries whose path does not exist are dropped. The public method merges both hives, removes
 * duplicates, sorts by name and wraps any failure in EnumerateBrowsersException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Win32;

namespace Peldatro.Browser.Windows {

	public class InstalledBrowserEnumerator {

		public IEnumerable<BrowserWrapper> Enumerate() {

			try {

				IEnumerable<BrowserWrapper> localMachineBrowsers = this.Enumerate(Registry.LocalMachine);
				IEnumerable<BrowserWrapper> currentUserBrowsers = this.Enumerate(Registry.CurrentUser);

				// ToList forces the lazy query to run here, so errors from the query surface
				// inside this try block.
				return localMachineBrowsers
					.Concat(currentUserBrowsers)
					.Distinct()
					.OrderBy(x => x.Name)
					.ToList();

			} catch (Exception ex) {
				throw new EnumerateBrowsersException(ex);
			}

		}

		private IEnumerable<BrowserWrapper> Enumerate(RegistryKey root) {

			List<BrowserWrapper> result = new List<BrowserWrapper>();

			// A null hive yields an empty list rather than an error.
			if (root == null) {
				return result;
			}

			// Both the WOW6432Node view and the native view are scanned, so one hive can add the
			// same browser twice.
			foreach (string parentKeyPath in new[] { @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet", @"SOFTWARE\Clients\StartMenuInternet" }) {

				using (RegistryKey startMenuInternetParentKey = root.OpenSubKey(parentKeyPath)) {

					if (startMenuInternetParentKey == null) {
						continue;
					}

					string[] subKeyNames = startMenuInternetParentKey.GetSubKeyNames();

					if (subKeyNames == null) {
						continue;
					}

					for (int i = 0; i < subKeyNames.Length; i++) {

						using (RegistryKey startMenuInternetChildKey = startMenuInternetParentKey.OpenSubKey(subKeyNames[i])) {

							if (startMenuInternetChildKey == null) {
								continue;
							}

							string name = (string) startMenuInternetChildKey.GetValue(null);

							string exePath = null;

							using (RegistryKey commandKey = startMenuInternetChildKey.OpenSubKey(@"shell\open\command")) {

								if (commandKey != null) {
									// Only quotes at the ends are trimmed, so a command like
									// "C:\b.exe" --flag keeps its arguments and then fails
									// File.Exists below.
									exePath = commandKey.GetValue(null)?.ToString().Trim('"');
								}

							}

							if (string.IsNullOrEmpty(exePath) || !File.Exists(exePath)) {
								continue;
							}

							// The registered name selects the subclass, so Internet Explorer gets
							// COM-capable opening.
							result.Add(name == InternetExplorerWrapper.InternetExplorerName ? new InternetExplorerWrapper(exePath) : new BrowserWrapper(name, exePath));

						}

					}

				}

			}

			return result;

		}

	}

}
