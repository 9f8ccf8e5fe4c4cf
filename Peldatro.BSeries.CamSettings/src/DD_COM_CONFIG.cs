namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров COM-порта.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_COM_CONFIG
	{
		/// <summary>
		/// Скорость передачи данных.
		/// </summary>
		public int Baudrate;

		/// <summary>
		/// With Pack=1 this struct is exactly 8 bytes. Inside DD_YUNTAI_SET it starts unaligned at
		/// offset 34, after the 33 name bytes and YTAddr.
		/// </summary>
		public byte Databit;

		public byte Stopbit;

		public byte CheckType;

		public byte Flowctrl;
	}
}
