/*
 * Converts video frames between pixel formats and sizes through FFmpeg's swscale, keeping one
 * scaling context, one source frame and one destination frame in native memory for the life of the
 * object. The parameterized constructor sets up the context, frames and buffers, with the same
 * size on both sides. InitSwsScale can later change either side, growing buffers when needed and
 * replacing the context. Each ConvertFrame overload points the source frame at some pixel data and
 * runs sws_scale into the destination frame. All of this runs under a lock on the disposal flag,
 * and Dispose releases every native resource once.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Класс для преобразования цветового пространства и размера видеокадров
    /// </summary>
    public class ColorSpaceConverter : IDisposable
    {
        //=========================================

        public static long createdColorSpaceConverterCounter = 0;
        public static long disposedColorSpaceConverterCounter = 0;

        //=========================================

        protected VideoResolution srcResolution = null;
        /// <summary>
        /// Source and destination sizes are kept as clones, so changing the caller's objects
        /// afterwards has no effect here.
        /// </summary>
        public VideoResolution SrcResolution { get { return srcResolution; } }
        protected VideoResolution dstResolution = null;
        public VideoResolution DstResolution { get { return dstResolution; } }
        protected FFmpeg52.PixelFormat srcPixelFormat = FFmpeg52.PixelFormat.PIX_FMT_NONE;
        public AudioVideoFormats.CommonPixelFormat SrcPixelFormat { get { return srcPixelFormat.ToCommonPixelFormat(); } }
        protected FFmpeg52.PixelFormat dstPixelFormat = FFmpeg52.PixelFormat.PIX_FMT_NONE;
        public AudioVideoFormats.CommonPixelFormat DstPixelFormat { get { return dstPixelFormat.ToCommonPixelFormat(); } }
        
        /// <summary>
        /// Per-plane line sizes in bytes, copied from the frame's linesize after avpicture_fill and
        /// passed straight to sws_scale; they stay null until the parameterized constructor or
        /// InitSwsScale sets them.
        /// </summary>
        protected int[] srcStride = null;
        protected int[] dstStride = null;
            
        /// <summary>
        /// First-plane line size only, e.g. for packed RGB24 at width 640 this is 640 * 3 = 1920.
        /// </summary>
        public int Dst_Stride { get { return dstStride[0]; } }
        public int Src_Stride { get { return srcStride[0]; } }


        /// <summary>
        /// Bytes in the first destination plane: line size times height, e.g. RGB24 640x480 gives
        /// 1920 * 480 = 921600. For planar formats it leaves out the chroma planes.
        /// </summary>
        public int ResizedFrameSize
        {
            get { return dstStride[0] * dstResolution.Height; }
        }

        /// <summary>
        /// Allocated sizes of the native buffers, which are twice what avpicture_get_size reports;
        /// InitSwsScale compares against these to decide whether to reallocate.
        /// </summary>
        protected int srcBufferSize = 0;
        protected int dstBufferSize = 0;

        /// <summary>
        /// Указатель на структуру контекста конвертации цветности
        /// </summary>
        protected IntPtr scaleCtx_ptr = IntPtr.Zero;
        /// <summary>
        /// AVFrame structures from avcodec_alloc_frame; only their data and linesize fields are
        /// used here, and they live until Dispose.
        /// </summary>
        protected IntPtr srcFrame_ptr = IntPtr.Zero;
        protected IntPtr dstFrame_ptr = IntPtr.Zero;

        /// <summary>
        /// Native pixel buffers from AllocHGlobal, released with FreeHGlobal.
        /// </summary>
        protected IntPtr srcBuffer_ptr = IntPtr.Zero;
        protected IntPtr dstBuffer_ptr = IntPtr.Zero;

        /// <summary>
        /// Boxed bool that is both the disposal flag and the object that InitSwsScale, the
        /// ConvertFrame overloads and Dispose lock on; readers cast it back to bool.
        /// </summary>
        protected object isDisposed = false;

        //=========================================

        public ColorSpaceConverter()
        {
        }

        /// <summary>
        /// Sets up a pure pixel-format conversion: both resolutions come from the same argument, so
        /// sws_scale changes the format but not the size. Arguments are checked before any native
        /// allocation, so a bad format or size throws with nothing to release. After that the steps
        /// run in order: context, source frame and buffer, destination frame and buffer, each
        /// followed by reading back the strides.
        /// </summary>
        public ColorSpaceConverter(VideoResolution resolution, FFmpeg52.PixelFormat srcPixelFormat, FFmpeg52.PixelFormat dstPixelFormat)
            : this()
        {
            this.srcResolution = (VideoResolution)resolution.Clone();
            this.dstResolution = (VideoResolution)resolution.Clone();
            this.srcPixelFormat = srcPixelFormat;
            this.dstPixelFormat = dstPixelFormat;

            // SwsScale initialization
            if ((srcPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE) || 
                (dstPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE) ||
                (srcResolution.Width <= 0) || (srcResolution.Height <= 0) ||
                (dstResolution.Width <= 0) || (dstResolution.Height <= 0))
                throw new SwsScaleInitException(srcPixelFormat.ToString(), srcResolution, dstPixelFormat.ToString(), dstResolution);

            // Set up conversion context 
            scaleCtx_ptr = FFmpeg52.sws_getContext(srcResolution.Width, srcResolution.Height, (int)srcPixelFormat,
                    dstResolution.Width, dstResolution.Height, (int)dstPixelFormat, // Set destination width and height to source width and height constatnts.
                    1,
                    IntPtr.Zero, // unused scaler params
                    IntPtr.Zero, // unused scaler params
                    IntPtr.Zero); // unused scaler params 

            // set up source picture frame
            srcFrame_ptr = FFmpeg52.avcodec_alloc_frame();

            // set up source buffer
            srcBufferSize = FFmpeg52.avpicture_get_size((int)srcPixelFormat, srcResolution.Width, srcResolution.Height) * 2; // !!! *2 avoid 
                                                                                                                              // "AccessViolationException", 
                                                                                                                              // FFmpeg may write out of buffer size
            srcBuffer_ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(srcBufferSize);

            // Associate frame with source data buffer
            FFmpeg52.avpicture_fill(srcFrame_ptr, srcBuffer_ptr, (int)srcPixelFormat, srcResolution.Width, srcResolution.Height);
            // avpicture_fill writes linesize into native memory, so the frame is marshalled back
            // into a managed AVFrame to pick those values up for sws_scale.
            FFmpeg52.AVFrame srcFrame = (FFmpeg52.AVFrame)System.Runtime.InteropServices.Marshal.PtrToStructure(srcFrame_ptr, typeof(FFmpeg52.AVFrame));
            srcStride = srcFrame.linesize;
            
            // set up destination picture frame
            dstFrame_ptr = FFmpeg52.avcodec_alloc_frame();

            // set up destination buffer
            dstBufferSize = FFmpeg52.avpicture_get_size((int)dstPixelFormat, srcResolution.Width, srcResolution.Height) * 2; // !!!! *2 avoid 
                                                                                                                             // "AccessViolationException", 
                                                                                                                             // FFmpeg may write out of buffer size
            dstBuffer_ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dstBufferSize);

            // Associate frame with destination data buffer
            FFmpeg52.avpicture_fill(dstFrame_ptr, dstBuffer_ptr, (int)dstPixelFormat, dstResolution.Width, dstResolution.Height);
            FFmpeg52.AVFrame dstFrame = (FFmpeg52.AVFrame)System.Runtime.InteropServices.Marshal.PtrToStructure(dstFrame_ptr, typeof(FFmpeg52.AVFrame));
            dstStride = dstFrame.linesize;

        }

        //=========================================

        public virtual void InitSwsScale(VideoResolution dstResolution)
        {
            // Keeps the current destination pixel format and the whole source side, so only the
            // output size changes, which turns the converter into a resizer.
            InitSwsScale(dstResolution, dstPixelFormat, srcResolution, srcPixelFormat);
        }

        public virtual void InitSwsScale(VideoResolution dstResolution, FFmpeg52.PixelFormat dstPixelFormat)
        {
            InitSwsScale(dstResolution, dstPixelFormat, srcResolution, srcPixelFormat);
        }

        /// <summary>
        /// Reinitializes the converter in place, keeping both frame objects. It returns early when
        /// all four parameters match the saved ones. A side's buffer is touched only when that
        /// side's size or format changes. Any failure is rethrown as SwsScaleInitException with
        /// these arguments.
        /// </summary>
        public virtual void InitSwsScale(VideoResolution dstResolution, FFmpeg52.PixelFormat dstPixelFormat, VideoResolution srcResolution, FFmpeg52.PixelFormat srcPixelFormat)
        {
            try
            {
                // Skip initialization if resolution and pixelformates are same
                if (this.dstResolution == dstResolution &&
                    this.dstPixelFormat == dstPixelFormat &&
                    this.srcResolution == srcResolution &&
                    this.srcPixelFormat == srcPixelFormat)
                    return;

                // After disposal this returns quietly and does nothing.
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return;

                    // SwsScale initialization
                    if ((srcPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE) ||
                        (dstPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE) ||
                        (srcResolution.Width <= 0) || (srcResolution.Height <= 0) ||
                        (dstResolution.Width <= 0) || (dstResolution.Height <= 0))
                        throw new SwsScaleInitException(srcPixelFormat.ToString(), srcResolution, dstPixelFormat.ToString(), dstResolution);

                    // set up destination picture frame
                    if ((this.dstResolution != dstResolution) || (this.dstPixelFormat != dstPixelFormat))
                    {
                        // set up destination buffer
                        int newDstBufferSize = FFmpeg52.avpicture_get_size((int)dstPixelFormat, dstResolution.Width, dstResolution.Height) * 2; // !!! *2 avoid 
                        // "AccessViolationException", 
                        // FFmpeg may write out of buffer size
                        if (newDstBufferSize > dstBufferSize)
                        {
                            // Buffers only grow. If the new doubled size fits the current
                            // allocation, the old, larger buffer is reused and only re-filled
                            // below. Example: going from YUV420P 640x480 (460800 * 2 = 921600
                            // bytes) down to 320x240 keeps the 921600-byte buffer.
                            if (dstBuffer_ptr != IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(dstBuffer_ptr);
                                dstBuffer_ptr = IntPtr.Zero;
                            }
                            dstBufferSize = newDstBufferSize;
                            dstBuffer_ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dstBufferSize);
                        }

                        // Associate frame with destination data buffer
                        FFmpeg52.avpicture_fill(dstFrame_ptr, dstBuffer_ptr, (int)dstPixelFormat, dstResolution.Width, dstResolution.Height);
                        // A new width or format changes the line sizes, so the strides must be
                        // read again, or sws_scale would walk the planes with the old pitch.
                        FFmpeg52.AVFrame dstFrame = (FFmpeg52.AVFrame)System.Runtime.InteropServices.Marshal.PtrToStructure(dstFrame_ptr, typeof(FFmpeg52.AVFrame));
                        dstStride = dstFrame.linesize;
                    }

                    // set up source picture frame
                    if ((this.srcResolution != srcResolution) || (this.srcPixelFormat != srcPixelFormat))
                    {
                        // set up source buffer
                        int newSrcBufferSize = FFmpeg52.avpicture_get_size((int)srcPixelFormat, srcResolution.Width, srcResolution.Height) * 2; // !!! *2 avoid 
                        // "AccessViolationException", 
                        // FFmpeg may write out of buffer size
                        if (newSrcBufferSize > srcBufferSize)
                        {
                            if (srcBuffer_ptr != IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(srcBuffer_ptr);
                                srcBuffer_ptr = IntPtr.Zero;
                            }
                            srcBufferSize = newSrcBufferSize;
                            srcBuffer_ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(srcBufferSize);
                        }

                        // Associate frame with source data buffer
                        FFmpeg52.avpicture_fill(srcFrame_ptr, srcBuffer_ptr, (int)srcPixelFormat, srcResolution.Width, srcResolution.Height);
                        // Same read-back as for the destination; srcStride is used by the
                        // ConvertFrame overloads that fill the frame with avpicture_fill.
                        FFmpeg52.AVFrame srcFrame = (FFmpeg52.AVFrame)System.Runtime.InteropServices.Marshal.PtrToStructure(srcFrame_ptr, typeof(FFmpeg52.AVFrame));
                        srcStride = srcFrame.linesize;
                    }

                    // save initialization parameters
                    this.dstResolution = (VideoResolution)dstResolution.Clone();
                    // The saved parameters are updated before the context is rebuilt, so the
                    // early-return comparison at the top matches on the next call with the same
                    // values.
                    this.dstPixelFormat = dstPixelFormat;
                    this.srcResolution = (VideoResolution)srcResolution.Clone();
                    this.srcPixelFormat = srcPixelFormat;

                    // release old scale context
                    if (scaleCtx_ptr != IntPtr.Zero)
                    {
                        // The old context is freed before the new one is created from the
                        // just-saved parameters, so only one context is live at a time.
                        FFmpeg52.sws_freeContext(scaleCtx_ptr);
                    }

                    // create new scale context
                    scaleCtx_ptr = FFmpeg52.sws_getContext(srcResolution.Width, srcResolution.Height, (int)srcPixelFormat,
                            dstResolution.Width, dstResolution.Height, (int)dstPixelFormat,
                            1,
                            IntPtr.Zero, // unused scaler params
                            IntPtr.Zero, // unused scaler params
                            IntPtr.Zero); // unused scaler params 
                }
            }

            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // catch and throw
                throw new SwsScaleInitException(srcPixelFormat.ToString(), srcResolution, dstPixelFormat.ToString(), dstResolution, e);
            }
        }

        /// <summary>
        /// With this attribute the catch below also receives AccessViolationException raised inside
        /// native FFmpeg code, which is then reported as FFmpegInternalException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual IntPtr ConvertFrame(IntPtr content_ptr, int content_length)
        {

            // Converts pixels the caller already holds in native memory, without copying them in.
            // A ThreadAbortException gives IntPtr.Zero, and the runtime raises it again when the
            // catch block ends.
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return IntPtr.Zero;

                    // A disposed or uninitialized converter, a null pointer or a zero length gives
                    // IntPtr.Zero rather than an exception.
                    if ((srcFrame_ptr == IntPtr.Zero) || (dstFrame_ptr == IntPtr.Zero) ||
                        (content_ptr == IntPtr.Zero) || (content_length == 0))
                        return IntPtr.Zero;

                    // Associate frame with source data buffer
                    if (FFmpeg52.avpicture_fill(srcFrame_ptr, content_ptr, (int)srcPixelFormat, srcResolution.Width, srcResolution.Height) >= 0)
                    {
                        // converting image pixel format
                        FFmpeg52.sws_scale(scaleCtx_ptr, srcFrame_ptr, srcStride, 0, srcResolution.Height, dstFrame_ptr, dstStride);
                        
                        // Returns the destination AVFrame pointer itself, not pixel data. The
                        // frame belongs to the converter: the next conversion overwrites it and
                        // Dispose frees it.
                        return dstFrame_ptr;
                    }
                    else
                        return IntPtr.Zero;
                }
            }

            catch (System.Threading.ThreadAbortException)
            {
                return IntPtr.Zero;
            }
            catch (Exception e)
            {
                // Any other failure, including a native access violation, is wrapped with both
                // pixel formats for context.
                Exception localException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                throw new ColorSpaceConvertingException(srcPixelFormat.ToCommonPixelFormat(), dstPixelFormat.ToCommonPixelFormat(), localException);
            }            
        }

        /// <summary>
        /// Managed-array path: it copies length bytes from offset into the native source buffer,
        /// converts, and returns a new array with the whole destination picture. It returns null
        /// when disposed, uninitialized or when length is zero.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual byte[] ConvertFrame(byte[] srcFrame, int offset, int length)
        {
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return null;

                    if ((srcFrame_ptr == IntPtr.Zero) || (dstFrame_ptr == IntPtr.Zero) ||
                        length == 0)
                        return null;

                    // The limit is the doubled allocation, not the exact picture size, so data
                    // somewhat larger than one frame is still accepted.
                    if (length > srcBufferSize)
                        throw new DataSizeExceedsBufferSizeException(length, srcBufferSize);

                    // copy data to the source buffer
                    System.Runtime.InteropServices.Marshal.Copy(srcFrame, offset, srcBuffer_ptr, length);
                    // Points the source frame back at the internal buffer. The IntPtr overloads
                    // may have left it pointing at caller memory.
                    FFmpeg52.avpicture_fill(srcFrame_ptr, srcBuffer_ptr, (int)srcPixelFormat, srcResolution.Width, srcResolution.Height);

                    // converting image pixel format
                    FFmpeg52.sws_scale(scaleCtx_ptr, srcFrame_ptr, srcStride, 0, srcResolution.Height, dstFrame_ptr, dstStride);

                    // data is the first field of AVFrame, so reading a pointer at offset 0 gives
                    // data[0], the start of the destination pixels.
                    IntPtr dstFramePixels_ptr = System.Runtime.InteropServices.Marshal.ReadIntPtr(dstFrame_ptr);
                    // Exact picture size without the doubling. avpicture_fill lays all planes one
                    // after another from data[0], so one copy of this length takes every plane.
                    // Example: YUV420P 320x240 is 76800 + 2 * 19200 = 115200 bytes.
                    int dstFrameSize = FFmpeg52.avpicture_get_size((int)dstPixelFormat, dstResolution.Width, dstResolution.Height);
                    byte[] dstFrameData = new byte[dstFrameSize];
                    System.Runtime.InteropServices.Marshal.Copy(dstFramePixels_ptr, dstFrameData, 0, dstFrameSize);
                    
                    return dstFrameData;
                }
            }

            catch (System.Threading.ThreadAbortException)
            {
                return null;
            }
            catch (Exception e)
            {
                Exception localException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                throw new ColorSpaceConvertingException(srcPixelFormat.ToCommonPixelFormat(), dstPixelFormat.ToCommonPixelFormat(), localException);
            }
        }

        /// <summary>
        /// Plane-by-plane input: each pointer and its line size go into the native source frame, so
        /// planes need not be contiguous or use the default pitch.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual IntPtr ConvertFrame(IntPtr[] content_ptr, int[] lineSize)
        {
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return IntPtr.Zero;

                    if ((srcFrame_ptr == IntPtr.Zero) || (dstFrame_ptr == IntPtr.Zero))
                        return IntPtr.Zero;

                    // Associate frame with source data planes
                    FFmpeg52.AVFrame srcFrame = (FFmpeg52.AVFrame)Marshal.PtrToStructure(srcFrame_ptr, typeof(FFmpeg52.AVFrame));
                    // lineSize must have at least as many entries as content_ptr. Planes beyond
                    // content_ptr.Length keep what the frame held before.
                    for (int i = 0; i < content_ptr.Length; i++)
                    {
                        srcFrame.linesize[i] = lineSize[i];
                        srcFrame.data[i] = content_ptr[i];
                    }
                    // The modified managed copy must be written back, because sws_scale reads the
                    // native frame rather than this struct.
                    Marshal.StructureToPtr(srcFrame, srcFrame_ptr, true);
                    
                    // converting image pixel format
                    FFmpeg52.sws_scale(scaleCtx_ptr, srcFrame_ptr, srcFrame.linesize, 0, srcResolution.Height, dstFrame_ptr, dstStride);

                    // Unlike the first overload, this returns data[0] of the destination frame, a
                    // pixel pointer owned by the converter and valid until the next conversion or
                    // Dispose.
                    return Marshal.ReadIntPtr(dstFrame_ptr);
                }
            }

            catch (System.Threading.ThreadAbortException)
            {
                return IntPtr.Zero;
            }
            catch (Exception e)
            {
                Exception localException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                throw new ColorSpaceConvertingException(srcPixelFormat.ToCommonPixelFormat(), dstPixelFormat.ToCommonPixelFormat(), localException);
            }
        }

        /// <summary>
        /// Releases the native resources in this order: both frames, both buffers, then the
        /// context. Repeated calls return at the first check.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void Dispose()
        {
            // Quick return without taking the lock when already disposed.
            if((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                // The flag is set before anything is freed, so calls that test it afterwards
                // return early instead of touching freed memory.
                isDisposed = true;

                // Each release has its own try. A failure is published through ExceptionManager
                // instead of thrown, so the remaining resources are still freed.
                if (srcFrame_ptr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg52.av_free(srcFrame_ptr);
                    }
                    catch (Exception ex)
                    {
                        Exception localException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new ColorSpaceConverterDisposeException(localException));
                    }
                    finally
                    {
                        // Zeroed in finally even when the free failed, so a second pass never
                        // frees the same pointer twice.
                        srcFrame_ptr = IntPtr.Zero;
                    }
                }

                if (dstFrame_ptr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg52.av_free(dstFrame_ptr);
                    }
                    catch (Exception ex)
                    {
                        Exception localException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new ColorSpaceConverterDisposeException(localException));
                    }
                    finally
                    {
                        dstFrame_ptr = IntPtr.Zero;
                    }
                }

                if (dstBuffer_ptr != IntPtr.Zero)
                {
                    try
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(dstBuffer_ptr);
                    }
                    catch (Exception ex)
                    {
                        Exception localException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new ColorSpaceConverterDisposeException(localException));
                    }
                    finally
                    {
                        dstBuffer_ptr = IntPtr.Zero;
                    }
                }

                if (srcBuffer_ptr != IntPtr.Zero)
                {
                    try
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(srcBuffer_ptr);
                    }
                    catch (Exception ex)
                    {
                        Exception localException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new ColorSpaceConverterDisposeException(localException));
                    }
                    finally
                    {
                        srcBuffer_ptr = IntPtr.Zero;
                    }
                }

                // The scaling context is released last, after the frames and buffers it was used
                // with.
                if (scaleCtx_ptr != IntPtr.Zero)
                {
                    try
                    {
                        FFmpeg52.sws_freeContext(scaleCtx_ptr);
                    }
                    catch (Exception ex)
                    {
                        Exception localException = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                        ExceptionManager.Publish(new ColorSpaceConverterDisposeException(localException));
                    }
                    finally
                    {
                        scaleCtx_ptr = IntPtr.Zero;
                    }
                }
            }
        }
    }
}
