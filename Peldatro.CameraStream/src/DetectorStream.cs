/*
 * Connects over TCP to a stream provider whose host and port come from the reception
 * configuration, asks it for one device's detector stream, and feeds the received bytes to a
 * subclass one packet at a time. Start opens a new connection and launches a background worker.
 * The worker sends the start request, splits incoming bytes at the subclass's packet marker and
 * calls ParsePacket for each piece. When the worker ends, whether stopped, failed or timed out, it
 * sends the stop request, closes the stream and raises Stopped. A one-shot timer compares its
 * firing time with lastSuccessReadTime and calls Stop when no packet has arrived for
 * streamLostTimeout. Stop, Dispose, the worker and the timer coordinate through stopEvent and
 * three lock objects.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using log4net;
using System.Reflection;
using System.Globalization;

using System.Runtime.Serialization.Formatters.Binary;
using VideoSource;
using System.Timers;
using Peldatro.DeviceStreamReceptionInterface;
using System.Net.NetworkInformation;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.StreamInterface;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Получение данных потока от датчика
    /// </summary>
    public abstract class DetectorStream: CheckDisposable, IDetectorStream
    {
        /// <summary>
        /// Логгер
        /// </summary>
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Ошибка работы потока
        /// </summary>
        protected Exception error = null;

        /// <summary>
        /// Культурный (страновый) контекст
        /// </summary>
        private CultureInfo culture = null;

        /// <summary>
        /// IP адрес поставщика данных
        /// </summary>
        protected IPAddress dataProviderIpAddress = null;

        /// <summary>
        /// Порт поставщика данных
        /// </summary>
        protected int dataProviderPort = 0;

        /// <summary>
        /// Сетевой клиент поставщика данных
        /// </summary>
        private TcpClient dataProvider = null;

        /// <summary>
        /// Рабочий поток получения данных
        /// </summary>
        private Thread dataReceivingThread = null;

        /// <summary>
        /// Маркер который будет сигнализировать о том, что в потоке присутствует исключение
        /// </summary>
        protected byte[] exceptionMarker = Encoding.ASCII.GetBytes("EXCEPTION_WRAPPER");

        /// <summary>
        /// МАС-адрес устройства(источника данных).
        /// </summary>
        protected byte[] deviceMac = null;

        /// <summary>
        /// Тип устройства
        /// </summary>
        protected CamType deviceType = CamType.Unknown;

        /// <summary>
        /// Событие остановки потока
        /// </summary>
        private ManualResetEventSlim stopEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Тип детектора
        /// </summary>
        public abstract DeviceStreamType DetectorType { get; }

        /// <summary>
        /// Таймер активности потока<br/>
        /// Если данные перестают поступать, останавливает поток.
        /// </summary>
        protected System.Timers.Timer pingTimer = new System.Timers.Timer();
        
        /// <summary>
        /// Если в течение данного таймаута не поступит ни одного пакета, поток останавливается.
        /// </summary>
        protected int streamLostTimeout = 30000;

        /// <summary>
        /// Время последнего корректного считывания данных
        /// </summary>
        protected DateTime lastSuccessReadTime = DateTime.MinValue;

        /// <summary>
        /// Комментарий причины остановки рабочего потока
        /// </summary>
        private string workThreadStopNote = "";

        /// <summary>
        /// Объект для синхронизации операций
        /// </summary>
        private readonly object startStopSyncObject = new object();

        /// <summary>
        /// Объект для синхронизации отправки команд включения остановки приема потока
        /// </summary>
        private object sendStartStopCommandLockObject = new object();

        /// <summary>
        /// Маркер пакета.<br/>
        /// Используется для того чтобы выделить пакет и обслужить его при работе DetectorStream.GetDataFromProvider().
        /// </summary>
        protected abstract byte[] PacketMarker { get; }

        /// <summary>
        /// Параметры соединения кототорым устанавливается поток<br/>
        /// Например для устройства 192.168.255.236:80:7
        /// </summary>
        public VideoSource.ConString ConString { get; protected set; }

        /// <summary>
        /// Written only through OnStreamStateChanged; the worker reads it to raise Started once, on
        /// the first parsed packet of a run.
        /// </summary>
        private StreamState state = StreamState.Stopped;
        /// <summary>
        /// Состояние датчика
        /// </summary>
        public StreamState State { get { return state; } }

        /// <summary>
        /// Событие смены состояния потока
        /// </summary>
        public event DeviceStream.DeviceStreamStateChangedHandler StreamStateChanged;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DetectorStream()
        {
            // The creating thread's culture is kept so the worker thread and timer callbacks
            // format log and note text the same way, for example the timeout in seconds.
            culture = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString">Параметры соединения для которого устанавливается поток (192.168.255.236:80:7)</param>
        /// <param name="deviceType">Тип устройства</param>
        /// <param name="deviceMac">Mac адрес устройства</param>
        public DetectorStream(ConString conString, CamType deviceType, byte[] deviceMac)
            : this()
        {
            // ThreadAbortException is swallowed; any other failure, including a null argument or a
            // configuration error, is rethrown wrapped in ObjectConstructorException.
            try
            {
                ConString = conString != null ? conString : throw new ArgumentNullException($"{nameof(conString)}");
                this.deviceType = deviceType;
                this.deviceMac = deviceMac != null ? deviceMac : throw new ArgumentNullException($"{nameof(deviceMac)}");
                // The interval takes the value streamLostTimeout has at this point (30000 ms by
                // default). A LoadConfiguration override that changes it afterwards does not
                // change the interval.
                pingTimer.Interval = streamLostTimeout;
                // With AutoReset off the timer fires once; PingTimer_Elapsed restarts it itself,
                // so callbacks never overlap.
                pingTimer.AutoReset = false;
                pingTimer.Elapsed += PingTimer_Elapsed;
                
                // This virtual call runs a subclass override before the subclass constructor body
                // has executed.
                LoadConfiguration();
                
                // Sets the reference for the inactivity check. Start does not reset it, so until a
                // packet refreshes it, the timer measures from construction.
                lastSuccessReadTime = DateTime.Now;

                if (log.IsInfoEnabled)
                {
                    // Logging failures are swallowed so they cannot fail construction.
                    try { log.InfoFormat(Messages.Log_DetectorStreamOpen, DetectorType.ToNameForLog(), GetDeviceString()); }
                    catch { }
                }
            }
            catch(ThreadAbortException) { }
            catch (Exception ex)
            {
                // GetCurrentMethod here is this base constructor, so the reported name is
                // DetectorStream for every subclass.
                throw new ObjectConstructorException(MethodBase.GetCurrentMethod().DeclaringType.Name, ex);
            }
        }

        /// <summary>
        /// Загрузка конфигурации
        /// </summary>
        protected virtual void LoadConfiguration()
        {
            IDeviceStreamReceptionConfiguration configuration = DeviceStreamReceptionConfiguration.GetDeviceStreamReceptionConfiguration();
            // IPAddress.Parse throws on a malformed host string, and the constructor reports that
            // as ObjectConstructorException.
            dataProviderIpAddress = IPAddress.Parse(configuration.HostIP);
            // A port of 0 or less makes ConnectDataProvider skip creating a client.
            dataProviderPort = configuration.Tcpport;
        }

        /// <summary>
        /// Вызывает событие <see cref="StreamStateChanged"/>
        /// </summary>
        /// <param name="state">Состояние</param>
        /// <param name="note">Примечание</param>
        protected virtual void OnStreamStateChanged(StreamState state, string note)
        {
            // State is assigned before the event is raised, so handlers that read State see the
            // new value. The args carry the current error field, which is null unless the worker
            // recorded a failure.
            this.state = state;
            StreamStateChanged?.Invoke(this, new OnStreamStateChangedEventArgs(state, note, error));
        }

        /// <summary>
        /// Запуск потока
        /// </summary>
        public void Start()
        {
            // Checked once without the lock and again inside it, because Dispose may run between
            // the two checks.
            if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);

            lock (InternalDisposeLockObject)
            {
                if (!IsDisposed)
                {
                    try
                    {
                        // Clears the previous run's error and note so the next Stopped event
                        // reports only this run.
                        error = null;
                        workThreadStopNote = "";
                        // Starting is raised before connecting. If the connect throws, no Stopped
                        // event follows and State stays Starting.
                        OnStreamStateChanged(StreamState.Starting, "");
                        ConnectDataProvider();
                        StartDataReceivingThread();
                    }
                    catch (ThreadAbortException) { }
                    catch (SocketException ex)
                    {
                        // A refused connection is reported with the provider address and port;
                        // every other failure is reported with the device ConString.
                        if (ex.SocketErrorCode == SocketError.ConnectionRefused)
                        {
                            throw new RequestedServiceRefuseException(dataProviderIpAddress, dataProviderPort, ex);
                        }
                        else
                        {
                            throw new DeviceStreamConnectionException(ConString, ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new DeviceStreamConnectionException(ConString, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Подключиться к источнику данных
        /// </summary>
        protected virtual void ConnectDataProvider()
        {
			// Any previous client is closed and dropped, ignoring close errors, so each Start
			// opens a fresh connection.
			if (dataProvider != null)
			{
				try
				{
					dataProvider.Close();
				}
				catch
				{
				}
				finally
				{
					dataProvider = null;
				}
			}

			// When the address or port is missing no client is created. The worker then fails on
			// the absent client and ends with an error and a Stopped event.
			if (dataProviderIpAddress != null && dataProviderPort > 0 && dataProvider == null)
            {
                dataProvider = new TcpClient();
                dataProvider.ReceiveTimeout = streamLostTimeout;
                // Synchronous connect; socket errors propagate to Start, which maps them.
                dataProvider.Connect(dataProviderIpAddress, dataProviderPort);
            }
        }

        /// <summary>
        /// Запустить рабочий поток получения данных
        /// </summary>
        protected virtual void StartDataReceivingThread()
        {
            // Shares its lock with Stop so a thread cannot be created while Stop is joining or
            // clearing the old one.
            lock (startStopSyncObject)
            {
                // If a worker is still alive no second one starts; Start then only replaces the
                // connection.
                if (dataReceivingThread == null || !dataReceivingThread.IsAlive) 
                {
                    dataReceivingThread = new Thread(GetDataFromProvider);
                    dataReceivingThread.Name = String.Format("получение потока {0} от {1}", DetectorType.ToNameForLog(), GetDeviceString());
                    dataReceivingThread.CurrentCulture = culture;
                    dataReceivingThread.CurrentUICulture = culture;
                    // A background thread does not keep the process alive on exit.
                    dataReceivingThread.IsBackground = true;
                    // Reset just before starting; otherwise a stop signal left from an earlier
                    // Stop would end the new loop at once.
                    stopEvent.Reset();
                    dataReceivingThread.Start();
                }
            }
        }

        /// <summary>
        /// Остановить получение потока
        /// </summary>
        public void Stop()
        {
            // The event is set first so the worker's loop, and its IOException handler, treat what
            // follows as a requested stop. The ?. is needed because Dispose nulls stopEvent.
            stopEvent?.Set();
            // The stop request goes out from the calling thread; failures are ignored, and the
            // call does nothing if the request was already sent.
            try { SendStopCommand(); }
            catch { }

            lock (startStopSyncObject)
            {
                // An unstarted thread is skipped because Join would throw on it. A running worker
                // gets 2 s to finish and is then aborted.
                if (dataReceivingThread != null && dataReceivingThread.ThreadState != ThreadState.Unstarted)
                {
                    if (!dataReceivingThread.Join(2000)) // Аккуратно ожидаем 2 с.
                        dataReceivingThread.Abort();
                }
                // Cleared in every case so the next StartDataReceivingThread creates a new thread.
                dataReceivingThread = null;
            }
        }

        /// <summary>
        /// Отправить команду запуска приема потока
        /// </summary>
        protected virtual void SendStartCommand()
        {
            // The same lock guards the stop request and Dispose's client close, so two requests
            // never interleave on the stream and the client is not closed in the middle of a
            // write.
            lock (sendStartStopCommandLockObject)
            {
                if (dataProvider != null)
                {
                    byte[] requestContent = GetStartRequestContent();
                    // A null request body throws, and the worker reports the exception as a failed
                    // run.
                    if (requestContent == null) throw new GetRequestContentException(ConString);
                    dataProvider.GetStream().Write(requestContent, 0, requestContent.Length);
                    // These flags let SendStopCommand send exactly one stop request per start
                    // request.
                    isStartRequestSend = true;
                    isStopRequestSend = false;
                    if (log.IsInfoEnabled) 
                    {
                        try { log.InfoFormat(Messages.Log_DetectorStreamRequested, DetectorType.ToNameForLog(), GetDeviceString()); }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Отправка команды остановки потока
        /// </summary>
        protected virtual void SendStopCommand()
        {
            lock (sendStartStopCommandLockObject)
            {
                // Both Stop and the worker's finally block call this, so the second call finds
                // isStopRequestSend set and does nothing.
                if (isStartRequestSend && !isStopRequestSend && dataProvider != null)
                {
                    try
                    {
                        byte[] requestContent = GetStopRequestContent();
                        if (requestContent != null)
                        {
                            dataProvider.GetStream().Write(requestContent, 0, requestContent.Length);
                            if (log.IsInfoEnabled)
                            {
                                try { log.InfoFormat(Messages.Log_DetectorStreamStopRequested, DetectorType.ToNameForLog(), GetDeviceString()); }
                                catch { }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        // Marked as sent even if the write failed, so the stop request is never
                        // retried.
                        isStopRequestSend = true;
                    }
                }
            }

            isStartRequestSend = false;
        }

        /// <summary>
        /// Получить отправляемый к поставщику потока контент для запуска приема данных потока
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] GetStartRequestContent()
        {
            // The start request identifies the device by address, port, channel, credentials, type
            // and MAC, and asks for this detector's stream type with alarm control and audio off.
            DeviceStreamRequest request = new DeviceStreamRequest();
            request.Device_IP = ConString.ip;
            request.Device_Channel = (short)ConString.channel;
            request.Login = ConString.login;
            request.Password = ConString.password;
            request.CamType = deviceType;
            request.mac = deviceMac;
            request.Device_Port = ConString.port;
            request.StreamType = DetectorType;
            request.Action = RequestAction.Start;
            request.IsAlarmControlEnabled = false;
            request.IsAudioOn = false;
            return request.ToByteArray();
        }

        /// <summary>
        /// Получить отправляемый к поставщику потока контент для остановки доступа к данным потока
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] GetStopRequestContent()
        {
            // The stop request carries only the stream type and the stop action.
            DeviceStreamRequest request = new DeviceStreamRequest();
            request.StreamType = DetectorType;
            request.Action = RequestAction.Stop;
            return request.ToByteArray();
        }

        /// <summary>
        /// Volatile because the calling thread and the worker both write these flags.
        /// </summary>
        protected volatile bool isStopRequestSend = false;

        protected volatile bool isStartRequestSend = false;

        /// <summary>
        /// Reset at the start of each run, incremented once per parsed packet, and read by the
        /// timer's debug log.
        /// </summary>
        private long acceptedPacketsTotal = 0;

        /// <summary>
        /// MinValue makes the first debug-enabled timer tick log at once.
        /// </summary>
        private DateTime lastAcceptedPacketsTotalLogTime = DateTime.MinValue;

        private const int ACCEPTED_PACKETS_TOTAL_LOG_INTERVAL_MINUTES = 15;

        /// <summary>
        /// Прием потока от поставщика потока
        /// </summary>
        private void GetDataFromProvider()
        {
            // Declared outside the try so the finally block can close it.
            NetworkStream ns = null;
            try
            {
                // The buffer starts at 64 KiB and doubles when needed; each read takes at most
                // 4096 bytes.
                int bufferLength = 65536;
                int bytesToRead = 4096;
                // Unparsed data lies in [parse_point, marker). The loop keeps 0 <= parse_point <=
                // marker <= bufferLength.
                int parse_point = 0; //начало необработанных данных в буффере
                int frameExistsIndex = 0;
                int readCount = 0;  //количество прочитанных за операцию байт
                int marker = 0; //маркер
                int exceptionMarkerValue = 0;
                ErrorContainer readError = new ErrorContainer();

                // The start request is sent from the worker, so a failure here ends this run
                // through the catch blocks and a Stopped event.
                SendStartCommand();
                ns = dataProvider.GetStream();
                // A read that gets no data within 60 s throws IOException, which ends the run
                // unless a stop was requested.
                ns.ReadTimeout = ns.WriteTimeout = 60000;
                byte[] in_buffer = new byte[bufferLength];
                            
                // Interlocked because the timer thread reads the counter.
                Interlocked.Exchange(ref this.acceptedPacketsTotal, 0);
                // The inactivity timer runs only after the start request has been written.
                pingTimer.Start();
                // Wait(0) polls the stop event without blocking.
                while (!stopEvent.Wait(0))
                {
                    // Example: bufferLength 65536, parse_point 60000, marker 62000 gives
                    // 62000+4096+1 = 66097 > 65536. The 2000 unparsed bytes move to the front,
                    // making marker 2000 and parse_point 0, which then fits.
                    if (marker + bytesToRead + 1 > bufferLength) // количество считываемых байт + один для проверки не равно ли количество считанных байт 0.
                    {
                        //перемещаем необработанные данные в начало буффера
                        Buffer.BlockCopy(in_buffer, parse_point, in_buffer, 0, marker - parse_point);
                        marker -= parse_point;
                        parse_point = 0;
                        // Compaction freed too little, for example when parse_point was already 0
                        // with marker at 62000, so the buffer doubles to 131072 and the unparsed
                        // bytes are kept.
                        if (marker + bytesToRead + 1 > bufferLength)
                        {
                            bufferLength *= 2;
                            Array.Resize(ref in_buffer, bufferLength);
                        }
                    }

                    // Appends at most 4096 bytes at marker; the call blocks until data arrives,
                    // the timeout expires or the connection closes.
                    readCount = ns.Read(in_buffer, marker, bytesToRead);

                    // For a NetworkStream, 0 means the remote side closed. The loop then polls
                    // every 250 ms until the stop event is set, either by Stop or by the
                    // inactivity timer.
                    if (readCount == 0) // если не прочитали буффер, то засыпаем на четверть секунды и ждем(таким образом разгружаем процессор) 
                    {
                        if (stopEvent.Wait(0))
                            break;
                        Thread.Sleep(250);
                    }
                    else // если в буффере были считаны данные изменяем значение указателя определенного для пакета.
                    {
						// Only the unparsed region is searched; a return value of -1 means not
						// found, as the loop condition treats it.
						marker += readCount;
                        //определяем индекс метки в интервале с формируемым пакетом
                        frameExistsIndex = in_buffer.Find(PacketMarker, parse_point, marker - parse_point);
            
                        // The exception marker is searched for in the same region as the packet
                        // marker.
                        exceptionMarkerValue = in_buffer.Find(exceptionMarker, parse_point, marker - parse_point);

                        // Each pass handles one packet: the bytes from parse_point up to the
                        // marker are the body, and the marker itself is skipped. Example: with
                        // marker "PP" found at 40 and parse_point 0, ParsePacket gets (0, 40) and
                        // parse_point becomes 42.
                        while (!stopEvent.Wait(0) && -1 < frameExistsIndex) //пока метка определена
                        {
                            //в потоке передано исключение
                            if (-1 < exceptionMarkerValue)
                            {
                                // The packet's bytes go to ExceptionWrapper, and the exception it
                                // yields is thrown. That ends the run through the general catch
                                // below, with that exception as the stop note.
                                throw (new ExceptionWrapper(in_buffer, exceptionMarkerValue, frameExistsIndex - parse_point)).Exception;
                            }

                            // Started is raised on the first packet, not on connect.
                            if (state != StreamState.Started)
                                OnStreamStateChanged(StreamState.Started, "");

                            // ParsePacket runs on this worker thread, so any exception it throws
                            // ends the run.
                            ParsePacket(in_buffer, parse_point, frameExistsIndex - parse_point);

                            Interlocked.Increment(ref this.acceptedPacketsTotal);
                            // Перемещаем указатель(так как обработали пакет)
                            parse_point = frameExistsIndex + PacketMarker.Length;
                            // A trailing partial packet stays in the buffer until a later read
                            // completes it.
                            frameExistsIndex = in_buffer.Find(PacketMarker, parse_point, (marker - parse_point));

                            exceptionMarkerValue = in_buffer.Find(exceptionMarker, parse_point, (marker - parse_point));
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (System.IO.IOException ioException)
            {
                // An IOException after a stop request counts as a normal stop. Returning skips the
                // error and publishing, but the finally block still runs.
                if (stopEvent.Wait(0))
                    return;

                // The exception is thrown and caught only so it carries a stack trace when
                // published; the error field and the note then appear in the Stopped event.
                error = new DetectorStreamReceivingException(DetectorType, ConString, ioException);
                workThreadStopNote = ioException.Message;
                try { throw this.error; }
                catch (Exception exception) { ExceptionManager.Publish(exception); }
            }
            catch (Exception ex)
            {
                workThreadStopNote = ex.Message;
                error = new DetectorStreamReceivingException(DetectorType, ConString, ex);
                try { throw this.error; }
                catch (Exception exception) { ExceptionManager.Publish(exception); }
            }
            finally
            {
                // Stopped first so no inactivity check fires after the run has ended.
                if (pingTimer != null) pingTimer.Stop();
                try { SendStopCommand(); }
                catch { }
                if (ns != null)
                {
                    try
                    {
                        ns.Close();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        ns = null;
                    }
                }
                // The note is empty for a requested stop, holds the timeout text when the timer
                // stopped the stream, and holds the exception message on failure.
                OnStreamStateChanged(StreamState.Stopped, workThreadStopNote);
                // On error the client is dropped too. After a clean stop it stays, and the next
                // Start closes and replaces it.
                if (error != null && dataProvider != null)
                {
                    try
                    {
                        dataProvider.Close();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        dataProvider = null;
                    }
                }
            }
        }

        /// <summary>
        /// Парсинг кусочка данных в потоке
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="dataLength"></param>
        protected abstract void ParsePacket(byte[] buffer, int offset, int dataLength);

        /// <summary>
        /// Обработка таймера активности потока
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void PingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the saved culture
                // is applied here.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
                // Example: last packet at t=5 s and the timer fires at t=36 s, giving 31 s, which
                // is at least the 30 s limit, so the stream is stopped.
                TimeSpan lastReadTimeSpan = e.SignalTime - lastSuccessReadTime; // прошло времени с последнего обращения
                if (TimeSpan.FromMilliseconds(streamLostTimeout) <= lastReadTimeSpan)
                {
                    // Set before Stop so the worker's Stopped event carries this note; the value
                    // is in seconds (30000/1000 = 30).
                    workThreadStopNote = string.Format(Messages.DetectorStreamLostTimeoutExceed, DetectorType.ToNameForLog(), (streamLostTimeout/1000d).ToString());
                    log.WarnFormat(Messages.Log_DetectorStreamSourceConnectionControl, DetectorType.ToNameForLog(), GetDeviceString(), lastReadTimeSpan.ToString("c"));
            	    // The timer is not restarted on this branch; the worker's finally block also
            	    // stops it.
            	    Stop();
                }
                else
                {
                    if (log.IsDebugEnabled)
                    {
                        // At most one debug summary per 15 minutes, giving the packet count for
                        // the current run.
                        if (lastAcceptedPacketsTotalLogTime == DateTime.MinValue || ACCEPTED_PACKETS_TOTAL_LOG_INTERVAL_MINUTES <= (DateTime.Now - lastAcceptedPacketsTotalLogTime).TotalMinutes)
                        {
                            log.DebugFormat(Messages.Log_DetectorStreamUsedSuccessfully, DetectorType.ToNameForLog(), GetDeviceString(), acceptedPacketsTotal);
                            lastAcceptedPacketsTotalLogTime = DateTime.Now;
                        }
                    }

                    // The restart happens under the dispose lock so a timer that Dispose is
                    // releasing is not started again.
                    if (!IsDisposed)
                    {
                        lock (InternalDisposeLockObject)
                        {
                            if (!IsDisposed)
                            {
                                var timer = sender as System.Timers.Timer;
                                if (timer != null)
                                    timer.Start();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are published and not rethrown, so a failing check only skips this
                // restart.
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Получить строку устройства из ConString и Mac-адреса
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDeviceString()
        {
            string result = "---";
            if (ConString != null)
            {
                result = $"{ConString.ip}:{ConString.port}({ConString.channel})[{(deviceMac != null ? MACAddress.MacAddressToString(deviceMac, ":") : "---")}]";
            }
            return result;
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs before the stop sequence below.
            base.Dispose(disposing);
            if (disposing)
            {
                // Holds the same lock as Start and the timer restart, so neither can run in the
                // middle of teardown.
                lock (InternalDisposeLockObject)
                {
                    // Stop joins or aborts the worker before the client is closed underneath it.
                    Stop();
                    // Taken so the close cannot interleave with a start or stop request being
                    // written.
                    lock (sendStartStopCommandLockObject)
                    {
                        if (dataProvider != null)
                        {
                            try
                            {
                                dataProvider.Close();
                            }
                            catch
                            {
                            }
                            finally
                            {
                                dataProvider = null;
                            }
                        }
                    }
					
					// Nulled after disposal; Stop's ?. guards later calls.
					if (stopEvent != null)
					{
						try
						{
							stopEvent.Dispose();
						}
						catch
						{
						}
						finally
						{
							stopEvent = null;
						}
					}

                    if (pingTimer != null)
                    {
                        try
                        {
                            // Unsubscribed before disposal so this instance is no longer
                            // referenced from the timer.
                            pingTimer.Elapsed -= PingTimer_Elapsed;
                            pingTimer.Dispose();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            pingTimer = null;
                        }
                    }
                }
                if (log.IsInfoEnabled) {
                    // ConString and the MAC are still set, so the device string still resolves
                    // after release.
                    log.InfoFormat(Messages.Log_DetectorStreamDispose, DetectorType.ToNameForLog(), GetDeviceString());
                }
            }
        }
    }
}
