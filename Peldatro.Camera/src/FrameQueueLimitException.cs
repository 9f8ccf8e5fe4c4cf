/*
 * Formats the FrameQueueLimitException resource with a queue type, an endpoint address and a queue
 * length. It sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameQueueLimitException : DifferentPublishException
    {
        /// <summary>
        /// queueType, endAddress and queueLength fill placeholders 0, 1 and 2 in that order. For
        /// example, a length of 500 is written as "500". No ConString is used.
        /// </summary>
        public FrameQueueLimitException(string queueType
            , string endAddress
            , int queueLength)
            : base(String.Format(ErrorMessages.FrameQueueLimitException, queueType, endAddress, queueLength))
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Same argument order as the first constructor, plus the inner exception.
        /// </summary>
        public FrameQueueLimitException(string queueType
            , string endAddress
            , int queueLength
            , Exception inner)
            : base(String.Format(ErrorMessages.FrameQueueLimitException, queueType, endAddress, queueLength), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected FrameQueueLimitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
