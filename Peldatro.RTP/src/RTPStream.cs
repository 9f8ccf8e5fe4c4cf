/*
 * Assembles RTP frames for one stream. Frames still being filled sit in timestamp-sorted
 * dictionaries, and finished ones move into concurrent queues that consumers drain through
 * GetNextVideoFrame and GetCompleteAudioFrame. Frame objects are recycled through two bounded
 * FramePool instances: audio frames go back automatically after their content is copied, and video
 * frames go back only when the consumer calls FreeRTPVideoFrame. When the video pool runs dry with
 * too many frames outstanding, ClearQueues drops the oldest finished video frame and older audio
 * and raises QueueCleared. Each frame entering a finished queue raises RtpFrameReceive, and
 * handler failures are published, not thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using log4net;
using Peldatro.Log4net.Extensions;

namespace Peldatro.RTP
{
  /// <summary>
  /// Формирование видеощотоков
  /// </summary>
  public class RTPStream : CheckDisposable
  {
    /// <summary>
    /// Делегат обработки события очистки 
    /// </summary>
    /// <param name="frameForRemove"></param>
    public delegate void QueueClearedHandler(RTPFrame frameForRemove);

    /// <summary>
    /// Событие формирования кадра
    /// </summary>
    public event RtpFrameReceiveDelegate RtpFrameReceive;

    /// <summary>
    /// Backing delegate for QueueCleared; OnQueueCleared invokes it with the frame ClearQueues has
    /// just dropped.
    /// </summary>
    private QueueClearedHandler queueCleared;

    /// <summary>
    /// Событие, возникающее при очистки кадров из-за неконтролируемого накопления
    /// очередей.
    /// </summary>
    public event QueueClearedHandler QueueCleared
    {
      // Synchronized locks on this instance, so add and remove are serialized; removing the
      // handler before adding it means subscribing the same handler twice still yields one call
      // per cleared frame.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        queueCleared -= value;
        queueCleared += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        queueCleared -= value;
      }
    }

    /// <summary>
    /// Static, so one logger is shared by every stream and by the nested FramePool, which reaches
    /// it without an instance reference.
    /// </summary>
    protected static ILog log;

    /// <summary>
    /// Пул видео кадров
    /// </summary>
    protected FramePool videoPool;

    /// <summary>
    /// Пул аудио кадров
    /// </summary>
    protected FramePool audioPool;

    /// <summary>
    /// Очередь собранных видео кадров
    /// </summary>
    protected ConcurrentQueue<RTPFrame> completeVideoQueue = new ConcurrentQueue<RTPFrame>();

    /// <summary>
    /// Очередь собранных аудио кадров
    /// </summary>
    protected ConcurrentQueue<RTPFrame> completeAudioQueue = new ConcurrentQueue<RTPFrame>();

    protected DateTime lastVideoFrameTime = DateTime.MinValue;

    protected uint lastVideoTimestampDifferent;

    protected uint lastVideoTimestamp = UInt32.MaxValue;

    /// <summary>
    /// Used by GetVideoFrameFromPool: with an empty pool, frames are dropped instead of allocated
    /// once finished plus in-progress video frames exceed this value minus 2, that is reach 199
    /// with the default 200.
    /// </summary>
    protected int videoPoolCapacity = 200;

    protected int audioPoolCapacity = 300;

    /// <summary>
    /// MoveVideoFrameToCompleteQueue stops transferring frames as soon as this token reports
    /// cancellation, even if more finished frames remain.
    /// </summary>
    protected CancellationToken disposeCancelToken;

    protected RTPFrame lastAudioFrame = null;

    protected RTPFrame lastVideoFrame = null;

    /// <summary>
    /// In-progress video frames keyed by RTP timestamp; SortedDictionary enumerates them in RTP
    /// timestamp order across the 32-bit wrap (0xFFFFF000 before 0x00000A00), which
    /// InternalGetCompleteVideoFrame treats as oldest first. Removals lock on the dictionary itself.
    /// </summary>
    protected SortedDictionary<uint, RTPFrame> videoQueue = new SortedDictionary<uint, RTPFrame>(Comparer<uint>.Create((x, y) => ((int)(x - y)).CompareTo(0)));

    /// <summary>
    /// MoveAudioFrameToCompleteQueue removes a frame from here by its timestamp just before it is
    /// queued as finished.
    /// </summary>
    protected SortedDictionary<uint, RTPFrame> audioQueue = new SortedDictionary<uint, RTPFrame>();

    /// <summary>
    /// Counts video frames released complete; lostVideoFrameCount counts frames released incomplete
    /// because a newer complete frame followed them.
    /// </summary>
    protected int completeFrameCount = 0;

    protected int lostVideoFrameCount = 0;

    protected byte[] sps_nal_unit_content = null;

    protected byte[] pps_nal_unit_content = null;

    protected RTPSession rtpVideoSession = null;

    protected RTPSession rtpAudioSession = null;

    protected ConString conString;

    /// <summary>
    /// Passed unchanged to each newly created RTPFrame_H265.
    /// </summary>
    protected int sprop_max_don_diff = 0;
    
    /// <summary>
    /// Taken from every complete JPEG frame that is released and copied onto each JPEG frame handed
    /// out, so new and recycled frames start with the most recently seen header.
    /// </summary>
    protected byte[] jpegHeader = null;



    protected void OnRtpFrameReceive(FrameType frameType, uint timestamp, int payloadSize)
    {
      // Copied to a local first, so an unsubscribe on another thread between the null check and
      // the call cannot leave a null delegate to invoke.
      RtpFrameReceiveDelegate rtpFrameEvent = RtpFrameReceive;
      if (rtpFrameEvent == null) return;

      try
      {
        // Handlers get only the frame type, timestamp and payload size, not the frame itself.
        rtpFrameEvent(this, new RtpFrameReceiveEventArgs(frameType, timestamp, payloadSize));
      }
      catch (ThreadAbortException) { }
      catch (Exception exc)
      {
        // Handler failures are published with a null connection and never propagate, so a failing
        // subscriber does not interrupt frame transfer; ThreadAbortException is caught separately
        // and not published.
        ExceptionManager.Publish(new OnRtpFrameReceiveEventException(null, exc));
      }
    }

    protected void OnQueueCleared(RTPFrame frameForRemove)
    {
      // Called by ClearQueues after the dropped video frame is already back in the pool.
      queueCleared?.Invoke(frameForRemove);
    }

    /// <summary>
    /// Количество видеофреймов в очереди видеофреймов
    /// </summary>
    public int VideoFrameQueueLength
    {
      get
      {
        if (completeVideoQueue != null) return completeVideoQueue.Count;
        return 0;
      }
    }

    /// <summary>
    /// Количество аудиофреймов в очереди аудиофреймов
    /// </summary>
    public int AudioFrameQueueLength
    {
      get
      {
        if (completeAudioQueue != null) return completeAudioQueue.Count;
        return 0;   
      }
    }

    /// <summary>
    /// Признак вычисления времени поступления кадра с использованием последовательности
    /// меток RTP-времени
    /// </summary>
    public bool CalculateVideoFrameTimeByTimestamp { get; set; }

    /// <summary>
    /// Время начала формирования видеокадров
    /// </summary>
    public DateTime InitVideoFrameTime { get; set; }

    public StreamFormat VideoFormat { get; protected set; }

    protected void MoveAudioFrameToCompleteQueue(RTPFrame frame)
    {
      #region Копирование аудиофрейма в полный аудиофрейм

      // Timestamp and size are read before queuing, since a consumer may dequeue and recycle the
      // frame as soon as it is queued; the frame leaves audioQueue first.
      uint frameTimestamp = frame.Timestamp;
      int payloadSize = (int)frame.TotalPayloadSize;
      lock (audioQueue)
      {
        // Removing a timestamp that is already gone returns false without throwing.
        audioQueue.Remove(frameTimestamp);
      }
      completeAudioQueue.Enqueue(frame);
      // Read after Enqueue and used only for the debug message; a concurrent consumer can lower it
      // before it is logged.
      int queueLength = completeAudioQueue.Count;
      if (log.IsDebugEnabled)
      {
        try
        {
          log.DebugFormat(LogMessages.Log_AudioFrameMoveToCompleteQueue,
            frameTimestamp, queueLength);
        }
        catch { }
      }

      #endregion Копирование аудиофрейма в полный аудиофрейм

      // Subscribers are notified only after the frame is in completeAudioQueue, so a handler can
      // dequeue it at once.
      OnRtpFrameReceive(FrameType.Audio, frameTimestamp, payloadSize);
    }

    /// <summary>
    /// Получение собранного аудиофрейма
    /// </summary>
    /// <param name="content">Содержимое аудиофрейма</param>
    /// <param name="frameTime"></param>
    /// <param name="timestamp"></param>
    /// <param name="ratioTimestamp"></param>
    /// <returns></returns>
    public int GetCompleteAudioFrame(ref byte[] content, out DateTime frameTime, out uint timestamp, out float? ratioTimestamp)
    {
      // Outputs when nothing is available: length 0, DateTime.MinValue, timestamp 0 and a null
      // ratio.
      frameTime = DateTime.MinValue;
      int contentLength = 0;
      timestamp = 0;
      ratioTimestamp = null;

      // TryDequeue leaves frame null on an empty queue, and the method then returns 0.
      completeAudioQueue.TryDequeue(out RTPFrame frame);

      if (frame != null)
      {
        contentLength = frame.GetFrameContent(ref content);

        // Metadata is filled only when GetFrameContent reports a non-zero length; a frame without
        // content returns 0 with the default outputs.
        if (contentLength != 0)
        {
          frameTime = frame.LastPacketTime;
          timestamp = frame.Timestamp;
          ratioTimestamp = frame.RatioTimestamp;
        }

        // The frame goes back to the audio pool whether or not it had content, so callers get only
        // the copied bytes, never the frame; pool failures are published and the length is still
        // returned.
        try
        {
          if (audioPool != null) audioPool.SetFrame(frame);
        }
        catch (ThreadAbortException) { }
        catch (Exception internalException1)
        {
          ExceptionManager.Publish(new SetCompleteAudioFrame2PoolException(conString,
            (int)frame.Timestamp, internalException1));
        }
      }

      return contentLength;
    }

    /// <summary>
    /// Выделение видеофрейма из пула видеофреймов либо создание его при пуле, опустевшем следствие неразобранного переполнения
    /// ввиду какой-либо ошибки/события, вызвавшего ошибку.
    /// </summary>
    /// <returns></returns>
    protected RTPFrame GetVideoFrameFromPool()
    {
      // There are three outcomes. If the pool is not empty, a pooled frame is returned. If the
      // pool is empty, ClearQueues either frees a frame by dropping the oldest finished one, or a
      // fresh frame matching VideoFormat is created. Example with videoPoolCapacity 200: 150
      // finished plus 49 in progress is 199, above 198, so a frame is dropped; 150 plus 48 is 198,
      // so a new frame is allocated. Any exception is published and null is returned.
      RTPFrame rtpVideoFrame;
      try
      {
        if (videoPool.Count == 0)
        {
          if ((videoPoolCapacity - 2) < (completeVideoQueue.Count +
            videoQueue.Keys.Count))
          {
            ClearQueues();
          }
          else
          {
            switch (VideoFormat)
            {
              case StreamFormat.H264:
                rtpVideoFrame = new RTPFrame_H264(conString);
                break;

              case StreamFormat.H265:
                rtpVideoFrame = new RTPFrame_H265(conString, this.sprop_max_don_diff);
                break;

              case StreamFormat.MJPEG:
                rtpVideoFrame = new RTPFrame_JPEG(conString) { Jpeg_Header = this.jpegHeader };
                break;

              // Formats without a dedicated subclass get the base RTPFrame.
              default:
                rtpVideoFrame = new RTPFrame(conString);
                break;
            }
            // New frames bypass the pool; they enter it only when they are later returned through
            // SetFrame.
            return rtpVideoFrame;
          }
        }
      }
      catch (Exception exc1)
      {
        ExceptionManager.Publish(new GetVideoFrameFromPoolException(conString, exc1));
        return null;
      }
      // Reached when the pool had frames or after ClearQueues put a dropped frame back into it;
      // null when ClearQueues found no finished video frame to drop.
      rtpVideoFrame = videoPool?.GetFrame();
      if (rtpVideoFrame != null)
      {
        // The cast relies on pooled frames being RTPFrame_JPEG whenever the format is JPEG; the
        // header is refreshed because a recycled frame may carry an older one.
        if (VideoFormat == StreamFormat.MJPEG)
          ((RTPFrame_JPEG)rtpVideoFrame).Jpeg_Header=this.jpegHeader;
      }
      return rtpVideoFrame;
    }

    /// <summary>
    /// Перемещение видеофреймов из очереди формируемых видеофреймов в очередь видеофреймов для передачи в подписчику
    /// </summary>
    protected void MoveVideoFrameToCompleteQueue()
    {
      // Drains every finished frame available now rather than one per call, enqueuing each for
      // consumers before raising RtpFrameReceive for it.
      for (RTPFrame frame = InternalGetCompleteVideoFrame();
        (frame != null) && !disposeCancelToken.IsCancellationRequested;
        frame = InternalGetCompleteVideoFrame())
      {
        // Read before queuing, since a consumer may dequeue and free the frame as soon as it is queued.
        uint frameTimestamp = frame.Timestamp;
        int payloadSize = (int)frame.TotalPayloadSize;
        // Видеокадр
        completeVideoQueue.Enqueue(frame);
        OnRtpFrameReceive(FrameType.Video, frameTimestamp, payloadSize);
      }
    }

    /// <summary>
    /// Получение видеофрейма из формируемых видеофреймов. Приоритет имеет последний сформированный видеофрейм,
    /// но если он не сформирован еще полностью, то оказывает часть - от начала очереди 
    /// </summary>
    /// <returns></returns>
    private RTPFrame InternalGetCompleteVideoFrame()
    {
      // Scans videoQueue oldest first. If the first valid frame is complete, it is returned at
      // once. If it is incomplete, it is held and returned only when a later frame is already
      // complete, tagged with MarkerMissingException; otherwise null is returned and everything
      // stays queued. Example: 1000 incomplete and 4000 complete gives 1000 with an error, and the
      // next call gives 4000; both incomplete gives null. Entries whose key differs from their
      // frame's timestamp are logged and removed.
      RTPFrame rtpVideoFrame = null;

      // After disposal, null is returned without touching videoQueue.
      if (!IsDisposed)
      {
        RTPFrame frame;
        // Bad keys are collected and removed after the loop, because removing from a
        // SortedDictionary while enumerating its keys makes the enumerator throw.
        List<uint> framesForRemove = new List<uint>();
        bool asCompleteLatest = false;
        foreach (uint timestamp in videoQueue.Keys)
        {
          #region Дополнительная проверка на корректность номера кадра

          frame = videoQueue[timestamp];
          // A key that disagrees with its frame's Timestamp is skipped so it is never chosen,
          // since a chosen frame is removed by frame.Timestamp.
          if (frame.Timestamp != timestamp)
          {
            try
            {
              log.WarnFormat(LogMessages.Log_DeviceVideoframesQueueTimestampViolation, 
                conString.ip, conString.channel, timestamp, frame.Timestamp);
            }
            catch { }
            framesForRemove.Add(timestamp);
            continue;
          }

          #endregion Дополнительная проверка на корректность номера кадра

          #region Если очередь только начинается или видеокадр полностью образован

          if ((null == rtpVideoFrame) && frame.IsComplete)
          {
            #region Если очередь только начинается, то формируем "полностью образованный видеокадр"

            rtpVideoFrame = frame;
            #endregion Если очередь только начинается, то формируем "полностью образованный видеокадр"

            #region Нахождение полностью сформированного
            completeFrameCount++;

            if (rtpVideoFrame is RTPFrame_JPEG jpgFrame)
            { 
              this.jpegHeader=jpgFrame.Jpeg_Header; 
            }

            // Only the oldest complete frame is taken; newer complete frames wait for later calls.
            break;

            #endregion Нахождение полностью сформированного
          }

          #region Последний сформированный видеокадр

          else if (null == rtpVideoFrame)
          {
            // The oldest frame is still being filled; scanning continues in case a newer complete
            // frame causes it to be released anyway.
            rtpVideoFrame = frame;
          }

          #endregion Последний сформированный видеокадр

          #region Видеокадр неполностью образован в памяти

          else if (frame.IsComplete)
          {
            // The older incomplete candidate is released in place of this complete frame, which
            // stays queued for the next call; the flag lets the candidate pass the completeness
            // check below.
            asCompleteLatest = true;
            lostVideoFrameCount++;
            // Records on the released frame that its end marker was not seen, locking the frame's
            // error collection while adding.
            lock (rtpVideoFrame.FrameError)
            {
              rtpVideoFrame.FrameError.Add(new MarkerMissingException(conString,
                rtpVideoFrame.Timestamp, rtpVideoFrame.SSRC));
            }
            break;
          }

          #endregion Видеокадр неполностью образован в памяти

          #endregion Если очередь только начинается или видеокадр полностью образован
        }

        #region Изымене видеокадра из памяти

        // An incomplete candidate with no newer complete frame behind it is not returned and stays
        // in videoQueue to keep filling.
        if ((null != rtpVideoFrame) && !rtpVideoFrame.IsComplete && !asCompleteLatest)
        {
          rtpVideoFrame = null;
        }
        else if (null != rtpVideoFrame)
        {
          lock (videoQueue)
          {
            // Only the returned frame leaves videoQueue; the caller then places it in
            // completeVideoQueue.
            videoQueue.Remove(rtpVideoFrame.Timestamp);
          }
        }

        #endregion Изымене видеокадра из памяти

        #region Удаление некорректных видеокадров (не соответствующих реальному замеру временной метки в заголовке)

        if (framesForRemove.Count > 0)
        {
          lock (videoQueue)
          {
            foreach (uint timestamp in framesForRemove)
            {
              videoQueue.Remove(timestamp);
            }
          }
        }

        #endregion Удаление некорректных видеокадров (не соответствующих реальному замеру временной метки в заголовке)
      }

      return rtpVideoFrame;
    }

    /// <summary>
    /// Возврат видеокадра в пул видеокадров
    /// </summary>
    /// <param name="frame"></param>
    public void FreeRTPVideoFrame(RTPFrame frame)
    {
      // Consumers return frames from GetNextVideoFrame here for reuse. A null frame makes SetFrame
      // throw ArgumentNullException, which is published with -999 in place of a timestamp; nothing
      // is thrown to the caller.
      try
      {
        if (videoPool != null) videoPool.SetFrame(frame);
      }
      catch (ThreadAbortException) { }
      catch (Exception internalException1)
      {
        ExceptionManager.Publish(new FreeRTPVideoFrameException(conString,
          frame != null ? (int)frame.Timestamp : -999, internalException1));
      }
    }

    /// <summary>
    /// Очистка очередей кадров по причине ошибок. В результате происходит "переформирование" внутренних очередей
    /// </summary>
    protected void ClearQueues()
    {
      // Puts the oldest finished video frame back into the pool and raises QueueCleared for it. It
      // then drops, from the head of completeAudioQueue, every audio frame whose FillTime is not
      // later than that frame's. Example: audio filled at 1, 2 and 3 with video at 2 drops audio 1
      // and 2 and keeps 3. With an empty video queue nothing is dropped, audio included.
      int frameForRemoveCount = 0;
      int audioFrameForRemoveCount = 0;
      completeVideoQueue.TryDequeue(out RTPFrame frameForRemove);
      if (frameForRemove != null)
      {
        frameForRemoveCount = 1;
        try
        {
          if (videoPool != null) videoPool.SetFrame(frameForRemove);
        }
        catch (ThreadAbortException) { }
        catch (Exception internalException1)
        {
          ExceptionManager.Publish(new SetFrame2PoolByQueueClearException(conString, (int)frameForRemove.Timestamp, "video", internalException1));
        }
        // Raised after SetFrame, so handlers see a frame already back in the pool with its packets
        // cleared.
        OnQueueCleared(frameForRemove);
        while (0 < completeAudioQueue.Count)
        {
          // Trimming stops at the first audio frame filled after the dropped video frame; frames
          // behind it are not examined.
          if (completeAudioQueue.TryPeek(out RTPFrame af) && (af.FillTime > frameForRemove.FillTime))
          {
            break;
          }
          completeAudioQueue.TryDequeue(out af);
          audioFrameForRemoveCount++;

          try
          {
            if (audioPool != null) audioPool.SetFrame(af);
          }
          catch (ThreadAbortException) { }
          catch (Exception internalException2)
          {
            ExceptionManager.Publish(new SetFrame2PoolByQueueClearException(conString, (int)frameForRemove.Timestamp, "audio", internalException2));
          }
        }

        if (log.IsDebugEnabled)
        {
          try
          {
            log.DebugFormat(LogMessages.Log_ClearFrameQueues, conString.ip, conString.channel, completeVideoQueue.Count,
              frameForRemoveCount, completeAudioQueue.Count, audioFrameForRemoveCount);
          }
          catch { }
        }
      }
    }

    /// <summary>
    /// Извлечение видеокадра из формируемого видеоряда
    /// </summary>
    /// <returns></returns>
    public RTPFrame GetNextVideoFrame()
    {
      // Returns null when no frame is finished. A returned frame is no longer in any queue here,
      // and FreeRTPVideoFrame puts it back into the pool.
      completeVideoQueue.TryDequeue(out RTPFrame rtpVideoFrame);
      if (rtpVideoFrame != null)
      {
        if (log.IsDebugEnabled)
        {
          try
          {
            log.DebugFormat(LogMessages.Log_VideoFrameDequeue,
              rtpVideoFrame.Timestamp, completeVideoQueue.Count);
          }
          catch { }
        }
      }
      return rtpVideoFrame;
    }

    /// <summary>
    /// Очистка очередей
    /// </summary>
    protected void ClearQueuesAndPools()
    {
      // Frames in both finished queues are discarded without returning to a pool and without
      // QueueCleared. Pool disposal errors are ignored, and the pools and in-progress dictionaries
      // are set to null, so a later GetVideoFrameFromPool fails on the pool's Count, publishes and
      // returns null.
      while (0 < completeVideoQueue.Count)
      {
        completeVideoQueue.TryDequeue(out RTPFrame frameForRemove);
      }

      while (0 < completeAudioQueue.Count)
      {
        completeAudioQueue.TryDequeue(out RTPFrame frameForRemove);
      }

      try
      {
        if (videoPool != null) { videoPool.Dispose(); }
      }
      catch { }
      finally { videoPool = null; }

      try
      {
        if (audioPool != null) { audioPool.Dispose(); }
      }
      catch { }
      finally { audioPool = null; }

      videoQueue = null;
      audioQueue = null;
    }

    /// <summary>
    /// Bounded queue of reusable frames, locked on the queue. SetFrame clears a frame's packets and
    /// keeps the frame only while fewer than capacity frames are held; extra frames are left
    /// unreferenced and counted. The count is logged as one warning and reset at the next
    /// successful insert or at Dispose. GetFrame returns null when the pool is empty.
    /// </summary>
    protected class FramePool : IDisposable
    {
      private readonly ConString conString;

      private readonly int capacity;

      /// <summary>
      /// Rejected frames since the last warning, with consecutive rejections of the same timestamp
      /// counted once. Example: with the pool full, frames with timestamps 5, 5 and 7 are rejected,
      /// giving 2.
      /// </summary>
      private int capacityExcessTotal;

      private readonly Queue<RTPFrame> pool;

      private uint lastCapacityExceedingTimestamp;

      private readonly string poolVid = "";

      public int Count
      {
        get
        {
          if (pool != null) return pool.Count;
          return 0;
        }
      }

      public FramePool(ConString conString, int capacity, string poolVid)
      {
        this.conString = conString;
        this.capacity = capacity;
        this.poolVid = poolVid;
        // Initial capacity equals the limit, so the backing array does not need to grow while the
        // pool fills.
        pool = new Queue<RTPFrame>(this.capacity);
      }

      public void SetFrame(RTPFrame frame)
      {
        // Thrown before the try, so the caller sees ArgumentNullException itself rather than a
        // SetFrame2PoolException.
        if (null == frame) throw new ArgumentNullException("frame");

        int currentPoolCapacity = 0;

        try
        {
          // Packets are cleared even when the pool is full and the frame is then dropped.
          frame.ClearPacketQueue();

          bool inserted = false;
          lock (pool)
          {
            currentPoolCapacity = pool.Count;
            // The count check and the Enqueue share one lock, so concurrent returns cannot push
            // the pool past capacity.
            if (currentPoolCapacity < capacity)
            {
              pool.Enqueue(frame);
              inserted = true;
            }
          }

          if (!inserted)
          {
            if (lastCapacityExceedingTimestamp != frame.Timestamp)
            {
              capacityExcessTotal++;
              lastCapacityExceedingTimestamp = frame.Timestamp;
            }
          }
          else if (capacityExcessTotal > 0)
          {
            // The first successful insert after an overflow reports the accumulated excess.
            LogCapacityExceeding();
          }
        }
        catch (ThreadAbortException) { }
        catch (Exception exc)
        {
          // Other failures are wrapped with the pool size read under lock, or 0 if the failure
          // happened before that read.
          throw new SetFrame2PoolException(conString, currentPoolCapacity, exc);
        }
      }

      public RTPFrame GetFrame()
      {
        RTPFrame rtpFrame = null;

        lock (pool)
        {
          if (pool.Count > 0)
          {
            // First in, first out: the frame returned longest ago is handed out first.
            rtpFrame = pool.Dequeue();
          }
        }

        return rtpFrame;
      }

      private void LogCapacityExceeding()
      {
        lock (pool)
        {
          // Rechecked under lock, so two callers do not both log and reset the same count.
          if (capacityExcessTotal > 0)
          {
            if (log.IsWarnEnabled)
            {
              try
              {
                log.WarnFormat(LogMessages.Log_PoolCapacityExceeding,
                  capacityExcessTotal, poolVid, capacity, conString.ip, conString.port);
              }
              catch { }
            }
            capacityExcessTotal = 0;
          }
        }
      }

      /// <summary>
      /// Reports any pending overflow before emptying; held frames are only released, not otherwise
      /// disposed.
      /// </summary>
      public void Dispose()
      {
        LogCapacityExceeding();
        lock (pool)
        {
          pool.Clear();
        }
      }
    }
  }
}
