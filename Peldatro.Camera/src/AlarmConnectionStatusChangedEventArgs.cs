using System;
using System.Text;

namespace Peldatro.Camera
{
    /// <summary>
    /// Параметры события <see cref="IAlarmListener.ConnectionStatusChanged"/>.
    /// </summary>
    public class AlarmConnectionStatusChangedEventArgs : ConnectionStatusChangedEventArgs
    {
        /// <summary>
        /// Тип тревоги.
        /// </summary>
        public AlarmType AlarmType { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="status">Состояние.</param>
        /// <param name="error">Ошибка.</param>
        public AlarmConnectionStatusChangedEventArgs(AlarmType alarmType, ConnectionStatus status, Exception error = null)
            : base(status, error)
        {
            AlarmType = alarmType;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmType">Тип тревоги.</param>
        /// <param name="changeType">Тип изменения статуса.</param>
        /// <param name="status">Состояние.</param>
        /// <param name="error">Ошибка.</param>
        public AlarmConnectionStatusChangedEventArgs(AlarmType alarmType, ConnectionStatusChangeType changeType, ConnectionStatus status, Exception error = null)
            : base(changeType, status, error)
        {
            AlarmType = alarmType;
        }

        /// <summary>
        /// Возвращает текстовое представление текущего объекта.
        /// </summary>
        /// <returns>Текстовое представление текущего объекта.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("{0}={1}, ", nameof(AlarmType), AlarmType);

            return sb.ToString() + base.ToString();
        }
    }
}
