/*
 * Represents the movi list, whose data is skipped on Parse. When called, CreateIndexEntries scans
 * the chunks stored from DataStreamPosition and builds an index with offsets relative to movi
 * data, then restores the stream position. GetFrameStatistic turns that index into frame
 * descriptors by adding the given movi offset. AudioFrameSize lazily takes the length of the first
 * audio entry in that index.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Av = Peldatro.AudioVideoFormats;
using H264 = Peldatro.AudioVideoFormats.H264;
using MPEG4 = Peldatro.AudioVideoFormats.MPEG4;
using CameraStream = Peldatro.CameraStream;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class MoviCHUNK : ListCHUNK
    {
        private int audioFrameSize;

        internal IndexEntryCollection IndexEntries { get; private set; }

        public int AudioFrameSize
        {
            get
            {
                // The value is cached only when it is nonzero, so a result of 0 is computed again
                // on each call.
                if (this.audioFrameSize == 0)
                    this.audioFrameSize = this.IndexEntries?.FindEntry(e => e.Value.id.Substring(2, 2) == "wb")?.ChunkLength ?? 0;

                return this.audioFrameSize;
            }
        }

        public MoviCHUNK(long streamPosition, int contentSize, string fileName = "")
            : this(contentSize, fileName)
        {
            // CreateIndexEntries seeks to this position, so a scan happens only when it is set.
            base.DataStreamPosition = streamPosition;
        }

        public MoviCHUNK(int contentSize, string fileName = "") : base("movi", fileName)
        {
            // Both contentSize and Size grow by the payload byte count given.
            this.contentSize += contentSize;
            this.Size += contentSize;
        }

        public override void Parse(Stream stream, int size)
        {
            //Skip unknown header data
            stream.Seek(size, SeekOrigin.Current);
        }

        public void CreateIndexEntries(Stream stream, Av.StreamFormat videoFormat)
        {
            // A position of 0, or one at or past the stream end, skips the scan and leaves
            // IndexEntries unchanged.
            if (DataStreamPosition > 0 && DataStreamPosition < stream.Length)
            {
                long lastPosition = stream.Position;
                stream.Seek(DataStreamPosition, SeekOrigin.Begin);

                this.IndexEntries = new IndexEntryCollection();
                var totalOffset = 0;
                var readCount = 0;
                int flags = 0;

                int sizeOfCode = 4;
                int sizeOfSize = 4;
                // Bytes read per chunk: the 8-byte header plus the start of the payload, which the
                // frame-type detectors receive.
                int head = videoFormat == Av.StreamFormat.H264 ? 100 : videoFormat == Av.StreamFormat.MPEG4 ? 32 : 8;
                byte[] head_bytes = new byte[head];

                while (totalOffset < this.contentSize - sizeOfCode)
                {
                    readCount = stream.Read(head_bytes, 0, head);
                    // A read too short to hold a code and a size ends the scan.
                    if (readCount < sizeOfCode + sizeOfSize)
                        break;
                    string code = Encoding.Default.GetString(head_bytes, 0, sizeOfCode);

                    // Any chunk id not ending in dc, wb or db ends the scan.
                    if (code.Substring(2, 2) != "dc" && code.Substring(2, 2) != "wb" && code.Substring(2, 2) != "db")
                        break;

                    int dataLength = BitConverter.ToInt32(head_bytes, sizeOfSize);

                    Av.FrameType frameType = Av.FrameType.Unknown;

                    if (code.Substring(2, 2) == "wb") frameType = Av.FrameType.Audio;
                    else
                    {
                        // For other video formats the type stays Unknown, so no entry is added,
                        // although the offset still advances.
                        switch (videoFormat)
                        {
                            case Av.StreamFormat.MPEG4:
                                frameType = MPEG4.MPEG4Core.GetFrameType(head_bytes, head_bytes.Length);
                                // An MPEG4 chunk of exactly the minimum video frame size whose
                                // type is not recognised counts as a P-frame.
                                if (frameType == Av.FrameType.Unknown && dataLength == CameraStream.StreamStatistic.MinimumVideoFrameSizeLimit) frameType = Av.FrameType.VideoP;
                                break;
                            case Av.StreamFormat.H264:
                                frameType = H264.H264Core.GetFrameType(head_bytes, head_bytes.Length);
                                break;
                        }
                    }

                    if (frameType != Av.FrameType.Unknown)
                    {
                        switch (frameType)
                        {
                            case Av.FrameType.VideoI:
                            case Av.FrameType.Audio:
                                flags = AVIINDEXENTRY.iFrame;
                                break;
                            default:
                                flags = 0;
                                break;
                        }

                        this.IndexEntries.Add(new AVIINDEXENTRY(code, flags, totalOffset, dataLength));
                    }
                    // Example: a 101-byte chunk at offset 0 moves the next offset to 109, and then
                    // to 110 after the pad.
                    totalOffset += dataLength + 8;

                    // readCount bytes are already consumed. Example: 32 read from a 101-byte chunk
                    // seeks 77 further, landing just past the data, and the pad seek follows.
                    stream.Seek(dataLength - readCount + 8, SeekOrigin.Current);
                    if ((dataLength & 1) == 1)
                    {
                        stream.Seek(1, SeekOrigin.Current);
                        ++totalOffset;
                    }

                }
                stream.Seek(lastPosition, SeekOrigin.Begin);
            }
        }

        public CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem> GetFrameStatistic(int moviOffset)
        {
            CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem> result = null;
            if (this.IndexEntries != null && 0 < this.IndexEntries.Count())
            {
                result = new CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem>();
                foreach (AVIINDEXENTRY entry in this.IndexEntries)
                {
                    // Unlike idx1, MJPEG gets no special case here, and moviOffset is always
                    // added.
                    result.Add(new CameraStream.FrameStatisticItem(
                        entry.id.Substring(2, 2) == "wb" ? Av.FrameType.Audio : (entry.flags & AVIINDEXENTRY.iFrame) == AVIINDEXENTRY.iFrame ? Av.FrameType.VideoI : Av.FrameType.VideoP,
                        DateTime.MinValue,
                        entry.chunkOffset + moviOffset,
                        entry.chunkLength,
                        Convert.ToInt16(entry.id.Substring(0, 2)),
                        this.FileName));
                }
            }
            // Null when no index was built or it is empty.
            return result;
        }
    }
}
