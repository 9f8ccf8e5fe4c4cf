/*
 * Wraps disk and network-share operations behind virtual methods of a singleton, so callers can
 * substitute them. The existence, size and delete checks go through FSTools, which reports a Win32
 * error code. Those failures are logged at debug level and turned into a false or -1 result rather
 * than an exception. Free-space lookups instead raise GetDirFreeSpaceException, and share paths
 * are read from the local registry.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.Interop;
using VideoSource;
using log4net;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Обертка над файловой системой
    /// </summary>
    public class FileSystemGateway : Singleton<FileSystemGateway>
    {
        /// <summary>
        /// Shared by all instances; writes the debug messages that carry the Win32 error name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(FileSystemGateway));


        /// <summary>
        /// Получает объем свободного места на диске
        /// </summary>
        /// <param name="dirPath">Путь к каталогу диска для получения объема</param>
        public virtual long GetDirFreeSpace(string dirPath)
        {
            // Any failure is rethrown as GetDirFreeSpaceException carrying the path. The exception
            // is ThreadAbortException, which passes through unwrapped so a thread abort is not
            // reported as a disk error.
            try { return FSTools.GetDirFreeSpace(dirPath); }
            catch (ThreadAbortException) { throw; }
            catch (Exception e) { throw new GetDirFreeSpaceException(dirPath, e); }
        }


        /// <summary>
        /// Проверяет соединение с сетевым каталогом
        /// </summary>
        /// <param name="dirPath">Путь к сетевому каталогу</param>
        public virtual bool CheckConnectToDirectory(string dirPath, string dirLogin, string dirPass)
        {
            // Returns the connection result directly, with no logging or exception wrapping,
            // unlike the other checks in this class.
            return VideoSource.Win32NetApi.ConnectSharedFolder(dirPath, dirLogin, dirPass, "");
        }


        /// <summary>
        /// Создает каталог
        /// </summary>
        public virtual void CreateDirectory(string fullDirectoryName)
        {
            Directory.CreateDirectory(fullDirectoryName);
        }


        /// <summary>
        /// Проверяет существует ли файл
        /// </summary>
        public virtual bool FileExists(string path)
        {
            int error;
            bool? ret = FSTools.FileExists(path, out error);
            // A null result means existence could not be determined; a definite answer is returned
            // as is.
            if (ret != null)
                return ret.Value;
            if (error != 0) log.DebugFormat("При проверке существования файла {0} произошла ошибка {1}.", path, ResultWin32.GetErrorName(error));

            // An undetermined check is treated as missing, so callers cannot tell an error from
            // absence except through the debug log.
            return false;
        }


        /// <summary>
        /// Проверяет существует ли каталог
        /// </summary>
        public virtual bool DirectoryExists(string fullDirectoryName)
        {
            int error;
            // Follows the same null-means-unknown pattern as FileExists.
            bool? ret = FSTools.DirectoryExists(fullDirectoryName, out error);
            if (ret != null)
                return ret.Value;
            if (error != 0) log.DebugFormat("При проверке существования каталога {0} произошла ошибка {1}.", fullDirectoryName, ResultWin32.GetErrorName(error));

            return false;
        }


        /// <summary>
        /// Возвращает размер файла, если файл не найден возвращается -1
        /// </summary>
        public virtual long GetFileSize(string path)
        {
            int error;
            long? ret = FSTools.GetFileSize(path, out error);
            if (ret != null)
                return ret.Value;
            if (error != 0) log.DebugFormat("При определении размера файла {0} произошла ошибка {1}.", path, ResultWin32.GetErrorName(error));
            
            // -1 covers both a missing file and a failed lookup.
            return -1;
        }
        
        
        /// <summary>
        /// Удаляет файл
        /// </summary>
        public virtual bool DeleteFile(string fullFileName)
        {
            int error;
            bool ret = FSTools.DeleteFile(fullFileName, out error);
            // Logs only when the delete failed with a nonzero error code.
            if (ret == false && error != 0) 
                log.DebugFormat("При удалении файла {0} произошла ошибка {1}.", fullFileName, ResultWin32.GetErrorName(error));
            return ret;
        }


        /// <summary>
        /// Удаляет пустую директорию
        /// </summary>
        public virtual void DeleteDirectory(string fullDirectoryName)
        {
            Directory.Delete(fullDirectoryName);
        }


        /// <summary>
        /// Возвращает true, если директория networkPath имеет путь равным root при ее шаре
        /// </summary>
        public virtual bool IsNetworkPathEqualRoot(string networkPath, string root)
        {
            string[] storedRows;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares"))
                storedRows = (string[])key.GetValue(new DirectoryInfo(networkPath).Name);

            // A share that is not registered on this machine gives false.
            if (storedRows == null)
                return false;

            return storedRows.Any(v => 
                                 {
                                     string[] vals = v.Split(new char[] { '=' });
                                     // Only the Path entry counts: Path=D:\Records has the
                                     // directory root D:\, so it matches a root of D:\.
                                     if (vals[0] == "Path" && Directory.GetDirectoryRoot(vals[1]) == root)
                                         return true;
                                     else
                                         return false;
                                 });
        }
    }
}
