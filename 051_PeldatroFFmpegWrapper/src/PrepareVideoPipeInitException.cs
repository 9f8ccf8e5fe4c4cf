using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareVideoPipeInitException : DifferentPublishException
    {
        public PrepareVideoPipeInitException()
            : base(ErrorMessages.PrepareVideoPipeInitException) => publishVariant = PublishVariants.PublishOnce;
        public PrepareVideoPipeInitException(Exception inner)
            : base(ErrorMessages.PrepareVideoPipeInitException, inner) => publishVariant = PublishVariants.PublishOnce;
        protected PrepareVideoPipeInitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
