/*
 * Application exception whose message is the localized PingTimerChangeException template, with the
 * camera IP as {0} and the integer location code as {1}.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class PingTimerChangeException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        /// <summary>
        /// location is only printed into the message; no range or meaning is checked here.
        /// </summary>
        public PingTimerChangeException(VideoSource.ConString connectionParams, int location)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.PingTimerChangeException, connectionParams.ip, location)) { }

        /// <summary>
        /// Builds the same message and keeps the underlying failure as the inner exception.
        /// </summary>
        public PingTimerChangeException(VideoSource.ConString connectionParams, int location, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.PingTimerChangeException, connectionParams.ip, location), inner) { }

        protected PingTimerChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
