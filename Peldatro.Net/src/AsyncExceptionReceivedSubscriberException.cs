/*
 * Exception for a failure while handing an Exception event to a subscriber for one client
 * connection. It wraps the subscriber's error and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class AsyncExceptionReceivedSubscriberException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        public AsyncExceptionReceivedSubscriberException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.AsyncExceptionReceivedSubscriberException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            // A null client endpoint is shown as "---", so the message can still be built when the
            // connection has no known address.
            publishVariant = PublishVariants.FilePublish;
        }

        protected AsyncExceptionReceivedSubscriberException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
