/*
 * Turns a list of schedule records into one compact line of text. It puts each record's interval
 * into a per-day bucket, and the bucket is an alarm bucket or a period bucket depending on
 * RecordType. The loop fills fourteen string buckets. Two passes then join the non-empty buckets
 * in Monday-to-Sunday order, and the result puts "Alarm:" before the alarm group and "Period:"
 * before the period group. Input order matters only within a single day, because the code fixes
 * the order of the days in the output.
 */
using System.Collections.Generic;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Holds the extension method, so any List&lt;ScheduleSerializable&gt; can call
    /// list.ToStringFormat() directly.
    /// </summary>
    public static class  ExtededClass
    {
        /// <summary>
        /// Returns an empty string for an empty list, or for a list whose DayWeek values all fall
        /// outside 0 to 6. For example, Monday type 1 08:00-09:00, Monday type 1 12:00-13:00 and
        /// Wednesday type 2 10:00-11:00 give
        /// "Alarm:mon&lt;08:00-09:00,12:00-13:00&gt;Period:wed&lt;10:00-11:00&gt;". A null list
        /// throws when the foreach starts, because nothing checks for it.
        /// </summary>
        public static string ToStringFormat(this List<ScheduleSerializable> source)
        {
            string result = "";
            string alarm = "";
            string period = "";
            // Each bucket starts as its bare day prefix. Later comparisons against that prefix are
            // how the code tells an untouched bucket from a filled one, and a filled bucket is
            // always longer because every append adds an interval.
            string forMonday = "mon<";
            string forTuesday = "tue<";
            string forWednesday = "wed<";
            string forThursday = "thu<";
            string forFriday = "fri<";
            string forSaturday = "sat<";
            string forSunday = "sun<";
            // The P-suffixed buckets collect every record whose RecordType is not 1, so any value
            // other than 1, not just one specific code, lands in the period group.
            string forMondayP = "mon<";
            string forTuesdayP = "tue<";
            string forWednesdayP = "wed<";
            string forThursdayP = "thu<";
            string forFridayP = "fri<";
            string forSaturdayP = "sat<";
            string forSundayP = "sun<";
            foreach (var item in source)
            {
                // DayWeek 0 maps to mon and 6 maps to sun. A value outside 0 to 6 matches no case,
                // and the record is dropped without any error.
                switch (item.DayWeek)
                {
                    case 0:
                        if (item.RecordType == 1)
                        {
                            // A comma goes only before the second and later intervals of a bucket,
                            // so a single interval stays as mon<08:00-09:00 with no leading
                            // separator.
                            if (forMonday != "mon<")
                            {
                                forMonday += ",";
                            }
                            // Intervals are appended in list order with no sorting and no removal
                            // of duplicates, so a repeated record appears twice in the text.
                            forMonday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            // The period bucket follows the same separator rule. Alarm commas and
                            // period commas are tracked separately because each bucket is compared
                            // with its own prefix.
                            if (forMondayP != "mon<")
                            {
                                forMondayP += ",";
                            }
                            forMondayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 1:
                        if (item.RecordType == 1)
                        {
                            if (forTuesday != "tue<")
                            {
                                forTuesday += ",";
                            }
                            forTuesday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forTuesdayP != "tue<")
                            {
                                forTuesdayP += ",";
                            }
                            forTuesdayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 2:
                        if (item.RecordType == 1)
                        {
                            if (forWednesday != "wed<")
                            {
                                forWednesday += ",";
                            }
                            forWednesday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forWednesdayP != "wed<")
                            {
                                forWednesdayP += ",";
                            }
                            forWednesdayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 3:
                        if (item.RecordType == 1)
                        {
                            if (forThursday != "thu<")
                            {
                                forThursday += ",";
                            }
                            forThursday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forThursdayP != "thu<")
                            {
                                forThursdayP += ",";
                            }
                            forThursdayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 4:
                        if (item.RecordType == 1)
                        {
                            if (forFriday != "fri<")
                            {
                                forFriday += ",";
                            }
                            forFriday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forFridayP != "fri<")
                            {
                                forFridayP += ",";
                            }
                            forFridayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 5:
                        if (item.RecordType == 1)
                        {
                            if (forSaturday != "sat<")
                            {
                                forSaturday += ",";
                            }
                            forSaturday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forSaturdayP != "sat<")
                            {
                                forSaturdayP += ",";
                            }
                            forSaturdayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                    case 6:
                        if (item.RecordType == 1)
                        {
                            if (forSunday != "sun<")
                            {
                                forSunday += ",";
                            }
                            forSunday += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        else
                        {
                            if (forSundayP != "sun<")
                            {
                                forSundayP += ",";
                            }
                            forSundayP += item.IntervalBegin.ToString("HH:mm") + "-" + item.IntervalEnd.ToString("HH:mm");
                        }
                        break;
                }
            }

            // Closing each non-empty bucket with > gives segments like mon<...>. Empty days are
            // left out entirely rather than written as mon<>.
            if (forMonday != "mon<")
            {
                alarm += forMonday + ">";
            }
            if (forTuesday != "tue<")
            {
                alarm += forTuesday + ">";
            }
            if (forWednesday != "wed<")
            {
                alarm += forWednesday + ">";
            }
            if (forThursday != "thu<")
            {
                alarm += forThursday + ">";
            }
            if (forFriday != "fri<")
            {
                alarm += forFriday + ">";
            }
            if (forSaturday != "sat<")
            {
                alarm += forSaturday + ">";
            }
            if (forSunday != "sun<")
            {
                alarm += forSunday + ">";
            }

            // The period buckets are joined in the same fixed day order, separately from the alarm
            // pass.
            if (forMondayP != "mon<")
            {
                period += forMondayP + ">";
            }
            if (forTuesdayP != "tue<")
            {
                period += forTuesdayP + ">";
            }
            if (forWednesdayP != "wed<")
            {
                period += forWednesdayP + ">";
            }
            if (forThursdayP != "thu<")
            {
                period += forThursdayP + ">";
            }
            if (forFridayP != "fri<")
            {
                period += forFridayP + ">";
            }
            if (forSaturdayP != "sat<")
            {
                period += forSaturdayP + ">";
            }
            if (forSundayP != "sun<")
            {
                period += forSundayP + ">";
            }
            // The alarm group is written first when present, so a list with only non-1 records
            // gives a string that begins directly with Period:.
            if (alarm != "")
            {
                result += "Alarm:" + alarm;
            }
            if (period != "")
            {
                result += "Period:" + period;
            }
            // No separator is placed between the two groups, so the Period: label follows the last
            // > of the alarm group directly.
            return result;
        }
    }
}
