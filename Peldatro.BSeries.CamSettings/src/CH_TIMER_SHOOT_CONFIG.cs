namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания таймерной съемки кадров
	/// </summary>
	public struct CH_TIMER_SHOOT_CONFIG///通道定时抓拍设置
	{
		/// <summary>
		/// 保留
		/// </summary>
		public ushort KeepTime;
		
		/// <summary>
		/// 0:普通抓拍   获取方式： & 0xF),1:预抓帧率              & 0xF0)>>4
		/// </summary>
		public short ShootSaveMode;

		/// <summary>
		/// 抓拍张数
		/// </summary>
		public int ShootNum;

		/// <summary>
		/// 抓拍间隔
		/// </summary>
		public float ShootInterval;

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
