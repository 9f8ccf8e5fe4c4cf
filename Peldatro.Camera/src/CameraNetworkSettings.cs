/*
 * Holds a camera's identity and network configuration (addressing, ports, multicast, DDNS, plus
 * optional Wi-Fi and Ethernet sections) as a serializable value object. Clone builds a fresh
 * instance and fills it through CopyTo, so a derived class that overrides CopyTo also changes what
 * Clone produces. Every field is copied, and the mutable parts are cloned rather than shared, so a
 * copy can be edited without touching the source.
 */
using System;
using VideoSource;
using Peldatro.Camera.NetworkSettings;

namespace Peldatro.Camera
{
    [Serializable]
    public class CameraNetworkSettings : ICloneable
    {
        public string CameraModel = "";
        public string CameraName = "";
        public VideoSource.CamType CameraSeries;
        /// <summary>
        /// Starts as six zero bytes; CopyTo gives the target its own copy of this array instead of
        /// sharing it.
        /// </summary>
        public byte[] MACAddress = new byte[0x6];
        public VideoSource.ConString conString = new ConString();
        public string Mask = "";
        public string Gateway = "";
        public string DNS = "";
        public string MulticastIP = "";
        public ushort Port;
        public ushort WebPort;
        public ushort MulticastPort;
        public string DDNSProvider = "";
        public string DDNSDomain = "";
        public string DDNSRegName = "";
        public string DDNSPassword = "";
        public bool DDNSEnabled;
        public ushort DDNSServerPort;
        public bool infoFilled;
        public bool networkFilled;

        public IWiFiSettings WifiSettings { get; set; }
        public IEthernetSettings EthernetSettings { get; set; }

        public virtual Object Clone()
        {
            CameraNetworkSettings result = new CameraNetworkSettings();
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// Writes each field of this object onto copy, cloning the connection string and the MAC
        /// array so the two objects hold no shared mutable state; strings are shared, which is
        /// harmless because they are immutable.
        /// </summary>
        public virtual void CopyTo(CameraNetworkSettings copy)
        {
            copy.CameraModel = this.CameraModel;
            copy.CameraName = this.CameraName;
            copy.CameraSeries = this.CameraSeries;
            copy.conString = (VideoSource.ConString)this.conString.Clone();
            copy.DDNSDomain = this.DDNSDomain;
            copy.DDNSEnabled = this.DDNSEnabled;
            copy.DDNSPassword = this.DDNSPassword;
            copy.DDNSProvider = this.DDNSProvider;
            copy.DDNSRegName = this.DDNSRegName;
            copy.DDNSServerPort = this.DDNSServerPort;
            copy.DNS = this.DNS;
            copy.Gateway = this.Gateway;
            copy.infoFilled = this.infoFilled;
            copy.MACAddress = (Byte[])this.MACAddress.Clone();
            copy.Mask = this.Mask;
            copy.MulticastIP = this.MulticastIP;
            copy.MulticastPort = this.MulticastPort;
            copy.networkFilled = this.networkFilled;
            copy.Port = this.Port;
            copy.WebPort = this.WebPort;

            // When this object's Ethernet or Wi-Fi section is null, the target's existing section
            // is left untouched rather than cleared; on a fresh object from Clone it simply stays
            // null.
            if (EthernetSettings != null)
                copy.EthernetSettings = (IEthernetSettings)this.EthernetSettings.Clone();
            if (WifiSettings != null)
                copy.WifiSettings = (IWiFiSettings)this.WifiSettings.Clone();
        }
    }
}
