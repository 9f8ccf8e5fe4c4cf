/*
 * Plain settings holders for ZenroRel recording: stream type, limit type, package time and size,
 * and a weekly schedule. They come with an online-recording state and timeout, and each can copy
 * itself.
 */
using VideoSource;
using Peldatro.DeviceStreamReceptionInterface;
using System.Collections;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using ScheduleElement = Peldatro.Camera.ScheduleElement;

namespace Peldatro.BSeries.ZenroRel
{
    public class RecordConfig
    {
        public StreamType? StreamType { get; set; }
        public RecordLimitType RecordLimitType { get; set; }
        public uint? PackageTime { get; set; }
        public uint? PackageSize { get; set; }
        public Hashtable WeeklySchedule { get; set; }

        /// <summary>
        /// The source schedule is read with integer keys from 0 to Count-1, and each element is
        /// cloned into a new Hashtable under the same key. A null source schedule leaves the copy's
        /// schedule null.
        /// </summary>
        protected RecordConfig(RecordConfig clone)
        {
            StreamType = clone.StreamType;
            RecordLimitType = clone.RecordLimitType;
            PackageTime = clone.PackageTime;
            PackageSize = clone.PackageSize;
            if (clone.WeeklySchedule != null)
            {
                WeeklySchedule = new Hashtable();
                for (int i = 0; i < clone.WeeklySchedule.Count; i++)
                {
                    var elem = (ScheduleElement)clone.WeeklySchedule[i];
                    WeeklySchedule.Add(i, (ScheduleElement)elem.Clone());
                }
            }
        }

        /// <summary>
        /// A new config starts with an empty, non-null schedule.
        /// </summary>
        public RecordConfig() { WeeklySchedule = new Hashtable(); }

        public virtual object Clone() { return new RecordConfig(this); }
    }

    public class RecordOnlineConfig : System.ICloneable
    {
        public RecordOnlineState State { get; set; }
        public ushort? Timeout { get; set; }

        public RecordOnlineConfig() { }

        public object Clone()
        {
            // A shallow copy; both properties are copied by value.
            return MemberwiseClone();
        }
    }
}
