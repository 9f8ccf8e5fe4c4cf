/*
 * Plays a recorder channel's archive as a frame stream by sending playback commands to the device
 * and receiving the frames over an RTSP source. A seek first looks for a matching I-frame among
 * the frames already buffered. If none fits, it empties the buffer, restarts device playback at
 * the wanted time and waits up to five seconds for the first video frame. Frames arrive in
 * RtspSource_NewFrame, which rebases each timestamp into archive time and appends it to
 * receivedFrames, and GetFrame and GetNextFrame take frames from the front. Device playback is
 * paused when more than 50 frames are buffered and resumed once the count drops below 50. Consumed
 * RawFrame objects are recycled through frameBlanking.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BDRSeries
{
    public class FrameStreamBDR : FrameStream
    {
        /// <summary>
        /// Returned by the seek when no position is available. A valid position is an index into
        /// receivedFrames.
        /// </summary>
        const int INVALID_POSITION = -1;
        /// <summary>
        /// Once receivedFrames holds more than this many frames, NewFrame pauses device playback.
        /// GetNextFrame resumes it when the count falls below this value.
        /// </summary>
        const int RECEIVED_FRAMES_QUEUE_LIMIT = 50;

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// An empty key means no device playback session is open. SetDevicePlaybackStop checks for
        /// this.
        /// </summary>
        string playbackKey = "";
        CommonDeviceContextBDR nvrDeviceContext;
        List<TimeSpanBound> recordBounds;
        /// <summary>
        /// The record bound that contains the current playback time. RecalculateFrameTime moves it
        /// to the next bound when video time passes its end.
        /// </summary>
        TimeSpanBound currentRecordBound;
        RTSPSource rtspSource;
        bool isRtspSourcePaused;
        readonly object rtspSourceStateLock = new object();

        /// <summary>
        /// Buffered frames in arrival order. The first node is position 0 for GetFrame.
        /// </summary>
        LinkedList<RawFrame> receivedFrames = new LinkedList<RawFrame>();
        /// <summary>
        /// Pool of spent RawFrame objects that GetQueuedFrameBlank hands out again.
        /// </summary>
        LinkedList<RawFrame> frameBlanking = new LinkedList<RawFrame>();
        /// <summary>
        /// Reset on every playback start and set by the first video frame that follows. The seek
        /// waits on it.
        /// </summary>
        ManualResetEventSlim firstIntraFrameReceived = new ManualResetEventSlim();

        /// <summary>
        /// MinValue means no frame of that kind has arrived since the last playback start. The
        /// first video and audio timestamps are recorded here and measured against
        /// frameStreamStartTime.
        /// </summary>
        DateTime rtspSourceVideoStartTime = DateTime.MinValue;
        DateTime rtspSourceAudioStartTime = DateTime.MinValue;
        DateTime frameStreamStartTime = DateTime.MinValue;
        readonly object timeStatisticLock = new object();

        /// <summary>
        /// The bounds are copied, and they must not be empty: recordBounds[0] throws on an empty
        /// list. The stream's span runs from the first bound's low end to the last bound's high
        /// end.
        /// </summary>
        internal FrameStreamBDR(string fileName, CommonDeviceContextBDR nvrDeviceContext,  int channel,  List<TimeSpanBound> recordBounds)
        {
            FileName = FileFullName = fileName;
            this.nvrDeviceContext = nvrDeviceContext;
            this.channel = channel;
            this.recordBounds = new List<TimeSpanBound>(recordBounds);
            firstFrameTime = recordBounds[0].lowBound;
            lastFrameTime = recordBounds.Last().highBound;
        }

        public override void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            var indexTable = withoutIndexTable;
            base.Open(withAudioCompensation, indexTable, withVideoCompensation);

            // Forces isOpen to true whatever base.Open decided.
            if (!isOpen)
            {
                isOpen = true;
            }
        }

        /// <summary>
        /// Ends any previous device session before registering a new key and starting playback at
        /// startTime. After that it clears the seek event and the timing state, so the next frames
        /// are timed from startTime.
        /// </summary>
        void SetDevicePlaybackStart(DateTime startTime)
        {
            SetDevicePlaybackStop();

            playbackKey = nvrDeviceContext.PlaybackAuthorityRegister();
            nvrDeviceContext.PlaybackStart(playbackKey, startTime, 0, 1d);

            if (log.IsDebugEnabled)
            {
                log.DebugFormat("Отправлена команда позиционирования на [{0}] в архиве канала {1} регистратора {2}.", startTime.ToString("dd.MM.yyyy HH:mm:ss"), channel, nvrDeviceContext.ConString.ip);
            }

            firstIntraFrameReceived.Reset();

            lock (timeStatisticLock)
            {
                frameStreamStartTime = startTime;
                rtspSourceAudioStartTime = rtspSourceVideoStartTime = DateTime.MinValue;
                // Find returns null when startTime falls in a gap between bounds. In that case
                // RecalculateFrameTime never switches bounds.
                currentRecordBound = recordBounds.Find(b => b.lowBound <= startTime && startTime <= b.highBound);
            }

            // If an RTSP source already exists it is kept and simply carries the repositioned
            // stream, because StartRtspSource only creates a source when there is none.
            StartRtspSource();
        }

        /// <summary>
        /// The finally clears the key even if stop or unregister throws, so a failed session is not
        /// stopped twice. The exception still reaches the caller.
        /// </summary>
        void SetDevicePlaybackStop()
        {
            if (!string.IsNullOrEmpty(playbackKey))
            {
                try
                {
                    nvrDeviceContext.PlaybackStop(playbackKey);
                    nvrDeviceContext.PlaybackAuthorityUnregister(playbackKey);
                }
                finally
                {
                    playbackKey = "";
                }
            }
        }

        /// <summary>
        /// Does nothing if the stream is disposed or a source already exists. Otherwise it builds a
        /// TCP source and copies the video and audio format details from it before subscribing to
        /// its events and starting it.
        /// </summary>
        void StartRtspSource()
        {
            if (IsDisposed)
                return;

            if(rtspSource == null)
            {
                var streamInfo = new StreamInfo()
                {
                    RtspPort = nvrDeviceContext.RtspPort,
                    TransportProtocolType = NET_PROTOCOL_TYPE.TCP,
                };

                rtspSource = new RTSPSource(string.Format("CH{0}MPB", Channel), nvrDeviceContext.ConString, streamInfo);

                videoFormat = rtspSource.StreamInfo.VideoFormat;
                if (rtspSource.StreamInfo.VideoCodecExtraData != null)
                {
                    // The extra data and resolution are cloned so this stream keeps its own
                    // copies. The resolution may still be empty at this point; NewFrame fills it
                    // in later.
                    videoCodecExtraData = (byte[])rtspSource.StreamInfo.VideoCodecExtraData.Clone();
                }
                if (rtspSource.StreamInfo.Resolution != null)
                {
                    videoResolution = (VideoResolution)rtspSource.StreamInfo.Resolution.Clone();
                }

                audioFormat = rtspSource.StreamInfo.AudioFormat;
                waveFormatEx = rtspSource.StreamInfo.GetWaveFormat();
                if (rtspSource.StreamInfo.AudioCodecExtraData != null)
                {
                    audioCodecExtraData = (byte[])rtspSource.StreamInfo.AudioCodecExtraData.Clone();
                }

                rtspSource.CameraStreamStateChanged += RtspSource_CameraStreamStateChanged;
                rtspSource.NewFrame += RtspSource_NewFrame;
                rtspSource.Start("", "", 0);

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Отправлена RTSP-команда старта воспроизведения архива канала {0} регистратором {1}.", channel, nvrDeviceContext?.ConString?.ip);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread after a stream error and replaces the source with a new one. The
        /// paused flag is cleared because the new source has not been paused. A
        /// ThreadAbortException is dropped. Any other error is wrapped and published, and a failure
        /// while publishing is ignored so the background task ends quietly.
        /// </summary>
        void RestartRtspSource()
        {
            if (!IsDisposed)
            {
                try
                {
                    DisposeRtspSource();
                    isRtspSourcePaused = false;

                    StartRtspSource();
                }
                catch (ThreadAbortException)
                {
                    //这几次清理线程都是用户操作引起
                    //直接丢弃异常
                }
                catch (Exception ex)
                {
                    try
                    {
                        var restartDeviceConnectionException = new RestartRtspSourceException(nvrDeviceContext.ConString.ip, Channel, ex);
                        ExceptionManager.Publish(restartDeviceConnectionException);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Runs under rtspSourceStateLock, so two overlapping pause tasks send only one device
        /// command. The flag is set only after the command succeeds, which means a failed pause
        /// leaves it false and the next overflowing frame tries again.
        /// </summary>
        void PauseRtspSource()
        {
            lock (rtspSourceStateLock)
            {
                if (!isRtspSourcePaused)
                {
                    try
                    {
                        nvrDeviceContext.PlaybackPause(playbackKey);
                        isRtspSourcePaused = true;

                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat("Воспроизведение архива канала {0} регистратором {1} поставлено на паузу, количество фреймов в очереди: {2}.", channel, nvrDeviceContext.ConString.ip, receivedFrames.Count);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        //Это может быть вызвано нормальным Dispose
                        //Игнорируем любое исключение
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            var pauseDeviceConnectionException = new PauseRtspSourceException(nvrDeviceContext.ConString.ip, Channel, ex);
                            ExceptionManager.Publish(pauseDeviceConnectionException);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors PauseRtspSource. The flag is cleared only when the device accepts the resume, so
        /// GetNextFrame can retry if the resume fails.
        /// </summary>
        void ResumeRtspSource()
        {
            lock (rtspSourceStateLock)
            {
                if (isRtspSourcePaused)
                {
                    try
                    {
                        nvrDeviceContext.PlaybackResume(playbackKey);
                        isRtspSourcePaused = false;

                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat("Воспроизведение архива канала {0} регистратором {1} возобновлено, количество фреймов в очереди: {2}.", channel, nvrDeviceContext.ConString.ip, receivedFrames.Count);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        //Это может быть вызвано нормальным Dispose
                        //Игнорируем любое исключение
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            var resumeDeviceConnectionException = new ResumeRtspSourceException(nvrDeviceContext.ConString.ip, Channel, ex);
                            ExceptionManager.Publish(resumeDeviceConnectionException);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A time before the stream's start is clamped to the start for After and KeyFrame, and
        /// gives INVALID_POSITION for any other direction. A time after the end always gives
        /// INVALID_POSITION.
        /// </summary>
        public override long GetNearIntraPosition(DateTime wantedDateTime, PositionSeekType direct)
        {
            if (IsDisposed)
                return INVALID_POSITION;

            var position = INVALID_POSITION;

            try
            {
                var seekTime = wantedDateTime;

                if (seekTime < firstFrameTime)
                {
                    switch (direct)
                    {
                        case PositionSeekType.After:
                        case PositionSeekType.KeyFrame:
                            seekTime = firstFrameTime;
                            break;

                        default:
                            return INVALID_POSITION;
                    }
                }

                if (lastFrameTime < wantedDateTime)
                    return INVALID_POSITION;

                //Поиск в уже полученных фреймах
                if (0 < receivedFrames.Count && receivedFrames.First.Value.FrameTime <= wantedDateTime && wantedDateTime <= receivedFrames.Last.Value.FrameTime)
                {
                    lock (receivedFrames)
                    {
                        DateTime prevDt = DateTime.MinValue;
                        int prevIndex = -1;
                        foreach (var c in receivedFrames
                            .Select((f, i) => new { Frame = f, Index = i })
                            .Where(c => c.Frame.Type == FrameType.VideoI)
                            .OrderBy(c => c.Frame.FrameTime))
                        {
                            // An exact match wins in every direction. Previous keeps the last
                            // I-frame before the seek time. After takes the first I-frame past it.
                            if (c.Frame.FrameTime == seekTime)
                            {
                                position = c.Index;
                                break;
                            }
                            else if(c.Frame.FrameTime < seekTime && direct == PositionSeekType.Previous)
                            {
                                position = c.Index;
                                continue;
                            }
                            else if(seekTime < c.Frame.FrameTime)
                            {
                                switch(direct)
                                {
                                    case PositionSeekType.Previous:
                                        break;
                                    case PositionSeekType.After:
                                        position = c.Index;
                                        break;
                                    // KeyFrame picks whichever neighbour is nearer, and a tie goes
                                    // to the later frame. For example, seeking 10:00:05 with
                                    // I-frames at 10:00:03 and 10:00:08 gives 2s against 3s, so
                                    // the earlier frame's index is chosen.
                                    case PositionSeekType.KeyFrame:
                                        //Ищем ближайший интрафрейм
                                        if (prevDt == DateTime.MinValue)
                                            position = c.Index;
                                        else if ((seekTime - prevDt) < (c.Frame.FrameTime - seekTime))
                                            position = prevIndex;
                                        else
                                            position = c.Index;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (position != INVALID_POSITION)
                                break;

                            // The previous I-frame is updated only while no position is chosen, so
                            // KeyFrame compares against the last I-frame before the seek time.
                            prevDt = c.Frame.FrameTime;
                            prevIndex = c.Index;
                        }
                    }
                }

                //Если в полученных фреймах ничего не нашлось, отправляем регистратору найти и начать предварительное воспроизведение
                if (position == INVALID_POSITION)
                {
                    lock (receivedFrames)
                    {
                        // Buffered frames go back to the pool before the device is repositioned,
                        // so stale frames cannot be read after the seek.
                        while (0 < receivedFrames.Count)
                        {
                            SetQueuedFrameBlank(receivedFrames.First.Value);
                            receivedFrames.RemoveFirst();
                        }
                    }

                    SetDevicePlaybackStart(seekTime);
                    // The wait ends when the first video frame arrives, after 5000 ms, or when
                    // cancelToken fires; cancellation throws and is turned into INVALID_POSITION
                    // below. Position 0 is returned even after a timeout, and in that case
                    // GetFrame returns false if nothing has been buffered yet.
                    firstIntraFrameReceived.Wait(5000, cancelToken);
                    position = 0;
                }
            }
            catch (OperationCanceledException)
            {
                return INVALID_POSITION;
            }
            catch
            {
                throw;
            }
            

            return position;
        }

        /// <summary>
        /// Takes the frame at the given index and removes it together with every frame before it,
        /// because the loop runs position+1 times. For example, position 2 with 5 frames queued
        /// removes 3 frames and leaves 2. The frame is copied into the caller's object and the
        /// buffered instance is returned to the pool.
        /// </summary>
        public override bool GetFrame(long position, RawFrame frame)
        {
            bool result = false;
            RawFrame pulledFrame = null;

            lock (receivedFrames)
            {
                if(position < receivedFrames.Count)
                {
                    pulledFrame = receivedFrames.ElementAt<RawFrame>((int)position);
                    for(int i=0; i <= Math.Min(position, receivedFrames.Count - 1); i++)
                    {
                        receivedFrames.RemoveFirst();
                    }
                }
            }

            if(pulledFrame != null)
            {
                pulledFrame.CopyTo(frame);
                SetQueuedFrameBlank(pulledFrame);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Removes frames from the front until one matches the requested type. Unknown accepts any
        /// frame, and Video accepts any video frame.
        /// </summary>
        public override bool GetNextFrame(RawFrame frame, FrameType type = FrameType.Unknown)
        {
            bool result = false;
            RawFrame nextFrame = null;

            while (0 < receivedFrames.Count)
            {
                nextFrame = receivedFrames.First.Value;

                lock (receivedFrames)
                {
                    receivedFrames.RemoveFirst();
                }

                if (type == FrameType.Unknown ||
                    nextFrame.Type == type ||
                    (type == FrameType.Video && nextFrame.IsVideo))
                {
                    break;
                }

                nextFrame = null;
            }

            if (nextFrame != null)
            {
                nextFrame.CopyTo(frame);
                SetQueuedFrameBlank(nextFrame);
                result = true;

                // Resuming runs on a pool thread so the consumer does not wait on the device
                // command.
                if (receivedFrames.Count < RECEIVED_FRAMES_QUEUE_LIMIT && isRtspSourcePaused)
                {
                    Task.Run(() =>
                    {
                        ResumeRtspSource();
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// On an error the restart runs on a pool thread rather than inside the source's own event
        /// callback, because the restart disposes that source.
        /// </summary>
        void RtspSource_CameraStreamStateChanged(StreamState state, string note)
        {
            if (state == StreamState.Error && !IsDisposed)
            {
                log.WarnFormat("Выполняется переподключение к регистратору {0} для воспроизведения архива канала {1}.", nvrDeviceContext.ConString.ip, channel);
                Task.Run(() =>
                {
                    RestartRtspSource();
                });
            }
        }

        void RtspSource_NewFrame(object sender, StreamFrame frame)
        {
            if (IsDisposed)
                return;

            // The dispose state is checked again under InternalDisposeLockObject, because Dispose
            // and Close take the same lock.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                // Frames are dropped until the source reports a non-empty resolution.
                if (videoResolution == null || videoResolution.IsEmpty)
                {
                    if (rtspSource?.StreamInfo?.Resolution != null && !rtspSource.StreamInfo.Resolution.IsEmpty)
                    {
                        videoResolution = (VideoResolution)rtspSource.StreamInfo.Resolution.Clone();
                    }
                    else
                    {
                        return;
                    }
                }

                // After each playback start, audio is dropped until the first I- or P-frame
                // arrives. That frame sets the event the seek waits for.
                if (!firstIntraFrameReceived.IsSet)
                {
                    switch (frame.Type)
                    {
                        case FrameType.VideoI:
                        case FrameType.VideoP:
                            firstIntraFrameReceived.Set();
                            break;

                        default:
                            return;
                    }
                }

                var rawFrame = GetQueuedFrameBlank();
                rawFrame.Type = frame.Type;
                rawFrame.FrameTime = RecalculateFrameTime(frame.FrameTime, frame.IsVideo);
                rawFrame.Fill(frame.Content, frame.Length, this, 0, false, 0);
                lock (receivedFrames)
                {
                    receivedFrames.AddLast(rawFrame);
                }

                //due to rtspSource plays faster than application consumes raw frames in device speed, 
                //cache frames is out of control, if too many frames are coming out of device, they are 
                //waiting in received frame cache, from memory, frames are losing. to fix this, rtspSource 
                //has to pause if cache is full, resume if cache has rooms.
                if (RECEIVED_FRAMES_QUEUE_LIMIT < receivedFrames.Count && !isRtspSourcePaused)
                {
                    Task.Run(() =>
                    {
                        PauseRtspSource();
                    });
                }
            }
        }

        /// <summary>
        /// Maps a source timestamp to archive time as the request time plus the time elapsed since
        /// the first frame of that kind. For example, with a start time of 10:00:00, a first video
        /// timestamp of 500.0s and a frame timestamp of 502.4s, the result is 10:00:02.4.
        /// </summary>
        DateTime RecalculateFrameTime(DateTime receivedFrameTime, bool isVideo)
        {
            DateTime result = receivedFrameTime;

            lock(timeStatisticLock)
            {
                //由于回放启动后，播放的GOP首帧可能为任意帧，所以需要统计任意帧/音频/视频，然后根据开始位置偏移相关时间
                if (isVideo)
                {
                    if (rtspSourceVideoStartTime == DateTime.MinValue)
                    {
                        rtspSourceVideoStartTime = receivedFrameTime;
                    }

                    //Ideally, rtsp offset is frameStreamStartTime + (receivedFrameTime - rtspSourceVideoStartTime)

                    result = frameStreamStartTime.Add(receivedFrameTime - rtspSourceVideoStartTime);

                    //BDR设备，若播放连续的多个归档，RTSP流是不间断的将多个文件合并发送，FrameStream中，需要根据目前位置切换文件相关信息
                    if (currentRecordBound != null && currentRecordBound.highBound < result )
                    {
                        int boundIndex = recordBounds.IndexOf(currentRecordBound);
                        // On the last bound there is nothing to move to, so times keep running
                        // past its end.
                        if (boundIndex < recordBounds.Count - 1)
                        {
                            TimeSpan addition = recordBounds[boundIndex+1].lowBound - currentRecordBound.highBound;

                            currentRecordBound = recordBounds[boundIndex + 1];

                            frameStreamStartTime = frameStreamStartTime.Add(addition);

                            result = result.Add(addition);
                        }
                    }
                }
                else
                {
                    // Audio keeps its own first timestamp because the first audio and video frames
                    // can carry different times. Audio does not trigger bound switching.
                    if (rtspSourceAudioStartTime == DateTime.MinValue)
                    {
                        rtspSourceAudioStartTime = receivedFrameTime;
                    }

                    result = frameStreamStartTime.Add(receivedFrameTime - rtspSourceAudioStartTime);
                }
            }

            return result;
        }

        /// <summary>
        /// Reuses a pooled frame when there is one and allocates a new one otherwise.
        /// </summary>
        RawFrame GetQueuedFrameBlank()
        {
            RawFrame frameBlank = null;
            lock (frameBlanking)
            {
                if (0 < frameBlanking.Count)
                {
                    frameBlank = frameBlanking.First.Value;
                    frameBlanking.RemoveFirst();
                }
            }

            if (frameBlank == null)
            {
                frameBlank = new RawFrame();
            }

            return frameBlank;
        }

        void SetQueuedFrameBlank(RawFrame frame)
        {
            lock (frameBlanking)
            {
                frameBlanking.AddLast(frame);
            }
        }

        /// <summary>
        /// The handlers are removed before Dispose so that late events do not reach this stream.
        /// Errors are ignored, and the field is nulled in finally so the next StartRtspSource
        /// creates a new source.
        /// </summary>
        void DisposeRtspSource()
        {
            if (rtspSource != null)
            {
                try
                {
                    rtspSource.CameraStreamStateChanged -= RtspSource_CameraStreamStateChanged;
                    rtspSource.NewFrame -= RtspSource_NewFrame;
                    rtspSource.Dispose();
                }
                catch
                {

                }
                finally
                {
                    rtspSource = null;
                }
            }
        }

        /// <summary>
        /// The device session is stopped and the source disposed under InternalDisposeLockObject,
        /// so this cannot overlap a running NewFrame handler.
        /// </summary>
        public override void Close()
        {
            base.Close();
            lock (InternalDisposeLockObject)
            {
                SetDevicePlaybackStop();
                DisposeRtspSource();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                //Отписываемся ещё одним блокировки из-за того, что любое событие FrameStream имеет блокировку
                //Находясь в RtspSource_NewFrame с InternalDisposeLockObject выполняется обращение к FrameStream с EventLock... 
                lock (InternalDisposeLockObject)
                {
                    foreach(var f in receivedFrames)
                    {
                        try { f.Dispose(); } catch { }
                    }
                    foreach (var f in frameBlanking)
                    {
                        try { f.Dispose(); } catch { }
                    }
                }
            }

            // The lists are cleared and the device context dropped whether disposing is true or
            // false.
            receivedFrames?.Clear();
            frameBlanking?.Clear();

            recordBounds?.Clear();
            nvrDeviceContext = null;
        }
    }
}
