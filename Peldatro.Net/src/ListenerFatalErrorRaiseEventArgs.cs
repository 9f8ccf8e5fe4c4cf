using System;

namespace Peldatro.Net {

    /// <summary>
    /// Аргументы события генерируемого в случае фатальной ошибки прослушивателя
    /// </summary>
    public class ListenerFatalErrorRaiseEventArgs : EventArgs {

        /// <summary>
        /// Время наступления ошибки
        /// </summary>
        public DateTime RaiseTime { get; private set; }

        /// <summary>
        /// Исключение
        /// </summary>
        public Exception Exception { get; private set; }


        public ListenerFatalErrorRaiseEventArgs(Exception exception) {
            RaiseTime = DateTime.Now;
            Exception = exception;
        }
    }
}
