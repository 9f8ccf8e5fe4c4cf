/*
 * Reads FLV recordings tag by tag and writes the header bytes for new FLV files. On open, the file
 * header is parsed, the first tag is decoded as the onMetaData dictionary, and that dictionary
 * supplies resolution, duration, frame rate, codec formats and, if present, a times/filepositions
 * seek index. Without that index, intra video frame positions are learned while frames are read or
 * scanned and are kept in intraVideoFramesPositions for seeking. The reading methods share one
 * reusable payload buffer and one unmanaged head buffer, and each use of them happens inside
 * lock(stream). Each method that moves the stream only to inspect frames puts the stream position
 * back afterwards.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Collections.Generic;
using log4net;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Поток кадров из файлых формата FLV
	/// </summary>
	public class FrameStreamFLV : FrameStream
	{
		#region Static
		private static readonly ILog log = LogManager.GetLogger(typeof(FrameStreamFLV));

		/// <summary>
		/// AMF0 object-end marker: an empty two-byte key followed by type 9. It ends the metadata
		/// array and each nested object, and both the parser and the writer use it.
		/// </summary>
		private static byte[] scriptDataObjectEnd = { 0, 0, 0x9 };

		/// <summary>
		/// Codec ids as stored in FLV audio tags and in the "audiocodecid" metadata value. Only
		/// MP3, PCMA, PCMU and AAC map to a StreamFormat here.
		/// </summary>
		enum FLV_AUDIO_CODEC_ID
		{
			PCM = 0,//Uncompressed native endian PCM samples.
			ADPCM = 1,//ADPCM audio that uses prediction every 64 samples and runs on fixed point.
			MP3 = 2,
			PCM_LE = 3,//Uncompressed Little Endian PCM (IBM format) samples.
			NELLYMOSER_8KHZ_MONO = 5,// Nellymoser 8 kHz mono companded voice
			NELLYMOSER = 6,//model voice sampled at either 16kHz or 8 kHz.
			PCMA = 7,//G.711 ALAW Encoded PCM samples
			PCMU = 8,//G.711 MULAW Encoded PCM samples.
			AAC = 10,//Advanced Audio Coding, requires payload section 
			SPEEX = 11//Speex audio
		}

		/// <summary>
		/// Codec ids as stored in FLV video tags and in the "videocodecid" metadata value.
		/// </summary>
		enum FLV_VIDEO_CODEC_ID
		{
			H263 = 2,
			SCREEN = 3,
			VP6 = 4,
			VP6A = 5,
			SCREEN2 = 6,
			H264 = 7
		}
		#endregion

		/// <summary>
		/// Parsed file header. OpenFile uses its Data_Offset to find the first tag and its audio
		/// flag to decide whether to look for AAC extra data.
		/// </summary>
		private FLV_FILE_HEAD fileHead;
		/// <summary>
		/// True only when the metadata holds both "times" and "filepositions". In that case seeking
		/// uses the metadata index, and GetNextFrame stops registering intra frame positions.
		/// </summary>
		private bool isIndexEntriesExists = false;
		/// <summary>
		/// Unmanaged buffer that each raw frame head is copied into before it is marshalled to
		/// FLV_FRAME_HEAD_STORED. It is allocated on first use by the reading methods and freed in
		/// Dispose.
		/// </summary>
		private IntPtr frameHead_ptr = IntPtr.Zero;
		/// <summary>
		/// Byte size of one stored frame head. It is the number of bytes read before each payload.
		/// </summary>
		private int frameHead_length = Marshal.SizeOf(typeof(FLV_FRAME_HEAD_STORED));

		/// <summary>
		/// Values decoded from the onMetaData tag, keyed by AMF name. Numbers are boxed doubles and
		/// strict arrays are object[].
		/// </summary>
		Dictionary<string, object> metaData = new Dictionary<string, object>();

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="metaData"></param>
		/// <param name="firstFrameTime"></param>
		public FrameStreamFLV(Dictionary<string, object> metaData, DateTime firstFrameTime)
		{
			// Builds a stream from metadata that is already decoded, without a file. OpenFile is
			// not called, so the seek index flag stays false.
			this.metaData = metaData;

			if (metaData.ContainsKey("width") && metaData.ContainsKey("height"))
			{
				videoResolution = new VideoResolution(Convert.ToInt32(metaData["width"]), Convert.ToInt32(metaData["height"]));
			}

			this.firstFrameTime = firstFrameTime;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="fileName"></param>
		public FrameStreamFLV(string fileName) : this(fileName, DateTime.MinValue) { }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="fileRegistrationTime"></param>
		public FrameStreamFLV(string fileName, DateTime fileRegistrationTime) : base(fileName, fileRegistrationTime)
		{
			// Reads the header and metadata straight away. OpenFile returns at once if the base
			// class left stream null.
			OpenFile();
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="fileInfo"></param>
		public FrameStreamFLV(FileInfo fileInfo) : this(fileInfo, DateTime.MinValue) { }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="fileRegistrationTime"></param>
		public FrameStreamFLV(FileInfo fileInfo, DateTime fileRegistrationTime) : base(fileInfo, fileRegistrationTime)
		{
			// Same opening path as the file name constructor.
			OpenFile();
		}

		/// <summary>
		/// Формат видео потока
		/// </summary>
		public override StreamFormat VideoFormat
		{
			get
			{
				// The FLV codec number is mapped through GetFormatByFLVVideoCodec. For example,
				// videocodecid 7 gives MPEG4, and an unknown id gives NONE.
				if (!metaData.ContainsKey("videocodecid")) return StreamFormat.NONE;
				return GetFormatByFLVVideoCodec(Convert.ToInt32(metaData["videocodecid"]));
			}
		}

		/// <summary>
		/// Формат аудио потока
		/// </summary>
		public override StreamFormat AudioFormat
		{
			get
			{
				if (!metaData.ContainsKey("audiocodecid")) return StreamFormat.NONE;
				return GetFormatByFLVAudioCodec(Convert.ToInt32(metaData["audiocodecid"]));
			}
		}

		/// <summary>
		/// Формат аудио потока
		/// </summary>
		public override WaveFormatEx WaveFormat
		{
			get
			{
				// Built once and cached. It stays null until all four audio keys are present in
				// the metadata.
				if (waveFormatEx == null)
				{
					if (metaData.ContainsKey("audiocodecid") &&
						metaData.ContainsKey("audiosamplesize") &&
						metaData.ContainsKey("audiosamplerate") &&
						metaData.ContainsKey("stereo"))
					{
						waveFormatEx = new WaveFormatEx(AudioFormat);
						waveFormatEx.wBitsPerSample = Convert.ToInt16(metaData["audiosamplesize"]);
						waveFormatEx.nChannels = (short)(Convert.ToBoolean(metaData["stereo"]) ? 2 : 1);
						waveFormatEx.nSamplesPerSec = Convert.ToInt32(metaData["audiosamplerate"]);
						// Block align is whole bytes per sample times channels. For example,
						// 16-bit stereo gives ceil(16/8)*2 = 4, and 12-bit mono gives ceil(1.5)*1
						// = 2.
						waveFormatEx.nBlockAlign = (short)(Math.Ceiling(waveFormatEx.wBitsPerSample / 8.0) * waveFormatEx.nChannels);
					}
				}
				return waveFormatEx;
			}
		}

		/// <summary>
		/// Возвращает время начала потока
		/// </summary>
		public override DateTime StreamTime
		{
			get
			{
				// Peeks at the head of the tag at the current position, without consuming it, to
				// report its time.
				if (stream == null) return DateTime.MinValue;

                lock (stream)
                {
					long streamPosition = stream.Position;

					// Makes sure the shared buffer can hold one frame head. The same check appears
					// in every reader.
					if (frame_length < frameHead_length)
					{
						frame_length = frameHead_length;
						frame_content = new byte[frame_length];
					}
					try
					{
						if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
						{
							return DateTime.MinValue;
						}

						Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);
						FLV_FRAME_HEAD head = new FLV_FRAME_HEAD((FLV_FRAME_HEAD_STORED)Marshal.PtrToStructure(frameHead_ptr, typeof(FLV_FRAME_HEAD_STORED)));

						// The FLV timestamp is in milliseconds relative to the first frame. A
						// timestamp of 1500 gives firstFrameTime plus 1.5 s.
						return firstFrameTime.AddMilliseconds(head.Timestamp);
					}
					finally
					{
						// Puts the position back, so a following GetNextFrame still reads this
						// same tag.
						stream.Seek(streamPosition, SeekOrigin.Begin);
					}
				}
			}
		}

		/// <summary>
		/// Открывает поток на чтение
		/// </summary>
		public override void Open()
		{
			// Opens only when the stream is not already open, so the header is not read a second
			// time at a later position.
			if (!isOpen)
			{
				OpenFile();
			}
		}

		/// <summary>
		/// Открывает поток на чтение
		/// </summary>
		private void OpenFile()
		{
			// Without a stream there is nothing to parse, and isOpen stays false.
			if (stream == null) return;

			IntPtr pFileHead_stored = IntPtr.Zero;
			IntPtr pFrameHead_stored = IntPtr.Zero;

			try
			{
				//Инициализирую глобальный заголовок
				int lengthFileHead = Marshal.SizeOf(typeof(FLV_FILE_HEAD_STORED));
				byte[] bytesHead = new byte[lengthFileHead];
				pFileHead_stored = Marshal.AllocHGlobal(lengthFileHead);

				if (stream.Read(bytesHead, 0, bytesHead.Length) == bytesHead.Length)
				{
					Marshal.Copy(bytesHead, 0, pFileHead_stored, bytesHead.Length);
					fileHead = new FLV_FILE_HEAD((FLV_FILE_HEAD_STORED)Marshal.PtrToStructure(pFileHead_stored, typeof(FLV_FILE_HEAD_STORED)));
					// Data_Offset can be larger than the stored header struct. Seeking to it makes
					// sure the first tag is read from its real start.
					if (stream.Position != fileHead.Data_Offset)
					{
						stream.Seek(fileHead.Data_Offset, SeekOrigin.Begin);
					}

					// When no registration time was given, the file's creation time becomes the
					// zero point for every tag timestamp.
					if (firstFrameTime == DateTime.MinValue)
					{
						firstFrameTime = fileInfo.CreationTime;
					}

					FLVFrame frame = new FLVFrame();

					// The first tag of any type is decoded as the onMetaData script tag, which is
					// where FLV writers put it.
					if (GetFirstFrame(frame, FrameType.Unknown))
					{
						if (frame.Length > 0)
						{
							ParseMetaDataTag(frame.Content);

							if (metaData.ContainsKey("width") && metaData.ContainsKey("height"))
							{
								videoResolution = new VideoResolution(Convert.ToInt32(metaData["width"]), Convert.ToInt32(metaData["height"]));
							}

							if (metaData.ContainsKey("duration"))
							{
								// Metadata duration is in seconds and is stored here in
								// milliseconds. For example, 12.5 becomes 12500.
								duration = Convert.ToInt64(Convert.ToDouble(metaData["duration"]) * 1000);
							}

							if (metaData.ContainsKey("framerate"))
							{
								videoFramerate = Convert.ToInt32(metaData["framerate"]);
							}

							if (metaData.ContainsKey("times"))
							{
								object[] times = ((object[])metaData["times"]);
								if (times.Length > 0)
									lastFrameTime = firstFrameTime.AddMilliseconds(Convert.ToInt64(times[times.Length - 1]));
							}

							isIndexEntriesExists = (metaData.ContainsKey("times")) && (metaData.ContainsKey("filepositions"));
						}
					}

					// Only frames after this point are scanned by GetFrameStatistic and SeekTime.
					GetFirstVideoFrame(frame);
					firstFramePosition = frame.StreamPosition;

					if (fileHead.IsAudioPresent)
					{
						// AAC needs its decoder configuration. It is kept only when the first
						// audio tag is the codec extra data tag.
						if (GetFirstFrame(frame, FrameType.Audio) && frame.Type == FrameType.AUDIO_EXTRA_DATA)
						{
							audioCodecExtraData = new byte[frame.Length];
							Buffer.BlockCopy(frame.Content, 0, audioCodecExtraData, 0, frame.Length);
						}
					}
				}

				// Set even when the header could not be fully read, so Open does not try to read
				// it again.
				isOpen = true;
			}
			finally
			{
				// Only the temporary header buffer is freed. frameHead_ptr lives until Dispose.
				if (pFileHead_stored != IntPtr.Zero) Marshal.FreeHGlobal(pFileHead_stored);
				if (pFrameHead_stored != IntPtr.Zero) Marshal.FreeHGlobal(pFrameHead_stored);
			}
		}

		/// <summary>
		/// Создает байтовый массив с MetaData информацией
		/// </summary>
		/// <param name="streamInfo"></param>
		/// <param name="duration"></param>
		/// <param name="fileSize"></param>
		/// <param name="previousTagSize"></param>
		/// <param name="frameDescriptors"></param>
		/// <returns></returns>
		public static byte[] CreateMetaData(
			StreamInfo streamInfo,
			long duration,
			long fileSize,
			out int previousTagSize,
			IEnumerable<FrameStatisticItem> frameDescriptors = null)
		{
			// The result is the FLV header followed by the onMetaData tag and optional AVC and AAC
			// config tags. previousTagSize returns the value that the next tag the caller writes
			// must carry.
			previousTagSize = 0;
			byte bodyContent = 0;
			// FLV header flags: bit 2 marks audio present and bit 0 marks video present. Audio
			// plus video gives 0x05.
			bodyContent |= (byte)(((byte)streamInfo.AudioFormat != 0 ? 1 : 0) << 2);
			bodyContent |= (byte)((byte)streamInfo.VideoFormat != 0 ? 1 : 0);
			FLV_FILE_HEAD_STORED fileHead = new FLV_FILE_HEAD_STORED(bodyContent);
		
			byte[] fileContent = fileHead.ToByteArray();

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// Duration arrives in milliseconds and FLV stores seconds. For example, 90000 becomes
			// 90.0.
			parameters["duration"] = duration / 1000.0;
			parameters["width"] = (double)streamInfo.Resolution.Width;
			parameters["height"] = (double)streamInfo.Resolution.Height;
			parameters["videocodecid"] = (double)GetFLVVideoCodecByFormat(streamInfo.VideoFormat);
			
			if (streamInfo.AudioFormat != StreamFormat.NONE)
			{
				parameters["audiocodecid"] = (double)GetFLVAudioCodecByFormat(streamInfo.AudioFormat);
				parameters["audiosamplerate"] = (double)streamInfo.AudioSamplesPerSec;
				// Sample size is always declared as 16 bits.
				parameters["audiosamplesize"] = 16.0;
				parameters["stereo"] = streamInfo.AudioChannels > 1 ? 1.0 : 0.0;
			}

			if (fileSize != 0)
			{
				parameters["filesize"] = (double)fileSize;
			}

			if (streamInfo.Fps > 0)
			{
				// Rounds down when the fraction is under 0.1 and rounds up otherwise. If Fps holds
				// 25.05 the result is 25, and 29.97 gives 30.
				parameters["framerate"] = streamInfo.Fps - Math.Floor((double)streamInfo.Fps) < 0.1 ? Math.Floor((double)streamInfo.Fps) : Math.Ceiling((double)streamInfo.Fps);
			}

			List<double> timesTemp = new List<double>();
			List<double> filepositions = new List<double>();

			if (frameDescriptors != null)
			{
				DateTime firstVideoFrameTime = DateTime.MinValue;
				long firsVideoFrameStreamPosition = long.MinValue;

				// Only intra video frames enter the index. Times and positions are made relative
				// to the first one, so the first entry is always 0 and 0.
				foreach (FrameStatisticItem desc in frameDescriptors)
				{
					if (desc.type == FrameType.VideoI)
					{
						if (firstVideoFrameTime != DateTime.MinValue)
						{
							timesTemp.Add((desc.frameTime - firstVideoFrameTime).TotalMilliseconds);
						}
						else
						{
							timesTemp.Add(0);
							firstVideoFrameTime = desc.frameTime;
						}

						if (firsVideoFrameStreamPosition != long.MinValue)
						{
							filepositions.Add(desc.streamPosition - firsVideoFrameStreamPosition);
						}
						else
						{
							filepositions.Add(0);
							firsVideoFrameStreamPosition = desc.streamPosition;
						}
					}
				}

				parameters["times"] = timesTemp;
				parameters["filepositions"] = filepositions;
			}

			FLVFrame videoExtraFrameTag = null;
			// For MPEG4 video with decoder info, an AVC configuration tag is built. Its payload is
			// the serialized description from byte 8 onward.
			if (streamInfo.VideoFormat == StreamFormat.MPEG4 && streamInfo.VideoCodecExtraData != null)
			{
				VideoSampleDescriptionAvcC vd = new VideoSampleDescriptionAvcC();
				vd.DecoderSpecificInfo = streamInfo.VideoCodecExtraData;

				byte[] extraData = vd.ToByteArray();
				videoExtraFrameTag = new FLVFrame();
				videoExtraFrameTag.Fill(0, 0, FrameType.VideoHead, streamInfo.VideoFormat, 0, 0, extraData, DateTime.MinValue, 8, extraData.Length - 8);
			}

			FLVFrame audioExtraFrameTag = null;

			// For AAC with codec extra data, a tag with the raw extra data is written after the
			// metadata.
			if (streamInfo.AudioFormat == StreamFormat.AAC && streamInfo.AudioCodecExtraData != null)
			{
				audioExtraFrameTag = new FLVFrame();
				audioExtraFrameTag.Fill(0, 0, FrameType.AUDIO_EXTRA_DATA, streamInfo.AudioFormat, 0, 0, streamInfo.AudioCodecExtraData, DateTime.MinValue, 0, streamInfo.AudioCodecExtraData.Length);
			}

			// First pass: the tag is built only to learn its length.
			byte[] metaDataTagBytes = CreateMetaDataTag(parameters);

			if (metaDataTagBytes != null)
			{
				using (FLVFrame metaDataTag = new FLVFrame())
				{
					metaDataTag.Fill(0, 0, FrameType.Unknown, StreamFormat.NONE, 0, 0, metaDataTagBytes, DateTime.Now);

					// The index positions must point into the finished file, so they are shifted
					// by everything written before the media. Because every value is an 8-byte
					// double and the keys do not change, the rebuilt tag has the same length as
					// the first. This keeps the shift correct.
					if (fileSize != 0 || filepositions.Count > 0)
					{
						int totalLengthHeadTags = metaDataTag.TotalLength + fileContent.Length + (videoExtraFrameTag != null ? videoExtraFrameTag.TotalLength : 0) + (audioExtraFrameTag != null ? audioExtraFrameTag.TotalLength : 0);
						// For example, if the header and tags take 400 bytes, an intra frame 1000
						// bytes after the first one is stored as 1000 + 404 = 1404.
						int bytesAfterMetaData = totalLengthHeadTags + 4;

						for (int i = 0; i < filepositions.Count; i++)
						{
							filepositions[i] += bytesAfterMetaData;
						}

						if (fileSize != 0)
						{
							// The supplied file size covers only the media, so the bytes placed in
							// front are added to it.
							parameters["filesize"] = (double)(fileSize + totalLengthHeadTags);
						}
						metaDataTagBytes = CreateMetaDataTag(parameters);
						metaDataTag.Fill(0, 0, FrameType.Unknown, StreamFormat.NONE, 0, 0, metaDataTagBytes, DateTime.Now);
					}

					int beginPosition = fileContent.Length;
					int endPosition = beginPosition;

					// Appends the tag to fileContent and moves endPosition to the end of what was
					// written.
					metaDataTag.ToByteArray(ref fileContent, ref endPosition);

					previousTagSize = (endPosition - beginPosition);
				}
			}

			if (videoExtraFrameTag != null)
			{
				try
				{
					// Each appended tag carries the size value left by the tag before it, chaining
					// the previous-tag-size fields.
					videoExtraFrameTag.PreviousTagSize = previousTagSize;
					int endPosition = fileContent.Length;
					videoExtraFrameTag.ToByteArray(ref fileContent, ref endPosition);

					previousTagSize = videoExtraFrameTag.TotalLength - 4;
				}
				finally
				{
					// The tag is disposed even if serialization throws.
					videoExtraFrameTag.Dispose();
				}
			}

			if (audioExtraFrameTag != null)
			{
				try
				{
					audioExtraFrameTag.PreviousTagSize = previousTagSize;
					int endPosition = fileContent.Length;
					audioExtraFrameTag.ToByteArray(ref fileContent, ref endPosition);

					previousTagSize = audioExtraFrameTag.TotalLength - 4;
				}
				finally
				{
					// The tag is disposed even if serialization throws.
					audioExtraFrameTag.Dispose();
				}
			}

			return fileContent;
		}

		/// <summary>
		/// Парсинг информации о потоке из Meta тега 
		/// </summary>
		private void ParseMetaDataTag(byte[] content)
		{
			// Any exception stops parsing and is published. Keys read before that point stay in
			// metaData.
			try
			{
				bool isScriptDataObjectEnd;
				int index = 0;

				// The content is a sequence of key/value pairs: a two-byte big-endian key length,
				// the UTF-8 key, then a typed value. End markers are skipped wherever they appear.
				while (index < content.Length - 1)
				{
					isScriptDataObjectEnd = true;

					for (int i = 0; i < scriptDataObjectEnd.Length; i++)
					{
						if (content[index + i] != scriptDataObjectEnd[i])
						{
							isScriptDataObjectEnd = false;
							break;
						}
					}

					if (isScriptDataObjectEnd)
					{
						index = index + scriptDataObjectEnd.Length;
						continue;
					}
					
					int keyLength = content[index] << 8 | content[index + 1];
					string keyName = keyLength > 0 ? Encoding.UTF8.GetString(content, index + 2, keyLength) : "";
					// For example, key length 8 with key "duration" moves index past 2 + 8 bytes
					// to the value's type byte.
					index = index + keyLength + 2;

					// The leading "onMetaData" entry returns null for its ECMA array value and is
					// dropped. The array's own pairs are then read by this loop as top-level keys.
					object keyValue = ReadParamValue(content, ref index);

					if (keyName.Length > 0 && keyValue != null)
					{
						// Dictionary.Add throws on a repeated key. The catch below then ends the
						// parse.
						metaData.Add(keyName, keyValue);
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		/// <summary>
		/// Чтение значения параметра
		/// </summary>
		/// <param name="content"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		private object ReadParamValue(byte[] content, ref int offset)
		{
			object keyValue = null;

			// The first byte is the AMF0 type. offset is advanced past everything this value
			// occupies, including nested values.
			int parameterDataType = content[offset++];
			switch (parameterDataType)
			{
				case 0://DOUBLE
					byte[] dataTypeHead = new byte[8];
					Array.Copy(content, offset, dataTypeHead, 0, dataTypeHead.Length);
					// AMF numbers are big-endian. Reversing the bytes lets BinaryReader, which
					// reads little-endian, decode the double.
					Array.Reverse(dataTypeHead);
					using (BinaryReader br = new BinaryReader(new MemoryStream(dataTypeHead)))
					{
						keyValue = br.ReadDouble();
					}
					offset = offset + dataTypeHead.Length;
					break;
				case 1: //UINT8
					keyValue = content[offset++];
					break;
				case 2:// STRING
					// Two-byte big-endian length followed by UTF-8 bytes. Length 5 reads the next
					// 5 bytes.
					int stringLength = content[offset++] << 8 | content[offset++];
					keyValue = Encoding.UTF8.GetString(content, offset, stringLength);
					offset += stringLength;
					break;
				case 8://ECMAArray
					// Only the four-byte element count is consumed, and the value is null. The
					// array's pairs are read by the caller's loop.
					byte one = content[offset++];
					byte two = content[offset++];
					byte three = content[offset++];
					byte four = content[offset++];
					break;
				case 3://OBJECT
					// Nested object members are skipped recursively until the end marker, and no
					// value is returned for the object.
					while (!(content[offset] == scriptDataObjectEnd[0] && content[offset + 1] == scriptDataObjectEnd[1] && content[offset + 2] == scriptDataObjectEnd[2]))
					{
						int objectKeyLength = content[offset++] << 8 | content[offset++];
						offset += objectKeyLength;
						ReadParamValue(content, ref offset);
					}
					offset += scriptDataObjectEnd.Length;
					break;
				case 5://NULL
				case 6://UNDEFINED
					break;
				case 11://DATE
					// An AMF0 date is an 8-byte double plus a 2-byte time zone. It is skipped.
					offset += 10;
					break;
				case 10://STRICTARRAY
					int lengthStrictArray = content[offset++] << 24 | content[offset++] << 16 | content[offset++] << 8 | content[offset++];
					// Each element needs at least one byte, so a count larger than the bytes left
					// cannot be valid and is rejected before allocating.
					if (lengthStrictArray < 0 || lengthStrictArray > content.Length - offset)
					{
						throw new InvalidDataException("Invalid strict array length in FLV metadata: " + lengthStrictArray);
					}
					object[] values = new object[lengthStrictArray];
					for (int i = 0; i < lengthStrictArray; i++)
					{
						// Elements are decoded in order. The "times" and "filepositions" arrays
						// become object[] of boxed doubles.
						values[i] = ReadParamValue(content, ref offset);
					}
					keyValue = values;
					break;
				default:
					throw new InvalidDataException("Unsupported value type in FLV metadata: " + parameterDataType);
			}

			return keyValue;
		}

		/// <summary>
		/// Создает массив байт отражающий метаданные
		/// </summary>
		/// <param name="metaDataParams"></param>
		/// <returns></returns>
		public static byte[] CreateMetaDataTag(Dictionary<string, object> metaDataParams)
		{
			List<byte> metaDataTagBytes = new List<byte>();
			byte[] lengthBytes = new byte[2];

			// With no parameters, the result is just the end marker, with no onMetaData name or
			// array header. The element count written is the number of keys.
			if (metaDataParams.Count > 0)
			{
				string strTag = "onMetaData";
				ByteController.WriteBytes(strTag.Length, lengthBytes, 2);
				metaDataTagBytes.AddRange(lengthBytes);
				metaDataTagBytes.AddRange(Encoding.UTF8.GetBytes(strTag));
				//0x08 - смешанный массив, обязательно после onMetaData
				//после 0x08 записываются 4 байта с длинной.
				byte[] strictArrayCountBytes = new byte[4];
				ByteController.WriteBytes(metaDataParams.Count, strictArrayCountBytes, 4);
				metaDataTagBytes.Add(0x08);
				metaDataTagBytes.AddRange(strictArrayCountBytes);
			}

			// Layout matches what ParseMetaDataTag reads: a two-byte key length, the key, then the
			// typed value. Only double and List<double> values are encoded.
			foreach (string key in metaDataParams.Keys)
			{
				//Запись ключа
				ByteController.WriteBytes(key.Length, lengthBytes, 2);
				metaDataTagBytes.AddRange(lengthBytes);
				metaDataTagBytes.AddRange(Encoding.UTF8.GetBytes(key));
				//Запись значения
				if (metaDataParams[key] is double)
				{
					metaDataTagBytes.Add(0x00);

					byte[] buffer = new byte[8];
					using (BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer)))
					{
						writer.Write((double)metaDataParams[key]);
					}

					// BinaryWriter writes little-endian, and the reversal gives the big-endian
					// order AMF requires.
					Array.Reverse(buffer);

					metaDataTagBytes.AddRange(buffer);
				}
				else if (metaDataParams[key] is List<double>)
				{
					metaDataTagBytes.Add(0x0A);

					List<double> dbArray = (List<double>)metaDataParams[key];
					byte[] lenBuffer = new byte[4];
					ByteController.WriteBytes(dbArray.Count, lenBuffer, 4);
					metaDataTagBytes.AddRange(lenBuffer);

					byte[] buffer = new byte[8];
					using (BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer)))
					{
						foreach (double item in dbArray)
						{
							metaDataTagBytes.Add(0x00);
							// The same 8-byte buffer is reused for each element. Rewinding the
							// writer overwrites it before the next reversal.
							writer.Seek(0, SeekOrigin.Begin);
							writer.Write(item);
							Array.Reverse(buffer);
							metaDataTagBytes.AddRange(buffer);
						}
					}
				}
			}

			metaDataTagBytes.AddRange(scriptDataObjectEnd);

			return metaDataTagBytes.ToArray();
		}

		/// <summary>
		/// Возвращает пустой кадр
		/// </summary>
		/// <returns></returns>
		public static new RawFrame GetEmptyFrame()
		{
			// Hides the base static method so that frames created here are FLVFrame instances.
			// GetNextFrame rejects any other frame type.
			return new FLVFrame();
		}

		/// <summary>
		/// Возвращает пустой кадр
		/// </summary>
		/// <returns></returns>
		public override RawFrame GetFrameBlank()
		{
			return GetEmptyFrame();
		}

		/// <summary>
		/// Возвращает ближайшую позицию для ключевого кадра
		/// </summary>
		/// <param name="wantedTime">Заданое время</param>
		/// <param name="type">Тип необходимого ключевого кадра</param>
		/// <returns></returns>
		public override long GetNearIntraPosition(DateTime wantedTime, VideoSource.PositionSeekType type)
		{
			// Index path: a binary search over the metadata times, which are milliseconds from the
			// first frame. The result is the file offset of the chosen intra frame.
			if (isIndexEntriesExists)
			{
				object[] times = ((object[])metaData["times"]);
				TimeSpan span = wantedTime - firstFrameTime;
				double wantedTimeMs = span.TotalMilliseconds;

				int leftIndex = -1;
				int rightIndex = times.Length;
				int centerIndex = 0;

				double currentValue = double.MinValue;

				/// Бинарный поиск с набором значений с любыми промежутками между значениями
				while (rightIndex - leftIndex > 1)
				{
					centerIndex = (leftIndex + rightIndex) >> 1;
					currentValue = Convert.ToDouble(times[centerIndex]);

					if (currentValue == wantedTimeMs)
					{
						break;
					}

					if (currentValue >= wantedTimeMs)
					{
						rightIndex = centerIndex;
					}

					if (currentValue <= wantedTimeMs)
					{
						leftIndex = centerIndex;
					}
				}

				object[] filepositions = ((object[])metaData["filepositions"]);

				if (currentValue == wantedTimeMs)
				{
					// The index offset is moved back 4 bytes so that the returned position is
					// where GetNextFrame starts reading the frame head.
					return Convert.ToInt64(filepositions[centerIndex]) - 4;
				}

				int seekIndex = type == VideoSource.PositionSeekType.Previous ? leftIndex : rightIndex;
				// Clamping covers wanted times outside the index. For example, asking for Next
				// after the last entry returns the last entry.
				seekIndex = Math.Max(0, Math.Min(seekIndex, filepositions.Length - 1));
				return Convert.ToInt64(filepositions[seekIndex]) - 4;
			}
			else
			{
				if (stream == null) return -1;
				DateTime wantedPosition = DateTime.MinValue;

				// The scan has not yet reached the wanted time, so SeekTime reads forward and
				// registers intra frames up to the first one at or after it.
				if (!isIntraVideoFramesPositionCompleted && lastIntraVideoFrameTime < wantedTime)
				{
					SeekTime(wantedTime);

					if (lastIntraVideoFrameTime != DateTime.MinValue)
					{
						if (type == VideoSource.PositionSeekType.Previous && lastIntraVideoFrameTime > wantedTime && intraVideoFramesPositions.Count > 1)
						{
							// For Previous, the position used is the last registered intra frame
							// before the wanted time, in the order the keys are enumerated.
							foreach (DateTime key in intraVideoFramesPositions.Keys)
							{
								if (key >= wantedTime) break;
								wantedPosition = key;
							}
						}
						else
						{
							wantedPosition = lastIntraVideoFrameTime;
						}
					}
				}
				else
				{
					// Keys are walked in enumeration order. Next takes the first key at or after
					// the wanted time, or the last key if none is that late. Previous takes the
					// last key before it, and when there is none, it takes the first later key
					// only if that key is within one second.
					foreach (DateTime key in intraVideoFramesPositions.Keys)
					{
						if (key >= wantedTime)
						{
							if (type == VideoSource.PositionSeekType.Previous)
							{
								if (wantedPosition != DateTime.MinValue) break;

								TimeSpan span = key - wantedTime;

								if (span.TotalSeconds > 1) break;
							}

							wantedPosition = key;
							break;
						}
						wantedPosition = key;
					}
				}

				// -1 means no suitable intra frame is known.
				if (wantedPosition == DateTime.MinValue) return -1;
				return intraVideoFramesPositions[wantedPosition];
			}
		}

		/// <summary>
		/// Возвращает следующий кадр
		/// </summary>
		/// <param name="frame"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public override bool GetNextFrame(RawFrame frame, FrameType type)
		{
			// Reads heads in a loop until a tag of the requested type with a non-empty payload is
			// found. Tags of other types are skipped by seeking over their payload. Returns false
			// at the end of data, on a truncated tag or on any error.
			if (stream == null) return false;

			// Only FLVFrame can be filled, which is why GetFrameBlank hands out FLVFrame
			// instances.
			FLVFrame flvFrame = frame as FLVFrame;
			if (flvFrame == null) return false;

            try
            {
                if (frameHead_ptr == IntPtr.Zero)
                {
                    frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
                }

                if (frameHead_length > frame_length)
                {
                    frame_length = frameHead_length;
                    frame_content = new byte[frame_length];
                }

                lock (stream)
                {
                    while (true)
                    {
                        long current_stream_position = stream.Position;

                        if (stream.Read(frame_content, 0, frameHead_length) != frameHead_length)
                        {
                            return false;
                        }

                        //Копирую заголовок в глобальную область
                        Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

                        flvFrame.FillHead(new FLV_FRAME_HEAD((FLV_FRAME_HEAD_STORED)Marshal.PtrToStructure(frameHead_ptr, typeof(FLV_FRAME_HEAD_STORED))), this, current_stream_position);

                        // Unknown accepts any tag, and Video accepts every video subtype.
                        if (type == FrameType.Unknown || type == frame.Type || (type == FrameType.Video && frame.IsVideo))
                        {
                            //Считываем данные
                            if (stream.Position + flvFrame.Data_Size > stream.Length)
                            {
                                return false;
                            }

                            // The buffer only grows. For example, a 5000-byte payload replaces a
                            // smaller buffer with a 5000-byte one that is then kept.
                            if (flvFrame.Data_Size > frame_length)
                            {
                                frame_length = flvFrame.Data_Size;
                                frame_content = new byte[frame_length];
                            }
                            if (stream.Read(frame_content, 0, flvFrame.Data_Size) != flvFrame.Data_Size)
                            {
                                return false;
                            }

                            flvFrame.Fill(frame_content, this);

                            // With no metadata index, intra frame positions are learned while
                            // reading so that later seeks can use them.
                            if (!isIndexEntriesExists && flvFrame.IsVideo)
                            {
                                RegFramePosition(flvFrame.Type, flvFrame.FrameTime, current_stream_position);
                            }

                            // A tag that yields no content is skipped, and the loop reads the next
                            // tag.
                            if (frame.Length > 0) return true;
                        }
                        else
                        {
                            // Non-matching tags are passed over without reading their payload.
                            stream.Seek(flvFrame.Data_Size, SeekOrigin.Current);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                return false;
            }
            catch (Exception ex)
            {
                // Read errors are published with the stream's address and file name, and the
                // caller only sees false.
                ExceptionManager.Publish(new ReadingNextFrameException(IP, FileFullName, ex));
                return false;
            }
        }

		/// <summary>
		/// Возвращает коллекцию статистики кадров
		/// </summary>
		/// <returns></returns>
		public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
		{
			// Scans the whole file once from the first frame and caches every tag, audio included,
			// with its type, time, position and length. Later calls return the cached collection.
			if (IsDisposed) return null;
			if (stream == null) return null;

			if (frameStatistic == null)
			{
				frameStatistic = new FrameDescriptorCollection<FrameStatisticItem>();

				lock (stream)
				{
					long streamPositionCurrent = stream.Position;
					stream.Seek(firstFramePosition, SeekOrigin.Begin);

					FLVFrame tempCommonFrame = new FLVFrame();

					try
					{
						if (frameHead_ptr == IntPtr.Zero)
						{
							frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
						}

						if (frameHead_length > frame_length)
						{
							frame_length = frameHead_length;
							frame_content = new byte[frame_length];
						}

						long current_stream_position = stream.Position;

						// current_stream_position is updated only after a complete tag, so each
						// entry records where its head starts.
						while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length)
						{
							Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);

							tempCommonFrame.FillHead(new FLV_FRAME_HEAD((FLV_FRAME_HEAD_STORED)Marshal.PtrToStructure(frameHead_ptr, typeof(FLV_FRAME_HEAD_STORED))), this, current_stream_position);

							//Считываем данные
							if (stream.Position + tempCommonFrame.Data_Size > stream.Length)
							{
								// A truncated last tag ends the scan and leaves the collection
								// with the complete tags read so far.
								break;
							}

							if (tempCommonFrame.Data_Size > frame_length)
							{
								frame_length = tempCommonFrame.Data_Size;
								frame_content = new byte[frame_length];
							}

							if (stream.Read(frame_content, 0, tempCommonFrame.Data_Size) != tempCommonFrame.Data_Size)
							{
								break;
							}

							tempCommonFrame.Fill(frame_content, this);

							if (tempCommonFrame.IsVideo)
							{
								// The same full scan also fills the intra frame position table.
								RegFramePosition(tempCommonFrame.Type, tempCommonFrame.FrameTime, current_stream_position);
							}

							frameStatistic.Add(new FrameStatisticItem(tempCommonFrame.Type, tempCommonFrame.FrameTime, (int)current_stream_position, tempCommonFrame.Frame_Length));

							if (IsDisposed)
							{
								// Disposal during the scan ends it early with null. The stream
								// position is still restored by the finally block.
								return null;
							}

							current_stream_position = stream.Position;
						}
					}
					catch { }
					finally
					{
						// The scan must not disturb sequential reading, so the original position
						// is restored.
						stream.Seek(streamPositionCurrent, SeekOrigin.Begin);

						try
						{
							tempCommonFrame.Dispose();
						}
						catch { }
					}
				}
			}

			return frameStatistic;
		}

		/// <summary>
		/// Возвращает формат кодирования видео потока по формату FLV плейера
		/// </summary>
		/// <param name="flvVideoCodecId"></param>
		/// <returns></returns>
		public static StreamFormat GetFormatByFLVVideoCodec(int flvVideoCodecId)
		{
			// Both VP6 variants map to VP6F, so converting back gives plain VP6 (4). Unlisted ids
			// give NONE.
			switch ((FLV_VIDEO_CODEC_ID)flvVideoCodecId)
			{
				case FLV_VIDEO_CODEC_ID.H263: return StreamFormat.FLV1;
				case FLV_VIDEO_CODEC_ID.SCREEN: return StreamFormat.FLV_SCREEN_VIDEO;
				case FLV_VIDEO_CODEC_ID.VP6: return StreamFormat.VP6F;
				case FLV_VIDEO_CODEC_ID.VP6A: return StreamFormat.VP6F;
				case FLV_VIDEO_CODEC_ID.H264: return StreamFormat.MPEG4;

				default: return StreamFormat.NONE;
			}
		}

		/// <summary>
		///  Возвращает формат кодирования видео потока по формату FLV плейера
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public static int GetFLVVideoCodecByFormat(StreamFormat format)
		{
			// Unlisted formats give -1, and CreateMetaData writes that as the codec id.
			switch (format)
			{
				case StreamFormat.FLV1: return (int)FLV_VIDEO_CODEC_ID.H263;
				case StreamFormat.FLV_SCREEN_VIDEO: return (int)FLV_VIDEO_CODEC_ID.SCREEN;
				case StreamFormat.VP6F: return (int)FLV_VIDEO_CODEC_ID.VP6;
				case StreamFormat.MPEG4: return (int)FLV_VIDEO_CODEC_ID.H264;
			}

			return -1;
		}

		/// <summary>
		/// Возвращает формат кодирования аудио потока по формату FLV плейера
		/// </summary>
		/// <param name="flvAudioCodecId"></param>
		/// <returns></returns>
		public static StreamFormat GetFormatByFLVAudioCodec(int flvAudioCodecId)
		{
			// Only MP3, G.711 A-law, G.711 mu-law and AAC are recognised. All other ids give NONE.
			switch ((FLV_AUDIO_CODEC_ID)flvAudioCodecId)
			{
				case FLV_AUDIO_CODEC_ID.MP3: return StreamFormat.MP3;
				case FLV_AUDIO_CODEC_ID.PCMA: return StreamFormat.PCMA;
				case FLV_AUDIO_CODEC_ID.PCMU: return StreamFormat.PCMU;
				case FLV_AUDIO_CODEC_ID.AAC: return StreamFormat.AAC;
				default: return StreamFormat.NONE;
			}
		}

		/// <summary>
		/// Возвращает формат кодирования аудио потока по формату FLV плейера
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public static int GetFLVAudioCodecByFormat(StreamFormat format)
		{
			// Inverse of GetFormatByFLVAudioCodec. Unlisted formats give -1.
			switch (format)
			{
				case StreamFormat.MP3: return (int)FLV_AUDIO_CODEC_ID.MP3;
				case StreamFormat.PCMA: return (int)FLV_AUDIO_CODEC_ID.PCMA;
				case StreamFormat.PCMU: return (int)FLV_AUDIO_CODEC_ID.PCMU;
				case StreamFormat.AAC: return (int)FLV_AUDIO_CODEC_ID.AAC;
				default: return -1;
			}
		}

		/// <summary>
		/// Перемотка к заданному времени
		/// </summary>
		/// <param name="wantedTime"></param>
		/// <returns></returns>
		private DateTime SeekTime(DateTime wantedTime)
		{
			// Scans forward from the last intra frame already found, or from the first frame,
			// registering video frames. It stops at the first intra frame at or after wantedTime
			// and records that frame's time in lastIntraVideoFrameTime. Returns the time of the
			// last head read.
			DateTime timeReturn = DateTime.MinValue;

            lock (stream)
            {
				long streamPositionFrom = stream.Position;

				long streamPositionTemp = stream.Position;

				if (lastIntraVideoFrameTime != DateTime.MinValue)
				{
					stream.Seek(intraVideoFramesPositions[lastIntraVideoFrameTime], SeekOrigin.Begin);
				}
				else
				{
					stream.Seek(firstFramePosition, SeekOrigin.Begin);
				}

				streamPositionTemp = stream.Position;

				FLVFrame tempCommonFrame = new FLVFrame();

				try
				{
					if (frameHead_ptr == IntPtr.Zero)
					{
						frameHead_ptr = Marshal.AllocHGlobal(frameHead_length);
					}

					if (frameHead_length > frame_length)
					{
						frame_length = frameHead_length;
						frame_content = new byte[frame_length];
					}

					while (stream.Read(frame_content, 0, frameHead_length) == frameHead_length)
					{
						Marshal.Copy(frame_content, 0, frameHead_ptr, frameHead_length);
						tempCommonFrame.FillHead(new FLV_FRAME_HEAD((FLV_FRAME_HEAD_STORED)Marshal.PtrToStructure(frameHead_ptr, typeof(FLV_FRAME_HEAD_STORED))), this, streamPositionTemp);

						// Taken from the head before the payload check, so a truncated final tag
						// still reports its time.
						timeReturn = tempCommonFrame.FrameTime;

						//Считываем данные
						if (stream.Position + tempCommonFrame.Data_Size > stream.Length)
						{
							break;
						}

						if (tempCommonFrame.Data_Size > frame_length)
						{
							frame_length = tempCommonFrame.Data_Size;
							frame_content = new byte[frame_length];
						}
						if (stream.Read(frame_content, 0, tempCommonFrame.Data_Size) != tempCommonFrame.Data_Size)
						{
							break;
						}


						tempCommonFrame.Fill(frame_content, this);

						if (tempCommonFrame.IsVideo)
						{
							RegFramePosition(tempCommonFrame.Type, tempCommonFrame.FrameTime, streamPositionTemp);
						}

						// Stopping here leaves streamPositionTemp at this frame's start. Because
						// of that, the completion check below stays false when a match is found.
						if (tempCommonFrame.Type == FrameType.VideoI && timeReturn >= wantedTime)
						{
							lastIntraVideoFrameTime = timeReturn;
							break;
						}

						streamPositionTemp = stream.Position;
					}

					// The position table counts as complete only for a finished file whose scan
					// reached the end of the stream. After that, GetNearIntraPosition relies on
					// the table alone.
					isIntraVideoFramesPositionCompleted = isFileComplete && (streamPositionTemp == stream.Length);
				}
				catch { }
				finally
				{
					// The caller's reading position is restored however the scan ended.
					stream.Seek(streamPositionFrom, SeekOrigin.Begin);

					try
					{
						tempCommonFrame.Dispose();
					}
					catch { }
				}
			}

			return timeReturn;
		}

		/// <summary>
		/// Регистрация кадра
		/// </summary>
		/// <param name="type">Тип кадра</param>
		/// <param name="frameTime">Время кадра</param>
		/// <param name="position">Позиция кадра</param>
		private void RegFramePosition(FrameType type, DateTime frameTime, long position)
		{
			// Only intra frames are kept. For a repeated timestamp, the first position seen wins.
			if (type == FrameType.VideoI && !intraVideoFramesPositions.ContainsKey(frameTime))
			{
				intraVideoFramesPositions.Add(frameTime, position);
			}
		}

		/// <summary>
		/// Освобождает неуправляемые ресурсы
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The base class is disposed first. The head buffer is then freed under the shared
			// dispose lock.
			base.Dispose(disposing);

			lock (InternalDisposeLockObject)
			{
				if (frameHead_ptr != IntPtr.Zero)
				{
					try
					{
						Marshal.FreeHGlobal(frameHead_ptr);
					}
					catch { }
					finally
					{
						// Zeroing the pointer stops a second Dispose from freeing it again, and
						// lets the readers allocate a new one.
						frameHead_ptr = IntPtr.Zero;
					}
				}
			}
		}
	}
}
