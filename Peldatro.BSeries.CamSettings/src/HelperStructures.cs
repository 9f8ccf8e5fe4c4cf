using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings {
    /// <summary>
    /// Pack = 4 aligns the function pointer after the 16-byte inner block and the 4-byte client id;
    /// changing the pack or field order shifts every offset the native side reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HHOPEN_FILE_INFO_EX {
        public INNER_OPEN_FILE_INFO_EX inner_ofi;
        public UInt32 dwClientID;

        /// <summary>
        /// The delegate is marshalled as a raw function pointer, so the managed instance must stay
        /// referenced while native code may still call it.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public NetPlayCallback funcNetRePlayCallback;

        /// <summary>
        /// Marshalled inline as exactly 4 bytes; the array must hold 4 elements when the struct is
        /// passed to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] pCallbackContext;
    }

    /// <summary>
    /// Pack = 1 keeps this block at exactly 16 bytes: four single bytes, then three 4-byte ints
    /// with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct INNER_OPEN_FILE_INFO_EX {
        public byte nOpenChannel;
        public byte nSubChannel;
        public byte nPlayMode;
        public byte nPlaySpeed;
        public int nRecType;
        public int tmStart;
        public int tmEnd;
    }

    public delegate int NetPlayCallback(
            IntPtr hOpenChannel, /*channel number*/
            IntPtr pStreamData, /*pointer to received packet*/
            bool bStream, /* 0 - begin and end of transferring packet,1 - transferring*/
            int nDataLen, /* data length*/
            UInt32 dwClientID, /*user transferring parameter*/
            IntPtr pContext /*pContext*/
        );


    /// <summary>
    /// No StructLayout attribute, so default sequential layout applies; fields and inline array
    /// sizes must match the native struct byte for byte.
    /// </summary>
    public struct VPN_CONFIG {
        public ushort nSize;//结构体大小                 
        public byte nVpnOpen;//是否使用VPN,--
        public byte res1; //未用
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szVpnSvr;//VPN服务器地址----
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szUsr; //用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szPsw; //密码
        public UInt32 nVpnIp; //IP地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] res;//未用，保留扩展
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct _HH_PIC_HEAD {
        public byte picZero; //pack boundary sign
        public byte picType; // JPEG qulity 
        public UInt16 picSize; //picture size(not include picture heade), for example, the head size is 1024, then picSize is 1023
        public UInt16 picWidth; //picture width
        public UInt16 picHeight; //picture height
        public UInt32 nTimestamp;//timestamp
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct _NET_PACKET_PIC {
        public _NET_PIC_HEAD packetHead;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] packetData; //data size at <= 1024 
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct _NET_PIC_HEAD {
        public UInt32 nNetFlag;
        public UInt32 nFrameNo; //picture seq no
        public Int32 nPakcetNo; //No. packet currently
        public Int32 nPakcetCount; //total count of packet for current frame
        public _HH_PIC_HEAD frameHead;
        public Int32 nBufferSize;
    };
}
