/*
 * Exception naming an audio format, bitrate and camera model, formatted from a message template
 * and published as a displayed message.
 */
using System;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
    public class AutoSelectAudioCodecException : DifferentPublishException
    {
        /// <summary>
        /// Both arguments are dereferenced while building the message, so neither may be null.
        /// </summary>
        public AutoSelectAudioCodecException(Camera camera, BDSeriesVideoOptions videoOptions)
            : base(String.Format(ErrorMessages.AutoSelectAudioCodecException, videoOptions.AudioFormat, videoOptions.AudioBitrate, camera.CamModel))
        { publishVariant = PublishVariants.DisplayMessage; }

    }
}
