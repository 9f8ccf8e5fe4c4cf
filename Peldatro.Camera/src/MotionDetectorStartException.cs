/*
 * Formats the MotionDetectorStartException resource with the connection's ip into a
 * DifferentPublishException, and sets the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class MotionDetectorStartException : DifferentPublishException
    {
        /// <summary>
        /// Unlike the frame-related types, this one does not null-check, so connParams must be
        /// non-null.
        /// </summary>
        public MotionDetectorStartException(ConString connParams)
            : base(String.Format(ErrorMessages.MotionDetectorStartException, connParams.ip))
        { publishVariant = PublishVariants.Global; }

        public MotionDetectorStartException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.MotionDetectorStartException, connParams.ip), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor. It forwards to the base and does not set publishVariant.
        /// </summary>
        protected MotionDetectorStartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
