/*
 * Wireless interface settings: inherited address fields plus enable and presence flags, network
 * name, key and encryption choices.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface IWiFiSettings : INetworkInterfaceInfo, ICloneable
    {
        bool Enabled { get; set; }
        bool Exists { get; set; } 

        string SSID { get; set; }
        string Password { get; set; }
        EncryptionTypeWiFi EncryptionType { get; set; }
        EncryptionModeWiFi EncryptionMode { get; set; }


        /// <summary>
        /// Null leaves DHCP or the channel unset.
        /// </summary>
        bool? DHCPOn { get; set; }
        int? Channel { get; set; }

    }
}
