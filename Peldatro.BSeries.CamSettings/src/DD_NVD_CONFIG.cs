namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания полной конфигурации устройства.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_NVD_CONFIG
	{
		/// <summary>
		/// Системные параметры.
		/// </summary>
		public DD_SYSTEM_PARAM sysParam;

		/// <summary>
		/// Сетевые параметры.
		/// </summary>
		public DD_NET_CONFIG sysNet;

		/// <summary>
		/// Параметры COM-портов.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)] 
		public DD_COM_CONFIG[] sysCom;

		/// <summary>
		/// Параметры изображения.
		/// </summary>
		public DD_IMAGE_CONFIG sysImage;

		/// <summary>
		/// Пользователи.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)] 
		public DD_USER_CONFIG[] sysUser;

		/// <summary>
		/// Параметры аларм-выхода.
		/// </summary>
		public DD_ALARMOUT_CONFIG sysAlarmOut;

		/// <summary>
		/// Список PTZ-протоколов.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public DD_PROTOCOL_INFO[] YunTaiInfo;

		/// <summary>
		/// Настройки PTZ.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public DD_YUNTAI_SET[] YunTaiSet;
	}
}
