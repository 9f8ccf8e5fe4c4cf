/*
 * Reports a failure while initialising the audio pipe. The message is the fixed ErrorMessages text
 * with no placeholders filled, and both public constructors mark the exception onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareAudioPipeInitException : DifferentPublishException
    {
        public PrepareAudioPipeInitException()
            : base(ErrorMessages.PrepareAudioPipeInitException) => publishVariant = PublishVariants.onlyOnce;
        public PrepareAudioPipeInitException(Exception inner)
            : base(ErrorMessages.PrepareAudioPipeInitException, inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Only the deserializing path skips setting publishVariant here.
        /// </summary>
        protected PrepareAudioPipeInitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
