using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.DeviceStreamReceptionInterface;

namespace Peldatro.CameraStream
{
	/// <summary>
	/// Расширенное разделение потоков
	/// </summary>
	[Serializable]
	public class StreamFrame : BaseFrame
	{
		public int totalLength = 0;
		protected int frameLength = 0;

		public bool IsCompleted { get { return length == frameLength; } }

		/// <summary>
		/// Тип фрейма(определя по content)
		/// </summary>
		public override FrameType Type 
		{ 
			get
			{
				if (IsVideo && VideoFormat != StreamFormat.NONE)
				{
					if (VideoFormat == StreamFormat.SUNRISE_AVC_PSEUDOMJPEG)
						return type;

					return Peldatro.AudioVideoFormats.Video.GetFrameType(VideoFormat, content, length);
				}
				else if (IsAudio)
					return FrameType.Audio;
				return type;
			} 
			set { base.Type = value; } 
		}

		/// <summary>
		/// Маркер конца строки
		/// </summary>
		protected byte[] lineDelimiter = new byte[] { (byte)0x0D, (byte)0x0A };

		/// <summary>
		/// Длина маркера конца строки
		/// </summary>
		protected int lineDelimiterLength = 2;

		/// <summary>
		/// Конвертер байт
		/// </summary>
		protected Decoder byteConverter = (new System.Text.ASCIIEncoding()).GetDecoder();

