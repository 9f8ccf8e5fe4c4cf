/*
 * Fills an audio frame whose single segment is a run of G.726 blocks, each a separator followed by
 * payload. Only payload bytes are copied, optionally with each byte pair swapped; when the first
 * separator is invalid, the segment is copied as is.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.Net.DeviceRequests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.BSeries.SDK.MediaStream
{
    class FillFrameStrategyG726: FillFrameStrategyBase
    {
        /// <summary>
        /// When true, each pair of payload bytes is written in reverse order.
        /// </summary>
        private bool _swapBytes;

        public FillFrameStrategyG726(bool swapBytes)
        {
            _swapBytes = swapBytes;
        }

        /// <summary>
        /// True when the header-stripped frame starts with a valid separator that has a nonzero
        /// word count. Single() requires the frame to have exactly one packet, and a segment
        /// shorter than a separator makes the parser constructor throw.
        /// </summary>
        public static bool IsApplicable(SortedDictionary<int, SDKMediaPacket>.ValueCollection framePackets)
        {
            ArraySegment<byte>[] dataPortions = DropFrameHeaders(framePackets, out AbstractStreamParams _);
            G726DataParser parser = new G726DataParser(dataPortions.Single());

            return parser.DataPortionLength > 0;
        }

        protected override int GetTotalDataLength(ArraySegment<byte>[] dataPortions)
        {
            // Counts payload bytes in whole blocks. With a word count of 40, a block is 4 + 80
            // bytes, so 336 bytes give 336 / 84 * 80 = 320. With an invalid separator both lengths
            // are -1, so the result equals the raw count, matching the plain copy below.
            G726DataParser parser = new G726DataParser(dataPortions.Single());
            return parser.DataBytesCount;
        }

        protected override void FillFrameContent(byte[] frameContent, ArraySegment<byte>[] dataPortions)
        {
            ArraySegment<byte> portion = dataPortions.Single();
            G726DataParser parser = new G726DataParser(portion);
            if (parser.DataPortionLength > 0)
            {
                if (_swapBytes)
                {
                    SwapBytesAndFillFrameContent(parser, frameContent);
                }
                else
                {
                    FillFrameContent(parser, frameContent);
                }
            }
            else
            {
                FillFrameContent(portion, frameContent);
            }
        }

        private void SwapBytesAndFillFrameContent(G726DataParser parser, byte[] frameContent)
        {
            // The first byte of each pair goes to i + 1 and the second to i; with an odd buffer
            // length the last byte lands at i. The loop stops when the parser runs out or the
            // buffer is full.
            for (int i = 0; parser.MoveNext() && i < frameContent.Length; i += 2)
            {
                frameContent[i + 1 < frameContent.Length ? i + 1 : i] = parser.Current;
                if (parser.MoveNext())
                {
                    frameContent[i] = parser.Current;
                }
            }
        }

        private void FillFrameContent(G726DataParser parser, byte[] frameContent)
        {
            int i = 0;
            while (parser.MoveNext() && i < frameContent.Length)
            {
                frameContent[i++] = parser.Current;
            }
        }

        private void FillFrameContent(ArraySegment<byte> portion, byte[] frameContent)
        {
            Buffer.BlockCopy(portion.Array, portion.Offset, frameContent, 0, portion.Count);
        }
    }
}
