/*
 * Reports a general failure of the video pipe. The message is the fixed
 * ErrorMessages.PrepareVideoPipeException text, and both public constructors set publishVariant to
 * onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareVideoPipeException : DifferentPublishException
    {
        public PrepareVideoPipeException()
            : base(ErrorMessages.PrepareVideoPipeException) => publishVariant = PublishVariants.onlyOnce;
        public PrepareVideoPipeException(Exception inner)
            : base(ErrorMessages.PrepareVideoPipeException, inner) => publishVariant = PublishVariants.onlyOnce;
        /// <summary>
        /// Unlike the public constructors, this one leaves publishVariant to the base class.
        /// </summary>
        protected PrepareVideoPipeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
