/*
 * Extends DeviceInfo with a B-series device's identity, type and multicast settings. Each one is a
 * data-contract member with a fixed serialized name, so renaming a property leaves the stored name
 * unchanged.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.NetworkDeviceInfo;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries
{
    [Serializable, DataContract]
    public class BSeriesDeviceInfo : DeviceInfo
    {
        #region Properties

        [DataMember(Name = "DeviceID")]
        public int DeviceID { get; set; }

        /// <summary>
        /// The type is nullable, so a record may carry no machine type.
        /// </summary>
        [DataMember(Name = "DeviceType")]
        public DVS_MACHINE_TYPE? DeviceType { get; set; }

        [DataMember(Name = "MulticastIPAddress")]
        public string MulticastIPAddress { get; set; }

        [DataMember(Name = "MulticastPort")]
        public int MulticastPort { get; set; }

        [DataMember(Name = "DeviceUUID")]
        public string DeviceUUID { get; set; }

        #endregion Properties
    }
}
