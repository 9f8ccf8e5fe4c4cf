namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания дополнительных информационных параметров устройства.
	/// </summary>
	public struct EXTINFO_CONFIG

	{
		public int nSize;	 												///< 结构体大小 

		public NTP_CONFIG		ntpConfig; 								///<NTP配置参数
		
		public UPNP_CONFIG		upnpConfig; 								///<UPNP配置参数
		
		public MAIL_CONFIG	mailConfig;		 						///<邮件配置参数
		
		public ALARM_INOUT_NAME alarmInOutName;					///<alarm-in或alarm-out名字
				
		public WF_NET_CONFIG wfConfig;								///<WIFI网络配置参数
		
		public SEND_DEST sendDest;									///<由dvs主动发送数据到的目的地：<1>JD/T1078,<2>GPS
		
		public AUTO_RESET_TIME autoResetTime;						///<自动恢复参数设置时间

		/// <summary>
		/// From this member on the layout differs from EXTINFO_CONFIG_NEW. The two structs share
		/// offsets only up to and including autoResetTime.
		/// </summary>
		public RECORD_CONFIG recordConfig;							///通道录像设置

		public DISK_INFO diskInfo;										///硬盘信息
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=28)] 
		public byte[] reserve;					 
	}
}
