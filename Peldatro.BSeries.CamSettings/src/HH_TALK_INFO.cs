/*
 * Holds one talk session for native calls: server handle, address, port and credentials, version
 * and machine type, logon status, and the audio encode type, channels, bits and samples.
 */
using System;
using System.Runtime.InteropServices;
using VideoSource;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// 文件结构: HH_TALK_INFO
    /// 描述: 对讲
    /// </summary>
    public struct HH_TALK_INFO
    {
        /// <summary>
        /// IntPtr size follows the process bitness, which shifts the offset of every later field.
        /// </summary>
        public IntPtr hServer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] szServerIP;
        public uint nServerPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] szDeviceName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] szUserPassword;
        public uint version;
        public uint nMachineType;
        public CONNECT_STATUS logonStatus;
        public uint nAudioEncodeType;
        public uint nAudioChannels;
        public uint nAudioBits;
        public uint nAudioSamples;
    }
}
