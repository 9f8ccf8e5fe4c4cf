/*
 * Carries a picture size to event handlers; the parameterless constructor leaves Resolution null.
 */
using System;

namespace Peldatro.AudioVideoFormats
{
    public class VideoResolutionChangeEventArgs : EventArgs
    {
        public VideoResolutionChangeEventArgs()
        {
        }

        public VideoResolutionChangeEventArgs(VideoResolution resolution)
        {
            Resolution = resolution;
        }

        public VideoResolution Resolution { get; private set; }
    }
}
