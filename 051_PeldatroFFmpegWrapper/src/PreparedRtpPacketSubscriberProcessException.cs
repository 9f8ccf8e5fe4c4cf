using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PreparedRtpPacketSubscriberProcessException : DifferentPublishException 
    {
        public PreparedRtpPacketSubscriberProcessException()
            : base(ErrorMessages.PreparedRtpPacketSubscriberProcessException) => publishVariant = PublishVariants.PublishOnce;
        public PreparedRtpPacketSubscriberProcessException(Exception inner)
            : base(ErrorMessages.PreparedRtpPacketSubscriberProcessException, inner) => publishVariant = PublishVariants.PublishOnce;
        protected PreparedRtpPacketSubscriberProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
