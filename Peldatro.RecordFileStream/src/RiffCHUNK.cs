/*
 * Represents the top-level RIFF chunk of an AVI file, either parsed from a stream or built for
 * writing from stream information and per-frame statistics. AddChunk keeps typed references to the
 * hdrl, movi and idx1 children, and the properties read through them, returning 0 or null where a
 * child is missing. Index entries, audio frame sizes and frame statistics come from idx1 when it
 * has them and otherwise from movi. Parse asks movi to build its own index when idx1 supplied
 * none.
 */
using System;
using System.Collections.Generic;
using Peldatro.CameraStream;
using System.IO;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    public class RiffCHUNK : CompoundCHUNK
    {
        private HdrlCHUNK hdrlChunk;
        private Idx1CHUNK idx1Chunk;
        private MoviCHUNK moviChunk;

        public AvihCHUNK MainAviChunk
        {
            get
            {
                if (hdrlChunk == null)
                    return null;
                return hdrlChunk.AvihChunk;
            }
        }
        public StrlCHUNK VideoChunk
        {
            get
            {
                if (hdrlChunk == null)
                    return null;
                return hdrlChunk.VideoChunk;
            }
        }
        public StrlCHUNK AudioChunk
        {
            get
            {
                if (hdrlChunk == null)
                    return null;
                return hdrlChunk.AudioChunk;
            }
        }
        public List<StrlCHUNK> AudioChunks
        {
            get
            {
                if (hdrlChunk == null)
                    return null;

                return hdrlChunk.AudioChunks;
            }
        }
        /// <summary>
        /// Entries from idx1 take precedence; movi's are used only when idx1 is missing or has
        /// none.
        /// </summary>
        public List<AVIINDEXENTRY> IndexEntries
        {
            get {
                if (idx1Chunk != null && idx1Chunk.IndexEntries != null)
                    return idx1Chunk.IndexEntries;
                if (moviChunk != null && moviChunk.IndexEntries != null)
                    return moviChunk.IndexEntries;
                return null;
            }
        }
        public int AudioFrameSize
        {
            get
            {
                // A zero or negative size from idx1 also falls back to movi.
                if (idx1Chunk != null && idx1Chunk.AudioFrameSize > 0)
                    return idx1Chunk.AudioFrameSize;
                if (moviChunk != null)
                    return moviChunk.AudioFrameSize;
                return 0;
            }
        }
        public long DataChunkCorrectionOffset
        {
            get
            {
                long chunkDeviation = 0;
                // Returns the movi chunk's stream position when idx1's first entry offset lies
                // below that position, or else whenever movi holds its own entries; otherwise 0.
                // For example, movi at 2048 and a first idx1 offset of 4 give 2048.
                long idx1BadCorrectionOffset = (moviChunk != null ? moviChunk.DataStreamPosition: 0);
                if (idx1Chunk != null && idx1Chunk.IndexEntries != null && idx1Chunk.IndexEntries.Count > 0
                    && idx1Chunk.IndexEntries[0].chunkOffset < idx1BadCorrectionOffset)
                {
                    chunkDeviation = idx1BadCorrectionOffset;
                }
                else if (moviChunk != null && moviChunk.IndexEntries != null)
                {
                    chunkDeviation = idx1BadCorrectionOffset;
                }
                return chunkDeviation;
            }
        }
        public byte[] AudioFormatExtraData
        {
            get
            {
                if (hdrlChunk == null)
                    return null;
                return hdrlChunk.AudioFormatExtraData;
            }
            set
            {
                if (hdrlChunk != null)
                    hdrlChunk.AudioFormatExtraData = value;
            }
        }

        public int GetAudioFrameSize(int streamId)
        {
            // Without idx1, the movi value is used for every stream id. With idx1 there is no
            // fallback, unlike AudioFrameSize.
            if (idx1Chunk == null)
            { if (moviChunk != null)
                return moviChunk.AudioFrameSize;
               return 0;
            }

            return idx1Chunk.GetFirstAudioFrameSize(streamId);
        }
        public long MicroSecPerSecVideoFrame
        {
            get { return hdrlChunk != null ? hdrlChunk.MicroSecPerSecFrame : 0; }
        }
        public int VideoFramesTotal
        {
            get
            {
                if (hdrlChunk == null)
                    return 0;
                return hdrlChunk.TotalFrames;
            }
        }

        public RiffCHUNK(string fileName="") : base("RIFF", fileName)
        {
        }

        public RiffCHUNK(String formType, String fileName = "") : this(fileName)
        {
            extType = formType;
            // A 4-character form type gives content 4 and Size 12.
            contentSize = extType.Length;
            Size += contentSize;
        }

        public RiffCHUNK(string formType, int contentSize, StreamInfo streamInfo, FrameStatistic frameStatistic) : this(formType, "")
        {

            int videoFramesTotal = 0;

            int audioFramesTotal = 0, audioDurationMic = 0, videoDurationMic;
            int audioFrameSize = 0, maxBitrate = 0;

            // Each frame adds its size plus the 8-byte chunk header, plus one pad byte when the
            // size is odd. For example, a 1001-byte video frame and a 320-byte audio frame give
            // 1010 + 328 = 1338.
            foreach (FrameStatisticItem stat in frameStatistic)
            {
                maxBitrate+=stat.size + CHUNK.HeadSize;
                if ((stat.size & 1) == (1))
                    maxBitrate++;

                // Audio duration is the sum of audio frame sizes in bytes, and audioFrameSize
                // keeps the size of the last audio frame seen.
                if (stat.type == FrameType.Audio)
                {
                    audioFramesTotal++;
                    audioFrameSize = stat.size;
                    audioDurationMic += audioFrameSize;
                }
                else
                {
                    videoFramesTotal++;

                }
            }
            // Video duration is the frame count, which becomes the video stream's Length.
            videoDurationMic = videoFramesTotal;
          
            // The children are added in the order hdrl, movi, idx1, which is also the order
            // ToByteArray writes them.
            AddChunk(new HdrlCHUNK(streamInfo, videoDurationMic, audioDurationMic, videoFramesTotal, audioFramesTotal, audioFrameSize));
            AddChunk(new MoviCHUNK(maxBitrate));
            AddChunk(new Idx1CHUNK(frameStatistic, 4));
        }

        public override void AddChunk(CHUNK chunk)
        {
            base.AddChunk(chunk);
            if (chunk is HdrlCHUNK)
                hdrlChunk = (HdrlCHUNK)chunk;
            else if (chunk is Idx1CHUNK)
                idx1Chunk = (Idx1CHUNK)chunk;
            else if (chunk is MoviCHUNK)
                moviChunk = (MoviCHUNK)chunk;
        }
        public override void Parse(Stream stream, int size)
        {
            Parse(stream, size, false);
        }
        public override void Parse(Stream stream, int size, Boolean withoutIndexTable)
        {
            base.Parse(stream, size, withoutIndexTable);
            // When index entries are wanted and idx1 gave none, movi builds them from the stream
            // using the video format, or 0 when there is no hdrl.
            if (!withoutIndexTable)
            {
                if (idx1Chunk == null || idx1Chunk.IndexEntries == null)
                {
                    if (moviChunk != null)
                        moviChunk.CreateIndexEntries(stream, hdrlChunk != null ? hdrlChunk.VideoFormat : 0);
                }
            }
        }
        /// <summary>
        /// Tries idx1 first, passing movi's position and the video format. Then it tries the
        /// estimate built from the stream headers, and then movi's own scan. A null result from one
        /// source moves on to the next.
        /// </summary>
        public List<FrameStatisticItem> GetFrameStatistic()
        {
            List<FrameStatisticItem> result = null;
            if (idx1Chunk != null)
            {
                result = idx1Chunk.GetFrameStatistic((moviChunk != null ? (int)moviChunk.DataStreamPosition : 0), hdrlChunk != null ? hdrlChunk.VideoFormat : 0);
            }
            //если стат. пустая, то делаем предположительную
            if (result == null && hdrlChunk != null)
                result = hdrlChunk.GetFrameStatistic();
            if (result == null && moviChunk != null)
                result = moviChunk.GetFrameStatistic((int)moviChunk.DataStreamPosition);
            return result;
        }

        /// <summary>
        /// Unlike GetAudioFrameSize, this has no movi fallback and returns 0 without idx1.
        /// </summary>
        public int GetFirstAudioFrameSize(int streamNumber)
        {
            if (idx1Chunk != null)
            {
                return idx1Chunk.GetFirstAudioFrameSize(streamNumber);
            }
            return 0;
        }
    }
}
