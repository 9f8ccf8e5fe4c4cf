/*
 * Snapshot timer settings: an overwrite flag and 31 reserved bytes fill 32 bytes, followed by four
 * per-channel CH_TIMER_SHOOT_CONFIG entries.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: TIMER_SHOOT_CONFIG
    /// Описание: Конфигурация снимка
    /// </summary>
    public struct TIMER_SHOOT_CONFIG
    {
        public byte OverWrite;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
        public byte[] reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public CH_TIMER_SHOOT_CONFIG[] ChShootCfg;
    }
}
