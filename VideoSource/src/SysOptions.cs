using System;

namespace VideoSource
{
    /// <summary>
    /// Camera identity and firmware settings. Every member is a value type or a string, so the
    /// shallow copy made by Clone gives an independent copy.
    /// </summary>
    [Serializable]
    public class SysOptions : IAMSysOptions
    {
        #region SysOptions Members
        /// <summary>
        /// Were system options changed
        /// </summary>
        public bool SysNameChanged { get; set; }

        /// <summary>
        /// Name of the camera.
        /// </summary>
        public string SysName { get; set; }

        /// <summary>
        /// Model number of the camera.
        /// </summary>
        public string SysModel { get; set; }

        /// <summary>
        /// Number of sensor inputs of the camera.
        /// </summary>
        public byte SysInputNum { get; set; }

        /// <summary>
        /// Type of the camera.
        /// </summary>
        public byte SysType { get; set; }

        /// <summary>
        /// Video standard of the camera.
        /// </summary>
        public byte SysVideoFormat { get; set; }

        /// <summary>
        /// Language of the camera.
        /// </summary>
        public byte SysLanguage { get; set; }

        /// <summary>
        /// Video standard of the camera
        /// </summary>
        public Peldatro.AudioVideoFormats.TVSystem SysStandart { get; set; }

        /// <summary>
        /// Serial ID of the camera.
        /// </summary>
        public UInt32 SysID { get; set; }

        /// <summary>
        /// Firmware version of the camera.
        /// </summary>
        public string SysVer { get; set; }

        /// <summary>
        /// Firmware date of the camera.
        /// </summary>
        public string SysBuildDate { get; set; }

        /// <summary>
        /// Web version of the camera.
        /// </summary>
        public string SysWebVer { get; set; }

        /// <summary>
        /// Firmware version of the camera's controller.
        /// </summary>
        public string ControllerFirmwareVersion { get; set; }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone is enough here because no member is a mutable reference type.
            return MemberwiseClone();
        }

        #endregion
    }
}
