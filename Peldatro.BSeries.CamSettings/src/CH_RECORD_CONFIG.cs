namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров записи видео
	/// </summary>
	public struct CH_RECORD_CONFIG ///通道录像设置
	{
		/// <summary>
		/// 保留
		/// </summary>
		public ushort KeepTime;
		
		/// <summary>
		/// 保留
		/// </summary>
		public short reserve;
		
		/// <summary>
		/// 布防时间表
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public TIME_SEGMENT[] tSchTable1;

		/// <summary>
		/// 报警时间表
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public TIME_SEGMENT[] tSchTable2;
	}
}
