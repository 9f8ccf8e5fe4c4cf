/*
 * Maps file extensions to writer creators and hands out file writers by extension. On first use,
 * LoadCreators scans the assemblies accepted by the nested selector for types implementing
 * IFileWriterCreator, creates one instance of each, and records it under every extension it
 * reports. CreateFileWriter triggers that load if needed, then finds the creator for the file's
 * extension and asks it for a writer. The map is built once per process and shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.ApplicationEnviroment;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Фабрика файловых писателей.
    /// </summary>
	public abstract class FileWriterFactory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Пакеты файловых писателей, ассоциированных с расширением файла.
        /// </summary>
        private static Dictionary<string, IFileWriterCreator> creators = null;
        /// <summary>
        /// Обьект синхронизации пакетов ассоциированных писателей.
        /// </summary>
        private static readonly object creatorsLockObject = new object();

        /// <summary>
        /// <see cref="TypeLoader.IAssemblySelector"/>
        /// </summary>
        private class AssemblySelector : TypeLoader.IAssemblySelector
        {
            public bool IsAssemblySuitable(string assemblyName)
            {
                // An assembly is scanned only if its name, compared in lower case, contains one of
                // these three fragments; every other assembly is skipped.
                if (assemblyName.ToLowerInvariant().Contains("mpegts")
                    || assemblyName.ToLowerInvariant().Contains("sharpaviextension")
                    || assemblyName.ToLowerInvariant().Contains("dravinia"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Загружает пакеты файловых писателей.
        /// </summary>
        public static void LoadCreators(CultureInfo culture = null)
        {
            // Double-checked locking: the outer test skips the lock once the map exists, and the
            // inner test stops a second thread that waited on the lock from building it again.
            if (creators == null)
            {
                lock (creatorsLockObject)
                {
                    if (creators == null)
                    {
                        // The map is filled in a local dictionary and published only at the end,
                        // so other threads never see it half built.
                        var dictTmp = new Dictionary<string, IFileWriterCreator>();
                        var startedLoadDT = DateTime.UtcNow;
                        var interfaceType = typeof(IFileWriterCreator);
                        foreach (var t in GetInterfaceImplementsTypes(interfaceType.FullName, culture))
                        {
                            try
                            {
                                // Each type is instantiated through its parameterless constructor;
                                // a type that cannot be created is reported through
                                // ExceptionManager and skipped, so one bad type does not stop the
                                // load.
                                if (Activator.CreateInstance(t) is IFileWriterCreator creator)
                                {
                                    var suportedExtList = creator.SupportedExtensions;
                                    if (suportedExtList != null)
                                    {
                                        foreach (var ext in suportedExtList)
                                        {
                                            // Add throws if another creator already claimed this
                                            // extension. The catch below then reports it, so the
                                            // first creator keeps the extension, and this creator
                                            // keeps the extensions added before the clash but
                                            // loses the ones after it.
                                            dictTmp.Add(ext, creator);
                                        }
                                    }
                                }
                            }
                            catch (ThreadAbortException) { throw; }
                            catch (Exception exc)
                            {
                                try
                                {
                                    ExceptionManager.Publish(new CreateInterfaceImplementationException(t, interfaceType, exc));
                                }
                                catch
                                {
                                    // игнорируем
                                }
                            }
                        }

                        // After this assignment the map is never rebuilt, so creators in
                        // assemblies loaded later are not picked up.
                        creators = new Dictionary<string, IFileWriterCreator>(dictTmp);
                        if (log.IsInfoEnabled)
                        {
                            try
                            {
                                // Logging failures are swallowed so that they cannot undo a load
                                // that has already succeeded.
                                log.InfoFormat(LogMessages.Log_TypeCreatorsLoadSuccess, interfaceType.Name, (DateTime.UtcNow - startedLoadDT).ToString("c"), creators.Count, string.Join("", creators.Select(c => string.Format("\n   {0}: {1}", c.Key, c.Value))));
                            }
                            catch
                            {
                                // игнорируем
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Создает файловый писатель.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public static IFileWriter CreateFileWriter(string fileName, CultureInfo culture = null)
        {
            return CreateFileWriter(new FileInfo(fileName), culture);
        }

        /// <summary>
        /// Создает файловый писатель.
        /// </summary>
        /// <param name="fileInfo">Информация о файле.</param>
        public static IFileWriter CreateFileWriter(FileInfo fileInfo, CultureInfo culture = null)
        {
            IFileWriter writer = null;
            // The culture only matters for the first call that triggers the load; later calls use
            // the map already built.
            if (creators == null)
            {
                LoadCreators(culture);
            }

            if (creators != null)
            {
                // Keys are stored as the creators supply them, but the match here ignores case.
                // FileInfo.Extension includes the dot, so for "rec.TS" it compares ".TS" with each
                // key.
                var items = creators.Where(c => string.Equals(c.Key, fileInfo.Extension, StringComparison.OrdinalIgnoreCase));
                if (items.Count() > 0)
                {
                    // If several keys differ only in case, the first one found in the dictionary
                    // supplies the creator.
                    writer = items.First().Value.CreateFileWriter(fileInfo);
                }
                else
                {
                    throw new ExtensionNotSupportedException(typeof(FileWriterFactory).FullName, fileInfo.Extension);
                }
            }

            return writer;
        }

        /// <summary>
        /// Формирует список типов реализации целевого интерфейса.
        /// </summary>
        /// <param name="interfaceName">Полное имя интерфейса.</param>
        private static List<Type> GetInterfaceImplementsTypes(string interfaceName, CultureInfo culture = null)
        {
            // With no culture given, the application culture is used.
            return TypeLoader.GetInterfaceImplementsTypes(interfaceName, culture ?? ApplicationEnviroment.ApplicationEnviroment.AppCulture, new AssemblySelector(), log);
        }
    }
}
