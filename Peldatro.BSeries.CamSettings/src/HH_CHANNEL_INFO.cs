/*
 * Holds the state of one channel connection in native field order: server address, port and
 * credentials, client id and status, version and ids, multicast target, stream format, and a
 * stream callback with its context pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>  
    /// Имя структуры: HH_CHANNEL_INFO  
    /// Описание: Информация о канале и компрессии  
    /// </summary>  
    public struct HH_CHANNEL_INFO
    {
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so every later offset
        /// depends on the process bitness.
        /// </summary>
        public IntPtr hOpenChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] szServerIP;
        public uint nServerPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] szDeviceName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserPassword;
        public int dwClientID;
        public VideoSource.CONNECT_STATUS openStatus;
        public uint nVersion;
        public uint nOpenID;
        public uint nPriority;
        public uint nOpenChannelNo;
        public uint nMulticastAddr;
        public uint nMulticastPort;
        public VideoSource.HHAV_INFO avInformation;
        public VideoSource.ENCODE_VIDEO_TYPE encodeVideoType;
        public VideoSource.NET_PROTOCOL_TYPE protocolType;
        /// <summary>
        /// Marshalled as a native function pointer; keep the delegate referenced while native code
        /// may call it, or the garbage collector can collect it.
        /// </summary>
        public VideoSource.ChannelStreamCallback funcStreamCallback;
        public IntPtr pCallbackContext;
        public int dwDeviceID;
    }
}
