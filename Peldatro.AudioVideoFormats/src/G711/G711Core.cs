/*
 * Writes G.711 silence into buffers. FillEmptyFrame chooses the A-law or µ-law silence byte from
 * the stream format and fills a range of the buffer with it. Both GetUnitSamples overloads return
 * frameLength as given and ignore the frame data.
 */
using System;

namespace Peldatro.AudioVideoFormats.G711
{
    public abstract class G711Core
    {
        public static int GetUnitSamples(IntPtr framePtr, int frameLength = 0, byte[] extraData = null)
        {
            return frameLength;
        }

        public static int GetUnitSamples(byte[] frameContent, int frameLength = 0, int offset = 0, byte[] extraData = null)
        {
            return frameLength;
        }

        public static byte silenceULAW = 0xFF;
        public static byte silenceALAW = 0xD5;

        public static int FillEmptyFrame(StreamFormat audioFormat, byte[] buffer, int length, int offset = -1)
        {
            byte silence = 0;

            switch (audioFormat)
            {
                case StreamFormat.PCMA:
                    silence = silenceALAW;
                    break;
                case StreamFormat.PCMU:
                    silence = silenceULAW;
                    break;
                default:
                    // For formats other than PCMA and PCMU, the buffer is left untouched and the
                    // incoming offset is returned, which can be -1.
                    return offset;
            }

            // length is an exclusive end index capped at buffer.Length, not a count from offset.
            // The result is the last index written: offset 2 and length 5 write indices 2, 3 and 4
            // and return 4.
            int index = offset > -1 ? offset : 0;

            while (index < Math.Min(length, buffer.Length))
            {
                buffer[index++] = silence;
            }

            return index - 1;
        }
    }
}
