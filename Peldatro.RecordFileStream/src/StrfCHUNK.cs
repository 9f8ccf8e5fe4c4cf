/*
 * Reads and writes the strf chunk of an AVI stream list, which holds either a BITMAPINFOHEADER for
 * video or a WAVEFORMATEX for audio, optionally followed by codec extra data. Parse reads the
 * chunk body, decides the stream kind from its contents, marshals the bytes into the matching
 * struct and may write a corrected bit depth back to the file. ToByteArray does the reverse: it
 * emits the base chunk header, then the marshalled struct, then as much ExtraData as contentSize
 * leaves room for. The typed properties act only for the kind the chunk holds; for the other kind
 * they return null or 0 and ignore writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Peldatro.AVIWrapper.Avi;
using DirectShowLib;
using VideoSource;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Структура описывающая чанк strf
	/// https://msdn.microsoft.com/en-us/library/windows/desktop/dd783769(v=vs.85).aspx -BITMAPINFOHEADER
	/// http://www.toptal.com/java/the-java-specialists-guide-to-working-with-wav-audio -WAVEFORMATEX
	/// </summary>
	public class StrfCHUNK : CHUNK
	{
		/// <summary>
		/// Тип лежащего под strf-заголовком потока
		/// </summary>
		private StreamType streamType;
		/// <summary>
		/// Struct types and their marshalled sizes, used to set contentSize for new chunks and to
		/// find ExtraData, which starts right after the struct.
		/// </summary>
		private static Type bitmapInfoHeaderType = typeof(BITMAPINFOHEADER);
		private static Int32 bitmapInfoHeaderLength = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
		private static Type waveFormatType = typeof(WAVEFORMATEX);
		private static Int32 waveFormatLength = Marshal.SizeOf(typeof(WAVEFORMATEX));

		/// <summary>
		/// Only one of these two is meaningful, chosen by streamType; the other stays at its
		/// default value.
		/// </summary>
		private BITMAPINFOHEADER bitmapInfoHeader;
		private WAVEFORMATEX waveFormat;

		#region public properties

		public Boolean IsVideo { get { return this.streamType == StreamType.vids; } }
		public Boolean IsAudio { get { return this.streamType == StreamType.auds; } }

		public VideoResolution Resolution
		{
			get
			{
				if (!this.IsVideo)
					return null;

				return new VideoResolution(this.bitmapInfoHeader.biWidth, this.bitmapInfoHeader.biHeight);
			}

			set
			{
				if (this.IsVideo)
				{
					this.bitmapInfoHeader.biWidth = value.Width;
					this.bitmapInfoHeader.biHeight = value.Height;
					// Setting a resolution always forces 24 bits per pixel and recomputes the
					// image size, so 640 x 480 gives 640*480*24/8 = 921600 bytes.
					this.bitmapInfoHeader.biBitCount = 24;
					this.bitmapInfoHeader.biSizeImage = this.bitmapInfoHeader.biWidth * this.bitmapInfoHeader.biHeight * this.bitmapInfoHeader.biBitCount / 8;
				}
			}
		}

		public int VideoCompression
		{
			get { return this.IsVideo ? this.bitmapInfoHeader.biCompression : 0; }
			set { if (this.IsVideo) this.bitmapInfoHeader.biCompression = value; }
		}

		/// <summary>
		/// Cached conversion of waveFormat into the WaveFormatEx type; the getter builds it once,
		/// and the setter clears it so the next read reflects the new values.
		/// </summary>
		private WaveFormatEx waveFormatEx = null;
		public WaveFormatEx WaveFormatEx
		{
			get
			{
				if (!this.IsAudio)
					return null;

				if (this.waveFormatEx == null)
				{
					this.waveFormatEx = new WaveFormatEx();
					this.waveFormatEx.cbSize = (Int16)this.waveFormat.cbSize;
					this.waveFormatEx.nAvgBytesPerSec = (int)this.waveFormat.nAvgBytesPerSec;
					this.waveFormatEx.nBlockAlign = (Int16)this.waveFormat.nBlockAlign;
					this.waveFormatEx.nChannels = (Int16)this.waveFormat.nChannels;
					this.waveFormatEx.nSamplesPerSec = (int)this.waveFormat.nSamplesPerSec;
					this.waveFormatEx.wBitsPerSample = (Int16)this.waveFormat.wBitsPerSample;
					this.waveFormatEx.wFormatTag = (short)this.waveFormat.wFormatTag;
				}

				return this.waveFormatEx;
			}

			set
			{
				if (this.IsAudio)
				{
					this.waveFormat.cbSize = (UInt16)value.cbSize;
					this.waveFormat.nAvgBytesPerSec = (uint)value.nAvgBytesPerSec;
					this.waveFormat.nBlockAlign = (UInt16)value.nBlockAlign;
					this.waveFormat.nChannels = (UInt16)value.nChannels;
					this.waveFormat.nSamplesPerSec = (UInt32)value.nSamplesPerSec;
					this.waveFormat.wBitsPerSample = (UInt16)value.wBitsPerSample;
					this.waveFormat.wFormatTag = (UInt16)value.wFormatTag;
					// Drop the cached copy so the getter rebuilds it from the updated struct.
					this.waveFormatEx = null;
				}
			}
		}
		public Byte[] ExtraData { get; set; }

		#endregion

		public StrfCHUNK()
			: base("strf", "", 0)
		{

		}

		/// <summary>
		/// Конструктор для новых чанков исходя из типа потока
		/// </summary>
		public StrfCHUNK(StreamType streamType)
			: this()
		{
			// A fresh video chunk gets one plane and a biSize equal to the struct size, and either
			// kind gets contentSize equal to the struct size, so ToByteArray writes no ExtraData
			// until contentSize grows.
			this.streamType = streamType;

			switch (streamType)
			{
				case StreamType.vids:
					this.bitmapInfoHeader.biPlanes = 1;
					this.bitmapInfoHeader.biSize = StrfCHUNK.bitmapInfoHeaderLength;
					this.contentSize = StrfCHUNK.bitmapInfoHeaderLength;
					break;

				case StreamType.auds:
					this.contentSize = StrfCHUNK.waveFormatLength;
					break;
			}

			this.Size += this.contentSize;
		}

		/// <summary>
		/// Заполнение структуры из потока; тип потока определяется по содержимому чанка
		/// </summary>
		public override void Parse(Stream stream, Int32 size)
		{
			IntPtr hPtr = IntPtr.Zero;

			try
			{
				Byte[] buf = new Byte[size];
				int read = 0, n;
				while (read < buf.Length && (n = stream.Read(buf, read, buf.Length - read)) > 0) read += n;
				// Reading loops until the whole body is in, because one Read may return fewer
				// bytes; a stream that ends early raises UnexpectedChunkSizeException with the
				// count actually read.
				if (read < buf.Length) throw new UnexpectedChunkSizeException(this.FourCC, read, size);

				// Первые 4 байта BITMAPINFOHEADER - его размер, совпадающий с размером чанка
				if (size == BitConverter.ToInt32(buf, 0))
					this.streamType = StreamType.vids;
				else if (size >= waveFormatLength)
					this.streamType = StreamType.auds;
				else
					throw new UnexpectedChunkSizeException(this.FourCC, size, StrfCHUNK.waveFormatLength);

				// Video is chosen when the leading size field matches the body size; any other
				// body at least as large as WAVEFORMATEX is taken as audio, and a smaller one is
				// rejected. The bytes pass through unmanaged memory because PtrToStructure and
				// StructureToPtr work on pointers, and the block is freed in finally even when
				// parsing throws.
				hPtr = Marshal.AllocHGlobal(size);
				Marshal.Copy(buf, 0, hPtr, buf.Length);

				switch (this.streamType)
				{
					case StreamType.vids:
						this.bitmapInfoHeader = (BITMAPINFOHEADER)Marshal.PtrToStructure(hPtr, StrfCHUNK.bitmapInfoHeaderType);

						Boolean isHeaderModified = false;
						// A bit depth below 24 or above 32 is logged and replaced with 24, so
						// later readers always see a depth in that range.
						if (this.bitmapInfoHeader.biBitCount < 24 || this.bitmapInfoHeader.biBitCount > 32)
						{
							if (log.IsInfoEnabled)
								log.InfoFormat(Messages.Log_FileMetadataReconstruction, "", String.Format("{0}: {1} -> {2}", "bitmapInfoHeader.biBitCount", this.bitmapInfoHeader.biBitCount, 24));
							this.bitmapInfoHeader.biBitCount = 24;
							isHeaderModified = true;
						}

						// When the stream allows writing, the corrected header is written back
						// over the chunk body. The size-byte buffer is refreshed from unmanaged
						// memory, which changes the struct part and leaves the tail as it was. The
						// stream then steps back by the buffer length to the body start, and the
						// buffer is written and flushed.
						if (isHeaderModified && stream.CanWrite)
						{
							Marshal.StructureToPtr(this.bitmapInfoHeader, hPtr, true);
							Marshal.Copy(hPtr, buf, 0, buf.Length);
							stream.Seek(-buf.Length, SeekOrigin.Current);
							stream.Write(buf, 0, buf.Length);
							stream.Flush();
						}

						// Video was chosen because biSize equals the body size, so the trailing
						// data runs to the end of the body; a 48-byte body with a 40-byte struct
						// yields 8 bytes of ExtraData.
						if (this.bitmapInfoHeader.biSize > StrfCHUNK.bitmapInfoHeaderLength) // Если есть дополнительные данные после BITMAPINFOHEADER
						{
							this.ExtraData = new Byte[this.bitmapInfoHeader.biSize - StrfCHUNK.bitmapInfoHeaderLength];
							Buffer.BlockCopy(buf, StrfCHUNK.bitmapInfoHeaderLength, this.ExtraData, 0, this.ExtraData.Length);
						}
						break;

					case StreamType.auds:
						this.waveFormat = (WAVEFORMATEX)Marshal.PtrToStructure(hPtr, StrfCHUNK.waveFormatType);
						// Audio extra data is taken only when cbSize is positive and fits in the
						// bytes after the struct; otherwise ExtraData keeps whatever value it had.
						if (this.waveFormat.cbSize > 0 && this.waveFormat.cbSize <= (size - StrfCHUNK.waveFormatLength) &&
							this.waveFormat.wFormatTag != 0xFFFF)  //у этих данных нет доп.параметров
						{
							this.ExtraData = new Byte[this.waveFormat.cbSize];
							Buffer.BlockCopy(buf, StrfCHUNK.waveFormatLength, this.ExtraData, 0, this.waveFormat.cbSize);
						}
						break;
				}

				// contentSize records the body as read, extra data included, and Size grows by
				// that amount on top of the size the base constructor set.
				this.contentSize = size;
				this.Size += this.contentSize;
			}
			finally
			{
				if (hPtr != IntPtr.Zero)
					Marshal.FreeHGlobal(hPtr);
			}
		}

		public override Byte[] ToByteArray()
		{
			using (var ms = new System.IO.MemoryStream())
			{
				var buf = base.ToByteArray();
				ms.Write(buf, 0, buf.Length);

				IntPtr hPtr = IntPtr.Zero;

				try
				{
					// Number of struct bytes to write; it stays 0 for a stream type that is
					// neither video nor audio, and then only the base header is emitted.
					Int32 reserverBytes = 0;

					switch (this.streamType)
					{
						case StreamType.vids:
							reserverBytes = Marshal.SizeOf(this.bitmapInfoHeader);
							hPtr = Marshal.AllocHGlobal(reserverBytes);
							Marshal.StructureToPtr(this.bitmapInfoHeader, hPtr, true);
							break;

						case StreamType.auds:
							reserverBytes = Marshal.SizeOf(this.waveFormat);
							hPtr = Marshal.AllocHGlobal(reserverBytes);
							Marshal.StructureToPtr(this.waveFormat, hPtr, true);
							break;
					}

					if (reserverBytes > 0)
					{
						buf = new Byte[reserverBytes];
						Marshal.Copy(hPtr, buf, 0, reserverBytes);
						ms.Write(buf, 0, buf.Length);

						// ExtraData is cut to the space contentSize leaves after the struct: with
						// contentSize 48, a 40-byte struct and 20 bytes of ExtraData, 8 bytes are
						// written.
						if (this.ExtraData != null && this.contentSize > reserverBytes)
							ms.Write(this.ExtraData, 0, Math.Min(this.ExtraData.Length, this.contentSize - reserverBytes));
					}
				}
				finally
				{
					if (hPtr != IntPtr.Zero)
						Marshal.FreeHGlobal(hPtr);
				}

				return ms.ToArray();
			}
		}

	}

}
