/*
 * Exception for a failure while processing motion detection. Its message is the
 * ErrorMessages.MotionDetectionProcessingException format filled in with the connection's ip, and
 * the protected constructor rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    [Serializable]
    public class MotionDetectionProcessingException : BaseApplicationException
    {
        public MotionDetectionProcessingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.MotionDetectionProcessingException, conString.ip), inner)
        {
        }

        protected MotionDetectionProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
