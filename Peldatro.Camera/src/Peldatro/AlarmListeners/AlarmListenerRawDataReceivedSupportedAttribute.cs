using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Атрибут поддержки прослушкой событий принятия сырых данных.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AlarmListenerRawDataReceivedSupportedAttribute : Attribute
    {
        /// <summary>
        /// Возвращает типы тревог.
        /// </summary>
        public IEnumerable<AlarmType> AlarmTypes { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="additionalAlarmTypes">Доп. типы тревог.</param>
        public AlarmListenerRawDataReceivedSupportedAttribute(AlarmType alarmType, params AlarmType[] additionalAlarmTypes)
        {
            AlarmTypes = (new[] { alarmType }).Concat(additionalAlarmTypes ?? Array.Empty<AlarmType>());
        }
    }
}
