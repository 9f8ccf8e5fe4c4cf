using System;
using System.Collections.Generic;

namespace Schedule
{
    /// <summary>
    /// Предоставляет методы для поиска <see cref="ScheduleTask"/> в текущем состоянии времени.<br></br>
    /// Результат поиска кэшируется и пересчитывается не чаще, чем раз в <see cref="CacheTime"/>. 
    /// </summary>
    public class ScheduleTaskSearcher
    {
        private ScheduleTask cachedResult = null;
        private DateTime cachedDateTime = DateTime.MinValue;

        public IEnumerable<ScheduleTask> ScheduleTasks { get; }
        public TimeSpan CacheTime { get; }

        /// <summary>
        /// Создает экземпляр <see cref="ScheduleTaskSearcher"/> с использованием коллекции для поиска <see cref="ScheduleTask"/>.
        /// </summary>
        /// <param name="scheduleTasks">Коллекция для поиска.</param>
        public ScheduleTaskSearcher(IEnumerable<ScheduleTask> scheduleTasks, TimeSpan cacheTime = default)
        {
            this.ScheduleTasks = scheduleTasks ?? throw new ArgumentNullException(nameof(scheduleTasks));
            CacheTime = cacheTime;
        }

        /// <summary>
        /// Производит поиск во времени и коллекции.
        /// </summary>
        public ScheduleTask Find()//Поиск ищет ближайший подходящий
        {
            DateTime curDateTime = DateTime.Now;
            if (curDateTime - cachedDateTime >= CacheTime)
            {
                cachedResult = ScheduleTask.FindFirstSheduleTask(curDateTime, ScheduleTasks);
                cachedDateTime = curDateTime;
            }
            return cachedResult;
        }
    }
}
