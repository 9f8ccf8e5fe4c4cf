/*
 * Finds and instantiates device finders by scanning assemblies whose file names end with one of
 * the given suffixes for types implementing IDeviceFinder, then creating each one with its
 * parameterless constructor. Failures go to the exception manager instead of being thrown, and the
 * count, time taken and type list are logged at the end.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;

namespace Peldatro.Camera
{
    public class DeviceFinderFactory : IDeviceFinderFactory
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Default suffixes; the leading dot keeps ".BSeries.dll" from matching a name such as
        /// "X.BDSeries.dll".
        /// </summary>
        private static string[] allFinderAssemblyNames = new string[]
        {
            ".BSeries.dll",
            ".BDSeries.dll",
            ".BSSeries.dll",
            ".NSeries.dll",
            ".RKSeries.dll",
            ".SMSeries.dll",
            ".SVSeries.dll"
        };

        public IEnumerable<IDeviceFinder> CreateAll(params string[] finderAssemblyNames)
        {
            var res = new List<IDeviceFinder>();
            string interfaceName = typeof(IDeviceFinder).ToString();

            // A null or empty argument means every known series is searched.
            if (finderAssemblyNames == null || finderAssemblyNames.Length == 0)
            {
                finderAssemblyNames = allFinderAssemblyNames;
            }

            var sw = new Stopwatch();
            sw.Start();
            try
            {
                foreach (var deviceFinderType in Peldatro.TypeLoader.GetInterfaceImplementsTypes(typeof(IDeviceFinder), assemblyName => finderAssemblyNames.Any(y => assemblyName.EndsWith(y)), log))
                {
                    try
                    {
                        res.Add((IDeviceFinder)Activator.CreateInstance(deviceFinderType));
                    }
                    catch (Exception ex)
                    {
                        // A type that cannot be created is reported and skipped, so the other
                        // finders are still returned.
                        ExceptionManager.Publish(new ObjectCreatingException(deviceFinderType.ToString(), ex));
                    }
                }
            }
            catch (Exception ex)
            {
                // If the scan itself fails, the finders created before the failure are still
                // returned.
                ExceptionManager.Publish(ex);
            }
            finally
            {
                sw.Stop();
                // Runs in finally so the load summary is logged even after a failure.
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat(LogMessages.Log_InterfaceImplementationsLoaded, res.Count, interfaceName, sw.Elapsed.TotalMilliseconds, string.Join("\n", res.Select(x => x.GetType().ToString())));
                }
            }

            return res;
        }
    }
}
