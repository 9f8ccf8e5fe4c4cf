/*
 * Holds the settings of one wired interface (address, MAC, subnet, gateway, DNS, DHCP flag and two
 * ports) as plain settable properties with value semantics added on top. Clone returns a copy that
 * does not share the MAC byte array. Equals compares every property one by one, and ToString
 * renders them all on one Name=value line. No property is validated, so any of them may be null.
 */
using System;
using System.Linq;
using System.Text;
using VideoSource;

namespace Peldatro.Camera.NetworkSettings
{
    [Serializable]
    public class EthernetSettings : IEthernetSettings
    {
        //Interface config begin
        public string IPAddress { get; set; }
        public byte[] MacAddress { get; set; }
        //Interface config end

        //Network settings begin
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string DNS1 { get; set; }
        public string DNS2 { get; set; }
        //Network settings end

        //Network services settings begin
        public bool? DHCPOn { get; set; }
        //Network services settings end

        //Network advanced services settings begin
        public ushort? DataPort { get; set; }
        public ushort? WebPort { get; set; }
        //Network advanced services settings end

        public virtual object Clone()
        {
            // MemberwiseClone copies every property value. Sharing the strings is harmless because
            // they are immutable, but without the next step both copies would point at the same
            // MAC array.
            var clone = (EthernetSettings)MemberwiseClone();

            // A null MAC stays null in the clone, since the memberwise copy already carried it
            // over.
            if (MacAddress != null)
            {
                clone.MacAddress = (byte[])MacAddress.Clone();
            }

            return clone;
        }

        public override bool Equals(object obj)
        {
            // The as-cast also accepts instances of derived types. Any other object, or null,
            // fails the first test and returns false.
            var other = obj as EthernetSettings;

            // Strings compare by value. Nullable fields match only when both are null or both hold
            // the same value, so DHCPOn null against false is unequal. The MAC arrays go to
            // ToolsClass.CompareMac instead of ==.
            if (other != null &&
                (IPAddress == other.IPAddress) &&
                (ToolsClass.CompareMac(MacAddress, other.MacAddress)) &&
                (SubnetMask == other.SubnetMask) &&
                (Gateway == other.Gateway) &&
                (DNS1 == other.DNS1) &&
                (DNS2 == other.DNS2) &&
                (DHCPOn == other.DHCPOn) &&
                (DataPort == other.DataPort) &&
                (WebPort == other.WebPort))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            var resultBuilder = new StringBuilder();
            // GetType().Name takes the runtime type, so a subclass prints its own name here.
            resultBuilder.AppendFormat("{0}(", GetType().Name);
            resultBuilder.AppendFormat("{0}={1}", nameof(IPAddress), IPAddress);
            resultBuilder.AppendFormat(", {0}={1}", nameof(MacAddress), MACAddress.MacAddressToString(MacAddress, ":"));
            resultBuilder.AppendFormat(", {0}={1}", nameof(SubnetMask), SubnetMask);
            resultBuilder.AppendFormat(", {0}={1}", nameof(Gateway), Gateway);
            resultBuilder.AppendFormat(", {0}={1}", nameof(DNS1), DNS1);
            resultBuilder.AppendFormat(", {0}={1}", nameof(DNS2), DNS2);
            // A null nullable prints as empty, giving DHCPOn= for example. AppendFormat also
            // prints null strings as empty.
            resultBuilder.AppendFormat(", {0}={1}", nameof(DHCPOn), DHCPOn?.ToString() ?? string.Empty);
            resultBuilder.AppendFormat(", {0}={1}", nameof(DataPort), DataPort?.ToString() ?? string.Empty);
            resultBuilder.AppendFormat(", {0}={1}", nameof(WebPort), WebPort?.ToString() ?? string.Empty);
            resultBuilder.Append(")");

            return resultBuilder.ToString();
        }
    }
}
