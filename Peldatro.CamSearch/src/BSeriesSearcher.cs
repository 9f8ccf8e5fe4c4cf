/*
 * Discovers B series devices and fills in each one's model, probing the device when discovery did
 * not supply one. DeviceFinder events arrive in DeviceFinder_DeviceAdded, which reports a device
 * at once if its model is known, either from discovery or from a MAC-keyed cache when the machine
 * type matches. Otherwise it queues the device and releases a semaphore once per item. A
 * background thread started by the constructor waits on that semaphore, probes each queued device,
 * caches successful results and reports the device whatever the outcome.
 */
using System;
using System.Threading;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Runtime.ExceptionServices;
using System.Reflection;
using log4net;
using System.Collections.Generic;
using Peldatro.ApplicationEnviroment;
using System.Net;

namespace Peldatro.CamSearch
{
    // ----------------------------------------------------------------------------

    public class BSeriesSearcher : DeviceSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DeviceFinder finder;
        /// <summary>
        /// Models keyed by MacAddressPresent, guarded by locking the dictionary itself. Only the
        /// worker thread writes here, and only for models other than UnknownModel.
        /// </summary>
        private Dictionary<string, IdentDevice> deviceModels = new Dictionary<string, IdentDevice>();
        private Queue<BSeriesDeviceInfo> unmodelsDevices = new Queue<BSeriesDeviceInfo>();
        /// <summary>
        /// Counts queued devices, starting at zero. At most 1000 releases can be pending, and a
        /// Release past that throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim unmodelsDevicesSemaphore = new SemaphoreSlim(0, 1000);

        // ----------------------------------------------------------------------------

        public BSeriesSearcher(DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback,
            IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null) :
            base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
            finder = new DeviceFinder();
            finder.DeviceAdded += DeviceFinder_DeviceAdded;

