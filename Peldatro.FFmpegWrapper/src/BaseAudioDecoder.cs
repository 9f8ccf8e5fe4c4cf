/*
 * Provides a base implementation of IAudioDecoder with fixed defaults: no source format, mono and
 * 8000 Hz. BitsPerSample is derived from Bitrate, SampleRate and Channels. All four DecodeFrame
 * overloads throw NotImplementedException, so a subclass must override the ones its callers use.
 * The static counters are public and are not changed here.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public class BaseAudioDecoder : CheckDisposable, IAudioDecoder
    {
        public static long createdAudioDecoderCounter = 0;
        public static long disposedAudioDecoderCounter = 0;

        protected bool isCodecExtraDataForceSet = false;

        public virtual StreamFormat SrcFormat
        {
            get { return StreamFormat.NONE; }
        }

        public virtual int Channels
        {
            get { return 1; }
        }

        public virtual int SampleRate
        {
            get { return 8000; }
        }

        /// <summary>
        /// This is a get-only auto-property that this class never assigns, so it keeps its default
        /// unless a subclass overrides it.
        /// </summary>
        public virtual CommonSampleFormat DstSampleFormat 
        { 
            get;
        }

        public virtual int BitsPerSample
        {
            // The value is bits per sample from the bitrate; for example, 128000 / (8000 × 1)
            // gives 16. Because Bitrate defaults to 0 here, the base value is 0.
            get { return this.Bitrate / (this.SampleRate * this.Channels); }
        }

        public virtual int Bitrate
        {
            get;
        }

        public virtual byte[] CodecExtraData
        {
            get;
            set;
        }
        

        public BaseAudioDecoder()
        { 
        }

       
        public virtual int DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, ref byte[] decodedData)
        {
            throw new NotImplementedException("DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, ref byte[] decodedData)");
        }

        public virtual IntPtr DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, out int decodedDataLength)
        {
            throw new NotImplementedException("DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, out int decodedDataLength)");
        }

        public virtual int DecodeFrame(byte[] encodedData, int encodedDataLength, ref byte[] decodedData, int encodedDataOffset = 0)
        {
            throw new NotImplementedException("DecodeFrame(byte[] encodedData, int encodedDataLength, ref byte[] decodedData)");
        }

        public virtual IntPtr DecodeFrame(byte[] encodedData, int encodedDataLength, out int decodedDataLength, int encodedDataOffset = 0)
        {
            throw new NotImplementedException("DecodeFrame(byte[] encodedData, int encodedDataLength, out int decodedDataLength)");
        }
        

        /// <summary>
        /// Nothing is released here, and base.Dispose is not called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
