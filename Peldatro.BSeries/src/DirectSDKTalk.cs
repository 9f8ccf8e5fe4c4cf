using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

using Newtonsoft.Json;

using VideoSource;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Класс для отправки данных в канал обратной связи и получения из него с помощью SDK
    /// </summary>
    public class DirectSDKTalk
    {
        /// <summary>
        /// Подключение к устройству
        /// </summary>
        private SDKTalkConnection connection;

        /// <summary>
        /// ID текущего запущенного подключения
        /// </summary>
        private int runConnectionID;

        /// <summary>
        /// Таймаут ожидания подключения
        /// </summary>
        private readonly TimeSpan connectTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Таск, ожидающий, пока устройство примет подключение или не примет
        /// </summary>
        private TaskCompletionSource<LOGON_TALK_INFO> connectionReady;

        /// <summary>
        /// объект, использующийся для доступа к функциям одного потока
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Токен отмены
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Указывает на то, что в данный момент выполняется асинхронная операция
        /// </summary>
        private bool asyncOperationRunning
        {
            get
            {
                return !asyncOperationCompleted.WaitOne(0);
            }
            set
            {
                if (value)
                    asyncOperationCompleted.Reset();
                else
                    asyncOperationCompleted.Set();
            }
        }

        /// <summary>
        /// Событие, устанавливающееся в сигнальное состояние после завершения асинхронной операции
        /// </summary>
        private ManualResetEvent asyncOperationCompleted = new ManualResetEvent(true);

        /// <summary>
        /// Строка подключения
        /// </summary>
        public ConString ConString { get; private set; }

        /// <summary>
        /// Объект, использующийся для доступа к <see cref="LastReceivedPacket"/> в мультипоточном режиме
        /// </summary>
        private readonly object lastReceivedPacketlockObject = new object();

        /// <summary>
        /// Пакет, полученный последним на входящем потоке подключения
        /// </summary>
        private SDKPacket lastReceivedPacket = null;

        /// <summary>
        /// Пакет, полученный последним на входящем потоке подключения
        /// </summary>
        public SDKPacket LastReceivedPacket
        {
            get
            {
                lock (lastReceivedPacketlockObject)
                {
                    return lastReceivedPacket;
                }
            }
            private set
            {
                lock (lastReceivedPacketlockObject)
                {
                    lastReceivedPacket = value;
                }
            }
        }

        /// <summary>
        /// Создает экземпляр
        /// </summary>
        /// <param name="conString">Строка подключения</param>
        public DirectSDKTalk(ConString conString)
        {
            ConString = conString ?? throw new ArgumentNullException(nameof(conString));

            var connectionParams = new SDKDeviceConnectionParams(conString.login, conString.password, null, false);

            connection = new SDKTalkConnection(new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port), connectionParams);
        }

        /// <summary>
        /// Обработчик вызывается, когда сработает событие <see cref="InnerRequest.InnerRequestStatusChangedOrDataReceived"/> и <see cref="RequestEventArgs.RequestID"/> будет равен <see cref="runConnectionID"/>
        /// </summary>
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            lock (lockObject)
            {
                if (e.RequestID != runConnectionID)
                    return;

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

        /// <summary>
        /// Обработчик вызывается, когда сработает событие <see cref="InnerRequest.InnerRequestStatusChangedOrDataReceived"/>, <see cref="RequestEventArgs.RequestID"/> будет равен <see cref="runConnectionID"/> и <see cref="RequestEventArgs"/> - полноправный экземпляр <see cref="InnerRequestStatusChangedEventArgs"/>
        /// </summary>
        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            if (e.Status == InnerRequestStatus.Running)
            {
                var connectPacket = connection.LogonServerInfo;
                if (connectPacket != null)
                    connectionReady.TrySetResult(connectPacket.Data.ByteArrayToStructure<LOGON_TALK_INFO>());
                else
                    connectionReady.TrySetException(new InvalidOperationException());
            }
            else if (e.Status == InnerRequestStatus.Completed)
            {
                if (e.CompletionStatus == RequestCompletionStatus.Error)
                {
                    connectionReady.TrySetException(e.Error);
                }
                else if (e.CompletionStatus == RequestCompletionStatus.Cancel)
                {
                    connectionReady.TrySetCanceled();
                }
            }
        }

        /// <summary>
        /// Обработчик вызывается, когда сработает событие <see cref="InnerRequest.InnerRequestStatusChangedOrDataReceived"/>, <see cref="RequestEventArgs.RequestID"/> будет равен <see cref="runConnectionID"/>, <see cref="RequestEventArgs"/> - полноправный экземпляр <see cref="DataReceivedEventArgs"/>
        /// </summary>
        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            var packet = e.Data as SDKPacket;
            if (packet == null)
                return;

            if (packet.Header.nCommand == HHNET_CMD_TYPE.HHNET_TALKBACK)
            {
                LastReceivedPacket = packet;
            }
        }

        /// <summary>
        /// Асинхронно запускает подключения к устройству и ожидает его подтверждения
        /// </summary>
        /// <param name="ct">Токен отмены</param>
        public async Task<LOGON_TALK_INFO> Start(CancellationToken ct = default(CancellationToken))
        {
            lock (lockObject)
            {
                if (asyncOperationRunning)
                    throw new AsyncOperationAlreadyRunningException();

                if (runConnectionID != 0)
                    throw new ObjectAlreadyRunningException(this);

                connectionReady = new TaskCompletionSource<LOGON_TALK_INFO>();
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct);

                asyncOperationRunning = true;
            }

            try
            {
                lock (lockObject)
                {
                    connection.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
                    runConnectionID = connection.Run();
                }

                LOGON_TALK_INFO result = null;
                try
                {
                    result = await connectionReady.Task.CompleteOnCancel(cts.Token, connectTimeout).ConfigureAwait(false);
                }
                finally
                {
                    if (result == null)
                    {
                        lock (lockObject)
                            StopConnection();
                    }
                }

                return result;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (RequestAuthErrorException exc)
            {
                throw new CameraAuthException(ConString, exc);
            }
            catch (Exception exc)
            {
                throw new SDKFunctionCallException(nameof(DirectSDKTalk) + ".Start", ConString.ip, "", exc);
            }
            finally
            {
                lock (lockObject)
                {
                    cts.Dispose();
                    asyncOperationRunning = false;
                }
            }
        }

        /// <summary>
        /// Отменяет запущенное подключение, если оно запущено. Ожидают происходящие в данный момент асинхронные операции
        /// </summary>
        public void Stop()
        {
            lock (lockObject)
            {
                if (asyncOperationRunning)
                    cts.Cancel();
            }

            asyncOperationCompleted.WaitOne(-1, true);

            lock (lockObject)
            {
                if (runConnectionID != 0)
                {
                    StopConnection();
                }
            }
        }

        /// <summary>
        /// Отменяет запущенное подключение без проверки выполнения асинхронных операций
        /// </summary>
        private void StopConnection()
        {
            connection.Cancel(runConnectionID);
            runConnectionID = 0;
            connection.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
        }

        /// <summary>
        /// Отправляет данные в канал обратной связи
        /// </summary>
        public void Send(byte[] data)
        {
            var sendPacket = new SDKPacket(new COMM_HEAD(HHNET_CMD_TYPE.HHNET_TALKBACK, 0, 0, 0, (uint)data.Length), data);
            if (!connection.EnqueueOutgoingPacket(runConnectionID, sendPacket))
                throw new SDKFunctionCallException(nameof(DirectSDKTalk) + ".Send", ConString.ip, "");
        }

        public override string ToString()
        {
            return string.Format("{0}(\"{1}\")", GetType().Name, ConString);
        }
    }
}
