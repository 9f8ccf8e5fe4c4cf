/*
 * Reads recorded AVI files frame by frame through a SharpAviReader, and rebuilds damaged AVI files
 * by scanning their raw chunks. The repair path runs RepairFile, then GetMetaDataFromRepairFile
 * for the RIFF header, then GetStreamInfoFromRepairFile to find the first intra frame and infer
 * missing formats, then loops GetNextFrameFromRepairFile and the Write helpers into a new Writer.
 * The reading path starts with Open, whose OpenFile creates the reader and fills the video and
 * audio stream fields. GetFirstFrame, GetNextFrame and GetFrame then pick a stream and call
 * ReadFrame, and GetFrameStatistic builds a cached timing list. Before Open, those fields are
 * null, so reads return false or -1. Most public members check isDisposed both before and after
 * taking the lock on it.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using VideoSource;

using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.AVIWrapper;
using Peldatro.BSeries.CamSettings;
using Peldatro.CameraStream;
using Peldatro.DifferentPublishExceptions;
using Peldatro.FFmpegWrapper;
using Peldatro.SharpAviExtension;
using Peldatro.RecordStorage;
using ExceptionManagement = Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Playback and repair of AVI recordings on top of FrameStream; the three fields below stay
	/// null until OpenFile assigns them from the reader.
	/// </summary>
	public class FrameStreamAVI : FrameStream
	{
		/// <summary>
		/// Created on the first OpenFile and kept after Close, so a later OpenFile reopens the same
		/// reader object instead of building a new one.
		/// </summary>
		private SharpAviReader aviReader;
		/// <summary>
		/// The single video stream, or null when the file has none; ReadFrame and the position
		/// members rely on it for timing.
		/// </summary>
		private SharpAviReaderVideoStream videoStream;
		private List<SharpAviReaderAudioStream> audioStreams;

		#region create new file

		/// <summary>
		/// Passed to the repair callback; FrameSeqNumber is the count of "dc" and "db" chunks read
		/// so far, including the current one and any chunks that were dropped.
		/// </summary>
		public class OnFrameRepairEventArgs : EventArgs
		{
			public string FileName { get; private set; }
			public int FrameSeqNumber { get; private set; }

			public OnFrameRepairEventArgs(string fileName, int frameSeqNumber)
			{
				this.FileName = fileName;
				this.FrameSeqNumber = frameSeqNumber;
			}
		}
		/// <summary>
		/// Called once for each video frame actually written to the repaired file, with the same
		/// reused StreamFrame each time.
		/// </summary>
		public delegate void RepairFrameCallback(OnFrameRepairEventArgs args, StreamFrame frame);
		/// <summary>
		/// Returns false, without creating the destination, when no intra video frame is found;
		/// otherwise it writes every chunk from that frame on. Failures while reading the RIFF
		/// header are ignored, per-frame failures are published and skipped, and any other failure
		/// is wrapped in RepairFileException.
		/// </summary>
		public static bool RepairFile(string srcFileName, string dstFileName, RepairFrameCallback callback = null)
		{
			IFileWriter writer = null;
			var streamInfo = new StreamInfo();
			int audioFrameTotal = 0;
			int videoFrameITotal = 0;
			int videoFramePTotal = 0;
			try
			{
				// attempt to get calibration data from file's Riff header (if present)
				try { GetMetaDataFromRepairFile(srcFileName, streamInfo); }
				catch (Exception) { /* exception is not considered as unsuccessfull execution of the method */ }

				// work with the file itself
				using (var srcFs = new FileStream(srcFileName, FileMode.Open, FileAccess.Read))
				{
					// get the media info from the file
					var srcOffset = GetStreamInfoFromRepairFile(srcFs, streamInfo);
					// -1 comes from GetStreamInfoFromRepairFile when no video chunk parsed as an
					// intra frame, so there is nothing to start a decodable file from.
					if (srcOffset == -1)
					{
						log.WarnFormat(Messages.Log_NoIntraVideoFramesFoundInRepairFile, srcFileName);
						return false;
					}
					// The writer is created only after the scan succeeds, so an unrepairable
					// source leaves no empty destination behind.
					writer = new Writer(dstFileName);
					// Fps is truncated to an integer here, so a header rate of 12.5 becomes 12
					// frames per second.
					writer.AddVideoStream(streamInfo.Resolution.Width, streamInfo.Resolution.Height, streamInfo.VideoFormat.ToFOURCC(), (int)streamInfo.Fps);
					// An audio stream is added only when the header gave an audio format or the
					// scan inferred PCMA from an audio chunk.
					if (streamInfo.AudioFormat != StreamFormat.NONE)
					{
						writer.AddAudioStream(streamInfo.GetWaveFormat(), null);
					}

					// One StreamFrame is reused for every callback, so a subscriber that keeps it
					// sees its contents overwritten by the next frame.
					using (var frame = new StreamFrame(1, streamInfo.VideoFormat))
					{
						// The buffer only grows and is reused between chunks; frameLength, not
						// frameBuffer.Length, gives the number of valid bytes.
						byte[] frameBuffer = null;
						string frameId = "";
						while (true)
						{
							int frameOffset;
							// FrameType.Unknown asks for both video and audio chunks; srcOffset is
							// advanced past each returned chunk, and a result of 0 means the end
							// of usable data.
							var frameLength = GetNextFrameFromRepairFile(srcFs, FrameType.Unknown, ref srcOffset, ref frameBuffer, out frameId, out frameOffset);
							if (frameLength <= 0) { break; }

							var frameType = FrameType.Unknown;
							try
							{
								switch (frameId.Substring(2, 2))
								{
									case "dc": // video cut up
										videoFrameITotal++;
										frameType = WriteVideoFrameToRepairFile(writer, streamInfo.VideoFormat, frameBuffer, frameLength);
										break;
									case "db": // video complete
										videoFramePTotal++;
										frameType = WriteVideoFrameToRepairFile(writer, streamInfo.VideoFormat, frameBuffer, frameLength);
										break;
									case "wb": // audio
										audioFrameTotal++;
										frameType = WriteAudioFrameToRepairFile(writer, frameBuffer, frameLength);
										break;
								}
							}
							catch (System.Threading.ThreadAbortException) { break; }
							catch (Exception ex) { ExceptionManagement.ExceptionManager.Publish(ex); }

							// Audio chunks and video chunks that were dropped as unrecognised
							// return other types, so only frames that were written reach the
							// subscriber.
							if (frameType == FrameType.VideoI || frameType == FrameType.VideoP)
							{
								if (callback != null)
								{
									try
									{
										// The type detected while writing overrides whatever
										// ParsingBuffer set, so the callback sees the same
										// key/delta decision as the output file.
										frame.ParsingBuffer(frameBuffer, 0, frameLength, true);
										((BaseFrame)frame).Type = frameType;
										callback(new OnFrameRepairEventArgs(srcFileName, videoFrameITotal + videoFramePTotal), frame);
									}
									catch (System.Threading.ThreadAbortException) { }
									catch (Exception ex) { ExceptionManagement.ExceptionManager.Publish(new OnFrameRepairSubscriberException(srcFileName, ex)); }
								}
							}
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ex) { throw new RepairFileException(srcFileName, ex); }
			finally
			{
				// The writer is closed in finally so that frames written before an exception still
				// end up in a closed file; the success line is logged whenever a writer was
				// created.
				if (writer != null)
				{
					try { writer.CloseFile(); }
					catch (Exception) { /* ignore  */ }
					finally
					{
						writer = null;
						if (log.IsInfoEnabled)
						{
							log.InfoFormat(Messages.Log_FileRepairSuccess,
								dstFileName,
								streamInfo.VideoFormat, streamInfo.Resolution.Representation, (int)streamInfo.Fps, videoFrameITotal + videoFramePTotal,
								streamInfo.AudioFormat, audioFrameTotal);
						}
					}
				}
			}

			return true;
		}
		/// <summary>
		/// Only frames recognised as key or delta frames are written. Unrecognised video data is
		/// dropped, and the caller sees FrameType.Unknown.
		/// </summary>
		private static FrameType WriteVideoFrameToRepairFile(IFileWriter aviWriter, StreamFormat videoFormat, byte[] frameBuffer, int frameLength)
		{
			// The codec parser decides the type. An unrecognised frame whose length equals
			// StreamStatistic.MinimumVideoFrameSizeLimit is kept as a delta frame; any other
			// unrecognised frame is dropped. The key-frame flag passed to the writer is true only
			// for VideoI.
			var frameType = FrameType.Unknown;
			switch (videoFormat)
			{
				case StreamFormat.MPEG4: frameType = AudioVideoFormats.MPEG4.MPEG4Core.GetFrameType(frameBuffer, frameLength); break;
				case StreamFormat.H264: frameType = AudioVideoFormats.H264.H264Core.GetFrameType(frameBuffer, frameLength); break;
			}
			if (frameType == FrameType.Unknown)
			{
				if (frameLength == StreamStatistic.MinimumVideoFrameSizeLimit) { frameType = FrameType.VideoP; }
			}

			if (frameType == FrameType.VideoI || frameType == FrameType.VideoP)
				aviWriter.WriteVideoFrame(frameBuffer, frameLength, 0, frameType == FrameType.VideoI, 0, null);

			return frameType;
		}
		/// <summary>
		/// Audio chunks are written unchanged and without any check; returning FrameType.Audio
		/// makes RepairFile skip the callback for them.
		/// </summary>
		private static FrameType WriteAudioFrameToRepairFile(IFileWriter aviWriter, byte[] frameBuffer, int frameLength)
		{
			aviWriter.WriteAudioFrame(frameBuffer, frameLength, 0, 0, 0, null);

			return FrameType.Audio;
		}
		/// <summary>
		/// Fills streamInfo from the file's own RIFF headers when they are present; a non-RIFF file
		/// makes CreateRiffChunk return null, and nothing is set. Audio sample fields are copied
		/// only when they are positive, so zero values in a damaged header keep the defaults
		/// already in streamInfo.
		/// </summary>
		private static void GetMetaDataFromRepairFile(string fileName, StreamInfo streamInfo)
		{
			var rootChunk = CreateRiffChunk(fileName);
			if (rootChunk != null)
			{
				if (rootChunk.VideoChunk != null)
				{
					streamInfo.VideoFormat = rootChunk.VideoChunk.Format;
					if (rootChunk.VideoChunk.Resolution != null) { streamInfo.Resolution = (VideoResolution)rootChunk.VideoChunk.Resolution.Clone(); }
					streamInfo.Fps = (float)rootChunk.VideoChunk.Rate;
				}
				if (rootChunk.AudioChunk != null)
				{
					streamInfo.AudioFormat = rootChunk.AudioChunk.Format;
					if (rootChunk.AudioChunk.WaveFormatEx.wBitsPerSample > 0) { streamInfo.AudioBitsPerSample = rootChunk.AudioChunk.WaveFormatEx.wBitsPerSample; }
					if (rootChunk.AudioChunk.WaveFormatEx.nChannels > 0) { streamInfo.AudioChannels = rootChunk.AudioChunk.WaveFormatEx.nChannels; }
					if (rootChunk.AudioChunk.WaveFormatEx.nSamplesPerSec > 0) { streamInfo.AudioSamplesPerSec = rootChunk.AudioChunk.WaveFormatEx.nSamplesPerSec; }
				}
			}
		}
		/// <summary>
		/// Scans video chunks from offset 0 until one parses as an intra frame, filling any
		/// still-missing format, resolution or rate along the way. It returns the offset of that
		/// frame's chunk header, so everything before the first key frame is discarded.
		/// </summary>
		private static int GetStreamInfoFromRepairFile(FileStream stream, StreamInfo streamInfo)
		{
			int streamOffset = 0;
			int frameOffset = 0;
			byte[] frameBuffer = null;
			string frameId = "";

			// iterate by file frames
			var frameType = FrameType.Unknown;
			while (true)
			{
				var frameLength = GetNextFrameFromRepairFile(stream, FrameType.Video, ref streamOffset, ref frameBuffer, out frameId, out frameOffset);
				if (frameLength <= 0) { break; }

				// explore the file to fill of missing header information
				if (streamInfo.VideoFormat == StreamFormat.NONE || streamInfo.Resolution == null || streamInfo.Resolution.IsEmpty || streamInfo.Fps == 0)
				{
					var h264Par = H264Core.GetH264SeqParameter(frameBuffer);
					// Dimensions of 10000 or more are rejected, so that a chunk that only happens
					// to parse as a parameter set does not set an absurd resolution.
					if (h264Par != null && h264Par.Resolution != null && h264Par.Resolution.Width < 10000 && h264Par.Resolution.Height < 10000)
					{
						streamInfo.VideoFormat = StreamFormat.H264;
						streamInfo.Resolution = (VideoResolution)h264Par.Resolution.Clone();
						// An H.264 parameter set yields no frame rate here, so 15 fps is used when
						// the header gave none.
						if (streamInfo.Fps == 0) { streamInfo.Fps = 15; }
					}
					else
					{
						var mpeg4Par = BaseVideoDecoder.GetMPEG4StreamParameters(frameBuffer);
						if (mpeg4Par != null && mpeg4Par.Resolution != null && mpeg4Par.Resolution.Width < 10000 && mpeg4Par.Resolution.Height < 10000)
						{
							streamInfo.VideoFormat = StreamFormat.MPEG4;
							streamInfo.Resolution = (VideoResolution)mpeg4Par.Resolution.Clone();
							if (streamInfo.Fps == 0) { streamInfo.Fps = mpeg4Par.Fps; }
						}
					}
				}
				switch (streamInfo.VideoFormat)
				{
					case StreamFormat.MPEG4: frameType = AudioVideoFormats.MPEG4.MPEG4Core.GetFrameType(frameBuffer, frameBuffer.Length); break;
					case StreamFormat.H264: frameType = AudioVideoFormats.H264.H264Core.GetFrameType(frameBuffer, frameBuffer.Length); break;
				}
				if (frameType == FrameType.VideoI) { break; }
			}
			if (frameType != FrameType.VideoI) { return -1; }

			// With no audio format from the header, the presence of a single audio chunk after the
			// key frame is taken to mean 8 kHz, 8-bit, mono PCMA. A separate offset variable keeps
			// frameOffset pointing at the key frame.
			if (streamInfo.AudioFormat == StreamFormat.NONE)
			{
				int frameOffsetA = 0;
				var audioLength = GetNextFrameFromRepairFile(stream, FrameType.Audio, ref streamOffset, ref frameBuffer, out frameId, out frameOffsetA);
				if (audioLength > 0)
				{
					streamInfo.AudioFormat = StreamFormat.PCMA;
					streamInfo.AudioBitsPerSample = 8;
					streamInfo.AudioChannels = 1;
					streamInfo.AudioSamplesPerSec = 8000;
				}
			}

			return frameOffset;
		}
		/// <summary>
		/// Finds the next chunk whose 8-byte header (four ASCII id characters, then an Int32 length
		/// read by BitConverter) is plausible. That means stream "00" or "01", kind dc, db or wb,
		/// and a length from 1 to 120000. The chunk's data goes into frameBuffer and its length is
		/// returned; when fewer than four bytes remain or a read comes up short, it returns 0.
		/// frameOffset is the position of the returned chunk's header.
		/// </summary>
		private static int GetNextFrameFromRepairFile(FileStream stream, FrameType requiredFrameType, ref int streamOffset, ref byte[] frameBuffer, out string id, out int frameOffset)
		{
			int length = 0;
			id = "";
			int identLength = 8;
			var prefixBuffer = new byte[identLength];

			// The seek is skipped when the file is already at the offset, which is the usual case
			// after a chunk was read in full.
			if (stream.Position != streamOffset)
				stream.Seek(streamOffset, SeekOrigin.Begin);
			frameOffset = streamOffset;

			// The loop stops when fewer than four bytes remain before the end of the file or when
			// a full 8-byte header can no longer be read.
			while (streamOffset < stream.Length - 4 && stream.Read(prefixBuffer, 0, identLength) == identLength)
			{
				streamOffset += identLength;
				id = Encoding.ASCII.GetString(prefixBuffer, 0, 4);
				// validation by ident types 
				if (id.Substring(2, 2) == "dc" || id.Substring(2, 2) == "wb" || id.Substring(2, 2) == "db")
				{
					length = BitConverter.ToInt32(prefixBuffer, 4);
					if ( // validation: № потока и размер 
						((id.Substring(0, 2) != "00" && id.Substring(0, 2) != "01") // номер можно было не анализировать, т.к. его не было до появления консоли
						||
						(length <= 0 || length > 120000))
					)
					{
						// An implausible header moves the scan back seven bytes, so the next
						// attempt starts one byte later. For example, a bad header at 100 moves
						// streamOffset from 108 to 101; this byte-wise resync also steps over a
						// RIFF pad byte after an odd-sized chunk.
						streamOffset -= identLength - 1;
						stream.Seek(-(identLength - 1), SeekOrigin.Current);
					}
					else
					{
						// frame offset
						if (length == 16) // idx1 frame length
						{
							// control 4 bytes of data offset
							streamOffset += length - identLength;
							// A length of 16 is treated as an idx1 entry (see the comment above),
							// so its remaining 8 bytes are skipped instead of being returned as
							// frame data.
							stream.Seek(length - identLength, SeekOrigin.Current);
						}
						else
						{
							if (id.Substring(2, 2) == "dc" || id.Substring(2, 2) == "db")
							{
								streamOffset += length;
								if (requiredFrameType == FrameType.Video || requiredFrameType == FrameType.Unknown)
								{
									// The caller's buffer is replaced only when it is too small,
									// so it can be longer than the returned length.
									if (frameBuffer == null || frameBuffer.Length < length) { frameBuffer = new byte[length]; }
									if (stream.Read(frameBuffer, 0, length) == length) { return length; }
								}
								else
								{
									// Video chunks the caller did not ask for are skipped by
									// length, so an audio-only search does not have to resync
									// through video data.
									stream.Seek(length, SeekOrigin.Current);
								}
							}
							else
							{
								streamOffset += length;
								if (requiredFrameType == FrameType.Audio || requiredFrameType == FrameType.Unknown)
								{
									if (frameBuffer == null || frameBuffer.Length < length) { frameBuffer = new byte[length]; }
									if (stream.Read(frameBuffer, 0, length) == length) { return length; }
								}
							}
						}
					}
				} // ident error
				else
				{
					// An id that is not dc, db or wb triggers the same one-byte slide as an
					// invalid header.
					streamOffset -= identLength - 1;
					stream.Seek(-(identLength - 1), SeekOrigin.Current);
				}
				// After any chunk that was not returned, frameOffset moves to where the next
				// header is expected.
				frameOffset = streamOffset;
			}
			return 0;
		}

		#endregion create new file

		#region constructors
		public FrameStreamAVI(FileInfo fileInfo) : this(fileInfo, DateTime.MinValue) {}
		/// <summary>
		/// Only records the file and the registration time; the file is not touched until Open.
		/// DateTime.MinValue lets OpenFile use the file's creation time instead.
		/// </summary>
		public FrameStreamAVI(FileInfo fileInfo, DateTime fileRegistrationTime)
		{
			try
			{
				this.firstFrameTime = fileRegistrationTime;
				this.fileInfo = fileInfo;
				this.FileName = fileInfo.Name;
				this.FileFullName = fileInfo.FullName;
			}
			catch
			{
				try { this.Dispose(); }
				catch {/*ignore*/ }
				throw;
			}
		}
		public FrameStreamAVI(string fileName) : this(new FileInfo(fileName), DateTime.MinValue) {}
		public FrameStreamAVI(string fileName, DateTime fileRegistrationTime) : this(new FileInfo(fileName), fileRegistrationTime) { }
		#endregion

		#region static interface
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public static long createdAviFileCounter = 0;
		public static long disposedAviFileCounter = 0;
		#endregion

		#region base impliment
		/// <summary>
		/// Позиция начала первого фрейма в файле
		/// </summary>
		public override long StreamPosition
		{
			// Returns -1 before the video stream exists. A positive value moves the video stream
			// and every audio stream to the same frame position; zero or a negative value rewinds
			// each stream to its start.
			get { return this.videoStream != null ? this.videoStream.CurrentFramePosition : -1; }
			set
			{
				lock (isDisposed)
				{
					if (isDisposed) { return; }

					if (0 < value)
					{
						if (this.videoStream != null) { this.videoStream.CurrentFramePosition = value; }
						if (this.audioStreams != null)
						{
							foreach (var audioStream in this.audioStreams)
							{
								audioStream.CurrentFramePosition = value;
							}
						}
					}
					else
					{
						if (this.videoStream != null) { this.videoStream.InitCurrentPosition(); }
						if (this.audioStreams != null)
						{
							foreach (var audioStream in this.audioStreams)
							{
								audioStream.InitCurrentPosition();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Открывает файл
		/// </summary>
		/// <remarks>
		/// Используется для того, чтобы инициализировать, т.е. создать объекты «Reader'ов»
		/// </remarks>
		public override void Open(bool withAudioCompensation, bool withoutIndexTable)
		{
			// The openFileSyncObject lock together with the IsOpen check means concurrent Open
			// calls open the file only once.
			base.Open(withAudioCompensation, withoutIndexTable);
			lock (openFileSyncObject)
			{
				if (!this.IsOpen) { OpenFile(); }
			}
		}
		/// <summary>
		/// Builds or reuses the reader, opens it with the WithoutIndexTable setting and copies
		/// stream properties into the base fields, then sets isOpen. Open failures other than
		/// thread aborts and FileOpeningException become FileOpeningException with NotPublish, and
		/// the elapsed time is added to AnalizeMetadataDuration even when opening fails.
		/// </summary>
		private void OpenFile()
		{
			if (isDisposed) { return; }
			DateTime tmpStartTime;
			lock (isDisposed) // предотвращаем закрытие файла в момент открытия
			{
				if (isDisposed) { return; } // потому что файл мог быть закрыт, пока активный поток ждал очереди

				// read file properties
				tmpStartTime = DateTime.Now;
				try
				{
					// Создание объекта «AVIFile», т.е. открытие файла на чтение
					if (this.aviReader == null) { this.aviReader = new SharpAviReader(this.FileFullName); }
					this.aviReader.OpenFile(FileAccess.Read, this.WithoutIndexTable);
				}
				catch (System.Threading.ThreadAbortException) { throw; }
				catch (FileOpeningException) { throw; }
				catch (Exception ex) { throw new FileOpeningException(this.FileFullName, PublishVariants.NotPublish, ex); }
				finally { OperationStatistic.AnalizeMetadataDuration = OperationStatistic.AnalizeMetadataDuration.Add(DateTime.Now - tmpStartTime); }

				// read stream properties
				tmpStartTime = DateTime.Now;
				// Every stream's StartTime is set from firstFrameTime, so frame times are absolute
				// and based on the registration time or, failing that, the file creation time.
				if (this.firstFrameTime == DateTime.MinValue) { this.firstFrameTime = this.fileInfo.CreationTime; }
				var videoLastFrameTime = DateTime.MinValue;
				this.videoStream = this.aviReader.GetVideoStream();
				if (this.videoStream != null)
				{
					this.firstFramePosition = this.videoStream.CurrentFramePosition;
					this.videoCodecExtraData = this.videoStream.ExtraData;
					// The video duration is used first; the first non-zero audio duration is used
					// only when there is no video duration.
					this.duration = this.videoStream.Duration;
					this.videoFormat = this.videoStream.Format;
					this.videoFramerate = this.videoStream.SamplesPerSecond;
					this.videoResolution = new VideoResolution(this.videoStream.Width, this.videoStream.Height);
					this.videoStream.StartTime = this.firstFrameTime;
					videoLastFrameTime = this.videoStream.LastFrameTime;
				}
				var audioLastFrameTime = DateTime.MinValue;
				this.audioStreams = this.aviReader.GetAudioStreams();
				if (this.audioStreams != null && 0 < this.audioStreams.Count)
				{
					this.audioFormat = this.audioStreams[0].Format;
					this.waveFormatEx = this.audioStreams[0].WaveFormat;
					this.audioCodecExtraData = this.audioStreams[0].ExtraData;
					foreach (var audioStream in this.audioStreams)
					{
						if (duration == 0)
						{
							duration = audioStream.Duration;
						}
						audioStream.StartTime = this.firstFrameTime;
						// Audio shorter than video is padded with compensating frames when
						// WithAudioCompensation is set. For example, a 300-unit gap with 40-unit
						// audio frames gives 7.5, truncated to 7; any positive gap gives at least
						// 1.
						var audioCompensationDuration = this.videoStream != null ? this.videoStream.Duration - audioStream.Duration : 0;
						if (WithAudioCompensation && 0 < audioCompensationDuration && 0 < audioStream.FrameDuration)
						{
							var audioCompensationFramesTotal = (double)audioCompensationDuration / audioStream.FrameDuration;
							audioStream.CompensatingAudioFramesTotal = (int)Math.Max(audioCompensationFramesTotal, 1);
							if (0 < audioStream.CompensatingAudioFramesTotal)
							{
								if (log.IsDebugEnabled)
								{
									log.DebugFormat("Для файла {0} в потоке {1} добавлены компенсационные аудиофреймы в количестве {2} (отклонение {3}).", fileInfo.Name, audioStream.StreamSequenceNumber, audioStream.CompensatingAudioFramesTotal, audioCompensationFramesTotal);
								}
							}
						}
						var audioLastFrameTimeTmp = audioStream.LastFrameTime;
						if (audioLastFrameTimeTmp > audioLastFrameTime) { audioLastFrameTime = audioLastFrameTimeTmp; }
					}
				}
				// The file ends at the later of the last video time and the last audio time.
				this.lastFrameTime = videoLastFrameTime < audioLastFrameTime ? audioLastFrameTime : videoLastFrameTime;
				OperationStatistic.AnalizeMetadataDuration = OperationStatistic.AnalizeMetadataDuration.Add(DateTime.Now - tmpStartTime);

				this.isOpen = true;
				if (log.IsDebugEnabled)
				{
					try { log.DebugFormat(Messages.Log_FrameStreamOpen, this.FileFullName, MethodInfo.GetCurrentMethod().DeclaringType); }
					catch { /* ignore */ }
				}
			} // lock (isDisposed)

			// Here we need to avoid locking on isDisposed [by session.StopPlay]
			ParseFileName();
		}
		public static byte[] CreateMetaData(StreamInfo streamInfo, FrameStatistic frameStatistic)
		{
			return CreateMetaData(streamInfo, frameStatistic, null);
		}
		/// <summary>
		/// Builds an "AVI " RiffCHUNK from the stream description and statistics and serializes it;
		/// a non-empty chunkList limits the output to the named chunks. It returns null when
		/// serialization yields nothing or the thread is aborted, and wraps other errors in
		/// FrameStreamMetadataCreateException.
		/// </summary>
		public static byte[] CreateMetaData(StreamInfo streamInfo, FrameStatistic frameStatistic, List<string> chunkList)
		{
			try
			{
				var root = new RiffCHUNK("AVI ", 0, streamInfo, frameStatistic);
				using (var stream = new MemoryStream())
				{
					var buffer = (byte[])null;
					if (chunkList != null && 0 < chunkList.Count)
					{
						buffer = root.ToByteArray(chunkList);
					}
					else
					{
						buffer = root.ToByteArray();
					}
					if (buffer != null)
					{
						stream.Write(buffer, 0, buffer.Length);
						return stream.ToArray();
					}
					else { return null; }
				}
			}
			catch (System.Threading.ThreadAbortException) { return null; }
			catch (Exception ex) { throw new FrameStreamMetadataCreateException(".avi", ex); }
		}
		/// <summary>
		/// The header part ("AVI ", "hdrl", "movi") and the trailing "idx1" index, produced by the
		/// two methods below, are built separately through the same path.
		/// </summary>
		public static byte[] CreateMetaDataHead(StreamInfo streamInfo, FrameStatistic frameStatistic)
		{
			return CreateMetaData(streamInfo, frameStatistic, new List<string>() { "AVI ", "hdrl", "movi" });
		}
		public static byte[] CreateMetaDataFoot(StreamInfo streamInfo, FrameStatistic frameStatistic)
		{
			return CreateMetaData(streamInfo, frameStatistic, new List<string>() { "idx1" });
		}

		/// <summary>
		/// Rewinds only the streams that match the requested type (all of them for Unknown), then
		/// reads one frame via GetNextFrame, which takes the lock again.
		/// </summary>
		public override bool GetFirstFrame(RawFrame frame, FrameType frameType)
		{
			if (isDisposed) { return false; }
			lock (isDisposed)
			{
				if (isDisposed) { return false; }

				// Сброс чтения (И АУДИО и ВИДЕО ТОЖЕ)

				if (frameType == FrameType.Unknown || frameType == FrameType.Video || frameType == FrameType.VideoI)
				{
					if (this.videoStream != null) { this.videoStream.InitCurrentPosition(); }
				}

				if (frameType == FrameType.Unknown || frameType == FrameType.Audio)
				{
					if (this.audioStreams != null)
					{
						foreach (var audioStream in this.audioStreams)
						{
							audioStream.InitCurrentPosition();
						}
					}
				}
			}
			return GetNextFrame(frame, frameType);
		}
		/// <summary>
		/// For Unknown, reads from whichever stream is earliest: the smallest audio CurrentTime is
		/// compared with the video CurrentTime, and a tie goes to video. An empty audio list leaves
		/// MaxValue, so video is chosen. If the chosen stream has run out, it falls back to the
		/// other kind, unless the caller asked for exactly Video or Audio. VideoI reads only the
		/// video stream.
		/// </summary>
		public override bool GetNextFrame(RawFrame frame, FrameType type)
		{
			if (frame == null) { return false; }

			if (isDisposed) { return false; }
			lock (isDisposed)
			{
				if (isDisposed) { return false; }

				// Ищем фрейм с наименьшим временем в любом из потоков видео и аудио
				var streamTypeForReading = type;
				if (streamTypeForReading == FrameType.Unknown)
				{
					if (this.audioStreams == null)
					{
						if (this.videoStream != null) { streamTypeForReading = FrameType.Video; } // Видео
					}
					else
					{
						DateTime audiosFrameTime = DateTime.MaxValue;
						foreach (var audioStream in this.audioStreams)
						{
							if (audioStream.CurrentTime < audiosFrameTime) { audiosFrameTime = audioStream.CurrentTime; }
						}
						if (this.videoStream != null)
						{
							streamTypeForReading = audiosFrameTime < this.videoStream.CurrentTime ? FrameType.Audio : FrameType.Video;
						}
					}
				}
				if (streamTypeForReading == FrameType.Audio)
				{
					if (this.audioStreams == null) { return false; }
				}
				if (streamTypeForReading == FrameType.Video)
				{
					// A video stream with a zero width or height is treated as unreadable.
					if (this.videoStream == null || this.videoStream.Width == 0 || this.videoStream.Height == 0) { return false; }
				}
				var result = false;
				var mediaFrame = frame as AVIFrame;

				// Чтение видеопотока
				if (streamTypeForReading == FrameType.Video || streamTypeForReading == FrameType.VideoI) { result = ReadFrame(mediaFrame, this.videoStream); }

				// Чтение аудиопотоков
				if (!result && type != FrameType.Video && streamTypeForReading != FrameType.VideoI) { result = ReadAudioFrame(mediaFrame); }

				// Чтение видеопотока из-за того, что все аудио потоки закончились
				if (!result && streamTypeForReading == FrameType.Audio && type != FrameType.Audio)
				{
					result = ReadFrame(mediaFrame, this.videoStream);
				}
				return result;
			}
		}
		/// <summary>
		/// Skips streams whose CurrentTime is DateTime.MaxValue and tries the rest from the
		/// earliest time on; the first successful read wins, so each call yields at most one audio
		/// frame.
		/// </summary>
		private bool ReadAudioFrame(AVIFrame frame)
		{
			var readResult = false;
			if (this.audioStreams != null)
			{
				foreach (var audioStream in
									(from elem in audioStreams where elem.CurrentTime != DateTime.MaxValue orderby elem.CurrentTime select elem))
				{
					readResult = ReadFrame(frame, audioStream);
					if (readResult) { break; }
				}
			}
			return readResult;
		}
		/// <summary>
		/// Success is signalled by a positive sample count from StreamRead, not by the length. The
		/// buffer is passed by ref because the reader may replace it, and is stored back into the
		/// frame. When an audio stream has no real data left, its compensating frames are served
		/// instead. Errors other than thread aborts become ReadingNextFrameException.
		/// </summary>
		private bool ReadFrame(AVIFrame frame, SharpAviReaderStream dataStream)
		{
			try
			{
				var result = false;
				var isVideoFrames = dataStream is SharpAviReaderVideoStream;
				#region nonCompensating frame (mpeg4 or h264)

				var samplesPerFrame = 0;
				var isStreamKeyFrame = false;

				var buffer = frame.Content;
				var length = this.aviReader.StreamRead(dataStream, ref buffer, out samplesPerFrame, out isStreamKeyFrame);
				if (0 < samplesPerFrame)
				{
					frame.Content = buffer;
					// For video, the key-frame flag from the stream index decides between VideoI
					// and VideoP, and that type is also stored on the frame.
					frame.Fill(length, isVideoFrames ? (frame.Type = isStreamKeyFrame ? FrameType.VideoI : FrameType.VideoP) : FrameType.Audio, dataStream.CurrentTime, this, dataStream.CurrentFramePosition);
					result = true;
				}

				#endregion

				#region audio compensation

				if (!result && !isVideoFrames)
				{
					var aStream = (SharpAviReaderAudioStream)dataStream;
					var compensationAudioFrame = aStream.GetNextCompensatingAudioFrame();
					if (compensationAudioFrame != null)
					{
						samplesPerFrame = dataStream.GetSamplesPerFrame(compensationAudioFrame, compensationAudioFrame.Length);
						frame.Fill(compensationAudioFrame, this, dataStream.CurrentFramePosition,
							FrameType.Audio, dataStream.CurrentTime, -1 /*emulate InternalPeriod*/, 0);
						result = true;
					}
				}

				#endregion

				if (result)
				{
					if (isVideoFrames)
					{
						this.streamTime = frame.FrameTime;
						frame.StreamId = 0;
						AddVideoMetadataToFrame((SharpAviReaderVideoStream)dataStream, frame);
						if (this.audioStreams != null && 0 < this.audioStreams.Count)
						{
							AddAudioMetadataToFrame(this.audioStreams[0], frame);
						}
					}
					else
					{
						// Audio StreamId is relative to the first audio stream, e.g. sequence
						// numbers 1 and 2 become 0 and 1, while video always uses 0.
						frame.StreamId = (short)(dataStream.StreamSequenceNumber - this.audioStreams[0].StreamSequenceNumber);
						if (this.videoStream != null) { AddVideoMetadataToFrame(this.videoStream, frame); }
						AddAudioMetadataToFrame((SharpAviReaderAudioStream)dataStream, frame);
					}
					// The stream's sample count is advanced only after a successful read, by the
					// frame's sample count.
					dataStream.CurrentSamples += samplesPerFrame;
				}
				return result;
			}
			catch (System.Threading.ThreadAbortException) { throw; }
			catch (Exception ex) { throw new ReadingNextFrameException(this.IP, this.FileFullName, ex); }
		}
		private void AddVideoMetadataToFrame(SharpAviReaderVideoStream stream, AVIFrame frame)
		{
			frame.VideoCodecExtraData = stream.ExtraData;
			frame.VideoFormat = stream.Format;
		}
		private void AddAudioMetadataToFrame(SharpAviReaderAudioStream stream, AVIFrame frame)
		{
			frame.AudioCodecExtraData = stream.ExtraData;
			frame.AudioFormat = stream.Format;
			frame.WaveFormat = stream.WaveFormat;
			// Converts average bytes per second to bits, e.g. 8000 bytes/s gives 64000.
			frame.AudioBitrate = (uint)(frame.WaveFormat.nAvgBytesPerSec * 8);
		}
		/// <summary>
		/// Returns -1 when disposed or when there is no video stream; otherwise the video stream
		/// chooses the intra frame near wantedTime in the given direction.
		/// </summary>
		public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType direct)
		{
			if (isDisposed) { return -1; }
			lock (isDisposed)
			{
				if (isDisposed) { return -1; }
				if (this.videoStream == null) { return -1; }
				return this.videoStream.GetNearIntraPosition(wantedTime, direct);
			}
		}
		/// <summary>
		/// Positions whichever stream holds this frame position and reads it. When that stream is
		/// video, every audio stream is moved to the video time, so that later GetNextFrame calls
		/// interleave from the same point.
		/// </summary>
		public override bool GetFrame(long position, RawFrame frame)
		{
			if (isDisposed) { return false; }
			lock (isDisposed)
			{
				if (isDisposed) { return false; }

				if (this.aviReader != null)
				{
					var stream = aviReader.GetStreamByFramePosition(position);
					if (stream != null)
					{
						stream.CurrentFramePosition = position;
						if (stream is SharpAviReaderVideoStream)
						{
							if (this.audioStreams != null)
							{
								foreach (var audioStream in this.audioStreams)
								{
									audioStream.CurrentTime = stream.CurrentTime;
								}
							}
						}
						return ReadFrame((AVIFrame)frame, stream);
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Built once and cached, so later calls return the same list object. Video items are timed
		/// by their index, with frame n at SamplesToTime(n). Audio items are timed from the running
		/// sample count of their own stream; failures become FrameStatisticUpdateException.
		/// </summary>
		public override List<FrameStatisticItem> GetFrameStatistic()
		{
			if (isDisposed) { return null; }

			#region fill frame statistic

			if (this.frameStatistic == null)
			{
				lock (isDisposed) // предотвращаем закрытие файла в момент открытия
				{
					if (isDisposed) { return null; } // потому что файл мог быть закрыт, пока активный поток ждал очереди

					try // Завершение инициализации (получение информации о файле)
					{
						var tmpTime = DateTime.Now;
						if (this.aviReader != null) // Создано объектов на чтение
						{
							this.frameStatistic = this.aviReader.GetFrameStatistic();
							OperationStatistic.CreateFrameStatisticDuration = DateTime.Now - tmpTime;
						}
						tmpTime = DateTime.Now;
						var videoFrameTotal = 0;
						var totalReadSamplesPerAudioStreams = new Dictionary<int, int>(); // streamId, totalReadSamples
						foreach (var item in this.frameStatistic)
						{
							if (item.type == FrameType.Audio)
							{
								if (this.audioStreams != null)
								{
									var i = this.audioStreams.IndexOf((this.audioStreams.Find(s => s.StreamSequenceNumber == item.streamId)));
									if (-1 < i)
									{
										if (!totalReadSamplesPerAudioStreams.ContainsKey(i)) { totalReadSamplesPerAudioStreams[i] = 0; }
										item.frameTime = this.audioStreams[i].SamplesToTime(totalReadSamplesPerAudioStreams[i]);
										var samplesPerFrame = audioStreams[i].GetSamplesPerFrame(null, item.size);
										if (0 == samplesPerFrame)
										{
											// When the stream cannot report samples per frame,
											// they are derived from the size: a 320-byte chunk at
											// 8 bits per sample gives 320 samples; if the bit
											// depth is unknown, the size is divided by the block
											// alignment.
											if (0 < audioStreams[i].WaveFormat.wBitsPerSample) { samplesPerFrame = item.size * 8 / audioStreams[i].WaveFormat.wBitsPerSample; } else if (0 < audioStreams[i].WaveFormat.nBlockAlign) { samplesPerFrame = item.size / audioStreams[i].WaveFormat.nBlockAlign; }
										}
										totalReadSamplesPerAudioStreams[i] = totalReadSamplesPerAudioStreams[i] + samplesPerFrame;
									}
								}
							}
							else
							{
								if (this.videoStream != null) { item.frameTime = videoStream.SamplesToTime(videoFrameTotal++); }
							}
						}
						if (this.audioStreams != null && 0 < this.frameStatistic.Count)
						{
							foreach (var audioStream in this.audioStreams)
							{
								if (!totalReadSamplesPerAudioStreams.ContainsKey(audioStream.StreamSequenceNumber)) { totalReadSamplesPerAudioStreams[audioStream.StreamSequenceNumber] = 0; }

								// Compensating frames have no real data in the file, so their
								// positions are made up: they start at the end of the last listed
								// frame and advance by FrameSize each.
								var lastFrame = Enumerable.Last(this.frameStatistic);
								var streamPosition = lastFrame.streamPosition + lastFrame.size;
								for (int i = 0; i < audioStream.CompensatingAudioFramesTotal; i++)
								{
									var frameTime = audioStream.SamplesToTime(totalReadSamplesPerAudioStreams[audioStream.StreamSequenceNumber]);
									this.frameStatistic.Add(new FrameStatisticItem(FrameType.Audio, frameTime, streamPosition, audioStream.FrameSize, (short)audioStream.StreamSequenceNumber, this.fileInfo.Name));
									var samplesPerFrame = audioStream.GetSamplesPerFrame(null, audioStream.FrameSize);
									if (0 == samplesPerFrame)
									{
										if (0 < audioStream.WaveFormat.wBitsPerSample) { samplesPerFrame = audioStream.FrameSize * 8 / audioStream.WaveFormat.wBitsPerSample; } else if (0 < audioStream.WaveFormat.nBlockAlign) { samplesPerFrame = audioStream.FrameSize / audioStream.WaveFormat.nBlockAlign; }
									}
									totalReadSamplesPerAudioStreams[audioStream.StreamSequenceNumber] = totalReadSamplesPerAudioStreams[audioStream.StreamSequenceNumber] + samplesPerFrame;
									streamPosition += audioStream.FrameSize;
								}
							}
						}
						OperationStatistic.ProcessingFrameStatisticDuration = DateTime.Now - tmpTime;
					}
					catch (Exception ex) { throw new FrameStatisticUpdateException(this.IP, this.FileFullName, ex); }
				} // lock (isDisposed)
			}
			#endregion fill frame statistic
			return this.frameStatistic;
		}
		/// <summary>
		/// Checks the first 8 bytes for a case-insensitive "RIFF" id and parses the rest using the
		/// size in that header. Otherwise it logs a warning and returns null. With no access
		/// argument, the file is opened for writing as well as reading.
		/// </summary>
		public static RiffCHUNK CreateRiffChunk(string fileFullName, FileAccess fileAccess = FileAccess.ReadWrite, bool withoutIndexTable = false)
		{
			RiffCHUNK rootChunk = null;
			using (var stream = new FileStream(fileFullName, FileMode.Open, fileAccess))
			{
				var buffer = new byte[8];
				stream.Read(buffer, 0, 8);
				var id = Encoding.ASCII.GetString(buffer, 0, 4);
				var size = BitConverter.ToInt32(buffer, 4);
				if (id.ToUpper() != "RIFF")
				{
					log.WarnFormat(Messages.Log_InvalidAviFileHeader, fileFullName, id);
				}
				else
				{
					rootChunk = new RiffCHUNK(Path.GetFileName(fileFullName));
					rootChunk.Parse(stream, size, withoutIndexTable);
				}
			}
			return rootChunk;
		}
		#endregion

		/// <summary>
		/// The clone points at the same path with the same registration time; the remaining state
		/// comes from CopyTo.
		/// </summary>
		public override object Clone()
		{
			var clone = new FrameStreamAVI(new FileInfo(this.fileInfo.FullName), this.firstFrameTime);
			this.CopyTo(clone);
			return clone;
		}
		/// <summary>
		/// Closes the reader but keeps the object for reuse by OpenFile; close errors are
		/// published, not thrown. IsOpen is captured before base.Close so the message is logged
		/// only for a file that was open.
		/// </summary>
		public override void Close()
		{
			lock (openFileSyncObject)
			{
				if (this.aviReader != null)
				{
					try { aviReader.CloseFile(); }
					catch (Exception error) { ExceptionManagement.ExceptionManager.Publish(new FileCloseException(this.FileFullName, error)); }
				}
				bool wasOpen = this.IsOpen;
				base.Close();
				if (wasOpen && log.IsDebugEnabled) { log.DebugFormat(Messages.Log_FrameStreamClose, this.FileFullName, MethodInfo.GetCurrentMethod().DeclaringType); }
			}
		}
		/// <summary>
		/// ReadFrame needs an AVIFrame, so blanks handed to callers are of that type.
		/// </summary>
		public static RawFrame GetEmptyFrame()
		{
			return new AVIFrame();
		}
		public override RawFrame GetFrameBlank()
		{
			return GetEmptyFrame();
		}
		/// <summary>
		/// The reader is disposed after the lock is released, and any exception it throws is
		/// ignored; the field is then cleared so the reader is not used again.
		/// </summary>
		public override void Dispose()
		{
			if (isDisposed) { return; } // Here we need to avoid locking on isDisposed [by session.StopPlay]
			lock (isDisposed)
			{
				if (isDisposed) { return; }

				base.Dispose();
			} // lock (isDisposed)

			if (this.aviReader != null)
			{
				try { this.aviReader.Dispose(); }
				catch { /* ignore */ }
				finally { this.aviReader = null; }
			}
		}
	}
}
