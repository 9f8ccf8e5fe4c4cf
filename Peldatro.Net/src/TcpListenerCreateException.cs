/*
 * Exception for a failure to create a TcpListener on a given interface endpoint, which fills {0}.
 * It can be built with or without an inner cause, and both constructors tag it for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class TcpListenerCreateException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="netInterface">Сетевой интерфейс.</param>
        public TcpListenerCreateException(IPEndPoint netInterface)
            : base(string.Format(ErrorMessages.TcpListenerCreateException, netInterface))
        {
            // The endpoint is formatted as a whole, address and port together, and a null endpoint
            // leaves the placeholder empty instead of throwing.
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="netInterface">Сетевой интерфейс.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public TcpListenerCreateException(IPEndPoint netInterface, Exception inner)
            : base(string.Format(ErrorMessages.TcpListenerCreateException, netInterface), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected TcpListenerCreateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
