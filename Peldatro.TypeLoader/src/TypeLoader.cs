/*
 * Finds the public types that implement a given interface in the DLL files next to the executing
 * assembly. The two Type-based overloads pass the interface's full name into the string overload,
 * which does all the work with no culture set. Files are scanned in parallel, and each file's
 * exported types are checked in parallel too. An optional selector can skip files. A file that
 * fails to load or list its types is only logged as a warning, and the scan goes on. Any other
 * failure is wrapped in GetInterfaceImplementsTypesException, but a thread abort returns null
 * instead.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro
{
    public abstract class TypeLoader
    {
        public interface IAssemblySelector
        {
            bool IsAssemblySuitable(string assemblyName);
        }

        /// <summary>
        /// Adapts a delegate to IAssemblySelector so the Func overload can share the selector-based
        /// code path.
        /// </summary>
        public class AssemblySelector : IAssemblySelector
        {
            private Func<string, bool> isAssemblySuitable;

            public AssemblySelector(Func<string, bool> isAssemblySuitable)
            {
                this.isAssemblySuitable = isAssemblySuitable;
            }

            public bool IsAssemblySuitable(string assemblyName)
            {
                return isAssemblySuitable(assemblyName);
            }
        }

        public static List<Type> GetInterfaceImplementsTypes(Type interfaceType, Func<string, bool> isAssemblySuitable = null, ILog log = null)
        {
            // A null delegate stays a null selector, which lets every DLL through.
            return GetInterfaceImplementsTypes(interfaceType.FullName, null, isAssemblySuitable == null ? null : new AssemblySelector(isAssemblySuitable), log);
        }

        public static List<Type> GetInterfaceImplementsTypes(Type interfaceType, IAssemblySelector assemblySelector = null, ILog log = null)
        {
            return GetInterfaceImplementsTypes(interfaceType.FullName, null, assemblySelector, log);
        }

        public static List<Type> GetInterfaceImplementsTypes(string interfaceName, CultureInfo culture = null, IAssemblySelector assemblySelector = null, ILog log = null)
        {
            try
            {
                List<Type> types = new List<Type>();
                // Matches an interface when its ToString() text equals the requested name, which
                // is why the Type overloads pass FullName.
                TypeFilter filter = (typeObj, criteriaObj) => typeObj.ToString() == criteriaObj.ToString();
                
                string path;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    path = Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", "").Replace(@"/", @"\");
                }
                else
                {
                    path = Assembly.GetExecutingAssembly().CodeBase.Replace("file://", "");
                }
                
                Parallel.ForEach(Directory.GetFiles(Path.GetDirectoryName(path), "*.dll"), (name) =>
                {
                    // The selector is given the full file path returned by Directory.GetFiles, not
                    // a bare assembly name.
                    if (assemblySelector == null || assemblySelector.IsAssemblySuitable(name))
                    {
                        try
                        {
                            if (culture != null)
                            {
                                // Sets the culture of the worker thread that is handling this
                                // file.
                                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
                            }

                            Parallel.ForEach(Assembly.LoadFile(name).GetExportedTypes(), (Type t) =>
                            {
                                if (t.FindInterfaces(filter, interfaceName).Length != 0)
                                {
                                    // List<T> is not thread-safe, and the nested parallel loops
                                    // add to it concurrently, so the order of results is not
                                    // fixed.
                                    lock (types)
                                    {
                                        types.Add(t);
                                    }
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // A missing log means failures are silently skipped.
                            log?.WarnFormat(LogMessages.Log_GetExportedTypesError, name, ex.Message);
                        }
                    }
                });

                return types;
            }
            catch (ThreadAbortException )
            {
                return null;
            }
            catch (Exception ex)
            {
                throw new GetInterfaceImplementsTypesException(interfaceName, ex);
            }
        }
    }
}
