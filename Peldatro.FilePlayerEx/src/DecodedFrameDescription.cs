using System;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс описания декодированного видео-кадра.
	/// </summary>
	public class DecodedFrameDescription
	{
		/// <summary>
		/// Свойство, определяющее тип видео-потока.
		/// </summary>
		public FrameType type;
		/// <summary>
		/// Свойство, определяющее разрешение видео-потока на стороне сервера.
		/// </summary>
		public VideoResolution resolution;
		/// <summary>
		/// Свойство, определяющее результат декодирования видео-потока.
		/// </summary>
		public bool decodeSuccess;

		/// <summary>
		/// Свойство, определяющее фактическое формат данных видеопотока.
		/// </summary>
		public CommonPixelFormat pixelFormat;
		/// <summary>
		/// Null until set. The resolution field is also null by default, while dstResolution is
		/// allocated. frameTime starts at MinValue, unlike MaxValue in DecodedFrame.
		/// </summary>
		public VideoResolution OverlayResolution { get; set; }

		/// <summary>
		/// Имя файла, в котором записан видеопоток.
		/// </summary>
		public string fileName = string.Empty;

		/// <summary>
		/// Время кадра.
		/// </summary>
		public DateTime frameTime = DateTime.MinValue;

		/// <summary>
		/// Разрешение контрола, в котором отображается видеопоток.
		/// </summary>
		public VideoResolution dstResolution = new VideoResolution();
	}
}
