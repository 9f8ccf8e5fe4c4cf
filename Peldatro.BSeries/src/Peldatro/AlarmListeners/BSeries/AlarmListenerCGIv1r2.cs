/*
 * Listens for alarms from a device by keeping an HTTP request to its alarm CGI running and turning
 * each received text line into alarm status updates for the single AlarmType this instance was
 * created for. The constructor builds the request and subscribes to its combined status/data
 * event. DoStart runs the request and DoStop cancels that run. Every event passes through one
 * locked dispatcher that drops events from older request runs, clears alarm states when a new run
 * begins, and then routes to either the connection-status path or the data path. The data path
 * parses a line once into a table of per-type alarm arguments, caches it on the event args, and
 * applies only this listener's entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.AlarmListeners.BSeries
{
    /// <summary>
    /// Описывает реализацию получения тревог Peldatro серии B по CGI v1r2.
    /// </summary>
    [AlarmListenerConnectionStatusChangedSupported]
    public class AlarmListenerCGIv1r2 : BaseAlarmListener
    {
        /// <summary>
        /// Accepts a whole line of the form date;time;type;status;indexes, where status is 0 or 1
        /// and indexes is a comma-separated list of decimal numbers, such as a tail of
        /// SensorAlarm;1;0,3. ExplicitCapture keeps only the named groups, so the inner comma group
        /// adds no capture. The date and time fields are matched but never read.
        /// </summary>
        private static readonly Regex generalRegex = new Regex(@"^\d\d\d\d-\d\d-\d\d;\d\d:\d\d:\d\d;(?<type>\w+);(?<status>[01]);(?<indexes>\d+(,\d+)*)$", RegexOptions.ExplicitCapture);

        /// <summary>
        /// The long-running device request. It is shared with other listeners when the constructor
        /// allows sharing and owned by this instance otherwise; on disposal both cases unsubscribe
        /// and call ReleaseShared.
        /// </summary>
        private readonly Peldatro.Net.DeviceRequests.HttpDeviceRequest request;
        /// <summary>
        /// ID returned by Run in DoStart and passed back to Cancel, so DoStop cancels that run
        /// rather than the request as a whole.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Serializes the event dispatcher, including the copy replayed from DoStart through
        /// Task.Run, so latestRequestID and the alarm states change under one lock.
        /// </summary>
        private readonly object eventHandlerSyncObject = new object();
        /// <summary>
        /// RequestID of the newest run seen. Zero means none yet, which skips the staleness check
        /// for the first event.
        /// </summary>
        private int latestRequestID = 0;
        private readonly AlarmType alarmType;

        public override AlarmType AlarmType
        {
            get
            {
                return this.alarmType;
            }
        }

        public Peldatro.Net.DeviceRequests.HttpDeviceRequest Request
        {
            get
            {
                return this.request;
            }
        }

        /// <summary>
        /// Фактическое число входов датчиков тревоги устройства. Если задано числом больше нуля, индексы тревог входа, не меньшие этого числа, обрабатываются как входящие вызовы. Если задано ноль — все индексы обрабатываются и как тревоги входа, и как входящие вызовы.
        /// </summary>
        public int InputPinCount
        {
            get;
            private set;
        }

        protected override void DoStart()
        {
            // Run returns an ID for this run, which DoStop needs later.
            this.runRequestID = this.request.Run();
            var requestState = request.GetRequestState();
            // If the request already delivered a status change before this listener started, for
            // example a shared request that is already connected, the last one is replayed so this
            // listener's connection status matches. The replay runs on the thread pool and goes
            // through the same lock as live events.
            var requestConfirmed = requestState == null ? null : requestState.LastInnerRequestStatusChangedEventArgs;
            if (requestConfirmed != null)
            {
                Task.Run(() => this.InnerRequestStatusChangedOrDataReceivedEventHandler(this, requestConfirmed));
            }
        }

        protected override void DoStop()
        {
            this.request.Cancel(this.runRequestID);
        }

        /// <summary>
        /// Builds the off arguments for an index with the same derived type this listener produces
        /// when an alarm is on: IncomingCallEventArgs, LockOpenEventArgs, or the plain base type
        /// for every other alarm type.
        /// </summary>
        protected override AlarmStatusChangedArgs CreateAlarmOffEventArgs(ushort alarmIndex)
        {
            switch (this.AlarmType)
            {
                case AlarmType.IncomingCall:
                    return new IncomingCallEventArgs(this.AlarmType, false, alarmIndex, MUICallType.None, 0);

                case AlarmType.LockOpen:
                    return new LockOpenEventArgs(this.AlarmType, false, alarmIndex, null, LockOpenMethod.Unknown, null, null);

                default:
                    return new AlarmStatusChangedArgs(this.AlarmType, false, alarmIndex);
            }
        }

        /// <summary>
        /// Single entry point for both kinds of event. An event whose RequestID compares lower than
        /// the latest one belongs to an older run and is ignored. The first event of a newer run
        /// resets all alarm states, so nothing set during the previous run stays on.
        /// </summary>
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, Peldatro.Net.DeviceRequests.RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                if (this.latestRequestID != 0)
                {
                    if (Peldatro.Net.DeviceRequests.BaseDeviceRequest.CompareRequestID(e.RequestID, this.latestRequestID) < 0)
                    {
                        return;
                    }
                }
                if (this.latestRequestID != e.RequestID)
                {
                    this.latestRequestID = e.RequestID;
                    ClearAlarmStatuses(true);
                }

                // Events are either status changes or data; anything that is not a status change
                // is handled as received data.
                var innerRequestStatusChangedEventArgs = e as Peldatro.Net.DeviceRequests.InnerRequestStatusChangedEventArgs;
                if (innerRequestStatusChangedEventArgs != null)
                {
                    InnerRequestStatusChangedEventHandler(sender, innerRequestStatusChangedEventArgs);
                }
                else
                {
                    DataReceivedEventHandler(sender, (Peldatro.Net.DeviceRequests.DataReceivedEventArgs)e);
                }
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, Peldatro.Net.DeviceRequests.InnerRequestStatusChangedEventArgs e)
        {
            // UpdateConnectionStatus decides whether this status change is applied. When it
            // returns false, nothing else happens.
            if (!base.UpdateConnectionStatus(sender, e))
            {
                return;
            }

            if (e.Status == Peldatro.Net.DeviceRequests.InnerRequestStatus.Completed) //Если соединение только что установлено, то устанавливать/сбрасывать (если есть) результат тревог пока не требуется.
            {
                base.ClearAlarmStatuses(true); //ложные срабатывания при сбое нужно сбрасывать, иначе может произойти залипание состояния тревоги, если ее сброс на самом устройстве по тем или иным причинам не приходит.
            }
        }

        private void DataReceivedEventHandler(object sender, Peldatro.Net.DeviceRequests.DataReceivedEventArgs e)
        {
            // The parsed table is cached in UserData, so when the same args object reaches several
            // handlers, the line is parsed and logged only once. Later handlers go straight to the
            // lookup at the end.
            var statusTable = e.UserData as Dictionary<AlarmType, List<AlarmStatusChangedArgs>>;

            if (statusTable == null)  //Если эта мы еще не обработали тревогу.
            {
                var dataStr = ((string)e.Data);

                if (this.log.IsTraceEnabled)
                    this.log.TraceFormat("{0} <<== {1}", this.GetLogPrefix(), dataStr);

                // Blank lines are marked cancelled without publishing an error and without caching
                // a table.
                if (string.IsNullOrWhiteSpace(dataStr))
                {
                    e.Cancel = true;
                    return;
                }

                // A line starting with Request failed is published as a protocol error rather than
                // as a format error.
                if (dataStr.StartsWith("Request failed"))
                {
                    ExceptionManager.Publish(new Peldatro.Net.RequestProtocolErrorException(sender, dataStr), this, TimeSpan.FromMinutes(1));
                    e.Cancel = true;
                    return;
                }

                // Lines that do not fit the whole pattern are published as wrong-format data.
                var generalRegexMatch = generalRegex.Match(dataStr);
                if (!generalRegexMatch.Success)
                {
                    ExceptionManager.Publish(new Peldatro.Net.RequestDataWrongFormatException(sender, dataStr, null), this, TimeSpan.FromMinutes(1));
                    e.Cancel = true;
                    return;
                }

                string alarmTypeStr = generalRegexMatch.Groups["type"].Value;
                bool alarmStatus = generalRegexMatch.Groups["status"].Value == "1" ? true : false;
                // The pattern allows digits only, so parsing can fail here only on overflow. An
                // index above 65535, such as 70000, rejects the whole line and leaves no partial
                // table.
                string[] alarmIndexStrArray = generalRegexMatch.Groups["indexes"].Value.Split(new[] { ',' });
                var alarmIndexesTemp = new List<ushort>();
                foreach (string alarmIndexStr in alarmIndexStrArray)
                {
                    ushort alarmIndex;
                    if (!ushort.TryParse(alarmIndexStr, out alarmIndex))
                    {
                        ExceptionManager.Publish(new Peldatro.Net.RequestDataWrongFormatException(sender, dataStr, null), this, TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }
                    alarmIndexesTemp.Add(alarmIndex);
                }

                // An alarm type other than the three handled below leaves the table empty. The
                // empty table is still cached, so no listener gets an update from that line.
                statusTable = new Dictionary<AlarmType, List<AlarmStatusChangedArgs>>();
                switch (alarmTypeStr)
                {
                    case "MotionDetection": //состояние тревоги детектора движения в кадре.
                        {
                            statusTable[AlarmType.Motion] = new List<AlarmStatusChangedArgs>();
                            foreach (ushort alarmIndex in alarmIndexesTemp)
                            {
                                statusTable[AlarmType.Motion].Add(new AlarmStatusChangedArgs(AlarmType.Motion, alarmStatus, alarmIndex));
                            }
                        }
                        break;

                    case "SensorAlarm": //состояние тревоги входа.
                        {
                            // With InputPinCount 2 and indexes 0,3, index 0 becomes an input alarm
                            // and index 3 an incoming call. With InputPinCount 0, both indexes go
                            // to both lists.
                            Func<ushort, bool> alarmIndexPredicate = x => this.InputPinCount > 0 ? x < this.InputPinCount : true;
                            
                            statusTable[AlarmType.Input] = new List<AlarmStatusChangedArgs>();
                            foreach (ushort alarmIndex in alarmIndexesTemp.Where(alarmIndexPredicate))
                            {
                                statusTable[AlarmType.Input].Add(new AlarmStatusChangedArgs(AlarmType.Input, alarmStatus, alarmIndex));
                            }

                            statusTable[AlarmType.IncomingCall] = new List<AlarmStatusChangedArgs>();
                            // When InputPinCount is positive, this filter is the complement of the
                            // input predicate, so each index lands in exactly one list. At zero,
                            // every index lands in both lists.
                            foreach (ushort alarmIndex in alarmIndexesTemp.Where(x => this.InputPinCount > 0 ? x >= this.InputPinCount : true))
                            {
                                statusTable[AlarmType.IncomingCall].Add(new IncomingCallEventArgs(AlarmType.IncomingCall, alarmStatus, alarmIndex, MUICallType.None, 0));
                            }
                        }
                        break;

                    case "SensorOutAlarm": //состояние тревоги выхода.
                        {
                            statusTable[AlarmType.Output] = new List<AlarmStatusChangedArgs>();
                            foreach (ushort alarmIndex in alarmIndexesTemp)
                            {
                                statusTable[AlarmType.Output].Add(new AlarmStatusChangedArgs(AlarmType.Output, alarmStatus, alarmIndex));
                            }

                            // Every output index is also reported as a lock-open event with the
                            // same status, so listeners of either type react to the same line.
                            statusTable[AlarmType.LockOpen] = new List<AlarmStatusChangedArgs>();
                            foreach (ushort alarmIndex in alarmIndexesTemp)
                            {
                                statusTable[AlarmType.LockOpen].Add(new LockOpenEventArgs(AlarmType.LockOpen, alarmStatus, alarmIndex, null, LockOpenMethod.Unknown, null, null));
                            }
                        }
                        break;
                }

                e.UserData = statusTable;
            }

            List<AlarmStatusChangedArgs> localAlarmStatusChangedArgsList;
            // Only this listener's AlarmType is applied. Entries for other types serve other
            // listeners that receive the same args.
            if (statusTable.TryGetValue(this.AlarmType, out localAlarmStatusChangedArgsList))
            {
                foreach (var localAlarmStatusChangedArgs in localAlarmStatusChangedArgsList)
                    base.UpdateAlarmStatus(localAlarmStatusChangedArgs);
            }

            return;
        }
        
        private const string generalCgiFilename = "alarmevent_cgi";

        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а.
        /// </summary>
        /// <param name="inputPinCount">Фактическое число входов датчиков тревоги (см. <see cref="InputPinCount"/>).</param>
        /// <param name="isSharingAllowed">Разрешено ли делить запрос с другими прослушками этого устройства.</param>
        public AlarmListenerCGIv1r2(VideoSource.ConString conString, AlarmType alarmType, int inputPinCount = 0, bool isSharingAllowed = true)
            : base(conString)
        {
            try
            {
                this.alarmType = alarmType;
                this.InputPinCount = inputPinCount;

                // baseUrl carries no credentials and is used for the request description. The
                // actual URI adds login and password as escaped query parameters, and a null value
                // becomes an empty one.
                var baseUrl = $"http://{conString.HttpHost}/cgi-bin/{generalCgiFilename}?action=get";
                var uri = new Uri(baseUrl + $"&user={Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? string.Empty)}");
                // Both timeouts come from the per-IP timeout, and read/write adds 10000 ms. For
                // example, 5000 ms gives 5 s to connect and 15 s for read/write.
                VideoSource.IRequestTimeout timeout = new VideoSource.NetworkTimeoutAggregator();
                var requestParams = new Peldatro.Net.DeviceRequests.HttpDeviceRequestParams(
                    restartOnError: true,
                    restartOnSuccess: true,
                    login: conString.login,
                    password: conString.password,
                    connectTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip) + 10000),
                    description: GetRequestDescription(new Uri(baseUrl)));

                // With sharing allowed, GetShared is used, so several listeners of one device may
                // receive the same event args; the UserData cache in the data path relies on that.
                this.request = isSharingAllowed
                    ? Peldatro.Net.DeviceRequests.HttpDeviceRequest.GetShared(uri, requestParams)
                    : new Peldatro.Net.DeviceRequests.HttpDeviceRequest(uri, requestParams);
                this.request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // A partially built listener is disposed before rethrowing. Dispose checks request
                // for null because the failure may come before it is assigned.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. This listener then unsubscribes and releases its request,
            // in both the shared and the owned case.
            base.Dispose(disposing);
            if (disposing)
            {
                if (this.request != null)
                {
                    this.request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    this.request.ReleaseShared();
                }
            }
        }
    }
}
