/*
 * Listens for BD series motion and input alarms on a shared TCP text stream from a single motion
 * detector, split into frames that end in "#", "$" or "%". The flow matches the HTTP listener.
 * DoStart and DoStop run and cancel the request, and one locked handler drops events from older
 * runs and routes status changes and data. Parsed results are cached on the event args. A frame
 * ending in "$" carries a motion intensity, which is compared with the first monitored area's
 * threshold. A frame ending in "#" carries the input states.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Schedule;
using VideoSource;
using ExceptionManagement = Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.AlarmListeners.BDSeries
{
    [AlarmListenerConnectionStatusChangedSupported]
    [AlarmListenerRawDataReceivedSupported(AlarmType.Motion)]
    public class AlarmListenerTcp : BaseAlarmListener
    {
        private readonly TextTcpDeviceRequest request;
        private int runRequestID;
        private int latestRequestID;
        private readonly AlarmType alarmType;
        private readonly object eventHandlerSyncObject;

        public override AlarmType AlarmType => alarmType;
        /// <summary>
        /// This is required, and its first monitored area supplies the motion threshold.
        /// </summary>
        public MotionDetectorConfig MotionDetectorConfig { get; }
        /// <summary>
        /// This is null when no schedule was given, and then motion alarms are never suppressed.
        /// </summary>
        public ScheduleTaskSearcher MotionDetectorSchedule { get; }

        #region Start/Stop

        protected override void DoStart()
        {
            runRequestID = request.Run();
            // The last status change recorded before this listener subscribed is replayed under
            // the same lock as live events.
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
                // Events from older runs are dropped, and the first event of a newer run clears
                // the alarm statuses.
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
            // Handling stops when UpdateConnectionStatus returns false. A completed request clears
            // the alarms it reported.
            if (!UpdateConnectionStatus(sender, e))
                return;

            if (e.Status == InnerRequestStatus.Completed)
                ClearAlarmStatuses();
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // Args already parsed by another listener sharing this stream reuse the dictionary
            // stored in UserData.
            if (!(e.UserData is Dictionary<AlarmType, List<EventArgs>> events))
            {
                var reply = (string)e.Data;
                if (log.IsTraceEnabled)
                    log.TraceFormat("{0} <<== {1}", GetLogPrefix(), reply);
                events = new Dictionary<AlarmType, List<EventArgs>>();
                // Because the separators are returned, the last character selects the decoder. A
                // frame ending in "%" matches neither branch and caches an empty dictionary.
                if (reply.EndsWith("$"))
                {
                    var frame = reply.Remove(reply.Length - 1);
                    // The intensity must be exactly two hex digits. Values 201 to 254 are
                    // rejected, while 255 passes and is handled below.
                    if (frame.Length != 2 || !byte.TryParse(frame, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte intensity) ||
                        (intensity > 200 && intensity < 255))
                    {
                        ExceptionManagement.ExceptionManager.Publish(new RequestDataWrongFormatException(sender, reply), this, TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }

                    bool isReliable = true;
                    // A value of 255 means an unreliable reading. It is treated as 0, so a status
                    // event still clears the alarm, but no raw level is reported.
                    if (intensity == 255)
                    {
                        isReliable = false;
                        intensity = 0;
                    }
                    // Intensities from 101 to 200 pass the format check but produce no motion
                    // event.
                    if (intensity <= 100)
                    {
                        // With no monitored areas the threshold is 100, so no accepted intensity
                        // can raise an alarm. For example, "3C$" is 60, which alarms against a
                        // threshold of 50 but not against a threshold of 60.
                        int threshold = MotionDetectorConfig.MonitoredAreas.FirstOrDefault()?.Threshold ?? 100;
                        var isAlarm = intensity > threshold;
                        // The alarm is forced off when the schedule finds no active task.
                        if (MotionDetectorSchedule != null &&  MotionDetectorSchedule.Find() == null)
                        {
                            isAlarm = false;
                        }

                        // There is only one detector, so the index is always 0.
                        events[AlarmType.Motion] = new List<EventArgs> { new AlarmStatusChangedArgs(AlarmType.Motion, isAlarm, 0) };
                        if (isReliable)
                            events[AlarmType.Motion].Add(new MotionDetectorDataReceivedEventArgs(GetNextPacketNumber(), 0, intensity));
                    }
                }
                else if (reply.EndsWith("#"))
                {
                    var frame = reply.Remove(reply.Length - 1);
                    // The frame must be exactly 14 hex digits. For example, "01000000000100#"
                    // gives an enable mask of 0x01 from the top byte and states of 0x01 from bits
                    // 8 to 15, so only input 0 is in alarm.
                    if (frame.Length != 14 || !ulong.TryParse(frame, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong alarmValue))
                    {
                        ExceptionManagement.ExceptionManager.Publish(new RequestDataWrongFormatException(sender, reply), this, TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }

                    byte enaStatus = (byte)(alarmValue >> 48);
                    byte events_ = (byte)(alarmValue >> 8);
                    events_ &= enaStatus;

                    events[AlarmType.Input] = new List<EventArgs>();
                    // A status is emitted for all eight inputs, so inputs that went quiet are
                    // reported as cleared.
                    for (ushort i = 0; i < 8; i++)
                    {
                        bool isAlarm = (events_ & (1 << i)) > 0;
                        events[AlarmType.Input].Add(new AlarmStatusChangedArgs(AlarmType.Input, isAlarm, i));
                    }
                }

                e.UserData = events;
            }

            // Only the events for this listener's own AlarmType are applied.
            if (events.TryGetValue(AlarmType, out List<EventArgs> alarmEvents))
                foreach (EventArgs alarmEvent in alarmEvents)
                    if (alarmEvent is AlarmStatusChangedArgs _alarmEvent)
                        UpdateAlarmStatus(_alarmEvent);
                    else if (alarmEvent is MotionDetectorDataReceivedEventArgs _motionDataEvent)
                        OnRawDataReceived(_motionDataEvent);
        }
        #endregion

        #region Construction/Destruction
        public AlarmListenerTcp(ConString conString, AlarmType alarmType, IRequestTimeout requestTimeout, ushort port, MotionDetectorConfig motionDetectorConfig, ScheduleTask[] motionDetectorSchedule = null)
        : base(conString)
        {
            eventHandlerSyncObject = new object();

            try
            {
                if (!alarmType.In(AlarmType.Motion, AlarmType.Input))
                    throw new ArgumentInvalidException(nameof(alarmType));
                this.alarmType = alarmType;

                // A null config throws here. The catch below disposes the listener and rethrows.
                MotionDetectorConfig = motionDetectorConfig ?? throw new ArgumentNullException(nameof(motionDetectorConfig));
                MotionDetectorSchedule = motionDetectorSchedule != null ? new ScheduleTaskSearcher(motionDetectorSchedule, TimeSpan.FromSeconds(5)) : null;

                // IPAddress.Parse needs conString.ip to be a literal address. Anything else throws
                // and goes through the same dispose-and-rethrow path.
                var endpoint = new IPEndPoint(IPAddress.Parse(conString.ip), port);
                var requestParams = new TextTcpDeviceRequestParams(true, true, null, null, TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                        TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)), getRestartMinInterval: null, GetRequestDescription(endpoint),
                        lineSeparators: new List<string> { "#", "$", "%" }, returnSeparators: true);
                // The request comes from GetShared, and the ReleaseShared call in Dispose pairs
                // with it.
                request = TextTcpDeviceRequest.GetShared(endpoint, requestParams);

                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // request is still null if construction failed before GetShared, and Dispose
                // checks for that.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && request != null)
            {
                // The handler is unsubscribed before the shared request is released.
                request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                request.ReleaseShared();
            }
        }

        #endregion
    }
}
