using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Аргументы дополнительного события
    /// </summary>
    public class AudioDetectionOnHandlerArgs : EventArgs
    {
        /// <summary>
        /// Aвт.свойство типа DateTime - дата начала тривоги
        /// </summary>
        public DateTime AlarmStartTime { get; protected set; }
        /// <summary>
        /// Level of the sound that raised the alarm, in the units the caller passes; the class does
        /// not convert it.
        /// </summary>
        public double Level { get; protected set; }

        /// <summary>
        /// Конструктор класса. Инициализирует поле даты и времени возникновения тревоги
        /// </summary>
        /// <param name="alarmStartTime"></param>
        public AudioDetectionOnHandlerArgs(DateTime alarmStartTime, double level)
        {
            AlarmStartTime = alarmStartTime;
            // Both values are set once here; the protected setters let only derived types change
            // them later.
            Level = level;
        }
    }
}
