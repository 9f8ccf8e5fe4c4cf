using System;
using System.Data;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Класс временного интервала расписания записи.
    /// </summary>
    [Serializable]
    public class ScheduleItem : ICloneable
    {
        /// <summary>
        /// ID канала.
        /// </summary>
        public string ChannelID;

        /// <summary>
        /// День недели.
        /// </summary>
        public sbyte DayWeek;

        /// <summary>
        /// Дата начала интервала.
        /// </summary>
        public DateTime IntervalBegin;

        /// <summary>
        /// Дата окончания интервала.
        /// </summary>
        public DateTime IntervalEnd;

        /// <summary>
        /// Конструктор пустой.
        /// </summary>
        public ScheduleItem()
        {
        }


        /// <summary>
        /// Конструктор, заполняющий структуру из строки DataRow.
        /// </summary>
        /// <param name="dataRow">Выборка, из которой воссоздается элемент.</param>
        public ScheduleItem(DataRow dataRow)
        {
            ChannelID = (string)dataRow["channel_id"];
            DayWeek = Convert.ToSByte(dataRow["DAY_WEEK"]);
            IntervalBegin = Convert.ToDateTime(dataRow["INTERVAL_BEG"]);
            IntervalEnd = Convert.ToDateTime(dataRow["INTERVAL_END"]);
        }


        /// <summary>
        /// Копирование объекта.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            var res = new ScheduleItem();
            CopyTo(res);
            return res;
        }


        /// <summary>
        /// отдать все поля этому объекту на копирование.
        /// </summary>
        /// <param name="copy"></param>
        protected virtual void CopyTo(ScheduleItem copy)
        {
            copy.ChannelID = ChannelID;
            copy.DayWeek = DayWeek;
            copy.IntervalBegin = IntervalBegin;
            copy.IntervalEnd = IntervalEnd;
        }
    }
}
