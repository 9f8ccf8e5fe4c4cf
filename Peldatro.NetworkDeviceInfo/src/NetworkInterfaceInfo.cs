/*
 * Holds one network interface's settings and gives them value semantics. Equality, hashing and
 * CopyTo use reflection over the public instance properties declared on this class, so any new
 * property joins them automatically. The MAC byte array is the one member handled separately: it
 * is compared by content, hashed through its text form, and copied as a new array in Clone and
 * CopyTo, so two objects never share it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Peldatro.NetworkDeviceInfo
{
    /// <summary>
    /// The values start at 1, so default(ConnectionType), which is 0, is not a named member.
    /// </summary>
    public enum ConnectionType { Ethernet = 1, WiFi = 2, Vpn = 3 };

    [Serializable]
    [DataContract]
    public class NetworkInterfaceInfo : INetworkInterfaceInfo
    {
        [DataMember(Name = "Type")]
        public ConnectionType Type { get; set; }

        [DataMember(Name = "IPAddress")]
        public string IPAddress { get; set; }

        [DataMember(Name = "MacAddress")]
        public byte[] MacAddress { get; set; }

        [DataMember(Name = "DhcpOn")]
        public bool DhcpOn { get; set; }

        [DataMember(Name = "NetMask")]
        public string NetMask { get; set; }

        [DataMember(Name = "Gateway")]
        public string Gateway { get; set; }

        [DataMember(Name = "PrimaryDNS")]
        public string PrimaryDNS { get; set; }

        [DataMember(Name = "SecondaryDNS")]
        public string SecondaryDNS { get; set; }

        [DataMember(Name = "HttpPort")]
        public int HttpPort { get; set; }

        [DataMember(Name = "HttpsPort")]
        public int HttpsPort { get; set; }

        [DataMember(Name = "RtspPort")]
        public int RtspPort { get; set; }

        [DataMember(Name = "PPPoEOn")]
        public bool PPPoEOn { get; set; }

        [DataMember(Name = "PPPoELogin")]
        public string PPPoELogin { get; set; }

        [DataMember(Name = "PPPoEPassword")]
        public string PPPoEPassword { get; set; }

        public object Clone()
        {
            // MemberwiseClone is enough for the strings, ints and bools; only the mutable MAC
            // array is copied explicitly.
            var result = (NetworkInterfaceInfo)MemberwiseClone();

            if (MacAddress != null)
                result.MacAddress = (byte[])MacAddress.Clone();

            return result;
        }

        public void CopyTo(NetworkInterfaceInfo copy)
        {
            // Copies every public instance property declared on this class onto the target, Type
            // and MacAddress included.
            foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                property.SetValue(copy, property.GetValue(this, null), null);

            // Replaces the array reference that reflection just copied with a copy, so later edits
            // to one object's MAC bytes do not show up in the other.
            if (MacAddress != null)
                copy.MacAddress = (byte[])MacAddress.Clone();
        }


        /// <summary>
        /// Two interfaces count as the same adapter when their Type matches and their MACs are both
        /// null or hold equal bytes; the other settings are ignored.
        /// </summary>
        public static bool IsNetworkInterfacesEquivalent(INetworkInterfaceInfo left, INetworkInterfaceInfo right)
        {
            return (left == null && right == null) || ((left != null && right != null) && (left.Type == right.Type) &&
                ((left.MacAddress == null && right.MacAddress == null) || (left.MacAddress != null && right.MacAddress != null && left.MacAddress.SequenceEqual(right.MacAddress))));
        }

        // return true if left and right are non-null and equal or if left and right are both null and false otherwise
        public static bool operator ==(NetworkInterfaceInfo left, NetworkInterfaceInfo right)
        {
            // If left or right is null, return true if both are...
            if ((object)left == null || (object)right == null)
                return (object)left == (object)right;

            // The loop stops at the first property that differs, and every declared property takes
            // part.
            foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // MacAddress is an array, and Equals on arrays compares references, so it is
                // compared byte by byte; a null MAC equals only another null MAC.
                if (property.Name.ToLower() == "macaddress")
                {
                    if (left.MacAddress == null || right.MacAddress == null)
                    {
                        if (left.MacAddress != right.MacAddress)
                            return false;
                    }
                    else if (!left.MacAddress.SequenceEqual(right.MacAddress))
                        return false;
                }
                else
                {
                    // Values are boxed, so enums, ints and bools are compared with Equals by
                    // value, not by reference.
                    var l = property.GetValue(left, null);
                    var r = property.GetValue(right, null);
                    // Two nulls are equal; one null against a value is a difference.
                    if (l != null || r != null)
                        if (l == null || r == null || !l.Equals(r))
                            return false;
                }
            }

            return true;
        }

        // return false if left and right are non-null and equal or if left and right are both null and true otherwise
        public static bool operator !=(NetworkInterfaceInfo left, NetworkInterfaceInfo right) { return !(left == right); }

        public override bool Equals(object obj) { return obj is NetworkInterfaceInfo ? this == (NetworkInterfaceInfo)obj : base.Equals(obj); }

        public override int GetHashCode()
        {
            int result = 0;

            // Iterates the same property set that == compares, so objects that are equal hash
            // every field the same way.
            foreach (var property in MethodBase.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (property.Name.ToLower() == "macaddress")
                {
                    // The MAC is hashed through its "-"-separated text rather than the array,
                    // because an array's hash depends on the reference and would differ between
                    // copies that hold the same bytes.
                    result ^= MACAddress.MacAddressToString(MacAddress, "-").GetHashCode();
                    continue;
                }

                var value = property.GetValue(this, null);
                // Null properties add nothing to the XOR.
                if (value != null)
                    result ^= value.GetHashCode();
            }
            return result;
        }

        public override string ToString()
        {
            var result = new StringBuilder(GetType().Name + "(");
            result.AppendFormat("{0}={1}", "Type", Type);
            result.AppendFormat(", {0}={1}", "MacAddress", MACAddress.MacAddressToString(MacAddress, "-"));
            result.AppendFormat(", {0}={1}", "IPAddress", IPAddress);
            result.AppendFormat(", {0}={1}", "HttpPort", HttpPort);
            result.AppendFormat(", {0}={1}", "HttpsPort", HttpsPort);
            result.AppendFormat(", {0}={1}", "RtspPort", RtspPort);
            result.AppendFormat(", {0}={1}", "NetMask", NetMask);
            result.AppendFormat(", {0}={1}", "Gateway", Gateway);
            result.AppendFormat(", {0}={1}", "PrimaryDNS", PrimaryDNS);
            result.AppendFormat(", {0}={1}", "SecondaryDNS", SecondaryDNS);
            result.AppendFormat(", {0}={1}", "DhcpOn", DhcpOn);
            result.AppendFormat(", {0}={1}", "PPPoEOn", PPPoEOn);
            result.AppendFormat(", {0}={1}", "PPPoELogin", PPPoELogin);
            // The PPPoE password is printed as "***" when set, and as empty otherwise.
            result.AppendFormat(", {0}={1}", "PPPoEPassword", string.IsNullOrEmpty(PPPoEPassword) ? "" : "***");
            result.Append(")");
            return result.ToString();
        }
    }
}
