/*
 * Keeps one settings object per network interface in public properties and exposes each through an
 * INetworkSettings Get/Set pair. Each accessor throws NotSupportedException unless the matching
 * Is...Supported flag is true. Flags and stored settings are independent of each other, so whoever
 * fills this object has to turn a flag on before calling its Set method. The public properties
 * themselves can be read or written directly with no flag check.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
  public class NetworkSettingsOldScheme : INetworkSettings
  {
    /// <summary>
    /// All flags start false, so each Get and Set throws until its flag is turned on.
    /// </summary>
    public bool IsEthernetSupported { get; set; }

    public bool IsWiFiSupported { get; set; }

    public bool IsLTESupported { get; set; }

    public bool IsVPNSupported { get; set; }

    public bool IsDDNSSupported { get; set; }

    public bool IsPPPoESupported { get; set; }


    /// <summary>
    /// These properties hold the references passed in; the Set methods keep the caller's object,
    /// not a copy of it.
    /// </summary>
    public IEthernetSettings EthernetSettings { get; set; }

    public IWiFiSettings WiFiSettings { get; set; }

    public IMobileSettings LTESettings { get; set; }

    public IVPNSettings VPNSettings { get; set; }

    public IDDNSSettings DDNSSettings { get; set; }

    public IPPPoESettings PPPoESettings { get; set; }

    

    public IEthernetSettings GetEthernetSettings()
    {
      if (!IsEthernetSupported)
        throw new NotSupportedException();
      // Returns null when the flag is on but no settings object was ever assigned.
      return EthernetSettings;
    }

    public void SetEthernetSettings(IEthernetSettings value)
    {
      if (!IsEthernetSupported)
        throw new NotSupportedException();
      // Turning a flag off later leaves the stored object in place; only the accessors stop
      // working.
      EthernetSettings = value;
    }

    public IWiFiSettings GetWiFiSettings()
    {
      if (!IsWiFiSupported)
        throw new NotSupportedException();
      return WiFiSettings;
    }

    public void SetWiFiSettings(IWiFiSettings value)
    {
      if (!IsWiFiSupported)
        throw new NotSupportedException();
      WiFiSettings = value;
    }

    public IMobileSettings GetLTESettings()
    {
      if (!IsLTESupported)
        throw new NotSupportedException();
      return LTESettings;
    }

    public void SetLTESettings(IMobileSettings value)
    {
      if (!IsLTESupported)
        throw new NotSupportedException();
      LTESettings = value;
    }

    public IVPNSettings GetVPNSettings()
    {
      if (!IsVPNSupported)
        throw new NotSupportedException();
      return VPNSettings;
    }

    public void SetVPNSettings(IVPNSettings value)
    {
      if (!IsVPNSupported)
        throw new NotSupportedException();
      VPNSettings = value;
    }

    public IDDNSSettings GetDDNSSettings()
    {
      if (!IsDDNSSupported)
        throw new NotSupportedException();
      return DDNSSettings;
    }

    public void SetDDNSSettings(IDDNSSettings value)
    {
      if (!IsDDNSSupported)
        throw new NotSupportedException();
      DDNSSettings = value;
    }

    public IPPPoESettings GetPPPoESettings()
    {
      if (!IsPPPoESupported)
        throw new NotSupportedException();
      return PPPoESettings;
    }

    public void SetPPPoESettings(IPPPoESettings value)
    {
      if (!IsPPPoESupported)
        throw new NotSupportedException();
      PPPoESettings = value;
    }
  }
}
