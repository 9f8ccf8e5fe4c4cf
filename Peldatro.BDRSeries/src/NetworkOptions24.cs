/*
 * Adapts a recorder's per-interface network data to the generic network-options model.
 * ParseNetworkInfo fills DeviceNetworkInterfaces from a list of dictionaries, and ParseDdnsInfo
 * sets the DDNS members. The overridden address, port, DNS and PPPoE properties read and write the
 * "eth0" entry of that dictionary, so they hold data only after ParseNetworkInfo has added an
 * "eth0" interface; before that, getters return false, an empty string, 0 or null, and setters do
 * nothing. CopyTo exports the state to NVRNetworkSettings, while Clone, the equality operators and
 * GetHashCode work through reflection over public properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Peldatro.NVR;

namespace Peldatro.BDRSeries
{
  public class NetworkOptions24: VideoSource.NetworkOptions
  {
    /// <summary>
    /// Key of the entry that the overridden single-interface properties below read and write; an
    /// interface reported under any other name is kept in DeviceNetworkInterfaces but is not
    /// reachable through them.
    /// </summary>
    public const string DEFAULT_NETWORK_INTERFACE_NAME = "eth0";

    /// <summary>
    /// Interfaces keyed by the InterfaceName each one parsed for itself; cleared and refilled on
    /// every ParseNetworkInfo call.
    /// </summary>
    public Dictionary<string, NetworkInterfaceInfo24> DeviceNetworkInterfaces { get; private set; }

    #region Network properties
    /// <summary>
    /// Each property in this region follows one pattern: the getter checks for the "eth0" key
    /// before indexing, so a missing entry yields a default value instead of a
    /// KeyNotFoundException, and the setter drops the value in that case.
    /// </summary>
    public override bool DHCPOn
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) && DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].DHCPOn; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].DHCPOn = value;
      }
    }
    public override string IP
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].IP : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].IP = value;
      }
    }
    public override string Subnet
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].Netmask : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].Netmask = value;
      }
    }
    public override string Gateway
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].Gateway : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].Gateway = value;
      }
    }
    public override int WebPort
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].HttpPort : 0; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].HttpPort = value;
      }
    }
    /// <summary>
    /// Not an override, so it is reachable only through this type; being declared here, it still
    /// takes part in ==, Equals and GetHashCode.
    /// </summary>
    public int RtspPort
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].RtspPort : 0; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].RtspPort = value;
      }
    }
    public override byte[] MAC
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].MAC : null; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].MAC = value;
      }
    }
    public override string DNS
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PDNS : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PDNS = value;
      }
    }
    public override string DNS2
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].SDNS : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].SDNS = value;
      }
    }
    public override bool PPPOEOn
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) && DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPOEOn; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPOEOn = value;
      }
    }
    public override string PPPOELogin
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPEAcc : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPEAcc = value;
      }
    }
    public override string PPPOEPwd
    {
      get { return DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME) ? DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPPwd : ""; }
      set
      {
        if (!DeviceNetworkInterfaces.ContainsKey(DEFAULT_NETWORK_INTERFACE_NAME))
          return;
        DeviceNetworkInterfaces[DEFAULT_NETWORK_INTERFACE_NAME].PPPPwd = value;
      }
    }
    #endregion

    public NetworkOptions24()
    {
      DeviceNetworkInterfaces = new Dictionary<string, NetworkInterfaceInfo24>();
    }

    /// <summary>
    /// Clears first, so interfaces absent from the new list do not survive. Each element must be a
    /// Dictionary&lt;string, object&gt;, or the foreach cast throws InvalidCastException. Two
    /// elements that parse to the same InterfaceName make Dictionary.Add throw ArgumentException,
    /// and the entries added before it stay in place. A null or empty list leaves the dictionary
    /// empty.
    /// </summary>
    public void ParseNetworkInfo(object[] netInterfacesInfo)
    {
      DeviceNetworkInterfaces.Clear();
      if (netInterfacesInfo == null || netInterfacesInfo.Length == 0)
        return;
      foreach (Dictionary<string, object> netInterfaceInfo in netInterfacesInfo)
      {
        var netIfaceInfo = new NetworkInterfaceInfo24();
        netIfaceInfo.Parse(netInterfaceInfo);
        DeviceNetworkInterfaces.Add(netIfaceInfo.InterfaceName, netIfaceInfo);
      }
    }

    /// <summary>
    /// Matches keys case-insensitively through ToLower, so "DDNS_Enabled" hits the same case as
    /// "ddns_enabled". Unknown keys are skipped, and DDNS members whose key is absent keep their
    /// previous values. Convert throws FormatException on a value such as "abc" for ddns_port.
    /// </summary>
    public void ParseDdnsInfo(Dictionary<string, object> info)
    {
      if (info == null)
        return;
      foreach (string key in info.Keys)
      {
        switch (key.ToLower())
        {
          case "ddns_enabled":
            DDNSOn = Convert.ToBoolean(info[key]);
            break;
          case "ddns_server_name":
            DDNSProvider = Convert.ToString(info[key]);
            break;
          case "ddns_hostname":
            DDNSDomainName = Convert.ToString(info[key]);
            break;
          case "ddns_port":
            DDNSServerPort = Convert.ToInt32(info[key]);
            break;
          case "ddns_username":
            DDNSRegname = Convert.ToString(info[key]);
            break;
          case "ddns_password":
            DDNSPass = Convert.ToString(info[key]);
            break;
        }
      }
    }

    /// <summary>
    /// The int-to-ushort casts wrap in an unchecked context; for example, a WebPort of 70000
    /// arrives as 4464 (70000 − 65536). A null DataPort is sent as 0. A null MAC leaves
    /// dest.MACAddress as it was; otherwise dest gets a new array rather than the one held by the
    /// "eth0" entry.
    /// </summary>
    public void CopyTo(Peldatro.NVR.NVRNetworkSettings dest)
    {
      dest.IsDHCPOn = DHCPOn;
      dest.DDNSDomain = DDNSDomainName;
      dest.DDNSEnabled = DDNSOn;
      dest.DDNSPassword = DDNSPass;
      dest.DDNSProvider = DDNSProvider;
      dest.DDNSRegName = DDNSRegname;
      dest.DDNSServerPort = (ushort)DDNSServerPort;
      dest.DNS = DNS;
      dest.DNS2 = DNS2;
      dest.Gateway = Gateway;
      if (MAC != null)
        dest.MACAddress = (byte[]) MAC.Clone();
      dest.Mask = Subnet;
      dest.MulticastIP = MulticastIP;
      dest.MulticastPort = (ushort)MulticastPort;
      dest.Port = (ushort)(DataPort ?? 0);
      dest.WebPort = (ushort)WebPort;
    }

    /// <summary>
    /// Order matters here. Interfaces are deep-copied first, so that when reflection then copies
    /// every public instance property, the forwarding setters find an "eth0" entry in the clone
    /// instead of dropping their values. DeclaringType is NetworkOptions24 even for a subclass
    /// instance, so the result is a plain NetworkOptions24 and a subclass's own properties are not
    /// copied.
    /// </summary>
    public override object Clone()
    {
      var retVal = new NetworkOptions24();

      foreach (string key in DeviceNetworkInterfaces.Keys)
        retVal.DeviceNetworkInterfaces.Add(key, (NetworkInterfaceInfo24)DeviceNetworkInterfaces[key].Clone());
      foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name != "DeviceNetworkInterfaces"))
        property.SetValue(retVal, property.GetValue(this, null), null);

      // The reflection pass put this object's own MAC array into the clone's "eth0" entry; this
      // step replaces it with a copy so the two objects do not share one array.
      if (MAC != null)
        retVal.MAC = (Byte[]) MAC.Clone();

      return retVal;
    }

    /// <summary>
    /// Two null references are equal, and a single null is not. Interfaces are paired by FullName
    /// rather than by dictionary key and compared with the NetworkInterfaceInfo24 inequality
    /// operator.
    /// </summary>
    public static bool operator ==(NetworkOptions24 left, NetworkOptions24 right)
    {
      if (object.Equals(left, null) || object.Equals(right, null))
        return object.Equals(left, right);

      if (left.DeviceNetworkInterfaces.Count != right.DeviceNetworkInterfaces.Count)
        return false;
      foreach (NetworkInterfaceInfo24 leftInterface in left.DeviceNetworkInterfaces.Values)
      {
        NetworkInterfaceInfo24 rightInterface = right.DeviceNetworkInterfaces.Values.FirstOrDefault(i => i.FullName == leftInterface.FullName);
        if (rightInterface == null || leftInterface != rightInterface)
          return false;
      }

      // DeclaredOnly limits the loop to properties declared in this class, that is, the "eth0"
      // forwarding ones. Members set here but declared in the base class, such as DDNSOn,
      // MulticastIP and DataPort, are not compared.
      foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name != "DeviceNetworkInterfaces"))
      {
        if (property.Name == "MAC")
        {
          // MAC arrays are compared by their "-"-joined text rather than by reference, so two
          // separate arrays with the same bytes count as equal.
          if (MACAddress.MacAddressToString(left.MAC, "-") != MACAddress.MacAddressToString(right.MAC, "-"))
            return false;
          continue;
        }

        object leftValue = property.GetValue(left, null);
        object rightValue = property.GetValue(right, null);

        if (leftValue == null && rightValue == null)
          continue;

        // Values arrive boxed, so Equals compares ints and bools by value rather than by box
        // reference.
        if (leftValue == null || rightValue == null || !leftValue.Equals(rightValue))
          return false;
      }
      return true;
    }

    public static bool operator !=(NetworkOptions24 left, NetworkOptions24 right)
    {
      return !(left == right);
    }

    public override bool Equals(object obj)
    {
      // Arguments of any other type fall through to the base Equals.
      return obj is NetworkOptions24 ? this == (NetworkOptions24)obj : base.Equals(obj);
    }

    public override int GetHashCode()
    {
      // Covers the same members as ==, so objects equal under it get the same hash as long as the
      // interface hashes follow their own equality. XOR makes the interface part independent of
      // dictionary order, which matches the FullName lookup in ==.
      int hashCode = 0;
      foreach (NetworkInterfaceInfo24 interfaceInfo in DeviceNetworkInterfaces.Values)
        hashCode ^= interfaceInfo.GetHashCode();
      foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.Name != "DeviceNetworkInterfaces"))
      {
        if (property.Name == "MAC")
        {
          // Hashes the text form so that it agrees with the text comparison of MAC in ==.
          hashCode ^= MACAddress.MacAddressToString(MAC, "-").GetHashCode();
          continue;
        }
        // A declared property that returns null, e.g. a string property on an "eth0" entry
        // that holds null, adds nothing to the hash.
        object value = property.GetValue(this, null);
        if (value != null)
          hashCode ^= value.GetHashCode();
      }

      return hashCode;
    }
  }  // class NetworkOptions24
}  // namespace
