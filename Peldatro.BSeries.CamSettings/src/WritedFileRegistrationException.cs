/*
 * Application exception whose message is the localized WritedFileRegistrationException template,
 * with the protocol name as {0} and the camera IP as {1}. This is the reverse of the order of the
 * constructor parameters.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class WritedFileRegistrationException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
    {
        public WritedFileRegistrationException(VideoSource.ConString connectionParams, string protocolName)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.WritedFileRegistrationException, protocolName, connectionParams.ip)) { }

        /// <summary>
        /// Builds the same message and keeps the underlying failure as the inner exception.
        /// </summary>
        public WritedFileRegistrationException(VideoSource.ConString connectionParams, string protocolName, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.WritedFileRegistrationException, protocolName, connectionParams.ip), inner) { }

        /// <summary>
        /// Deserialization constructor that the [Serializable] attribute needs.
        /// </summary>
        protected WritedFileRegistrationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
