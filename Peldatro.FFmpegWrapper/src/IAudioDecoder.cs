/*
 * Defines the contract for audio decoders that turn encoded frames of SrcFormat into raw samples
 * in DstSampleFormat. The DecodeFrame overloads differ only in whether input comes as a pointer or
 * a managed array, and whether output goes into a caller array with its length returned, or comes
 * back as a pointer with the length in an out parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Peldatro.FFmpegWrapper;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public interface IAudioDecoder: ICheckDisposable
    {
        StreamFormat SrcFormat { get; }
        int Channels { get; }
        int SampleRate { get; }
        CommonSampleFormat DstSampleFormat { get; }
        int BitsPerSample { get; }
        int Bitrate { get; }
        byte[] CodecExtraData { get; set; }
        /// <summary>
        /// ref lets an implementation hand back a different array than the one passed in.
        /// </summary>
        int DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, ref byte[] decodedData);
        IntPtr DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, out int decodedDataLength);
        int DecodeFrame(byte[] encodedData, int encodedDataLength, ref byte[] decodedData, int encodedDataOffset = 0);
        IntPtr DecodeFrame(byte[] encodedData, int encodedDataLength, out int decodedDataLength, int encodedDataOffset = 0);
    }
}
