/*
 * Exception for an attempt to create an object of a class beyond its allowed count. The class name
 * and the limit fill {0} and {1}; for example, objectClass "Worker" and numberLimit 10 put Worker
 * and 10 into the text. Both constructors tag it for FilePublish, and the second also chains a
 * cause.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;


namespace Peldatro.Net
{
    [Serializable]
    public class ObjectNumberLimitException : DifferentPublishException
    {
        #region Конструкторы

        /// <param name="objectClass">Имя класса объекта.</param>
        /// <param name="numberLimit">Ограничение по количеству объектов.</param>
        public ObjectNumberLimitException(string objectClass, int numberLimit)
            : base(string.Format(ErrorMessages.ObjectNumberLimitException, objectClass, numberLimit))
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <param name="objectClass">Имя класса объекта.</param>
        /// <param name="numberLimit">Ограничение по количеству объектов.</param>
        /// <param name="inner">Внутреннее исключение.</param>
        public ObjectNumberLimitException(string objectClass, int numberLimit, Exception inner)
            : base(string.Format(ErrorMessages.ObjectNumberLimitException, objectClass, numberLimit), inner)
        {
            publishVariant = PublishVariants.FilePublish;
        }

        /// <summary>
        /// Serialization constructor; it does not set publishVariant.
        /// </summary>
        protected ObjectNumberLimitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
