/*
 * Entry point for a camera's network configuration: one support flag and one getter and setter
 * pair for each network kind, namely Ethernet, Wi-Fi, LTE, VPN, DDNS and PPPoE.
 */
namespace Peldatro.Camera.NetworkSettings
{
    public interface INetworkSettings
    {
        /// <summary>
        /// Nothing in the contract ties a flag to its getter and setter; callers pair them by name.
        /// </summary>
        bool IsEthernetSupported { get; }
        bool IsWiFiSupported { get; }
        bool IsLTESupported { get; }
        bool IsVPNSupported { get; }
        bool IsDDNSSupported { get; }
        bool IsPPPoESupported { get; }

        /// <summary>
        /// The settings types are ICloneable, so a caller can clone what a getter returns, edit the
        /// copy and pass it to the setter.
        /// </summary>
        IEthernetSettings GetEthernetSettings();
        void SetEthernetSettings(IEthernetSettings value);
        IWiFiSettings GetWiFiSettings();
        void SetWiFiSettings(IWiFiSettings value);
        /// <summary>
        /// LTE uses the general IMobileSettings type.
        /// </summary>
        IMobileSettings GetLTESettings();
        void SetLTESettings(IMobileSettings value);
        IVPNSettings GetVPNSettings();
        void SetVPNSettings(IVPNSettings value);
        IDDNSSettings GetDDNSSettings();
        void SetDDNSSettings(IDDNSSettings value);
        IPPPoESettings GetPPPoESettings();
        void SetPPPoESettings(IPPPoESettings value);

    }
}
