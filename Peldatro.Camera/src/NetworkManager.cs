/*
 * Groups the Ethernet, RTSP and Wi-Fi settings managers in settable properties, each null until
 * assigned.
 */
namespace Peldatro.Camera
{
    public class NetworkManager : INetworkManager
    {
        public IEthernetSettingsManager EthernetSettings { get; set; }

        public IRtspSettingsManager RtspSettings { get; set; }

        public IWiFiSettingsManager WiFiSettings { get; set; }
    }
}
