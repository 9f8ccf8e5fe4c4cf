/*
 * Exception wrapping an error thrown while an event was handled. Its message names the event and
 * the sender, and optionally the subscriber. The original error is kept as the inner exception,
 * and the Print publish variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class GeneralEventProcessingException : DifferentPublishException
    {
        public GeneralEventProcessingException(string eventName, object sender, Exception inner) :
            base(string.Format(ErrorMessages.GeneralEventProcessingException, eventName, sender), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// This overload also names the subscriber, using a separate format string that takes three
        /// arguments.
        /// </summary>
        public GeneralEventProcessingException(string eventName, object sender, string subscriber, Exception inner) :
        base(string.Format(ErrorMessages.GeneralEventProcessingExceptionWithSubscriber, eventName, sender, subscriber), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected GeneralEventProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
