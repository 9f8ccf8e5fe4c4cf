using System;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading.Tasks;

namespace Peldatro.AlarmListeners.BSeries
{
    [AlarmListenerConnectionStatusChangedSupportedAttribute]
    [AlarmListenerRawDataReceivedSupportedAttribute(AlarmType.PirMotionDetector)]
    public class PirAlarmListenerCGIv2 : BaseAlarmListener
    {
        public override AlarmType AlarmType => AlarmType.PirMotionDetector;

        // -------------------
        // !!! ниже важные поля
        // -------------------
        private readonly HttpDeviceRequest request;
        private int runRequestID;
        private int latestRequestID;

        protected override void DoStart()
        {
            // запускаем обслуживание запроса
            runRequestID = request.Run();

            // если есть непросмотренное сообщение о состоянии запроса, то должны запустить обработчик состояния запроса
            var args = request.GetRequestState()?.LastInnerRequestStatusChangedEventArgs;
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
            lock (eventHandlerSyncObject)
            {
                // отфильтровываем сообщения приходящие от отмененных запросов
                if (latestRequestID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestRequestID) < 0) return;

                // если это первое событие от нового запроса
                if (latestRequestID != e.RequestID)
                {
                    latestRequestID = e.RequestID;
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
            if (text.StartsWith("#"))
            {
                var ex = new RequestProtocolErrorException(sender, text);
                ExceptionManager.Publish(ex, this, TimeSpan.FromMinutes(1));
                e.Cancel = true;
                return;
            }

            var match = generalRegex.Match(text);
            if (!match.Success)
            {
                var ex = new RequestDataWrongFormatException(sender, text);
                ExceptionManager.Publish(ex, this, TimeSpan.FromMinutes(1));
                e.Cancel = true;
                return;
            }

            var isActive = (match.Groups["state"].Value == "/");
            OnRawDataReceived(new PirMotionDetectorDataReceivedEventArgs(GetNextPacketNumber(), isActive));
            UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType, isActive, 0));
        }

        // -------------------
        // ниже - служебные методы
        // -------------------
        public PirAlarmListenerCGIv2(ConString conString)
            : base(conString)
        {
            eventHandlerSyncObject = new object();

            try
            {
                // формируем uri
                var uri = $"http://{conString.HttpHost}/cgi-bin/{generalCgiFilename}";

                IRequestTimeout requestTimeout = new NetworkTimeoutAggregator();

                // заполняем параметры запроса 
                // различия между версиями прошивок данного запроса "огромны"!
                // Также есть различия по кодировке: в старых прошивках UTF-8, в новых CP1251.
                // поэтому мы все определяем по проверке на "плохие данные" (# standard request processing error! и т.п.)
                var rp = new HttpDeviceRequestParams(
                    restartOnError: true,
                    restartOnSuccess: true,
                    useBasicAuth: true,
                    login: conString.login,
                    password: conString.password,
                    connectTimeout: TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip) + 10000),
                    readWriteTimeout: TimeSpan.FromMilliseconds(requestTimeout.GetRequestTimeoutByIP(conString.ip) + 10000),
                    method: "GET",
                    description: GetRequestDescription(new Uri(uri)));

                // получаем экземпляр запроса
                request = HttpDeviceRequest.GetShared(new Uri(uri), rp);
                request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private const string generalCgiFilename = "pir/pirdata.cgi?monitor";

        // "PIR:/" или "PIR:\" - не использую start/done, по той причине, что в старых прошивках (до 55637)
        // данные запросы возвращали "неопределенное" значение для второго состояния - точно не помню какое именно
        // пробылла отловить тогда данную ошибку не удалось, а вот в прошивке 55637 было замечено что
        // для второго состояния возвращалось значение "PIR:" - в итоге это "резануло" глаз и
        // я решил что имеет смысл все-таки запрашивать не "state=start" и "state=done", 
        // а запрашивать одно значение "monitor", которое точно возвращает "PIR:/" или "PIR:\"
        private static readonly Regex generalRegex = new Regex(@"^PIR:(?<state>[/\\])$", RegexOptions.ExplicitCapture);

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
