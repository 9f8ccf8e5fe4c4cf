/*
 * Timer recording settings: four flag bytes and 28 reserved bytes fill 32 bytes, followed by four
 * per-channel CH_TIMER_RECORD_CONFIG entries.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: TIMER_RECORD_CONFIG
    /// Описание: Настройки записи по таймеру
    /// </summary>
    public struct TIMER_RECORD_CONFIG
    {
        public byte PackageTime;
        public byte OverWrite;
        public byte MainVEnc;
        public byte CheckDisk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public CH_TIMER_RECORD_CONFIG[] ChRecordCfg;
    }
}
