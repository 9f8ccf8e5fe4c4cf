/*
 * Reports a failed video frame decode. It chooses one of two ErrorMessages templates depending on
 * whether a size after decoding is known, and sets publishVariant to onlyOnce.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;
using static Peldatro.FFmpegWrapper.FFmpeg57;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class VideoFrameDecodingException : DifferentPublishException
    {
        /// <summary>
        /// This constructor uses the shorter template, which has only the size before decoding. For
        /// example, new VideoFrameDecodingException(1024) resolves here.
        /// </summary>
        public VideoFrameDecodingException(int beforeSize, Exception inner = default)
                    : base(string.Format(ErrorMessages.VideoFrameDecodingException, beforeSize), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        /// <summary>
        /// This constructor uses the Ex template with both sizes. For example, new
        /// VideoFrameDecodingException(1024, 512) picks this overload because the second int can't
        /// bind to Exception.
        /// </summary>
        public VideoFrameDecodingException(int beforeSize, int afterSize, Exception inner = default)
            : base(string.Format(ErrorMessages.VideoFrameDecodingExceptionEx, beforeSize, afterSize), inner)
        {
            publishVariant = PublishVariants.onlyOnce;
        }
        protected VideoFrameDecodingException(SerializationInfo info, StreamingContext context)
                    : base(info, context) { }
    }
}
