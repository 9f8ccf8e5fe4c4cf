/*
 * Network-alarm and snapshot-encoding structs. PICTURE_CONFIG is embedded in VIDEO_CONFIG_NEW, so
 * its size shifts every field after it there.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    public struct NET_ALARM_CONFIG
    {
        public int dwSize;					///<结构体大小
        public int DetectOpen;				///<网络是否报警到端输出 = 0´关¡ 
        public ALARM_LINKAGE stAlarmLink;	///<报警联动功能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] reseved; 			///<保留
    }
	public struct PICTURE_CONFIG
    {
        public int dwSize;					///<结构体大小
        public int EncType;					///<码流类型
        public int EncFormat;				///<编码格式,HH_VIDEO_ENCODER
        public int Width;					///<截图的宽	
        public int Height;					///<截图的高
        /// <summary>
        /// Although private, this reserved buffer is still part of the marshalled layout and keeps
        /// the struct at its full size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)] private byte[] reseved;			///<保留
    }
}
