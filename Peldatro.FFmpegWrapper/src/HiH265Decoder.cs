/*
 * Wraps a native H.265 decoder handle behind the abstract SingleCodecVideoDecoder surface defined
 * below. The constructor checks the maximum frame size, builds init parameters that carry static
 * callback delegates, and creates the handle. Each Decode call passes one buffer to the native
 * DecodeFrame. When a picture is ready for display, Decode copies the plane pointers, strides,
 * size and sample aspect ratio into the base-class properties. Those values point into native
 * output buffers and are replaced by the next successful Decode. The base Dispose runs only once
 * and calls the override, which deletes the handle.
 */
using System;
using System.Runtime.ExceptionServices;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
	public class HiH265Decoder : SingleCodecVideoDecoder
	{
		/// <summary>
		/// The delegates are kept in static fields so they stay reachable for the whole process. If
		/// the garbage collector collected them, native code could still hold their function
		/// pointers.
		/// </summary>
		private static readonly HiH265DecoderWrapper.MallocCallback mallocCallback = HiH265DecoderWrapper.GeneralMallocCallback;
		private static readonly HiH265DecoderWrapper.FreeCallback freeCallback = HiH265DecoderWrapper.GeneralFreeCallback;
		private static readonly HiH265DecoderWrapper.LogCallback logCallback = HiH265DecoderWrapper.GeneralLogCallback;
		private static readonly HiH265DecoderWrapper.LogCallback emptyLogCallback = HiH265DecoderWrapper.EmptyLogCallback;

		private IntPtr decoderHandle;

		public HiH265Decoder(Int32 maxWidth, Int32 maxHeight) : base(CommonPixelFormat.YV12_YU12)
		{
			try
			{
				if (maxWidth <= 0)
				{
					throw new ArgumentInvalidException("maxWidth");
				}
				if (maxHeight <= 0)
				{
					throw new ArgumentInvalidException("maxHeight");
				}

				DecodedData = new IntPtr[3];
				Stride = new Int32[3];

				// The thread type depends on the area maxWidth*maxHeight. For example, 1920x1080
				// gives 2,073,600, which is at least 1,000,000, so MULTI_THREAD is chosen.
				// 1280x720 gives 921,600, so SINGLE_THREAD is chosen. Native log messages go to
				// the empty callback and are dropped.
				HiH265DecoderWrapper.InitParams initParams = new HiH265DecoderWrapper.InitParams()
				{
					MallocFxn = HiH265Decoder.mallocCallback,
					FreeFxn = HiH265Decoder.freeCallback,
					LogFxn = emptyLogCallback,
					eThreadType = (maxWidth * maxHeight >= 1000000) ? HiH265DecoderWrapper.ThreadType.MULTI_THREAD : HiH265DecoderWrapper.ThreadType.SINGLE_THREAD,
					eOutputOrder = HiH265DecoderWrapper.OutputOrder.DISPLAY_ORDER,
					iMaxWidth = maxWidth,
					iMaxHeight = maxHeight,
					iMaxRefNum = 2,
					iMaxVPSNum = 1,
					iMaxSPSNum = 1,
					iMaxPPSNum = 1,
					uiBitDepth = 8,
				};

				// Only OK counts as success here. A positive warning code from Create also fails
				// construction.
				Int32 ret = (Int32)HiH265DecoderWrapper.Create(out decoderHandle, initParams);
				if (ret != (Int32)HiH265DecoderWrapper.ReturnCode.OK)
				{
					throw new VideoDecoderCreationException(StreamFormat.H265, new VideoResolution(maxWidth, maxHeight), null);
				}
			}
			catch
			{
				// Releases the handle if Create set one, then rethrows the original exception.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// This attribute lets corrupted-state exceptions raised in native code, such as access
		/// violations, reach the catch blocks below. There they are wrapped as
		/// VideoFrameDecodingException.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public override Boolean Decode(IntPtr encodedData, Int32 encodedDataSize)
		{
			try
			{
				HiH265DecoderWrapper.InArgs inArgs = new HiH265DecoderWrapper.InArgs()
				{
					pStream = encodedData,
					uiStreamLen = (uint)encodedDataSize,
					eDecodeMode = HiH265DecoderWrapper.DecodeMode.DECODE,
				};

				HiH265DecoderWrapper.OutArgs outArgs;
				Int32 ret = (Int32)HiH265DecoderWrapper.DecodeFrame(decoderHandle, inArgs, out outArgs);
				// Only negative codes are errors. Positive codes such as NEED_MORE_BITS or the
				// warning flags pass on to the status check.
				if (ret < (Int32)HiH265DecoderWrapper.ReturnCode.OK)
				{
					throw new VideoFrameDecodingException(encodedDataSize, null);
				}

				// Any status other than GETDISPLAY returns false and leaves every output property,
				// ConsumedBytes included, at its previous value.
				if (outArgs.eDecodeStatus != HiH265DecoderWrapper.DecodeStatus.GETDISPLAY)
				{
					return false;
				}

				ConsumedBytes = (Int32)outArgs.uiBytesConsumed;
				Width = (Int32)outArgs.uiDecWidth;
				Height = (Int32)outArgs.uiDecHeight;

				DecodedData[0] = outArgs.pucOutYUV[0];
				DecodedData[1] = outArgs.pucOutYUV[1];
				DecodedData[2] = outArgs.pucOutYUV[2];
				// The U and V planes share the single chroma stride reported by the decoder.
				Stride[0] = (Int32)outArgs.uiYStride;
				Stride[1] = (Int32)outArgs.uiUVStride;
				Stride[2] = (Int32)outArgs.uiUVStride;

				SarWidth = (Int32)outArgs.uiSarWidth;
				SarHeight = (Int32)outArgs.uiSarHeight;

				return true;
			}
			catch (System.Threading.ThreadAbortException)
			{
				// ThreadAbortException and this method's own decoding exception are rethrown
				// unchanged. Any other exception is wrapped with the input size.
				throw;
			}
			catch (VideoFrameDecodingException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new VideoFrameDecodingException(encodedDataSize, exc);
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			base.Dispose(disposing);

			// Errors from Delete are swallowed. The handle is zeroed in finally so a later call
			// skips deletion.
			if (this.decoderHandle != IntPtr.Zero)
			{
				try
				{
					HiH265DecoderWrapper.Delete(decoderHandle);
				}
				catch
				{
				}
				finally
				{
					this.decoderHandle = IntPtr.Zero;
				}
			}
		}
	};

	public abstract class SingleCodecVideoDecoder : ICheckDisposable, IDisposable
	{
		public abstract Boolean Decode(IntPtr encodedData, Int32 encodedDataSize);

		public Int32 ConsumedBytes { get; protected set; }

		public Int32 Width { get; protected set; }

		public Int32 Height { get; protected set; }

		public CommonPixelFormat PixelFormat { get; private set; }

		public IntPtr[] DecodedData { get; protected set; }

		public Int32[] Stride { get; protected set; }

		public Int32 SarWidth { get; protected set; }

		public Int32 SarHeight { get; protected set; }

		/// <summary>
		/// Falls back to 1.0 when either part is zero, so callers never divide by zero. For
		/// example, 4 and 3 give 1.333.
		/// </summary>
		public Single Sar { get { return ((SarWidth == 0 || SarHeight == 0) ? 1.0f : (Single)SarWidth / SarHeight); } }

		private volatile bool isDisposed = false;
		public bool IsDisposed { get { return isDisposed; } private set { isDisposed = value; } }

		public virtual void Reset()
		{
		}

		/// <summary>
		/// IsDisposed is set only after Dispose(true) returns. If the override throws, the flag
		/// stays false.
		/// </summary>
		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}

			Dispose(true);
			IsDisposed = true;
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public SingleCodecVideoDecoder(CommonPixelFormat pixelFormat)
		{
			this.PixelFormat = pixelFormat;
		}

		private readonly object disposeLockObject = new object();
		public object DisposeLockObject { get { return disposeLockObject; } }
	}
}
