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

        /// <summary>
        /// Whether the file exists; null when that could not be found out, error then holding the
        /// Win32 error code.
        /// </summary>
        public static bool? FileExists(string path, out int error)
        {
            FileAttributes? attributes = GetAttributes(path, out error);
            if (attributes == null)
                return error == 0 ? false : (bool?)null;
            return (attributes.Value & FileAttributes.Directory) == 0;
        }

        /// <summary>
        /// Whether the directory exists; null when that could not be found out, error then holding
        /// the Win32 error code.
        /// </summary>
        public static bool? DirectoryExists(string path, out int error)
        {
            FileAttributes? attributes = GetAttributes(path, out error);
            if (attributes == null)
                return error == 0 ? false : (bool?)null;
            return (attributes.Value & FileAttributes.Directory) != 0;
        }

        /// <summary>
        /// Size of the file in bytes; null when it can't be read (a missing file too), error then
        /// holding the Win32 error code.
        /// </summary>
        public static long? GetFileSize(string path, out int error)
        {
            error = 0;
            try
            {
                return new FileInfo(path).Length;
            }
            catch (System.Exception e)
            {
                error = Win32Error(e);
                return null;
            }
        }

        /// <summary>
        /// Deletes the file; false when it is missing or can't be deleted, error then holding the
        /// Win32 error code.
        /// </summary>
        public static bool DeleteFile(string path, out int error)
        {
            error = 0;
            try
            {
                if (!File.Exists(path))
                {
                    error = ErrorFileNotFound;
                    return false;
                }
                File.Delete(path);
                return true;
            }
            catch (System.Exception e)
            {
                error = Win32Error(e);
                return false;
            }
        }

        private const int ErrorFileNotFound = 2;
        private const int ErrorPathNotFound = 3;

        /// <summary>
        /// Attributes of what stands at path; null with error 0 when nothing does, null with the
        /// Win32 error code when the path can't be examined.
        /// </summary>
        private static FileAttributes? GetAttributes(string path, out int error)
        {
            error = 0;
            try
            {
                return File.GetAttributes(path);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
            catch (System.Exception e)
            {
                error = Win32Error(e);
                // An error that carries no Win32 code still leaves the answer open.
                if (error == 0)
                    error = -1;
                return null;
            }
        }

        /// <summary>
        /// The Win32 error code an exception carries in its HRESULT (FACILITY_WIN32), else 0.
        /// </summary>
        private static int Win32Error(System.Exception e)
        {
            if (e is FileNotFoundException) return ErrorFileNotFound;
            if (e is DirectoryNotFoundException) return ErrorPathNotFound;
            return ((uint)e.HResult & 0xFFFF0000u) == 0x80070000u ? e.HResult & 0xFFFF : 0;
        }
    }
}
