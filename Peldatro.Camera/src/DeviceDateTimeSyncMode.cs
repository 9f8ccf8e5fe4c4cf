namespace Peldatro.Camera
{
    /// <summary>
    /// Режим синхронизации даты и времени устройства
    /// </summary>
    public enum DeviceDateTimeSyncMode
    {
        UNDEFINED,
        [ResourceKey("deviceDateTimeSyncMode_manual")]
        Manual,
        [ResourceKey("deviceDateTimeSyncMode_computer")]
        PC_SYNC,
        [ResourceKey("deviceDateTimeSyncMode_ntp")]
        NTP
    }
}
