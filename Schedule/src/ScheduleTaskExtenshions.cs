using System;

namespace Schedule
{
    /// <summary>
    /// Расширения для работы со структурой <see cref="ScheduleTask"/>.
    /// </summary>
    public static class ScheduleTaskExtenshions
    {
        /// <summary>
        /// Преобразует <see cref="DayOfWeek"/> к используемому в <see cref="ScheduleTask.DOW"/>.
        /// </summary>
        /// <param name="dow">День недели.</param>
        /// <returns>Номер дня недели, начиная с понедельника (0).</returns>
        public static int ToSheduleTaskDayOfWeek(this DayOfWeek dow)
        {
            return dow != DayOfWeek.Sunday ? (int)dow - 1 : 6;
        }
    }
}
