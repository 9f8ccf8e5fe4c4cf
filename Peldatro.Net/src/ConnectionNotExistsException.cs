/*
 * Exception built on BaseApplicationException for a server address that has no open connection.
 * The address fills the resource message, and the second constructor also chains the cause. Unlike
 * the DifferentPublishException types, it sets no publish variant.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class ConnectionNotExistsException : BaseApplicationException
    {
        #region Конструкторы

        /// <param name="serverAddress">Адрес сервера.</param>
        public ConnectionNotExistsException(string serverAddress)
            : base(string.Format(ErrorMessages.ConnectionNotExistsException, serverAddress))
        {
        }

        /// <param name="serverAddress">Адрес сервера.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public ConnectionNotExistsException(string serverAddress, Exception inner)
            : base(string.Format(ErrorMessages.ConnectionNotExistsException, serverAddress), inner)
        {
        }

        /// <summary>
        /// Serialization constructor, delegating entirely to the base.
        /// </summary>
        protected ConnectionNotExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
