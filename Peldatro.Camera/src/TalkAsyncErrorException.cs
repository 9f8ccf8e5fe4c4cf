/*
 * Exception wrapping a failure during two-way audio work. Its message names an object supplied by
 * the caller.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее во время работы двухсторонней связи
    /// </summary>
    [Serializable()]
    public class TalkAsyncErrorException : DifferentPublishException
    {
        /// <summary>
        /// Requires a cause and sets LogError. objectName is the only format argument, in slot 0.
        /// </summary>
        public TalkAsyncErrorException(string objectName, Exception inner)
            : base(string.Format(ErrorMessages.TalkAsyncErrorException, objectName), inner)
        {
            this.publishVariant = PublishVariants.LogError;
        }

        protected TalkAsyncErrorException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
