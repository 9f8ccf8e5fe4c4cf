/*
 * Reports a failure while releasing a resource of the audio pipe. The resource name goes into the
 * ErrorMessages template, and both public constructors set publishVariant to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareAudioPipeDisposeException : DifferentPublishException
    {
        public PrepareAudioPipeDisposeException(string resource)
            : base(string.Format(ErrorMessages.PrepareAudioPipeDisposeException, resource)) => publishVariant = PublishVariants.onlyOnce;
        public PrepareAudioPipeDisposeException(string resource, Exception inner)
            : base(string.Format(ErrorMessages.PrepareAudioPipeDisposeException, resource), inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// This deserializing constructor doesn't assign publishVariant, so its value comes only
        /// from what the base class restores.
        /// </summary>
        protected PrepareAudioPipeDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
