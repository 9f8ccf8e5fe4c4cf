/*
 * Describes a device found on the network: its identity, ports, channel, credentials and a list of
 * network interfaces, one of which is the main one. The address properties (MAC, IP, mask,
 * gateway, DNS) do not store values of their own; they read and write the interface at
 * MainNetworkInterfaceIndex. AddNetworkInterface merges incoming interfaces into that list.
 * Equality and hashing are built from the interfaces plus web port, model, name and firmware,
 * while IsSameDevice asks only whether any MAC address is shared. Clone copies the interface list
 * with DeepClone, and ToString writes a readable dump with the password masked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using VideoSource;

namespace Peldatro.NetworkDeviceInfo
{
    [Serializable]
    [DataContract]
    public class DeviceInfo : IDeviceInfo
    {
        public string SearchSessionId { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "Model")]
        public string Model { get; set; }

        [DataMember(Name = "FirmwareVersion")]
        public string FirmwareVersion { get; set; }

        public List<NetworkInterfaceInfo> NetworkInterfaces { get { return networkInterfaces; } }

        [DataMember(Name = "MainNetworkInterfaceIndex")]
        public int MainNetworkInterfaceIndex { get; set; }

        /// <summary>
        /// Every main-interface accessor indexes the list directly, so an index outside the list
        /// throws ArgumentOutOfRangeException; the constructor's index 0 matches the single default
        /// Ethernet entry.
        /// </summary>
        public ConnectionType MainNetworkInterfaceType { get { return networkInterfaces[MainNetworkInterfaceIndex].Type; } }

        public byte[] MacAddress { get { return networkInterfaces[MainNetworkInterfaceIndex].MacAddress; } set { networkInterfaces[MainNetworkInterfaceIndex].MacAddress = value; } }

        /// <summary>
        /// Gives an empty string when there is no MAC; otherwise MACAddress.MacAddressToString
        /// formats it with a colon separator and the result is upper-cased.
        /// </summary>
        public string MacAddressPresent { get { return MacAddress == null ? "" : MACAddress.MacAddressToString(MacAddress, ":").ToUpper(); } }

        public virtual string IPAddress { get { return networkInterfaces[MainNetworkInterfaceIndex].IPAddress; } set { networkInterfaces[MainNetworkInterfaceIndex].IPAddress = value; } }

        public string Mask { get { return networkInterfaces[MainNetworkInterfaceIndex].NetMask; } set { networkInterfaces[MainNetworkInterfaceIndex].NetMask = value; } }

        public string Gateway { get { return networkInterfaces[MainNetworkInterfaceIndex].Gateway; } set { networkInterfaces[MainNetworkInterfaceIndex].Gateway = value; } }

        public string DNS { get { return networkInterfaces[MainNetworkInterfaceIndex].PrimaryDNS; } set { networkInterfaces[MainNetworkInterfaceIndex].PrimaryDNS = value; } }

        [DataMember(Name = "WebPort")]
        public virtual int WebPort { get; set; }

        [DataMember(Name = "DataPort")]
        public virtual int DataPort { get; set; }

        [DataMember(Name = "ChannelTotal")]
        public int ChannelTotal { get; set; }

        [DataMember(Name = "Channel")]
        public uint Channel { get; set; }

        /// <summary>
        /// Adds a channel suffix only for a non-empty name on a multi-channel device or a nonzero
        /// channel: Name "Cam", ChannelTotal 4, Channel 2 gives "Cam-ch2"; ChannelTotal 1, Channel
        /// 0 gives "Cam"; a null or empty Name is returned unchanged.
        /// </summary>
        public string ChannelName { get { return !string.IsNullOrEmpty(Name) && (ChannelTotal > 1 || Channel != 0) ? string.Format("{0}-ch{1}", Name, Channel) : Name; } }

        [DataMember(Name = "Series")]
        public CamType Series { get; set; }

        [DataMember(Name = "Login")]
        public string Login { get; set; }

        [DataMember(Name = "Password")]
        public string Password { get; set; }

        public DateTime LastDetectionTime { get; set; }

        [DataMember(Name = "AnswererIPAddress")]
        public string AnswererIPAddress = "";

        /// <summary>
        /// Starts with one Ethernet entry so that MainNetworkInterfaceIndex 0 points at a real
        /// interface before anything is added.
        /// </summary>
        [DataMember(Name = "networkInterfaces")]
        protected List<NetworkInterfaceInfo> networkInterfaces = new List<NetworkInterfaceInfo> { new NetworkInterfaceInfo { Type = ConnectionType.Ethernet } };

        public DeviceInfo()
        {
            MainNetworkInterfaceIndex = 0;
            LastDetectionTime = DateTime.Now;
        }

        public bool IsSameDevice(DeviceInfo comparedDeviceInfo)
        {
            // True when any interface here has a MAC equivalent to any interface of the other
            // device, whatever their types; two interfaces with null MACs count as a match, and an
            // empty list on either side gives false.
            return networkInterfaces.Any(i => comparedDeviceInfo.networkInterfaces.Any(ci => IsMacAddressEquivalent(i, ci)));
        }

        public virtual void AddNetworkInterface(NetworkInterfaceInfo addedInterface)
        {
            lock (networkInterfaces)
            {
                // An existing entry matches when it has the same Type and either both MACs are
                // null or both hold the same bytes.
                var foundInterface = networkInterfaces.Find(i => i.Type == addedInterface.Type &&
                    ((i.MacAddress == null && addedInterface.MacAddress == null) ||
                    (i.MacAddress != null && addedInterface.MacAddress != null && i.MacAddress.SequenceEqual(addedInterface.MacAddress))));
                // A new interface is appended; a match is overwritten in place through CopyTo, so
                // the list keeps its original object, which references held elsewhere still point
                // to.
                if (foundInterface == null)
                    networkInterfaces.Add(addedInterface);
                else
                    addedInterface.CopyTo(foundInterface);
            }
        }

        /// <summary>
        /// Unlike NetworkInterfaceInfo.IsNetworkInterfacesEquivalent, this ignores Type and
        /// compares only the MAC bytes, treating two null MACs, or two null interfaces, as equal.
        /// </summary>
        private bool IsMacAddressEquivalent(INetworkInterfaceInfo left, INetworkInterfaceInfo right)
        {
            return (left == null && right == null) || (left != null && right != null &&
                ((left.MacAddress == null && right.MacAddress == null) || (left.MacAddress != null && right.MacAddress != null && left.MacAddress.SequenceEqual(right.MacAddress))));
        }

        // return true if left and right are non-null and equal or if left and right are both null and false otherwise
        public static bool operator ==(DeviceInfo left, DeviceInfo right)
        {
            // Casting to object avoids calling this operator again while the nulls are checked.
            if ((object)left == null || (object)right == null)
                return (object)left == (object)right;

            if (left.NetworkInterfaces.Count != right.NetworkInterfaces.Count)
                return false;

            foreach (var leftInterface in left.NetworkInterfaces)
            {
                // Each left interface is paired with the first right interface of the same Type
                // and must then match on every property through NetworkInterfaceInfo's ==.
                var rightInterface = right.NetworkInterfaces.Find(i => i.Type == leftInterface.Type);
                if (rightInterface == null || leftInterface != rightInterface)
                    return false;
            }

            // Only these four scalar fields join the interface check; DataPort, channel, series,
            // login, password and the rest do not affect equality.
            return (left.WebPort == right.WebPort &&                
                left.Model == right.Model &&
                left.Name == right.Name &&
                left.FirmwareVersion == right.FirmwareVersion);
        }

        // return false if left and right are non-null and equal or if left and right are both null and true otherwise
        public static bool operator !=(DeviceInfo left, DeviceInfo right) { return !(left == right); }

        /// <summary>
        /// XOR mixes the interface hashes independently of their order, and the scalar part uses
        /// the same four fields that == compares.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            foreach (var ni in NetworkInterfaces)
                hash ^= ni.GetHashCode();


            hash ^= WebPort.GetHashCode();
            if (Model != null)
                hash ^= Model.GetHashCode();
            if (Name != null)
                hash ^= Name.GetHashCode();
            if (FirmwareVersion != null)
                hash ^= FirmwareVersion.GetHashCode();

            return hash;
        }

        /// <summary>
        /// An object that is not a DeviceInfo is compared with the base Equals.
        /// </summary>
        public override bool Equals(object obj) { return obj is DeviceInfo ? this == (DeviceInfo)obj : base.Equals(obj); }

        public bool Equals(IDeviceInfo other) { return this == (DeviceInfo)other; }


        public virtual object Clone()
        {
            // MemberwiseClone leaves the copy pointing at the same interface list, so the list
            // reference is replaced with the DeepClone result.
            var result = (DeviceInfo)this.MemberwiseClone();

            if (this.networkInterfaces != null)
                result.networkInterfaces = this.networkInterfaces.DeepClone();

            return result;
        }


        public override string ToString()
        {
            var result = new StringBuilder(GetType().Name + ":\n\t");
            result.AppendFormat("{0}={1}", "SearchSessionId", SearchSessionId);
            result.AppendFormat(", {0}={1}", "Name", Name);
            result.AppendFormat(", {0}={1}", "Model", Model);
            result.AppendFormat(", {0}={1}", "FirmwareVersion", FirmwareVersion);
            result.AppendFormat(", {0}={1}", "AnswererIPAddress", AnswererIPAddress);
            result.AppendFormat(", {0}={1}", "WebPort", WebPort);
            result.AppendFormat(", {0}={1}", "DataPort", DataPort);
            result.AppendFormat(", {0}={1}", "ChannelTotal", ChannelTotal);
            result.AppendFormat(", {0}={1}", "Channel", Channel);
            result.AppendFormat(", {0}={1}", "Series", Series);
            result.AppendFormat(", {0}={1}", "Login", Login);
            // The password is shown as "***" when it is set and as empty otherwise, so it never
            // appears in the text.
            result.AppendFormat(", {0}={1}", "Password", string.IsNullOrEmpty(Password) ? "" : "***");
            result.AppendFormat(", {0}={1}", "LastDetectionTime", LastDetectionTime.ToString("dd.MM.yyyy hh:mm:ss.fff"));

            var i = 0;
            // Each interface goes on its own line under its list position, which is the value
            // MainNetworkInterfaceIndex refers to.
            foreach (var ni in NetworkInterfaces)
                result.AppendFormat("\n\t[{0}] {1}", i++, ni);

            result.AppendFormat("\n\t{0}={1}", "MainNetworkInterfaceIndex", MainNetworkInterfaceIndex);

            return result.ToString();
        }
    }

    /// <summary>
    /// Event data that carries a single DeviceInfo, which can be set only through the constructor.
    /// </summary>
    public class DeviceInfoEventArgs : EventArgs
    {
        public DeviceInfo DeviceInfo { get; private set; }

        public DeviceInfoEventArgs(DeviceInfo deviceInfo) { this.DeviceInfo = deviceInfo; }
    }
}
