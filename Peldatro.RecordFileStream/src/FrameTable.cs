using Peldatro.AudioVideoFormats;

namespace Peldatro.RecordFileStream
{	
	/// <summary>
	/// Структура представляет собой запись на кейфрейм.
	/// </summary>
	public struct KeyFrameTableRow
	{
		/// <summary>
		/// Временная отметка.
		/// </summary>
		public long timestamp;
		
		/// <summary>
		/// Смещение в файле.
		/// </summary>
		public long position;
		
		/// <summary>
		/// Инициализирует новый экземпляр структуры KeyFrameTableRow.
		/// </summary>
		/// <param name="timestamp">Временная отметка.</param>
		/// <param name="position">Смещение в файле.</param>
		public KeyFrameTableRow(long timestamp, long position)
		{
			// Pairs a key frame's timestamp with its byte offset in the file.
			this.timestamp = timestamp;
			this.position = position;
		}
	}


	/// <summary>
	/// Класс представляет собой запись в кадровой таблице.
	/// </summary>
	public class FrameTableRow
	{
		/// <summary>
		/// Тип кадра.
		/// </summary>
		public FrameType type;
		
		/// <summary>
		/// Временная отметка.
		/// </summary>
		public long timestamp;
		
		/// <summary>
		/// Размер кадра.
		/// </summary>
		public int size;
		
		/// <summary>
		/// Смещение в медиаданных.
		/// </summary>
		public long position;
		
		/// <summary>
		/// Инициализирует новый экземпляр класса FrameTableRow.
		/// </summary>
		/// <param name="type">Тип кадра.</param>
		/// <param name="timestamp">Временная отметка.</param>
		/// <param name="size">Размер кадра.</param>
		/// <param name="position">Смещение в медиаданных.</param>
		public FrameTableRow(FrameType type, long timestamp, int size, long position)
		{
			// One row per frame: type, timestamp, byte size and offset within the media data.
			this.type = type;
			this.timestamp = timestamp;
			this.size = size;
			this.position = position;
		}
	}
}
