/*
 * Describes an opened recording file for native calls: the client id and channel, protocol, device
 * name, an embedded HH_FILE_INFO with the file and server details, open mode, socket timeout, file
 * size, time range and encoder types.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Информация об открытом файле
    /// </summary>
    public struct HHOPEN_FILE_INFO
    {
        public uint dwClientID;
        public uint nOpenChannel;
        public VideoSource.NET_PROTOCOL_TYPE protocolType;
        /// <summary>
        /// A fixed 33-byte buffer laid inline; the array must hold 33 elements when it is
        /// marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] szDeviceName;
        public HH_FILE_INFO hhFile;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] szOpenMode;
        public uint dwSocketTimeOut;
        public uint dwFileSize;
        public uint dwStartTime;
        public uint dwEndTime;
        public uint nVideoEncodeType;
        public uint nAudioEncodeType;
    }
}
