/*
 * Exception for a failed receive from a server socket, naming its address and port in {0} and {1}.
 * It can be built with or without an inner cause and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class ReceiveMessageFromSocketException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="serverEndPoint">Конечная точка подключения сервера.</param>
        public ReceiveMessageFromSocketException(IPEndPoint serverEndPoint)
            : base(string.Format(ErrorMessages.ReceiveMessageFromSocketException, serverEndPoint.Address, serverEndPoint.Port))
        {
            // serverEndPoint must be non-null: unlike the client-endpoint exceptions, its Address
            // and Port are read with no null guard, so a null argument raises
            // NullReferenceException while this exception is being built.
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="serverEndPoint">Конечная точка подключения сервера.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public ReceiveMessageFromSocketException(IPEndPoint serverEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.ReceiveMessageFromSocketException, serverEndPoint.Address, serverEndPoint.Port), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        protected ReceiveMessageFromSocketException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
