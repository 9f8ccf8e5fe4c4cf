/*
 * Two exceptions for failed requests: RequestNetworkErrorException wraps a network-level failure,
 * and RequestProtocolErrorException carries protocol error text and no inner exception. Both
 * format the request object into the message and tag themselves for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class RequestNetworkErrorException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="request">Запрос.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public RequestNetworkErrorException(object request, Exception inner)
            : base(string.Format(ErrorMessages.RequestNetworkErrorException, request), inner)
        {
            // request is typed as object, so its ToString output goes into {0}, and null leaves
            // that placeholder empty.
            publishVariant = PublishVariants.FilePublish;
        }

        protected RequestNetworkErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }

    [Serializable]
    public class RequestProtocolErrorException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="request">Запрос.</param>
        /// <param name="error">Текст ошибки.</param>
        public RequestProtocolErrorException(object request, string error)
            : base(string.Format(ErrorMessages.RequestProtocolErrorException, request, error))
        {
            // The error text fills {1}, after the request in {0}.
            publishVariant = PublishVariants.FilePublish;
        }

        protected RequestProtocolErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
