/*
 * Motion detection settings: size, detect level, on flag, nine AREA_RECT regions, two 8-entry
 * TIME_SEGMENT_NEW schedules, an ALARM_LINKAGE and 128 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: VIDEOMOTION_CONFIG_NEW
    /// Описание: Видео датчик движения (расширенный)
    /// </summary>
    public struct VIDEOMOTION_CONFIG_NEW
    {
        public int dwSize;
        public int DetectLevel;
        public int DetectOpen;
        /// <summary>
        /// Nine regions laid inline in order, the same count as VIDEOMASK_CONFIG_NEW uses.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public AREA_RECT[] DetectArea;
        //报警分时布防
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable2;
        public ALARM_LINKAGE stAlarmLink;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] reseved;
    }
}
