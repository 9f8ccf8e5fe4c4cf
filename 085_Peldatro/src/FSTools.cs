using System.IO;

namespace Peldatro
{
    /// <summary>
    /// File system helpers.
    /// </summary>
    public static class FSTools
    {
        /// <summary>
        /// Space of the disk holding dirPath, in bytes: free to the caller, total, and free in all.
        /// </summary>
        public static void GetDirFreeSpace(string dirPath, out long freeBytesAvailable, out long totalBytes, out long totalFreeBytes)
        {
            DriveInfo drive = new DriveInfo(Path.GetFullPath(dirPath));
            freeBytesAvailable = drive.AvailableFreeSpace;
            totalBytes = drive.TotalSize;
            totalFreeBytes = drive.TotalFreeSpace;
        }
    }
}
