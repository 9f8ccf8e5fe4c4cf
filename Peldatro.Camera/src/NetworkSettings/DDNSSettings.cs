/*
 * Holds one dynamic DNS configuration in plain settable properties. Equals compares all nine
 * properties by value, and Clone makes a memberwise copy.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
  public class DDNSSettings : IDDNSSettings, ICloneable
  {
    public bool Enabled { get; set; }

    public string Provider { get; set; }

    public string DomainName { get; set; }

    public string ServerURL { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public System.UInt16? ServerPort { get; set; }

    public System.UInt16? MapDataPort { get; set; }

    public System.UInt16? MapWebPort { get; set; }

    /// <summary>
    /// A memberwise copy is enough because every property is a bool, a string or a nullable UInt16,
    /// so the copy shares nothing mutable with the original.
    /// </summary>
    public virtual object Clone()
    {
      return (DDNSSettings)this.MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
      DDNSSettings _obj = obj as DDNSSettings;
      // Two nullable ports compare equal when both are null.
      if (_obj != null
         && Enabled == _obj.Enabled
         && Provider == _obj.Provider
         && DomainName == _obj.DomainName
         && ServerURL == _obj.ServerURL
         && UserName == _obj.UserName
         && Password == _obj.Password
         && ServerPort == _obj.ServerPort
         && MapDataPort == _obj.MapDataPort
         && MapWebPort == _obj.MapWebPort)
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
