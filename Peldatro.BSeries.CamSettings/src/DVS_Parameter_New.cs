namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Структура для описания параметров устройства.
	/// </summary>
	public struct DVS_Parameter_New   ///< 设备参数结构
	{
		/// <summary>
		/// This field takes offsets 0–3. Together with the longer sysName it moves every header
		/// field away from its position in DVS_Parameter.
		/// </summary>
		public int dwSize;	 

		/// <summary>
		/// Because the array is 36 bytes, the four single bytes after it end at offset 44. The int
		/// fields from sysStandard on are therefore aligned without padding.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=36)] 		//4*9
		public byte[] sysName;	 

		public byte sysInputNum;	
		
		public byte sysType;

		public byte sysVideoFormat;

		public byte sysLanguage;

		/// <summary>
		/// sysStandard, sysID and sysVer are int here, while DVS_Parameter uses byte and uint. Data
		/// in this layout cannot be read through DVS_Parameter.
		/// </summary>
		public int sysStandard;

		public int sysID;	

		public int sysVer;		
	
		//---------------------------------------VIDEO InputCHN=4
		/// <summary>
		/// 视频配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEO_CONFIG_NEW[] sysVideo;	
			
		/// <summary>
		/// 视频侦测配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEOMOTION_CONFIG_NEW[] sysVideoMotion;
			
		/// <summary>
		/// 视频遮挡配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEOMASK_CONFIG_NEW[] sysVideoMask;	
			
		/// <summary>
		/// 视频丢失报警
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEOLOSE_CONFIG_NEW[] sysVideoLose;

		//------------------------------------------AUDIO InputCHN=4
		/// <summary>
		/// 音频配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 	
		public AUDIO_CONFIG[] sysAudio;
			
		//-----------------1Net
		/// <summary>
		/// 网络参数
		/// </summary>
		public NET_CONFIG sysNet;	
			
		//------------------2COM
		/// <summary>
		/// Параметры COM-порта.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)] 
		public COM_CONFIG[] sysCom;
		
		//--------------------sensorBum=4
		/// <summary>
		/// 报警参数
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public SENSOR_CONFIG_NEW[] sysSensor;	
		
		//-------------------user 5
		/// <summary>
		/// 用户配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)] 
		public USER_CONFIG[] sysUser;		
	
		/// <summary>
		/// 扩展信息配置
		/// </summary>
		public EXTINFO_CONFIG sysExtConfig;		

		/// <summary>
		/// 硬盘信息
		/// </summary>
		public DISK_INFO DiskInfo;	

		/// <summary>
		/// 定时录像
		/// </summary>
		public TIMER_RECORD_CONFIG TimerRecordCfg;
		
		/// <summary>
		/// 定时抓拍
		/// </summary>
		public TIMER_SHOOT_CONFIG TimerShootCfg;
		
		/// <summary>
		/// Marshalling always copies all 8 entries, whether or not they are in use.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)] 
		public RF_ALARM_CONFIG[] rfAlarmCfg;
			
		public	NET_ALARM_CONFIG netAlarmCfg;
		
		public	USERDATA_CONFIG	userData;		
		
		/// <summary>
		/// Количество поддерживаемых PTZ-протоколов.
		/// </summary>
		public int YunTaiProtocolNum;
		
		/// <summary>
		/// Список протоколов.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public YUNTAI_INFO[] YunTaiInfo;
		
		/// <summary>
		/// Зарезервировано.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=256)] 
		public byte[] reserved;
	}
}
