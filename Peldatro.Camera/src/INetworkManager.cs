using Peldatro.Camera.NetworkSettings;

namespace Peldatro.Camera
{
    /// <summary>
    ///     Управляет настройками сетевого устройства
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Управляет настройками Ethernet
        /// </summary>
        IEthernetSettingsManager EthernetSettings { get; }

        /// <summary>
        /// Управляет настройками MAC адреса
        /// </summary>
        IMacSettingsManager MacSettings { get; }

        /// <summary>
        /// Управляет настройками RTSP
        /// </summary>
        IRtspSettingsManager RtspSettings { get; }

        /// <summary>
        /// Управляет настройками WiFi
        /// </summary>
        IWiFiSettingsManager WiFiSettings { get; }
    }
}
