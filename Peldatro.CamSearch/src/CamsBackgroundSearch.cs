using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Peldatro.NSeries;

namespace Peldatro.CamSearch
{   
    /// <summary>
    /// Source for search cams several series in the background. 
    /// </summary>
    ///<remarks>Support of series: I, Infinity (D, SC new, SU new), Brilliance (S, A-series).</remarks>
    public class CamsBackgroundSearch : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Gets ReaderWriterLockSlim using by the current instance, that may be shared with other component.
        /// </summary>
        public ReaderWriterLockSlim Locker { get { return locker; } }

        private List<DeviceInfo> Devices { get; set; }

        /// <summary>
        /// Gets a subnets helper using by class.
        /// </summary>
        public IPAddress[] Subnets
        {
            get
            {
                CheckDisposed();                
                return subnets;
            }
        }

        /// <summary>
        /// Gets a value indicating whether subnet filtering enabled.
        /// </summary>
        public bool IsSubnetFilteringEnabled
        {
            get
            {
                CheckDisposed();                
                return !isSubnetFilteringDisabled;
            }            
        }

        /// <summary>
        /// Gets or sets a search timeout (milliseconds).
        /// It needs for delay between search calling.
        /// Default "30000"
        /// </summary>
        public uint SearchTimeOut { get; private set; }

        /// <summary>
        /// Gets a delay between initial search iterations.
        /// Needs for quick stard even if the very long search timeout.
        /// </summary>
        private uint InitSearchIterationsInterval { get; set; }

        /// <summary>
        /// Gets or sets a device lose timeout (milliseconds).
        /// During this time the device will be stored as 'DeviceFound' even it already is lost. 
        /// Default "((10sec + 30sec) * 3) = 2 min). 
        /// </summary>
        public uint DeviceLoseTimeout { get; set; }

