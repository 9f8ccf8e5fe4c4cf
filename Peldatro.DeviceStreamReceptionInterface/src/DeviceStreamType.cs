namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Тип потока устройства
    /// </summary>
    public enum DeviceStreamType : int
    {
        /// <summary>
        /// Видеопоток
        /// </summary>
        Video = 0,

        /// <summary>
        /// Данные обнаружения движения
        /// </summary>
        MotionDetection,

        Screenshot,

        /// <summary>
        /// Двунаправленное аудио
        /// </summary>
        Talk,

        PirDetection,
    }
}
