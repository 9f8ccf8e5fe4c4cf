/*
 * Represents the top-level RIFF chunk of an AVI file and is the entry point for reading or
 * building its structure. AddChunk keeps direct references to the hdrl, movi and idx1 children.
 * The properties and statistics methods choose among these children, preferring idx1 data and
 * falling back to movi, and for statistics to hdrl. Parse runs the base parsing and then, if no
 * idx1 index was found, builds index entries by scanning movi. A separate constructor builds a
 * complete set of headers from stream information and frame descriptors.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    using Peldatro.AudioVideoFormats;
    using Peldatro.CameraStream;
    using System;
    using System.IO;
    using System.Linq;

    public class RiffCHUNK : CompoundCHUNK
    {
        HdrlCHUNK hdrlChunk;
        Idx1CHUNK idx1Chunk;
        MoviCHUNK moviChunk;

        public AvihCHUNK MainAviChunk { get { return hdrlChunk?.AvihChunk; } }
        public StrlCHUNK VideoChunk { get { return hdrlChunk?.VideoChunk; } }
        public StrlCHUNK AudioChunk { get { return hdrlChunk?.AudioChunk; } }
        public System.Collections.Generic.List<StrlCHUNK> AudioChunks { get { return hdrlChunk?.AudioChunks; } }

        /// <summary>
        /// Возвращает таблицу индексов из chunk'а idx1, если он определён, иначе из chunk'а movi, если он определён.
        /// </summary>
        internal IndexEntryCollection IndexEntries
        {
            get
            {
                if (idx1Chunk?.IndexEntries != null)
                {
                    return idx1Chunk.IndexEntries;
                }
                else if (moviChunk?.IndexEntries != null)
                {
                    return moviChunk.IndexEntries;
                }
                return null;
            }
        }

        public int AudioFrameSize
        {
            get
            {
                // An idx1 frame size of 0 or less falls through to movi's value.
                if (idx1Chunk != null && idx1Chunk.AudioFrameSize > 0)
                {
                    return idx1Chunk.AudioFrameSize;
                }
                else if (moviChunk != null)
                {
                    return moviChunk.AudioFrameSize;
                }
                return 0;
            }
        }

        /// <summary>
        /// Возвращает поправку к смещению для чанка с данными. Т.к. смещение в индексной таблице указывается от основного
        /// потока и как правило определяется в связи с чанком movi.
        /// </summary>
        public long DataChunkCorrectionOffset
        {
            get
            {
                long result = 0;

                // 0 when there is no movi chunk.
                long moviChunkOffset = moviChunk != null ? moviChunk.DataStreamPosition : 0;

                // Offsets relative to movi are recognised by the first idx1 entry lying before
                // movi. With movi data at 2048 and a first offset of 4, the result is 2048, and
                // adding it gives 2052. A first offset of 2056 leaves the result 0, unless movi
                // holds index entries of its own.
                if (idx1Chunk != null && idx1Chunk.IndexEntries != null && idx1Chunk.IndexEntries.Count() > 0 && idx1Chunk.IndexEntries.First().chunkOffset < moviChunkOffset)
                {
                    // Если смещения в idx1 указаны от начала файла, то смещения указывают в область movi, поэтому требуется добавить
                    // значение смещения в movi.
                    result = moviChunkOffset;
                }
                else if (moviChunk != null && moviChunk.IndexEntries != null)
                {
                    // Если индексная таблица определена в movi (нет idx1) и корректируем смещение, только для чанков, которые есть в movi.
                    result = moviChunkOffset;
                }
                return result;
            }
        }

        public byte[] AudioFormatExtraData
        {
            get { return hdrlChunk?.AudioFormatExtraData; }
            set { if (hdrlChunk != null) { hdrlChunk.AudioFormatExtraData = value; } }
        }

        /// <summary>
        /// Рзмер первого аудиокадра
        /// </summary>
        public int GetAudioFrameSize(int streamId)
        {
            // Unlike AudioFrameSize, any idx1 chunk decides here, even one that reports 0; movi is
            // asked only when there is no idx1.
            if (idx1Chunk != null)
            {
                return idx1Chunk.GetFirstAudioFrameSize(streamId);
            }
            else if (moviChunk != null)
            {
                return moviChunk.AudioFrameSize;
            }

            return 0;
        }

        public long MicroSecPerSecVideoFrame { get { return hdrlChunk?.MicroSecPerSecFrame ?? 0; } }
        
        public int VideoFramesTotal { get { return hdrlChunk?.TotalFrames ?? 0; } }

        public RiffCHUNK(string fileName = "")
            : base("RIFF", fileName)
        {
        }

        public RiffCHUNK(string formType, string fileName = "")
            : this(fileName)
        {
            extType = formType;

            // Only the form type counts as content here, for example 4 bytes for a four-character
            // type.
            contentSize = extType.Length;
            this.Size += contentSize;
        }

        public RiffCHUNK(string formType, int contentSize, StreamInfo streamInfo, System.Collections.Generic.IEnumerable<FrameStatisticItem> frameDescriptors)
            : this(formType, "")
        {
            // frameDescriptors is enumerated here, again in the loop and once more by Idx1CHUNK,
            // so it must yield the same items on every pass.
            int numberOfFrames = frameDescriptors.Count();

            int audioFrameCount = 0, videoFrameCount = 0, avifSize = 0, totalAudioFrameSize = 0, audioFrameSize = 0;
            foreach (FrameStatisticItem frameDescriptor in frameDescriptors)
            {
                // avifSize adds each frame's data, HeadSize and one pad byte for odd sizes: frames
                // of 1001 and 200 bytes add 1001 + HeadSize + 1 and 200 + HeadSize.
                avifSize += frameDescriptor.size + HeadSize;
                if ((frameDescriptor.size & 1) == 1)
                {
                    avifSize += 1;
                }

                if (frameDescriptor.type == FrameType.Audio)
                {
                    ++audioFrameCount;

                    // After the loop, audioFrameSize holds the size of the last audio frame and
                    // totalAudioFrameSize the sum of all audio bytes.
                    audioFrameSize = frameDescriptor.size;
                    totalAudioFrameSize += audioFrameSize;
                }
                else
                {
                    ++videoFrameCount;
                }
            }

            int videoDuration = videoFrameCount;
            // Audio duration is counted in bytes and video duration in frames; HdrlCHUNK stores
            // both as the streams' Length values.
            int audioDuration = totalAudioFrameSize;

            //Фомирование заголовка 'hdrl'
            AddChunk(new HdrlCHUNK(streamInfo, videoDuration, audioDuration, videoFrameCount, audioFrameCount, audioFrameSize));

            //Формирование зоголовка 'movi'
            AddChunk(new MoviCHUNK(avifSize));

            //Формирование заголовка 'idx1'
            AddChunk(new Idx1CHUNK(frameDescriptors, 4));
        }

        public override void AddChunk(CHUNK chunk)
        {
            // As in HdrlCHUNK, a later child of the same type replaces the stored reference.
            base.AddChunk(chunk);

            //Отслеживаем конкретные chunk'и верхнего уровня с данными
            if (chunk is HdrlCHUNK)
            {
                hdrlChunk = (HdrlCHUNK)chunk;
            }
            else if (chunk is Idx1CHUNK)
            {
                idx1Chunk = (Idx1CHUNK)chunk;

            }
            else if (chunk is MoviCHUNK)
            {
                moviChunk = (MoviCHUNK)chunk;
            }
        }

        /// <summary>
        /// Разбор заголовка RIFF (AVI) файла
        /// </summary>
        /// <param name="stream">Поток входных данных</param>
        /// <param name="size">Длина заголовка</param>
        public override void Parse(Stream stream, int size)
        {
            Parse(stream, size, false);
        }

        /// <summary>
        /// Разбор заголовка RIFF (AVI) файла
        /// </summary>
        /// <param name="stream">Поток входных данных</param>
        /// <param name="size">Длина заголовка</param>
        /// <param name="withoutIndexTable">Индексная таблица не читается, если true</param>
        public override void Parse(Stream stream, int size, bool withoutIndexTable)
        {
            base.Parse(stream, size, withoutIndexTable);
            if (!withoutIndexTable)
            {
                // The movi scan runs only when the index table is wanted and idx1 gave no entries.
                // It uses the video format from hdrl, or NONE when there is no hdrl.
                if (idx1Chunk == null || idx1Chunk.IndexEntries == null) // Если индексная таблица определена в movi (нет idx1)
                {
                    if (moviChunk != null)
                    {
                        moviChunk.CreateIndexEntries(stream, hdrlChunk != null ? hdrlChunk.VideoFormat : StreamFormat.NONE);
                    }
                }
            }
        }

        public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            FrameDescriptorCollection<FrameStatisticItem> collection = null;

            if (idx1Chunk != null)
            {
                // idx1 statistics receive movi's data position, cast to int, to resolve their
                // offsets. If they come back null, hdrl and then movi are tried.
                collection = idx1Chunk.GetFrameStatistic((int)(moviChunk != null ? moviChunk.DataStreamPosition : 0), 
                    hdrlChunk != null ? hdrlChunk.VideoFormat : StreamFormat.NONE);
            }

            if (collection == null && hdrlChunk != null)
            {
                collection = hdrlChunk.GetFrameStatistic();
            }

            if (collection == null && moviChunk != null)
            {
                collection = moviChunk.GetFrameStatistic((int)moviChunk.DataStreamPosition);
            }

            return collection;
        }

        public int GetFirstAudioFrameSize(int streamNumber)
        {
            if (idx1Chunk != null)
            {
                // Returns 0 when there is no idx1 chunk, unlike GetAudioFrameSize, which falls
                // back to movi.
                return idx1Chunk.GetFirstAudioFrameSize(streamNumber);
            }

            return 0;
        }
    }
}
