/*
 * Reports a failure to create a video encoder. The stream format, resolution and frame rate are
 * inserted into ErrorMessages.VideoEncoderCreationException, with an optional underlying cause.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Class for describing exceptions related to the video encoder
    /// </summary>
    [Serializable]
    public class VideoEncoderCreationException : BaseApplicationException
    {
        /// <summary>
        /// The placeholders are filled in order as format, resolution.Representation, frameRate,
        /// for example a format value, its resolution text and 25.
        /// </summary>
        public VideoEncoderCreationException(StreamFormat format, VideoResolution resolution, int frameRate)
            : base(string.Format(ErrorMessages.VideoEncoderCreationException, format, resolution.Representation, frameRate)) { }
        /// <summary>
        /// The arguments are the same as in the constructor above, plus the exception that caused
        /// the failure.
        /// </summary>
        public VideoEncoderCreationException(StreamFormat format, VideoResolution resolution, int frameRate, Exception inner)
            : base(string.Format(ErrorMessages.VideoEncoderCreationException, format, resolution.Representation, frameRate), inner) { }
        /// <summary>
        /// Runtime deserialization uses this constructor, which only passes state to the base
        /// class.
        /// </summary>
        protected VideoEncoderCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
