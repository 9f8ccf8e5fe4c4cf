/*
 * Holds a device's network configuration as five settings objects and fixed capability flags. The
 * constructor creates every settings object once, and the read-only properties hand out those same
 * instances, so callers change them in place. Ethernet, Wi-Fi, VPN and PPPoE are reported as
 * supported, while LTE and DDNS are left at false.
 */
using System;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.SMSeries
{
    public class NetworkSettings : INetworkSettings
    {
        /// <summary>
        /// Readonly and assigned only in the constructor, so each property returns the same object
        /// for the life of this instance and never returns null.
        /// </summary>
        private readonly EthernetSettings ethernetSettings;
        private readonly WiFiSettings wifiSettings;
        private readonly VPNSettings vpnSettings;
        /// <summary>
        /// Ethernet and Wi-Fi each get their own PPPoE instance, so editing one interface's PPPoE
        /// values leaves the other's untouched.
        /// </summary>
        private readonly PPPoESettings ethernetPppoeSettings;
        private readonly PPPoESettings wifiPppoeSettings;

        public bool IsEthernetSupported { get; } = true;
        public bool IsWiFiSupported { get; } = true;
        public bool IsVPNSupported { get; } = true;
        /// <summary>
        /// There is no initializer, so this stays false, and so does IsDDNSSupported below.
        /// </summary>
        public bool IsLTESupported { get; }
        public bool IsPPPoESupported { get; } = true;
        public bool IsDDNSSupported { get; }

        /// <summary>
        /// The constructor does not set this, so it is null until a caller assigns an array.
        /// </summary>
        public ConnectionMethods[] DeviceNetworkInterfacePriority { get; set; }

        public EthernetSettings EthernetSettings { get { return ethernetSettings; } }
        public WiFiSettings WifiSettings { get { return wifiSettings; } }
        public VPNSettings VpnSettings { get { return vpnSettings; } }
        public PPPoESettings EthernetPppoeSettings { get { return ethernetPppoeSettings; } }
        public PPPoESettings WifiPppoeSettings { get { return wifiPppoeSettings; } }

        #region Constructors
        /// <summary>
        /// All five settings objects are created here, which is what lets the getter properties
        /// skip null checks.
        /// </summary>
        public NetworkSettings()
        {
            ethernetSettings = new EthernetSettings();
            wifiSettings = new WiFiSettings();
            vpnSettings = new VPNSettings();
            ethernetPppoeSettings = new PPPoESettings();
            wifiPppoeSettings = new PPPoESettings();
        }
        #endregion Constructors

        #region Methods

        public IEthernetSettings GetEthernetSettings()
        {
            throw new NotImplementedException();
        }

        public void SetEthernetSettings(IEthernetSettings value)
        {
            throw new NotImplementedException();
        }

        public IWiFiSettings GetWiFiSettings()
        {
            throw new NotImplementedException();
        }

        public void SetWiFiSettings(IWiFiSettings value)
        {
            throw new NotImplementedException();
        }

        public IVPNSettings GetVPNSettings()
        {
            throw new NotImplementedException();
        }

        public void SetVPNSettings(IVPNSettings value)
        {
            throw new NotImplementedException();
        }

        public IPPPoESettings GetPPPoESettings()
        {
            throw new NotImplementedException();
        }

        public void SetPPPoESettings(IPPPoESettings value)
        {
            throw new NotImplementedException();
        }

        public IMobileSettings GetLTESettings()
        {
            throw new NotImplementedException();
        }

        public void SetLTESettings(IMobileSettings value)
        {
            throw new NotImplementedException();
        }

        public IDDNSSettings GetDDNSSettings()
        {
            throw new NotImplementedException();
        }

        public void SetDDNSSettings(IDDNSSettings value)
        {
            throw new NotImplementedException();
        }
        #endregion Methods
    }
}
