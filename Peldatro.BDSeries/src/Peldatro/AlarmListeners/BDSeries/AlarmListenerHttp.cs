/*
 * Listens for BD series motion and input alarms over a shared, long-running HTTP monitor request
 * and turns each text line the camera sends into alarm status changes and motion level data. The
 * constructor builds the monitor URL for every motion detector plus IO and subscribes to the
 * shared request. DoStart and DoStop run and cancel it, and Dispose unsubscribes and releases it.
 * Every request event goes through one locked handler, which drops events from older runs and then
 * updates the connection status or parses the data. Parsed results are cached on the event args,
 * and each listener applies only the entries for its own alarm type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Schedule;
using VideoSource;
using ExceptionManagement = Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.AlarmListeners.BDSeries
{
    [AlarmListenerConnectionStatusChangedSupported]
    [AlarmListenerRawDataReceivedSupported(AlarmType.Motion)]
    public class AlarmListenerHttp : BaseAlarmListener
    {
        /// <summary>
        /// This matches lines such as "Motion1:Level=40;Triggered=1". A bare "Motion" with no
        /// number is detector 0, and the level and triggered parts are optional.
        /// </summary>
        private static readonly Regex motionRegex = new Regex("^Motion(?<index>\\d+)?(:Level=(?<level>\\d+);Triggered=(?<triggered>\\d+))?", RegexOptions.ExplicitCapture);

        private static readonly Regex inputRegex = new Regex("^IO:Status=(?<status>[0-9a-fA-F]+);", RegexOptions.ExplicitCapture);
        private readonly HttpDeviceRequest request;
        private int runRequestID;
        /// <summary>
        /// This holds the ID of the newest request run the handler has seen, and 0 means none has
        /// been seen yet. It is read and written only under eventHandlerSyncObject.
        /// </summary>
        private int latestRequestID;
        private readonly AlarmType alarmType;
        private readonly object eventHandlerSyncObject;

        public override AlarmType AlarmType => alarmType;
        /// <summary>
        /// There is one entry per motion detector, indexed by detector number. A null entry means
        /// that detector's alarms are never suppressed by a schedule.
        /// </summary>
        public List<ScheduleTaskSearcher> MotionDetectorSchedule { get; }
        #region Start/Stop

        protected override void DoStart()
        {
            runRequestID = request.Run();
            // The shared request may have changed status before this listener subscribed. The last
            // recorded change is therefore replayed through the normal handler on a worker thread,
            // where it takes the same lock as live events.
            InnerRequestStatusChangedEventArgs args = request.GetRequestState()?.LastInnerRequestStatusChangedEventArgs;
            if (args != null)
                Task.Run(() => InnerRequestStatusChangedOrDataReceivedEventHandler(this, args));
        }

        protected override void DoStop()
        {
            request.Cancel(runRequestID);
        }

        #endregion

        #region Events

        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                // Events from a run older than the latest one are ignored. When a newer run first
                // appears, the previous run's alarm statuses are cleared before its event is
                // handled.
                if (latestRequestID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0)
                    return;
                if (latestRequestID != e.RequestID)
                {
                    latestRequestID = e.RequestID;
                    ClearAlarmStatuses();
                }
                if (e is InnerRequestStatusChangedEventArgs)
                    InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
                else
                    DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Handling stops when UpdateConnectionStatus returns false. A completed request ends
            // the stream, so the alarms it reported are cleared.
            if (!UpdateConnectionStatus(sender, e))
                return;

            if (e.Status == InnerRequestStatus.Completed)
                ClearAlarmStatuses();
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // Another listener on the same shared request may already have parsed these args and
            // left the dictionary in UserData. Parsing only runs when no dictionary is there.
            if (!(e.UserData is Dictionary<AlarmType, List<EventArgs>> events))
            {
                var reply = (string)e.Data;
                if (log.IsTraceEnabled)
                    log.TraceFormat("{0} <<== {1}", GetLogPrefix(), reply);
                events = new Dictionary<AlarmType, List<EventArgs>>();

                Match match;
                if ((match = motionRegex.Match(reply)).Success)
                {
                    ushort index = 0;
                    int level = 0, triggered = 0;
                    // If any numeric group is present but fails to parse, such as a level too
                    // large for int, the whole line is rejected.
                    if ((match.Groups["index"].Success && !ushort.TryParse(match.Groups["index"].Value, out index)) ||
                        (match.Groups["level"].Success && !int.TryParse(match.Groups["level"].Value, out level)) ||
                        (match.Groups["triggered"].Success && !int.TryParse(match.Groups["triggered"].Value, out triggered)))
                    {
                        ExceptionManagement.ExceptionManager.Publish(new RequestDataWrongFormatException(sender, reply), this, TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }
                    // Without a Triggered group, triggered stays 0, so a bare "Motion1" reports no
                    // alarm. The alarm is also forced off when that detector's schedule finds no
                    // active task.
                    bool isAlarm = triggered > 0;
                    if (index < MotionDetectorSchedule.Count && MotionDetectorSchedule[index] is ScheduleTaskSearcher searcher && searcher.Find() == null)
                    {
                        isAlarm = false;
                    }

                    events[AlarmType.Motion] = new List<EventArgs> { new AlarmStatusChangedArgs(AlarmType.Motion, isAlarm, index) };
                    if (match.Groups["level"].Success)
                        events[AlarmType.Motion].Add(new MotionDetectorDataReceivedEventArgs(GetNextPacketNumber(), index, level));
                }
                else if ((match = inputRegex.Match(reply)).Success)
                {
                    var status = match.Groups["status"].Value;
                    // The payload must be exactly 14 hex digits. For example, "01000000000100"
                    // gives a top byte of 0x01 as the enable mask and bits 8 to 15, also 0x01, as
                    // the input states, and ANDing them leaves only input 0 in alarm.
                    if (status.Length != 14 || !ulong.TryParse(status, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong alarmValue))
                    {
                        ExceptionManagement.ExceptionManager.Publish(new RequestDataWrongFormatException(sender, reply), this, TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }

                    byte enaStatus = (byte)(alarmValue >> 48);
                    byte events_ = (byte)(alarmValue >> 8);
                    events_ &= enaStatus;

                    events[AlarmType.Input] = new List<EventArgs>();
                    // A status is produced for all eight inputs, so inputs that went quiet are
                    // reported as cleared.
                    for (ushort i = 0; i < 8; i++)
                    {
                        bool isAlarm = (events_ & (1 << i)) > 0;
                        events[AlarmType.Input].Add(new AlarmStatusChangedArgs(AlarmType.Input, isAlarm, i));
                    }
                }

                // A line that matches neither pattern still caches an empty dictionary, and no
                // alarm status changes.
                e.UserData = events;
            }

            // Both alarm types are parsed from the stream, but this listener applies only the
            // events for its own AlarmType.
            if (events.TryGetValue(AlarmType, out List<EventArgs> alarmEvents))
                foreach (EventArgs alarmEvent in alarmEvents)
                    if (alarmEvent is AlarmStatusChangedArgs _alarmEvent)
                        UpdateAlarmStatus(_alarmEvent);
                    else if (alarmEvent is MotionDetectorDataReceivedEventArgs _motionDataEvent)
                        OnRawDataReceived(_motionDataEvent);
        }
        #endregion
        #region Construction/Destruction

        public AlarmListenerHttp(ConString conString, AlarmType alarmType, IRequestTimeout requestTimeout, int motionDetectorCount, List<ScheduleTask[]> motionDetectorSchedule = null)
        : base(conString)
        {
            eventHandlerSyncObject = new object();

            MotionDetectorSchedule = new List<ScheduleTaskSearcher>();

            try
            {
                if (!alarmType.In(AlarmType.Motion, AlarmType.Input))
                    throw new ArgumentInvalidException(nameof(alarmType));
                this.alarmType = alarmType;

                for (int i = 0; i < motionDetectorCount; i++)
                {
                    // A detector beyond the end of the supplied schedule list, or with a null
                    // entry, gets a null searcher.
                    MotionDetectorSchedule.Add(motionDetectorSchedule != null && i < motionDetectorSchedule.Count && motionDetectorSchedule[i] != null ?
                        new ScheduleTaskSearcher(motionDetectorSchedule[i], TimeSpan.FromSeconds(5)) : null);
                }

                // For three detectors the group list is "Motion,Motion1,Motion2,IO,", which uses
                // the same names that motionRegex accepts.
                var url = $"http://{conString.HttpHost}/cgi-bin/admin/eventdata.cgi?action=monitor&group={string.Join(",", Enumerable.Range(0, motionDetectorCount).Select(x => "Motion" + (x == 0 ? "" : x.ToString())))},IO,&MotionParam=Triggered,Level";
                var requestParams = new HttpDeviceRequestParams(true, true, null, null, true, true, conString.login, conString.password,
                        TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)), TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                        "GET", null, null, getRestartMinInterval: null, GetRequestDescription(new Uri(url)));
                // The request comes from GetShared, and the ReleaseShared call in Dispose pairs
                // with it.
                request = HttpDeviceRequest.GetShared(new Uri(url), requestParams);

                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // On failure the listener disposes itself and rethrows. request is still null if
                // the failure came before GetShared, which is why Dispose checks for null.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && request != null)
            {
                // The handler is unsubscribed before the request is released, so no further events
                // reach this listener.
                request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                request.ReleaseShared();
            }
        }

        #endregion
    }
}
