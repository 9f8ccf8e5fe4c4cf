/*
 * Keeps one channel's settings and its list of named streams, filled from key/value dictionaries.
 * Update reads channel-level keys. UpdateStream passes a stream's values on to the stream whose
 * name matches. AddStream and UpdateStream both lock the Streams list, so they never run against
 * it at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.MotionDetection;

namespace Peldatro.BDRSeries
{
    class ChannelItem : IChannelItem
    {
        public Int32 Number { get; protected set; }

        public String Host { get; set; }

        public String Name { get; set; }

        public List<IStreamItem> Streams { get; protected set; }

        public Boolean IsActive { get; set; }

        // Маска, задающая расписание ведения записи
        public List<ScheduleInterval> recordSchedule { get; protected set; }

        public ChannelItem()
        {
            Streams = new List<IStreamItem>();
        }

        /// <summary>
        /// Adds the stream only if no stream with the same Name exists, and returns false for a
        /// duplicate. The check and the add happen under one lock, so two callers cannot both add
        /// the same name.
        /// </summary>
        protected Boolean AddStream(IStreamItem stream)
        {
            lock (Streams)
            {
                if (!Streams.Any(s => s.Name == stream.Name))
                {
                    Streams.Add(stream);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keys match case-insensitively through ToLower, and unknown keys are ignored. "state"
        /// means active only when its text is exactly "Y", so "y" or "yes" leaves IsActive false.
        /// </summary>
        public virtual void Update(Dictionary<String, Object> channelInfo)
        {
            foreach (var key in channelInfo.Keys)
            {
                switch (key.ToLower())
                {
                    case "name":
                        Name = Convert.ToString(channelInfo[key]);
                        break;
                    case "ip":
                        Host = Convert.ToString(channelInfo[key]);
                        break;
                    case "state":
                        IsActive = Convert.ToString(channelInfo[key]) == "Y";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Matches streamName case-sensitively against each stream's Name. It hands streamInfo to
        /// the first match's own Update.
        /// </summary>
        public virtual Boolean UpdateStream(String streamName, Dictionary<String, Object> streamInfo)
        {
            lock (Streams)
            {
                var stream = Streams.Find(s => s.Name == streamName);
                if (stream != null)
                {
                    stream.Update(streamInfo);
                    return true;
                }
            }

            // Returns false when no stream with that name was found.
            return false;
        }
    }
}
