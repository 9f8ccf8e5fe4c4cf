namespace Peldatro.OpenVpnManagement
{
    /// <summary>
    /// Only IsDefault can change after construction. A different port, management endpoint or
    /// status file needs a new instance.
    /// </summary>
    public class ServiceInstance
    {
        /// <summary>
        /// Порт, к которому могут подлючаться клиенты для установки VPN-соединения
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// IP-адрес, куда slave может посылать команды OpenVPN-серверу (выдавать команды из Management console).
        /// </summary>
        public string ManagementIP { get; private set; }

        /// <summary>
        /// Порт, куда slave может посылать команды OpenVPN-серверу (выдавать команды из Management console).
        /// </summary>
        public int ManagementPort { get; private set; }

        /// <summary>
        /// Путь к файлу, где OpenVPN записывает стастистику сервера
        /// </summary>
        public string StatusFilePath { get; private set; }

        /// <summary>
        /// Является ли данный сервер дефолтовым. Дефолтовый сервер аллоцируется и используется
        /// при запросах клиентов без указания диапазонов ip-адресов
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Arguments are stored exactly as given. Null strings and any int, including zero or
        /// negative ports, are accepted here.
        /// </summary>
        public ServiceInstance(int port, string managementIP, int managementPort, string statusFilePath, 
            bool isDefault)
        {
            Port = port;
            ManagementIP = managementIP;
            ManagementPort = managementPort;
            StatusFilePath = statusFilePath;
            IsDefault = isDefault;
        }
    }
}
