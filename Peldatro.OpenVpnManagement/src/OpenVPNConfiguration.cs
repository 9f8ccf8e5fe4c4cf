/*
 * Loads the OpenVPN connection settings from the application configuration section into an
 * immutable-looking object and builds the list of service instance configurations. The static
 * factory reads the section, requires HostIP and calls the virtual fill method, which copies
 * scalar settings and then adds one entry per configured instance. When no instances are listed, a
 * single instance with port 0 is synthesized, and its status file path is chosen from the config
 * value, the registry-derived path or two fixed install paths, in that order. The registry helper
 * finds the OpenVPN install directory and reads the status directive from server.ovpn.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using Microsoft.Win32;

namespace Peldatro.OpenVpnManagement
{
	public class OpenVPNConfiguration : IOpenVPNConfiguration
	{
        /// <summary>
        /// Last-resort status file locations, tried in this order after the config value and the
        /// registry path both fail.
        /// </summary>
        private const string OPEN_VPN_PATH_DEFAULT1 = @"C:\Program Files\OpenVPN\log\openvpn-status.log";
        private const string OPEN_VPN_PATH_DEFAULT2 = @"C:\Program Files (x86)\OpenVPN\log\openvpn-status.log";

		/// <summary>
		/// Filled only by FillFromConfigurationSection and exposed read-only through
		/// ServiceInstancesConfiguration at the end of the class.
		/// </summary>
		private readonly List<IServiceInstanceConfiguration> serviceInstancesConfiguration = new List<IServiceInstanceConfiguration>();

        public string HostIP { get; private set; }
        public string VpnHostIP { get; private set; }
        public int Tcpport { get; private set; }
		public int MillisecondsTimeout { get; private set; }
		public bool Installed = true;
		/// <summary>
		/// Set only when no service instances are configured; otherwise it stays empty and each
		/// instance carries its own status file path.
		/// </summary>
		public string StatusFilePath = "";
		public bool AlwaysFromFile { get; set; }
		public int ClientsMaxCount { get; private set; }
		public int PlannedClientTimeLimit { get; private set; }
		public int MinimumClientFixationInterval { get; private set; }

		/// <summary>
		/// Returns null on ThreadAbortException; a missing section rethrows
		/// ConfigurationSectionLoadException as is, and any other exception, including the
		/// ConfigurationParamMissingException thrown for a blank HostIP, is wrapped in a new
		/// ConfigurationSectionLoadException.
		/// </summary>
		public static OpenVPNConfiguration GetOpenVPNConnectionConfiguration()
		{
			string configurationSectionName = "OpenVPNConnectionConfiguration";

			try
			{
				OpenVPNConfigurationSection configurationSection =
					ConfigurationManager.GetSection(configurationSectionName) as OpenVPNConfigurationSection;

				if (configurationSection != null)
				{
					if (string.IsNullOrWhiteSpace(configurationSection.HostIP))
					{
						throw new ConfigurationParamMissingException(configurationSectionName, "HostIP");
					}

					OpenVPNConfiguration result = new OpenVPNConfiguration();
					// The static logger is passed in so that overrides of the virtual fill method
					// can log through it.
					result.FillFromConfigurationSection(configurationSection, log);
					return result;
				}

				throw new ConfigurationSectionLoadException(configurationSectionName);
			}
			catch (ThreadAbortException)
			{
				// Application shutting down;
				// exception left unlogged
				return null;
			}
			catch (ConfigurationSectionLoadException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ConfigurationSectionLoadException(configurationSectionName, ex);
			}
		}

        static private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Scalar settings are copied before the instance list is built because the synthesized
        /// instance and the ManagementIP fallback both read HostIP and Tcpport.
        /// </summary>
        protected virtual void FillFromConfigurationSection(OpenVPNConfigurationSection configurationSection, ILog log)
		{
            Tcpport = configurationSection.Tcpport;
            HostIP = configurationSection.HostIP;
            Installed = configurationSection.Installed;
			MillisecondsTimeout = configurationSection.MillisecondsTimeout;
			AlwaysFromFile = configurationSection.AlwaysFromFile;
			ClientsMaxCount = configurationSection.ClientsMaxCount;
			PlannedClientTimeLimit = configurationSection.PlannedClientTimeLimit;
			MinimumClientFixationInterval = configurationSection.MinimumClientFixationInterval;
            VpnHostIP = configurationSection.VpnHostIP;
            
			// заполнение сочетаний ip/port
			if (configurationSection?.ServiceInstances.Count == 0)
			{
				// если нет конфигурационной секции c описанием сочтаний ip/port
				// считаем, что есть только один экземпляр служния default
				if (!string.IsNullOrEmpty(configurationSection.StatusFilePath) && File.Exists(configurationSection.StatusFilePath))
				{
					// из конфиг-файла
					StatusFilePath = configurationSection.StatusFilePath;

					if (log.IsInfoEnabled)
					{
                        log.InfoFormat(LogMessages.Log_StatusFilePathConfiguration, StatusFilePath);
                    }
				}
				else
				{
                    // из реестра
                    string statusFilePathFromRegistry = OpenVPNConfiguration.GetStatusFilePathFromRegistry();
					// When none of the paths exists, StatusFilePath stays empty but the default
					// instance is still added below with that empty path.
					if (!string.IsNullOrWhiteSpace(statusFilePathFromRegistry) && File.Exists(statusFilePathFromRegistry))
					{
						StatusFilePath = statusFilePathFromRegistry;
						log.InfoFormat(LogMessages.Log_StatusFilePathRegistry, StatusFilePath);
					} 
                    else if(File.Exists(OPEN_VPN_PATH_DEFAULT1))
                    {
                        StatusFilePath = OPEN_VPN_PATH_DEFAULT1;
                        log.InfoFormat(LogMessages.Log_StatusFilePathDefault, StatusFilePath);
                    } 
                    else if(File.Exists(OPEN_VPN_PATH_DEFAULT2))
                    {
                        StatusFilePath = OPEN_VPN_PATH_DEFAULT2;
                        log.InfoFormat(LogMessages.Log_StatusFilePathDefault, StatusFilePath);
                    }
                    else
					{
						log.Warn(LogMessages.Log_StatusFilePathMissing);
					}
				}

                // The synthesized instance uses port 0, HostIP and Tcpport, is not marked default
                // and leaves connection events unsupported through the optional parameter.
                serviceInstancesConfiguration.Add(new ServiceInstanceConfiguration(0, HostIP, Tcpport, StatusFilePath, false));
			}

			// When the collection is empty this loop adds nothing, so the list holds only the
			// synthesized instance; otherwise only the configured elements are added.
			foreach (OpenVPNInstanceSectionElement instanceSectionElement in configurationSection.ServiceInstances)
			{
				serviceInstancesConfiguration.Add(new ServiceInstanceConfiguration(
					instanceSectionElement.Port,
					!string.IsNullOrWhiteSpace(instanceSectionElement.ManagementIP) ? instanceSectionElement.ManagementIP : HostIP,
					instanceSectionElement.ManagementPort,
					instanceSectionElement.StatusFilePath,
					instanceSectionElement.IsDefault,
					instanceSectionElement.ConnectionEventsSupported));
			}
		}

		/// <summary>
		/// Returns an empty string when the install directory cannot be found; registry errors are
		/// swallowed so a missing or unreadable key just leads to the file fallbacks.
		/// </summary>
		private static string GetStatusFilePathFromRegistry()
		{
			string status_filepath = "";
			string openvpn_path = null;

			try
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
				using (RegistryKey path = baseKey.OpenSubKey("SOFTWARE"))
				{
					if (path.GetSubKeyNames().Contains("OpenVPN"))
					{
						using (RegistryKey openvpnKey = path.OpenSubKey("OpenVPN"))
						{
							openvpn_path = (string) openvpnKey.GetValue("");
						}
					}
					else if (path.GetSubKeyNames().Contains("Wow6432Node"))
					{
						using (RegistryKey wow6432node = path.OpenSubKey("Wow6432Node"))
						{
							if (wow6432node.GetSubKeyNames().Contains("OpenVPN"))
							{
								using (RegistryKey openvpnKey = wow6432node.OpenSubKey("OpenVPN"))
								{
									openvpn_path = (string) openvpnKey.GetValue("");
								}
							}
						}
					}
				}
			}
			catch
			{
				// ignored
			}

			if (!string.IsNullOrEmpty(openvpn_path))
			{
				DirectoryInfo di = new DirectoryInfo(openvpn_path);
				if (di.Exists)
				{
					string root_path = di.FullName;
					di = new DirectoryInfo(Path.Combine(root_path, "config"));
					if (di.Exists)
					{
						FileInfo fi = new FileInfo(Path.Combine(di.FullName, "server.ovpn"));
						if (fi.Exists)
						{
							string[] line_arr = File.ReadAllLines(fi.FullName, Encoding.Default);
							// Captures the quoted text after status; for the line status
							// "logs\\s.log" group 1 is logs\\s.log, which the replace below turns
							// into logs\s.log, and only the first matching line is used.
							Regex regStatus = new Regex(@"^[ ]*status[ ]*\""([^""]*)\""[.]*");
							foreach (string line in line_arr)
							{
								Match match = regStatus.Match(line);
								if (match.Groups.Count == 2 && match.Groups[1].Success)
								{
									status_filepath = match.Groups[1].Value.Replace(@"\\", @"\");
									break;
								}
							}
						}
					}

					// Applied whenever the install directory exists but no status line was found,
					// even when config or server.ovpn is missing, so the returned path may not
					// exist.
					if (string.IsNullOrEmpty(status_filepath))
					{
						status_filepath = Path.Combine(root_path, "log", "openvpn-status.log");
					}
				}
			}

			return status_filepath;
		}

        public IEnumerable<IServiceInstanceConfiguration> ServiceInstancesConfiguration => this.serviceInstancesConfiguration;
    }
}
