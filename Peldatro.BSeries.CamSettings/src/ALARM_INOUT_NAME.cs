namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Структура для настроек имен аларм-входов и аларм-выходов
	/// </summary>
	public struct ALARM_INOUT_NAME

	{
		// Имя входа 
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=72)]
		public byte[] alarmInName;

		// Имя выхода
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=72)]
		public byte[] alarmOutName;
	}
}
