/*
 * Declares a video encoder contract: a raw frame, given as one plane or as plane and stride
 * arrays, goes in, and a pointer to encoded data comes out with its length and a key-frame flag.
 */
using Peldatro.Core;


namespace Peldatro.FFmpegWrapper
{
    public interface IVideoEncoder : ICheckDisposable
    {
        int Bitrate { get; }

        byte[] CodecExtraData { get; }

        long CurrentTimestamp { get; }

        int Framerate { get; }

        int GopSize { get; }

        int[] Stride { get; }


        nint EncodeFrame(nint data, int stride, out int encodedDataLength, out bool isKeyFrame);

        nint EncodeFrame(nint[] data, int[] stride, out int encodedDataLength, out bool isKeyFrame);

        void Reset();
    }
}
