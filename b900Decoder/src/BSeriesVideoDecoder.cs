/*
 * Decodes camera video frames through a native Decoder into YUV420P planes, then optionally
 * converts them with a ColorSpaceConverter to another pixel format and size, and can wrap the
 * result in a Bitmap. Construction records the resolution and writes an HHAV_INFO structure into
 * unmanaged memory that every native decode call shares. The native decoder is created lazily and
 * takes one of two paths: either it outputs RGB that is converted back to YUV420P, or it outputs
 * YUV420P directly, chosen by IntermediateConversionViaRgbRequires. A frame long enough to carry
 * an extension header updates the encode type and the stream format. If that update flips the RGB
 * decision, Reset drops the decoder so the next access rebuilds it. Repeated exceptions of one
 * type are rethrown at most once a minute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Peldatro.FFmpegWrapper;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.CamSettings;
using VideoSource;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using log4net;

namespace b900Decoder
{
    public class BSeriesVideoDecoder : BaseVideoDecoder
    {
        #region public

        /// <summary>
        /// With this constructor outBitmapPixelFormat keeps its default of Format24bppRgb, and
        /// DecodeFrame uses that value for the Bitmap stride.
        /// </summary>
        public  BSeriesVideoDecoder(int encodeType, VideoResolution resolution, FFmpeg52.PixelFormat dstPixelFormat)
        {
            InitDecoder(encodeType, resolution, dstPixelFormat);
        }

        public BSeriesVideoDecoder(int encodeType, VideoResolution resolution, PixelFormat outBitmapPixelFormat)
        {
            this.outBitmapPixelFormat = outBitmapPixelFormat;
            // Format32bppRgb maps to RGB32, and every other bitmap format maps to BGR24.
            this.InitDecoder(encodeType, resolution, outBitmapPixelFormat == PixelFormat.Format32bppRgb ? FFmpeg52.PixelFormat.PIX_FMT_RGB32 : FFmpeg52.PixelFormat.PIX_FMT_BGR24);
        }

        #endregion

        #region private

        private void InitDecoder(int encodeType, VideoResolution resolution, FFmpeg52.PixelFormat dstPixelFormat)
        {
            if (dstPixelFormat == FFmpeg52.PixelFormat.PIX_FMT_NONE)
            {
                throw new UnrecognizedPixelFormatException(dstPixelFormat.ToString());
            }

            this.resolution = resolution;
            this.DstWidth = resolution.Width;
            this.DstHeight = resolution.Height;
            // Enum.Parse accepts the decimal string of the number, so an encode type with no named
            // member still becomes that numeric enum value.
            this.encodeVideoType = (ENCODE_VIDEO_TYPE)(Enum.Parse(typeof(ENCODE_VIDEO_TYPE), encodeType.ToString()));
            this.dstPixelFormat = dstPixelFormat;

            HHAV_INFO avInfo = new HHAV_INFO();
            avInfo.nVideoEncodeType = (uint)encodeType;
            avInfo.nVideoWidth = (uint)resolution.Width;
            avInfo.nVideoHeight = (uint)resolution.Height;

            int avInfoSize = Marshal.SizeOf(avInfo);
            avInfo_ptr = Marshal.AllocHGlobal(avInfoSize);
            Marshal.StructureToPtr(avInfo, avInfo_ptr, true);
            
            // Four plane slots as the converter expects them; only the first three are filled
            // after each decode.
            this.capturedFrame = new IntPtr[] { IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero };
            // YUV420P linesizes: 704 wide gives 704, 352 and 352, and an odd width loses its
            // remainder in the chroma planes.
            this.capturedFrameLinesize = new int[] {resolution.Width, resolution.Width/2, resolution.Width/2, 0};

            // With a YUV420P destination no converter is made, the captured planes are returned as
            // they are, and Dst_Stride falls back to the luma linesize.
            if (dstPixelFormat != FFmpeg52.PixelFormat.PIX_FMT_YUV420P)
            {
                this.colorSpaceConvertor = new ColorSpaceConverter(this.resolution, FFmpeg52.PixelFormat.PIX_FMT_YUV420P, dstPixelFormat);
            }
        }



        /// <summary>
        /// Resizes output while keeping the current destination pixel format.
        /// </summary>
        public override void InitSwsScale(int width, int height)
        {
           InitSwsScale(width, height, this.dstPixelFormat);
        }

        public void InitSwsScale(int width, int height, FFmpeg52.PixelFormat dstPixFormat)
        {
            // Does nothing when the size and format already match; DstWidth and DstHeight start at
            // the source resolution, so a call with that size and format changes nothing.
            if (width != this.DstWidth || height != this.DstHeight || dstPixFormat != this.dstPixelFormat)
            {
                this.DstWidth = width;
                this.DstHeight = height;
                this.dstPixelFormat = dstPixFormat;

                if (this.colorSpaceConvertor != null)
                {
                    this.colorSpaceConvertor.InitSwsScale(new VideoResolution(DstWidth, DstHeight), dstPixelFormat);
                }
                else
                {
                    // A decoder built for YUV420P output has no converter yet, so one is created
                    // from YUV420P to the requested format before it is scaled.
                    this.colorSpaceConvertor = new ColorSpaceConverter(this.resolution, FFmpeg52.PixelFormat.PIX_FMT_YUV420P, dstPixFormat);
                    this.colorSpaceConvertor.InitSwsScale(new VideoResolution(DstWidth, DstHeight), dstPixelFormat);
                }
            }
        }

        /// <summary>
        /// Clears the header flag and disposes the native decoder, so the next frame's header is
        /// read again and the nativeDecoder property builds a fresh decoder for the current format.
        /// </summary>
        public override void Reset()
        {
            if (this.IsDisposed)
            {
                return;
            }

            lock (this.DisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                this.isExtensionCompleted = false;

                if (this._nativeDecoder != null)
                {
                    try
                    {
                        this._nativeDecoder.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this._nativeDecoder = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the native decoder on first use after construction or Reset. On the RGB path it
        /// asks for NORMAL_CMP_VBR output and pairs it with an RGB24-to-YUV420P converter. That
        /// converter survives Reset and is made only once, but the RGB plane arrays are rebuilt
        /// each time. Otherwise it asks for H264_CMP output.
        /// </summary>
        private Decoder nativeDecoder
        {
            get
            {
                if (this._nativeDecoder == null)
                {
                    if (IntermediateConversionViaRgbRequires() == true)
                    {
                        this._nativeDecoder = new Decoder(this.resolution.Width, this.resolution.Height, (int)ENCODE_VIDEO_TYPE.NORMAL_CMP_VBR);

                        if (this.rgbToYuvConvertor == null)
                        {
                            this.rgbToYuvConvertor = new ColorSpaceConverter(this.resolution, FFmpeg52.PixelFormat.PIX_FMT_RGB24, FFmpeg52.PixelFormat.PIX_FMT_YUV420P);
                        }
                        
                        this.rgbFrameData = new IntPtr[] { IntPtr.Zero/*rgb*/, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero };
                        this.rgbFrameLinesize = new int[] { rgbToYuvConvertor.Src_Stride, 0, 0, 0 };
                    }
                    else
                    {
                        this._nativeDecoder = new Decoder(this.resolution.Width, this.resolution.Height, (int)ENCODE_VIDEO_TYPE.H264_CMP);
                    }
                }

                return this._nativeDecoder;
            }
        }

        public override int SrcWidth
        {
            get
            {
                return this.resolution.Width;
            }
        }

        public override int SrcHeight
        {
            get
            {
                return this.resolution.Height;
            }
        }

        public override int Dst_Stride
        {
            get
            {
                if (this.colorSpaceConvertor == null)
                {
                    return this.capturedFrameLinesize[0];
                }
                else
                {
                    return this.colorSpaceConvertor.Dst_Stride;
                }
            }
        }

        public override VideoResolution OverlayResolution
        {
            get { return this.resolution; }
        }

        /// <summary>
        /// Reported as YUV420P because both decode paths leave YUV420P data in capturedFrame before
        /// any destination conversion.
        /// </summary>
        public override CommonPixelFormat CapturedPixelFormat
        {
            get { return FFmpeg52.PixelFormat.PIX_FMT_YUV420P.ToCommonPixelFormat(); }
        }


        
        #endregion

        #region fields


		private VideoResolution resolution;
        private ENCODE_VIDEO_TYPE encodeVideoType;
        private Decoder _nativeDecoder;
        private ColorSpaceConverter colorSpaceConvertor;
        private ColorSpaceConverter rgbToYuvConvertor;
        /// <summary>
        /// Set once an extension header has been handled so later frames skip the check; Reset
        /// clears it.
        /// </summary>
        private bool isExtensionCompleted = false;
        private StreamFormat nativeVideoFormat;
        private IntPtr[] rgbFrameData;
        private int[] rgbFrameLinesize;
        private IntPtr avInfo_ptr = IntPtr.Zero; 

        private FFmpeg52.PixelFormat dstPixelFormat = FFmpeg52.PixelFormat.PIX_FMT_NONE;
        private PixelFormat outBitmapPixelFormat = PixelFormat.Format24bppRgb;
        #endregion

        /// <summary>
        /// Together with lastExceptionTime, limits how often decode exceptions are rethrown.
        /// </summary>
        private Exception lastException = null;
        private DateTime lastExceptionTime = DateTime.MinValue;

		/// <summary>
		/// Resets the decoder and applies the first frame's extension header before anything is
		/// decoded, so the decoder that nativeDecoder then builds already matches the stream
		/// format. Every frame except the last is decoded only to advance the decoder state, and
		/// its output is discarded. The last frame goes through the single-frame overload, and that
		/// overload's result is returned.
		/// </summary>
		public override IntPtr DecodeFrameToPtr(List<FrameData> frames, out int decodedFrameSize)
		{
            decodedFrameSize = 0;
            if (frames.Count == 0)
            {
                return IntPtr.Zero;
            }
            if (this.IsDisposed)
            {
                return IntPtr.Zero;
            }

            lock (this.DisposeLockObject)
            {
			    if (this.IsDisposed)
                {
                    return IntPtr.Zero;
                }
			
				this.Reset();

				if (HasExtensionHeader(frames[0].content_length))
				{
					ExtensionExecute(frames[0].content_ptr);
				}

				for (int i = 0; i < frames.Count; i++)
				{
					if (i < frames.Count - 1)
					{
                        try
                        {
                            if (this.nativeDecoder != null)
                            {
                                this.nativeDecoder.DecodeOneVideoFrame(frames[i].content_ptr, frames[i].content_length, avInfo_ptr);
                            }
                        }
                        catch (Exception e)
                        {
                            // Rethrows when there is no earlier exception, the type differs, or
                            // more than a minute has passed since the last rethrow; otherwise the
                            // exception is swallowed and the loop goes on. For example, an error
                            // at 0 s is thrown, the same type at 30 s is swallowed, and at 70 s it
                            // is thrown again.
                            if (this.lastException == null || this.lastException.GetType() != e.GetType() || (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                            {
                                this.lastExceptionTime = DateTime.Now;
                                this.lastException = e;
                                throw e;
                            }
                        }
                    }
                    else
                    {
						//последний кадр
						return DecodeFrameToPtr(frames[i].content_ptr, frames[i].content_length, false, out decodedFrameSize);
					}
				}

			}

			return IntPtr.Zero;
		}

        public override IntPtr DecodeFrameToPtr(IntPtr ptrEncodeFrame, int encodeFrameSize, bool isKey, out int decodedFrameSize)
        {
            IntPtr decodedFramePtr = IntPtr.Zero;
            decodedFrameSize = 0;
            
            if (this.IsDisposed)
            {
                return IntPtr.Zero;
            }

            lock (this.DisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return IntPtr.Zero;
                }

                try
                {
                    // Only the first header-sized frame after a Reset is inspected. If the header
                    // changes whether the RGB path is needed, Reset discards the decoder built for
                    // the old path. The flag is then set again so the same header is not
                    // reprocessed.
                    if (!this.isExtensionCompleted && HasExtensionHeader(encodeFrameSize))
                    {
                        bool viaRgb = IntermediateConversionViaRgbRequires();
                        ExtensionExecute(ptrEncodeFrame);
                        if (viaRgb != IntermediateConversionViaRgbRequires())
                        {
                            this.Reset();
                            this.isExtensionCompleted = true;
                        }
                    }

                    if (this.nativeDecoder != null)
                    {
                        decodedFramePtr = nativeDecoder.DecodeOneVideoFrame(ptrEncodeFrame, encodeFrameSize, avInfo_ptr);
                        
                        if (decodedFramePtr != IntPtr.Zero)
                        {
                            // On the RGB path the native output is treated as one packed RGB24
                            // plane and converted back to YUV420P. The chroma planes sit at
                            // Width*Height and Width*Height*5/4: for 704x576 that is Y at 0, U at
                            // 405504 and V at 506880.
                            if (IntermediateConversionViaRgbRequires())
                            {
                                this.rgbFrameData[0] = decodedFramePtr;
                                this.capturedFrame[0] = this.rgbToYuvConvertor.ConvertFrame(this.rgbFrameData, this.rgbFrameLinesize);
                                this.capturedFrame[1] = new IntPtr(this.capturedFrame[0].ToInt64() + this.resolution.Width * this.resolution.Height);
                                this.capturedFrame[2] = new IntPtr(this.capturedFrame[0].ToInt64() + this.resolution.Width * this.resolution.Height * 5 / 4);
                                decodedFramePtr = this.capturedFrame[0];
                            }
                            else
                            {
                                this.capturedFrame[0] = decodedFramePtr;
                                this.capturedFrame[1] = new IntPtr(this.capturedFrame[0].ToInt64() + this.resolution.Width * this.resolution.Height);
                                this.capturedFrame[2] = new IntPtr(this.capturedFrame[0].ToInt64() + this.resolution.Width * this.resolution.Height * 5 / 4);
                            }

                            // Linesizes are Width, Width/2 and Width/2; the chroma planes have
                            // Height/2 rows, giving 1.5*Width*Height. For 704x576 that is 608256
                            // bytes, which is the size reported when no colour conversion follows.
                            decodedFrameSize = (capturedFrameLinesize[0] * this.resolution.Height) + ((capturedFrameLinesize[1] + capturedFrameLinesize[2]) * (this.resolution.Height / 2));

                            // When a converter exists, its output buffer and resized frame size
                            // replace the YUV420P result.
                            if (this.colorSpaceConvertor != null)
                            {
                                decodedFramePtr = this.colorSpaceConvertor.ConvertFrame(capturedFrame, capturedFrameLinesize);
                                decodedFrameSize = this.colorSpaceConvertor.ResizedFrameSize;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Outputs are zeroed first, so an exception swallowed by the throttle below
                    // returns a zero pointer and size.
                    decodedFramePtr = IntPtr.Zero;
                    decodedFrameSize = 0;
                    if (this.lastException == null || this.lastException.GetType() != e.GetType() || (DateTime.Now - this.lastExceptionTime).TotalMinutes > 1)
                    {
                        this.lastExceptionTime = DateTime.Now;
                        this.lastException = e;
                        throw e;
                    }
                }
            }

            return decodedFramePtr;
        }

        /// <summary>
        /// Returns null when the decoder is disposed or the frame yields no data, including errors
        /// suppressed by the throttle. ThreadAbortException and VideoFrameDecodingException pass
        /// through unchanged; any other exception is wrapped with the encoded length.
        /// </summary>
        public override Bitmap DecodeFrame(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey)
        {
            if (this.IsDisposed)
            {
                return null;
            }

            lock (this.DisposeLockObject)
            {
                if (!this.IsDisposed)
                {
                    try
                    {
                        int decodedFrameSize = 0;
                        IntPtr decodedFramePtr = this.DecodeFrameToPtr(encodedFramePtr, encodedFrameLength, isKey, out decodedFrameSize);

                        if (decodedFramePtr != IntPtr.Zero)
                        {
                            // The Bitmap uses the decoded buffer without copying it, with a stride
                            // of DstWidth times the bytes per pixel, for example 704 * 24 / 8 =
                            // 2112.
                            return new Bitmap(this.DstWidth, this.DstHeight, this.DstWidth * Image.GetPixelFormatSize(this.outBitmapPixelFormat) / 8, this.outBitmapPixelFormat, decodedFramePtr);
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        throw;
                    }
                    catch (VideoFrameDecodingException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new VideoFrameDecodingException(encodedFrameLength, ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The RGB path is needed for SF_YUV streams or when the height is not a multiple of 16:
        /// 576 stays 576 and gives false, while 570 rounds down to 560 and gives true.
        /// </summary>
        private bool IntermediateConversionViaRgbRequires()
        {
            return this.nativeVideoFormat == StreamFormat.SF_YUV || (resolution.Height / 16 * 16) != resolution.Height;
        }

        /// <summary>
        /// Only the length is tested: a frame counts as having an extension header when it can hold
        /// an HV_FRAME_HEAD followed by an _EXT_FRAME_VIDEO_HEAD.
        /// </summary>
        private static bool HasExtensionHeader(int frameLength)
        {
            return frameLength >= Marshal.SizeOf(typeof(HV_FRAME_HEAD)) + Marshal.SizeOf(typeof(_EXT_FRAME_VIDEO_HEAD));
        }

        private void ExtensionExecute(IntPtr ptrEncodeFrame)
        {
            _EXT_FRAME_VIDEO_HEAD frameExtVHead;
            // The extension header is read immediately after the HV_FRAME_HEAD.
            frameExtVHead = (_EXT_FRAME_VIDEO_HEAD)Marshal.PtrToStructure(new IntPtr(ptrEncodeFrame.ToInt64() + Marshal.SizeOf(typeof(HV_FRAME_HEAD))), typeof(_EXT_FRAME_VIDEO_HEAD));

            // Only a header that passes CheckExtFlag changes the encode type and the stream
            // format.
            if (frameExtVHead.CheckExtFlag())
            {
                HHAV_INFO avInfo = (HHAV_INFO)Marshal.PtrToStructure(avInfo_ptr, typeof(HHAV_INFO));

                avInfo.nVideoEncodeType = frameExtVHead.szFrameInfo.nVideoEncodeType;
                Marshal.StructureToPtr(avInfo, avInfo_ptr, true);
                
                // JPEG maps to MJPEG, both NORMAL_CMP types map to SF_YUV, and any unlisted type
                // falls back to MPEG4.
                switch ((uint)frameExtVHead.szFrameInfo.nVideoEncodeType)
                {
                    case (uint)ENCODE_VIDEO_TYPE.MJPEG_CMP:
                        this.nativeVideoFormat = StreamFormat.MJPEG;
                        break;
                    case (uint)ENCODE_VIDEO_TYPE.H264_CMP:
                        this.nativeVideoFormat = StreamFormat.H264;                        
                        break;
                    case (uint)ENCODE_VIDEO_TYPE.JPEG_CMP:

                        this.nativeVideoFormat = StreamFormat.MJPEG;
                        break;

                    case (uint)ENCODE_VIDEO_TYPE.NORMAL_CMP_CBR:
                    case (uint)ENCODE_VIDEO_TYPE.NORMAL_CMP_VBR:
                        this.nativeVideoFormat = StreamFormat.SF_YUV;
                        break;
                    case (uint)ENCODE_VIDEO_TYPE.MPEG4_CMP:
                        this.nativeVideoFormat = StreamFormat.MPEG4;
                        break;
                    default:
                        this.nativeVideoFormat = StreamFormat.MPEG4;
                        break;
                }
            }

            // Set even when the flag check fails, so frames without a valid header stop being
            // inspected until the next Reset.
            this.isExtensionCompleted = true;
        }

        /// <summary>
        /// The decoder, both converters and the HHAV_INFO memory are each released in their own
        /// guarded block, so one failure does not skip the rest. Nulling the fields makes a
        /// repeated Dispose do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (this._nativeDecoder != null)
            {
                try
                {
                    this._nativeDecoder.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this._nativeDecoder = null;
                }
            }

            if (this.colorSpaceConvertor != null)
            {
                try
                {
                    this.colorSpaceConvertor.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.colorSpaceConvertor = null;
                }
            }

            if (this.rgbToYuvConvertor != null)
            {
                try
                {
                    this.rgbToYuvConvertor.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.rgbToYuvConvertor = null;
                }
            }

            if (avInfo_ptr != IntPtr.Zero)
            {
                try
                {
                    Marshal.FreeHGlobal(avInfo_ptr);
                }
                catch
                {
                }
                finally
                {
                    avInfo_ptr = IntPtr.Zero;
                }
            }
        }
    }
}
