/*
 * Decodes one device's compressed video stream on a dedicated thread for a set of dewarpers that
 * share it. Incoming frames are copied into pooled CoreFrame objects and queued. The decode thread
 * trims any backlog back to an I-frame, feeds frames to VideoDecoder57, and puts BGRA32 pictures
 * into a three-slot ring of ready frames that always holds the newest output. Dewarpers register
 * with Start and leave with Stop. One of them is flagged as FrameSender, and when the last one
 * leaves, Clear stops the thread and frees the decoder and every queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.Player;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BDSeries
{
    public class EptzDecoder
    {
        #region Поля

        /// <summary>
        /// isGeneralStop ends the decode loop and makes AddFrameToDecodeQueue refuse frames.
        /// keyFrameReceived makes the loop drop P-frames until an I-frame arrives. pendingStop lets
        /// Clear run its teardown only once.
        /// </summary>
        private bool isGeneralStop, keyFrameReceived, pendingStop;

        private ConString conString;
        private StreamInfo streamInfo;

        /// <summary>
        /// Backlog limit for framesToDecode. Anything above it is trimmed by RemoveFrames before
        /// the next frame is decoded.
        /// </summary>
        private const int incomingQueueCapacity = 50;

        private VideoDecoder57 videoDecoder;

        private Thread decodeVideoThread;
        private Exception lastException;

        #endregion

        #region События

        public event Action newFrameDecoded;

        #endregion

        public EptzDecoder(StreamInfo streamInfo, ConString conString)
        {
            this.streamInfo = streamInfo;
            this.conString = conString;

            // Проверяем, поддерживается ли формат видеоданных
            if (streamInfo.VideoFormat == StreamFormat.NONE)
                throw new MediaFormatNotSupportedException(streamInfo.VideoFormat.ToString());

            //Инициализация декодера и преобразователя пикселей

            CommonPixelFormat outputPixelFormat = CommonPixelFormat.BGRA32;

            // Output is fixed at BGRA32 at the stream's own resolution, so decoded pictures are
            // not resized.
            videoDecoder = new VideoDecoder57(streamInfo.VideoFormat, streamInfo.Resolution.Width, streamInfo.Resolution.Height, outputPixelFormat, streamInfo.VideoCodecExtraData);

            DecoderInitSwsScale();
        }

        private void DecoderInitSwsScale()
        {
            // Sets up pixel conversion over the whole frame, from origin (0,0) at full width and
            // height. keyFrameReceived is cleared because the next decodable frame must be an
            // I-frame.
            videoDecoder.InitSwsScale(Point.Empty, new Size(streamInfo.Resolution.Width, streamInfo.Resolution.Height), streamInfo.Resolution.Width, streamInfo.Resolution.Height, videoDecoder.DstPixelFormat);

            keyFrameReceived = false;
        }
        #region

        /// <summary>
        /// Guards creation and teardown of decodeVideoThread, so at most one decode thread is
        /// started.
        /// </summary>
        private object videoThreadSync = new object();

        /// <summary>
        /// Dewarpers registered through Start. On handoff, the entry at index 0 inherits the
        /// FrameSender flag.
        /// </summary>
        List<EptzDewarper> wrapList = new List<EptzDewarper>();

        /// <summary>
        /// Pool of used CoreFrame objects. The decode thread returns frames here after processing
        /// so the producer can refill them instead of allocating.
        /// </summary>
        private BlockingCollection<CoreFrame> vacantIncomingFrameQueue = new BlockingCollection<CoreFrame>(new ConcurrentQueue<CoreFrame>());
        /// <summary>
        /// Only the three newest decoded pictures are kept. Older ones are overwritten in place by
        /// CoreFramesLimitedCollection.Add.
        /// </summary>
        private CoreFramesLimitedCollection readyFrames = new CoreFramesLimitedCollection(3);
        public CoreFramesLimitedCollection ReadyFrames
        {
            get { return readyFrames; }
        }

        /// <summary>
        /// Returns false only after a stop has been requested. If the queue has already been torn
        /// down, the frame is silently not queued but true is still returned.
        /// </summary>
        public bool AddFrameToDecodeQueue(StreamFrame frame)
        {
            if (!isGeneralStop)
            {
                CoreFrame fr = GetVacantFrame();
                if (fr != null && framesToDecode != null)
                {
                    // Copies the stream frame's data into the pooled object, so the caller's
                    // StreamFrame is not held by the queue.
                    fr.Fill(frame, true);
                    fr.FrameTime = frame.FrameTime;
                    framesToDecode.Add(fr);
                }
                return true;
            }
            return false;
        }
        private BlockingCollection<CoreFrame> framesToDecode = new BlockingCollection<CoreFrame>(new ConcurrentQueue<CoreFrame>());
        /// <summary>
        /// Signalled by SetVacantCoreFrame whenever the decode thread returns a frame to the pool.
        /// </summary>
        private AutoResetEvent re = new AutoResetEvent(false);

        /// <summary>
        /// Prefers a pooled frame. With fewer than two frames pending, the decoder is keeping up,
        /// so a new one is allocated at once. Otherwise it waits up to 200 ms for the decode thread
        /// to free a frame, then falls back to allocating.
        /// </summary>
        private CoreFrame GetVacantFrame()
        {
            if (vacantIncomingFrameQueue.Count > 0)
            {
                return vacantIncomingFrameQueue.Take();
            }

            // The event is reset before checking the queue, so a Set that comes after this point
            // wakes the wait below.
            re.Reset();

            if (framesToDecode.Count < 2)
            {
                return new CoreFrame();
            }

            if (re.WaitOne(200))
            {
                return vacantIncomingFrameQueue.Take();
            }
            return new CoreFrame();
        }

        private void SetVacantCoreFrame(CoreFrame frame)
        {
            vacantIncomingFrameQueue.Add(frame);
            re.Set();
        }

        public void Start(EptzDewarper dewarper)
        {
            lock (wrapList)
            {
                // The first dewarper to register becomes the FrameSender. A dewarper that is
                // already registered is not added twice.
                if (wrapList.Count == 0)
                {
                    dewarper.FrameSender = true;
                    wrapList.Add(dewarper);
                }
                else
                {
                    if (!wrapList.Contains(dewarper))
                    {
                        wrapList.Add(dewarper);
                    }
                }
            }

            // Double-checked under videoThreadSync, so concurrent Start calls create only one
            // thread.
            if (decodeVideoThread == null)
            {
                lock (videoThreadSync)
                {
                    if (decodeVideoThread == null)
                    {
                        decodeVideoThread = new Thread(DecodeFrame);
                        decodeVideoThread.Name = "Поток декодирования видеофреймов устройства " + conString.HttpHost;
                        decodeVideoThread.Start();
                    }
                }
            }
        }
        private DateTime lastExceptionTime = DateTime.MinValue;
        public void Stop(EptzDewarper dewarper)
        {
            lock (wrapList)
            {
                if (wrapList.Remove(dewarper))
                {
                    // The stop flag is only changed when the dewarper was actually registered.
                    // Removing the last one sets it to true.
                    isGeneralStop = wrapList.Count == 0;
                }
            }

            if (isGeneralStop)
            {
                dewarper.SetDecoderToNull();

                dewarper.FrameSender = false;

                Clear();
            }
            else if (dewarper.FrameSender && wrapList.Count > 0)
            {
                dewarper.FrameSender = false;

                lock (wrapList)
                {
                    if (wrapList.Count > 0)
                        wrapList[0].FrameSender = true;
                }
            }
        }

        /// <summary>
        /// Остановка декодирования потока 
        /// </summary>
        public void StopAllDewarpers()
        {
            // Set before the background task runs, so the decode loop and AddFrameToDecodeQueue
            // stop at once while the dewarpers are detached asynchronously.
            isGeneralStop = true;

            Task.Run(()=>
            {
                lock (wrapList)
                {
                    wrapList.ForEach(w =>
                    {
                        w.EPTZOn = false;
                        w.FrameSender = false;
                        w.SetDecoderToNull();
                    });
                    wrapList.Clear();
                }
                Clear();
            });
        }

        /// <summary>
        /// Метод этого класса, обрабатывающий очередь фреймов на декодирование
        /// </summary>
        private void DecodeFrame()
        {
            IntPtr decodedFramePtr;
            CoreFrame decodedFrame = null;
            int decodedFrameSize = 0;

            // Clears any earlier stop flag so a thread started after a previous stop can run.
            isGeneralStop = false;

            try
            {
                while (!isGeneralStop)
                {
                    try
                    {
                        // Если в очереди на декодирование слишком много накопилось кадров - надо удалить все, что накопилось.
                        int removeCount = CountFramesToRemove();
                        // Example: with 57 frames queued, 7 are dropped, plus any following
                        // P-frames. keyFrameReceived is reset because decoding must restart from
                        // an I-frame.
                        if (removeCount > 0)
                        {
                            keyFrameReceived = false;
                            RemoveFrames(removeCount);
                        }

                        // Вытаскиваем кадр на декодирование
                        if (framesToDecode != null)
                        {
                            // Blocks until a frame is queued.
                            decodedFrame = framesToDecode?.Take();
                        }
                        else
                        {
                            break;
                        }
                        // Считали с очереди
                        if (decodedFrame == null)
                            // Считано пустое значение
                            continue;

                        // A marker frame rather than picture data. The decoder is reset and
                        // scaling set up again at the current streamInfo resolution.
                        if (decodedFrame.Type == FrameType.VIDEO_RESOLUTION_CHANGED)
                        {
                            // Сообщили, что изменилось разрешение
                            // ! Старый декодер несложно перенастроить под новое разрешение (деинициализировать декодер и инициализировать снова). Но это может быть не универсально для разных кодеков и может дольше выполняться, чем пересоздание декодера.
                            if (videoDecoder != null)
                                videoDecoder.Reset();

                            keyFrameReceived = false;

                            DecoderInitSwsScale();

                            continue;
                        }

                        // Empty buffers are skipped, and so is everything before the first
                        // I-frame. Skipped frames still reach the finally block and go back to the
                        // pool.
                        if (decodedFrame.Content == null || decodedFrame.Content.Length == 0 || (!keyFrameReceived && decodedFrame.Type != FrameType.VideoI))
                        {
                            // Если пришел буфер нулевой длины, или дошли до кадра P без кадра I
                            continue;
                        }
                        else
                        {
                            // Получили I-кадр. После того, как I-кадр был получен, приниамем и P-кадры
                            keyFrameReceived = true;
                        }

                        decodedFramePtr = IntPtr.Zero;
                        if (isGeneralStop || decodedFrame == null)
                            break;
                        // Пробуем декодировать кадр
                        decodedFramePtr = videoDecoder.DecodeFrameToPtr(decodedFrame.Content, decodedFrame.Content.Length, decodedFrame.Type == FrameType.VideoI, out decodedFrameSize);

                        // Если получили изображение - отправляем в очередь на вывод
                        if (decodedFramePtr != IntPtr.Zero && !isGeneralStop)
                        {
                            // The decoded picture is stored with the decoder's output stride.
                            // Subscribers are then notified and read it from ReadyFrames.
                            readyFrames.Add(decodedFramePtr, decodedFrameSize, videoDecoder.Dst_Stride, decodedFrame.Type);
                            newFrameDecoded?.Invoke();
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        // Throttles logging. An exception is published if its type differs from
                        // the last one, or if more than a minute has passed. Repeats of the same
                        // type every second are therefore published about once a minute.
                        if (lastException == null || lastException.GetType() != ex.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                        {
                            lastExceptionTime = DateTime.Now;
                            lastException = ex;
                            ExceptionManager.Publish(new DeviceVideoFrameDecodingException(conString, ex));
                        }
                    }
                    finally
                    {
                        // Runs after continue and break as well, so every frame taken from the
                        // queue is recycled into the pool.
                        if (decodedFrame != null)
                        {
                            // Взятый из коллекции входящих фреймов фрейм 
                            // отправляем в коллекцию пустых фреймов
                            SetVacantCoreFrame(decodedFrame);
                            decodedFrame = null;
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// Определяет, сколько кадров нужно удалить из очереди фреймов на декодирование
        /// </summary>
        private int CountFramesToRemove()
        {
            if (isGeneralStop) return 0;

            // Counts how far the queue is over capacity. Example: 52 queued gives 52 − 50 = 2.
            int countToRemove = framesToDecode.Count - incomingQueueCapacity;
            if (countToRemove <= 0)
                return 0;

            return countToRemove;
        }

        /// <summary>
        /// Drains the whole queue. It discards the first toRemove frames, then keeps discarding
        /// until an I-frame is at the head, and re-queues the rest in order.
        /// </summary>
        private void RemoveFrames(int toRemove)
        {
            if (toRemove <= 0) return;

            try
            {
                Queue<CoreFrame> tempQueue = new Queue<CoreFrame>(toRemove);
                Queue<CoreFrame> framesToDecodeCopy = new Queue<CoreFrame>();

                CoreFrame frame = null;
                while (framesToDecode.TryTake(out frame))
                {
                    framesToDecodeCopy.Enqueue(frame);
                }
                frame = null;
                bool frameResolutionChanged = false;
                // Once the requested count is used up, only non-I frames are dropped. The I-frame
                // that stops the loop is left in place for re-queueing.
                do
                {
                    if (toRemove > 0)
                    {
                        frame = framesToDecodeCopy.Dequeue();
                        toRemove--;
                    }
                    else
                    {
                        frame = framesToDecodeCopy.Peek();
                        if (frame.Type == FrameType.VideoI) break;
                        framesToDecodeCopy.Dequeue();
                    }

                    // The first resolution-change marker found is kept and re-queued ahead of the
                    // surviving frames. toRemove is raised by one because the marker did not count
                    // as a removed frame.
                    if (!frameResolutionChanged && frame.Type == FrameType.VIDEO_RESOLUTION_CHANGED)
                    {
                        // У нас внезапно изменилось разрешение потока
                        // Отправляем этот фрейм в очередь декодирования, чтобы не потерять разрешение видеопотока - первепоследний метод
                        framesToDecode.Add(frame);
                        toRemove++;
                        frameResolutionChanged = true;
                    }
                    else
                    {
                        tempQueue.Enqueue(frame);
                    }

                } while (framesToDecodeCopy.Count != 0);

                while (framesToDecodeCopy.Count != 0)
                {
                    framesToDecode.Add(framesToDecodeCopy.Dequeue());
                }

                // Dropped frames are disposed on a pool thread instead of being returned to
                // vacantIncomingFrameQueue.
                DestroyFramesAsync(tempQueue);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex) { throw new InputVideoQueueClearException(ex); }
        }

        private void DestroyFramesAsync(Queue<CoreFrame> collection)
        {
            Task.Run(() =>
            {
                try
                {
                    DestroyFrames(collection);
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        /// <summary>
        /// Disposes every queued frame and ignores exceptions from Dispose, so one failing frame
        /// does not stop the rest from being freed.
        /// </summary>
        public static void DestroyFrames(Queue<CoreFrame> source)
        {
            if (source == null) return;

            lock (source)
            {
                CoreFrame frame = null;
                while (source.Count != 0)
                {
                    frame = source.Dequeue();

                    if (frame != null)
                        try { frame.Dispose(); }
                        catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Same as the Queue overload, but for a BlockingCollection. It takes frames until Count
        /// reaches zero.
        /// </summary>
        public static void DestroyFrames(BlockingCollection<CoreFrame> source)
        {
            if (source == null) return;

            CoreFrame frame = null;
            while (source.Count != 0)
            {
                frame = source.Take();

                if (frame != null)
                    try { frame.Dispose(); } catch (Exception) { }
            }
        }

        // Анабиоз
        private void Clear()
        {
            // After the first call, pendingStop stays true, so later calls return immediately.
            if (pendingStop) return;

            pendingStop = true;
            
            lock (videoThreadSync)
            {
                try
                {
                    // Gives the decode thread 250 ms to finish after the stop flag is set, then
                    // aborts it.
                    if (decodeVideoThread != null && !decodeVideoThread.Join(250))
                    {
                        decodeVideoThread.Abort();
                    }
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new EPTZWrapperDisposeException(conString, e));
                    throw;
                }
                finally
                {
                    // Cleared even when joining fails, so a later Start can create a new thread.
                    decodeVideoThread = null;
                }
            }
            if (videoDecoder != null)
            {
                try
                {
                    videoDecoder.Dispose();
                    videoDecoder = null;
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new EPTZWrapperDisposeException(conString, e));
                }
            }
            readyFrames?.Dispose();
            readyFrames = null;

            // Queued frames are disposed before the collection itself. Nulling the field makes a
            // still-running decode loop exit at its null check.
            if (framesToDecode != null)
            {
                DestroyFrames(framesToDecode);

                framesToDecode?.Dispose();
                framesToDecode = null;
            }

            DestroyFrames(vacantIncomingFrameQueue);
            vacantIncomingFrameQueue?.Dispose();
            vacantIncomingFrameQueue = null;
        }
        #endregion
    }

    /// <summary>
    /// Holds at most limitCount decoded frames in arrival order. When full, the oldest CoreFrame
    /// object is reused for the newest picture, so the collection always holds the most recent
    /// frames.
    /// </summary>
    public class CoreFramesLimitedCollection : IDisposable
    {
        private readonly int limitCount;
        public int Count { get; private set; }
        public bool IsFull
        {
            get { return Count == limitCount; }
        }

        private BlockingCollection<CoreFrame> collection = new BlockingCollection<CoreFrame>(new ConcurrentQueue<CoreFrame>());

        private bool disposed;

        public CoreFramesLimitedCollection(int limit)
        {
            limitCount = limit;
        }

        public void Add(IntPtr fPtr, int size, int stride, FrameType type)
        {
            CoreFrame frame;
            // Example with limit 3: adding pictures 1 to 4 fills three new objects. The fourth add
            // takes the object holding 1, refills it with 4 and appends it, leaving 2, 3, 4.
            if (Count < limitCount)
            {
                frame = new CoreFrame();
                frame.FillPtr(fPtr, size, stride);
                frame.Type = type;
                collection.Add(frame);

                Count++;
            }
            else
            {
                // Count stays unchanged here, because one frame is taken and the same object is
                // added back.
                CoreFrame oldFrame = collection.Take();                                

                oldFrame.FillPtr(fPtr, size, stride);
                oldFrame.Type = type;

                collection.Add(oldFrame);
            }
        }

        /// <summary>
        /// Peeks at the newest frame without removing it. Returns null when the collection is
        /// empty.
        /// </summary>
        public CoreFrame Get()
        {
            return collection.LastOrDefault();
        }

        /// <summary>
        /// Removes the oldest frame and blocks if the collection is empty. Count is lowered so the
        /// next Add allocates a fresh frame.
        /// </summary>
        public CoreFrame Take()
        {
            CoreFrame frame = collection.Take();
            Count--;
            return frame;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Frees any frames still stored before disposing the collection. The disposed flag
                // makes repeated calls do nothing.
                EptzDecoder.DestroyFrames(collection);


                collection.Dispose();

                disposed = true;
            }
        }
    }
}
