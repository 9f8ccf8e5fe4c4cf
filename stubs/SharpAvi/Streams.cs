// Stand-in for SharpAvi's AVI stream interfaces and streams (SharpAvi is not served): a video or
// audio stream of an AviWriter, optionally passing its data through an encoder first.
using System;
using SharpAvi.Codecs;

namespace SharpAvi.Output
{
    public interface IAviStream
    {
        int Index { get; }
        string Name { get; set; }
    }

    public interface IAviVideoStream : IAviStream
    {
        int Width { get; set; }
        int Height { get; set; }
        BitsPerPixel BitsPerPixel { get; set; }
        FourCC Codec { get; set; }
        int FramesWritten { get; }
        void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int length);
    }

    public interface IAviAudioStream : IAviStream
    {
        int ChannelCount { get; set; }
        int SamplesPerSecond { get; set; }
        int BitsPerSample { get; set; }
        short Format { get; set; }
        int BytesPerSecond { get; set; }
        /// <summary>Size in bytes of one indivisible block (nBlockAlign, dwSampleSize).</summary>
        int Granularity { get; }
        /// <summary>Rate / Scale is the number of blocks per second (dwRate, dwScale).</summary>
        int Scale { get; set; }
        int Rate { get; set; }
        byte[] FormatSpecificData { get; set; }
        int BlocksWritten { get; }
        void WriteBlock(byte[] data, int startIndex, int length);
    }

    internal abstract class AviStream : IAviStream
    {
        protected readonly AviWriter writer;

        protected AviStream(AviWriter writer, int index)
        {
            this.writer = writer;
            Index = index;
        }

        public int Index { get; }
        /// <summary>
        /// The name is kept but never written to the file, since WriteHeader emits no strn chunk;
        /// SharpAvi writes a non-empty stream name into the stream's header list.
        /// </summary>
        public string Name { get; set; }
        /// <summary>Largest chunk written, the stream's suggested buffer size.</summary>
        internal int MaxChunkSize { get; set; }
        internal abstract void Flush();
    }

    internal class AviVideoStream : AviStream, IAviVideoStream
    {
        private readonly IVideoEncoder encoder;
        private byte[] encoded;

        public AviVideoStream(AviWriter writer, int index, int width, int height, BitsPerPixel bitsPerPixel, IVideoEncoder encoder)
            : base(writer, index)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
            this.encoder = encoder;
            if (encoder != null)
            {
                Codec = encoder.Codec;
                BitsPerPixel = encoder.BitsPerPixel;
            }
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public BitsPerPixel BitsPerPixel { get; set; }
        public FourCC Codec { get; set; }
        public int FramesWritten { get; private set; }

        public void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int length)
        {
            // With an encoder, the encoder gives the stored data and its key-frame flag.
            if (encoder != null)
            {
                if (encoded == null || encoded.Length < encoder.MaxEncodedSize)
                    encoded = new byte[encoder.MaxEncodedSize];
                length = encoder.EncodeFrame(frameData, startIndex, encoded, 0, out isKeyFrame);
                frameData = encoded;
                startIndex = 0;
            }
            writer.WriteChunk(this, "dc", frameData, startIndex, length, isKeyFrame);
            FramesWritten++;
        }

        internal override void Flush() { }
    }

    internal class AviAudioStream : AviStream, IAviAudioStream
    {
        private readonly IAudioEncoder encoder;
        private byte[] encoded;

        public AviAudioStream(AviWriter writer, int index, int channelCount, int samplesPerSecond, int bitsPerSample, IAudioEncoder encoder)
            : base(writer, index)
        {
            this.encoder = encoder;
            ChannelCount = channelCount;
            SamplesPerSecond = samplesPerSecond;
            BitsPerSample = bitsPerSample;
            Format = 1; // PCM
            if (encoder != null)
            {
                ChannelCount = encoder.ChannelCount;
                SamplesPerSecond = encoder.SamplesPerSecond;
                BitsPerSample = encoder.BitsPerSample;
                Format = encoder.Format;
                FormatSpecificData = encoder.FormatSpecificData;
            }
            BytesPerSecond = encoder?.BytesPerSecond ?? SamplesPerSecond * Granularity;
            Scale = Granularity;
            Rate = BytesPerSecond;
        }

        public int ChannelCount { get; set; }
        public int SamplesPerSecond { get; set; }
        public int BitsPerSample { get; set; }
        public short Format { get; set; }
        public int BytesPerSecond { get; set; }
        // The encoder's block size is read each time, since it may be set after the stream is made.
        public int Granularity => encoder?.Granularity ?? (ChannelCount * BitsPerSample + 7) / 8;
        public int Scale { get; set; }
        public int Rate { get; set; }
        public byte[] FormatSpecificData { get; set; }
        public int BlocksWritten { get; private set; }
        /// <summary>Bytes stored in the file, for the stream length.</summary>
        internal long BytesWritten { get; private set; }

        public void WriteBlock(byte[] data, int startIndex, int length)
        {
            if (encoder != null)
            {
                Reserve(encoder.GetMaxEncodedLength(length));
                length = encoder.EncodeBlock(data, startIndex, length, encoded, 0);
                data = encoded;
                startIndex = 0;
            }
            Write(data, startIndex, length);
            BlocksWritten++;
        }

        internal override void Flush()
        {
            if (encoder == null) return;
            Reserve(encoder.GetMaxEncodedLength(0));
            int length = encoder.Flush(encoded, 0);
            if (length > 0) Write(encoded, 0, length);
        }

        private void Reserve(int size)
        {
            if (encoded == null || encoded.Length < size) encoded = new byte[size];
        }

        private void Write(byte[] data, int startIndex, int length)
        {
            writer.WriteChunk(this, "wb", data, startIndex, length, true);
            BytesWritten += length;
        }
    }
}
