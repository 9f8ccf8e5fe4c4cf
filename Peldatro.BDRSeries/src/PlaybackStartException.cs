/*
 * Exception for a failed playback start, carrying the device IP, the requested start time
 * formatted dd.MM.yyyy HH:mm:ss and the underlying error; it is marked for publishing to the log.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDRSeries
{
    [Serializable]
    public class PlaybackStartException : DifferentPublishException
    {
        public PlaybackStartException(string ip, DateTime playbackInitTime, Exception inner)
            : base(string.Format(ErrorMessages.PlaybackStartException, ip, playbackInitTime.ToString("dd.MM.yyyy HH:mm:ss")), inner)
                => this.publishVariant = PublishVariants.Log;

        protected PlaybackStartException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
