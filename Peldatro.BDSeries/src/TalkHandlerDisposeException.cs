/*
 * Serializable exception for a talk handler that failed to dispose, carrying the device IP in a
 * formatted message and published through the SendMdd variant.
 */
using System;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class TalkHandlerDisposeException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams puts an empty string in place of the IP instead of failing.
        /// </summary>
        public TalkHandlerDisposeException(ConString connParams)
            : base(String.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip))
		{
            publishVariant = PublishVariants.SendMdd;
        }

        public TalkHandlerDisposeException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.TalkHandlerDisposeException, connParams == null ? "" : connParams.ip), inner)
        {
            publishVariant = PublishVariants.SendMdd;
        }

        /// <summary>
        /// Deserialization constructor, needed so the Serializable exception can be rebuilt from
        /// stored data.
        /// </summary>
        protected TalkHandlerDisposeException(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
