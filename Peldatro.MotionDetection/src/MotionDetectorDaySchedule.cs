using System;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// Структура для дней для сигнальных состояний в детекторе движения
    /// </summary>
    public struct MotionDetectorDaySchedule
    {
        //начало значимых событий детектора движения
        public DateTime BeginTime;
        //конец значимых событий детектора движения
        public DateTime EndTime;
        //флаг показывает представлена ли информация по данному дню недели
        public Boolean IsUsed;
        //день недели день, которому соответствует данное состояние
        public int DayOfWeek;

        /// <summary>
        /// The constructor always leaves IsUsed false, so a day built here counts as unused until
        /// the caller sets the flag; a default instance is also unused.
        /// </summary>
        public MotionDetectorDaySchedule(int dayOfWeek, DateTime beginTime, DateTime endTime)
        {
            this.DayOfWeek = dayOfWeek;
            this.BeginTime = beginTime;
            this.EndTime = endTime;
            this.IsUsed = false;
        }
    }
}
