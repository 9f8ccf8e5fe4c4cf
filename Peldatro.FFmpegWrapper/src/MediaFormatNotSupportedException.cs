/*
 * Signals a media format that can't be handled. The format string goes into the ErrorMessages
 * template, and the second constructor also keeps the underlying exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class MediaFormatNotSupportedException : BaseApplicationException
    {
        public MediaFormatNotSupportedException(string mediaFormat)
            : base(string.Format(ErrorMessages.MediaFormatNotSupportedException, mediaFormat)) { }
        public MediaFormatNotSupportedException(string mediaFormat, Exception inner)
            : base(string.Format(ErrorMessages.MediaFormatNotSupportedException, mediaFormat), inner) { }
        /// <summary>
        /// Runtime deserialization uses this constructor, which only passes state to
        /// BaseApplicationException.
        /// </summary>
        protected MediaFormatNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
