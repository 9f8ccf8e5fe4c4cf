/*
 * Connects to a camera over RTSP, turns the RTP video and audio frames that an RTSPStream delivers
 * into StreamFrame objects and hands them to OnNewFrame of the WebSource base. The constructor
 * calls OpenStream, which finds the RTSP port (from streamInfo, or by an optional HTTP query to
 * the camera), creates the stream, subscribes to its events and copies the codec details it found
 * into streamInfo. Start runs an audio worker thread when the stream carries audio and then starts
 * the stream. The stream's frame-arrival handler sets the receipt events that WorkerThread and
 * AudioWorkerThread wait on. After a lost or cleared frame, lastDeletedTimeStamp, guarded by
 * isIntraFrameReceivedSyncEvent, holds back video and audio until the next intra frame.
 * PingTimer_Elapsed disposes the stream and signals a stop once no frame has been read for longer
 * than videoLostTimeout.
 */
using System;
using System.Threading;
using System.Net;
using System.Reflection;
using System.Diagnostics;

using VideoSource;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using log4net;

using Peldatro.RTP;
using Peldatro.RTSP;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.AudioVideoFormats.H265;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.AudioVideoFormats.JPEG;
using Peldatro.CameraStream;
using Peldatro.DifferentPublishExceptions;

using Peldatro.ApplicationEnviroment;

namespace Peldatro.WebSourceView
{
    /// <summary>
    /// Most members reach the RTSP session through the rtspStream field, which can be null at any
    /// time after Stop or after a ping timeout. For that reason nearly every access uses
    /// null-conditional operators or checks the field first.
    /// </summary>
    public class RTSPSource : WebSource
    {
        #region Public declaration
        #region properties
        /// <summary>
        /// With no stream (before OpenStream, or after Stop or the ping timeout set rtspStream to
        /// null) these read-through properties return 0, or null for Resolution. No exception is
        /// thrown.
        /// </summary>
        public override int VideoFrameRate { get { return rtspStream?.VideoFrameRate ?? 0; } }
        public override int AudioBitrate { get { return rtspStream?.AudioBitrate ?? 0; } }

        public override int VideoFrameQueueLength { get { return rtspStream?.VideoFrameQueueLength ?? 0; } }
        public override int AudioFrameQueueLength { get { return rtspStream?.AudioFrameQueueLength ?? 0; } }
        /// <summary>
        /// Without a stream the payload types return -1 and not 0, because 0 is itself a valid RTP
        /// payload type number.
        /// </summary>
        public int VideoPayloadType { get { return rtspStream?.VideoPayloadType ?? -1; } }
        public int AudioPayloadType { get { return rtspStream?.AudioPayloadType ?? -1; } }
        public int VideoPort { get { return rtspStream?.VideoPort ?? 0; } }
        public int AudioPort { get { return rtspStream?.AudioPort ?? 0; } }
        public override VideoResolution Resolution { get { return rtspStream?.Resolution; } }
        public IPEndPoint RtspSessionLocalEndPoint
        {
            get
            {
                return rtspStream?.RtspSessionLocalEndPoint;
            }
        }
        public RTSPStream.StreamStatistic RtspStreamStatistic { get { return rtspStream?.Statistic; } }

        /// <summary>
        /// Both strings are empty in this class. OpenStream queries the camera over HTTP for the
        /// RTSP port only when a derived class overrides both with non-empty values.
        /// </summary>
        protected virtual string RtspPortParamName { get { return ""; } }
        protected virtual string RtspPortRequestString { get { return ""; } }

        /// <summary>
        /// The setter saves the value in the field so that OpenStream can apply it to a stream
        /// created later, and it also pushes the value to the current stream if there is one. The
        /// next three properties follow the same pattern.
        /// </summary>
        public bool RTCPSendEnabled
        {
            get
            {
                return rtcpSendEnabled;
            }
            set
            {
                rtcpSendEnabled = value;
                if (rtspStream != null) rtspStream.RTCPSendEnabled = rtcpSendEnabled;
            }
        }

        public int RTCPSendInterval
        {
            get
            {
                return rtcpSendInterval;
            }
            set
            {
                rtcpSendInterval = value;
                if (rtspStream != null) rtspStream.RTCPSendInterval = rtcpSendInterval;
            }
        }
        public int GetParameterSendInterval
        {
            get
            {
                return getParameterSendInterval;
            }
            set
            {
                getParameterSendInterval = value;
                if (rtspStream != null) rtspStream.GetParameterSendInterval = getParameterSendInterval;
            }
        }
        public string GetParameterSendData
        {
            get
            {
                return getParameterSendData;
            }
            set
            {
                getParameterSendData = value;
                if (rtspStream != null) rtspStream.GetParameterSendData = getParameterSendData;
            }
        }
        #endregion
        #region events
        /// <summary>
        /// These events are raised from the private handlers further down, which rtspStream calls,
        /// so subscribers receive the stream as the sender and not this source.
        /// </summary>
        public event GetParameterSendDelegate GetParameterSend;
        public event GetParameterReceiveDelegate GetParameterReceive;
        public event RtpFrameReceiveDelegate RtpFrameReceive;
        /// <summary>
        /// Raised on the video worker thread for each usable frame whose HeaderExtensionLength is
        /// not -1. It fires before the frame content is extracted.
        /// </summary>
        public event RTPFrameEventHandler FrameHeaderExtensionArrival;
        #endregion
        #endregion


