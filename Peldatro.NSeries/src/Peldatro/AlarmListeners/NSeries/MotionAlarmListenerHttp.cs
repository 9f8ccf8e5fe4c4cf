/*
 * Turns motion-detection reports that a camera streams over HTTP into motion alarm statuses and
 * raw level events, one per detection area. The constructor builds the detection URL for a range
 * of area groups, takes a shared request and subscribes one handler. DoStart runs it, DoStop
 * cancels this run, and Dispose unsubscribes and releases it. Every status and data event goes
 * through one locked handler that drops events from earlier runs and clears alarms when a new run
 * starts. Each data line is checked for an error reply, then parsed, shifted to a zero-based area
 * index and compared with its threshold.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.AlarmListeners.NSeries
{
    [AlarmListenerConnectionStatusChangedSupported()]
    [AlarmListenerRawDataReceivedSupported(AlarmType.Motion)]
    public class MotionAlarmListenerHttp : BaseAlarmListener
    {
        #region Свойства

        public override AlarmType AlarmType
        {
            get { return AlarmType.Motion; }
        }

        #endregion // Свойства


        #region Внутренние данные

        private readonly object eventHandlerSyncObject;
        /// <summary>
        /// Offset between the camera's group numbers and the reported area indexes. It sets the
        /// first group requested in the URL and is subtracted from each parsed group.
        /// </summary>
        private readonly int areaIndexShift;
        private readonly HttpDeviceRequest request;

        /// <summary>
        /// The id returned by Run, so DoStop cancels only this listener's run.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Newest request id handled so far. 0 means nothing has been seen, so no event is treated
        /// as stale.
        /// </summary>
        private int latestRequestID;

        /// <summary>
        /// Matches lines such as "group=1;level=40;threshold=30". It is anchored only at the start,
        /// and the threshold comes from the camera.
        /// </summary>
        private static readonly Regex generalRegex = new Regex(
            @"^group=(?<group>\d+);level=(?<level>\d+);threshold=(?<threshold>\d+)",
            RegexOptions.ExplicitCapture);

        #endregion // Внутренние данные


        #region Методы

        protected override void DoStart()
        {
            // The request's last known status event is replayed on a Task, so connection status is
            // known at once instead of at the next change.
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
            // Request events and the DoStart replay can arrive on different threads; the lock
            // keeps the run-id check and the alarm updates together.
            lock (eventHandlerSyncObject)
            {
                // An event from a run older than the latest one is ignored.
                if ((latestRequestID != 0) &&
                    (BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0))
                {
                    return;
                }

                // A new run invalidates earlier alarm statuses, so they are cleared before this
                // event is handled.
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

            const string errorResponseStart = "#ERROR";
            // A reply starting with "#ERROR" is published as a protocol error and the event's
            // Cancel flag is set before any parsing.
            if (rawData.StartsWith(errorResponseStart))
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new Net.RequestProtocolErrorException(sender, rawData),
                    this, TimeSpan.FromMinutes(1), 0);
                e.Cancel = true;
                return;
            }

            Match match = generalRegex.Match(rawData);
            // Other lines that do not match the pattern are skipped without a report.
            if (!match.Success)
            {
                return;
            }

            ushort areaIndex;
            int areaLevel, areaThreshold;
            // Only digits reach the parser, so failure here means overflow, such as a group above
            // 65535. Such data is published as wrong format and cancelled.
            if (!ushort.TryParse(match.Groups["group"].Value, out areaIndex) ||
                !int.TryParse(match.Groups["level"].Value, out areaLevel) ||
                !int.TryParse(match.Groups["threshold"].Value, out areaThreshold))
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new Net.RequestDataWrongFormatException(sender, rawData),
                    this, TimeSpan.FromMinutes(1), 0);
                e.Cancel = true;
                return;
            }

            // Example: with shift 1, "group=1" becomes area 0 and "group=3" becomes area 2.
            areaIndex -= (ushort)areaIndexShift;

            // Strictly greater: level 30 against threshold 30 is no alarm, while 31 is.
            bool alarmStatus = (areaLevel > areaThreshold);

            // The raw level event is raised for every parsed line, with a packet number from
            // GetNextPacketNumber, before the alarm status is updated.
            OnRawDataReceived(
                new MotionDetectorDataReceivedEventArgs(GetNextPacketNumber(), areaIndex, areaLevel));
            UpdateAlarmStatus(
                new AlarmStatusChangedArgs(AlarmType, alarmStatus, areaIndex));
        }

        #endregion // Методы


        #region Конструкторы и Деструктор

        public MotionAlarmListenerHttp(VideoSource.ConString conString,
            VideoSource.IRequestTimeout requestTimeout, int areaMaxCount,
            int areaIndexShift = 0) : base(conString)
        {
            this.eventHandlerSyncObject = new object();

            try
            {
                this.areaIndexShift = areaIndexShift;

                string uriString = string.Format(
                    "http://{0}/cgi-bin/admin/detection?type=motion", conString.HttpHost);
                // Example: shift 1 and areaMaxCount 3 give &group=1,2,3, while shift 0 and count 3
                // give group=0,1,2.
                uriString += "&group=" +
                    string.Join(",", Enumerable.Range(areaIndexShift, areaMaxCount));

                const bool requestHasSingleFlow = true;
                const bool createInitialConnection = true;
                // Restart on error and on success are both on. Both timeouts use the per-IP value
                // in milliseconds, and basic authentication uses the connection's credentials.
                var requestParams = new HttpDeviceRequestParams(
                    restartOnError: requestHasSingleFlow,
                    restartOnSuccess: createInitialConnection,
                    connectTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    useBasicAuth: true, login: conString.login, password: conString.password,
                    description: GetRequestDescription(new Uri(uriString)));
                // Paired with ReleaseShared in Dispose, which also removes the handler added next.
                this.request = HttpDeviceRequest.GetShared(new Uri(uriString), requestParams);
                this.request.InnerRequestStatusChangedOrDataReceived +=
                    new EventHandler<RequestEventArgs>(
                        InnerRequestStatusChangedOrDataReceivedEventHandler);
            }
            catch
            {
                // On any failure above, Dispose runs and the exception is rethrown. A null request
                // means Dispose skips the unsubscribe and the release.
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
