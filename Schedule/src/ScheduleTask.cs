using System;
using System.Collections.Generic;

namespace Schedule
{

    /// <summary>
    /// Структура данных поясов включения в сетке расписания.
    /// </summary>
    [Serializable]
    public class ScheduleTask : ICloneable
    {
        /// <summary>
        /// Признак действительности работы в интервале.
        /// </summary>
        public bool IsUsed;
        /// <summary>
        /// День недели.
        /// </summary>
        public int DOW;

        public DayOfWeek DayOfWeek
        {
            get
            {
                return (DOW != 6) ? (DayOfWeek)(DOW + 1) : DayOfWeek.Sunday;
            }
        }

        /// <summary>
        /// Время начала работы в интервале.
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// Время завершения работы в интервале.
        /// </summary>
        public DateTime EndTime;

        public static bool operator ==(ScheduleTask left, ScheduleTask right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(ScheduleTask left, ScheduleTask right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return IsUsed.GetHashCode() ^ DOW.GetHashCode() ^ StartTime.GetHashCode() ^ EndTime.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ScheduleTask;
            if ((object)other == null) return false;
            return IsUsed == other.IsUsed && DOW == other.DOW && StartTime == other.StartTime && EndTime == other.EndTime;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Сравнивает по DOW и StartTime. null считается меньше любого интервала.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareScheduleIntervals(ScheduleTask x, ScheduleTask y)
        {
            if (x == null) //Отправитель null
            {
                if (y == null) return 0;//Адресат null
                else return -1;//Адресат не null
            }
            else//Отправитель не null
            {
                if (y == null) return 1;//Адресат null
            }
            if (x.DOW > y.DOW) return 1;
            if (x.DOW < y.DOW) return -1;
            if (x.StartTime > y.StartTime) return 1;
            if (x.StartTime < y.StartTime) return -1;
            return 0;
        }

        /// <summary>
        /// Опрделеляет первый интервал при котором система начнет работу на текущгий момент таймера.
        /// </summary>
        /// <param name="scheduleTasks">Набор интервалов с коллекции расписания.</param>
        /// <returns>Интервал при котором система буде готова к работе.</returns>
        public static ScheduleTask FindFirstSheduleTask(DateTime curDateTime, IEnumerable<ScheduleTask> scheduleTasks)
        {
            ScheduleTask result = null;
            int curDay = curDateTime.DayOfWeek.ToSheduleTaskDayOfWeek();
            foreach (var scheduleTask in scheduleTasks)
            {
                if (scheduleTask.IsUsed)
                {
                    bool isAnyDay = scheduleTask.DOW > 6;
                    //Поиск происходит в точный день проверки, или дни имеющие аплаз- они всегда подходят
                    if ((curDay == scheduleTask.DOW || isAnyDay) && curDateTime.TimeOfDay >= scheduleTask.StartTime.TimeOfDay && curDateTime.TimeOfDay < scheduleTask.EndTime.TimeOfDay)
                    {
                        result = scheduleTask;
                        break;
                    }
                }
            }
            return result;
        }

        public static ScheduleTask GetNextSheduleTask(DateTime curDateTime, List<ScheduleTask> scheduleTasks)
        {
            ScheduleTask current = null, eldest = null, nextDay = null;
            int curDay = curDateTime.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)curDateTime.DayOfWeek - 1;
            //Ищем задачи
            foreach (var currentScheduleTask in scheduleTasks)
            {
                if (currentScheduleTask.IsUsed)
                {
                    bool isAnyDay = currentScheduleTask.DOW > 6;
                    if (eldest == null) eldest = currentScheduleTask;
                    //Подходит если...(Условия совпадают)
                    if (((curDay == currentScheduleTask.DOW || isAnyDay) && curDateTime.TimeOfDay >= currentScheduleTask.StartTime.TimeOfDay && curDateTime.TimeOfDay < currentScheduleTask.EndTime.TimeOfDay)
                        //... (Время работы меньше чем начало, но дата правильная)
                        || (curDay == currentScheduleTask.DOW && curDateTime.TimeOfDay < currentScheduleTask.StartTime.TimeOfDay))
                    {
                        current = currentScheduleTask;
                        break;
                    }
                    else if (curDay < currentScheduleTask.DOW && (nextDay == null)) nextDay = currentScheduleTask;
                }
            }
            nextDay = (nextDay != null) ? nextDay : eldest;
            if (current == null && nextDay != null)
                current = nextDay;
            return current;
        }

        public ScheduleTask()
        {
            IsUsed = true;
        }

        public ScheduleTask(int dow, DateTime startTime, DateTime endTime):this()
        {
            DOW = dow;
            StartTime = startTime;
            EndTime = endTime;
        }

        public ScheduleTask(int dow, TimeSpan startTime, TimeSpan endTime) : this()
        {
            DOW = dow;
            this.StartTime = DateTime.MinValue.AddYears(2000).Add(startTime);
            this.EndTime = DateTime.MinValue.AddYears(2000).Add(endTime);
        }
    }
}
