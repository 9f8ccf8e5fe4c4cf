/*
 * Default base for audio encoders behind IAudioEncoder. Its encode and fill methods throw
 * NotImplementedException, so a subclass must override whichever overloads its callers use. Reset
 * and Dispose do nothing here. Channels defaults to mono and SampleRate to 8000, and both feed the
 * derived BitsPerSample value.
 */
using Peldatro.AudioVideoFormats;
using System;


namespace Peldatro.FFmpegWrapper
{
    public class BaseAudioEncoder : CheckDisposable, IAudioEncoder
    {
        public static long createdAudioEncoderCounter = 0;
        public static long disposedAudioEncoderCounter = 0;

        public virtual StreamFormat DstFormat
        {
            get;
        }

        public virtual Int32 FrameSize { get; }
        public virtual CommonSampleFormat SrcSampleFormat { get; }
        public virtual Int32 Channels
        {
            get
            {
                return 1;
            }
        }
        public virtual Int32 SampleRate
        {
            get
            {
                return 8000;
            }
        }
        public virtual Int32 SampleSize { get; }
        public virtual Int32 BitsPerSample
        {
            get
            {
                // Example: a Bitrate of 64000 at 8000 Hz mono gives 64000 / 8000 = 8. The integer
                // division truncates. In the base class Bitrate is an unassigned get-only
                // property, so this returns 0 unless a subclass overrides it. An override that
                // returns 0 for SampleRate or Channels would make this throw
                // DivideByZeroException.
                return Bitrate / (SampleRate * Channels);
            }
        }
        public virtual Int32 Bitrate { get; }
        public virtual byte[] CodecExtraData { get; set; }

        public BaseAudioEncoder()
        {
        }

        public virtual Int32 EncodeFrame(byte[] inBuffer, Int32 inDataLength, ref byte[] outBuffer)
        {
            throw new NotImplementedException($"{nameof(EncodeFrame)}(byte[] inBuffer, int inDataLength, ref byte[] outBuffer)");
        }

        public virtual IntPtr EncodeFrame(IntPtr inBufferPtr, Int32 inDataLength, out Int32 encodedFrameLength)
        {
            throw new NotImplementedException($"{nameof(EncodeFrame)}(IntPtr inBufferPtr, int inDataLength, out int encodedFrameLength)");
        }

        public virtual Int32 FillEmptyFrame(byte[] buffer, Int32 length, Int32 offset = -1)
        {
            throw new NotImplementedException($"{nameof(FillEmptyFrame)}(byte[] buffer, int length, int offset = -1)");
        }

        public virtual void Reset()
        {
        }

        protected override void Dispose(Boolean disposing)
        {
        }
    }
}
