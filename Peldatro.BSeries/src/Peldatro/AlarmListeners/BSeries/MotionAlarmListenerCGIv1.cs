/*
 * Polls a camera's motion-detection CGI over HTTP and turns each response of zone=level pairs into
 * per-area motion alarm states and raw data events. The constructor gets a shared
 * HttpDeviceRequest and subscribes one handler to it. DoStart runs that request and DoStop cancels
 * it by the ID that Run returned. Every status change or data event goes through one locked
 * dispatcher, which drops events from older request IDs and clears alarm states whenever a newer
 * request begins.
 */
using System;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Peldatro.MotionDetection;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading.Tasks;

namespace Peldatro.AlarmListeners.BSeries
{
    [AlarmListenerConnectionStatusChangedSupportedAttribute]
    [AlarmListenerRawDataReceivedSupportedAttribute(AlarmType.Motion)]
    public class MotionAlarmListenerCGIv1 : BaseAlarmListener
    {
        public override AlarmType AlarmType => AlarmType.Motion;
        /// <summary>
        /// Holds the monitored areas and their thresholds; it is set once in the constructor and is
        /// never null once construction succeeds.
        /// </summary>
        public MotionDetectorConfig MotionDetectorConfig { get; private set; }

        // -------------------
        // !!! ниже важные поля
        // -------------------
        private readonly HttpDeviceRequest request;
        /// <summary>
        /// ID returned by Run, kept so that DoStop cancels exactly this run of the shared request.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Newest request ID the dispatcher has seen; zero means no event has arrived yet, which
        /// turns the staleness filter off.
        /// </summary>
        private int latestRequestID;

        protected override void DoStart()
        {
            // запускаем обслуживание запроса
            runRequestID = request.Run();

            // если есть непросмотренное сообщение о состоянии запроса, то должны запустить обработчик состояния запроса
            var args = request.GetRequestState()?.LastInnerRequestStatusChangedEventArgs;
            // The status event may have fired before this listener started, so the stored args are
            // replayed on a thread-pool task; the dispatcher's lock orders the replay against live
            // events.
            if (args != null) _ = Task.Run(() => InnerRequestStatusChangedOrDataReceivedEventHandler(this, args));
        }

        protected override void DoStop()
        {
            // отменяем запрос
            request.Cancel(runRequestID);
        }

        // объекты синхронизации - обязательно должны быть не статическими
        private readonly object eventHandlerSyncObject;

        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            // The lock makes the ID check, the clearing and the handling of one event a single
            // step against both the replay task and the request's own events.
            lock (eventHandlerSyncObject)
            {
                // отфильтровываем сообщения приходящие от отмененных запросов
                if (latestRequestID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0) return;

                // если это первое событие от нового запроса
                if (latestRequestID != e.RequestID)
                {
                    latestRequestID = e.RequestID;
                    // Clearing here keeps alarms from an earlier run from carrying over into a
                    // restarted request.
                    ClearAlarmStatuses();
                }

                // в зависимости от события обрабатывается изменение статуса запроса или приход данных
                if (e is InnerRequestStatusChangedEventArgs) InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
                else DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // ВНИМАНИЕ! частоту обращения к устройству (в данном случае частоту переподключений - InnerRequestStatus.Completed)
            // управляет интервал, который указан в параметрах запроса - HttpDeviceRequestParams.RestartMinInterval
            if (!UpdateConnectionStatus(sender, e)) return;

            // очищаем последние значения для тревог в случае, когда связь резко терялась
            if (e.Status == InnerRequestStatus.Completed) ClearAlarmStatuses();
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            var text = (string)e.Data;
            // A device error reply starts with this text, so it is published as a protocol error
            // and the event is marked cancelled instead of being parsed.
            if (text.StartsWith("Request failed"))
            {
                var ex = new RequestProtocolErrorException(sender, text);
                ExceptionManager.Publish(ex, this, TimeSpan.FromMinutes(1));
                e.Cancel = true;
                return;
            }

            // Each match is one pair found anywhere in the text; for example "0=12 3=45" gives
            // zone 0 at level 12 and zone 3 at level 45.
            var matches = generalRegex.Matches(text);
            if (matches.Count == 0)
            {
                var ex = new RequestDataWrongFormatException(sender, text);
                ExceptionManager.Publish(ex, this, TimeSpan.FromMinutes(1));
                e.Cancel = true;
                return;
            }

            var areas = MotionDetectorConfig.MonitoredAreas;
            var packetNumber = -1L;
            foreach (Match match in matches)
            {
                // Pairs are checked one at a time, so pairs before a bad one have already been
                // reported when the event is cancelled; a zone such as 70000 overflows ushort and
                // fails here.
                if (!ushort.TryParse(match.Groups["zone"].Value, out var areaIndex) ||
                    !int.TryParse(match.Groups["level"].Value, out var level))
                {
                    var ex = new RequestDataWrongFormatException(sender, text);
                    ExceptionManager.Publish(ex, this, TimeSpan.FromMinutes(1));
                    e.Cancel = true;
                    return;
                }

                // All pairs of one response share one packet number, taken on the first valid
                // pair, so a response with no valid pair uses none.
                if (packetNumber < 0) packetNumber = GetNextPacketNumber();
                OnRawDataReceived(new MotionDetectorDataReceivedEventArgs(packetNumber, areaIndex, level));

                // Zones past the configured areas are still sent as raw data but raise no alarm.
                if (areaIndex < areas.Count)
                {
                    // Strictly greater: with a threshold of 30, level 30 stays inactive and 31
                    // becomes active.
                    var isActive = level > areas[areaIndex].Threshold;
                    UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType, isActive, areaIndex));
                }
            }
        }

        // -------------------
        // ниже - служебные методы
        // -------------------
        public MotionAlarmListenerCGIv1(ConString conString, IRequestTimeout requestTimeout,
            MotionDetectorConfig motionDetectorConfig)
            : base(conString)
        {
            // Created before the try so that the lock object exists even when the rest of
            // construction fails.
            eventHandlerSyncObject = new object();

            try
            {
                MotionDetectorConfig = motionDetectorConfig ?? throw new ArgumentNullException(nameof(motionDetectorConfig));

                var uri = $"http://{conString.HttpHost}/cgi-bin/{generalCgiFilename}";
                var rp = new HttpDeviceRequestParams(
                    restartOnError: true,
                    restartOnSuccess: true,
                    useBasicAuth: true,
                    login: conString.login,
                    password: conString.password,
                    connectTimeout: TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip)),
                    method: "GET",
                    contentData: null,
                    description: GetRequestDescription(new Uri(uri)));
                // Requests are shared per URI and parameters, so ReleaseShared in Dispose must
                // balance this call.
                request = HttpDeviceRequest.GetShared(new Uri(uri), rp);
                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // At this point request may still be null, which Dispose checks before
                // unsubscribing.
                Dispose();
                throw;
            }
        }

        private const string generalCgiFilename = "motiondetectionstate_cgi";

        private static readonly Regex generalRegex = new Regex("(?<zone>\\d+)=(?<level>\\d+)", RegexOptions.ExplicitCapture);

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
    }
}
