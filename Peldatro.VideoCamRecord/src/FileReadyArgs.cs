using System;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Записанный и закрытый файл архива.
    /// </summary>
    public class FileReadyArgs : EventArgs
    {
        public WrittenFile File { get; private set; }

        public FileReadyArgs(WrittenFile file)
        {
            File = file;
        }
    }
}
