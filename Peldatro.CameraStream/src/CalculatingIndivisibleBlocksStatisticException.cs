/*
 * Wraps a failure while computing indivisible-block statistics for a given target. It formats the
 * target into a resource message, keeps the inner exception as the cause, and marks the exception
 * to be published only de personam.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.CameraStream
{
    [Serializable]
    public class CalculatingIndivisibleBlocksStatisticException : DifferentPublishException
    {
        public CalculatingIndivisibleBlocksStatisticException(string target, Exception inner)
            : base(string.Format(ErrorMessages.CalculatingIndivisibleBlocksStatisticException, target),
                   inner)
        {
            this.publishVariant = PublishVariants.OnlyPublishDePersonam;
        }

        protected CalculatingIndivisibleBlocksStatisticException(SerializationInfo info,
                                                         StreamingContext context)
            : base(info, context) 
        {
            // Sets the publish variant again because deserialization runs this constructor, not
            // the public one.
            this.publishVariant = PublishVariants.OnlyPublishDePersonam;
        }
    }
}
