/*
 * Decodes H.265 frames and converts them to a chosen pixel format and size by pairing a
 * single-codec decoder with a color space converter. The constructor picks the codec and builds
 * the converter for the full source size. InitSwsScale sets the crop area, output size and format.
 * DecodeFrameToPtr decodes a frame, moves the plane pointers to the crop origin and returns the
 * converter's output. InitSwsScale, DecodeFrameToPtr, Reset and Dispose each lock
 * DisposeLockObject, so they never overlap, and the first three do nothing once the object is
 * disposed.
 */
using System;
using System.Threading;
using System.Drawing;

using Peldatro.FFmpegWrapper;

namespace b900Decoder
{
    public class VideoDecoder : BaseVideoDecoder
    {
        private VideoCodecs.SingleCodecVideoDecoder decoder;
        /// <summary>
        /// Converter owned by this instance. It is created in the constructor and disposed with the
        /// instance.
        /// </summary>
        private ColorSpaceConverter сolorSpaceConverter;
        private CommonPixelFormat dstPixelFormat;

        /// <summary>
        /// The last exception thrown out of DecodeFrameToPtr, before wrapping, and the time it was
        /// thrown. They limit repeats of one type to one per minute.
        /// </summary>
        private Exception lastException = null;
        private DateTime lastExceptionTime = DateTime.MinValue;

        public override CommonPixelFormat CapturedPixelFormat
        {
            get
            {
                return decoder.PixelFormat;
            }
        }

        public override CommonPixelFormat DstPixelFormat
        {
            get
            {
                return dstPixelFormat;
            }
        }

        public override int Dst_Stride
        {
            get
            {
                return сolorSpaceConverter.Dst_Stride;
            }
        }

        /// <summary>
        /// Recomputed from the decoder's current Sar on every read, before the base field is
        /// returned.
        /// </summary>
        public override Peldatro.AudioVideoFormats.VideoResolution OverlayResolution
        {
            get
            {
                CalculateOverlayResolution(decoder.Sar);
                return overlayResolution;
            }
        }

