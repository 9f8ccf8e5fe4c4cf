using VideoSource;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Тип тревоги
    /// </summary>
    public enum AlarmType
    {
        /// <summary>
        /// Детектор движения
        /// </summary>
        MotionDetection,
        /// <summary>
        /// Пропадание видеосигнала
        /// </summary>
        VideoLoss,
        /// <summary>
        /// Сигнал с внешнего датчика
        /// </summary>
        SensorAlarm,
        /// <summary>
        /// Сбой в работе сети
        /// </summary>
        NetworkInterruption,
        /// <summary>
        /// Тревога заслонением
        /// </summary>
        ShelterAlarm,
        /// <summary>
        /// Неопределен
        /// </summary>
        Undefined,
    }  
}
