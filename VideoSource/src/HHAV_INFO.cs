using System.Runtime.InteropServices;

namespace VideoSource
{
    /// <summary>
    /// Stream description the B-series vendor decoder (HH5KDecoder) takes with each frame: the
    /// video and the audio coding (device encoder numbers) and their parameters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HHAV_INFO
    {
        public uint nVideoEncodeType;
        public uint nVideoHeight;
        public uint nVideoWidth;
        public uint nAudioEncodeType;
        public uint nAudioChannels;
        public uint nAudioBits;
        public uint nAudioSamples;
    }
}
