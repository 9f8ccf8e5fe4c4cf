/*
 * Adapts a single-codec decoder, here only H.265, to the BaseVideoDecoder contract. Each frame is
 * decoded and cropped to the displayed area by offsetting the plane pointers. The Intel IPP
 * converter then resizes it and converts its pixel format, and the decoder returns a pointer to
 * the first plane of the result. The constructor creates the decoder and a converter set to the
 * full frame size, and InitSwsScale re-initialises the converter for a new area, size or format.
 * Decoding, re-initialisation and reset run under InternalDisposeLockObject and do nothing after
 * disposal.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Peldatro.AudioVideoFormats;
using Peldatro.IntelIPP;
using log4net;

namespace Peldatro.FFmpegWrapper
{
	public class HiVideoDecoder : BaseVideoDecoder
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		// debug
		private static Int64 debugLogConverterInitNum = 0;
		/// <summary>
		/// These static counters are shared by every instance and change only while debug logging
		/// is enabled.
		/// </summary>
		private static Int64 debugLogConverterCreatedNum = 0;
		private static Int64 debugLogConverterDisposedNum = 0;

		private SingleCodecVideoDecoder decoder;

		private IntelIPPImageResizerAndConverter imageResizerAndConverter;
		private PlanarImage dstImage;
		private CommonPixelFormat dstPixelFormat;

		private Exception lastException;
		private DateTime lastExceptionTime;

		/// <summary>
		/// Comes from the wrapped decoder, so it is YV12_YU12 for H.265.
		/// </summary>
		public override CommonPixelFormat CapturedPixelFormat { get { return decoder.PixelFormat; } }

		public override CommonPixelFormat DstPixelFormat { get { return dstPixelFormat; } }

		/// <summary>
		/// Reports 0 while dstImage has no stride array.
		/// </summary>
		public override Int32 Dst_Stride { get { return dstImage.Stride?[0] ?? 0; } }

		public override VideoResolution OverlayResolution
		{
			get
			{
				// Recomputed on every read from the decoder's current sample aspect ratio.
				this.CalculateOverlayResolution(this.decoder.Sar);
				return this.overlayResolution;
			}
		}

		public HiVideoDecoder(StreamFormat videoFormat, Int32 width, Int32 height, CommonPixelFormat dstPixelFormat)
		{
			try
			{
				if (width <= 0)
				{
					throw new ArgumentInvalidException("width");
				}
				if (height <= 0)
				{
					throw new ArgumentInvalidException("height");
				}
				if (dstPixelFormat == CommonPixelFormat.UNKNOWN)
				{
					throw new ArgumentInvalidException("dstPixelFormat");
				}

				// The initial output matches the source size, and the displayed area covers the
				// whole frame.
				this.SrcStreamFormat = videoFormat;
				this.SrcWidth = width;
				this.SrcHeight = height;
				this.DstWidth = width;
				this.DstHeight = height;
				this.DisplayedAreaSize = new Size(width, height);
				this.dstPixelFormat = dstPixelFormat;

				this.capturedFrame = new IntPtr[3];
				this.capturedFrameLinesize = new int[3];

				switch (videoFormat)
				{
					case StreamFormat.H265:
						// The stream size is passed as the decoder's maximum size.
						this.decoder = new HiH265Decoder(width, height);
						break;
					default:
						throw new MediaFormatNotSupportedException(videoFormat.ToString());
				}

				this.imageResizerAndConverter = new IntelIPPImageResizerAndConverter();
				this.imageResizerAndConverter.Init(this.DisplayedAreaSize, this.DisplayedAreaSize, this.CapturedPixelFormat, dstPixelFormat, IntelIPPImageResizerInterpolation.Nearest, (1 / 3f), (1 / 3f), 2);

				if (log.IsDebugEnabled)
				{
					debugLogConverterCreatedNum++;
					log.Debug(String.Format("total created imageResizerAndConverter - {0}", debugLogConverterCreatedNum));

					debugLogConverterInitNum++;
					log.Debug(String.Format("total initialized imageResizerAndConverter - {0}", debugLogConverterInitNum));
				}
			}
			catch
			{
				// Releases whatever was created before the failure, then rethrows.
				base.Dispose();
				throw;
			}
		}

		public override void InitSwsScale(Int32 dstWidth, Int32 dstHeight)
		{
			this.InitSwsScale(this.DisplayedAreaLocation, this.DisplayedAreaSize, dstWidth, dstHeight, this.dstPixelFormat);
		}

		public override void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, Int32 dstWidth, Int32 dstHeight, CommonPixelFormat dstPixFormat)
		{
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					return;
				}

				this.DisplayedAreaLocation = displayedAreaLocation;
				this.DisplayedAreaSize = displayedAreaSize;
				this.DstWidth = dstWidth;
				this.DstHeight = dstHeight;
				this.dstPixelFormat = dstPixFormat;
				// The converter is re-initialised under the lock so a concurrent decode never uses
				// it half-configured.
				this.imageResizerAndConverter.Init(displayedAreaSize, new Size(dstWidth, dstHeight), this.CapturedPixelFormat, dstPixFormat, IntelIPPImageResizerInterpolation.Nearest, (1 / 3f), (1 / 3f), 2);

				if (log.IsDebugEnabled)
				{
					debugLogConverterInitNum++;
					log.Debug(String.Format("total initialized imageResizerAndConverter - {0}", debugLogConverterInitNum));
				}
			}
		}

		public override unsafe IntPtr DecodeFrameToPtr(Byte[] encodedFrame, Int32 encodedFrameLength, Boolean isKey, out Int32 decodedFrameLength)
		{
			fixed (void* encodedFramePtr = encodedFrame)
			{
				return this.DecodeFrameToPtr(new IntPtr(encodedFramePtr), encodedFrameLength, isKey, out decodedFrameLength);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public override IntPtr DecodeFrameToPtr(IntPtr encodedFramePtr, Int32 encodedFrameLength, Boolean isKey, out Int32 decodedFrameLength)
		{
			decodedFrameLength = 0;

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					return IntPtr.Zero;
				}

				try
				{
					Boolean res = false;
					// Retries happen only for key frames on an H.265 decoder, whether Decode threw
					// or returned false. For a key frame that keeps throwing, the attempts at i=3
					// and i=2 swallow the exception and i=1 rethrows it. Three false results end
					// in IntPtr.Zero. A non-key frame gets one attempt.
					for (Int32 i = 3; i > 0; i--)
					{
						try
						{
							res = this.decoder.Decode(encodedFramePtr, encodedFrameLength);

							// если декодер это H.265, на какие-то ключевые кадры декодер может ругаться - при этом может какое-то время декодить без ошибок, потом опять начинается - данный явл-ся УВ
							// поэтому при ошибке, если кадр явл-ся ключевым - пытаемся перекодить 3 раза
							if (res || !isKey || !(this.decoder is HiH265Decoder))
							{
								break;
							}
						}
						catch
						{
							if (i == 1 || !isKey || !(this.decoder is HiH265Decoder))
							{
								throw;
							}
						}
					}
					if (!res)
					{
						return IntPtr.Zero;
					}

					this.capturedFrameLinesize[0] = this.decoder.Stride[0];
					this.capturedFrameLinesize[1] = this.decoder.Stride[1];
					this.capturedFrameLinesize[2] = this.decoder.Stride[2];

					// Moves each plane pointer to the displayed area's corner. The chroma planes
					// use half coordinates because 4:2:0 chroma is half resolution both ways. For
					// example, location (100,50) with a luma stride of 1920 gives an offset of
					// 50*1920+100=96,100. With a chroma stride of 960 it gives 25*960+50=24,050.
					this.capturedFrame[0] = this.decoder.DecodedData[0] + (this.DisplayedAreaLocation.Y * this.capturedFrameLinesize[0]) + this.DisplayedAreaLocation.X;
					this.capturedFrame[1] = this.decoder.DecodedData[1] + ((this.DisplayedAreaLocation.Y / 2) * this.capturedFrameLinesize[1]) + (this.DisplayedAreaLocation.X / 2);
					this.capturedFrame[2] = this.decoder.DecodedData[2] + ((this.DisplayedAreaLocation.Y / 2) * this.capturedFrameLinesize[2]) + (this.DisplayedAreaLocation.X / 2);

					this.dstImage = this.imageResizerAndConverter.ResizeAndConvert(new PlanarImage(this.capturedFrame, this.capturedFrameLinesize));
					// The length covers only the first plane: its stride times DstHeight.
					decodedFrameLength = this.dstImage.Stride[0] * this.DstHeight;
					return this.dstImage.Ptr[0];
				}
				catch (System.Threading.ThreadAbortException)
				{
					// The runtime re-raises ThreadAbortException when this catch block ends.
					;
				}
				catch (Exception exc)
				{
					// иначе в лог будет валиться много однотипных ошибок, а памяти они также могут много занимать, нельзя допустить
					if (lastException == null || lastException.GetType() != exc.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
					{
						// Repeated failures are throttled. The exception is thrown only when there
						// was none before, its type differs from the last one thrown, or more than
						// a minute has passed. Otherwise it is dropped and IntPtr.Zero is
						// returned.
						this.lastException = exc;
						this.lastExceptionTime = DateTime.Now;
						// Callers always receive a VideoFrameDecodingException, with any other
						// exception wrapped inside it.
						if (!(exc is VideoFrameDecodingException))
						{
							exc = new VideoFrameDecodingException(encodedFrameLength, exc);
						}
						throw exc;
					}
				}
			}

			return IntPtr.Zero;
		}

		public override void Reset()
		{
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					return;
				}

				this.decoder.Reset();

				// The wrapped decoder is reset before the base state.
				base.Reset();
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			// The base runs first. The wrapped decoder and the converter are released only on
			// explicit disposal. Errors are swallowed and the fields are nulled so a repeat call
			// skips them.
			base.Dispose(disposing);

			if (disposing)
			{
				if (this.decoder != null)
				{
					try
					{
						decoder.Dispose();
					}
					catch
					{
					}
					finally
					{
						this.decoder = null;
					}
				}

				if (this.imageResizerAndConverter != null)
				{
					try
					{
						imageResizerAndConverter.Dispose();

						if (log.IsDebugEnabled)
						{
							debugLogConverterDisposedNum++;
							log.Debug(String.Format("total disposed imageResizerAndConverter - {0}", debugLogConverterDisposedNum));
						}
					}
					catch
					{
					}
					finally
					{
						this.imageResizerAndConverter = null;
					}
				}
			}
		}
	}
}
