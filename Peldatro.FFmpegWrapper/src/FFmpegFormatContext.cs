/*
 * Sets up an FFmpeg output (muxing) context for a file. The container is guessed from the file
 * name, a format context is allocated, and up to one video and one audio encoder stream are added
 * and configured from AudioVideoParameters. The constructors run format guessing, then AddStreams,
 * which calls AddVideoStream and AddAudioStream. These fill shared fields (codec ids, streams,
 * encoders, codec contexts) that OpenEncoderCodec and GetAudioVideoParameters read later, so
 * encoders can only be opened after construction. Native failures, including access violations,
 * are wrapped into this library's exception types at each level.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using Peldatro.FFmpegWrapper;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using Peldatro.Log4net.Extensions;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Derives from CheckDisposable; a failing constructor calls its Dispose before throwing, so a
    /// half-built instance is released rather than left for the caller.
    /// </summary>
    public class FFmpegFormatContext: CheckDisposable
    {
        public static long createdFFmpegFormatContextCounter = 0;
        public static long disposedFFmpegFormatContextCounter = 0;

        readonly ILogger logger;
        /// <summary>
        /// Container description returned by av_guess_format; its default codec ids and its flags
        /// drive stream setup, and AddStreams links it into FormatContext.
        /// </summary>
        unsafe AVOutputFormat* OutputFormat { get; set; } = null;
        public unsafe AVFormatContext* FormatContext { get; private set; } = null;
        string title = "";
        public string Title { get { return title; } }
        public unsafe AVStream* VideoStream { get; private set; } = null;
        public unsafe IntPtr VideoStreamPtr { get { return (IntPtr)VideoStream; } }
        /// <summary>
        /// Points at the stream's own codec context (VideoStream-&gt;codec), not a separately
        /// allocated one; it stays null when no video stream is added, which
        /// GetAudioVideoParameters checks before reading it.
        /// </summary>
        unsafe AVCodecContext* videoCodecContext = null;
        public unsafe AVCodecContext* VideoCodecContext { get { return videoCodecContext; } }
        unsafe AVCodec* VideoCodec { get; set; } = null;
        public unsafe AVStream* AudioStream { get; private set; } = null;
        public unsafe IntPtr AudioStreamPtr { get { return (IntPtr)AudioStream; } }
        unsafe AVCodecContext* audioCodecContext = null;
        public unsafe AVCodecContext* AudioCodecContext { get { return audioCodecContext; } }
        unsafe AVCodec* AudioCodec { get; set; } = null;
        /// <summary>
        /// NONE means "no video stream": it starts as NONE, is set by a constructor, and is reset
        /// to NONE by AddStreams when the parameters request no video, which makes
        /// OpenVideoEncoderCodec skip video entirely.
        /// </summary>
        public AVCodecID VideoCodecId { get; private set; } = AVCodecID.AV_CODEC_ID_NONE;
        public AudioVideoFormats.StreamFormat VideoFormat
        {
            get
            {
                return VideoCodecId.ToStreamFormat();
            }
        }
        public AVCodecID AudioCodecId { get; private set; } = AVCodecID.AV_CODEC_ID_NONE;
        public AudioVideoFormats.StreamFormat AudioFormat
        {
            get
            {
                return AudioCodecId.ToStreamFormat();
            }
        }
        readonly string filename = "";
        AudioVideoParameters audioVideoParameters;


        /// <summary>
        /// Random GUID per instance, used in the shown code only to tag debug log messages.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Record whether avcodec_open2 succeeded for each encoder; only the Open methods set them.
        /// </summary>
        bool isVideoEncoderCodecOpen;
        bool isAudioEncoderCodecOpen;
        /// <summary>
        /// Every public constructor chains here first, so the logger exists before any step that
        /// might log; passing null falls back to a log4net-backed logger.
        /// </summary>
        unsafe FFmpegFormatContext(ILogger logger = null)
        {
            this.logger = logger ?? new Log4NetLoggerFactory().CreateLogger<FFmpegFormatContext>();
        }

        /// <summary>
        /// Takes the codec ids from the guessed container's defaults, i.e. whatever video_codec and
        /// audio_codec the AVOutputFormat matched to the file name lists.
        /// </summary>
        public unsafe FFmpegFormatContext(string filename, AudioVideoParameters audioVideoParameters, ILogger logger = null)
            : this(logger)
        {
            try
            {
                this.filename = filename;
                this.audioVideoParameters = audioVideoParameters;

                #region OutputFormat
                // Only the file name is given, so the container is matched by its extension; an
                // unrecognised name yields null and construction fails.
                OutputFormat = FFmpeg57.av_guess_format(null, filename, null);
                if (OutputFormat == null)
                {
                    throw new FileOutputFormatException(filename);
                }

                VideoCodecId = OutputFormat->video_codec;
                AudioCodecId = OutputFormat->audio_codec;
                #endregion

                #region AddAudioVideoStreams
                AddStreams();
                #endregion
            }
            catch (Exception ex)
            {
                // Releases base resources before rethrowing, then wraps the error in
                // ObjectCreatingException with the class name; ThreadAbortException is not
                // wrapped.
                base.Dispose();
                if (!(ex is ThreadAbortException))
                {
                    throw new ObjectCreatingException(MethodBase.GetCurrentMethod().DeclaringType.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// Same sequence as the other constructor, but the codec ids come from the caller's stream
        /// formats instead of the container's defaults; the container itself is still guessed from
        /// the file name.
        /// </summary>
        public unsafe FFmpegFormatContext(string filename, AudioVideoParameters audioVideoParameters,
            AudioVideoFormats.StreamFormat videoFormat, AudioVideoFormats.StreamFormat audioFormat, ILogger logger = null)
            : this(logger)
        {
            try
            {
                this.filename = filename;
                this.audioVideoParameters = audioVideoParameters;

                // Must be set before AddStreams runs, since AddStreams and both stream helpers
                // read these ids.
                VideoCodecId = videoFormat.ToFFmpeg57CodecID();
                AudioCodecId = audioFormat.ToFFmpeg57CodecID();

                var executionStarted = DateTime.UtcNow;

                #region OutputFormat
                OutputFormat = FFmpeg57.av_guess_format(null, filename, null);
                if (OutputFormat == null)
                {
                    throw new FileOutputFormatException(filename);
                }
                else
                {
                    var executionDuration = DateTime.UtcNow - executionStarted;
                    // Timing is logged only when a step took more than 100 ms and Debug is
                    // enabled, and any exception from logging is swallowed so logging cannot abort
                    // construction; the same pattern repeats in the methods below.
                    if(100 < executionDuration.TotalMilliseconds && this.logger.IsEnabled(LogLevel.Debug))
                        try
                        {
                            this.logger.LogDebug("В ffmpeg-контексте {id} успешно инициализирован OutputFormat, продолжительность инициализации {duration}", this.Id, executionDuration);
                        }
                        catch { }
                }
                #endregion

                #region AddAudioVideoStreams
                AddStreams();
                #endregion
            }
            catch (Exception ex)
            {
                base.Dispose();
                if (!(ex is ThreadAbortException))
                {
                    throw new ObjectCreatingException(MethodBase.GetCurrentMethod().DeclaringType.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// This attribute lets the method catch AccessViolationException raised by native calls on
        /// .NET Framework; such exceptions are turned into FFmpegInternalException below.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        unsafe void AddStreams()
        {
            try
            {
                var executionStarted = DateTime.UtcNow;

                // The format context must exist first, because avformat_new_stream attaches each
                // new stream to it.
                FormatContext = FFmpeg57.avformat_alloc_context();
                if (FormatContext == null)
                {
                    throw new FFmpegFunctionCallException("avformat_alloc_context");
                }
                else
                {
                    var executionDuration = DateTime.UtcNow - executionStarted;
                    if (100 < executionDuration.TotalMilliseconds && logger.IsEnabled(LogLevel.Debug))
                        try
                        {
                            logger.LogDebug("В ffmpeg-контексте {id} успешно инициализирован FormatContext, продолжительность инициализации {duration}", Id, executionDuration);
                        }
                        catch { }
                }

                // Linking the guessed format tells the muxer which container this context writes.
                FormatContext->oformat = OutputFormat;

                // A stream is added only when both the codec id and the requested format are not
                // NONE. For example, if the container has a default video codec but the parameters
                // give videoFormat NONE, VideoCodecId is cleared, no stream is created and opening
                // skips video.
                if(VideoCodecId != AVCodecID.AV_CODEC_ID_NONE)
                {
                    if(audioVideoParameters.videoFormat != AudioVideoFormats.StreamFormat.NONE)
                    {
                        AddVideoStream();
                    }
                    else
                    {
                        VideoCodecId = AVCodecID.AV_CODEC_ID_NONE;
                    }
                }

                if (AudioCodecId != AVCodecID.AV_CODEC_ID_NONE)
                {
                    if (audioVideoParameters.audioFormat != AudioVideoFormats.StreamFormat.NONE)
                    {
                        AddAudioStream();
                    }
                    else
                    {
                        AudioCodecId = AVCodecID.AV_CODEC_ID_NONE;
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Every failure, including StreamCreatingException from the helpers, is wrapped
                // again in AddStreamsToOutputFormatException, which the constructor then wraps in
                // ObjectCreatingException.
                throw new AddStreamsToOutputFormatException(ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        unsafe void AddVideoStream()
        {
            try
            {
                var executionStarted = DateTime.UtcNow;

                // The encoder found for the id is given to avformat_new_stream and kept in
                // VideoCodec for avcodec_open2 later.
                VideoCodec = FFmpeg57.GetEncoder(VideoCodecId);
                VideoStream = FFmpeg57.avformat_new_stream(FormatContext, VideoCodec);
                if (VideoStream == null)
                {
                    throw new FFmpegFunctionCallException("avformat_new_stream");
                }
                videoCodecContext = VideoStream->codec;
                videoCodecContext->codec_id = VideoCodecId;
                videoCodecContext->codec_type = AVMediaType.AVMEDIA_TYPE_VIDEO;
                // A zero or negative bitrate falls back to 6,000,000 bit/s; a frame rate of zero
                // or less likewise falls back to 15.
                videoCodecContext->bit_rate = audioVideoParameters.videoBitrate > 0 ? audioVideoParameters.videoBitrate : 6000000;
                videoCodecContext->width = audioVideoParameters.videoWidth;
                videoCodecContext->height = audioVideoParameters.videoHeight;
                // time_base is 1/frame rate, so a rate of 25 gives 1/25 and one pts unit equals
                // one frame.
                videoCodecContext->time_base.den = audioVideoParameters.videoFrameRate > 0 ? audioVideoParameters.videoFrameRate : 15;
                videoCodecContext->time_base.num = 1;
                videoCodecContext->gop_size = 12;
                videoCodecContext->pix_fmt = AVPixelFormat.AV_PIX_FMT_YUV420P;
                // When the container's flags include AVFMT_GLOBALHEADER, an extra bit is OR'ed
                // into the codec flags; the audio stream uses the same value.
                if (OutputFormat->flags.HasFlag(AVFmtFlags.AVFMT_GLOBALHEADER))
                {
                    videoCodecContext->flags |= 4194304;
                }

                // Runs after every field above is set and before the stream copies
                // sample_aspect_ratio and time_base, so any change it makes to those fields
                // reaches the stream.
                VideoEncoder57.CoInitCodecContext(videoCodecContext);

                VideoStream->sample_aspect_ratio = videoCodecContext->sample_aspect_ratio;
                VideoStream->time_base = videoCodecContext->time_base;

                // Copies the configured context into codecpar, the parameters the muxer reads;
                // OpenVideoEncoderCodec copies them again after opening.
                var res = FFmpeg57.avcodec_parameters_from_context(VideoStream->codecpar, videoCodecContext);
                if (res < 0)
                {
                    throw new FFmpegFunctionCallException("avcodec_parameters_from_context");
                }

                var executionDuration = DateTime.UtcNow - executionStarted;
                if (100 < executionDuration.TotalMilliseconds && logger.IsEnabled(LogLevel.Debug))
                    try
                    {
                        logger.LogDebug("В ffmpeg-контекст {id} успешно добавлен видеопоток ({VideoCodecId}, {width}x{height}), продолжительность добавления {duration}", Id, VideoCodecId, audioVideoParameters.videoWidth, audioVideoParameters.videoHeight, executionDuration);
                    }
                    catch { }
            }
            catch (ThreadAbortException) { }
            catch (StreamCreatingException) { throw; }
            catch (Exception ex)
            {
                // Access violations become FFmpegInternalException; any error is then wrapped in
                // StreamCreatingException tagged with the stream kind.
                var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                throw new StreamCreatingException("video", e);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        unsafe void AddAudioStream()
        {
            try
            {
                var executionStarted = DateTime.UtcNow;

                AudioCodec = FFmpeg57.GetEncoder(AudioCodecId);
                AudioStream = FFmpeg57.avformat_new_stream(FormatContext, AudioCodec);
                if (AudioStream == null)
                {
                    throw new FFmpegFunctionCallException("avformat_new_stream");
                }
                AudioStream->id = 1;
                audioCodecContext = AudioStream->codec;
                audioCodecContext->codec_id = AudioCodecId;
                audioCodecContext->codec_type = AVMediaType.AVMEDIA_TYPE_AUDIO;
                audioCodecContext->sample_fmt = AVSampleFormat.AV_SAMPLE_FMT_S16;
                // Only an exact zero triggers the fallback to the raw PCM rate, samples per second
                // × bits per sample × channels: for example 8000 × 16 × 1 = 128,000 bit/s. Any
                // other value, including a negative one, is used as given.
                audioCodecContext->bit_rate = audioVideoParameters.audioBitrate != 0 ? audioVideoParameters.audioBitrate :
                    audioVideoParameters.audioSamplesPerSec * audioVideoParameters.audioBitsPerSample * audioVideoParameters.audioChannels;
                audioCodecContext->sample_rate = audioVideoParameters.audioSamplesPerSec;
                audioCodecContext->channels = audioVideoParameters.audioChannels;
                if (OutputFormat->flags.HasFlag(AVFmtFlags.AVFMT_GLOBALHEADER))
                {
                    audioCodecContext->flags |= 4194304;
                }

                AudioEncoder57.CoInitCodecContext(audioCodecContext);

                // Caller-supplied extradata is copied into a zeroed FFmpeg allocation 32 bytes
                // larger than the data, so the codec context points at unmanaged memory rather
                // than the managed array; a null array skips this step.
                if(audioVideoParameters.AudioCodecExtraData != null)
                {
                    audioCodecContext->extradata_size = audioVideoParameters.AudioCodecExtraData.Length;
                    audioCodecContext->extradata = (byte*)(void*)FFmpeg57.av_mallocz((UIntPtr)(ulong)audioCodecContext->extradata_size + 32);
                    Marshal.Copy(audioVideoParameters.AudioCodecExtraData, 0, ((IntPtr)audioCodecContext->extradata), audioCodecContext->extradata_size);
                }

                // The stream takes the context's time base after CoInitCodecContext has run;
                // unlike video, no frame-rate default is applied here.
                AudioStream->time_base = audioCodecContext->time_base;

                var res = FFmpeg57.avcodec_parameters_from_context(AudioStream->codecpar, audioCodecContext);
                if (res < 0)
                {
                    throw new FFmpegFunctionCallException("avcodec_parameters_from_context");
                }

                var executionDuration = DateTime.UtcNow - executionStarted;
                if (100 < executionDuration.TotalMilliseconds && logger.IsEnabled(LogLevel.Debug))
                    try
                    {
                        logger.LogDebug("В ffmpeg-контекст {id} успешно добавлен аудиопоток ({AudioCodecId}, {samplerate} sps), продолжительность добавления {duration}",
                            Id, AudioCodecId, audioVideoParameters.audioSamplesPerSec, executionDuration);
                    }
                    catch { }
            }
            catch (ThreadAbortException) { }
            catch (StreamCreatingException) { throw; }
            catch (Exception ex)
            {
                var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                throw new StreamCreatingException("audio", e);
            }
        }

        /// <summary>
        /// Opens video, then audio; a video failure throws before audio is attempted. It must run
        /// after construction, because it uses the encoders and codec contexts that AddStreams set.
        /// </summary>
        public void OpenEncoderCodec()
        {
            OpenVideoEncoderCodec();
            OpenAudioEncoderCodec();
        }

        [HandleProcessCorruptedStateExceptions]
        public unsafe void OpenVideoEncoderCodec()
        {
            // Does nothing when no video stream was added (id NONE), so an audio-only context goes
            // straight to audio.
            if (VideoCodecId != AVCodecID.AV_CODEC_ID_NONE)
            {
                try
                {
                    var executionStarted = DateTime.UtcNow;

                    // No options dictionary is passed; a negative return becomes
                    // CodecOpeningException carrying the FFmpeg error code.
                    var res = FFmpeg57.avcodec_open2(videoCodecContext, VideoCodec, null);
                    if (res < 0)
                    {
                        throw new CodecOpeningException(VideoCodecId.ToString(), res);
                    }
                    // Set right after a successful open and before the parameter copy, so it stays
                    // true even if that copy throws.
                    isVideoEncoderCodecOpen = true;

                    // Copied again because opening can fill context fields, such as extradata,
                    // that codecpar must pass on to the muxer.
                    var ret = FFmpeg57.avcodec_parameters_from_context(VideoStream->codecpar, videoCodecContext);
                    if (ret < 0)
                    {
                        throw new FFmpegFunctionCallException("avcodec_parameters_from_context");
                    }

                    var executionDuration = DateTime.UtcNow - executionStarted;
                    if(100 < executionDuration.TotalMilliseconds && logger.IsEnabled(LogLevel.Debug))
                        try
                        {
                            logger.LogDebug("В ffmpeg-контексте {id} успешно открыт видеокодек {videoCodecId}, продолжительность открытия {duration}", Id, VideoCodecId,
                                executionDuration);
                        }
                        catch { }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (CodecOpeningException)
                {
                    // Passed through unwrapped; other errors become OpenVideoCodecException
                    // carrying the codec id and the frame size.
                    throw;
                }
                catch (Exception ex)
                {
                    var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    throw new OpenVideoCodecException(VideoCodecId, videoCodecContext->width, videoCodecContext->height, e);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public unsafe void OpenAudioEncoderCodec()
        {
            if (AudioCodecId != AVCodecID.AV_CODEC_ID_NONE)
            {
                try
                {
                    var executionStarted = DateTime.UtcNow;

                    var res = FFmpeg57.avcodec_open2(audioCodecContext, AudioCodec, null);
                    if (res < 0)
                    {
                        throw new CodecOpeningException(AudioCodecId.ToString(), res);
                    }
                    isAudioEncoderCodecOpen = true;

                    var ret = FFmpeg57.avcodec_parameters_from_context(AudioStream->codecpar, audioCodecContext);
                    if (ret < 0)
                    {
                        throw new FFmpegFunctionCallException("avcodec_parameters_from_context");
                    }
                    var executionDuration = DateTime.UtcNow - executionStarted;
                    if (100 < executionDuration.TotalMilliseconds && logger.IsEnabled(LogLevel.Debug))
                        try
                        {
                            logger.LogDebug("В ffmpeg-контексте {id} успешно открыт аудиокодек {audioCodecId}, продолжительность открытия {duration}", Id, AudioCodecId,
                                executionDuration);
                        }
                        catch { }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (CodecOpeningException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    // For audio, failures other than the open call reuse CodecOpeningException
                    // with an error code of 0, because no FFmpeg code is available for them.
                    throw new CodecOpeningException(AudioCodecId.ToString(), 0, e);
                }
            }
        }

        /// <summary>
        /// Builds the result from the live codec contexts rather than the constructor's input,
        /// apart from videoFrameRate; null contexts give zeros. Extradata is copied into new
        /// managed arrays, so the result does not point into FFmpeg memory. Calling this after
        /// OpenEncoderCodec picks up fields the opened encoders have filled, such as frame_size.
        /// </summary>
        public unsafe AudioVideoParameters GetAudioVideoParameters()
        {
            byte[] videoCodecExtraData = null;
            if (videoCodecContext != null && 0 < videoCodecContext->extradata_size && videoCodecContext->extradata != null)
            {
                videoCodecExtraData = new byte[videoCodecContext->extradata_size];
                Marshal.Copy(((IntPtr)videoCodecContext->extradata), videoCodecExtraData, 0, videoCodecContext->extradata_size);
            }
            byte[] audioCodecExtraData = null;
            if (audioCodecContext != null && 0 < audioCodecContext->extradata_size && audioCodecContext->extradata != null)
            {
                audioCodecExtraData = new byte[audioCodecContext->extradata_size];
                Marshal.Copy(((IntPtr)audioCodecContext->extradata), audioCodecExtraData, 0, audioCodecContext->extradata_size);
            }
            // bit_rate is a 64-bit field and is narrowed to int here.
            return new AudioVideoParameters(VideoFormat, videoCodecContext != null ? videoCodecContext->width : 0, videoCodecContext != null ? videoCodecContext->height : 0,
                AudioFormat, audioCodecContext != null ? audioCodecContext->channels : 0, audioCodecContext != null ? audioCodecContext->sample_rate : 0,
                audioCodecContext != null ? (int)audioCodecContext->bit_rate : 0, videoCodecContext != null ? (int)videoCodecContext->bit_rate : 0)
            {
                videoFrameRate = audioVideoParameters.videoFrameRate,
                audioSamplesPerFrame = audioCodecContext != null ? audioCodecContext->frame_size : 0,
                VideoCodecExtraData = videoCodecExtraData,
                AudioCodecExtraData = audioCodecExtraData,
            };
        }

    }
}
