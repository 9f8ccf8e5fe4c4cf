/*
 * Wraps a native video encoder. Construction obtains or allocates a codec context, opens the
 * encoder, allocates an input frame and an output buffer sized for one raw picture, and adds a
 * colour-space converter when the source and encoder pixel formats differ. EncodeFrame points the
 * input frame at caller planes, runs the encoder into the shared output buffer, and reports the
 * encoded length and key-frame flag. Reset closes and reopens the encoder with its current
 * settings, and Dispose releases the native resources one by one. Codec open and close calls,
 * including those on a temporary probe context that captures extradata, are serialised through a
 * wait handle shared by all instances, and Reset, EncodeFrame and Dispose lock on the isDisposed
 * object.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.AudioVideoFormats;
using FFmpeg52;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    // ReSharper disable once InconsistentNaming
    public class VideoEncoder : IDisposable
    {
        #region Fields

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static long createdVideoEncoderCounter = 0;
        public static long disposedVideoEncoderCounter = 0;

        protected static int defaultFrameRate = 25;

        protected const int DEFAULT_GOP_SIZE = 12;

        public const int DEFAULT_BITRATE = 6000000;
        
        /// <summary>
        /// IntPtr.Zero means no context exists, and the size properties then report 0 or
        /// CODEC_ID_NONE. codecContext is a managed copy of the native context, refreshed after
        /// opening and after each successful encode.
        /// </summary>
        protected IntPtr codecContextPtr = IntPtr.Zero;
        protected AVCodecContext codecContext;
        /// <summary>
        /// True when the context came from the caller; Dispose then neither flushes, closes nor
        /// frees it.
        /// </summary>
        protected bool isCodecContextExternal;

        /// <summary>
        /// When true, the encoder is opened with the global-header flag and extradata is read after
        /// the real open. Otherwise extradata comes from a probe context and the flag is cleared.
        /// </summary>
        private bool isCodecGlobalHeaderUsed;

        /// <summary>
        /// A boxed bool that serves both as the dispose flag and as the lock object for Reset,
        /// EncodeFrame and Dispose.
        /// </summary>
        protected object isDisposed = false;

        protected bool isCodecOpen;

        /// <summary>
        /// Capacity of outBufferPtr, which is the size of one raw picture in dstPixelFormat at the
        /// encoder's size; it is passed to the encoder as the output limit.
        /// </summary>
        protected int outBufferLength;

        /// <summary>
        /// inBufferPtr is a native frame whose plane pointers are refilled on every call.
        /// outBufferPtr receives the encoded data and is returned by EncodeFrame, so the next call
        /// overwrites its contents.
        /// </summary>
        protected IntPtr inBufferPtr = IntPtr.Zero;
        protected IntPtr outBufferPtr = IntPtr.Zero;

        /// <summary>Pixel pormat of incomed video frames.
        /// </summary>
        protected PixelFormat srcPixelFormat;

        /// <summary>Pixel pormat of outcome video frames.
        /// </summary>
        protected PixelFormat dstPixelFormat;

        /// <summary>
        /// Created only when srcPixelFormat differs from dstPixelFormat; when it is null, input is
        /// taken to be in dstPixelFormat already.
        /// </summary>
        protected ColorSpaceConverter colorSpaceConverter;

        /// <summary>
        /// The last exception thrown by EncodeFrame and the time it was thrown; used to hold back
        /// repeats of the same exception type for a minute.
        /// </summary>
        protected Exception lastException = null;
        protected DateTime lastExceptionTime = DateTime.MinValue;

        #endregion // Fields

        #region Properties

        /// <summary>Video encoding codec ID.</summary>
        /// <returns>Returns video encoding codec ID.</returns>
        public CodecID CodecID
        {
            get
            {
                return codecContextPtr == IntPtr.Zero ? CodecID.CODEC_ID_NONE : codecContext.codec_id;
            }
        }

        /// <summary>Frame width of encoded video.</summary>
        /// <returns>Returns encoded frame width or 0 is some error occured.</returns>
        public int Width
        {
            get
            {
                return codecContextPtr == IntPtr.Zero ? 0 : codecContext.width;
            }
        }

        /// <summary>Frame height of encoded video.</summary>
        /// <returns>Returns encoded frame height or 0 is some error occured.</returns>
        public int Height
        {
            get
            {
                return codecContextPtr == IntPtr.Zero ? 0 : codecContext.height;
            }
        }

        /// <summary>Encoded video framerate.</summary>
        /// <returns>Returns encoded video framerate.</returns>
        public int FrameRate
        {
            get
            {
                // Derived from the time base as den / num, rounded up: 1/25 gives 25, and the
                // H.264 setup of 1001/25000 gives ceil(24.975) = 25. It stays 0 without a context
                // or with a non-positive numerator.
                var frameRate = 0;
                if (codecContextPtr != IntPtr.Zero && codecContext.time_base.num > 0)
                {
                    frameRate = (int) Math.Ceiling((double) codecContext.time_base.den / codecContext.time_base.num);
                }
                return frameRate;
            }
        }

        /// <summary>Encoder GOP size.</summary>
        /// <returns>Returns encoder GOP size.</returns>
        public int GopSize
        {
            get
            {
                return codecContextPtr == IntPtr.Zero ? 0 : codecContext.gop_size;
            }
        }

        /// <summary>
        /// Extradata copied into managed memory, so it stays valid after native contexts are freed;
        /// it is null until some extradata has been found.
        /// </summary>
        public byte[] CodecExtraData { get; protected set; }

        /// <summary>Codec time base.</summary>
        /// <returns>Returns codec time base.</returns>
        public AVRational CodecTimeBase
        {
            get
            {
                // Unlike the other properties, this one does not check for a context, so without
                // one it returns the default value of the cached copy.
                return codecContext.time_base;
            }
        }

        #endregion // Properties

        #region Construction

        /// <summary>Video encoder constructor.</summary>
        /// <param name="dstCodecId">Destination video stream codec ID.</param>
        /// <param name="width">Video stream frame width.</param>
        /// <param name="height">Video stream frame height.</param>
        /// <param name="isCodecGlobalHeaderUsed">Is structure AVCodecContext.extradata is used in PPS code?</param>
        public VideoEncoder(CodecID dstCodecId, int width, int height, bool isCodecGlobalHeaderUsed = false)
            : this(dstCodecId, width, height, defaultFrameRate, DEFAULT_GOP_SIZE, isCodecGlobalHeaderUsed)
        {
        }

        /// <summary>Video encoder constructor.</summary>
        /// <param name="dstCodecId">Destination video stream codec ID.</param>
        /// <param name="width">Video stream frame width.</param>
        /// <param name="height">Video stream frame height.</param>
        /// <param name="frameRate">Video stream framerate.</param>
        /// <param name="isCodecGlobalHeaderUsed">Is structure AVCodecContext.extradata is used in PPS code?</param>
        public VideoEncoder(CodecID dstCodecId, int width, int height, int frameRate,
            bool isCodecGlobalHeaderUsed = false)
            : this(dstCodecId, width, height, frameRate, DEFAULT_GOP_SIZE, isCodecGlobalHeaderUsed)
        {
        }
        
        /// <summary>Video encoder constructor.
        /// Create and inits video encoder instance.
        /// </summary>
        /// <param name="dstCodecId">Destination video stream codec ID.</param>
        /// <param name="width">Video stream frame width.</param>
        /// <param name="height">Video stream frame height.</param>
        /// <param name="frameRate">Video stream framerate.</param>
        /// <param name="gopSize">Video encoder GOP size.</param>
        /// <param name="isCodecGlobalHeaderUsed">Is structure AVCodecContext.extradata is used in PPS code?</param>
        /// <param name="bitrate">Bitrate of video stream.</param>
        public VideoEncoder(CodecID dstCodecId, int width, int height, int frameRate, int gopSize,
                            bool isCodecGlobalHeaderUsed, int bitrate = 0)
        {
            // With this constructor, source frames are taken to be YUV420P.
            srcPixelFormat = PixelFormat.PIX_FMT_YUV420P;
            this.isCodecGlobalHeaderUsed = isCodecGlobalHeaderUsed;

            Init(dstCodecId, width, height, frameRate, gopSize, bitrate);
        }

        /// <summary>Video encoder constructor.
        /// Create and inits video encoder instance.
        /// </summary>
        /// <param name="dstCodecId">Destination video stream codec ID.</param>
        /// <param name="width">Video stream frame width.</param>
        /// <param name="height">Video stream frame height.</param>
        /// <param name="srcPixelFormat">Pixel format of source video.</param>
        public VideoEncoder(CodecID dstCodecId, int width, int height, PixelFormat srcPixelFormat)
        {
            // This overload leaves isCodecGlobalHeaderUsed false and uses the default frame rate
            // and GOP size.
            this.srcPixelFormat = srcPixelFormat;
            Init(dstCodecId, width, height);
        }

        public VideoEncoder(IntPtr codecContextPtr)
        {
            // Because codecContextPtr is already set, OpenCodec opens this caller-owned context as
            // it is, and the default frame rate and GOP size passed through Init have no effect on
            // it.
            this.codecContextPtr = codecContextPtr;
            isCodecContextExternal = true;

            codecContext =
                (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));

            srcPixelFormat = codecContext.pix_fmt;

            Init(codecContext.codec_id, codecContext.width, codecContext.height);
        }

        private void Init(CodecID dstCodecId, int width, int height)
        {
            Init(dstCodecId, width, height, defaultFrameRate, DEFAULT_GOP_SIZE);
        }

        private void Init(CodecID dstCodecId, int width, int height, int frameRate, int gopSize, int bitrate = 0)
        {
            try
            {
                avcodec.Init();

                OpenCodec(dstCodecId, width, height, frameRate, gopSize, bitrate);

                inBufferPtr = avcodec.avcodec_alloc_frame();

                // Output capacity is the size of one uncompressed picture; for example, a 720×576
                // picture in YUV420P would need 720·576·1.5 = 622080 bytes.
                outBufferLength = avcodec.avpicture_get_size((int)dstPixelFormat, width, height);
                outBufferPtr = Marshal.AllocHGlobal(outBufferLength);

                if (srcPixelFormat != dstPixelFormat)
                {
                    colorSpaceConverter = new ColorSpaceConverter(new VideoResolution(width, height),
                        srcPixelFormat, dstPixelFormat);
                }
            }
            catch (Exception ex)
            {
                // Dispose skips members that are still IntPtr.Zero or null, so it can release a
                // partly built encoder before the failure is wrapped in
                // VideoEncoderCreationException.
                Dispose();
                throw new VideoEncoderCreationException(dstCodecId, new VideoResolution(width, height), frameRate, ex);
            }
        }

        #endregion // Construction

        #region Public methods

        #region GOP controlling methods

        [HandleProcessCorruptedStateExceptions]
        public void Reset()
        {
            lock (isDisposed)
            {
                if (!(bool)isDisposed && codecContextPtr != IntPtr.Zero)
                {
                    // Bitrate is not captured, but the reused context keeps its value, because
                    // OpenCodec configures a context only when none exists.
                    var destinationVideoCodecID = CodecID.CODEC_ID_NONE;
                    var destinationVideoWidth = 0;
                    var destinationVideoHeight = 0;
                    var destinationVideoFramerate = 0;
                    var destinationVideoGopSize = 0;
                    try
                    {
                        // The settings are read before CloseCodec so that the exception below can
                        // report them even if closing or reopening fails.
                        destinationVideoCodecID = CodecID;
                        destinationVideoWidth = Width;
                        destinationVideoHeight = Height;
                        destinationVideoFramerate = FrameRate;
                        destinationVideoGopSize = GopSize;

                        // The encoder is reopened only if CloseCodec reports it closed; a close
                        // failure throws and leaves it as it was.
                        if (CloseCodec())
                        {
                            OpenCodec(destinationVideoCodecID, destinationVideoWidth, destinationVideoHeight,
                                destinationVideoFramerate, destinationVideoGopSize);

                            if (log.IsDebugEnabled)
                            {
                                log.Debug(Messages.Log_VideoEncoderReset);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // HandleProcessCorruptedStateExceptions lets an access violation from
                        // native code reach this catch, where it is wrapped as
                        // FFmpegInternalException.
                        Exception internalEx = ex is AccessViolationException ?
                            new FFmpegInternalException(typeof(AccessViolationException).Name, ex.Message): 
                            ex;
                        throw new VideoEncoderResetException(destinationVideoCodecID,
                            new VideoResolution(destinationVideoWidth, destinationVideoHeight), destinationVideoFramerate,
                            destinationVideoGopSize, internalEx);
                    }
                }
            }
        }

        #endregion // GOP controlling methods

        /// <summary>
        /// Encodes one frame given as a single packed buffer. Returns outBufferPtr holding
        /// encodeFrameLength bytes, or IntPtr.Zero when the encoder is disposed, when the encoder
        /// produced nothing, or when an error is held back.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public IntPtr EncodeFrame(IntPtr data, out int encodeFrameLength, out bool isKeyFrame)
        {
            encodeFrameLength = 0;
            isKeyFrame = false;

            lock (isDisposed)
            {
                // After Dispose the call returns IntPtr.Zero with length 0 instead of touching
                // freed buffers.
                if ((bool)isDisposed)
                {
                    return IntPtr.Zero;
                }

                try
                {
                    IntPtr src_data = IntPtr.Zero;
                
                    if (colorSpaceConverter != null)
                    {
                        // The packed input goes in as plane 0 with the converter's source stride;
                        // the other three plane entries are zero.
                        var data_in = new[] {data, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero};
                        var linesize = new[] {colorSpaceConverter.Src_Stride, 0, 0, 0};
                    
                        src_data = colorSpaceConverter.ConvertFrame(data_in, linesize);
                    }
                    else
                        src_data = data;
                    
                    // avpicture_fill points the planes of inBufferPtr into src_data, laid out in
                    // dstPixelFormat at the encoder's size; no pixels are copied.
                    avcodec.avpicture_fill(inBufferPtr, src_data, (int)dstPixelFormat,
                                           codecContext.width, codecContext.height);

                    // The encoder writes at most outBufferLength bytes; a result of 0 means there
                    // is no output for this call, and the method then returns IntPtr.Zero.
                    encodeFrameLength = avcodec.avcodec_encode_video(codecContextPtr, outBufferPtr, outBufferLength, inBufferPtr);

                    if (encodeFrameLength > 0)
                    {
                        // The context is reread to get coded_frame, whose key_frame field tells
                        // whether this packet is a key frame.
                        codecContext = (AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
                        if (codecContext.coded_frame != IntPtr.Zero)
                        {
                            var avFrameCodec = (AVFrame)Marshal.PtrToStructure(codecContext.coded_frame, typeof(AVFrame));
                            isKeyFrame = avFrameCodec.key_frame == 1;
                        }

                        return outBufferPtr;
                    }
                }
                catch (ThreadAbortException _ex)
                {
                    throw _ex;
                }
                catch (Exception ex)
                {
                    Exception internalEx = ex is AccessViolationException ?
                        new FFmpegInternalException(typeof(AccessViolationException).Name, ex.Message) : 
                        ex;

                    // The wrapped exception is thrown only if it is the first, of a different type
                    // from the last, or more than a minute after the last one thrown; otherwise it
                    // is swallowed. Example: an exception of the same type at 0:00 is thrown, one
                    // at 0:30 is swallowed, and one at 1:05 is thrown, because the time only moves
                    // when an exception is thrown.
                    if (lastException == null || 
                        lastException.GetType() != internalEx.GetType() ||
                        (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                    {
                        lastException = internalEx;
                        lastExceptionTime = DateTime.Now;

                        throw new VideoFrameEncodingException(internalEx);
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Encodes a frame given as separate planes with line sizes; the return values follow the
        /// single-buffer overload.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public IntPtr EncodeFrame(IntPtr[] decodedFrameData, int[] decodedFrameLinesize, out int encodeFrameLength,
            out bool isKeyFrame)
        {
            encodeFrameLength = 0;
            isKeyFrame = false;

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return IntPtr.Zero;
                }

                try
                {
                    if (colorSpaceConverter != null)
                    {
                        // With a converter, the planes go through it and the converted picture is
                        // mapped onto inBufferPtr.
                        var src_data = colorSpaceConverter.ConvertFrame(decodedFrameData, decodedFrameLinesize);
                        avcodec.avpicture_fill(inBufferPtr, src_data, (int)dstPixelFormat,
                            codecContext.width, codecContext.height);
                    }
                    else
                    {
                        // Without conversion, the caller's plane pointers and line sizes are
                        // copied into the native frame. The planes must therefore be in
                        // dstPixelFormat and stay valid during the encode. decodedFrameLinesize
                        // needs at least as many entries as decodedFrameData, and decodedFrameData
                        // may have no more entries than the frame's data array.
                        var avFrame = (AVFrame) Marshal.PtrToStructure(inBufferPtr, typeof (AVFrame));
                        for (int index = 0; index < decodedFrameData.Length; index++)
                        {
                            avFrame.data[index] = decodedFrameData[index];
                            avFrame.linesize[index] = decodedFrameLinesize[index];
                        }
                        Marshal.StructureToPtr(avFrame, inBufferPtr, true);
                    }

                    encodeFrameLength = avcodec.avcodec_encode_video(codecContextPtr, outBufferPtr, outBufferLength, inBufferPtr);

                    if (encodeFrameLength > 0)
                    {
                        codecContext = (AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
                        if (codecContext.coded_frame != IntPtr.Zero)
                        {
                            var avFrameCodec = (AVFrame)Marshal.PtrToStructure(codecContext.coded_frame, typeof(AVFrame));
                            isKeyFrame = avFrameCodec.key_frame == 1;
                        }

                        return outBufferPtr;
                    }
                }
                catch (ThreadAbortException _ex)
                {
                    throw _ex;
                }
                catch (Exception ex)
                {
                    Exception internalEx = ex is AccessViolationException ?
                        new FFmpegInternalException(typeof (AccessViolationException).Name, ex.Message) :
                        ex;

                    if (lastException == null ||
                        lastException.GetType() != internalEx.GetType() ||
                        (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                    {
                        lastException = internalEx;
                        lastExceptionTime = DateTime.Now;

                        throw new VideoFrameEncodingException(internalEx);
                    }
                }
            }

            return IntPtr.Zero;
        }

        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            // A repeated call returns at once.
            if ((bool)isDisposed)
            {
                return;
            }

            lock (isDisposed)
            {
                isDisposed = true;

                // Flush, close and free happen only for a context this instance allocated. The
                // inner finally frees the context even if closing throws, and failures are
                // published through ExceptionManager instead of being thrown.
                if (codecContextPtr != IntPtr.Zero && !isCodecContextExternal)
                {
                    try
                    {
                        avcodec.avcodec_flush_buffers(codecContextPtr);
                        try
                        {
                            CloseCodec();
                        }
                        finally
                        {
                            avutil.av_free(codecContextPtr);
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception internalEx = ex is AccessViolationException ?
                            new FFmpegInternalException(typeof(AccessViolationException).Name, ex.Message) :
                            ex;
                        ExceptionManager.Publish(new VideoEncoderDisposeException("codecContextPtr", internalEx),
                            null, null, 0);
                    }
                    finally
                    {
                        // The pointer is cleared even after a failure, so nothing later uses the
                        // freed context.
                        codecContextPtr = IntPtr.Zero;
                    }
                }

                // Each buffer is released with the allocator that made it: FreeHGlobal for the
                // AllocHGlobal output buffer, and av_free for the frame from avcodec_alloc_frame.
                // Each step has its own handler, so one failure does not skip the rest.
                if (outBufferPtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(outBufferPtr);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new VideoEncoderDisposeException("outBufferPtr", ex),
                            null, null, 0);
                    }
                    finally
                    {
                        outBufferPtr = IntPtr.Zero;
                    }
                }

                if (inBufferPtr != IntPtr.Zero)
                {
                    try
                    {
                        avutil.av_free(inBufferPtr);
                    }
                    catch (Exception ex)
                    {
                        Exception internalEx = ex is AccessViolationException ?
                            new FFmpegInternalException(typeof(AccessViolationException).Name, ex.Message) :
                            ex;
                        ExceptionManager.Publish(new VideoEncoderDisposeException("inBufferPtr", internalEx),
                            null, null, 0);
                    }
                    finally
                    {
                        inBufferPtr = IntPtr.Zero;
                    }
                }

                // Errors while disposing the converter are ignored.
                if (colorSpaceConverter != null)
                {
                    try
                    {
                        colorSpaceConverter.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        colorSpaceConverter = null;
                    }
                }
            }
        }

        #endregion // Public methods


        #region Protected methods
        
        /// <summary>Opens video codec.</summary>
        /// <param name="dstCodecId">Destination video stream codec ID.</param>
        /// <param name="width">Video stream frame width.</param>
        /// <param name="height">Video stream frame height.</param>
        /// <param name="frameRate">Video stream framerate.</param>
        /// <param name="gopSize">Destination video stream GOP size.</param>
        /// <exception cref="CodecOpeningException">Exceptions: CodecOpeningException.
        /// Invoked always if somse error occured while codec opening.</exception>
        protected void OpenCodec(CodecID dstCodecId, int width, int height, int frameRate, int gopSize, int bitrate = 0)
        {
            // Looks up the encoder, configures and writes a new context only when none exists,
            // then opens it under the shared codec lock and refreshes the managed copy. Failures
            // other than CodecOpeningException are wrapped in one with code 0.
            var codecPtr = avcodec.GetEncoder(dstCodecId);
            try
            {
                if (codecContextPtr == IntPtr.Zero)
                {
                    codecContextPtr = avcodec.avcodec_alloc_context();

                    codecContext = (AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));

                    codecContext.codec_type = AVMediaType.AVMEDIA_TYPE_VIDEO;
                    codecContext.codec_id = dstCodecId;
                    codecContext.pix_fmt = dstPixelFormat;
                    codecContext.width = width;
                    codecContext.height = height;
                    codecContext.time_base.num = 1;
                    codecContext.time_base.den = frameRate;
                    // Zero or negative values fall back to the defaults, e.g. bitrate 0 gives
                    // 6000000 and gopSize 0 gives 12.
                    codecContext.bit_rate = bitrate > 0 ? bitrate : DEFAULT_BITRATE;
                    codecContext.gop_size = gopSize > 0 ? gopSize : DEFAULT_GOP_SIZE;

                    // The per-codec overrides run after the general settings, so they take
                    // precedence; for example, MPEG-2 replaces the requested frame rate with 25
                    // and H.264 rescales the time base.
                    CoInitCodecContext(ref codecContext);
                    
                    if (isCodecGlobalHeaderUsed)
                    {
                        // With global headers, the flag is set here and extradata is read after
                        // the real open below.
                        if ((codecContext.flags & codecflag.CODEC_FLAG_GLOBAL_HEADER) != codecflag.CODEC_FLAG_GLOBAL_HEADER)
                        {
                            codecContext.flags |= codecflag.CODEC_FLAG_GLOBAL_HEADER;
                        }
                    }
                    else
                    {
                        // codecContext is passed by value, so the global-header flag that
                        // FillCodecExtraData sets affects only its probe. The flag is then cleared
                        // on the context that will encode.
                        FillCodecExtraData(codecContext, codecPtr);
                        
                        if ((codecContext.flags & codecflag.CODEC_FLAG_GLOBAL_HEADER) == codecflag.CODEC_FLAG_GLOBAL_HEADER)
                        {
                            codecContext.flags &= ~codecflag.CODEC_FLAG_GLOBAL_HEADER;
                        }
                    }

                    Marshal.StructureToPtr(codecContext, codecContextPtr, false);
                }

                // avcodec_open and avcodec_close are serialised across instances by this shared
                // lock; on timeout opening fails with CodecOpeningException.
                if (avcodec.CodecLock.WaitOne(avcodec.CodecLockTimeout, false))
                {
                    try
                    {
                        var res = avcodec.avcodec_open(codecContextPtr, codecPtr);
                        // A negative result carries the native error code in the exception; a lock
                        // timeout throws with code 0.
                        if (res < 0)
                        {
                            throw new CodecOpeningException(dstCodecId.ToString(), res);
                        }
                        isCodecOpen = true;
                    }
                    finally
                    {
                        avcodec.CodecLock.Set();
                    }
                }
                else
                {
                    throw new CodecOpeningException(dstCodecId.ToString(), 0);
                }

                // The context is reread so the managed copy reflects what the open call wrote into
                // native memory.
                codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));

                if (isCodecGlobalHeaderUsed)
                {
                    FillCodecExtraData(codecContext, codecPtr);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (CodecOpeningException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CodecOpeningException(dstCodecId.ToString(), 0, ex);
            }
        }

        /// <summary>
        /// Copies the codec's extradata into CodecExtraData. If the given copy has none, it opens a
        /// temporary probe context built from that copy with the global-header flag, under the
        /// codec lock, and reads the extradata from the probe. If that open fails or the lock times
        /// out, CodecExtraData is left unchanged.
        /// </summary>
        protected void FillCodecExtraData(AVCodecContext codecContext, IntPtr codecPtr)
        {
            var codecContextPtr2 = IntPtr.Zero;
            var isProbeOpen = false;
            if (codecContext.extradata_size == 0)
            {
                if ((codecContext.flags & codecflag.CODEC_FLAG_GLOBAL_HEADER) != codecflag.CODEC_FLAG_GLOBAL_HEADER)
                {
                    codecContext.flags |= codecflag.CODEC_FLAG_GLOBAL_HEADER;
                }

                // The probe context is closed and freed after its extradata has been copied.
                codecContextPtr2 = avcodec.avcodec_alloc_context();
                // The probe receives every setting of the copy, including the global-header flag
                // set above.
                Marshal.StructureToPtr(codecContext, codecContextPtr2, false);

                if (avcodec.CodecLock.WaitOne(avcodec.CodecLockTimeout, false))
                {
                    try
                    {
                        if (avcodec.avcodec_open(codecContextPtr2, codecPtr) >= 0)
                        {
                            isProbeOpen = true;
                            codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr2, typeof (AVCodecContext));
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        avcodec.CodecLock.Set();
                    }
                }
            }

            // Copying into a managed array before the probe is closed and freed keeps the bytes
            // usable afterwards.
            if (codecContext.extradata_size > 0 && codecContext.extradata != IntPtr.Zero)
            {
                CodecExtraData = new byte[codecContext.extradata_size];
                Marshal.Copy(codecContext.extradata, CodecExtraData, 0, codecContext.extradata_size);
            }

            if (codecContextPtr2 != IntPtr.Zero)
            {
                // The probe is closed only if it was opened and the lock is obtained in time, but
                // it is freed in every case.
                if (isProbeOpen && avcodec.CodecLock.WaitOne(avcodec.CodecLockTimeout, false))
                {
                    try
                    {
                        avcodec.avcodec_close(codecContextPtr2);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        avcodec.CodecLock.Set();
                    }
                }
                avutil.av_free(codecContextPtr2);
            }
        }

        /// <summary>
        /// Closes the encoder under the codec lock and returns true when it is closed; if the
        /// encoder was never opened, it returns true without closing anything.
        /// </summary>
        protected bool CloseCodec()
        {
            if (CodecID == CodecID.CODEC_ID_H264)
            {
                codecContext = (AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));
                if (codecContext.coded_frame != IntPtr.Zero)
                {
                    avutil.av_freep(codecContext.coded_frame);
                }
            }

            if (isCodecOpen)
            {
                int closeResult = 0;
                if (avcodec.CodecLock.WaitOne(avcodec.CodecLockTimeout, false))
                {
                    try
                    {
                        closeResult = avcodec.avcodec_close(codecContextPtr);
                    }
                    finally
                    {
                        avcodec.CodecLock.Set();
                        // The lock is released before a non-zero close result is thrown as
                        // CloseCodecException; isCodecOpen then stays true, so a later call tries
                        // again.
                        if (closeResult != 0)
                        {
                            throw new CloseCodecException(codecContext.codec_id.ToStreamFormat(), closeResult);
                        }
                        isCodecOpen = false;
                    }
                }
                else
                {
                    // If the lock is not obtained in time, the codec stays open and
                    // CloseCodecTimeoutException is thrown.
                    throw new CloseCodecTimeoutException(codecContext.codec_id.ToString());
                }
            }

            return !isCodecOpen;
        }

        #endregion // Protected methods

        #region Static methods

        /// <summary>Initializes codec context parameters according to codec type.</summary>
        /// <param name="codecContext">AVCodecContext structure of video encoding codec.</param>
        public static void CoInitCodecContext(ref AVCodecContext codecContext)
        {
            // Applies fixed per-codec settings on top of those made by OpenCodec; codecs not
            // listed keep them unchanged.
            var codecId = codecContext.codec_id;
            switch (codecId)
            {
                case CodecID.CODEC_ID_MPEG2VIDEO:
                {
                    codecContext.max_b_frames = 2;
                    // MPEG-2 always gets a 1/25 time base, whatever frame rate was requested.
                    codecContext.time_base.den = 25;
                    codecContext.rc_max_rate = 9000000;
                    codecContext.rc_buffer_size = 1835008;
                    break;
                }

                case CodecID.CODEC_ID_MPEG1VIDEO:
                {
                    codecContext.mb_decision = 2;
                    break;
                }

                case CodecID.CODEC_ID_FLV1:
                {
                    if ((codecContext.flags & 2) != 2)
                    {
                        codecContext.flags |= 2;
                    }
					// qmin depends on width: a width of 640 gives 6, while 320 or less gives 3.
					codecContext.qmin = codecContext.width > 320 ? 6 : 3;
                    break;
                }

                case CodecID.CODEC_ID_H264:
                {
                    codecContext.me_range = 16;
                    codecContext.max_qdiff = 4;
                    codecContext.qmin = 10;
                    codecContext.qmax = 51;
                    codecContext.qcompress = (float)0.6;
                    // cqp uses the same width split: above 320 it is 30, otherwise 25.
                    codecContext.cqp = codecContext.width > 320 ? 30 : 25;
                    codecContext.flags2 = 0x40000;
                    codecContext.thread_count = 1;
                    // The time base becomes 1001/(frameRate·1000), e.g. 25 fps gives 1001/25000,
                    // which FrameRate reports as 25.
                    codecContext.time_base.den = codecContext.time_base.den*1000;
                    codecContext.time_base.num = 1001;
                    codecContext.sample_aspect_ratio.num = codecContext.sample_aspect_ratio.den = 1;
                    break;
                }

                case CodecID.CODEC_ID_THEORA:
                {
                    // The sample aspect ratio is set to width:height, e.g. 640×480 gives 640/480.
                    codecContext.sample_aspect_ratio.num = codecContext.width;
                    codecContext.sample_aspect_ratio.den = codecContext.height;
                    break;
                }

                case CodecID.CODEC_ID_MJPEG:
                {
                    codecContext.global_quality = 118;
                    if ((codecContext.flags & 2) != 2)
                    {
                        codecContext.flags |= 2;
                    }
                    // MJPEG replaces the context's pixel format with YUVJ420P.
                    codecContext.pix_fmt = PixelFormat.PIX_FMT_YUVJ420P;
                    break;
                }

            }
        }
        #endregion //Static methods
    }
}
