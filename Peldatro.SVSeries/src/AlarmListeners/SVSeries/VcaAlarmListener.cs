/*
 * Turns the responses of a shared HTTP device request into alarm status updates for one alarm
 * type. DoStart runs the request and keeps the returned id, and DoStop cancels that run by the
 * same id. Both event kinds arrive through one handler that works under a lock, drops results from
 * older request ids and clears statuses when a newer id appears. Completion events count
 * consecutive failures. Data events parse key=value rows once, read the fields for the configured
 * alarm type and push status updates, and the counter types also raise people counts as raw data.
 */
using System.Collections.Generic;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Net.DeviceRequests;
using Peldatro.SVSeries;

namespace Peldatro.AlarmListeners.SVSeries
{
    /// <summary>
    /// Камера SV03
    /// (ТЗ запрос статуса по HTTP с камер SV03) http://server:port/cgi-bin/notify.fcgi
    /// </summary>
    public class VcaAlarmListener : BaseAlarmListener
    {
        /// <summary>
        /// Returns the readonly alarmType field, so the value cannot change after construction;
        /// DataReceivedEventHandler switches on it, and each listener reports just this one type.
        /// </summary>
        public override AlarmType AlarmType
        {
            get
            {
                return alarmType;
            }
        }

        #region ##FullHttpDeviceRequest в функциональном стиле:##

        private readonly FullHttpDeviceRequest request;
        /// <summary>
        /// Holds the id returned by the last Run, so that DoStop cancels that run and not some
        /// other one.
        /// </summary>
        private int runRequestID;

        protected override void DoStart()
        {
            runRequestID = request.Run();
        }
        protected override void DoStop()
        {
            request.Cancel(runRequestID);
        }

        /// <summary>
        /// Lock object for the combined event handler; the stale check, the id update and the
        /// status updates run as one unit per event.
        /// </summary>
        private readonly object eventHandlerSyncObject;
        /// <summary>
        /// Zero means no request has been seen yet, and in that case the stale check is skipped and
        /// the first id is accepted.
        /// </summary>
        private int latestRequestID;
        /// <summary>
        /// Counts consecutive completed requests that did not succeed; any successful completion
        /// puts it back to zero.
        /// </summary>
        private int currentErrorCount = 0;
        private const int errorCountBeforeConnectionFail = 3;

        /// <summary>
        /// Single entry point for both status and data events from the request, so the ordering by
        /// request id covers both kinds. Example: with latestRequestID = 7, an event for id 6 is
        /// dropped, an event for id 7 is processed as is, and an event for id 8 becomes the latest
        /// and clears statuses first.
        /// </summary>
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            //lock-синхронизированная обработка последних полученных данных
            lock (eventHandlerSyncObject)
            {
                //если был получен результат для старого запроса, то мы его игнорируем
                if (latestRequestID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0)
                {
                    return;
                }
                //если был обнаружен более новый запрос,
                if (latestRequestID != e.RequestID)
                {
                    //то это последний полученный запрос
                    latestRequestID = e.RequestID;
                    //сбросить alarm в false-состояние
                    ClearAlarmStatuses(true);
                }
                //выполняем обработку результатов
                if (e is InnerRequestStatusChangedEventArgs)
                {
                    InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
                }
                else
                {
                    // Any args that are not InnerRequestStatusChangedEventArgs are cast to
                    // DataReceivedEventArgs, and an args of another type throws
                    // InvalidCastException here.
                    DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
                }
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Only the Completed status is counted; other status changes leave the error count and
            // the alarms as they are.
            if (e.Status == InnerRequestStatus.Completed)
            {
                //если запрос завершился с ошибкой
                if (e.CompletionStatus != RequestCompletionStatus.Success)
                {
                    currentErrorCount++;
                    // With the threshold at 3, the third failure in a row clears the statuses, and
                    // every further failure clears them again because the test is >=, until a
                    // success resets the count.
                    if (currentErrorCount >= errorCountBeforeConnectionFail)
                    {
                        //сбросить alarm в false-состояние
                        ClearAlarmStatuses(true);
                    }
                }
                else
                {
                    currentErrorCount = 0;
                }
            }
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // The parsed dictionary is stored on the args, so any later handler given the same
            // args object reuses it instead of parsing again.
            Dictionary<string, string> data = e.UserData as Dictionary<string, string>;
            if (data == null)
            {
                data = DeviceResponseParser.Parse(e.Data);
                e.UserData = data; //и сохранить в объекте для повторного использования.
            }

            // A missing field, or a value that uint.TryParse rejects (empty, negative or
            // non-numeric), gives false in every branch below, and each branch sends an update
            // even when the result is false.
            switch (AlarmType)
            {
                // The newer *_alarm_status field is read first and the older field only when the
                // first gives false, so either nonzero value raises the alarm.
                case AlarmType.MotionDetection:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("advanced_motion_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        //в api guide для данной статистики написано поле стало обязательным для Н.264 и выше. Поэтому,
                        //пока есть смысл проверить и старое поле.
                        if (!alarmStatus)
                        {
                            alarmStatus = data.TryGetValue("advanced_motion_detection", out s)
                                    && uint.TryParse(s, out value)
                                    && value != 0;
                        }
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.MotionDetection, alarmStatus));
                    }
                    break;

