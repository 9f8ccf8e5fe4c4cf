namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров аларм-выхода.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DD_ALARMOUT_CONFIG
	{
		/// <summary>
		/// Включение аларм-выхода.
		/// </summary>
		public byte Open;

		/// <summary>
		/// Срабатывание по датчикам.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public byte[] SensorAlarm;

		/// <summary>
		/// Срабатывание по детектору движения.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public byte[] MotionAlarm;

		/// <summary>
		/// Срабатывание по потере видеосигнала.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public byte[] ViLoseAlarm;

		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public byte[] Reserve;
	}
}
