/*
 * Exception for timing out while releasing a port from the busy-port list. The number of busy
 * ports fills the message, with an optional inner cause, and both constructors tag it for
 * FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ReleasePortTimeoutException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="busyPortsNumber">Количество портов в списке занятых.</param>
        public ReleasePortTimeoutException(int busyPortsNumber)
            : base(string.Format(ErrorMessages.ReleasePortTimeoutException, busyPortsNumber))
        {
            // busyPortsNumber is formatted as given; zero or negative values are not rejected.
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="busyPortsNumber">Количество портов в списке занятых.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public ReleasePortTimeoutException(int busyPortsNumber, Exception inner)
            : base(string.Format(ErrorMessages.ReleasePortTimeoutException, busyPortsNumber), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected ReleasePortTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
