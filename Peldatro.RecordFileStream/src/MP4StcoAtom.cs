using System;
using System.Collections.Generic;
using System.IO;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// stco атом.
	/// </summary>
	public class MP4StcoAtom : MP4Atom
	{
		public new const string Id = "stco";
		private int number_of_entries;
		private List<int> chunk_offset_table;
		
		/// <summary>
		/// Количество записей в таблице индекса.
		/// </summary>
		public int Count
		{
			get { return number_of_entries; }
		}
	
		/// <summary>
		/// Массив смещений чанков в файле.
		/// </summary>
		public List<int> ChunkOffsetTable 
		{
			set { chunk_offset_table = value; }
			get { return chunk_offset_table; }
		}
	
		/// <summary>
		/// Индексатор,
		/// возвращает смещение count'ого чаннка в файле.
		/// </summary>
		/// <param name="count">Индекс элемента.</param>
		public int this[int count]
		{
			get
			{
				if(chunk_offset_table != null && count< chunk_offset_table.Count)
					return chunk_offset_table[count];
				else
					throw new Exception("Выход за пределы массива");
			}
		}
		
		/// <summary>
		/// Инициализирует экземпляр класса MP4StcoAtom.
		/// </summary>
		/// <param name="id">Идентификатор считываемого атома.</param>
		/// <param name="size">Размер считываемого атома.</param>
		/// <param name="position">Смещение атома в файле.</param>
		public MP4StcoAtom(string id, long size , long position) : base(id,size,position)
		{}
		
		/// <summary>
		/// Инициализирует пустой экземпляр класса MP4StcoAtom.
		/// </summary>
		public MP4StcoAtom()
			: base("stco",0,0)
		{
			// An empty stco atom still carries the 4-byte entry-count field, so size grows by 4
			// before any row is added.
			number_of_entries = 0;
			size += 4;
		}
		
		/// <summary>
		/// Считывает доп. данные атома из массива,
		/// переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <param name="buffer">Массив считываемых данных.</param>
		protected override void Parse(byte[] buffer, string streamName)
		{
			// The base Parse reads the common atom header first and advances offset past it, so
			// the entry count is read from the first byte after the header.
			int offset = 0;
			Parse(buffer, ref offset);
			
			number_of_entries = (int) ByteController.ReadBytes( buffer, ref offset, 4);			
			
			// Rejects a count that the remaining bytes cannot hold before any list is allocated,
			// so a corrupt header cannot trigger a huge allocation or a read past the buffer. Each
			// stco entry takes 4 bytes: with 40 bytes left after the count field, at most 10
			// entries are accepted.
			if(number_of_entries > (buffer.Length - offset) / 4)
				throw new InvalidDataException("Количество записей stco превышает размер атома");
			
			// With zero entries the table stays null instead of becoming an empty list, so the
			// indexer and the writer must handle a null table.
			if(number_of_entries > 0)
			{
				chunk_offset_table = new List<int>();
				for (int i=0; i<number_of_entries; i++)
				{
					chunk_offset_table.Add((int)ByteController.ReadBytes( buffer, ref offset, 4));
				}
			}
		}

		/// <summary>
		/// Appends one 32-bit chunk offset and keeps Count and the atom size in step with the
		/// table, so ToByteArray allocates exactly enough room.
		/// </summary>
		public void AddTableRow(int row)
		{
			if(chunk_offset_table == null)
			{
				chunk_offset_table = new List<int>();
			}

			chunk_offset_table.Add(row);
			number_of_entries++;
			// Each stco row adds 4 bytes to the serialized atom.
			size += 4;
		}

		/// <summary>
		/// Преобразует объект MP4StcoAtom в массив байтов, переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <returns>Представление объекта в виде массива байтов.</returns>
		public override byte[] ToByteArray()
		{
			// The header and flags are written first, and everything after them must fit in size
			// minus the header length. That is why size has to be kept current by the constructor
			// and AddTableRow.
			byte[] common_content = base.ToByteArrayWithFlags();
			
			byte[] additionals = new byte[this.size - common_content.Length];
			
			int offset = 0;
			// The entry count is written before the rows, matching the order Parse reads them in.
			ByteController.WriteBytes(number_of_entries,additionals, ref offset, 4);
			if(chunk_offset_table != null)
				foreach(int row in chunk_offset_table)
				ByteController.WriteBytes(row, additionals, ref offset, 4);
			
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(common_content,0,common_content.Length);
				stream.Write(additionals,0,additionals.Length);
				
				return stream.ToArray();
			}
		}	
	}


	/// <summary>
	/// Co64 атом.
	/// </summary>
	public class MP4Co64Atom : MP4Atom
	{
		public new const string Id = "co64";
		private int number_of_entries;

		/// <summary>
		/// Количество записей в таблице индекса.
		/// </summary>
		public int Count
		{
			get { return number_of_entries; }
		}
	
		/// <summary>
		/// Массив смещений чанков в файле.
		/// </summary>
		public List<long> ChunkOffsetTable { get;set; }
	
		/// <summary>
		/// Индексатор,
		/// возвращает смещение count'ого чаннка в файле.
		/// </summary>
		/// <param name="count">Индекс элемента.</param>
		public long this[int count]
		{
			get
			{
				// Negative and out-of-range indexes, and a null table, all raise
				// IndexOutOfRangeException.
				if(ChunkOffsetTable != null && count < ChunkOffsetTable.Count && count >=0)
					return ChunkOffsetTable[count];
				else
					throw new IndexOutOfRangeException("Выход за пределы массива");
			}
		}
		
		/// <summary>
		/// Инициализирует экземпляр класса MP4Co64Atom.
		/// </summary>
		/// <param name="id">Идентификатор считываемого атома.</param>
		/// <param name="size">Размер считываемого атома.</param>
		/// <param name="position">Смещение атома в файле.</param>
		public MP4Co64Atom(string id, long size , long position) : base(id,size,position)
		{}
		
		/// <summary>
		/// Инициализирует пустой экземпляр класса MP4Co64Atom.
		/// </summary>
		public MP4Co64Atom()
			: base("co64", 0, 0)
		{
			// As with stco, the empty atom reserves 4 bytes for the entry-count field.
			number_of_entries = 0;
			size += 4;
		}
		
		/// <summary>
		/// Считывает доп. данные атома из массива,
		/// переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <param name="buffer">Массив считываемых данных.</param>
		protected override void Parse(byte[] buffer, string streamName)
		{
			int offset = 0;
			Parse(buffer, ref offset);
			// The entry count is still a 4-byte field; only the offsets that follow are 8 bytes
			// each.
			number_of_entries = (int) ByteController.ReadBytes( buffer, ref offset, 4);			
			
			// A co64 entry is 8 bytes wide, so the bound divides the remaining bytes by 8: with 40
			// bytes left, at most 5 entries are accepted.
			if(number_of_entries > (buffer.Length - offset) / 8)
				throw new InvalidDataException("Количество записей co64 превышает размер атома");
			
			if(number_of_entries > 0)
			{
				ChunkOffsetTable = new List<long>();
				for (int i = 0; i < number_of_entries; i++)
				{
					// Offsets are kept as long, so positions past 4 GB survive without truncation,
					// unlike the int table in stco.
					ChunkOffsetTable.Add(ByteController.ReadBytes( buffer, ref offset, 8) );
				}
			}
		}

		/// <summary>
		/// Keeps Count and size consistent with the table; each row adds 8 bytes to the serialized
		/// atom.
		/// </summary>
		public void AddTableRow(long chunkOffset)
		{
			if(ChunkOffsetTable == null)
			{
				ChunkOffsetTable = new List<long>();
			}

			ChunkOffsetTable.Add(chunkOffset);
			number_of_entries++;
			size += 8;
		}

		/// <summary>
		/// Преобразует объект MP4Co64Atom в массив байтов, переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <returns>Представление объекта в виде массива байтов.</returns>
		public override byte[] ToByteArray()
		{
			byte[] common_content = base.ToByteArrayWithFlags();
			
			byte[] additionals = new byte[this.size - common_content.Length];
			
			int offset = 0;
			ByteController.WriteBytes(number_of_entries,additionals, ref offset, 4);
			if(ChunkOffsetTable != null)
				foreach(long row in ChunkOffsetTable)
				ByteController.WriteBytes(row, additionals, ref offset, 8);
			
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(common_content,0,common_content.Length);
				stream.Write(additionals,0,additionals.Length);
				
				return stream.ToArray();
			}
		}
	}
	
	
	/// <summary>
	/// iods атом.
	/// </summary>
	public class MP4IodsAtom : MP4Atom
	{
		public new const string Id = "iods";
		private ObjectDescriptor objectDescriptor;
		private Peldatro.AudioVideoFormats.MPEG4.InitialObjectDescriptor initialObjectDescriptor;
		
		/// <summary>
		/// Инициализирует экземпляр класса MP4IodsAtom.
		/// </summary>
		/// <param name="id">Идентификатор считываемого атома.</param>
		/// <param name="size">Размер считываемого атома.</param>
		/// <param name="position">Смещение атома в файле.</param>
		public MP4IodsAtom(string id, long size , long position) : base(id,size,position)
		{}
		
		/// <summary>
		/// Инициализирует пустой экземпляр класса MP4IodsAtom.
		/// </summary>
		public MP4IodsAtom()
			: base("iods")
		{}
		
		/// <summary>
		/// Считывает доп. данные атома из массива,
		/// переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <param name="buffer">Массив считываемых данных.</param>
		protected override void Parse(byte[] buffer, string streamName)
		{
			int offset = 0;
			Parse(buffer, ref offset);
			// The descriptor tag is peeked without advancing offset, because the descriptor
			// constructors read the tag themselves from the same position.
			int descriptorType = buffer[offset];
			switch(descriptorType)
			{
				case (int)ISO_IEC_14496_1_DEscriptor_Tags.ObjectDescrTag:
					// ObjectDescriptor
					objectDescriptor = new ObjectDescriptor(buffer, ref offset);
					break;
				// Both initial descriptor tags are parsed by the same InitialObjectDescriptor
				// type.
				case (int)ISO_IEC_14496_1_DEscriptor_Tags.InitialObjectDescrTag:
				case (int)ISO_IEC_14496_1_DEscriptor_Tags.MP4_IOD_Tag:
					// InitialObjectDescriptor, InitialESDescriptor
					initialObjectDescriptor = new Peldatro.AudioVideoFormats.MPEG4.InitialObjectDescriptor(buffer, ref offset);
					break;
				// An unrecognized tag leaves both descriptor fields null, and no error is raised.
				default:
					break;
			}
		}
		
		/// <summary>
		/// Преобразует объект MP4IodsAtom в массив байтов, переопределяет метод базового класса MP4Atom.
		/// </summary>
		/// <returns>Представление объекта в виде массива байтов.</returns>
		public override byte[] ToByteArray()
		{
			using(MemoryStream stream = new MemoryStream())
			{
				// Only the common atom content is written here.
				byte[] common_content = base.ToByteArray();
				stream.Write(common_content,0,common_content.Length);
				
				return stream.ToArray();
			}
		}
	}
}
