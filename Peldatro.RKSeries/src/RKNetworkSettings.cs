/*
 * Holds a device's network configuration: which interfaces are supported, the interface priority,
 * and settings objects for Ethernet, WiFi, mobile and PPPoE. Ethernet is kept as a sequence of
 * RKEthernetSettings, of which only the first is returned through the interface getter. The copy
 * constructor clones each part, and Clone uses it, so a clone can be changed without touching the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;

namespace Peldatro.RKSeries
{
    public class NetworkSettings : INetworkSettings, ICloneable
    {
        /// <summary>
        /// Ethernet and PPPoE are reported as supported from construction; VPN and DDNS have no
        /// setter and change only through the copy constructor.
        /// </summary>
        public bool IsEthernetSupported { get; } = true;
        public bool IsWiFiSupported { get; set; }
        public bool IsLTESupported { get; set; }
        public bool IsVPNSupported { get; }
        public bool IsDDNSSupported { get; }
        public bool IsPPPoESupported { get; } = true;
        /// <summary>
        /// May be null; the copy constructor guards the array with a null check.
        /// </summary>
        public ConnectionMethods[] DeviceNetworkInterfacePriority { get; set; }

        private IEnumerable<RKEthernetSettings> ethernetSettings;
        public IEnumerable<RKEthernetSettings> EthernetSettings
        {
            get { return ethernetSettings; }
            set { ethernetSettings = value; }
        }

        private WiFiSettings wifiSettings;
        public WiFiSettings WifiSettings { get { return wifiSettings; } }

        private MobileSettings mobileSettings;
        public MobileSettings MobileSettings { get { return mobileSettings; } }

        private PPPoESettings pppoeSettings;
        public PPPoESettings PppoeSettings { get { return pppoeSettings; } }

        public NetworkSettings()
        {
            // Starts with one default entry so GetEthernetSettings returns an object rather than
            // null.
            ethernetSettings = new RKEthernetSettings[] { new RKEthernetSettings() };
            wifiSettings = new WiFiSettings();
            mobileSettings = new MobileSettings();
            pppoeSettings = new PPPoESettings();
        }

        public NetworkSettings(NetworkSettings other)
        {
            //поддерживаемые интерфейсы
            IsEthernetSupported = other.IsEthernetSupported;
            IsWiFiSupported = other.IsWiFiSupported;
            IsLTESupported = other.IsLTESupported;
            IsVPNSupported = other.IsVPNSupported;
            IsDDNSSupported = other.IsDDNSSupported;
            IsPPPoESupported = other.IsPPPoESupported;
            // Cloning the array is enough here because its elements are enum values.
            DeviceNetworkInterfacePriority = (ConnectionMethods[])other.DeviceNetworkInterfacePriority?.Clone();

            //настройки Ethernet
            List<RKEthernetSettings> ethList = new List<RKEthernetSettings>();
            // The source must have non-null Ethernet settings; a null assigned through the
            // EthernetSettings setter throws NullReferenceException here.
            foreach (var origEth in other.ethernetSettings)
            {
                ethList.Add((RKEthernetSettings)origEth.Clone());
            }
            // The copy always holds a List, even when the source held an array.
            ethernetSettings = ethList;

            //настройки WiFi
            wifiSettings = (WiFiSettings)other.wifiSettings.Clone();

            //настройки мобильного интернета
            mobileSettings = (MobileSettings)other.mobileSettings.Clone();

            //настройки PPPoE
            pppoeSettings = (PPPoESettings)other.pppoeSettings.Clone();
        }

        public IEthernetSettings GetEthernetSettings()
        {
            // Returns the first entry, or null when the sequence is empty.
            return ethernetSettings.FirstOrDefault();
        }

        public void SetEthernetSettings(IEthernetSettings value)
        {
            throw new System.NotImplementedException();
        }

        public IWiFiSettings GetWiFiSettings()
        {
            // Returns the stored object itself, so changes made through it change these settings.
            return wifiSettings;
        }

        public void SetWiFiSettings(IWiFiSettings value)
        {
            throw new System.NotImplementedException();
        }

        public IPPPoESettings GetPPPoESettings()
        {
            return pppoeSettings;
        }

        public void SetPPPoESettings(IPPPoESettings value)
        {
            throw new System.NotImplementedException();
        }

        public IVPNSettings GetVPNSettings()
        {
            throw new System.NotImplementedException();
        }

        public void SetVPNSettings(IVPNSettings value)
        {
            throw new System.NotImplementedException();
        }

        public IMobileSettings GetLTESettings()
        {
            throw new System.NotImplementedException();
        }

        public void SetLTESettings(IMobileSettings value)
        {
            throw new System.NotImplementedException();
        }

        public IDDNSSettings GetDDNSSettings()
        {
            throw new System.NotImplementedException();
        }

        public void SetDDNSSettings(IDDNSSettings value)
        {
            throw new System.NotImplementedException();
        }

        public object Clone()
        {
            // Copies through the copy constructor.
            return new NetworkSettings(this);
        }
    }

    /// <summary>
    /// Adds name and availability flags to the base Ethernet settings; the copy constructor casts
    /// the result of Clone back to this type.
    /// </summary>
    public class RKEthernetSettings:EthernetSettings
    {
        public string Name { get; set; }
        public bool GatewayAvailable { get; set; }
        public bool DNS1Available { get; set; }
        public bool DNS2Available { get; set; }
    }
}
