/*
 * Formats the MotionDetectorOnException resource with the connection's ip into a
 * BaseApplicationException, with or without an inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class MotionDetectorOnException : BaseApplicationException
    {
        /// <summary>
        /// Requires a non-null connParams, since ip is read while the message is built.
        /// </summary>
        public MotionDetectorOnException(ConString connParams)
            : base(String.Format(ErrorMessages.MotionDetectorOnException, connParams.ip))
        { }

        public MotionDetectorOnException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.MotionDetectorOnException, connParams.ip), inner)
        { }

        /// <summary>
        /// Rebuilds the exception from serialized data via the base.
        /// </summary>
        protected MotionDetectorOnException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