        #region Public operation
        /// <summary>
        /// If OpenStream throws, the base part is disposed before the exception is rethrown
        /// unchanged, so a failed construction does not leave base resources open.
        /// </summary>
        public RTSPSource(string endAddress, ConString connectingParams, StreamInfo streamInfo, SemaphoreSlim audioIncomeSemaphore = null)
            : base(endAddress, connectingParams, streamInfo)
        {
            try
            {
                OpenStream(audioIncomeSemaphore);
            }
            catch
            {
                base.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Opens no stream, so rtspStream stays null; Start on such an instance fails inside its
        /// try block and is reported as RtspSourceStartException.
        /// </summary>
        public RTSPSource() : base()
        {
        }

        /// <summary>
        /// Resolves the RTSP port, creates and configures the stream, and then overwrites
        /// streamInfo only with the values the stream actually reports. Any failure other than
        /// RtspSourceCreateException is wrapped in RtspSourceCreateException together with the port
        /// and source.
        /// </summary>
        protected virtual void OpenStream(SemaphoreSlim audioIncomeSemaphore = null)
        {
            // A port of 0 in streamInfo means unknown and triggers the HTTP lookup below, if the
            // derived class provides one.
            int rtspPort = streamInfo.RtspPort;
            try
            {
                #region Порт RTSP 
                // если порт Rtsp не определен
                if (rtspPort == 0)
                {
                    //если обращение к реквесту, через встроенный метод - невозможно
                    if (RtspPortRequestString != "" && RtspPortParamName != "")
                    {
                        HttpWebRequest request = null;
                        try
                        {
                            // The request goes to the camera's ip plus RtspPortRequestString. The
                            // parameter lookup in the response uses the lowercased
                            // RtspPortParamName.
                            request = HttpSource.GetWebRequest("http://" + connectingParams.ip + RtspPortRequestString, connectingParams, true, true, 100000);

                            CameraResponse response = new CameraResponse(request, (ConString)null);
                            if (response.BodyLines.ContainsKey(RtspPortParamName.ToLower()))
                            {
                                // If the value cannot be converted, the exception is caught below
                                // and reported as a failure to receive the RTSP port.
                                rtspPort = Convert.ToInt32(response.BodyLines[RtspPortParamName.ToLower()]);
                            }
                            else
                            {
                                throw new CameraParamsReceptionException(connectingParams, RtspPortParamName, "");
                            }
                        }
                        catch (ThreadAbortException)
                        {                       }
                        catch (Exception e)
                        {
                            throw new CameraParamsReceptionException(connectingParams, "RTSP port", e);
                        }
                        finally
                        {
                            // Runs whether or not the lookup succeeded, so the HTTP connection is
                            // released in both cases.
                            if (request != null) request.Abort();
                        }
                    }

                    // если RTSP-порт так и не определен
                    if (rtspPort == 0)
                    {
                        // A port that is still 0, because there was no lookup or it yielded
                        // nothing, stops here, so RTSPStream is never created with port 0.
                        throw new CameraParamsReceptionException(connectingParams, "RTSP port", "");
                    }
                }
                #endregion

                // RTCP settings are copied from the fields right after creation, so any values set
                // through the properties before the stream existed take effect.
                rtspStream = new RTSPStream(connectingParams, rtspPort, source, streamInfo.TransportProtocolType, audioIncomeSemaphore);
                {
                    rtspStream.RTCPSendEnabled = rtcpSendEnabled;
                    rtspStream.RTCPSendInterval = rtcpSendInterval;
                }
                if (rtspStream == null)
                {
                    throw new RtspSourceCreateException(connectingParams, rtspPort, source);
                }

                // This subscription is what wakes WorkerThread and AudioWorkerThread. Without it
                // both loops would stay blocked on their receipt events.
                rtspStream.RtpFrameReceive += new RtpFrameReceiveDelegate(RtspStream_RtpFrameReceive);

                rtspStream.QueueCleared += new RTPStream.QueueClearedHandler(RtspStream_QueueCleared);
                rtspStream.GetParameterSendData = this.getParameterSendData;
                rtspStream.GetParameterSendInterval = getParameterSendInterval;
                rtspStream.GetParameterSend += new GetParameterSendDelegate(RtspSession_GetParameterSend);
                rtspStream.GetParameterReceive += new GetParameterReceiveDelegate(RtspSession_GetParameterReceive);
                // Accumulation requested earlier through StartRtspStatisticAccumulation is
                // restarted on each newly created stream.
                if (isRtspStatisticAccumulation) rtspStream.StartStatisticAccumulation();
            }
            catch (ThreadAbortException) { }
            catch (RtspSourceCreateException) { throw; }
            catch (Exception e)
            {
                // An RtspSourceCreateException thrown inside the try passes through unchanged
                // through the earlier catch. Every other exception is wrapped here with the port
                // and source.
                throw new RtspSourceCreateException(connectingParams, rtspPort, source, e);
            }

            // Each value is copied only when the stream reports it (a format other than NONE, a
            // positive number, non-null data). For example, an AudioSamplesPerSec of 0 from the
            // stream keeps the value already configured in streamInfo.
            if (rtspStream.AudioFormat != StreamFormat.NONE)
            {
                streamInfo.AudioFormat = rtspStream.AudioFormat;
            }
            if (rtspStream.AudioSamplesPerSec > 0)
            {
                streamInfo.AudioSamplesPerSec = rtspStream.AudioSamplesPerSec;
            }
            if (rtspStream.AudioChannels > 0)
            {
                streamInfo.AudioChannels = rtspStream.AudioChannels;
            }
            if (rtspStream.AudioCodecExtraData != null)
            {
                streamInfo.AudioCodecExtraData = rtspStream.AudioCodecExtraData;
            }
            if (rtspStream.AudioBitrate > 0)
            {
                streamInfo.AudioBitrate = (uint)rtspStream.AudioBitrate;
            }
            if (rtspStream.VideoFormat != StreamFormat.NONE)
            {
                streamInfo.VideoFormat = rtspStream.VideoFormat;
            }
            if (rtspStream.VideoCodecExtraData != null)
            {
                streamInfo.VideoCodecExtraData = rtspStream.VideoCodecExtraData;
            }
            if (rtspStream.VideoBitrate > 0)
            {
                streamInfo.VideoBitrate = (uint)rtspStream.VideoBitrate;
            }
            if (rtspStream.VideoFrameRate > 0)
            {
                streamInfo.Fps = (float)rtspStream.VideoFrameRate;
            }
            if (rtspStream.Resolution != null
                && rtspStream.Resolution.Width > 0 && rtspStream.Resolution.Height > 0)
            {
                // Copies the Representation into the existing streamInfo.Resolution object instead
                // of replacing the object, so anyone holding that object sees the new size.
                streamInfo.Resolution.Representation = rtspStream.Resolution.Representation;
            }
        }
        /// <summary>
        /// Called when the stream removes a frame from its queue. The frame is counted as dropped,
        /// its bytes are added to the totals, and its timestamp and time are recorded. WorkerThread
        /// then holds back video until an intra frame with a timestamp at or after it arrives, and
        /// AudioWorkerThread drops audio meanwhile.
        /// </summary>
        void RtspStream_QueueCleared(RTPFrame removedFrame)
        {
            // Blocks until no other path holds the event, so this handler and WorkerThread never
            // update lastDeletedTimeStamp and lastDeletedFrameTime at the same time.
            isIntraFrameReceivedSyncEvent.WaitOne();

            dropVideoFrameCount++;
            streamInfo.VideoFrameCount++;
            this.streamInfo.ByteCount += removedFrame.TotalPayloadSize;

            // A removed frame whose RTP timestamp is 0 leaves the field at 0, which the worker
            // loops read as no loss pending, so such a frame does not start the wait for an intra
            // frame.
            lastDeletedTimeStamp = removedFrame.Timestamp;
            lastDeletedFrameTime = GetFrameTime(removedFrame);

            isIntraFrameReceivedSyncEvent.Set();
            if (log.IsDebugEnabled)
            {
                try
                {
                    log.DebugFormat(Messages.Log_IntraFlagReset, connectingParams.ip, connectingParams.channel, rtspStream.VideoFrameQueueLength);
                }
                catch { }
            }
            // Counts the queue clearing as activity, so PingTimer_Elapsed does not measure that
            // time as idle.
            lastSuccessReadTime = DateTime.Now;
        }
        /// <summary>
        /// Live start: no play range and a scale of 0 are passed through to the stream.
        /// </summary>
        public override void Start()
        {
            Start("", "", 0);
        }

        /// <summary>
        /// Order: base.Start, then the audio thread if the stream has audio, then rtspStream.Start.
        /// Cancellation and thread abort end the call silently. Any other failure signals stop,
        /// calls Stop (which disposes and nulls the stream) and is rethrown as
        /// RtspSourceStartException.
        /// </summary>
        public void Start(string playClockBegin = "", string playClockEnd = "", decimal playScale = 0)
        {
            try
            {
                // Проверка на будущее использование объекта - защита от непредвиденных обстоятельств +
                // конкретнее - когда в каком-то пользовательском объекте WebSource вызван Dispose
                // но на него остались ссылки и он используется
                if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
                // Thrown inside the try, so it ends up wrapped in RtspSourceStartException after
                // Stop has run.
                if (rtspStream == null) throw new NullReferenceException("rtspStream == null");

                base.Start();

                // The audio thread is started only when the stream reports an audio format.
                // Otherwise audio frames never have a consumer.
                if (rtspStream.AudioFormat != StreamFormat.NONE)
                {
                    #region запуск потока аудио
                    Thread audioWorker = new Thread(AudioWorkerThread);
                    audioWorker.Name = "получение аудио от " + connectingParams?.ip + " " + source;
                    // As a background thread it does not keep the process alive. It ends by itself
                    // when stopEvent is set, the source is disposed or the wait is cancelled.
                    audioWorker.IsBackground = true;
                    audioWorker.Start();
                    #endregion
                }

                // The stream is started last, after the audio worker thread is already running.
                rtspStream.Start(playClockBegin, playClockEnd, playScale);
            }
            catch (OperationCanceledException) { }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                SignalToStop();
                Stop();
                throw new RtspSourceStartException(connectingParams, e);
            }
        }

        /// <summary>
        /// Passes the play range and scale to the stream; without a stream the call does nothing.
        /// </summary>
        public void Play(string playClockBegin = "", string playClockEnd = "", decimal playScale = 0)
        {
            rtspStream?.Play(playClockBegin, playClockEnd, playScale);
        }

        /// <summary>
        /// Saves the current VideoLostTimeout for Resume and sets it to -1. PingTimer_Elapsed acts
        /// only when videoLostTimeout is positive.
        /// </summary>
        public override void Pause()
        {
            videoLostTimeoutBeforePause = VideoLostTimeout;
            VideoLostTimeout = -1;
            rtspStream?.Pause();
        }

        /// <summary>
        /// lastSuccessReadTime is reset before the timeout is restored, so idle time is measured
        /// from the resume and not from the last frame before the pause. Calling Resume without
        /// Pause restores videoLostTimeoutBeforePause, which is 0 until Pause has run.
        /// </summary>
        public override void Resume()
        {
            rtspStream?.Resume();
            lastSuccessReadTime = DateTime.Now;
            VideoLostTimeout = videoLostTimeoutBeforePause;
        }

        /// <summary>
        /// All four handlers are unsubscribed before Dispose. Removing a newly created delegate
        /// works because delegates with the same target and method compare equal. The finally block
        /// nulls the field even if Dispose throws, and base.Stop always runs afterwards.
        /// </summary>
        public override void Stop()
        {
            if (rtspStream != null)
            {
                try
                {
                    rtspStream.RtpFrameReceive -= new RtpFrameReceiveDelegate(RtspStream_RtpFrameReceive);

                    rtspStream.QueueCleared -= new RTPStream.QueueClearedHandler(RtspStream_QueueCleared);
                    rtspStream.GetParameterSend -= new GetParameterSendDelegate(RtspSession_GetParameterSend);
                    rtspStream.GetParameterReceive -= new GetParameterReceiveDelegate(RtspSession_GetParameterReceive);
                    rtspStream.Dispose();
                }
                finally
                {
                    rtspStream = null;
                }
            }
            base.Stop();
        }

        /// <summary>
        /// The flag is remembered so that OpenStream restarts accumulation on any stream it creates
        /// later.
        /// </summary>
        public void StartRtspStatisticAccumulation()
        {
            isRtspStatisticAccumulation = true;
            rtspStream?.StartStatisticAccumulation();
        }

        public void StopRtspStatisticAccumulation()
        {
            isRtspStatisticAccumulation = false;
            rtspStream?.StopStatisticAccumulation();
        }
        #endregion
        #region Protected
        /// <summary>
        /// Shared by the caller's thread, both worker threads and the ping timer thread. Stop and
        /// PingTimer_Elapsed set it to null.
        /// </summary>
        protected RTSPStream rtspStream;
        protected bool rtcpSendEnabled;
        protected int rtcpSendInterval;
        protected int getParameterSendInterval;
        /// <summary>
        /// An empty string is the default payload passed to the stream as GetParameterSendData.
        /// </summary>
        protected string getParameterSendData = "";
        /// <summary>
        /// The video loop. On the first pass it builds an SPS/PPS prefix from the stream's session
        /// data, then waits for frame signals and drains the video queue. Each frame is either
        /// turned into a StreamFrame, with the prefix placed before intra frames that lack an SPS,
        /// or counted as lost. Frames are delivered, marked or dropped depending on whether a loss
        /// is pending.
        /// </summary>
        protected override void WorkerThread()
        {
            StreamFrame frame = null;
            // The buffer is passed by ref to GetFrameContent and reused for every frame and by the
            // StreamFrame built from it.
            byte[] content = new byte[1];
            byte[] sps_pps_unit = null;
            // -1 means the prefix has not been built yet. It becomes 0 on the first pass, so the
            // prefix is computed only once per thread run even when no SPS or PPS exists.
            int sps_pps_length = -1;
            DateTime lastFrameTime = DateTime.MinValue;
            DateTime lastFrameTime_ = DateTime.MinValue;
            float? ratioTimestamp = null;
            uint lastTimeStamp = 0, lostFrameSequenceNumber = 0;

            Stopwatch stopwatch = new Stopwatch();


            // SPS presence is checked only on the first intra frame that takes the prefix branch.
            // containsSPS keeps that single result for every later intra frame.
            bool isNeedToCheckContainsSPS = false;
            bool containsSPS = false;
            // The timer is started before the loop and stopped in the outer finally block, so the
            // idle check only runs while this thread runs.
            StartPingTimer();

            try
            {
                // A null stopEvent counts as a stop request (?? true), so the loop does not run
                // without one.
                while (!(stopEvent?.WaitOne(0, true) ?? true) && !IsDisposed)
                {
                    if (sps_pps_length == -1)
                    {
                        #region выделение ресурсов для SPS и PPS

                        bool isNeedToCheckSps = false;
                        bool isNeedToCheckPps = false;

                        // операция, выполняемая только 1 раз!
                        sps_pps_length = 0;

                        // временная согласовка SPS и PPS
                        // SPS

                        if ((rtspStream?.Sps_Nal_Unit_Content != null) && (rtspStream.Sps_Nal_Unit_Content.Length > 0))
                        {
                            #region

                            // For each parameter set, room for one start code is added when
                            // Compare finds no match at offset 0. Example: a 20-byte SPS and a
                            // 6-byte PPS, neither starting with the start code, give
                            // sps_pps_length = 26 plus twice the start code length.
                            sps_pps_length += rtspStream.Sps_Nal_Unit_Content.Length;
                            isNeedToCheckSps =
                                ToolsClass.Compare(rtspStream.Sps_Nal_Unit_Content, H264Core.FirstNalStartCode, 0);
                            if (!isNeedToCheckSps)
                            {
                                // признак того, что isNeedToCheckSps - необходимо, т.к. этого нет в начале 
                                // SPS
                                sps_pps_length += H264Core.FirstNalStartCode.Length;
                            }

                            #endregion
                        }                        // PPS
                        if ((rtspStream?.Pps_Nal_Unit_Content != null) && (rtspStream.Pps_Nal_Unit_Content.Length > 0))
                        {
                            #region
                            sps_pps_length += rtspStream.Pps_Nal_Unit_Content.Length;
                            isNeedToCheckPps =
                                ToolsClass.Compare(rtspStream.Pps_Nal_Unit_Content, H264Core.FirstNalStartCode, 0);
                            if (!isNeedToCheckPps)
                            {
                                // признак того, что isNeedToCheckPps - необходимо, т.к. этого нет в начале PPS
                                sps_pps_length += H264Core.FirstNalStartCode.Length;
                            }

                            #endregion
                        }
                        // The buffer layout is [start code if missing][SPS][start code if
                        // missing][PPS], matching the lengths added up above.
                        if (sps_pps_length > 0)
                        {
                            #region есть "лишние" SPS // PPS

                            // теперь выделяем область для буффера
                            sps_pps_unit = new byte[sps_pps_length];
                            int offset = 0;
                            if (rtspStream?.Sps_Nal_Unit_Content != null)
                            {
                                // копируем его вместе с идентификатором (если он не был возвращен SdpInfo)
                                if (!isNeedToCheckSps)
                                {
                                    Buffer.BlockCopy(H264Core.FirstNalStartCode, 0,
                                                     sps_pps_unit, offset, H264Core.FirstNalStartCode.Length);
                                    offset += H264Core.FirstNalStartCode.Length;
                                }
                                // и собственно содержание SPS
                                Buffer.BlockCopy(rtspStream.Sps_Nal_Unit_Content, 0,
                                                 sps_pps_unit, offset, rtspStream.Sps_Nal_Unit_Content.Length);
                                offset += rtspStream.Sps_Nal_Unit_Content.Length;
                            }
                            if (rtspStream != null && rtspStream.Pps_Nal_Unit_Content != null)
                            {
                                // копируем его вместе с идентификатором (если он не был возвращен SdpInfo)
                                if (!isNeedToCheckPps)
                                {
                                    Buffer.BlockCopy(H264Core.FirstNalStartCode, 0,
                                                     sps_pps_unit, offset, H264Core.FirstNalStartCode.Length);
                                    offset += H264Core.FirstNalStartCode.Length;
                                }
                                // и собственно содержание PPS
                                Buffer.BlockCopy(rtspStream.Pps_Nal_Unit_Content, 0,
                                                 sps_pps_unit, offset, rtspStream.Pps_Nal_Unit_Content.Length);
                                offset += rtspStream.Pps_Nal_Unit_Content.Length;
                            }
                            #endregion
                        }
                        #endregion
                    }

                    // Wait throws OperationCanceledException on cancellation, which ends the
                    // thread through the outer catch. Resetting after the wait does not lose
                    // frames signalled in between, because the inner loop drains by queue length
                    // and not by number of signals.
                    videoFrameReceiptEvent.Wait(cancellationToken);
                    videoFrameReceiptEvent?.Reset();

                    // пока   есть            снятые с очереди кадры видеопредставления - выполняем цикл  
                    while ((rtspStream?.VideoFrameQueueLength ?? 0) > 0 && !(stopEvent?.WaitOne(0, true) ?? true) && !IsDisposed)
                    {
                        #region 
                        int length = 0;
                        RTPFrame rtpFrame = null;
                        try
                        {
                            // Each dequeued frame is handed back through FreeRTPVideoFrame in the
                            // finally block below, including when an exception occurs.
                            rtpFrame = rtspStream?.GetNextVideoFrame();
                            // если пакет результативно снят с очереди
                            if (rtpFrame != null)
                            {
                                stopwatch.Restart();
                                // Any dequeued frame, even a lost or incomplete one, counts as a
                                // successful read for the ping timeout.
                                lastSuccessReadTime = DateTime.Now;

                                #region 
                                // если кадр собран без потерь/потери кадров допустимы
                                if (rtpFrame.IsComplete)
                                {
                                    // Content is taken only from complete frames that are not
                                    // lost, or lost ones when isLostFrameAllowed is set. The
                                    // branch at the lost-frame check below is the exact opposite,
                                    // so every frame takes one of the two.
                                    if (!rtpFrame.IsLost || isLostFrameAllowed)
                                    {
                                        // Raised before the content is extracted, so handlers see
                                        // the raw RTPFrame.
                                        if (rtpFrame.HeaderExtensionLength != -1 && FrameHeaderExtensionArrival != null)
                                        {
                                            FrameHeaderExtensionArrival(this, rtpFrame);
                                        }

                                        RTPFrame_JPEG jpeg = rtpFrame as RTPFrame_JPEG;
                                        if (jpeg != null)
                                        {
                                            // JPEG frames receive the currently known resolution
                                            // from streamInfo before their content is built.
                                            jpeg.ExpectedResolution = streamInfo.Resolution;
                                        }
                                        // формируем кадр видеопредставления
                                        length = rtpFrame.GetFrameContent(ref content);
                                        // lastFrameTime uses the frame's FrameTime and falls back
                                        // to the time of its last packet when FrameTime is
                                        // MinValue.
                                        lastFrameTime_ = rtpFrame.LastPacketTime;

                                        lastTimeStamp = rtpFrame.Timestamp;
                                        lostFrameSequenceNumber = rtpFrame.LowestSequenceNumber;
                                        ratioTimestamp = rtpFrame.RatioTimestamp;
                                        lastFrameTime = rtpFrame.FrameTime != DateTime.MinValue
                                                            ? rtpFrame.FrameTime : lastFrameTime_;
                                    }
                                }

                                // если кадр НЕ был собран по кусочкам/или он потерян с разрешением отказа
                                if (!rtpFrame.IsComplete || (rtpFrame.IsLost && !isLostFrameAllowed))
                                {
                                    // The lost frame is added to the total frame and byte counts
                                    // like a delivered one, so streamInfo totals include losses.
                                    lostVideoFrameCount++;

                                    #region добавляем информацию о потере кадра в статистику 

                                    streamInfo.VideoFrameCount++;
                                    this.streamInfo.ByteCount += rtpFrame.TotalPayloadSize;
                                    // устанавливаем признак того, что утерян INTRA кадр и его потери будут 
                                    // накапливаться - игнорируя последующие кадры
                                    if (isIntraFrameReceivedSyncEvent.WaitOne(0, true))
                                    {
                                        // Reached only when the event could be taken without
                                        // waiting. If QueueCleared holds it, this loss is not
                                        // recorded. Once taken, the event is always released
                                        // again.
                                        lastDeletedTimeStamp = rtpFrame.Timestamp;
                                        lastDeletedFrameTime = GetFrameTime(rtpFrame);

                                        isIntraFrameReceivedSyncEvent.Set();
                                    }
                                    #endregion
                                    // когда потерян кадр - текущий кадр videoFrame необходимо очистить
                                    // иначе - мы получим 2 неполных кадра подряд
                                    frame?.Clear();

                                    if (log.IsDebugEnabled)
                                    {
                                        try
                                        {
                                            log.DebugFormat(Messages.Log_BadVideoFrame, connectingParams.ip, connectingParams.channel, rtpFrame.Timestamp);
                                        }
                                        catch { }
                                    }
                                }
                                #endregion
                            }
                        }
                        catch (OperationCanceledException) { continue; }
                        catch (ThreadAbortException) { continue; }
                        catch (Exception e)
                        {
                            // Setting length to 0 means nothing is emitted for this frame. The
                            // finally block still returns it to the stream.
                            ExceptionManager.Publish(new ProcessingVideoFrameException(connectingParams, e, PublishVariants.ConsoleInfo));

                            length = 0;
                        }
                        finally
                        {
                            // The frame is not returned if rtspStream was nulled meanwhile, for
                            // example by the ping timeout. Errors during the return are swallowed
                            // so the loop keeps running.
                            if (rtpFrame != null && rtspStream != null)
                            {
                                try
                                {
                                    rtspStream?.FreeRTPVideoFrame(rtpFrame);
                                }
                                catch { }
                            }
                        }

                        if (length > 0)
                        {
                            #region
                            try
                            {
                                if (frame == null)
                                {
                                    // The first frame creates the StreamFrame. Later frames reuse
                                    // the same object through SetDescriptor and point it at the
                                    // shared content buffer.
                                    frame = new StreamFrame(content, "video", length, lastTimeStamp, lastFrameTime)
                                    {
                                        VideoFormat = streamInfo.VideoFormat
                                    };
                                }
                                else
                                {
                                    frame.SetDescriptor("video", frame.Length + length, lastTimeStamp, ratioTimestamp, lastFrameTime);
                                    frame.Content = content;
                                    frame.Length = length;
                                }

                                // если тип кадра не был закэширован
                                if (frame.Type == FrameType.Unknown)
                                {
                                    // установка типа кадра
                                    SetVideoFrameType(frame);
                                }

                                // Случай ошибки определения типа кадра из параметров SDP
                                if (frame.Type == FrameType.Unknown)
                                {// не отправляем его
                                    // A frame whose type is still unknown is skipped without being
                                    // added to any drop or byte counter.
                                    continue;
                                }

                                // The number of unknown-type frames seen so far is logged once,
                                // when the next frame with a known type arrives, and then reset to
                                // 0.
                                if (unknownTypeVideoFramesTotal > 0)
                                {
                                    log.WarnFormat(Messages.Log_UnknownTypeVideoFrame, connectingParams.ip, unknownTypeVideoFramesTotal);
                                    unknownTypeVideoFramesTotal = 0;
                                }
                                // Intra frames are recorded in the RTSP statistic by their lowest
                                // sequence number and then get the SPS/PPS prefix when one exists.
                                if (frame.Type == FrameType.VideoI)
                                {
                                    if (isRtspStatisticAccumulation && RtspStreamStatistic != null)
                                        RtspStreamStatistic.FixedIntraVideoFrame(lostFrameSequenceNumber);
                                    // если длина дополнительного блока информации о потоке <> 0
                                    if (sps_pps_length > 0)
                                    {
                                        #region добавление SPS и PPS

                                        if (!isNeedToCheckContainsSPS)
                                        {
                                            containsSPS = H264Core.ContainsH264SeqParameter(frame.Content);
                                            isNeedToCheckContainsSPS = true;
                                        }

                                        // если SPS не был признан существующим и "сконвертирован" в 
                                        if (!containsSPS)
                                        {
                                            // выделяем буфер  согласно [длина видеопредставления + длина SPS и PPS]
                                            byte[] tempDstContent = frame.Content;
                                            // Example: a frame of length 1000 in a 1024-byte
                                            // buffer with a 40-byte prefix. The buffer is resized
                                            // to 1040, the frame bytes move to offsets 40–1039,
                                            // the prefix fills 0–39, and Length becomes 1040.
                                            int videoFrameLength = frame.Length;

                                            if (tempDstContent.Length < videoFrameLength + sps_pps_length)
                                            {
                                                Array.Resize(ref tempDstContent, videoFrameLength + sps_pps_length);
                                            }

                                            // смещаем старый буфер на смещение размера SSPS и PPS
                                            Buffer.BlockCopy(tempDstContent, 0,
                                                             tempDstContent, sps_pps_length,
                                                             (tempDstContent.Length - sps_pps_length));
                                            // копируем SSPS и PPS 
                                            Buffer.BlockCopy(sps_pps_unit, 0,
                                                             tempDstContent, 0,
                                                             sps_pps_length);
                                            // устанавливаем массив отправляемого видеопредставления
                                            frame.Content = tempDstContent;
                                            // устанавливаем размер отправляемого массива
                                            frame.Length = videoFrameLength + sps_pps_length;
                                        }
                                        #endregion
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Any failure while building the frame is published, the frame is
                                // cleared and counted as incomplete, and the loop moves on to the
                                // next queued frame.
                                ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, e));
                                frame?.Clear();
                                streamInfo.IncompleteFrameCount++;
                                continue;
                            }

                            #endregion Добавление к кадру видеопредставления с признаком IDR (нового SPS/PPS)

                            #region FORMAT, WIDTH/HEIGHT

                            // Resolution is filled in from the first usable frame only while
                            // streamInfo has no width. SetVideoResolution checks the width again.
                            if (streamInfo.Resolution.Width == 0)
                            {
                                SetVideoResolution(frame);
                            }

                            #endregion FORMAT

                            #region Отбрасывание кадров с признаком INTRA, непохожей структуры и других
                            // Frames already typed as incomplete markers are passed on at once,
                            // whatever the intra-wait state.
                            if (frame.Type == FrameType.VIDEO_INCOMPLETED)
                            {
                                OnNewFrame(frame);
                                if (log_frame.IsDebugEnabled)
                                {
                                    try
                                    {
                                        log_frame.DebugFormat(Messages.Log_AcceptVideoFrame, connectingParams.ip, connectingParams.channel
                                            , frame.Type, frame.TimeStamp, frame.FrameTime.ToString("HH:mm:ss.fff"));
                                    }
                                    catch { }
                                }
                            }
                            else if (isStreamStartedMessageSended && (lastDeletedTimeStamp == 0 ||
                                (frame.Type == FrameType.VideoI && frame.TimeStamp >= lastDeletedTimeStamp)))
                            {
                                if (lastDeletedTimeStamp != 0 && isIntraFrameReceivedSyncEvent.WaitOne(0, true))
                                {
                                    // The marker has no content. It carries the timestamp and time
                                    // of the first removed frame.
                                    OnNewFrame(new StreamFrame(new byte[0], 0, FrameType.VIDEO_INCOMPLETED, lastDeletedTimeStamp)
                                    {
                                            FrameTime = lastDeletedFrameTime
                                        });
                                    lastDeletedTimeStamp = 0;
                                    lastDeletedFrameTime = DateTime.MinValue;

                                    // Released only after both fields have been reset, so
                                    // QueueCleared cannot record a new loss that is then wiped out
                                    // here.
                                    isIntraFrameReceivedSyncEvent.Set();

                                    if (log.IsDebugEnabled)
                                    {
                                        try
                                        {
                                            log.DebugFormat(Messages.Log_IntraFlagSet, connectingParams.ip, connectingParams.channel, rtspStream.VideoFrameQueueLength);
                                        }
                                        catch { }
                                    }
                                }

                                // теперь если фрагмент видеопредставления получен - смотрим сначала - если установлен признак
                                // извлечения информации о потоке - извлекаем ее
                                VideoResolution resolution = null;
                                // For H264/H265 intra frames and every MJPEG frame, the resolution
                                // is parsed from the frame itself (verify mode) and not from the
                                // session's SPS.
                                if ((frame.VideoFormat.In(new StreamFormat[] { StreamFormat.H264, StreamFormat.H265 })
                                   && frame.Type == FrameType.VideoI) 
                                    || frame.VideoFormat == StreamFormat.MJPEG)
                                {
                                    resolution = GetVideoResolutionFromFrame(frame, true);
                                }
                                if (resolution != null && resolution.Width != 0 && resolution.Height != 0)
                                {
                                    // When the parsed size differs from streamInfo (by
                                    // VideoResolution's != operator), streamInfo is updated, H265
                                    // extra data is re-read from the frame, and an empty
                                    // incomplete marker is emitted before the frame.
                                    if (streamInfo.Resolution != resolution)
                                    {
                                        streamInfo.Resolution.Representation = resolution.Representation;
                                        if (frame.VideoFormat == StreamFormat.H265)
                                        {
                                            streamInfo.VideoCodecExtraData = H265Core.GetCodecExtraData(frame.Content);
                                        }
                                        OnNewFrame(new StreamFrame(new byte[0], 0, FrameType.VIDEO_INCOMPLETED, frame.FrameTime)
                                        {
                                                FrameTime = frame.FrameTime
                                            });
                                    }
                                }

                                OnNewFrame(frame);
                            }
                            else
                            {
                                // Dropped frames are logged with the reason: either the started
                                // message has not been sent yet, or an intra frame is still
                                // awaited.
                                if (log.IsDebugEnabled)
                                {
                                    try
                                    {
                                        log.DebugFormat(Messages.Log_DropVideoFrame, connectingParams.ip, connectingParams.channel,
                                            !isStreamStartedMessageSended ? Messages.StreamStartedMessageSendedFlagNotSet : Messages.IntraFrameReceivedFlagNotSet,
                                            frame.TimeStamp, rtspStream.VideoFrameQueueLength);
                                    }
                                    catch { }
                                }
                                // Dropped frames still add to the total frame and byte counts,
                                // matching what QueueCleared does for frames removed from the
                                // queue.
                                this.dropVideoFrameCount++;
                                streamInfo.VideoFrameCount++;
                                this.streamInfo.ByteCount += frame.Length;
                            }
                            #endregion
                            // The reused frame is cleared after it has been delivered or dropped,
                            // before the next queued frame overwrites the shared buffer.
                            frame?.Clear();
                        }
                        #endregion
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (OperationCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e)
            {
                // Unexpected exceptions are published and end the loop. The finally block stops
                // the ping timer in every exit path.
                ExceptionManager.Publish(e);
            }
            finally
            {
                pingTimer?.Stop();
            }
        }

        /// <summary>
        /// Returns the first of FrameTime, LastPacketTime and FillTime that is not MinValue, or
        /// MinValue when none is set.
        /// </summary>
        protected DateTime GetFrameTime(RTPFrame frame)
        {
            if (frame.FrameTime != DateTime.MinValue)
            {
                return frame.FrameTime;
            }
            else
            {
                if (frame.LastPacketTime != DateTime.MinValue)
                {
                    return frame.LastPacketTime;
                }
                else
                {
                    if (frame.FillTime != DateTime.MinValue)
                    {
                        return frame.FillTime;
                    }
                }
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Handles H265 only. Without both parameter sets the frame stays Unknown and is counted. A
        /// parse error is published only while the counter is 0, so after the reset in WorkerThread
        /// the next error is published again.
        /// </summary>
        protected void SetVideoFrameType(StreamFrame frame)
        {
            if (frame.Type == FrameType.Unknown && streamInfo.VideoFormat == StreamFormat.H265)
            {
                if (H265PicParameterSet == null || H265SeqParameterSet == null)
                {
                    unknownTypeVideoFramesTotal++;
                }
                else
                    try
                    {
                        frame.Type = H265Core.GetFrameType(H265PicParameterSet, H265SeqParameterSet, frame.Content, frame.Length);
                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception e)
                    {
                        if (unknownTypeVideoFramesTotal == 0)
                            ExceptionManager.Publish(new SetVideoFrameTypeException(connectingParams, e));
                        unknownTypeVideoFramesTotal++;
                    }
            }
        }
        /// <summary>
        /// Does nothing once a width is known. A frame from which no resolution can be parsed
        /// leaves Representation set from a null result.
        /// </summary>
        protected void SetVideoResolution(StreamFrame videoFrame)
        {
            if (streamInfo.Resolution.Width == 0)
                streamInfo.Resolution.Representation = GetVideoResolutionFromFrame(videoFrame)?.Representation;
        }
        /// <summary>
        /// Returns null for unsupported formats, on any parse exception, or when streamInfo is
        /// null. resolutionVerify set to true makes H264 and H265 parse the frame itself; set to
        /// false, they prefer the session's SPS data (H264) or the cached H265SeqParameterSet.
        /// </summary>
        VideoResolution GetVideoResolutionFromFrame(StreamFrame videoFrame, bool resolutionVerify = false)
        {
            if (streamInfo != null)
            {
                try
                {
                    switch (streamInfo.VideoFormat)
                    {
                        case StreamFormat.MPEG4:
                            {
                                MPEG4StreamParameter mpeg4Parameter = MPEG4Core.GetMPEG4StreamParameters(videoFrame.Content);
                                if (mpeg4Parameter != null &&
                                    mpeg4Parameter.Resolution != null)
                                    return (VideoResolution)mpeg4Parameter.Resolution.Clone();
                            }
                            break;

                        case StreamFormat.H264:
                            {
                                H264SeqParameter h264SeqParameter = null;
                                // In non-verify mode the SPS content that the stream got from the
                                // session is parsed first. The frame content is used only if that
                                // yields nothing.
                                if (!resolutionVerify && rtspStream != null)
                                {
                                    if (rtspStream.Sps_Nal_Unit_Content != null && rtspStream.Sps_Nal_Unit_Content.Length > 0)
                                    {
                                        int i = 1;
                                        h264SeqParameter = new H264SeqParameter(rtspStream.Sps_Nal_Unit_Content, rtspStream.Sps_Nal_Unit_Content.Length, ref i, null);
                                    }
                                }
                                if (h264SeqParameter == null)
                                    h264SeqParameter = H264Core.GetH264SeqParameter(videoFrame.Content);
                                // A parsed SPS with width 0 is rejected, and the method falls
                                // through to return null.
                                if (h264SeqParameter != null && h264SeqParameter.Resolution.Width > 0)
                                    return h264SeqParameter.Resolution;
                            }
                            break;

                        case StreamFormat.H265:
                            // Verify mode reads the SPS from the frame content. Otherwise the
                            // lazily parsed set from the stream's sprop data is used, which may be
                            // null.
                            if (resolutionVerify)
                            {
                                H265SeqParameterSet h265SeqParameterSet = H265Core.GetH265SeqParameter(videoFrame.Content);
                                if (h265SeqParameterSet != null)
                                    return new VideoResolution(h265SeqParameterSet.PicWidth, h265SeqParameterSet.PicHeight);
                            }
                            else if (H265SeqParameterSet != null)
                            {
                                VideoResolution resolution = new VideoResolution(H265SeqParameterSet.PicWidth, H265SeqParameterSet.PicHeight);
                                if (resolution != null && resolution.Width > 0)
                                    return resolution;
                            }

                            break;

                        case StreamFormat.MJPEG:
                            {
                                // MJPEG resolution is read from the JPEG data in the frame
                                // content, and a width of 0 is rejected.
                                VideoResolution resolution = JPEGCore.GetResolution(videoFrame.Content);
                                if (resolution != null && resolution.Width > 0)
                                    return resolution;
                            }
                            break;
                    }
                }
                catch (Exception) { }
            }
            return null;
        }
        /// <summary>
        /// The audio loop waits on audioFrameReceiptEvent and drains the audio queue. It re-times
        /// each frame against the first one using the RTP timestamp and sample rate, then delivers
        /// or drops the frame under the same started-message and pending-loss gate as video.
        /// </summary>
        protected void AudioWorkerThread()
        {
            StreamFrame frame = null;
            byte[] content = new byte[1];
            int length;
            DateTime lastFrameTime = DateTime.MinValue;
            uint lastTimeStamp = 0;
            float? ratioTimestamp = null;

            DateTime ActualTime = DateTime.MinValue;
            long newTime = 0;

            try
            {
                while (!(stopEvent?.WaitOne(0, true) ?? true) && !IsDisposed)
                {
                    audioFrameReceiptEvent.Wait(cancellationToken);
                    audioFrameReceiptEvent?.Reset();

                    while ((rtspStream?.AudioFrameQueueLength ?? 0) > 0 && !(stopEvent?.WaitOne(0, true) ?? true) && !IsDisposed)
                    {
                        length = 0;
                        try
                        {
                            // Returns 0 when no stream exists or no complete frame was assembled.
                            // The buffer, time, timestamp and ratio are filled by the stream.
                            length = rtspStream?.GetCompleteAudioFrame(ref content, out lastFrameTime, out lastTimeStamp, out ratioTimestamp) ?? 0;
                        }
                        catch (ThreadAbortException) { continue; }
                        catch (Exception e)
                        {
                            ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, e));
                            length = 0;
                        }

                        if (length > 0)
                        {
                            try
                            {
                                // The first frame fixes the anchor (its time and timestamp). Later
                                // frames get anchor + (timestamp − anchorTs) × 1000 /
                                // AudioSamplesPerSec ms. Example: 8000 Hz, anchor 1000, timestamp
                                // 9000 gives 1000 ms after the anchor. Timestamp 0 keeps the
                                // stream's own time and is logged.
                                if (ActualTime == DateTime.MinValue)
                                {
                                    ActualTime = lastFrameTime;
                                    newTime = lastTimeStamp;
                                }
                                else
                                {
                                    if (lastTimeStamp > 0 && streamInfo.AudioSamplesPerSec > 0)
                                        lastFrameTime = ActualTime.AddMilliseconds((((long)lastTimeStamp - newTime) * 1000) / streamInfo.AudioSamplesPerSec);
                                    else if (lastTimeStamp == 0)
                                        log.InfoFormat(Messages.Log_AudioTimestampReset, connectingParams.ip, connectingParams.channel,
                                            lastFrameTime.ToShortDateString() + " " + lastFrameTime.ToLongTimeString());
                                }

                                if (frame == null)
                                {
                                    frame = new StreamFrame(content, "audio", length, lastTimeStamp, lastFrameTime);
                                }
                                else
                                {
                                    frame.SetDescriptor("audio", length, lastTimeStamp, ratioTimestamp, lastFrameTime);
                                    frame.Content = content;
                                    frame.Length = length;
                                }
                                // The encoding comes from streamInfo, which OpenStream updated
                                // from the stream's detected audio format.
                                frame.EncodingType = streamInfo.AudioFormat;
                            }
                            catch (Exception e)
                            {
                                ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, e));
                                streamInfo.IncompleteFrameCount++;
                                continue;
                            }
                        }

                        // Nothing to send: the read failed, returned 0, or the frame could not be
                        // built.
                        if (length <= 0 || frame == null)
                        {
                            continue;
                        }

                        // Audio is held back until the started message is sent and while a video
                        // loss is pending. Dropped frames still add to the frame and byte totals.
                        if (!isStreamStartedMessageSended || lastDeletedTimeStamp != 0)
                        {
                            if (log.IsDebugEnabled)
                            {
                                log.DebugFormat(Messages.Log_DropAudioFrame, connectingParams.ip, connectingParams.channel,
                                    !isStreamStartedMessageSended ? Messages.StreamStartedMessageSendedFlagNotSet : Messages.IntraFrameReceivedFlagNotSet,
                                    frame.TimeStamp, rtspStream.AudioFrameQueueLength);
                            }
                            this.dropAudioFrameCount++;
                            streamInfo.AudioFrameCount++;
                            this.streamInfo.ByteCount += frame.Length;
                        }
                        else if (lastDeletedTimeStamp == 0)
                        {
                            // Delivered only when no video loss is pending. The else-if condition
                            // is always true when this branch is reached.
                            OnNewFrame(frame);
                            if (log_frame.IsDebugEnabled)
                            {
                                try
                                {
                                    log_frame.DebugFormat(Messages.Log_AcceptAudioFrame, connectingParams.ip, connectingParams.channel
                                        , frame.TimeStamp, frame.FrameTime.ToString("HH:mm:ss.fff"));
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (ThreadAbortException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }
        #endregion

        #region Методы - private

        #region События - private

        /// <summary>
        /// Runs on the stream's thread. Audio frames wake AudioWorkerThread and every other frame
        /// type wakes WorkerThread. Then RtpFrameReceive is relayed to this source's subscribers.
        /// </summary>
        private void RtspStream_RtpFrameReceive(object sender, RtpFrameReceiveEventArgs args)
        {
            if (IsDisposed) return;
            // в зависимости от типа кадра - сигнализируем о его получении в буфер session
            if (args.FrameType == FrameType.Audio)
            {
                audioFrameReceiptEvent?.Set();
            }
            else
            {
                videoFrameReceiptEvent?.Set();
            }

            // событие - для получения совпадающей информации о дополнительном типе кадра 
            // в потоке - не соответствующем установленному в camera info implements
            RtpFrameReceive?.Invoke(sender, args);
        }
        /// <summary>
        /// Relays the stream's GET_PARAMETER send notification with the original sender and args.
        /// </summary>
        private void RtspSession_GetParameterSend(object sender, GetParameterSendEventArgs args)
        {
            GetParameterSend?.Invoke(sender, args);
        }
        /// <summary>
        /// Relays received GET_PARAMETER responses the same way, with the stream as sender.
        /// </summary>
        private void RtspSession_GetParameterReceive(object sender, GetParameterReceiveEventArgs args)
        {
            GetParameterReceive?.Invoke(sender, args);
        }
        #endregion
        #endregion

        /// <summary>
        /// Idle time is the timer's SignalTime minus lastSuccessReadTime. Example: with
        /// videoLostTimeout 10000 and the last read 12 s ago, the timer stops, the stream is
        /// disposed and nulled, the note reports "10", and SignalToStop is called.
        /// </summary>
        protected override void PingTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The application culture is set on the timer thread so the log and note text
                // below use it.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                // The counter is raised on entry and lowered in finally, so it shows how many
                // handlers are running across all instances.
                Interlocked.Increment(ref PingTimerElapsedCount);
                TimeSpan idleTime = e.SignalTime - lastSuccessReadTime;
                // Requires the timer still to be enabled, so a handler already queued after the
                // timer was stopped does not dispose the stream a second time.
                if (videoLostTimeout > 0
                    && idleTime > new TimeSpan(0, 0, 0, 0, videoLostTimeout)
                    && pingTimer != null && pingTimer.Enabled)
                {
                    pingTimer.Stop();
                    log.WarnFormat(Messages.Log_DeviceAccessElapsed, connectingParams.ip, connectingParams.channel, ID , idleTime.ToString("c"));

                    #region Кинуть завершение потока чтения, т.к. может получиться так, что он завис и 
                    // его поток не закончит отработку. и обращения к нему даже свойств - приведут
                    // к ошибкам, накоплению обработчиков (необработанных обращений) и т.п.
                    if (rtspStream != null)
                    {
                        try
                        {
                            try
                            {
                                // Errors while unsubscribing or disposing are swallowed by the
                                // inner try. The outer finally nulls the field in every case.
                                rtspStream.QueueCleared -= new RTPStream.QueueClearedHandler(RtspStream_QueueCleared);
                                rtspStream.Dispose();
                            }
                            catch { }
                        }
                        finally
                        {
                            rtspStream = null;
                        }
                    }
                    #endregion
                    // The timeout is shown in seconds, for example 10000 ms becomes "10".
                    streamStateChangeNote = string.Format(Messages.VideoLostTimeoutExceed, (videoLostTimeout / 1000.0).ToString());
                    SignalToStop();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                // Always decremented, even when the handler throws, so the shared count stays
                // balanced.
                Interlocked.Decrement(ref PingTimerElapsedCount);
            }
        }

        /// <summary>
        /// The event is set after base disposal, so a QueueCleared call blocked in WaitOne can
        /// return. Any remaining count of unknown-type frames is logged once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            #region кинуть завершение для мониторящих потоков - чтоб они смогли закрыться, не дожидаясь таймаута
            //  потому что потоки получения пакетов - получить которые они не могут - зависают ВО ВСЕХ М.Б. случаях
            // в том числе - когда их явно закрывают

            isIntraFrameReceivedSyncEvent.Set();
            #endregion

            #region информация о неизвестных типах видеопакетов

            if (unknownTypeVideoFramesTotal > 0)
            {
                try
                {
                    log.WarnFormat(Messages.Log_UnknownTypeVideoFrame, connectingParams.ip, unknownTypeVideoFramesTotal);
                }
                catch { }
            }
            #endregion

        }
        /// <summary>
        /// Used as a lock over lastDeletedTimeStamp and lastDeletedFrameTime. It starts signalled;
        /// QueueCleared takes it with a blocking wait, WorkerThread only with WaitOne(0), and each
        /// path that takes it calls Set afterwards.
        /// </summary>
        private readonly AutoResetEvent isIntraFrameReceivedSyncEvent = new AutoResetEvent(true);
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Per-frame accept messages use a separately named logger, so their log4net level can be
        /// set apart from the main log.
        /// </summary>
        private static readonly ILog log_frame = LogManager.GetLogger("Peldatro.WebSourceView.RTSPSource_frame");
        // для сохранения последнего кадра видеопредставления
        private DateTime lastDeletedFrameTime=DateTime.MinValue;
        /// <summary>
        /// 0 means no loss is pending. Any other value is the timestamp of the first removed frame
        /// that both worker loops wait to get past.
        /// </summary>
        private uint lastDeletedTimeStamp;
        private bool isRtspStatisticAccumulation;

        #region Счетчики потоков
        /// <summary>
        /// Static and public: shared by all instances, it counts ping handlers currently running.
        /// </summary>
        public static int PingTimerElapsedCount = 0;
        #endregion

        #region H265 PPS // SPS
        /// <summary>
        /// Parsed lazily from the stream's sprop PPS data. After a failed parse the flag stops
        /// further attempts and further error reports. With no stream or no data it stays null and
        /// is retried on the next access.
        /// </summary>
        private H265PicParameterSet _h265PicParameterSet = null;
        private bool ish265PicParameterSetFailure = false;
        protected H265PicParameterSet H265PicParameterSet
        {
            get
            {
                if (_h265PicParameterSet == null
                    && !ish265PicParameterSetFailure
                    && rtspStream != null && rtspStream.Sprop_Pps_Content != null)
                {
                    try
                    {
                        _h265PicParameterSet = new H265PicParameterSet(rtspStream.Sprop_Pps_Content);
                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception e)
                    {
                        ish265PicParameterSetFailure = true;
                        ExceptionManager.Publish(new VideoExtraDataGetException("PPS", connectingParams, e));
                    }
                }
                return _h265PicParameterSet;
            }
        }
        private H265SeqParameterSet _h265SeqParameterSet = null;
        private bool ish265SeqParameterSetFailure = false;
        /// <summary>
        /// Built the same way as the PPS above, from the stream's sprop SPS data, with its own
        /// failure flag.
        /// </summary>
        protected H265SeqParameterSet H265SeqParameterSet
        {
            get
            {
                if (_h265SeqParameterSet == null
                    && !ish265SeqParameterSetFailure
                    && rtspStream != null && rtspStream.Sprop_Sps_Content != null)
                {
                    try
                    {
                        _h265SeqParameterSet = new H265SeqParameterSet(rtspStream.Sprop_Sps_Content);
                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception e)
                    {
                        ish265SeqParameterSetFailure = true;
                        ExceptionManager.Publish(new VideoExtraDataGetException("SPS", connectingParams, e));
                    }
                }
                return _h265SeqParameterSet;
            }
        }
        #endregion

        /// <summary>
        /// Unknown-type frames seen since the last warning. It is reset to 0 in WorkerThread when
        /// the warning is logged.
        /// </summary>
        int unknownTypeVideoFramesTotal = 0;
        /// <summary>
        /// Saved by Pause and restored by Resume. It is 0 until Pause has been called.
        /// </summary>
        protected int videoLostTimeoutBeforePause;
    }
}
