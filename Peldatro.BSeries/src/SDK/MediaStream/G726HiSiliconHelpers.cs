/*
 * Builds the block layout that G726DataParser reads. Raw G.726 data is cut into frameSize-byte
 * pieces, each prefixed with a 4-byte separator of 0x00, 0x01, the word count frameSize / 2 and
 * 0x00. Each byte pair can optionally be swapped.
 */
using Peldatro.AudioVideoFormats;
using System;

namespace Peldatro.BSeries.SDK.MediaStream
{
    static class G726HiSiliconHelpers
    {
        public static void SplitIntoFrames(
            ArraySegment<byte> srcBuffer, 
            ArraySegment<byte> dstBuffer, 
            int frameSize, 
            bool swapBytes = false
            )
        {
            if (frameSize < 0 || frameSize % 2 != 0)
            {
                throw new ArgumentInvalidException("frameSize");
            }
            // The source must be nonempty and hold whole frames. For example, 320 bytes with
            // frameSize 80 give 4 frames, which need at least 4 * 84 = 336 destination bytes.
            if (srcBuffer.Count == 0 || srcBuffer.Count % frameSize != 0)
            {
                throw new ArgumentInvalidException("srcBuffer");
            }
            int framesCount = srcBuffer.Count / frameSize;
            if (dstBuffer.Count < framesCount * (frameSize + 4))
            {
                throw new ArgumentInvalidException("dstBuffer");
            }

            int srcIdx = srcBuffer.Offset;
            int dstIdx = dstBuffer.Offset;
            for (int n = 0; n < framesCount; n++)
            {
                dstBuffer.Array[dstIdx++] = 0x00;
                dstBuffer.Array[dstIdx++] = 0x01;
                // The word count is stored in one byte, so only frame sizes up to 510 give the
                // exact count.
                dstBuffer.Array[dstIdx++] = (byte)(frameSize / 2);
                dstBuffer.Array[dstIdx++] = 0x00;
                if (swapBytes)
                {
                    for (int i = 0; i < frameSize; i += 2)
                    {
                        dstBuffer.Array[dstIdx] = srcBuffer.Array[srcIdx + 1];
                        dstBuffer.Array[dstIdx + 1] = srcBuffer.Array[srcIdx];
                        srcIdx += 2;
                        dstIdx += 2;
                    }
                }
                else
                {
                    Buffer.BlockCopy(srcBuffer.Array, srcIdx, dstBuffer.Array, dstIdx, frameSize);
                    srcIdx += frameSize;
                    dstIdx += frameSize;
                }
            }
        }
    }
}
