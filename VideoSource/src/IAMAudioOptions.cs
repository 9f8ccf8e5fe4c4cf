using System;
using Peldatro.AudioVideoFormats;

namespace VideoSource
{
    /// <summary>
    /// Audio options of the camera.
    /// </summary>
    public interface IAMAudioOptions : ICloneable
    {
        /// <summary>
        /// These audio options are copied through ICloneable.
        /// </summary>
        AudioSource Source { get; set; }

        bool AudioOn { get; set; }

        int SamplingFreq { get; set; }

        /// <summary>
        /// StreamFormat maps to VideoFormat by member name through ConvertTo.
        /// </summary>
        StreamFormat AudioFormat { get; set; }
    }
}
