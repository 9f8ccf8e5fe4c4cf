/*
 * Reads and writes a camera's weekly per-day schedules over its HTTP parameter interface, using
 * the list, update and add actions of /cgi-bin/admin/param. GetSchedule maps a ScheduleTypes value
 * to a schedule group name and fetches that group. It passes each weekday's raw value to
 * CreateScheduleElement, which parses either a single "flag,HHmm,HHmm" interval or a comma list of
 * "HH:mm-HH:mm" intervals into the ScheduleElement lists of a CamSchedule. SetSchedule works the
 * other way: it builds one request whose per-day values come from GetScheduleRequestByDayOfWeek in
 * the same two formats, so what one side writes the other can read back. For the IsN37210Group
 * record types, both directions first find the numbered schedule in use through an "ns" event
 * server and the first event entry naming a schedule, and SetSchedule can create and link a new
 * one. IsNewModel gives a yes/no from the dotted SysVer string.
 */
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using VideoSource;
using Peldatro.Camera;
using ScheduleElement = Peldatro.Camera.ScheduleElement;

namespace Peldatro.NSeries
{
    public partial class Camera
    {
        /// <summary>
        /// Returns a CamSchedule read from the camera for one schedule type. It returns a result
        /// with no days filled, rather than throwing, when the format check fails, when the N37210
        /// lookup finds no schedule, or when the camera sends no lines. Missing weekday keys, or
        /// any error inside the main fetch, raise CameraParamsReceptionException instead.
        /// </summary>
        public CamSchedule GetSchedule(ScheduleTypes type)
        {
            // NSeriesMode is set first, so even the early returns below carry it.
            CamSchedule res = new CamSchedule {NSeriesMode = true};

            // Megapixel subtypes always use the interval-list format, and every other subtype asks
            // the camera. NewModel later decides which parser CreateScheduleElement uses.
            if (this.cameraSubtype == CameraSubtype.Megapixel)
            {
                res.NewModel = true;
            }
            else
            {
                try
                {
                    // Reading IsScheduleNewFormat.Value may contact the camera and throw, so it is
                    // guarded separately.
                    res.NewModel = IsScheduleNewFormat.Value;
                }
                catch (Exception ex)
                {
                    // A failed format check is published and the schedule is returned with no
                    // days, rather than guessing a format.
                    ExceptionManager.Publish(ex);
                    return res;
                }
            }

            // request always holds the latest web request so the finally block can abort it.
            HttpWebRequest request = null;
            // schedulesToReplyErr collects the names of weekdays the camera did not report.
            string schedulesToReplyErr = "";
            string schedule = "";
            // Most types map to a fixed group name under Schedule.
            switch (type)
            {
                case ScheduleTypes.FTPAlarmSend:
                    schedule = "FTPAlarmSend";
                    break;
                case ScheduleTypes.FTPAlarmPeriod:
                    schedule = "FTPAlarmPeriod";
                    break;
                case ScheduleTypes.SMTPAlarmSend:
                    schedule = "SMTPAlarmSend";
                    break;
                case ScheduleTypes.SMTPAlarmPeriod:
                    schedule = "SMTPAlarmPeriod";
                    break;
                case ScheduleTypes.AlarmOutSend:
                    schedule = "AlarmOutSend";
                    break;
                // AlarmOutTimer reads the same AlarmOutSend group as AlarmOutSend.
                case ScheduleTypes.AlarmOutTimer:
                    schedule = "AlarmOutSend";
                    break;
                case ScheduleTypes.HTTPEventAlarmSend:
                    schedule = "HTTPEventAlarmSend";
                    break;
                case ScheduleTypes.LEDAlarmSend:
                    schedule = "LEDAlarmSend";
                    break;
                case ScheduleTypes.MemoryAlarmSend:
                    schedule = "MemoryAlarmSend";
                    break;
                case ScheduleTypes.MemoryPeriodicalSend:
                    schedule = "MemoryPeriodicalSend";
                    break;
                case ScheduleTypes.RecordAlarmSend:
                {
                    // Outside the IsN37210Group the record types use a fixed group name like the
                    // other types.
                    if (!IsN37210Group)
                    {
                        schedule = "RecordAlarmSend";
                        break;
                    }

                    // These defaults apply when the camera omits the matching root.* keys:
                    // schedule and server prefix "S", event list prefix "E", and at most 5 entries
                    // scanned.
                    string schedulePrifix = "S";
                    string eventListPrifix = "E";
                    int eventListMaxCount = 5;
                    string eventServerPrifix = "S";
                    int eventServerMaxCount = 5;

                    // Both indexes stay -1 until found, so -1 after a scan means nothing matched.
                    int recordAlarmSendServerIndex = -1;
                    int scheduleIndex = -1;

                    // One list request fetches the schedule prefix plus the Event.Server and
                    // Event.List groups. The port is added only when it is positive and not 80.
                    // This request and the parsing below sit outside the later try, so their
                    // exceptions reach the caller unwrapped.
                    request = HttpSource.GetWebRequest("http://" + conString.ip +
                        (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                        "/cgi-bin/admin/param?action=list" +
                        "&group=Schedule.Prifix" +
                        "&group=Event.Server" +
                        "&group=Event.List", conString, NetworkTimeouts, true, true);
                    // BodyLines maps parameter keys such as root.schedule.prifix to their values,
                    // and only keys actually present are used below.
                    CameraResponse response = new CameraResponse(request);

                    // Each camera value replaces its default only when the key exists. A
                    // non-numeric maxcnt makes Convert.ToInt32 throw.
                    if (response.BodyLines.ContainsKey("root.schedule.prifix"))
                        schedulePrifix = (string)response.BodyLines["root.schedule.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.list.prifix"))
                        eventListPrifix = (string)response.BodyLines["root.event.list.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.list.maxcnt"))
                        eventListMaxCount = Convert.ToInt32(response.BodyLines["root.event.list.maxcnt"]);
                    if (response.BodyLines.ContainsKey("root.event.server.prifix"))
                        eventServerPrifix = (string)response.BodyLines["root.event.server.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.server.maxcnt"))
                        eventServerMaxCount = Convert.ToInt32(response.BodyLines["root.event.server.maxcnt"]);

                    // Finds the first server slot whose type is "ns". With prefix "S" the keys
                    // checked are root.event.server.s0.type, s1 and so on. The prefix is
                    // lower-cased to match the lower-case keys being looked up.
                    for (int i = 0; i < eventServerMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.server." + eventServerPrifix.ToLower() + i +
                                ".type"))
                        {
                            if ((string)response.BodyLines["root.event.server." + eventServerPrifix.ToLower() + i +
                                    ".type"] == "ns")
                            {
                                recordAlarmSendServerIndex = i;
                                break;
                            }
                        }
                    }

