/*
 * Builds a motion detector configuration from the key/value pairs an SV device reports, and turns
 * that configuration back into update request strings. CreateFromDeviceResponse reads the detector
 * switch, frame size, sensitivity, a 25-character schedule string for each weekday and a single
 * rectangle, region 0. BuildSetRequests writes the same data as two query strings: one for the
 * event rule switch and one for the motion window, sensitivity and schedules. Both directions
 * share one sensitivity scaler and the same schedule layout, which includes the 23:59/"2400"
 * end-of-day mapping.
 */
namespace Peldatro.SVSeries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;

    using Peldatro.Log4net.Extensions;
    using Peldatro.MotionDetection;
    using Peldatro.Core;

    using log4net;

    using Schedule;

    /// <summary>
    /// Restricts the generic motion detector configuration to what the device supports: one area, a
    /// fixed sensitivity step and no threshold.
    /// </summary>
    public class SVSeriesMotionDetectorConfig : MotionDetectorConfig
    {
        /// <summary>
        /// Задержка тревоги первой области наблюдения
        /// </summary>
        public int AlarmDelay =>
            MonitoredAreas.Count > 0 ? MonitoredAreas[0].AlarmDelay : 0;

        /// <summary>
        /// Shared by both directions: Scale converts the device's sensitivity when parsing, and
        /// ReverseScale converts it back when building requests.
        /// </summary>
        private static readonly ScaleValue sensitivityScaler = new ScaleValue(1, 10, 10, 100);

        /// <summary>
        /// Создание конфига из ответа девайса
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static SVSeriesMotionDetectorConfig CreateFromDeviceResponse(Hashtable response, int alarmDelay)
        {
            // A missing key leaves the matching default in place. A value that is present but not
            // numeric makes Convert.ToInt32 throw. The alarm delay is passed in by the caller
            // instead of being read from the response.
            SVSeriesMotionDetectorConfig config = new SVSeriesMotionDetectorConfig();

            string key = "event_rule_triggerbymotion_enable_0";
            if (response.Contains(key))
            {
                // Only "1" turns the detector on; any other value turns it off.
                config.IsDetectorOn = response[key].ToString() == "1";
            }

            key = "media_profile_resolution_width";
            if (response.Contains(key))
            {
                config.MonitoredColumnCount = Convert.ToInt32(response[key].ToString());
            }

            key = "media_profile_resolution_height";
            if (response.Contains(key))
            {
                config.MonitoredRowCount = Convert.ToInt32(response[key].ToString());
            }

            int sensitivity = 0;
            key = "motion_window_trigger_sensitivity";
            if (response.Contains(key))
            {
                // If the key is missing, sensitivity stays 0 and is not scaled.
                sensitivity = sensitivityScaler.Scale(Convert.ToInt32(response[key].ToString()));
            }

            key = "motion_trigger_schedule_";
            // Reads days 0 to 6; the loop index is cast to DayOfWeek, in which 0 is Sunday.
            for (int i = 0; i < 7; i++)
            {
                // The Hashtable returns null for a missing key, so that day is skipped. A value
                // stored as something other than a string makes the cast throw.
                string scheduleString = (string)response[key + i.ToString()];
                if (scheduleString != null)
                {
                    // Quotes are removed first. A string of any length other than 25 is ignored,
                    // and that day keeps no task.
                    scheduleString = scheduleString.Replace("'", "");
                    if (scheduleString.Length == 25)
                    {
                        // Layout: character 0 is the enabled flag, 1–2 and 3–4 are the start hours
                        // and minutes, 5–6 and 7–8 are the end hours and minutes, and the last 16
                        // characters are not read. Example: "108301700" followed by 16 more
                        // characters is enabled, 08:30 to 17:00.
                        bool enabled = scheduleString[0] == '1';

                        // Only the time of day is used; the fixed base date just gives hours and
                        // minutes something to be added to.
                        DateTime start = new DateTime(2000, 1, 1);
                        start = start.AddHours(Convert.ToInt32(scheduleString.Substring(1, 2)));
                        start = start.AddMinutes(Convert.ToInt32(scheduleString.Substring(3, 2)));

                        DateTime end = new DateTime(2000, 1, 1);
                        end = end.AddHours(Convert.ToInt32(scheduleString.Substring(5, 2)));
                        end = end.AddMinutes(Convert.ToInt32(scheduleString.Substring(7, 2)));

                        // стартует - если время начала менее времени конца
                        // если совпадает с текущей позицией
                        // если начало = конец - не стартует
                        // если начало больше конца - не стартует
                        // итого. получается что конец не должен быть 00:00

                        if(end.Hour == 0 && end.Minute == 0)
                        {
                            // Example: end "2400" adds 24 hours and lands on midnight of the next
                            // day; one minute is taken off so the end reads 23:59, which
                            // BuildSetRequests writes back as "2400".
                            end -= TimeSpan.FromMinutes(1);
                        }

                        int dayOfWeek = ((DayOfWeek)i).ToSheduleTaskDayOfWeek();
                        config.WeeklySchedule[dayOfWeek] = new ScheduleTask(dayOfWeek, start, end) { IsUsed = enabled };
                    }
                }
            }

            // Всегда существует только 0 регион
            config.MonitoredAreaMaxCount = 1;

            // Шаг чуствительности фиксированный - 10%
            config.SensetivityStep = 10;

            config.IsThresholdEnabled = false;

            // Fields missing from the response leave the rectangle at zero.
            Rectangle region = new Rectangle();

            key = "motion_window_rectangle_x_0";
            if (response.Contains(key))
            {
                region.X = Convert.ToInt32(response[key].ToString());
            }


            key = "motion_window_rectangle_y_0";
            if (response.Contains(key))
            {
                region.Y = Convert.ToInt32(response[key].ToString());
            }

            key = "motion_window_rectangle_width_0";
            if (response.Contains(key))
            {
                region.Width = Convert.ToInt32(response[key].ToString());
            }

            key = "motion_window_rectangle_height_0";
            if (response.Contains(key))
            {
                region.Height = Convert.ToInt32(response[key].ToString());
            }

            // A region with zero width or height adds no area, so MonitoredAreas stays empty and
            // AlarmDelay reports 0.
            if (region.Width != 0 && region.Height != 0)
            {
                MonitoredArea area = new MonitoredArea();

                area.Bounds = region;
                area.IsEnabled = true;
                area.AlarmDelay = alarmDelay;
                area.Sensitivity = sensitivity;
                config.MonitoredAreas.Add(area);
            }

            return config;
        }

        /// <summary>
        /// Returns two requests in order: first the detector switch, then the motion window,
        /// sensitivity and schedules.
        /// </summary>
        public IEnumerable<string> BuildSetRequests()
        {
            List<string> requests = new List<string>();

            StringBuilder request = new StringBuilder();

            request.Append("?action=update.event.configuration");

            // The bool is written as 1 or 0.
            request.Append("&event_rule_triggerbymotion_enable=" + Convert.ToInt32(IsDetectorOn));

            requests.Add(request.ToString());

            request = new StringBuilder();

            request.Append("?action=update.event.motion.detection");

            // A missing or disabled area is sent as an all-zero rectangle.
            Rectangle region = MonitoredAreas.Count > 0 && MonitoredAreas[0].IsEnabled ? MonitoredAreas[0].Bounds : new Rectangle();

            request.Append("&motion_window_rectangle_x=" + region.X);
            request.Append("&motion_window_rectangle_y=" + region.Y);
            request.Append("&motion_window_rectangle_width=" + region.Width);
            request.Append("&motion_window_rectangle_height=" + region.Height);

            // Sensitivity is sent only for an enabled area; otherwise the parameter is left out.
            if (MonitoredAreas.Count > 0 && MonitoredAreas[0].IsEnabled)
            {
                request.Append("&motion_window_trigger_sensitivity=" + sensitivityScaler.ReverseScale(MonitoredAreas[0].Sensitivity));
            }

            // The dictionary is checked under keys 0 to 6, but the parameter name uses the task's
            // own DayOfWeek value.
            for (int i = 0; i < 7; i++)
            {
                if (WeeklySchedule.ContainsKey(i))
                {
                    DayOfWeek dayOfWeek = WeeklySchedule[i].DayOfWeek;
                    string isUsed = Convert.ToInt32(WeeklySchedule[i].IsUsed).ToString();
                    DateTime startTime = (WeeklySchedule[i]).StartTime;
                    string sayByte = $"{startTime:HHmm}";
                    DateTime endTime = WeeklySchedule[i].EndTime;
                    // An end of 23:59 is written as "2400", reversing the one-minute adjustment
                    // made when parsing; any other end is written as HHmm, for example 17:00 as
                    // "1700".
                    string endByte = (endTime.Hour == 23 && endTime.Minute == 59) ? "2400" : $"{endTime:HHmm}";
                    // One flag character, two four-digit times and a 16-zero suffix give 25
                    // characters, the length CreateFromDeviceResponse accepts.
                    string value = isUsed + sayByte + endByte + "0000000000000000";
                    request.Append($"&motion_trigger_schedule_{(int)dayOfWeek}={value}");
                }
            }

            requests.Add(request.ToString());

            return requests;
        }
    }
}
