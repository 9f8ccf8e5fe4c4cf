/*
 * Keeps a cache that maps each active OpenVPN client's tunnel IP to the LAN MAC of the device
 * behind it, and answers lookups in both directions. Every lookup first calls UpdateAddressCache.
 * That pulls the active client list from OpenVpnManager, has UpdateClientsInCache add, queue or
 * drop entries, then starts a UPnP query per queued client to learn its MAC. Each entry's
 * ManualResetEvent is reset while its query runs, and lookups wait on these events. On process
 * exit, Dispose sets flags that make loops and lookups return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldatro.OpenVpnManagement;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading.Tasks;
using Peldatro.UPnP;
using log4net;
using VideoSource;

namespace Peldatro.Camera
{
    public class VpnIpToMacMapper
    {
        /// <summary>
        /// Passed to UPnPInformationGetter.GetCameraInfo as the ping timeout for each device query.
        /// </summary>
        private const int pingTimeoutMs = 5000;

        public static VpnIpToMacMapper Instance
        {
            get
            {
                // Creates the shared mapper lazily under a lock, so concurrent first calls get the
                // same object.
                lock (_instanceLocker)
                {
                    if (_instance != null)
                    {
                        return _instance;
                    }
                    return _instance = new VpnIpToMacMapper();
                }
            }
        }

        #region Private fields

        /// <summary>
        /// Keyed by tunnel IP text and guarded by _addressCacheLocker.
        /// </summary>
        private Dictionary<string, CacheItem> _addressCache = new Dictionary<string, CacheItem>();

        private object _addressCacheLocker = new object();

        /// <summary>
        /// Clients whose MAC still has to be learned over UPnP. The list is replaced with a fresh
        /// one on every client-list refresh and guarded by _clientsPendingMacUpdateLocker.
        /// </summary>
        private List<ClientInfo> _clientsPendingMacUpdate;

        private object _clientsPendingMacUpdateLocker = new object();

        private OpenVpnManager _openVpnManager;

        private object _openVpnManagerLocker = new object();

        /// <summary>
        /// Signaled while no client-list request is running; reset by the one thread that performs
        /// the request.
        /// </summary>
        private ManualResetEvent _getActiveVpnClientsInProgress = new ManualResetEvent(true);

        private object _getActiveVpnClientsFinishedLocker = new object();

        private static VpnIpToMacMapper _instance = null;

        private static object _instanceLocker = new object();

        private static ILog log = LogManager.GetLogger(typeof(VpnIpToMacMapper));

        private bool _isDisposing = false;
        private bool _isDisposed = false;

        /// <summary>
        /// Cleared when creating OpenVpnManager fails with an OpenVPNConfigurationException inside.
        /// Nothing here sets it back, and while it is false both lookups return their empty result
        /// at once.
        /// </summary>
        private bool _isEnabled = true;

        #endregion

        #region Constructors and destructors

        public VpnIpToMacMapper()
        {
            EnsureProcessExitCallbackRegistered();
        }

        #endregion

        #region Private methods

        private void UpdateAddressCache()
        {
            if (_isDisposing || _isDisposed || !_isEnabled)
            {
                return;
            }

            try
            {
                lock (_openVpnManagerLocker)
                {
                    // The manager is created on first use, under its own lock.
                    if (_openVpnManager == null)
                    {
                        try
                        {
                            _openVpnManager = new OpenVpnManager(true);
                        }
                        catch (ObjectCreatingException ex)
                        {
                            Predicate<Exception> match = item => item is OpenVPNConfigurationException;
                            // A configuration error disables the mapper instead of failing on
                            // every lookup. Any other creation error is rethrown and published by
                            // the outer catch, and creation is tried again on the next call.
                            if (ex.CheckInnerException(match))
                            {
                                _isEnabled = false;
                                log.Warn(LogMessages.Log_VpnIpMapper_Disabled);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                // Checked again because the block above may just have disabled the mapper.
                if (_isDisposing || _isDisposed || !_isEnabled)
                {
                    return;
                }

                // Test-and-reset under this lock lets exactly one thread fetch the client list,
                // and the lock is released before the slow network call. A thread that finds the
                // event reset waits for that fetch to finish and uses its result instead of making
                // its own request.
                Monitor.Enter(_getActiveVpnClientsFinishedLocker);
                if (_getActiveVpnClientsInProgress.WaitOne(0, false))
                {
                    _getActiveVpnClientsInProgress.Reset();
                    Monitor.Exit(_getActiveVpnClientsFinishedLocker);

                    try
                    {
                        List<ClientInfo> clients = _openVpnManager.GetActiveClients(false);
                        UpdateClientsInCache(clients);
                        // Runs after the cache update, so the events of queued clients are already
                        // reset when this method returns and a following lookup waits for their
                        // MACs.
                        GetMACsViaUPnPAsync();
                    }
                    finally
                    {
                        // Set again even if fetching or updating throws, so waiting threads are
                        // not left blocked by a failed refresh.
                        _getActiveVpnClientsInProgress.Set();
                    }
                }
                else
                {
                    Monitor.Exit(_getActiveVpnClientsFinishedLocker);
                    _getActiveVpnClientsInProgress.WaitOne();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Thread aborted - do nothing
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new VpnIpToMacCacheUpdateException(ex));
            }
        }

        private void GetMACsViaUPnPAsync()
        {
            lock (_clientsPendingMacUpdateLocker)
            {
                //Если список простаивающих клиентов пуст, то обновление не требуется
                if (_clientsPendingMacUpdate == null || _clientsPendingMacUpdate.Count == 0)
                {
                    return;
                }
            }

            // The pending list is walked under its lock. Each task removes its client under the
            // same lock, so those removals wait until this loop has finished starting tasks.
            lock (_clientsPendingMacUpdateLocker)
            {
                foreach (ClientInfo client in _clientsPendingMacUpdate)
                {
                    if (_isDisposing || _isDisposed)
                    {
                        return;
                    }
                    string vpnIp = client.address.ToString();

                    if (_addressCache.ContainsKey(vpnIp))
                    {
                        // Resetting the entry's event before the task starts makes lookups for
                        // this entry wait until the task's finally block sets it again.
                        _addressCache[vpnIp].MacUpdateInProgress.Reset();

                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // An entry whose MAC stays null, whether the query threw or found
                                // nothing, is queued again on the next client-list refresh.
                                UPnPDeviceInfo devInfo = UPnPInformationGetter.GetCameraInfo(
                                    vpnIp, pingTimeoutMs, 60000, 15000);

                                if (devInfo != null)
                                {
                                    UpdateMACInCache(vpnIp, devInfo.MacAddress);
                                }

                                lock (_clientsPendingMacUpdateLocker)
                                {
                                    _clientsPendingMacUpdate.Remove(client);
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                //tha thread is aborted - do nothing
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new VpnIpToMacMappingException(vpnIp, ex));
                            }
                            finally
                            {
                                // The event is set in finally under the cache lock, and only if
                                // the entry still exists, because UpdateClientsInCache may have
                                // removed and disposed it meanwhile.
                                lock (_addressCacheLocker)
                                {
                                    if (_addressCache.ContainsKey(vpnIp))
                                    {
                                        _addressCache[vpnIp].MacUpdateInProgress.Set();
                                    }
                                }
                            }
                        });
                    }
                }
            }
        }

        private void UpdateClientsInCache(List<ClientInfo> clients)
        {
            if (clients == null)
            {
                return;
            }

            // Clients still pending from the previous refresh are dropped from the list here. Any
            // whose MAC is still null gets queued again below.
            if (_clientsPendingMacUpdate != null && _clientsPendingMacUpdate.Count > 0)
            {
                log.DebugFormat(LogMessages.Log_VpnIpMapper_ActiveClientsListTruncated,
                    _clientsPendingMacUpdate.Count);
            }

            lock (_clientsPendingMacUpdateLocker)
            {
                _clientsPendingMacUpdate = new List<ClientInfo>();
            }

            log.DebugFormat(LogMessages.Log_VpnIpMapper_ActiveClientsListReceived, clients.Count);

            lock (_addressCacheLocker)
            {
                //<Добавление в словарь вновь поступивших значений>
                foreach (ClientInfo client in clients)
                {
                    if (_isDisposing || _isDisposed)
                    {
                        return;
                    }
                    string vpnIp;
                    string realIp;
                    ushort realPort;

                    try
                    {
                        // A client whose address fields cannot be read is skipped, neither added
                        // nor updated.
                        vpnIp = client.address.ToString();
                        realIp = client.realAddress.ToString();
                        realPort = (ushort)client.realPort;
                    }
                    catch
                    {
                        continue;
                    }
                    if (_addressCache.ContainsKey(vpnIp))
                    {
                        // An entry is queued again when the device's real endpoint changed or its
                        // MAC is still unknown. Its MAC is cleared, so lookups by MAC stop
                        // matching the old value.
                        if (_addressCache[vpnIp].RemoteEndPointIp != realIp
                            || _addressCache[vpnIp].RemotePort != realPort
                            || _addressCache[vpnIp].MAC == null)
                        {
                            _addressCache[vpnIp].RemoteEndPointIp = realIp;
                            _addressCache[vpnIp].RemotePort = realPort;
                            _addressCache[vpnIp].MAC = null;

                            // Добавляем в список клиентов, для которых нужно обновить MAC адреса 
                            lock (_clientsPendingMacUpdateLocker)
                            {
                                _clientsPendingMacUpdate.Add(client);
                            }
                            log.InfoFormat(LogMessages.Log_VpnIpMapper_ClientEditStartedInCache,
                                vpnIp, realIp, realPort);
                        }
                    }
                    else
                    {
                        // A new entry starts with a null MAC and a signaled event until
                        // GetMACsViaUPnPAsync resets it.
                        _addressCache.Add(vpnIp,
                            new CacheItem()
                            {
                                RemoteEndPointIp = realIp,
                                RemotePort = realPort
                            }
                        );

                        lock (_clientsPendingMacUpdateLocker)
                        {
                            _clientsPendingMacUpdate.Add(client);
                        }

                        log.InfoFormat(LogMessages.Log_VpnIpMapper_ClientAddedToCache, vpnIp, realIp, realPort);
                    }
                }
                //</Добавление в словарь вновь поступивших значений>

                //<Удаление из словаря отсутствующих на сервере адресов>
                List<string> deleteList = new List<string>();
                // Entries whose tunnel IP is absent from the server list are disposed and removed.
                // The keys are collected first and removed after the loop, because a Dictionary
                // cannot change while its keys are being enumerated.
                foreach (string vpnIp in _addressCache.Keys)
                {
                    if (_isDisposing || _isDisposed)
                    {
                        return;
                    }
                    if (clients.Where(client => client.address.ToString() == vpnIp).Count() == 0)
                    {
                        CacheItem cacheItem = _addressCache[vpnIp];
                        deleteList.Add(vpnIp);

                        log.InfoFormat(LogMessages.Log_VpnIpMapper_ClientExcludedFromCache,
                            vpnIp, cacheItem.RemoteEndPointIp,
                            cacheItem.RemotePort, MACAddress.MacAddressToString(cacheItem.MAC, "-"));
                        cacheItem.Dispose();
                    }
                }
                if (deleteList.Count > 0)
                {
                    foreach (string vpnIp in deleteList)
                    {
                        _addressCache.Remove(vpnIp);
                    }
                }
                //</Удаление из словаря отсутствующих на сервере адресов>
            }
        }

        private void UpdateMACInCache(string vpnIp, byte[] mac)
        {
            if (_isDisposing || _isDisposed)
            {
                return;
            }

            lock (_addressCacheLocker)
            {
                // The MAC is stored only when it differs. An equal MAC leaves the entry untouched,
                // and the task's finally block still sets the event.
                if (_addressCache.ContainsKey(vpnIp) && (!ToolsClass.CompareMac(_addressCache[vpnIp].MAC, mac)))
                {
                    _addressCache[vpnIp].MAC = mac;
                    // Setting the event here releases waiting lookups as soon as the MAC is
                    // stored, before the task reaches its finally block.
                    _addressCache[vpnIp].MacUpdateInProgress.Set();
                    log.InfoFormat(LogMessages.Log_VpnIpMapper_ClientEditFinishedInCache, vpnIp,
                        _addressCache[vpnIp].RemoteEndPointIp, _addressCache[vpnIp].RemotePort,
                        MACAddress.MacAddressToString(_addressCache[vpnIp].MAC, "-"));
                    return;
                }
            }
        }

        #endregion

        #region Interface for external apps

        /// <summary>
        /// Returns the tunnel IP whose cached MAC equals queryMac. Returns an empty string when
        /// none matches, the mapper is disabled or it is being disposed.
        /// </summary>
        public string GetDeviceVpnIpByMac(byte[] queryMac)
        {
            if (queryMac == null || !_isEnabled)
            {
                return string.Empty;
            }

            UpdateAddressCache();
            
            List<ManualResetEvent> blockedResources = null;
            do
            {
                blockedResources = new List<ManualResetEvent>();
                lock (_addressCacheLocker)
                {
                    foreach (KeyValuePair<string, CacheItem> addressInfo in _addressCache)
                    {
                        if (_isDisposing || _isDisposed)
                        {
                            return string.Empty;
                        }
                        // An entry with a UPnP query in progress cannot be matched yet, so its
                        // event is collected. A finished entry is compared at once, and a match
                        // returns immediately even while other entries are still pending.
                        if (!(addressInfo.Value.MacUpdateInProgress.WaitOne(0)))
                        {
                            // !!! Добавляем заблокированный ресурс -- событие (объект Set/Reset)
                            blockedResources.Add(addressInfo.Value.MacUpdateInProgress);
                        }
                        else if (ToolsClass.CompareMac(addressInfo.Value.MAC, queryMac))
                        {
                            return addressInfo.Key;
                        }
                    }
                    // !!! Выйти из цикла { lock } и подождать / Перейти на WaitHandle.WaitAny
                }
                if (blockedResources.Count > 0)
                {
                    // WaitHandle.WaitAny accepts at most 64 handles, so only the first 64 are
                    // waited on. After any one is set the whole cache is scanned again, and the
                    // loop ends when a scan finds no busy entry.
                    WaitHandle[] allBlockedResources = blockedResources.Take(64).ToArray();
                    WaitHandle.WaitAny(allBlockedResources);
                }
            } while (blockedResources.Count > 0);

            log.DebugFormat(LogMessages.Log_VpnIpMapper_ClientNotFoundByMac, MACAddress.MacAddressToString(queryMac, "-"));
            return string.Empty;
        }

        public byte[] GetDeviceMacByVpnIp(string queryVpnIp)
        {
            if (string.IsNullOrEmpty(queryVpnIp) || !_isEnabled)
            {
                return null;
            }

            UpdateAddressCache();

            // Monitor.Enter is used so the lock can be released on either branch before the
            // possibly long wait for the MAC. Holding it would block every cache update meanwhile.
            Monitor.Enter(_addressCacheLocker);
            if (_addressCache.ContainsKey(queryVpnIp))
            {
                ManualResetEvent macBlocWaiter = _addressCache[queryVpnIp].MacUpdateInProgress;
                Monitor.Exit(_addressCacheLocker);

                if (_isDisposing || _isDisposed)
                {
                    return null;
                }

                // Ждём, пока обновится MAC
                try
                {
                    // Dispose may dispose this event during the wait. The resulting
                    // ObjectDisposedException is swallowed, and the disposal check that follows
                    // ends the lookup.
                    macBlocWaiter.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                }

                if (_isDisposing || _isDisposed)
                {
                    return null;
                }

                // Пробуем снова получить MAC
                lock (_addressCacheLocker)
                {
                    if (_addressCache.ContainsKey(queryVpnIp))
                    {
                        // Returns null when the entry exists but its MAC could not be learned.
                        return _addressCache[queryVpnIp].MAC;
                    }
                }
            }
            else
            {
                Monitor.Exit(_addressCacheLocker);
            }

            log.DebugFormat(LogMessages.Log_VpnIpMapper_ClientNotFoundByIp, queryVpnIp);
            return null;
        }

        #endregion

        #region Process Exit

        volatile EventHandler s_ProcessExitEventHandler;

        private void EnsureProcessExitCallbackRegistered()
        {
            // CompareExchange makes the registration happen once per mapper, even if this method
            // runs concurrently.
            if ((s_ProcessExitEventHandler == null)
                && (Interlocked.CompareExchange(ref s_ProcessExitEventHandler, new EventHandler(ProcessExitCallback), null) == null))
            {
                AppDomain.CurrentDomain.ProcessExit += s_ProcessExitEventHandler;
            }
        }

        private void ProcessExitCallback(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion

        /// <summary>
        /// Runs on process exit. The flags make loops and lookups return empty results, and the
        /// entry events are disposed under the cache lock so no lookup reads the cache meanwhile.
        /// </summary>
        private void Dispose()
        {
            if (_isDisposing || _isDisposed)
            {
                return;
            }

            _isDisposing = true;

            lock (_addressCacheLocker)
            {
                foreach (KeyValuePair<string, CacheItem> item in _addressCache)
                {
                    item.Value.MacUpdateInProgress.Dispose();
                }
                _addressCache.Clear();
            }

            _getActiveVpnClientsInProgress.Dispose();

            s_ProcessExitEventHandler = null;

            _isDisposed = true;
            _isDisposing = false;
        }

        #region Nested types

        private class CacheItem : IDisposable
        {
            internal byte[] MAC
            {
                get;
                set;
            }

            internal string RemoteEndPointIp
            {
                get;
                set;
            }

            internal ushort RemotePort
            {
                get;
                set;
            }

            internal System.Threading.ManualResetEvent MacUpdateInProgress
            {
                get;
                private set;
            }

            public CacheItem()
            {
                // Created signaled, meaning no MAC update is running for the entry.
                MacUpdateInProgress = new ManualResetEvent(true);
            }

            public override string ToString()
            {
                return string.Format("({0}:{1}) {2}", RemoteEndPointIp, RemotePort, MACAddress.MacAddressToString(MAC, "-"));
            }

            /// <summary>
            /// The event is nulled after disposal, so a second Dispose does nothing.
            /// </summary>
            public void Dispose()
            {
                if (MacUpdateInProgress != null)
                {
                    MacUpdateInProgress.Dispose();
                    MacUpdateInProgress = null;
                }
            }
        }

        #endregion
    }
}
