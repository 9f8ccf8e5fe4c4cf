/*
 * Defines an exception with a fixed message from ErrorMessages. Both public constructors set
 * publishVariant to onlyOnce, while the serialization constructor only hands its data to the base
 * class.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PreparedRtpPacketSubscriberProcessException : DifferentPublishException 
    {
        public PreparedRtpPacketSubscriberProcessException()
            : base(ErrorMessages.PreparedRtpPacketSubscriberProcessException) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Keeps the underlying failure as the inner exception and uses the same fixed message.
        /// </summary>
        public PreparedRtpPacketSubscriberProcessException(Exception inner)
            : base(ErrorMessages.PreparedRtpPacketSubscriberProcessException, inner) => publishVariant = PublishVariants.onlyOnce;
        protected PreparedRtpPacketSubscriberProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