                    // Without an "ns" server there is no schedule to read, so the empty result is
                    // returned.
                    if (recordAlarmSendServerIndex == -1)
                        return res;

                    // Takes the schedule number from the first event list entry that has a
                    // schedule key, and later entries are not checked.
                    for (int i = 0; i < eventListMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.list." + eventListPrifix.ToLower() + i +
                                ".schedule"))
                        {
                            scheduleIndex = Convert.ToInt32(response.BodyLines["root.event.list." +
                                                                                 eventListPrifix.ToLower() + i +
                                                                                 ".schedule"]);
                            break;
                        }
                    }

                    // No entry names a schedule, so there is no group to fetch and the empty
                    // result is returned.
                    if (scheduleIndex == -1)
                        return res;

                    // Example: prefix "S" and schedule value 2 give the group name "S2", fetched
                    // below as Schedule.S2.
                    schedule = schedulePrifix + scheduleIndex;
                    break;
                }
                // Same lookup as RecordAlarmSend, except the schedule number comes from the
                // Event.Scheduled group instead of Event.List.
                case ScheduleTypes.RecordRecordSend:
                {
                    if (!IsN37210Group)
                    {
                        schedule = "RecordRecordSend";
                        break;
                    }

                    string schedulePrifix = "S";
                    // Event.Scheduled entries default to prefix "S" here, unlike the "E" default
                    // of Event.List.
                    string eventScheduledPrifix = "S";
                    int eventScheduledMaxCount = 5;
                    string eventServerPrifix = "S";
                    int eventServerMaxCount = 5;

                    int recordAlarmSendServerIndex = -1;
                    int scheduleIndex = -1;

                    request = HttpSource.GetWebRequest("http://" + conString.ip +
                        (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                        "/cgi-bin/admin/param?action=list" +
                        "&group=Schedule.Prifix" +
                        "&group=Event.Server" +
                        "&group=Event.Scheduled", conString, NetworkTimeouts, true, true);
                    CameraResponse response = new CameraResponse(request);

                    if (response.BodyLines.ContainsKey("root.schedule.prifix"))
                        schedulePrifix = (string)response.BodyLines["root.schedule.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.scheduled.prifix"))
                        eventScheduledPrifix = (string)response.BodyLines["root.event.scheduled.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.scheduled.maxcnt"))
                        eventScheduledMaxCount = Convert.ToInt32(response.BodyLines["root.event.scheduled.maxcnt"]);
                    if (response.BodyLines.ContainsKey("root.event.server.prifix"))
                        eventServerPrifix = (string)response.BodyLines["root.event.server.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.server.maxcnt"))
                        eventServerMaxCount = Convert.ToInt32(response.BodyLines["root.event.server.maxcnt"]);

                    // Same "ns" server search as in the Event.List branch, since a schedule is
                    // only read when such a server exists.
                    for (int i = 0; i < eventServerMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.server." + eventServerPrifix.ToLower() + i +
                                ".type"))
                        {
                            if ((string)response.BodyLines["root.event.server." + eventServerPrifix.ToLower() + i +
                                    ".type"] == "ns")
                            {
                                recordAlarmSendServerIndex = i;
                                break;
                            }
                        }
                    }

                    if (recordAlarmSendServerIndex == -1)
                        return res;

                    for (int i = 0; i < eventScheduledMaxCount; i++)
                    {
                        // Scans root.event.scheduled.<prefix><i>.schedule keys, such as s0 and s1,
                        // and stops at the first one present.
                        if (response.BodyLines.ContainsKey("root.event.scheduled." + eventScheduledPrifix.ToLower() + i +
                                ".schedule"))
                        {
                            scheduleIndex = Convert.ToInt32(response.BodyLines["root.event.scheduled." +
                                                                                 eventScheduledPrifix.ToLower() + i +
                                                                                 ".schedule"]);
                            break;
                        }
                    }

                    if (scheduleIndex == -1)
                        return res;

                    schedule = schedulePrifix + scheduleIndex;
                    break;
                }
            }

            // Every step from here, including the parsing in CreateScheduleElement, is wrapped.
            // Any failure other than a thread abort becomes a CameraParamsReceptionException
            // naming the schedule group.
            try
            {
                // Lists only the chosen group, for example group=Schedule.S2 or
                // group=Schedule.FTPAlarmSend.
                request = HttpSource.GetWebRequest("http://" + conString.ip +
                                                   (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                                                   "/cgi-bin/admin/param?action=list&group=Schedule." + schedule,
                    conString, NetworkTimeouts, true, true);
                CameraResponse response = new CameraResponse(request);
                // No lines at all counts as nothing to read and returns without raising the
                // missing-day error.
                if (response.BodyLines.Count == 0) return res;

                // Keys use the lower-cased group name, e.g. root.schedule.ftpalarmsend.mon. The
                // day number passed on, from 0 for Monday to 6 for Sunday, selects the matching
                // left* flag in CreateScheduleElement.
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".mon"))
                {
                    CreateScheduleElement(res, res.Monday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".mon"], 0);
                }
                else
                {
                    // A missing day is not fatal yet: its name is appended, comma-separated, so
                    // all gaps are reported together afterwards, e.g. "Monday,Sunday".
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Monday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".tue"))
                {
                    CreateScheduleElement(res, res.Tuesday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".tue"], 1);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Tuesday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".wed"))
                {
                    CreateScheduleElement(res, res.Wednesday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".wed"], 2);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Wednesday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".thu"))
                {
                    CreateScheduleElement(res, res.Thursday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".thu"], 3);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Thursday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".fri"))
                {
                    CreateScheduleElement(res, res.Friday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".fri"], 4);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Friday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".sat"))
                {
                    CreateScheduleElement(res, res.Saturday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".sat"], 5);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Saturday";
                }
                if (response.BodyLines.ContainsKey("root.schedule." + schedule.ToLowerInvariant() + ".sun"))
                {
                    CreateScheduleElement(res, res.Sunday,
                        (string)response.BodyLines["root.schedule." + schedule.ToLowerInvariant() + ".sun"], 6);
                }
                else
                {
                    schedulesToReplyErr += schedulesToReplyErr.Length == 0 ? "" : ",";
                    schedulesToReplyErr += "Sunday";
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Non-abort failures are wrapped with the group name plus "ScheduleParams", and
                // the finally block still runs.
                throw new CameraParamsReceptionException(_conString, schedule + "ScheduleParams", ex);
            }
            finally
            {
                // Aborts the last assigned request whether the fetch succeeded or failed.
                if (request != null) request.Abort();
            }

            // This is raised only after all seven days were tried without an exception or early
            // return.
            if (schedulesToReplyErr.Length > 0)
            {
                // Days that were present have already been added to res, but the caller gets the
                // exception instead of the partial schedule.
                throw new CameraParamsReceptionException(_conString, schedulesToReplyErr);
            }

            return res;
        }

        #region GetSchedule local methods
        /// <summary>
        /// Parses one weekday's raw value and appends ScheduleElement entries to daySchedule. The
        /// format depends on schedule.NewModel, so GetSchedule must set NewModel before calling it.
        /// </summary>
        private void CreateScheduleElement(CamSchedule schedule, List<ScheduleElement> daySchedule, string scheduleLine, int dayNumber)
        {
            // In the old format the comma fields are flag, start and end. In the new format each
            // item is one interval or "none".
            string[] scheduleLineSplitted = scheduleLine.Split(',');

            // buffer holds the text currently being parsed so a FormatException can report the
            // exact failing token.
            string buffer = "";
            try
            {
                // Old format example: "1,0800,2400" gives one active element from 08:00 to 00:00
                // on the next day.
                if (!schedule.NewModel)
                {
                    buffer = scheduleLineSplitted[1];
                    // ParseExact of a bare time gives the current date with that time, so only the
                    // time and the relative day of start and end matter.
                    DateTime st = DateTime.ParseExact(buffer, "HHmm", CultureInfo.InvariantCulture);

                    bool endTimeIsZero = false;
                    // 2400 cannot be parsed as HHmm, so it becomes 0000 moved one day forward.
                    // GetScheduleRequestByDayOfWeek turns a finish on a later date back into 2400.
                    if (scheduleLineSplitted[2] == "2400")
                    {
                        scheduleLineSplitted[2] = "0000";
                        endTimeIsZero = true;
                    }
                    buffer = scheduleLineSplitted[2];
                    DateTime en = DateTime.ParseExact(buffer, "HHmm", CultureInfo.InvariantCulture);
                    if (endTimeIsZero)
                        en = en.AddDays(1);

                    // Any flag other than "1" makes the element inactive. Fewer than three fields
                    // raise IndexOutOfRangeException, which is wrapped below.
                    daySchedule.Add(new ScheduleElement(st, en, scheduleLineSplitted[0] == "1"));
                }
                else
                {
                    // New format example: "08:00-12:00,13:00-24:00" yields two elements, the
                    // second ending at 00:00 on the next day; "none" items add nothing.
                    foreach (string interval in scheduleLineSplitted)
                    {

                        if (interval != "none")
                        {
                            // An item without '-' has no second part and throws when indexed,
                            // which is reported as CreateScheduleElementException.
                            string[] intervalSplitted = interval.Split('-');
                            buffer = intervalSplitted[0];
                            DateTime st = DateTime.ParseExact(buffer, "HH:mm", CultureInfo.InvariantCulture);

                            bool endTimeIsZero = false;
                            if (intervalSplitted[1] == "24:00")
                            {
                                intervalSplitted[1] = "00:00";
                                endTimeIsZero = true;
                            }
                            buffer = intervalSplitted[1];
                            DateTime en = DateTime.ParseExact(buffer, "HH:mm", CultureInfo.InvariantCulture);

                            if (endTimeIsZero)
                                en = en.AddDays(1);

                            // The left* field for the given day decides whether the intervals are
                            // kept. When it is 0, every interval of that day is dropped; kept
                            // intervals are always marked active.
                            int leftSideActivator = 0;
                            switch (dayNumber)
                            {
                                case 0:
                                    leftSideActivator = schedule.leftMonday;
                                    break;
                                case 1:
                                    leftSideActivator = schedule.leftTuesday;
                                    break;
                                case 2:
                                    leftSideActivator = schedule.leftWednesday;
                                    break;
                                case 3:
                                    leftSideActivator = schedule.leftThursday;
                                    break;
                                case 4:
                                    leftSideActivator = schedule.leftFriday;
                                    break;
                                case 5:
                                    leftSideActivator = schedule.leftSaturday;
                                    break;
                                case 6:
                                    leftSideActivator = schedule.leftSunday;
                                    break;
                            }

                            if (leftSideActivator != 0)
                                daySchedule.Add(new ScheduleElement(st, en, true));
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (FormatException ex)
            {
                // Format failures report the offending text and the intended string-to-DateTime
                // conversion.
                throw new DataConvertException(buffer, "string", "DateTime", ex);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing field, is wrapped with the connection
                // string.
                throw new CreateScheduleElementException(conString, ex);
            }
        }
        #endregion


        #region SetSchedule
        /// <summary>
        /// Writes one CamSchedule to the camera for a schedule type. It returns HHERR_NOERROR, or
        /// HHNET_COM_ERROR after publishing the error when building or sending the request fails.
        /// The permission check and the N37210 lookup throw instead of returning a code.
        /// </summary>
        private HHERR_CODE SetSchedule(CamSchedule options, ScheduleTypes type)
        {
            // In the IsN37210Group only the two record types are written, and any other type
            // returns success without contacting the camera.
            if (IsN37210Group && type != ScheduleTypes.RecordAlarmSend && type != ScheduleTypes.RecordRecordSend)
                return HHERR_CODE.HHERR_NOERROR;

            // The security level is fetched once and cached in the field, and is fetched again
            // only while it still holds the default value.
            if (securityLevel == default(UserSecurityLevelType))
                securityLevel = GetUserSecurityLevel();

            // Levels below 2047 raise PermissionRestrictionException before anything is sent.
            if ((long)securityLevel < 2047L)
            {
                throw new PermissionRestrictionException(_conString, securityLevel);
            }

            // Both fill calls run on options before any day list is read, so the per-day strings
            // built below see their result.
            options.FillEveryday();
            options.FillAllDays();

            // These are set only on the N37210 record paths when no event entry is linked to a
            // schedule; createNewScheduleUrl then links an entry to the new slot.
            bool createNewSchedule = false;
            int createNewScheduleIndex = -1;
            string createNewScheduleUrl = "";
            string scheduleOption = "";
            // Same type-to-group mapping as GetSchedule, with AlarmOutTimer again writing the
            // AlarmOutSend group.
            switch (type)
            {
                case ScheduleTypes.FTPAlarmSend:
                    scheduleOption = "FTPAlarmSend";
                    break;
                case ScheduleTypes.FTPAlarmPeriod:
                    scheduleOption = "FTPAlarmPeriod";
                    break;
                case ScheduleTypes.SMTPAlarmSend:
                    scheduleOption = "SMTPAlarmSend";
                    break;
                case ScheduleTypes.SMTPAlarmPeriod:
                    scheduleOption = "SMTPAlarmPeriod";
                    break;
                case ScheduleTypes.AlarmOutSend:
                    scheduleOption = "AlarmOutSend";
                    break;
                case ScheduleTypes.AlarmOutTimer:
                    scheduleOption = "AlarmOutSend";
                    break;
                case ScheduleTypes.HTTPEventAlarmSend:
                    scheduleOption = "HTTPEventAlarmSend";
                    break;
                case ScheduleTypes.LEDAlarmSend:
                    scheduleOption = "LEDAlarmSend";
                    break;
                case ScheduleTypes.MemoryAlarmSend:
                    scheduleOption = "MemoryAlarmSend";
                    break;
                case ScheduleTypes.MemoryPeriodicalSend:
                    scheduleOption = "MemoryPeriodicalSend";
                    break;
                case ScheduleTypes.RecordAlarmSend:
                {
                    if (!IsN37210Group)
                    {
                        scheduleOption = "RecordAlarmSend";
                        break;
                    }

                    // Same defaults as GetSchedule plus up to 10 schedule slots. eventListIndex
                    // stays 0 when no entry names a schedule.
                    string schedulePrifix = "S";
                    int scheduleMaxCount = 10;
                    string eventListPrifix = "E";
                    int eventListMaxCount = 5;
                    int eventListIndex = 0;
                    string eventServerPrifix = "S";
                    int eventServerMaxCount = 5;

                    int recordAlarmSendServerIndex = -1;
                    int scheduleIndex = -1;

                    // Unlike GetSchedule, this lists the whole Schedule group, because the
                    // existing slot names are needed to find a free slot.
                    CameraResponse response = new CameraResponse(HttpSource.GetWebRequest("http://" + conString.ip +
                        (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                        "/cgi-bin/admin/param?action=list" +
                        "&group=Schedule" +
                        "&group=Event.Server" +
                        "&group=Event.List", conString, NetworkTimeouts, true, true));

                    if (response.BodyLines.ContainsKey("root.schedule.prifix"))
                        schedulePrifix = (string)response.BodyLines["root.schedule.prifix"];
                    if (response.BodyLines.ContainsKey("root.schedule.maxcnt"))
                        scheduleMaxCount = Convert.ToInt32(response.BodyLines["root.schedule.maxcnt"]);
                    if (response.BodyLines.ContainsKey("root.event.list.prifix"))
                        eventListPrifix = (string)response.BodyLines["root.event.list.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.list.maxcnt"))
                        eventListMaxCount = Convert.ToInt32(response.BodyLines["root.event.list.maxcnt"]);
                    if (response.BodyLines.ContainsKey("root.event.server.prifix"))
                        eventServerPrifix = (string)response.BodyLines["root.event.server.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.server.maxcnt"))
                        eventServerMaxCount = Convert.ToInt32(response.BodyLines["root.event.server.maxcnt"]);

                    for (int i = 0; i < eventServerMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.server." + eventServerPrifix.ToLower() + i +
                                ".type"))
                        {
                            if ((string)response.BodyLines["root.event.server." + eventServerPrifix.ToLower() + i +
                                    ".type"] == "ns")
                            {
                                recordAlarmSendServerIndex = i;
                                break;
                            }
                        }
                    }

                    // No "ns" server means nothing is changed, and success is still returned.
                    if (recordAlarmSendServerIndex == -1)
                        return HHERR_CODE.HHERR_NOERROR;

                    // Records both the position and the schedule number of the first event entry
                    // that has a schedule key.
                    for (int i = 0; i < eventListMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.list." + eventListPrifix.ToLower() + i +
                                ".schedule"))
                        {
                            eventListIndex = i;
                            scheduleIndex = Convert.ToInt32(response.BodyLines["root.event.list." +
                                                                                 eventListPrifix.ToLower() + i +
                                                                                 ".schedule"]);
                            break;
                        }
                    }

                    // No linked entry means a new schedule slot has to be created and linked.
                    if (scheduleIndex == -1)
                        createNewSchedule = true;

                    // A free slot is the first index whose root.schedule.<prefix><i>.name key is
                    // absent; for example, s0 and s1 present with s2 missing gives 2.
                    if (createNewSchedule)
                    {
                        for (int i = 0; i < scheduleMaxCount; i++)
                        {
                            if (!response.BodyLines.ContainsKey("root.schedule." + schedulePrifix.ToLower() + i +
                                    ".name"))
                            {
                                createNewScheduleIndex = i;
                                createNewSchedule = true;
                                break;
                            }
                        }

                        // If every slot up to the maximum is taken, success is returned without
                        // writing anything.
                        if (createNewScheduleIndex == -1)
                            return HHERR_CODE.HHERR_NOERROR;

                        // For a new schedule the per-day keys are addressed through index 0,
                        // matching the Schedule.S0.Name key of the add request built later.
                        scheduleOption = schedulePrifix + 0;
                        // Links entry eventListIndex (entry 0 when none had a schedule) to the new
                        // slot, e.g. Event.List.E0.Schedule=2. This URL uses the prefix as the
                        // camera gave it, not lower-cased.
                        createNewScheduleUrl = "http://" + conString.ip +
                                               (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                                               "/cgi-bin/admin/param?action=update&Event.List." + eventListPrifix + eventListIndex +
                                               ".Schedule=" + createNewScheduleIndex;
                    }
                    else
                    {
                        // An existing link is updated in place; for example, schedule 3 with
                        // prefix "S" writes Schedule.S3.* keys.
                        scheduleOption = schedulePrifix + scheduleIndex;
                    }
                    break;
                }
                // Same as RecordAlarmSend, except the entry and link are taken from
                // Event.Scheduled.
                case ScheduleTypes.RecordRecordSend:
                {
                    if (!IsN37210Group)
                    {
                        scheduleOption = "RecordRecordSend";
                        break;
                    }

                    string schedulePrifix = "S";
                    int scheduleMaxCount = 10;
                    string eventScheduledPrifix = "S";
                    int eventScheduledMaxCount = 5;
                    int eventScheduledIndex = 0;
                    string eventServerPrifix = "S";
                    int eventServerMaxCount = 5;

                    int recordAlarmSendServerIndex = -1;
                    int scheduleIndex = -1;

                    CameraResponse response = new CameraResponse(HttpSource.GetWebRequest("http://" + conString.ip +
                        (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                        "/cgi-bin/admin/param?action=list" +
                        "&group=Schedule" +
                        "&group=Event.Server" +
                        "&group=Event.Scheduled", conString, NetworkTimeouts, true, true));

                    if (response.BodyLines.ContainsKey("root.schedule.prifix"))
                        schedulePrifix = (string)response.BodyLines["root.schedule.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.scheduled.prifix"))
                        eventScheduledPrifix = (string)response.BodyLines["root.event.scheduled.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.scheduled.maxcnt"))
                        eventScheduledMaxCount = Convert.ToInt32(response.BodyLines["root.event.scheduled.maxcnt"]);
                    if (response.BodyLines.ContainsKey("root.event.server.prifix"))
                        eventServerPrifix = (string)response.BodyLines["root.event.server.prifix"];
                    if (response.BodyLines.ContainsKey("root.event.server.maxcnt"))
                        eventServerMaxCount = Convert.ToInt32(response.BodyLines["root.event.server.maxcnt"]);

                    for (int i = 0; i < eventServerMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.server." + eventServerPrifix.ToLower() + i +
                                ".type"))
                        {
                            if ((string)response.BodyLines["root.event.server." + eventServerPrifix.ToLower() + i +
                                    ".type"] == "ns")
                            {
                                recordAlarmSendServerIndex = i;
                                break;
                            }
                        }
                    }

                    if (recordAlarmSendServerIndex == -1)
                        return HHERR_CODE.HHERR_NOERROR;

                    for (int i = 0; i < eventScheduledMaxCount; i++)
                    {
                        if (response.BodyLines.ContainsKey("root.event.scheduled." + eventScheduledPrifix.ToLower() + i +
                                ".schedule"))
                        {
                            eventScheduledIndex = i;
                            scheduleIndex = Convert.ToInt32(response.BodyLines["root.event.scheduled." +
                                                                                 eventScheduledPrifix.ToLower() + i +
                                                                                 ".schedule"]);
                            break;
                        }
                    }

                    // As in the Event.List branch, no linked entry leads to creating and linking a
                    // new slot.
                    if (scheduleIndex == -1)
                        createNewSchedule = true;

                    if (createNewSchedule)
                    {
                        for (int i = 0; i < scheduleMaxCount; i++)
                        {
                            if (!response.BodyLines.ContainsKey("root.schedule." + schedulePrifix.ToLower() + i +
                                    ".name"))
                            {
                                createNewScheduleIndex = i;
                                createNewSchedule = true;
                                break;
                            }
                        }

                        // All schedule slots are named, so nothing is written and success is
                        // returned.
                        if (createNewScheduleIndex == -1)
                            return HHERR_CODE.HHERR_NOERROR;

                        scheduleOption = schedulePrifix + 0;
                        // Example: prefix "S", entry 0 and free slot 2 give
                        // Event.Scheduled.S0.Schedule=2.
                        createNewScheduleUrl = "http://" + conString.ip +
                                               (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                                               "/cgi-bin/admin/param?action=update&Event.Scheduled." + eventScheduledPrifix + eventScheduledIndex +
                                               ".Schedule=" + createNewScheduleIndex;
                    }
                    else
                    {
                        scheduleOption = schedulePrifix + scheduleIndex;
                    }
                    break;
                }
            }

            // res stays HHERR_NOERROR unless a non-abort exception is caught below, and a thread
            // abort leaves it unchanged.
            HHERR_CODE res = HHERR_CODE.HHERR_NOERROR;
            string request = "";
            try
            {
                // The link update is sent before the add request. Its response object is created
                // and not otherwise read.
                if (createNewSchedule && !string.IsNullOrWhiteSpace(createNewScheduleUrl))
                {
                    CameraResponse createNewScheduleResponse = new CameraResponse(
                        HttpSource.GetWebRequest(createNewScheduleUrl, conString, NetworkTimeouts, true, true));
                }
                // A new schedule is added from the Schedule template and named Schedule<index>,
                // e.g. Schedule2; otherwise the existing group is updated. The day parameters are
                // appended to whichever query was chosen.
                if (createNewSchedule)
                    request += "http://" + conString.ip +
                               (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                               "/cgi-bin/admin/param?action=add&group=Schedule" +
                               "&template=Schedule" +
                               "&Schedule.S0.Name=Schedule" + createNewScheduleIndex;
                else
                    request += "http://" + conString.ip +
                               (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") +
                               "/cgi-bin/admin/param?action=update";
                
                // Each call appends one &Schedule.<group>.<Day>=... pair, so one request carries
                // all seven days, e.g.
                // ...action=update&Schedule.S3.Mon=08:00-12:00&Schedule.S3.Tue=none.
                request += GetScheduleRequestByDayOfWeek(options.Monday, "Mon", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Tuesday, "Tue", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Wednesday, "Wed", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Thursday, "Thu", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Friday, "Fri", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Saturday, "Sat", scheduleOption);
                request += GetScheduleRequestByDayOfWeek(options.Sunday, "Sun", scheduleOption);

                // Sending the combined request is the last step. Errors from it or from the day
                // conversions above land in the catch below.
                CameraResponse response = new CameraResponse(HttpSource.GetWebRequest(request, conString, NetworkTimeouts, true, true));
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Errors are published rather than thrown and returned as HHNET_COM_ERROR, so
                // callers must check the return code.
                ExceptionManager.Publish(new CameraParamsSetException(conString, scheduleOption + "ScheduleParams", ex));
                res = HHERR_CODE.HHNET_COM_ERROR;
            }

            return res;
        }


        /// <summary>
        /// Преобразование входных параметров к соответствующей строке запроса
        /// </summary>
        /// <param name="dayOfWeek">Параметр соответствующего дня недели: опции Monday, Tuesday....</param>
        /// <param name="dayOfWeekShortStr">Сокращенное строковое представление входного параметра: Mon, Tue...</param>
        /// <param name="paramSub">Имя расписания в строке запроса</param>
        private string GetScheduleRequestByDayOfWeek(List<ScheduleElement> dayOfWeek, string dayOfWeekShortStr, string paramSub)
        {
            string RequestString;

            // Megapixel cameras, and Normal cameras that report the new format, get the
            // interval-list form. Every other case gets the single-interval form that
            // CreateScheduleElement reads when NewModel is false.
            if (cameraSubtype == CameraSubtype.Megapixel || (cameraSubtype == CameraSubtype.Normal && IsScheduleNewFormat.Value))
            {
                string days = "";
                foreach (ScheduleElement se in dayOfWeek)
                {
                    // Inactive elements are written as "none", which the reader skips.
                    if (!se.Active)
                    {
                        days += "none,";

                        continue;
                    }

                    // A finish on a later calendar date than the start is written as 24:00, the
                    // inverse of the reader's 24:00 handling; for example, 13:00 to 00:00 next day
                    // becomes "13:00-24:00".
                    days += se.Start.ToString("HH:mm", CultureInfo.InvariantCulture) + "-" + (se.Finish.Date > se.Start.Date ? "24:00" : se.Finish.ToString("HH:mm", CultureInfo.InvariantCulture)) + ",";
                }
                // Remove drops the trailing comma. An empty list leaves days empty, so Remove(-1)
                // throws ArgumentOutOfRangeException, which SetSchedule turns into an error code.
                RequestString = "&Schedule." + paramSub + "." + dayOfWeekShortStr + "=" + days.Remove(days.Length - 1);
            }
            else
            {
                string days = "";
                // Only the first element is written and later ones are ignored; an empty list
                // throws when indexed.
                ScheduleElement singleDay = dayOfWeek[0];
                if (singleDay.Active)
                    days += "1" + ",";
                else
                    days += "0" + ",";
                // Start and finish use four-digit HHmm with no colon, as the old-format reader
                // expects.
                days += singleDay.Start.ToString("HHmm", CultureInfo.InvariantCulture) + ",";
                days += (singleDay.Finish.Date > singleDay.Start.Date ? "2400" : singleDay.Finish.ToString("HHmm", CultureInfo.InvariantCulture));
                // Example: an active element from 08:00 to 00:00 next day gives
                // "&Schedule.FTPAlarmSend.Mon=1,0800,2400".
                RequestString = "&Schedule." + paramSub + "." + dayOfWeekShortStr + "=" + days;
            }

            return RequestString;
        }
        #endregion

        #region IsNewModel

        /// <summary>
        /// Returns true or false by comparing the leading digits of the second and third
        /// dot-separated parts of SysVer. A null sysOptions, an empty SysVer, or fewer than four
        /// parts give false.
        /// </summary>
        private bool IsNewModel()
        {
            try
            {
                int prefix = 0;

                if (sysOptions != null && sysOptions.SysVer != "")
                {
                    string[] verElements = sysOptions.SysVer.Split('.');
                    if (verElements.Length >= 4)
                    {
                        // The first part is ignored, and only the second and third parts are
                        // compared.
                        string version = verElements[1];
                        string subVersion = verElements[2];

                        // Counts leading digits, so "6b" yields 6. A part that starts with a
                        // non-digit leaves an empty substring, so Int32.Parse throws and the catch
                        // wraps it.
                        int numbersCounter = 0;
                        foreach (var symb in version.ToCharArray())
                            if (symb >= '0' && symb <= '9')
                                numbersCounter++;
                            else
                                break;
                        prefix = Int32.Parse(version.Substring(0, numbersCounter));
                        // A second part above 1, or equal to 0, returns true; exactly 1 moves on
                        // to the third part.
                        if (prefix > 1)
                            return true;
                        else if (prefix == 1)
                        {
                            numbersCounter = 0;
                            foreach (var symb in subVersion.ToCharArray())
                                if (symb >= '0' && symb <= '9')
                                    numbersCounter++;
                                else
                                    break;
                            prefix = Int32.Parse(subVersion.Substring(0, numbersCounter));

                            // Example: "x.1.7.y" is true, "x.1.5.y" is false, and "x.1.6.y"
                            // depends on GetFWVer3Num().
                            if (prefix > 6)
                                return true;
                            else if (prefix == 6)
                            {
                                // When the compared numbers are 1 and 6, the result is true only
                                // if GetFWVer3Num() returns at least 5.
                                return GetFWVer3Num() >= 5;
                            }
                        }
                        else if (prefix == 0)
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse failure is rethrown as SysVerParseException carrying the SysVer text
                // that caused it.
                throw new SysVerParseException(conString, sysOptions.SysVer, ex);
            }

            // Reached when the string is missing or too short, or when the second part is 1 and
            // the third is below 6.
            return false;
        }
        #endregion
    }
}
