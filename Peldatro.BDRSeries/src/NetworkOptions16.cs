/*
 * Holds a device's network settings and fills them from three sources: a key/value map for
 * addresses, an XML document for remote ports and DDNS, and a key/value map for DHCP. Each parser
 * writes a separate set of properties and overwrites only the values it finds, so the three can
 * run in any order on one instance. CopyTo moves the result into an NVRNetworkSettings, narrowing
 * ports to ushort. Clone, equality and GetHashCode all work by reflection over the public instance
 * properties, skipping PushNotificationOptions and handling MAC specially.
 */
using Peldatro.Camera;
using Peldatro.NVR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Peldatro.BDRSeries
{
    public class NetworkOptions16 : VideoSource.NetworkOptions
    {
        #region Properties

        /// <summary>
        /// Filled from the "rtspport" element in ParseExtendedConfig. CopyTo does not copy it.
        /// </summary>
        public int RtspPort { get; set; }

        #endregion
        /// <summary>
        /// Keys are matched exactly, including case, and a missing key leaves the current value
        /// unchanged.
        /// </summary>
        public void ParseMainConfig(Dictionary<string, string> config)
        {
            string connected = "IP";
            if (config.ContainsKey(connected))
            {
                this.IP = config[connected];
            }

            connected = "NETMASK";
            if (config.ContainsKey(connected))
            {
                this.Subnet = config[connected];
            }

            connected = "GATWAY";
            if (config.ContainsKey(connected))
            {
                Gateway = config[connected];
            }

            connected = "PDNS";
            if (config.ContainsKey(connected))
            {
                this.DNS = config[connected];
            }

            connected = "SDNS";
            if (config.ContainsKey(connected))
            {
                DNS2 = config[connected];
            }
        }

        public void ParseExtendedConfig(XDocument configuration)
        {
            // Takes the first "remote" element anywhere in the document. Without one, nothing
            // changes.
            var items = configuration.DescendantNodes().Where(node => node.NodeType == System.Xml.XmlNodeType.Element &&
            ((XElement)node).Name == "remote").Cast<XElement>().FirstOrDefault();
            if (items != null)
            {
                XNode node = items.FirstNode;
                while (node != null)
                {
                    // Only element children are read, matched by lowercase tag name.
                    // Convert.ToInt32 throws FormatException on text it cannot parse, and
                    // Convert.ToBoolean accepts only "true" or "false" in any case.
                    if (node is XElement)
                    switch (((XElement)node).Name.ToString().ToLower())
                    {
                        case "http":
                            WebPort = Convert.ToInt32(((XElement)node).Value);
                            break;
                        case "rtspport":
                            RtspPort = Convert.ToInt32(((XElement)node).Value);
                            break;
                        case "useddns":
                            DDNSOn = Convert.ToBoolean(((XElement)node).Value);
                            break;
                        case "ddnsport":
                            DDNSServerPort = Convert.ToInt32(((XElement)node).Value);
                            break;
                        case "ddnsusername":
                            DDNSRegname = ((XElement)node).Value;
                            break;
                        case "ddnspw":
                            DDNSPass = ((XElement)node).Value;
                            break;
                        case "ddnshostname":
                            DDNSDomainName = ((XElement)node).Value;
                            break;
                    }
                    node = node.NextNode;
                }
            }
        }
        public void ParseDhcpConfig(Dictionary<string, string> config)
        {
            string key = "DHCP";
            if (config.ContainsKey(key))
            {
                // Any value other than "enable", in any case, turns DHCP off. An absent key leaves
                // DHCPOn as it was.
                DHCPOn = (config[key].ToLower() == "enable");
            }
        }

        /// <summary>
        /// The ushort casts keep only the low 16 bits, so a port of 70000 becomes 4464. The MAC
        /// array is copied so dest does not share it.
        /// </summary>
        public void CopyTo(NVRNetworkSettings dest)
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
            if (this.MAC != null)
            {
                dest.MACAddress = (byte[])this.MAC.Clone();
            }
            dest.Mask = Subnet;
            dest.MulticastIP = MulticastIP;
            dest.MulticastPort = (ushort)MulticastPort;
            // A null DataPort is sent as 0.
            dest.Port = (ushort)(DataPort.HasValue ? DataPort : 0);
            dest.WebPort = (ushort)WebPort;
        }

        #region IDeepCloneable

        public override object Clone()
        {
            NetworkOptions16 item = new NetworkOptions16();
            // The properties include inherited public ones. Each value is passed from getter to
            // setter as returned, and MAC is then replaced by a copy of the array so the clone's
            // MAC is independent.
            PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
            {
                property.SetValue(item, property.GetValue(this, null), null);
            }
            if (this.MAC != null)
            {
                item.MAC = (byte[])this.MAC.Clone();
            }
            return item;
        }

        #endregion

        #region Override == and !=

        public static bool operator ==(NetworkOptions16 left, NetworkOptions16 right)
        {
            // Two nulls are equal, while one null against an instance is not.
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                return object.Equals(left, right);
            }

            PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo info in properties)
            {
                string item = info.Name;
                switch (item)
                {
                    case "PushNotificationOptions":
                        continue;
                    case "MAC":
                        // MAC arrays are compared by their "-" separated text rather than by
                        // reference.
                        if (MACAddress.MacAddressToString(left.MAC, "-") != MACAddress.MacAddressToString(right.MAC, "-"))
                        {
                            return false;
                        }
                        continue;
                }
                object leftObject = info.GetValue(left, null);
                object rightObject = info.GetValue(right, null);
                // A property that is null on both sides counts as equal. Otherwise the first
                // differing property ends the comparison with false.
                if ((leftObject != null) || (rightObject != null))
                {
                    if ((leftObject == null) || (rightObject == null))
                    {
                        return false;
                    }
                    if (!leftObject.Equals(rightObject))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool operator !=(NetworkOptions16 left, NetworkOptions16 right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (obj is NetworkOptions16)
            {
                return this == (NetworkOptions16)obj;
            }
            // Objects of other types fall back to base equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // XORs the hashes of the same properties that == compares, and hashes MAC through the
            // same formatted text, so instances that compare equal get equal hashes. XOR also
            // makes the order in which properties are returned irrelevant.
            int hash = 0;
            PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo info in properties)
            {
                switch (info.Name)
                {
                    case "PushNotificationOptions":
                        continue;
                    case "MAC":
                        hash ^= MACAddress.MacAddressToString(MAC, "-").GetHashCode();
                        continue;
                }
                object value = info.GetValue(this, null);
                if (value != null)
                {
                    hash ^= value.GetHashCode();
                }
            }
            return hash;
        }

        #endregion
    }
}
