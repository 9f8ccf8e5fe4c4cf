/*
 * Extends StorageConfig with three optional recording settings held in plain backing fields; the
 * accessors do no validation or conversion.
 */
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represent a model of the upnp device storage settings 
    /// </summary>
    public class MemoryCardConfig : Peldatro.Camera.StorageConfig
    {
        /// <summary>
        /// Null means unset; any integer is accepted, including negative values.
        /// </summary>
        private int? preAlarm;
        public int? PreAlarm
        {
            get { return this.preAlarm; }
            set { this.preAlarm = value; }
        }

        private int? postAlarm;
        public int? PostAlarm
        {
            get { return this.postAlarm; }
            set { this.postAlarm = value; }
        }

        /// <summary>
        /// Kept as raw text, with no restriction on allowed values.
        /// </summary>
        private string overwrite;
        public string Overwrite
        {
            get { return this.overwrite; }
            set { this.overwrite = value; }
        }
    }
}
