/*
 * Wraps a failure while handling a stream state change, naming the connection's IP in the resource
 * message and marking the exception to be published only de personam.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.CameraStream
{
    [Serializable]
    public class StreamStateChangedProcessingException : DifferentPublishException
    {
        /// <summary>
        /// Substitutes three dashes for the IP when the connection parameters or their IP are null.
        /// </summary>
        public StreamStateChangedProcessingException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.StreamStateChangedProcessingException,
                                 connParams != null && connParams.ip != null ? connParams.ip : "---"),
                   inner)
        {
            this.publishVariant = PublishVariants.OnlyPublishDePersonam;
        }

        /// <summary>
        /// Unlike the public constructor, this deserialization path does not set the publish
        /// variant.
        /// </summary>
        protected StreamStateChangedProcessingException(SerializationInfo info,
                                                StreamingContext context)
            : base(info, context) { }
    }
}
