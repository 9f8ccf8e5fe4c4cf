/*
 * Reports a failure to send a packet to one client. The client IP and port are formatted into the
 * message, an inner exception is required, and publishing is set to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;
using static Peldatro.FFmpegWrapper.FFmpeg57;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class RtpPacketizerSendPacketException : DifferentPublishException
    {
        /// <summary>
        /// The arguments fill placeholders in order, IP then port, and string.Format writes a null
        /// IP as an empty string.
        /// </summary>
        public RtpPacketizerSendPacketException(string clientIp, int clientPort, Exception inner)
            : base(
                  string.Format(
                      ErrorMessages.RtpPacketizerSendPacketException, clientIp, clientPort),
                  inner) => publishVariant = PublishVariants.onlyOnce;
        protected RtpPacketizerSendPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
