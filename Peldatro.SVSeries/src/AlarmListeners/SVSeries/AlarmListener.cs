/*
 * Watches one alarm type (motion or input) on an SV-series camera by polling its notify CGI
 * through a shared FullHttpDeviceRequest. Every status or data event passes through one locked
 * handler. That handler ignores results from older requests and clears the alarm statuses when a
 * newer request ID appears. Completion events count consecutive failures and clear the statuses
 * from the third failure on. Data events are parsed once into a key/value dictionary, and the
 * value for this listener's key must equal "active" for the alarm to be on. DoStart and DoStop run
 * and cancel the request, and Dispose detaches from the shared request and releases it.
 */
using System;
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
    public class AlarmListener : BaseAlarmListener
    {
        /// <summary>
        /// Fixed in the constructor; the only accepted values are Motion and Input.
        /// </summary>
        public override AlarmType AlarmType
        {
            get
            {
                return alarmType;
            }
        }

        #region ##FullHttpDeviceRequest в функциональном стиле:##

        /// <summary>
        /// Comes from FullHttpDeviceRequest.GetShared, and Dispose pairs it with ReleaseShared
        /// after unsubscribing.
        /// </summary>
        private readonly FullHttpDeviceRequest request;
        /// <summary>
        /// ID returned by Run; DoStop passes it to Cancel so that only this run is stopped.
        /// </summary>
        private int runRequestID;

        protected override void DoStart()
        {
            // The request parameters ask for a restart after both success and error, so polling
            // continues until DoStop cancels this run.
            runRequestID = request.Run();
        }
        protected override void DoStop()
        {
            request.Cancel(runRequestID);
        }

        /// <summary>
        /// Created before anything else in the constructor so that it exists before the event
        /// subscription.
        /// </summary>
        private readonly object eventHandlerSyncObject;
        /// <summary>
        /// Zero means no request has been seen yet; afterwards this holds the newest ID, as ordered
        /// by BaseDeviceRequest.CompareRequestID.
        /// </summary>
        private int latestRequestID;
        /// <summary>
        /// Reset to 0 by any successful completion. With a limit of 3, the third failure in a row
        /// clears the statuses, and so does every further failure until a success.
        /// </summary>
        private int currentErrorCount = 0;
        private const int errorCountBeforeConnectionFail = 3;

        /// <summary>
        /// Each event either belongs to the latest request or is dropped, so the alarm state always
        /// comes from one response. For example, events with IDs 5, 5, 6 clear the statuses on the
        /// first 5, process the second 5 without clearing, and clear again on 6.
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
                    DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
                }
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Only the Completed status counts; all other request states are ignored.
            if (e.Status == InnerRequestStatus.Completed)
            {
                //если запрос завершился с ошибкой
                if (e.CompletionStatus != RequestCompletionStatus.Success)
                {
                    currentErrorCount++;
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
            // Every handler of one event receives the same args object, so listeners that share
            // this request parse the response once and reuse the dictionary stored in UserData.
            Dictionary<string, string> data = e.UserData as Dictionary<string, string>;
            if (data == null)
            {
                data = DeviceResponseParser.Parse((List<string>)e.Data);
                e.UserData = data; //и сохранить в объекте для повторного использования.
            }

            switch (AlarmType)
            {
                case AlarmType.Motion:
                    {
                        bool alarmStatus;
                        string value;
                        // A missing "md#" key or any value other than "active" gives false.
                        alarmStatus = data.TryGetValue("md#", out value) && value == "active";
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.Motion, alarmStatus));
                    }
                    break;
                case AlarmType.Input:
                    {
                        bool alarmStatus;
                        string value;
                        // Same rule as motion, but for the "input#" key.
                        alarmStatus = data.TryGetValue("input#", out value) && value == "active";
                        UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType.Input, alarmStatus));
                    }
                    break;
                default:
                    break;
            }
        }

        #region Конструкторы
        /// <summary>
        /// Validates the alarm type, builds the notify URL from the host, sets both timeouts to the
        /// per-IP request timeout, then gets the shared request and subscribes to it. Any failure
        /// disposes the partly built object and rethrows.
        /// </summary>
        public AlarmListener(ConString conString, AlarmType alarmType)
            : base(conString)
        {
            eventHandlerSyncObject = new object();
            try
            {
                if (!alarmType.In(AlarmType.Motion, AlarmType.Input))
                    throw new ArgumentInvalidException("alarmType");
                this.alarmType = alarmType;

                string url = string.Format("http://{0}/cgi-bin/notify.fcgi", conString.HttpHost);
                var networkTimeout = new NetworkTimeoutAggregator();

                var requestParams = new HttpDeviceRequestParams(restartOnError: true, restartOnSuccess: true,
                    useAuthenticationCache: true, useBasicAuth: true,
                    login: conString.login, password: conString.password, connectTimeout: TimeSpan.FromMilliseconds(networkTimeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(networkTimeout.GetRequestTimeoutByIP(conString.ip)),
                    method: "GET", description: GetRequestDescription(new Uri(url)));

                request = FullHttpDeviceRequest.GetShared(new Uri(url), requestParams);
                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // Dispose tolerates a missing request, because Dispose(bool) checks request for
                // null.
                Dispose();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// The base is disposed first. The event handler is then removed before ReleaseShared, so a
        /// shared request that stays alive no longer calls into this object.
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
