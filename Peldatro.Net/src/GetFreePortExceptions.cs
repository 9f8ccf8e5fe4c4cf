/*
 * Two exceptions for picking a port from a configured interval. GetFreePortException covers a
 * failure during the search, with or without a cause; GetFreePortTimeoutException covers giving up
 * while waiting for a busy port to be freed and reports how many ports were busy. Both tag
 * themselves for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class GetFreePortException : DifferentPublishException
    {
        #region Конструкторы

        /// <summary>
        /// Uses the fixed resource text, which takes no arguments.
        /// </summary>
        public GetFreePortException()
            : base(ErrorMessages.GetFreePortException)
        {
            publishVariant = PublishVariants.FilePublish;
        }


        public GetFreePortException(Exception inner)
            : base(ErrorMessages.GetFreePortException, inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        protected GetFreePortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    /// <summary>
    /// The busy-port count fills {0}; for example, busyPortsNumber 12 puts 12 into the message. The
    /// value is formatted as given and is not range-checked.
    /// </summary>
    [Serializable]
    public class GetFreePortTimeoutException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="busyPortsNumber">Количество портов в списке занятых.</param>
        public GetFreePortTimeoutException(int busyPortsNumber)
           : base(string.Format(ErrorMessages.GetFreePortTimeoutException, busyPortsNumber))
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="busyPortsNumber">Количество портов в списке занятых.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public GetFreePortTimeoutException(int busyPortsNumber, Exception inner)
           : base(string.Format(ErrorMessages.GetFreePortTimeoutException, busyPortsNumber), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        protected GetFreePortTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
