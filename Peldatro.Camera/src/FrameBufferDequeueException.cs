/*
 * Formats the FrameBufferDequeueException resource with the connection's ip. The publish variant
 * is set to Global by both public constructors.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameBufferDequeueException : DifferentPublishException
    {
        /// <summary>
        /// Guarded against a null connParams and a null ip. Either case writes an empty ip into the
        /// message.
        /// </summary>
        public FrameBufferDequeueException(ConString connParams)
            : base(String.Format(ErrorMessages.FrameBufferDequeueException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public FrameBufferDequeueException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.FrameBufferDequeueException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Rebuilds the exception from serialized data by calling the base. No publishVariant
        /// assignment happens here.
        /// </summary>
        protected FrameBufferDequeueException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
