/*
 * Exception built on the Exception Management Application Block's BaseApplicationException for a
 * failed message send to a client. It names the client IP, keeps the inner cause and sets no
 * publish variant.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class ClientMessageSendException : BaseApplicationException
    {
        #region Конструкторы

        /// <param name="ip">Ip клиента.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public ClientMessageSendException(string ip, Exception inner)
            : base(string.Format(ErrorMessages.ClientMessageSendException, ip), inner)
        {

        }

        /// <summary>
        /// Serialization constructor used by the runtime, delegating entirely to the base.
        /// </summary>
        protected ClientMessageSendException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
