/*
 * Reports a failure while preparing a frame in the RTP packetizer. It uses the fixed ErrorMessages
 * text, requires an inner exception and sets publishVariant to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class RtpPacketizerFramePreparingException : DifferentPublishException 
    {
        /// <summary>
        /// No placeholders are filled, so the message names no frame or client.
        /// </summary>
        public RtpPacketizerFramePreparingException(Exception inner)
            : base(ErrorMessages.RtpPacketizerFramePreparingException, inner) => publishVariant = PublishVariants.onlyOnce;
        protected RtpPacketizerFramePreparingException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
