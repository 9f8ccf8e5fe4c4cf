/*
 * Reports a failure to create a video decoder for a stream format and resolution, both of which
 * appear in the formatted message.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class VideoDecoderCreationException : BaseApplicationException
    {
        /// <summary>
        /// The codec is formatted directly and the resolution through Representation. Since inner
        /// defaults to null, one constructor covers both cases.
        /// </summary>
        public VideoDecoderCreationException(StreamFormat codec, VideoResolution resolution, Exception inner = default)
           : base(string.Format(ErrorMessages.VideoDecoderCreationException, codec, resolution.Representation), inner) { }
        protected VideoDecoderCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
