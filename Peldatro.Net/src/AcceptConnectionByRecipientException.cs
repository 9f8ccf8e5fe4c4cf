/*
 * Exception for a failed accept of a recipient connection in a named listener. It formats the
 * listener name into the resource template, keeps the inner exception and tags itself for
 * FilePublish publishing.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Net
{
    [Serializable]
    public class AcceptConnectionByRecipientException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="listenerName">Имя слушателя.</param>
        public AcceptConnectionByRecipientException(string listenerName, Exception inner)
            : base(string.Format(ErrorMessages.AcceptConnectionByRecipientException, listenerName), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor used when the exception is rebuilt; it does not assign
        /// publishVariant itself.
        /// </summary>
        protected AcceptConnectionByRecipientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
