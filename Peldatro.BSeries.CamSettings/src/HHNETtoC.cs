/*
 * Declares the command codes and fixed-layout structures that are marshaled between managed and
 * native code for a network protocol. _COMM_HEAD carries a command code from _HHNET_CMD_TYPE plus
 * six 32-bit fields. YUNTAI_INFO holds a 33-byte inline name followed by a COM_CONFIG.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
	public enum _HHNET_CMD_TYPE
	{ 
		HHNET_LOGON_SERVER,
		HHNET_KEEP_ALIVE ,
		HHNET_UPDATE_FILE ,
		HHNET_TALKBACK,
		HHNET_TALKBACK_STOP,
		HHNET_SEARCH_SERVER,
		HHNET_CONFIG_SERVER ,
		HHNET_MODIFY_MAC,
		HHNET_ALARM_STATUS ,
		HHNET_OPEN_MULTICHANNEL ,
		HHNET_CLOSE_MULTICHANNEL ,
		HHNET_CLOSE_UDPCHANNEL ,
		HHNET_BROAD_SELF ,
		HHNET_SEND_SELF ,
		HHNET_CONNECT_CENTER ,
		HHNET_LOGON_CENTER ,
		HHNET_PREVIEW_CENTER ,
		HHNET_TALK_CENTER ,
		HHNET_BROADCAST_CENTER ,
		HHNET_VIEWPUSH_CENTER ,
		HHNET_SENSOR_PIC ,
		HHNET_COMM_DATA ,
		HHNET_CS_PREVIEW_CLOSE ,
		HHNET_FILE_OPEN ,
		HHNET_FILE_CLOSE ,
		HHNET_FILE_READ ,
		HHNET_FILE_WRITE ,
		HHNET_FILE_SEEK ,
		HHNET_FILE_TELL ,
		HHNET_FILE_EOF ,
		HHNET_REC_STOP_SEARCH ,
		HHNET_REC_SEARCH_NVS ,
		HHNET_REC_SEARCH_FILE ,
		HHNET_READ_FIRST_FRAME ,
		HHNET_READ_NEXT_FRAME ,
		/// <summary>
		/// The explicit 50 leaves codes 35 to 49 unassigned. The members above count up from 0, so
		/// inserting or reordering any of them changes every later code.
		/// </summary>
		HHNET_REC_SEARCH_FILE_NEW = 50,
		HHNET_FILE_OPEN_NEW,
		HHNET_FILE_SEEK_NEW,
		HHNET_FILE_SPEED,
		HHNET_FILE_STEP,
		HHNET_NETREPLAY_STREAM,
		HHNET_NETREPLAY_DATA,
		HHNET_NETREPLAY_END,
		HHNET_LOGON_NETPLAY,
		HHNET_RESEND = 99 , //99
		HHNET_ALARM_LOST,   //100
		HHNET_ALARM_LOST_NEW,   //101
		HHNET_ALARM_STATUS_NEW,   //102
		HHNET_REQUEST_PIC ,       //103
		HHNET_GPS_STATUS,          //104
	};

		[StructLayout(LayoutKind.Sequential)]
		public struct _COMM_HEAD 
		{
			public UInt32 nFlag;
			/// <summary>
			/// The enum's underlying type is int, so this field takes four bytes and the whole
			/// header is 28 bytes with no padding.
			/// </summary>
			public _HHNET_CMD_TYPE nCommand;
			public Int32 nLogonID;
			public Int32  nPriority;
			public Int32  nMisc;
			public UInt32 nErrorCode;
			public UInt32 nBufSize;
		};
    [StructLayout(LayoutKind.Sequential)]
	public struct YUNTAI_INFO
	{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public byte [] Name;
			COM_CONFIG ComSet;
	};
}
