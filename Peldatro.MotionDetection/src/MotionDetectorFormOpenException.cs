/*
 * Exception type whose two public constructors both use the
 * ErrorMessages.MotionDetectorFormOpenException text; one also keeps an inner exception as its
 * cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.MotionDetection
{
    [Serializable]
    public class MotionDetectorFormOpenException : BaseApplicationException
    {
        public MotionDetectorFormOpenException() : base(ErrorMessages.MotionDetectorFormOpenException) { }
        public MotionDetectorFormOpenException(Exception inner) : base(ErrorMessages.MotionDetectorFormOpenException, inner) { }
        /// <summary>
        /// Serialization constructor that goes with [Serializable], so the exception can be rebuilt
        /// from SerializationInfo.
        /// </summary>
        protected MotionDetectorFormOpenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
