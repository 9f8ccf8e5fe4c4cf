using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Timers;

using Peldatro.AudioVideoFormats;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.Net;
using Peldatro.StreamInterface;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.CameraStream
{
    /// <summary> Класс, обеспечивающий получение потока от камеры через службу приёма потоков.
    /// </summary>
    public class DeviceStream : CheckDisposable
    {
        /// <summary> Обработчик события смены состояния внешнего тревожного входа.
        /// </summary>
        public delegate void AlarmStatusChangedHandler(bool isAlarmOn, bool isMotionSwitch, bool isSensorSwitch);

        /// <summary> Обработчик события жизненного цикла потока.
        /// </summary>
        public delegate void DeviceStreamStateChangedHandler(object sender, OnStreamStateChangedEventArgs args);

        /// <summary> Обработчик события получения нового кадра в потоке.
        /// </summary>
        public delegate void FrameReceivedHandler(object sender, StreamFrame frame);

        /// <summary> Событие жизненного цикла потока.
        /// </summary>
        public event DeviceStreamStateChangedHandler StreamStateChanged;

        /// <summary> Событие получения нового кадра в потоке.
        /// </summary>
        public event FrameReceivedHandler NewFrame;

        /// <summary> Событие смены состояния внешнего тревожного входа.
        /// </summary>
        public event AlarmStatusChangedHandler AlarmStatusChanged;

        /// <summary> Событие получения запроса от сетевой службы.
        /// </summary>
        public event RequestReceivedEventHandler<DeviceStreamRequest> RequestReceived;

        /// <summary> Параметры потока, определённые по полученному от камеры служебному сообщению.
        /// <para>Свойство доступно для чтения по завершении начала приёма потока.</para>
        /// <para>Во время выполнения хотя бы одного из обработчиков события <see cref="StreamStateChanged"/>
        /// значение свойства может быть null в случае начала приёма потока, так как значение свойства
        /// заполняется только по завершении работы обработчиков события. </para>
        /// <para>После изменения параметров перезапуск приёма выполняется автоматически.
        /// Такой же перезапуск может быть вызван не полностью определённой записью последнего кадра в буфере.</para>
        /// </summary>
        public DeviceStreamDefinition StreamDefinition { get; private set; }

        /// <summary> Указывает, должно ли осуществляться управление камерой при срабатывании внешнего тревожного входа.
        /// </summary>
        public bool IsAlarmControlEnabled { get; set; }

        /// <summary> Указывает, должно ли осуществляться управление цепью аудио в камере.<para/>
        /// Работает только в случаях, когда в камере разведение потоков аудио и видео. Если AudioOn=false, то аудио
        /// в потоке не передается. При значении этеого свойства true цепь аудио выключается при отсутствии одного из клиентов с установленным
        /// в этот адрес transmit_audio== false. При false указанное свойство задает начальное состояние трансмиттера аудио. (см. IPC SDK, apAPI.h, APSetData, APGetData)
        /// </summary>
        public bool IsAudioOn { get; set; }

        /// <summary> Состояние потока.
        /// </summary>
        public StreamState State { get { return state; } }

        /// <summary> Средства диагностики потока. Только для чтения.
        /// </summary>
        public StreamInfo StreamInfo { get { return streamInfo; } }

        /// <summary> Локальный конечный адрес сетевого соединения службы, обеспечивающей приём потоков.
        /// </summary>
        public IPEndPoint LocalEndPoint { get { return localEndPoint; } }

        /// <summary> Удалённый конечный адрес сетевого соединения службы, обеспечивающей приём потоков.
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get { return (streamService != null && streamService.Client != null ? streamService.Client.RemoteEndPoint : null) as IPEndPoint; }
        }

        /// <summary> Строка подключения, с параметрами подключения к камере, с которой установлен поток.
        /// </summary>
        public ConString ConString { get { return conString; } }

        /// <summary> Абсолютное время получения последнего успешно распознанного кадра потока.
        /// </summary>
        public DateTime LastNewFrameSuccessTime { get; protected set; }

        /// <summary> Время ожидания получения следующего успешно распознанного кадра потока (в мс).
        /// <para>По достижении значения, поток прообразовывается в состояние <see cref="StreamState.Lost"/></para>
        /// </summary>
        public int VideoLostTimeout
        {
            get { return videoLostTimeout; }
            set
            {
                int newValue = Math.Max(value, 2000);
                if (!base.IsDisposed && videoLostTimeout != newValue)
                {
                    videoLostTimeout = newValue;
                    if (pingTimer != null && pingTimer.Interval != videoLostTimeout) pingTimer.Interval = videoLostTimeout;
                    if (streamService != null && streamService.ReceiveTimeout != videoLostTimeout)
                        streamService.ReceiveTimeout = videoLostTimeout;
                }
            }
        }

        /// <summary> MAC-адрес устройства, вещающего поток
        /// </summary>
        public byte[] mac { get; set; }

        /// <summary> Начальный размер буфера декодирования (в байтах).
        /// <para>Изменение значения данного свойства на размерность буфера для декодирования отраженно не будет.
        /// Оно вступит в силу для следующего подключения потока.</para>
        /// </summary>
        public int StreamBufferSize { get; set; } = 84500;

        /// <summary> Ограничение размера буфера декодирования (в байтах). При достижении размерности буфера, свойство может иметь новое значение.
        /// </summary>
        public int StreamBufferSizeLimit { get; set; } = 169000;

        /// <summary> Идентификатор службы, обеспечивающей трансляцию потока камере.
        /// </summary>
        protected virtual string RequestedServiceName { get { return "DeviceStreamReceptionService"; } }

        /// <summary> IP-адрес службы, обеспечивающей приём потоков.
        /// </summary>
        protected IPAddress serviceIpAddress;

        /// <summary> Tcp-порт, прослушиваемый службой, обеспечивающей приём потоков.
        /// </summary>
        protected int servicePort;

        /// <summary> TCP-клиент, обслуживающий сетевую обменную связь со службой, обеспечивающей приём потоков.
        /// </summary>
        protected TcpClient streamService;

        /// <summary> Локальный конечный адрес передачи данных службе, обеспечивающей приём потоков.
        /// </summary>
        protected IPEndPoint localEndPoint;

        /// <summary> Рабочий поток приёма потока.
        /// </summary>
        protected Thread thread;

        /// <summary> Тип камеры. Необходим службе, обеспечивающей приём потоков, для правильной трактовки проприетарных служебных сообщений.
        /// </summary>
        protected CamType camType = CamType.Unknown;

        /// <summary> Строка подключения к камере, возможно, не задана.
        /// </summary>
        protected ConString conString;

        /// <summary> Идентификация потока для сообщений об исключениях.
        /// </summary>
        protected string deviceTitle = "";

        /// <summary> Состояние потока.
        /// </summary>
        protected StreamState state = StreamState.Stopped;

        /// <summary> Типовой таймер, запускаемый на период времени, превышающий, предельное ожидание действия или события. Возбуждает событие истечения периода времени.
        /// </summary>
        protected System.Timers.Timer pingTimer;

        /// <summary> Событие останова рабочего потока.
        /// </summary>
        protected ManualResetEventSlim stopEvent = new ManualResetEventSlim(false);

        /// <summary> Средства диагностики потока.
        /// </summary>
        protected StreamInfo streamInfo = new StreamInfo();

        /// <summary> Исключение, если останов был вынужденным.
        /// </summary>
        protected Exception error;

        /// <summary> Указывает на подачу команды останова приёма потока. Значения более успешно, чем сам объект, проверить в блоке Finally.
        /// </summary>
        protected volatile bool isStopRequestSend;

        /// <summary> Указывает на подачу команды запуска приёма потока. Значения более успешно, чем сам объект, проверить в блоке Finally.
        /// </summary>
        protected volatile bool isStartRequestSend;

        /// <summary> Описание причины останова приёма потока.
        /// </summary>
        protected string workThreadStopNote = "";

        /// <summary> Время в мс, необходимое для установки состянии потока в "потерян" по причине отсутствия кадров.
        /// <para>По умолчанию устанавливается равным 25 сек.</para>
        /// </summary>
        protected int videoLostTimeout = 25000;

        /// <summary> Объект блокировки.
        /// </summary>
        protected readonly object syncObject = new object();

        private readonly CultureInfo culture;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog log_frames = LogManager.GetLogger("Peldatro.CameraStream.DeviceStream_Frames");

        protected static byte[] exceptionMarker = Encoding.ASCII.GetBytes("EXCEPTION_WRAPPER");
        protected static byte[] streamDefinitionMarker = DeviceStreamDefinition.markerBytes;
        protected static byte[] alarmNotificationMarker = Encoding.ASCII.GetBytes("ALARM");

        private const int LOH_LIMIT_BYTES = 84500;

        /// <summary> Создает экземпляр объекта с параметрами службы приёма потоков по умолчанию.
        /// </summary>
        public DeviceStream()
        {
            this.LastNewFrameSuccessTime = DateTime.MinValue;
            this.culture = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary> Создает экземпляр объекта с параметрами службы приёма потоков по умолчанию.
        /// <para>Выполняет установку параметров потока захвата.</para>
        /// <para>Конечный адрес службы приёма потоков (<paramref name="serviceAddress"/>) игнорируется,
        /// если указанные в конфигурационном файле диапазоны IP-адресов и Tcp-портов (соответственно, <code>streamingMinAddress</code>,
        /// <code>streamingMaxAddress</code>, <code>streamingMinPort</code> и <code>streamingMaxPort</code>) определены некорректно.</para>
        /// </summary>
        /// <param name="conString">Строка подключения к камере, параметры которой используются для установки тех же параметров потока.<para/></param>
        /// <param name="camType">Тип камеры, параметры которой используются для установки тех же параметров потока.</param>
        /// <param name="isAlarmControlEnabled">Флаг, указывающий на необходимость контроля внешних тревожных входов.</param>
        /// <param name="isAudioOn">Флаг, указывающий на необходимость включения аудиопотока.</param>
        /// <param name="deviceMac">MAC-адрес устройства, вещающего поток.</param>
        /// <param name="streamInfo">Статистика потока.</param>
        /// <param name="serviceAddress">Конечный адрес службы приёма потоков (если null, то отсчитывается по конфигурационному файлу).</param>
        public DeviceStream(ConString conString, CamType camType, bool isAlarmControlEnabled = false, bool isAudioOn = false, byte[] deviceMac = null,
            StreamInfo streamInfo = null, IPEndPoint serviceAddress = null)
            : this()
        {
            this.conString = conString;
            if (conString != null) this.deviceTitle = conString.ip + " (" + conString.port + ")";
            this.camType = camType;
            this.IsAlarmControlEnabled = isAlarmControlEnabled;
            this.IsAudioOn = isAudioOn;
            this.mac = deviceMac != null ? deviceMac : new byte[] { 0, 0, 0, 0, 0, 0 };
            this.streamInfo = streamInfo ?? this.streamInfo;
            try
            {
                this.LoadConfiguration(serviceAddress);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                base.Dispose();
                throw new DeviceStreamCreatingException(conString, ex);
            }
        }

        /// <summary> Загружает конфигурацию службы приёма потоков.
        /// </summary>
        /// <param name="serviceAddress">Конечный адрес службы приёма потоков (если null, то отсчитывается по конфигурационному файлу).</param>
        protected virtual void LoadConfiguration(IPEndPoint serviceAddress = null)
        {
            if (serviceAddress == null)
            {
                var configuration = DeviceStreamReceptionConfiguration.GetDeviceStreamReceptionConfiguration();
                this.serviceIpAddress = IPAddress.Parse(configuration.HostIP);
                this.servicePort = configuration.Tcpport;
            }
            else
            {
                this.serviceIpAddress = serviceAddress.Address;
                this.servicePort = serviceAddress.Port;
            }
        }

        /// <summary> Создает колбэк таймера ожидания потока.
        ///     <para>Обратите внимание - что колбэк не обтернут в Lock {colObj} и не отключается по System.Timers.Timer.Enable</para>
        /// </summary>
        /// <param name="timerInterval">Интервал таймера (в мс).</param>
        /// <returns/>
        protected virtual System.Timers.Timer CreatePingTimer(Int32 timerInterval)
        {
            System.Timers.Timer result = new System.Timers.Timer()
            {
                Interval = timerInterval,
                AutoReset = false
            };
            result.Elapsed += PingTimer_Elapsed;
            return result;
        }

        private void PingTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            if (base.IsDisposed) return;
            try
            {
                if (videoLostTimeout <= 0) return;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
                TimeSpan time = e.SignalTime - LastNewFrameSuccessTime;
                if (videoLostTimeout < time.TotalMilliseconds)
                {
                    try { log.WarnFormat(Messages.Log_SourceConnectionControl, deviceTitle, time.ToString("c")); }
                    catch { }
                    workThreadStopNote = String.Format(Messages.VideoLostTimeoutExceed, videoLostTimeout / 1000.0);
                    this.Stop();
                    if (streamService != null)
                    {
                        try { streamService.Close(); } finally { streamService = null; }
                    }
                }
                else
                {
                    if (!base.IsDisposed && sender is System.Timers.Timer) (sender as System.Timers.Timer).Start();
                }
            }
            catch (Exception ex) { ExceptionManager.Publish(ex); }
        }

        /// <summary> Запускает рабочий поток приёма потока захвата.
        /// <para>Выполняет установку и поддержку соединения со службой приёма потоков (см. <see cref="DeviceStreamReceptionService"/>),
        /// запрашивает поток от неё, регистрирует в ней стороного клиента,
        /// получает кадры потока с установленных ранее видов и возбуждает событие получения нового кадра. </para>
        /// </summary>
        public virtual void Start()
        {
            if (base.IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
            try
            {
                if (pingTimer == null) pingTimer = this.CreatePingTimer(this.VideoLostTimeout);
                OnStreamStateChanged(StreamState.Starting);
                ConnectStreamService();
                StartWorkerThread();
                SendStartCommand();
            }
            catch (ThreadAbortException) { }
            catch (SocketException ex)
            {
                state = StreamState.Stopped;
                if (ex.SocketErrorCode == SocketError.ConnectionRefused)
                    throw new RequestedServiceRefuseException(serviceIpAddress, servicePort, ex);
                else
                    throw new DeviceStreamConnectionException(conString, ex);
            }
            catch (Exception ex)
            {
                state = StreamState.Stopped;
                throw new DeviceStreamConnectionException(conString, ex);
            }
        }

        /// <summary> Выполняет подключение к службе приёма потоков. По необходимости соединение устанавливается повторно.
        /// </summary>
        protected virtual void ConnectStreamService()
        {
            if (streamService != null)
            {
                try { streamService.Close(); }
                catch { }
                finally { streamService = null; }
            }
            if (serviceIpAddress != null && 0 < servicePort)
            {
                if (streamService == null)
                {
                    streamService = new TcpClient();
                    streamService.ReceiveTimeout = this.VideoLostTimeout;
                    streamService.Connect(serviceIpAddress, servicePort);
                }
                localEndPoint = (IPEndPoint)streamService.Client.LocalEndPoint;
            }
        }

        /// <summary> Выполняет запуск рабочего потока обработки потока.
        /// </summary>
        protected virtual void StartWorkerThread()
        {
            lock (syncObject)
                if (thread == null || !thread.IsAlive)
                {
                    thread = new Thread(ReceiveAndSendFrames);
                    thread.Name = "получение потока от " + deviceTitle;
                    thread.CurrentCulture = thread.CurrentUICulture = culture;
                    thread.IsBackground = true;
                    stopEvent.Reset();
                    thread.Start();
                }
        }

        /// <summary> Выполняет останов рабочего потока обработки потока.
        /// </summary>
        public virtual void Stop()
        {
            if (stopEvent != null) stopEvent.Set();
            try { SendStopCommand(); }
            catch { }
            lock (syncObject)
            {
                if (thread != null && thread.ThreadState != System.Threading.ThreadState.Unstarted && !thread.Join(2000)) thread.Abort();
                thread = null;
            }
        }

        /// <summary> Выполняет получение потока, распознавание кадров и передачу потока стороннему клиенту.
        /// </summary>
        private void ReceiveAndSendFrames()
        {
            DeviceStreamFrame streamFrame = null;
            NetworkStream networkStream = null;
            try
            {
                this.workThreadStopNote = null;
                this.error = null;
                Int32 minBuffSize = 4 * 1024;
                Int32 buffSize = 0;
                Int32 buffBeg = 0, buffEnd = 0;
                Int32 readSize = 0;
                Byte[] boundaryMarker = DeviceStreamFrame.boundaryBytes;
                DeviceAlarmNotification alarmNotification = new DeviceAlarmNotification();
                DeviceStreamRequest request = null;
                networkStream = this.streamService.GetStream();
                Byte[] buffer = new Byte[this.StreamBufferSize];
                this.streamInfo.InitCounts();
                this.LastNewFrameSuccessTime = DateTime.Now.AddMilliseconds(-100);

                if (0 < this.videoLostTimeout) this.pingTimer.Start();
                Boolean isSignaledNoStreamDefinition = false;
                Int32 bufferExtractionAttempts = 0;
                Boolean isBufferAddReserve = false;

                while (!this.stopEvent.Wait(0))
                {
                    if (buffEnd + minBuffSize > buffer.Length)
                    {
                        if (0 < buffBeg)
                        {
                            Buffer.BlockCopy(buffer, buffBeg, buffer, 0, buffEnd - buffBeg);
                            buffEnd -= buffBeg;
                            buffBeg = 0;
                        }
                    }
                    buffSize = Math.Min(minBuffSize, buffer.Length - buffEnd);
                    if (buffSize <= 1)
                    {
                        if (buffer.Length < this.StreamBufferSizeLimit)
                        {
                            Array.Resize(ref buffer, buffer.Length + minBuffSize);
                            if (log.IsInfoEnabled) try { log.InfoFormat(Messages.Log_StreamBufferGrowth, deviceTitle, buffer.Length); } catch { }
                            bufferExtractionAttempts++;
                        }
                        else
                        {
                            if (!isBufferAddReserve)
                            {
                                try { log.WarnFormat(Messages.Log_NotEnoughStreamBufferSpace, deviceTitle); } catch { }
                                isBufferAddReserve = true;
                            }
                            else
                            {
                                try { log.WarnFormat(Messages.Log_StreamBufferOverflow, deviceTitle); } catch { }
                                buffBeg = buffEnd = 0;
                            }
                        }
                        continue;
                    }
                    isBufferAddReserve = false;

                    readSize = networkStream.Read(buffer, buffEnd, buffSize);
                    if (readSize == 0)
                    {
                        if (this.stopEvent.Wait(250))
                            break;
                        else
                            continue;
                    }
                    buffEnd += readSize;
                    this.streamInfo.ByteCount += (UInt32)readSize;
                    Int32 boundaryMarkerIndex = CollectionExtensions.Find(buffer, boundaryMarker, buffBeg, buffEnd - buffBeg);
                    while (!this.stopEvent.Wait(0) && boundaryMarkerIndex != -1)
                    {
                        if (boundaryMarkerIndex == buffBeg)
                        {
                            buffBeg += boundaryMarker.Length;
                            boundaryMarkerIndex = CollectionExtensions.Find(buffer, boundaryMarker, buffBeg, buffEnd - buffBeg);
                            continue;
                        }
                        if (0 < boundaryMarkerIndex - buffBeg)
                        {
                            FindErrorMessage(buffer, buffBeg, buffEnd, boundaryMarkerIndex);
                            if (FindStreamDefinition(buffer, buffBeg, buffEnd, boundaryMarkerIndex))
                            {
                                if (streamFrame == null)
                                    streamFrame = new DeviceStreamFrame(10000, this.streamInfo.VideoFormat);
                                else
                                    streamFrame.VideoFormat = this.streamInfo.VideoFormat;
                            }
                            else if (FindDeviceStreamRequest(buffer, buffBeg, boundaryMarkerIndex, out request))
                                OnRequestReceived(new RequestReceivedEventArgs<DeviceStreamRequest>(request));
                            else if (FindAlarmNotification(buffer, buffBeg, buffEnd, boundaryMarkerIndex, alarmNotification))
                                OnAlarmStatusChanged(alarmNotification);
                            else if (StreamDefinition == null)
                            {
                                if (!isSignaledNoStreamDefinition)
                                {
                                    isSignaledNoStreamDefinition = true;
                                    log.WarnFormat(Messages.Log_NoStreamDefinition, this.deviceTitle);
                                }
                            }
                            else if (streamFrame != null)
                            {
                                try
                                {
                                    streamFrame.ParsingBuffer(buffer, buffBeg, boundaryMarkerIndex - buffBeg, true);
                                }
                                catch (Exception ex)
                                {
                                    Exception tempEx = ex;
                                    while (tempEx != null && !(tempEx is NotEnoughBufferDataException)) tempEx = tempEx.InnerException;
                                    if (tempEx is NotEnoughBufferDataException)
                                    {
                                        ExceptionManager.Publish(new DeviceStreamBufferException(conString, ex));
                                        buffBeg = buffEnd = 0;
                                        boundaryMarkerIndex = -1;
                                        streamFrame.Clear();
                                        break;
                                    }
                                    else
                                        throw;
                                }
                                if (streamFrame.IsCompleted)
                                {
                                    OnNewFrame(streamFrame);
                                }
                                else
                                {
                                    this.streamInfo.IncompleteFrameCount++;
                                }
                                streamFrame.Clear();
                            }
                            buffBeg = boundaryMarkerIndex + boundaryMarker.Length;
                            boundaryMarkerIndex = CollectionExtensions.Find(buffer, boundaryMarker, buffBeg, buffEnd - buffBeg);
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                error = new DeviceStreamReceivingException(conString, LocalEndPoint, ex);
                if (!this.IsDisposed)
                {
                    if (!this.stopEvent?.Wait(0) ?? false)
                    {
                        this.workThreadStopNote = ex.Message;
                        try { ExceptionManager.Publish(error); }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
                workThreadStopNote = ex.Message;
                if (!this.IsDisposed)
                {
                    try { ExceptionManager.Publish(new DeviceStreamReceivingException(conString, LocalEndPoint, ex)); }
                    catch { }
                }
            }
            finally
            {
                this.pingTimer?.Stop();
                this.OnStreamStateChanged(StreamState.Stopped, workThreadStopNote);

                try { if (streamFrame != null) streamFrame.Dispose(); }
                catch { }
                finally { streamFrame = null; }
                try { if (networkStream != null) networkStream.Dispose(); }
                catch { }
                finally { networkStream = null; }
                // preparing for restart

                if (error != null && streamService != null)
                {
                    try { streamService.Close(); }
                    catch { }
                    finally { streamService = null; }
                }
            }
        }

        /// <summary> Поиск в кадре потока сообщения об ошибке.
        /// </summary>
        protected virtual void FindErrorMessage(Byte[] buffer, Int32 begBuffMarker, Int32 endBuffMarker, Int32 boundaryMarker)
        {
            Int32 errorMarker = CollectionExtensions.Find(buffer, exceptionMarker, begBuffMarker, endBuffMarker - begBuffMarker);
            if (-1 < errorMarker && errorMarker < boundaryMarker)
            {
                throw new ExceptionWrapper(buffer, errorMarker, boundaryMarker - begBuffMarker).Exception;
            }
        }

        /// <summary> Поиск информации о параметрах потока.
        /// <para>Вызывает метод <see cref="ExtractStreamDefinition"/> при обнаружении сведений о параметрах потока.</para>
        /// </summary>
        protected virtual Boolean FindStreamDefinition(Byte[] buffer, Int32 begBuffMarker, Int32 endBuffMarker, Int32 boundaryMarker)
        {
            var index = CollectionExtensions.Find(buffer, streamDefinitionMarker, begBuffMarker, endBuffMarker - begBuffMarker);
            var result = -1 < index && index < boundaryMarker;
            if (result)
            {
                result = true;
                var firstStart = StreamDefinition == null;
                ExtractStreamDefinition(buffer, index + DeviceStreamDefinition.markerBytes.Length, boundaryMarker - index);
                if (firstStart)
                    OnStreamStateChanged(StreamState.Started);
                else
                    OnStreamStateChanged(StreamState.Changed);
            }
            return result;
        }

        /// <summary> Поиск в кадре сведений об изменении состояния тревожного входа.
        /// </summary>
        protected virtual Boolean FindAlarmNotification(Byte[] buffer, Int32 begBuffMarker, Int32 endBuffMarker, Int32 boundaryMarker, DeviceAlarmNotification alarmNotification)
        {
            Int32 index = CollectionExtensions.Find(buffer, alarmNotificationMarker, begBuffMarker, endBuffMarker - begBuffMarker);
            Boolean result = -1 < index && index < boundaryMarker;
            if (result)
            {
                alarmNotification.Fill(buffer, index, boundaryMarker - begBuffMarker);
            }
            return result;
        }

        /// <summary> Поиск в кадре запроса потока со служебной информацией.
        ///     <para>Требуется для обеспечения работоспособности функции онлайн-событий, связанной с заменой IPC SDK на собственный.</para>
        /// </summary>
        /// <returns/>
        protected virtual Boolean FindDeviceStreamRequest(Byte[] buffer, Int32 begBuffMarker, Int32 boundaryMarker, out DeviceStreamRequest request)
        {
            request = null;
            Boolean result = false;
            if (boundaryMarker - begBuffMarker == DeviceStreamRequest.Size)
            {
                try
                {
                    request = new DeviceStreamRequest();
                    request.Fill(buffer, begBuffMarker);
                    result = request.Action != RequestAction.None;
                }
                catch (ThreadAbortException) { throw; }
                catch { }
            }
            return result;
        }
        #region Установка параметров потока

        /// <summary> Выделяет из буфера потока информацию о формате видеопотока, разрешении, скорости потока.
        /// </summary>
        /// <param name="buffer">буфер данных, из которого выполняется извлечение сведений о парамартах потока.</param>
        /// <param name="offset">смещение в буфере данных, с которого начинается извлечение сведений о парамартах потока.</param>
        /// <param name="length">Максимальная длина фрагмента буфера, в котором выполняется поиск сведений о параметрах потока.</param>
        protected virtual void ExtractStreamDefinition(Byte[] buffer, Int32 offset, Int32 length)
        {
            StreamDefinition = new DeviceStreamDefinition(buffer, offset, length);
            streamInfo.VideoFormat = StreamDefinition.VideoFormat;
            streamInfo.Resolution = StreamDefinition.VideoResolution;
            streamInfo.AudioFormat = StreamDefinition.AudioFormat;
            streamInfo.AudioBitrate = StreamDefinition.AudioBitrate;
            streamInfo.AudioSamplesPerSec = StreamDefinition.AudioSampleRate;
            streamInfo.Fps = StreamDefinition.VideoFramerate;
            if (streamInfo.Fps == 1f && streamInfo.Resolution != null)
            {
                Int32 size = streamInfo.Resolution.Width * streamInfo.Resolution.Height / 4;
                if (StreamBufferSizeLimit < size)
                {
                    StreamBufferSizeLimit = size;
                    if (log.IsInfoEnabled) log.InfoFormat(Messages.Log_LowFrameRateStreamBufferLimitGrowth, deviceTitle, size, streamInfo.Fps);
                }
            }
            streamInfo.VideoCodecExtraData = StreamDefinition.VideoCodecExtraData;
            streamInfo.AudioCodecExtraData = StreamDefinition.AudioCodecExtraData;
            streamInfo.VideoBitrate = StreamDefinition.VideoBitrate;

            if (log.IsDebugEnabled)
            {
                try
                {
                    log.DebugFormat(Messages.Log_StreamDefinitionReceived, deviceTitle,
                        StreamDefinition.VideoFormat, StreamDefinition.VideoResolution.Representation, StreamDefinition.AudioFormat);
                }
                catch { }
            }
        }

        #endregion

        #region Вызов и подготовка команд

        /// <summary> Посылает серверу сообщение, включающее запрос на передачу захваченного видео и установку конкретного видеопотока.
        /// </summary>
        protected virtual void SendStartCommand()
        {
            if (streamService != null)
            {
                var buffer = GetRequestContent();
                if (buffer == null) throw new GetRequestContentException(conString);
                var networkStream = streamService.GetStream();
                networkStream.Write(buffer, 0, buffer.Length);
                isStartRequestSend = true;
                isStopRequestSend = false;
                if (log.IsInfoEnabled && conString != null)
                    try { log.InfoFormat(Messages.Log_SreamRequested, conString.ip, conString.port); }
                    catch { }
            }
        }

        /// <summary> Посылает серверу сообщение, включающее запрос на прекращение передачи захватываемого видео.
        /// </summary>
        protected virtual void SendStopCommand()
        {
            if (isStartRequestSend && !isStopRequestSend && streamService != null)
            {
                try
                {
                    var buffer = GetStopRequestContent();
                    if (buffer != null) streamService.GetStream().Write(buffer, 0, buffer.Length);
                }
                catch { }
                finally { isStopRequestSend = true; }
            }
            isStartRequestSend = false;
        }

        /// <summary> Посылает серверу сообщение об исключении, брошенном рабочим процессом стороннего клиента.
        /// </summary>
        /// <param name="exception">объект, содержащий информацию об исключении</param>
        public virtual void SendErrorMessage(Exception exception)
        {
            if (IsDisposed) return;
            lock (DisposeLockObject)
            {
                if (!IsDisposed && streamService != null)
                {
                    try
                    {
                        var errstr = new ExceptionWrapper(exception).ToByteArray();
                        streamService.GetStream().Write(errstr, 0, errstr.Length);
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        try { ExceptionManager.Publish(new ClientMessageSendException(RemoteEndPoint == null ? "" : RemoteEndPoint.ToString(), ex)); }
                        catch { }
                    }
                }
            }
        }
        #endregion

        /// <summary> Возвращает буфер с запросом камере на выдачу потока.
        /// </summary>
        protected virtual Byte[] GetRequestContent()
        {
            DeviceStreamRequest request = new DeviceStreamRequest()
            {
                CamType = camType,
                Device_IP = conString.ip,
                Device_Port = conString.port,
                Device_Channel = (Int16)conString.channel,
                Login = conString.login,
                Password = conString.password,
                IsAlarmControlEnabled = IsAlarmControlEnabled,
                IsAudioOn = IsAudioOn,
                Action = RequestAction.Play,
                mac = mac
            };
            if (streamInfo?.Resolution != null && 0 < streamInfo.Resolution.Width) request.Resolution = streamInfo.Resolution.Representation;
            return request.ToByteArray();
        }

        /// <summary> Возращает буфер сообщения, выдаваемого камере по окончании приёма потока.
        /// </summary>
        protected virtual Byte[] GetStopRequestContent()
        {
            return new DeviceStreamRequest() { Action = RequestAction.Stop }.ToByteArray();
        }

        #region Events
        /// <summary> Вызывает событие смены состояния приёма потока.
        /// </summary>
        /// <param name="note">Пояснения к событию</param>
        protected void OnStreamStateChanged(StreamState state, String note = "")
        {
            this.state = state;
            DeviceStreamStateChangedHandler handler = StreamStateChanged;
            if (handler != null)
            {
                try { handler(this, new OnStreamStateChangedEventArgs(state, note, error)); }
                catch (ThreadAbortException) { }
                catch (Exception ex) { ExceptionManager.Publish(new StreamStateChangedProcessingException(this.ConString, ex)); }
            }
        }

        /// <summary> Вызывает событие получения нового кадра потока.
        /// </summary>
        /// <param name="frame">кадр потока, передаваемый в параметрах события</param>
        private void OnNewFrame(DeviceStreamFrame frame)
        {
            if (IsDisposed) return;
            this.LastNewFrameSuccessTime = DateTime.Now;
            if (log_frames.IsDebugEnabled) log_frames.DebugFormat(Messages.Log_FrameSend, conString.ip, conString.port, frame.Type, frame.Length, frame.FrameTime.ToString("HH:mm:ss.fff"));
            lock (DisposeLockObject)
            {
                if (IsDisposed) return;
                if (streamInfo != null)
                {
                    switch (frame.Type)
                    {
                        case FrameType.VideoI:
                        case FrameType.VideoP:
                        case FrameType.VideoB:
                        case FrameType.JPEG:
                            this.streamInfo.VideoFrameCount++;
                            this.streamInfo.ByteCount += (uint)frame.Length;
                            break;
                        case FrameType.Audio:
                            this.streamInfo.AudioFrameCount++;
                            this.streamInfo.AudioFrameLength = frame.Length;
                            break;
                    }
                }
                var handler = NewFrame;
                if (handler != null)
                {
                    try { handler(this, frame); }
                    catch (ThreadAbortException) { }
                    catch (Exception ex) { ExceptionManager.Publish(new FrameProcessingException(this.ConString, ex)); }
                }
            }
        }

        private void OnAlarmStatusChanged(DeviceAlarmNotification alarmNotification)
        {
            if (AlarmStatusChanged != null)
                try
                {
                    AlarmStatusChanged(alarmNotification.IsAlarmOn, alarmNotification.IsMotionSwitch, alarmNotification.IsSensorSwitch);
                }
                catch (ThreadAbortException) { }
                catch (Exception ex) { ExceptionManager.Publish(new AlarmStatusChangedProcessingException(this.ConString, ex)); }
        }

        /// <summary> Вызывает событие получения сообщения от сетевой службы.
        ///     <para>Метод не относятся непосредственно к функционалу проекта "PELDATRO.CameraStream" и требуется для обеспечения работоспособности
        ///     функции онлайн-событий, связанной с заменой IPC SDK на собственный.
        ///     </para>
        /// </summary>
        protected virtual void OnRequestReceived(RequestReceivedEventArgs<DeviceStreamRequest> args)
        {
            if (IsDisposed) return;
            lock (DisposeLockObject)
            {
                if (IsDisposed) return;
                var handler = RequestReceived;
                if (handler != null)
                {
                    foreach (RequestReceivedEventHandler<DeviceStreamRequest> invoker in handler.GetInvocationList().Cast<RequestReceivedEventHandler<DeviceStreamRequest>>())
                        try
                        {
                            invoker(this, args);
                        }
                        catch (ThreadAbortException) { throw; }
                        catch (Exception ex) { ExceptionManager.Publish(new RequestReceivedProcessingException(this.ConString, ex)); }
                }
            }
        }
        #endregion

        /// <summary> Освобождение экземпляра объекта. Освобождает все используемые экземпляром ресурсы.
        /// </summary>
        /// <param name="disposing">Указатель, вызвана ли процедура извне.
        ///     <para>"true" - из метода IDisposable.Dispose,</para>
        ///     <para>"false" - из метода-деструктора.</para>
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                lock (base.InternalDisposeLockObject)
                {
                    this.Stop();
                    if (streamService != null)
                    {
                        try { streamService.Close(); }
                        catch { }
                        finally { streamService = null; }
                    }
                    if (stopEvent != null)
                    {
                        try { stopEvent.Dispose(); }
                        catch { }
                        finally { stopEvent = null; }
                    }
                    if (pingTimer != null)
                    {
                        try { pingTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.PingTimer_Elapsed); pingTimer.Dispose(); }
                        catch { }
                        finally { pingTimer = null; }
                    }
                }
            }
            if (log.IsDebugEnabled) try { log.DebugFormat(Messages.Log_StreamDispose, deviceTitle); } catch { }
        }
    }
}
