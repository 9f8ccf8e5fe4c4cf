using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using log4net;
using System;
using System.Net;
using System.Threading;
using VideoSource;

namespace Peldatro.CamSearch
{
    public class DeviceConnectRestorer
    {
        public DeviceConnectRestorer(ILog log = null)
        {
            this.log = log ?? LogManager.GetLogger(GetType());
        }

        /// <summary>
        /// Try to find device on the network by the mac address and then reconnect.
        /// </summary>
        /// <returns>True if successfully find and re-connect device for the specific time. Otherwise returns false.</returns>
        public bool Restore(IAMCamera device, CancellationToken cancelToken = default(CancellationToken), 
            CamsBackgroundSearch searcher = null, DeviceInfo actualInfo = null)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            if (actualInfo == null)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine(string.Format("DeviceConnectRestorer.Restore: {0:mm:ss.ff}", DateTime.Now));
#endif

                var finder = new DeviceFinderOnMacAddress(device.MacAddress, log);
                actualInfo = finder.Find(cancelToken, searcher);

#if DEBUG
                System.Diagnostics.Debug.WriteLine(string.Format("DeviceConnectRestorer.Restore: END {0:mm:ss.ff}", DateTime.Now));
#endif
                if (actualInfo == null)
                {
                    return false;
                }
            }
            
            cancelToken.ThrowIfCancellationRequested();

            try
            {
                #region Try to connect to device with current credentionals
                //tries to connect to the device according the address found with specific credentionals (all previous or admin-admin)
                var currentConString = (ConString)device.conString.Clone();

                var sampleConString = device.GetDefaultConnectOptions().DefaultConString;

                var targetConString = (ConString)currentConString.Clone();
                targetConString.ip = actualInfo.IPAddress;
                targetConString.port = (ushort)actualInfo.DataPort;
                targetConString.HttpPort = (ushort)actualInfo.WebPort;
                targetConString.login = sampleConString.login;
                targetConString.password = sampleConString.password;

                if (!TryConnectDevice(device, targetConString, 3, cancelToken))
                {
                    cancelToken.ThrowIfCancellationRequested();

                    targetConString.login = currentConString.login;
                    targetConString.password = currentConString.password;

                    if (!TryConnectDevice(device, targetConString, 3, cancelToken))
                    {
                        device.conString = currentConString;
                        return false;
                    }
                }

                return true;
                #endregion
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
                throw new RestoreDeviceException(device.MarketingModel, device.conString, MACAddress.MacAddressToString(device.MacAddress, "-"), ex);
            }
        }

        private  bool TryConnectDevice(IAMCamera device, ConString conString, int attempts, CancellationToken cancelToken = default(CancellationToken))
        {
            if (log.IsDebugEnabled)
            {
                var currentConString = GetConStringDescription(device.conString);
                var targetConString = GetConStringDescription(conString);
                var model = device.MarketingModel == device.CamModel
                    ? device.MarketingModel
                    : device.MarketingModel + " [" + device.CamModel + "]";
                var deviceToLog = string.Format("{0} ({1} - {2})", model, currentConString, 
                    MACAddress.MacAddressToString(device.MacAddress, "-"));

                log.DebugFormat(Messages.Log_TryConnectDeviceBegin, deviceToLog, targetConString);
            }


            bool isConnected = false;

            Predicate<Exception> predicate = item =>
                (item is WebException webEx && webEx.Status == WebExceptionStatus.ConnectFailure)
                || (item is CameraUnauthorizedResponseException);

            device.Disconnect();
            cancelToken.ThrowIfCancellationRequested();

            for (var i = 0; i < attempts; i++)
            {
                try
                {
                    device.Connect(conString);
                }
                catch (Exception ex)
                {
                    if (ex.CheckInnerException(predicate))
                    {
                        isConnected = false;
                        break;
                    }
                    cancelToken.ThrowIfCancellationRequested();
                    Thread.Sleep(1000);//wait a little, while device was rebooting
                    continue;
                }

                if (device.status == ConStatus.Connected)
                {
                    isConnected = true;
                    break;
                }

                cancelToken.ThrowIfCancellationRequested();
                Thread.Sleep(1000);//wait a little, while device was rebooting
            }

            if (log.IsDebugEnabled)
            {
                var currentConString = GetConStringDescription(device.conString);
                var targetConString = GetConStringDescription(conString);
                var model = device.MarketingModel == device.CamModel
                    ? device.MarketingModel
                    : device.MarketingModel + " [" + device.CamModel + "]";
                var deviceToLog = string.Format("{0} ({1} - {2})", model, currentConString,
                    MACAddress.MacAddressToString(device.MacAddress, "-"));

                log.DebugFormat(Messages.Log_TryConnectDeviceEnd, deviceToLog, 
                    targetConString, device.status);
            }

            return isConnected;
        }

        private string GetConStringDescription(ConString conString)
        {
            return string.Format("{0} {1},{2}", conString.HttpHost, conString.login,
                string.IsNullOrEmpty(conString.password) ? string.Empty : "******");
        }

        #region Private Members

        private ILog log;

        #endregion
    }
}
