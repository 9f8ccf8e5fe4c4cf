/*
 * Formats the FrameProcessingException resource with the connection's ip. The publish variant is
 * set to Global whenever the exception is constructed directly.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameProcessingException : DifferentPublishException
    {
        /// <summary>
        /// Null connParams or null ip both yield an empty ip, so this constructor is usable even
        /// without connection details.
        /// </summary>
        public FrameProcessingException(ConString connParams)
            : base(String.Format(ErrorMessages.FrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public FrameProcessingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.FrameProcessingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor that only calls the base and leaves publishVariant
        /// unassigned.
        /// </summary>
        protected FrameProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
