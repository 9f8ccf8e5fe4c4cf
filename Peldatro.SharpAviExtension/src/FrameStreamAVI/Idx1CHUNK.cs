/*
 * Builds and reads the idx1 index of an AVI file. The descriptor constructor turns frame
 * descriptors into index entries whose offsets run on from initOffset. Parse reads entries from a
 * stream and records the first chunk length seen for each audio stream id. ToByteArray writes the
 * chunk header and then the entries. GetFrameStatistic turns the entries back into frame
 * descriptors with file offsets. IndexEntries stays null unless the constructor gets at least one
 * descriptor, or Parse reads at least one whole entry with withoutIndexTable false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Av = Peldatro.AudioVideoFormats;
using CameraStream = Peldatro.CameraStream;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class Idx1CHUNK : CHUNK
    {
        internal IndexEntryCollection IndexEntries { get; private set; }

        /// <summary>
        /// Returns the length stored in the first entry the dictionary enumerates, or 0 when Parse
        /// found no audio entry.
        /// </summary>
        public int AudioFrameSize { get { return this.audioFrameSizes.Count > 0 ? this.audioFrameSizes.First().Value : 0; } }

        /// <summary>
        /// Keyed by the four-character chunk id such as "01wb". Each key holds only the first
        /// length seen for that id.
        /// </summary>
        private Dictionary<string, int> audioFrameSizes = new Dictionary<string, int>();

        public Idx1CHUNK(string fileName = "", long streamPosition = 0) : base("idx1", fileName, streamPosition) { }

        public Idx1CHUNK(IEnumerable<CameraStream.FrameStatisticItem> frameDescriptors, int initOffset, string fileName = "") : this(fileName)
        {
            if (frameDescriptors.Count() > 0)
            {
                int _offset = initOffset;
                int length = AVIINDEXENTRY.Length;

                this.IndexEntries = new IndexEntryCollection();
                foreach (CameraStream.FrameStatisticItem item in frameDescriptors)
                {
                    // Audio frames get id "01wb" and all others "00dc". Both key frames and audio
                    // frames carry the iFrame flag.
                    this.IndexEntries.Add(new AVIINDEXENTRY(item.type == Av.FrameType.Audio ? "01wb" : "00dc", item.type == Av.FrameType.VideoI || item.type == Av.FrameType.Audio ? AVIINDEXENTRY.iFrame : 0, _offset, item.size));
                    // Example: with initOffset 4 and a 101-byte frame, the next entry starts at 4
                    // + 101 + HeadSize, plus 1 pad byte added below.
                    _offset += item.size + CHUNK.HeadSize;

                    // Odd-sized chunks are followed by one pad byte, so offsets must skip it to
                    // stay aligned with the movi data.
                    if ((item.size & 1) == 1) ++_offset;

                    this.contentSize += length;
                }

                // Size grows once by the total entry bytes, so the header written by ToByteArray
                // matches the entry data.
                this.Size += this.contentSize;
            }
        }

        public int GetFirstAudioFrameSize(int streamNumber)
        {
            // Stream 1 becomes "01wb". Unknown streams return 0.
            string streamName = Convert.ToString(streamNumber).PadLeft(2, '0') + "wb";
            return !this.audioFrameSizes.ContainsKey(streamName) ? 0 : this.audioFrameSizes[streamName];
        }

        public override void Parse(Stream stream, int size) { this.Parse(stream, size, false); }

        public void Parse(Stream stream, int size, bool withoutIndexTable)
        {
            this.contentSize = size;
            // Trailing bytes that do not fill a whole entry are not read.
            int currentLength = size / AVIINDEXENTRY.Length;

            if (currentLength > 0)
            {
                if (!withoutIndexTable) this.IndexEntries = new IndexEntryCollection();

                for (int i = 0; i < currentLength; i++)
                {
                    AVIINDEXENTRY item = AVIINDEXENTRY.Parse(stream);
                    // Clearing the sign bit turns a negative length into a positive one, for
                    // example 0x80000010 into 16.
                    if (item.chunkLength < 0)
                        item.chunkLength = (item.chunkLength & Int32.MaxValue);

                    if (item.chunkLength >= 0)
                        switch (item.id.Substring(2, 2))
                        {
                            case "wb":
                                // Audio sizes are recorded even when withoutIndexTable is true, so
                                // GetFirstAudioFrameSize works without the table.
                                if (!this.audioFrameSizes.ContainsKey(item.id))
                                    this.audioFrameSizes[item.id] = item.chunkLength;
                                if (!withoutIndexTable)
                                    this.IndexEntries.Add(item);
                                break;
                            case "dc":
                            case "db":
                                if (!withoutIndexTable)
                                    this.IndexEntries.Add(item);
                                break;
                        }
                }
            }
        }

        public override byte[] ToByteArray()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Byte[] rawData = base.ToByteArray();
                memoryStream.Write(rawData, 0, rawData.Length);

                if (contentSize > 0)
                {
                    // Entries are written in collection order into a single buffer of contentSize
                    // bytes, and the offset advances past each entry.
                    rawData = new byte[contentSize];
                    int offset = 0;
                    foreach (object item in IndexEntries)
                        ((AVIINDEXENTRY)item).ToByteArray(rawData, ref offset);
                    memoryStream.Write(rawData, 0, rawData.Length);
                }

                return memoryStream.ToArray();
            }
        }

        public CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem> GetFrameStatistic(int moviOffset, Av.StreamFormat videoFormat)
        {
            CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem> result = null;
            if (this.IndexEntries != null && 0 < this.IndexEntries.Count())
            {
                result = new CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem>();
                // If the first offset lies before moviOffset, every offset is treated as
                // movi-relative and moviOffset is added. Example: moviOffset 2048 and first offset
                // 4 give 2052. Otherwise offsets are used as they are.
                int localOffset = this.IndexEntries.First().chunkOffset < moviOffset ? moviOffset : 0;
                foreach (AVIINDEXENTRY entry in this.IndexEntries)
                {
                    // With MJPEG every video frame is reported as a key frame, whatever its flags.
                    // The stream number comes from the first two id characters, so "01wb" gives 1.
                    result.Add(new CameraStream.FrameStatisticItem(
                        entry.id.Substring(2, 2) == "wb" ? Av.FrameType.Audio : (entry.flags & AVIINDEXENTRY.iFrame) == AVIINDEXENTRY.iFrame || videoFormat == Av.StreamFormat.MJPEG ? Av.FrameType.VideoI : Av.FrameType.VideoP,
                        DateTime.MinValue,
                        entry.chunkOffset + localOffset,
                        entry.chunkLength,
                        Convert.ToInt16(entry.id.Substring(0, 2)),
                        this.FileName));
                }
            }
            // Null when there are no entries, so callers can fall back to another source.
            return result;
        }
    }
}
