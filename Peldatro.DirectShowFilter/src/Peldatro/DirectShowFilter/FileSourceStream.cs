/*
 * Reads one file in which video and audio frames are interleaved after an MP6_FILE_HEAD, each
 * frame being an HV_FRAME_HEAD followed by nByteNum bytes of payload. OpenStream parses the file
 * header and skips leading video frames until it meets one flagged FRAME_FLAG_VI. GetFramesTotal
 * then indexes every frame's byte offset and takes the timestamp span that GetDuration turns into
 * a length. Playback pulls frames through GetFrameByType, which keeps separate video and audio
 * cursors over the one shared FileStream, while ReadFrame appends any newly met offsets to the
 * indexes. OpenStream, VideoFrameRate and SetPositions lock the stream around their multi-step
 * reads, and SetPositions maps a seek time onto the indexes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Peldatro.DirectShowFilter
{
	/// <summary>
	/// Top asks for the first frame of a kind, Bottom for the last one found by scanning back from
	/// the end of the file, and Next for the following frame from that kind's saved cursor.
	/// </summary>
	enum FrameRequestType
	{
		TopVideo,
		BottomVideo,
		NextVideo,
		TopAudio,
		BottomAudio,
		NextAudio
	}

	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	class FileSourceStream: IDisposable
	{

		public FileInfo fileInfo = null;
		public FileStream stream = null;
		/// <summary>
		/// Byte offsets of the video frame headers (FRAME_FLAG_VI or FRAME_FLAG_VP) in the order
		/// found; SetPositions indexes into it by frame number.
		/// </summary>
		public List<long> videoFramesPositions = new List<long>();
		/// <summary>
		/// Subset of videoFramesPositions holding only FRAME_FLAG_VI frames, filled in file order
		/// so that GetNearIFrame can split it at its midpoint.
		/// </summary>
		public List<long> IVideoFramesPositions = new List<long>();
		/// <summary>
		/// Offsets of the frames GetFramesTotal counts as audio, meaning every frame that is not
		/// one of the two video kinds.
		/// </summary>
		public List<long> audioFramesPositions = new List<long>();

		public DateTime timeTag = DateTime.MinValue;

		/// <summary>
		/// Caches for BottomAudio and BottomVideo, filled by GetBottomFrame so the backwards scan
		/// runs once per kind.
		/// </summary>
		private MP6Frame lastAudioFrame = null;
		private MP6Frame lastVideoFrame = null;

		public int videoFramesTotal = 0;
		public int audioFramesTotal = 0;
		private uint videoTimestampTotal = 0;
		private long duration = 0;

		/// <summary>
		/// Offset where frame scanning starts: first just after the file header, then moved by
		/// OpenStream past leading video frames not flagged FRAME_FLAG_VI.
		/// </summary>
		private long firstFramePosition = 0;
		/// <summary>
		/// Separate read cursors are needed because both kinds share one stream; GetFrameByType
		/// moves the requested kind's cursor past every frame it reads, whatever that frame's kind.
		/// </summary>
		private long nextVideoFramePosition = 0;
		private long nextAudioFramePosition = 0;

		public uint prevVideoFrameTimestamp = 0;
		public uint prevAudioFrameTimestamp = 0;

		public bool isStartFilePlayMessageSending = false;
		public bool isEndFilePlayMessageSending = false;

		public bool isFirstVideoFrameSend = false;
		public bool isFirstAudioFrameSend = false;

		public bool isNativeVideoDecoderUse = false;
		public bool isNativeAudioDecoderUse = false; 

		public int VideoFrameRate
		{
			get
			{

				if (this.extVideoFrameHead.CheckExtFlag())
				{
					// A 1600x1200 stream reports at most 15 frames per second, even if its
					// extension header says more.
					if (this.extVideoFrameHead.szFrameInfo.nVideoWidth == 1600 && this.extVideoFrameHead.szFrameInfo.nVideoHeight == 1200)
					{
						return Math.Min((int)this.extVideoFrameHead.szFrameInfo.nFrameRate, 15);
					}
					else
					{
						return this.extVideoFrameHead.szFrameInfo.nFrameRate;
					}
				}

				// Without an extension header the rate is estimated once and cached; 0 means it
				// has not been computed yet.
				if (oldModelFrameRate > 0) 
				{
					return oldModelFrameRate;
				}

				// 25 is both the default and the numerator of the estimate below. Because it is
				// stored first, it stays cached if no frame can be read.
				oldModelFrameRate = 25;

				if (stream != null)
				{
					lock (stream)
					{
						long prevFramePos = stream.Position;
						long prevNextVideoPos = this.nextVideoFramePosition;
						
						try
						{
							MP6Frame frame = GetFrameByType(FrameRequestType.TopVideo);

							if (frame != null)
							{
								// TopVideo can return through the indexed path without moving the
								// video cursor, so the cursor is set past the first frame before
								// the next one is requested.
								this.nextVideoFramePosition = stream.Position;
								MP6Frame nextFrame = GetFrameByType(FrameRequestType.NextVideo);

								// Only a timestamp gap d with 0 < d < 25 is accepted, giving a
								// rate of ceil(25 / d): for example d = 2 gives 13 and d = 1 gives
								// 25.
								if (nextFrame != null && nextFrame.frameHead.nTimestamp - frame.frameHead.nTimestamp > 0 && nextFrame.frameHead.nTimestamp - frame.frameHead.nTimestamp < oldModelFrameRate)
								{
									oldModelFrameRate = (int)Math.Ceiling((double)oldModelFrameRate / (nextFrame.frameHead.nTimestamp - frame.frameHead.nTimestamp));
								}

							}
						}
						finally
						{
							// The probe is undone so that the caller's read position and video
							// cursor are unchanged.
							stream.Seek(prevFramePos, SeekOrigin.Begin);
							this.nextVideoFramePosition = prevNextVideoPos;
						}
					}
				}
				return oldModelFrameRate;
			}
		}

		int audioFrameRate = -1;

		public int AudioFrameRate
		{
			get
			{
				// -1 means not computed; any result, 0 included, is cached.
				if (audioFrameRate == -1)
				{
					long durationSeconds = this.GetDuration() / 10000000;
					// GetDuration is in 100-nanosecond units, so this is audio frames per whole
					// second: 500 frames over 20 s gives 25. It is 0 when there are no audio
					// frames or the file is shorter than one second.
					this.audioFrameRate = this.audioFramesPositions.Count > 0 && durationSeconds > 0 ? (int)(this.audioFramesPositions.Count / durationSeconds) : 0;

				}

				return audioFrameRate;
			}
		}

		public int TimestampPerSec
		{
			get
			{
				// Timestamp ticks per second, used by GetDuration: 30 when an extension header
				// reports a width above 1280, otherwise 25.
				if (this.extVideoFrameHead.CheckExtFlag() && extVideoFrameHead.szFrameInfo.nVideoWidth > 1280)
				{
					return 30;
				}
				else
				{
					return 25;
				}
			}
		}

		public MP6_FILE_HEAD fileHead = new MP6_FILE_HEAD();
		/// <summary>
		/// The first video extension header whose flag checks out, captured by GetFramesTotal; once
		/// valid it decides frame size and rate.
		/// </summary>
		public EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new EXT_FRAME_VIDEO_HEAD();
		public EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new EXT_FRAME_AUDIO_HEAD();

		public int VideoFrameWidth 
		{ 
			get
			{
				if (this.extVideoFrameHead.CheckExtFlag())
				{
					return this.extVideoFrameHead.szFrameInfo.nVideoWidth;
				}

				// Without an extension header the size comes from a fixed table keyed by
				// majorVideoType; unknown types give 0.
				int type = this.fileHead.majorVideoType;

				switch (type)
				{
					case 0x10:
						return 704;
					case 0x13:
						return 640;
					case 0x01:
						return 704;
					case 0x02:
						return 352;
					case 0x11:
						return 704;
					case 0x12:
						return 352;
					case 0x18:
						return 704;
					default:
						return 0;
				}
			} 
		}
		public int VideoFrameHeight 
		{
			get
			{
				if (this.extVideoFrameHead.CheckExtFlag())
				{
					return this.extVideoFrameHead.szFrameInfo.nVideoHeight;
				}

				// Same keys as VideoFrameWidth; for example type 0x10 maps to 704x576.
				int type = this.fileHead.majorVideoType;

				switch (type)
				{
					case 0x10:
						return 576;
					case 0x13:
						return 480;
					case 0x01:
						return 288;
					case 0x02:
						return 288;
					case 0x11:
						return 288;
					case 0x12:
						return 288;
					case 0x18:
						return 480;
					default:
						return 0;
				}
			} 
		}

		/// <summary>
		/// Only stores the file; OpenStream must succeed before any frame is read.
		/// </summary>
		public FileSourceStream(FileInfo fileInfo)
		{
			this.fileInfo = fileInfo;
		}

		public bool OpenStream()
		{
			// Returns false when the file is missing, the header is short, parsing throws, or no
			// FRAME_FLAG_VI frame is found; in every case the opened stream stays open until
			// Dispose.
			if (fileInfo == null || !fileInfo.Exists)
			{
				return false;
			}
			stream = new System.IO.FileStream(fileInfo.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			int headLength = 0;
			byte[] head = null;
			IntPtr handle = IntPtr.Zero;

			try
			{
				headLength = Marshal.SizeOf(fileHead);
				head = new byte[headLength];
				handle = Marshal.AllocHGlobal(headLength);

				if (stream.Read(head, 0, head.Length) != head.Length)
				{
					return false;
				}

				Marshal.Copy(head, 0, handle, head.Length);
				fileHead = (MP6_FILE_HEAD)Marshal.PtrToStructure(handle, typeof(MP6_FILE_HEAD));

				// All three cursors start at the first byte after the file header.
				firstFramePosition = nextVideoFramePosition = nextAudioFramePosition = stream.Position;
			}
			catch (Exception ex)
			{
				string mess = ex.Message;
				return false;
			}
			finally
			{
				if (handle != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(handle);
				}
			}

			try
			{
				MP6Frame frame = null;
				lock (stream)
				{
					frame = GetFrameByType(FrameRequestType.TopVideo);

					// Each video frame ahead of the first FRAME_FLAG_VI frame moves the scan start
					// past itself, and the offsets ReadFrame indexed so far are discarded.
					while (frame != null && frame.frameHead.streamFlag != b900Constant.FRAME_FLAG_VI)
					{
						this.firstFramePosition = this.nextAudioFramePosition = this.stream.Position;

						this.videoFramesPositions.Clear();
						this.audioFramesPositions.Clear();

						frame = GetFrameByType(FrameRequestType.NextVideo);
					}

					// Rebuilds the indexes from the final firstFramePosition and records both
					// frame counts.
					this.GetFramesTotal(out this.videoFramesTotal, out this.audioFramesTotal);
				}

				if (frame == null)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				string mess = ex.Message;
				return false;
			}

		}

		/// <summary>
		/// Walks the headers only, seeking over each payload, from firstFramePosition until a
		/// header can't be read in full. It records each frame's offset, counts video and audio
		/// frames, and keeps the first and last video timestamps. The stream position is restored
		/// afterwards.
		/// </summary>
		private void GetFramesTotal(out int videoFramesCount, out int audioFramesCount)
		{
			videoFramesCount = audioFramesCount = 0;
			videoFramesPositions.Clear();
			IVideoFramesPositions.Clear();
			audioFramesPositions.Clear();
			this.videoTimestampTotal = 0;

			uint firstTimestamp = 0;
			uint lastTimestamp = 0;

			uint firstTimestampExt = 0;
			uint lastTimestampExt = 0;

			if (stream == null)
			{
				return;
			}

			HV_FRAME_HEAD frameHeader = new HV_FRAME_HEAD();
			int headerLength = Marshal.SizeOf(frameHeader);
			byte[] header = new byte[headerLength];
			IntPtr handle = Marshal.AllocHGlobal(headerLength);

			int extVideoHeaderSize = Marshal.SizeOf(typeof(EXT_FRAME_VIDEO_HEAD));
			byte[] extVideoHeader = new byte[extVideoHeaderSize];
			IntPtr extVideoHandle = Marshal.AllocHGlobal(extVideoHeaderSize);

			int extAudioHeaderSize = Marshal.SizeOf(typeof(EXT_FRAME_AUDIO_HEAD));
			byte[] extAudioHeader = new byte[extAudioHeaderSize];
			IntPtr extAudioHandle = Marshal.AllocHGlobal(extAudioHeaderSize);
 
			long prevFramePos = stream.Position;

			long cur = this.firstFramePosition;

			try
			{
				stream.Seek(this.firstFramePosition, SeekOrigin.Begin);

				while (stream.Read(header, 0, header.Length) == header.Length)
				{
					Marshal.Copy(header, 0, handle, header.Length);
					frameHeader = (HV_FRAME_HEAD)(Marshal.PtrToStructure(handle, typeof(HV_FRAME_HEAD)));

					if (frameHeader.streamFlag == b900Constant.FRAME_FLAG_VI || frameHeader.streamFlag == b900Constant.FRAME_FLAG_VP)
					{
						videoFramesCount++;

						// A timestamp of 0 counts as unset, so the first nonzero timestamp becomes
						// the start.
						if (firstTimestamp == 0)
						{
							firstTimestamp = frameHeader.nTimestamp;
						}

						lastTimestamp = frameHeader.nTimestamp;

						this.videoFramesPositions.Add(cur);

						if (frameHeader.streamFlag == b900Constant.FRAME_FLAG_VI)
						{
							IVideoFramesPositions.Add(cur);	
						}

						// Peeks at the start of the payload for an extension header until a valid
						// one is found, then seeks back so that the payload skip below stays
						// aligned.
						if (!this.extVideoFrameHead.CheckExtFlag() && frameHeader.nByteNum > extVideoHeaderSize)
						{
							if (stream.Read(extVideoHeader, 0, extVideoHeaderSize) == extVideoHeaderSize)
							{
								Marshal.Copy(extVideoHeader, 0, extVideoHandle, extVideoHeaderSize);
								this.extVideoFrameHead = (EXT_FRAME_VIDEO_HEAD)(Marshal.PtrToStructure(extVideoHandle, typeof(EXT_FRAME_VIDEO_HEAD)));

								if (this.extVideoFrameHead.CheckExtFlag())
								{
									if (firstTimestampExt == 0)
									{
										firstTimestampExt = this.extVideoFrameHead.nTimestamp;
									}

									lastTimestampExt = this.extVideoFrameHead.nTimestamp;
								}

								stream.Seek(-extVideoHeaderSize, SeekOrigin.Current);
							}
						}
					}
					else
					{
						// Any flag other than the two video flags counts as audio here, whereas
						// ReadFrame checks for FRAME_FLAG_A.
						audioFramesCount++;
						this.audioFramesPositions.Add(cur);

						if (!this.extAudioFrameHead.CheckExtFlag() && frameHeader.nByteNum > extAudioHeaderSize)
						{
							if (stream.Read(extAudioHeader, 0, extAudioHeaderSize) == extAudioHeaderSize)
							{
								Marshal.Copy(extAudioHeader, 0, extAudioHandle, extAudioHeaderSize);
								this.extAudioFrameHead = (EXT_FRAME_AUDIO_HEAD)(Marshal.PtrToStructure(extAudioHandle, typeof(EXT_FRAME_AUDIO_HEAD)));
								stream.Seek(-extAudioHeaderSize, SeekOrigin.Current);
							}
						}
					}

					stream.Seek(frameHeader.nByteNum, SeekOrigin.Current);

					cur = stream.Position;
				}
			}
			finally
			{
				Marshal.FreeHGlobal(handle);
				stream.Seek(prevFramePos, SeekOrigin.Begin);

				if (extVideoHandle != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(extVideoHandle);
				}

				if (extAudioHandle != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(extAudioHandle);
				}
			}

			if (firstTimestamp !=0 && lastTimestamp != 0)
			{
				// Span in timestamp ticks: a first timestamp of 100 and a last of 1100 give 1000,
				// which GetDuration turns into 40 s at 25 ticks per second.
				this.videoTimestampTotal = lastTimestamp- firstTimestamp;
			}

			if (firstTimestampExt != 0 && lastTimestampExt != 0)
			{
				this.videoTimestampExtTotal = lastTimestampExt - firstTimestampExt;
			}
		}

		public MP6Frame GetFrameByType(FrameRequestType frameType)
		{
			// Returns null once disposed, at end of data, or when ReadFrame rejects a frame. The
			// call moves the shared stream position.
			if (stream == null)
			{
				return null;
			}

			switch(frameType)
			{
				case FrameRequestType.TopVideo:

					// With an index present it jumps straight to the first entry; the same holds
					// for TopAudio.
					if (this.videoFramesPositions.Count > 0)
					{
						stream.Seek(this.videoFramesPositions[0], SeekOrigin.Begin);
						return ReadFrame();
					}
					else
					{
						stream.Seek(this.firstFramePosition, SeekOrigin.Begin);
					}
					break;
				case FrameRequestType.TopAudio:
					if (this.audioFramesPositions.Count > 0)
					{
						stream.Seek(this.audioFramesPositions[0], SeekOrigin.Begin);
						return ReadFrame();
					}
					else
					{
						stream.Seek(this.firstFramePosition, SeekOrigin.Begin);
					}
					break;
				case FrameRequestType.BottomVideo:
					// Bottom requests reuse the cached frame; otherwise the second switch scans
					// through GetBottomFrame.
					if (this.lastVideoFrame != null)
					{
						return lastVideoFrame;
					}
					break;
				case FrameRequestType.BottomAudio:
					if (this.lastAudioFrame != null)
					{
						return this.lastAudioFrame;
					}
					break;
				case FrameRequestType.NextVideo:
					stream.Seek(this.nextVideoFramePosition, SeekOrigin.Begin);
					break;
				case FrameRequestType.NextAudio:
					stream.Seek(this.nextAudioFramePosition, SeekOrigin.Begin);
					break;
			}

			switch(frameType)
			{
				case FrameRequestType.TopVideo:
				case FrameRequestType.NextVideo:
				case FrameRequestType.TopAudio:
				case FrameRequestType.NextAudio:

					MP6Frame frame = ReadFrame();
					// Skips frames of the other kind. The cursor ends just past the returned
					// frame, so the next Next request resumes after it.
					while (frame != null)
					{
						if (frameType == FrameRequestType.TopVideo || frameType == FrameRequestType.NextVideo)
						{
							this.nextVideoFramePosition = stream.Position;
						}
						else
						{
							this.nextAudioFramePosition = stream.Position;
						}

						if (((frameType == FrameRequestType.TopVideo || frameType == FrameRequestType.NextVideo) && 
							(frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VI || frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VP)) || 
							((frameType == FrameRequestType.TopAudio || frameType == FrameRequestType.NextAudio) && 
							(frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_A)))
						{
							break;
						}

						frame = ReadFrame();
					}

					return frame;

				case FrameRequestType.BottomVideo:
					return GetBottomFrame(FrameRequestType.BottomVideo);

				case FrameRequestType.BottomAudio:
					return GetBottomFrame(FrameRequestType.BottomAudio);
			}
			return null;
		}

		/// <summary>
		/// Reads one frame at the current position. It checks that zeroFlag is 0, that oneFlag is 1
		/// and that nByteNum fits in the rest of the file, then reads the payload. Any failure or
		/// exception returns null with the position already moved.
		/// </summary>
		public MP6Frame ReadFrame()
		{
			MP6Frame frame = null;
			int headerLength = 0;
			byte[] header = null;
			IntPtr handle = IntPtr.Zero;

			try
			{
				frame = new MP6Frame();
				long position= stream.Position;

				headerLength = Marshal.SizeOf(frame.frameHead);
				header = new byte[headerLength];
				handle = Marshal.AllocHGlobal(headerLength);

				int byteRead = stream.Read(header, 0, header.Length);

				if (byteRead != header.Length)
				{
					return null;
				}

				Marshal.Copy(header, 0, handle, header.Length);
				frame.frameHead = (HV_FRAME_HEAD)(Marshal.PtrToStructure(handle, typeof(HV_FRAME_HEAD)));

				if (frame.frameHead.zeroFlag != 0 || frame.frameHead.oneFlag != 1)
				{
					return null;
				}

				if (frame.frameHead.nByteNum > stream.Length - stream.Position)
				{
					return null;
				}

				frame.content = new byte[frame.frameHead.nByteNum];

				if (stream.Read(frame.content, 0, frame.content.Length) != frame.content.Length)
				{
					return null;
				}

				if(frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VI || frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VP)
				{
					// The header buffer is freed and zeroed before reuse, so the finally block
					// frees only what is still allocated.
					Marshal.FreeHGlobal(handle);
					handle = IntPtr.Zero;

					// A payload longer than the extension header starts with one; it is parsed,
					// then cut from content unless the native video decoder is used.
					headerLength = Marshal.SizeOf(frame.extVideoFrameHead);
					if (frame.frameHead.nByteNum > headerLength) 
					{
						handle = Marshal.AllocHGlobal(headerLength);
						Marshal.Copy(frame.content, 0, handle, headerLength);
						frame.extVideoFrameHead = (EXT_FRAME_VIDEO_HEAD)Marshal.PtrToStructure(handle, typeof(EXT_FRAME_VIDEO_HEAD));

						if (!this.isNativeVideoDecoderUse)
						{
							byte[] content = new byte[frame.content.Length - headerLength];
							Array.Copy(frame.content, headerLength, content, 0, frame.content.Length - headerLength);
							frame.content = content;
						}
					}

					// Offsets met during playback are added to the indexes if new; Contains makes
					// this a linear search for each frame.
					if (!videoFramesPositions.Contains(position))
					{
						videoFramesPositions.Add(position);

						if (frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_VI)
						{
							IVideoFramesPositions.Add(position);
						}
					}
				}
				else if(frame.frameHead.streamFlag == b900Constant.FRAME_FLAG_A)
				{
					Marshal.FreeHGlobal(handle);
					handle = IntPtr.Zero;

					int extHeaderLength = Marshal.SizeOf(frame.extAudioFrameHead);
					if (frame.frameHead.nByteNum > extHeaderLength)
					{
						handle = Marshal.AllocHGlobal(extHeaderLength);
						Marshal.Copy(frame.content, 0, handle, extHeaderLength);
						frame.extAudioFrameHead = (EXT_FRAME_AUDIO_HEAD)Marshal.PtrToStructure(handle, typeof(EXT_FRAME_AUDIO_HEAD));
					}

					// headerLength still holds the frame header size here, so the native audio
					// decoder receives the raw frame header followed by the payload.
					if (this.isNativeAudioDecoderUse)
					{
						byte[] temp = frame.content;
						frame.content = new byte[headerLength + temp.Length];
						Array.Copy(header, frame.content, header.Length);
						Array.Copy(temp, 0, frame.content, header.Length, temp.Length);  
					}
					else if (frame.extAudioFrameHead.CheckExtFlag())
					{
						// With a valid audio extension header, that header and the 4 bytes after
						// it are dropped.
						byte[] temp = new byte[frame.content.Length - extHeaderLength - 4];
						Array.Copy(frame.content, extHeaderLength + 4, temp, 0, frame.content.Length - extHeaderLength - 4);
						frame.content = temp;
					}
					else
					{
						// Otherwise the payload is read as 24-byte blocks: each block's first 4
						// bytes are dropped and every byte pair of the remaining 20 is swapped. A
						// 48-byte payload gives 2 blocks and 40 output bytes, with output[0] =
						// content[5] and output[1] = content[4]. Trailing bytes short of a full
						// block are dropped.
						int length = frame.content.Length / 24;

						byte[] temp = new byte[length * 20];

						for (int j = 0; j < length; j++)
						{
							for (int i = 0; i < 10; i++)
							{
								temp[j * 20 + i * 2] = frame.content[j * 20 + (j + 1) * 4 + i * 2 + 1];
								temp[j * 20 + i * 2 + 1] = frame.content[j * 20 + (j + 1) * 4 + i * 2];
							}
						}

						frame.content = temp;
					}

					if (!this.audioFramesPositions.Contains(position))
					{
						this.audioFramesPositions.Add(position);
					}
				}

				return frame;
			}
			catch (Exception ex)
			{
				string mess = ex.Message;
				return null;
			}
			finally
			{
				if (handle != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(handle);
				}
			}
		}

		/// <summary>
		/// Searches backwards from the end of the file for a frame of the requested kind, caches it
		/// in lastVideoFrame or lastAudioFrame, and restores the stream position.
		/// </summary>
		public MP6Frame GetBottomFrame(FrameRequestType frameType)
		{
			byte[] temp = null;
			byte[] tempext = null;

			HV_FRAME_HEAD frameHeader = new HV_FRAME_HEAD();
			frameHeader.zeroFlag = 0;
			frameHeader.oneFlag = 1;

			int headerLength = Marshal.SizeOf(frameHeader);
			IntPtr handle = Marshal.AllocHGlobal(headerLength);

			try
			{
				// The search pattern is the first 4 bytes of a marshalled HV_FRAME_HEAD with
				// zeroFlag 0, oneFlag 1 and the wanted streamFlag. Video tries FRAME_FLAG_VI first
				// and falls back to FRAME_FLAG_VP within the same window.
				if (frameType == FrameRequestType.BottomAudio)
				{
					frameHeader.streamFlag = b900Constant.FRAME_FLAG_A;
					Marshal.StructureToPtr(frameHeader, handle, true);
					temp = new byte[4];
					Marshal.Copy(handle, temp, 0, temp.Length);
				}
				else
				{
					frameHeader.streamFlag = b900Constant.FRAME_FLAG_VI;
					Marshal.StructureToPtr(frameHeader, handle, true);
					temp = new byte[4];
					Marshal.Copy(handle, temp, 0, temp.Length);

					frameHeader.streamFlag = b900Constant.FRAME_FLAG_VP;
					Marshal.StructureToPtr(frameHeader, handle, true);
					tempext = new byte[4];
					Marshal.Copy(handle, tempext, 0, tempext.Length);
				}			
			}		
			catch (Exception ex)
			{
				string mess = ex.Message;
				return null;
			}
			finally
			{
				Marshal.FreeHGlobal(handle);	
			}

			// Window size: 200 bytes plus one frame header, plus a video extension header when one
			// was found.
			int length = 200 + Marshal.SizeOf(frameHeader) + (extVideoFrameHead.CheckExtFlag() ? Marshal.SizeOf(extVideoFrameHead) : 0);
			byte[] block = new byte[length];

			IntPtr buffer = Marshal.AllocHGlobal(length);


			int shift = 1;
			int pos = 0;
			long prevFramePos = stream.Position;
			long offset = 0;

			try
			{
				// Windows start at 1, 2, 3... window lengths before the end of the file. The loop
				// stops once the seek lands at or before offset 0, and a seek before the start
				// throws, which returns null.
				while (stream.Seek(-length * shift++, SeekOrigin.End) > 0)
				{
					offset = stream.Position;
					stream.Read(block, 0, block.Length);

					pos = Functions.ByteFind(block, temp, 0, block.Length);

					if(pos == -1 && tempext != null)
					{
						pos = Functions.ByteFind(block, tempext, 0, block.Length);
					}

					// Matches are tried at increasing offsets within the window, and the first one
					// ReadFrame accepts is returned; ReadFrame also adds that offset to the
					// indexes if it is new.
					while(pos != -1)
					{
						stream.Seek(offset + pos, SeekOrigin.Begin);
						MP6Frame frame = ReadFrame();

						if (frame != null)
						{
							if(frameType == FrameRequestType.BottomVideo)
							{
								this.lastVideoFrame = frame;
							}
							else
							{
								this.lastAudioFrame = frame;
							}

							return frame;
						}

						int prevPos = pos;

						pos = Functions.ByteFind(block, temp, prevPos + 1, block.Length - prevPos - 1);

						if (pos == -1 && tempext != null)
						{
							pos = Functions.ByteFind(block, tempext, prevPos + 1, block.Length - prevPos - 1);
						}
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				string mess = ex.Message;
				return null;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
				stream.Seek(prevFramePos, SeekOrigin.Begin);
			}	
		}

		public long GetDuration()
		{
			// Cached once nonzero. Whole seconds are taken before scaling to 100-nanosecond units:
			// 1010 ticks at 25 per second gives 40 s, that is 400,000,000.
			if (this.duration == 0)
			{
				this.duration = this.TimestampPerSec == 0 ? 0 : ((long)this.videoTimestampTotal / this.TimestampPerSec) * 10000000;
			}

			return this.duration;
		}

		public int SetPositions(ref long pCurrent, int dwCurrentFlags, ref long pStop, int dwStopFlags)
		{
			// A failure HRESULT stays the result unless a branch below succeeds and sets it to 0.
			// Only a positioning value of 1 in the low two flag bits is handled.
			int hr = unchecked((int)(0x80070057));
			int frame;

			int dwPosFlags = (dwCurrentFlags & 3);

			if (dwPosFlags == 1)
			{
				long durationValue = this.GetDuration();
				// The target frame is found by proportion: pCurrent 100,000,000 of a 400,000,000
				// duration with 1000 frames gives frame 250.
				frame = durationValue > 0 ? (int)((double)pCurrent / durationValue * this.videoFramesTotal) : 0;

				if (frame == 0)
				{
					this.nextVideoFramePosition = this.firstFramePosition;
					hr = 0;//NOERROR;
				}
				else
				{
					if (frame < this.videoFramesPositions.Count)
					{
						//Return nearest i-frame
						frame = GetNearIFrame(this.videoFramesPositions[frame]);

						this.nextVideoFramePosition = videoFramesPositions[frame]; //Set next frame for reading
						hr = 0;//NOERROR;
					}
					else
					{
						lock(stream)
						{
							// For a target beyond the index, it reads ahead, letting ReadFrame
							// grow videoFramesPositions, until the index covers the target or the
							// data ends.
							while (this.GetFrameByType(FrameRequestType.NextVideo) != null)
							{
								if (frame < videoFramesPositions.Count)
								{
									break;
								}
							}

							if (frame <= videoFramesPositions.Count)
							{
								nextVideoFramePosition = videoFramesPositions[frame - 1];
								// The cast truncates before scaling, so pCurrent is reported in
								// whole seconds: frame 1010 at 25 per second gives 400,000,000.
								pCurrent = (long)((double)frame / this.VideoFrameRate) * 10000000;
								hr = 0;//NOERROR;
							}
						}
					}
				}

				if (hr == 0)
				{
					this.nextAudioFramePosition = this.GetNearAudioFrameOffset(this.nextVideoFramePosition); //Return near audio frame offset;
				}
			}

			return hr;
		}

		/// <summary>
		/// Returns the videoFramesPositions index of the last IVideoFramesPositions entry at or
		/// before frameOffset, or of the first entry if all lie after it; the result is 0 when
		/// there are none. The midpoint entry decides which half is scanned. For entries 100, 5000,
		/// 9000 and 13000 with offset 9500, the midpoint 9000 is not greater, so the upper scan
		/// stops at 13000 and keeps 9000.
		/// </summary>
		private int GetNearIFrame(long frameOffset)
		{
			if (IVideoFramesPositions.Count == 0)
			{
				return 0;
			}

			long offset = 0;

			if (IVideoFramesPositions.Contains(frameOffset))
			{
				offset = frameOffset;
			}
			else
			{
				offset = IVideoFramesPositions[0];

				int shift = IVideoFramesPositions.Count / 2;

				if (IVideoFramesPositions[shift] > frameOffset)
				{
					for (int i = 0; i < shift; i++)
					{
						if (IVideoFramesPositions[i] > frameOffset)
						{
							break;
						}
						offset = IVideoFramesPositions[i];
					}
				}
				else
				{
					offset = IVideoFramesPositions[shift];
					for (int i = shift; i < IVideoFramesPositions.Count; i++)
					{
						if (IVideoFramesPositions[i] > frameOffset)
						{
							break;
						}

						offset = IVideoFramesPositions[i];
					}
				}
			}

			return videoFramesPositions.IndexOf(offset);
		}

		/// <summary>
		/// Runs the same half-split scan over audioFramesPositions and returns the offset of the
		/// last audio frame at or before frameOffset. It returns firstFramePosition when there are
		/// no audio frames or all of them lie after frameOffset.
		/// </summary>
		private long GetNearAudioFrameOffset(long frameOffset)
		{
			long nextAudio = this.firstFramePosition;
			if (this.audioFramesPositions.Count > 0)
			{
				int shift = this.audioFramesPositions.Count / 2;
				if (this.audioFramesPositions[shift] > frameOffset)
				{
					for (int i = 0; i < shift; i++)
					{
						if (this.audioFramesPositions[i] > frameOffset)
						{
							break;
						}
						nextAudio = this.audioFramesPositions[i];
					}
				}
				else
				{
					nextAudio = this.audioFramesPositions[shift];
					for (int i = shift; i < this.audioFramesPositions.Count; i++)
					{
						if (this.audioFramesPositions[i] > frameOffset)
						{
							break;
						}

						nextAudio = this.audioFramesPositions[i];
					}
				}
			}

			return nextAudio;
		}

		private uint videoTimestampExtTotal = 0;

		/// <summary>
		/// 0 until VideoFrameRate has estimated a rate for files without a video extension header.
		/// </summary>
		private int oldModelFrameRate = 0;

		public void Dispose()
		{
			if (stream != null)
			{
				// After the stream is nulled, GetFrameByType returns null and GetFramesTotal
				// returns at once instead of touching a closed stream.
				stream.Dispose();
				stream = null;
			}
		}
	}
}