        public VideoDecoder(
            Peldatro.AudioVideoFormats.StreamFormat videoFormat,
            int width,
            int height,
            CommonPixelFormat dstPixelFormat)
        {
            this.dstPixelFormat = (CommonPixelFormat)(-1);      // Defining as invalid.

            // On any failure, including an unsupported format, whatever was already built is
            // disposed and the original exception is rethrown unchanged.
            try
            {
                if (width <= 0)
                    throw new Peldatro.ArgumentInvalidException(
                        ExtensionMethods.NameOf(() => width));

                if (height <= 0)
                    throw new Peldatro.ArgumentInvalidException(
                        ExtensionMethods.NameOf(() => height));

                if (dstPixelFormat == (CommonPixelFormat)(-1))
                    throw new Peldatro.ArgumentInvalidException(
                        ExtensionMethods.NameOf(() => dstPixelFormat));

                SrcWidth = width;
                SrcHeight = height;
                DisplayedAreaSize = new Size(width, height);
                this.dstPixelFormat = dstPixelFormat;
                // Three plane pointers and strides reused for every frame and filled from the
                // decoder's three planes.
                capturedFrame = new IntPtr[3];
                capturedFrameLinesize = new int[3];
                
                // Only H.265 is handled. Any other format throws MediaFormatNotSupportedException
                // carrying the format name.
                switch (videoFormat)
                {
                    case Peldatro.AudioVideoFormats.StreamFormat.H265:
                        decoder = new VideoCodecs.H265Decoder(width, height);
                        break;
                    default:
                        throw new MediaFormatNotSupportedException(videoFormat.ToString());
                }

                // The converter is built for the full width x height, with the decoder's pixel
                // format as source and dstPixelFormat as target.
                сolorSpaceConverter = new ColorSpaceConverter(
                            new Peldatro.AudioVideoFormats.VideoResolution(width, height),
                            CapturedPixelFormat.ToFFmpeg52PixelFormat(),
                            dstPixelFormat.ToFFmpeg52PixelFormat());
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Keeps the current crop area and target format and changes only the output size.
        /// </summary>
        public override void InitSwsScale(int dstWidth, int dstHeight)
        {
            InitSwsScale(
                DisplayedAreaLocation,
                DisplayedAreaSize,
                dstWidth, dstHeight, dstPixelFormat);
        }

        /// <summary>
        /// Stores the crop area and output size and reconfigures the converter. The converter's
        /// source becomes the crop size rather than the full frame, which is why DecodeFrameToPtr
        /// moves the plane pointers to the crop origin.
        /// </summary>
        public override void InitSwsScale(
            Point displayedAreaLocation,
            Size displayedAreaSize,
            int dstWidth, int dstHeight,
            CommonPixelFormat dstPixFormat)
        {
            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return;

                DisplayedAreaLocation = displayedAreaLocation;
                DisplayedAreaSize = displayedAreaSize;

                DstWidth = dstWidth;
                DstHeight = dstHeight;
                this.dstPixelFormat = dstPixFormat;

                сolorSpaceConverter.InitSwsScale(
                            new Peldatro.AudioVideoFormats.VideoResolution(dstWidth, dstHeight),
                            dstPixFormat.ToFFmpeg52PixelFormat(),
                            new Peldatro.AudioVideoFormats.VideoResolution(displayedAreaSize.Width, displayedAreaSize.Height),
                            CapturedPixelFormat.ToFFmpeg52PixelFormat());
            }
        }

        /// <summary>
        /// Returns the converter's output and its byte length. It returns IntPtr.Zero with length 0
        /// when the object is disposed, when Decode returns false, when conversion fails, or when a
        /// repeated exception is swallowed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override IntPtr DecodeFrameToPtr(
            IntPtr encodedFramePtr,
            int encodedFrameLength,
            bool isKey,
            out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return IntPtr.Zero;
                try
                {
                    if (decoder.Decode(encodedFramePtr, encodedFrameLength) == false)
                        return IntPtr.Zero;
                    capturedFrameLinesize[0] = decoder.Stride[0];
                    capturedFrameLinesize[1] = decoder.Stride[1];
                    capturedFrameLinesize[2] = decoder.Stride[2];
                    // Moves each plane to the crop origin: the first plane by Y rows plus X, the
                    // other two by half of each. With location (64, 32) and strides 1920 and 960,
                    // plane 0 moves 32 * 1920 + 64 = 61504 and planes 1 and 2 move 16 * 960 + 32 =
                    // 15392. Odd coordinates round down on the halved planes.
                    capturedFrame[0] = decoder.DecodedData[0] +
                        DisplayedAreaLocation.Y * capturedFrameLinesize[0] + DisplayedAreaLocation.X;
                    capturedFrame[1] = decoder.DecodedData[1] +
                        DisplayedAreaLocation.Y / 2 * capturedFrameLinesize[1] + DisplayedAreaLocation.X / 2;
                    capturedFrame[2] = decoder.DecodedData[2] +
                        DisplayedAreaLocation.Y / 2 * capturedFrameLinesize[2] + DisplayedAreaLocation.X / 2;
                    IntPtr resizedFrame = сolorSpaceConverter.ConvertFrame(capturedFrame, capturedFrameLinesize);
                    if (resizedFrame == IntPtr.Zero)
                        return IntPtr.Zero;
                    decodedFrameLength = сolorSpaceConverter.ResizedFrameSize;
                    return resizedFrame;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // ничего не делаем
                }
                catch (Exception ex)
                {
                    // The first exception is rethrown, as is one of a new type or one more than a
                    // minute after the last recorded throw. It is wrapped in
                    // VideoFrameDecodingException unless it already is one. Any other exception is
                    // swallowed and IntPtr.Zero is returned.
                    if (!(lastException != null && lastException.GetType() == ex.GetType()
                    && (DateTime.Now - lastExceptionTime).TotalMinutes <= 1))
                    {
                        lastException = ex;
                        lastExceptionTime = DateTime.Now;

                        if (!(ex is VideoFrameDecodingException))
                            ex = new VideoFrameDecodingException(encodedFrameLength, ex);

                        throw ex;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Resets the codec state and then the base state under the lock, and does nothing after
        /// disposal.
        /// </summary>
        public override void Reset()
        {
            lock (DisposeLockObject)
            {
                if (IsDisposed)
                    return;

                decoder.Reset();
                base.Reset();
            }
        }

        /// <summary>
        /// Runs the base disposal first, then disposes the codec and the converter. Their
        /// exceptions are swallowed and the fields are nulled in finally, so a repeat call skips
        /// them. The null checks also cover a constructor that failed before both objects were
        /// built.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (DisposeLockObject)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    if (decoder != null)
                        try
                        {
                            decoder.Dispose();
                        }
                        catch { }
                        finally
                        {
                            decoder = null;
                        }
                    if (сolorSpaceConverter != null)
                        try
                        {
                            сolorSpaceConverter.Dispose();
                        }
                        catch { }
                        finally
                        {
                            сolorSpaceConverter = null;
                        }
                }
            }
        }
    }
}
