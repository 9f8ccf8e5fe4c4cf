/*
 * Reports a general failure of the audio pipe. The message is the fixed
 * ErrorMessages.PrepareAudioPipeException text, and both public constructors set publishVariant to
 * onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareAudioPipeException : DifferentPublishException
    {
        public PrepareAudioPipeException()
            : base(ErrorMessages.PrepareAudioPipeException) => publishVariant = PublishVariants.onlyOnce;
        public PrepareAudioPipeException(Exception inner)
            : base(ErrorMessages.PrepareAudioPipeException, inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Unlike the public constructors, this one leaves publishVariant to the base class.
        /// </summary>
        protected PrepareAudioPipeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