            Thread unmodelsDevicesThread = new Thread(ProcessUnmodelsDevices);
            unmodelsDevicesThread.Name = "поток обработки очереди на определение моделей камер серии B";
            // A background thread does not keep the process alive. Its loop ends when
            // disposeTokenSource is cancelled or when Dispose removes the semaphore.
            unmodelsDevicesThread.IsBackground = true;
            unmodelsDevicesThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            unmodelsDevicesThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            unmodelsDevicesThread.Start();
        }

        // ----------------------------------------------------------------------------

        [HandleProcessCorruptedStateExceptions]
        public override void Search(uint searchTimeOut)
        {
            if (log.IsDebugEnabled) { log.DebugFormat(Messages.Log_BeginSearch, "BSeriesSearcher"); }
            finder.HostAddress = isSubnetFilteringDisabled ? null : subnets;
            finder.AsyncFind(searchTimeOut, CompletedDeviceSearch);
        }

        // ----------------------------------------------------------------------------

        private void DeviceFinder_DeviceAdded(BSeriesDeviceInfo deviceInfo)
        {
            if (string.IsNullOrEmpty(deviceInfo.IPAddress)) return;

            if (deviceFoundCallback != null)
            {
                lock (deviceModels)
                {
                    // A cached model is reused only when the stored machine type matches. For
                    // example, a MAC cached with type T but now reported with another type is
                    // queued and probed again, and the new result overwrites the entry.
                    if (deviceModels.ContainsKey(deviceInfo.MacAddressPresent) && (deviceModels[deviceInfo.MacAddressPresent].DeviceType == deviceInfo.DeviceType))
                    {
                        deviceInfo.Model = deviceModels[deviceInfo.MacAddressPresent].Model;
                    }
                }
                if (!string.IsNullOrEmpty(deviceInfo.Model))
                {
                    OnDeviceFound(deviceInfo);
                    return;
                }
                lock (unmodelsDevices)
                {
                    unmodelsDevices.Enqueue(deviceInfo);
                }
                // The release follows the enqueue, so each wake-up of the worker has an item to
                // dequeue.
                unmodelsDevicesSemaphore.Release();
            }
        }

        // ----------------------------------------------------------------------------

        private void ProcessUnmodelsDevices()
        {
            BSeriesDeviceInfo device = null;
            while (((disposeTokenSource != null) && (!disposeTokenSource.IsCancellationRequested)))
            {
                try
                {
                    // Reset on each pass so a failure before the next dequeue is published with
                    // "---" rather than the previous device's MAC.
                    device = null;
                    SemaphoreSlim semaphore;
                    // The semaphore is read under syncObject, the same lock Dispose takes to null
                    // it, and the loop exits if it is already gone.
                    lock (syncObject)
                    {
                        if ((unmodelsDevicesSemaphore == null) || (disposeTokenSource == null)) break;
                        semaphore = unmodelsDevicesSemaphore;
                    }
                    try
                    {
                        // Waits with no timeout. Cancelling the token raises
                        // OperationCanceledException, which the outer catch turns into loop exit.
                        // A Wait on a disposed semaphore raises ObjectDisposedException, which
                        // ends the loop here.
                        semaphore.Wait(-1, disposeTokenSource.Token);
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    lock (unmodelsDevices)
                    {
                        if (unmodelsDevices.Count > 0)
                        {
                            device = unmodelsDevices.Dequeue();
                        }
                    }

                    if (device != null)
                    {
                        try
                        {
                            // The connection string comes from the discovery data, with the
                            // device's reported data and web ports, channel 0 and fixed login
                            // values.
                            ConString conStr = ConStringFactory.FromDeviceInfo(device);
                            conStr.port = (ushort)device.DataPort;
                            conStr.channel = 0;
                            conStr.HttpPort = (ushort)device.WebPort;
                            conStr.login = "admin";
                            conStr.password = "admin";
                            try
                            {
                                // Any probe failure, including a missing DeviceType, is swallowed
                                // and falls through to the UnknownModel default below.
                                device.Model = B900Cam.CalculateCamModel(device.DeviceType.Value, conStr, (uint)device.ChannelTotal);  //Получаем модель.
                            }
                            catch
                            {
                            }

                            if (string.IsNullOrEmpty(device.Model))
                            {
                                device.Model = UnknownModel;
                            }

                            if (device.Model != UnknownModel)
                            {
                                lock (deviceModels)
                                {
                                    // Adds the first result for a MAC and overwrites later ones,
                                    // so the cache holds the latest model and type per address.
                                    if (!deviceModels.ContainsKey(device.MacAddressPresent))
                                    {
                                        deviceModels.Add(device.MacAddressPresent, new IdentDevice(device.Model, device.DeviceType.Value));
                                    }
                                    else
                                    {
                                        deviceModels[device.MacAddressPresent] = new IdentDevice(device.Model, device.DeviceType.Value);
                                    }
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // Other failures, such as building the connection string, mark the
                            // model "error" and are rethrown so the outer catch publishes them.
                            device.Model = "error";
                            throw;
                        }
                        finally
                        {
                            // Runs on every exit from the probe, so each dequeued device is
                            // reported once, whether probing succeeded or failed.
                            OnDeviceFound(device);
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Publishes the failure with the device's MAC, or "---" when nothing was
                    // dequeued, and the loop keeps running.
                    ExceptionManager.Publish(new DeviceModelFindingException(device != null ? device.MacAddressPresent : "---", ex));
                }
            }
        }

        // ----------------------------------------------------------------------------------

        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled) { log.Debug(string.Format(Messages.Log_EndSearch, "BSeriesSearcher")); }
            base.CompletedDeviceSearch();
        }

        // ----------------------------------------------------------------------------

        public override void Dispose()  // #AE27.464 (Операции Dispose должны быть полностью синхронизированы - race condition)
        {
            // Base cleanup runs first. The semaphore is then disposed and nulled under syncObject,
            // so a repeated Dispose skips it and the worker's null check exits.
            base.Dispose();
            lock (syncObject)
            {
                if (unmodelsDevicesSemaphore != null)
                {
                    unmodelsDevicesSemaphore.Dispose();
                    unmodelsDevicesSemaphore = null;
                }
            }
        }

        // ----------------------------------------------------------------------------

        private struct IdentDevice
        {
            public string Model;
            public DVS_MACHINE_TYPE DeviceType;

            public IdentDevice(string model, DVS_MACHINE_TYPE deviceType)
            {
                Model = model;
                DeviceType = deviceType;
            }
        }
    }
}
