/*
 * Application exception whose message is the localized FrameMemCpyException template, passed to
 * string.Format with the camera IP and then the frame size.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class FrameMemCpyException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public FrameMemCpyException(VideoSource.ConString connectionParams, int frameSize)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.FrameMemCpyException, connectionParams.ip, frameSize)) { }

        /// <summary>
        /// Builds the same message and keeps the failure that caused it as the inner exception.
        /// </summary>
        public FrameMemCpyException(VideoSource.ConString connectionParams, int frameSize, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.FrameMemCpyException, connectionParams.ip, frameSize), inner) { }

        /// <summary>
        /// Deserialization constructor that the [Serializable] attribute needs.
        /// </summary>
        protected FrameMemCpyException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
