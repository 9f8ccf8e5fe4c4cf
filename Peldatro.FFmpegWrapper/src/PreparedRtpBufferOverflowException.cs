/*
 * Serializable exception whose message formats a client IP and port through an error-message
 * template, and which marks itself with the Critical publish variant.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;


namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PreparedRtpBufferOverflowException : DifferentPublishException
    {
        public PreparedRtpBufferOverflowException(string clientIp, int clientPort) : base(string.Format(ErrorMessages.PreparedRtpBufferOverflowException, clientIp, clientPort))
        {
            this.publishVariant = PublishVariants.Critical;
        }

        /// <summary>
        /// Deserialization constructor that hands the serialized state to the base class.
        /// </summary>
        protected PreparedRtpBufferOverflowException(SerializationInfo info, StreamingContext context) : base (info, context)
        {

        }
    }
}
