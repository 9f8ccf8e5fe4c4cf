/*
 * Marshalling definitions for encoder stream control, a dome camera's image and motion settings,
 * and the recording-trigger bit set. None of the structs carries a StructLayout attribute, so
 * default sequential layout applies: field order, field types and the fixed SizeConst arrays set
 * the byte image passed to native code. HH_VENC_CTRL_ST is also embedded twice in
 * VIDEO_CONFIG_NEW, so its layout feeds that struct's layout too.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    public struct HH_VENC_CTRL_ST
    {
        public int Open; //是否打开码流 0:关闭 1:打开
        public int EncType;//码流类型 0:实时压缩码流  1:实时原始码流
        public int EncFormat; //编码格式,HH_VIDEO_ENCODER
        public int Width; //视频宽度
        public int Height;//视频高度
        public int KeyInterval;//关键帧间隔
        /// <summary>
        /// With units of 8 Kbit, a value of 256 requests 2048 Kbit per second.
        /// </summary>
        public int Bitrate;//每秒带宽,单位：8Kbit
        public float FrameRate;//帧率, 单位：帧数/s
        public int BitflowType;//码流控制方式, 0:定码流 1:变码流
        public int Qulity;//图像质量,取值范围[0,5],5为最好,默认值3
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 8)] public int[] Reserved; //保留
    }

    /// <summary>
    /// The enum is backed by ushort, but the EncFormat fields hold its value as int, so convert
    /// when reading or writing them.
    /// </summary>
    public enum HH_VIDEO_ENCODER : ushort
    {
        HH_VENC_NONE = 0,
        HH_VENC_H264 = 1,
        HH_VENC_MPEG4 = 2,
        HH_VENC_MJPEG = 3,
        HH_VENC_JPEG = 4,
        HH_VENC_H265 = 5
    }

    public struct HH_DOOM_CONFIG
    {
        public int dwSize;
        public byte bZoomSpeed;
        public byte bFocusManl;
        public byte bIrisCtrl;
        public byte bAWB;
        public ushort nAWBRed;
        public ushort nAWBBlue;
        public byte bBLC;
        public byte nBLCValue;
        public byte bWDRMode;
        public byte bMirror;
        public byte bImageMode;
        public byte bIRCFMode;
        public byte bIRLight;
        public byte nPgmAE;
        public int nShutterPriValue;
        public int nExposurePriValue;
        public int nAGCPriValue;
        public byte nVideoHZ;
        public byte bAutoFlip;
        public byte bAutoSpeed;
        public byte bManualLimit;
        public byte bScanLimit;
        public byte bAux1;
        public byte bAux2;
        public byte nHSpeed;
        public byte nVSpeed;
        public byte nWatchMode;
        public byte nWatchTime;
        public byte nReserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public HH_DOOM_AUTOSCAN[] szDoomAutoScan;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public TIME_SEGMENT_NEW[] tSchTable;
        /// <summary>
        /// With the default ANSI char set each char marshals as one byte, so this array reserves 52
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52)] public char[] szReserved;
    }

    [Flags]
    public enum HIDISK_RECTYPE_EX : uint
    {
        HIDISK_RECTYPE_NONE = 0,				///<不启动任何录像类型
        HIDISK_RECTYPE_SENSOR = 0x00000001,		///<是否启动接入式传感器录像
        HIDISK_RECTYPE_MOTION = 0x00000002,		///<是否启动移动侦测录像
        HIDISK_RECTYPE_VILOST = 0x00000004,		///<是否启动视频丢失录像
        HIDISK_RECTYPE_RFALM = 0x00000008,		///<是否启动无线报警录像
        HIDISK_RECTYPE_NETALM = 0x00000010,		///<是否启动网络报警录像
        HIDISK_RECTYPE_TIMER = 0x00000020,		///<是否启动定时录像
        HIDISK_RECTYPE_MANUAL = 0x00000040,		///<是否启动手工录像
        /// <summary>
        /// ALL sets the low eight bits, which covers the seven trigger flags above it but not
        /// PREREC or PHOTO in the top two bits. For example, SENSOR | TIMER is 0x21.
        /// </summary>
        HIDISK_RECTYPE_ALL = 0x000000FF,		///<启动以上所有录像类型
        HIDISK_RECTYPE_PREREC = 0x40000000,		///<是否启动预录功能
        HIDISK_RECTYPE_PHOTO = 0x80000000		///<是否启动图片报警
    }
}
