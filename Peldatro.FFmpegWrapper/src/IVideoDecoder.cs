/*
 * Declares the contract for a video decoder that takes encoded frames as a list, a native pointer
 * or a byte array, and returns either a native pointer with its decoded length or a Bitmap. Source
 * geometry is exposed through SrcWidth and SrcHeight, and output size and pixel format through the
 * Dst members, which the InitSwsScale overloads take as arguments. SrcSizeChanged is the event for
 * a change in source resolution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Peldatro.AudioVideoFormats;
using Peldatro.Core;


namespace Peldatro.FFmpegWrapper
{
    public interface IVideoDecoder : ICheckDisposable
    {
        bool IsActualResolutionVariable { get; set; }

        byte[] CodecExtraData { get; set; }

        StreamFormat SrcStreamFormat { get; }

        int SrcWidth { get; }

        int SrcHeight { get; }

        int Dst_Stride { get; }

        int DstWidth { get; }

        int DstHeight { get; }

        CommonPixelFormat DstPixelFormat { get; }

        Point DisplayedAreaLocation { get; }

        Size DisplayedAreaSize { get; }

        VideoResolution OverlayResolution { get; }

        nint[] DecodedFrame { get; }

        int[] DecodedStrides { get; }

        nint[] CapturedFrame { get; }

        int[] Captured_Stride { get; }

        CommonPixelFormat CapturedPixelFormat { get; }

        event EventHandler<VideoResolutionChangeEventArgs> SrcSizeChanged;


        nint DecodeFrameToPtr(List<FrameData> encodedFrames, out int decodedFrameLength);

        nint DecodeFrameToPtr(nint encodedFramePtr, int encodedFrameLength, bool isKey, out int decodedFrameLength);

        nint DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, bool isKey, out int decodedFrameLength);

        Bitmap DecodeFrame(List<byte[]> encodedFrames);

        Bitmap DecodeFrame(nint encodedFramePtr, int encodedFrameLength, bool isKey);

        Bitmap DecodeFrame(byte[] encodedFrame, int encodedFrameLength, bool isKey);

        void InitSwsScale(int dstWidth, int dstHeight);

        /// <summary>
        /// Unlike the overload that takes only an output size, this one also takes the source area
        /// to show and the output pixel format.
        /// </summary>
        void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, CommonPixelFormat dstPixFormat);

        void Reset();
    }
}
