/*
 * Exception for invalid multicast settings whose message fills the ErrorMessages template with the
 * command, the connection string's ip and the details.
 */
using System;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RTSP
{
    [Serializable]
    public class InvalidMulticastSettingsException : DifferentPublishException
    {
        public InvalidMulticastSettingsException(string command, ConString conString, string details) : base(string.Format(ErrorMessages.InvalidMulticastSettingsException, command, conString.ip, details))
        {
            // Sets the publish variant to Log after the base constructor has built the message.
            this.publishVariant = PublishVariants.Log;
        }

        protected InvalidMulticastSettingsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
