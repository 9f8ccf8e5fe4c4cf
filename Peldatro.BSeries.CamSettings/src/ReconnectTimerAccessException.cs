/*
 * Application exception whose message is the localized ReconnectTimerAccessException template,
 * with the camera IP as {0} and the integer location code as {1}.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class ReconnectTimerAccessException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// location is only written into the message text; nothing here validates its value.
        /// </summary>
        public ReconnectTimerAccessException(VideoSource.ConString connectionParams, int location)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.ReconnectTimerAccessException, connectionParams.ip, location)) { }

        /// <summary>
        /// Builds the same message and keeps the underlying failure as the inner exception.
        /// </summary>
        public ReconnectTimerAccessException(VideoSource.ConString connectionParams, int location, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.ReconnectTimerAccessException, connectionParams.ip, location), inner) { }

        protected ReconnectTimerAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
