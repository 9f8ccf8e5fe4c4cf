using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Возможности подсистемы сети.
    /// </summary>
    [Serializable]
    public sealed class NetworkCapabilities : INetworkCapabilities
    {
        /// <summary>
        /// /// <see cref="INetworkCapabilities.EthernetSettingsSupported"/>
        /// </summary>
        public bool EthernetSettingsSupported { get; set; }

        /// <summary>
        /// /// <see cref="INetworkCapabilities.RtspSettingsSupported"/>
        /// </summary>
        public bool RtspSettingsSupported { get; set; }

        /// <summary>
        /// /// <see cref="INetworkCapabilities.WiFiSettingsSupported"/>
        /// </summary>
        public bool WiFiSettingsSupported { get; set; }
    }
}
