/*
 * Decodes compressed video through the native FFmpeg decoder exposed by the FFmpeg52 interop
 * class, and can crop, scale and convert the result with swscale. Construction runs Init, which
 * opens the codec, allocates the decoder frame, sizes the buffers and, only when the output format
 * differs from the decoder's format, builds a scaler. Each decode call fills one reusable packet,
 * decodes it into avFramePtr and, on key frames, re-reads the codec context in case the real
 * format or size changed; the buffers and scaler are then rebuilt. All native pointers are shared
 * state guarded by DisposeLockObject, and public entry points check IsDisposed before and after
 * taking that lock. Repeated decoding errors of one type are thrown only once per minute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using System.Runtime.ExceptionServices;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// The native handles below belong to this instance alone and are released by Dispose, each one
    /// separately, so a failure on one still lets the others be freed.
    /// </summary>
    public class VideoDecoder : BaseVideoDecoder
    {
        /// <summary>
        /// CODEC_ID_NONE is rejected by OpenCodec, so a decoder can only be built with a real codec
        /// id.
        /// </summary>
        protected FFmpeg52.CodecID srcCodecId = FFmpeg52.CodecID.CODEC_ID_NONE;

        /// <summary>
        /// Decoder looked up by GetDecoder for srcCodecId, and passed to avcodec_open.
        /// </summary>
        protected IntPtr ptrCodec = IntPtr.Zero;
        /// <summary>
        /// Native codec context. It is the one the decoder really uses, and it is zeroed once it
        /// has been freed.
        /// </summary>
        protected IntPtr codecContextPtr = IntPtr.Zero;
        /// <summary>
        /// Managed copy of the native context. It goes stale after native calls, so code re-reads
        /// it with PtrToStructure before using fields the decoder sets, and writes it back with
        /// StructureToPtr after changing it.
        /// </summary>
        protected FFmpeg52.AVCodecContext codecContext;
        /// <summary>
        /// Set only after avcodec_open succeeds and cleared only by a successful avcodec_close in
        /// CloseCodec.
        /// </summary>
        protected bool isCodecOpen;
        /// <summary>
        /// Frame the decoder writes each picture into. Its plane pointers are read as an AVPicture
        /// after every successful decode.
        /// </summary>
        protected IntPtr avFramePtr = IntPtr.Zero;
        /// <summary>
        /// Output frame or buffer. InitSwsScale allocates it as an FFmpeg frame whose planes point
        /// into rgbBufferPtr, while InitBuffers allocates it as a plain buffer when no conversion
        /// is needed.
        /// </summary>
        protected IntPtr decodedFramePtr = IntPtr.Zero;
        /// <summary>
        /// Tells Dispose which allocator produced decodedFramePtr: true means Marshal.FreeHGlobal,
        /// false means av_free.
        /// </summary>
        protected bool isMarshalDecodedFramePtr;
        /// <summary>
        /// Buffer allocated by InitBuffers only when the output format differs from the
        /// intermediate one, sized for the output format at the codec's resolution.
        /// </summary>
        protected IntPtr capturedFramePtr = IntPtr.Zero;
        /// <summary>
        /// Backing memory for the scaler's output picture, allocated by InitSwsScale.
        /// </summary>
        protected IntPtr rgbBufferPtr = IntPtr.Zero;
        /// <summary>
        /// Byte size of rgbBufferPtr, kept so InitSwsScale reallocates only when the needed size
        /// changes.
        /// </summary>
        protected int rgbBufferPtrSize;
        /// <summary>
        /// swscale context. Zero means no conversion is set up, which changes what the decode
        /// methods return.
        /// </summary>
        protected IntPtr scaleCtx_ptr = IntPtr.Zero;
        /// <summary>
        /// Plane line sizes of the decoder's picture. Set lazily from the first picture that
        /// reports non-zero sizes, and reset to null by InitBuffers so a new format is picked up.
        /// </summary>
        protected int[] decodedFrameLinesize;
        /// <summary>
        /// Reusable input buffer for the byte-array overloads. It only grows and is shared by both
        /// of them.
        /// </summary>
        private IntPtr encodedFramePtr = IntPtr.Zero;
        /// <summary>
        /// Capacity of encodedFramePtr in bytes. A larger frame triggers a reallocation.
        /// </summary>
        private int encodedFrameMaxLength;

        protected Type packetType = typeof(FFmpeg52.AVPacket);
        /// <summary>
        /// Native AVPacket allocated once in Init. Every decode call reuses it instead of
        /// allocating a packet.
        /// </summary>
        protected IntPtr packetPtr = IntPtr.Zero;
        /// <summary>
        /// Managed image of packetPtr. Only data and size are changed per call before the struct is
        /// written back.
        /// </summary>
        protected FFmpeg52.AVPacket packet;

        /// <summary>
        /// Plane line sizes of the output picture. Element 0 is the output stride used for bitmaps,
        /// Dst_Stride and the returned length.
        /// </summary>
        protected int[] resizedFrameLinesize;

        /// <summary>
        /// Output format. CheckIntermediatePixelFormat may change it to follow the decoder when no
        /// conversion was in use.
        /// </summary>
        protected FFmpeg52.PixelFormat dstPixelFormat = FFmpeg52.PixelFormat.PIX_FMT_NONE;
        /// <summary>
        /// Format the decoder is assumed to produce. It starts as YUV420P and is replaced by the
        /// real format found on a key frame.
        /// </summary>
        protected FFmpeg52.PixelFormat intermediatePixelFormat = FFmpeg52.PixelFormat.PIX_FMT_YUV420P;

        /// <summary>
        /// Last exception thrown by a decode method, together with its time below. Another
        /// exception of the same type within one minute is swallowed rather than thrown.
        /// </summary>
        protected Exception lastException;
        protected DateTime lastExceptionTime = DateTime.MinValue;

        /// <summary>
        /// Extradata storage written into the codec context by the CodecExtraData setter, which
        /// frees and replaces it on each assignment.
        /// </summary>
        protected GCHandle extradataGch;
        protected IntPtr extradataPtr = IntPtr.Zero;

        /// <summary>
        /// Validates the output format before any native work, then opens the codec through Init.
        /// Optional extradata is handed to the codec before it is opened.
        /// </summary>
        public VideoDecoder(FFmpeg52.CodecID srcCodecId, int width, int height, FFmpeg52.PixelFormat dstPixelFormat, byte[] extradata = null)
        {
            if (dstPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE)
                throw new UnrecognizedPixelFormatException(dstPixelFormat.ToString());

            this.srcCodecId = srcCodecId;
            this.dstPixelFormat = dstPixelFormat;
            Init(width, height, extradata);
        }

        /// <summary>
        /// Chooses BGRA when convertToRgb is true and YUV420P otherwise. Since YUV420P equals the
        /// initial intermediate format, the second choice builds no scaler in Init.
        /// </summary>
        public VideoDecoder(FFmpeg52.CodecID srcCodecId, int width, int height, bool convertToRgb)
        {
            this.dstPixelFormat = convertToRgb ? FFmpeg52.PixelFormat.PIX_FMT_BGRA : FFmpeg52.PixelFormat.PIX_FMT_YUV420P;
            this.srcCodecId = srcCodecId;
            Init(width, height);
        }

        /// <summary>
        /// The order matters: FFmpeg must be initialised before the codec opens, the source size is
        /// read back from the opened context, and avFramePtr must exist before InitBuffers, whose
        /// no-conversion branch fills it. On any failure everything allocated so far is disposed
        /// and the error is wrapped in VideoDecoderCreationException.
        /// </summary>
        private void Init(int width, int height, byte[] extradata = null)
        {
            try
            {
                FFmpeg52.Init();
                OpenCodec(width, height, extradata);

                // The context was re-read after avcodec_open, so these are the sizes the codec
                // settled on rather than the raw arguments.
                this.SrcWidth = codecContext.width;
                this.SrcHeight = codecContext.height;
            
                avFramePtr = FFmpeg52.avcodec_alloc_frame();

                InitBuffers();
            
                // For example, with BGRA output the formats differ, so a scaler from width x
                // height YUV420P to width x height BGRA is built at once. With YUV420P output none
                // is built here.
                if (this.dstPixelFormat != this.intermediatePixelFormat)
                    InitSwsScale(width, height, this.dstPixelFormat);
            
                // The packet is initialised natively and then copied to the managed struct, so
                // later calls only need to set data and size on an already valid packet.
                packetPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(packetType));
                FFmpeg52.av_init_packet(packetPtr);
                packet = (FFmpeg52.AVPacket)Marshal.PtrToStructure(packetPtr, packetType);
            }
            catch (Exception exc)
            {
                Dispose();
                // ThreadAbortException is re-raised by the runtime at the end of the catch block,
                // so only other errors are wrapped.
                if (!(exc is ThreadAbortException)) 
                    throw new VideoDecoderCreationException(srcCodecId.ToStreamFormat(), new VideoResolution(width, height), exc);
            }
        }

        /// <summary>
        /// Sizes the buffers for the codec's current resolution. CheckIntermediatePixelFormat calls
        /// it again after a format or size change, so existing buffers are freed before they are
        /// replaced.
        /// </summary>
        protected void InitBuffers()
        {
            // Byte size of one picture in the output format at the codec's resolution.
            int size = FFmpeg52.avpicture_get_size((int)dstPixelFormat, codecContext.width, codecContext.height);
            // Clearing these makes the overlay size and the input line sizes be worked out again
            // for the new layout.
            overlayResolution = null;
            decodedFrameLinesize = null;
            if (dstPixelFormat != intermediatePixelFormat)
            {
                if (capturedFramePtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(capturedFramePtr);
                capturedFramePtr = Marshal.AllocHGlobal(size);

                // Temporary frame used only to lay out the intermediate format over
                // capturedFramePtr and learn its line sizes. It is freed in the finally block even
                // if reading them fails.
                IntPtr tmpFramePtr = FFmpeg52.avcodec_alloc_frame();
                try
                {
                    FFmpeg52.avpicture_fill(tmpFramePtr, capturedFramePtr, (int)intermediatePixelFormat, SrcWidth, SrcHeight);
                    FFmpeg52.AVPicture pict = (FFmpeg52.AVPicture)Marshal.PtrToStructure(tmpFramePtr, typeof(FFmpeg52.AVPicture));
                    this.capturedFrameLinesize = pict.linesize;
                }
                finally
                {
                    try { FFmpeg52.av_free(tmpFramePtr); } catch { }
                }
            }
            else
            {
                // No conversion: avFramePtr's planes are pointed at this plain buffer, and its
                // line sizes also serve as the output line sizes.
                if (this.decodedFramePtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(this.decodedFramePtr);
                this.decodedFramePtr = Marshal.AllocHGlobal(size);
                this.isMarshalDecodedFramePtr = true;
                // The pixel format is passed as value 0 here rather than through the enum.
                FFmpeg52.avpicture_fill(this.avFramePtr, this.decodedFramePtr, 0, SrcWidth, SrcHeight);

                FFmpeg52.AVPicture pict2 = (FFmpeg52.AVPicture)Marshal.PtrToStructure(this.avFramePtr, typeof(FFmpeg52.AVPicture));
                this.resizedFrameLinesize = pict2.linesize;
            }
        }

        /// <summary>
        /// Allocates and fills the codec context, then opens it under FFmpeg52.CodecLock. This
        /// leaves codecContextPtr either open and valid or freed and zero.
        /// </summary>
        protected void OpenCodec(int width, int height, byte[] extradata = null)
        {
            // A missing codec or a dimension below 1 fails before anything native is allocated.
            if (this.srcCodecId == FFmpeg52.CodecID.CODEC_ID_NONE || width < 1 || height < 1)
                throw new InvalidDecoderParametersException(this.srcCodecId.ToString(), width.ToString() + "x" + height.ToString());
            
            this.ptrCodec = FFmpeg52.GetDecoder(this.srcCodecId);
            try
            {
                // The context is set up in managed form: size, coded size, YUV420P as the expected
                // format, codec id and video media type. It is written back in one StructureToPtr
                // call.
                codecContextPtr = FFmpeg52.avcodec_alloc_context();
                this.codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(FFmpeg52.AVCodecContext));
                this.codecContext.width = width;
                this.codecContext.height = height;
                this.codecContext.pix_fmt = FFmpeg52.PixelFormat.PIX_FMT_YUV420P;
                this.codecContext.codec_id = this.srcCodecId;
                this.codecContext.codec_type = FFmpeg52.AVMediaType.AVMEDIA_TYPE_VIDEO;
                this.codecContext.coded_width = width;
                this.codecContext.coded_height = height;

                // The CodecExtraData setter also writes the whole managed context into
                // codecContextPtr and marks the extradata as force-set.
                if (extradata != null)
                    CodecExtraData = extradata;
                
                Marshal.StructureToPtr(this.codecContext, this.codecContextPtr, false);
            
                // CodecLock is waited on with a timeout and Set again in the finally block, so
                // avcodec_open runs for one decoder at a time.
                if (FFmpeg52.CodecLock.WaitOne(FFmpeg52.CodecLockTimeout, false))
                {
                    try
                    {
                        int ret = FFmpeg52.avcodec_open(this.codecContextPtr, this.ptrCodec);
                        if (ret < 0)
                            throw new CodecOpeningException(this.srcCodecId.ToString(), ret);
                        
                        this.isCodecOpen = true;
                        // avcodec_open fills fields in the native context, so the managed copy is
                        // refreshed before Init reads the width and height.
                        this.codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(this.codecContextPtr, typeof(FFmpeg52.AVCodecContext));
                    }
                    catch
                    {
                        // When opening fails, the extradata and the context are freed, the pointer
                        // is cleared and the exception is rethrown.
                        CodecExtraData = null;
                        FFmpeg52.av_free(codecContextPtr);
                        codecContextPtr = IntPtr.Zero;
                        throw;
                    }
                    finally
                    {
                        FFmpeg52.CodecLock.Set();
                    }
                }
                else
                {
                    // The timeout path cleans up like the failure path. The catch below then wraps
                    // OpenCodecTimeoutException in a CodecOpeningException with code 0.
                    CodecExtraData = null;
                    FFmpeg52.av_free(codecContextPtr);
                    codecContextPtr = IntPtr.Zero;
                    throw new OpenCodecTimeoutException(this.srcCodecId.ToString());
                }
            }            
            catch(ThreadAbortException) { }
            catch (CodecOpeningException) { throw; }
            catch (Exception exc) { throw new CodecOpeningException(this.srcCodecId.ToString(), 0, exc); }
        }


        #region InitSwsScale

        /// <summary>
        /// Forces a rebuild with the current displayed area, output size and format. checkDisabled
        /// is true, so the unchanged-parameters shortcut is skipped.
        /// </summary>
        protected void InitSwsScale()
        {
            InitSwsScale(DisplayedAreaLocation, DisplayedAreaSize, DstWidth, DstHeight, dstPixelFormat, true);
        }

        /// <summary>
        /// Keeps the current output format and only changes the output size.
        /// </summary>
        public override void InitSwsScale(int width, int height)
        {
            InitSwsScale(width, height, dstPixelFormat);
        }

        /// <summary>
        /// Passes checkDisabled false, so a call with unchanged settings does nothing.
        /// </summary>
        public virtual void InitSwsScale(int dstWidth, int dstHeight, FFmpeg52.PixelFormat dstPixFormat)
        {
            InitSwsScale(dstWidth, dstHeight, dstPixFormat, false);
        }

        /// <summary>
        /// Scales the whole source picture (SrcWidth x SrcHeight) from the current displayed-area
        /// location.
        /// </summary>
        public virtual void InitSwsScale(int dstWidth, int dstHeight, FFmpeg52.PixelFormat dstPixFormat, bool checkDisabled = false)
        {
            InitSwsScale(this.DisplayedAreaLocation, new Size(this.SrcWidth, this.SrcHeight), dstWidth, dstHeight, dstPixFormat, checkDisabled);
        }


        /// <summary>
        /// Maps the common pixel format to the FFmpeg enum and never forces a rebuild.
        /// </summary>
        public override void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, CommonPixelFormat dstPixFormat)
        {
            InitSwsScale(displayedAreaLocation, displayedAreaSize, dstWidth, dstHeight, dstPixFormat.ToFFmpeg52PixelFormat(), false);
        }

        /// <summary>
        /// Builds the scaler from the displayed area of the decoded picture to dstWidth x dstHeight
        /// in dstPixFormat. It also allocates the output buffer and frame and records the new
        /// settings, and callers may change the configuration while decoding.
        /// </summary>
        public virtual void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, FFmpeg52.PixelFormat dstPixFormat, bool checkDisabled = false)
        {
            if (IsDisposed)
                return;

            try
            {
                lock (DisposeLockObject)
                {
                    if (IsDisposed)
                        return;

                    // && binds tighter than ||, so the method returns early either when the call
                    // is not forced and every setting matches, or when either output dimension is
                    // 0. A zero size is ignored even on a forced call.
                    if (!checkDisabled &&
                        this.dstPixelFormat == dstPixFormat && this.DstWidth == dstWidth && this.DstHeight == dstHeight &&
                        this.DisplayedAreaLocation == displayedAreaLocation && this.DisplayedAreaSize == displayedAreaSize ||
                        dstHeight == 0 || dstWidth == 0)
                        return;

                    // This check reads the new dstPixFormat argument rather than the stored
                    // format.
                    if (dstPixFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE || dstWidth <= 0 || dstHeight <= 0)
                    {
                        throw new SwsScaleInitException(codecContext.pix_fmt.ToString(), new VideoResolution(SrcWidth, SrcHeight),
                                                        dstPixFormat.ToString(), new VideoResolution(dstWidth, dstHeight));
                    }
                    // The format is stored before the scaler and buffers are rebuilt, so a failure
                    // below leaves the new format with the old or partly rebuilt buffers.
                    this.dstPixelFormat = dstPixFormat;

                    if (scaleCtx_ptr != IntPtr.Zero)
                        FFmpeg52.sws_freeContext(scaleCtx_ptr);

                    // The size is twice one output picture. For example, BGRA at 640x480 needs
                    // 1,228,800 bytes, so 2,457,600 are allocated, and a later call needing the
                    // same total reuses the buffer.
                    int bufferSize = FFmpeg52.avpicture_get_size((int)dstPixelFormat, dstWidth, dstHeight) * 2;
                    if (bufferSize != rgbBufferPtrSize)
                    {
                        if (rgbBufferPtr != IntPtr.Zero)
                            Marshal.FreeHGlobal(rgbBufferPtr);
                        rgbBufferPtr = Marshal.AllocHGlobal(bufferSize);
                        rgbBufferPtrSize = bufferSize;
                    }

                    // The output frame is created only once. After that, only its plane pointers
                    // are refilled over the current buffer.
                    if (decodedFramePtr == IntPtr.Zero)
                        decodedFramePtr = FFmpeg52.avcodec_alloc_frame();

                    // Points the output frame's planes into rgbBufferPtr and reads back the line
                    // sizes the chosen format and width produce.
                    FFmpeg52.avpicture_fill(decodedFramePtr, rgbBufferPtr, (int)dstPixelFormat, dstWidth, dstHeight);
                    FFmpeg52.AVPicture pict = (FFmpeg52.AVPicture)Marshal.PtrToStructure(decodedFramePtr, typeof(FFmpeg52.AVPicture));
                    this.resizedFrameLinesize = pict.linesize;

                    // The source size is the displayed area, not the full picture. The decode path
                    // shifts the plane pointers to the area's location, which makes the scaler
                    // read only that region.
                    scaleCtx_ptr = FFmpeg52.sws_getContext(displayedAreaSize.Width, displayedAreaSize.Height,
                        (int)codecContext.pix_fmt, dstWidth, dstHeight, (int)dstPixelFormat, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

                    // These are recorded only after success, so the unchanged-settings check
                    // compares against the last working configuration.
                    DstWidth = dstWidth;
                    DstHeight = dstHeight;
                    DisplayedAreaSize = displayedAreaSize;
                    DisplayedAreaLocation = displayedAreaLocation;
                }
            }
            catch(ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new SwsScaleInitException(codecContext.pix_fmt.ToString(), new VideoResolution(SrcWidth, SrcHeight),
                                                dstPixelFormat.ToString(), new VideoResolution(dstWidth, dstHeight), exc);
            }
        }

        #endregion InitSwsScale

        /// <summary>
        /// Flushes the decoder's internal buffers. It does nothing when no frame has been decoded
        /// since the last reset, which the decode methods count in betweenResetDecodedFrames.
        /// </summary>
        public override void Reset()
        {
            if (IsDisposed)
                return;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return;

                if (betweenResetDecodedFrames == 0)
                    return;

                if (codecContextPtr != IntPtr.Zero)
                {
                    FFmpeg52.avcodec_flush_buffers(codecContextPtr);
                }

                base.Reset();
            }
        }

        /// <summary>
        /// Decodes the given chunks in order and returns a managed Bitmap of the last one. Only the
        /// final call's result and got_picture decide whether an image is produced, and a scaler
        /// must exist, so without conversion this returns null.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public Bitmap DecodeFrame(List<byte[]> encodedFrames)
        {
            if (IsDisposed)
                return null;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return null;

                try
                {
                    // One native buffer sized to the largest chunk is reused for every chunk. For
                    // chunks of 1,200 and 9,000 bytes it holds 9,000.
                    int encodedFrameLength = 0;
                    foreach (byte[] f in encodedFrames)
                        encodedFrameLength = Math.Max(encodedFrameLength, f.Length);

                    // Every chunk is empty, or the list is empty. Null is returned before any
                    // allocation, and betweenResetDecodedFrames is not counted.
                    if (encodedFrameLength == 0)
                        return null;

                    IntPtr encodedFramePtr = Marshal.AllocHGlobal(encodedFrameLength);
                    try
                    {
                        int ret = 0, got_picture = 0;
                        foreach (byte[] f in encodedFrames)
                        {
                            Marshal.Copy(f, 0, encodedFramePtr, f.Length);
                            ret = FFmpeg52.avcodec_decode_video(this.codecContextPtr, this.avFramePtr, ref got_picture, encodedFramePtr, f.Length);
                        }

                        if (ret > 0 && got_picture > 0 && scaleCtx_ptr != IntPtr.Zero)
                        {
                            // The decoder's line sizes are captured once. An all-zero result is
                            // treated as not yet known and retried on the next picture.
                            if (decodedFrameLinesize == null)
                            {
                                FFmpeg52.AVPicture pict = (FFmpeg52.AVPicture)Marshal.PtrToStructure(avFramePtr, typeof(FFmpeg52.AVPicture));
                                decodedFrameLinesize = pict.linesize;

                                int sumInLinesize = 0;
                                for (int i = 0; i < decodedFrameLinesize.Length; i++)
                                    sumInLinesize += decodedFrameLinesize[i];
                                if (sumInLinesize == 0)
                                    decodedFrameLinesize = null;
                            }
                            if (decodedFrameLinesize != null)
                            {
                                // Converts the whole source height, starting at the top, into the
                                // output frame.
                                FFmpeg52.sws_scale(scaleCtx_ptr, avFramePtr, decodedFrameLinesize, 0, SrcHeight, decodedFramePtr, resizedFrameLinesize);

                                // OverlayResolution accounts for the stream's sample aspect ratio.
                                // When it differs from the output size, the bitmap is resampled to
                                // that size.
                                VideoResolution displayedRes = OverlayResolution;
                                // The output bitmap wraps the native buffer as 32-bit pixels with
                                // the scaler's output size and stride. For a 640-pixel-wide output
                                // that stride is 2560 bytes.
                                if (displayedRes.Width != DstWidth || displayedRes.Height != DstHeight)
                                {
                                    using (Bitmap originalBitmap = new Bitmap(DstWidth, DstHeight, resizedFrameLinesize[0], PixelFormat.Format32bppRgb, Marshal.ReadIntPtr(decodedFramePtr)))
                                        return new Bitmap(originalBitmap, displayedRes.Width, displayedRes.Height);
                                }
                                else
                                    using (Bitmap originalBitmap = new Bitmap(DstWidth, DstHeight, resizedFrameLinesize[0], PixelFormat.Format32bppRgb, Marshal.ReadIntPtr(decodedFramePtr)))
                                        return new Bitmap(originalBitmap);
                            }

                            return null;
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception exc)
                    {
                        // Repeated errors of the same type within a minute are swallowed, so a
                        // broken stream cannot flood callers with exceptions. The errors that are
                        // thrown reach the caller.
                        if (this.lastException == null || this.lastException.GetType() != exc.GetType() ||
                            (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                        {
                            this.lastExceptionTime = DateTime.Now;
                            this.lastException = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                            throw this.lastException;
                        }
                    }
                    finally
                    {
                        // Runs on success, on a swallowed error and on an early return from inside
                        // the try. The buffer is freed and the attempt is counted.
                        Marshal.FreeHGlobal(encodedFramePtr);
                        betweenResetDecodedFrames++;
                    }
                }
                catch (ThreadAbortException) { }
            }

            // Reached when no picture was produced or when an error was swallowed by the
            // once-a-minute rule.
            return null;
        }

        /// <summary>
        /// Resets the decoder, decodes every frame but the last with the raw-pointer
        /// avcodec_decode_video, then hands the last frame to the pointer overload. Only that last
        /// frame is cropped, scaled and returned.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override IntPtr DecodeFrameToPtr(List<FrameData> encodedFrames, out int decodedFrameLength)
        {
            decodedFrameLength = 0;

            // An empty list returns IntPtr.Zero and a length of 0 without touching the decoder.
            if (encodedFrames.Count == 0)
                return IntPtr.Zero;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return IntPtr.Zero;

                // Reset and the final overload take DisposeLockObject again, and C# locks are
                // reentrant, so this thread does not block itself.
                Reset();
                int got_picture = 0;
                for (int i = 0; i < encodedFrames.Count; i++)
                {
                    if (i < encodedFrames.Count - 1)
                    {
                        try
                        {
                            // The length is overwritten by each frame, so only the last frame's
                            // result reaches the caller.
                            decodedFrameLength = FFmpeg52.avcodec_decode_video(this.codecContextPtr, this.avFramePtr, ref got_picture, encodedFrames[i].content_ptr, encodedFrames[i].content_length);
                        }
                        catch (ThreadAbortException) { }
                        catch (Exception exc)
                        {
                            if (this.lastException == null || this.lastException.GetType() != exc.GetType() ||
                                (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                            {
                                this.lastExceptionTime = DateTime.Now;
                                this.lastException = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                                throw this.lastException;
                            }
                        }
                        finally
                        {
                            betweenResetDecodedFrames++;
                        }
                    }
                    else
                        return DecodeFrameToPtr(encodedFrames[i].content_ptr, encodedFrames[i].content_length, false, out decodedFrameLength);
                }
            }

            return IntPtr.Zero;
        }

        [HandleProcessCorruptedStateExceptions]
        public override IntPtr DecodeFrameToPtr(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            decodedFrameLength = 0;

            if (IsDisposed)
                return IntPtr.Zero;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return IntPtr.Zero;

                // A zero input pointer skips decoding entirely. It returns IntPtr.Zero and length
                // 0 and is not counted in betweenResetDecodedFrames.
                if (encodedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        // Only data and size change. The rest of the packet keeps the values
                        // av_init_packet gave it in Init.
                        this.packet.data = encodedFramePtr;
                        this.packet.size = encodedFrameLength;
                        Marshal.StructureToPtr(packet, packetPtr, true);
                        int got_picture = 0;
                        decodedFrameLength = FFmpeg52.avcodec_decode_video2(this.codecContextPtr, this.avFramePtr, ref got_picture, packetPtr);

                        if ((decodedFrameLength > 0) && (got_picture > 0))
                        {
                            FFmpeg52.AVPicture picture = (FFmpeg52.AVPicture)Marshal.PtrToStructure(this.avFramePtr, typeof(FFmpeg52.AVPicture));

                            // Crops by moving each plane pointer to the displayed area's origin,
                            // with chroma at half resolution as in 4:2:0. For location (16,8) with
                            // line sizes 704 and 352, data[0] moves 8*704+16 = 5648 bytes and
                            // data[1] moves 4*352+8 = 1416.
                            picture.data[0] += DisplayedAreaLocation.Y * picture.linesize[0] + DisplayedAreaLocation.X;
                            picture.data[1] += DisplayedAreaLocation.Y / 2 * picture.linesize[1] + DisplayedAreaLocation.X / 2;
                            picture.data[2] += DisplayedAreaLocation.Y / 2 * picture.linesize[2] + DisplayedAreaLocation.X / 2;
                           
                            if (decodedFrameLinesize == null)
                            {
                                decodedFrameLinesize = picture.linesize;
                                int sumInLinesize = 0;
                                for (int i = 0; i < decodedFrameLinesize.Length; i++)
                                    sumInLinesize += decodedFrameLinesize[i];
                                if (sumInLinesize == 0)
                                    decodedFrameLinesize = null;
                            }

                            // Format and size changes are looked for only on key frames, so they
                            // take effect at the next key frame.
                            if (isKey)
                                CheckIntermediatePixelFormat();

                            // The cropped, unscaled planes are exposed through capturedFrame and
                            // capturedFrameLinesize whatever happens next.
                            capturedFrame = picture.data;
                            capturedFrameLinesize = picture.linesize;

                            if (decodedFrameLinesize != null)
                            {
                                try
                                {
                                    if (scaleCtx_ptr != IntPtr.Zero)
                                    {
                                        // The shifted pointers are written back into avFramePtr so
                                        // that sws_scale reads from the area's origin, over the
                                        // displayed area's height.
                                        Marshal.StructureToPtr(picture, avFramePtr, true);
                                        FFmpeg52.sws_scale(scaleCtx_ptr, avFramePtr, decodedFrameLinesize, 0, DisplayedAreaSize.Height, decodedFramePtr, resizedFrameLinesize);
                                        // The length covers only the first output plane. For BGRA
                                        // 640 pixels wide, that is 2560 bytes per row times 480
                                        // rows, or 1,228,800.
                                        decodedFrameLength = resizedFrameLinesize[0] * DstHeight;
                                        return Marshal.ReadIntPtr(decodedFramePtr);
                                    }
                                    else
                                        return decodedFramePtr;
                                }
                                catch (ThreadAbortException eg) { throw eg; }
                                catch (Exception exc)
                                {
                                    // Scaling failures carry the full source, area and output
                                    // geometry. The outer handler then applies the once-a-minute
                                    // rule and wraps them in VideoFrameDecodingException.
                                    exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                                    throw new ColorSpaceConvertingException(codecContext.pix_fmt, dstPixelFormat,
                                        SrcWidth, SrcHeight, DisplayedAreaLocation, DisplayedAreaSize, DstWidth, DstHeight, decodedFrameLinesize, resizedFrameLinesize, exc);
                                }
                            }
                            else
                                return IntPtr.Zero;
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception exc)
                    {
                        // An AccessViolationException is mapped before the comparison, so repeated
                        // access violations count as one type. Two of them ten seconds apart throw
                        // the first and swallow the second.
                        Exception mexc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        if (this.lastException == null || this.lastException.GetType() != mexc.GetType() ||
                            (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                        {
                            this.lastException = mexc;
                            this.lastExceptionTime = DateTime.Now;

                            throw new VideoFrameDecodingException(encodedFrameLength, decodedFrameLength, this.lastException);
                        }
                    }
                    finally
                    {
                        betweenResetDecodedFrames++;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Copies managed bytes into the shared encodedFramePtr, growing it only when this frame is
        /// larger, and then decodes it through the pointer overload. encodedFrameLength must not
        /// exceed the array's length, or Marshal.Copy throws.
        /// </summary>
        public override IntPtr DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            lock (DisposeLockObject)
            {
                if (IsDisposed)
                {
                    decodedFrameLength = 0;
                    return IntPtr.Zero;
                }

                if (encodedFrameLength > this.encodedFrameMaxLength)
                {
                    this.encodedFrameMaxLength = encodedFrameLength;
                    if (encodedFramePtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(encodedFramePtr);
                    encodedFramePtr = Marshal.AllocHGlobal(this.encodedFrameMaxLength);
                }
                Marshal.Copy(encodedFrame, 0, encodedFramePtr, encodedFrameLength);

                return DecodeFrameToPtr(encodedFramePtr, encodedFrameLength, isKey, out decodedFrameLength);
            }
        }

        /// <summary>
        /// Same copy as the overload above, but growth reserves at least 480*320 = 153,600 bytes. A
        /// 5,000-byte frame allocates 153,600, and a later 200,000-byte frame allocates 200,000.
        /// </summary>
        public bool DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, ref IntPtr[] data, ref int[] lineSize, bool isKey)
        {
            if (IsDisposed)
                return false;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                if (encodedFrameLength > encodedFrameMaxLength)
                {
                    encodedFrameMaxLength = Math.Max(encodedFrameLength, 480 * 320);
                    if (encodedFramePtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(encodedFramePtr);
                    encodedFramePtr = Marshal.AllocHGlobal(encodedFrameMaxLength);
                }
                Marshal.Copy(encodedFrame, 0, encodedFramePtr, encodedFrameLength);

                return DecodeFrameToPtr(encodedFramePtr, encodedFrameLength, isKey, ref data, ref lineSize);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool DecodeFrameToPtr(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey, ref IntPtr[] decodedFrameData, ref int[] decodedFrameLinesize)
        {
            if (dstPixelFormat != FFmpeg52.PixelFormat.PIX_FMT_YUV420P)
                return false;

            if (IsDisposed)
                return false;

            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                int decodedFrameLength = 0;
                try
                {
                    this.packet.data = encodedFramePtr;
                    this.packet.size = encodedFrameLength;
                    Marshal.StructureToPtr(packet, packetPtr, true);
                    int got_picture = 0;
                    decodedFrameLength = FFmpeg52.avcodec_decode_video2(this.codecContextPtr, this.avFramePtr, ref got_picture, packetPtr);
                    // A key frame that was consumed without producing a picture is fed a second
                    // time from the same packet, once.
                    if (got_picture == 0 && decodedFrameLength > 0 && isKey)
                        decodedFrameLength = FFmpeg52.avcodec_decode_video2(this.codecContextPtr, this.avFramePtr, ref got_picture, packetPtr);

                    if ((decodedFrameLength > 0) && (got_picture > 0))
                    {
                        if (isKey)
                            CheckIntermediatePixelFormat();

                        FFmpeg52.AVPicture picture = (FFmpeg52.AVPicture)Marshal.PtrToStructure(this.avFramePtr, typeof(FFmpeg52.AVPicture));
                        // Copies as many planes as the caller's array holds, so
                        // decodedFrameLinesize must be at least as long. The pointers refer to the
                        // decoder's frame and are not copies of the pixels.
                        for (int i = 0; i < decodedFrameData.Length; i++)
                        {
                            decodedFrameData[i] = picture.data[i];
                            decodedFrameLinesize[i] = picture.linesize[i];
                        }
                        return true;
                    }
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    Exception mexc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                    if (this.lastException == null || this.lastException.GetType() != mexc.GetType() ||
                        (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                    {
                        this.lastExceptionTime = DateTime.Now;
                        this.lastException = mexc;

                        throw new VideoFrameDecodingException(encodedFrameLength, decodedFrameLength, this.lastException);
                    }
                }
                finally
                {
                    betweenResetDecodedFrames++;
                }
            }

            // False means no picture, a disposed decoder, or an error swallowed by the
            // once-a-minute rule.
            return false;
        }


        /// <summary>
        /// Compares the decoder's real format and coded size with the assumed ones and rebuilds the
        /// buffers and scaler on a mismatch. It runs only on the first call, or on every call when
        /// IsActualResolutionVariable is set.
        /// </summary>
        protected override void CheckIntermediatePixelFormat()
        {
            if (!isIntermediatePixelFormatChecked || this.IsActualResolutionVariable)
            {
                codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(this.codecContextPtr, typeof(FFmpeg52.AVCodecContext));
                // Removing "J" makes full-range variants match: "PIX_FMT_YUVJ420P" becomes
                // "PIX_FMT_YUV420P", so a YUVJ stream does not trigger a rebuild on its own.
                if (codecContext.pix_fmt.ToString().Replace("J", "") != intermediatePixelFormat.ToString() || codecContext.coded_width != SrcWidth || codecContext.coded_height != SrcHeight)
                {
                    // If no conversion was in use, the output format follows the decoder's real
                    // format, so there is still no conversion.
                    if (dstPixelFormat == intermediatePixelFormat)
                        dstPixelFormat = codecContext.pix_fmt;

                    // The source size is updated and announced only for variable-resolution
                    // streams. Otherwise only the format is adopted.
                    if (this.IsActualResolutionVariable)
                    {
                        if (codecContext.coded_width != SrcWidth || codecContext.coded_height != SrcHeight)
                        {
                            SrcWidth = codecContext.coded_width;
                            SrcHeight = codecContext.coded_height;
                            OnSrcSizeChanged(SrcWidth, SrcHeight);
                        }
                    }

                    // The intermediate format must be updated before InitBuffers, which compares
                    // it with the output format. The forced InitSwsScale then rebuilds the scaler
                    // for the new layout.
                    this.intermediatePixelFormat = codecContext.pix_fmt;
                    InitBuffers();
                    InitSwsScale();
                }

                // Set even when nothing differed, so a fixed-resolution stream is checked only
                // once.
                this.isIntermediatePixelFormatChecked = true;
            }
        }

        /// <summary>
        /// Closes the codec under the global CodecLock and returns true when it is not open
        /// afterwards, which is also the case if it was never opened.
        /// </summary>
        protected bool CloseCodec()
        {
            // For codecs other than FLV1, the context's coded_frame is released with av_freep
            // before closing.
            if (codecContext.codec_id != FFmpeg52.CodecID.CODEC_ID_FLV1)
            {
                codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(this.codecContextPtr, typeof(FFmpeg52.AVCodecContext));
                if (codecContext.coded_frame != IntPtr.Zero)
                    FFmpeg52.av_freep(codecContext.coded_frame);
            }

            if (isCodecOpen)
            {
                int ret = 0;

                if (FFmpeg52.CodecLock.WaitOne(FFmpeg52.CodecLockTimeout, false))
                {
                    try
                    {
                        ret = FFmpeg52.avcodec_close(this.codecContextPtr);
                    }
                    finally
                    {
                        FFmpeg52.CodecLock.Set();

                        // This sits in the finally block, so the lock is released before a failure
                        // code throws CloseCodecException. In that case isCodecOpen stays true.
                        if (ret != 0)
                            throw new CloseCodecException(codecContext.codec_id.ToStreamFormat(), ret);

                        this.isCodecOpen = false;
                    }
                }
                else
                    throw new CloseCodecTimeoutException(codecContext.codec_id.ToString());
            }

            return !isCodecOpen;
        }

        /// <summary>
        /// Calls the base Dispose first, then frees every native resource under the lock. Each free
        /// runs in its own try, errors are published through ExceptionManager instead of thrown,
        /// and each pointer is zeroed in finally so a second Dispose skips it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            lock (this.DisposeLockObject)
            {
                if (scaleCtx_ptr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg52.sws_freeContext(scaleCtx_ptr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("scaleCtx_ptr", exc));
                    }
                    finally
                    {
                        this.scaleCtx_ptr = IntPtr.Zero;
                    }
                }

                if (this.codecContextPtr != IntPtr.Zero)
                {
                    try
                    {
                        codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(this.codecContextPtr, typeof(FFmpeg52.AVCodecContext));

                        // Extradata set through the property is cleared first, which frees its
                        // buffer and writes a context without it back to the native side.
                        if ((this.CodecExtraData != null) && this.isCodecExtraDataForceSet)
                            this.CodecExtraData = null;

                        // Buffers are flushed, then the codec is closed, and the context is freed
                        // in a finally block even when closing throws.
                        FFmpeg52.avcodec_flush_buffers(this.codecContextPtr);

                        try
                        {
                            CloseCodec();
                        }
                        finally
                        {
                            FFmpeg52.av_free(this.codecContextPtr);
                        }
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("codecContextPtr", exc));
                    }
                    finally
                    {
                        this.codecContextPtr = IntPtr.Zero;
                    }
                }

                if (capturedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(capturedFramePtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("capturedFramePtr", exc));
                    }
                    finally
                    {
                        this.capturedFramePtr = IntPtr.Zero;
                    }
                }

                if (rgbBufferPtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(rgbBufferPtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("rgbBufferPtr", exc));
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
                        FFmpeg52.av_free(avFramePtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("avFramePtr", exc));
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
                        // The flag records whether InitBuffers allocated this pointer with Marshal
                        // or InitSwsScale allocated it with FFmpeg.
                        if (isMarshalDecodedFramePtr)
                            Marshal.FreeHGlobal(decodedFramePtr);
                        else
                            FFmpeg52.av_free(decodedFramePtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("decodedFramePtr", exc));
                    }
                    finally
                    {
                        decodedFramePtr = IntPtr.Zero;
                    }
                }

                if (this.encodedFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(this.encodedFramePtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("encodedFramePtr", exc));
                    }
                    finally
                    {
                        this.encodedFramePtr = IntPtr.Zero;
                    }
                }

                if (packetPtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeCoTaskMem(packetPtr);
                    }
                    catch (Exception exc)
                    {
                        exc = exc is AccessViolationException ? new FFmpegInternalException("AccessViolationException", exc.Message) : exc;
                        ExceptionManager.Publish(new VideoDecoderDisposeException("packetPtr", exc));
                    }
                    finally
                    {
                        packetPtr = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// 0 until InitBuffers or InitSwsScale has worked out the output line sizes.
        /// </summary>
        public override int Dst_Stride { get { return resizedFrameLinesize == null ? 0 : resizedFrameLinesize[0]; } }

        /// <summary>
        /// Reports the decoder's format as last detected, which is YUV420P until a key frame shows
        /// otherwise.
        /// </summary>
        public override CommonPixelFormat CapturedPixelFormat { get { return intermediatePixelFormat.ToCommonPixelFormat(); } }
        public override CommonPixelFormat DstPixelFormat { get { return dstPixelFormat.ToCommonPixelFormat(); } }
        /// <summary>
        /// Re-reads the live context on each access to get the sample aspect ratio. For example,
        /// num 4 and den 3 give a factor of about 1.333, and a zero or negative part gives 1.
        /// Returns null once the context has been freed.
        /// </summary>
        public override VideoResolution OverlayResolution
        {
            get
            {
                if (this.codecContextPtr != IntPtr.Zero)
                {
                    FFmpeg52.AVCodecContext codecContext = (FFmpeg52.AVCodecContext)Marshal.PtrToStructure(this.codecContextPtr, typeof(FFmpeg52.AVCodecContext));
                    float correctionFactor = codecContext.sample_aspect_ratio.num > 0 && codecContext.sample_aspect_ratio.den > 0 ?
                        (float)((double)codecContext.sample_aspect_ratio.num / (double)codecContext.sample_aspect_ratio.den) : 1;
                    CalculateOverlayResolution(correctionFactor);
                    return overlayResolution;
                }
                return null;
            }
        }

        public override byte[] CodecExtraData
        {
            // Reads from the managed copy of the context and returns a fresh array, so changing
            // the result does not affect the codec.
            get
            {
                if (codecContext.extradata_size > 0 && codecContext.extradata != IntPtr.Zero)
                {
                    byte[] extraData = new byte[codecContext.extradata_size];
                    Marshal.Copy(codecContext.extradata, extraData, 0, codecContext.extradata_size);
                    return extraData;
                }

                return null;
            }
            // Frees any previous buffer, copies a non-empty value into new native memory, and
            // writes the entire managed context back to codecContextPtr. Null or an empty array
            // leaves extradata as a zero pointer.
            set
            {
                if (extradataPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(extradataPtr);
                    extradataPtr = IntPtr.Zero;

                    codecContext.extradata_size = 0;
                    if (extradataGch.IsAllocated)
                        extradataGch.Free();
                }

                if (value != null && value.Length > 0)
                {
                    codecContext.extradata_size = value.Length;
                    extradataPtr = Marshal.AllocHGlobal(codecContext.extradata_size);
                    extradataGch = GCHandle.Alloc(extradataPtr);
                    
                    Marshal.Copy(value, 0, extradataPtr, codecContext.extradata_size);
                }

                codecContext.extradata = extradataPtr;
                // The whole struct is written, so any other unsaved changes in the managed copy
                // reach the native context too.
                Marshal.StructureToPtr(codecContext, this.codecContextPtr, true);

                // Marks the extradata so that Dispose clears it before freeing the context.
                isCodecExtraDataForceSet = true;
            }
        }
    }
}
