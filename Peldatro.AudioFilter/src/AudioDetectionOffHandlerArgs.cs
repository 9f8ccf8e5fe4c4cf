using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Аргументы дополнительного события
    /// </summary>
    public class AudioDetectionOffHandlerArgs : EventArgs
    {
        /// <summary>
        /// Автоматическое свойство типа DateTime - дата окончания тривоги
        /// </summary>
        public DateTime AlarmStopTime { get; protected set; }
        /// <summary>
        /// Автоматическое свойство типа TimeSpan - продолжительность  тревоги
        /// </summary>
        public TimeSpan AlarmDuration { get; protected set; }

        /// <summary>
        /// Конструктор класса. Инициализирует поле даты и времени возникновения тревоги
        /// </summary>
        /// <param name="alarmStopTime">Дата и время окончания тревоги</param>
        /// <param name="alarmDuration">Продолжительность тревоги</param>
        public AudioDetectionOffHandlerArgs(DateTime alarmStopTime, TimeSpan alarmDuration)
        {
            // Stop time and duration are taken as given; nothing checks that the duration is
            // non-negative or matches any start time.
            AlarmStopTime = alarmStopTime;
            AlarmDuration = alarmDuration;
        }
    }
}
