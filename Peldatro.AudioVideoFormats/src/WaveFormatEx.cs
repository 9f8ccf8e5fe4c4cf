/*
 * Pack = 2 places fields on two-byte boundaries instead of aligning the ints to four. The
 * StreamFormat constructor fills only the format tag and leaves every other field zero.
 */
using System.Runtime.InteropServices;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// The WAVEFORMATEX header, laid out as stored in files (18 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatEx
    {
        public AudioFormatTag wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;

        public WaveFormatEx()
        {
        }

        public WaveFormatEx(StreamFormat format)
        {
            wFormatTag = format.ToAudioFormatTag();
        }
    }
}
