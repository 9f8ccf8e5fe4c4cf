/*
 * Exception for a message whose size exceeds what buffering allows. The int size fills the
 * resource text, optionally with an inner cause, and both constructors tag it for FilePublish.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class MessageBufferingException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="size">Размер.</param>
        public MessageBufferingException(int size)
            : base(string.Format(ErrorMessages.MessageBufferingException, size))
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="size">Размер.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public MessageBufferingException(int size, Exception inner)
            : base(string.Format(ErrorMessages.MessageBufferingException, size), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; publishVariant is not assigned here.
        /// </summary>
        protected MessageBufferingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
