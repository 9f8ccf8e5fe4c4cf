/*
 * Holds one schedule interval: days of the week, begin and end times, an active flag and an
 * integer index used to find it in a list. GetIntervalByIndex picks an interval from a list by
 * that index, and Clone makes a copy whose day list is a new list.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.MotionDetection
{
    public class ScheduleInterval : ICloneable
    {
        private DateTime beginTime;
        private DateTime endTime;
        private int index;

        public DateTime BeginTime
        {
            get { return beginTime; }
            set { beginTime = value; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public bool IsActive { get; set; }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        private List<DayOfWeek> days = new List<DayOfWeek>();

        public ScheduleInterval()
        {

        }
        /// <summary>
        /// Each element of the untyped array is cast to DayOfWeek as it is enumerated.
        /// </summary>
        public ScheduleInterval(Array days)
        {
            foreach (DayOfWeek dayOfWeek in days)
            {
                this.days.Add(dayOfWeek);
            }
        }
        public ScheduleInterval(DayOfWeek[] days, DateTime beginTime, DateTime endTime)
        {
            this.days.AddRange(days);
            this.beginTime = beginTime;
            this.endTime = endTime;
        }

        /// <summary>
        /// Returns the first interval whose Index matches; when none does, it returns a new empty
        /// interval with Index 0 rather than null, so a miss cannot be told apart from a match by a
        /// null check.
        /// </summary>
        public static ScheduleInterval GetIntervalByIndex(List<ScheduleInterval> intervals, int index)
        {
            foreach (ScheduleInterval interval in intervals)
            {

                if (interval.Index == index)
                {
                    return interval;
                }
            }

            return new ScheduleInterval();
        }

        public object Clone()
        {
            ScheduleInterval copySchedule = new ScheduleInterval();
            foreach (var dayOfWeek in this.days)
            {
                copySchedule.days.Add(dayOfWeek);
            }

            copySchedule.beginTime = this.beginTime;
            copySchedule.endTime = this.endTime;
            copySchedule.index = this.index;


            return copySchedule;
        }
    }
}
