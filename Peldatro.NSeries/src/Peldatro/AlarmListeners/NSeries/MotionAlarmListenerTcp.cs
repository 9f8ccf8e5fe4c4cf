/*
 * Reads motion levels that a camera sends as text lines over TCP. It raises a raw level event for
 * every area and an alarm status for each area the config covers. The constructor builds the
 * endpoint from the camera IP and a given port, takes a shared text TCP request and subscribes one
 * handler. DoStart runs it, DoStop cancels that run, and Dispose unsubscribes and releases it.
 * Events pass through one locked handler that drops events from earlier runs and clears alarms
 * when a new run starts; thresholds and enabled flags come from MotionDetectorConfig, not from the
 * camera.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Peldatro.MotionDetection;

namespace Peldatro.AlarmListeners.NSeries
{
    [AlarmListenerConnectionStatusChangedSupported()]
    [AlarmListenerRawDataReceivedSupported(AlarmType.Motion)]
    public class MotionAlarmListenerTcp : BaseAlarmListener
    {
        #region Свойства

        public override AlarmType AlarmType
        {
            get { return AlarmType.Motion; }
        }

        /// <summary>
        /// Per-area enabled flags and thresholds, matched to incoming levels by position in
        /// MonitoredAreas.
        /// </summary>
        public MotionDetectorConfig MotionDetectorConfig { get; }

        #endregion // Свойства


        #region Внутренние данные

        /// <summary>
        /// Serializes the handler between request events and the replay Task from DoStart.
        /// </summary>
        private readonly object eventHandlerSyncObject;
        private readonly TextTcpDeviceRequest request;

        /// <summary>
        /// The id returned by Run, which DoStop passes to Cancel.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Latest request id handled. 0 means none, so the stale check is skipped for the first
        /// event.
        /// </summary>
        private int latestRequestID;

        /// <summary>
        /// Matches a line such as "R1=10,R2=55": one or more comma-separated
        /// R&lt;n&gt;=&lt;level&gt; pairs. Every level lands in the single "level" group in order,
        /// and the number after R is not captured.
        /// </summary>
        private static readonly Regex generalRegex = new Regex(
            @"^(R\d+=(?<level>\d+))(,R\d+=(?<level>\d+))*",
            RegexOptions.ExplicitCapture);

        #endregion // Внутренние данные


        #region Методы

        protected override void DoStart()
        {
            // The last status event of the request, if present, is replayed on a Task so
            // connection status is set at once.
            runRequestID = request.Run();

            InnerRequestStatusChangedEventArgs innerArgs =
                request.GetRequestState()?.LastInnerRequestStatusChangedEventArgs;
            if (innerArgs != null)
            {
                Task.Run(() =>
                {
                    InnerRequestStatusChangedOrDataReceivedEventHandler(this, innerArgs);
                });
            }
        }

        protected override void DoStop()
        {
            request.Cancel(runRequestID);
        }
        

        private void InnerRequestStatusChangedOrDataReceivedEventHandler(
            object sender, RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                // Events from a run older than the latest are dropped, so late data cannot
                // override the current state.
                if ((latestRequestID != 0) &&
                    (BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0))
                {
                    return;
                }

                // A new run starts with cleared alarm statuses.
                if (latestRequestID != e.RequestID)
                {
                    latestRequestID = e.RequestID;
                    ClearAlarmStatuses(true);
                }

                if (e is InnerRequestStatusChangedEventArgs)
                {
                    InnerRequestStatusChangedEventHandler(
                        sender, (InnerRequestStatusChangedEventArgs)e);
                }
                else
                {
                    DataReceivedEventHandler(
                        sender, (DataReceivedEventArgs)e);
                }
            }
        }

        private void InnerRequestStatusChangedEventHandler(
            object sender, InnerRequestStatusChangedEventArgs e)
        {
            if (!UpdateConnectionStatus(sender, e))
            {
                return;
            }

            if (e.Status == InnerRequestStatus.Completed)
            {
                ClearAlarmStatuses(true);
            }
        }

        private void DataReceivedEventHandler(
            object sender, DataReceivedEventArgs e)
        {
            string rawData = (string)e.Data;

            // A null or empty line is skipped silently. A non-empty line that does not match is
            // reported below.
            if (string.IsNullOrEmpty(rawData))
            {
                return;
            }

            Match match = generalRegex.Match(rawData);
            if (!match.Success)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new Net.RequestDataWrongFormatException(sender, rawData),
                    this, TimeSpan.FromMinutes(1), 0);
                // Sets the event's Cancel flag after publishing the wrong-format error.
                e.Cancel = true;
                return;
            }

            var captures = match.Groups["level"].Captures;

            // The area index is the position of the capture. Example: "R1=10,R2=55" gives area 0
            // with level 10 and area 1 with level 55.
            for (ushort areaIndex = 0; areaIndex < captures.Count; areaIndex++)
            {
                int areaLevel;
                // The pattern admits only digits, so this fails only on overflow past int. Areas
                // before the failing one have already been reported.
                if (!int.TryParse(captures[areaIndex].Value, out areaLevel))
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                        new Net.RequestDataWrongFormatException(sender, rawData),
                        this, TimeSpan.FromMinutes(1), 0);
                    e.Cancel = true;
                    return;
                }

                // Raised for every captured level, including areas beyond MonitoredAreas.
                OnRawDataReceived(
                    new MotionDetectorDataReceivedEventArgs(GetNextPacketNumber(), areaIndex, areaLevel));

                // Areas past the end of MonitoredAreas get raw level events but no alarm status.
                if (areaIndex < MotionDetectorConfig.MonitoredAreas.Count)
                {
                    if (!MotionDetectorConfig.MonitoredAreas[areaIndex].IsEnabled)
                    {
                        // A disabled area's level is forced to 0, so it raises no alarm while its
                        // threshold is 0 or more.
                        areaLevel = 0;
                    }

                    int areaThreshold = MotionDetectorConfig.MonitoredAreas[areaIndex].Threshold;
                    // Strictly greater: level 40 against threshold 40 is no alarm.
                    bool alarmStatus = (areaLevel > areaThreshold);

                    UpdateAlarmStatus(
                        new AlarmStatusChangedArgs(AlarmType, alarmStatus, areaIndex));
                }
            }
        }

        #endregion // Методы


        #region Конструкторы и Деструктор

        public MotionAlarmListenerTcp(VideoSource.ConString conString,
            VideoSource.IRequestTimeout requestTimeout, ushort port,
            MotionDetectorConfig motionDetectorConfig) : base(conString)
        {
            this.eventHandlerSyncObject = new object();

            try
            {
                this.MotionDetectorConfig = motionDetectorConfig
                    ?? throw new ArgumentNullException("motionDetectorConfig");

                // IPAddress.Parse needs a literal address, and a host name throws FormatException.
                // The catch below then disposes and rethrows.
                var endpoint = new IPEndPoint(IPAddress.Parse(conString.ip), port);

                const bool requestHasSingleFlow = true;
                const bool createInitialConnection = true;
                // Restart on error and on success are both on, and both timeouts use the per-IP
                // value in milliseconds. No credentials are passed for this TCP request.
                var requestParams = new TextTcpDeviceRequestParams(
                    restartOnError: requestHasSingleFlow,
                    restartOnSuccess: createInitialConnection,
                    connectTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    description: GetRequestDescription(endpoint));
                // Paired with ReleaseShared in Dispose, which also removes the handler subscribed
                // next.
                this.request = TextTcpDeviceRequest.GetShared(endpoint, requestParams);
                this.request.InnerRequestStatusChangedOrDataReceived +=
                    new EventHandler<RequestEventArgs>(
                        InnerRequestStatusChangedOrDataReceivedEventHandler);
            }
            catch
            {
                // Runs on any failure above before rethrowing. request is still null if the
                // failure came before GetShared, so Dispose skips the unsubscribe and the release.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && (request != null))
            {
                request.InnerRequestStatusChangedOrDataReceived -=
                    new EventHandler<RequestEventArgs>(
                        InnerRequestStatusChangedOrDataReceivedEventHandler);
                request.ReleaseShared();
            }
        }

        #endregion // Конструкторы и Деструктор
    }
}
