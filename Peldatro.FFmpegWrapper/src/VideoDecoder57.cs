/*
 * Decodes compressed video frames with FFmpeg's send/receive API and can crop, resize and convert
 * them through an image resizer-converter. The constructor opens a codec context, takes source and
 * output sizes from it, builds the converter only when the output pixel format differs from the
 * intermediate one, and allocates one packet that every decode reuses. A single AVFrame receives
 * each decoded picture. Each decode fills the packet and obtains at most one frame; on frames
 * flagged as key it re-checks pixel format and resolution. It records plane pointers into
 * capturedFrame and returns either the raw frame or the converter's output. Work on native objects
 * runs under InternalDisposeLockObject and is skipped once disposed, and a repeated error of the
 * same type is rethrown at most once a minute.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.IntelIPP;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
	public class VideoDecoder57 : BaseVideoDecoder
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Counters shared by all instances; they are only incremented while debug logging is
		/// enabled, so they count events seen with logging on.
		/// </summary>
		private static long debugLogConverterInitNum = 0;
		private static long debugLogConverterCreatedNum = 0;
		private static long debugLogConverterDisposedNum = 0;

		/// <summary>
		/// Created by OpenCodec and released by FreeCodecContext during Dispose; most members
		/// dereference it without a null check, so they assume a successful constructor.
		/// </summary>
		private unsafe AVCodecContext* codecContext = null;
		/// <summary>
		/// Allocated once in Init and reused for every decode; its data pointer is repointed at the
		/// caller's buffer on each call.
		/// </summary>
		private unsafe AVPacket* packet = null;

		/// <summary>
		/// Receive target for every decode, so a returned AVFrame pointer and the DecodedFrame
		/// pointers stay meaningful only until the next decode overwrites this frame.
		/// </summary>
		private readonly unsafe AVFrame* frame = FFmpeg57.av_frame_alloc();
		/// <summary>
		/// Created lazily by InitSwsScale and reused; it is disposed and nulled when its Init
		/// fails, so the next InitSwsScale builds a fresh one.
		/// </summary>
		private IntelIPPImageResizerAndConverter imageResizerAndConverter;
		/// <summary>
		/// Last converter output; Dst_Stride and the returned plane pointer both read from it.
		/// </summary>
		private PlanarImage dstImage;

		/// <summary>
		/// Cached arrays reused by the DecodedFrame and DecodedStrides getters, so callers get the
		/// same array instance refilled on each read.
		/// </summary>
		private nint[] decodedFrame;
		private int[] decodedStrides;

		/// <summary>
		/// Stays NONE until the constructor converts the requested format;
		/// CheckIntermediatePixelFormat may later replace it with the decoder's actual format.
		/// </summary>
		private AVPixelFormat dstPixelFormat = AVPixelFormat.AV_PIX_FMT_NONE;
		private AVPixelFormat intermediatePixelFormat;

		/// <summary>
		/// Throttling state: a decoding exception is rethrown only when its type differs from
		/// lastException or more than a minute has passed since lastExceptionTime.
		/// </summary>
		private Exception lastException;
		private DateTime lastExceptionTime = DateTime.MinValue;

		private AVCodecID SrcCodecId => SrcStreamFormat.ToFFmpeg57CodecID();

		/// <summary>
		/// Falls back to the base stride while no converted image exists, that is, while dstImage
		/// has no Stride array.
		/// </summary>
		public override int Dst_Stride => dstImage.Stride?[0] ?? base.Dst_Stride;

		/// <summary>
		/// Пиксельный формат выходного изображения
		/// </summary>
		public override CommonPixelFormat DstPixelFormat => dstPixelFormat.ToCommonPixelFormat();

		/// <summary>
		/// Декодированный кадр
		/// <br><b>[0]</b> - Y, B channel</br>
		/// <br><b>[1]</b> - U, G channel</br>
		/// <br><b>[2]</b> - V, R channel</br>
		/// </summary>
		public override nint[] DecodedFrame
		{
			get
			{
				unsafe
				{
					// Copies the first three plane pointers from the shared frame on every read,
					// so the result reflects the most recent decode.
					if (decodedFrame == null)
					{
						decodedFrame = new nint[3];
					}

					for (int i = 0; i < decodedFrame.Length; i++)
					{
						decodedFrame[i] = (IntPtr)(*frame).DataAsArray[i];
					}
					return decodedFrame;
				}
			}
		}

		/// <summary>
		/// Строки в байтах декодированного кадра
		/// <br><b>[0]</b> - в байтах для Y, B channel</br>
		/// <br><b>[1]</b> - в байтах для U, G channel</br>
		/// <br><b>[2]</b> - в байтах для V, R channel</br>
		/// </summary>
		public override int[] DecodedStrides
		{
			get
			{
				unsafe
				{
					// Same pattern as DecodedFrame: three line sizes refreshed from the shared
					// frame on each read.
					if (decodedStrides == null)
					{
						decodedStrides = new int[3];
					}

					for (int i = 0; i < decodedStrides.Length; i++)
					{
						decodedStrides[i] = (*frame).LinesizeAsArray[i];
					}
					return decodedStrides;
				}
			}
		}

		/// <summary>
		/// Пиксельный формат кадра, получающегося в результате декодирования исходного кадра <see cref="BaseVideoCapture.SrcStreamFormat">SrcStreamFormat</see>
		/// </summary>
		public override CommonPixelFormat CapturedPixelFormat => intermediatePixelFormat.ToCommonPixelFormat();

		public override VideoResolution OverlayResolution
		{
			get
			{
				unsafe
				{
					// Without a codec context there is nothing to measure, so null is returned.
					if (codecContext != null)
					{
						// A non-positive numerator or denominator means the aspect ratio is
						// unknown and 1 is used; for example a sample aspect ratio of 4/3 gives
						// 1.333.
						float aspectRatio = (*codecContext).sample_aspect_ratio.num > 0 && (*codecContext).sample_aspect_ratio.den > 0 ? (float)((double)(*codecContext).sample_aspect_ratio.num / (*codecContext).sample_aspect_ratio.den) : 1;
						CalculateOverlayResolution(aspectRatio);

						return overlayResolution;
					}

					return null;
				}
			}
		}

		public override byte[] CodecExtraData
		{
			get
			{
				unsafe
				{
					// Copies the context's extradata byte by byte into a new managed array; null
					// when the size is zero or the pointer is null.
					if ((*codecContext).extradata_size > 0 && (*codecContext).extradata != null)
					{
						byte[] extraData = new byte[(*codecContext).extradata_size];
						byte* ptr = (*codecContext).extradata;
						for (int i = 0; i < (*codecContext).extradata_size; i++)
						{
							extraData[i] = *ptr;
							ptr++;
						}

						return extraData;
					}
				}

				return null;
			}

			set
			{
				unsafe
				{
					// Only a buffer this instance allocated is freed here, and the size is cleared
					// with it.
					if (extradataPtr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(extradataPtr);
						extradataPtr = IntPtr.Zero;
						(*codecContext).extradata_size = 0;
					}

					if (value != null && value.Length > 0)
					{
						(*codecContext).extradata_size = value.Length;
						// The buffer carries 32 zeroed bytes past the copied data as padding for
						// decoders that read beyond extradata_size.
						extradataPtr = Marshal.AllocHGlobal(value.Length + 32);
						Marshal.Copy(value, 0, extradataPtr, value.Length);
						ToolsClass.memset((IntPtr)extradataPtr + value.Length, 0, 32);
					}

					(*codecContext).extradata = (byte*)(IntPtr)extradataPtr;
					// Marks extradata as owned by this instance so Dispose can detach and free it
					// before the context is freed.
					isCodecExtraDataForceSet = true;
				}
			}
		}

		private nint extradataPtr = IntPtr.Zero;

		/// <param name="srcFormat">Формат исходного видеопотока</param>
		/// <param name="srcWidth">Ширина исходного видеопотока</param>
		/// <param name="srcHeight">Высота исходного видеопотока</param>
		/// <param name="dstPixelFormat">Формат выходного кадра</param>
		public unsafe VideoDecoder57(StreamFormat srcFormat, int srcWidth, int srcHeight, CommonPixelFormat dstPixelFormat, byte[] extradata = null)
		{
			// Any failure disposes the partly built instance and rethrows it wrapped in
			// VideoDecoderCreationException, except ThreadAbortException, which is not wrapped.
			try
			{
				// An unknown output format is rejected before anything native is allocated.
				if (dstPixelFormat == CommonPixelFormat.UNKNOWN)
					throw new UnrecognizedPixelFormatException(dstPixelFormat.ToString());

				SrcStreamFormat = srcFormat;
				this.dstPixelFormat = dstPixelFormat.ToFFmpeg57PixelFormat();

				Init(srcWidth, srcHeight, extradata);
			}
			catch (Exception exc)
			{
				Dispose();
				if (!(exc is ThreadAbortException))
					throw new VideoDecoderCreationException(SrcStreamFormat, new VideoResolution(srcWidth, srcHeight), exc);
			}
		}

		/// <param name="srcFormat">Формат исходного видеопотока</param>
		/// <param name="width">Ширина исходного видеопотока</param>
		/// <param name="height">Высота исходного видеопотока</param>
		/// <param name="convertToRgb">fals => on output YUV420, true => on outpyut RGB</param>
		public VideoDecoder57(StreamFormat srcFormat, int width, int height, bool convertToRgb) : this(srcFormat, width, height, convertToRgb ? CommonPixelFormat.RGB8 : CommonPixelFormat.YUV420P) 
		{
		}

		/// <param name="srcWidth">Ширина исходного кадра</param>
		/// <param name="srcHeight">Высота исходного кадра</param>
		/// <param name="extradata">Дополнительные данные для кодека</param>
		private unsafe void Init(int srcWidth, int srcHeight, byte[] extradata = null)
		{
			// The codec context must exist before width and height are read back from it and
			// before InitSwsScale dereferences its pix_fmt.
			OpenCodec(srcWidth, srcHeight, extradata);

			// Output size starts equal to the source size taken from the opened context.
			SrcWidth = DstWidth = (*codecContext).width;
			SrcHeight = DstHeight = (*codecContext).height;

			// intermediatePixelFormat keeps its default enum value until
			// CheckIntermediatePixelFormat updates it; the converter is built only when the output
			// format differs from it.
			if (dstPixelFormat != intermediatePixelFormat)
				InitSwsScale(srcWidth, srcHeight, dstPixelFormat);

			// The packet is allocated last and reused by every call to the private
			// DecodeToAVFrame.
			packet = FFmpeg57.av_packet_alloc();
			FFmpeg57.av_init_packet(packet);
		}

		/// <summary>
		/// Открывает соответствующий кодек для <see cref="BaseVideoCapture.SrcCodecId">SrcCodecId</see>.
		/// Если codecContext = null, то пытается открыть кодек с полученными srcWidth и srcHeight
		/// </summary>
		/// <param name="srcWidth">Ширина исходного кадра</param>
		/// <param name="srcHeight">Высота исходного кадра</param>
		/// <param name="extradata">Extradata for current videoFrame encoding format</param>
		protected unsafe void OpenCodec(int srcWidth, int srcHeight, byte[] extradata = null)
		{
			// Rejects an unmapped codec or a non-positive size before any native allocation.
			if (SrcCodecId == AVCodecID.AV_CODEC_ID_NONE || srcWidth < 1 || srcHeight < 1)
				throw new InvalidDecoderParametersException(SrcCodecId.ToString(), $"{srcWidth}x{srcHeight}");

			var codec = FFmpeg57.GetDecoder(SrcCodecId);
			if (codec != null)
			{
				try
				{
					// Allocation failures, including access violations raised inside FFmpeg, are
					// wrapped in OpenVideoCodecException.
					codecContext = FFmpeg57.avcodec_alloc_context3(codec);
					if (codecContext == null)
						throw new NullReferenceException("codecContext = null");
				}
				//Это исключение уже было бы исключено (двойное исключение), поэтому не пишем
				catch (ThreadAbortException) { }
				catch (AccessViolationException exc)
				{
					throw new OpenVideoCodecException(SrcCodecId, srcWidth, srcHeight, new FFmpegInternalException("AccessViolationException", exc.Message));
				}
				catch (Exception exc)
				{
					throw new OpenVideoCodecException(SrcCodecId, srcWidth, srcHeight, exc);
				}

				try
				{
					(*codecContext).pix_fmt = AVPixelFormat.AV_PIX_FMT_YUV420P;
					(*codecContext).codec_id = SrcCodecId;
					(*codecContext).codec_type = AVMediaType.AVMEDIA_TYPE_VIDEO;
					(*codecContext).width = srcWidth;
					(*codecContext).height = srcHeight;
					(*codecContext).coded_width = srcWidth;
					(*codecContext).coded_height = srcHeight;

					// For HEVC the decoder uses three threads and skips the in-loop deblocking
					// filter on every frame.
					if (SrcCodecId == AVCodecID.AV_CODEC_ID_HEVC)
					{
						(*codecContext).thread_count = 3;
						(*codecContext).skip_loop_filter = AVDiscard.AVDISCARD_ALL;
					}

					// Extradata is attached before avcodec_open2 so the decoder can read it while
					// opening.
					if (extradata != null)
						CodecExtraData = extradata;

					// A negative return from avcodec_open2 becomes CodecOpeningException, which
					// the handler below rethrows unwrapped; other failures are wrapped.
					var ret = FFmpeg57.avcodec_open2(codecContext, codec, null);
					if (ret < 0)
						throw new CodecOpeningException(SrcCodecId.ToString(), ret);
				}
				catch (ThreadAbortException) { }
				catch (CodecOpeningException) { throw; }
				catch (AccessViolationException exc)
				{
					// Reports the context's own width and height when the context exists,
					// otherwise the requested ones.
					throw new OpenVideoCodecException(SrcCodecId, (codecContext != null ? (*codecContext).width : srcWidth), (codecContext != null ? (*codecContext).height : srcHeight), new FFmpegInternalException("AccessViolationException", exc.Message));
				}
				catch (Exception exc)
				{
					throw new OpenVideoCodecException(SrcCodecId, (codecContext != null ? (*codecContext).width : srcWidth), (codecContext != null ? (*codecContext).height : srcHeight), exc);
				}
			}
		}

		/// <summary>
		/// Пытается пересоздать imageResizerAndConverter. Это толкьо логическое создание: механизм(объект),
		/// который выполняет работу, будет создаваться при первой ресайзы декодированного кадра.
		/// Пересоздает imageResizerAndConverter, только при условии что размер целевого кадра и/или пиксельный
		/// формат изменяется (по сравнению с текущими значениями полей).
		/// Пересоздается также если ранее не был проинициализирован кадр и/или произошла ошибка при преобразовании кадра.
		/// </summary>
		protected void InitSwsScale()
			=> InitSwsScale(DisplayedAreaLocation, DisplayedAreaSize, DstWidth, DstHeight, dstPixelFormat, true);

		/// <inheritdoc/>
		public override void InitSwsScale(int width, int height) => InitSwsScale(width, height, dstPixelFormat);

		/// <inheritdoc/>
		public virtual void InitSwsScale(int dstWidth, int dstHeight, AVPixelFormat dstPixFormat,
												//переносится как в InitSwsScale(Point, Size, int, int, CommonPixelFormat)
												bool checkDisabled = false)
			=> InitSwsScale(DisplayedAreaLocation, new Size(SrcWidth, SrcHeight), dstWidth, dstHeight, dstPixFormat, checkDisabled);

		/// <inheritdoc/>
		public override void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, CommonPixelFormat dstPixFormat)
		{
			// Converts the common pixel format and delegates with checkDisabled left false, so an
			// unchanged request is ignored.
			InitSwsScale(displayedAreaLocation, displayedAreaSize, dstWidth, dstHeight, dstPixFormat.ToFFmpeg57PixelFormat());
		}

		/// <inheritdoc/>
		public virtual unsafe void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, AVPixelFormat dstPixFormat,
												bool checkDisabled = false)//переносится как в InitSwsScale(int, int)
		{
			// Disposal is checked before and again inside the lock, so a Dispose that wins the
			// lock race turns this call into a no-op.
			try
			{
				if (IsDisposed)
					return;

				lock (InternalDisposeLockObject)
				{
					if (IsDisposed)
						return;

					// Because && binds tighter than ||, a zero width or height returns silently
					// even when checkDisabled is true; otherwise an unchanged format, size and
					// displayed area return early unless checkDisabled forces re-initialisation.
					if (!checkDisabled && dstPixelFormat == dstPixFormat && DstWidth == dstWidth && DstHeight == dstHeight &&
						DisplayedAreaLocation == displayedAreaLocation && DisplayedAreaSize == displayedAreaSize ||
						dstHeight == 0 || dstWidth == 0)
					{
						return;
					}

					// Negative sizes or a NONE format get here and throw; the outer handler wraps
					// this again in SwsScaleInitException.
					if (dstPixFormat == AVPixelFormat.AV_PIX_FMT_NONE || dstWidth <= 0 || dstHeight <= 0)
						throw new SwsScaleInitException((*codecContext).pix_fmt.ToString(), new VideoResolution(SrcWidth, SrcHeight),
													dstPixFormat.ToString(), new VideoResolution(dstWidth, dstHeight));

					dstPixelFormat = dstPixFormat;

					// The converter object is created once and re-initialised on later calls
					// rather than rebuilt.
					if (imageResizerAndConverter == null)
					{
						imageResizerAndConverter = new IntelIPPImageResizerAndConverter();

						if (log.IsDebugEnabled)
						{
							debugLogConverterCreatedNum++;
							log.Debug($"total created imageResizerAndConverter - {debugLogConverterCreatedNum}");
						}
					}

					try
					{
						// The converter maps the displayed area of the decoded picture to the
						// requested size, from the codec context's pixel format to the output
						// format.
						imageResizerAndConverter.Init(displayedAreaSize, new Size(dstWidth, dstHeight),
													(*codecContext).pix_fmt.ToCommonPixelFormat(), dstPixelFormat.ToCommonPixelFormat());

						if (log.IsDebugEnabled)
						{
							debugLogConverterInitNum++;
							log.Debug($"total initialized imageResizerAndConverter - {debugLogConverterInitNum}");
						}

						// The converter's output strides become the captured-frame line sizes.
						if (imageResizerAndConverter.DstStride != null)
						{
							capturedFrameLinesize = new int[imageResizerAndConverter.DstStride.Length];
							for (int i = 0; i < imageResizerAndConverter.DstStride.Length; i++)
								capturedFrameLinesize[i] = imageResizerAndConverter .DstStride[i];
						}
					}
					catch
					{
						((CheckDisposable)imageResizerAndConverter)?.Dispose();
						imageResizerAndConverter = null;

						if (log.IsDebugEnabled)
						{
							debugLogConverterDisposedNum++;
							log.Debug($"total disposed imageResizerAndConverter - {debugLogConverterDisposedNum}");
						}

						throw;
					}

					// Sizes and displayed area are recorded only after a successful Init, so after
					// a failure the unchanged-parameters check does not skip the retry.
					DstWidth = dstWidth;
					DstHeight = dstHeight;

					DisplayedAreaSize = displayedAreaSize;
					DisplayedAreaLocation = displayedAreaLocation;
				}
			}
			catch (ThreadAbortException) {}
			catch (Exception exc)
			{
				throw new SwsScaleInitException((*codecContext).pix_fmt.ToString(), new VideoResolution(SrcWidth, SrcHeight),
						dstPixelFormat.ToString(), new VideoResolution(dstWidth, dstHeight), exc);
			}
		}

		public override unsafe void Reset()
		{
			if (IsDisposed) return;

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed) return;

				// Nothing has been decoded since the last reset, so there is nothing to flush.
				if (betweenResetDecodedFrames == 0)
					return;

				// Flushing drops frames and state buffered inside the decoder.
				if (codecContext != null)
					FFmpeg57.avcodec_flush_buffers(codecContext);

				base.Reset();
			}
		}

		/// <inheritdoc/>
		public override unsafe IntPtr DecodeFrameToPtr(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey, out int decodedFrameLength)
				=> DecodeFrameToPtr((byte*)encodedFramePtr, encodedFrameLength, isKey, out decodedFrameLength);

		/// <inheritdoc/>
		public override unsafe IntPtr DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, bool isKey, out int decodedFrameLength)
		{
			fixed (byte* encodedData = encodedFrame)
				return DecodeFrameToPtr(encodedData, encodedFrameLength, isKey, out decodedFrameLength);
		}

		[HandleProcessCorruptedStateExceptions]
		protected unsafe nint DecodeFrameToPtr(byte* encodedData, int encodedDataLength, bool isKey, out int decodedFrameLength)
		{
			// The out length is zero on every early return and on any throttled failure.
			decodedFrameLength = 0;

			if (encodedData == null)
				return IntPtr.Zero;

			if (IsDisposed)
				return IntPtr.Zero;

			// Monitor locks are re-entrant, so the nested lock taken by the private
			// DecodeToAVFrame on the same object does not block.
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					return IntPtr.Zero;

				try
				{
					var decodedFrame = DecodeToAVFrame(encodedData, encodedDataLength);
					if (decodedFrame != null)
					{
						// Only frames flagged as key re-check pixel format and resolution, which
						// may rebuild the converter.
						if (isKey)
							CheckIntermediatePixelFormat();

						if (imageResizerAndConverter != null)
						{
							var data = decodedFrame->DataAsArray;
							var lineSize = decodedFrame->LinesizeAsArray;

							IntPtr[] tmpDecodedData = null;

							// Moves each plane pointer to the displayed area's origin; chroma
							// offsets are halved for 4:2:0 planes. Example: location (100, 50)
							// with line sizes 1920, 960, 960 adds 50*1920+100 = 96100 to Y and
							// 25*960+50 = 24050 to U and V.
							if (DisplayedAreaLocation.X != 0 || DisplayedAreaLocation.Y != 0)//пересоздаем только если необходимо
							{
								data[0] = data[0] + DisplayedAreaLocation.Y * lineSize[0] + DisplayedAreaLocation.X;
								data[1] = data[1] + (DisplayedAreaLocation.Y / 2) * lineSize[1] + DisplayedAreaLocation.X / 2;
								data[2] = data[2] + (DisplayedAreaLocation.Y / 2) * lineSize[2] + DisplayedAreaLocation.X / 2;
							}

							// For non-YUV420P output the captured frame records the cropped source
							// planes, and they feed the converter; for YUV420P output the source
							// pointers are copied to a temporary array and the captured frame
							// records the converted planes instead.
							if (DstPixelFormat != CommonPixelFormat.YUV420P)
							{
								FillCapturedFrame(data, lineSize);
								tmpDecodedData = capturedFrame;
							}
							else
							{
								tmpDecodedData = new IntPtr[data.Length];
								for (int i = 0; i < data.Length; i++)
									tmpDecodedData[i] = (IntPtr)data[i];
							}

							dstImage = imageResizerAndConverter.ResizeAndConvert(new PlanarImage(tmpDecodedData, lineSize));
							
							//здесь выполняется FillCapturedFrame(IntPtr[] ptr, int[] lineSize)
							if (DstPixelFormat == CommonPixelFormat.YUV420P)
							{
								FillCapturedFrame(dstImage.Ptr, dstImage.Stride);
							}

							// Length covers only the first plane: stride times output height, for
							// example 1920 * 1080 = 2073600 bytes.
							decodedFrameLength = dstImage.Stride[0] * DstHeight;
							return dstImage.Ptr[0];
						}

						// Without a converter the caller receives the decoder's own first plane,
						// valid only until the shared frame is reused.
						FillCapturedFrame(decodedFrame->DataAsArray, decodedFrame->LinesizeAsArray);
						decodedFrameLength = 0;

						decodedFrameLength = (*decodedFrame).LinesizeAsArray[0] * DstHeight;
						return (IntPtr)(*decodedFrame).DataAsArray[0];
					}
				}
				//Это исключение уже было бы исключено (двойное исключение), поэтому не пишем
				catch (ThreadAbortException) { }
				catch (Exception exc)
				{
					// Access violations from native code are re-wrapped as FFmpegInternalException
					// so they share the throttling below.
					Exception ce = exc.GetType() != typeof(AccessViolationException) ? exc :
						new FFmpegInternalException("AccessViolationException", exc.Message);

					// A repeat of the same exception type within a minute is swallowed and
					// IntPtr.Zero is returned; the first occurrence, or one after a minute, is
					// thrown as VideoFrameDecodingException.
					if (lastException == null || lastException.GetType() != ce.GetType() ||
						(DateTime.Now - lastExceptionTime).TotalMinutes > 1)
					{
						lastException = ce;
						lastExceptionTime = DateTime.Now;
						throw new VideoFrameDecodingException(encodedDataLength, decodedFrameLength, lastException);
					}
				}
				finally
				{
					// Counts every call that entered the lock, successful or not; the private
					// decode step increments it as well, so one call through here adds two, and
					// Reset only tests it against zero.
					betweenResetDecodedFrames++;
				}
			}

			return IntPtr.Zero;
		}

		/// <inheritdoc/>
		public unsafe AVFrame* DecodeToAVFrame(nint encodedFramePtr, int encodedFrameLength, bool isKey)
			=> DecodeToAVFrame((byte*)(IntPtr)encodedFramePtr, encodedFrameLength, isKey);

		///<summary>Извлекает кадр, декодирует и преобразует его 
		///(ресайз декодированного кадра - оригинальное изображение рассчитанное от отображаемой области <see cref="VideoCapture.DisplayedArea"/>)
		///</summary>
		///<param name="encodedFrame">Данные кадра</param>
		///<param name="encodedFrameLength">Размер кадра в байтах</param>
		///<returns>Декодированный кадр, если декодировать не удалось = NULL</returns>
		public unsafe AVFrame* DecodeToAVFrame(byte[] encodedFrame, int encodedFrameLength, bool isKey)
		{
			fixed (byte* encodedFramePtr = encodedFrame)
				return DecodeToAVFrame(encodedFramePtr, encodedFrameLength, isKey);
		}

		///<inheritdoc cref="DecodeToAVFrame(byte[], int, bool)" path="//summary | //param | //returns"/>
		public unsafe AVFrame* DecodeToAVFrame(byte* encodedData, int encodedDataLength, bool isKey)
		{
			if (IsDisposed || encodedData == null)
				return null;

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					return null;

				try
				{
					var decodedFrame = DecodeToAVFrame(encodedData, encodedDataLength);
					if (decodedFrame != null)
					{
						if (isKey)
							CheckIntermediatePixelFormat();

						// The captured frame records the decoder's planes before any conversion,
						// and the converter reads from it.
						FillCapturedFrame(decodedFrame->DataAsArray, decodedFrame->LinesizeAsArray);

						if (imageResizerAndConverter != null)
						{
							dstImage = imageResizerAndConverter.ResizeAndConvert(new PlanarImage(capturedFrame, capturedFrameLinesize));

							// The shared frame is made writable, then its plane pointers and
							// strides are replaced with the converter's output, so the returned
							// frame describes the converted image.
							if (FFmpeg57.av_frame_is_writable(decodedFrame) <= 0)
								FFmpeg57.av_frame_make_writable(decodedFrame);

							var data = decodedFrame->DataAsArray;
							for (int i = 0; i < dstImage.Ptr.Length; i++)
								data[i] = (byte*)dstImage.Ptr[i];

							decodedFrame->DataAsArray = data;

							var lineSize = decodedFrame->LinesizeAsArray;
							for (int i = 0; i < dstImage.Stride.Length; i++)
								lineSize[i] = dstImage.Stride[i];
							decodedFrame->LinesizeAsArray = lineSize;
						}

						return decodedFrame;
					}
				}
				//Это исключение уже было бы исключено (двойное исключение), поэтому не пишем
				catch (ThreadAbortException) { }
				catch (VideoFrameDecodingException) { throw; }
				catch (Exception exc)
				{
					// Same one-per-minute throttling per exception type as in DecodeFrameToPtr.
					if (lastException == null || lastException.GetType() != exc.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
					{
						lastException = exc;
						lastExceptionTime = DateTime.Now;
						throw new VideoFrameDecodingException(encodedDataLength, 0, lastException);
					}
				}
			}
			return null;
		}

		[HandleProcessCorruptedStateExceptions]
		private unsafe AVFrame* DecodeToAVFrame(byte* encodedData, int encodedDataLength)
		{
			if (IsDisposed || encodedData == null)
				return null;

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					return null;

				try
				{
					(*packet).data = encodedData;
					(*packet).size = encodedDataLength;

					// One packet is sent and at most one frame received per call; a negative
					// receive result, such as the decoder needing more input, yields null.
					if (FFmpeg57.avcodec_send_packet(codecContext, packet) >= 0)
					{
						if (FFmpeg57.avcodec_receive_frame(codecContext, frame) >= 0)
							return frame;
					}
				}
				//Это исключение уже было бы исключено (двойное исключение), поэтому не пишем
				catch (ThreadAbortException) { }
				catch (Exception exc)
				{
					Exception ce = exc.GetType() != typeof(AccessViolationException) ? exc :
						new FFmpegInternalException("AccessViolationException", exc.Message);

					if (lastException == null || lastException.GetType() != ce.GetType() ||
						(DateTime.Now - lastExceptionTime).TotalMinutes > 1)
					{
						lastException = ce;
						lastExceptionTime = DateTime.Now;
						throw new VideoFrameDecodingException(encodedDataLength, 0, lastException);
					}
				}
				finally
				{
					betweenResetDecodedFrames++;
				}
			}

			return null;
		}

		private unsafe void FillCapturedFrame(byte*[] data, int[] lineSize)
		{
			// Sized from the first data array seen and never resized later; only that many
			// pointers are copied on each call.
			if (capturedFrame == null)
				capturedFrame = new IntPtr[data.Length];

			// Locked on the array itself so readers taking the same lock see a complete set of
			// plane pointers.
			lock (capturedFrame)
			{
				for (int i = 0; i < capturedFrame.Length; i++)
					capturedFrame[i] = (IntPtr)data[i];
			}

			// The line-size array is grown when a wider stride array arrives.
			if (capturedFrameLinesize == null || capturedFrameLinesize.Length < lineSize.Length)
				capturedFrameLinesize = new int[lineSize.Length];
			for (int i = 0; i < capturedFrameLinesize.Length; i++)
				capturedFrameLinesize[i] = lineSize[i];
		}

		private void FillCapturedFrame(IntPtr[] data, int[] lineSize)
		{
			if (capturedFrame == null)
				capturedFrame = new IntPtr[data.Length];

			lock (capturedFrame)
			{
				for (int i = 0; i < capturedFrame.Length; i++)
					capturedFrame[i] = data[i];
			}

			// Here the line-size array is allocated only when null and keeps its existing length
			// otherwise.
			if (capturedFrameLinesize == null)
				capturedFrameLinesize = new int[lineSize.Length];
			for (int i = 0; i < capturedFrameLinesize.Length; i++)
				capturedFrameLinesize[i] = lineSize[i];
		}

		protected override unsafe void CheckIntermediatePixelFormat()
		{
			bool imageResizeAndConvertParamsChanged = false;

			//При воспроизведении файла бывают случаи, когда несколько первых кадров декодированы с другим пиксельным форматом,
			//а затем формат меняется и начинает соответствовать заявленному
			if (!isIntermediatePixelFormatChecked && ((*codecContext).pix_fmt.ToString().Replace("J", "") != intermediatePixelFormat.ToString()))
			{
				imageResizeAndConvertParamsChanged = true;

				// When no conversion was needed, the output follows the new format so that
				// conversion stays unnecessary.
				if (dstPixelFormat == intermediatePixelFormat)
					dstPixelFormat = (*codecContext).pix_fmt;

				intermediatePixelFormat = (*codecContext).pix_fmt;

				isIntermediatePixelFormatChecked = true;
			}

			//При декодировании кадров H264 одного потока бывает разное разрешение кадров,
			//Например: с субпотока в начале было 320x240, затем потом стало - 960x720 и Scale в оверлее вылетал. Возможно необходимое проверить и другие кодеки
			if (IsActualResolutionVariable && ((*codecContext).width != SrcWidth || (*codecContext).height != SrcHeight))
			{
				imageResizeAndConvertParamsChanged = true;

				SrcWidth = (*codecContext).width;
				SrcHeight = (*codecContext).height;

				OnSrcSizeChanged(SrcWidth, SrcHeight);

				//aspectRatio не пересчитываем
			}

			// The parameterless InitSwsScale passes checkDisabled true, forcing re-initialisation
			// even if the stored parameters look unchanged.
			if (imageResizeAndConvertParamsChanged)
				InitSwsScale();
		}

		protected unsafe void FreeCodecContext()
		{
			if (codecContext != null)
			{
				try
				{
					// avcodec_free_context takes the address of the pointer; fixed pins this
					// field's address in the object for the call.
					fixed (AVCodecContext** codecContextPtr = &codecContext)
						FFmpeg57.avcodec_free_context(codecContextPtr);
				}
				finally
				{
					// The field is cleared even when the native free throws, so no later call
					// reuses a freed context.
					codecContext = null;
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override unsafe void Dispose(bool disposing)
		{
			// Base cleanup runs first; each native release below is attempted separately and
			// failures are published instead of thrown.
			base.Dispose(disposing);

			if (codecContext != null)
			{
				try
				{
					// Detaches and frees the extradata buffer allocated with AllocHGlobal so that
					// avcodec_free_context, which frees extradata itself, does not release it.
					if (CodecExtraData != null && isCodecExtraDataForceSet)
						CodecExtraData = null;

					FreeCodecContext();
				}
				catch (Exception exc)
				{
					Exception ce = exc.GetType() != typeof(AccessViolationException) ? exc :
						new FFmpegInternalException("AccessViolationException", exc.Message);

					ExceptionManager.Publish(new VideoDecoderDisposeException(nameof(codecContext), ce));
				}
			}

			if (packet != null)
			{
				try
				{
					fixed (AVPacket** packetPtr = &packet)
						FFmpeg57.av_packet_free(packetPtr);
				}
				catch (Exception exc)
				{
					Exception ce = exc.GetType() != typeof(AccessViolationException) ? exc :
						new FFmpegInternalException("AccessViolationException", exc.Message);

					ExceptionManager.Publish(new VideoDecoderDisposeException(nameof(packet), ce));
				}
				finally
				{
					packet = null;
				}
			}

			try
			{
				// The frame is freed unconditionally; av_frame_free does nothing when the pointer
				// is already null.
				fixed (AVFrame** framePtr = &frame)
					FFmpeg57.av_frame_free(framePtr);
			}
			catch (Exception exc)
			{
				Exception ce = exc.GetType() != typeof(AccessViolationException) ? exc :
					new FFmpegInternalException("AccessViolationException", exc.Message);

				ExceptionManager.Publish(new VideoDecoderDisposeException(nameof(frame), ce));
			}

			// The converter is a managed object, so it is released only on explicit disposal, not
			// from a finalizer.
			if (disposing && imageResizerAndConverter != null)
			{
				try
				{
					((CheckDisposable)imageResizerAndConverter).Dispose();

					if (log.IsDebugEnabled)
					{
						debugLogConverterDisposedNum++;
						log.Debug($"total disposed imageResizerAndConverter - {debugLogConverterDisposedNum}");
					}
				}
				catch (Exception exc)
				{
					ExceptionManager.Publish(new VideoDecoderDisposeException(nameof(imageResizerAndConverter), exc));
				}
				finally
				{
					imageResizerAndConverter = null;
				}
			}
		}
	}
}
