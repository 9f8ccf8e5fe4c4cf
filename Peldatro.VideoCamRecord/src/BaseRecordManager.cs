using System;
using System.Collections.Generic;
using Schedule;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Общая часть менеджеров записи: события начала и останова записи и расписание.
    /// Наследники решают, когда начинать и останавливать запись, и сообщают об этом через
    /// OnStartRecord/OnStopRecord.
    /// </summary>
    public abstract class BaseRecordManager : IRecordManager
    {
        private readonly List<ScheduleTask> schedule = new List<ScheduleTask>();

        public event EventHandler StartRecord;
        public event StopRecordEventHandler StopRecord;

        public abstract void StartWork();
        public abstract void StopWork();

        /// <summary>
        /// Интервалы расписания, в которые менеджер ведет запись.
        /// </summary>
        public IList<ScheduleTask> Schedule
        {
            get { return schedule; }
        }

        /// <summary>
        /// Текущее время попадает в один из используемых интервалов расписания.
        /// </summary>
        public bool IsScheduleIntervalActive
        {
            get
            {
                lock (schedule)
                    return ScheduleTask.FindFirstSheduleTask(DateTimeProvider.Instance.Now, schedule) != null;
            }
        }

        protected void OnStartRecord(object sender, EventArgs e)
        {
            EventHandler handler = StartRecord;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnStopRecord(object sender, StopRecordEventArgs e)
        {
            StopRecordEventHandler handler = StopRecord;
            if (handler != null)
                handler(sender, e);
        }
    }
}
