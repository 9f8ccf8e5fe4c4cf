/*
 * Groups the extended settings blocks. The first eight members match EXTINFO_CONFIG, but this
 * struct ends with media server and GPS blocks and a 16-byte reserve. With no StructLayout
 * attribute, members marshal sequentially in the order they are declared.
 */
namespace Peldatro.BSeries.CamSettings
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Структура для описания дополнительных информационных параметров устройства.
	/// </summary>
	public struct EXTINFO_CONFIG_NEW

	{
		public int nSize;	 		

		public NTP_CONFIG ntpConfig; 								

		public UPNP_CONFIG upnpConfig; 								

		public	MAIL_CONFIG	mailConfig;		 						

		public	ALARM_INOUT_NAME alarmInOutName;					

		public WF_NET_CONFIG wfConfig;								

		public SEND_DEST sendDest;	
		
		public AUTO_RESET_TIME autoResetTime;			
		
		public MEDIA_SERVER mediaServer;	
			
		public GPS_INFO gpsInfo;								
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)] 
		public byte[] reserve;					 
	}
}
