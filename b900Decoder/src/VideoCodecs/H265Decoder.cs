/*
 * Decodes H.265 data into planar YUV 4:2:0 pictures through a native decoder handle. The
 * constructor checks the size limits and creates a single-threaded decoder that outputs in display
 * order. It disposes itself if any step fails. On success, Decode publishes the picture size,
 * three plane pointers and their strides, the sample aspect ratio and the bytes consumed through
 * base-class properties.
 */
using Peldatro.FFmpegWrapper;
using Peldatro;
using System;
using System.Runtime.ExceptionServices;

namespace b900Decoder.VideoCodecs
{
	public class H265Decoder : SingleCodecVideoDecoder
	{
		#region private fields

		private IntPtr decoderHandle = IntPtr.Zero;

		/// <summary>
		/// The delegates are kept in static fields so they stay reachable while native code may
		/// call them; a collected delegate would leave the decoder with dangling callbacks.
		/// </summary>
		private static H265DecoderWrapper.MallocCallback mallocCallback = new H265DecoderWrapper.MallocCallback(H265DecoderWrapper.GeneralMallocCallback);
		private static H265DecoderWrapper.FreeCallback freeCallback = new H265DecoderWrapper.FreeCallback(H265DecoderWrapper.GeneralFreeCallback);
		private static H265DecoderWrapper.LogCallback logCallback = new H265DecoderWrapper.LogCallback(H265DecoderWrapper.GeneralLogCallback);
		private static H265DecoderWrapper.LogCallback emptyLogCallback = new H265DecoderWrapper.LogCallback(H265DecoderWrapper.EmptyLogCallback);

		#endregion
		#region constructor

		public H265Decoder(int maxWidth, int maxHeight) : base(CommonPixelFormat.YUV420P)
		{
			try
			{
				if (maxWidth <= 0)
				{
					throw new ArgumentInvalidException(ExtensionMethods.NameOf(() => maxWidth));
				}
				if (maxHeight <= 0)
				{
					throw new ArgumentInvalidException(ExtensionMethods.NameOf(() => maxHeight));
				}

				DecodedData = new IntPtr[3];
				Stride = new int[3];

				var InitParams = new H265DecoderWrapper.InitParams();

				InitParams.MallocFxn = mallocCallback;
				InitParams.FreeFxn = freeCallback;
				// emptyLogCallback is passed as the log function rather than logCallback.
				InitParams.LogFxn = emptyLogCallback;
				InitParams.eThreadType = H265DecoderWrapper.ThreadType.SINGLE_THREAD;
				InitParams.eOutputOrder = H265DecoderWrapper.OutputOrder.DISPLAY_ORDER;
				InitParams.iMaxWidth = maxWidth;
				InitParams.iMaxHeight = maxHeight;
				InitParams.iMaxRefNum = 1;

				H265DecoderWrapper.ReturnCode Params = H265DecoderWrapper.Create(out decoderHandle, InitParams);

				if (Params != H265DecoderWrapper.ReturnCode.ERROR_NONE)
				{
					throw new VideoDecoderInitException();
				}
			}
			catch
			{
				// Dispose runs here because a throwing constructor never returns the object to the
				// caller, so a handle already created would otherwise never be released.
				Dispose();

				throw;
			}
		}

		#endregion

		#region decode method

		[HandleProcessCorruptedStateExceptions]
		public override bool Decode(IntPtr encodedData, int encodedDataSize)
		{
			try
			{
				H265DecoderWrapper.InArgs inArgs = new H265DecoderWrapper.InArgs();

				inArgs.eDecodeMode = H265DecoderWrapper.DecodeMode.DECODE;
				inArgs.pStream = encodedData;
				inArgs.uiStreamLen = (uint)encodedDataSize;

				H265DecoderWrapper.OutArgs outArgs;

				H265DecoderWrapper.ReturnCode ret = H265DecoderWrapper.DecodeFrame(decoderHandle, inArgs, out outArgs);

				// A negative return code throws; a status other than SUCCEED returns false and
				// leaves the previous output properties unchanged.
				if (ret < 0)
				{
					throw new VideoFrameDecodingException(encodedDataSize);
				}

				if (outArgs.eDecodeStatus != H265DecoderWrapper.DecodeStatus.SUCCEED)
				{
					return false;
				}

				ConsumedBytes = (int)outArgs.uiBytesConsumed;

				Width = (int)outArgs.uiDecWidth;
				Height = (int)outArgs.uiDecHeight;

				DecodedData[0] = outArgs.pucOutYUV[0];
				DecodedData[1] = outArgs.pucOutYUV[1];
				DecodedData[2] = outArgs.pucOutYUV[2];

				// The U and V planes share one stride, since in 4:2:0 both chroma planes have the
				// same width.
				Stride[0] = (int)outArgs.uiYStride;
				Stride[1] = (int)outArgs.uiUVStride;
				Stride[2] = (int)outArgs.uiUVStride;

				SarWidth = (int)outArgs.uiSarWidth;
				SarHeight = (int)outArgs.uiSarHeight;

				return true;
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
				// Any other exception, including access violations, is wrapped together with the
				// input size.
				throw new VideoFrameDecodingException(encodedDataSize, ex);
			}
		}

		#endregion
		#region dispose

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Delete errors are swallowed and the handle is zeroed in either case, so a second
			// Dispose does no native work.
			if (decoderHandle != IntPtr.Zero)
			{
				try
				{
					try
					{
						H265DecoderWrapper.Delete(decoderHandle);
					}
					catch
					{ }
				}
				finally
				{
					decoderHandle = IntPtr.Zero;
				}
			}
		}

		#endregion
	}
}
