/*
 * Reports a failure to open a video codec. The codec id, width and height go into the message, and
 * the publish variant of DifferentPublishException is set to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using static Peldatro.FFmpegWrapper.FFmpeg57;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class OpenVideoCodecException : DifferentPublishException
    {
        /// <summary>
        /// The template receives arguments in this order: codec id, width, height. string.Format
        /// writes a defined AVCodecID by its member name rather than its number.
        /// </summary>
        public OpenVideoCodecException(AVCodecID videoCodecId, int width, int height, Exception inner)
            : base(string.Format(ErrorMessages.OpenVideoCodecException, videoCodecId, width, height), inner) => publishVariant = PublishVariants.onlyOnce;
        protected OpenVideoCodecException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
