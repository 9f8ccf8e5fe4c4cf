/*
 * Represents an AVI "movi" list chunk. Parse only skips its content. CreateIndexEntries later
 * walks the sub-chunks from DataStreamPosition and builds index entries with a frame type.
 * GetFrameStatistic turns those entries into statistic items. AudioFrameSize reads the same list,
 * so it stays 0 until CreateIndexEntries has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VideoSource;
using System.IO;
using Peldatro.CameraStream;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Структура описывающая чанк movi - достаточно просто добавить его размер
	/// </summary>
	public class MoviCHUNK : ListCHUNK
	{
		#region public properties
		public List<AVIINDEXENTRY> IndexEntries { get; private set; }

		private int audioFrameSize = 0;
		public int AudioFrameSize
		{
			get
			{
				// A zero cache means not found yet, so the scan repeats on each read until an
				// audio entry with a nonzero length exists.
				if (audioFrameSize == 0 && IndexEntries != null)
				{
					foreach (AVIINDEXENTRY entry in IndexEntries)
					{
						// Characters 2–3 of the four-character id give the chunk kind, and "wb"
						// marks audio.
						if (entry.id.Substring(2, 2) == "wb")
						{
							audioFrameSize = entry.chunkLength;
							break;
						}
					}
				}

				return audioFrameSize;
			}
		}
		#endregion
		/// <summary>
		/// Конструктор для MoviCHUNK, находящегося в парсящемся файле
		/// </summary>
		public MoviCHUNK(Int64 streamPosition, Int32 contentSize, String fileName = "")
			: this(contentSize, fileName)
		{
			this.DataStreamPosition = streamPosition;
		}

		/// <summary>
		/// Конструктор для новых заголовков
		/// </summary>
		public MoviCHUNK(Int32 contentSize, String fileName = "")
			: base("movi", fileName)
		{
			// The content size is added to whatever the base constructor set for both fields.
			this.contentSize += contentSize;
			this.Size += contentSize;
		}

		public override void Parse(Stream stream, Int32 size)
		{
			// The contents are skipped here and are indexed only by CreateIndexEntries.
			stream.Seek(size, SeekOrigin.Current);
		}

		public void CreateIndexEntries(Stream stream, StreamFormat videoFormat)
		{
			// A zero or out-of-range position leaves IndexEntries unchanged.
			if (DataStreamPosition > 0 && DataStreamPosition < stream.Length)
			{
				// The caller's position is saved and restored after the scan.
				long position = stream.Position;
				stream.Seek(DataStreamPosition, SeekOrigin.Begin);

				IndexEntries = new List<AVIINDEXENTRY>();
				Int32 offset = 0;
				Int32 chunkLength = 0;
				Int32 chunkOffset = 0;
				Int32 xxxxLength = 4;
				Int32 sizeBytesOffset = 4;

				//в buffer должен умещаться как стандартный заголовок чанка +
				//достаточное количество байт первой части заголовка кадра, по которой определяется тип кадра
				int bufferLength;
				switch (videoFormat)
				{
					case StreamFormat.H264:
						bufferLength = 100;
						break;
					case StreamFormat.MPEG4:
						bufferLength = 32;
						break;
					default:
						bufferLength = 8;
						break;
				}

				byte[] buffer = new byte[bufferLength];

				// offset counts bytes from the start of the movi content.
				while (offset < (contentSize - xxxxLength))
				{
					Int32 readLength = stream.Read(buffer, 0, buffer.Length);
					// Fewer than 8 bytes cannot hold both an id and a length field.
					if (readLength < xxxxLength + 4)
						break;
					string chunkId = Encoding.Default.GetString(buffer, 0, xxxxLength);

					if (chunkId.Substring(2, 2) != "dc" && chunkId.Substring(2, 2) != "wb" && chunkId.Substring(2, 2) != "db")
						break;//"ix00" "chunkMinIx" = 1635021432

					chunkLength = BitConverter.ToInt32(buffer, sizeBytesOffset);
					FrameType chunkType = FrameType.Unknown;
					if (chunkId.Substring(2, 2) == "wb")
					{	//Audio Frame
						chunkType = FrameType.Audio;
					}
					else
					{   //Video Frame
						if (videoFormat == StreamFormat.MPEG4)
						{
							chunkType = AudioVideoFormats.MPEG4.MPEG4Core.GetFrameType(buffer, buffer.Length);
							// An MPEG-4 frame of unknown type whose length equals the minimum size
							// limit is taken as a P frame.
							if (chunkType == FrameType.Unknown && chunkLength == StreamStatistic.MinimumVideoFrameSizeLimit)
								chunkType = FrameType.VideoP;
						}
						else if (videoFormat == StreamFormat.H264)
						{
							chunkType = AudioVideoFormats.H264.H264Core.GetFrameType(buffer, buffer.Length);
						}
					}

					if (chunkType != FrameType.Unknown)
					{
						chunkOffset = chunkType == FrameType.VideoI || chunkType == FrameType.Audio ? 16 : 0;
						IndexEntries.Add(new AVIINDEXENTRY(chunkId, chunkOffset, offset, chunkLength));
					}

					offset += chunkLength + 8; //заголовок чанка "xxxx" + размер, плюс данные чанка
					// The bytes already read into the buffer are subtracted. For example,
					// chunkLength 1000 with 32 bytes read seeks 976, which ends 1008 bytes past
					// the chunk start.
					stream.Seek(chunkLength - readLength + 8, SeekOrigin.Current);

					// An odd-length chunk is followed by one pad byte, so 999 advances offset by
					// 1008.
					if ((chunkLength & 1) == 1) //Проверка на нечетность длинны. 
					{
						stream.Seek(1, SeekOrigin.Current);
						offset += 1;
					}
				}

				stream.Seek(position, SeekOrigin.Begin);
			}
		}

		public List<FrameStatisticItem> GetFrameStatistic(int moviOffset)
		{
			// Null, not an empty list, is returned when no entries exist.
			List<FrameStatisticItem> frameStatistic = null;
			if (IndexEntries != null && IndexEntries.Count > 0)
			{
				frameStatistic = new List<FrameStatisticItem>(IndexEntries.Count);
				foreach (AVIINDEXENTRY indexEntry in IndexEntries)
				{
					// The stream number is the first two id characters read as a decimal number.
					frameStatistic.Add(new FrameStatisticItem(
						indexEntry.id.Substring(2, 2) == "wb" ? FrameType.Audio : (indexEntry.flags & 16) == 16 ? FrameType.VideoI : FrameType.VideoP,
						DateTime.MinValue,
						indexEntry.chunkOffset + moviOffset,
						indexEntry.chunkLength,
						Convert.ToInt16(indexEntry.id.Substring(0, 2)),
						this.FileName
						));
				}
			}

			return frameStatistic;
		}
	}
}
