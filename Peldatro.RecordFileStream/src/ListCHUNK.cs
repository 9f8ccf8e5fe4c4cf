/*
 * Provides the generic LIST chunk, whose 4-character type counts as its initial content. It also
 * provides an info list that steps over its sub-chunks while parsing instead of building child
 * objects. An info list read from a file therefore holds no children and serialises as an empty
 * list.
 */
using System;
using System.Text;
using System.IO;
using log4net;

namespace Peldatro.RecordFileStream
{
    public class ListCHUNK : CompoundCHUNK
    {
        public ListCHUNK(string listType, String fileName="") : base("LIST", fileName)
        {
            extType = listType;
            // A 4-character type makes the content 4 bytes and Size 12, before any children are
            // added.
            contentSize = extType.Length;
            Size += contentSize;
        }
    }
    public class InfoCHUNK : ListCHUNK
    {
        public InfoCHUNK() : base("info", "") { }
        public override void Parse(Stream stream, int size)
        {
            try
            {
                long start = stream.Position;
                byte[] buffer = new byte[HeadSize];
                stream.Read(buffer, 0, 4);
                extType = Encoding.Default.GetString(buffer, 0, 4);
                while (stream.Position - start < size)
                {
                    // A header shorter than 8 bytes marks a parse error and ends the loop, even if
                    // logging fails.
                    if (stream.Read(buffer, 0, HeadSize) < HeadSize)
                    {
                        IsParseError = true;
                        try
                        {
                            log.WarnFormat(Messages.Log_StreamReadZeroBytes, stream is FileStream ? ((FileStream)stream).Name : "");
                            break;
                        }
                        catch { break; }
                    }
                    String fourCC = Encoding.Default.GetString(buffer, 0, 4);
                    int contentSize = BitConverter.ToInt32(buffer, 4);
                    if (contentSize < 0)
                        contentSize = 0;
                    // Only the header is examined. The content is skipped by its declared size,
                    // with negative sizes already clamped to 0.
                    stream.Seek(contentSize, SeekOrigin.Current);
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
                throw new FrameStreamMetadataParsingException(".avi", e);
            }


        }
    }
}
