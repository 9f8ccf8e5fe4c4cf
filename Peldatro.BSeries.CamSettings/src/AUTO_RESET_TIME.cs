namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Структура для описания параметров автоматического сброса на заводские настройки.
	/// </summary>
	public struct AUTO_RESET_TIME

	{
			
		/// <summary>
		/// Включение/выключение автоматического сброса параметров
		/// </summary>
		public byte open;
			

		/// <summary>
		/// секунда
		/// </summary>
		public byte second;

		/// <summary>
		/// минута
		/// </summary>
		public byte minute;
			
		/// <summary>
		/// час
		/// </summary>
		public byte hour;
			
		/// <summary>
		/// день недели
		/// </summary>
		public byte week;
			
		/// <summary>
		/// зарезервировано
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)] 
		public byte[] res;
	}
}
