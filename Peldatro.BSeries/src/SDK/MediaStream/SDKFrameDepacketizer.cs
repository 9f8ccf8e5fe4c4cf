using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.Net.DeviceRequests;
using VideoSource;

namespace Peldatro.BSeries.SDK.MediaStream
{
    /// <summary>
    /// Собирает кадры одного вида (видео или звук) из пакетов потока SDK: пакеты кадра имеют одну метку времени
    /// (frameHead.nTimestamp) и номера 0..nPacketCount-1; кадр готов, когда пришли все его пакеты. Незавершённые кадры,
    /// начатые раньше готового, отбрасываются (потерянные пакеты UDP).
    /// </summary>
    class SDKFrameDepacketizer
    {
        /// <summary>
        /// Сколько первых звуковых кадров проверяется на разметку G.726 HiSilicon, прежде чем способ сборки закрепляется.
        /// </summary>
        const int DefaultStrategyCheckFrames = 25;

        readonly object syncObject = new object();
        readonly ConString connectingParams;
        readonly FrameType framesKind;

        readonly Dictionary<uint, SortedDictionary<int, SDKMediaPacket>> pendingFrames = new Dictionary<uint, SortedDictionary<int, SDKMediaPacket>>();
        readonly List<uint> pendingOrder = new List<uint>();
        readonly Dictionary<uint, SortedDictionary<int, SDKMediaPacket>> completeFrames = new Dictionary<uint, SortedDictionary<int, SDKMediaPacket>>();

        IFillFrameStrategy fillFrameStrategy = new FillFrameStrategyDefault();
        int strategyCheckFramesLeft;
        bool g726SwapBytes;

        /// <summary>
        /// Метки времени собранных кадров в порядке готовности.
        /// </summary>
        public ConcurrentQueue<uint> CompleteFrames { get; } = new ConcurrentQueue<uint>();

        /// <summary>
        /// Вызывается, когда кадр собран и его метка времени поставлена в <see cref="CompleteFrames"/>.
        /// </summary>
        public event EventHandler<FrameCompleteEventArgs> FrameComplete;

        public SDKFrameDepacketizer(ConString connectingParams, FrameType framesKind)
        {
            this.connectingParams = connectingParams;
            this.framesKind = framesKind;
            strategyCheckFramesLeft = framesKind == FrameType.Audio ? DefaultStrategyCheckFrames : 0;
        }

        /// <summary>
        /// Задаёт способ сборки звуковых кадров.
        /// </summary>
        /// <param name="strategyCheckFrames">Сколько следующих кадров проверять на разметку G.726 (-1 - не менять).</param>
        /// <param name="swapBytes">Менять ли местами байты данных G.726 (null - не менять).</param>
        public void SetFillFrameStrategyParams(int strategyCheckFrames, bool? swapBytes)
        {
            lock (syncObject)
            {
                if (swapBytes.HasValue && swapBytes.Value != g726SwapBytes)
                {
                    g726SwapBytes = swapBytes.Value;
                    if (fillFrameStrategy is FillFrameStrategyG726)
                        fillFrameStrategy = new FillFrameStrategyG726(g726SwapBytes);
                }
                if (strategyCheckFrames >= 0)
                {
                    strategyCheckFramesLeft = strategyCheckFrames;
                    fillFrameStrategy = new FillFrameStrategyDefault();
                }
            }
        }

        /// <summary>
        /// Добавляет пакет; если он завершает кадр, кадр становится в очередь готовых.
        /// </summary>
        public void AddPacket(SDKMediaPacket packet)
        {
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));

            uint timeStamp = packet.Header.frameHead.nTimestamp;
            bool complete = false;
            lock (syncObject)
            {
                if (!pendingFrames.TryGetValue(timeStamp, out var packets))
                {
                    packets = new SortedDictionary<int, SDKMediaPacket>();
                    pendingFrames.Add(timeStamp, packets);
                    pendingOrder.Add(timeStamp);
                }
                packets[packet.Header.nPacketNo] = packet;

                int packetCount = Math.Max(1, packet.Header.nPacketCount);
                if (packets.Count >= packetCount)
                {
                    int index = pendingOrder.IndexOf(timeStamp);
                    for (int i = 0; i < index; i++)
                        pendingFrames.Remove(pendingOrder[i]);
                    pendingOrder.RemoveRange(0, index + 1);
                    pendingFrames.Remove(timeStamp);

                    completeFrames[timeStamp] = packets;
                    complete = true;
                }
            }

            if (complete)
            {
                CompleteFrames.Enqueue(timeStamp);
                FrameComplete?.Invoke(this, new FrameCompleteEventArgs(timeStamp));
            }
        }

        /// <summary>
        /// Заполняет кадр данными собранного кадра с меткой <paramref name="packTimeStamp"/>.
        /// </summary>
        /// <returns>Параметры потока из расширенного заголовка кадра или null.</returns>
        public AbstractStreamParams FillFrame(StreamFrame frame, uint packTimeStamp)
        {
            SortedDictionary<int, SDKMediaPacket> packets;
            IFillFrameStrategy strategy;
            lock (syncObject)
            {
                if (!completeFrames.TryGetValue(packTimeStamp, out packets))
                    throw new KeyNotFoundException($"{connectingParams}: {framesKind} frame {packTimeStamp}");
                completeFrames.Remove(packTimeStamp);

                if (strategyCheckFramesLeft > 0)
                {
                    strategyCheckFramesLeft--;
                    if (FillFrameStrategyG726.IsApplicable(packets.Values))
                    {
                        fillFrameStrategy = new FillFrameStrategyG726(g726SwapBytes);
                        strategyCheckFramesLeft = 0;
                    }
                }
                strategy = fillFrameStrategy;
            }

            return strategy.FillFrame(frame, packets.Values);
        }
    }
}
