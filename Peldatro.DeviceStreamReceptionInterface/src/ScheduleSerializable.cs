using System;
using System.Data;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Класс временного интервала с информацией, сериализуемый класс.
    /// </summary>
    [Serializable]
    public class ScheduleSerializable : ScheduleItem
    {
        /// <summary>
        /// Тип записи на указанном интервале. 1 -- по тревоге, 0 -- постоянная запись.
        /// </summary>
        public sbyte RecordType;

        /// <summary>
        /// Признак записи аудио.
        /// </summary>
        public sbyte AudioEnable;

        /// <summary>
        /// Конструктор пустой.
        /// </summary>
        public ScheduleSerializable()
        {
        }


        /// <summary>
        /// Конструктор, заполняющий структуру из строки DataRow.
        /// </summary>
        /// <param name="dataRow">Выборка, из которой воссоздается элемент.</param>
        public ScheduleSerializable(DataRow dataRow)
            : base(dataRow)
        {
            RecordType = Convert.ToSByte(dataRow["record_type"]);
            AudioEnable = dataRow["AUDIO_ENABLE"] == DBNull.Value ? (sbyte)1 : Convert.ToSByte(dataRow["AUDIO_ENABLE"]);
        }
        /// <summary>
        /// Копирование объекта.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var res = new ScheduleSerializable();
            CopyTo(res);
            return res;
        }


        /// <summary>
        /// отдать все поля этому объекту на копирование.
        /// </summary>
        /// <param name="copy"></param>
        protected override void CopyTo(ScheduleItem copy)
        {
            base.CopyTo(copy);
            var ss = copy as ScheduleSerializable;
            if (ss != null)
            {
                ss.RecordType = RecordType;
                ss.AudioEnable = AudioEnable;
            }
        }
    }
}
