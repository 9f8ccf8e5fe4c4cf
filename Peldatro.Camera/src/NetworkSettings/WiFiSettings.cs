/*
 * Holds the state of one wireless interface as plain settable properties with value semantics:
 * enabled and present flags, SSID, password, encryption type and mode, address settings, DHCP flag
 * and channel. Clone copies everything but gives the clone its own MAC byte array. Equals compares
 * all fourteen properties one by one. ToString prints only the address and DHCP part.
 */
using System;
using System.Linq;
using System.Text;
using VideoSource;

namespace Peldatro.Camera.NetworkSettings
{
    [Serializable]
    public class WiFiSettings: IWiFiSettings
    {
        public bool Enabled { get; set; }
        public bool Exists { get; set; }
        public string SSID { get; set; }
        public string Password { get; set; }
        public EncryptionTypeWiFi EncryptionType { get; set; }
        public EncryptionModeWiFi EncryptionMode { get; set; }
        public string IPAddress { get; set; }
        public byte[] MacAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string DNS1 { get; set; }
        public string DNS2 { get; set; }
        public bool? DHCPOn { get; set; }
        public int? Channel { get; set; }

        public virtual object Clone()
        {
            // MemberwiseClone copies the enums, strings and nullables by value. Only the MAC array
            // would otherwise stay shared between the two objects.
            var clone = (WiFiSettings)MemberwiseClone();

            // If MAC is null, the clone keeps the null from the memberwise copy.
            if (MacAddress != null)
            {
                clone.MacAddress = (byte[])MacAddress.Clone();
            }

            return clone;
        }

        public override bool Equals(object obj)
        {
            // The as-cast lets derived instances compare. Null or any unrelated type ends at
            // false.
            var other = obj as WiFiSettings;

            // Strings and enums compare by value. A nullable such as Channel matches only when
            // both are null or both hold the same number, so null against 6 is unequal. MAC
            // equality is left to ToolsClass.CompareMac.
            if (other != null && 
                (Enabled == other.Enabled) &&
                (Exists == other.Exists) &&
                (SSID == other.SSID) &&
                (Password == other.Password) &&
                (EncryptionType == other.EncryptionType) &&
                (EncryptionMode == other.EncryptionMode) &&
                (IPAddress == other.IPAddress) &&
                (ToolsClass.CompareMac(MacAddress, other.MacAddress)) &&
                (SubnetMask == other.SubnetMask) &&
                (Gateway == other.Gateway) &&
                (DNS1 == other.DNS1) &&
                (DNS2 == other.DNS2) &&
                (DHCPOn == other.DHCPOn) &&
                (Channel == other.Channel))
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
            // SSID, Password, the encryption settings, Enabled, Exists and Channel do not appear
            // in this output. It starts with the runtime type name.
            resultBuilder.AppendFormat("{0}(", GetType().Name);
            resultBuilder.AppendFormat("{0}={1}", nameof(IPAddress), IPAddress);
            resultBuilder.AppendFormat(", {0}={1}", nameof(MacAddress), MACAddress.MacAddressToString(MacAddress, ":"));
            resultBuilder.AppendFormat(", {0}={1}", nameof(SubnetMask), SubnetMask);
            resultBuilder.AppendFormat(", {0}={1}", nameof(Gateway), Gateway);
            resultBuilder.AppendFormat(", {0}={1}", nameof(DNS1), DNS1);
            resultBuilder.AppendFormat(", {0}={1}", nameof(DNS2), DNS2);
            // When DHCPOn is null it prints as DHCPOn= with no value.
            resultBuilder.AppendFormat(", {0}={1}", nameof(DHCPOn), DHCPOn?.ToString() ?? string.Empty);
            resultBuilder.Append(")");

            return resultBuilder.ToString();
        }
    }
}
