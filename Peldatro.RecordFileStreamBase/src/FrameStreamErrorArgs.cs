using System;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Аргументы ошибки получения потока.
    /// </summary>
    public class FrameStreamErrorArgs : EventArgs
    {
        /// <summary>
        /// Ошибка.
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// Конструктор с параметрами.
        /// </summary>
        /// <param name="error">Ошибка.</param>
        public FrameStreamErrorArgs(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        private FrameStreamErrorArgs() { }
    }
}
