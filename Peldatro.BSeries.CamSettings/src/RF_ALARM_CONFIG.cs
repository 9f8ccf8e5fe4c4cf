/*
 * Radio alarm settings: size, sensor type, on flag, two 8-entry TIME_SEGMENT_NEW schedules, an
 * ALARM_LINKAGE and 32 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: RF_ALARM_CONFIG
    /// Описание: Радиосигнал
    /// </summary>
    public struct RF_ALARM_CONFIG
    {
        public int dwSize;
        public int SensorType;
        public int DetectOpen;
        //报警分时布防
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable1;
        /// <summary>
        /// The second schedule table, laid inline directly after tSchTable1.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TIME_SEGMENT_NEW[] tSchTable2;
        public ALARM_LINKAGE stAlarmLink;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] reseved;
    }
}
