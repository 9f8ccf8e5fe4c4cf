using System;
using System.Collections.Generic;

namespace VideoSource
{
    /// <summary>
    /// A time interval with both bounds included. Two intervals are equal when both bounds are
    /// equal; they are ordered by the low bound, then by the high bound.
    /// </summary>
    [Serializable]
    public class TimeSpanBound : ICloneable, IComparable<TimeSpanBound>
    {
        public DateTime lowBound;
        public DateTime highBound;

        /// <summary>
        /// The whole time axis, used where no scope is given.
        /// </summary>
        public TimeSpanBound() : this(DateTime.MinValue, DateTime.MaxValue)
        {
        }

        public TimeSpanBound(DateTime lowBound, DateTime highBound)
        {
            this.lowBound = lowBound;
            this.highBound = highBound;
        }

        public double TotalMilliseconds { get { return (highBound - lowBound).TotalMilliseconds; } }
        public double TotalMinutes { get { return (highBound - lowBound).TotalMinutes; } }
        public double TotalDays { get { return (highBound - lowBound).TotalDays; } }

        public bool Contains(DateTime time)
        {
            return lowBound <= time && time <= highBound;
        }

        /// <summary>
        /// True when the intervals overlap or the gap between them is at most mergeSeconds.
        /// </summary>
        public bool IntersectsWith(TimeSpanBound other, int mergeSeconds)
        {
            return other.lowBound <= highBound.AddSeconds(mergeSeconds)
                && lowBound <= other.highBound.AddSeconds(mergeSeconds);
        }

        public int CompareTo(TimeSpanBound other)
        {
            if (other is null)
                return 1;
            int result = lowBound.CompareTo(other.lowBound);
            return result != 0 ? result : highBound.CompareTo(other.highBound);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The length of the interval in whole seconds, e.g. "00:30:00" or "1.00:00:00".
        /// </summary>
        public override string ToString()
        {
            return TimeSpan.FromSeconds(Math.Floor((highBound - lowBound).TotalSeconds)).ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is TimeSpanBound other && lowBound == other.lowBound && highBound == other.highBound;
        }

        public override int GetHashCode()
        {
            return lowBound.GetHashCode() ^ highBound.GetHashCode();
        }

        public static bool operator ==(TimeSpanBound x, TimeSpanBound y)
        {
            if (x is null) return y is null;
            return x.Equals(y);
        }

        public static bool operator !=(TimeSpanBound x, TimeSpanBound y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// Orders intervals as TimeSpanBound.CompareTo does.
    /// </summary>
    public class TimeSpanBoundComparer : IComparer<TimeSpanBound>
    {
        public int Compare(TimeSpanBound x, TimeSpanBound y)
        {
            if (x is null) return y is null ? 0 : -1;
            return x.CompareTo(y);
        }
    }
}
