/*
 * Exception for an error while handling an incoming connection request. It reports both the client
 * endpoint and the listening interface address, chains the cause, and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Net;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class AcceptProcessingException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="netInterface">Сетевой интерфейс.</param>
        /// <param name="clientEndPoint">Конечная точка подключения клиента.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public AcceptProcessingException(IPEndPoint netInterface, IPEndPoint clientEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.AcceptProcessingException, clientEndPoint, netInterface?.Address?.ToString() ?? "???"), inner)
        {
            // The client endpoint fills {0} as given, so null leaves it blank, while a null
            // interface or a null Address shows as "???" in {1}.
            publishVariant = PublishVariants.FilePublish;
        }

        protected AcceptProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
