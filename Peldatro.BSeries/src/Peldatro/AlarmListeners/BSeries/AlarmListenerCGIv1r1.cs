/*
 * Polls a camera CGI endpoint for alarm-state text lines and turns them into alarm statuses for
 * one configured channel, per input pin, or per motion area. The constructor accepts only Motion
 * or Input, gets a shared HTTP request from GetRequest and subscribes to its events. DoStart runs
 * that request and keeps the returned ID, which DoStop passes to Cancel. Every event is handled
 * under one lock. Events from older run IDs are dropped, and the first event of a newer run clears
 * statuses. Replies go through the static ParseData, which the SDK-based listeners reuse, and the
 * result replaces the current statuses wholesale.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

using static Peldatro.Net.DeviceRequests.RequestEventArgs;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.AlarmListeners.BSeries
{
    public class AlarmListenerCGIv1r1 : BaseAlarmListener
    {
        /// <summary>
        /// Serializes the event handler, so the request-ID checks, the error counter and the status
        /// updates never interleave.
        /// </summary>
        readonly object eventHandlerSyncObject = new object();
        readonly FullHttpDeviceRequest request;
        /// <summary>
        /// runRequestID is what Run returned and Cancel needs; latestRequestID is the newest run
        /// whose events were accepted, 0 until the first event.
        /// </summary>
        int runRequestID, latestRequestID;

        /// <summary>
        /// Counts consecutive completions that did not succeed; any successful completion resets it
        /// to 0.
        /// </summary>
        private int currentErrorCount = 0;
        private const int errorCountBeforeConnectionFail = 3;

        private readonly AlarmType alarmType;
        public override AlarmType AlarmType => alarmType;
        public bool MonitorAllInputPins { get; private set; }
        public bool MonitorMotionAreas { get; private set; }

        
        protected override void DoStart()
        {
            runRequestID = request.Run();
        }
        protected override void DoStop()
        {
            request.Cancel(runRequestID);
        }

        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {

            lock (eventHandlerSyncObject)
            {
                // Late events from an earlier run compare lower than the latest ID and are
                // ignored, so they cannot overwrite newer state.
                if (latestRequestID != 0 &&
                    BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0) return;

                // Also true for the very first event, when latestRequestID is still 0, so statuses
                // are cleared once at start too.
                if (latestRequestID != e.RequestID)
                {
                    latestRequestID = e.RequestID;
                    ClearAlarmStatuses(true);
                }

                // Anything that is not a status change is cast to DataReceivedEventArgs, so only
                // these two argument kinds may arrive.
                if (e is InnerRequestStatusChangedEventArgs) InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
                else DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }
        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Only the Completed status is counted; other statuses leave the counter alone.
            if (e.Status == InnerRequestStatus.Completed)
            {
                if (e.CompletionStatus != RequestCompletionStatus.Success)
                {
                    currentErrorCount++;
                    // With the limit of 3, the third failure in a row clears statuses, and so does
                    // every later failure until a success resets the count.
                    if (currentErrorCount >= errorCountBeforeConnectionFail)
                        ClearAlarmStatuses(true);
                }
                else currentErrorCount = 0;
            }

        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // On false, an error was already published and the statuses are left as they were; on
            // true, each key (0, a pin number or an area number) becomes one status.
            if (ParseData(this, (FullHttpDeviceRequest)sender, e,
                AlarmType, ConString, out var res, MonitorAllInputPins, MonitorMotionAreas))
                ReplaceAlarmStatuses(res.Select(x => new AlarmStatusChangedArgs(AlarmType, x.Value, x.Key)));
        }
        #region static Data analysis

        /// <summary>
        /// Needs a leading "Alarm Type=" and a trailing space after the channel digits;
        /// ExplicitCapture keeps only the named groups.
        /// </summary>
        static readonly Regex generalRegex = new Regex
            (@"^Alarm Type=(?<type>\w+) channel=(?<channel>\d+) ", RegexOptions.ExplicitCapture);

        /// <summary>
        /// Matches per-area lines such as "Ch_2 DetectArea5_AlarmStatus=1 ", with the status
        /// limited to 0 or 1.
        /// </summary>
        static readonly Regex motionAreaRegex = new Regex
            (@"^Ch_(?<channel>\d+) DetectArea(?<area>\d+)_AlarmStatus=(?<status>[01]) ", RegexOptions.ExplicitCapture);

        /// <param name="alarmStatuses">Значение тревоги по всем запрашиваемым входам или областям детекции.</param>
        /// <param name="monitorAllInputPins">Для сбора включения любого тревожного входа.</param>
        /// <param name="monitorMotionAreas">
        /// Для сбора включения всех интересующих областей детекции. Распознавание области детекции из загловка запроса не работает!!!
        /// </param>
        /// <returns>false, когда произошла ошибка парсинга и sender требуется закрыть.</returns>
        public static bool ParseData(object caller, FullHttpDeviceRequest sender, DataReceivedEventArgs e,
            AlarmType alarmType, VideoSource.ConString conString, out Dictionary<ushort, bool> alarmStatuses,
            bool monitorAllInputPins = false, bool monitorMotionAreas = false)
        {
            // Starts empty on every call, so a reply with no matching line yields an empty result.
            alarmStatuses = new Dictionary<ushort, bool>();
            // e.Data must be a List<String>; each item is one reply line.
            foreach (var item in (List<String>)e.Data)
            {
                // Publishes a protocol error with a one-minute interval argument, sets e.Cancel
                // and discards anything gathered from earlier lines.
                if (item.StartsWith("Request failed"))
                {
                    ExceptionManager.Publish
                        (new RequestProtocolErrorException(sender, item), caller,
                        TimeSpan.FromMinutes(1));
                    e.Cancel = true;
                    return false;
                }

                Match m;
                m = generalRegex.Match(item);
                if (m.Success)
                {
                    // Unknown type names map to default; lines whose type does not map to the
                    // requested alarmType are skipped.
                    if (m.Groups["type"].Value switch
                    {
                        "MotionDetection" => AlarmType.Motion,
                        "SensorAlarm" => AlarmType.Input,
                        _ => default,
                    } != alarmType) continue;

                    // Without monitorAllInputPins the configured channel's alarm is stored under
                    // key 0.
                    ushort ch = 0;
                    // The regex guarantees digits, but a value too large for uint still fails here
                    // and aborts the whole parse.
                    if (!uint.TryParse(m.Groups["channel"].Value, out var iCh))
                    {
                        ExceptionManager.Publish
                            (new RequestDataWrongFormatException(sender, item), caller,
                            TimeSpan.FromMinutes(1));
                        return false;
                    }
                    // The reported channel becomes the key, and iCh is forced to the configured
                    // channel so the check below passes. Example: "Alarm Type=SensorAlarm
                    // channel=3 " with configured channel 0 stores alarmStatuses[3] = true.
                    if (alarmType == AlarmType.Input && monitorAllInputPins)
                    {
                        ch = (ushort)iCh;
                        iCh = conString.channel;
                    }
                    if (iCh == conString.channel)
                        alarmStatuses[ch] = true;//Нельзя ставить false по умолчанию. Возможно только накопительное обнаружение тревог для указанных данным классом типов.
                    continue;
                }

                // Lines that did not match generalRegex are only tried as area lines for Motion
                // with monitorMotionAreas; otherwise they are ignored.
                if (alarmType != AlarmType.Motion || !monitorMotionAreas) continue;

                m = motionAreaRegex.Match(item);
                if (m.Success)
                {
                    // An area number above 65535 fails ushort.TryParse and aborts the parse like a
                    // bad channel.
                    if (!uint.TryParse(m.Groups["channel"].Value, out var iCh)
                        || !ushort.TryParse(m.Groups["area"].Value, out var iArea))
                    {
                        ExceptionManager.Publish
                            (new RequestDataWrongFormatException(sender, item), caller,
                            TimeSpan.FromMinutes(1));
                        return false;
                    }
                    if (iCh == conString.channel)
                    {
                        // Unlike general lines, area lines record false explicitly for "0"; a
                        // later line with the same key overwrites an earlier one.
                        var val = m.Groups["status"].Value == "1" ? true : false;
                        alarmStatuses[iArea] = val;//Нельзя ставить false по умолчанию. Возможно только накопительное обнаружение тревог для указанных данным классом типов.
                    }
                    continue;
                }
            }
            // True even when no line matched.
            return true;
        }
        #endregion
        /// <summary>
        /// Создаёт запрос для конфигурируемого класса.
        /// </summary>
        public static FullHttpDeviceRequest GetRequest(VideoSource.ConString conString,
            TimeSpan? restartMinInterval = null, TimeSpan? runDelay = null)
        {
            // Defaults are a 500 ms minimum restart interval and no run delay.
            restartMinInterval ??= TimeSpan.FromMilliseconds(500);
            runDelay ??= TimeSpan.Zero;

            var cgiName = "alarmstate_cgi";
            // baseUrl has no credentials and is used only for the description; the full URL adds
            // user and pwd, escaped, with null treated as empty.
            var baseUrl = $@"http://{conString.HttpHost}/cgi-bin/{cgiName}?action=get";
            var url = baseUrl + $"&user={Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? string.Empty)}";

            // The connect and read/write timeouts both use the same per-IP value.
            IRequestTimeout timeout = new NetworkTimeoutAggregator();
            var httpDeviceRequestParams = new HttpDeviceRequestParams
                (restartOnError: true, restartOnSuccess: true, restartMinInterval, runDelay, false, true,
                conString.login, conString.password,
                connectTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip)),
                readWriteTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip)),
                description: GetRequestDescription(new Uri(baseUrl)));
            // Each GetShared here is matched by a ReleaseShared in Dispose.
            return FullHttpDeviceRequest.GetShared(new Uri(url), httpDeviceRequestParams);
        }

        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а.
        /// </summary>
        public AlarmListenerCGIv1r1(VideoSource.ConString conString, AlarmType alarmType,
            bool monitorAllInputPins = false, bool monitorMotionAreas = false) : base(conString)
        {
            // On any failure the partly built object is disposed before rethrowing; Dispose copes
            // with request still being null.
            try
            {
                if (!alarmType.In(AlarmType.Motion, AlarmType.Input))
                    throw new ArgumentInvalidException(nameof(alarmType));

                this.alarmType = alarmType;
                MonitorAllInputPins = monitorAllInputPins;
                MonitorMotionAreas = monitorMotionAreas;
                request = GetRequest(conString);
                // Subscribes only after request is assigned, so Dispose can unsubscribe from the
                // same instance.
                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch { Dispose(); throw; }
        }

        /// <summary>
        /// The base is disposed first, then the handler is removed and the shared request released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
                if (request != null)
                {
                    request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    request.ReleaseShared();
                }
                // освобождение управляемых ресурсов
        }
    }
}
