/*
 * Maps file extensions to creator objects that build FrameStream instances, and opens a file
 * through the creator registered for its extension. LoadCreators scans assemblies whose names pass
 * AssemblySelector for types implementing IFrameStreamCreator, instantiates each one and records
 * it under every extension it reports. The map is built once under a lock and then stored in a
 * static field shared by all callers. CreateFrameStream loads the map on first use, matches the
 * file's extension ignoring case, and returns null when nothing matches. LoadCompleteEventArgs
 * carries a file name and its total and downloaded byte counts.
 */
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Peldatro.RecordFileStreamBase
{
    public abstract class FrameStreamFactory
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Accepts an assembly when its lowercased name contains any of four fragments, so a name
        /// such as "X.MpegTs.Reader" passes because it contains "mpegts".
        /// </summary>
        private class AssemblySelector : TypeLoader.IAssemblySelector
        {
            public bool IsAssemblySuitable(string assemblyName)
            {
                if (assemblyName.ToLowerInvariant().Contains("bseries") ||
                    assemblyName.ToLowerInvariant().Contains("mpegts") ||
                    assemblyName.ToLowerInvariant().Contains("sharpaviextension") ||
                    assemblyName.ToLowerInvariant().Contains("peldatro.dravinia"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Экземпляры классов, которые могут создавать объекты, отнаследованные от класса FrameStream, хранящиеся в ассоциативном массиве (ключом является расширение файла).
        /// </summary>
        private static Dictionary<string, IFrameStreamCreator> creators = null;

        /// <summary>
        /// Guards the one-time build of the creators map.
        /// </summary>
        private static readonly object creatorsLockObject = new object();

        /// <summary>
        /// Последовательное создание экземпляров классов, которые могут создавать объекты, отнаследованные от класса FrameStream.
        /// </summary>
        public static void LoadCreators(System.Globalization.CultureInfo culture = null)
        {
            // Double-checked: the outer test skips locking once loaded, and the inner test stops a
            // thread that waited at the lock from building the map again.
            if (creators == null)
            {
                lock (creatorsLockObject)
                {
                    if (creators == null)
                    {
                        // Filled locally so the shared field is set only once every type has been
                        // tried.
                        Dictionary<string, IFrameStreamCreator> curCreators = new Dictionary<string, IFrameStreamCreator>();

                        DateTime LoadCreatorsStart = DateTime.UtcNow;

                        Type interfaceType = typeof(IFrameStreamCreator);

                        // A null culture falls back to the application culture inside
                        // GetInterfaceImplementsTypes.
                        var types = GetInterfaceImplementsTypes(interfaceType.FullName, culture);
                        foreach (var type in types)
                        {
                            try
                            {
                                // Activator.CreateInstance needs a public parameterless
                                // constructor; when there is none it throws, and the catch below
                                // handles it.
                                IFrameStreamCreator creator = Activator.CreateInstance(type) as IFrameStreamCreator;
                                if (creator != null)
                                {
                                    var extensions = creator.SupportedExtensions;
                                    if (extensions != null)
                                    {
                                        foreach (var extension in extensions)
                                        {
                                            // Add throws on a duplicate key, so the rest of this
                                            // creator's extensions are skipped while those already
                                            // added stay. Keys compare case-sensitively here, so
                                            // ".avi" and ".AVI" can both be stored.
                                            curCreators.Add(extension, creator);
                                        }
                                    }
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                // Rethrown so a thread abort is not published as a creator
                                // failure.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    // Other failures are published and the loop moves on to the
                                    // next type; errors raised by publishing itself are ignored.
                                    ExceptionManager.Publish(new CreateInterfaceImplementationException(type, interfaceType, ex));
                                }
                                catch { }
                            }
                        }

                        creators = new Dictionary<string, IFrameStreamCreator>(curCreators);
                        // Logs the load time in "c" format and lists each extension and creator
                        // pair on its own line.
                        if (log.IsInfoEnabled)
                        {
                            try
                            {
                                log.InfoFormat(LogMessages.Log_TypeCreatorsLoadSuccess, interfaceType.Name,
                                    (DateTime.UtcNow - LoadCreatorsStart).ToString("c"),
                                    creators.Count, string.Join("", creators.Select(c => String.Format("\n   {0}: {1}", c.Key, c.Value))));
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        public static FrameStream CreateFrameStream(string fileName, DateTime registrationTime, System.Globalization.CultureInfo culture = null)
        {
            return CreateFrameStream(new FileInfo(fileName), registrationTime, culture);
        }

        public static FrameStream CreateFrameStream(FileInfo fileInfo, DateTime registrationTime, System.Globalization.CultureInfo culture = null)
        {
            FrameStream frameStream = null;

            // The first call loads the creators with the given culture.
            if (creators == null)
            {
                LoadCreators(culture);
            }

            if (creators != null)
            {
                // FileInfo.Extension includes the leading dot, so "clip.TS" gives ".TS" and
                // matches only a key written with the dot, in any case.
                var foundCreators = from c in creators where string.Equals(c.Key, fileInfo.Extension, StringComparison.OrdinalIgnoreCase) select c;
                if (foundCreators.Count() > 0)
                {
                    // When several keys differ only in case, the first in the dictionary's
                    // enumeration order is used; with no match the method returns null.
                    frameStream = foundCreators.First().Value.CreateFrameStream(fileInfo, registrationTime);
                }
            }

            return frameStream;
        }

        private static List<Type> GetInterfaceImplementsTypes(string interfaceName, System.Globalization.CultureInfo culture = null)
        {
            // Passes the shared logger so TypeLoader reports through this class's log.
            return TypeLoader.GetInterfaceImplementsTypes(
                interfaceName,
                culture ?? Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                new AssemblySelector(),
                log);
        }
    }

    /// <summary>
    /// Аргументы события завершения загрузки файла
    /// </summary>
    public class LoadCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Полный путь к файлу
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Общий размер файла
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// Загруженная часть файла
        /// </summary>
        public long DownloadedBytes { get; private set; }

        public bool IsLoggingDone { get; set; }

        /// <summary>
        /// isLoggingDone defaults to false; unlike the other properties, IsLoggingDone can still be
        /// changed after construction.
        /// </summary>
        public LoadCompleteEventArgs(string fileName, long totalBytes, long downloadedBytes, bool isLoggingDone = false)
        {
            FileName = fileName;
            TotalBytes = totalBytes;
            DownloadedBytes = downloadedBytes;
            IsLoggingDone = isLoggingDone;
        }
    }
}
