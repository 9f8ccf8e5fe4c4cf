/*
 * Base for every chunk: it holds the four-character code, the total Size (which starts at the
 * 8-byte header) and the content size that subclasses grow. Parse skips unparsed content, and
 * ToByteArray serialises just the 8-byte header that subclasses put in front of their content.
 */
using System;
using System.Linq;
using System.Text;
using log4net;
using System.IO;

namespace Peldatro.RecordFileStream
{
    public class CHUNK
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CHUNK));

        protected int contentSize;

        public string FourCC { get; protected set; }
        public int Size { get; protected set; }
        public static int HeadSize
        {
            get { return 8; }
        }

        public long DataStreamPosition { get; set; }

        public virtual Boolean IsParseError { get; protected set; }
        public string FileName { get; protected set; }

        public CHUNK (string fourCC, String fileName = "", long streamPosition=0)
        {
            FourCC = fourCC;
            FileName = fileName;
            Size = 8;
            DataStreamPosition = streamPosition;
        }
        public virtual void Parse(Stream stream, int size)
        {
            try
            {
                // Skips the whole content. Any failure other than a thread abort is wrapped as a
                // metadata parsing error for ".avi".
                stream.Seek(size, SeekOrigin.Current);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch(Exception e)
            {
                throw new FrameStreamMetadataParsingException(".avi", e);
            }
        }
        public virtual byte[] ToByteArray() {
            using (MemoryStream stream = new MemoryStream())
            {
                Byte[] transfer = new Byte[4];
                // Copies FourCC into a zeroed 4-byte field, so codes shorter than 4 characters are
                // padded with zero bytes. The copy length is the character count, so the code must
                // be at most 4 single-byte characters.
                Buffer.BlockCopy(Encoding.Default.GetBytes(FourCC), 0, transfer, 0, FourCC.Length);
                stream.Write(transfer, 0, transfer.Length);
                transfer = BitConverter.GetBytes(contentSize);
                stream.Write(transfer, 0, transfer.Length);
                return stream.ToArray();
            }
        }

    }
}
