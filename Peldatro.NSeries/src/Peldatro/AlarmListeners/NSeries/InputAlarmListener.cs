/*
 * Watches a camera's digital inputs over a long-lived HTTP request and turns each reported input
 * change into an input alarm status. The constructor builds the monitor URL for every configured
 * pin, takes a shared request object and subscribes one handler. DoStart runs the request and
 * DoStop cancels that run. Status and data events pass through a single locked handler that
 * ignores events from older runs and clears alarms when a new run begins. Dispose unsubscribes and
 * releases the shared request.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.AlarmListeners.NSeries
{
    [AlarmListenerConnectionStatusChangedSupported()]
    public class InputAlarmListener : BaseAlarmListener
    {
        #region Свойства

        public override AlarmType AlarmType
        {
            get { return AlarmType.Input; }
        }

        #endregion // Свойства


        #region Внутренние данные

        /// <summary>
        /// Serializes the handler, since request events and the replay Task started by DoStart can
        /// arrive on different threads.
        /// </summary>
        private readonly object eventHandlerSyncObject;
        private readonly PinOptions pinOptions;
        private readonly HttpDeviceRequest request;

        /// <summary>
        /// The id returned by Run, kept so DoStop cancels this listener's own run.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Newest request id the handler has seen. 0 means none yet, and then no event counts as
        /// stale.
        /// </summary>
        private int latestRequestID;

        /// <summary>
        /// Matches lines such as "input2:1" or "IO2:1": a pin number followed by a status, of which
        /// only 1 counts as active. The pattern is anchored only at the start, so trailing text is
        /// ignored.
        /// </summary>
        private static readonly Regex generalRegex = new Regex(
            @"^(input|IO)(?<index>\d+):(?<status>\d+)",
            RegexOptions.ExplicitCapture);

        #endregion // Внутренние данные


        #region Методы

        protected override void DoStart()
        {
            // The request's last status event, if there is one, is replayed on a Task so this
            // listener's connection status is set without waiting for the next change.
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
                // A CompareRequestID result below zero marks an event from an earlier run. It is
                // dropped so late data cannot overwrite the current state.
                if ((latestRequestID != 0) &&
                    (BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0))
                {
                    return;
                }

                // The first event of a new run clears earlier alarm statuses before it is handled.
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
            // When UpdateConnectionStatus returns false, the event goes no further.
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

            // Lines that do not match the pattern are ignored without any report.
            Match match = generalRegex.Match(rawData);
            if (!match.Success)
            {
                return;
            }

            ushort pinIndex;
            int pinStatus;
            // Digits that do not fit the type fail parsing, such as pin 70000 for ushort. The data
            // is then published as wrong format and the event's Cancel flag is set.
            if (!ushort.TryParse(match.Groups["index"].Value, out pinIndex) ||
                !int.TryParse(match.Groups["status"].Value, out pinStatus))
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new Net.RequestDataWrongFormatException(sender, rawData),
                    this, TimeSpan.FromMinutes(1), 0);
                e.Cancel = true;
                return;
            }

            // Turns the camera's one-based number into a zero-based pin index. 0 stays 0, so
            // "input0" and "input1" both map to pin 0.
            if (pinIndex > 0)
            {
                pinIndex--;
            }

            // Example: "input2:1" gives pin 1 with alarm true, and if pin 1 is NormalClosed the
            // status flips to false. Pins beyond pinOptions.Pins keep the raw status and are still
            // reported.
            bool alarmStatus = (pinStatus == 1);
            if ((pinIndex < pinOptions.Pins.Count) &&
                (pinOptions.Pins[pinIndex].NormalState ==
                    PinNormalState.NormalClosed))
            {
                alarmStatus = !alarmStatus;
            }

            UpdateAlarmStatus(
                new AlarmStatusChangedArgs(AlarmType, alarmStatus, pinIndex));
        }

        #endregion // Методы


        #region Конструкторы и Деструктор

        public InputAlarmListener(VideoSource.ConString conString,
            VideoSource.IRequestTimeout requestTimeout, PinOptions pinOptions) : base(conString)
        {
            this.eventHandlerSyncObject = new object();

            try
            {
                this.pinOptions = pinOptions
                    ?? throw new ArgumentNullException("pinOptions");

                // Example: three configured pins give ...input?monitor=1,2,3, which matches the
                // one-based numbers the parser expects back.
                string uriString = string.Format(
                    "http://{0}/cgi-bin/admin/input", conString.HttpHost);
                uriString += "?monitor=" + string.Join(",",
                    Enumerable.Range(1, pinOptions.Pins.Count));

                const bool requestHasSingleFlow = true;
                const bool createInitialConnection = true;
                // Restart on error and on success are both on. Connect and read/write timeouts
                // both use the per-IP timeout in milliseconds, and basic authentication uses the
                // connection's login and password.
                var requestParams = new HttpDeviceRequestParams(
                    restartOnError: requestHasSingleFlow,
                    restartOnSuccess: createInitialConnection,
                    connectTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(
                        requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    useBasicAuth: true, login: conString.login, password: conString.password,
                    description: GetRequestDescription(new Uri(uriString)));
                // Balanced by ReleaseShared in Dispose; the handler subscribed next is removed
                // there as well.
                this.request = HttpDeviceRequest.GetShared(new Uri(uriString), requestParams);
                this.request.InnerRequestStatusChangedOrDataReceived +=
                    new EventHandler<RequestEventArgs>(
                        InnerRequestStatusChangedOrDataReceivedEventHandler);
            }
            catch
            {
                // If anything above throws, Dispose runs and the exception is rethrown. When the
                // failure came before GetShared, request is still null, so Dispose skips the
                // unsubscribe and the release.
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
