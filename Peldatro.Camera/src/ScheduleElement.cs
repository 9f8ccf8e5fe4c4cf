using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Represents one element of schedule
    /// </summary>
    public class ScheduleElement : ICloneable
    {
        DateTime start;
        /// <summary>
        /// Specify start of time range
        /// </summary>
        public DateTime Start { get { return start; } set {start = value; } }

        DateTime finish;
        /// <summary>
        /// Specify finish of time range
        /// </summary>
        public DateTime Finish { get { return finish; } set { finish = value; } }

        bool active;
        /// <summary>
        /// Specify is range active
        /// </summary>
        public bool Active { get { return active; } set { active = value; } }

        /// <summary>
        /// Returns the time range as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string displayStr;

            // A finish on a later day at midnight is shown as 24:00, so 22:00 to next-day 0:00
            // reads "22:00 - 24:00". Whole dates are compared, so a range crossing a month end is
            // shown the same way.
            if (finish.Date > start.Date && finish.ToString("H:mm") == "0:00")
                displayStr =  start.ToString("H:mm") + " - 24:00";
            else
                displayStr =  start.ToString("H:mm") + " - " + finish.ToString("H:mm");
            
            return displayStr;
        }

        /// <summary>
        /// Define is two instances of class equal or not
        /// </summary>
        /// <param name="scheduleElement1">The first instance</param>
        /// <param name="scheduleElement2">The second instance</param>
        /// <returns></returns>
        public static bool operator ==(ScheduleElement scheduleElement1, ScheduleElement scheduleElement2)
        {
            // Null operands must be handled before field access; object.Equals gives true only
            // when both are null.
            if (object.Equals(scheduleElement1, null) || object.Equals(scheduleElement2, null))
                return object.Equals(scheduleElement1, scheduleElement2);

            // Equal only when start, finish and active all match exactly, including the date part
            // and ticks.
            if (scheduleElement1.start.Equals(scheduleElement2.start) &&
                scheduleElement1.finish.Equals(scheduleElement2.finish) &&
                scheduleElement1.active == scheduleElement2.active)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Define is two instances of class equal or not
        /// </summary>
        /// <param name="scheduleElement1">The first instance</param>
        /// <param name="scheduleElement2">The second instance</param>
        /// <returns></returns>
        public static bool operator !=(ScheduleElement scheduleElement1, ScheduleElement scheduleElement2)
        {
            // Defined through == so both operators always agree.
            if (scheduleElement1 == scheduleElement2)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns the hash code for this instance
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same fields that == compares, so elements equal by value hash alike.
            return start.GetHashCode() ^ finish.GetHashCode() ^ active.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current object
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var se = obj as ScheduleElement;
            // The ScheduleElement == operator runs here, handling the null case of a failed cast.
            if (se == null)
                return false;

           return (se == this);
        }

        /// <summary>
        /// Initializes new instance of the ScheduleElement class
        /// </summary>
        public ScheduleElement()
        {
            start = DateTime.MinValue;
            finish = DateTime.MinValue;
            active = false;
        }

        /// <summary>
        /// Initializes new instance of the ScheduleElement class using specified values
        /// </summary>
        /// <param name="st">Start of time range</param>
        /// <param name="fn">Finish of time range</param>
        /// <param name="act">Specify is range active</param>
        public ScheduleElement(DateTime st, DateTime fn, bool act)
        {
            start = st;
            finish = fn;
            active = act;
        }

        /// <summary>
        /// Initializes new instance of the ScheduleElement class using specified string
        /// </summary>
        /// <param name="elem">String of schedule element</param>
        public ScheduleElement(string elem)
        {
            // Expects "active_start_finish", e.g. "True_08:00_17:30"; fewer than three parts
            // throws IndexOutOfRangeException, and bad values throw FormatException.
            string[] elemprop = elem.Split('_');
            active = Convert.ToBoolean(elemprop[0]);
            start = Convert.ToDateTime(elemprop[1]);
            finish = Convert.ToDateTime(elemprop[2]);
        }

        /// <summary>
        /// Create a new object that is a copy of the current instance
        /// </summary>
        public object Clone()
        {
            ScheduleElement newElement = new ScheduleElement();
            // DateTime is a value type, so copying the fields keeps full precision and kind.
            newElement.start = start;
            newElement.finish = finish;
            newElement.active = active;

            return newElement;
        }
    }
}
