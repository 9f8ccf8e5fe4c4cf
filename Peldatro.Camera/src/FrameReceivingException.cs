/*
 * Formats the FrameReceivingException resource with the connection's ip and sets the publish
 * variant to Global on each public constructor.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FrameReceivingException : DifferentPublishException
    {
        /// <summary>
        /// A null connParams or a null ip yields an empty ip. Nothing is dereferenced unguarded
        /// here.
        /// </summary>
        public FrameReceivingException(ConString connParams)
            : base(String.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public FrameReceivingException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.FrameReceivingException, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization entry point. It forwards to the base and does not touch publishVariant.
        /// </summary>
        protected FrameReceivingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
