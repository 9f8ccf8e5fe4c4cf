/*
 * Defines the contract for audio encoders that take raw samples in SrcSampleFormat and produce
 * frames of DstFormat. FrameSize and SampleSize describe the input, frames are encoded from a
 * managed array or a pointer, and Reset restarts the encoder.
 */
using System;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public interface IAudioEncoder: ICheckDisposable
    {
        StreamFormat DstFormat { get; }
        int FrameSize { get; }
        CommonSampleFormat SrcSampleFormat { get; }
        int SampleSize { get; }
        int Channels { get; }
        int SampleRate { get; }
        int BitsPerSample { get; }
        int Bitrate { get; }
        byte[] CodecExtraData { get; set; }
        int EncodeFrame(byte[] inBuffer, int inDataLength, ref byte[] outBuffer);
        IntPtr EncodeFrame(IntPtr inBufferPtr, int inDataLength, out int encodedFrameLength);
        int FillEmptyFrame(byte[] buffer, int length, int offset = -1);
        void Reset();
    }
}
