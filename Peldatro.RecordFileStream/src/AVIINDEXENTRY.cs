using System;
using System.Text;

using Peldatro.CameraStream;
using System.IO;

namespace Peldatro.RecordFileStream
{
	public class AVIINDEXENTRY
	{
		/// <summary>
		/// Размер или кол-во байт, которое структура занимает в файле
		/// </summary>
		public static Int32 Length { get { return 16; } }

		public String id;
		public Int32 flags;
		public Int32 chunkOffset;
		public Int32 chunkLength;

		public AVIINDEXENTRY(String id, Int32 flags, Int32 chunkOffset, Int32 chunkLength)
		{
			this.id = id;
			this.flags = flags;
			this.chunkOffset = chunkOffset;
			this.chunkLength = chunkLength;
		}

		/// <summary>
		/// Создает структуру, считывая из потока блок заданной длины - Length
		/// </summary>
		/// <param name="stream">Поток</param>
		public static AVIINDEXENTRY Parse(Stream stream)
		{
			Byte[] buffer = new Byte[Length];
			Int32 read = 0, n;
			while (read < Length && (n = stream.Read(buffer, read, Length - read)) > 0) read += n;
			return new AVIINDEXENTRY(Encoding.Default.GetString(buffer, 0, 4), BitConverter.ToInt32(buffer, 4), BitConverter.ToInt32(buffer, 8), BitConverter.ToInt32(buffer, 12));
		}
		/// <summary>
		/// Добавляет байты структуры в буфер со смещением и наращивает смещение на кол-во записанных байт
		/// </summary>
		/// <param name="buffer">Буфер</param>
		/// <param name="offset">Смещение</param>
		public void ToByteArray(Byte[] buffer, ref Int32 offset)
		{
			Buffer.BlockCopy(Encoding.Default.GetBytes(id), 0, buffer, offset, id.Length); offset += id.Length;
			var idxFlagsBuf = BitConverter.GetBytes(flags);
			Buffer.BlockCopy(idxFlagsBuf, 0, buffer, offset, idxFlagsBuf.Length); offset += idxFlagsBuf.Length; //flags
			var idxChunkOffsetBuf = BitConverter.GetBytes(chunkOffset);
			Buffer.BlockCopy(idxChunkOffsetBuf, 0, buffer, offset, idxChunkOffsetBuf.Length); offset += idxChunkOffsetBuf.Length; //Offset in file.
			var idxChunkLengthBuf = BitConverter.GetBytes(chunkLength);
			Buffer.BlockCopy(idxChunkLengthBuf, 0, buffer, offset, idxChunkLengthBuf.Length); offset += idxChunkLengthBuf.Length; //Size of data chunk excluding header size.
		}
	}
}
