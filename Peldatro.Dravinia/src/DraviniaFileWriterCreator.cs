/*
 * Creates the writer for files ending in .dravinia and rejects any other extension before a writer
 * is built.
 */
using System.Collections.Generic;
using log4net;
using Peldatro.RecordFileStreamBase;
using VideoSource;
using System.IO;

namespace Peldatro.Dravinia
{
    public class DraviniaFileWriterCreator : IFileWriterCreator
    {
        public List<string> SupportedExtensions { get; } = new List<string> { ".dravinia" };

        public IFileWriter CreateFileWriter(FileInfo fileInfo)
        {
            // The extension is lowercased first, so .Dravinia and .DRAVINIA are accepted too.
            if (!SupportedExtensions.Contains(fileInfo.Extension.ToLower()))
            {
                throw new ExtensionNotSupportedException(this.GetType().FullName, fileInfo.Extension);
            }

            return new DraviniaFileWriter(fileInfo.FullName);
        }
    }
}
