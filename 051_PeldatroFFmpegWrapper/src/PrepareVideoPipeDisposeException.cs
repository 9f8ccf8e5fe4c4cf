using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class PrepareVideoPipeDisposeException : DifferentPublishException
    {
        public PrepareVideoPipeDisposeException(string resource)
            : base(string.Format(ErrorMessages.PrepareVideoPipeDisposeException, resource)) => publishVariant = PublishVariants.PublishOnce;
        public PrepareVideoPipeDisposeException(string resource, Exception inner)
            : base(string.Format(ErrorMessages.PrepareVideoPipeDisposeException, resource), inner) => publishVariant = PublishVariants.PublishOnce;
        protected PrepareVideoPipeDisposeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
