/*
 * Builds the header for one frame's data chunk, coded 01wb for audio frames and 00dc for all
 * others.
 */
using Av = Peldatro.AudioVideoFormats;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class DataCHUNK : CHUNK
    {
        public DataCHUNK(Av.FrameType frameType, int frameLength) : base(frameType == Av.FrameType.Audio ? "01wb" : "00dc")
        {
            this.contentSize = frameLength;
            // For a 1000-byte frame, Size becomes 1008.
            this.Size += this.contentSize;
        }
    }
}
