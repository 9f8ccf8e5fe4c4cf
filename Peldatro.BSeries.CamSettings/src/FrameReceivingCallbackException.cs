/*
 * Application exception whose message is the localized FrameReceivingCallbackException resource
 * template, passed to string.Format with the camera IP from the connection parameters.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class FrameReceivingCallbackException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public FrameReceivingCallbackException(VideoSource.ConString connectionParams)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.FrameReceivingCallbackException, connectionParams.ip)) { }

        /// <summary>
        /// Builds the same message and keeps the underlying failure as the inner exception.
        /// </summary>
        public FrameReceivingCallbackException(VideoSource.ConString connectionParams, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.FrameReceivingCallbackException, connectionParams.ip), inner) { }

        /// <summary>
        /// Deserialization constructor that the [Serializable] attribute needs.
        /// </summary>
        protected FrameReceivingCallbackException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
