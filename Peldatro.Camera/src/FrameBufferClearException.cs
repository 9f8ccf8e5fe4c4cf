/*
 * Formats the FrameBufferClearException resource with the connection's ip. Each public constructor
 * sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameBufferClearException : DifferentPublishException
    {
        /// <summary>
        /// connParams and its ip are both checked, so a missing value becomes an empty string
        /// rather than a NullReferenceException.
        /// </summary>
        public FrameBufferClearException(ConString connParams)
            : base(String.Format(ErrorMessages.FrameBufferClearException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public FrameBufferClearException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.FrameBufferClearException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor. publishVariant is left as the base restores or defaults it.
        /// </summary>
        protected FrameBufferClearException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
