/*
 * Privacy mask settings: MaskOpen and the three AA bytes fill 4 bytes, followed by nine AREA_RECT
 * regions.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: VIDEOMASK_CONFIG_NEW
    /// Описание: Закрыть параметры конфигурации
    /// </summary>
    public struct VIDEOMASK_CONFIG_NEW
    {
        public byte MaskOpen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] AA;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public AREA_RECT[] MaskArea;
    }
}
