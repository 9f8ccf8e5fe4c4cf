/*
 * Mirrors the 156-byte search reply exactly: Pack = 1 puts every field directly after the previous
 * one, so offsets run 0, 4, 8…28 for the five addresses, 28 to 36 for the four ports, 36 to 44 for
 * MAC and reserve, then the three strings to 156.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Данные ответа устройства на поиск (HHNET_SEARCH_SERVER), 156 байт без выравнивания, little-endian;
    /// IP-адреса - 4 байта в порядке записи адреса (192.0.2.2 = C0 00 02 02), строки - ASCII/UTF-8, дополненные нулями.
    /// Раскладка по смещениям описана у <see cref="DeviceFinder"/>.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SEARCH_SERVER_INFO
    {
        /// <summary>
        /// These constants are also the SizeConst of the string arrays, so changing one moves every
        /// later offset and the total size.
        /// </summary>
        public const int NameLength = 40;
        public const int FirmwareLength = 32;
        public const int UUIDLength = 40;

        public int nDeviceType;                                                 // DVS_MACHINE_TYPE
        public int nDeviceID;
        /// <summary>
        /// Octets are in dotted order, byte 0 first; an array of any other length fails to marshal
        /// back into this layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] SubNetMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] DNSHostIP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] MultiCastIPAddr;
        public ushort WebPortNo;
        public ushort ComPortNo;                                                // порт SDK (данных)
        public ushort MultiCastPortNo;
        public ushort ChannelCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] MAC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] reserve;
        /// <summary>
        /// Zero-padded raw bytes rather than strings, so readers must cut at the first zero
        /// themselves.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NameLength)] public byte[] DeviceName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FirmwareLength)] public byte[] FirmwareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = UUIDLength)] public byte[] UUID;
    }
}
