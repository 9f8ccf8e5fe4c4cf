/*
 * Addresses one register by page and number with a data byte, followed by eight reserved uints.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// 文件结构: TW2824_CTRL
    /// 描述: TW2824控制
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TW2824_CTRL
    {
        public byte Page;
        public byte RegNo;
        public byte Data;
        /// <summary>
        /// uint alignment adds one pad byte after Data, so the array starts at offset 4 and the
        /// struct is 36 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] nReserved;
    }
}
