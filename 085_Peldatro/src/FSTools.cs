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

        /// <summary>
        /// Space of the disk holding dirPath free to the caller, in bytes.
        /// </summary>
        public static long GetDirFreeSpace(string dirPath)
        {
            return new DriveInfo(Path.GetFullPath(dirPath)).AvailableFreeSpace;
        }

        /// <summary>
        /// Path cut to maxLength characters: its root, the ellipsis, then as much of its end as fits.
        /// </summary>
        public static string ShrinkPath(string path, int maxLength, string ellipsis)
        {
            if (path.Length <= maxLength)
                return path;
            int tail = maxLength - ellipsis.Length;
            int head = System.Math.Min((Path.GetPathRoot(path) ?? "").Length, tail);
            return path.Substring(0, head) + ellipsis + path.Substring(path.Length - (tail - head));
        }
    }
}
