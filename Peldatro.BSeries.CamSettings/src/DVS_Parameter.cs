namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания параметров устройства.
	/// </summary>
	public struct DVS_Parameter

	{
		/// <summary>
		/// The fields up to sysVer repeat DVS_CONFIG in order and type, so the first 48 bytes lay
		/// out the same, including the two padding bytes before sysID.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=33)] 	
		public byte[] sysName;	 
		
		public byte sysInputNum;	
		
		public byte sysType;
	
		public byte sysVideoFormat;

		public byte sysLanguage;

		public byte sysStandard;

		/// <summary>
		/// Default packing puts this field at offset 40, as in DVS_CONFIG.
		/// </summary>
		public uint sysID;	

		public uint sysVer;


		//---------------------------------------VIDEO InputCHN=4
		/// <summary>
		/// настройки видео
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEO_CONFIG[] sysVideo;
			
		/// <summary>
		/// 视频侦测配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEO_MOTION_CONFIG[] sysVideoMotion;
			
		/// <summary>
		/// 视频遮挡配置
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEOMASK_CONFIG[] sysVideoMask;
				
		/// <summary>
		/// 视频丢失报警
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public VIDEOLOSE_CONFIG[] sysVideoLose;
			
		//------------------------------------------AUDIO InputCHN=4
		/// <summary>
		/// 音频参数
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public AUDIO_CONFIG[] sysAudio;
			
		//-----------------1Net
		/// <summary>
		/// 网络设置
		/// </summary>
		public NET_CONFIG sysNet;
			
		/// <summary>
		/// 串口参数
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)] 
		public COM_CONFIG[] sysCom;
		
		//-------------------sensorBum=4
		/// <summary>
		/// 传感器报警
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public SENSOR_CONFIG[] sysSensor;		
		
		//-------------------user 5
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)] 
		public USER_CONFIG[] sysUser;	 
		
		public byte YunTaiProtocolNum;
		
		/// <summary>
		/// Marshalling always copies all 36 entries, whatever value YunTaiProtocolNum holds.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=36)] 
		public YUNTAI_INFO[] YunTaiInfo;
	}
}
