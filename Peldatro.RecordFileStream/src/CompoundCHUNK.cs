/*
 * Builds and reads container chunks that hold child chunks after a 4-byte type. Parse walks the
 * child headers in a stream and creates the matching chunk class for each known code. It lets the
 * child parse its own content and then registers it through AddChunk, which derived classes
 * override to keep typed references. AddChunk also sums child sizes into this chunk's sizes, so
 * the header written by ToByteArray reflects the children added. IsParseError reports an error set
 * on this chunk or on any descendant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using log4net;

namespace Peldatro.RecordFileStream
{
    public class CompoundCHUNK : CHUNK
    {
        protected List<CHUNK> chunks;
        public string ExtType { get { return extType; } }
        protected string extType = "";
        private Boolean isParseError;

        public override Boolean IsParseError
        {
            get
            {
                // Checks this chunk's own flag first and only then asks the children, which
                // recurse through their own overrides.
                Boolean isChildError = isParseError;
                if (!isChildError && chunks != null && chunks.Count > 0)
                    isChildError = chunks.Any(c => c.IsParseError);

                return isChildError;
            }
            protected set
            {
                isParseError = value;
            }
        }
        public CompoundCHUNK(string fourCC, String fileName = "")
            : base(fourCC, fileName)
        {
        }
        /// <summary>
        /// Adds the child's full Size, header included, both to the content size written in the
        /// header and to this chunk's Size. For example, a list of type "hdrl" (content 4) plus a
        /// 64-byte avih becomes content 68 and Size 76.
        /// </summary>
        public virtual void AddChunk(CHUNK chunk)
        {
            if (chunks == null)
                chunks = new List<CHUNK>();
            chunks.Add(chunk);
            contentSize += chunk.Size;
            Size += chunk.Size;
        }
        public override void Parse(Stream stream, int size)
        {
            Parse(stream, size, false);
        }
        public virtual void Parse(Stream stream, int size, Boolean withoutIndexTable)
        {
            try
            {
                // The size covers the 4-byte type read next, so the loop below stops once the type
                // and all children have been consumed.
                long start = stream.Position;
                byte[] buffer = new byte[HeadSize];
                stream.Read(buffer, 0, 4);
                extType = Encoding.Default.GetString(buffer, 0, 4);
                String fourCC, listType;
                // This local shadows the field of the same name, so child sizes read here never
                // change this chunk's own content size; only AddChunk does.
                int contentSize;
                CHUNK chunk;
                int streamSeqNum = 0;
                while (stream.Position - start < size)
                {
                    int read = stream.Read(buffer, 0, HeadSize);
                    // A read of zero bytes means the stream ended before the declared size. The
                    // error is flagged and parsing stops, keeping the children found so far.
                    if (read == 0)
                    {
                        IsParseError = true;
                        try
                        {
                            log.WarnFormat(Messages.Log_StreamReadZeroBytes, stream is FileStream ? ((FileStream)stream).Name : "");
                        }
                        catch { }
                        return;
                    }
                    fourCC = Encoding.Default.GetString(buffer, 0, 4);
                    contentSize = BitConverter.ToInt32(buffer, 4);
                    // Negative sizes are treated as empty content, so the loop still advances past
                    // the 8-byte header.
                    if (contentSize < 0)
                        contentSize = 0;
                    chunk = null;
                    switch (fourCC.ToLower())
                    {
                        case "list":
                            // Peeks the list type and steps back, so the child's Parse starts at
                            // the type, which list children read into ExtType.
                            stream.Read(buffer, 0, 4);
                            listType = Encoding.Default.GetString(buffer, 0, 4);
                            stream.Seek(-4, SeekOrigin.Current);
                            switch (listType.ToLower())
                            {
                                case "hdrl":
                                    chunk = new HdrlCHUNK();
                                    break;
                                case "strl":
                                    // Stream lists are numbered in the order they appear, starting
                                    // at 0.
                                    chunk = new StrlCHUNK(streamSeqNum++);
                                    break;
                                case "movi":
                                    // The movi chunk receives the position just past its 4-byte
                                    // type, together with its declared content size.
                                    chunk = new MoviCHUNK(stream.Position + 4, contentSize, FileName);
                                    break;
                                case "info":
                                    chunk = new InfoCHUNK();
                                    break;
                                default:
                                    chunk = new ListCHUNK(fourCC);  
                                    break;
                            }
                            break;
                        case "avih":
                            chunk = new AvihCHUNK();
                            break;
                        case "strh":
                            chunk = new StrhCHUNK();
                            break;

                        case "indx":
                            chunk = new IndxCHUNK("");
                            break;
                        case "strf":
                            chunk = new StrfCHUNK();
                            break;
                        case "idx1":
                            chunk = new Idx1CHUNK(this.FileName, stream.Position + 4);
                            break;
                        default:
                            //Некорректная структура файла (чанков особого типа быть не должно),
                            stream.Seek(contentSize, SeekOrigin.Current);
                            break;
                    }
                    if (chunk != null)
                    {
                        // Only idx1 receives the withoutIndexTable flag; other children use their
                        // two-argument Parse.
                        if (chunk is Idx1CHUNK) 
                            ((Idx1CHUNK)chunk).Parse(stream, contentSize, withoutIndexTable);
                        else
                            chunk.Parse(stream, contentSize);
                        AddChunk(chunk);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (FrameStreamMetadataParsingException)
            { //Since this compound chunk is a pass through, we bypass rearranging the parsing exception
              //  we catch and rethrow to maintain the avi exception  
                throw;
            }
            catch (Exception e)
            {
                // Other failures are wrapped once here. Metadata parsing exceptions thrown by
                // children pass through unchanged, so nesting does not wrap them again.
                throw new FrameStreamMetadataParsingException(".avi", e);
            }
        }
        public override byte[] ToByteArray()
        {
            return ToByteArray(null);
        }
        public virtual byte[] ToByteArray(List<String> chunkList)
        {
            byte[] rowData = null;
            byte[] fullData = null;
            using (MemoryStream stream = new MemoryStream())
            {
                rowData = null;
                // A null chunkList writes everything. Otherwise this chunk's header and type are
                // written only if its code or type is listed, and each child only if its code or,
                // for compound children, its type is listed. A selected child is written whole,
                // since its no-argument ToByteArray passes no filter. For example, {"hdrl"} on a
                // RIFF chunk writes the hdrl list with all its children but no RIFF header.
                if (chunkList == null || chunkList.Contains(FourCC) || chunkList.Contains(extType))
                {
                    rowData = base.ToByteArray();
                    stream.Write(rowData, 0, rowData.Length);
                    rowData = Encoding.Default.GetBytes(extType);
                    stream.Write(rowData, 0, rowData.Length);
                }
                if (chunks != null)
                {
                    foreach (CHUNK chunk in chunks)
                    {
                        if (chunkList == null || chunkList.Contains(chunk.FourCC) || (chunk is CompoundCHUNK ? chunkList.Contains(((CompoundCHUNK)chunk).ExtType) : false))
                        {
                            rowData = chunk.ToByteArray();
                            stream.Write(rowData, 0, rowData.Length);
                        }
                    }
                }
                fullData = stream.ToArray();
            }
            return fullData;
        }
    }
}
