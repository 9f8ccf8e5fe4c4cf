/*
 * Holds the format payload of an AVI stream: an unmanaged-layout bitmap header for video or a wave
 * format structure for audio, plus any trailing codec bytes kept in ExtraData. A chunk is either
 * built empty for a given stream type through the constructor, which sizes the content to the bare
 * structure, or filled by Parse. Parse reads the payload, picks video or audio from its first
 * field and its length, and maps it onto the matching structure through an unmanaged buffer. Only
 * the structure selected by streamType is meaningful, and the typed properties return defaults and
 * ignore writes for the other one. ToByteArray writes the base chunk bytes, then the marshalled
 * structure, then ExtraData.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Av = Peldatro.AudioVideoFormats;
using Peldatro.AVIWrapper;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class StrfCHUNK : CHUNK
    {
        /// <summary>
        /// Selects which of the two structures below is live; it is set by the constructor or by
        /// Parse and checked by every typed property and by ToByteArray.
        /// </summary>
        private StreamType streamType;
        private Avi.BITMAPINFOHEADER bitmapInfoHeader;
        private Av.WaveFormatEx waveFormatEx;

        private static readonly Type bitmapInfoHeaderType = typeof(Avi.BITMAPINFOHEADER);
        /// <summary>
        /// Unmanaged size of the header, computed once. It serves as the minimum video payload, as
        /// the offset where video extra data starts and as the value written into biSize.
        /// </summary>
        private static int bitmapInfoHeaderLength = Marshal.SizeOf(typeof(Avi.BITMAPINFOHEADER));
        private static readonly Type waveFormatType = typeof(Av.WaveFormatEx);
        private static int waveFormatLength = Marshal.SizeOf(typeof(Av.WaveFormatEx));

        public bool IsVideo { get { return streamType == StreamType.vids; } }

        public bool IsAudio { get { return streamType == StreamType.auds; } }

        public Av.VideoResolution Resolution
        {
            // Returns null for non-video streams, so callers must check IsVideo or null before
            // reading Width and Height.
            get { return this.IsVideo ? new Av.VideoResolution(bitmapInfoHeader.biWidth, bitmapInfoHeader.biHeight) : null; }
            set
            {
                // The setter also forces 24-bit pixels and recomputes the image size as width
                // times height times three bytes: 640 by 480 gives 640*480*24/8 = 921600 bytes. It
                // does nothing for audio streams.
                if (this.IsVideo)
                {
                    bitmapInfoHeader.biWidth = value.Width;
                    bitmapInfoHeader.biHeight = value.Height;
                    bitmapInfoHeader.biBitCount = 24;
                    bitmapInfoHeader.biSizeImage = bitmapInfoHeader.biWidth * bitmapInfoHeader.biHeight * bitmapInfoHeader.biBitCount / 8;
                }
            }
        }

        public int VideoCompression
        {
            // Reads and writes are ignored for non-video streams, and the getter then gives 0.
            get { return this.IsVideo ? bitmapInfoHeader.biCompression : 0; }
            set { if (this.IsVideo) { bitmapInfoHeader.biCompression = value; } }
        }

        public Av.WaveFormatEx WaveFormatEx
        {
            // Null for non-audio streams, and a write on such a stream is dropped.
            get { return this.IsAudio ? waveFormatEx : null; }
            set { if (this.IsAudio) { waveFormatEx = value; } }
        }

        /// <summary>
        /// Codec-specific bytes that follow the structure; Parse fills them and ToByteArray appends
        /// them unchanged.
        /// </summary>
        public byte[] ExtraData { get; set; }

        public StrfCHUNK() : base("strf") { }

        /// <summary>
        /// Builds an empty format for a new stream: video gets one plane and a biSize equal to the
        /// bare header length, and audio a default wave format. The content size is set to the
        /// structure length and added to the chunk Size.
        /// </summary>
        public StrfCHUNK(StreamType streamType) : this()
        {
            this.streamType = streamType;

            switch (streamType)
            {
                case StreamType.vids:
                    bitmapInfoHeader.biPlanes = 1;
                    bitmapInfoHeader.biSize = bitmapInfoHeaderLength;
                    this.contentSize = bitmapInfoHeaderLength;
                    break;
                case StreamType.auds:
                    this.contentSize = waveFormatLength;
                    break;
            }
            this.Size += this.contentSize;
        }

        public override void Parse(Stream stream, int size)
        {
            IntPtr pointer = IntPtr.Zero;
            try
            {
                // Reads the whole payload, looping because Stream.Read may return fewer bytes than
                // asked; reaching the end of the stream early throws UnexpectedChunkSizeException.
                byte[] headerData = new byte[size];
                int read = 0, n;
                while (read < headerData.Length && (n = stream.Read(headerData, read, headerData.Length - read)) > 0) read += n;
                if (read < headerData.Length) throw new UnexpectedChunkSizeException(FourCC, read, size);

                // Video is recognised when the first four bytes, the header's biSize, equal the
                // payload size, for example a 40-byte payload starting with 40. Otherwise a
                // payload at least as long as the wave format is taken as audio, and anything
                // shorter is rejected.
                if (size >= sizeof(int) && size == BitConverter.ToInt32(headerData, 0))
                {
                    if (size < bitmapInfoHeaderLength) throw new UnexpectedChunkSizeException(FourCC, size, bitmapInfoHeaderLength);
                    streamType = StreamType.vids;
                }
                else if (size >= waveFormatLength) streamType = StreamType.auds;
                else throw new UnexpectedChunkSizeException(FourCC, size, waveFormatLength);


                // The bytes are copied into unmanaged memory so PtrToStructure can map them onto
                // the structure layout; the finally block frees this buffer even when parsing
                // throws.
                pointer = Marshal.AllocHGlobal(size);
                Marshal.Copy(headerData, 0, pointer, headerData.Length);

                switch (streamType)
                {
                    case StreamType.vids:
                        bitmapInfoHeader = (Avi.BITMAPINFOHEADER)Marshal.PtrToStructure(pointer, bitmapInfoHeaderType);
                        bool dataChanged = false;
                        // Bit depths outside 24 to 32 are replaced by 24, and the change is
                        // logged.
                        if (bitmapInfoHeader.biBitCount < 24 || bitmapInfoHeader.biBitCount > 32)
                        {
                            if (log.IsInfoEnabled) log.InfoFormat(LogMessages.Log_FileMetadataReconstruction, string.Empty, $"bitmapInfoHeader.biBitCount: {bitmapInfoHeader.biBitCount} -> {24}");
                            bitmapInfoHeader.biBitCount = 24;
                            dataChanged = true;
                        }

                        // When the stream is writable, the corrected header is written back in
                        // place. StructureToPtr overwrites only the structure bytes of the buffer,
                        // so copying the buffer back keeps any trailing bytes. Seeking back by the
                        // payload length works because the read left the stream just past the
                        // payload.
                        if (dataChanged && stream.CanWrite)
                        {
                            Marshal.StructureToPtr(bitmapInfoHeader, pointer, true);
                            Marshal.Copy(pointer, headerData, 0, headerData.Length);
                            stream.Seek(-headerData.Length, SeekOrigin.Current);
                            stream.Write(headerData, 0, headerData.Length);
                            stream.Flush();
                        }

                        // Bytes beyond the bare header, as counted by biSize, are kept as
                        // ExtraData.
                        if (bitmapInfoHeader.biSize > bitmapInfoHeaderLength)
                        {
                            this.ExtraData = new byte[bitmapInfoHeader.biSize - bitmapInfoHeaderLength];
                            Buffer.BlockCopy(headerData, bitmapInfoHeaderLength, this.ExtraData, 0, this.ExtraData.Length);
                        }
                        break;
                    case StreamType.auds:
                        waveFormatEx = (Av.WaveFormatEx)Marshal.PtrToStructure(pointer, waveFormatType);
                        // Extra bytes are kept only when cbSize is positive, fits in what follows
                        // the structure and the format tag is known; otherwise ExtraData is left
                        // unchanged.
                        if (waveFormatEx.cbSize > 0 && waveFormatEx.cbSize <= (size - waveFormatLength) && waveFormatEx.wFormatTag != Av.AudioFormatTag.WAVE_FORMAT_UNKNOWN)
                        {
                            this.ExtraData = new byte[waveFormatEx.cbSize];
                            Buffer.BlockCopy(headerData, waveFormatLength, this.ExtraData, 0, waveFormatEx.cbSize);
                        }
                        break;
                }

                // The content size is the full payload length, extra bytes included, and it is
                // added onto Size.
                this.contentSize = size;
                this.Size += this.contentSize;
            }
            finally
            {
                if (pointer != IntPtr.Zero) Marshal.FreeHGlobal(pointer);
            }
        }

        public override byte[] ToByteArray()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] rawData = base.ToByteArray();
                memoryStream.Write(rawData, 0, rawData.Length);

                var pointer = IntPtr.Zero;
                try
                {
                    int size = 0;
                    switch (streamType)
                    {
                        case StreamType.vids:
                            size = Marshal.SizeOf(bitmapInfoHeader);
                            pointer = Marshal.AllocHGlobal(size);
                            Marshal.StructureToPtr(bitmapInfoHeader, pointer, true);
                            break;
                        case StreamType.auds:
                            size = Marshal.SizeOf(waveFormatEx);
                            pointer = Marshal.AllocHGlobal(size);
                            Marshal.StructureToPtr(waveFormatEx, pointer, true);
                            break;
                    }

                    // For a stream that is neither video nor audio, size stays 0, so only the base
                    // bytes are returned and ExtraData is not written.
                    if (size > 0)
                    {
                        rawData = new byte[size];
                        Marshal.Copy(pointer, rawData, 0, size);
                        memoryStream.Write(rawData, 0, rawData.Length);
                        if (this.ExtraData != null) memoryStream.Write(this.ExtraData, 0, this.ExtraData.Length);
                    }
                }
                finally
                {
                    if (pointer != IntPtr.Zero) Marshal.FreeHGlobal(pointer);
                }

                return memoryStream.ToArray();
            }
        }
    }
}
