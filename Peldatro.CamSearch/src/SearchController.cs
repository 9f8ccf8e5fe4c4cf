#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.NVR;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Camera;
using Peldatro.CamManager;

#endregion

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Provides the mechanism for cameras search
    /// </summary>
    public class SearchController : ISearchController
    {
    #region Fields

        /// <summary>
        /// Value of authorization params by default. 
        /// </summary>
        public LoginPasswordPair AuthParamsDefault { get; protected set; }

        /// <summary>
        /// Nvr devices to check their statuses.
        /// </summary>
        private List<IAMNVR> nvrDevices;
        /// <summary>
        /// Searcher object, that look for all devices on the network.
        /// </summary>
        private ISearcher searcher;
        /// <summary>
        /// Flag indicate if the searcher is created inside the object or passed as constructor argument. 
        /// If is TRUE, this object automaticaly disposes provided searcher on its Dispose method call.
        /// </summary>
        private bool isInternalSearcher;

        /// <summary>
        /// Dispose operation to prevent multiple Dispose calls.
        /// </summary> 
        private bool disposed;

        /// <summary>
        /// Synchronizes access to the found devices collection.
        /// </summary>
        private readonly object foundDevicesLock = new object();

    #endregion

    #region Properties

        /// <summary>
        /// Shows whether searcher is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return searcher.Enabled;
            }
        }

        /// <summary>
        /// Timeout searching.
        /// </summary>
        public uint SearchTimeout { get; set; }
        /// <summary>
        /// Device adding policy.
        /// </summary>
        public IDeviceAddingPolicy DeviceAddingPolicy { get; set; }
        /// <summary>
        /// Found devices during the last search.
        /// </summary>
        public List<DeviceInfo> FoundDevices { get; protected set; }
        /// <summary>
        /// Selected devices during the last selection.
        /// </summary>
        public List<DeviceInfo> SelectedDevices { get; protected set; }
        /// <summary>
        /// Used devices.
        /// </summary>
        public List<DeviceInfo> UsedDevices { get; protected set; }

    #endregion

    #region Methods

        #region Private methods

        /// <summary>
        /// Find the device in collection.
        /// </summary>
        /// <param name="devices">Collection to search in.</param>
        /// <param name="device">Device to search.</param>
        /// <returns>Device if found, otherwise - NULL.</returns>
        private DeviceInfo FindDevice(List<DeviceInfo> devices, DeviceInfo device)
        {
            // Returns the first entry that DeviceCompare matches, taking the channel into account.
            if ((devices == null) || (devices.Count == 0))
                return null;

            return devices.Find
            (
                delegate(DeviceInfo itemDevice)
                {
                    return DeviceCompare(itemDevice, device, true);
                }
            );
        }

        /// <summary>
        /// Matches ignore the channel, so all channels of a multichannel device are returned.
        /// Returns an empty list, never null.
        /// </summary>
        private List<DeviceInfo> FindAllDevices(List<DeviceInfo> devices, DeviceInfo device)
        {
            if ((devices == null) || (devices.Count == 0))
                return new List<DeviceInfo>();

            return devices.FindAll
            (
                delegate (DeviceInfo itemDevice)
                {
                    return DeviceCompare(itemDevice, device, false);
                }
            );
        }

        /// <summary>
        /// Find the device in <see cref="FoundDevices"/> collection.
        /// </summary>
        /// <param name="device">Device to search.</param>
        /// <returns>Device if found, otherwise - NULL.</returns>
        private DeviceInfo FindDeviceInFoundDevices(DeviceInfo device)
        {
            return FindDevice(FoundDevices, device);
        }

        /// <summary>
        /// Tries to add the device to the found cameras collection. 
        /// </summary>
        /// <param name="deviceInfo">Device to consider.</param>
        /// <returns>True if device was added, otherwise - False.</returns>
        private bool ConsiderAddingToFoundDevices(DeviceInfo deviceInfo)
        {
            // Duplicates are detected with DeviceCompare, not by reference. Saved logins are
            // filled in before the device is stored.
            lock (foundDevicesLock)
            {
                if (FindDeviceInFoundDevices(deviceInfo) != null)
                    return false;

                FillAuthParamsToDevice(deviceInfo);

                FoundDevices.Add(deviceInfo);
            }

            return true;
        }

        /// <summary>
        /// Fills authentication parameters (if they are not specified) in found device based on used devices info.
        /// </summary>
        /// <param name="device">Device to update.</param>
        private void FillAuthParamsToDevice(DeviceInfo device)
        {
            // Only devices that lack a login or a password are filled in. Both values are copied
            // together from one used device.
            if (String.IsNullOrEmpty(device.Login) || String.IsNullOrEmpty(device.Password))
            {
                // The exact channel match is tried first. If none is found, the first used device
                // on any channel that has both a login and a password is taken.
                DeviceInfo usedDevice = FindDeviceInUsedDevices(device);
                if (usedDevice == null)
                    usedDevice = FindAllDevicesInUsedDevices(device).Find(itemDevice => (!String.IsNullOrEmpty(itemDevice.Login) && !String.IsNullOrEmpty(itemDevice.Password)));

                if (usedDevice != null)
                {
                    device.Login = usedDevice.Login;
                    device.Password = usedDevice.Password;
                }
            }
        }

        /// <summary>
        /// Make a copy of source device and assign given channel number.
        /// </summary>
        /// <param name="source">Source device info.</param>
        /// <param name="channel">Channel number.</param>
        /// <returns>New device info instance.</returns>
        private DeviceInfo GetCopyForChannel(DeviceInfo source, UInt32 channel)
        {
            // Each channel gets its own clone, so setting Channel does not change the source or
            // the other channels.
            DeviceInfo copy = (DeviceInfo)source.Clone();

            copy.Channel = channel;

            return copy;
        }

        /// <summary>
        /// Creates the copy of IAMCamera class by its DeviceInfo.
        /// </summary>
        /// <param name="device">Device to gather DeviceInfo from</param>
        /// <returns>DeviceInfo of provided IAMCamera object</returns>
        private DeviceInfo CreateDeviceInfo(IAMCamera device)
        {
            // device info
            ConString devConString = device.conString;

            try
            {
                // MacAddress.Clone throws when the camera has no MAC address. That is caught
                // below, and the camera is skipped.
                return new DeviceInfo
                {
                    Name = device.DeviceName,
                    Model = device.MarketingModel,
                    MacAddress = (byte[])device.MacAddress.Clone(),
                    IPAddress = devConString.ip,
                    DataPort = (int)devConString.port,
                    WebPort = (int)devConString.HttpPort,
                    Login = devConString.login,
                    Password = devConString.password,
                    Channel = devConString.channel,
                    ChannelTotal = (int)device.ChannelNum,
                    Series = device.type
                };
            }
            catch (Exception e)
            {
                // The failure is published instead of thrown, and null tells FillUsedDevices to
                // skip the device.
                ExceptionManager.Publish(
                    new CreateDeviceInfoException(devConString != null ? devConString.HttpHost : "", e));
                return null;
            }
        }

    #region Nvr methods

        /// <summary>
        /// Gets NVR device by its DeviceInfo.
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo to gather NVR from</param>
        /// <returns>Gathered NVR</returns>
        private IAMNVR GetNVRDevice(DeviceInfo deviceInfo)
        {
            return NVRProvider.CreateNvr(deviceInfo);
        }

        /// <summary>
        /// Finds already created NVR device by its DeviceInfo.
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo to compare with created NVRs</param>
        /// <returns></returns>
        private IAMNVR FindNVRDevice(DeviceInfo deviceInfo)
        {
            // An NVR is reused only when its MAC address, IP address, data port and HTTP port all
            // match. A missing MAC address on either side never matches, so a new NVR is created.
            return nvrDevices.Find(
                itemDevice =>
                {
                    ConString devConString = itemDevice.conString;
                    return
                    (
                          itemDevice.MacAddress != null &&
                          deviceInfo.MacAddress != null &&
                          ToolsClass.CompareMac(itemDevice.MacAddress, deviceInfo.MacAddress) &&
                          devConString.ip == deviceInfo.IPAddress &&
                          devConString.port == deviceInfo.DataPort &&
                          devConString.HttpPort == deviceInfo.WebPort
                    );
                }
            );
        }

    #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Compare two DeviceInfo objects.
        /// </summary>
        /// <param name="left">First device.</param>
        /// <param name="right">Second device.</param>
        /// <returns>True if devices are simmilar, otherwise - false.</returns>
        public bool DeviceCompare(DeviceInfo left, DeviceInfo right)
        {
            return DeviceCompare(left, right, true);
        }

        /// <summary>
        /// Compare two DeviceInfo objects.
        /// </summary>
        /// <param name="left">First device.</param>
        /// <param name="right">Second device.</param>
        /// <param name="compareWithChannel">Flag, indicating whether channel number will be taking into account.</param>
        /// <returns>True if devices are simmilar, otherwise - false.</returns>
        private bool DeviceCompare(DeviceInfo left, DeviceInfo right, bool compareWithChannel)
        {
            // Two null arguments match through ReferenceEquals. A single null never matches.
            if (ReferenceEquals(left, right))
                return true;

            if ((left == null) || (right == null))
                return false;

            // Devices are matched only on MacAddressPresent and, optionally, on the channel. No
            // addresses or MAC bytes are compared here.
            return (left.MacAddressPresent == right.MacAddressPresent) && ((left.Channel == right.Channel) || (!compareWithChannel));
        }

        /// <summary>
        /// Compare two DeviceInfo objects.
        /// </summary>
        /// <param name="left">First device.</param>
        /// <param name="right">Second device.</param>
        /// <returns>True if devices are simmilar, otherwise - false.</returns>
        public bool SameDevice(DeviceInfo left, DeviceInfo right)
        {
            return left.IsSameDevice(right);
        }

        /// <summary>
        /// Check whether a device is in the used device list.
        /// </summary>
        /// <param name="device">Device to check.</param>
        /// <returns>Device if it is in the list, otherwise - NULL.</returns>
        public DeviceInfo FindDeviceInUsedDevices(DeviceInfo device)
        {
            return FindDevice(UsedDevices, device);
        }

        /// <summary>
        /// Find all similar devices in the used device list
        /// </summary>
        /// <param name="device">Device to check</param>
        /// <returns>Found devices, otherwise - empty list.</returns>
        private List<DeviceInfo> FindAllDevicesInUsedDevices(DeviceInfo device)
        {
            return FindAllDevices(UsedDevices, device);
        }

        /// <summary>
        /// Verify whether device supports multi channel functionality.
        /// </summary>
        /// <param name="device">Device to verify.</param>
        /// <returns>True if device is multichannel, otherwise - false.</returns>
        public bool IsMultiChannel(DeviceInfo device)
        {
            // An NVR counts as multichannel even when ChannelTotal is 0 or 1.
            return (device.ChannelTotal > 1) || (device.Series == CamType.NVR);
        }

        /// <summary>
        /// Gets device channels info from the source DeviceInfo object.
        /// </summary>
        /// <param name="source">Source DeviceInfo object</param>
        /// <param name="throwException">If exception will be thrown or ExceptionManager sends it in another way</param>
        /// <returns>Device's sub-channels info</returns>
        public List<DeviceInfo> GetConnectedChannels(DeviceInfo source, bool throwException = true)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            List<DeviceInfo> result = new List<DeviceInfo>();

            // NVR processing
            if (source.Series == CamType.NVR)
            {
                // When throwException is false, a failure returns an empty list, and nothing is
                // added to FoundDevices.
                try
                {
                    // Created NVRs are cached in nvrDevices, so later calls reuse them and Dispose
                    // releases them.
                    IAMNVR nvr = FindNVRDevice(source);
                    if (nvr == null)
                    {
                        nvr = GetNVRDevice(source);
                        nvrDevices.Add(nvr);
                    }

                    // The login and password are set on a copy of the connection string. The NVR's
                    // own connection string is replaced only after the parameters pass validation.
                    ConString loginPassConString = (ConString)nvr.conString.Clone();
                    loginPassConString.login = source.Login;
                    loginPassConString.password = source.Password;

                    // Usually all information is gathered on constructor, but for NVRs it is not, because
                    // we must gather ConnectedChannels only after receiveing device auth parameters
                    if (string.IsNullOrEmpty(loginPassConString.login) || string.IsNullOrEmpty(loginPassConString.password))
                        throw new InvalidAuthorizationParametersException(loginPassConString);
                    else if (nvr.AuthorizationParamValidate(loginPassConString, true))
                    {
                        // after successful validation we can be sure, these params are valid
                        nvr.ResetDeviceConString(loginPassConString);
                        // Filling ConnectedChannels list
                        foreach (ChannelInfo info in nvr.ConnectedChannels)
                        {
                            // Returning copy of source DeviceInfo
                            DeviceInfo channelCopy = GetCopyForChannel(source, (UInt32)info.SequenceNumber);
                            // Channel numbers come from the NVR's SequenceNumber, not from the
                            // list position.
                            result.Add(channelCopy);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (throwException)
                        throw new GetDeviceChannelsException(source.IPAddress, source.WebPort, ex);
                }
            }
            // device with one channel
            else if (source.ChannelTotal <= 1)
                result.Add(source);
            // device with multichannel support
            else
            {
                // Channels of a multichannel camera are numbered from 0 to ChannelTotal - 1. For
                // example, a ChannelTotal of 4 gives channels 0, 1, 2 and 3.
                for (UInt32 i = 0; i < source.ChannelTotal; i++)
                {
                    // Returning copy of source DeviceInfo
                    DeviceInfo channelCopy = GetCopyForChannel(source, i);
                    result.Add(channelCopy);
                }
            }

            // consider adding found devices to found devices collection (do it in Task for fast return)
            if (result.Count > 0)
            {
                // FoundDevices is updated on a pool task under foundDevicesLock, which is shared
                // with ReceiveNewPortionDevices, Start and FillFoundDevices.
                Task.Factory.StartNew(state =>
                {
                    foreach (DeviceInfo item in ((List<DeviceInfo>)state))
                        ConsiderAddingToFoundDevices(item);
                }
                , result);
            }
            return result;
        }

        /// <summary>
        /// Fill used devices collection.
        /// </summary>
        /// <param name="devices">New collection of used devices that will substitute old one.</param>
        public void FillUsedDevices(List<DeviceInfo> devices)
        {
            // The old list is cleared only after the argument check, so a null argument leaves
            // UsedDevices as it was.
            if (devices == null)
                throw new ArgumentNullException("devices");

            UsedDevices.Clear();

            foreach (DeviceInfo device in devices)
            {
                if (device == null)
                            continue;

                UsedDevices.Add(device);
            }
        }

        /// <summary>
        /// Fill used devices collection.
        /// </summary>
        /// <param name="devices">New collection of used devices that will substitute old one.</param>
        public void FillUsedDevices(List<IAMCamera> devices)
        {
            if (devices == null)
                throw new ArgumentNullException("devices");

            // The camera list is converted first, and the result replaces UsedDevices in one call.
            // Cameras that cannot be converted are dropped.
            List<DeviceInfo> dstDevices = new List<DeviceInfo>();
            foreach (IAMCamera device in devices)
            {
                if (device == null)
                    continue;

                DeviceInfo devInfo = CreateDeviceInfo(device);
                if (devInfo == null)
                    continue;

                dstDevices.Add(devInfo);
            }

            FillUsedDevices(dstDevices);
        }

        /// <summary>
        /// Fill found devices collection.
        /// </summary>
        /// <param name="devices">New collection of found devices that will substitute old one.</param>
        public void FillFoundDevices(List<DeviceInfo> devices)
        {
            if (devices == null)
                throw new ArgumentNullException("devices");

            lock (foundDevicesLock)
            {
                FoundDevices.Clear();

                foreach (DeviceInfo device in devices)
                {
                    if (device != null)
                        FoundDevices.Add(device);
                }
            }
        }

        #region Searcher support members

        /// <summary>
        /// Start search with provided search device adding policy.
        /// </summary>
        /// <param name="deviceAddingPolicy">Device adding policy.</param>
        public void Start(IDeviceAddingPolicy deviceAddingPolicy = null)
        {
            // Start clears FoundDevices, so duplicates are checked only against devices found
            // since this call.
            lock (foundDevicesLock)
                FoundDevices.Clear();
            searcher.Start(deviceAddingPolicy);
        }

        /// <summary>
        /// Stop search.
        /// </summary>
        public void Stop()
        {
            searcher.Stop();
        }

        /// <summary>
        /// Receive new portion of found device that still were not acknowledged.
        /// </summary>
        /// <returns>New group of found devices</returns>
        public List<DeviceInfo> ReceiveNewPortionDevices()
        {
            // A device is returned only if the policy allows it and it is new to FoundDevices. The
            // && stops at the policy check, so rejected devices are never stored.
            return searcher.ReceiveNewPortionDevices().FindAll(itemDevice =>
            {
                // if at least one sub-channel is added, we must return true
                return (((DeviceAddingPolicy == null) || (DeviceAddingPolicy.CanAdd(itemDevice)))
                    && ConsiderAddingToFoundDevices(itemDevice));
            });
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes default class values.
        /// </summary>
        protected virtual void InitializeParams()
        {
            // Only sets the default pair. Nothing in this class applies it to devices.
            AuthParamsDefault = new LoginPasswordPair("admin", "admin");

            FoundDevices = new List<DeviceInfo>();
            SelectedDevices = new List<DeviceInfo>();
            UsedDevices = new List<DeviceInfo>();
            nvrDevices = new List<IAMNVR>();
        }

        /// <summary>
        /// Class ctor
        /// </summary>
        /// <param name="searcher">Searcher instance to be used.</param>
        /// <param name="searchTimeout">Timeout searching.</param>
        public SearchController(ISearcher searcher = null, UInt32 searchTimeout = 30000)
        {
            // The lists are created before the searcher, and InitializeParams is virtual, so a
            // derived class runs its override before its own constructor body.
            InitializeParams();

            if (searcher == null)
            {
                // Only a searcher created here is owned and disposed by this object. A searcher
                // passed in is left to the caller.
                this.searcher = new Searcher();
                isInternalSearcher = true;
            }
            else
                this.searcher = searcher;

            SearchTimeout = searchTimeout;
        }

        #endregion

        #endregion

    #endregion

    #region IDisposable Members

        /// <summary>
        /// Disposes resources allocated.
        /// </summary>
        public void Dispose()
        {
            // to prevent multiple Dispose calls
            if (disposed)
                return;

            // Cleaning unnecessary devices in the found devices list
            FoundDevices.Clear();

            // Cleaning unnecessary devices in the selected devices list
            SelectedDevices.Clear();

            // Cleaning unnecessary devices in the used camera list
            UsedDevices.Clear();
            
            // Cleaning all ready NVR devices
            foreach (IAMNVR nvr in nvrDevices)
                try { nvr.Dispose(); }
                catch {}
            // Every NVR is disposed, even when one of them throws, before the cache is cleared.
            nvrDevices.Clear();

            // If searcher is created inside this object - we must dispose it
            if (isInternalSearcher)
                searcher.Dispose();

            // The disposed flag is set last, so an exception from searcher.Dispose leaves the
            // object able to try disposing again.
            disposed = true;
        }
    #endregion

    }
}
