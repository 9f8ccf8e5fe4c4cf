/*
 * Converts a day's list of schedule intervals to and from the device's CGI key/value form.
 * ParseGetResponse overwrites fields of intervals already in the list using the parsed response
 * lines, and FillSetRequest appends five query parameters per interval to a request string. Both
 * directions number intervals from 1, so list position i maps to key index i+1. The parser looks
 * up lowercase keys that may carry a schedule-number suffix, while the writer emits mixed-case
 * keys with no suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.BSeries.Support;
using ScheduleElement = VideoSource.ScheduleElement;

namespace Peldatro.BSeries.API
{
    internal static class DailyScheduleHelper
    {
        /// <summary>
        /// Only intervals already in the list are updated, so the list length, not the response,
        /// decides how many indexes are looked up. A missing key leaves that field unchanged.
        /// scheduleNumberStr is appended to every key: for example, i = 0 with suffix "2" looks up
        /// "time1switch2".
        /// </summary>
        public static void ParseGetResponse(Hashtable bodyLines, List<ScheduleElement> intervals, string scheduleNumberStr = "")
        {
            // Start and Finish are rebuilt on today's date, because only hour and minute come from
            // the device.
            var today = DateTime.Today;

            for (int i = 0; i < intervals.Count; i++)
            {
                string parameterName;

                parameterName = string.Format("time{0}switch{1}", i + 1, scheduleNumberStr);
                if (bodyLines.Contains(parameterName))
                {
                    // Any value other than "open" marks the interval inactive.
                    intervals[i].Active = bodyLines[parameterName].ToString() == "open";
                }

                parameterName = string.Format("time{0}_bgnhour{1}", i + 1, scheduleNumberStr);
                if (bodyLines.Contains(parameterName))
                {
                    // The hour resets Start to midnight today plus that hour, so the minute step
                    // below must run after it; for example, hour 7 then minute 30 gives 07:30
                    // today.
                    intervals[i].Start = today.AddHours(Convert.ToInt32(bodyLines[parameterName].ToString()));
                }

                parameterName = string.Format("time{0}_bgnminute{1}", i + 1, scheduleNumberStr);
                if (bodyLines.Contains(parameterName))
                {
                    // If the hour key was absent, the minutes are added to whatever Start already
                    // held.
                    intervals[i].Start = intervals[i].Start.AddMinutes(Convert.ToInt32(bodyLines[parameterName].ToString()));
                }

                parameterName = string.Format("time{0}_endhour{1}", i + 1, scheduleNumberStr);
                if (bodyLines.Contains(parameterName))
                {
                    intervals[i].Finish = today.AddHours(Convert.ToInt32(bodyLines[parameterName].ToString()));
                }

                parameterName = string.Format("time{0}_endminute{1}", i + 1, scheduleNumberStr);
                if (bodyLines.Contains(parameterName))
                {
                    intervals[i].Finish = intervals[i].Finish.AddMinutes(Convert.ToInt32(bodyLines[parameterName].ToString()));
                }
            }
        }

        /// <summary>
        /// Appends to requestStr in place. The index starts at 1 to match the numbering
        /// ParseGetResponse reads. Only the hour and minute of Start and Finish are sent, so their
        /// date and seconds are dropped. An empty list appends nothing.
        /// </summary>
        public static void FillSetRequest(List<ScheduleElement> dailySchedule, ref string requestStr)
        {
            for (int i = 1; i < dailySchedule.Count + 1; i++)
            {
                var interval = dailySchedule[i - 1];

                // Active maps to "open" and inactive to "close", the same words the parser reads
                // back.
                requestStr += string.Format("&Time{0}Switch={1}",
                    i,
                    interval.Active ? "open" : "close");

                requestStr += string.Format("&Time{0}_BgnHour={1}",
                    i, interval.Start.Hour);

                requestStr += string.Format("&Time{0}_BgnMinute={1}",
                    i, interval.Start.Minute);

                requestStr += string.Format("&Time{0}_EndHour={1}",
                    i, interval.Finish.Hour);

                requestStr += string.Format("&Time{0}_EndMinute={1}",
                    i, interval.Finish.Minute);
            }
        }
    }
}
