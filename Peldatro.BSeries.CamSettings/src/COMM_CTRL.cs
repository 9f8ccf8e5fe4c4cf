namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Структура, описывающая данные управления COM.
	/// </summary>
	public struct COMM_CTRL

	{
		/// <summary>
		/// Номер COM-порта.
		/// </summary>
		public byte COMMNo;
		
		/// <summary>
		/// Конфигурация COM-порта.
		/// </summary>
		public COM_CONFIG COMConfig;

		/// <summary>
		/// Длина данных.
		/// </summary>
		public ushort DataLength;

		/// <summary>
		/// Данные для управления COM-портом.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=256)] 
		public byte[] Data;
	}
}
