/*
 * Exception for a failure to resume sending to a client endpoint, with constructors with and
 * without an inner cause. Both format the same message and tag it for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class AsyncSendStartException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        public AsyncSendStartException(IPEndPoint clientEndPoint)
            : base(string.Format(ErrorMessages.AsyncSendStartException, clientEndPoint != null ? clientEndPoint.ToString() : "---"))
        {
            // A null endpoint is written as "---", so string.Format always gets text for {0}.
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public AsyncSendStartException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.AsyncSendStartException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor used by the runtime when the exception is deserialized; it
        /// sets no publishVariant of its own.
        /// </summary>
        protected AsyncSendStartException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
