namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров таймерной записи
	/// </summary>
	public struct CH_TIMER_RECORD_CONFIG///通道定时录像设置
	{
			
		/// <summary>
		/// 保留
		/// </summary>
		public ushort KeepTime;
			
		/// <summary>
		/// 0:普通录像   获取方式： & 0xF),1:预录时间（秒）              & 0xF0)>>4
		/// </summary>
		public ushort RecordSvaeMode;
			
		/// <summary>
		/// 保留
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)] 
		public int[] reserve;
			
		/// <summary>
		/// 布防时间表
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public TIME_SEGMENT_NEW[] tSchTable1;
			
		/// <summary>
		/// 报警时间表
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public TIME_SEGMENT_NEW[] tSchTable2;
	}
}
