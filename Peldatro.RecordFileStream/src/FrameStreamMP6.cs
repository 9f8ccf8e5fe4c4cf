/*
 * Reads recorded MP6-style video and audio files frame by frame over the base class's stream.
 * OpenFile checks the four-byte magic, skips any file header, records firstFramePosition, and
 * reads the first video frame to learn its extended header and the frame rate. The format, size
 * and encoding properties prefer a frame's extended header and fall back to codes in the file
 * header. GetNextFrame, SeekTime and GetFrameStatistic all walk the same layout of a basic header
 * followed by a payload of nByteNum bytes, share the frame_content buffer, and feed the
 * intra-frame index through RegFramePosition. Each scan runs under lock(stream), and the scans
 * other than GetNextFrame put the read position back when they finish.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using log4net;
using log4net.Config;
using log4net.Util;

using DirectShowLib;
using VideoSource;

using Peldatro.BSeries.CamSettings;
using Peldatro.CameraStream;

using Peldatro.RecordFileStream;

namespace Peldatro.RecordFileStream
{
	public class FrameStreamMP6 : FrameStream
	{
		/// <summary>
		/// Becomes true once an audio extended header is known, either from a successful search in
		/// ExtAudioFrameHead or because a scan has already set firstAudioFrameTimestamp; after that
		/// the getter never scans again.
		/// </summary>
		private bool isAudioFrameWasSearched = false;
		/// <summary>
		/// True only while the getter's search runs, so a nested read during that search returns
		/// the stored field instead of starting a second scan.
		/// </summary>
		private bool isAudioFrameSearched = false;

		/// <summary>
		/// These hold raw nTimestamp values; zero means "not seen yet", so a genuine zero timestamp
		/// is indistinguishable from no frame.
		/// </summary>
		public uint firstVideoFrameTimestamp = 0;
		public uint maxVideoFrameTimestamp = 0;
		public uint firstAudioFrameTimestamp = 0;
		public uint maxAudioFrameTimestamp = 0;

		/// <summary>
		/// Either 25 or 30, set by CalculateVideoFrameRate only when the first video frame has no
		/// extended header; otherwise it stays 0.
		/// </summary>
		private int videoTimestampPerSec;

		/// <summary>
		/// Replaced only when the magic is "HHDV" and the whole header reads; otherwise the
		/// fallback tables below read this initial instance.
		/// </summary>
		protected MP6_FILE_HEAD fileHead = new MP6_FILE_HEAD();
		/// <summary>
		/// The first four file bytes as ASCII; OpenFile uses "HHDV" and "MYAV" to choose how much
		/// header to skip.
		/// </summary>
		public string fileMagicFlag = "";
		public _EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new _EXT_FRAME_VIDEO_HEAD();
		public _EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new _EXT_FRAME_AUDIO_HEAD();

		public _EXT_FRAME_VIDEO_HEAD ExtVideoFrameHead
		{
			get { return extVideoFrameHead; }
			// Clears videoResolution so that no value derived from the previous header survives
			// the change.
			set
			{
				extVideoFrameHead = value;
				videoResolution = null;
			}
		}

		public _EXT_FRAME_AUDIO_HEAD ExtAudioFrameHead
		{
			get
			{
				if (!isAudioFrameSearched)
				{
					isAudioFrameSearched = true;

					// A scan that already met an audio frame has stored its header, so no search
					// is needed in that case.
					isAudioFrameWasSearched |= firstAudioFrameTimestamp != 0;

					if (!isAudioFrameWasSearched)
					{
						// The search moves the stream, so the frame position is saved and restored
						// afterwards.
						var oldFramePosition = StreamPosition;

						using (var frame = GetEmptyFrame())
						{
							if (frame is MP6Frame && this.GetFirstFrame(frame, FrameType.Audio))
							{
								this.extAudioFrameHead = (frame as MP6Frame).ExtAudioFrameHead;

								isAudioFrameWasSearched = true;
							}
						}


						this.StreamPosition = oldFramePosition;
					}

					// A search that finds no audio frame leaves isAudioFrameWasSearched false, so
					// the next read searches again.
					isAudioFrameSearched = false;
				}

				return extAudioFrameHead;
			}
			set
			{
				extAudioFrameHead = value;
			}
		}

		public SortedList<uint, uint> VideoFramesTimestamps
		{
			get;
			protected set;
		}

		public SortedList<uint, uint> AudioFramesTimestamps
		{
			get;
			protected set;
		}

		public int VideoTimestampPerSec
		{
			get { return videoTimestampPerSec; }
		}

		public int AudioTimestampPerSec
		{
			get
			{
				// This reads the field directly and so starts no search, although
				// NativeAudioFormat below goes through the searching getter.
				if (extAudioFrameHead.CheckExtFlag())
				{
					switch (NativeAudioFormat)
					{
						case Peldatro.AudioVideoFormats.StreamFormat.PCMU: //G.711 ulaw
							return 30;

						default:
							return 25;
					}
				}
				else
				{
					return 20;
				}
			}
		}

		public override DateTime LastFrameTime
		{
			get
			{
				// MinValue marks "not computed". SeekTime(MaxValue) finds no intra frame at or
				// past MaxValue, so it scans to the end and returns the largest frame time it saw.
				if (this.lastFrameTime == DateTime.MinValue)
				{
					this.lastFrameTime = this.SeekTime(DateTime.MaxValue);
				}

				return this.lastFrameTime;
			}
		}

		public override Int64 Duration
		{
			get
			{
				// Zero counts as "not computed", so a file whose first and last frames share a
				// time is recomputed on every read.
				if (this.duration == 0 && this.FirstFrameTime != DateTime.MinValue && this.LastFrameTime != DateTime.MinValue)
				{
					// The field is already filled here because the LastFrameTime getter was just
					// evaluated in the condition.
					this.duration = (Int64)(this.lastFrameTime-this.FirstFrameTime).TotalMilliseconds;
				}

				return this.duration;
			}
		}

		public override Int32 VideoFrameWidth
		{
			get
			{
				if (extVideoFrameHead.CheckExtFlag())
				{
					return extVideoFrameHead.szFrameInfo.nVideoWidth;
				}

				// Without an extended header the size comes from a fixed table keyed by
				// majorVideoType, e.g. 0x16 gives 176 by 144; unknown codes give 0.
				switch (this.fileHead.majorVideoType)
				{
					case 0x13:
						return 640; //960H_PAL
					case 0x1:
					case 0x10:
					case 0x11:
					case 0x18:
					case 0x19:
						return 704; //D1_PAL
					case 0x2: case 0x12: case 0x1A:
						return 352; //HD1_PAL
					case 0x16:
						return 176; //CIF_PAL
					default:
						return 0;
				}
			}
		}


		public override Int32 VideoFrameHeight
		{
			get
			{
				if (extVideoFrameHead.CheckExtFlag())
				{
					return extVideoFrameHead.szFrameInfo.nVideoHeight;
				}

				switch (this.fileHead.majorVideoType)
				{
					case 0x10:
						return 576; //D1_PAL
					case 0x13:
					case 0x18:
						return 480; //NTSC
					case 0x1:
					case 0x2:
					case 0x11:
					case 0x12:
						return 288; //PAL
					case 0x19:
					case 0x1A:
						return 240; //NCIF_NTSC
					case 0x16:
						return 144; //CIF_PAL
					default:
						return 0;
				}
			}
		}

		public override Peldatro.AudioVideoFormats.StreamFormat VideoFormat
		{
			get { return Peldatro.AudioVideoFormats.StreamFormat.HHAV_STREAM_MP6; }
		}

		public Peldatro.AudioVideoFormats.StreamFormat NativeVideoFormat
		{
			get
			{
				if (this.fileHead == null) return Peldatro.AudioVideoFormats.StreamFormat.NONE;
				// The extended header's encode type wins; PNG and JPEG are reported as MJPEG, and
				// unrecognised codes fall back to the container format itself.
				if (extVideoFrameHead.CheckExtFlag())
				{
					switch (extVideoFrameHead.szFrameInfo.nVideoEncodeType)
					{
						case (int)ENCODE_VIDEO_TYPE.ENCODE_NONE:
							return Peldatro.AudioVideoFormats.StreamFormat.NONE;
						case (int)ENCODE_VIDEO_TYPE.ENCODE_MJPEG:
							return Peldatro.AudioVideoFormats.StreamFormat.MJPEG;
						case (int)ENCODE_VIDEO_TYPE.ENCODE_H264:
							return Peldatro.AudioVideoFormats.StreamFormat.H264;
						case (int)ENCODE_VIDEO_TYPE.ENCODE_H265:
							return Peldatro.AudioVideoFormats.StreamFormat.H265;
						case (int)ENCODE_VIDEO_TYPE.ENCODE_PNG:
						case (int)ENCODE_VIDEO_TYPE.ENCODE_JPEG:
							return Peldatro.AudioVideoFormats.StreamFormat.MJPEG;
						default:
							return Peldatro.AudioVideoFormats.StreamFormat.HHAV_STREAM_MP6;
					}
				}
				else
				{
					// File-header codes 0x10 through 0x1E are reported as MJPEG; all other codes,
					// including 0, are reported as H264.
					if (this.fileHead.majorVideoType >= 0x10 && this.fileHead.majorVideoType <= 0x1E) //BCIF, D1, HD1, NCIF
					{
						return Peldatro.AudioVideoFormats.StreamFormat.MJPEG;
					}
					else
					{
						return Peldatro.AudioVideoFormats.StreamFormat.H264;
					}
				}
			}
		}

		public override Peldatro.AudioVideoFormats.StreamFormat AudioFormat
		{
			get { return Peldatro.AudioVideoFormats.StreamFormat.HHAV_STREAM_MP6; }
		}

		public Peldatro.AudioVideoFormats.StreamFormat NativeAudioFormat
		{
			get
			{
				if (this.fileHead == null) return Peldatro.AudioVideoFormats.StreamFormat.NONE;
				// Reading ExtAudioFrameHead may scan the file for the first audio frame.
				if (ExtAudioFrameHead.CheckExtFlag())
				{
					switch ((HH_AUDIO_ENCODER)ExtAudioFrameHead.szFrameInfo.nAudioEncodeType)
					{
						case HH_AUDIO_ENCODER.HHAV_AUDIO_ENC_NONE:
							return Peldatro.AudioVideoFormats.StreamFormat.NONE;
						case HH_AUDIO_ENCODER.HHAV_AUDIO_ENC_ADPCM:
							return Peldatro.AudioVideoFormats.StreamFormat.ADPCM;
						case HH_AUDIO_ENCODER.HHAV_AUDIO_ENC_G722_1:  ///< 语音编码类型(windows mediasdk 有对应的支持类型)为G722
							return Peldatro.AudioVideoFormats.StreamFormat.G7221;
						case HH_AUDIO_ENCODER.HHAV_AUDIO_ENC_G711_U:  ///< 语音编码类型(windows mediasdk 有对应的支持类型)为G711u
							return Peldatro.AudioVideoFormats.StreamFormat.PCMU;
						case HH_AUDIO_ENCODER.HHAV_AUDIO_ENC_PCM:
							return Peldatro.AudioVideoFormats.StreamFormat.PCM;
						default:
							return Peldatro.AudioVideoFormats.StreamFormat.HHAV_STREAM_MP6;
					}
				}
				else
				{
					// The two file-header bytes are combined into one 16-bit code, e.g. major 0x01
					// and minor 0x02 give 0x0102, and that code is matched against the enum
					// values.
					switch ((ENCODE_VIDEO_TYPE)(fileHead.majorAudioType << 8 | fileHead.minorAudioType))
					{
						case ENCODE_VIDEO_TYPE.ENCODE_HUAQUANPCM:
							return Peldatro.AudioVideoFormats.StreamFormat.PCMU;
						case ENCODE_VIDEO_TYPE.ENCODE_G721:
							return Peldatro.AudioVideoFormats.StreamFormat.ADPCM;
						case ENCODE_VIDEO_TYPE.ENCODE_G726:
							return Peldatro.AudioVideoFormats.StreamFormat.PCMU;
						default:
							return Peldatro.AudioVideoFormats.StreamFormat.NONE;
					}
				}
			}
		}

		public override int VideoEncodeType
		{
			get
			{
				if (!extVideoFrameHead.CheckExtFlag())
				{
					if (this.fileHead == null) return 0;
					return this.fileHead.majorVideoType;
				}
				else
				{
					return extVideoFrameHead.szFrameInfo.nVideoEncodeType;
				}
			}
		}

		public override int AudioEncodeType
		{
			get
			{
				if (!extAudioFrameHead.CheckExtFlag())
				{
					if (this.fileHead == null) return 0;
					// The same 16-bit combination as in NativeAudioFormat, truncated to short.
					return (short)(fileHead.majorAudioType << 8 | fileHead.minorAudioType);
				}
				else
				{
					return extAudioFrameHead.szFrameInfo.nAudioEncodeType;
				}
			}
		}

		public override DirectShowLib.WaveFormatEx WaveFormat
		{
			get
			{
				// Null means not computed yet; if no audio frame is found it stays null and the
				// next read searches again.
				if (waveFormatEx == null)
				{
					var oldFramePosition = StreamPosition;

					using (var frame = GetEmptyFrame())
					{
						// Any failure while reading the first audio frame is swallowed and leaves
						// the format null.
						try
						{
							if (GetFirstFrame(frame, FrameType.Audio))
							{
								waveFormatEx = frame.WaveFormat;
							}
						}
						catch
						{
						}
					}

					StreamPosition = oldFramePosition;
				}

				return waveFormatEx;
			}
		}

		public IntPtr AV_INFO_ptr
		{
			get
			{
				// The unmanaged HHAV_INFO block is built once from the values at first read and is
				// not rebuilt if the headers change later; Dispose frees it.
				if (avInfo_ptr == IntPtr.Zero)
				{
					var info = new HHAV_INFO();

					// Only the encode type, width and height are filled; the other fields keep the
					// defaults of a new HHAV_INFO.
					info.nVideoEncodeType = extVideoFrameHead.CheckExtFlag()
						? extVideoFrameHead.szFrameInfo.nVideoEncodeType
						: fileHead.majorVideoType;

					info.nVideoWidth = (uint)VideoFrameWidth;
					info.nVideoHeight = (uint)VideoFrameHeight;

					var length = Marshal.SizeOf(info);

					avInfo_ptr = Marshal.AllocHGlobal(length);

					Marshal.StructureToPtr(info, avInfo_ptr, true);
				}

				return avInfo_ptr;
			}
		}


		private IntPtr avInfo_ptr = IntPtr.Zero;

		/// <summary>
		/// Each header read pulls the basic header plus the larger of the two extended headers,
		/// then seeks back the surplus so the stream sits right after the basic header.
		/// </summary>
		protected static int frameHeadLength = Marshal.SizeOf(typeof(HV_FRAME_HEAD));
		protected static int extFrameHeadLength = Math.Max(Marshal.SizeOf(typeof(_EXT_FRAME_VIDEO_HEAD)), Marshal.SizeOf(typeof(_EXT_FRAME_AUDIO_HEAD)));


		#region базовое, исходное

		public FrameStreamMP6(string fileName)
			: this(fileName, DateTime.MinValue)
		{
		}

		public FrameStreamMP6(string fileName, DateTime fileRegistrationTime)
			: this(new FileInfo(fileName), fileRegistrationTime)
		{
		}

		public FrameStreamMP6(FileInfo fileInfo)
			: this(fileInfo, DateTime.MinValue)
		{
		}

		/// <summary>
		/// File-based construction opens the file at once; the protected parameterless constructor
		/// only creates the timestamp lists and does not open anything.
		/// </summary>
		public FrameStreamMP6(FileInfo fileInfo, DateTime fileRegistrationTime)
			: base(fileInfo, fileRegistrationTime)
		{
			VideoFramesTimestamps = new SortedList<uint, uint>();
			AudioFramesTimestamps = new SortedList<uint, uint>();

			this.OpenFile();
		}

		protected FrameStreamMP6()
		{
			VideoFramesTimestamps = new SortedList<uint, uint>();
			AudioFramesTimestamps = new SortedList<uint, uint>();
		}


		public override void Open()
		{
			lock (isDisposed)
			{
				if (isDisposed) return;
			}

			// OpenFile is skipped when the file is already open.
			if (!isOpen)
			{
				this.OpenFile();
			}
		}

		private void OpenFile()
		{
			// The file name is parsed before reading, so a time the base class sets there takes
			// precedence over the creation-time fallback below.
			this.ParseFileName();

			int headerLength = 0;
			IntPtr headerPointer = IntPtr.Zero;

			try
			{
				headerLength = Marshal.SizeOf(fileHead);
				// The buffer holds at least 512 bytes so that the "MYAV" header read below fits
				// even when MP6_FILE_HEAD is smaller.
				byte[] arrTemp = new byte[headerLength < 512 ? 512 : headerLength];

				headerPointer = Marshal.AllocHGlobal(headerLength);

				lock (isDisposed)
				{
					if (isDisposed) return;
				}

				if (stream.Read(arrTemp, 0, 4) == 4)
				{
					// The magic is only peeked: the stream returns to offset 0 so that the "HHDV"
					// read below takes the magic as part of the structure.
					stream.Seek(0, SeekOrigin.Begin);
					fileMagicFlag = System.Text.Encoding.ASCII.GetString(arrTemp, 0, 4);
					bool has_read_head = false;

					switch (fileMagicFlag)
					{
						case "HHDV":
							if (stream.Read(arrTemp, 0, headerLength) == headerLength)
							{
								Marshal.Copy(arrTemp, 0, headerPointer, headerLength);
								this.fileHead = (MP6_FILE_HEAD)Marshal.PtrToStructure(headerPointer, typeof(MP6_FILE_HEAD));
								has_read_head = true;
							}
							break;
						// A "MYAV" header is skipped as 512 bytes without being parsed.
						case "MYAV":
							if (stream.Read(arrTemp, 0, 512) == 512)
							{
								has_read_head = true;
							}
							break;
						// An unrecognised magic means frames start at offset 0.
						default:
							stream.Seek(0, SeekOrigin.Begin);
							has_read_head = true;
							break;
					}

					if (has_read_head)
					{
						// Every later scan starts from this offset.
						firstFramePosition = stream.Position;

						if (this.firstFrameTime == DateTime.MinValue)
						{
							this.firstFrameTime = this.fileInfo.CreationTime;
						}

						var firstFrame = new MP6Frame();

						try
						{
							// The first video frame supplies the base timestamp and extended
							// header that the frame-rate calculation needs.
							if (GetFirstVideoFrame(firstFrame))
							{
								this.firstVideoFrameTimestamp = firstFrame.frameHead.nTimestamp;
								this.ExtVideoFrameHead = firstFrame.ExtVideoFrameHead;

								this.CalculateVideoFrameRate();
							}
						}
						finally
						{
							if (firstFrame != null)
								firstFrame.Dispose();
						}
					}
				}

				// The file counts as open even when the magic or header could not be read.
				isOpen = true;
			}
			finally
			{
				if (headerPointer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(headerPointer);
				}
			}
		}

		///  <summary>
		///  Метод расчёта FPS
		///  </summary>
		private void CalculateVideoFrameRate()
		{
			var fixedVideoFramerate = 0;

			// videoTimestampPerSec is derived only once and only for files without extended
			// headers; the other call is made just for its out value.
			if (!this.ExtVideoFrameHead.CheckExtFlag() && this.videoTimestampPerSec == 0)
			{
				this.videoTimestampPerSec = this.CalculateVideoTimestampPerSecOnFixedVideoFramerate(out fixedVideoFramerate);
			}
			else
			{
				this.CalculateVideoTimestampPerSecOnFixedVideoFramerate(out fixedVideoFramerate);
			}

			// Reading Duration can trigger the full LastFrameTime scan.
			if (Duration > 0)
			{
				var calculatedFPS = VideoFramesTotalCount / (this.Duration / 1000d);

				// The measured rate is rounded up only when the fraction exceeds 0.25, e.g. 250
				// frames in 9.8 s gives 25.51 and then 26, while 250 frames in 10.4 s gives 24.04
				// and then 24.
				videoFramerate = (calculatedFPS - (int)calculatedFPS) > 0.25 ? (Int32)Math.Ceiling(calculatedFPS) : (Int32)calculatedFPS;
			}
			else
			{
				videoFramerate = fixedVideoFramerate;
			}
		}

		///  <summary>
		///  Метод расчёта количества меток времени видеокадров, приходящихся на 1 секунду, основанный отслеживании времени аудиокадров
		///  </summary>
		///  <returns>Количество меток времени видеокадров, приходящихся на 1 секунду</returns>
		private Int32 CalculateVideoTimestampPerSecOnAudio()
		{
			// Returns 0 unless both a start and an end video timestamp are found.
			var timestampPerSec = 0;

			var startTimestamp = 0u;
			var endTimestamp = 0u;

			var startTime = DateTime.MinValue;
			var endTime = DateTime.MinValue;

			int counter = 0;

			using (var frame = new MP6Frame())
			{
				lock (stream)
				{
					var streamPosition = this.StreamPosition;

					if (GetFirstFrame(frame, FrameType.Unknown))
					{
						// At most 100 frames are examined from the first frame.
						while (counter++ < 100)
						{
							// The first audio frame fixes startTime; a later audio frame more than
							// 999 ms after it fixes endTime.
							if (frame.Type == FrameType.Audio)
							{
								if (startTime == DateTime.MinValue)
								{
									startTime = frame.FrameTime;
								}
								else if ((frame.FrameTime - startTime).TotalMilliseconds > 999)
								{
									endTime = frame.FrameTime;
								}
							}
							else
							{
								// Video timestamps before startTime is set keep moving
								// startTimestamp forward; after that they update endTimestamp, and
								// the first video frame after endTime is set ends the loop.
								if (startTime == DateTime.MinValue)
								{
									startTimestamp = frame.TimeStamp;
								}
								else
								{
									endTimestamp = frame.TimeStamp;
								}

								if (endTime != DateTime.MinValue)
								{
									break;
								}
							}

							if (!this.GetNextFrame(frame))
							{
								break;
							}
						}
					}

					this.StreamPosition = streamPosition;
				}

				if (startTimestamp != 0 && endTimestamp != 0)
				{
					timestampPerSec = (int)(endTimestamp - startTimestamp);

					// A rise of fewer than 27 ticks over about a second is read as 25 ticks per
					// second, e.g. 25 gives 25 and 30 gives 30.
					timestampPerSec = (timestampPerSec < (30 - 3)) ? 25 /*PAL 50 Hz*/ : 30 /*NTSC 60 Hz*/;
				}
			}

			return timestampPerSec;
		}

		///  <summary>
		///  Метод расчёта количества меток времени видеокадров, приходящихся на 1 секунду, основанный на исходной FPS
		///  </summary>
		///  <returns>Количество меток времени видеокадров, приходящихся на 1 секунду</returns>
		private Int32 CalculateVideoTimestampPerSecOnFixedVideoFramerate(out int fixedVideoFramerate)
		{
			// 25 is the default when nothing better is found.
			fixedVideoFramerate = 25;

			if (ExtVideoFrameHead.CheckExtFlag())
			{
				if (ExtVideoFrameHead.szFrameInfo.nVideoWidth == 1600
					&& ExtVideoFrameHead.szFrameInfo.nVideoHeight == 1200)
				{
					// At 1600 by 1200 the header rate is capped at 15.
					fixedVideoFramerate = Math.Min((int)ExtVideoFrameHead.szFrameInfo.nFrameRate, 15);
				}
				else
				{
					fixedVideoFramerate = ExtVideoFrameHead.szFrameInfo.nFrameRate;
				}
			}
			else
			{
				// Without an extended header the rate is estimated from the timestamp gap between
				// the first two video frames.
				if (stream != null)
				{
					lock (stream)
					{
						var streamPosition = this.StreamPosition;
						var fileStreamPosition = stream.Position;

						try
						{
							using (var frame = new MP6Frame())
							{
								if (GetFirstVideoFrame(frame))
								{
									var firstTimestamp = frame.frameHead.nTimestamp;

									// The uint difference must lie strictly between 0 and 25; a
									// second timestamp below the first wraps to a huge value and
									// fails this test.
									if (GetNextFrame(frame, FrameType.Video)
										&& (frame.frameHead.nTimestamp - firstTimestamp) > 0
										&& (frame.frameHead.nTimestamp - firstTimestamp) < fixedVideoFramerate)
									{
										// For example a gap of 4 ticks gives ceil(25 / 4) = 7, and
										// a gap of 1 gives 25.
										fixedVideoFramerate = (int)Math.Ceiling((double)fixedVideoFramerate / (frame.frameHead.nTimestamp - firstTimestamp));
									}
								}
							}
						}
						finally
						{
							// Both the raw stream position and StreamPosition are restored, so
							// callers keep their place.
							stream.Seek(fileStreamPosition, SeekOrigin.Begin);
						}

						this.StreamPosition = streamPosition;
					}
				}
			}

			// The tick rate depends only on the estimated frame rate, e.g. 7 gives 25 and 5 gives
			// 30.
			return (fixedVideoFramerate > 5) ? 25 /*PAL 50 Hz*/ : 30 /*NTSC 60 Hz*/;
		}

		/// <summary>
		/// GetNextFrame accepts only MP6Frame instances, so frames for this stream should come from
		/// here.
		/// </summary>
		public static RawFrame GetEmptyFrame()
		{
			return new MP6Frame();
		}

		public override RawFrame GetFrameBlank()
		{
			return GetEmptyFrame();
		}

		/// <summary>
		/// Reads forward from the current position to the next frame matching type, leaving the
		/// stream after that frame's payload; it returns false on disposal, end of data, a
		/// malformed header or any exception.
		/// </summary>
		public override bool GetNextFrame(RawFrame frame, FrameType type)
		{
			lock (isDisposed)
			{
				if (isDisposed)
					return false;
			}

			if (stream == null)
				return false;

			var mp6Frame = frame as MP6Frame;

			if (mp6Frame == null)
				return false;

			var frameTime = DateTime.MinValue;

			try
			{
				// The shared buffer is grown so that it can hold a basic header plus an extended
				// header.
				var frameAndExtHeadLength = frameHeadLength + extFrameHeadLength;

				if (frameAndExtHeadLength > frame_length)
				{
					frame_length = frameAndExtHeadLength;
					frame_content = new Byte[frame_length];
				}

				lock (stream)
				{
					while (true)
					{
						lock (isDisposed)
						{
							if (isDisposed)
								return false;
						}

						var fileStreamPosition = stream.Position;

						if (stream.Length - fileStreamPosition < frameHeadLength)
							return false;

						var readed = stream.Read(frame_content, 0, frameAndExtHeadLength);

						if (readed < frameHeadLength)
							return false;

						// The speculative extended-header bytes are handed back, so the position
						// stays right after the basic header.
						if (readed > frameHeadLength)
							stream.Seek(frameHeadLength - readed, SeekOrigin.Current);

						mp6Frame.FillHead(frame_content, this, fileStreamPosition, readed);

						// Flag bytes other than 0 and 1, an empty payload, or a payload running
						// past the end of the file all stop the walk.
						if (mp6Frame.frameHead.zeroFlag != 0 || mp6Frame.frameHead.oneFlag != 1
							|| mp6Frame.frameHead.nByteNum < 1 || stream.Position + mp6Frame.frameHead.nByteNum > stream.Length)
							return false;

						// Unknown accepts every frame, and Video also accepts any frame whose
						// IsVideo is true, such as intra frames.
						if (type == FrameType.Unknown || type == frame.Type || (type == FrameType.Video && frame.IsVideo))
						{
							// The buffer grows to the largest payload seen and is never shrunk.
							if (mp6Frame.frameHead.nByteNum > frame_length)
							{
								frame_length = (Int32)mp6Frame.frameHead.nByteNum;
								frame_content = new Byte[frame_length];
							}

							if (stream.Read(frame_content, 0, (Int32)mp6Frame.frameHead.nByteNum) != mp6Frame.frameHead.nByteNum)
								return false;

							mp6Frame.Fill(frame_content);

							// The first audio frame met, returned or skipped, records its
							// timestamp and extended header.
							if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
							{
								firstAudioFrameTimestamp = mp6Frame.frameHead.nTimestamp;
								this.ExtAudioFrameHead = mp6Frame.ExtAudioFrameHead;
							}

							frameTime = mp6Frame.FrameTime;

							this.RegFramePosition(mp6Frame.Type, frameTime, fileStreamPosition);

							// streamTime follows only video frames.
							if (mp6Frame.IsVideo)
								streamTime = frameTime;

							return true;
						}

						if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
						{
							firstAudioFrameTimestamp = mp6Frame.frameHead.nTimestamp;
							this.ExtAudioFrameHead = mp6Frame.ExtAudioFrameHead;
						}

						// A frame that does not match has its payload skipped and the loop reads
						// the next header.
						stream.Seek(mp6Frame.frameHead.nByteNum, SeekOrigin.Current);
					}
				}
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Returns the file offset of an indexed intra frame near wantedTime, or -1.
		/// </summary>
		public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
		{
			lock (isDisposed)
			{
				if (isDisposed)
					return -1;
			}

			if (stream == null)
				return -1;

			var time = DateTime.MinValue;

			// While the index is incomplete and ends before wantedTime, SeekTime extends it up to
			// the first intra frame at or after wantedTime.
			if (!isIntraVideoFramesPositionCompleted && lastIntraVideoFrameTime < wantedTime)
			{
				this.SeekTime(wantedTime);

				if (lastIntraVideoFrameTime != DateTime.MinValue)
				{
					// For Previous, an intra frame found after wantedTime is replaced by the
					// latest indexed one before wantedTime.
					if (type == PositionSeekType.Previous && lastIntraVideoFrameTime > wantedTime && intraVideoFramesPositions.Count > 1)
					{
						foreach (var intraTime in intraVideoFramesPositions.Keys)
						{
							if (intraTime >= wantedTime)
								break;

							time = intraTime;
						}
					}
					else
					{
						time = lastIntraVideoFrameTime;
					}
				}
			}
			else
			{
				// Otherwise the known keys are walked: time tracks the last key not after
				// wantedTime, and an exact match stops at once.
				foreach (var intraTime in intraVideoFramesPositions.Keys)
				{
					if (intraTime > wantedTime)
					{
						switch (type)
						{
							case PositionSeekType.KeyFrame:
								// KeyFrame takes whichever neighbour is closer, and a tie keeps
								// the earlier one; e.g. keys at 10 s and 12 s with 11.5 s wanted
								// give 12 s.
								if (time == DateTime.MinValue || (wantedTime - time).TotalMilliseconds > (intraTime - wantedTime).TotalMilliseconds)
								{
									time = intraTime;
								}
								break;
							case PositionSeekType.After:
								time = intraTime;
								break;
							// Previous keeps an earlier key if there is one, and otherwise accepts
							// the next key only if it is within one second.
							case PositionSeekType.Previous:
								if (time != DateTime.MinValue)
								{
									break;
								}

								if ((intraTime - wantedTime).TotalSeconds <= 1)
								{
									time = intraTime;
								}
								break;
						}

						break;
					}

					time = intraTime;
					if (time == wantedTime)
						break;
				}
			}

			lock (isDisposed)
			{
				if (isDisposed)
					return -1;
			}

			// After must not return a frame that lies before wantedTime, though a frame exactly at
			// wantedTime is accepted.
			if (time == DateTime.MinValue || (type == PositionSeekType.After && time < wantedTime))
				return -1;

			return intraVideoFramesPositions[time];
		}

		/// <summary>
		/// Walks headers from the last found intra frame, or from the first frame, indexing intra
		/// frames until it reaches one at or after wantedTime; it returns the largest frame time
		/// seen in this call only.
		/// </summary>
		protected virtual DateTime SeekTime(DateTime wantedTime)
		{
			lock (isDisposed)
			{
				if (isDisposed)
					return DateTime.MinValue;
			}

			var maxTime = DateTime.MinValue;

			lock (stream)
			{
				var oldPosition = stream.Position;

				Int64 fileStreamPosition;

				var frame = new MP6Frame();

				try
				{
					if (lastIntraVideoFrameTime != DateTime.MinValue)
					{
						stream.Seek(intraVideoFramesPositions[lastIntraVideoFrameTime], SeekOrigin.Begin);
					}
					else
					{
						stream.Seek(firstFramePosition, SeekOrigin.Begin);
					}

					fileStreamPosition = stream.Position;

					var frameAndExtHeadLength = frameHeadLength + extFrameHeadLength;

					if (frameAndExtHeadLength > frame_length)
					{
						frame_length = frameAndExtHeadLength;
						frame_content = new Byte[frame_length];
					}

					var readed = 0;

					// The walk ends when less than a basic header's worth of bytes can be read.
					while ((readed = stream.Read(frame_content, 0, frameAndExtHeadLength)) >= frameHeadLength)
					{
						if (readed > frameHeadLength)
							stream.Seek(frameHeadLength - readed, SeekOrigin.Current);

						frame.FillHead(frame_content, this, fileStreamPosition, readed);

						// An empty payload or a payload past the end of the file stops the walk.
						if (frame.frameHead.nByteNum < 1 || stream.Position + frame.frameHead.nByteNum > stream.Length)
							break;

						if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
						{
							firstAudioFrameTimestamp = frame.frameHead.nTimestamp;
							this.ExtAudioFrameHead = frame.ExtAudioFrameHead;
						}

						stream.Seek(frame.frameHead.nByteNum, SeekOrigin.Current);

						var frameTime = frame.FrameTime;

						RegFramePosition(frame.Type, frameTime, fileStreamPosition);

						if (maxTime == DateTime.MinValue || frameTime > maxTime)
						{
							maxTime = frameTime;
						}

						// The intra frame that satisfies the request becomes the resume point for
						// the next call.
						if (frame.Type == FrameType.VideoI && frameTime >= wantedTime)
						{
							lastIntraVideoFrameTime = frameTime;
							break;
						}

						// The position only advances past fully walked frames, so after the break
						// above it still points at the intra frame that was found.
						fileStreamPosition = stream.Position;

						lock (isDisposed)
						{
							if (isDisposed)
								return DateTime.MinValue;
						}
					}

					// The index counts as complete only for a finished file walked exactly to its
					// end.
					isIntraVideoFramesPositionCompleted = isFileComplete && fileStreamPosition == stream.Length;
				}
				catch (Exception ex)
				{
					Debug.WriteLine("Exception: " + ex.Message);
				}
				finally
				{
					frame.Dispose();
					// The caller's stream position is always restored.
					stream.Seek(oldPosition, SeekOrigin.Begin);
				}
			}

			return maxTime;
		}

		/// <summary>
		/// Only intra video frames are indexed, and the first position recorded for a timestamp is
		/// kept.
		/// </summary>
		protected void RegFramePosition(FrameType type, DateTime timestamp, Int64 position)
		{
			if (type == FrameType.VideoI && !intraVideoFramesPositions.ContainsKey(timestamp))
			{
				intraVideoFramesPositions.Add(timestamp, position);
			}
		}

		/// <summary>
		/// The result is cached after the first full walk; null is returned when the stream is
		/// disposed or missing.
		/// </summary>
		public override List<FrameStatisticItem> GetFrameStatistic()
		{
			lock (isDisposed)
			{
				if (isDisposed)
					return null;
			}

			if (stream == null)
				return null;

			if (this.frameStatistic == null)
			{
				this.frameStatistic = new List<FrameStatisticItem>();

				lock (stream)
				{
					var oldPosition = stream.Position;

					stream.Seek(firstFramePosition, SeekOrigin.Begin);

					var frame = new MP6Frame();

					try
					{
						var frameAndExtHeadLength = frameHeadLength + extFrameHeadLength;

						if (frameAndExtHeadLength > frame_length)
						{
							frame_length = frameAndExtHeadLength;
							frame_content = new Byte[frame_length];
						}

						var readed = 0;

						// This walk has no size check, so it stops only when a header cannot be
						// read in full or an exception occurs.
						while ((readed = stream.Read(frame_content, 0, frameAndExtHeadLength)) >= frameHeadLength)
						{
							if (readed > frameHeadLength)
								stream.Seek(frameHeadLength - readed, SeekOrigin.Current);

							// This is the frame-start position, like the positions other scans
							// record.
							Int64 fileStreamPosition = stream.Position - frameHeadLength;

							// The position handed to FillHead is the same start-of-frame position
							// that is registered below.
							frame.FillHead(frame_content, this, fileStreamPosition, readed);

							if (firstAudioFrameTimestamp == 0 && frame.Type == FrameType.Audio)
							{
								firstAudioFrameTimestamp = frame.frameHead.nTimestamp;
								this.ExtAudioFrameHead = frame.ExtAudioFrameHead;
							}

							stream.Seek(frame.frameHead.nByteNum, SeekOrigin.Current);

							var frameTime = frame.FrameTime;

							RegFramePosition(frame.Type, frameTime, fileStreamPosition);

							// The position is stored truncated to int.
							frameStatistic.Add(new FrameStatisticItem(frame.Type, frameTime, (int)fileStreamPosition, frame.Frame_Length));

							lock (isDisposed)
							{
								if (isDisposed)
									return null;
							}
						}
					}
					catch
					{
						// A failed walk clears the cache, so the next call walks the file again.
						this.frameStatistic = null;
					}
					finally
					{
						frame.Dispose();
						stream.Seek(oldPosition, SeekOrigin.Begin);
					}
				}
			}

			return frameStatistic;
		}

		/// <summary>
		/// The base class is disposed first, then the unmanaged info block is freed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if (avInfo_ptr != IntPtr.Zero)
			{
				try
				{
					Marshal.FreeHGlobal(avInfo_ptr);
				}
				catch
				{ }
				finally
				{
					// Zeroing the pointer makes a repeated Dispose skip the free.
					avInfo_ptr = IntPtr.Zero;
				}
			}
		}
		#endregion
	}
}
