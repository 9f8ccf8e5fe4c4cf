/*
 * Holds what is known about one device found on the network: its addresses, ports, identity and
 * the time it was detected. Series is worked out from the start of Model unless a value other than
 * Unknown has been assigned. Equality compares eleven fields by value: the ports, the addresses,
 * the formatted MAC, Model and Name. DeviceID, ChannelNum, series, DeviceType and
 * LastDetectionTime are left out. Both Equals overloads and != go through operator ==, and
 * GetHashCode XORs the same eleven fields, so equal instances get equal hashes.
 */
using System;
using VideoSource;
using Peldatro.Camera;
using PELDATRO.Net;

namespace Peldatro.CamSearch
{
    public class DeviceInfo : IEquatable<DeviceInfo>
    {
        public string Model = "";
        public string Name = "";
        public string IPAddress = "";
        public string Mask = "";
        public string Gateway = "";
        public string DNS = "";
        public byte[] MacAddress;
        public string MulticastIPAddress = "";
        public int DataPort = 0;
        public int WebPort = 0;
        public int MulticastPort = 0;
        public int DeviceID = 0;
        public int ChannelNum = 1;
        /// <summary>
        /// Unknown here means no series was assigned, so the Series getter works it out from Model
        /// instead.
        /// </summary>
        CamType series = CamType.Unknown;
        public DVS_MACHINE_TYPE? DeviceType = null;
        /// <summary>
        /// Set when the object is created; it plays no part in equality or hashing.
        /// </summary>
        public DateTime LastDetectionTime = DateTime.Now;

        /// <summary>
        /// Gives the MAC bytes as upper-case hex with a colon separator, or an empty string when no
        /// MAC is set; equality compares this text, not the byte array.
        /// </summary>
        public String MacAddressPresent
        {
            get
            {
                if (MacAddress == null)
                {
                    return "";
                }
                return Peldatro.Core.HexConvert.ByteArrayToString(MacAddress, ":").ToUpper();
            }
        }
        public CamType Series
        {
            get
            {
                // An assigned series takes priority; assigning Unknown brings back the derivation
                // from Model.
                if (series != CamType.Unknown)
                {
                    return series;
                }
                if( string.IsNullOrWhiteSpace( Model ) )
                {
                	return CamType.Unknown;
                }
                // A model shorter than two characters is padded before the two-letter tests, so
                // it can still match the single-letter N or B rules.
                if (Model.PadRight(2).Substring(0, 2).ToUpper() == "BS")
                {
                    return CamType.BSSeries;
                }
                if (Model.PadRight(2).Substring(0, 2).ToUpper() == "BD")
                {
                    return CamType.BDSeries;
                }
                // Order matters, because BS and BD are tested before the single-letter B rule. For
                // example, "bd-100" upper-cases to BD and gives BDSeries, "CD9" or "n12" give
                // NSeries, and "B2" passes the earlier tests and gives BSeries.
                if (Model.PadRight(2).Substring(0, 2).ToUpper() == "CD" || Model.Substring(0, 1).ToUpper() == "N")
                {
                    return CamType.NSeries;
                }
                if (Model.Substring(0, 1).ToUpper() == "B")
                {
                    return CamType.BSeries;
                }
                return CamType.Unknown;
            }
            set
            {
                series = value;
            }
        }
        #region Operator ==
        public static bool operator ==(DeviceInfo left, DeviceInfo right)
        {
            // When either side is null, the result is true only if both are null, which also keeps
            // the field comparisons below from reading a null instance.
            if (System.Object.Equals(left, null) || System.Object.Equals(right, null))
            {
                return System.Object.Equals(left, right);
            }

            return (left.DataPort == right.DataPort &&
                left.DNS == right.DNS &&
                left.Gateway == right.Gateway &&
                left.IPAddress == right.IPAddress &&
                left.MacAddressPresent == right.MacAddressPresent &&
                left.Mask == right.Mask &&
                left.Model == right.Model &&
                left.MulticastIPAddress == right.MulticastIPAddress &&
                left.MulticastPort == right.MulticastPort &&
                left.Name == right.Name &&
                left.WebPort == right.WebPort);
        }
        #region Static operator !=
        public static bool operator !=(DeviceInfo left, DeviceInfo right)
        {
            return (left == right).Not();
        }
        #endregion
        public override int GetHashCode()
        {
            return (this.DataPort.GetHashCode() ^
                this.DNS.GetHashCode() ^
                this.Gateway.GetHashCode() ^
                this.IPAddress.GetHashCode() ^
                this.MacAddressPresent.GetHashCode() ^
                this.Mask.GetHashCode() ^
                this.Model.GetHashCode() ^
                this.MulticastIPAddress.GetHashCode() ^
                this.MulticastPort.GetHashCode() ^
                this.Name.GetHashCode() ^
                this.WebPort.GetHashCode());
        }                
        public override bool Equals(object obj)
        {
            // Any other type, or null, goes to object.Equals, which compares references and so
            // returns false.
            if( obj is DeviceInfo )
            {
                return this == ( DeviceInfo )obj;
            }
            return base.Equals( obj );
        }
        #endregion
        #region IEquatable<DeviceInfo> Members
        public bool Equals(DeviceInfo other)
        {
            return ( this == other );
        }
        #endregion
    }
}
