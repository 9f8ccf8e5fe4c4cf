/*
 * Holds one OpenVPN service instance's port, management endpoint, status file path and flags,
 * filled once by the constructor.
 */
namespace Peldatro.OpenVpnManagement
{
	public class ServiceInstanceConfiguration : IServiceInstanceConfiguration
	{
		public int Port { get; }
		public string ManagementIP { get; }
		public int ManagementPort { get; }
		public bool ConnectionEventsSupported { get; }
        public string StatusFilePath { get; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// connectionEventsSupported defaults to false when omitted; IsDefault is the only property
        /// that can change afterwards.
        /// </summary>
        public ServiceInstanceConfiguration(int port, string managementIP, int managementPort, string statusFilePath, bool isDefault, bool connectionEventsSupported = false)
		{
			Port = port;
			ManagementIP = managementIP;
			ManagementPort = managementPort;
			ConnectionEventsSupported = connectionEventsSupported;
            StatusFilePath = statusFilePath;
            IsDefault = isDefault;
		}
	}
}
