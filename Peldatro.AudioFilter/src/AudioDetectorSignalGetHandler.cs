using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Receives the level of each audio packet the detector measured.
    /// </summary>
    public delegate void AudioDetectorSignalGetHandler(object sender, AudioDetectionSignalGetArgs signal);

    public class AudioDetectionSignalGetArgs : EventArgs
    {
        /// <summary>
        /// Mean level of the packet in dB below full scale.
        /// </summary>
        public double Signal { get; private set; }

        public AudioDetectionSignalGetArgs(double signal)
        {
            Signal = signal;
        }
    }
}
