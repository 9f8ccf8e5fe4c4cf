namespace Peldatro.BSeries.CamSettings
{
	using System;

	/// <summary>
	/// Структура, описывающая новое уведомление о срабатывании аларма.
	/// </summary>
	public struct ALARM_MSG_NOTIFY_NEW

	{
		/// <summary>
		/// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so every later offset
		/// depends on the process bitness.
		/// </summary>
		public IntPtr hLogonServer;
		
		/// <summary>
		/// ID клиента.
		/// </summary>
		public int	dwClientID;
		
		/// <summary>
		/// IP сервера.
		/// </summary>
		public int	dwServerIP;
		
		/// <summary>
		/// Порт сервера.
		/// </summary>
		public int	dwServerPort;
		
		/// <summary>
		/// Состояние аларм-выходов.
		/// </summary>
		public ALARM_STATUS_OUTPUT_NEW alarmStatus;
	}
}
