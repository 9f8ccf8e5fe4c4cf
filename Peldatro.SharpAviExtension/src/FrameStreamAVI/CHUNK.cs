/*
 * Models an AVI (RIFF) chunk header: a four-character code plus a content length, serialized as 8
 * bytes. Size counts the header plus content, while the protected contentSize, set by subclasses,
 * is the length actually written. Parse skips a chunk body by seeking past it and wraps most
 * failures in FrameStreamMetadataParsingException.
 */
using log4net;
using System;
using System.IO;
using System.Text;
using Ex = Peldatro.RecordFileStreamBase;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class CHUNK
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CHUNK));

        protected int contentSize;

        public virtual bool IsParseError { get; protected set; }

        public string FourCC { get; protected set; }

        public int Size { get; protected set; }

        public static int HeadSize { get { return 8; } }

        public long DataStreamPosition { get; set; }

        public string FileName { get; protected set; }

        public CHUNK(string fourCC, string fileName = "", long streamPosition = 0)
        {
            this.FourCC = fourCC;
            this.FileName = fileName;
            // Starts at the header length; subclasses add their content length on top.
            this.Size = 8;
            this.DataStreamPosition = streamPosition;
        }

        public virtual void Parse(Stream stream, int size)
        {
            try
            {
                //Skip unknown header data
                stream.Seek(size, SeekOrigin.Current);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Ex.FrameStreamMetadataParsingException(".avi", ex);
            }
        }

        public virtual byte[] ToByteArray()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Byte[] rawData = new byte[4];
                // A code shorter than four characters leaves zero bytes at the end of the field.
                Buffer.BlockCopy(Encoding.Default.GetBytes(this.FourCC), 0, rawData, 0, this.FourCC.Length);
                memoryStream.Write(rawData, 0, rawData.Length);

                // Writes contentSize rather than Size, in the platform byte order that
                // BitConverter uses.
                rawData = BitConverter.GetBytes(contentSize);
                memoryStream.Write(rawData, 0, rawData.Length);

                return memoryStream.ToArray();
            }
        }
    }
}
