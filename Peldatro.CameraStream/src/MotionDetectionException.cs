/*
 * Defines two serializable exceptions for the motion detector. One is for a packet that failed to
 * parse, and the other is for a stream that could not be created. Both take their message text
 * from ErrorMessages and pass it, with any inner exception, to BaseApplicationException.
 */
namespace Peldatro.CameraStream
{
    using System;
    using VideoSource;

    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System.Runtime.Serialization;

    [Serializable]
    public class MotionDetectorPacketParseException : BaseApplicationException
    {
        public MotionDetectorPacketParseException()
            : base(ErrorMessages.MotionDetectorPacketParseException)
        { }

        public MotionDetectorPacketParseException(Exception inner)
            : base(ErrorMessages.MotionDetectorPacketParseException, inner)
        { }

        /// <summary>
        /// This constructor lets the [Serializable] type be rebuilt on deserialization by handing
        /// the stored state to the base class.
        /// </summary>
        protected MotionDetectorPacketParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class MotionDetectorStreamCreatingException : BaseApplicationException
    {
        /// <summary>
        /// Only the ip field of the connection parameters goes into the message, through the
        /// template's first placeholder.
        /// </summary>
        public MotionDetectorStreamCreatingException(ConString connParams)
            : base(string.Format(ErrorMessages.MotionDetectorStreamCreatingException, connParams.ip))
        { }

        /// <summary>
        /// Same message as above, with the underlying failure kept as the inner exception.
        /// </summary>
        public MotionDetectorStreamCreatingException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.MotionDetectorStreamCreatingException, connParams.ip), inner)
        { }

        protected MotionDetectorStreamCreatingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
