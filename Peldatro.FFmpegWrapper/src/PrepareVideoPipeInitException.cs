/*
 * Reports a failure while initialising the video pipe. The message is the fixed ErrorMessages text
 * with no placeholders filled, and both public constructors mark the exception onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareVideoPipeInitException : DifferentPublishException
    {
        public PrepareVideoPipeInitException()
            : base(ErrorMessages.PrepareVideoPipeInitException) => publishVariant = PublishVariants.onlyOnce;
        public PrepareVideoPipeInitException(Exception inner)
            : base(ErrorMessages.PrepareVideoPipeInitException, inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Only the deserializing path skips setting publishVariant here.
        /// </summary>
        protected PrepareVideoPipeInitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
