/*
 * Holds 16 preset numbers and 16 keep times for one automatic scan, plus reserved space;
 * HH_DOOM_CONFIG embeds two of these entries.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_DOOM_AUTOSCAN
    /// Описание: Автоматический поиск
    /// </summary>
    public struct HH_DOOM_AUTOSCAN
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] nPresetNo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] nKeepTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] szReserved;
    }

}
