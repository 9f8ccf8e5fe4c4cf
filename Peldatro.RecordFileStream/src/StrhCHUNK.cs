/*
 * Holds the fields of the strh stream header of an AVI stream list and converts them to and from a
 * 56-byte little-endian layout, which Parse and ToByteArray walk in the same field order. Parse
 * also remembers where the body starts, so SetLength can later patch the Length field in place in
 * the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Структура описывающая чанк strh - https://msdn.microsoft.com/en-us/library/windows/desktop/dd318183(v=vs.85).aspx
	/// </summary>
	public class StrhCHUNK : CHUNK
	{
		/// <summary>
		/// Тип потока стрима
		/// </summary>
		public StreamType Type { get; set; }
		/// <summary>
		/// Хэндлер обработчика данного стрима (для аудио - 0, для миконсоликса - h264)
		/// </summary>
		public Int32 Handler { get; set; }
		public Int32 Flags { get; set; }
		public Int16 Priority { get; set; }
		public Int16 Language { get; set; }
		public Int32 InitialFrames { get; set; }
		public Int32 Scale { get; set; }
		public Int32 Rate { get; set; }
		public Int32 Start { get; set; }
		public Int32 Length { get; set; }
		public Int32 SuggestedBufferSize { get; set; }
		public Int32 Quality { get; set; }
		public Int32 SampleSize { get; set; }
		public System.Drawing.Rectangle Frame { get; set; }
		#region public properties
		public Boolean IsVideo { get { return this.Type == StreamType.vids; } }
		public Boolean IsAudio { get { return this.Type == StreamType.auds; } }
		#endregion


		public StrhCHUNK()
			: base("strh", "", 0)
		{

		}

		/// <summary>
		/// A new header gets Quality -1 and a fixed 56-byte body, which matches the bytes
		/// ToByteArray writes for the listed fields.
		/// </summary>
		public StrhCHUNK(StreamType type)
			: this()
		{
			this.Type = type;

			this.Quality = -1;

			this.contentSize = 56;

			this.Size += this.contentSize;
		}

		public override void Parse(Stream stream, Int32 size)
		{

			// Saved so that SetLength can seek back to the start of this body later.
			DataStreamPosition = stream.Position;

			Byte[] buf = new Byte[size];
			Int32 read = 0;
			// Exactly size bytes are read; if the stream ends early, EndOfStreamException is
			// thrown instead of parsing a partial header.
			while (read < buf.Length)
			{
				Int32 n = stream.Read(buf, read, buf.Length - read);
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}

			// The first four bytes are the stream type as text and are matched case-sensitively
			// against the StreamType names; a value that names no member makes Enum.Parse throw.
			Int32 offset = 0;

			//размер и FourCCType уже получены в базовом классе
			this.Type = (StreamType)Enum.Parse(typeof(StreamType), Encoding.Default.GetString(buf, offset, 4), false);
			offset += 4;

			this.Handler = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Flags = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Priority = BitConverter.ToInt16(buf, offset);
			offset += 2;

			this.Language = BitConverter.ToInt16(buf, offset);
			offset += 2;

			this.InitialFrames = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Scale = BitConverter.ToInt32(buf, offset);
			offset += 4;

			Rate = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Start = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Length = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.SuggestedBufferSize = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.Quality = BitConverter.ToInt32(buf, offset);
			offset += 4;

			this.SampleSize = BitConverter.ToInt32(buf, offset);
			offset += 4;

			// Frame is four 16-bit values at offset 48, read as left, top, right and bottom, so
			// the parsed fields end at byte 56.
			this.Frame = System.Drawing.Rectangle.FromLTRB(BitConverter.ToInt16(buf, offset), BitConverter.ToInt16(buf, offset + 2), BitConverter.ToInt16(buf, offset + 4), BitConverter.ToInt16(buf, offset + 6));

			// contentSize keeps the declared size, even when it is larger than the 56 bytes
			// parsed.
			this.contentSize = size;

			this.Size += this.contentSize;

		}

		public override Byte[] ToByteArray()
		{
			using (var ms = new System.IO.MemoryStream())
			{
				var buf = base.ToByteArray();
				ms.Write(buf, 0, buf.Length);

				// The type name is written using its character count as the byte count, so a
				// four-letter name yields the four FourCC bytes that Parse expects.
				string type = this.Type.ToString();
				ms.Write(Encoding.Default.GetBytes(type), 0, type.Length);
				ms.Write(BitConverter.GetBytes(this.Handler), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Flags), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Priority), 0, 2);
				ms.Write(BitConverter.GetBytes(this.Language), 0, 2);
				ms.Write(BitConverter.GetBytes(this.InitialFrames), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Scale), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Rate), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Start), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Length), 0, 4);
				ms.Write(BitConverter.GetBytes(this.SuggestedBufferSize), 0, 4);
				ms.Write(BitConverter.GetBytes(this.Quality), 0, 4);
				ms.Write(BitConverter.GetBytes(this.SampleSize), 0, 4);
				ms.Write(BitConverter.GetBytes((Int16)this.Frame.Left), 0, 2);
				ms.Write(BitConverter.GetBytes((Int16)this.Frame.Top), 0, 2);
				ms.Write(BitConverter.GetBytes((Int16)this.Frame.Right), 0, 2);
				ms.Write(BitConverter.GetBytes((Int16)this.Frame.Bottom), 0, 2);

				return ms.ToArray();
			}
		}

		public void SetLength(Stream stream, Int32 length)
		{
			// Only the 4-byte Length field of the header on disk is overwritten.
			// DataStreamPosition must come from an earlier Parse on the same stream, and the
			// stream is left positioned just after the field.
			stream.Seek(DataStreamPosition + 32, SeekOrigin.Begin);//Type 4 + Handler 4 + Flags 4 + Priority 2 + Language 2 + InitialFrames 4 + Scale 4 + Rate 4 + Start 4 = 32 bytes
			stream.Write(BitConverter.GetBytes(length), 0, 4);//length
		}

	}

}
