/*
 * Defines a serializable exception whose message formats ErrorMessages.FrameMemCpyException with
 * the connection's ip as argument 0 and the frame size as argument 1.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class FrameMemCpyException : BaseApplicationException 
{
        public FrameMemCpyException(ConString connectionParams, int frameSize) : base(String.Format(ErrorMessages.FrameMemCpyException, connectionParams.ip, frameSize)) { }

        /// <summary>
        /// Builds the same message as the constructor above and keeps the causing exception as the
        /// inner exception.
        /// </summary>
        public FrameMemCpyException(ConString connectionParams, int frameSize, Exception inner) : base(String.Format(ErrorMessages.FrameMemCpyException, connectionParams.ip, frameSize), inner) { }

        protected FrameMemCpyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
