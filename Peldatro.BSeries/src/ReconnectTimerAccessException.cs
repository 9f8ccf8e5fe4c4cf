/*
 * Defines a serializable exception whose message formats
 * ErrorMessages.ReconnectTimerAccessException with the connection's ip and an integer location.
 */
namespace Peldatro.BSeries {
    using System;
    using System.Runtime.Serialization;
    using VideoSource;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [Serializable]
    public class ReconnectTimerAccessException : BaseApplicationException 
{
        /// <summary>
        /// The ip goes in as format argument 0 and the location as argument 1. The location is
        /// formatted exactly as given, with no checking or mapping.
        /// </summary>
        public ReconnectTimerAccessException(ConString connectionParams, int location) : base(String.Format(ErrorMessages.ReconnectTimerAccessException, connectionParams.ip, location)) { }

        public ReconnectTimerAccessException(ConString connectionParams, int location, Exception inner) : base(String.Format(ErrorMessages.ReconnectTimerAccessException, connectionParams.ip, location), inner) { }

        protected ReconnectTimerAccessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