                case AlarmType.RegionEntrance:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("region_entrance_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        if (!alarmStatus)
                        {
                            alarmStatus = data.TryGetValue("region_entrance", out s)
                                && uint.TryParse(s, out value)
                                && value != 0;
                        }
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.RegionEntrance, alarmStatus));
                    }
                    break;

                case AlarmType.RegionExit:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("region_exit_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        if (!alarmStatus)
                        {
                            alarmStatus = data.TryGetValue("region_exit", out s)
                                && uint.TryParse(s, out value)
                                && value != 0;
                        }
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.RegionExit, alarmStatus));
                    }
                    break;

                case AlarmType.TamperingDetection:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("tamper_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        if (!alarmStatus)
                        {
                            alarmStatus = data.TryGetValue("tamper_detection", out s)
                                && uint.TryParse(s, out value)
                                && value != 0;
                        }
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.TamperingDetection, alarmStatus));
                    }
                    break;

                case AlarmType.LineCrossing:
                    {
                        // Bit mask of crossed lines, with bit i standing for line i+1;
                        // uint.TryParse leaves zero on failure, so a bad or missing value means no
                        // line from this source.
                        uint linesCrossed = 0;
                        {
                            string s;
                            if (data.TryGetValue("line_crossing", out s))
                            {
                                uint.TryParse(s, out linesCrossed);
                            }
                        }
                        for (ushort i = 0; i < 4; i++)
                        {
                            bool alarmStatus;
                            string s;
                            uint value;
                            alarmStatus = data.TryGetValue(string.Format("linecrossing{0}_alarm_status", i + 1), out s)
                                && uint.TryParse(s, out value)
                                && value != 0;
                            if (!alarmStatus)
                            {
                                alarmStatus = (linesCrossed & (1 << i)) > 0;
                            }
                            UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.LineCrossing, alarmStatus, i));
                        }
                    }
                    break;

                case AlarmType.LoiteringEntrance:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("loitering_entrance_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        if (!alarmStatus)
                        {
                            alarmStatus = data.TryGetValue("loitering", out s)
                                && uint.TryParse(s, out value)
                                && value != 0;
                        }
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.LoiteringEntrance, alarmStatus));
                    }
                    break;

                // Unlike the other branches, this one has no fallback field and uses
                // human_alarm_status alone.
                case AlarmType.HumanAppearance:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("human_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value != 0;
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.HumanAppearance, alarmStatus));
                    }
                    break;

                case AlarmType.PeopleCountInside:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        // The alarm needs counter_alarm_status > 0 and bit 1 of
                        // current_counter_alarm. The other counter branches test bits 2 (Out), 4
                        // (Capacity) and 8 (Sum); for example, current_counter_alarm=6 raises Out
                        // and Capacity but not In or Sum.
                        alarmStatus = data.TryGetValue("counter_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value > 0
                            && data.TryGetValue("current_counter_alarm", out s)
                            && uint.TryParse(s, out value)
                            && (value & 1) != 0;
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.PeopleCountInside, alarmStatus));
                        // The count is raised after the status update, and only when
                        // current_in_count parses as ulong; otherwise no raw data event is sent.
                        ulong count;
                        if (data.TryGetValue("current_in_count", out s) && ulong.TryParse(s, out count))
                        {
                            OnRawDataReceived(new PeopleCountReceivedEventArgs(PeopleCountType.In, count));
                        }
                    }
                    break;

                case AlarmType.PeopleCountOut:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("counter_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value > 0
                            && data.TryGetValue("current_counter_alarm", out s)
                            && uint.TryParse(s, out value)
                            && (value & 2) != 0;
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.PeopleCountOut, alarmStatus));
                        ulong count;
                        if (data.TryGetValue("current_out_count", out s) && ulong.TryParse(s, out count))
                        {
                            OnRawDataReceived(new PeopleCountReceivedEventArgs(PeopleCountType.Out, count));
                        }
                    }
                    break;

                case AlarmType.PeopleCountSum:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("counter_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value > 0
                            && data.TryGetValue("current_counter_alarm", out s)
                            && uint.TryParse(s, out value)
                            && (value & 8) != 0;
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.PeopleCountSum, alarmStatus));
                        ulong count;
                        if (data.TryGetValue("current_sum_count", out s) && ulong.TryParse(s, out count))
                        {
                            OnRawDataReceived(new PeopleCountReceivedEventArgs(PeopleCountType.Sum, count));
                        }
                    }
                    break;

                case AlarmType.CapacitySubstation:
                    {
                        bool alarmStatus;
                        string s;
                        uint value;
                        alarmStatus = data.TryGetValue("counter_alarm_status", out s)
                            && uint.TryParse(s, out value)
                            && value > 0
                            && data.TryGetValue("current_counter_alarm", out s)
                            && uint.TryParse(s, out value)
                            && (value & 4) != 0;
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.CapacitySubstation, alarmStatus));
                        ulong count;
                        if (data.TryGetValue("current_capacity_count", out s)
                            && ulong.TryParse(s, out count))
                        {
                            OnRawDataReceived(new PeopleCountReceivedEventArgs(PeopleCountType.Capacity, count));
                        }
                    }
                    break;

                // Alarm types not listed here get no update from a data event.
                default:
                    break;
            }
        }

        /// <summary>
        /// After base disposal, the handler is detached from the request, so later request events
        /// no longer reach this listener.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (request != null)
                {
                    request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    request.ReleaseShared();
                }
            }
        }
        #endregion
        private readonly AlarmType alarmType;
    }
}
