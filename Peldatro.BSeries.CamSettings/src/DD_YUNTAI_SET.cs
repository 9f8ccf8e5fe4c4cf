namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания настроек PTZ.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_YUNTAI_SET
	{
		/// <summary>
		/// Имя протокола.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 
		public byte[] Name;

		/// <summary>
		/// Адрес PTZ-устройства.
		/// </summary>
		public byte YTAddr;

		/// <summary>
		/// Параметры COM-порта.
		/// </summary>
		public DD_COM_CONFIG ComSet;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public byte[] nReserved;
	}
}
