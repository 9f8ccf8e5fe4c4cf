/*
 * Declares the native memory layout of an extended device block: an int, then nine nested setting
 * structs in declared order, then padding.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
	[StructLayout(LayoutKind.Sequential)]
	public struct EXTINFO_CONFIG
	{
		public int nSize;
		public NTP_CONFIG ntpConfig;
		public UPNP_CONFIG upnpConfig;
		public MAIL_CONFIG mailConfig;
		public ALARM_INOUT_NAME alarmInOutName;
		public WF_NET_CONFIG wfConfig;
		public SEND_DEST sendDest;
		public AUTO_RESET_TIME autoResetTime;
		public RECORD_CONFIG recordConfig;
		public DISK_INFO diskInfo;
		/// <summary>
		/// The 28 reserve bytes are inlined; a managed array of any other length fails to marshal.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
		public byte[] reserve;
	}
}
