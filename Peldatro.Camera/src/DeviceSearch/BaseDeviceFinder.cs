/*
 * Runs a device search for one camera series under a timeout and lets callers that overlap share
 * it. FindAsync starts the subclass's DoFindAsync only when no search is running. Later callers
 * await the same task and read the same result dictionary. Subclasses report each hit through
 * ProcessDeviceFound, which stamps the series, keeps the first device per MAC key and raises
 * DeviceFound only for new entries. The current task and dictionary are swapped under findLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

namespace Peldatro.Camera.DeviceSearch
{
    public abstract class BaseDeviceFinder : IDeviceFinder
    {
        public const string UnknownModel = "unknown";

        protected readonly IDebugLog log;
        protected readonly CamType deviceSeries;

        /// <summary>
        /// Replaced with a fresh dictionary at the start of each new search. ProcessDeviceFound
        /// adds to whichever instance is current, keyed by MacAddressPresent.
        /// </summary>
        protected ConcurrentDictionary<string, DeviceInfo> currentFoundDevices;
        private Task currentFindTask;
        private readonly object findLock = new object();

        /// <inheritdoc />
        public event EventHandler<DeviceInfoEventArgs> DeviceFound;
        /// <summary>
        /// Calls each subscriber separately, so one throwing handler does not stop the rest. Its
        /// exception is published and swallowed.
        /// </summary>
        private void InvokeDeviceFound(DeviceInfo deviceInfo)
        {
            if (DeviceFound != null)
            {
                foreach (EventHandler<DeviceInfoEventArgs> entry in DeviceFound.GetInvocationList())
                {
                    try
                    {
                        entry(this, new DeviceInfoEventArgs(deviceInfo));
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException(nameof(DeviceFound), this, ex), null, null, 0);
                    }
                }
            }
        }

        /// <inheritdoc />
        public System.Net.IPAddress[] LocalSearchAddresses { get; set; }

        /// <inheritdoc />
        public NetworkInterfaceCache NetworkInterfaceCache { get; set; }

        protected BaseDeviceFinder(CamType deviceSeries)
        {
            this.deviceSeries = deviceSeries;
            log = DebugLogManager.GetLogger(GetType());
        }

        /// <inheritdoc />
        public async Task<IEnumerable<DeviceInfo>> FindAsync(int timeoutMs, CancellationToken cancelToken = default(CancellationToken))
        {
            // Validated even for a caller that joins a running search, although its value is then
            // not used.
            if (timeoutMs <= 0)
            {
                throw new ArgumentInvalidException(nameof(timeoutMs), timeoutMs);
            }

            Task findTask;
            ConcurrentDictionary<string, DeviceInfo> foundDevices;
            lock (findLock)
            {
                // A search starts only when none is in flight. A caller that arrives while one
                // runs shares it and is bound by the first caller's timeout and token, not its
                // own.
                if (currentFindTask == null || currentFindTask.IsCompleted)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(LogMessages.Log_BeginSearch, deviceSeries);
                    }

                    currentFoundDevices = new ConcurrentDictionary<string, DeviceInfo>();

                    // Создадим токен, реагирующий на отмену по таймауту и внешней отмене
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
                    // The linked token fires on whichever comes first: the timeout or the caller's
                    // cancellation.
                    cts.CancelAfter(timeoutMs);

                    currentFindTask = DoFindAsync(cts.Token);
                    // Disposes the token source once the search finishes, whether it completed,
                    // failed or was cancelled.
                    currentFindTask.ContinueWith(_ => cts.Dispose(), TaskScheduler.Default);
                }
                // Copied to locals inside the lock so this call reports the dictionary of the
                // search it awaited, even if a later call replaces the fields.
                findTask = currentFindTask;
                foundDevices = currentFoundDevices;
            }

            try
            {
                await findTask.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation, including the timeout, passes through unwrapped. Other failures
                // are wrapped with the series below.
                throw;
                // Пихать это в ошибки не нужно, т.к. это штатная отмена поиска если он затягивается
            }
            catch (Exception ex)
            {
                throw new AllDevicesSeriesFindException(deviceSeries, ex);
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Log_EndSearch, deviceSeries, foundDevices.Count);
                }
            }

            // Returns a list copy of the values, so later additions to the dictionary do not
            // change it.
            return foundDevices.Values.ToList();
        }

        protected abstract Task DoFindAsync(CancellationToken cancelToken);


        /// <summary>
        /// Reports that arrive after cancellation are dropped. The MAC key removes duplicates: if
        /// the same device answers twice, for example on two adapters, the first DeviceInfo stays
        /// and DeviceFound fires once.
        /// </summary>
        protected virtual void ProcessDeviceFound(DeviceFoundEventArgs args)
        {
            if (args.CancelToken.IsCancellationRequested)
            {
                // searching has been timeouted - simply return
                return;
            }
            
            // Overwrites any series the request set with this finder's series, before logging and
            // storing.
            args.DeviceInfo.Series = deviceSeries;

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(LogMessages.Log_DeviceFound,
                                args.DeviceInfo.Series,
                                args.DeviceInfo.MacAddressPresent,
                                args.DeviceInfo.IPAddress,
                                args.DeviceInfo.Model);
            }
            if (currentFoundDevices.TryAdd(args.DeviceInfo.MacAddressPresent, args.DeviceInfo))
            {
                InvokeDeviceFound(args.DeviceInfo);
            }
        }
    }
}
