/*
 * Video loss alarm settings: size, on flag, an ALARM_LINKAGE and 32 reserved bytes, the same shape
 * as NET_ALARM_CONFIG.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: VIDEOLOSE_CONFIG_NEW
    /// Описание: Отсутствие видеосигнала (расширенное)
    /// </summary>
    public struct VIDEOLOSE_CONFIG_NEW
    {
        public int dwSize;
        public int DetectOpen;
        public ALARM_LINKAGE stAlarmLink;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reseved;
    }
}
