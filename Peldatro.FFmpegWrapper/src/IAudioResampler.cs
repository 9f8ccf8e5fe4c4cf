/*
 * Defines the contract for converting raw audio between channel counts, sample rates and sample
 * formats, one frame at a time, from an input pointer to an output pointer with its length.
 */
using System;
using System.Timers;
using Peldatro.FFmpegWrapper;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public interface IAudioResampler: ICheckDisposable
    {
        int SrcChannels { get; }
        int DstChannels { get; }
        int SrcSampleRate { get; }
        int DstSampleRate { get; }
        CommonSampleFormat SrcSampleFormat { get; }
        CommonSampleFormat DstSampleFormat { get; }
        IntPtr ResampleFrame(IntPtr inFramePtr, int inFrameLength, out int outFrameLength);
    }
}
