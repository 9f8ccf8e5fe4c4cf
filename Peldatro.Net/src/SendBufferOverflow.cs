/*
 * Exception for a send that needs more bytes than the send buffer holds. The required byte count
 * fills the message, with or without an inner cause, and both constructors tag it for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class SendBufferOverflow : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="requiredBytes">Требуемое количество байт.</param>
        public SendBufferOverflow(int requiredBytes)
            : base(string.Format(ErrorMessages.SendBufferOverflow, requiredBytes))
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="requiredBytes">Требуемое количество байт.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public SendBufferOverflow(int requiredBytes, Exception inner)
            : base(string.Format(ErrorMessages.SendBufferOverflow, requiredBytes), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected SendBufferOverflow(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
