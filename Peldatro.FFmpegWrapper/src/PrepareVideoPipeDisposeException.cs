/*
 * Reports a failure while releasing a resource of the video pipe. The resource name is formatted
 * into the ErrorMessages template, and both public constructors set publishVariant to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareVideoPipeDisposeException : DifferentPublishException
    {
        public PrepareVideoPipeDisposeException(string resource)
            : base(string.Format(ErrorMessages.PrepareVideoPipeDisposeException, resource)) => publishVariant = PublishVariants.onlyOnce;
        public PrepareVideoPipeDisposeException(string resource, Exception inner)
            : base(string.Format(ErrorMessages.PrepareVideoPipeDisposeException, resource), inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// This deserializing constructor doesn't assign publishVariant, so its value depends on
        /// what the base class restores.
        /// </summary>
        protected PrepareVideoPipeDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
