/*
 * Contract for loading one SD card file: BeginLoad returns a wait handle, EndLoad waits up to a
 * timeout, and events report progress and completion.
 */
using System;
using System.Threading;

namespace Peldatro.BSeries.SDCard
{
    public interface ISDFileLoader : IDisposable
    {
        string TmpFileName { get; }
        bool IsImage { get; }
        bool IsLoaded { get; }
        bool IsLoading { get; }
        
        long DownloadedBytes { get; }
        long TotalBytes { get; }

        WaitHandle BeginLoad();
        bool EndLoad(int timeout);

        event EventHandler<SDFileLoadArgs> ProgressChanged;
        event EventHandler<SDFileLoadArgs> LoadComplete;
    }
}
