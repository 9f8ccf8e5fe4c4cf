/*
 * A StreamReader over a temporary file that keeps a running count of what has been read and
 * deletes the file when disposed. ErrorLogForm divides Position by the stream length to show load
 * progress.
 */
using System;
using System.IO;
using System.Text;

namespace Peldatro.ErrorHandling
{
    [Serializable]
    public class TemporaryFileReader : StreamReader
    {
        private int position = 0;
        private string fileName;

        public TemporaryFileReader() : base(Stream.Null)
        {
        }
        public TemporaryFileReader(string fileName, Encoding encoding) : base(fileName, encoding)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The base call closes the file first so it can be deleted; a reader built on Stream.Null
        /// has no name and deletes nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.fileName != null)
            {
                File.Delete(this.fileName);
            }
        }

        /// <summary>
        /// Adds the line's byte count in the current encoding, without the line break; in UTF-8 a
        /// line of three two-byte letters adds 6.
        /// </summary>
        public override string ReadLine()
        {
            string result = base.ReadLine();
            if (string.IsNullOrEmpty(result) == false)
            {
                position += this.CurrentEncoding.GetByteCount(result);
            }
            return result;
        }

        /// <summary>
        /// The character-based reads add characters, not bytes, to the same counter.
        /// </summary>
        public override int Read()
        {
            int result = base.Read();
            if (result != -1)
            {
                position += 1;
            }
            return result;
        }

        public override int Read(char[] buffer, int index, int count)
        {
            int result = base.Read(buffer, index, count);
            position += result;
            return result;
        }

        public override int ReadBlock(char[] buffer, int index, int count)
        {
            int result = base.ReadBlock(buffer, index, count);
            position += result;
            return result;
        }

        public override string ReadToEnd()
        {
            string result = base.ReadToEnd();
            if (string.IsNullOrEmpty(result) == false)
            {
                position += this.CurrentEncoding.GetByteCount(result);
            }
            return result;
        }

        public int Position
        {
            get
            {
                return this.position;
            }
        }
        public long Length
        {
            get {
                return this.BaseStream.Length;
            }
        }
    }
}
