using Peldatro.NetworkDeviceInfo;
using log4net;
using System;
using System.Threading;
using VideoSource;

namespace Peldatro.CamSearch
{
    public class DeviceFinderOnMacAddress : IAMDeviceFinder
    {
        public bool IsProcessing { get; protected set; }

        private string macAddressPresent => MACAddress.MacAddressToString(macAddress, ":").ToUpper();

        public DeviceFinderOnMacAddress(byte[] macAddress, ILog log = null)
        {
            if (macAddress == null)
            {
                throw new ArgumentNullException(nameof(macAddress));
            }

            if (macAddress.Length != 6)
            {
                throw new ArgumentException("length != 6", nameof(macAddress));
            }

            InitializeParams();

            this.macAddress = macAddress;
            this.log = log ?? LogManager.GetLogger(GetType());

            if (this.log.IsDebugEnabled)
            {
                this.log.DebugFormat(Messages.Log_CreatedLostDeviceFinder,
                    macAddressPresent);
            }
        }

        private void InitializeParams()
        {
            searchEvent = new ManualResetEventSlim(false);
        }

        private void SubscribeToEvent(CamsBackgroundSearch searcher, bool subscribe)
        {
            if (subscribe)
            {
                searcher.DeviceFound += searcher_DeviceFound;
                searcher.DeviceUpdated += searcher_DeviceFound;
                searcher.DeviceForceUpdated += searcher_DeviceFound;
            }
            else
            {
                searcher.DeviceFound -= searcher_DeviceFound;
                searcher.DeviceUpdated -= searcher_DeviceFound;
                searcher.DeviceForceUpdated -= searcher_DeviceFound;
            }
        }

        private void searcher_DeviceFound(object sender, DeviceInfo deviceInfo)
        {
            if (ToolsClass.CompareMac(deviceInfo.MacAddress, macAddress))
            {
                searchDeviceInfo = deviceInfo;
                searchEvent.Set();
            }
        }

        public DeviceInfo Find(CancellationToken cancelToken = default(CancellationToken), CamsBackgroundSearch searcher = null, 
            int waitTimeOutMs = 180000 / 2)
        {
            if (IsProcessing)
            {
                throw new DeviceFinderIsBusyException(macAddressPresent);
            }

            IsProcessing = true;

            CamsBackgroundSearch ownSearcher = null;
            try
            {
                searchEvent.Reset();
                searchDeviceInfo = null;
#if DEBUG
                System.Diagnostics.Debug.WriteLine(string.Format("DeviceFinderOnMacAddress.Find: {0:mm:ss.ff}", DateTime.Now));
#endif
                if (searcher != null && searcher.Enabled)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(Messages.Log_UseParentSearcher, macAddressPresent);
                    }

                    SubscribeToEvent(searcher, true);
                }
                else
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(Messages.Log_UseOwnSearcher, macAddressPresent);
                    }

                    ownSearcher = new CamsBackgroundSearch();
                    SubscribeToEvent(ownSearcher, true);
                    ownSearcher.StartBackgroundSearch();
                }

                searchEvent.Wait(waitTimeOutMs, cancelToken);
#if DEBUG
                System.Diagnostics.Debug.WriteLine(string.Format("DeviceFinderOnMacAddress.Find: END {0:mm:ss.ff}", DateTime.Now));
#endif
                if (log.IsDebugEnabled)
                {
                    if (searchDeviceInfo != null)
                    {
                        string present = string.Format("{0} ({1}:{2})",
                            searchDeviceInfo.Model,
                            searchDeviceInfo.IPAddress,
                            searchDeviceInfo.WebPort);

                        log.DebugFormat(Messages.Log_DeviceFound, present, searchDeviceInfo.MacAddressPresent);
                    }
                    else
                    {
                        log.DebugFormat(Messages.Log_DeviceNotFound, macAddressPresent);
                    }
                }
                return searchDeviceInfo;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FindDeviceException(macAddressPresent, ex);
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Messages.Log_RefuseSearcher, macAddressPresent);
                }

                if (ownSearcher != null)
                {
                    SubscribeToEvent(ownSearcher, false);
                    try
                    {
                        ownSearcher.Dispose();
                    }
                    catch { }
                }
                else if (searcher != null)
                {
                    SubscribeToEvent(searcher, false);
                }
                IsProcessing = false;
            }
        }

        #region Private Members

        private ILog log;
        private byte[] macAddress;
        private DeviceInfo searchDeviceInfo;
        private ManualResetEventSlim searchEvent;

        #endregion
    }
}
