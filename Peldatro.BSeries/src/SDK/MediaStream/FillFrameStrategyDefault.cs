/*
 * Concatenates the segments unchanged: the length is the sum of their counts and each segment
 * follows the previous one. For example, segments of 988, 1024 and 512 bytes land at offsets 0,
 * 988 and 2012 of a 2524-byte payload.
 */
using System;

namespace Peldatro.BSeries.SDK.MediaStream
{
    class FillFrameStrategyDefault : FillFrameStrategyBase
    {
        protected override int GetTotalDataLength(ArraySegment<byte>[] dataPortions)
        {
            int result = 0;
            foreach (ArraySegment<byte> portion in dataPortions)
            {
                result += portion.Count;
            }
            return result;
        }
        
        protected override void FillFrameContent(byte[] frameContent, ArraySegment<byte>[] dataPortions)
        {
            int i = 0;
            foreach (ArraySegment<byte> portion in dataPortions)
            {
                Buffer.BlockCopy(portion.Array, portion.Offset, frameContent, i, portion.Count);
                i += portion.Count;
            }
        }
    }
}
