/*
 * Reads AVI RIFF chunk trees and index tables from a stream, rebuilds their bytes, and wraps
 * captured frames as AVI data chunks. CompoundCHUNK.Parse reads a list type code and then walks
 * 8-byte chunk headers. It creates a typed chunk for each known FourCC, lets that chunk parse its
 * own payload, and appends it through AddChunk, which grows the parent's size counters. IndxCHUNK
 * decodes an AVI 2.0 index: a super index follows each entry to a standard index elsewhere in the
 * stream and then restores the stream position. AVIINDEXENTRY is one fixed 16-byte idx1 record,
 * and AVIFrame turns a frame into the header, payload and pad-byte layout stored in the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    #region CHUNKs hierarchies 

    /// <summary>
    /// класс определяющий порядок элементов в едином файле со смешанными данными
    /// </summary>
    public class CompoundCHUNK : CHUNK
    {
        /// <summary>
        /// Parse failure flag for this node only; the IsParseError getter combines it with the
        /// flags of all children.
        /// </summary>
        private bool isParseError;
        #region Properties

        public string ExtType
        {
            get
            {
                return extType;
            }
        }

        public override bool IsParseError
        {
            get
            {
                var result = isParseError;
                // Children are checked only when this node's own flag is clear. Each child's
                // IsParseError may itself be compound, so the check reaches the whole subtree.
                if (!result && (chunks != null && chunks.Count > 0))
                {
                    result = chunks.Any(c => c.IsParseError);
                }
                return result;
            }

            protected set
            {
                isParseError = value;
            }
        }

        #endregion
        /// <summary>
        /// Child chunks in stream order. The list is null until the first AddChunk, so every reader
        /// checks for null.
        /// </summary>
        protected List<CHUNK> chunks;
        /// <summary>
        /// List type code, taken from the first 4 payload bytes by Parse or set by the ListCHUNK
        /// constructor; it stays empty otherwise.
        /// </summary>
        protected string extType = "";

        /// <summary>
        /// Инициализация CompoundCHUNK
        /// </summary>
        /// <param name="fourCC">признак chunk (4-значный ASCII)</param>
        /// <param name="fileName">имя файла</param>
        public CompoundCHUNK(string fourCC, string fileName = "") : base(fourCC, fileName, 0) { }

        /// <summary>
        /// Добавление дочернего chunk
        /// </summary>
        /// <param name="chunk"></param>
        public virtual void AddChunk(CHUNK chunk)
        {
            if (this.chunks == null)
            {
                this.chunks = new List<CHUNK>();
            }
            this.chunks.Add(chunk);
            // Both counters grow by the child's whole Size, so the parent's totals follow the
            // serialized children. Example: a ListCHUNK with contentSize 4 that gets a child of
            // Size 64 ends with contentSize 68.
            contentSize += chunk.Size;
            Size += chunk.Size;
        }

        /// <summary>
        /// Метод разбирает данные потока и определяет данные для CompoundCHUNK.
        /// </summary>
        /// <param name="stream">Входящий поток, полученный от устройства</param>
        /// <param name="size">объем данных для обработки (определляется размером chunk'а)</param>
        public override void Parse(Stream stream, int size)
        {
            // Parses with index tables loaded (withoutIndexTable false).
            Parse(stream, size, false);
        }

        public virtual void Parse(Stream stream, int size, bool withoutIndexTable)
        {
            try
            {
                // The loop bound is measured from here, so the 4-byte list type counts toward
                // size, which is the chunk's payload size.
                var start = stream.Position;
                var buffer = new byte[8];
                // The buffer holds 8 bytes so that the same array can later take whole chunk
                // headers; only 4 are read for the list type.
                stream.Read(buffer, 0, 4);
                extType = Encoding.Default.GetString(buffer, 0, 4);

                int listIdx = 0;

                // Each pass depends on the child's Parse (or the skip below) moving the stream
                // past that chunk's payload. Otherwise the next header would be read from the
                // wrong place.
                while (stream.Position - start < size)
                {
                    // A zero-byte read means the stream ended before size was used up. The node is
                    // flagged, the file name is logged when the stream is a FileStream, and the
                    // children parsed so far are kept.
                    if (stream.Read(buffer, 0, 8) == 0)
                    {
                        IsParseError = true;
                        try
                        {
                            // A failure while logging is swallowed, so it cannot replace the parse
                            // result.
                            log.WarnFormat(LogMessages.Log_StreamReadZeroBytes, ((stream is FileStream) ? ((FileStream)stream).Name : ""));
                        }
                        catch { }
                        return;
                    }

                    string chunkType = Encoding.Default.GetString(buffer, 0, 4);
                    // Header bytes 4–7 hold the payload size. A negative value (a size of 2^31 or
                    // more read as int) is clamped to 0, so the skip seek below never moves
                    // backwards.
                    int chunkSize = BitConverter.ToInt32(buffer, 4);
                    if (chunkSize < 0)
                    {
                        chunkSize = 0;
                    }

                    CHUNK currentChunk = null;
                    // FourCCs are matched case-insensitively through ToLower.
                    switch (chunkType.ToLower())
                    {
                        #region Обработка вложенных списков: HDRL, STRL, MOVI, INFO и др.
                        case "list":
                            // For LIST, this peeks at the 4-byte list type to choose the subclass.
                            // It then seeks back, so the child's Parse reads the type itself as
                            // its extType.
                            stream.Read(buffer, 0, 4);
                            string chunkLIST = Encoding.Default.GetString(buffer, 0, 4);
                            stream.Seek(-4, SeekOrigin.Current);
                            switch (chunkLIST.ToLower())
                            {
                                case "hdrl":
                                    currentChunk = new HdrlCHUNK();
                                    break;

                                case "strl":
                                    // listIdx counts the strl lists in this parent, so the stream
                                    // lists get 0, 1, 2… in file order.
                                    currentChunk = new StrlCHUNK(listIdx++);
                                    break;

                                case "movi":
                                    // MoviCHUNK receives the position just past the list type,
                                    // which is where the first data chunk header starts, together
                                    // with the payload size.
                                    currentChunk = new MoviCHUNK(stream.Position + 4, chunkSize, FileName);
                                    break;

                                case "info":
                                    currentChunk = new InfoCHUNK();
                                    break;

                                default:
                                    currentChunk = new ListCHUNK(chunkType);
                                    break;
                            }
                            break;
                        #endregion

                        #region chunks
                        case "avih":
                            currentChunk = new AvihCHUNK();
                            break;

                        case "strh":
                            currentChunk = new StrhCHUNK();
                            break;

                        case "indx":
                            currentChunk = new IndxCHUNK();
                            break;

                        case "strf":
                            currentChunk = new StrfCHUNK();
                            break;

                        case "idx1":
                            currentChunk = new Idx1CHUNK(FileName, stream.Position + 4);
                            break;

                        default:
                            // An unknown chunk is skipped, padding included, because RIFF keeps
                            // chunks on even boundaries. Example: size 5 seeks 6 bytes. Nothing is
                            // added for it, so ToByteArray leaves it out.
                            stream.Seek(chunkSize + (chunkSize & 1), SeekOrigin.Current);
                            break;
                            #endregion

                    }

                    if (currentChunk != null)
                    {
                        // idx1 goes through the three-argument Parse so that withoutIndexTable
                        // reaches it.
                        if (currentChunk is Idx1CHUNK)
                        {
                            ((Idx1CHUNK)currentChunk).Parse(stream, chunkSize, withoutIndexTable);
                        }
                        else
                        {
                            currentChunk.Parse(stream, chunkSize);
                        }
                        AddChunk(currentChunk);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (FrameStreamMetadataParsingException) { throw; }
            catch (Exception ex)
            {
                // Other failures are wrapped as a metadata parsing exception tagged ".avi". An
                // exception that is already of that type is rethrown as is, so nested Parse calls
                // do not wrap it twice.
                throw new FrameStreamMetadataParsingException(".avi", ex);
            }
        }

        public override byte[] ToByteArray()
        {
            // A null filter serializes this node and every child.
            return ToByteArray(null);
        }
        /// <summary>
        /// The filter works on one level only. This node's header is written only if its FourCC or
        /// list type is listed, and a child is written if its FourCC or list type is listed.
        /// Children use the parameterless ToByteArray, so a selected compound child writes its
        /// whole subtree. Example: the filter {"hdrl"} on a root node skips the root header and
        /// writes the full hdrl list.
        /// </summary>
        public virtual byte[] ToByteArray(List<string> chunkList)
        {
            using (var result = new MemoryStream())
            {
                byte[] data = null;
                if (chunkList == null || chunkList.Contains(this.FourCC) || chunkList.Contains(this.extType))
                {
                    // The base chunk bytes come first, then the 4-byte list type, matching the
                    // layout Parse reads.
                    data = base.ToByteArray();
                    result.Write(data, 0, data.Length);
                    data = Encoding.Default.GetBytes(this.extType);
                    result.Write(data, 0, data.Length);
                }

                if (chunks != null)
                {
                    foreach (var chunk in chunks)
                    {
                        if (chunkList == null || chunkList.Contains(chunk.FourCC) || (chunk is CompoundCHUNK && chunkList.Contains((chunk as CompoundCHUNK).ExtType)))
                        {
                            data = chunk.ToByteArray();
                            result.Write(data, 0, data.Length);
                        }
                    }
                }

                return result.ToArray();
            }
        }
    }

    public class ListCHUNK : CompoundCHUNK
    {
        /// <summary>
        /// The FourCC is fixed to "LIST". The list type string counts in both contentSize and Size
        /// because ToByteArray writes it after the base bytes.
        /// </summary>
        public ListCHUNK(string listType, string fileName = "") : base("LIST", fileName)
        {
            this.extType = listType;
            this.contentSize = this.extType.Length;
            this.Size += this.contentSize;
        }
    }
    #endregion

    #region Index tables
    /// <summary>
    /// Класс описывает описания части INDX, содержащий записи stream index (AVISTDINDEX_ENTRY)
    /// </summary>
    class IndxCHUNK : CHUNK
    {
        /// <summary>
        /// Values of the index type byte. Parse handles only OF_INDEXES and OF_CHUNKS; any other
        /// value leaves the entry arrays null.
        /// </summary>
        enum AVI_INDEX
        {
            OF_INDEXES = 0x0,
            OF_CHUNKS = 0x01,
            IS_DATA = 0x80
        }

        /// <summary>
        /// True when the type byte read by the last Parse is 0, meaning the entries point to other
        /// index chunks.
        /// </summary>
        public bool IsSuperIndex { get; private set; }

        public enum AVI_INDEX_OF_CHUNKS
        {
            NONE = 0,
            _2FIELD = 0x01,
        }

        short wLongsPerEntry;
        byte bIndexSubType;
        AVI_INDEX bIndexType;
        int nEntriesInUse;
        string dwChunkId = "";
        long qwBaseOffset;

        _avistdindex_entry[] aStdIndex;
        _avisuperindex_entry[] aSuperIndex;

        List<IndxCHUNK> subIndexes;

        public IndxCHUNK(string fileName = "") : base("indx", fileName, 0) { }

        /// <summary>
        /// Header layout: 2 bytes longs-per-entry, 1 byte subtype, 1 byte type, 4 bytes entry count
        /// and 4 bytes chunk id, 12 bytes in all, read from one buffer.
        /// </summary>
        public override void Parse(Stream dataStream, int size)
        {
            DataStreamPosition = dataStream.Position;
            // Size is clamped between 0 and the bytes left in the stream, so the buffer is never
            // larger than what can be read. Example: size 1000 with 600 bytes left gives 600.
            size = (int)Math.Max(0L, Math.Min((long)size, dataStream.Length - dataStream.Position));
            var buffer = new byte[size];

            dataStream.Read(buffer, 0, buffer.Length);
            int offset = 0;

            this.wLongsPerEntry = BitConverter.ToInt16(buffer, offset);
            offset += 2;
            this.bIndexSubType = buffer[offset++];

            AVI_INDEX indexType;
            if (Enum.TryParse(Convert.ToString(buffer[offset++]), out indexType))
            {
                this.bIndexType = indexType;
            }
            IsSuperIndex = bIndexType == AVI_INDEX.OF_INDEXES;

            this.nEntriesInUse = BitConverter.ToInt32(buffer, offset);
            offset += 4;

            this.dwChunkId = System.Text.Encoding.ASCII.GetString(buffer, offset, 4);
            offset += 4;

            // Для обычных индексов дополнительно считываются поля qwBaseOffset и dwReserved3
            switch (this.bIndexType)
            {
                // Super index
                case AVI_INDEX.OF_INDEXES:

                    // Skips the 12 reserved bytes of the super index header, so the entries start
                    // at offset 24.
                    offset += 12;
                    // The entry count is limited both by nEntriesInUse and by what fits in the
                    // buffer. Example: 4 longs per entry means 16-byte entries; size 256 at offset
                    // 24 gives 232/16 = 14, so a stated count of 20 becomes 14.
                    ParseSuperIndex(buffer, ref offset, Math.Min(Math.Max(this.nEntriesInUse, 0), EntryCount(size, offset)));

                    if (aSuperIndex != null)
                    {
                        for (int i = 0; i < aSuperIndex.Length; i++)
                        {
                            // Each entry holds an absolute stream offset of a standard index.
                            // LoadStandardIndex parses that index into subIndexes and restores the
                            // position.
                            LoadStandardIndex(dataStream, aSuperIndex[i].qwOffset);
                        }
                    }
                    break;
                // Standart index
                case AVI_INDEX.OF_CHUNKS:
                    // Standard index: an 8-byte base offset and 4 reserved bytes, so the entries
                    // also start at 24. Their count comes from the buffer space alone.
                    this.qwBaseOffset = BitConverter.ToInt64(buffer, offset);
                    offset += 8;
                    offset += 4;
                    ParseStandardIndex(buffer, ref offset, EntryCount(size, offset));
                    break;
                default:
                    break;
            }
        }

        private int EntryCount(int size, int offset)
        {
            // The entry size is wLongsPerEntry DWORDs. Example: 2 gives 8 bytes. A zero or
            // negative value yields 0 entries instead of a division by zero.
            int entrySize = this.wLongsPerEntry * sizeof(uint);
            return (entrySize > 0 && size > offset) ? (size - offset) / entrySize : 0;
        }

        /// <summary>
        /// Sub-indexes are walked recursively first, then this node's own entries, and one
        /// statistic item is appended per entry. The order therefore follows the super index
        /// entries and then each standard index's entries.
        /// </summary>
        public void GetFrameStatistic(FrameDescriptorCollection<FrameStatisticItem> frameStatistic, bool isVideo)
        {
            if (subIndexes != null && subIndexes.Count > 0)
            {
                foreach (var subIndx in subIndexes)
                {
                    subIndx.GetFrameStatistic(frameStatistic, isVideo);
                }
            }

            if (aStdIndex != null && aStdIndex.Length > 0)
            {
                // The stream number is the first two characters of the chunk id, read as decimal.
                // Example: "01wb" gives channel 1.
                var channel = (dwChunkId.Length > 1) ? Convert.ToInt16(dwChunkId.Substring(0, 2)) : (short)0;

                foreach (var indx in aStdIndex)
                {
                    // Bit 31 of dwSize marks a non-key frame, and the low 31 bits are the byte
                    // size. Example: 0x80001000 gives size 4096 and not key, so VideoP for video.
                    int size = indx.dwSize & 0x7FFFFFFF;
                    bool isKey = (indx.dwSize & 0x80000000) != 0x80000000;
                    FrameType type = isVideo ? (isKey ? FrameType.VideoI : FrameType.VideoP) : FrameType.Audio;
                    // The position is qwBaseOffset plus the entry offset, cast to int. The time is
                    // not stored in the index, so DateTime.MinValue is used.
                    frameStatistic.Add(new FrameStatisticItem(type, DateTime.MinValue, (int)(qwBaseOffset + indx.dwOffset), size, channel, FileName));
                }
            }
        }

        private void ParseSuperIndex(byte[] buffer, ref int offset, int count)
        {
            this.aSuperIndex = new _avisuperindex_entry[count];
            for (int i = 0; i < count; i++)
            {
                aSuperIndex[i] = new _avisuperindex_entry();
                aSuperIndex[i].Parse(buffer, ref offset);
            }
        }

        private void ParseStandardIndex(byte[] buffer, ref int offset, int count)
        {
            this.aStdIndex = new _avistdindex_entry[count];
            for (int i = 0; i < count; i++)
            {
                aStdIndex[i] = new _avistdindex_entry();
                aStdIndex[i].Parse(buffer, ref offset);
            }
        }

        /// <summary>
        /// The standard index contains a collection of AVISTDINDEX_ENTRY data structures. Each AVISTDINDEX_ENTRY structure identifies a chunk in the AVI file.
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="streamOffset"></param>
        private void LoadStandardIndex(Stream dataStream, long streamOffset)
        {
            // Offsets outside the stream are ignored and no sub-index is added.
            if (streamOffset < 0 || streamOffset >= dataStream.Length)
            {
                return;
            }

            // The position is saved here and restored at the end, so the super index's caller
            // keeps reading where it stopped.
            var curPos = dataStream.Position;

            var indices = new List<_avistdindex_entry>();
            dataStream.Seek(streamOffset, SeekOrigin.Begin);
            var buffer = new byte[8];
            dataStream.Read(buffer, 0, buffer.Length);
            var ckid = System.Text.Encoding.ASCII.GetString(buffer,0,4);
            var ckSize = BitConverter.ToInt32(buffer, 4);

            var header = new byte[4];
            // A sub-index is loaded only when the fourth header byte (the type) is OF_CHUNKS. The
            // seek back lets the new IndxCHUNK read its header from the first field, and ckSize
            // limits its buffer.
            if (dataStream.Read(header, 0, header.Length) == header.Length && header[3] == (byte)AVI_INDEX.OF_CHUNKS)
            {
                dataStream.Seek(-header.Length, SeekOrigin.Current);
                var indx = new IndxCHUNK(FileName);
                indx.Parse(dataStream, ckSize);

                if (subIndexes == null)
                {
                    subIndexes = new List<IndxCHUNK>();
                }
                subIndexes.Add(indx);
            }

            dataStream.Seek(curPos, SeekOrigin.Begin);
        }

        /// <summary>
        /// Entry of a standard index.
        /// </summary>
        private class _avistdindex_entry
        {
            /// <summary>
            /// The first 8 bytes of the chunk contain a four character code that identifies the type of data in the chunk.
            /// Specify an index entry for each data chunk, including index entries for 'rec' chunks.
            /// </summary>
            public int dwOffset;
            /// <summary>
            /// If bit 31 is set, the chunk formed part of a partial AVI file.
            /// </summary>
            public int dwSize;

            public void Parse(byte[] buffer, ref int offset)
            {
                // A standard entry is 8 bytes: an offset, then a size whose bit 31 carries the
                // flag.
                dwOffset = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                dwSize = BitConverter.ToInt32(buffer, offset);
                offset += 4;
            }
        }
        /// <summary>
        /// Entry of a super index.
        /// </summary>
        private class _avisuperindex_entry
        {
            /// <summary>
            /// The absolute file offset of the standard index chunk pointed to by this super index entry.
            /// </summary>
            public long qwOffset;
            /// <summary>
            /// Size of the pointed to index chunck.
            /// </summary>
            public int dwSize;
            /// <summary>
            /// The time span, in stream ticks, of the stream portion (subindexed by the pointed to standard index chunk) indexed by this super index entry. 
            /// The duration time span for a particular indexed stream portion is the time of the last index entry, plus the duration of the last index entry, minus the time of the first index entry.
            /// </summary>
            public int dwDuration;

            public void Parse(byte[] buffer, ref int offset)
            {
                // A super entry is 16 bytes: an 8-byte offset, the size and the duration.
                this.qwOffset = BitConverter.ToInt64(buffer, offset);
                offset += 8;
                this.dwSize = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                this.dwDuration = BitConverter.ToInt32(buffer, offset);
                offset += 4;
            }
        }
    }

    /// <summary>
    /// Индексная таблица
    /// </summary>
    public class AVIINDEXENTRY
    {
        /// <summary>
        /// Bytes per idx1 record: a 4-byte id followed by three 4-byte ints.
        /// </summary>
        public static int Length
        {
            get
            {
                return 16;
            }
        }

        /// <summary>
        /// Флаг ключевого кадра (AVIIF_KEYFRAME).
        /// </summary>
        public const int iFrame = 0x10;

        public AVIINDEXENTRY(string id, int flags, int chunkOffset, int chunkLength)
        {
            this.id = id;
            this.flags = flags;
            this.chunkOffset = chunkOffset;
            this.chunkLength = chunkLength;
        }

        /// <summary>
        /// Метод разбирает данные потока и определяет данные для AVIINDEXENTRY.
        /// Поток находится на первом байте данных AVIINDEXENTRY
        /// </summary>
        /// <param name="stream">Входящий поток, полученный от устройства</param>
        public static AVIINDEXENTRY Parse(Stream stream)
        {
            // Reads repeat until 16 bytes arrive or the stream ends. On a short read the rest of
            // buf stays zero and an entry is still returned.
            var buf = new byte[AVIINDEXENTRY.Length];
            int read = 0, n;
            while (read < AVIINDEXENTRY.Length && (n = stream.Read(buf, read, AVIINDEXENTRY.Length - read)) > 0) read += n;
            return new AVIINDEXENTRY(
                /*id*/          Encoding.Default.GetString(buf, 0, 4),
                /*flags*/       BitConverter.ToInt32(buf, 4),
                /*chunkOffset*/ BitConverter.ToInt32(buf, 8),
                /*chunkLength*/ BitConverter.ToInt32(buf, 12));
        }

        /// <summary>
        /// Writes the record at offset and advances it. The caller supplies a buffer with room, and
        /// the id takes id.Length bytes, 4 for a normal FourCC.
        /// </summary>
        public void ToByteArray(byte[] buffer, ref int offset)
        {
            Buffer.BlockCopy(Encoding.Default.GetBytes(this.id), 0, buffer, offset, this.id.Length);
            offset += this.id.Length;

            var fieldBytes = BitConverter.GetBytes(this.flags);
            Buffer.BlockCopy(fieldBytes, 0, buffer, offset, fieldBytes.Length);
            offset += fieldBytes.Length;

            fieldBytes = BitConverter.GetBytes(this.chunkOffset);
            Buffer.BlockCopy(fieldBytes, 0, buffer, offset, fieldBytes.Length);
            offset += fieldBytes.Length;

            fieldBytes = BitConverter.GetBytes(this.chunkLength);
            Buffer.BlockCopy(fieldBytes, 0, buffer, offset, fieldBytes.Length);
            offset += fieldBytes.Length;
        }

        public string id;
        public int flags;
        public int chunkOffset;
        public int chunkLength;
    }
 #endregion

    #region Container classes

    //Класс-контейнер для кадра, получаемого от окружения
    public class AVIFrame : RawFrame
    {
        /// <summary>
        /// Header chunk built from the frame type and length. Each Fill replaces it, and Chunk
        /// serializes it ahead of the payload.
        /// </summary>
        DataCHUNK dataChunk;

        
        /// Fill class with frame data using pointer
        public void Fill(IntPtr content_ptr, int content_length, FrameType type, DateTime time, FrameStream frameStream, int full_length = 0, long streamPosition = 0)
        {
            base.Fill(content_ptr, content_length, type, time, frameStream, full_length);
            this.StreamPosition = streamPosition;
            this.dataChunk = new DataCHUNK(type, content_length);
        }

        /// Optimized version of filling
        public  void Fill(int contentLength, FrameType type, DateTime time, FrameStream frameStream, long streamPosition)
        {
            // Checked again inside the lock, so a disposal that finishes between the two checks is
            // still caught.
            if ((bool)isDisposed)
            {
                throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            }
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                }

                // Only metadata and the length are set here; no content pointer or bytes are
                // passed in.
                this.Type = type;
                this.frameTime = time;
                this.length = contentLength;
                FillFrameStreamParams(frameStream);
                this.StreamPosition = streamPosition;
                this.dataChunk = new DataCHUNK(type, contentLength);
            }
        }

        /// Fill class with frame data using byte array and source frame stream
        public override void Fill(byte[] content, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int contentLength = -1, int contentOffset = 0, uint timestamp = 0)
        {
            base.Fill(content, frameStream, streamPosition, frameType, frameTime, contentLength, contentOffset, timestamp);
            // Marking the byte array valid makes Chunk take the payload from Content instead of
            // ContentPtr.
            isByteArrValid = true;
            this.dataChunk = new DataCHUNK(this.type, this.Length);
        }

        /// формат для хранения в файле
        public byte[] Chunk
        {
            // Output is the DataCHUNK header bytes, then Length payload bytes, then a zero pad
            // byte when Length is odd. Example: Length 5 gives the header plus 5 bytes plus 1 pad
            // byte.
            get
            {
                // Null when Fill has not yet built the header chunk or the length is negative.
                if (dataChunk == null || Length < 0)
                {
                    return null;
                }
                using (var ms = new MemoryStream())
                {
                    byte[] data = dataChunk.ToByteArray();
                    // запись заголовка
                    ms.Write(data, 0, data.Length);

                    // данные в потоке
                    if (ContentPtr != IntPtr.Zero && !isByteArrValid)
                    {
                        data = new byte[Length];
                        // Copies from unmanaged memory, so ContentPtr must still point to at least
                        // Length readable bytes.
                        Marshal.Copy(ContentPtr, data, 0, Length);
                        ms.Write(data, 0, data.Length);
                    }
                    else // работа с Контентом
                    {
                        ms.Write(this.Content, 0, this.Length);
                    }

                    //AVI rules: For all even chunks the data size should be rounded up to the next multiple of two
                    if((Length & 1)==1)
                    {
                        ms.WriteByte(0);
                    }

                    return ms.ToArray();
                }
            }
        }
    }

    #endregion
}
