/*
 * Lays out a WiFi network configuration for native marshaling. With default packing every field
 * lands naturally aligned and the structure totals 128 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// WiFi конфигурация
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WF_NET_CONFIG
    {
        public int dwSize;
        public Int16 wfOpen;
        public Int16 dhcpOpen;
        /// <summary>
        /// IPv4 addresses are held as 32-bit unsigned integers rather than strings.
        /// </summary>
        public uint ipAddress;          // IP
        public uint subMask;			// MASK
        public uint gateWay;			// gw
        public uint dnsIP1;			// DNS
        public uint dnsIP2;			// DNS
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] macAddress;
        public byte ssidLen;
        public byte pswLen;
        /// <summary>
        /// The SSID and password are fixed 34-byte inline buffers, independent of the length bytes
        /// above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)]
        public byte[] ssidName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)]
        public byte[] pswText;			// psw
        public int channel;
        public int bps;
        public int type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] reserve;
    }
}
