using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Peldatro.CameraStream;
using VideoSource;
using System.IO;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Структура описывающая чанк idx1 - таблицу квазииндексирования AVI файла
	/// </summary>
	public class Idx1CHUNK : CHUNK
	{
		#region public properties
		public List<AVIINDEXENTRY> IndexEntries { get; private set; }

		private Dictionary<String, Int32> audioFrameSizes = new Dictionary<string, int>();
		public int AudioFrameSize
		{
			get
			{
				return audioFrameSizes.Count > 0 ? audioFrameSizes.First().Value : 0;
			}
		}
		#endregion

		public Idx1CHUNK(String fileName = "", Int64 streamPosition = 0)
			: base("idx1", fileName, streamPosition)
		{
			
		}

		public Idx1CHUNK(FrameStatistic frameStatistic, int initOffset, String fileName = "")
			: this(fileName)
		{
			if (frameStatistic.Items.Count > 0)
			{
				Int32 itemsOffset = initOffset;
				Int32 entryLength = AVIINDEXENTRY.Length;

				this.IndexEntries = new List<AVIINDEXENTRY>(frameStatistic.Items.Count);
				foreach (FrameStatisticItem fsFrame in frameStatistic)
				{
					this.IndexEntries.Add(new AVIINDEXENTRY(
						fsFrame.type == FrameType.Audio ? "01wb" : "00dc",
						fsFrame.type == FrameType.VideoI || fsFrame.type == FrameType.Audio ? 16 : 0,
						itemsOffset,
						fsFrame.size));

					itemsOffset += fsFrame.size + HeadSize;
					
					if ((fsFrame.size & 1) == 1) //Проверка на нечетность длинны. 
					{
						itemsOffset += 1;
					}

					this.contentSize += entryLength;
				}

				this.Size += this.contentSize;
			}
		}

		public Int32 GetFirstAudioFrameSize(Int32 streamNumber)
		{
			String streamKey = Convert.ToString(streamNumber).PadLeft(2, '0') + "wb";
			return this.audioFrameSizes.ContainsKey(streamKey) ? this.audioFrameSizes[streamKey] : 0;
		}

		public override void Parse(Stream stream, Int32 size)
		{
			Parse(stream, size, false);
		}

		public void Parse(Stream stream, Int32 size, Boolean withoutIndexTable)
		{
			this.contentSize = size;

			int linesCount = size / AVIINDEXENTRY.Length;
			if (linesCount > 0)
			{
				if (!withoutIndexTable)
					IndexEntries = new List<AVIINDEXENTRY>(linesCount);

				for (int i = 0; i < linesCount; i++)
				{
					AVIINDEXENTRY indexEntry = AVIINDEXENTRY.Parse(stream);
					if (indexEntry.chunkLength < 0)
					{
						indexEntry.chunkLength = indexEntry.chunkLength & int.MaxValue;	// В строке c dc _pad 40-мегабайтного AVI-ролика получилась длина 0x80000019
					}

					if (indexEntry.chunkLength < 0)
						continue;

					switch (indexEntry.id.Substring(2, 2))
					{
						case "wb":
							if (!this.audioFrameSizes.ContainsKey(indexEntry.id))
								this.audioFrameSizes[indexEntry.id] = indexEntry.chunkLength;

							if (withoutIndexTable)
								continue;

							IndexEntries.Add(indexEntry);
							break;

						case "dc":
						case "db":
							if (!withoutIndexTable)
								IndexEntries.Add(indexEntry);
							break;
					}
				}
			}
		}

		public override Byte[] ToByteArray()
		{
			using (var ms = new System.IO.MemoryStream())
			{
				var buf = base.ToByteArray();
				ms.Write(buf, 0, buf.Length);

				if (contentSize > 0)
				{
					buf = new Byte[contentSize];
					int offset = 0;
					foreach (AVIINDEXENTRY indexEntry in IndexEntries)
					{
						indexEntry.ToByteArray(buf, ref offset);
					}

					ms.Write(buf, 0, buf.Length);
				}

				return ms.ToArray();
			}
		}

		public List<FrameStatisticItem> GetFrameStatistic(int moviOffset, StreamFormat videoFormat)
		{
			List<FrameStatisticItem> frameStatistic = null;
			if (IndexEntries != null && IndexEntries.Count > 0)
			{
				frameStatistic = new List<FrameStatisticItem>(IndexEntries.Count);
				Int32 offsetAdjustment = IndexEntries[0].chunkOffset < moviOffset ? moviOffset : 0;

				foreach (AVIINDEXENTRY indexEntry in IndexEntries)
				{					
					frameStatistic.Add(new FrameStatisticItem(
						indexEntry.id.Substring(2, 2) == "wb" ? FrameType.Audio : (indexEntry.flags & 16) == 16 || videoFormat == StreamFormat.MJPEG ? FrameType.VideoI : FrameType.VideoP,
						DateTime.MinValue,
						indexEntry.chunkOffset + offsetAdjustment,
						indexEntry.chunkLength,
						Convert.ToInt16(indexEntry.id.Substring(0, 2)),
						this.FileName
						));
				}
			}

			return frameStatistic;
		}
	}

	/// <summary>
	/// только для записи, свернутый вариант
	/// </summary>
	public class DataCHUNK : CHUNK
	{
		public DataCHUNK(FrameType frameType, int frameLength)
			: base(frameType == FrameType.Audio ? "01wb" : "00dc", "")
		{
			this.contentSize = frameLength;
			this.Size += contentSize;
		}
	}

	/// <summary>
	/// Структура описывающая чанк idnx - Avidemux Dialog Plugin
	/// Реализовано для работы только с рекордами с открытым стримом
	/// </summary>
	class IndxCHUNK : CHUNK
	{
		enum AVI_INDEX
		{
			OF_INDEXES = 0x00,
			OF_CHUNKS = 0x01,
			IS_DATA = 0x80
		}

		public enum AVI_INDEX_OF_CHUNKS
		{
			NONE = 0x00,
			_2FIELD = 0x01
		}

		#region private Structures

		private class _avistdindex_entry
		{
			public Int32 dwOffset;	/* absolute file offset, bit 31 is set if this is NOT a keyframe. Offset points to RIFF chunk */
			public Int32 dwSize;     /* bit 31 is set if this is NOT a keyframe */

			/// <summary>
			/// Заполняет свойстав структуры массивом байт в соответствии со смещением
			/// Смещение свдвигается вперед на кол-во заполненных байт
			/// </summary>
			public void Parse(Byte[] buffer, ref Int32 offset)
			{
				this.dwOffset = BitConverter.ToInt32(buffer, offset);
				offset = offset + 4; //long dwOffset;				OUT: Offset (in bytes) been relative to what?

				this.dwSize = BitConverter.ToInt32(buffer, offset);
				offset = offset + 4; //long dwSize;					OUT: Size in bytes of the chunk in at the specified offset.
			}
		}

		private class _avisuperindex_entry
		{
			public Int64 qwOffset;
			public Int32 dwSize;      /* 32 bit */
			public Int32 dwDuration;  /* how many samples (usu. frames) in this block */

			/// <summary>
			/// Заполняет свойстав структуры массивом байт в соответствии со смещением
			/// Смещение свдвигается вперед на кол-во заполненных байт
			/// </summary>
			public void Parse(Byte[] buffer, ref Int32 offset)
			{
				this.qwOffset = BitConverter.ToInt64(buffer, offset);
				offset = offset + 8; //long qwOffset;				OUT: absolute file offset, bit 31 is set if this is NOT a keyframe

				this.dwSize = BitConverter.ToInt32(buffer, offset);
				offset = offset + 4; //long dwSize;					OUT: Size in bytes of the chunk in at the specified offset.

				this.dwDuration = BitConverter.ToInt32(buffer, offset);
				offset = offset + 4; //long dwDuration;			OUT: time span in samples (or ticks)
			}
		}

		#endregion

		#region public properties
		/// <summary>
		/// Является ли данный чанк индексным или субиндексным
		/// Тип этого индекса - AVI_INDEX.OF_CHUNKS или AVI_INDEX.OF_INDEXES (Иначевычисляется как bIndexType==0x00)
		/// </summary>
		public Boolean IsSuperIndex { get; private set; }
		#endregion

		private Int16 wLongsPerEntry = 0;
		private Byte bIndexSubType = 0x00;
		private AVI_INDEX bIndexType = 0x00;
		private Int32 nEntriesInUse = 0;
		private String dwChunkId = "";
		private Int64 qwBaseOffset = 0;

		/// <summary>
		/// Размер заголовка индекса до массива записей
		/// </summary>
		private const Int32 IndexHeaderLength = 24;

		private _avistdindex_entry[] aStdIndex; //соответствует bIndexType=AVI_INDEX.OF_CHUNKS
		private _avisuperindex_entry[] aSuperIndex; //соответствует bIndexType=AVI_INDEX.OF_INDEXES
		private List<IndxCHUNK> subIndexes;

		public IndxCHUNK(String fileName = "")
			: base("indx", fileName)
		{

		}

		public override void Parse(Stream dataStream, Int32 size)
		{
			DataStreamPosition = dataStream.Position;

			if (size < IndexHeaderLength || size > dataStream.Length - dataStream.Position)
				throw new UnexpectedChunkSizeException(this.FourCC, size, IndexHeaderLength);

			Byte[] buffer = new Byte[size];
			dataStream.Read(buffer, 0, buffer.Length);

			Int32 offset = 0;

			this.wLongsPerEntry = BitConverter.ToInt16(buffer, offset); offset += 2; //WORD wLongsPerEntry;       OUT: size of each entry in aIndex array
			this.bIndexSubType = buffer[offset++]; //BYTE  bIndexSubType;       OUT: future use. must be 0
			AVI_INDEX i;
			if (Enum.TryParse<AVI_INDEX>((Convert.ToString(buffer[offset++])), out i))
				this.bIndexType = i; //BYTE  bIndexType;	          OUT: one of AVI_INDEX_* codes
			this.IsSuperIndex = this.bIndexType == AVI_INDEX.OF_INDEXES;
			this.nEntriesInUse = BitConverter.ToInt32(buffer, offset); offset += 4; //DWORD nEntriesInUse;        OUT: index of first unused member in aIndex array
			this.dwChunkId = Encoding.ASCII.GetString(buffer, offset, 4);	offset += 4; // dwChunkId - (4) "00iv"

			switch (this.bIndexType)
			{
				case AVI_INDEX.OF_INDEXES:
					offset += 12; //dwReserved[3] - (12) dwReserved array must be set to zero.

					ParseSuperIndex(buffer, ref offset, Math.Min(Math.Max(this.nEntriesInUse, 0), (size - offset) / Math.Max(this.wLongsPerEntry * 4, 16)));
					if (this.aSuperIndex != null && this.aSuperIndex.Length > 0)
					{
						for (Int32 index = 0; index < aSuperIndex.Length; index++)
						{
							LoadStandardIndex(dataStream, aSuperIndex[index].qwOffset);
						}
						return;
					}
					break;

				case AVI_INDEX.OF_CHUNKS:
					this.qwBaseOffset = BitConverter.ToInt64(buffer, offset); offset += 8; // qwBaseOffset (8) - base offset (usually QWORD). All qwOffsets in aIndex array are relative to this.
					offset += 4; //dwReserved_3 (4) must be 0

					ParseStandardIndex(buffer, ref offset, (size - offset) / Math.Max(this.wLongsPerEntry * 4, 8));
					break;
			}
		}

		public void GetFrameStatistic(List<FrameStatisticItem> frameStatistic, Boolean isVideo)
		{
			if (this.subIndexes != null && this.subIndexes.Count > 0)
			{
				foreach (var subIndex in subIndexes)
				{
					subIndex.GetFrameStatistic(frameStatistic, isVideo);
				}
			}
			else
			{
				if (this.aStdIndex != null && this.aStdIndex.Length > 0)
				{
					Int16 streamId = this.dwChunkId.Length > 1 ? Convert.ToInt16(this.dwChunkId.Substring(0, 2)) : (Int16)0;
					foreach (var stdIndex in this.aStdIndex)
					{
						Int32 length = stdIndex.dwSize & int.MaxValue;
						bool isKey = (stdIndex.dwSize & 0x80000000) != 0x80000000;

						FrameType frameType = !isVideo ? FrameType.Audio : isKey ? FrameType.VideoI : FrameType.VideoP;

						frameStatistic.Add(new FrameStatisticItem(frameType, System.DateTime.MinValue, (Int32)(this.qwBaseOffset + stdIndex.dwOffset), length, streamId, this.FileName));
					}
				}
			}
		}

		private void ParseSuperIndex(Byte[] buffer, ref Int32 offset, Int32 count)
		{
			aSuperIndex = new _avisuperindex_entry[count];
			for (Int32 i = 0; i < count; i++)
			{
				aSuperIndex[i] = new _avisuperindex_entry();
				aSuperIndex[i].Parse(buffer, ref offset);
			}
		}

		private void ParseStandardIndex(Byte[] buffer, ref Int32 offset, Int32 count)
		{
			aStdIndex = new _avistdindex_entry[count];
			for (Int32 i = 0; i < count; i++)
			{
				aStdIndex[i] = new _avistdindex_entry();
				aStdIndex[i].Parse(buffer, ref offset);
			}
		}

		private void LoadStandardIndex(Stream dataStream, Int64 streamOffset)
		{
			Int64 position = dataStream.Position;

			if (streamOffset < 0 || streamOffset > dataStream.Length - 12)
				return;

			dataStream.Seek(streamOffset, SeekOrigin.Begin); //Seek
			Byte[] buffer = new Byte[12];
			Int32 readLength = dataStream.Read(buffer, 0, buffer.Length);

			Int32 contentSize = BitConverter.ToInt32(buffer, 4);

			// Стандартный индекс должен ссылаться на чанки, а не на другие индексы (bIndexType - 12-й байт)
			if (readLength == buffer.Length &&
				buffer[11] != (Byte)AVI_INDEX.OF_INDEXES &&
				contentSize >= IndexHeaderLength &&
				contentSize <= dataStream.Length - streamOffset - 8)
			{
				dataStream.Seek(streamOffset + 8, SeekOrigin.Begin);

				IndxCHUNK indexChunk = new IndxCHUNK(this.FileName);
				indexChunk.Parse(dataStream, contentSize);

				if (this.subIndexes == null)
					this.subIndexes = new List<IndxCHUNK>();
				this.subIndexes.Add(indexChunk);
			}

			dataStream.Seek(position, SeekOrigin.Begin);
		}
	}
}
