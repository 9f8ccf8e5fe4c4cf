using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// The exception is used to describe errors related to the disposal of the RtpPacketizer type
    /// </summary>
    [Serializable]
    public class RtpPacketizerDisposeException : DifferentPublishException
    {
        /// <summary>
        /// Constructor for exception
        /// </summary>
        /// <param name="subcomponent">Subcomponent identifier for which an error occurred</param>
        /// <param name="inner">Inner systems exception</param>
        public RtpPacketizerDisposeException(string subcomponent, Exception inner)
            : base(string.Format(ErrorMessages.RtpPacketizerDisposeException, subcomponent), inner) => publishVariant = PublishVariants.onlyOnce;
        protected RtpPacketizerDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
