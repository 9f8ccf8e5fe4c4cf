/*
 * Pairs an exception with the name of the method in which it was caught, keeping both in settable
 * properties.
 */
using System;

namespace Peldatro.Camera
{
    public class ExceptionDescription
    {
        /// <summary>
        /// Имя метода, в котором была поймана ошибка
        /// </summary>
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        /// <summary>
        /// Исключение
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        /// <summary>
        /// These defaults, an empty name and a null exception, last only until the constructor
        /// runs. The constructor overwrites both with its arguments, even when they are null.
        /// </summary>
        private string methodName = "";
        private Exception exception = null;

        public ExceptionDescription(string methodName, Exception exception)
        {
            this.methodName = methodName;
            this.exception = exception;
        }
    }
}
