/*
 * Hands out IDebugLog wrappers for log4net loggers, mirroring log4net's lookups by name or type
 * within a repository chosen by a domain string or an assembly. Each lookup asks LoggerManager for
 * the raw logger and passes it through a shared WrapperMap, whose handler builds a DebugLogImpl,
 * so repeat requests for one logger get the same wrapper.
 */
using log4net.Core;
using System;
using System.Reflection;

namespace Peldatro.Log4net.Extensions
{
    public class DebugLogManager
    {
        /// <summary>
        /// Caches one wrapper per logger; WrapperCreationHandler is called only the first time a
        /// logger is seen.
        /// </summary>
        static readonly WrapperMap s_wrapperMap = new WrapperMap(new WrapperCreationHandler(WrapperCreationHandler));

        private DebugLogManager() { }

        public static IDebugLog Exists(string name)
        {
            // GetCallingAssembly is read here rather than in a helper, so the chosen repository is
            // the one for the caller's assembly.
            return Exists(Assembly.GetCallingAssembly(), name);
        }

        public static IDebugLog Exists(string domain, string name)
        {
            // A logger that does not exist comes back as null, and wrapping keeps it null.
            return WrapLogger(LoggerManager.Exists(domain, name));
        }

        public static IDebugLog Exists(Assembly assembly, string name)
        {
            return WrapLogger(LoggerManager.Exists(assembly, name));
        }

        public static IDebugLog[] GetCurrentLoggers()
        {
            return GetCurrentLoggers(Assembly.GetCallingAssembly());
        }

        public static IDebugLog[] GetCurrentLoggers(string domain)
        {
            return WrapLoggers(LoggerManager.GetCurrentLoggers(domain));
        }

        public static IDebugLog[] GetCurrentLoggers(Assembly assembly)
        {
            return WrapLoggers(LoggerManager.GetCurrentLoggers(assembly));
        }

        public static IDebugLog GetLogger(string name)
        {
            return GetLogger(Assembly.GetCallingAssembly(), name);
        }

        public static IDebugLog GetLogger(string domain, string name)
        {
            return WrapLogger(LoggerManager.GetLogger(domain, name));
        }

        public static IDebugLog GetLogger(Assembly assembly, string name)
        {
            return WrapLogger(LoggerManager.GetLogger(assembly, name));
        }

        public static IDebugLog GetLogger(Type type)
        {
            // Uses the type's FullName as the logger name, for example "MyApp.Services.Worker".
            return GetLogger(Assembly.GetCallingAssembly(), type.FullName);
        }

        public static IDebugLog GetLogger(string domain, Type type)
        {
            return WrapLogger(LoggerManager.GetLogger(domain, type));
        }

        public static IDebugLog GetLogger(Assembly assembly, Type type)
        {
            return WrapLogger(LoggerManager.GetLogger(assembly, type));
        }

        static IDebugLog WrapLogger(ILogger logger)
        {
            return (IDebugLog)s_wrapperMap.GetWrapper(logger);
        }

        static IDebugLog[] WrapLoggers(ILogger[] loggers)
        {
            // Results keep the order and length of the loggers array, and an empty array yields an
            // empty array.
            IDebugLog[] results = new IDebugLog[loggers.Length];
            for (int i = 0; i < loggers.Length; i++)
            {
                results[i] = WrapLogger(loggers[i]);
            }
            return results;
        }

        static ILoggerWrapper WrapperCreationHandler(ILogger logger)
        {
            return new DebugLogImpl(logger);
        }
    }
}
