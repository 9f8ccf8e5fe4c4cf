/*
 * Formats the MotionDetectorConfigException resource with the connection's ip into a
 * BaseApplicationException, optionally wrapping the cause.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class MotionDetectorConfigException : BaseApplicationException
    {
        /// <summary>
        /// connParams is dereferenced directly, so a null argument throws NullReferenceException
        /// during construction.
        /// </summary>
        public MotionDetectorConfigException(ConString connParams)
            : base(String.Format(ErrorMessages.MotionDetectorConfigException, connParams.ip))
        { }

        public MotionDetectorConfigException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.MotionDetectorConfigException, connParams.ip), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards to the base.
        /// </summary>
        protected MotionDetectorConfigException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
