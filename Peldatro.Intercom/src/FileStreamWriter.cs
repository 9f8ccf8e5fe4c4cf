/*
 * A TextWriter that sends its characters to a file at the given path through an inner
 * StreamWriter, creating the file or truncating it if it already exists. Only Write(char) is
 * overridden, so the base TextWriter overloads for strings, arrays and other values reach the file
 * through it. Flush, Close and Dispose are passed down to the StreamWriter and the FileStream.
 */
namespace Peldatro.Intercom
{
    using System.Text;
    using System.IO;

    internal class FileStreamWriter : TextWriter
    {
        private FileStream fs;
        private StreamWriter sw;

        public FileStreamWriter(string target)
        {
            this.fs = new FileStream(target, FileMode.Create);
            this.sw = new StreamWriter(fs);
        }

        // Write char
        public override void Write(char value)
        {
            base.Write(value);
            this.sw.Write(value);
        }

        public override void Flush()
        {
            if (sw != null)
            {
                sw.Flush();
            }
            base.Flush();
        }

        public override Encoding Encoding
        {
            get
            {
                // Reports UTF-8, the StreamWriter's default encoding when none is given.
                return (Encoding.UTF8);
            }
        }

        public override void Close()
        {
            if (sw != null)
            {
                sw.Close();
            }
            if (fs != null)
            {
                fs.Close();
            }
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (sw != null)
                sw.Dispose();
            if (fs != null)
                fs.Dispose();
            // Clearing the references makes any later Flush or Close skip the inner objects.
            sw = null;
            fs = null;
        }
    }
}
