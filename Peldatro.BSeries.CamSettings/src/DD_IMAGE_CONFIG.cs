namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров изображения.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_IMAGE_CONFIG
	{
		/// <summary>
		/// Яркость.
		/// </summary>
		public byte Bright;

		/// <summary>
		/// Оттенок.
		/// </summary>
		public byte Shades;

		/// <summary>
		/// Контраст.
		/// </summary>
		public byte Contrast;

		/// <summary>
		/// Насыщенность.
		/// </summary>
		public byte Saturate;

		/// <summary>
		/// Яркость меню.
		/// </summary>
		public byte MenuBright;
	}
}
