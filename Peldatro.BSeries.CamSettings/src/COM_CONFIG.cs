namespace Peldatro.BSeries.CamSettings
{
	/// <summary>
	/// Структура для описания параметров в COM-порта.
	/// </summary>
	public struct COM_CONFIG

	{
		/// <summary>
		/// Скорость передачи данных.
		/// </summary>
		public int Baudrate;

		/// <summary>
		/// Four one-byte fields follow the int, which makes the struct 8 bytes with no padding.
		/// </summary>
		public byte Databit;
	
		public byte Stopbit;

		public byte CheckType;

		public byte Flowctrl;
	}
}
