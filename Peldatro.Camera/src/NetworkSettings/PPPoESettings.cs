/*
 * Holds a PPPoE login (enable flag, IP address, user name and password). Equals compares all four
 * fields, and Clone makes a memberwise copy.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
  public class PPPoESettings : IPPPoESettings, ICloneable
  {
    public bool Enabled { get; set; }

    public string IPAddress { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// All fields are a bool or strings, so the memberwise copy shares nothing mutable with the
    /// original.
    /// </summary>
    public virtual object Clone()
    {
      return (PPPoESettings)this.MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
      PPPoESettings _obj = obj as PPPoESettings;
      if (_obj != null
         && Enabled == _obj.Enabled
         && IPAddress == _obj.IPAddress
         && UserName == _obj.UserName
         && Password == _obj.Password)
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