		/// <summary>
		/// Конструктор
		/// </summary>
		public StreamFrame()
			: base()
		{
			VideoFormat = StreamFormat.NONE;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="content"></param>
		/// <param name="length"></param>
		/// <param name="type"></param>
		/// <param name="frameTime"></param>
		public StreamFrame(byte[] content, int length, FrameType type, DateTime frameTime)
			: base()
		{
			isByteArrValid = true;
			this.content = content;
			this.length = length;
			this.type = type;
			this.frameTime = frameTime;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="content"></param>
		/// <param name="length"></param>
		/// <param name="type"></param>
		/// <param name="timeStamp"></param>
		public StreamFrame(byte[] content, int length, FrameType type, uint timeStamp)
			: base()
		{
			isByteArrValid = true;
			this.content = content;
			this.length = length;
			this.type = type;
			this.timeStamp = timeStamp;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="totalLength"></param>
		/// <param name="videoFormat"></param>
		public StreamFrame(int totalLength, StreamFormat videoFormat)
			: base()
		{
			this.totalLength = totalLength;
			this.content = new byte[this.totalLength];

			this.length = 0;
			isByteArrValid = true;
			this.VideoFormat = videoFormat;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="content"></param>
		/// <param name="type"></param>
		/// <param name="timeStamp"></param>
		public StreamFrame(byte[] content, string type, uint timeStamp)
		{
			isByteArrValid = true;
			this.content = content;
			this.length = content.Length;
			this.frameType = type;
			this.timeStamp = timeStamp;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="content"></param>
		/// <param name="type"></param>
		/// <param name="length"></param>
		/// <param name="timeStamp"></param>
		/// <param name="frameTime"></param>
		public StreamFrame(byte[] content, string type, int length, uint timeStamp, DateTime frameTime)
		{
			isByteArrValid = true;
			this.content = content;
			this.length = length;
			this.frameType = type;
			this.timeStamp = timeStamp;
			this.frameTime = frameTime;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="contentPtr"></param>
		/// <param name="length"></param>
		/// <param name="type"></param>
		/// <param name="frameTime"></param>
		/// <param name="timeStamp"></param>
		public StreamFrame(IntPtr contentPtr, int length, FrameType type, DateTime frameTime, UInt32 timeStamp)
		{
			isByteArrValid = false;
			this.contentPtr = Marshal.AllocHGlobal(length);
			this.contentPtrLength = length;
			ToolsClass.memcpy(this.contentPtr, contentPtr, length);

			this.length = this.frameLength = length;
			this.type = type;
			this.timeStamp = timeStamp;
			this.frameTime = frameTime;
		}
		
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="contentPtr">Указатель на блок памяти контента</param>
		/// <param name="length">Размер блока контента</param>
		/// <param name="type">Тип фрейма</param>
		/// <param name="timeStamp"></param>
		/// <param name="frameTime"></param>
		/// <param name="streamFormat"></param>
		/// <param name="stride">(stride) количество байт в строке пикселей; stride = |width| * bpp, где bpp = 3 для RGB бит/пиксель, 2 для UYVY, 1.5 для YUV</param>
		public StreamFrame(IntPtr contentPtr, int length, FrameType type, DateTime frameTime, UInt32 timeStamp, StreamFormat streamFormat, int stride)
			: this(contentPtr, length, type, frameTime, timeStamp)
		{
			this.videoFormat = streamFormat;
			this.stride = stride;
		}

		/// <summary>
		/// Конструктор копирования
		/// </summary>
		/// <param name="source"></param>
		protected StreamFrame(StreamFrame source)
			: base(source)
		{ }

		/// <summary>
		/// Добавить данные к телу фрейма
		/// </summary>
		/// <param name="buffer">Буффер для добавления</param>
		/// <param name="offset">Отступ в буффере</param>
		/// <param name="length">Кол-во добавляемых байт</param>
		public void AddToBody(byte[] buffer, int offset, int length)
		{
			if (buffer != null && offset + length <= buffer.Length)
			{
				if (this.content == null || this.length + length > this.content.Length)
				{
					Array.Resize(ref this.content, this.length + length);
				}

				Buffer.BlockCopy(buffer, offset, this.content, this.length, length);
				this.length += length;
			}
		}

		/// <summary>
		/// Функция разбора полученного кадра
		/// </summary>
		/// <param name="buffer">Буфер с кадром</param>
		/// <param name="offset">Отступ в буфере</param>
		/// <param name="length">Длина данных в буфере</param>
		/// <param name="withoutLineParsing">Не разбирать строки описания кадра</param>
		public virtual void ParsingBuffer(byte[] buffer, int offset, int length, bool withoutLineParsing = false)
		{
			int bufEnd = offset + length;
			if (bufEnd == 0) // Обязательно оставляем эту строку
				return;

			int index = offset;
			if (!withoutLineParsing)
			{
				// Получили буфер в виде однобайтовых символов
				// Нашли разделитель.
                int i = buffer.Find(this.lineDelimiter, index, bufEnd - index + 1);
				while (i != -1)
				{
					if (i == index) // Это пустая строка.
					{
						index += this.lineDelimiterLength;
					}
					else // Размер строки.
					{
						bool descriptorComplete = SetDescriptor(buffer, index, i - index);
						if (descriptorComplete)
							index = i + this.lineDelimiterLength;

						// Если описание кадра завершено,
						// то проходим по циклу до
						// записи блока данных
						if (descriptorComplete == false)
							break;
					} // Разобрали строку

                    i = buffer.Find(this.lineDelimiter, index, bufEnd - index);
				} // Закончили разбор строк
			}

			if ((bufEnd - index) > 0)
				AddToBody(buffer, index, length + offset - index);
		}

		/// <summary>
		/// Функция парсинга строки описания кадра
		/// </summary>
		/// <param name="buffer">Буффер</param>
		/// <param name="leftMarker">Левый маркер</param>
		/// <param name="markedLength">Длина строки</param>
		public bool SetDescriptor(byte[] buffer, int leftMarker, int markedLength)
		{
			bool result = true;

			string line = Encoding.UTF8.GetString(buffer, leftMarker, markedLength);
			// Разбираем строки Content-Type и Content-Length
			if (line.Contains("Content-Type"))
			{
				this.frameType = line.Substring(line.IndexOf(":") + 1).Trim();
			}
			else if (line.Contains("Content-Length"))
			{
				this.frameLength = Convert.ToInt32(line.Substring(line.IndexOf(":") + 1));
			}
			else
			{
				result = false;
			}

			return result;
		}


		/// <summary>
		/// Устанавливает дескриптор фрейма
		/// </summary>
		/// <param name="frameType"></param>
		/// <param name="frameLength"></param>
		/// <param name="timeStamp"></param>
		/// <param name="ratioTimeStamp"></param>
		/// <param name="frameTime"></param>
		public void SetDescriptor(String frameType, int frameLength, uint timeStamp, float? ratioTimeStamp, DateTime frameTime)
		{
			this.Clear();

			this.frameType = frameType;
			this.frameLength = frameLength;
			this.timeStamp = timeStamp;
			this.frameTime = frameTime;
			this.RatioTimestamp = ratioTimeStamp;

			if (this.content == null)
				this.content = new byte[this.frameLength];
			if (this.content != null && this.content.Length < this.frameLength)
				Array.Resize(ref this.content, this.frameLength);
		}

		/// <summary>
		/// Очищает значения полей
		/// </summary>
		public void Clear()
		{
			this.length = this.frameLength = 0;
			this.frameType = "";
			this.type = FrameType.Unknown;
		}

		#region --------------------- Методы копирования и освобождения ---------------------

		/// <summary>
		/// Копирует данные фрейма в указанный фрейм
		/// </summary>
		/// <param name="target">Фрейм назначения</param>
		/// <param name="contentDuplicate">Копировать содержимое</param>
		public override void CopyTo(BaseFrame target, bool contentDuplicate = true)
		{
			base.CopyTo(target, contentDuplicate);
			StreamFrame t = target as StreamFrame;
			if (t != null)
			{
				t.totalLength = this.totalLength;
				t.frameLength = this.frameLength;
				t.VideoFormat = this.VideoFormat;
				t.type = this.Type;
			}
		}

		/// <summary>
		/// Создает копию фрейма
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return new StreamFrame(this);
		}

		/// <summary>
		/// Освобождение памяти
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Clear();
		}

		#endregion
	}
}
