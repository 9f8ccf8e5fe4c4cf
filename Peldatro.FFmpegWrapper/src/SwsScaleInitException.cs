/*
 * Reports a failure to set up a scaling context between two pixel formats and resolutions. Both
 * constructors build the same message, and only the second keeps an inner exception.
 */
using System;
using System.Runtime.Serialization;

using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class SwsScaleInitException : BaseApplicationException
    {
        /// <summary>
        /// Each resolution goes in through its Representation property, so the placeholders are
        /// filled in this order: source format, source resolution, destination format, destination
        /// resolution.
        /// </summary>
        public SwsScaleInitException(string srcPixelFormat, VideoResolution srcResolution, string dstPixeFormat, VideoResolution dstResolution) 
            : base(string.Format(ErrorMessages.SwsScaleInitException, srcPixelFormat, srcResolution.Representation, dstPixeFormat, dstResolution.Representation)) { }
        /// <summary>
        /// The arguments are the same as in the constructor above, in the same order, with the
        /// cause added.
        /// </summary>
        public SwsScaleInitException(string srcPixelFormat, VideoResolution srcResolution, string dstPixeFormat, VideoResolution dstResolution, Exception inner)
            : base(string.Format(ErrorMessages.SwsScaleInitException, srcPixelFormat, srcResolution.Representation, dstPixeFormat, dstResolution.Representation), inner) { }
        protected SwsScaleInitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
