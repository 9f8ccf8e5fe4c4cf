/*
 * Receives the audio and video stream of one camera channel and profile and turns it into
 * StreamFrame objects. Connection events are filtered by request ID under a lock; media packets go
 * to the audio or video depacketizer, and a logon-info packet adjusts the audio fill strategy. A
 * finished frame in either depacketizer sets an AutoResetEvent, and the worker thread wakes on it,
 * drains both queues, fills reused frame objects and raises new-frame events. When format,
 * resolution or sample rate differ from the last known values, the worker also raises an event and
 * emits a marker frame. Start runs the connection and keeps its ID, which Stop uses to cancel the
 * run after releasing the connection.
 */
using Peldatro.BSeries.SDK.MediaStream;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.CameraStream;
using Peldatro.Net.DeviceRequests;
using Peldatro.Log4net.Extensions;
using System;
using System.Threading;
using System.Net;
using Peldatro.WebSourceView;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Reflection;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries.SDK
{
    class SDKMediaSource : WebSource
    {
        static readonly IDebugLog log = DebugLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Obtained through GetShared and given back through ReleaseShared in Stop.
        /// </summary>
        SDKDeviceConnection connection;
        /// <summary>
        /// Serializes connection callbacks, so the ID check, the update of latestConnectionID and
        /// the depacketizer calls handle one event at a time.
        /// </summary>
        readonly object eventHandlerSyncObject = new object();
        /// <summary>
        /// Holds the ID returned by connection.Run in Start; Stop passes it to Cancel.
        /// </summary>
        int runConnectionID;
        /// <summary>
        /// Holds the latest accepted request ID; 0 means none yet, which lets the first event
        /// through.
        /// </summary>
        int latestConnectionID;
        /// <summary>
        /// Auto-reset, so one wake-up may stand for several completed frames; the worker therefore
        /// empties both queues each time.
        /// </summary>
        AutoResetEvent frameComplete = new AutoResetEvent(false);

        SDKFrameDepacketizer audioDepacketizer;
        SDKFrameDepacketizer videoDepacketizer;

        /// <summary>
        /// Last known parameters, seeded from streamInfo and overwritten in place by the Report
        /// methods.
        /// </summary>
        AudioStreamParams audioStreamParams;
        VideoStreamParams videoStreamParams;

        public event EventHandler<AudioStreamParams> AudioStreamParametersChanged;
        public event EventHandler<VideoStreamParams> VideoStreamParametersChanged;

        protected void OnAudioStreamParametersChanged(AudioStreamParams audioParams) =>
            AudioStreamParametersChanged?.Invoke(this, audioParams);

        protected void OnVideoStreamParametersChanged(VideoStreamParams videoParams) =>
            VideoStreamParametersChanged?.Invoke(this, videoParams);

        public SDKMediaSource(
            ConString connectingParams,
            StreamInfo streamInfo
            ) : base(string.Format("av{0}_{1}_sdk", connectingParams.channel, connectingParams.ProfileKey), connectingParams, streamInfo)
        {
            // Both depacketizers report to the same handler, so any completed frame, audio or
            // video, wakes the worker.
            videoDepacketizer = new SDKFrameDepacketizer(connectingParams, FrameType.Video);
            audioDepacketizer = new SDKFrameDepacketizer(connectingParams, FrameType.Audio);
            videoDepacketizer.FrameComplete += Depacketizer_FrameComplete;
            audioDepacketizer.FrameComplete += Depacketizer_FrameComplete;

            audioStreamParams = new AudioStreamParams()
            {
                Format = streamInfo.AudioFormat,
                Samplerate = streamInfo.AudioSamplesPerSec,
            };
            videoStreamParams = new VideoStreamParams()
            {
                Format = streamInfo.VideoFormat,
                Resolution = streamInfo.Resolution
            };

            SDKMediaConnectionParams cp = new SDKMediaConnectionParams(
                connectingParams.login,
                connectingParams.password,
                connectingParams.channel,
                Convert.ToUInt32(connectingParams.ProfileKey));

            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(connectingParams.ip), (int)connectingParams.port);
            // Only TCP and UDP are accepted; any other protocol value throws here, before the
            // event subscription.
            switch (streamInfo.TransportProtocolType)
            {
                case NET_PROTOCOL_TYPE.TCP:
                    connection = SDKTcpMediaConnection.GetShared(ep, cp);
                    break;
                case NET_PROTOCOL_TYPE.UDP:
                    connection = SDKUdpMediaConnection.GetShared(ep, cp);
                    break;
                default:
                    throw new EnumValueIsUnexpectedException<NET_PROTOCOL_TYPE>(streamInfo.TransportProtocolType);
            }
            connection.InnerRequestStatusChangedOrDataReceived += Connection_InnerRequestStatusChangedOrDataReceivedEventHandler;
        }

        private void Depacketizer_FrameComplete(object sender, FrameCompleteEventArgs e) => frameComplete.Set();

        void Connection_InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                // Для TCP не требуется, но необходимо для UDP, иначе соединение будет зависать
                if(latestConnectionID != 0 && BaseDeviceRequest.CompareRequestID(e.RequestID, latestConnectionID) < 0)
                {
                    return;
                }

                latestConnectionID = e.RequestID;

                var eventArgs = e as InnerRequestStatusChangedEventArgs;
                if (eventArgs != null)
                {
                    // Status changes go to a handler with an empty body, so they only advance
                    // latestConnectionID.
                    Connection_InnerRequestStatusChangedEventHandler(sender, eventArgs);
                    return;
                }
                // Every other event is cast to DataReceivedEventArgs, and the cast throws for any
                // other type.
                Connection_DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }

        private void Connection_InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
        }

        private void Connection_DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            if (e.Data is SDKMediaPacket mediaPacket)
            {
                // Every frame type other than Audio goes to the video depacketizer.
                if(mediaPacket.Header.GetFrameType() == FrameType.Audio)
                {
                    audioDepacketizer.AddPacket(mediaPacket);
                }
                else
                {
                    videoDepacketizer.AddPacket(mediaPacket);
                }
            }
            else
            {
                // A plain SDKPacket is read as LOGON_SERVER_INFO. This channel's audio codec sets
                // the second argument, which is true only for EA_G726_S16B16C1.
                if (e.Data is SDKPacket packet)
                {
                    LOGON_SERVER_INFO logonInfo =
                        packet.Data.ByteArrayToStructure<LOGON_SERVER_INFO>();
                    var avInfo = logonInfo.avInfo[(int)connectingParams.channel];

                    ENCODE_VIDEO_TYPE audioCodec = avInfo.nAudioEncodeType;
                    audioDepacketizer.SetFillFrameStrategyParams(-1, audioCodec == ENCODE_VIDEO_TYPE.EA_G726_S16B16C1);
                }
            }
        }

        public override void Start()
        {
            runConnectionID = connection.Run();
            base.Start();
        }

        public override void Stop()
        {
            connection.ReleaseShared();
            connection.Cancel(runConnectionID);
            base.Stop();
        }

        /// <summary>
        /// Loops until stopEvent is set or null, or cancellation is requested. The 100 ms wait
        /// bounds how long a stop request goes unnoticed when no frames arrive.
        /// </summary>
        protected override void WorkerThread()
        {
            StartPingTimer();

            curState = StreamState.Started;
            OnCameraStreamStateChanged(curState, "");
            try
            {
                // One frame object per media type is reused, so every OnNewFrame call hands over
                // the same instance, and its Content is refilled by the next FillFrame.
                StreamFrame frame = new StreamFrame() { frameType = "video" };
                StreamFrame audioFrame = new StreamFrame() { frameType = "audio" };

                while (stopEvent != null && !stopEvent.WaitOne(0, true))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (frameComplete.WaitOne(100))
                    {
                        // Video is drained before audio on each wake-up; each dequeued timestamp
                        // selects one completed frame in the depacketizer.
                        while (videoDepacketizer.CompleteFrames.TryDequeue(out uint packTimeStamp))
                        {
                            try
                            {
                                // Set before FillFrame because FillFrame's SPS fallback runs only
                                // when frame.VideoFormat is not NONE.
                                frame.VideoFormat = streamInfo.VideoFormat;
                                VideoStreamParams videoParams = (VideoStreamParams)videoDepacketizer.FillFrame(frame, packTimeStamp);
                                // Runs before OnNewFrame, so a params-changed marker frame
                                // precedes the frame that carries the new parameters.
                                ReportIfVideoStreamParametersChanged(videoParams);
                                OnNewFrame(frame);
                                if (log.IsTraceEnabled)
                                {
                                    log.TraceFormat(LogMessages.Log_AcceptVideoFrame, 
                                        connectingParams.ip, connectingParams.channel, frame.Type, 
                                        frame.TimeStamp, frame.FrameTime.ToString("HH:mm:ss.fff"), frame.Length);
                                }
                            }
                            catch (Exception x)
                            {
                                // A failure in one frame is published, and the loop goes on to the
                                // next frame instead of ending the worker.
                                ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, x));
                            }
                        }
                        
                        while (audioDepacketizer.CompleteFrames.TryDequeue(out uint packTimeStamp))
                        {
                            try
                            {
                                audioFrame.EncodingType = streamInfo.AudioFormat;
                                AudioStreamParams audioParams = (AudioStreamParams)audioDepacketizer.FillFrame(audioFrame, packTimeStamp);
                                ReportIfAudioStreamParametersChanged(audioParams);
                                OnNewFrame(audioFrame);
                                if (log.IsTraceEnabled)
                                {
                                    log.TraceFormat(LogMessages.Log_AcceptAudioFrame, connectingParams.ip, connectingParams.channel, audioFrame.TimeStamp, audioFrame.Length);
                                }
                            }
                            catch (Exception x)
                            {
                                ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, x));
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // no processing
            }
            catch (ThreadAbortException)
            {
                // no processing
            }
            catch (Exception x)
            {
                // Any other error is published and ends the worker; the finally block still stops
                // the ping timer.
                ExceptionManager.Publish(new CameraStreamReceivingException(connectingParams, x));
            }
            finally
            {
                pingTimer?.Stop();
            }
        }

        /// <summary>
        /// Null means the frame had no usable parameters, so the stored values are kept. On a
        /// format or resolution difference, the event fires first and a VideoStreamParamsChanged
        /// marker frame follows; the stored values are overwritten either way.
        /// </summary>
        void ReportIfVideoStreamParametersChanged(VideoStreamParams videoParams)
        {
            if(videoParams == null)
            {
                return;
            }
            if(videoStreamParams.Format != videoParams.Format 
                || videoStreamParams.Resolution != videoParams.Resolution)
            {
                OnVideoStreamParametersChanged(videoParams);
                OnNewFrame(new StreamFrame { Type = FrameType.VideoStreamParamsChanged });
            }
            videoStreamParams.Format = videoParams.Format;
            videoStreamParams.Resolution = videoParams.Resolution;
        }

        void ReportIfAudioStreamParametersChanged(AudioStreamParams audioParams)
        {
            if (audioParams == null)
            {
                return;
            }

            // A format change also passes new fill strategy parameters to the audio depacketizer,
            // before the change event and the marker frame.
            if (audioStreamParams.Format != audioParams.Format)
            {
                audioDepacketizer.SetFillFrameStrategyParams(25, null);
            }

            if (audioStreamParams.Format != audioParams.Format
                || audioStreamParams.Samplerate != audioParams.Samplerate)
            {
                OnAudioStreamParametersChanged(audioParams);
                OnNewFrame(new StreamFrame { Type = FrameType.AudioStreamParamsChanged });
            }
            audioStreamParams.Format = audioParams.Format;
            audioStreamParams.Samplerate = audioParams.Samplerate;
        }

        /// <summary>
        /// Stops the stream when no successful read has happened for longer than videoLostTimeout
        /// milliseconds; a value of 0 or below disables the check. For example, with 5000 and the
        /// last read 6 s before the signal time, the timer stops, the base handler runs and a stop
        /// is signalled.
        /// </summary>
        protected override void PingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                TimeSpan delay = e.SignalTime - lastSuccessReadTime;
                if (videoLostTimeout > 0 && delay > new TimeSpan(0, 0, 0, 0, videoLostTimeout))
                {
                    // The Enabled check skips the stop sequence once the timer has already been
                    // stopped.
                    if (pingTimer != null && pingTimer.Enabled)
                    {
                        pingTimer.Stop();
                        base.PingTimer_Elapsed(sender, e);
                        SignalToStop();
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are published rather than thrown out of the timer callback.
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Unsubscribes from the connection event after base disposal, so events raised later no
        /// longer reach this object, then disposes the wake-up event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            connection.InnerRequestStatusChangedOrDataReceived -= Connection_InnerRequestStatusChangedOrDataReceivedEventHandler;
            connection = null;
            frameComplete.Dispose();
            frameComplete = null;
        }
    }
}
