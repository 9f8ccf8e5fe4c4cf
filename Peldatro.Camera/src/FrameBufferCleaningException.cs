/*
 * Formats the FrameBufferCleaningException resource with the connection's ip and sets the publish
 * variant to Global on both public constructors.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameBufferCleaningException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams or null ip produces an empty ip in the message. Construction never
        /// dereferences a null here.
        /// </summary>
        public FrameBufferCleaningException(ConString connParams)
            : base(String.Format(ErrorMessages.FrameBufferCleaningException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public FrameBufferCleaningException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.FrameBufferCleaningException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Used only when deserializing. It forwards to the base and does not set publishVariant.
        /// </summary>
        protected FrameBufferCleaningException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
