/*
 * Describes a change of connection status as event data: the kind of change, the resulting status
 * and an optional error, with a compact text form for logs.
 */
using System;
using System.Text;

namespace Peldatro.Camera
{
    public enum ConnectionStatusChangeType
    {
        /// <summary>
        /// Первоначальное изменение
        /// </summary>
        New = 0,
        /// <summary>
        /// Увеличение счётчика ошибок
        /// </summary>
        Increment = 1,
        /// <summary>
        /// Сброс счётчика ошибок
        /// </summary>
        Reset = 2,
        Current = 3,
        Load = 4,
        Unload = 5
    }
    
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Тип изменения статуса
        /// </summary>
        public ConnectionStatusChangeType ChangeType { get; }
        /// <summary>
        /// Текущий статус соединения
        /// </summary>
        public ConnectionStatus Status { get; }
        /// <summary>
        /// Текущий тип ошибки
        /// </summary>
        public Exception Error { get; }

        /// <summary>
        /// Shortcut for the first report of a status, which fixes the change type to New.
        /// </summary>
        public ConnectionStatusChangedEventArgs(ConnectionStatus status, Exception error = null)
            : this(ConnectionStatusChangeType.New, status, error)
        {
        }

        /// <summary>
        /// Main constructor; the error stays null when the change carries no failure.
        /// </summary>
        public ConnectionStatusChangedEventArgs(ConnectionStatusChangeType changeType, ConnectionStatus status, Exception error = null)
        {
            ChangeType = changeType;
            Status = status;
            Error = error;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0}={1}", nameof(ChangeType), ChangeType);
            builder.AppendFormat(", {0}={1}", nameof(Status), Status);
            // Only the error's type is written, not its message, e.g. ",
            // Error=System.TimeoutException"; without an error the text ends after Status.
            if (Error != null)
            {
                builder.AppendFormat(", {0}={1}", nameof(Error), Error.GetType());
            }
            return builder.ToString();
        }
    }
}
