/*
 * Recording settings: package time and overwrite flag, 22 reserved bytes, then four per-channel
 * CH_RECORD_CONFIG entries starting at offset 24.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: RECORD_CONFIG
    /// Описание: Настройки записи
    /// </summary>
    public struct RECORD_CONFIG
    {
        public byte PackageTime;
        public byte OverWrite;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public CH_RECORD_CONFIG[] ChRecordCfg;
    }
}
