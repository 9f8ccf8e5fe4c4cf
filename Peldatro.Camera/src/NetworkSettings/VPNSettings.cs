/*
 * Holds a VPN client configuration together with a Status string. Equals compares them field by
 * field, and Clone copies them memberwise.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
  public class VPNSettings : IVPNSettings, ICloneable
  {
    public bool Enabled { get; set; }

    public string ServerURL { get; set; }

    public string IPAddress { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public string Status { get; set; }

    public virtual object Clone()
    {
      return (VPNSettings)this.MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
      VPNSettings _obj = obj as VPNSettings;
      // Status takes part in equality, so two configurations that differ only in Status are
      // unequal.
      if (_obj != null
         && Enabled == _obj.Enabled
         && ServerURL == _obj.ServerURL
         && IPAddress == _obj.IPAddress
         && UserName == _obj.UserName
         && Password == _obj.Password
         && Status == _obj.Status)
      {
        return true;
      }
      else
        return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
