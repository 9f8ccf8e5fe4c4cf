namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания информации о GPS.
	/// </summary>
	public struct GPS_INFO
	{
		/// <summary>
		/// Статус работы GPS-приёмника.
		/// </summary>
		public byte bGpsOpen;
		
		/// <summary>
		/// Зарезервировано.
		/// </summary>
		public byte gpsStatus;

		/// <summary>
		/// Порт сервера.
		/// </summary>
		public ushort serverPort;

		/// <summary>
		/// IP-адрес сервера.
		/// </summary>
		public uint serverIP;

		/// <summary>
		/// Статус отображения данных GPS-приёмника на экран в поле OSD.
		/// </summary>
		public byte bGpsOSD;
		
		/// <summary>
		/// Номер платформы.
		/// </summary>
		public byte gpsPlatform;

		/// <summary>
		/// Массив, содержащий номер телефона.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=11)] 
		public byte[] phoneNum; 	

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)] 
		public byte[] res;			
	}
}
