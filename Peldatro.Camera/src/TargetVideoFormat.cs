using Microsoft.Extensions.Logging;
using log4net;

namespace Peldatro.Camera
{
	/// <summary>
	/// Предоставляет форматы потока устройства
	/// </summary>
	public enum TargetVideoFormat
	{
        /// <summary>
        /// Неизвестный формат
        /// </summary>
        Unknown,
		/// <summary>
		/// MPEG2
		/// </summary>
		Mpeg2,
		/// <summary>
		/// MPEG4 H.263
		/// </summary>
		Mpeg4,
		/// <summary>
		/// MPEG4 H264
		/// </summary>
		H264,
		/// <summary>
		/// MJPEG
		/// </summary>
		Mjpeg,
        /// <summary>
		/// MPEG4 H265
		/// </summary>
		H265,
    }
}
