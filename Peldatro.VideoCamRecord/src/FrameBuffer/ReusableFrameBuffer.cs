using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using Peldatro.VideoCamRecord.ReusableFramePool;
using VideoSource;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Фрейм буфер над пулом повторно используемых кадров.
    /// <para>
    /// Каждый добавленный кадр копируется в кадр из пула (источник кадров может переиспользовать
    /// свой кадр после события) и ставится в очередь каждого зарегистрированного записчика.
    /// Пока записчик не читает кадры, его очередь - это предбуфер: она начинается с последнего
    /// ключевого кадра, отстоящего от нового кадра не меньше чем на длину предбуфера; более
    /// старые кадры отбрасываются. Читающий записчик получает кадры по порядку; кадр, выданный
    /// ему, освобождается при следующем запросе или при его останове. Кадр, который больше не
    /// нужен ни одной очереди, возвращается в пул.
    /// </para>
    /// <para>
    /// Очередь не растет больше MaxFrameCount кадров: у предбуфера отбрасываются самые старые
    /// кадры, а читающему записчику, который не успевает, новый кадр не добавляется и AddFrame
    /// бросает <see cref="AddFrameToBufferException"/> с <see cref="OutOfFrameBufferException"/>.
    /// </para>
    /// </summary>
    public class ReusableFrameBuffer : IFrameBuffer
    {
        private class BufferedFrame
        {
            public readonly BaseFrame Frame;
            public int RefCount;

            public BufferedFrame(BaseFrame frame)
            {
                Frame = frame;
            }
        }

        private class RecorderQueue
        {
            public TimeSpan PredBufferSize;
            public bool IsReading;
            public readonly LinkedList<BufferedFrame> Frames = new LinkedList<BufferedFrame>();
            public BufferedFrame HandedOut;
        }

        /// <summary>
        /// Предел очереди одного записчика по умолчанию (около полутора минут видео и звука по 25
        /// кадров в секунду).
        /// </summary>
        public const int DefaultMaxFrameCount = 5000;

        private readonly object sourceId;
        private readonly IReusableFramePool framePool;
        private readonly Dictionary<object, RecorderQueue> recorders = new Dictionary<object, RecorderQueue>();
        private readonly object syncRoot = new object();

        public event FrameMoveEventHandler FrameAdded;
        public event FrameMoveEventHandler FrameRemoved;

        /// <summary>
        /// Наибольшее число кадров в очереди одного записчика.
        /// </summary>
        public int MaxFrameCount { get; set; }

        /// <param name="sourceId">Идентификатор источника кадров (для сообщений об ошибках)</param>
        /// <param name="framePool">Пул, из которого берутся копии кадров</param>
        public ReusableFrameBuffer(object sourceId, IReusableFramePool framePool)
        {
            if (sourceId == null)
                throw new ArgumentNullException("sourceId");
            if (framePool == null)
                throw new ArgumentNullException("framePool");

            this.sourceId = sourceId;
            this.framePool = framePool;
            MaxFrameCount = DefaultMaxFrameCount;
        }

        #region IDestinationFrameBuffer

        public void AddFrame(BaseFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            List<BaseFrame> released = new List<BaseFrame>();
            BufferedFrame buffered = null;
            bool isOverflow = false;
            lock (syncRoot)
            {
                // Без записчиков кадр никому не нужен.
                if (recorders.Count == 0)
                    return;

                BaseFrame copy;
                try
                {
                    copy = framePool.GetVacantFrame(frame);
                    frame.CopyTo(copy, true);
                    copy.SetFrameAssignment(frame.GetFrameAssignment());
                }
                catch (Exception e)
                {
                    throw new AddFrameToBufferException(sourceId, frame, e);
                }
                buffered = new BufferedFrame(copy);

                foreach (RecorderQueue queue in recorders.Values)
                {
                    if (queue.IsReading)
                    {
                        if (queue.Frames.Count >= MaxFrameCount)
                        {
                            isOverflow = true;
                            continue;
                        }
                        Enqueue(queue, buffered);
                    }
                    else
                    {
                        Enqueue(queue, buffered);
                        TrimPredBuffer(queue, released);
                    }
                }

            }

            // Кадр, не попавший ни в одну очередь, сразу возвращается в пул.
            if (buffered.RefCount > 0)
                OnFrameAdded(new FrameMoveEventArgs(buffered.Frame, null));
            else
                framePool.SetVacantFrame(buffered.Frame);
            Release(released);

            if (isOverflow)
                throw new AddFrameToBufferException(sourceId, frame, new OutOfFrameBufferException(sourceId));
        }

        public void RemoveAllFrames()
        {
            List<BaseFrame> released = new List<BaseFrame>();
            lock (syncRoot)
            {
                // Кадр, выданный записчику, может еще записываться: он освобождается при
                // следующем запросе записчика или его останове.
                foreach (RecorderQueue queue in recorders.Values)
                {
                    while (queue.Frames.Count > 0)
                        Dequeue(queue, released);
                }
            }
            Release(released);
        }

        #endregion

        #region ISourceFrameBuffer

        public BaseFrame GetNextFrameForRecorder(object recorderId)
        {
            List<BaseFrame> released = new List<BaseFrame>();
            BaseFrame result = null;
            lock (syncRoot)
            {

                RecorderQueue queue = GetQueue(recorderId);
                ReleaseHandedOut(queue, released);
                queue.IsReading = true;
                if (queue.Frames.Count > 0)
                {
                    // Кадр остается занятым этим записчиком до его следующего запроса.
                    queue.HandedOut = queue.Frames.First.Value;
                    queue.Frames.RemoveFirst();
                    result = queue.HandedOut.Frame;
                }
            }
            Release(released);
            return result;
        }

        public bool FrameBufferIsEmpty()
        {
            lock (syncRoot)
            {
                foreach (RecorderQueue queue in recorders.Values)
                {
                    if (queue.Frames.Count > 0)
                        return false;
                }
                return true;
            }
        }

        public void RecorderIsStoped(object recorderId)
        {
            List<BaseFrame> released = new List<BaseFrame>();
            lock (syncRoot)
            {
                RecorderQueue queue = GetQueue(recorderId);
                ReleaseHandedOut(queue, released);
                // Невыбранные кадры становятся предбуфером следующей записи.
                queue.IsReading = false;
                TrimPredBuffer(queue, released);
            }
            Release(released);
        }

        public void AddPredbuferSizes(object recorderId, TimeSpan predBufferSize)
        {
            if (recorderId == null)
                throw new ArgumentNullException("recorderId");

            List<BaseFrame> released = new List<BaseFrame>();
            lock (syncRoot)
            {
                RecorderQueue queue;
                if (!recorders.TryGetValue(recorderId, out queue))
                {
                    queue = new RecorderQueue();
                    recorders.Add(recorderId, queue);
                }
                queue.PredBufferSize = predBufferSize;
                if (!queue.IsReading)
                    TrimPredBuffer(queue, released);
            }
            Release(released);
        }

        public void AddPredbuferSizes(IDictionary<object, TimeSpan> predbuffSizes)
        {
            if (predbuffSizes == null)
                throw new ArgumentNullException("predbuffSizes");

            foreach (KeyValuePair<object, TimeSpan> pair in predbuffSizes)
                AddPredbuferSizes(pair.Key, pair.Value);
        }

        #endregion

        #region Очереди

        private RecorderQueue GetQueue(object recorderId)
        {
            RecorderQueue queue;
            if (recorderId == null || !recorders.TryGetValue(recorderId, out queue))
                throw new RecorderNotRegisteredInFrameBufferException(recorderId, sourceId);
            return queue;
        }

        private static void Enqueue(RecorderQueue queue, BufferedFrame buffered)
        {
            queue.Frames.AddLast(buffered);
            buffered.RefCount++;
        }

        private static void Dequeue(RecorderQueue queue, List<BaseFrame> released)
        {
            BufferedFrame buffered = queue.Frames.First.Value;
            queue.Frames.RemoveFirst();
            Unreference(buffered, released);
        }

        private static void ReleaseHandedOut(RecorderQueue queue, List<BaseFrame> released)
        {
            if (queue.HandedOut == null)
                return;
            Unreference(queue.HandedOut, released);
            queue.HandedOut = null;
        }

        private static void Unreference(BufferedFrame buffered, List<BaseFrame> released)
        {
            if (--buffered.RefCount == 0)
                released.Add(buffered.Frame);
        }

        /// <summary>
        /// Оставляет в очереди нечитающего записчика только предбуфер.
        /// </summary>
        private void TrimPredBuffer(RecorderQueue queue, List<BaseFrame> released)
        {
            if (queue.Frames.Count == 0)
                return;

            DateTime newestTime = queue.Frames.Last.Value.Frame.FrameTime;
            // Начало предбуфера: последний ключевой кадр, от которого до нового кадра не меньше
            // длины предбуфера; если такого нет - первый ключевой кадр.
            LinkedListNode<BufferedFrame> start = null, firstKey = null;
            for (LinkedListNode<BufferedFrame> node = queue.Frames.First; node != null; node = node.Next)
            {
                BaseFrame frame = node.Value.Frame;
                if (!IsKeyFrame(frame))
                    continue;
                if (firstKey == null)
                    firstKey = node;
                if (newestTime - frame.FrameTime >= queue.PredBufferSize)
                    start = node;
                else
                    break;
            }
            if (start == null)
                start = firstKey;

            if (start != null)
            {
                while (queue.Frames.First != start)
                    Dequeue(queue, released);
            }
            else
            {
                // Ключевых кадров еще нет (или поток без видео): хранится только длина предбуфера.
                while (queue.Frames.Count > 1 && newestTime - queue.Frames.First.Value.Frame.FrameTime > queue.PredBufferSize)
                    Dequeue(queue, released);
            }

            while (queue.Frames.Count > MaxFrameCount)
                Dequeue(queue, released);
        }

        private static bool IsKeyFrame(BaseFrame frame)
        {
            return frame.Type.In(FrameType.VideoI, FrameType.VideoRAWIFrame, FrameType.JPEG);
        }

        /// <summary>
        /// Сообщает об извлечении кадров и возвращает их в пул.
        /// </summary>
        private void Release(List<BaseFrame> released)
        {
            foreach (BaseFrame frame in released)
            {
                OnFrameRemoved(new FrameMoveEventArgs(null, frame));
                framePool.SetVacantFrame(frame);
            }
        }

        #endregion

        private void OnFrameAdded(FrameMoveEventArgs e)
        {
            FrameMoveEventHandler handler = FrameAdded;
            if (handler != null)
                handler(this, e);
        }

        private void OnFrameRemoved(FrameMoveEventArgs e)
        {
            FrameMoveEventHandler handler = FrameRemoved;
            if (handler != null)
                handler(this, e);
        }
    }
}
