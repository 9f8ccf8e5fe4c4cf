/*
 * Defines a serializable exception whose message formats
 * ErrorMessages.FrameReceivingCallbackException with the connection's ip. One constructor also
 * wraps the causing exception.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class FrameReceivingCallbackException : BaseApplicationException 
{
        public FrameReceivingCallbackException(ConString connectionParams) : base(String.Format(ErrorMessages.FrameReceivingCallbackException, connectionParams.ip)) { }

        public FrameReceivingCallbackException(ConString connectionParams, Exception inner) : base(String.Format(ErrorMessages.FrameReceivingCallbackException, connectionParams.ip), inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data by passing that data straight to the base
        /// constructor.
        /// </summary>
        protected FrameReceivingCallbackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
