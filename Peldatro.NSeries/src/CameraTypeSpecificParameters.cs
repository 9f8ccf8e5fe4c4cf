/*
 * Holds settings that vary with the camera model: stream format, on-screen display flags and
 * title, alarm delays, profile enables, RTSP and transport choice, network timeouts and detector
 * port. Clone produces an independent copy. Changes to the detector port are tracked in a flag. A
 * serialization binder maps the type name VideoSource.StreamFormat to the StreamFormat type
 * referenced here, so binary data recorded under that name binds whatever assembly name it
 * carries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VideoSource;

using Peldatro.Camera;
using Peldatro.AudioVideoFormats;

namespace Peldatro.NSeries
{
    #region класс, содержащий параметры, которые меняются в зависимости от модели камеры используемой устройством Observer
    /// <summary>
    /// класс, содержащий параметры, которые меняются в зависимости от модели камеры используемой устройством Observer
    /// </summary>
    [Serializable]
    public class CameraTypeSpecificParameters: ICloneable, ICameraTypeSpecificParameters
    {
        public StreamFormat videoFormat;
        public byte DateOSD;
        public byte TimeOSD;
        public byte WeekOSD;
        public byte TitleOSD;
        public byte BitrateOSD;
        public String Title = "";
        public uint motionAlarmDelay;

        /// <summary>
        /// Индикация профилей видеопотока (соответствие профиля)
        /// </summary>
        public List<bool> EnableProfiles = new List<bool>();
        public bool isRTSPUsed = true;
        public NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.TCP;
        public INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
        public int sensorAlarmDelay;

        private ushort _detectorPort = 19999;
        public ushort detectorPort
        {
            get
            {
                return _detectorPort;
            }
            set
            {
                // Assigning the current value again, for example 19999 when the port is already
                // 19999, leaves DetectorPortChanged as it was. This class sets the flag but never
                // clears it.
                if (_detectorPort != value)
                {
                    _detectorPort = value;
                    DetectorPortChanged = true;
                }
            }
        }

        public object Clone()
        {
            CameraTypeSpecificParameters result = new CameraTypeSpecificParameters();
            result.videoFormat = this.videoFormat;
            result.DateOSD = this.DateOSD;
            result.TimeOSD = this.TimeOSD;
            result.WeekOSD = this.WeekOSD;
            result.TitleOSD = this.TitleOSD;
            result.BitrateOSD = this.BitrateOSD;
            result.Title = Title;
            result.motionAlarmDelay = this.motionAlarmDelay;
            result.isRTSPUsed = this.isRTSPUsed;
            result.transportProtocolType = this.transportProtocolType;
            // This goes through the detectorPort setter. If the source port is 8000, the fresh
            // instance's default 19999 differs, so the flag turns true. The next line must then
            // overwrite it with the source's real flag value.
            result.detectorPort = this.detectorPort;
            result.DetectorPortChanged = this.DetectorPortChanged;
            result.sensorAlarmDelay = this.sensorAlarmDelay;
            // A new list is built so that edits to the clone's profiles don't reach the source. A
            // null list stays null.
            result.EnableProfiles = this.EnableProfiles == null ? null : new List<bool>(this.EnableProfiles);
            // networkTimeouts has no null check here and is copied through its own Clone.
            result.networkTimeouts = (INetworkTimeoutAggregator)this.networkTimeouts.Clone();
            return result;
        }

        /// <summary>
        /// Был ли изменен порт детектора
        /// </summary>
        public bool DetectorPortChanged { get; set; }
    }

    class CameraTypeSpecificParametersDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type resultType;
            if (typeName == "VideoSource.StreamFormat")
                resultType = typeof(StreamFormat);
            else
                resultType = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            return resultType;
        }
    }
    #endregion
}
