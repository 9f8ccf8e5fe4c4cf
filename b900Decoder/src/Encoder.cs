/*
 * Wraps a native audio encoder handle and two unmanaged buffers: a copy of the audio settings
 * structure and a 1024-byte output buffer. The constructor creates the handle first and throws
 * AudioEncoderInitException if that fails. EncodeAudioFrame returns the same output buffer each
 * time, so its contents hold only until the next call. Dispose frees the buffers and then releases
 * the handle.
 */
using Peldatro.BSeries.CamSettings;
using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace b900Decoder
{
	public class Encoder : IDisposable
	{
		#region import native methods
		[DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr HHAudio_InitEncoder();
		[DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
		public static extern int HHAudio_ReleaseEncoder([In] IntPtr pDecoder);
		[DllImport("HH5KDecoder.dll", CharSet = CharSet.Auto)]
		public static extern int HHAudio_GetEncodeInfo([In] IntPtr pEncoder, [In] UInt32 nAudioEncodeType, IntPtr pAVInfo, IntPtr pFrameInfo);
		[DllImport("HH5KDecoder.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern int HHAudio_EncodeData([In] IntPtr pEncoder, [In] IntPtr pDecBuf, [In] int lDecSize, [In] IntPtr pEncBuffer, out int lEncSize, [In] IntPtr pAVInfo);
		#endregion

		private uint encodedFramesCount = 0;

		private IntPtr outBufferPtr = IntPtr.Zero;
		private IntPtr audioEncoderPtr = IntPtr.Zero;
		private IntPtr extFrameAudioPtr = IntPtr.Zero;

		public Encoder(EXT_FRAME_AUDIO extFrameAudio)
		{
			try
			{
				audioEncoderPtr = HHAudio_InitEncoder();
				if (audioEncoderPtr == IntPtr.Zero)
				{
					throw new AudioEncoderInitException();
				}
			}
			catch (AudioEncoderInitException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new AudioEncoderInitException(ex);
			}

			var extFrameAudioSize = Marshal.SizeOf(extFrameAudio);
			extFrameAudioPtr = Marshal.AllocHGlobal(extFrameAudioSize);
			// The settings are marshalled once here and passed by pointer on every encode call.
			Marshal.StructureToPtr(extFrameAudio, extFrameAudioPtr, true);

			outBufferPtr = Marshal.AllocHGlobal(1024);
		}

		[HandleProcessCorruptedStateExceptions]
		public IntPtr EncodeAudioFrame(IntPtr rawBufferPtr, int rawBufferSize, out int outBufferSize)
		{
			outBufferSize = 0;

			// After Dispose both pointers are zero, so the call returns IntPtr.Zero with
			// outBufferSize 0.
			if (audioEncoderPtr != IntPtr.Zero && outBufferPtr != IntPtr.Zero)
			{
				encodedFramesCount++;

				// outBufferSize comes from the native encoder; callers treat a size of zero as no
				// output.
				HHAudio_EncodeData(audioEncoderPtr, rawBufferPtr, rawBufferSize, outBufferPtr, out outBufferSize, extFrameAudioPtr);

				return outBufferPtr;
			}

			return IntPtr.Zero;
		}

		public void Dispose()
		{
			// Each pointer is zeroed in a finally block, so a repeated Dispose skips whatever has
			// already been released.
			if (outBufferPtr != IntPtr.Zero)
			{
				try
				{
					Marshal.FreeHGlobal(outBufferPtr);
				}
				finally
				{
					outBufferPtr = IntPtr.Zero;
				}
			}

			if (extFrameAudioPtr != IntPtr.Zero)
			{
				try
				{
					Marshal.FreeHGlobal(extFrameAudioPtr);
				}
				finally
				{
					extFrameAudioPtr = IntPtr.Zero;
				}
			}

			if (audioEncoderPtr != IntPtr.Zero)
			{
				try
				{
					HHAudio_ReleaseEncoder(audioEncoderPtr);
				}
				finally
				{
					audioEncoderPtr = IntPtr.Zero;
				}
			}
		}
	}
}
