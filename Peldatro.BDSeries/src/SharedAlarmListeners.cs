/*
 * Holds camera alarm data: AlarmStatusOutput keeps raw status bytes with a receipt timestamp,
 * while AlarmString carries channel, detector, type and state, and MotionString adds a detected
 * level.
 */
using Peldatro.Camera;
using Peldatro.MotionDetection;
using System;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Alarm status received from the camera.
    /// </summary>
    public class AlarmStatusOutput
    {
        public byte StatusSensorAlarm;
        public byte StatusMotionAlarm;
        public byte StatusAlarmOutput;
        public byte DetectorId;
        /// <summary>
        /// Stamped with local time when the object is constructed, not taken from the camera.
        /// </summary>
        public DateTime Date = DateTime.Now;
    }

    /// <summary>
    /// Alarm message parsed from the camera's alarm string.
    /// </summary>
    public class AlarmString
    {
        public int Channel;
        public int Detector;
        public AlarmType Type;
        public AlarmState State;

        public AlarmString()
        {
            Channel = 0;
            Detector = 0;
            Type = default(AlarmType);
            State = AlarmState.None;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so defaults are set first and then overwritten.
        /// </summary>
        public AlarmString(int channel, int detector, AlarmType type, AlarmState state) : this()
        {
            Channel = channel;
            Detector = detector;
            Type = type;
            State = state;
        }
    }

    /// <summary>
    /// Motion detection message with the detected level.
    /// </summary>
    public class MotionString : AlarmString
    {
        public int Level;

        public MotionString()
        {
            // The implicit base() call has already set Type to the enum default, so this replaces
            // it with Motion.
            Type = AlarmType.Motion;
            Level = 0;
        }

        /// <summary>
        /// Passes AlarmType.Motion itself, so callers cannot choose another type.
        /// </summary>
        public MotionString(int channel, int detector, int level, AlarmState state) : base(channel, detector, AlarmType.Motion, state)
        {
            Level = level;
        }
    }
}
