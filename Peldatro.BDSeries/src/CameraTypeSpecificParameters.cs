/*
 * Holds BD series per-camera settings: stream format, OSD switches and title, motion and sensor
 * delays, motion schedules, PTZ settings, detector port, transport choice and network timeouts.
 * Clone makes a copy whose lists, schedule arrays and timeout aggregator are not shared with the
 * source. Serialization is done by reflection: GetObjectData writes every instance field of the
 * runtime type that is not marked [NonSerialized], and the serialization constructor first applies
 * the normal defaults, then overwrites only the fields it can read back as non-null. The binder
 * redirects one type name during deserialization to the StreamFormat type imported here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Schedule;
using VideoSource;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class CameraTypeSpecificParameters : ICloneable, ISerializable, ICameraTypeSpecificParameters
    {
        public StreamFormat videoFormat = StreamFormat.NONE;

        public byte DateOSD;

        public byte TimeOSD;

        public byte WeekOSD;

        public byte TitleOSD;

        public byte BitrateOSD;

        public string Title = "";
               
        public uint motionAlarmDelay;

        public int programSensorDelay;

        public PTZSettings ptzSetting;

        public bool isShared;

        /// <summary>
        /// Initialised to empty lists, so a new instance never holds null here; Clone copies both
        /// lists.
        /// </summary>
        public List<int> programMotionDelayList = new List<int>();

        public List<ScheduleTask[]> motionDetectionScheduleList = new List<ScheduleTask[]>();

        private ushort _detectorPort;

        /// <summary>
        /// The setter raises DetectorPortChanged only when the value really differs, and nothing in
        /// this class clears it. Assigning the same port twice leaves the flag untouched.
        /// </summary>
        public ushort detectorPort
        {
            get { return _detectorPort; }
            set
            {
                if (_detectorPort != value)
                {
                    _detectorPort = value;
                    DetectorPortChanged = true;
                }
            }
        }

        public bool DetectorPortChanged { get; set; } = false;

        public bool isRTSPUsed = true;

        public NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.TCP;

        /// <summary>
        /// Starts as NetworkTimeoutAggregator.MaximumDefault; Clone gives each copy its own clone
        /// of it.
        /// </summary>
        public INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;

        public ushort PtzMinCommandTime;

        /// <summary>
        /// MemberwiseClone copies every field, then the aggregator, the delay list and each
        /// schedule array (through DeepClone) are replaced with new copies. ptzSetting is not
        /// re-created here.
        /// </summary>
        public object Clone()
        {
            CameraTypeSpecificParameters cld = (CameraTypeSpecificParameters)this.MemberwiseClone();
            cld.networkTimeouts = (INetworkTimeoutAggregator)networkTimeouts.Clone();
            cld.programMotionDelayList = new List<int>(programMotionDelayList.ToArray());
            cld.motionDetectionScheduleList = new List<ScheduleTask[]>(motionDetectionScheduleList.Count);
            foreach (var item in motionDetectionScheduleList)
            {
                cld.motionDetectionScheduleList.Add(item.DeepClone());
            }

            return cld;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Records the runtime type, so a derived instance is rebuilt as that type, and
            // info.ObjectType then drives the field enumeration.
            info.SetType(this.GetType());

            Type type = info.ObjectType;
            foreach (var memberInfo in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!memberInfo.IsNotSerialized)
                    info.AddValue(memberInfo.Name, memberInfo.GetValue(this));
            }
        }

        /// <summary>
        /// _detectorPort starts at 0, so unless motionDetectorSignalPort is 0, this assignment goes
        /// through the setter and leaves DetectorPortChanged true right after construction.
        /// </summary>
        public CameraTypeSpecificParameters()
        {
            detectorPort = BDSeriesConstant.motionDetectorSignalPort;
            ptzSetting = new PTZSettings();
        }

        /// <summary>
        /// Calls this() first, so fields missing from the stream keep constructor and initializer
        /// defaults. GetValue throws for a name absent from the data; that exception is swallowed,
        /// and val stays null. Fields are written with SetValue, bypassing the detectorPort setter,
        /// so DetectorPortChanged takes its stored value when one exists.
        /// </summary>
        public CameraTypeSpecificParameters(SerializationInfo info, StreamingContext context)
            : this()
        {
            foreach (var memberInfo in info.ObjectType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                object val = null;
                try
                {
                    val = info.GetValue(memberInfo.Name, memberInfo.FieldType);
                }
                catch (System.Exception)
                {
                    
                }
                if (!memberInfo.IsNotSerialized && val != null)
                    memberInfo.SetValue(this, val);
            }
        }
    }

    internal class CameraTypeSpecificParametersDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize;
            // A stream naming VideoSource.StreamFormat is bound to the StreamFormat type imported
            // in this file; any other name is resolved as "type, assembly", which Type.GetType
            // returns as null when it cannot be found.
            if (typeName == "VideoSource.StreamFormat")
                typeToDeserialize = typeof(StreamFormat);
            else
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            return typeToDeserialize;
        }
    }
}
