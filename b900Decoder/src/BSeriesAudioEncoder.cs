/*
 * Encodes raw audio frames through a native encoder and returns the result either as one block or
 * cut into fixed-size subframes, each with a small header in front. The byte-array EncodeFrame
 * copies the caller's samples into a reusable unmanaged buffer and calls the pointer overload,
 * which forwards to Encoder. It then copies or repacks the native output into the caller's array.
 * Both overloads lock on isDisposed. Repeated errors of the same type within a minute are
 * swallowed rather than rethrown.
 */
using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Peldatro.FFmpegWrapper;
using Peldatro.BSeries.CamSettings;

namespace b900Decoder
{
	public class BSeriesAudioEncoder : AudioEncoder
	{
		private Encoder nativeEncoder;

		/// <summary>
		/// Заголовок субфрейма
		/// [0] - 0
		/// [1] - всегда 1
		/// [2] - SubframeSize / 2
		/// [3] - 0
		/// </summary>
		private byte[] subframeHeader;
		/// <summary>
		/// subframeTotal and compoundframeSize are computed once, from the first encoded frame
		/// after construction or Reset, and reused for every later frame.
		/// </summary>
		private int subframeTotal, compoundframeSize;
		public int SubframeSize { get; set; }  // - размер субфрейма в байтах, без заголовка

		public BSeriesAudioEncoder(EXT_FRAME_AUDIO extFrameAudio)
		{
			nativeEncoder = new Encoder(extFrameAudio);

			// Zero makes the first EncodeFrame call allocate the unmanaged sample buffer.
			sampleSize = 0;
		}

		public override void Reset()
		{
			base.Reset();
			subframeHeader = null;
			subframeTotal = compoundframeSize = 0;
		}

		public override int EncodeFrame(byte[] rawBuffer, int rawBufferLength, ref byte[] encodedBuffer)
		{
			int encodedBufferLength = 0;
			// Monitor locks are reentrant, so the nested call to the pointer overload, which takes
			// the same lock, does not deadlock.
			lock (isDisposed)
			{
				if ((bool)isDisposed)
				{
					return 0;
				}

				// The unmanaged sample buffer only grows: it is reallocated when a frame is larger
				// than any before it and reused otherwise.
				if (rawBufferLength > sampleSize)
				{
					if (samplesPtr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(samplesPtr);
						samplesPtr = IntPtr.Zero;
					}

					sampleSize = rawBufferLength;

					samplesPtr = Marshal.AllocHGlobal(sampleSize);
				}

				Marshal.Copy(rawBuffer, 0, samplesPtr, rawBufferLength);

				try
				{
					IntPtr encodedBufferPtr = EncodeFrame(samplesPtr, rawBufferLength, out encodedBufferLength);

					if (encodedBufferLength > 0 && encodedBufferPtr != IntPtr.Zero)
					{
						if (SubframeSize == 0)
						{
							if (encodedBuffer.Length < encodedBufferLength)
							{
								encodedBuffer = new byte[encodedBufferLength];
							}

							Marshal.Copy(encodedBufferPtr, encodedBuffer, 0, encodedBufferLength);
						}
						else
						{
							try
							{
								if (subframeHeader == null)
								{
									subframeHeader = new byte[4];
									subframeHeader[1] = 1;
									subframeHeader[2] = (byte)(SubframeSize / 2);
									// Example: 164 bytes of native output with SubframeSize 80
									// gives (164 - 4) / 80 = 2 subframes and a compound frame of
									// (80 + 4) * 2 = 168 bytes; bytes beyond whole subframes are
									// dropped.
									subframeTotal = (encodedBufferLength - subframeHeader.Length) / SubframeSize;
									compoundframeSize = (SubframeSize + subframeHeader.Length) * subframeTotal;
								}

								if (encodedBuffer.Length < compoundframeSize)
								{
									encodedBuffer = new byte[compoundframeSize];
								}

								// Reading starts after the first four bytes of the native output,
								// and each subframe is written as a copy of the header followed by
								// SubframeSize bytes.
								var encodedBufferPtrOffset = subframeHeader.Length;
								var encodedBufferOffset = 0;
								for (int i = 0; i < subframeTotal; i++)
								{
									Buffer.BlockCopy(subframeHeader, 0, encodedBuffer, encodedBufferOffset, subframeHeader.Length);
									encodedBufferOffset += subframeHeader.Length;

									Marshal.Copy(new IntPtr(encodedBufferPtr.ToInt64() + encodedBufferPtrOffset), encodedBuffer, encodedBufferOffset, SubframeSize);

									encodedBufferPtrOffset += SubframeSize;
									encodedBufferOffset += SubframeSize;
								}

								encodedBufferLength = compoundframeSize;
							}
							catch (System.Threading.ThreadAbortException)
							{
								;
							}
							catch (Exception ex)
							{
								throw new CompoundAudioFrameBuildException(subframeTotal, encodedBufferLength, ex);
							}
						}
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					;
				}
				catch (AudioEncodingException)
				{
					throw;
				}
				catch (Exception ex)
				{
					// The exception is rethrown only if its type differs from the last one or more
					// than a minute has passed; otherwise it is swallowed, so a failing stream
					// does not throw on every frame.
					if (lastException == null || lastException.GetType() != ex.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1.0d)
					{
						lastExceptionTime = DateTime.Now;
						lastException = ex;
						throw new AudioEncodingException(lastException);
					}
				}
			}

			// In subframe mode the returned length is compoundframeSize, the subframes with their
			// headers.
			return encodedBufferLength;
		}

		[HandleProcessCorruptedStateExceptions]
		public override IntPtr EncodeFrame(IntPtr rawBufferPtr, int rawBufferLength, out int encodedBufferLength)
		{
			encodedBufferLength = 0;

			lock (isDisposed)
			{
				if ((bool)isDisposed)
				{
					return IntPtr.Zero;
				}

				try
				{
					IntPtr encodedBufferPtr = nativeEncoder.EncodeAudioFrame(rawBufferPtr, rawBufferLength, out encodedBufferLength);

					if (encodedBufferLength > 0 && encodedBufferPtr != IntPtr.Zero)
					{
						return encodedBufferPtr;
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					;
				}
				catch (Exception ex)
				{
					// Access violations from native code are reported as FFmpegInternalException,
					// so the throttle compares them as one type.
					var __ex = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;

					if (lastException == null || lastException.GetType() != __ex.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1.0d)
					{
						lastExceptionTime = DateTime.Now;
						lastException = __ex;
						throw new AudioEncodingException(lastException);
					}
				}
			}

			return IntPtr.Zero;
		}

		public override void Dispose()
		{
			base.Dispose();

			if (nativeEncoder != null)
			{
				try
				{
					nativeEncoder.Dispose();
					nativeEncoder = null;
				}
				catch 
				{
				}
			}
		}
	}
}
