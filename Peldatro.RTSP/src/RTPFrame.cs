using System;
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Базовый класс фрейма потока
    /// </summary>
    public class RTPFrame
    {
        /// <summary>
        /// Параметры подключения
        /// </summary>
        protected VideoSource.ConString connParams;
        /// <summary>
        /// Время создания
        /// </summary>
        protected DateTime creationTime = DateTime.Now;
        /// <summary>
        /// Объект синхронизации времени обработки пакетов
        /// </summary>
        protected static object timeLock = new object();
        /// <summary>
        /// Время последней фиксации времени заполнения пакета
        /// </summary>
        protected static DateTime lastSetPacketTime = DateTime.MinValue;
        /// <summary>
        /// Очередь пакетов
        /// </summary>
        protected SortedDictionary<uint, RTPPacket> packetQueue = new SortedDictionary<uint, RTPPacket>();
        /// <summary>
        /// Время первого пакета фрейма
        /// </summary>
        protected DateTime fillTime = DateTime.MinValue;
        /// <summary>
        /// Важные ошибки фрейма
        /// </summary>
        protected List<Exception> frameError = new List<Exception>();
        /// <summary>
        /// Количество отправленной полезной нагрузки
        /// </summary>
        protected uint pushedBytes = 0;
        /// <summary>
        /// Таймстамп кадра
        /// </summary>
        protected uint timestamp;
        /// <summary>
        /// Время последнего RTP пакета
        /// </summary>
        protected DateTime lastPacketTime = DateTime.MinValue;
        /// <summary>
        /// Равен true, если есть недостающие в потоке пакеты
        /// </summary>
        protected bool isLost = false;
        /// <summary>
        /// Дополнительное время маркера
        /// </summary>
        private byte[] headerExtension;

        /// <summary>
        /// Инициализация экземпляра фрейма потока видео
        /// </summary>
        /// <param name="connParams">Параметры подключения</param>
        public RTPFrame(VideoSource.ConString connParams)
        {
            // Sequence bounds start inverted (biggest 0, lowest max) so the first packet added
            // sets both of them.
            this.connParams = connParams;
            this.BiggestSequenceNumber = 0;
            this.LowestSequenceNumber = uint.MaxValue;
            this.FrameTime = DateTime.MinValue;
        }

        /// <summary>
        /// Время первого пакета фрейма
        /// </summary>
        public DateTime FillTime
        {
            get => fillTime;
            set => fillTime = value;
        }

        /// <summary>
        /// Наибольший SequenceNumber в потоке
        /// </summary>
        public uint BiggestSequenceNumber { get; protected set; }

        /// <summary>
        /// Наименьший SequenceNumber в потоке
        /// </summary>
        public uint LowestSequenceNumber { get; protected set; }

        /// <summary>
        /// Равен true, если фрейм готов к передаче
        /// </summary>
        public virtual bool IsComplete { get; set; }

        /// <summary>
        /// Количество пакетов в фрейме
        /// </summary>
        public virtual uint PacketCount
        {
            get
            {
                return (uint)packetQueue.Count;
            }
        }
        /// <summary>
        /// Таймстамп кадра
        /// </summary>
        public virtual uint Timestamp => timestamp;

        /// <summary>
        /// Соотношение таймстампов кадров в потоке для контроля прореживания
        /// </summary>
        public float? RatioTimestamp { get; internal set; }

        /// <summary>
        /// Количество отправленой полезной нагрузки
        /// </summary>
        public virtual uint TotalPayloadSize => pushedBytes;

        /// <summary>
        /// Равен true, если есть недостающие в потоке пакеты
        /// </summary>
        public bool IsLost => isLost;

        /// <summary>
        /// Важные ошибки фрейма
        /// </summary>
        public List<Exception> FrameError => frameError;

        /// <summary>
        /// Время последнего RTP пакета
        /// </summary>
        public DateTime LastPacketTime => lastPacketTime;

        /// <summary>
        /// Длина дополнительноо исходящее время маркера
        /// </summary>
        public int HeaderExtensionLength
        {
            get
            {
                // Both branches return the cached length; it stays -1 until HeaderExtension has
                // been read since the last packet was added.
                if (headerExtensionLength == -1 && HeaderExtension != null)
                    return headerExtensionLength;
                else
                    return headerExtensionLength;
            }
        }

        /// <summary>
        /// Исходящее время маркера
        /// </summary>
        public byte[] HeaderExtension
        {
            get
            {
                // -1 marks the cache as stale; the extension bytes of every packet are joined
                // again in sequence order.
                lock (packetQueue)
                {
                    if (headerExtensionLength == -1)
                    {
                        headerExtensionLength = 0;
                        headerExtension = null;
                        foreach (RTPPacket packet in packetQueue.Values)
                        {
                            if (packet.HeaderExtensionLength > 0)
                            {
                                if (headerExtension == null)
                                    headerExtension = new byte[headerExtensionLength + packet.HeaderExtension.Length];
                                else if (headerExtension.Length < headerExtensionLength + packet.HeaderExtension.Length)
                                    Array.Resize(ref headerExtension, headerExtensionLength + packet.HeaderExtension.Length);
                                // Copies the declared length but advances by the array length, so the
                                // two must agree for the pieces to stay contiguous.
                                Array.Copy(packet.HeaderExtension, 0, headerExtension, headerExtensionLength, packet.HeaderExtensionLength);
                                headerExtensionLength += packet.HeaderExtension.Length;
                            }
                        }
                        if (headerExtensionLength == 0)
                            headerExtension = null;
                    }
                }
                return headerExtension;
            }
        }

        /// <summary>
        /// Битрейт
        /// </summary>
        public int Bitrate { get; protected set; }

        /// <summary>
        /// Дата и время фрейма
        /// </summary>
        public DateTime FrameTime { get; set; }

        /// <summary>
        /// Длина дополнительноо исходящее время маркера
        /// </summary>
        private int headerExtensionLength = -1;

        /// <summary>
        /// Добавить пакет в очередь
        /// </summary>
        /// <param name="packet">Пакет</param>
        public virtual void AddPacket(RTPPacket packet)
        {
            #region Queue

            // The packet queue itself is the lock object; GetFrameContent and ClearPacketQueue
            // take the same lock.
            lock (packetQueue)
            {
                if (packetQueue.Count == 0)
                {
                    // Fill time is stamped only by the first packet of a frame.
                    fillTime = DateTime.Now;
                }

                AddPacketToQueue(packet);
            }

            #endregion

            // The frame counts as complete whenever the latest packet carries the marker bit,
            // whatever order the packets came in.
            IsComplete = packet.Marker;

            // The lock is static, shared by all frames, so packet times stay strictly increasing
            // across every stream in the process.
            lock (timeLock)
            {
                lastPacketTime = DateTime.Now;
                if (lastSetPacketTime >= lastPacketTime)
                {
                    // When the clock has not moved past the last stamp, one tick is added so that
                    // no two packets share a time.
                    lastSetPacketTime = lastSetPacketTime.AddTicks(1);
                    lastPacketTime = lastSetPacketTime;
                }
                else
                {
                    lastSetPacketTime = lastPacketTime;
                }
            }

            // Invalidates the joined header extension so the next read rebuilds it with the new
            // packet.
            headerExtensionLength = -1;
        }

        /// <summary>
        /// Очистить очередь пакетов
        /// </summary>
        public virtual void ClearPacketQueue()
        {
            lock (packetQueue)
            {
                packetQueue.Clear();
                pushedBytes = 0;
            }

            // These fields are reset outside the queue lock, so a concurrent AddPacket may see a
            // partly reset frame.
            lastPacketTime = DateTime.MinValue;
            isLost = false;
            frameError.Clear();
            headerExtensionLength = -1;
            IsComplete = false;
            BiggestSequenceNumber = 0;
            LowestSequenceNumber = UInt32.MaxValue;
            FrameTime = DateTime.MinValue;
        }

        /// <summary>
        /// Добавление пакета в очередь
        /// </summary>
        /// <param name="packet">Пакет</param>
        protected void AddPacketToQueue(RTPPacket packet)
        {
            if (packetQueue.Count == 0)
            {
                // The frame timestamp is taken from whichever packet arrives first, not from the
                // lowest sequence number.
                timestamp = packet.Timestamp;
            }

            if (LowestSequenceNumber > packet.SequenceNumber)
            {
                LowestSequenceNumber = packet.SequenceNumber;
            }

            if (BiggestSequenceNumber < packet.SequenceNumber)
            {
                BiggestSequenceNumber = packet.SequenceNumber;
            }

            var key = packet.SequenceNumber;
            // A number more than 1024 below the biggest one is taken as a 16-bit wrap; e.g. with
            // biggest 65535 a packet numbered 0 is stored under key 65536, so order is kept.
            if (packet.SequenceNumber < BiggestSequenceNumber && BiggestSequenceNumber - packet.SequenceNumber > 1024) // sequence number overflow.
            {
                key = packet.SequenceNumber + 65536u;
                if (key > BiggestSequenceNumber)
                    BiggestSequenceNumber = key;
            }

            // A duplicate sequence number replaces the earlier packet and its size in
            // pushedBytes.
            if (packetQueue.TryGetValue(key, out RTPPacket previous))
                pushedBytes -= previous.DataSize;
            packetQueue[key] = packet;
            pushedBytes += packet.DataSize;
        }

        /// <summary>
        /// Получить содержимое фрейма
        /// </summary>
        /// <param name="content">Буфер содержимого</param>
        /// <returns>Размер содержимого в буфере</returns>
        public virtual int GetFrameContent(ref byte[] content)
        {
            int length = 0;

            try
            {
                lock (packetQueue)
                {
                    if (Check())
                    {
                        // The caller's buffer is reused when it is big enough; the result is valid
                        // only up to the returned length.
                        if (content == null || content.Length < pushedBytes)
                            content = new byte[pushedBytes];

                        foreach (var item in packetQueue.Values)
                        {
                            Buffer.BlockCopy(item.Data, 0, content, length, (int)item.DataSize);

                            length += (int)item.DataSize;
                            pushedBytes -= item.DataSize;
                            // Packet data is released as it is copied, so the content can be read
                            // only once per fill.
                            item.Data = null;
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                this.frameError.Add(new DepacketizationException(connParams, timestamp, ex));
            }
            finally
            {
                lock (packetQueue)
                {
                    // The queue is always emptied, even after a failed check or a copy error, so
                    // the packets of a failed frame are discarded.
                    packetQueue.Clear();
                }
            }

            if (frameError.Count > 0)
            {
                isLost = true;
                // Any error recorded on the frame, including earlier ones, makes the result 0 and
                // marks the frame lost.
                length = 0;
            }

            return length;
        }

        /// <summary>
        /// Проверка содержимого фрейма
        /// </summary>
        /// <returns>Равен true, если проверка пройдена</returns>
        protected virtual bool Check()
        {
            // An empty frame is recorded as an error as well as failing the check.
            if (packetQueue.Count == 0 || pushedBytes == 0)
            {
                frameError.Add(new RTPFrameContentMissingException(connParams, timestamp));
                return false;
            }

            bool success = true;

            uint seq = UInt32.MaxValue;
            foreach (RTPPacket item in packetQueue.Values)
            {
                // Packets with sequence number 0 skip the gap test, but still become the reference
                // for the next one.
                if (seq != UInt32.MaxValue && item.SequenceNumber > 0)
                {
                    // Keys are sorted, so the unsigned difference is the step between neighbours;
                    // e.g. 10 then 13 gives 3, reported as "11-12".
                    uint dSeq = item.SequenceNumber - seq;

                    if (dSeq > 1)
                    {
                        success = false;

                        string missingSequenceNumbers =
                            dSeq == 2 ?
                                ((int)seq + 1).ToString() :
                                ((int)seq + 1) + "-" + ((int)item.SequenceNumber - 1);

                        frameError.Add(new LogSequenceNumberMissingException(connParams.ip, missingSequenceNumbers));
                    }
                }

                seq = item.SequenceNumber;
            }
            isLost = isLost || !success;
            return success;
        }
    }
}
