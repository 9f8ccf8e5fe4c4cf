/*
 * Wraps an FFmpeg audio decoder behind managed calls. A constructor fills a WaveFormatEx, then
 * Init allocates the native input buffer, output buffer and packet, SetCodecContext allocates and
 * fills an AVCodecContext, and OpenCodec opens it while holding CodecLock. Decoding copies managed
 * bytes into the native input buffer, points the packet at them and calls avcodec_decode_audio3
 * into the fixed output buffer; the byte[] result overloads then copy that output into a managed
 * array. The managed codecContext copy must be written back with Marshal.StructureToPtr after
 * changes, and decoding and disposal both run under DisposeLockObject with IsDisposed checked
 * before and after taking it.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using Peldatro.AudioVideoFormats;
using System.Runtime.InteropServices;
using static Peldatro.FFmpegWrapper.FFmpeg52;


namespace Peldatro.FFmpegWrapper
{
	public class AudioDecoder : BaseAudioDecoder
	{
		protected WaveFormatEx waveFormat;
		protected uint bitrate;
		protected bool isCodecOpen;

		/// <summary>
		/// Set by Init: 192000 bytes, or 576000 for AAC.
		/// </summary>
		protected int outBufferMaxLength;
		/// <summary>
		/// Managed copy of the native context; it is re-read after avcodec_open and in Dispose, so
		/// between those points it can differ from what FFmpeg holds.
		/// </summary>
		private AVCodecContext codecContext;
		/// <summary>
		/// Together with lastExceptionTime, used to throttle repeated decode errors.
		/// </summary>
		protected Exception lastException;

		public override StreamFormat SrcFormat
		{
			get
			{
				// A zero pointer means opening failed or the decoder was disposed; 0 is returned
				// as the StreamFormat.
				if (codecContextPtr == IntPtr.Zero)
					return 0;

				return codecContext.codec_id.ToStreamFormat();
			}
		}

		public virtual int SrcSamplesPerSec
		{
			get
			{
				// waveFormat is null only after the protected parameterless constructor.
				if (waveFormat == null)
					return 0;

				return waveFormat.nSamplesPerSec;
			}
		}

		public AVSampleFormat SampleFormat { get { return codecContext.sample_fmt; } }

		#region unmanaged resource IntPtrs
		protected IntPtr codecContextPtr = IntPtr.Zero;
		protected IntPtr inBufferPtr = IntPtr.Zero;
		protected IntPtr outBufferPtr = IntPtr.Zero;


		/// <summary>
		/// Grows to the largest packet seen by DecodeFrame and never shrinks.
		/// </summary>
		protected int inBufferMaxLength = 2000;

		protected DateTime lastExceptionTime = DateTime.MinValue;
		#endregion

		/// <summary>
		/// For a subclass that decodes without FFmpeg (b900Decoder BSeriesAudioDecoder): opens no codec.
		/// </summary>
		protected AudioDecoder()
		{
		}

		public AudioDecoder(CodecID srcCodecId, uint bitrate, int samplesPerSec, int channels)
			: this(srcCodecId, bitrate, samplesPerSec, channels, null)
		{
		}

		#region extradata

		protected IntPtr extradataPtr = IntPtr.Zero;
		protected GCHandle extradataGch;
		public override byte[] CodecExtraData
		{
			get
			{
				// Copies the native extradata into a new array, so callers never hold the native
				// buffer; null when there is none.
				if (codecContext.extradata_size > 0 && codecContext.extradata != IntPtr.Zero)
				{
					byte[] data = new byte[codecContext.extradata_size];
					Marshal.Copy(codecContext.extradata, data, 0, codecContext.extradata_size);
					return data;
				}
				return null;
			}
			set
			{
				// Any previous buffer and its handle are freed before a new value is stored.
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
					codecContext.extradata = extradataPtr;
				}

				// When value is null or empty, extradataPtr is zero here, so the native extradata
				// pointer and size are both cleared.
				codecContext.extradata = extradataPtr;
				// Writes the whole struct into codecContextPtr, so the setter needs a live
				// context; OpenCodec and Dispose clear extradata before av_free for this reason.
				Marshal.StructureToPtr(codecContext, codecContextPtr, true);
			}
		}
		#endregion

		#region packet
		protected AVPacket packet;
		protected Type packetType = typeof (AVPacket);
		protected IntPtr packetPtr = IntPtr.Zero;
		#endregion

		public AudioDecoder(CodecID srcCodecId, uint bitrate, int samplesPerSec, int channels, byte[] extradata)
		{
			try
			{
				// Init, SetCodecContext and OpenCodec must run in this order; if any fails,
				// Dispose frees whatever was allocated and the error is wrapped in
				// AudioDecoderCreationException.
				this.bitrate = bitrate;

				waveFormat = new WaveFormatEx();
				waveFormat.nSamplesPerSec = samplesPerSec;
				waveFormat.nChannels = (short) channels;

				Init(srcCodecId);
				SetCodecContext(srcCodecId, extradata);
				OpenCodec(srcCodecId);
			}
			catch (Exception ex)
			{
				Dispose();
				throw new AudioDecoderCreationException(ex);
			}
		}

		public AudioDecoder(CodecID srcCodecId, int formatTag, int samplesPerSec, int bitsPerSample, int channels)
		{
			try
			{
				waveFormat = new WaveFormatEx();
				waveFormat.wFormatTag = (AudioFormatTag) formatTag;
				waveFormat.nSamplesPerSec = samplesPerSec;
				waveFormat.wBitsPerSample = (short) bitsPerSample;
				waveFormat.nChannels = (short) channels;
				// Bytes per sample are rounded up, then multiplied by channels: 12 bits and 2
				// channels give ceil(1.5)*2 = 4.
				waveFormat.nBlockAlign = (short) (Math.Ceiling(waveFormat.wBitsPerSample/8.0)*waveFormat.nChannels);

				Init(srcCodecId);
				SetCodecContext(srcCodecId, null);
				OpenCodec(srcCodecId);
			}
			catch (Exception ex)
			{
				Dispose();
				throw new AudioDecoderCreationException(ex);
			}
		}

		public AudioDecoder(CodecID srcCodecId, WaveFormatEx waveFormat)
			: this(srcCodecId, waveFormat, 0, null)
		{
		}

		public AudioDecoder(CodecID srcCodecId, WaveFormatEx waveFormat, uint bitrate, byte[] extradata)
		{
			try
			{
				// The given WaveFormatEx is stored as is and read by SetCodecContext.
				this.waveFormat = waveFormat;
				this.bitrate = bitrate;

				Init(srcCodecId);
				SetCodecContext(srcCodecId, extradata);
				OpenCodec(srcCodecId);
			}
			catch (Exception ex)
			{
				Dispose();
				throw new AudioDecoderCreationException(ex);
			}
		}

		protected void SetCodecContext(CodecID srcCodecId, byte[] extradata)
		{
			codecContextPtr = FFmpeg52.avcodec_alloc_context();
			// Native defaults are read first so only the fields below are overridden.
			codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));
			codecContext.codec_type = AVMediaType.AVMEDIA_TYPE_AUDIO;
			codecContext.codec_id = srcCodecId;
			codecContext.codec_tag = (uint) waveFormat.wFormatTag;


			codecContext.sample_rate = waveFormat.nSamplesPerSec;
			codecContext.channels = waveFormat.nChannels;
			codecContext.block_align = waveFormat.nBlockAlign;
			codecContext.bits_per_coded_sample = waveFormat.wBitsPerSample;
			codecContext.bit_rate = (int) bitrate;
			// A zero bitrate is derived from the format: 44100 Hz, 16 bits and 2 channels give
			// 1411200; without bits per sample, nAvgBytesPerSec*8 is used.
			if (codecContext.bit_rate == 0 && waveFormat.wBitsPerSample > 0)
				codecContext.bit_rate = codecContext.sample_rate*waveFormat.wBitsPerSample*codecContext.channels;

			if (codecContext.bit_rate == 0)
				codecContext.bit_rate = waveFormat.nAvgBytesPerSec*8;

			// The extradata setter already writes the struct to native memory; the write below
			// stores it again after that.
			CodecExtraData = extradata;

			Marshal.StructureToPtr(codecContext, codecContextPtr, false);
		}

		protected void Init(CodecID codecId)
		{
			// FFmpeg52.Init runs before any other FFmpeg call made here.
			FFmpeg52.Init();

			inBufferPtr = Marshal.AllocHGlobal(inBufferMaxLength);


			int bpsMaxValue = 1;
			if (codecId == CodecID.CODEC_ID_AAC)
				bpsMaxValue = 3;

			outBufferMaxLength = 192000*bpsMaxValue;
			outBufferPtr = Marshal.AllocHGlobal(outBufferMaxLength);

			// av_init_packet fills the native packet with defaults, which are read back so later
			// StructureToPtr writes keep them.
			packetPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(packetType));
			FFmpeg52.av_init_packet(packetPtr);
			packet = (AVPacket) Marshal.PtrToStructure(packetPtr, packetType);
		}

		protected void OpenCodec(CodecID codecId)
		{
			IntPtr decoderPtr = FFmpeg52.GetDecoder(codecId);

			try
			{
				// Allocates a bare context when SetCodecContext has not run.
				if (codecContextPtr == IntPtr.Zero)
				{
					codecContextPtr = avcodec_alloc_context();
				}
				// If CodecLock is not obtained within CodecLockTimeout, the context is freed and
				// OpenCodecTimeoutException is thrown, which the outer catch wraps into
				// CodecOpeningException with code 0.
				if (CodecLock.WaitOne(CodecLockTimeout, false))
				{
					try
					{
						try
						{
							int ret = avcodec_open(codecContextPtr, decoderPtr);
							if (ret < 0)
								throw new CodecOpeningException(codecId.ToString(), ret);
							isCodecOpen = true;
							// Re-read because opening fills fields such as sample_fmt that
							// SampleFormat reports.
							codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));
						}
						catch
						{
							// If opening fails (no decoder for the codec, or parameters it refuses), the
							// extradata and the context are freed, the pointer is cleared, isCodecOpen stays
							// false and the failure goes to the caller.
							CodecExtraData = null;
							FFmpeg52.av_free(codecContextPtr);
							codecContextPtr = IntPtr.Zero;
							throw;
						}
					}
					finally
					{
						// The lock is released whether opening succeeded or threw.
						CodecLock.Set();
					}
				}
				else
				{
					CodecExtraData = null;
					FFmpeg52.av_free(codecContextPtr);
					codecContextPtr = IntPtr.Zero;
					throw new OpenCodecTimeoutException(codecId.ToString());
				}
			}
			catch (CodecOpeningException ex)
			{
				// CodecOpeningException passes through as is; every other exception is wrapped.
				throw ex;
			}
			catch (Exception ex)
			{
				throw new CodecOpeningException(codecId.ToString(), 0, ex);
			}
		}

		#region DecodeFrame
		public virtual int DecodeFrame(byte[] inBuffer, ref byte[] outBuffer)
		{
			return DecodeFrame(inBuffer, inBuffer.Length, ref outBuffer, 0);
		}

		public override int DecodeFrame(byte[] encodedData, int encodedDataLength, ref byte[] decodedData, int encodedDataOffset = 0)
		{
			if (IsDisposed) return 0;
			lock (DisposeLockObject)
			{
				if (IsDisposed) return 0;
				// Input larger than the native buffer replaces it: a 3500-byte packet against 2000
				// bytes reallocates 3500.
				if (encodedDataLength > inBufferMaxLength)
				{
					Marshal.FreeHGlobal(inBufferPtr);
					inBufferPtr = Marshal.AllocHGlobal(encodedDataLength);
					inBufferMaxLength = encodedDataLength;
				}
				Marshal.Copy(encodedData, encodedDataOffset, inBufferPtr, encodedDataLength);
				// The nested call takes DisposeLockObject again on the same thread, which lock
				// allows.
				return DecodeFrame(inBufferPtr, encodedDataLength, ref decodedData);
			}
		}

		public override int DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, ref byte[] decodedData)
		{
			int decodedDataLength = 0;
			if (IsDisposed) return 0;
			lock (DisposeLockObject)
			{
				if (IsDisposed) return 0;
				try
				{
					IntPtr decodedDataPtr = DecodeFrame(encodedDataPtr, encodedDataLength, out decodedDataLength);
					// decodedData is only grown, never shrunk, so the return value gives the valid
					// byte count; a null decodedData throws here and ends as a published error
					// returning 0.
					if (decodedDataPtr != IntPtr.Zero && decodedDataLength > 0)
					{
						if (decodedDataLength > decodedData.Length)
							decodedData = new byte[decodedDataLength];
						Marshal.Copy(decodedDataPtr, decodedData, 0, decodedDataLength);
					}
					else
						decodedDataLength = 0;
				}
				catch (Exception ex)
				{
					// Errors are published rather than thrown; the caller sees only 0.
					ExceptionManager.Publish(ex);
					return 0;
				}
			}
			return decodedDataLength;
		}

		public virtual IntPtr DecodeFrame(byte[] inBuffer, out int outBufferLength)
		{
			return DecodeFrame(inBuffer, inBuffer.Length, out outBufferLength, 0);
		}
		
		public override IntPtr DecodeFrame(byte[] encodedData, int encodedDataLength, out int decodedDataLength, int encodedDataOffset = 0)
		{
			decodedDataLength = 0;
			if (IsDisposed) return IntPtr.Zero;
			// Null or empty input returns zero without touching FFmpeg.
			if (encodedData == null || encodedDataLength == 0)
				return IntPtr.Zero;
			lock (DisposeLockObject)
			{
				if (IsDisposed) return IntPtr.Zero;
				if (encodedDataLength > inBufferMaxLength)
				{
					Marshal.FreeHGlobal(inBufferPtr);
					inBufferPtr = Marshal.AllocHGlobal(encodedDataLength);
					inBufferMaxLength = encodedDataLength;
				}
				Marshal.Copy(encodedData, encodedDataOffset, inBufferPtr, encodedDataLength);
				return DecodeFrame(inBufferPtr, encodedDataLength, out decodedDataLength);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public override IntPtr DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, out int decodedDataLength)
		{
			decodedDataLength = 0;
			if (IsDisposed) return IntPtr.Zero;
			lock (DisposeLockObject)
			{
				if (IsDisposed) return IntPtr.Zero;
				try
				{
					// The packet points at the caller's memory, which must stay valid for this
					// call.
					packet.data = encodedDataPtr;
					packet.size = encodedDataLength;

					Marshal.StructureToPtr(packet, packetPtr, true);

					// In, the output capacity; out, the number of bytes decoded.
					decodedDataLength = outBufferMaxLength;
					int decodedCount = avcodec_decode_audio3(codecContextPtr, outBufferPtr, ref decodedDataLength, packetPtr);

					// The returned pointer is the shared output buffer, overwritten by the next
					// decode, so callers must copy it first.
					if (decodedCount > 0 && decodedDataLength > 0)
						return outBufferPtr;
				}
				catch (ThreadAbortException)
				{
					return IntPtr.Zero;
				}
				catch (Exception ex)
				{
					var exception = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
					// The first error, a different type, or the same type after more than a minute
					// is thrown; otherwise zero is returned quietly, so two access violations 30
					// seconds apart throw once.
					if (lastException == null || 
						lastException.GetType() != exception.GetType() || 
						(DateTime.Now - lastExceptionTime).TotalMinutes > 1)
					{
						lastExceptionTime = DateTime.Now;
						lastException = exception;
						throw new AudioDecodingException(codecContext.codec_id, encodedDataLength, lastException);
					}
				}
			}
			decodedDataLength = 0;
			return IntPtr.Zero;
		}

		/// <summary>
		/// Reads the native context and hands its extradata to the parser; only AAC is parsed.
		/// </summary>
		public static void ParseExtraData(IntPtr codecContextPtr)
		{
			AVCodecContext codecContext = (AVCodecContext) Marshal.PtrToStructure(codecContextPtr, typeof (AVCodecContext));
			ParseExtraData(codecContext);
		}

		public static void ParseExtraData(AVCodecContext codecContext)
		{
			if (codecContext.extradata_size > 0)
			{
				byte[] extradata = new byte[codecContext.extradata_size];

				Marshal.Copy(codecContext.extradata, extradata, 0, extradata.Length);
				ParseExtraData(codecContext.codec_id, extradata);
			}
		}

		public static void ParseExtraData(CodecID codecId, byte[] extradata)
		{
			if (codecId == CodecID.CODEC_ID_AAC)
				Peldatro.AudioVideoFormats.AAC.AACCore.ParseExtraData(extradata);
		}

		public void ParseFrame(byte[] frame, int length, object codecSpecific = null)
		{
			// Passes the current extradata bytes as codecSpecific.
			ParseFrame(frame, length, codecContext.codec_id, CodecExtraData);
		}

		public static void ParseFrame(byte[] frame, int length, CodecID codecId, object codecSpecific = null)
		{
			// Codecs other than AAC are left unparsed.
			if (codecId == CodecID.CODEC_ID_AAC)
				Peldatro.AudioVideoFormats.AAC.AACCore.ParseFrame(frame, length, codecSpecific);
		}

		#endregion

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (IsDisposed) return;
			lock (DisposeLockObject)
			{
				if (IsDisposed) return;

				base.Dispose(disposing);

				//декодер
				if (codecContextPtr != IntPtr.Zero)
				{
					try
					{
						// Extradata is cleared while the context is still allocated, since the
						// setter writes into it.
						CodecExtraData = null;
						FFmpeg52.avcodec_flush_buffers(codecContextPtr);

						// Re-read so coded_frame reflects FFmpeg's current value.
						codecContext = (AVCodecContext)Marshal.PtrToStructure(codecContextPtr, typeof(AVCodecContext));
						if (codecContext.coded_frame != IntPtr.Zero)
							FFmpeg52.av_freep(codecContext.coded_frame);
						// Closed only if it was opened; if CodecLock times out, close is skipped
						// but the context is still freed, and a non-zero close result is
						// published.
						if (isCodecOpen)
						{
							int closeResult = 0;
							if (CodecLock.WaitOne(CodecLockTimeout, false))
							{
								try
								{
									closeResult = avcodec_close(codecContextPtr);
								}
								finally
								{
									CodecLock.Set();
									if (closeResult != 0)
										ExceptionManager.Publish(new AudioDecoderDisposeException("codecContextPtr",
																				  new CloseCodecException(codecContext.codec_id.ToStreamFormat(), closeResult)));
								}
							}
						}

						FFmpeg52.av_free(codecContextPtr);
					}
					catch (Exception ex)
					{
						var exception = ex is AccessViolationException ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
						ExceptionManager.Publish(new AudioDecoderDisposeException("codecContextPtr", exception));
					}
					finally
					{
						// Cleared even when freeing threw, so it is never freed twice.
						codecContextPtr = IntPtr.Zero;
					}
				}
				// Each buffer is freed in its own try, so one failure does not stop the others.
				if (inBufferPtr != IntPtr.Zero)
				{
					try
					{
						Marshal.FreeHGlobal(inBufferPtr);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new AudioDecoderDisposeException("inBufferPtr", ex));
					}
					finally
					{
						inBufferPtr = IntPtr.Zero;
					}
				}
				if (outBufferPtr != IntPtr.Zero)
				{
					try
					{
						Marshal.FreeHGlobal(outBufferPtr);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new AudioDecoderDisposeException("outBufferPtr", ex));
					}
					finally
					{
						outBufferPtr = IntPtr.Zero;
					}
				}
				if (packetPtr != IntPtr.Zero)
				{
					try
					{
						// The packet came from AllocCoTaskMem in Init, so it is released with
						// FreeCoTaskMem.
						Marshal.FreeCoTaskMem(packetPtr);
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new AudioDecoderDisposeException("packetPtr", ex));
					}
					finally
					{
						packetPtr = IntPtr.Zero;
					}
				}
			}
		}
	}
}
