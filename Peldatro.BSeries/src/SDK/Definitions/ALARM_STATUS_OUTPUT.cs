using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Состояние тревог устройства (HHNET_ALARM_STATUS / HHNET_ALARM_LOST, ответ на HHCMD_GET_ALARM_INFO), 12 байт:
    /// битовые маски каналов (бит N - канал N) тревог входов, детектора движения и потери видео.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ALARM_STATUS_OUTPUT
    {
        public int statusSensorAlarm;
        public int statusMotionAlarm;
        public int statusVideoLost;

        public override string ToString()
            => $"{nameof(ALARM_STATUS_OUTPUT)}({nameof(statusSensorAlarm)}=0x{statusSensorAlarm:X}, {nameof(statusMotionAlarm)}=0x{statusMotionAlarm:X}, {nameof(statusVideoLost)}=0x{statusVideoLost:X})";
    }

    /// <summary>
    /// Состояние тревог на момент их изменения (HHNET_ALARM_STATUS_NEW / HHNET_ALARM_LOST_NEW), 12 байт,
    /// те же битовые маски каналов.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ALARM_STATUS_OUTPUT_NEW
    {
        public int SensorAlarm;
        public int MotionAlarm;
        public int VideoLostAlarm;

        public override string ToString()
            => $"{nameof(ALARM_STATUS_OUTPUT_NEW)}({nameof(SensorAlarm)}=0x{SensorAlarm:X}, {nameof(MotionAlarm)}=0x{MotionAlarm:X}, {nameof(VideoLostAlarm)}=0x{VideoLostAlarm:X})";
    }
}