        /// <summary>
        /// Gets a value indicating whether background searching is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                CheckDisposed();
                return !isBackgroundSearchDisabled;
            }
        }

        /// <summary>
        /// The device found event.
        /// </summary>
        public event SearchEventDelegate DeviceFound;
        private void OnDeviceFound(DeviceInfo deviceInfo)
        {
            DeviceFound?.Invoke(this, deviceInfo);
        }

        /// <summary>
        /// The device removed event. E.g., found last time or does not work.
        /// </summary>
        public event SearchEventDelegate DeviceRemoved;
        private void OnDeviceRemoved(DeviceInfo deviceInfo)
        {
            if (!isBackgroundSearchDisabled)
            {
                DeviceRemoved?.Invoke(this, deviceInfo);
            }
        }

        /// <summary>
        /// The device updated event.
        /// </summary>
        public event SearchEventDelegate DeviceUpdated;
        private void OnDeviceUpdated(DeviceInfo deviceInfo)
        {
            if (!isBackgroundSearchDisabled)
            {
                DeviceUpdated?.Invoke(this, deviceInfo);
            }
        }

        /// <summary>
        /// The device forced update event.
        /// </summary>
        public event SearchEventDelegate DeviceForceUpdated;
        private void OnDeviceForceUpdated(DeviceInfo deviceInfo)
        {
            if (!isBackgroundSearchDisabled)
            {
                DeviceForceUpdated?.Invoke(this, deviceInfo);
            }
        }

        /// <summary>
        /// The event is occurs when search thread is stoped.
        /// </summary>
        public event Action SearchStoped;
        private void OnSearchStoped()
        {
            SearchStoped?.Invoke();
        }

        /// <summary>
        /// The event is occurs when search thread is started.
        /// </summary>
        public event Action SearchStarted;
        private void OnSearchStarted()
        {
            SearchStarted?.Invoke();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the CamsBackgroundSearch class.
        /// Configures from Configuration.
        /// </summary>
        ///<remarks>Support of series: I, Infinity (D, SC new, SU new), Brilliance (S, A-series).</remarks>
        public CamsBackgroundSearch(IPAddress[] subnets = null, bool isSubnetFilteringEnabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
        {
            Devices = new List<DeviceInfo>();
            SearchTimeOut = 1 * 30 * 1000;//30 seconds
            InitSearchIterationsInterval = 10 * 1000;//10 seconds
            DeviceLoseTimeout = (SearchTimeOut + InitSearchIterationsInterval) * 3;

            this.subnets = subnets;
            this.isSubnetFilteringDisabled = !isSubnetFilteringEnabled;

            backgroundSearchTimer = new Timer(backgroundSearchTimer_Tick, null, Timeout.Infinite, CHECK_SEARCHERS_TIME);

            var subnetsList = subnets;
            var subnetsFilteringIsDisabled = this.isSubnetFilteringDisabled;

            DeviceSearcher.DeviceFoundDelegate deviceFoundCallback = new DeviceSearcher.DeviceFoundDelegate(AddFoundDevice);
            DeviceSearcher.DeviceSearchCompleteDelegate deviceSearchCompleteCallback = new DeviceSearcher.DeviceSearchCompleteDelegate(CompletedDeviceSearch);

            var finderFactory = new DeviceFinderFactory();
            var finders = finderFactory.CreateAll();

            foreach (var f in finders)
            {
                try
                {
                    searchersContexts.Add(new AnySeriesSearcher(f, deviceFoundCallback, deviceSearchCompleteCallback,
                        subnetsList, subnetsFilteringIsDisabled, deviceAddingPolicy), new SearcherContext(InitSearchIterationsInterval));
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new AddSearcherException(f.GetType(), ex));
                }
            }

            //Data searcher on PELDATRO NVR using. 
            try
            {
                searchersContexts.Add(new NVRSearcher(deviceFoundCallback, deviceSearchCompleteCallback, subnets,
                    subnetsFilteringIsDisabled, deviceAddingPolicy), new SearcherContext(InitSearchIterationsInterval));
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new AddSearcherException(typeof(NVRSearcher), ex));
            }

            //Instantiate data searcher on OpenVPN 
            try
            {
                searchersContexts.Add(new OpenVpnSearcher(deviceFoundCallback, deviceSearchCompleteCallback,
                    subnetsList, subnetsFilteringIsDisabled, deviceAddingPolicy), new SearcherContext(InitSearchIterationsInterval));
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new AddSearcherException(typeof(OpenVpnSearcher), ex));
            }
        }

        private void AddFoundDevice(DeviceSearcher searcher, DeviceInfo deviceInfo)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Messages.Log_DeviceFound2, searcher.GetType().Name, deviceInfo);
            }
            if (isBackgroundSearchDisabled || isDisposed)
            {
                return;
            }

            bool isDeviceAdded = false;
            bool isDeviceUpdated = false;

            using (new WriteLocker(Locker))
            {
                var existsDevice = GetExistingDevice(deviceInfo);

                if (existsDevice == null)
                {
                    Devices.Add(deviceInfo);
                    isDeviceAdded = true;
                }
                else
                {
                    existsDevice.LastDetectionTime = DateTime.Now;

                    //device information is changed
                    if (deviceInfo.Model != "unknown" && deviceInfo != existsDevice)
                    {
                        Devices.Remove(existsDevice);
                        Devices.Add(deviceInfo);
                        isDeviceUpdated = true;
                    }
                }
            }

            if (isDeviceAdded)
            {
                OnDeviceFound(deviceInfo);
                searchersContexts[searcher].FoundDevicesTotal++;
            }
            else
            {
                if (isDeviceUpdated)
                {
                    OnDeviceUpdated(deviceInfo);
                }

                OnDeviceForceUpdated(deviceInfo);
            }
        }

        private DeviceInfo GetExistingDevice(DeviceInfo deviceInfo)
        {
            using (new ReadLocker(Locker))
            {
                return Devices.FirstOrDefault(i =>
                i.MacAddressPresent == deviceInfo.MacAddressPresent &&
                i.NetworkInterfaces[i.MainNetworkInterfaceIndex].Type == deviceInfo.NetworkInterfaces[deviceInfo.MainNetworkInterfaceIndex].Type);
            }
        }

        private void CompletedDeviceSearch(DeviceSearcher searcher)
        {
            lock (searchersContexts)
            {
                if (searchersContexts.ContainsKey(searcher))
                {
                    searchersContexts[searcher].IsSearchStarted = false;
                    searchersContexts[searcher].NextSearchIterationBeginTime = DateTime.Now.AddMilliseconds(searchersContexts[searcher].SearchIterationsInterval);
                }
            }
        }
        
        /// <summary>
        /// Updates a set of network interfaces for searching IP-videodevices.
        /// </summary>        
        public virtual void UpdateSubnets(IPAddress[] newSubnets, bool isSubnetFilteringDisabled = false)
        {
            CheckDisposed();

            subnets = newSubnets;

            this.isSubnetFilteringDisabled = isSubnetFilteringDisabled;
            
            foreach (DeviceSearcher s in searchersContexts.Keys)
            {
                if (s != null)
                {
                    s.UpdateSubnets(newSubnets, isSubnetFilteringDisabled);
                }
            }

            var devicesToRemove = new List<DeviceInfo>();
            using (new UpgradeableReadLocker(Locker))
            {
                for (var i = 0; i < Devices.Count; i++)
                {
                    if (!isSubnetFilteringDisabled &&
                        !NetUtils.IsValidInterfaceIP(Devices[i].IPAddress, newSubnets))
                    {
                        devicesToRemove.Add(Devices[i]);
                        using (new WriteLocker(Locker))
                        {
                            Devices.Remove(Devices[i]);
                        }
                        i--;
                    }
                }
            }
            foreach (var i in devicesToRemove)
            {
                OnDeviceRemoved(i);
            }            
        }
        
        private void backgroundSearchTimer_Tick(object state)
        {
            try
            {
                if (!isBackgroundSearchDisabled)
                {
                    //start searchers
                    foreach (DeviceSearcher searcher in searchersContexts.Keys)
                    {
                        lock (searchersContexts[searcher])
                        {
                            if (searcher != null && !searchersContexts[searcher].IsSearchStarted &&
                                searchersContexts[searcher].NextSearchIterationBeginTime <= DateTime.Now)
                            {
                                searchersContexts[searcher].FoundDevicesTotal = 0;
                                searchersContexts[searcher].IsSearchStarted = true;
                                searchersContexts[searcher].NextSearchIterationBeginTime = DateTime.MaxValue;
                                searcher.Search(SearchTimeOut);
                            }
                        }
                    }
                    //remove lost devices
                    var lossDevices = new List<DeviceInfo>();
                    using (new WriteLocker(Locker))
                    {
                        lossDevices = Devices.Where(DeviceIsLose).ToList();
                        Devices.RemoveAll(DeviceIsLose);
                    }

                    foreach (var device in lossDevices)
                    {
                        OnDeviceRemoved(device);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new BackgroundSearchTimerTickException(ex));
            }
        }

        private bool DeviceIsLose(DeviceInfo i)
        {
            return (DateTime.Now - i.LastDetectionTime).TotalMilliseconds > DeviceLoseTimeout;
        }
       
        /// <summary>
        /// Start background searching.
        /// </summary>               
        public void StartBackgroundSearch()
        {
            CheckDisposed();

            OnSearchStarted();

            backgroundSearchTimer.Change(0, CHECK_SEARCHERS_TIME);

            isBackgroundSearchDisabled = false;
        }

        /// <summary>
        /// Stop background searching.
        /// </summary>                
        public void StopBackgroundSearch()
        {
            CheckDisposed();
#if DEBUG
            System.Diagnostics.Debug.WriteLine(string.Format("StopBackgroundSearch: {0:mm:ss.ff}", DateTime.Now));
#endif
            backgroundSearchTimer.Change(Timeout.Infinite, CHECK_SEARCHERS_TIME);

            using (new WriteLocker(Locker))
            {
                Devices.Clear();
            }

            if (!isBackgroundSearchDisabled)
            {
                isBackgroundSearchDisabled = true;
                OnSearchStoped();
            }
#if DEBUG
            System.Diagnostics.Debug.WriteLine(string.Format("StopBackgroundSearch END: {0:mm:ss.ff}", DateTime.Now));
#endif                       
        }

        /// <summary>
        /// Pause background searching.
        /// </summary>                
        public void PauseBackgroundSearch()
        {
            CheckDisposed();

            backgroundSearchTimer.Change(Timeout.Infinite, CHECK_SEARCHERS_TIME);
            isBackgroundSearchDisabled = true;
        }

        /// <summary>
        /// Resume background searching.
        /// </summary>        
        public void ResumeBackgroundSearch()
        {
            CheckDisposed();

            using (new WriteLocker(Locker))
            {
                Devices.ForEach(item => { item.LastDetectionTime = DateTime.Now; });
            }

            backgroundSearchTimer.Change(0, CHECK_SEARCHERS_TIME);
            isBackgroundSearchDisabled = false;
        }       

        private void CheckDisposed()
        {
            using (new ReadLocker(Locker))
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            using (new ReadLocker(Locker))
            {
                if (isDisposed)
                {
                    return;
                }
            }
            
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    StopBackgroundSearch();
                    backgroundSearchTimer.Dispose();

                    DeviceFound = null;
                    DeviceRemoved = null;
                    DeviceUpdated = null;
                    SearchStoped = null;
                    SearchStarted = null;

                    foreach (DeviceSearcher s in searchersContexts.Keys)
                    {
                        if (s != null)
                        {
                            try
                            {
                                s.Dispose();
                            }
                            catch { }
                        }
                    }
                    searchersContexts.Clear();
                }

                using (new WriteLocker(Locker))
                {
                    isDisposed = true;
                }
            }
        }        

        #endregion

        #region Private Members

        private readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);        

        private Dictionary<IDeviceSearcher, SearcherContext> searchersContexts = new Dictionary<IDeviceSearcher, SearcherContext>();

        private IPAddress[] subnets;
        private bool isSubnetFilteringDisabled;

        private bool isBackgroundSearchDisabled = true;
        private Timer backgroundSearchTimer;

        private const int CHECK_SEARCHERS_TIME = 1000;

        /// <summary>
        /// To track whether the object is disposed.
        /// </summary>
        private bool isDisposed = false;

        #endregion
    }
}
