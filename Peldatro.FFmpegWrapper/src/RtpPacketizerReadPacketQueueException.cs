/*
 * Reports a failure while reading the packet queue for one client. The client address and port go
 * into the message, and publishVariant is set to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class RtpPacketizerReadPacketQueueException : DifferentPublishException
    {
        public RtpPacketizerReadPacketQueueException(string clientIp, int clientPort, Exception inner)
            : base(string.Format(ErrorMessages.RtpPacketizerReadPacketQueueException, clientIp, clientPort), inner)
        {
            // Setting the variant in the body has the same effect as the expression-bodied form
            // used by the sibling exceptions.
            publishVariant = PublishVariants.onlyOnce;
        }
        protected RtpPacketizerReadPacketQueueException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
