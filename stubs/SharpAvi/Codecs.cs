// Stand-in for SharpAvi's FourCC, BitsPerPixel and encoder interfaces (SharpAvi is not served):
// only the members that the callers use.
using System.Linq;

namespace SharpAvi
{
    /// <summary>Four-character code, stored as in the file: the first character in the low byte.</summary>
    public struct FourCC
    {
        private readonly uint value;

        public FourCC(uint value)
        {
            this.value = value;
        }

        public static explicit operator FourCC(string code)
        {
            return new FourCC(code == null ? 0 : (uint)code.PadRight(4).Take(4).Select((c, i) => (c & 0xFF) << (8 * i)).Sum());
        }

        internal uint Value => value;

        public override string ToString()
        {
            uint v = value;
            return new string(Enumerable.Range(0, 4).Select(i => (char)((v >> (8 * i)) & 0xFF)).ToArray());
        }
    }

    /// <summary>Bits per pixel of a video stream (biBitCount).</summary>
    public enum BitsPerPixel
    {
        Bpp8 = 8,
        Bpp32 = 32
    }
}

namespace SharpAvi.Codecs
{
    /// <summary>Turns a source frame into the data stored in a video stream.</summary>
    public interface IVideoEncoder
    {
        FourCC Codec { get; }
        BitsPerPixel BitsPerPixel { get; }
        int MaxEncodedSize { get; }
        int EncodeFrame(byte[] source, int srcOffset, byte[] destination, int destOffset, out bool isKeyFrame);
    }

    /// <summary>Turns source audio into the data stored in an audio stream.</summary>
    public interface IAudioEncoder
    {
        int ChannelCount { get; }
        int SamplesPerSecond { get; }
        int BitsPerSample { get; }
        short Format { get; }
        int BytesPerSecond { get; }
        int Granularity { get; }
        byte[] FormatSpecificData { get; }
        int GetMaxEncodedLength(int sourceCount);
        int EncodeBlock(byte[] source, int sourceOffset, int sourceCount, byte[] destination, int destinationOffset);
        int Flush(byte[] destination, int destinationOffset);
    }
}
