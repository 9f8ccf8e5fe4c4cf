/*
 * Exception for a failure to start the next asynchronous receive from a client. One constructor
 * takes only the endpoint and the other also keeps the inner cause; both tag it for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class AsyncReceiveStartException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        public AsyncReceiveStartException(IPEndPoint clientEndPoint)
            : base(string.Format(ErrorMessages.AsyncReceiveStartException, clientEndPoint != null ? clientEndPoint.ToString() : "---"))
        {
            // A null endpoint formats as "---". Both constructors build the same message; only the
            // second chains an inner exception.
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        public AsyncReceiveStartException(IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.AsyncReceiveStartException, clientEndPoint != null ? clientEndPoint.ToString() : "---"), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor: restores state through the base and leaves publishVariant
        /// untouched.
        /// </summary>
        protected AsyncReceiveStartException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
