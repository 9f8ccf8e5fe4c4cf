/*
 * Stands for a device with no configurable network interfaces. Every Get and Set method throws
 * NotSupportedException, and all six support flags stay false unless a derived class sets them
 * through their protected setters.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
  public class NetworkSettingsEmpty : INetworkSettings
  {
    /// <summary>
    /// No accessor in this class returns normally, so testing the matching flag first is the only
    /// way for a caller to avoid the exception.
    /// </summary>
    public bool IsEthernetSupported { get; protected set; }

    public bool IsWiFiSupported { get; protected set; }

    public bool IsLTESupported { get; protected set; }

    public bool IsVPNSupported { get; protected set; }

    public bool IsDDNSSupported { get; protected set; }

    public bool IsPPPoESupported { get; protected set; }


    /// <summary>
    /// These methods are not virtual and never read the flags, so they throw even if a derived
    /// class sets IsEthernetSupported or any other flag to true.
    /// </summary>
    public IEthernetSettings GetEthernetSettings()
    {
      throw new NotSupportedException();
    }

    public void SetEthernetSettings(IEthernetSettings value)
    {
      throw new NotSupportedException();
    }

    public IWiFiSettings GetWiFiSettings()
    {
      throw new NotSupportedException();
    }

    public void SetWiFiSettings(IWiFiSettings value)
    {
      throw new NotSupportedException();
    }

    public IMobileSettings GetLTESettings()
    {
      throw new NotSupportedException();
    }

    public void SetLTESettings(IMobileSettings value)
    {
      throw new NotSupportedException();
    }

    public IVPNSettings GetVPNSettings()
    {
      throw new NotSupportedException();
    }

    public void SetVPNSettings(IVPNSettings value)
    {
      throw new NotSupportedException();
    }

    public IDDNSSettings GetDDNSSettings()
    {
      throw new NotSupportedException();
    }

    public void SetDDNSSettings(IDDNSSettings value)
    {
      throw new NotSupportedException();
    }

    public IPPPoESettings GetPPPoESettings()
    {
      throw new NotSupportedException();
    }

    public void SetPPPoESettings(IPPPoESettings value)
    {
      throw new NotSupportedException();
    }
  }
}
