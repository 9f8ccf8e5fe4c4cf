/*
 * Receives a camera stream negotiated over RTSP and rebuilds its RTP packets into whole video and
 * audio frames that consumers poll. The constructor opens the RTSP session and copies the
 * negotiated formats, payload types and codec parameter sets into fields. Start then builds the
 * RTP sessions: one each for video and audio over UDP, or a single one reading the RTSP socket
 * over TCP. Their packet callbacks group packets by RTP timestamp into frames taken from recycling
 * pools, and finished frames move to completion queues drained by GetNextVideoFrame and
 * GetCompleteAudioFrame. RTCP sender reports supply a per-SSRC milliseconds-per-tick ratio that is
 * stamped on completed frames, and an optional StreamStatistic records arrival intervals. Dispose
 * stops the frame-moving loop, detaches handlers and releases the sessions, queues and pools.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.RTP;

namespace Peldatro.RTSP
{
    /// <summary>
    /// One instance serves one camera stream. Packet callbacks fill videoQueue and audioQueue,
    /// keyed by RTP timestamp, and finished frames move to completeVideoQueue and
    /// completeAudioQueue for consumers to drain. Enqueue and dequeue on the complete queues take a
    /// Monitor lock on the queue itself. Frame objects are reused through videoPool and audioPool,
    /// and new ones are created only when a pool is empty.
    /// </summary>
    public class RTSPStream: IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>Вычислять время видеокадра по Timestamp по умолчанию</summary>
        public static bool CalculateVideoFrameTimeByTimestampDefault = false;

        /// <summary>
        /// Класс, отвечающий за сбор статистики для RTSP потока
        /// </summary>
        public class StreamStatistic
        {
            /// <summary>Состояние какого-то параметра потока</summary>
            private class StreamStatisticItem
            {
                /// <summary>Время последнего пакета в потоке</summary>
                public DateTime LastArrivalTime
                {
                    get
                    {
                        return this.lastArrivalTime;
                    }
                }

                /// <summary>Минимальный период между пакетами в потоке</summary>
                public double MinInterval { get; private set; }
                /// <summary>Максимальный период между пакетами в потоке</summary>
                public double MaxInterval { get; private set; }

                /// <summary>Средний период между пакетами в потоке</summary>
                public double AvgInterval
                {
                    get
                    {
                        // Returns 0 until at least one positive interval has been counted, so a
                        // stream with fewer than two arrivals reads as a zero average instead of
                        // dividing by zero.
                        if (intervalCount <= 0) return 0;
                        return intervalSum / intervalCount;
                    }
                }

                /// <summary>Значения для вычисления усреднения</summary>
                private DateTime lastArrivalTime = DateTime.MinValue;
                /// <summary>
                /// intervalSum holds the running total in milliseconds and intervalCount the number
                /// of intervals behind it; AvgInterval divides the two. Example: arrivals at 0, 40
                /// and 100 ms give a sum of 100, a count of 2 and an average of 50.
                /// </summary>
                private double intervalSum;
                private int intervalCount;

                /// <summary>
                /// Starts in the reset state: no last arrival, MinInterval at Double.MaxValue and
                /// MaxInterval at Double.MinValue, so the first real interval replaces both.
                /// </summary>
                public StreamStatisticItem()
                {
                    this.Reset();
                }

                /// <summary>Регистрация пакета с определенным временем прибытия</summary>
                public void RegisterArrival(DateTime registerTime)
                {
                    // The first arrival after a reset only stores its time, because an interval
                    // needs two arrivals. DateTime.MinValue is the marker for no known arrival.
                    if(this.lastArrivalTime != DateTime.MinValue)
                    {
                        double difference = (registerTime - this.lastArrivalTime).TotalMilliseconds;
                        // A zero or negative difference, from equal or out-of-order times, is left
                        // out of min, max and average. The arrival time below is still updated, so
                        // the next interval is measured from this call's time.
                        if (difference > 0)
                        {
                            // Worked example: arrivals at 0, 40 and 60 ms give intervals of 40 and
                            // 20. MinInterval ends at 20, MaxInterval at 40 and AvgInterval at 30.
                            if (difference < this.MinInterval) this.MinInterval = difference;
                            if (difference > this.MaxInterval) this.MaxInterval = difference;

                            // Adding past the double range gives infinity, which compares greater
                            // than Double.MaxValue. In that case the sum is collapsed to its
                            // current mean and the count restarted, so accumulation continues from
                            // a finite total.
                            if(this.intervalSum + difference > Double.MaxValue)
                            {
                                this.intervalSum = this.intervalSum / intervalCount;
                                this.intervalCount = 0;
                            }
                            this.intervalSum += difference;
                            this.intervalCount += 1;
                        }
                    }
                    // Runs on every call, including calls whose difference was ignored, so the
                    // reference point always follows the most recently registered time.
                    this.lastArrivalTime = registerTime;
                }

                /// <summary>
                /// Moves the reference point without counting an interval. The video packet handler
                /// uses it when a packet opens a new frame: the next packet of that frame is
                /// measured from this one, while the opening packet itself adds no packet interval.
                /// </summary>
                public void SetLastArrivalTime(DateTime arrivalTime)
                {
                    this.lastArrivalTime = arrivalTime;
                }

                public void Reset()
                {
                    this.lastArrivalTime = DateTime.MinValue;
                    this.intervalSum = 0;
                    this.intervalCount = 0;
                    // Min and Max are set to opposite extremes so that any measured interval wins
                    // both comparisons. Until that happens, readers see Double.MaxValue and
                    // Double.MinValue (the most negative double), not zero.
                    this.MinInterval = Double.MaxValue;
                    this.MaxInterval = Double.MinValue;
                }
            }

            /// <summary>Состояние по пакетам видеопотока в целом</summary>
            private StreamStatisticItem videoPacketItem = new StreamStatisticItem();

            /// <summary>Состояние по времени прибытия видеофреймов в целом</summary>
            private StreamStatisticItem videoFrameItem = new StreamStatisticItem();

            /// <summary>Состояние по времени прибытия видеофреймов-индексных-кадров в целом</summary>
            private StreamStatisticItem intraFrameItem = new StreamStatisticItem();

            /// <summary>Состояние по пакетам аудиопотока в целом</summary>
            private StreamStatisticItem audioPacketItem = new StreamStatisticItem();

            /// <summary>Состояние аудиофреймам аудиопотока в целом</summary>
            private StreamStatisticItem audioFrameItem = new StreamStatisticItem();

            /// <summary>Список видеофреймов, о прибытии которых зарегистрировано уведомление: ключ - порядковый номер первого пакета видеофрейма, значение - время записи (registerTime)</summary>
            private SortedDictionary<uint,DateTime> arrivedVideoFrames = new SortedDictionary<uint,DateTime>();


            /// <summary>Минимальный период между пакетами видеопотока в целом</summary>
            public double MinVideoPacketInterval
            {
                get
                {
                    // Each statistic property forwards to one of the five items. Min and Max keep
                    // their reset extremes while fewer than two arrivals of that kind have been
                    // registered, and Avg reads 0 in that case.
                    return this.videoPacketItem.MinInterval;
                }
            }
            /// <summary>Максимальный период между пакетами видеопотока в целом</summary>
            public double MaxVideoPacketInterval
            {
                get
                {
                    return this.videoPacketItem.MaxInterval;
                }
            }
            /// <summary>Средний период между пакетами видеопотока в целом</summary>
            public double AvgVideoPacketInterval
            {
                get
                {
                    return this.videoPacketItem.AvgInterval;
                }
            }

            /// <summary>Минимальный период прибытия видеофреймов в целом</summary>
            public double MinVideoFrameInterval
            {
                get
                {
                    return this.videoFrameItem.MinInterval;
                }
            }
            /// <summary>Максимальный период прибытия видеофреймов в целом</summary>
            public double MaxVideoFrameInterval
            {
                get
                {
                    return this.videoFrameItem.MaxInterval;
                }
            }
            /// <summary>Средний период прибытия видеофреймов в целом</summary>
            public double AvgVideoFrameInterval
            {
                get
                {
                    return this.videoFrameItem.AvgInterval;
                }
            }

            /// <summary>Минимальный период прибытия видеофреймов-индексных-кадров в целом</summary>
            public double MinIntraFrameInterval
            {
                get
                {
                    return this.intraFrameItem.MinInterval;
                }
            }
            /// <summary>Максимальный период прибытия видеофреймов-индексных-кадров в целом</summary>
            public double MaxIntraFrameInterval
            {
                get
                {
                    return this.intraFrameItem.MaxInterval;
                }
            }
            /// <summary>Средний период прибытия видеофреймов-индексных-кадров в целом</summary>
            public double AvgIntraFrameInterval
            {
                get
                {
                    return this.intraFrameItem.AvgInterval;
                }
            }

            /// <summary>Минимальный период между пакетами аудиопотока в целом</summary>
            public double MinAudioPacketInterval
            {
                get
                {
                    return this.audioPacketItem.MinInterval;
                }
            }
            /// <summary>Максимальный период между пакетами аудиопотока в целом</summary>
            public double MaxAudioPacketInterval
            {
                get
                {
                    return this.audioPacketItem.MaxInterval;
                }
            }
            /// <summary>Средний период между пакетами аудиопотока в целом</summary>
            public double AvgAudioPacketInterval
            {
                get
                {
                    return this.audioPacketItem.AvgInterval;
                }
            }

            /// <summary>Минимальный период прибытия аудиофреймов в целом</summary>
            public double MinAudioFrameInterval
            {
                get
                {
                    return this.audioFrameItem.MinInterval;
                }
            }
            /// <summary>Максимальный период прибытия аудиофреймов в целом</summary>
            public double MaxAudioFrameInterval
            {
                get
                {
                    return this.audioFrameItem.MaxInterval;
                }
            }
            /// <summary>Средний период прибытия аудиофреймов в целом</summary>
            public double AvgAudioFrameInterval
            {
                get
                {
                    return this.audioFrameItem.AvgInterval;
                }
            }


            /// <summary>Регистрация видеопакета с определенным временем прибытия</summary>
            public void RegisterVideoPacketArrival(DateTime registerTime)
            {
                // The video packet handler calls this only for packets that join a frame already
                // in videoQueue. A frame-opening packet goes through SetVideoPacketLastArrivalTime
                // instead.
                this.videoPacketItem.RegisterArrival(registerTime);
            }
            /// <summary>Установка времени последнего видеопакета в потоке</summary>
            public void SetVideoPacketLastArrivalTime(DateTime arrivalTime)
            {
                this.videoPacketItem.SetLastArrivalTime(arrivalTime);
            }

            /// <summary>Регистрация видеофрейма с определенным временем прибытия</summary>
            /// <param name="sequenceNumber">Порядковый номер первого пакета видеофрейма</param>
            public void RegisterVideoFrameArrival(DateTime registerTime, UInt32 sequenceNumber)
            {
                this.videoFrameItem.RegisterArrival(registerTime);
                // The map is locked because FixedIntraVideoFrame and Reset enumerate, remove from
                // and clear the same dictionary.
                lock(arrivedVideoFrames)
                {
                    // The indexer overwrites an entry whose first sequence number repeats, for
                    // example after the 16-bit sequence number wraps.
                    arrivedVideoFrames[sequenceNumber] = registerTime;
                }
            }


            /// <summary>Регистрация аудиопакета с определенным временем прибытия</summary>
            public void RegisterAudioPacketArrival(DateTime registerTime)
            {
                this.audioPacketItem.RegisterArrival(registerTime);
            }
            /// <summary>Установка времени последнего аудиопакета в потоке</summary>
            public void SetAudioPacketLastArrivalTime(DateTime arrivalTime)
            {
                this.audioPacketItem.SetLastArrivalTime(arrivalTime);
            }

            /// <summary>Регистрация аудиофрейма с определенным временем прибытия</summary>
            /// <param name="registerTime">Регистрируемое время пакета, в случае указания недостоверного времени будет использоваться время последнего пакета, если таковое имеется</param>
            public void RegisterAudioFrameArrival(DateTime? registerTime = null)
            {
                // A null time stands for an audio frame that was closed by the arrival of the next
                // timestamp, and the last audio packet time is used for it. If no audio packet has
                // been registered, that time is DateTime.MinValue, which RegisterArrival stores as
                // the no-arrival marker.
                if (registerTime.HasValue) this.audioFrameItem.RegisterArrival(registerTime.Value);
                else this.audioFrameItem.RegisterArrival(this.audioPacketItem.LastArrivalTime);
            }

            /// <summary>Вычисление времени прибытия видеофрейма-индексного-кадра</summary>
            public void FixedIntraVideoFrame(UInt32 lowestSequenceNumber)
            {
                // Walks the recorded frames in ascending sequence-number order (the dictionary's
                // default uint ordering). Every entry before lowestSequenceNumber is discarded,
                // and the arrival time of the matching entry is registered as an intra frame; the
                // match stays in the map. Example: keys 10, 25 and 40 with lowestSequenceNumber 25
                // remove 10, register the time of 25 and keep 25 and 40. With 30, no key matches
                // and all three are removed.
                lock (arrivedVideoFrames)
                {
                    // Keys are collected first and removed after the loop, because removing from a
                    // SortedDictionary while enumerating its Keys throws
                    // InvalidOperationException.
                    List<uint> dropFrameSequenceNumbers = new List<uint>();
                    foreach (UInt32 frameSequenceNumber in arrivedVideoFrames.Keys)
                    {
                        if (frameSequenceNumber == lowestSequenceNumber)
                        {
                            this.intraFrameItem.RegisterArrival(arrivedVideoFrames[frameSequenceNumber]);
                            break;
                        }
                        else
                        {
                            dropFrameSequenceNumbers.Add(frameSequenceNumber);
                        }
                    }

                    if (dropFrameSequenceNumbers.Count > 0)
                    {
                        foreach (UInt32 frameSequenceNumber in dropFrameSequenceNumbers)
                        {
                            arrivedVideoFrames.Remove(frameSequenceNumber);
                        }
                    }
                }
            }


            /// <summary>Сбросить все собранные параметры</summary>
            public void Reset()
            {
                // Each item is reset under a lock on itself. The frame map is cleared under the
                // same lock that RegisterVideoFrameArrival and FixedIntraVideoFrame take.
                lock (this.videoPacketItem) this.videoPacketItem.Reset();
                lock (this.videoFrameItem) this.videoFrameItem.Reset();
                lock (this.intraFrameItem) this.intraFrameItem.Reset();
                lock (this.audioPacketItem) this.audioPacketItem.Reset();
                lock (this.audioFrameItem) this.audioFrameItem.Reset();
                lock (this.arrivedVideoFrames) this.arrivedVideoFrames.Clear();
            }
        }

        /// <summary>Пул фреймов</summary>
        private class FramePool : IDisposable
        {
            /// <summary>Строка соединения</summary>
            private ConString conString;
            /// <summary>Ёмкость пула</summary>
            private int capacity;
            /// <summary>Счетчик превышения ёмкости</summary>
            private int capacityExcessTotal;
            /// <summary>Пул</summary>
            private Queue<RTPFrame> pool;
            /// <summary>Идентификатор пула фреймов в логе</summary>
            private string poolVid = "";
            /// <summary>Таймап последенего фрейма, вызвавшего увеличение счетчика</summary>
            private uint lastCapacityExceedingTimestamp;

            /// <summary>Количество фреймов в пуле</summary>
            public int Count
            {
                get
                {
                    // Returns 0 when there is no queue. The count is read without the pool lock,
                    // so it is a snapshot that a concurrent GetFrame can change at once.
                    if (this.pool == null) return 0;
                    else return this.pool.Count;
                }
            }


            /// <summary>Инициализация класса</summary>
            /// <param name="conString">Строка соединения</param>
            /// <param name="capacity">Максимальное количество фреймов</param>
            /// <param name="poolVid">Идентификатор пула фреймов в логе</param>
            public FramePool(ConString conString, int capacity, string poolVid)
            {
                // Keeps returned frames for reuse so the packet handlers need not allocate.
                // SetFrame and GetFrame both lock the queue, and conString and poolVid only label
                // exceptions and log messages.
                this.conString = conString;
                this.capacity = capacity;
                this.poolVid = poolVid;
                // The queue is pre-sized to the capacity. SetFrame never lets it grow beyond that:
                // frames returned while the pool is full are not kept.
                this.pool = new Queue<RTPFrame>(this.capacity);
            }

            /// <summary>
            /// Поместить фрейм в пулл
            /// </summary>
            public void SetFrame(RTPFrame frame)
            {
                int pool_count = 0;

                try
                {
                    // The frame's packets are dropped before the pool decides whether to keep it,
                    // so a reused frame starts empty.
                    frame.ClearPacketQueue();

                    bool isAddedToPool = false;

                    lock (this.pool)
                    {
                        pool_count = this.pool.Count;

                        // The capacity check and the enqueue happen under one lock, so two
                        // concurrent returns cannot push the pool past capacity. A frame that does
                        // not fit is no longer referenced by the pool.
                        if (pool_count < this.capacity)
                        {
                            this.pool.Enqueue(frame);
                            isAddedToPool = true;
                        }
                    }

                    if (!isAddedToPool)
                    {
                        // Excess is counted once per RTP timestamp, so returning frames that carry
                        // the same timestamp as the last counted one adds nothing. Example: with a
                        // full pool, frames with timestamps 900, 900 and 1800 raise
                        // capacityExcessTotal from 0 to 2.
                        if (lastCapacityExceedingTimestamp != frame.Timestamp)
                        {
                            capacityExcessTotal++;
                            lastCapacityExceedingTimestamp = frame.Timestamp;
                        }
                    }
                    else if(capacityExcessTotal > 0)
                    {
                          // Pending excess is logged only when a frame fits again, or on Dispose.
                          // A burst of overflows therefore yields one warning that carries its
                          // count, not one warning per frame.
                          LogCapacityExceeding();
                    }
                }
                catch (ThreadAbortException)
                {

                }
                catch (Exception e)
                {
                    // Other failures are wrapped together with the pool size read under the lock.
                    // pool_count is still 0 if the failure happened before that point, for example
                    // in ClearPacketQueue.
                    throw new SetFrame2PoolException(this.conString, pool_count, e);
                }
            }

            /// <summary>
            /// Получить фрейм из пула
            /// </summary>
            public RTPFrame GetFrame()
            {
                RTPFrame frame = null;
                lock (pool)
                {
                    // Returns null when the pool is empty. The audio path then creates a new
                    // frame; the video path either creates one or clears queues first.
                    if (pool.Count > 0)
                        frame = pool.Dequeue();
                }

                return frame;
            }

            /// <summary>Записать сообщение о количестве превышений лимита в лог</summary>
            private void LogCapacityExceeding()
            {
                // The pool lock makes reading the count and resetting it to zero one step. The
                // warning includes the count, pool name, capacity and the camera's ip and port.
                lock (pool)
                {
                    if (capacityExcessTotal > 0)
                    {
                        if (log.IsWarnEnabled)
                        {
                            log.Warn(string.Format(LogMessages.Log_PoolCapacityExceeding, this.capacityExcessTotal,
                                                                                          this.poolVid,
                                                                                          this.capacity, conString.ip, conString.port));
                        }
                        capacityExcessTotal = 0;
                    }
                }
            }

            public void Dispose()
            {
                // Logs any pending excess before emptying the queue. The frames in it are only
                // removed from the queue, not disposed.
                this.LogCapacityExceeding();

                lock (pool)
                {
                    pool.Clear();
                }
            }
        }

        #region События очистка очередей кадров

        /// <summary>
        /// Backing delegate for QueueCleared. ClearQueues invokes it with the video frame it
        /// dropped.
        /// </summary>
        private RTPStream.QueueClearedHandler queueCleared;

        /// <summary>
        /// Событие, генерируемое при очистке очередей кадров
        /// </summary>
        public event RTPStream.QueueClearedHandler QueueCleared
        {
            // The Synchronized attribute makes add and remove lock on this instance, so concurrent
            // subscriptions do not lose updates to the delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding keeps each handler subscribed at most once, so
                // subscribing the same handler twice does not make ClearQueues call it twice.
                this.queueCleared -= value;
                this.queueCleared += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.queueCleared -= value;
            }
        }
        #endregion

        #region События для работы с GetParameter

        /// <summary>
        /// Событие перед отправкой GET_PARAMETER запроса
        /// </summary>
        public event GetParameterSendDelegate GetParameterSend;

        /// <summary>
        /// Событие после получения GET_PARAMETER ответа
        /// </summary>
        public event GetParameterReceiveDelegate GetParameterReceive;
        #endregion

        #region События при добавлении пакетов или фреймов

        /// <summary>
        /// Событие, генерируемое при добавлении пакета или фрейма
        /// </summary>
        public event RtpFrameReceiveDelegate RtpFrameReceive;
        #endregion

        /// <summary>Последнее возникшее исключение</summary>
        private Exception lastException;

        /// <summary>Строка соединения</summary>
        private ConString conString;

        /// <summary>RTSP сессия с камерой</summary>
        private RTSPSession rtspSession;

        /// <summary>Последний аудиофрейм, в который добавляются пакеты</summary>
        private RTPFrame lastAudioFrame;

        /// <summary>Последний видеофрейм, в который добавляются пакеты</summary>
        private RTPFrame lastVideoFrame;

        /// <summary>Локальный конечная точка RTSP сессии</summary>
        public IPEndPoint RtspSessionLocalEndPoint
        {
            get
            {
                if (this.rtspSession == null) return null;
                else return this.rtspSession.LocalEndPoint;
            }
        }

        /// <summary>Номер RTSP порта, на котором устанавливается соединение с камерой</summary>
        private int rtspPort = 554;

        /// <summary>Имя конферецнии, которое указывается в названии URI</summary>
        private string endAddress = "";

        /// <summary>IP-адрес локального интерфейса компьютера, по которому подключена камера</summary>
        private string clientIP = "";

        /// <summary>Очередь последних полученный, но ещё не заполненных видеофреймов</summary>
        private SortedDictionary<uint, RTPFrame> videoQueue = new SortedDictionary<uint, RTPFrame>(Comparer<uint>.Create((x, y) => ((int)(x - y)).CompareTo(0)));

        /// <summary>Очередь последних полученный, но ещё не заполненных аудиофреймов</summary>
        private SortedDictionary<uint, RTPFrame> audioQueue = new SortedDictionary<uint, RTPFrame>();
        /// <summary>Для преобразования видео таймштампа в секунды</summary>
        private Dictionary<uint, VideoSource.RatioTimeStampStatistic> ssrcRatio = new Dictionary<uint, VideoSource.RatioTimeStampStatistic>();
        /// <summary>
        /// Holds the last RTCP sender report per SSRC as a pair of NTP seconds and RTP timestamp.
        /// The next report for the same SSRC is compared with it to get the milliseconds-per-tick
        /// ratio kept in ssrcRatio.
        /// </summary>
        private Dictionary<uint, TimePair> oldTimePairs = new Dictionary<uint, TimePair>();

        /// <summary>Объекта для обеспечения потокобезопасности</summary>
        private Object lockObject = new Object();

        /// <summary>Очередь, в которой содержатся полностью заполненные видеофреймы</summary>
        private Queue<RTPFrame> completeVideoQueue = new Queue<RTPFrame>();

        /// <summary>Очередь, в которой содержатся полностью заполненные аудиофреймы</summary>
        private Queue<RTPFrame> completeAudioQueue = new Queue<RTPFrame>();

        /// <summary>Пул, в который входят объекты видеофреймов</summary>
        private FramePool videoPool;

        /// <summary>Ё-мкость видеопула</summary>
        private int videoPoolCapacity = 50;

        /// <summary>Пул, в который входят объекты аудиофреймов</summary>
        private FramePool audioPool;

        /// <summary>Ё-мкость аудиопула</summary>
        private int audioPoolCapacity = 100;

        /// <summary>Максмальное количество фреймов в очереди фреймов videoQueue</summary>
        private int videoPoolMaxFrameCount = 100;

        /// <summary>Тип упакетовки пакетов в потоке</summary>
        private int packetizationMode = -1;

        /// <summary>Метод транспортного протокола: TCP или UDP</summary>
        private NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.UDP;

        /// <summary>Количество обработанных фреймов, для которых приняты все пакеты</summary>
        private int completeFrameCount;

        /// <summary>Количество обработанных фреймов, для которых не приняты некоторые пакеты</summary>
        private int lostVideoFrameCount;

        /// <summary>Тип видеопотока в текущей сессии</summary>
        private StreamFormat sessionVideoFormat;

        /// <summary>Тип видеоданных, который определися в видеопотоке первым из полных фреймов</summary>
        private int videoPayloadType = -1;

        /// <summary>Тип аудиопотока в текущей сессии</summary>
        private StreamFormat sessionAudioFormat;

        /// <summary>Режим аудиопотока в текущей сессии</summary>
        private string sessionAudioMode = "";

        /// <summary>Тип аудиоданных в потоке</summary>
        private int audioPayloadType = -1;

        /// <summary>Битрейт аудиопотока</summary>
        private int audioBitrate;

        /// <summary>Специфические параметры формата аудиопотока</summary>
        private object audioFormatSpecificParameters;

        /// <summary>Семафор для выброса сигнала о готовности принятого аудиофрейма</summary>
        private SemaphoreSlim audioIncomeSemaphore;

        /// <summary>Поток RTP-пакетов для видеоканала</summary>
        private RTPSession rtpVideoSession;

        /// <summary>Поток RTP-пакетов для аудиоканала</summary>
        private RTPSession rtpAudioSession;

        /// <summary>Заголовок JPEG последнего заполненного видеофрейма формата MJPEG</summary>
        private byte[] jpeg_header;

        /// <summary>Содержимое параметра sps_content для формата H264</summary>
        private byte[] sps_nal_unit_content;

        /// <summary>Содержимое параметра pps_content для формата H264</summary>
        private byte[] pps_nal_unit_content;

        /// <summary>Содержимое параметра sprop-vps для формата H265</summary>
        public byte[] Sprop_Vps_Content { get; private set; }

        /// <summary>Содержимое параметра sprop_sps для формата H265</summary>
        public byte[] Sprop_Sps_Content { get; private set; }

        /// <summary>Содержимое параметра sprop_pps для формата H265</summary>
        public byte[] Sprop_Pps_Content { get; private set; }

        /// <summary>Содержимое параметра pps для формата H264</summary>
        public byte[] Pps_Nal_Unit_Content
        {
            get
            {
                // Read from the live session on each access, unlike the copies taken into private
                // fields when the session is opened. Returns null once Dispose has released the
                // session.
                if (this.rtspSession == null) return null;
                else return this.rtspSession.Pps_Nal_Unit_Content;
            }
        }

        /// <summary>Содержимое параметра sps для формата H264</summary>
        public byte[] Sps_Nal_Unit_Content
        {
            get
            {
                if (this.rtspSession == null) return null;
                else return this.rtspSession.Sps_Nal_Unit_Content;
            }
        }

        /// <summary>Параметр sprop_max_don_diff в описании формата H265 в видеопотоке</summary>
        private int sprop_max_don_diff;

        /// <summary>Передача сообщений RTCP клиента разрешена</summary>
        private bool rtcpSendEnabled = false;

        /// <summary>Интервал передачи сообщений RTCP клиента</summary>
        private int rtcpSendInterval;

        /// <summary>Передача сообщений RTCP</summary>
        public bool RTCPSendEnabled
        {
            // Read only by Start when it builds UDP receivers, so a change takes effect only if
            // made before Start creates the sessions.
            get
            {
                return this.rtcpSendEnabled;
            }
            set
            {
                this.rtcpSendEnabled = value;
            }
        }

        /// <summary>Вычислять время видеокадра по Timestamp</summary>
        public bool CalculateVideoFrameTimeByTimestamp { get; set; }

        /// <summary>Интервал передачи сообщений RTCP</summary>
        public int RTCPSendInterval
        {
            // Passed by value to each RtpReceiver that Start creates, so changing it afterwards
            // does not reach receivers that already exist.
            get
            {
                return this.rtcpSendInterval;
            }
            set
            {
                this.rtcpSendInterval = value;
            }
        }

        /// <summary>Тип видеопотока в текущей сессии</summary>
        public StreamFormat VideoFormat
        {
            get
            {
                return this.sessionVideoFormat;
            }
        }

        /// <summary>Тип видеоданных в потоке</summary>
        public int VideoPayloadType
        {
            get
            {
                // -1 until the opened session reports a payload type. In TCP mode every incoming
                // packet's payload type is compared with this value to route it.
                return this.videoPayloadType;
            }
        }

        /// <summary>Дополнительные данные видеокодека</summary>
        public byte[] VideoCodecExtraData
        {
            get
            {
                // Codec extra data is fetched from the session on each read; null before the
                // session exists or after Dispose.
                if (this.rtspSession == null) return null;
                else return this.rtspSession.VideoCodecExtraData;
            }
        }

        /// <summary>Тип аудиопотока в текущей сессии</summary>
        public StreamFormat AudioFormat
        {
            get
            {
                return this.sessionAudioFormat;
            }
        }

        /// <summary>Тип аудиоданных в потоке</summary>
        public int AudioPayloadType
        {
            get
            {
                return this.audioPayloadType;
            }
        }

        /// <summary>Битрейт аудиопотока</summary>
        public int AudioBitrate
        {
            get
            {
                // Cached lazily: the first read that finds a non-zero bitrate on the session keeps
                // it, and later reads no longer consult the session. While the session reports 0,
                // every read asks again.
                if (this.audioBitrate == 0 && this.rtspSession != null)
                    this.audioBitrate = this.rtspSession.AudioBitrate;
                return this.audioBitrate;
            }
        }

        /// <summary>Частота дискретизации аудиопотока</summary>
        public int AudioSamplesPerSec
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.AudioSamplesPerSec;
            }
        }

        /// <summary>Количество каналов аудиопотока</summary>
        public int AudioChannels
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.AudioChannels;
            }
        }

        /// <summary>Дополнительные данные аудиокодека</summary>
        public byte[] AudioCodecExtraData
        {
            get
            {
                if (this.rtspSession == null) return null;
                else return this.rtspSession.AudioCodecExtraData;
            }
        }

        /// <summary>Специфические параметры формата аудиопотока</summary>
        public object AudioFormatSpecificParameters
        {
            get
            {
                // Same lazy caching as AudioBitrate: a null result is re-requested on each read,
                // and the first non-null value is kept. G726 and AMR frame creation read these
                // properties.
                if (this.audioFormatSpecificParameters == null && this.rtspSession != null)
                    this.audioFormatSpecificParameters = this.rtspSession.AudioFormatSpecificParameters;
                return this.audioFormatSpecificParameters;
            }
        }

        /// <summary>Частота кадров видеопотока</summary>
        public int VideoFrameRate
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.VideoFrameRate;
            }
        }

        /// <summary>Битрейт видеопотока</summary>
        public int VideoBitrate
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.VideoBitrate;
            }
        }

        /// <summary>Количество заполненных видеофреймов в очереди</summary>
        public int VideoFrameQueueLength
        {
            get
            {
                // Counts finished video frames waiting for GetNextVideoFrame, read without taking
                // the queue lock.
                return this.completeVideoQueue.Count;
            }
        }

        /// <summary>Количество аудиофреймов в очереди</summary>
        public int AudioFrameQueueLength
        {
            get
            {
                // Counts audio frames still being assembled in audioQueue, not the finished frames
                // in completeAudioQueue.
                return this.audioQueue.Count;
            }
        }

        /// <summary>Порт видеопотока</summary>
        public int VideoPort
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.VideoPort;
            }
        }

        /// <summary>Порт аудиопотока</summary>
        public int AudioPort
        {
            get
            {
                if (this.rtspSession == null) return 0;
                else return this.rtspSession.AudioPort;
            }
        }

        /// <summary>Разрешение видеопотока</summary>
        public VideoResolution Resolution
        {
            get
            {
                // Resolution, ports, frame rate and bitrate all come from the live session, and
                // return null or 0 when there is no session.
                if (this.rtspSession == null) return null;
                else return this.rtspSession.Resolution;
            }
        }


        /// <summary>Создать объект</summary>
        /// <param name="connParameters">Строка соединения</param>
        /// <param name="rtspPort">Номер порта, на котором будет производится передача RTSP сообщений камере</param>
        /// <param name="endAddress">Путь к медиапотоку</param>
        /// <param name="transportProtocolType">Метод транспортного протокола: TCP или UDP</param>
        /// <param name="audioIncomeSemaphore">Семафор для выброса сигнала о готовности принятого аудиофрейма</param>
        public RTSPStream(ConString connParameters, int rtspPort, string endAddress, NET_PROTOCOL_TYPE transportProtocolType, SemaphoreSlim audioIncomeSemaphore = null)
        {
            try
            {
                // The per-instance flag starts from the static default, so changing the default
                // affects only streams created afterwards.
                this.CalculateVideoFrameTimeByTimestamp = RTSPStream.CalculateVideoFrameTimeByTimestampDefault;

                this.conString = connParameters;

                this.rtspPort       = rtspPort;
                this.endAddress     = endAddress;
                this.transportProtocolType = transportProtocolType;
                this.audioIncomeSemaphore = audioIncomeSemaphore;

                // Pool capacities are 50 video frames and 100 audio frames. Frames returned beyond
                // those counts are not kept for reuse.
                this.videoPool = new FramePool(connParameters, videoPoolCapacity, "video");
                this.audioPool = new FramePool(connParameters, audioPoolCapacity, "audio");

                // The token comes from the source created with the field.
                // MoveVideoFrameToCompleteQueue checks it so that it stops moving frames once
                // Dispose has cancelled it.
                this.disposeCancelToken = disposeTokenSource.Token;

                this.OpenRtspSession();
            }
            catch (Exception)
            {
                // On any failure the partly built object releases whatever it already holds, and
                // the exception is then rethrown. Dispose checks each member for null, so it copes
                // with a session that was never created.
                this.Dispose();
                throw;
            }
        }

        #region методы для работы с RTSP сессией

        /// <summary>
        /// Открыть сессию трансляции по rtsp-протоколу
        /// </summary>
        private void OpenRtspSession()
        {
            // clientIP selects the local interface. The GET_PARAMETER settings and event
            // forwarding are attached before Open is called, and the setters further down forward
            // later changes to the live session.
            this.rtspSession = new RTSPSession(this.clientIP, this.conString, this.rtspPort, this.endAddress, this.transportProtocolType);
            this.rtspSession.GetParameterSendData = this.getParameterSendData;
            this.rtspSession.GetParameterSendInterval = this.getParameterSendInterval;
            this.rtspSession.GetParameterSend += rtspSession_GetParameterSend;
            this.rtspSession.GetParameterReceive += rtspSession_GetParameterReceive;

            this.rtspSession.Open();

            // After Open, the negotiated formats, payload types and parameter sets are copied into
            // fields. The packet handlers and frame factories read these fields without going back
            // to the session.
            this.packetizationMode = this.rtspSession.PacketizationMode;
            this.sessionVideoFormat = this.rtspSession.VideoFormat;
            this.sps_nal_unit_content = this.rtspSession.Sps_Nal_Unit_Content;       //получаем из SDP на основании конфигурационных данных от камеры
            this.pps_nal_unit_content = this.rtspSession.Pps_Nal_Unit_Content;       //получаем из SDP на основании конфигурационных данных от камеры
            this.videoPayloadType = this.rtspSession.VideoPayloadType;
            this.audioPayloadType = this.rtspSession.AudioPayloadType;
            this.sprop_max_don_diff = this.rtspSession.Sprop_Max_Don_Diff;
            this.Sprop_Vps_Content = this.rtspSession.Sprop_Vps_Content;
            this.Sprop_Sps_Content = this.rtspSession.Sprop_Sps_Content;
            this.Sprop_Pps_Content = this.rtspSession.Sprop_Pps_Content;

            this.sessionAudioFormat = this.rtspSession.AudioFormat;
            this.sessionAudioMode = this.rtspSession.AudioMode;

            // MJPEG lowers the limit on buffered video frames from 100 to 10.
            // GetVideoFrameFromPool then starts clearing queues once more than 8 frames are held.
            if (this.sessionVideoFormat == StreamFormat.MJPEG)
            {
                this.videoPoolMaxFrameCount = 10;
            }
        }

        /// <summary>
        /// Старт потока
        /// </summary>
        /// <param name="playClockBegin">Время с которого необходимо проиграть</param>
        /// <param name="playClockEnd">Время окончания проигрывания</param>
        public void Start(string playClockBegin = "", string playClockEnd = "", decimal playScale = 0)
        {
            try
            {
                // Maps each payload type to its clock rate for the RTP sessions. Only positive
                // payload types with a positive clock rate are entered. Equal video and audio
                // payload types make Add throw, and the catch below reports that as a
                // session-opening failure.
                Dictionary<int, int> payload2Clock = new Dictionary<int, int>();
                if (this.VideoPayloadType > 0 && this.rtspSession.VideoClockRate > 0)
                    payload2Clock.Add(this.VideoPayloadType, this.rtspSession.VideoClockRate);
                if (this.AudioPayloadType > 0 && this.rtspSession.AudioClockRate > 0)
                    payload2Clock.Add(this.AudioPayloadType, this.rtspSession.AudioClockRate);
                
                if (this.transportProtocolType == NET_PROTOCOL_TYPE.UDP)
                {
                    // Over UDP, video gets its own RTP session on the first client port and the
                    // first server port from the session's lists. It is created only if it does
                    // not exist yet and both lists are non-empty, so calling Start again keeps an
                    // existing session.
                    if (this.rtpVideoSession == null && this.rtspSession.VideoClientPorts.Count > 0 && this.rtspSession.VideoServerPorts.Count > 0)
                    {
                        IPEndPoint serverVideoRtcpEndPoint = null;
                        IPEndPoint clientVideoRtcpEndPoint = null;
                        this.rtpVideoSession = new RTPSession(payload2Clock);
                        this.rtpVideoSession.NewRTPPacketHandlers += this.rtpVideoSession_NewRTPPacketHandler;
                        this.rtpVideoSession.NewRTCPPacketHandlers += this.rtpSession_NewRTCPPacketHandlers;

                        // RTCP endpoints are built only when RTCP sending is enabled and the
                        // second port of a pair exists; the client endpoint also requires the
                        // server endpoint. Otherwise null endpoints are passed to the receiver.
                        if (this.rtcpSendEnabled)
                        {
                            if (this.rtspSession.VideoServerPorts.Count > 1)
                                serverVideoRtcpEndPoint = new IPEndPoint(IPAddress.Parse(this.conString.ip), this.rtspSession.VideoServerPorts[1]);

                            if (serverVideoRtcpEndPoint != null && this.rtspSession.VideoClientPorts.Count > 1)
                                clientVideoRtcpEndPoint = new IPEndPoint(this.clientIP !="" ? IPAddress.Parse(this.clientIP) : IPAddress.Any, this.rtspSession.VideoClientPorts[1]);
                        }

                        // An empty clientIP binds to IPAddress.Any. The remote side uses the ip
                        // from the connection string, which IPAddress.Parse accepts only as a
                        // literal address, not a host name.
                        this.rtpVideoSession.AddReceiver(new RtpReceiver(new IPEndPoint(this.clientIP != "" ? IPAddress.Parse(this.clientIP) : IPAddress.Any, this.rtspSession.VideoClientPorts[0]),
                                                                         new IPEndPoint(IPAddress.Parse(this.conString.ip), this.rtspSession.VideoServerPorts[0]),
                                                                         clientVideoRtcpEndPoint,
                                                                         serverVideoRtcpEndPoint,
                                                                         this.rtcpSendInterval));
                        if (rtpVideoSession != null)
                        {
                            rtpVideoSession.Start();
                        }
                    }

                    // Audio follows the same rules as video with its own port lists and handler. A
                    // stream without audio ports gets no audio session.
                    if (this.rtpAudioSession == null && this.rtspSession.AudioClientPorts.Count > 0 && this.rtspSession.AudioServerPorts.Count > 0)
                    {
                        IPEndPoint serverAudioRtcpEndPoint = null;
                        IPEndPoint clientAudioRtcpEndPoint = null;

                        if (this.rtcpSendEnabled)
                        {
                            if (this.rtspSession.AudioServerPorts.Count > 1) 
                                serverAudioRtcpEndPoint = new IPEndPoint(IPAddress.Parse(this.conString.ip), this.rtspSession.AudioServerPorts[1]);

                            if (serverAudioRtcpEndPoint != null && this.rtspSession.AudioClientPorts.Count > 1) 
                                clientAudioRtcpEndPoint = new IPEndPoint(this.clientIP != "" ? IPAddress.Parse(this.clientIP) : IPAddress.Any, this.rtspSession.AudioClientPorts[1]);
                        }
                        
                        this.rtpAudioSession = new RTPSession(payload2Clock);
                        this.rtpAudioSession.NewRTPPacketHandlers += this.rtpAudioSession_NewRTPPacketHandler;
                        this.rtpAudioSession.NewRTCPPacketHandlers += this.rtpSession_NewRTCPPacketHandlers;
                        this.rtpAudioSession.AddReceiver(new RtpReceiver(new IPEndPoint(this.clientIP != "" ? IPAddress.Parse(this.clientIP) : IPAddress.Any, this.rtspSession.AudioClientPorts[0]),
                                                                         new IPEndPoint(IPAddress.Parse(this.conString.ip), this.rtspSession.AudioServerPorts[0]),
                                                                         clientAudioRtcpEndPoint,
                                                                         serverAudioRtcpEndPoint,
                                                                         this.rtcpSendInterval));
                        if (this.rtpAudioSession != null)
                        {
                            this.rtpAudioSession.Start();
                        }
                    }
                }
                else if (this.transportProtocolType == NET_PROTOCOL_TYPE.TCP)
                {
                    // Over TCP a single RTP session reads the RTSP socket itself. Its handler,
                    // rtpSession_NewRTPPacketHandler, sends each packet to the video or audio path
                    // by payload type, and rtpAudioSession stays null.
                    if (this.rtpVideoSession == null)
                    {
                        this.rtpVideoSession = new RTPSession(payload2Clock);
                        this.rtpVideoSession.NewRTPPacketHandlers += this.rtpSession_NewRTPPacketHandler;
                        this.rtpVideoSession.NewRTCPPacketHandlers += this.rtpSession_NewRTCPPacketHandlers;
                        this.rtpVideoSession.AddReceiver(new RtpReceiver(this.rtspSession.RtspSocket, this.rtcpSendInterval));
                        this.rtpVideoSession.Start();
                    }
                }
                // PLAY is sent after the receivers have been started. Start then blocks the caller
                // for one second before it returns.
                this.rtspSession.Play(playClockBegin, playClockEnd, playScale, false);
                Thread.Sleep(1000);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // A session-opening exception is stored and rethrown as it is. Any other failure
                // is wrapped with ip:port, stored in lastException and then thrown.
                if ((e is RTSPSessionOpeningException))
                {
                    this.lastException = e;
                    throw e;
                }

                this.lastException = new RTSPSessionOpeningException(this.conString.ip + ":" + this.rtspPort.ToString(), e);
                throw this.lastException;
            }
        }

        /// <summary>
        /// Only sender reports are used. For each SSRC the first report is stored; each later one
        /// yields ratio = 1000 × NTP seconds elapsed / RTP ticks elapsed, which is milliseconds per
        /// RTP tick. Example: two reports 1 s apart whose RTP timestamps differ by 90000 give 1000
        /// / 90000 ≈ 0.0111 ms per tick.
        /// </summary>
        private bool rtpSession_NewRTCPPacketHandlers(RTCPCompoundPacket compoundPacket)
        {
            foreach (RTCPPacket packet in compoundPacket.Packets)
            {
                if(packet.PacketType == RTCPType.SR)
                {
                    RTCPPacketSR sr = (RTCPPacketSR)packet;
                    // lockObject guards ssrcRatio and oldTimePairs, which the packet handlers also
                    // read when stamping completed frames.
                    lock (lockObject)
                    {
                        // The 32-bit NTP fraction is divided by uint.MaxValue to get a fraction of
                        // a second, which is added to the whole seconds. For example, a fraction
                        // of 2147483647 adds about 0.5 s.
                        double ntpSecond = sr.NtpTimestampIntegerPart + (double)sr.NtpTimestampFractionPart / uint.MaxValue;
                        if (oldTimePairs.ContainsKey(sr.SSRC))
                        {
                            try
                            {
                                float ratio = (float)(1000 * (ntpSecond - this.oldTimePairs[sr.SSRC].NtpSecond)) / (sr.RTPTimestamp - this.oldTimePairs[sr.SSRC].RTPTimestamp);
                                if (ssrcRatio.ContainsKey(sr.SSRC))
                                {
                                    ssrcRatio[sr.SSRC].UpdateRatioTimeStamp(ratio);
                                }
                                else
                                {
                                    // The first ratio for an SSRC creates its statistic, and later
                                    // ratios are fed to the existing one. Completed frames receive
                                    // the statistic's CorrectRatioTimeStamp.
                                    VideoSource.RatioTimeStampStatistic ratioTimeStampStatistic = new RatioTimeStampStatistic(0.0001f, 3);
                                    ratioTimeStampStatistic.UpdateRatioTimeStamp(ratio);
                                    ssrcRatio.Add(sr.SSRC, ratioTimeStampStatistic);
                                }
                            }
                            catch { }

                            // Any exception while computing or storing the ratio is swallowed. The
                            // pair is still moved forward to this report, so the next report
                            // measures from here.
                            this.oldTimePairs[sr.SSRC].NtpSecond = ntpSecond;
                            this.oldTimePairs[sr.SSRC].RTPTimestamp = sr.RTPTimestamp;
                        }
                        else
                        {
                            this.oldTimePairs.Add(sr.SSRC, new TimePair(ntpSecond, sr.RTPTimestamp));
                        }
                    }
                }
            }
            // Every compound packet is reported as handled, whatever it contained.
            return true;
        }

        /// <summary>Запуск рассылки RTSP_PLAY (например, после PAUSE)</summary>
        public void Play(string playClockBegin = "", string playClockEnd = "", decimal playScale = 0)
        {
            // Sends PLAY with an optional range and scale. Does nothing when there is no session,
            // for example after Dispose.
            if(this.rtspSession != null)
            {
                this.rtspSession.Play(playClockBegin, playClockEnd, playScale, false);
            }
        }

        /// <summary>Приостановка рассылки RTSP_PAUSE (возобновление с помощью RTSP_PLAY)</summary>
        public void Pause()
        {
            if(this.rtspSession != null)
            {
                this.rtspSession.Pause();
            }
        }

        /// <summary>Возобновление рассылки после RTSP_PAUSE, аналогично RTPS_PLAY</summary>
        public void Resume()
        {
            if(this.rtspSession != null)
            {
                // Sends the same request as Play with an empty range and zero scale; it differs
                // only in passing true as the last argument.
                this.rtspSession.Play("", "", 0, true);
            }
        }
        #endregion

        #region методы для работы с видеопакетами, собирающимися в видеофреймы
        /// <summary>
        /// Метод вызывается после получения видеопакета RTP-сессией и отвечает за добавление пакета в последний видеофрейм (lastVideoStreamElement)
        /// </summary>
        /// <param name="packet">видеопакет</param>
        /// <returns></returns>
        private bool rtpVideoSession_NewRTPPacketHandler(RTPPacket packet)
        {
            // The time is taken once on entry, so statistics and frame timing use the same moment
            // for this packet.
            DateTime currentTime = DateTime.Now;
            try
            {
                // A null packet is ignored and reported as handled.
                if (packet == null)
                {
                    return true;
                }

                // Packets are grouped into frames by RTP timestamp: a known timestamp adds the
                // packet to the frame being assembled, and an unknown one opens a new frame. Late
                // packets of older frames still find their frame while it remains in videoQueue.
                RTPFrame videoFrame = null;

                //найти соответствующий видеофрейм по Timestamp
                if (this.videoQueue.ContainsKey(packet.Timestamp))
                {
                    // Statistic is copied into a local first. A concurrent
                    // StopStatisticAccumulation sets it to null, and the copy keeps the check and
                    // the call from dereferencing null.
                    StreamStatistic statistic = this.Statistic;
                    if (this.isStatisticAccumulation && statistic != null)
                    {
                        // регистрация полученного пакета
                        statistic.RegisterVideoPacketArrival(currentTime);
                    }

                    videoFrame = this.videoQueue[packet.Timestamp];
                    videoFrame.AddPacket(packet);

                    // A completed frame receives its SSRC's current milliseconds-per-tick ratio,
                    // once RTCP sender reports have produced one. MoveVideoFrameToCompleteQueue
                    // may then move this frame and older ones ahead of it.
                    if (videoFrame.IsComplete)
                    {
                        lock (lockObject)
                        {
                            if (ssrcRatio.ContainsKey(packet.SSRC))
                                videoFrame.RatioTimestamp = ssrcRatio[packet.SSRC].CorrectRatioTimeStamp;
                        }
                        MoveVideoFrameToCompleteQueue();
                        // Once a packet completes it, lastVideoFrame is forgotten, so the next new
                        // timestamp neither moves nor flags it again.
                        if (this.lastVideoFrame == videoFrame) this.lastVideoFrame = null;
                    }
                }
                //если не найден, добавить предыдущий полностью заполненный и создать новый, в который и добавить полученный видеопакет
                else
                {
                    StreamStatistic statistic = this.Statistic;
                    if (this.isStatisticAccumulation && statistic != null)
                    {
                        // регистрация полученного видеофрейма
                        statistic.RegisterVideoFrameArrival(registerTime: currentTime, sequenceNumber: packet.SequenceNumber);

                        // регистрация полученного пакета является отдельной операцией по отношению к регистрации видеофрейма, было бы
                        // неверно проигнорировать ситуацию, когда поток состоит из принятых видеофреймов, в состав которых не попали
                        // видеопакеты, но видеопакетов в этом случае будет в итоге зарегистрировано 0 из-за запрета одновременной
                        // регистрации ранее не принятого видеопакета в режиме регистрации видеофрейма
                        statistic.SetVideoPacketLastArrivalTime(currentTime);
                    }

                    // A new timestamp closes the previous open frame. If that frame is complete,
                    // queued frames are moved on; if not, IsComplete is set to false on it
                    // explicitly.
                    if (this.lastVideoFrame != null && this.lastVideoFrame.IsComplete)
                    {
                        MoveVideoFrameToCompleteQueue();
                    }
                    else if (lastVideoFrame != null)
                    {
                        lastVideoFrame.IsComplete = false;
                    }

                    // A null frame means none could be obtained: creation failed, or queues were
                    // cleared without freeing a frame. The packet is then dropped and the handler
                    // returns false.
                    this.lastVideoFrame = GetVideoFrameFromPool();
                    if (this.lastVideoFrame == null) return false; //при задвоении видеоданных могут не успеть обработать видеопакет от первого

                    this.lastVideoFrame.AddPacket(packet);

                    //lastVideoFrameTime - время прихода первого видеопакета видеофрейма
                    if(this.rtspSession.VideoClockRate > 0 && this.CalculateVideoFrameTimeByTimestamp)
                    {
                        // Frame times come from the RTP timestamp only when that option is on and
                        // a clock rate is known. The first frame's base is InitVideoFrameTime if
                        // it is set, otherwise the current time.
                        if(this.lastVideoFrameTime == DateTime.MinValue)
                        {
                            if(this.InitVideoFrameTime != DateTime.MinValue)
                                this.lastVideoFrameTime = this.InitVideoFrameTime;
                            else
                                this.lastVideoFrameTime = DateTime.Now;
                        }

                        // The tick difference is unsigned, so a timestamp wrap still counts
                        // forward. Ticks become milliseconds by whole-number division by clock
                        // rate / 1000: at 90000 Hz, a difference of 3600 ticks gives 3600 / 90 =
                        // 40 ms after the previous frame time.
                        uint curVideoTimestamp = packet.Timestamp - this.lastVideoTimestamp;
                        DateTime newFrameTime = this.lastVideoFrameTime.AddMilliseconds((long)curVideoTimestamp / (this.rtspSession.VideoClockRate / 1000));
                        // A step of more than one minute from the previous frame time is treated
                        // as a discontinuity, and the previous tick difference is reused so the
                        // time advances by one ordinary step. lastVideoTimestampDifferent starts
                        // at 0, so a first frame whose step exceeds a minute gets exactly the base
                        // time.
                        if (Math.Abs((newFrameTime - this.lastVideoFrameTime).TotalMinutes) > 1)
                        {
                            curVideoTimestamp = this.lastVideoTimestampDifferent;
                            newFrameTime = this.lastVideoFrameTime.AddMilliseconds((long)this.lastVideoTimestampDifferent / (this.rtspSession.VideoClockRate / 1000));
                        }

                        this.lastVideoTimestampDifferent = curVideoTimestamp;
                        this.lastVideoFrame.FrameTime = newFrameTime;

                        // The new frame time and raw timestamp become the base for the next frame,
                        // even after a discontinuity. Later frames therefore continue from the
                        // substituted time.
                        this.lastVideoFrameTime = this.lastVideoFrame.FrameTime;
                        this.lastVideoTimestamp = packet.Timestamp;
                    }

                    // The new frame is registered under its timestamp only at this point. A
                    // single-packet frame that is already complete is moved straight away.
                    this.videoQueue[packet.Timestamp] = this.lastVideoFrame;

                    if (this.lastVideoFrame.IsComplete) MoveVideoFrameToCompleteQueue();
                }

                if (log.IsDebugEnabled)
                {
                    if(videoFrame == null) log.Debug(String.Format(LogMessages.Log_VideoFrameEnqueue, packet.Timestamp, packet.SequenceNumber, packet.DataSize, packet.Marker ? " marker" : "", this.completeVideoQueue.Count));
                    else log.Debug(String.Format(LogMessages.Log_VideoFrameSupplemented, packet.Timestamp, packet.SequenceNumber, packet.DataSize, packet.Marker ? " marker" : "", this.completeVideoQueue.Count));
                }

                return true;
            }
            catch
            {
                // Any exception drops this packet and reports false to the RTP session. Queue
                // changes made before the failure are kept.
                return false;
            }
        }

        /// <summary>Перемещение видеофреймов из очереди ещё не заполненных фреймов в очередь заполненных</summary>
        private void MoveVideoFrameToCompleteQueue()
        {
            // Keeps pulling frames from InternalGetCompleteVideoFrame until it returns null, so
            // one call can move several frames. That includes incomplete older frames forced out
            // by a later complete one. The loop stops early once Dispose has cancelled the token.
            RTPFrame videoFrame = this.InternalGetCompleteVideoFrame();
            while (videoFrame != null && disposeCancelToken.IsCancellationRequested == false)
            {
                // Read before queuing, since a consumer may dequeue and free the frame at once.
                uint timestamp = videoFrame.Timestamp;
                int payloadSize = (int)videoFrame.TotalPayloadSize;
                bool isLocked = false;
                try
                {
                    // The ref flag tells finally whether the lock was actually taken, so
                    // Monitor.Exit runs only after a successful Enter.
                    Monitor.Enter(completeVideoQueue, ref isLocked);
                    //добавить в очередь заполненных видеофреймов
                    completeVideoQueue.Enqueue(videoFrame);
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(completeVideoQueue);
                    }
                }
                // The event is raised outside the queue lock, using the values read before the
                // frame was enqueued.
                this.OnRtpFrameReceive(FrameType.Video, timestamp, payloadSize);

                videoFrame = this.InternalGetCompleteVideoFrame();
            }
        }

        /// <summary>
        /// Получить видеофрейм, в который будут добавляться полученные пакеты
        /// </summary>
        private RTPFrame GetVideoFrameFromPool()
        {
            RTPFrame frame = null;

            try
            {
                // Only an empty pool leads to a decision here. If the frames held in
                // completeVideoQueue and videoQueue together exceed videoPoolMaxFrameCount minus 2
                // (99 or more with the default of 100), ClearQueues drops the oldest complete
                // frame and no new frame is allocated. Otherwise a new frame of the session's
                // video format is created.
                if (this.videoPool.Count == 0) //если в пуле не осталось фреймов, то создать новый
                {
                    if (this.completeVideoQueue.Count + this.videoQueue.Keys.Count > this.videoPoolMaxFrameCount - 2)//в случае переполнения
                    {
                        //можно очищать только очереди, но не пулы фреймов, чтобы в них не образовались дыры незаполненных фреймов
                        this.ClearQueues();
                    }
                    else
                    {
                        switch (this.sessionVideoFormat)
                        {
                            case StreamFormat.H264:
                                // H264 and H265 have dedicated frame classes, and H265 frames also
                                // take sprop_max_don_diff from the session. Formats without a
                                // dedicated class fall back to the base RTPFrame.
                                frame = new RTPFrame_H264(this.conString);
                                break;
                            case StreamFormat.H265:
                                frame = new RTPFrame_H265(this.conString, this.sprop_max_don_diff);
                                break;
                            case StreamFormat.MJPEG:
                                // A new MJPEG frame starts with the JPEG header kept from the last
                                // completed MJPEG frame.
                                frame = new RTPFrame_JPEG(this.conString);
                                (frame as RTPFrame_JPEG).Jpeg_Header = this.jpeg_header;
                                break;
                            default: frame = new RTPFrame(this.conString); break;
                        }

                        return frame;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is published and turned into null, which the packet handler treats as
                // a dropped packet.
                ExceptionManager.Publish(new GetVideoFrameFromPoolException(this.conString, e));
                return null;
            }

            //извлечь фрейм из пула
            frame = this.videoPool.GetFrame();

            // After ClearQueues the dropped frame is back in the pool and is taken here; if
            // nothing could be dropped, GetFrame returns null. A reused MJPEG frame gets the
            // current JPEG header just as a new one does.
            if (frame != null && this.sessionVideoFormat == StreamFormat.MJPEG)
            {
                (frame as RTPFrame_JPEG).Jpeg_Header = this.jpeg_header;
            }

            return frame;
        }

        /// <summary>
        /// Получить видеофрейм из очереди заполненных видеофреймов
        /// </summary>
        /// <returns>видеофрейм</returns>
        public RTPFrame GetNextVideoFrame()
        {
            // Returns null when no complete frame is waiting. Passing the returned frame to
            // FreeRTPVideoFrame puts it back into the video pool for reuse.
            RTPFrame videoFrame = null;

            bool isLocked = false;
            try
            {
                Monitor.Enter(completeVideoQueue, ref isLocked);

                if (completeVideoQueue.Count > 0)
                    videoFrame = completeVideoQueue.Dequeue();
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(completeVideoQueue);
                }
            }

            if(log.IsDebugEnabled && videoFrame != null)
            {
                log.Debug(String.Format(LogMessages.Log_VideoFrameDequeue, videoFrame.Timestamp, this.completeVideoQueue.Count));
            }

            return videoFrame;
        }

        /// <summary>
        /// Получить видеофрейм из очереди ещё не заполненных фреймов. В методе происходит удаление из очереди ещё не заполненных и пустых видеофреймов, порядковые номера которых
        /// меньше или равны появившемуся порядкового номера последнего пакета нового видеофрейма (или равны появившемуся timestamp нового видеофрейма) с маркером
        /// </summary>
        /// <returns>видеофрейм</returns>
        private RTPFrame InternalGetCompleteVideoFrame()
        {
            // videoQueue orders timestamps by the sign of their 32-bit difference, so the order
            // survives a wrap: 0x00000005 minus 0xFFFFFFF0 is 21 as an int, which places 5 after
            // 0xFFFFFFF0. The oldest frame is returned if it is complete. An incomplete oldest
            // frame is returned only when some newer frame is complete, with a
            // MarkerMissingException attached and lostVideoFrameCount raised; otherwise nothing is
            // returned.
            RTPFrame result = null;
            RTPFrame current;
            List<UInt32> enumeratedFrames = new List<uint>();
            // Example: timestamps 100 (incomplete), 200 (incomplete) and 300 (complete) are
            // drained by successive calls as 100 with a marker error, then 200 with a marker
            // error, then 300, then null.
            bool isMarkerMissing = false;

            // выбирается первый заполненный фрейм из очереди, т. к. пакеты и фреймы пришли в произвольном порядке и неполные фреймы не оказались потеряны, они дозаполнятся в порядке 
            // прихода последующих пакетов и фреймов
            foreach (UInt32 key in videoQueue.Keys)
            {
                current = videoQueue[key];

                // An entry whose frame timestamp no longer matches its key is skipped during the
                // scan and removed after it. The warning names the device ip, channel, key and
                // frame timestamp.
                if (current.Timestamp != key)                                    //проверка на предмет перепутанных фреймов - расхождение ключа и таймштампа, ошибка в маркере или в таймштампе
                {
                    if (log.IsWarnEnabled)
                        log.Warn(String.Format(LogMessages.Log_DeviceVideoframesQueueTimestampViolation, conString.ip, conString.channel, key, current.Timestamp));
                    enumeratedFrames.Add(key);                                   //будут удалены из очереди videoQueue
                    continue;
                }
                else
                if (result == null && current.IsComplete)
                {
                    result = current;
                    this.completeFrameCount++;
                    // completeFrameCount counts frames returned complete. The JPEG header of each
                    // completed MJPEG frame is kept, and GetVideoFrameFromPool copies it into new
                    // and reused frames.
                    if (result is RTPFrame_JPEG)
                    {
                        this.jpeg_header = (result as RTPFrame_JPEG).Jpeg_Header;
                    }
                    break;//если фрейм полный, то можно не смотреть дальше
                }
                else
                {  
                    if (result == null)
                        result = current;
                    else if (current.IsComplete)
                    {
                        isMarkerMissing = true;
                        this.lostVideoFrameCount++;
                        lock (result.FrameError)
                        {
                            result.FrameError.Add(new MarkerMissingException(conString, result.Timestamp, result.SSRC));
                        }
                        break;//если фрейм полный, то можно не смотреть дальше
                    }
                }
            }

            // An incomplete oldest frame with no complete successor stays in videoQueue to receive
            // further packets. Only a returned frame is removed, by its own timestamp.
            if (result != null && !result.IsComplete && isMarkerMissing == false)
            {
                result = null;
            }
            else if (result != null)
            {
                lock (videoQueue)
                {
                    videoQueue.Remove(result.Timestamp);                         //удалить текущий из очереди
                }
            }

            //удаление ложных фреймов
            if (enumeratedFrames.Count > 0)
            {
                lock (videoQueue)
                {
                    foreach (UInt32 timestamp in enumeratedFrames)
                    {
                        videoQueue.Remove(timestamp);                            //удалить фрейм в котором пакеты перепутаны
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Освобождение видеофрейма
        /// </summary>
        /// <param name="frame">видеофрейм</param>
        public void FreeRTPVideoFrame(RTPFrame frame)
        {
            // Returns a consumed frame to the video pool, which empties its packets and does not
            // keep it if the pool is full. Failures are published with the frame's timestamp, or
            // -999 for a null frame, and are not thrown to the caller.
            try
            {
                this.videoPool.SetFrame(frame);
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new FreeRTPVideoFrameException(this.conString, (frame != null ? (Int32)frame.Timestamp : -999), e));
            }
        }
        #endregion

        #region методы для работы с аудиопакетами, собирающимися в аудиофреймы

        /// <summary>
        /// Метод вызывается после получения аудиопакета RTP-сессией и прибавляет аудиопакет к аудиофрейму
        /// </summary>
        /// <param name="packet">аудиопакет</param>
        /// <returns></returns>
        private bool rtpAudioSession_NewRTPPacketHandler(RTPPacket packet)
        {
            // Audio frames close differently from video frames. A frame moves on when a packet
            // completes it, or when a packet with a new timestamp arrives while a previous frame
            // is still open, whatever that frame's state.
            DateTime currentTime = DateTime.Now;
            try
            {
                if (packet == null)
                {
                    return true;
                }

                StreamStatistic statistic = this.Statistic;
                if (this.isStatisticAccumulation && statistic != null)
                {
                    // регистрация полученного пакета
                    statistic.RegisterAudioPacketArrival(currentTime);
                }

                if(log.IsDebugEnabled)
                {
                    log.Debug(String.Format(LogMessages.Log_AudioPacketEnqueue, packet.Timestamp, packet.SequenceNumber, this.completeAudioQueue.Count));
                }

                RTPFrame audioFrame = null;

                // audioQueue is locked for each lookup and update because
                // MoveAudioFrameToCompleteQueue removes entries from it.
                bool isLocked = false;
                try
                {
                    //проверка, есть ли аудиофрейм в audioQueue
                    Monitor.Enter(this.audioQueue, ref isLocked);

                    if (this.audioQueue.ContainsKey(packet.Timestamp))
                    {
                        audioFrame = this.audioQueue[packet.Timestamp];
                    }
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(this.audioQueue);
                    }
                }

                // A packet for a frame already in audioQueue is added to it, and the frame is
                // moved only if that packet completes it. Its frame arrival is registered with the
                // packet's own time.
                if (audioFrame != null)
                {
                    audioFrame.AddPacket(packet);

                    if (audioFrame.IsComplete)
                    {
                        lock (lockObject)
                        {
                            if (ssrcRatio.ContainsKey(packet.SSRC))
                                audioFrame.RatioTimestamp = ssrcRatio[packet.SSRC].CorrectRatioTimeStamp;
                        }
                        this.MoveAudioFrameToCompleteQueue(audioFrame);
                        if(this.isStatisticAccumulation && statistic != null)
                        {
                            statistic.RegisterAudioFrameArrival(currentTime);
                        }
                    }

                    if (this.lastAudioFrame != null && this.lastAudioFrame.Timestamp == packet.Timestamp)
                    {
                        this.lastAudioFrame = null;
                    }

                    return true;
                }
                else if(this.lastAudioFrame != null)
                {

                    // A new timestamp while a frame is still open moves that frame to the complete
                    // queue, even if it never reported complete. Its arrival is registered with
                    // the last audio packet time.
                    lock (lockObject)
                    {
                        if (ssrcRatio.ContainsKey(packet.SSRC))
                            lastAudioFrame.RatioTimestamp = ssrcRatio[packet.SSRC].CorrectRatioTimeStamp;
                    }
                    MoveAudioFrameToCompleteQueue(lastAudioFrame);
                    if (this.isStatisticAccumulation && statistic != null)
                    {
                        statistic.RegisterAudioFrameArrival(null);
                    }
                    this.lastAudioFrame = null;
                }

                // A pooled or newly created frame becomes the open frame, is registered under the
                // packet's timestamp and receives the packet. NewFrameBlankException from creating
                // it is rethrown to the RTP session; any other failure returns false.
                this.lastAudioFrame = this.GetAudioFrameFromPool();

                isLocked = false;
                try
                {
                    Monitor.Enter(this.audioQueue, ref isLocked);

                    this.audioQueue[packet.Timestamp] = this.lastAudioFrame;
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(this.audioQueue);
                    }
                }

                this.lastAudioFrame.AddPacket(packet);

            }
            catch (NewFrameBlankException)
            {
                throw;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enqueues the frame, raises RtpFrameReceive and releases the semaphore once per frame, so
        /// its count follows the frames ready for GetCompleteAudioFrame. Only after that is the
        /// frame dropped from audioQueue.
        /// </summary>
        private void MoveAudioFrameToCompleteQueue(RTPFrame frame)
        {
            // Read before queuing, since a consumer may dequeue and recycle the frame at once.
            uint timestamp = frame.Timestamp;
            int payloadSize = (int)frame.TotalPayloadSize;
            bool isLocked = false;
            try
            {
                Monitor.Enter(this.completeAudioQueue, ref isLocked);

                this.completeAudioQueue.Enqueue(frame);
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(this.completeAudioQueue);
                }
            }
            this.OnRtpFrameReceive(FrameType.Audio, timestamp, payloadSize);
            if(this.audioIncomeSemaphore != null)
            {
                this.audioIncomeSemaphore.Release();
            }
            isLocked = false;
            try
            {
                Monitor.Enter(this.audioQueue, ref isLocked);

                // The removal uses the timestamp read before enqueuing, so the right key is
                // removed even if a consumer has already recycled the frame.
                this.audioQueue.Remove(timestamp);
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(this.audioQueue);
                }
            }

            if(log.IsDebugEnabled)
            {
                log.Debug(String.Format(LogMessages.Log_AudioFrameDequeue, timestamp, this.completeAudioQueue.Count));
            }
        }

        /// <summary>
        /// Получить аудиофрейм, в который будут добавляться полученные
        /// аудиопакеты
        /// </summary>
        private RTPFrame GetAudioFrameFromPool()
        {
            // A pooled frame is reused as it is, and only an empty pool leads to creating one for
            // the session's audio format. G726 frames take the bitrate, and AMR frames the format
            // parameters, through the lazily cached properties.
            RTPFrame audioFrame = this.audioPool.GetFrame();

            if (audioFrame == null)
            {
                try
                {
                    switch (this.sessionAudioFormat)
                    {
                        case StreamFormat.AAC:
                            {
                                audioFrame = new RTPFrame_AAC(this.conString, this.sessionAudioMode);
                                break;
                            }
                        case StreamFormat.G726:
                            {
                                audioFrame = new RTPFrame_G726(this.conString, AudioBitrate, true);
                                break;
                            }
                        case StreamFormat.AMR:
                            {
                                audioFrame = new RTPFrame_AMR(this.conString, this.AudioFormatSpecificParameters);
                                break;
                            }
                        default: audioFrame = new RTPFrame(this.conString); break;
                    }
                }
                catch (ThreadAbortException)
                {

                }
                catch (Exception e)
                {
                    // Creation failures become NewFrameBlankException, which the audio packet
                    // handler rethrows instead of returning false.
                    throw new NewFrameBlankException(this.conString, this.sessionAudioFormat, e);
                }
            }

            return audioFrame;
        }

        /// <summary>
        /// Получить аудиофрейм из очереди заполненных аудиофреймов
        /// </summary>
        /// <param name="content">Содержимое фрейма без rtp-хидера</param>
        /// <param name="frameTime">Время последнего пакета в фрейме</param>
        /// <param name="timestamp">Таймштамп первого пакета фрейма</param>
        /// <param name="ratioTimestamp">Коэффициент преобразования из видео таймштампа в секунды</param>
        /// <returns></returns>
        public int GetCompleteAudioFrame(ref byte[] content, out DateTime frameTime, out uint timestamp, out float? ratioTimestamp)
        {
            // The outputs start at empty values, and the method returns 0 when no frame is
            // waiting.
            frameTime = DateTime.MinValue;
            int contentSize = 0;
            timestamp = 0;
            ratioTimestamp = null;

            RTPFrame audioFrame = null;

            bool isLocked = false;

            try
            {
                Monitor.Enter(completeAudioQueue, ref isLocked);

                if (completeAudioQueue.Count > 0)
                {
                    audioFrame = completeAudioQueue.Dequeue();
                }
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(completeAudioQueue);
                }
            }

            if (audioFrame != null)
            {
                // GetFrameContent fills the caller's buffer and returns the byte count; the buffer
                // is passed by ref, so it may be replaced. Time, timestamp and ratio are filled in
                // only for a non-empty frame, but the frame goes back to the pool in both cases.
                contentSize = audioFrame.GetFrameContent(ref content);
                if(contentSize != 0)
                {
                    frameTime = audioFrame.LastPacketTime;
                    timestamp = audioFrame.Timestamp;
                    ratioTimestamp = audioFrame.RatioTimestamp;
                }

                try
                {
                    // The frame is recycled straight away, so its bytes must already be in content
                    // by this point; the pool clears its packets.
                    this.audioPool.SetFrame(audioFrame);
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new SetCompleteAudioFrame2PoolException(this.conString, (Int32)audioFrame.Timestamp, e));
                }
            }

            return contentSize;
        }
        #endregion

        #region методы для работы с RTP-сессией
        /// <summary>
        /// Метод, вызываемый после получения пакета. Пакет может принадлежать 
        /// как видеопотоку, так и аудиопотоку.
        /// </summary>
        /// <param name="packet">полученный пакет</param>
        private bool rtpSession_NewRTPPacketHandler(RTPPacket packet)
        {
            // Used only with the TCP transport, where one RTP session carries both media. The
            // video payload type is checked first, so if both types were equal, every packet would
            // take the video path.
            if (packet.PayloadType == this.videoPayloadType)
            {
                return rtpVideoSession_NewRTPPacketHandler(packet);
            }

            if (packet.PayloadType == this.audioPayloadType)
            {
                return rtpAudioSession_NewRTPPacketHandler(packet);
            }

            //пакет не распознан
            if (!(lastException is UnrecognizedPacketException))
            {
                // An unknown payload type is published once. While lastException stays an
                // UnrecognizedPacketException, further unknown packets are dropped without
                // publishing, and each one is reported as not handled.
                this.lastException = new UnrecognizedPacketException(this.conString.ip, (Int32)this.conString.channel, packet.PayloadType);
                ExceptionManager.Publish(this.lastException);
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Освободить ресурсы и очистить очереди фреймов
        /// </summary>
        private void ClearQueues()
        {
            // Called when the video pool is empty and too many frames are buffered. It drops the
            // oldest complete video frame into the video pool and raises QueueCleared with it. It
            // then drops complete audio frames whose FillTime is not later than that frame's,
            // returning each to the audio pool. Nothing is dropped if no complete video frame is
            // waiting, and videoQueue and audioQueue are left alone.
            int clearedVideoFramesCount = 0;
            int clearedAudioFramesCount = 0;
            RTPFrame frameForRemove = null;

            bool isLocked = false;

            try
            {
                Monitor.Enter(completeVideoQueue, ref isLocked);

                if (completeVideoQueue.Count > 0)
                {
                    //извлекаем фрейм, чтобы его проигнорировать
                    frameForRemove = completeVideoQueue.Dequeue();
                }
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(completeVideoQueue);
                }
            }

            if (frameForRemove != null)
            {
                clearedVideoFramesCount++;

                try
                {
                    this.videoPool.SetFrame(frameForRemove);
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new SetFrame2PoolByQueueClearException(conString, (Int32)frameForRemove.Timestamp, "video", e));
                }

                // The event fires after the frame has already been returned to the video pool.
                this.OnQueueCleared(frameForRemove);

                //возвращаем аудиофреймы в пул, у которых время добавления первого пакета меньше времени 
                //добавления первого пакета в видеофрейм
                RTPFrame audioFrame = null;

                while (true)
                {
                    isLocked = false;
                    try
                    {
                        Monitor.Enter(completeAudioQueue, ref isLocked);

                        if (completeAudioQueue.Count == 0)
                            break;
                        // Audio frames are compared with the dropped video frame by FillTime:
                        // those filled at or before it are dropped, and the first later one stops
                        // the loop. Example: audio frames filled at 10, 20 and 30 ms against a
                        // video frame filled at 25 ms drop the first two.
                        if (completeAudioQueue.Peek().FillTime > frameForRemove.FillTime)
                            break;
                        audioFrame = completeAudioQueue.Dequeue();
                        clearedAudioFramesCount++;
                    }
                    finally
                    {
                        if (isLocked)
                        {
                            Monitor.Exit(completeAudioQueue);
                        }
                    }

                    try
                    {
                        this.audioPool.SetFrame(audioFrame);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new SetFrame2PoolByQueueClearException(conString, (Int32)frameForRemove.Timestamp, "audio", e));
                    }

                    if(this.audioIncomeSemaphore != null)
                    {
                        // Each discarded audio frame takes one count from the semaphore without
                        // blocking, keeping the count in step with completeAudioQueue.
                        if(this.audioIncomeSemaphore.CurrentCount > 0)
                        {
                            // убрать признак готовности фрейма только при очистке очередей фреймов
                            this.audioIncomeSemaphore.Wait(0);
                        }
                    }
                }

                if (log.IsDebugEnabled)
                {
                    log.Debug(String.Format(LogMessages.Log_ClearFrameQueues, this.conString.ip, this.conString.channel,
                                                                              this.completeVideoQueue.Count, clearedVideoFramesCount,
                                                                              this.completeAudioQueue.Count, clearedAudioFramesCount));
                }
            }
        }

        /// <summary>
        /// Вызов обработчиков события очистки очередей кадров
        /// </summary>
        /// <param name="frameForRemove">Удаляемый фрейм</param>
        private void OnQueueCleared(RTPFrame frameForRemove)
        {
            if (this.queueCleared != null)
            {
                this.queueCleared(frameForRemove);
            }
        }

        /// <summary>
        /// Очистка очередей фреймов и пулов
        /// </summary>
        private void ClearQueuesAndPools()
        {
            // Used by Dispose. Both complete queues are emptied under their locks, and each pool
            // is disposed (logging any pending excess) and set to null, with disposal errors
            // swallowed. videoQueue and audioQueue are not cleared here.
            bool isLocked = false;
            try
            {
                Monitor.Enter(completeVideoQueue, ref isLocked);

                this.completeVideoQueue.Clear();
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(completeVideoQueue);
                }
            }

            isLocked = false;
            try
            {
                Monitor.Enter(completeAudioQueue, ref isLocked);

                this.completeAudioQueue.Clear();
            }
            finally
            {
                if (isLocked)
                {
                    Monitor.Exit(completeAudioQueue);
                }
            }

            if (this.videoPool != null)
            {
                try
                {
                    this.videoPool.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.videoPool = null;
                }
            }

            if (this.audioPool != null)
            {
                try
                {
                    this.audioPool.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.audioPool = null;
                }
            }
        }

        #region Статистика потока
        /// <summary>Переменная для отслеживания состояний</summary>
        public StreamStatistic Statistic { get; private set; }
        public void StartStatisticAccumulation()
        {
            // Creates a statistic only if none exists. Stopping and starting again therefore
            // begins with a fresh object, while starting twice keeps the values already collected.
            if (this.Statistic == null) this.Statistic = new StreamStatistic();
            this.isStatisticAccumulation = true;
        }
        public void StopStatisticAccumulation()
        {
            // The flag is cleared before the object is dropped. The handlers check both the flag
            // and their local copy, so they stop registering in either order.
            this.isStatisticAccumulation = false;
            this.Statistic = null;
        }

        /// <summary>Признак регистрации данных в Statistic</summary>
        private volatile bool isStatisticAccumulation = false;

        #endregion


        /// <summary>Ловля сообщений GET_PARAMETER запроса</summary>
        void rtspSession_GetParameterSend(object sender, GetParameterSendEventArgs args)
        {
            // The delegate is copied to a local before the null check, so a concurrent unsubscribe
            // cannot leave it null between check and call. The session's sender object is passed
            // on unchanged.
            GetParameterSendDelegate getParameterDelegate = this.GetParameterSend;
            if (getParameterDelegate != null)
            {
                getParameterDelegate(sender, args);
            }
        }

        /// <summary>Ловля сообщений GET_PARAMETER ответа</summary>
        void rtspSession_GetParameterReceive(object sender, GetParameterReceiveEventArgs args)
        {
            GetParameterReceiveDelegate getParameterDelegate = this.GetParameterReceive;
            if (getParameterDelegate != null)
            {
                getParameterDelegate(sender, args);
            }
        }

        /// <summary>Вызов обработчиков события добавления фрейма</summary>
        /// <param name="frameType">Тип фрейма</param>
        /// <param name="timestamp">Timestamp of the frame, read before it was queued</param>
        /// <param name="payloadSize">Payload size of the frame, read before it was queued</param>
        private void OnRtpFrameReceive(FrameType frameType, uint timestamp, int payloadSize)
        {
            // Handler exceptions are published and swallowed, so a throwing subscriber does not
            // interrupt frame queuing.
            RtpFrameReceiveDelegate rtpFrameReceiveDelegate = this.RtpFrameReceive;
            if (rtpFrameReceiveDelegate != null)
            {
                try
                {
                    rtpFrameReceiveDelegate(this, new RtpFrameReceiveEventArgs(frameType, timestamp, payloadSize));
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new OnRtpFrameReceiveEventException(this.conString, e));
                }
            }
        }

        /// <summary>Интервал времени(в мс) между GET_PARAMETER-сообщениями</summary>
        protected int getParameterSendInterval;

        /// <summary>Интервал времени(в мс) между GET_PARAMETER-сообщениями</summary>
        public int GetParameterSendInterval
        {
            get 
            {
                return this.getParameterSendInterval; 
            }
            set
            {
                // The value is stored, and also pushed to the live session if one exists.
                // OpenRtspSession copies the stored value into each session it creates.
                this.getParameterSendInterval = value;
                if(this.rtspSession != null)
                this.rtspSession.GetParameterSendInterval = this.getParameterSendInterval;
            }
        }

        protected string getParameterSendData = "";

        /// <summary>Данные, передаваемые с сообщением GET_PARAMETER</summary>
        public string GetParameterSendData
        {
            get
            {
                return this.getParameterSendData;
            }
            set
            {
                this.getParameterSendData = value;
                if(this.rtspSession != null)
                this.rtspSession.GetParameterSendData = this.getParameterSendData;
            }
        }

        /// <summary>Время генерирования первого видеофрейма/выборка начинается от config к config при переподключениях </summary>
        public DateTime InitVideoFrameTime { get; set; }
        /// <summary>
        /// Starts at 0xFFFFFFFF, so the first frame's tick difference in the video handler is its
        /// timestamp plus one, modulo 2^32. Example: a first timestamp of 0 gives a difference of 1
        /// tick, which is 0 ms at 90000 Hz.
        /// </summary>
        private uint lastVideoTimestamp = 0xFFFFFFFF;
        /// <summary>
        /// Tick difference of the previous frame, reused when a frame's computed time jumps by more
        /// than a minute; 0 until the first frame.
        /// </summary>
        private uint lastVideoTimestampDifferent = 0;

        /// <summary>Время генерирования последнего пристланого видеофрейма</summary>
        private DateTime lastVideoFrameTime = DateTime.MinValue;

        /// <summary>
        /// Created with the object, then cancelled at the start of Dispose and disposed and nulled
        /// at its end. The null checks there let Dispose run more than once.
        /// </summary>
        private CancellationTokenSource disposeTokenSource = new CancellationTokenSource();

        private CancellationToken disposeCancelToken;
        #region Реализация IDisposable

        /// <summary>Освобождение ресурсов</summary>
        public void Dispose()
        {
            // Order: cancel the frame-moving loop, detach and dispose the RTP sessions, then the
            // RTSP session, then clear queues and pools, and finally dispose the token source.
            // Each session disposal swallows its own errors and nulls its field, so a second call
            // finds nothing left to release.
            if (this.disposeTokenSource != null)
            {
                // Cancelling first makes a running MoveVideoFrameToCompleteQueue loop stop queuing
                // frames while the sessions are torn down.
                this.disposeTokenSource.Cancel();
            }

            if (this.rtpVideoSession != null)
            {
                try
                {
                    // The video session's packet handler depends on the transport chosen in Start,
                    // so the matching one is removed.
                    if (this.transportProtocolType == NET_PROTOCOL_TYPE.UDP)
                    {
                        this.rtpVideoSession.NewRTPPacketHandlers -= rtpVideoSession_NewRTPPacketHandler;
                    }
                    else
                    {
                        this.rtpVideoSession.NewRTPPacketHandlers -= rtpSession_NewRTPPacketHandler;
                    }
                    this.rtpVideoSession.NewRTCPPacketHandlers -= rtpSession_NewRTCPPacketHandlers;
                    this.rtpVideoSession.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.rtpVideoSession = null;
                }
            }

            // An audio RTP session exists only with the UDP transport; over TCP this block is
            // skipped.
            if (this.rtpAudioSession != null)
            {
                try
                {
                    this.rtpAudioSession.NewRTPPacketHandlers -= rtpAudioSession_NewRTPPacketHandler;
                    this.rtpAudioSession.NewRTCPPacketHandlers -= rtpSession_NewRTCPPacketHandlers;
                    this.rtpAudioSession.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.rtpAudioSession = null;
                }
            }

            if (this.rtspSession != null)
            {
                try
                {
                    this.rtspSession.GetParameterSend -= rtspSession_GetParameterSend;
                    this.rtspSession.GetParameterReceive -= rtspSession_GetParameterReceive;
                    this.rtspSession.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.rtspSession = null;
                }
            }

            this.ClearQueuesAndPools();

            if(this.disposeTokenSource != null)
            {
                try
                {
                    this.disposeTokenSource.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.disposeTokenSource = null;
                }
            }
        }
        #endregion
    }
}
