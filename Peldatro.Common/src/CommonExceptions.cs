/*
 * Declares four serializable exceptions built on DifferentPublishException. Each public
 * constructor takes its message text from the ErrorMessages resources, so the wording follows the
 * resource culture, and then sets publishVariant to PublishVariants.Anyway. Each protected
 * constructor rebuilds the exception from serialization data.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    /////////////////////////////////////////////////////////////////////////////////////
    // Событие не может быть отменено
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class EventCannotBeCancelledException : DifferentPublishException
    {
        /// <summary>
        /// The message is read from the resources when the exception is constructed. A missing
        /// resource entry would pass null to the base constructor.
        /// </summary>
        public EventCannotBeCancelledException() : base(ErrorMessages.EventCannotBeCancelledException)
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// This constructor sets no publish variant itself, so publishVariant is left to
        /// DifferentPublishException's serialization constructor.
        /// </summary>
        protected EventCannotBeCancelledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Объект уже зарегистрирован (существует)
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ObjectAlreadyExistsException : DifferentPublishException
    {
        public ObjectAlreadyExistsException() : base(ErrorMessages.ObjectAlreadyExistsException)
        { publishVariant = PublishVariants.Anyway; }

        protected ObjectAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Объект не найден
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class ObjectNotFoundException : DifferentPublishException
    {
        public ObjectNotFoundException() : base(ErrorMessages.ObjectNotFoundException)
        { publishVariant = PublishVariants.Anyway; }

        protected ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // Не удалось перезаписать и/или прочитать значение типа type (для обработки SetThreadPoolThreads)
    /////////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SetThreadPoolThreadsException : DifferentPublishException
    {
        /// <summary>
        /// The resource text is a format string: type fills argument 0 and value fills argument 1.
        /// For example, type "worker" with value 8 gives a message naming both. A resource text
        /// whose placeholders go beyond {1} makes string.Format throw a FormatException here.
        /// </summary>
        public SetThreadPoolThreadsException(string type, int value) : base(string.Format(ErrorMessages.SetThreadPoolThreadsException, type, value))
        { publishVariant = PublishVariants.Anyway; }

        /// <summary>
        /// This is the deserialization path, and like the others it does not re-run the
        /// string.Format call.
        /// </summary>
        protected SetThreadPoolThreadsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
