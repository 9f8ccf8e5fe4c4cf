/*
 * Exception naming a listener in which handing an incoming packet on to its recipient failed. It
 * chains the cause and is tagged for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class SendPacketToRecipientException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="listenerName">Имя слушателя.</param>
        public SendPacketToRecipientException(string listenerName, Exception inner)
            : base(string.Format(ErrorMessages.SendPacketToRecipientException, listenerName), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected SendPacketToRecipientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
