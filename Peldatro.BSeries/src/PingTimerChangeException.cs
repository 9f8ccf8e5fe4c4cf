/*
 * Defines a serializable exception whose message formats ErrorMessages.PingTimerChangeException
 * with the connection's ip and an integer location.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class PingTimerChangeException : BaseApplicationException 
{
        /// <summary>
        /// The location fills format argument 1 after the ip at argument 0. A caller passing 2 gets
        /// that number wherever the format text places {1}.
        /// </summary>
        public PingTimerChangeException(ConString connectionParams, int location) : base(String.Format(ErrorMessages.PingTimerChangeException, connectionParams.ip, location)) { }

        public PingTimerChangeException(ConString connectionParams, int location, Exception inner) : base(String.Format(ErrorMessages.PingTimerChangeException, connectionParams.ip, location), inner) { }

        protected PingTimerChangeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
