/*
 * Formats the MotionDetectorSettingsSaveException resource with the connection's ip and raises it
 * as a BaseApplicationException.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class MotionDetectorSettingsSaveException : BaseApplicationException
    {
        /// <summary>
        /// No null guard: connParams must be supplied, or reading ip fails before the base
        /// constructor runs.
        /// </summary>
        public MotionDetectorSettingsSaveException(ConString connParams)
            : base(String.Format(ErrorMessages.MotionDetectorSettingsSaveException, connParams.ip))
        { }

        public MotionDetectorSettingsSaveException(ConString connParams, Exception inner)
            : base(String.Format(ErrorMessages.MotionDetectorSettingsSaveException, connParams.ip), inner)
        { }

        /// <summary>
        /// Deserialization constructor that forwards info and context to the base.
        /// </summary>
        protected MotionDetectorSettingsSaveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
