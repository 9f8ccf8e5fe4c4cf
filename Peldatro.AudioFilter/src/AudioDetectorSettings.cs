using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Settings of the camera's audio detector, applied to its AudioGate.
    /// </summary>
    [Serializable]
    public class AudioDetectorSettings
    {
        /// <summary>
        /// Alarm threshold in dB below full scale (-40 dB is a level of 0.01).
        /// </summary>
        public double ThresholdDecibels { get; set; } = -40;

        /// <summary>
        /// Window of the attack average, in samples.
        /// </summary>
        public long Attack { get; set; }

        /// <summary>
        /// Window of the release average, in samples.
        /// </summary>
        public long Release { get; set; }
    }
}
