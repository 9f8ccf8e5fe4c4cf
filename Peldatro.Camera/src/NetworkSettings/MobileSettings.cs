/*
 * Holds one mobile network interface's access point credentials and IP addressing. Equals compares
 * every property by value, and Clone gives the copy its own MAC byte array.
 */
using System;
using VideoSource;

namespace Peldatro.Camera.NetworkSettings
{
  public class MobileSettings : IMobileSettings, INetworkInterfaceInfo, ICloneable
  {
    public bool Enabled { get; set; }

    public bool Exists { get; set; }

    public string AccessPointName { get; set; }

    public string Login { get; set; }

    public string Password { get; set; }

    public string IPAddress { get; set; }

    public byte[] MacAddress { get; set; }

    public string SubnetMask { get; set; }

    public string Gateway { get; set; }

    public string DNS1 { get; set; }

    public string DNS2 { get; set; }

    public virtual object Clone()
    {
      MobileSettings _inst = (MobileSettings)this.MemberwiseClone();
      // MemberwiseClone copies only the array reference, so the MAC bytes are cloned into a new
      // array; a null MAC stays null in the copy.
      if (MacAddress != null)
      {
        _inst.MacAddress = (byte[])MacAddress.Clone();
      }
      return _inst;
    }

    public override bool Equals(object obj)
    {
      MobileSettings _obj = obj as MobileSettings;
      // The MAC goes through ToolsClass.CompareMac because == on two byte arrays would only
      // compare references.
      if (_obj != null
         && Enabled == _obj.Enabled
         && Exists == _obj.Exists
         && AccessPointName == _obj.AccessPointName
         && Login == _obj.Login
         && Password == _obj.Password
         && IPAddress == _obj.IPAddress
         && ToolsClass.CompareMac(MacAddress, _obj.MacAddress)
         && SubnetMask == _obj.SubnetMask
         && Gateway == _obj.Gateway
         && DNS1 == _obj.DNS1
         && DNS2 == _obj.DNS2)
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
