/*
 * Replays the frames of one type from a source stream on a background thread, and hands each frame
 * to a callback close to its recorded time offset. Start launches the thread once and opens a gate
 * event. Stop closes the gate so the loop blocks without ending. Dispose cancels a token that
 * breaks every wait and clears the source under a lock. After a frame is fetched, CheckFrameTime
 * forces frame times and timestamps to keep rising, and works out a per-frame duration once. A
 * second class keeps resettable, clonable duration totals.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Threading;

using log4net;

using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordFileStream
{
    public class FrameWaiter : CheckDisposable
    {
        /// <summary>
        /// Guards every read of SourceStream and its reset in Dispose, so the worker never calls a
        /// source that Dispose is clearing at the same moment.
        /// </summary>
        private readonly System.Object sourceStreamLock = new object();
        public ISourceStream SourceStream { get; private set; }
        private readonly FrameType frameType;
        private readonly Action<RawFrame> sendFrameAction;
        private readonly String streamName = "";
        private CultureInfo cultureInfo = null;

        /// <summary>
        /// Added to every later frame's time once a frame failed to move forward; each correction
        /// is added on top, so shifts accumulate over the run.
        /// </summary>
        private TimeSpan frameTimeDifference = new TimeSpan(0);
        /// <summary>
        /// Stays zero until a duration is worked out. While it is zero, a non-advancing frame is
        /// moved to exactly previousFrameTime, and expectedTime does not move for frames that are
        /// not later than expected.
        /// </summary>
        private TimeSpan frameDuration = new TimeSpan(0);
        private DateTime previousFrameTime = DateTime.MinValue;
        private String currentFileName = "";
        private UInt32 previousFrameTimestamp = 0;
        private UInt32 frameTimestampDifference = 0;
        /// <summary>
        /// The step between the first two non-decreasing timestamps; a backwards timestamp is
        /// pushed to previous plus this step.
        /// </summary>
        private UInt32 frameTimestampIncrement = 0;
        /// <summary>
        /// Set means running and reset means paused; the infinite waits on it block while paused
        /// and end only through disposeToken, which throws OperationCanceledException.
        /// </summary>
        private ManualResetEventSlim processStopEvent = new ManualResetEventSlim();

        /// <summary>
        /// Non-null while a worker runs; the worker clears it in its finally block, which lets
        /// Start launch a new thread later.
        /// </summary>
        private volatile Thread processThread = null;

        private readonly Boolean disposed;
        private CancellationTokenSource disposeTokenSource = new CancellationTokenSource();
        private CancellationToken disposeToken;

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// sourceStream must not be null, because its StreamName is read at once. The culture is
        /// applied to the worker thread; if none is given and reading the application culture
        /// throws, a fixed culture is used and a warning is logged.
        /// </summary>
        public FrameWaiter(ISourceStream sourceStream, FrameType frameType, Action<RawFrame> sendFrameAction, CultureInfo cultureInfo = null)
        {
            this.SourceStream = sourceStream;
            streamName = this.SourceStream.StreamName;
            this.frameType = frameType;
            this.sendFrameAction = sendFrameAction;
            disposeToken = disposeTokenSource.Token;
            this.cultureInfo = cultureInfo;
            if (cultureInfo == null)
                try
                {
                    this.cultureInfo = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                }
                catch (Exception ex)
                {
                    this.cultureInfo = new CultureInfo("ru-RU");
                    try { log.WarnFormat(Messages.Log_FrameWaiterDefaultCultureUsed, streamName, this.cultureInfo.Name, ex.UnitedMessage()); }
                    catch { }
                }
        }

        /// <summary>
        /// A thread is created only when none is running; a second call while running just reopens
        /// the gate.
        /// </summary>
        public void Start()
        {
            if (!disposed && processThread == null)
            {
                this.previousFrameTime = DateTime.MinValue;
                processThread = new Thread(GetAndSendFrames) { CurrentCulture = cultureInfo, CurrentUICulture = cultureInfo, IsBackground = true };
                processThread.Start();
            }
            // The gate is set after the thread starts, so the worker may already be blocked in
            // Wait and is released here.
            processStopEvent.Set();
        }

        /// <summary>
        /// Only pauses: the thread stays alive, blocked on the gate, and resumes from the same
        /// frame after Start.
        /// </summary>
        public void Stop()
        {
            processStopEvent.Reset();
        }

        private void GetAndSendFrames()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Messages.Log_FrameWaiterSendingStart, frameType, streamName);
                }
                RawFrame frame = null;

                lock (sourceStreamLock)
                    if (SourceStream != null)
                        frame = SourceStream.GetFirstFrame(frameType);
                // Polls for the first frame every 10 ms while running; the infinite Wait returns
                // only when the gate is open and throws once disposal cancels the token.
                while ((frame == null) && processStopEvent.Wait(Timeout.Infinite, disposeToken))
                {
                    // Waiting on the token's handle ends the pause early when Dispose cancels.
                    disposeToken.WaitHandle.WaitOne(10);
                    lock (sourceStreamLock)
                        if (SourceStream != null)
                            frame = SourceStream.GetFirstFrame(frameType);
                }
                if (frame != null)
                {
                    currentFileName = frame.FileFullName;
                    if (log.IsDebugEnabled)
                        try { log.DebugFormat(Messages.Log_FrameWaiterFirstFrameReadSuccess, frameType, streamName, frame.FrameTime.ToString("HH:mm:ss.fff"), Path.GetFileName(frame.FileFullName)); }
                        catch { }
                }
                else // frame == null
                {
                    try { log.WarnFormat(Messages.Log_FrameWaiterFirstFrameReadFailure, frameType, streamName); }
                    catch { }
                }

                // Pacing state: startTime is the first frame's time, now is the wall clock at
                // start, and difference is media time skipped over gaps.
                TimeSpan waiting = default(TimeSpan);
                TimeSpan difference = new TimeSpan(0);
                DateTime startTime = frame.FrameTime;
                DateTime expectedTime = startTime;
                DateTime now = DateTime.Now;

                while ((frame != null) && (processStopEvent.Wait(Timeout.Infinite, disposeToken)))
                {
                    if (frame.FileFullName != currentFileName)
                    {
                        currentFileName = frame.FileFullName;
                        if (log.IsDebugEnabled)
                            try { log.DebugFormat(Messages.Log_FrameWaiterNextFileRead, frameType, Path.GetFileName(frame.FileFullName), streamName, frame.FrameTime.ToString("HH:mm:ss.fff")); }
                            catch { }
                    }

                    previousFrameTime = frame.FrameTime;
                    previousFrameTimestamp = frame.TimeStamp;
                    // The media time the replay has reached is the start time, plus skipped time,
                    // plus real elapsed time; waiting is how far the expected frame time lies
                    // ahead of it.
                    DateTime timingTime = startTime.Add(difference).Add(DateTime.Now - now);
                    waiting = expectedTime - timingTime;

                    // если "вперед" разница более 1 сек, то берем разницу и последовательный прирост продолжительности фреймов
                    if (waiting.TotalSeconds > 1)
                    {
                        // Example: if waiting is 5 s, the worker sleeps only 1 s and adds 4 s to
                        // difference, so later frames are measured as if those 4 s had passed and
                        // long gaps in the recording shrink to one second.
                        TimeSpan plusDifference = waiting;
                        waiting = TimeSpan.FromSeconds(1);
                        difference = difference.Add(plusDifference.Add(-waiting));
                    }

                    // A negative waiting means the replay is behind; the frame is sent at once and
                    // no extra catch-up happens.
                    if (waiting.TotalMilliseconds > 0)
                    {
                        disposeToken.WaitHandle.WaitOne(waiting);
                    }

                    SendFrame(frame);

                    // The next frame is polled every 1 ms while none is ready, with the same pause
                    // and cancellation handling as the first frame.
                    lock (sourceStreamLock)
                        if (SourceStream != null)
                            frame = SourceStream.GetNextFrame(frameType);
                    while ((frame == null) && processStopEvent.Wait(Timeout.Infinite, disposeToken))
                    {
                    disposeToken.WaitHandle.WaitOne(1);
                    lock (sourceStreamLock)
                        if (SourceStream != null)
                            frame = SourceStream.GetNextFrame(frameType);
                    }
                    if ((frame != null) && !disposeToken.IsCancellationRequested)
                    {
                        // A later frame resets expectedTime to its own time; otherwise
                        // expectedTime moves one frameDuration, e.g. expected 10:00:00.000 with 40
                        // ms duration and next frame 09:59:59.990 gives 10:00:00.040. This choice
                        // uses the frame time before CheckFrameTime shifts it.
                        if (expectedTime < frame.FrameTime)
                            expectedTime = frame.FrameTime;
                        else
                            expectedTime = expectedTime.Add(frameDuration);
                        // Corrections are applied after the frame is fetched and before it is
                        // paced and sent on the next pass.
                        CheckFrameTime(frame);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Other failures are published and end the thread; Start can then run it again,
                // because the finally block clears processThread.
                try { ExceptionManager.Publish(new FrameWaiterGetAndSendFramesException(frameType, streamName, ex)); }
                catch { }
            }
            finally
            {
                processThread = null;
                if (log.IsDebugEnabled)
                {
                    try { log.DebugFormat(Messages.Log_FrameWaiterSendingStop, frameType, streamName); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Example: previous 10:00:00.000, duration 40 ms, incoming 09:59:59.900 gives a correction
        /// of 140 ms. The frame becomes 10:00:00.040, and 140 ms is added to every later frame.
        /// </summary>
        private void CheckFrameTime(RawFrame frame)
        {
            // ВРЕМЯ ФРЕЙМА
            if (frameTimeDifference.Ticks > 0)
                frame.FrameTime = frame.FrameTime.Add(frameTimeDifference);

            // Frames with a minimum time skip the time checks entirely.
            if (frame.FrameTime != DateTime.MinValue)
                if (frame.FrameTime <= previousFrameTime)
                {
                    var expectedTime = previousFrameTime.Add(frameDuration);
                    var minimumTime = frame.FrameTime;
                    var timeCorrection = expectedTime - minimumTime;
                    frame.FrameTime = frame.FrameTime.Add(timeCorrection);
                    frameTimeDifference = frameTimeDifference.Add(timeCorrection);
                    try { log.WarnFormat(Messages.Log_TimeIncreasingViolation, streamName, expectedTime.ToString("HH:mm:ss.fff"), minimumTime.ToString("HH:mm:ss.fff"), frameTimeDifference.ToString("c")); }
                    catch { }
                }
                else if (frameDuration.Ticks == 0)
                    CalculateFrameDuration(frame);

            // СТАМП ФРЕЙМА
            if (frameTimestampDifference > 0)
                frame.TimeStamp += frameTimestampDifference;

            // Example: previous 9000, increment 3000, incoming 1000 gives a correction of 11000,
            // so the frame is stamped 12000 and later stamps are raised by 11000.
            if (frame.TimeStamp < previousFrameTimestamp)
            {
                var timestampCorrection = previousFrameTimestamp + frameTimestampIncrement - frame.TimeStamp;
                frame.TimeStamp += timestampCorrection;
                frameTimestampDifference += timestampCorrection;
                try { log.WarnFormat(Messages.Log_TimestampIncreasingViolation, streamName, frameTimestampDifference); }
                catch { }
            }
            else if (frameTimestampIncrement == 0)
                frameTimestampIncrement = frame.TimeStamp - previousFrameTimestamp;
        }

        /// <summary>
        /// Frames with zero length are dropped. The callback runs on the worker thread, so its run
        /// time delays the pacing of the next frame.
        /// </summary>
        private void SendFrame(RawFrame frame)
        {
            if (frame.Length > 0)
                if (sendFrameAction != null)
                    sendFrameAction(frame);
        }

        private void CalculateFrameDuration(RawFrame frame)
        {
            // Unknown frame types only log, leave frameDuration at zero, and are tried again on
            // each advancing frame.
            switch (frameType)
            {
                case FrameType.Audio:
                    CalculateAudioFrameDuration(frame);
                    break;
                case FrameType.Video:
                case FrameType.VideoP:
                case FrameType.VideoI:
                    CalculateVideoFrameDuration(frame);
                    break;
                default:
                    try { log.WarnFormat("Вычисление продолжительности фреймов типа {0} в потоке {1} не реализовано.", frameType, streamName); }
                    catch { }
                    break;
            }
        }

        /// <summary>
        /// Duration from the stream's frame rate, in whole milliseconds: 25 fps gives
        /// floor(1000/25) = 40 ms, and 30 fps gives floor(33.3) = 33 ms. A rate above 1000 floors
        /// to 0 and is rejected.
        /// </summary>
        private void CalculateVideoFrameDuration(RawFrame frame)
        {
            try
            {
                if (SourceStream == null)
                {
                    try { log.WarnFormat("В потоке {0} отсутствует интерфейс к потоку фреймов.", streamName); }
                    catch { }
                }
                else
                {
                    var frameRate = SourceStream.CalculateVideoFrameRate();
                    if (frameRate <= 0)
                    {
                        try { log.WarnFormat("В потоке {0} не определена частота видеокадров.", streamName); }
                        catch { }
                    }
                    else
                    {
                        var frameInterval = Math.Floor(1000 / frameRate);
                        if (frameInterval <= 0)
                        {
                            try { log.WarnFormat("В потоке {0} не удалось вычислить продолжительность видеофрейма (частота видеокадров {1}).", streamName, frameRate); }
                            catch { }
                        }
                        else
                        {
                            frameDuration = new TimeSpan(0, 0, 0, 0, (int)frameInterval);
                            if (log.IsInfoEnabled)
                                try { log.InfoFormat("В потоке {0} вычислена продолжительность одного видеофрейма: {1}.", streamName, frameDuration.ToString("c")); }
                                catch { }
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                try { log.WarnFormat("Ошибка при попытке вычисления продолжительности одного видеофрейма из описания видео потока {0}: {1}.", streamName, ex.UnitedMessage()); }
                catch { }
            }

            // Fallback when the rate gives nothing: the gap to the previous frame, which is
            // positive because this runs only for a frame later than previousFrameTime.
            if ((frameDuration.Ticks == 0) && (previousFrameTime != DateTime.MinValue))
            {
                frameDuration = frame.FrameTime - previousFrameTime;
                try { log.WarnFormat("В потоке {0} продолжительность одного видеофрейма вычисляется по разнице времени соседних фреймов: {1}.", streamName, frameDuration.ToString("c")); }
                catch { }
            }
        }

        /// <summary>
        /// Duration from the audio format: the samples in one frame are divided by samples per
        /// millisecond, then floored. For example, 44100 Hz with 1024 samples gives
        /// floor(1024/44.1) = 23 ms, and 8000 Hz with 160 samples gives 20 ms.
        /// </summary>
        private void CalculateAudioFrameDuration(RawFrame frame)
        {
            try
            {
                if (frame.AudioFormat == StreamFormat.NONE)
                {
                    try { log.WarnFormat("В потоке {0} не определён формат аудио (источник {1}).", streamName, Path.GetFileName(frame.FileFullName)); }
                    catch { }
                }
                else
                {
                    // Converted to samples per millisecond, so the division below yields
                    // milliseconds directly.
                    var samplesPerSecond = frame.WaveFormat.nSamplesPerSec / 1000.0;
                    if (samplesPerSecond <= 0)
                    {
                        try { log.WarnFormat("В потоке {0} не определено количество аудиосемплов в секунду (источник {1}).", streamName, Path.GetFileName(frame.FileFullName)); }
                        catch { }
                    }
                    else
                    {
                        int unitSamples = frame.ContentPtr != IntPtr.Zero ? AudioVideoFormats.Audio.UnitSamples(frame.AudioFormat, frame.Content, frame.Length, 0, frame.AudioCodecExtraData) : AudioVideoFormats.Audio.UnitSamples(frame.AudioFormat, frame.ContentPtr, frame.Length, frame.AudioCodecExtraData);
                        if (unitSamples <= 0)
                        {
                            try { log.WarnFormat("В потоке {0} не определено количество семплов в одном аудиофрейме (источник {1}, формат аудио {2}).", streamName, Path.GetFileName(frame.FileFullName), frame.AudioFormat); }
                            catch { }
                        }
                        else
                        {
                            // Frames holding fewer samples than one millisecond floor to 0, and
                            // the code then falls back to the neighbour gap.
                            var frameInterval = Math.Floor(unitSamples / samplesPerSecond);
                            if (frameInterval <= 0)
                            {
                                try { log.WarnFormat("В потоке {0} не удалось вычислить продолжительность аудиофрейма (источник {1}, формат аудио {2}, семплов в секунду {3}, семплов в одном аудиофрейме {4}).", streamName, Path.GetFileName(frame.FileFullName), frame.AudioFormat, frame.WaveFormat.nSamplesPerSec, unitSamples); }
                                catch { }
                            }
                            else
                            {
                                frameDuration = new TimeSpan(0, 0, 0, 0, (int)frameInterval);
                                if (log.IsInfoEnabled)
                                    try { log.InfoFormat("В потоке {0} вычислена продолжительность одного аудиофрейма: {1}.", streamName, frameDuration.ToString("c")); }
                                    catch { }
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                try { log.WarnFormat("Ошибка при попытке вычисления продолжительности одного аудиофрейма из описания аудио потока {0}: {1}.", streamName, ex.UnitedMessage()); }
                catch { }
            }

            // Same neighbour-gap fallback as for video, used when format data gives no duration.
            if ((frameDuration.Ticks == 0) && (previousFrameTime != DateTime.MinValue))
            {
                frameDuration = frame.FrameTime - previousFrameTime;
                try { log.WarnFormat("В потоке {0} продолжительность одного аудиофрейма вычисляется по разнице времени соседних фреймов: {1}.", streamName, frameDuration.ToString("c")); }
                catch { }
            }
        }

        #region IDisposable

        /// <summary>
        /// Cancelling first makes every pending wait throw so the worker exits. Clearing
        /// SourceStream under the lock lets any Get call already in progress finish before the
        /// source is dropped.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                disposeTokenSource?.Cancel();

                lock (sourceStreamLock)
                    SourceStream = null;

                disposeTokenSource?.Dispose();
            }
            // The source reference is cleared on both paths, so later Dispose calls skip Cancel
            // and Dispose through the null checks.
            disposeTokenSource = null;
        }
        #endregion IDisposable
    }

    /// <summary>
    /// Holds eight duration totals for source stream operations. Clear zeroes all eight, and Clone
    /// copies each of them into a new instance whose constructor has already zeroed them.
    /// </summary>
    public class SourceStreamOperationStatistic : ICloneable
    {
        public TimeSpan CreateFrameStreamDuration { get; set; }
        public TimeSpan OpenFrameStreamDuration { get; set; }
        public TimeSpan UnionFrameStatisticDuration { get; set; }
        public TimeSpan FrameStreamCreateFrameStatisticDuration { get; set; }
        public TimeSpan FrameStreamProcessingFrameStatisticDuration { get; set; }
        public TimeSpan FrameStreamCheckParametersDuration { get; set; }
        public TimeSpan FrameStreamAnalizeMetadataDuration { get; set; }
        public TimeSpan LockWaitDuration { get; set; }

        public SourceStreamOperationStatistic()
        {
            Clear();
        }

        public void Clear()
        {
            CreateFrameStreamDuration = new TimeSpan(0);
            OpenFrameStreamDuration = new TimeSpan(0);
            UnionFrameStatisticDuration = new TimeSpan(0);
            FrameStreamCreateFrameStatisticDuration = new TimeSpan(0);
            FrameStreamProcessingFrameStatisticDuration = new TimeSpan(0);
            FrameStreamCheckParametersDuration = new TimeSpan(0);
            FrameStreamAnalizeMetadataDuration = new TimeSpan(0);
            LockWaitDuration = new TimeSpan(0);
        }

        public object Clone()
        {
            return new SourceStreamOperationStatistic()
            {
                CreateFrameStreamDuration = new TimeSpan(CreateFrameStreamDuration.Ticks),
                UnionFrameStatisticDuration = new TimeSpan(UnionFrameStatisticDuration.Ticks),
                OpenFrameStreamDuration = new TimeSpan(OpenFrameStreamDuration.Ticks),
                FrameStreamCreateFrameStatisticDuration = new TimeSpan(FrameStreamCreateFrameStatisticDuration.Ticks),
                FrameStreamProcessingFrameStatisticDuration = new TimeSpan(FrameStreamProcessingFrameStatisticDuration.Ticks),
                FrameStreamCheckParametersDuration = new TimeSpan(FrameStreamCheckParametersDuration.Ticks),
                FrameStreamAnalizeMetadataDuration = new TimeSpan(FrameStreamAnalizeMetadataDuration.Ticks),
                LockWaitDuration = new TimeSpan(LockWaitDuration.Ticks)
            };
        }
    }
}
