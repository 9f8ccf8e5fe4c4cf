/*
 * Decodes compressed video frames with FFmpeg into raw pictures, and can crop, resize and convert
 * them through a swscale context. Construction opens the decoder under the shared codec lock,
 * allocates the native frame and buffers, and builds a scaler when the target pixel format differs
 * from the intermediate one. Each decode call points a native packet at the encoded bytes and
 * decodes it. It then shifts the plane pointers to the displayed-area origin and either scales
 * into rgbBufferPtr or returns the decoder's own buffer. A managed copy of the codec context is
 * kept, so it is written back with StructureToPtr before native calls that read it and re-read
 * after native calls that change it. Decoding, reset and scaler rebuilds lock the boxed
 * isDisposed, and Dispose releases each native resource in its own try block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{

    // https://github.com/FFmpeg/FFmpeg/blob/n0.11-dev-95/ffmpeg.c
    public class VideoDecoder56 : BaseVideoDecoder
    {
        protected FFmpeg56.AVCodecID srcCodecId = FFmpeg56.AVCodecID.AV_CODEC_ID_NONE;
        public override CommonPixelFormat CapturedPixelFormat
        {
            get { return intermediatePixelFormat.ToCommonPixelFormat(); }
        }
        public override int Dst_Stride
        {
            // The stride of the first output plane. It stays 0 until InitBuffers or InitSwsScale
            // has filled resizedFrameLinesize.
            get { return resizedFrameLinesize == null ? 0 : resizedFrameLinesize[0]; }
        }

        public override CommonPixelFormat DstPixelFormat
        {
            get { return dstPixelFormat.ToCommonPixelFormat(); }
        }

        public override Peldatro.AudioVideoFormats.VideoResolution OverlayResolution
        {
            get
            {
                // The context is re-read from native memory rather than taken from the cached
                // copy, so the sample aspect ratio reflects what the decoder has parsed so far.
                if (codecContextPtr != IntPtr.Zero)
                {
                    var codecContext = (FFmpeg56.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg56.AVCodecContext));
                    // Example: a sample aspect ratio of 16/11 gives about 1.4545. A zero or
                    // negative numerator or denominator falls back to square pixels (1).
                    float aspectRatio = codecContext.sample_aspect_ratio.num > 0 && codecContext.sample_aspect_ratio.den > 0 ? (float)((double)codecContext.sample_aspect_ratio.num / (double)codecContext.sample_aspect_ratio.den) : 1f;
                    CalculateOverlayResolution(aspectRatio);

                    return overlayResolution;
                }
                return null;
            }
        }

        public override byte[] CodecExtraData
        {
            get
            {
                // Reads the cached managed copy of the context, not native memory, so the result
                // matches the last PtrToStructure taken after open or during dispose.
                if (codecContext.extradata_size > 0 && codecContext.extradata != IntPtr.Zero)
                {
                    byte[] extradata = new byte[codecContext.extradata_size];
                    Marshal.Copy(codecContext.extradata, extradata, 0, codecContext.extradata_size);

                    return extradata;
                }
                else
                    return null;
            }
            set
            {
                #region dealloc previous extradataptr
                // The previous native block is released first, so repeated sets do not leak. The
                // size is cleared only when an earlier block existed.
                if (extradataPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(extradataPtr);
                    extradataPtr = IntPtr.Zero;

                    codecContext.extradata_size = 0;

                    if (extradataGch.IsAllocated)
                        extradataGch.Free();
                }
                #endregion

                // A null or empty value leaves extradataPtr at zero, which clears the context's
                // pointer below.
                if (value != null && value.Length > 0)
                {
                    #region alloc new extradataptr
                    codecContext.extradata_size = value.Length;
                    extradataPtr = Marshal.AllocHGlobal(codecContext.extradata_size);

                    extradataGch = GCHandle.Alloc(extradataPtr);
                    Marshal.Copy(value, 0, extradataPtr, codecContext.extradata_size);

                    // Done!
                    #endregion
                }

                // The updated pointer and size must be copied into the native context, or the
                // codec would keep seeing the old values. This needs codecContextPtr to be
                // allocated already.
                codecContext.extradata = extradataPtr;
                Marshal.StructureToPtr(codecContext, codecContextPtr, true);
                // The flag is set even when the value was null. FreeCodecContext and Dispose use
                // it to decide whether to release extradata.
                isCodecExtraDataForceSet = true;
            }
        }

        #region Поля
        protected IntPtr ptrCodec = IntPtr.Zero;
        protected IntPtr codecContextPtr = IntPtr.Zero;
        protected IntPtr avFramePtr = IntPtr.Zero;
        protected IntPtr decodedFramePtr = IntPtr.Zero;
        protected IntPtr capturedFramePtr = IntPtr.Zero;
        protected IntPtr rgbBufferPtr = IntPtr.Zero;

        /// <summary>
        /// A boxed bool that also serves as the lock object; its value is read by unboxing and
        /// is replaced by a boxed true once, in Dispose.
        /// </summary>
        protected object isDisposed = false;
        /// <summary>
        /// Records that decodedFramePtr came from AllocHGlobal (in InitBuffers) rather than from
        /// FFmpeg. Dispose uses it to choose FreeHGlobal or av_free.
        /// </summary>
        protected bool isMarshalDecodedFramePtr;
        protected IntPtr scaleCtx_ptr = IntPtr.Zero;

        /// <summary>
        /// Byte size of rgbBufferPtr. InitSwsScale compares it with the newly needed size and
        /// reallocates only when the two differ.
        /// </summary>
        protected int rgbBufferPtrSize;

        /// <summary>
        /// Native copy buffer for the byte-array decode overload. It only grows, and its current
        /// capacity is held in encodedFrameMaxLength.
        /// </summary>
        private IntPtr encodedFramePtr = IntPtr.Zero;
        private int encodedFrameMaxLength = 0;

        protected Type packetType = typeof(FFmpeg56.AVPacket);
        protected IntPtr packetPtr = IntPtr.Zero;
        /// <summary>
        /// Managed copy of the packet at packetPtr. Each decode sets data and size on it and writes
        /// it back before calling the decoder.
        /// </summary>
        protected FFmpeg56.AVPacket packet;

        /// <summary>
        /// Line sizes of the decoder's output, taken once from the first finished frame and then
        /// passed to sws_scale for every later frame.
        /// </summary>
        protected int[] decodedFrameLinesize;
        /// <summary>
        /// Line sizes of the output picture, filled by avpicture_fill when the output buffer is
        /// laid out.
        /// </summary>
        protected int[] resizedFrameLinesize;

        protected FFmpeg56.AVPixelFormat intermediatePixelFormat;
        protected FFmpeg56.AVPixelFormat dstPixelFormat = FFmpeg56.AVPixelFormat.AV_PIX_FMT_NONE;

        /// <summary>
        /// Together with lastExceptionTime, this suppresses repeats: an exception of the same type
        /// within one minute of the last one that was thrown is swallowed.
        /// </summary>
        protected Exception lastException;
        protected DateTime lastExceptionTime = DateTime.MinValue;

        protected GCHandle extradataGch;
        protected IntPtr extradataPtr = IntPtr.Zero;

        protected bool isResolutionChecked;

        /// <summary>
        /// Managed snapshot of the native AVCodecContext. Changes reach FFmpeg only through
        /// StructureToPtr, and FFmpeg's changes appear here only after PtrToStructure.
        /// </summary>
        protected FFmpeg56.AVCodecContext codecContext;

        protected bool isCodecOpen;
        #endregion Поля

        #region Ctor
        public VideoDecoder56()
        {

        }

        public VideoDecoder56(FFmpeg56.AVCodecID srcCodecId, int width, int height, FFmpeg56.AVPixelFormat dstPixelFormat, byte[] extradata = null)
            : this()
        {
            // Rejects a missing target format before any FFmpeg state is created, so nothing needs
            // releasing on this failure.
            if (dstPixelFormat == FFmpeg56.AVPixelFormat.AV_PIX_FMT_NONE)
                throw new UnrecognizedPixelFormatException(dstPixelFormat.ToString());

            this.srcCodecId = srcCodecId;
            this.dstPixelFormat = dstPixelFormat;
            Init(width, height, extradata);
        }

        public VideoDecoder56(FFmpeg56.AVCodecID srcCodecId, int width, int height, bool convertToRgb)
            : this()
        {
            // Chooses BGRA for RGB output, otherwise YUV420P, which is the format OpenCodec sets
            // on the context.
            dstPixelFormat = convertToRgb ? FFmpeg56.AVPixelFormat.AV_PIX_FMT_BGRA : FFmpeg56.AVPixelFormat.AV_PIX_FMT_YUV420P;
            this.srcCodecId = srcCodecId;
            Init(width, height);
        }
        #endregion Ctor


        private void Init(int width, int height, byte[] extradata = null)
        {
            try
            {
                FFmpeg56.Init();

                OpenCodec(width, height, extradata);

                #region поля
                // The source size is read back from the opened context, because InitBuffers passes
                // SrcWidth and SrcHeight to avpicture_fill.
                SrcWidth = codecContext.width;
                SrcHeight = codecContext.height;
                avFramePtr = FFmpeg56.avcodec_alloc_frame();

                // Needs avFramePtr to be allocated first, because the branch for matching formats
                // fills that frame's plane pointers.
                InitBuffers();

                #region инициализация scaleCtxPtr
                // A scaler is needed only when conversion is required. With matching formats,
                // decoding returns decodedFramePtr directly.
                if (dstPixelFormat != intermediatePixelFormat)
                {
                    InitSwsScale(width, height, dstPixelFormat);
                }
                #endregion
                #endregion поля

                // The packet lives in COM task memory and is initialised by FFmpeg. It is then
                // copied into the managed struct so each decode only has to patch data and size.
                packetPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(packetType));
                FFmpeg56.av_init_packet(packetPtr);
                packet = (FFmpeg56.AVPacket)Marshal.PtrToStructure(packetPtr, packetType);
            }
            catch (Exception)
            {
                // On any failure the decoder disposes itself and the exception is not rethrown.
                // The constructor still returns, and every later decode sees isDisposed and
                // returns IntPtr.Zero.
                Dispose();

                // NOP
            }
        }


        protected void InitBuffers()
        {
            // Size of one full picture in the target format at the coded resolution. Both branches
            // allocate a buffer of this size.
            int numBytes = FFmpeg56.avpicture_get_size((int)dstPixelFormat, codecContext.width, codecContext.height);

            if (dstPixelFormat != intermediatePixelFormat)
            {
                if (capturedFramePtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(capturedFramePtr);

                capturedFramePtr = Marshal.AllocHGlobal(numBytes);

                IntPtr tempAVFrame = FFmpeg56.avcodec_alloc_frame();
                try
                {
                    // A temporary frame is filled only to learn the line sizes of the captured
                    // layout, and it is freed right after. Errors from av_free are ignored so they
                    // cannot mask the result.
                    FFmpeg56.avpicture_fill(tempAVFrame, capturedFramePtr, (int)intermediatePixelFormat, SrcWidth, SrcHeight);
                    var tempPicture = (FFmpeg56.AVPicture)Marshal.PtrToStructure(tempAVFrame, typeof(FFmpeg56.AVPicture));
                    capturedFrameLinesize = tempPicture.linesize;
                }
                finally
                {
                    try
                    {
                        FFmpeg56.av_free(tempAVFrame);
                    }
                    catch { }
                }
            }
            else
            {
                if (decodedFramePtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(decodedFramePtr);

                decodedFramePtr = Marshal.AllocHGlobal(numBytes);
                // Marks the buffer as managed-heap memory so Dispose frees it with FreeHGlobal
                // instead of av_free.
                isMarshalDecodedFramePtr = true;

                // The decoder's frame is pointed at the local YUV420P buffer, and the plane line
                // sizes are read back for Dst_Stride.
                FFmpeg56.avpicture_fill(avFramePtr, decodedFramePtr, (int)FFmpeg56.AVPixelFormat.AV_PIX_FMT_YUV420P, SrcWidth, SrcHeight);
                var picture = (FFmpeg56.AVPicture)Marshal.PtrToStructure(avFramePtr, typeof(FFmpeg56.AVPicture));
                resizedFrameLinesize = picture.linesize;
            }
        }

        protected void OpenCodec(int width, int height, byte[] extradata = null)
        {

            // Validation runs before any allocation, so this exception leaves nothing to release.
            if (srcCodecId == FFmpeg56.AVCodecID.AV_CODEC_ID_NONE || width < 1 || height < 1)
                throw new InvalidDecoderParametersException(srcCodecId.ToString(), width.ToString() + "x" + height.ToString());

            ptrCodec = FFmpeg56.GetDecoder(srcCodecId);
            try
            {
                codecContextPtr = FFmpeg56.avcodec_alloc_context3(ptrCodec);
                // The freshly allocated native context is copied into the managed struct, edited
                // field by field, and written back below before opening.
                codecContext = (FFmpeg56.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg56.AVCodecContext));

                codecContext.width = width;
                codecContext.height = height;
                codecContext.pix_fmt = FFmpeg56.AVPixelFormat.AV_PIX_FMT_YUV420P;
                codecContext.codec_id = srcCodecId;
                codecContext.codec_type = FFmpeg56.AVMediaType.AVMEDIA_TYPE_VIDEO;

                codecContext.coded_width = width;
                codecContext.coded_height = height;

                if (srcCodecId == FFmpeg56.AVCodecID.AV_CODEC_ID_H265)
                {
                    // FF_THREAD_SLICE
                    codecContext.thread_type = 2;
                }

                if (extradata != null)
                    CodecExtraData = extradata;

                Marshal.StructureToPtr(codecContext, codecContextPtr, false);

                // The codec lock is shared by all decoders, so opens and closes are serialised.
                // WaitOne takes it with a timeout, and Set in the finally releases it.
                if (FFmpeg56.CodecLock.WaitOne(FFmpeg56.CodecLockTimeout, false))
                {
                    try
                    {
                        int err = FFmpeg56.avcodec_open2(codecContextPtr, ptrCodec, IntPtr.Zero);
                        if (err < 0)
                            throw new CodecOpeningException(srcCodecId.ToString(), err);

                        isCodecOpen = true;

                        // avcodec_open2 fills in native fields such as the real dimensions and
                        // pixel format, so the managed copy is refreshed before Init reads them.
                        codecContext = (FFmpeg56.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg56.AVCodecContext));
                    }
                    catch
                    {
                        // An open error frees the context and leaves the pointer zero, so Dispose will
                        // not try to close or free this context again.
                        FreeCodecContext();
                        throw;
                    }
                    finally
                    {
                        FFmpeg56.CodecLock.Set();
                    }
                }
                else
                {
                    FreeCodecContext();
                    throw new OpenCodecTimeoutException(srcCodecId.ToString());
                }
            }
            catch (ThreadAbortException)
            {

            }
            catch (CodecOpeningException)
            {
                // Opening errors keep their own type. Any other exception is wrapped below with
                // error code 0, so callers only ever see CodecOpeningException from here.
                throw;
            }
            catch (Exception ex)
            {
                throw new CodecOpeningException(srcCodecId.ToString(), 0, ex);
            }
        }

        private void FreeCodecContext()
        {
            // Extradata set by this class is released while the context pointer is still valid.
            if (isCodecExtraDataForceSet)
                CodecExtraData = null;

            FFmpeg56.av_free(codecContextPtr);
            codecContextPtr = IntPtr.Zero;
        }

        protected void InitSwsScale()
        {
            // Forces a rebuild with the current settings, because checkDisabled set to true
            // bypasses the "nothing changed" early return.
            InitSwsScale(DisplayedAreaLocation, DisplayedAreaSize, DstWidth, DstHeight, dstPixelFormat, true);
        }

        public override void InitSwsScale(int width, int height)
        {
            InitSwsScale(width, height, dstPixelFormat);
        }

        public virtual void InitSwsScale(int dstWidth, int dstHeight, FFmpeg56.AVPixelFormat dstPixFormat)
        {
            InitSwsScale(dstWidth, dstHeight, dstPixFormat, false);
        }

        public virtual void InitSwsScale(int dstWidth, int dstHeight, FFmpeg56.AVPixelFormat dstPixFormat, bool checkDisabled = false)
        {
            // Uses the whole source picture as the displayed area, so the full frame is scaled.
            InitSwsScale(DisplayedAreaLocation, new Size(SrcWidth, SrcHeight), dstWidth, dstHeight, dstPixFormat, checkDisabled);
        }

        public override void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, CommonPixelFormat dstPixFormat)
        {
            InitSwsScale(displayedAreaLocation, displayedAreaSize, dstWidth, dstHeight, dstPixFormat.ToFFmpeg56PixelFormat(), false);
        }

        public virtual void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, FFmpeg56.AVPixelFormat dstPixFormat, bool checkDisabled = false)
        {
            try
            {
                // This unlocked check avoids locking after Dispose. It is repeated inside the lock
                // because Dispose may run in between.
                if ((bool)isDisposed)
                    return;

                bool isLocked = false;
                // The boxed object is kept in a local, so Exit releases the same object that Enter
                // took, even if Dispose replaces isDisposed meanwhile.
                object lockObject = isDisposed;
                try
                {
                    Monitor.Enter(lockObject, ref isLocked);

                    #region условия инициализации

                    // && binds tighter than ||, so this returns when the decoder is disposed, when
                    // nothing changed and no forced rebuild was asked for, or when either size is
                    // zero. Example: asking twice for 640x480 BGRA is a no-op the second time, and
                    // 0x480 returns silently.
                    if ((bool)isDisposed
                        || !checkDisabled
                        && dstPixelFormat == dstPixFormat
                        && DstWidth == dstWidth
                        && DstHeight == dstHeight
                        && DisplayedAreaLocation == displayedAreaLocation
                        && DisplayedAreaSize == displayedAreaSize
                        || dstHeight == 0 || dstWidth == 0)
                    {
                        return;
                    }

                    // Reached only for negative sizes or a missing format, since zero sizes
                    // already returned above.
                    if (dstPixFormat == FFmpeg56.AVPixelFormat.AV_PIX_FMT_NONE || dstWidth <= 0 || dstHeight <= 0)
                        throw new SwsScaleInitException(codecContext.pix_fmt.ToString(), new Peldatro.AudioVideoFormats.VideoResolution(SrcWidth, SrcHeight), dstPixelFormat.ToString(), new Peldatro.AudioVideoFormats.VideoResolution(dstWidth, dstHeight));
                    #endregion условия инициализации

                    // The field is updated before the scaler is built, so the buffer size and the
                    // scaler below both use the new format.
                    dstPixelFormat = dstPixFormat;


                    if (scaleCtx_ptr != IntPtr.Zero)
                    {
                        FFmpeg56.sws_freeContext(scaleCtx_ptr);
                        scaleCtx_ptr = IntPtr.Zero;
                    }


                    // The picture size is doubled for headroom. Example: BGRA at 640x480 is
                    // 1,228,800 bytes, so 2,457,600 are allocated, and the buffer is reused while
                    // that number stays the same.
                    int numBytes = FFmpeg56.avpicture_get_size((int)dstPixelFormat, dstWidth, dstHeight) * 2;
                    if (numBytes != rgbBufferPtrSize)
                    {
                        if (rgbBufferPtr != IntPtr.Zero)
                            Marshal.FreeHGlobal(rgbBufferPtr);

                        rgbBufferPtr = Marshal.AllocHGlobal(numBytes);
                        rgbBufferPtrSize = numBytes;
                    }

                    #region  инициализация decodedFramePtr
                    // When formats differ, decodedFramePtr starts empty and becomes an FFmpeg
                    // frame whose planes are laid out over rgbBufferPtr.
                    if (decodedFramePtr == IntPtr.Zero)
                    {
                        decodedFramePtr = FFmpeg56.avcodec_alloc_frame();
                    }
                    #endregion

                    FFmpeg56.avpicture_fill(decodedFramePtr, rgbBufferPtr, (int)dstPixelFormat, dstWidth, dstHeight);
                    var picture = (FFmpeg56.AVPicture)Marshal.PtrToStructure(decodedFramePtr, typeof(FFmpeg56.AVPicture));

                    resizedFrameLinesize = picture.linesize;

                    // The scaler reads the displayed-area size in the decoder's pixel format and
                    // writes the destination size in the target format.
                    scaleCtx_ptr = FFmpeg56.sws_getContext(displayedAreaSize.Width, displayedAreaSize.Height, (int)codecContext.pix_fmt, dstWidth, dstHeight, (int)dstPixelFormat, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

                    // The new settings are stored only after the scaler is built, so a failure
                    // above leaves the old values for the next comparison.
                    DstWidth = dstWidth;
                    DstHeight = dstHeight;

                    DisplayedAreaSize = displayedAreaSize;
                    DisplayedAreaLocation = displayedAreaLocation;
                }
                finally
                {
                    if (isLocked)
                        Monitor.Exit(lockObject);
                }

            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                // Any failure inside, including the validation exception above, is rewrapped with
                // both resolutions and formats.
                throw new SwsScaleInitException(codecContext.pix_fmt.ToString(), new Peldatro.AudioVideoFormats.VideoResolution(SrcWidth, SrcHeight), dstPixelFormat.ToString(), new Peldatro.AudioVideoFormats.VideoResolution(dstWidth, dstHeight), ex);
            }
        }


        public override void Reset()
        {
            if ((bool)isDisposed)
                return;

            bool isLocked = false;
            object lockObject = isDisposed;
            try
            {
                Monitor.Enter(lockObject, ref isLocked);
                // Checked again inside the lock, because Dispose may have run between the first
                // check and Enter.
                if ((bool)isDisposed)
                    return;


                // The counter rises once per packet fed to the decoder. When it is zero nothing
                // has been decoded since it was last cleared, so there is nothing to flush.
                if (betweenResetDecodedFrames == 0)
                    return;

                // Flushing drops frames the decoder still holds, so output after a reset does not
                // come from earlier packets.
                if (codecContextPtr != IntPtr.Zero)
                    FFmpeg56.avcodec_flush_buffers(codecContextPtr);

                base.Reset();
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(lockObject);
            }

        }


        #region DecodeFrameToPtr

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override IntPtr DecodeFrameToPtr(List<FrameData> encodedFrames, out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            // An empty list returns at once and leaves decodedFrameLength at 0.
            if (encodedFrames.Count == 0)
                return IntPtr.Zero;

            // Monitor locks are re-entrant, so Reset and the pointer overload below can lock the
            // same object again on this thread.
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return IntPtr.Zero;

                // Every batch starts from a flushed decoder, so only the packets in this list
                // contribute to the returned picture.
                Reset();

                int frameFinished = 0;
                int i;
                for (i = 0; i < encodedFrames.Count; i++)
                {
                    // Every packet except the last is decoded only to advance decoder state, and
                    // its output is discarded.
                    if (i < encodedFrames.Count - 1)
                    {
                        try
                        {
                            decodedFrameLength = FFmpeg56.avcodec_decode_video(codecContextPtr, avFramePtr, ref frameFinished, encodedFrames[i].content_ptr, encodedFrames[i].content_length);
                        }
                        catch (ThreadAbortException)
                        {

                        }
                        catch (Exception ex)
                        {
                            // The exception is rethrown only when its type differs from the last
                            // one thrown or more than a minute has passed. Example: two access
                            // violations 30 seconds apart throw once, and the second is swallowed.
                            if (lastException == null || lastException.GetType() != ex.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                            {
                                lastExceptionTime = DateTime.Now;
                                lastException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                                throw lastException;
                            }
                        }
                        finally
                        {
                            betweenResetDecodedFrames++;
                        }
                        continue;
                    }

                    // The last packet goes through the pointer overload with isKey false, so it
                    // does not trigger the resolution check and its result becomes this call's
                    // result.
                    return DecodeFrameToPtr(encodedFrames[i].content_ptr, encodedFrames[i].content_length, false, out decodedFrameLength);
                }
            }
            return IntPtr.Zero;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override IntPtr DecodeFrameToPtr(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            if ((bool)isDisposed)
                return IntPtr.Zero;

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return IntPtr.Zero;

                if (encodedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        // The resolution check runs at most once, and only on a key frame.
                        if (!isResolutionChecked)
                        {
                            if (isKey)
                                ResolutionCheck(encodedFramePtr, encodedFrameLength);
                        }

                        // The packet borrows the caller's buffer without copying, so that memory
                        // must stay valid until decoding returns.
                        packet.data = encodedFramePtr;
                        packet.size = encodedFrameLength;
                        Marshal.StructureToPtr(packet, packetPtr, true);

                        int frameFinished = 0;
                        // Returns the number of bytes consumed, or a negative error. frameFinished
                        // becomes nonzero only when a whole picture is ready. Otherwise the call
                        // returns IntPtr.Zero with the byte count in decodedFrameLength.
                        decodedFrameLength = FFmpeg56.avcodec_decode_video2(codecContextPtr, avFramePtr, ref frameFinished, packetPtr);

                        if (decodedFrameLength > 0 && frameFinished > 0)
                        {
                            var picture = (FFmpeg56.AVPicture)Marshal.PtrToStructure(avFramePtr, typeof(FFmpeg56.AVPicture));

                            // Plane pointers are moved to the displayed-area origin, with chroma
                            // offsets halved for 4:2:0. Example: origin (16,8) and line sizes
                            // 704/352/352 give offsets 5648 and 1416 bytes.
                            picture.data[0] += DisplayedAreaLocation.Y * picture.linesize[0] + DisplayedAreaLocation.X;
                            picture.data[1] += DisplayedAreaLocation.Y / 2 * picture.linesize[1] + DisplayedAreaLocation.X / 2;
                            picture.data[2] += DisplayedAreaLocation.Y / 2 * picture.linesize[2] + DisplayedAreaLocation.X / 2;

                            if (decodedFrameLinesize == null)
                            {
                                // The first finished frame fixes the line sizes. If they sum to
                                // zero the field is reset to null, so the next frame retries and
                                // this frame yields IntPtr.Zero.
                                decodedFrameLinesize = picture.linesize;

                                int sum = 0; for (int i = 0; i < decodedFrameLinesize.Length; i++) sum += decodedFrameLinesize[i];
                                if (sum == 0)
                                    decodedFrameLinesize = null;
                            }

                            if (!isIntermediatePixelFormatChecked)
                                IntermediatePixelFormatCheck();

                            // The shifted planes are exposed through the base-class fields, so
                            // consumers see the cropped source even without scaling.
                            capturedFrame = picture.data;
                            capturedFrameLinesize = picture.linesize;

                            if (decodedFrameLinesize != null)
                            {
                                try
                                {
                                    if (scaleCtx_ptr != IntPtr.Zero)
                                    {
                                        #region scale
                                        // The shifted pointers are written back into the native
                                        // frame, so sws_scale starts reading at the displayed-area
                                        // origin.
                                        Marshal.StructureToPtr(picture, avFramePtr, true);
                                        // Scales DisplayedAreaSize.Height source rows starting at
                                        // row 0 into the frame laid over rgbBufferPtr.
                                        FFmpeg56.sws_scale(scaleCtx_ptr, avFramePtr, decodedFrameLinesize, 0, DisplayedAreaSize.Height, decodedFramePtr, resizedFrameLinesize);
                                        // The output length is the first-plane stride times the
                                        // height. Example: BGRA 640 pixels wide has a stride of
                                        // 2560, times 480 rows gives 1,228,800.
                                        decodedFrameLength = resizedFrameLinesize[0] * DstHeight;

                                        // Reads the first field of the output frame, its first
                                        // plane pointer, which points into rgbBufferPtr.
                                        return Marshal.ReadIntPtr(decodedFramePtr);
                                        #endregion
                                    }
                                    else
                                        return decodedFramePtr;
                                }
                                catch (ThreadAbortException ex)
                                {
                                    throw ex;
                                }
                                catch (Exception ex)
                                {
                                    if (ex is AccessViolationException)
                                        throw new FFmpegInternalException("AccessViolationException", ex.Message);
                                    throw;
                                }
                            }
                            return IntPtr.Zero;
                        }
                    }
                    catch (ThreadAbortException)
                    {

                    }
                    catch (Exception ex)
                    {
                        // Access violations, which the HandleProcessCorruptedStateExceptions
                        // attribute lets this method catch, are wrapped before being compared with
                        // the last error.
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;

                        if (lastException == null || lastException.GetType() != e.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
                        {
                            lastException = e;
                            lastExceptionTime = DateTime.Now;
                            // The thrown exception carries both lengths and wraps the original
                            // cause. A repeat of the same type within a minute is swallowed, and
                            // the method returns IntPtr.Zero.
                            throw new VideoFrameDecodingException(encodedFrameLength, decodedFrameLength, lastException);
                        }
                    }
                    finally
                    {
                        // Counts every attempted packet, failed ones included, so a later Reset
                        // still flushes.
                        betweenResetDecodedFrames++;
                    }
                }
            }
            return IntPtr.Zero;
        }

        public override IntPtr DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    decodedFrameLength = 0;
                    return IntPtr.Zero;
                }

                // The native copy buffer only grows. Example: lengths 10,000 then 4,000 then
                // 12,000 allocate twice, at 10,000 and at 12,000.
                if (encodedFrameLength > encodedFrameMaxLength)
                {
                    encodedFrameMaxLength = encodedFrameLength;

                    if (encodedFramePtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(encodedFramePtr);

                    encodedFramePtr = Marshal.AllocHGlobal(encodedFrameMaxLength);
                }

                // Throws ArgumentException when encodedFrameLength exceeds the array's length.
                Marshal.Copy(encodedFrame, 0, encodedFramePtr, encodedFrameLength);

                return DecodeFrameToPtr(encodedFramePtr, encodedFrameLength, isKey, out decodedFrameLength);
            }
        }


        protected void IntermediatePixelFormatCheck()
        {
            if (!isIntermediatePixelFormatChecked)
            {
                isIntermediatePixelFormatChecked = true;
            }
        }
        #endregion DecodeFrameToPtr

        private void ResolutionCheck(IntPtr encodedFramePtr, int encodedFrameLength)
        {
            isResolutionChecked = true;
        }

        protected bool CloseCodec()
        {
            // The codec_id check uses the cached context, and the copy is refreshed before
            // coded_frame is inspected.
            if (codecContext.codec_id != FFmpeg56.AVCodecID.AV_CODEC_ID_FLV1)
            {
                codecContext = (FFmpeg56.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg56.AVCodecContext));
                // av_freep is given the address of the coded_frame field inside the native
                // context, so FFmpeg frees the frame and also zeroes the field.
                if (codecContext.coded_frame != IntPtr.Zero)
                    FFmpeg56.av_freep(IntPtr.Add(codecContextPtr, Marshal.OffsetOf(typeof(FFmpeg56.AVCodecContext), "coded_frame").ToInt32()));
            }

            if (isCodecOpen)
            {
                // Closing uses the same shared lock as opening. A timeout throws and leaves
                // isCodecOpen true.
                if (FFmpeg56.CodecLock.WaitOne(FFmpeg56.CodecLockTimeout, false))
                {
                    try
                    {
                        FFmpeg56.avcodec_close(codecContextPtr);
                    }
                    finally
                    {
                        FFmpeg56.CodecLock.Set();

                        // Cleared in the finally, so a close that throws is not retried.
                        isCodecOpen = false;
                    }
                }
                else
                {
                    throw new CloseCodecTimeoutException(codecContext.codec_id.ToString());
                }
            }
            // True when the codec is closed, including when it was never opened.
            return !isCodecOpen;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, then the flag is flipped under the old lock. Any
            // decode or reset that already holds that lock finishes before native memory is
            // released.
            base.Dispose(disposing);

            lock (isDisposed)
            {
                isDisposed = true;
            }

            // From here on every resource is freed in its own try block. Errors are published
            // rather than thrown, so one failed free does not stop the rest.
            lock (DisposeLockObject)
            {
                if (scaleCtx_ptr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg56.sws_freeContext(scaleCtx_ptr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("scaleCtx_ptr", e));
                    }
                    finally
                    {
                        // Each pointer is zeroed in a finally, so a second Dispose skips
                        // everything that was already released.
                        scaleCtx_ptr = IntPtr.Zero;
                    }
                }

                if (codecContextPtr != IntPtr.Zero)
                {
                    try
                    {
                        codecContext = (FFmpeg56.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg56.AVCodecContext));
                        // Extradata set through the property is released while the context is
                        // still valid and before the context memory is freed.
                        if (CodecExtraData != null && isCodecExtraDataForceSet)
                            CodecExtraData = null;

                        // Frames still buffered in the decoder are flushed before the codec is
                        // closed.
                        FFmpeg56.avcodec_flush_buffers(codecContextPtr);

                        try
                        {
                            CloseCodec();
                        }
                        finally
                        {
                            // The context memory is freed even if CloseCodec throws, for example
                            // on a lock timeout.
                            FFmpeg56.av_free(codecContextPtr);
                        }
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("codecContextPtr", e));
                    }
                    finally
                    {
                        codecContextPtr = IntPtr.Zero;
                    }
                }

                if (capturedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(capturedFramePtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("capturedFramePtr", e));
                    }
                    finally
                    {
                        capturedFramePtr = IntPtr.Zero;
                    }
                }

                if (rgbBufferPtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(rgbBufferPtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("rgbBufferPtr", e));
                    }
                    finally
                    {
                        rgbBufferPtr = IntPtr.Zero;
                    }
                }

                if (avFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg56.av_free(avFramePtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("avFramePtr", e));
                    }
                    finally
                    {
                        avFramePtr = IntPtr.Zero;
                    }
                }

                if (decodedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        // The free function must match the allocator: AllocHGlobal in InitBuffers,
                        // or FFmpeg's frame allocation in InitSwsScale.
                        if (isMarshalDecodedFramePtr)
                            Marshal.FreeHGlobal(decodedFramePtr);
                        else
                            FFmpeg56.av_free(decodedFramePtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("decodedFramePtr", e));
                    }
                    finally
                    {
                        decodedFramePtr = IntPtr.Zero;
                    }
                }

                if (encodedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(encodedFramePtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("encodedFramePtr", e));
                    }
                    finally
                    {
                        encodedFramePtr = IntPtr.Zero;
                    }
                }

                if (packetPtr != IntPtr.Zero)
                {
                    try
                    {
                        // The packet came from AllocCoTaskMem in Init, so it is released with the
                        // matching FreeCoTaskMem.
                        Marshal.FreeCoTaskMem(packetPtr);
                    }
                    catch (Exception ex)
                    {
                        var e = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("packetPtr", e));
                    }
                    finally
                    {
                        packetPtr = IntPtr.Zero;
                    }
                }
            }
        }
    }
}
