using System;

namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Сведения об ошибке внутреннего запроса.
    /// </summary>
    public class InnerRequestErrorInfo
    {
        /// <summary>
        /// Исключение, возникшее в результате ошибки.
        /// </summary>
        public Exception Error { get; private set; }
        /// <summary>
        /// Количество ошибок запроса.
        /// </summary>
        public int ErrorCount { get; private set; }



        internal InnerRequestErrorInfo(Exception error, int errorCount)
        {
            Error = error;
            ErrorCount = errorCount;
        }
    }
}
