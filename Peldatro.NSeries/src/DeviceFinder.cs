/*
 * Finds NSeries cameras on the network with a UPnP search for the DigitalSecurityCamera device
 * type. DoFindAsync keeps the search running until its token is cancelled. Each device reported
 * meanwhile becomes a device info carrying the marketing model name and is handed to
 * ProcessDeviceFound. For models listed in AdditionalNetworkInterfacesInfoRequiredModels,
 * reporting waits until the camera's Ethernet and Wi-Fi settings have been read and copied into
 * the device's interface list. The token is kept in a field shared by the search method and the
 * event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.Camera.DeviceSearch;
using Peldatro.Camera.NetworkSettings;
using Peldatro.UPnP;
using Peldatro.NetworkDeviceInfo;
using UPnPSearch;
using VideoSource;

namespace Peldatro.NSeries
{
    #region класс, позволяющий искать Peldatro NSeries в сети
    /// <summary>
    /// Класс, позволяющий искать необходимый девайс в сети.
    /// </summary>
    public class DeviceFinder : BaseDeviceFinder
    {
        /// <summary>
        /// Модели, наличие которых требует получения дополнительной информации об интерфейсах встроенными средствами.
        /// </summary>
        public static IEnumerable<string> AdditionalNetworkInterfacesInfoRequiredModels { get; set; }

        const string nSeriesDeviceType = "urn:schemas-upnp-org:device:DigitalSecurityCamera:1";

        /// <summary>
        /// DoFindAsync sets this token before the search starts. The event handler reads it to drop
        /// devices that arrive after cancellation.
        /// </summary>
        CancellationToken cancelToken;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DeviceFinder"/>.
        /// </summary>
        public DeviceFinder() : base(CamType.NSeries) { }

        /// <inheritdoc/>
        protected override async Task DoFindAsync(CancellationToken cancelToken)
        {
            this.cancelToken = cancelToken;
            using (UPnPSearcher upnpSearcher = new UPnPSearcher())
            {
                upnpSearcher.OnAddedDevice += UPnPSearcher_OnAddedDevice;
                // Results are not awaited here; they arrive through OnAddedDevice while the delay
                // below holds the method open.
                upnpSearcher.StartSearchAsync(nSeriesDeviceType);

                try
                {
                    // An infinite delay ends only through cancellation. The resulting
                    // OperationCanceledException is swallowed, so cancellation ends the search
                    // normally instead of faulting the task.
                    await Task.Delay(Timeout.Infinite, cancelToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }

                // Unsubscribing before StopSearch keeps late events from reaching the handler. The
                // using block then disposes the searcher.
                upnpSearcher.OnAddedDevice -= UPnPSearcher_OnAddedDevice;
                upnpSearcher.StopSearch();
            }
        }

        void UPnPSearcher_OnAddedDevice(UPnPSearcher sender, UPnPDevice device)
        {
            if (!cancelToken.IsCancellationRequested)
            {
                // A missing ModelURL becomes an empty string; the other UPnP fields are passed as
                // received.
                UPnPDeviceInfo deviceInfo = new UPnPDeviceInfo(device.ModelDescription, device.FriendlyName, device.Manufacturer, device.ManufacturerURL, device.ModelName, device.ModelNumber, device.ModelURL != null ? device.ModelURL.ToString(): "", device.PresentationURL, device.SerialNumber, device.UniqueDeviceName);
                deviceInfo.Series = CamType.NSeries;
                deviceInfo.Model = Camera.GetMarketingModel(deviceInfo.Model);

                // The token travels with the event arguments so that later handlers can observe
                // cancellation.
                ProcessDeviceFound(new DeviceFoundEventArgs(deviceInfo, cancelToken));
            }
        }

        /// <inheritdoc/>
        protected override void ProcessDeviceFound(DeviceFoundEventArgs args)
        {
            // The check runs against the marketing model name set in the handler, using ordinary
            // string equality.
            if (AdditionalNetworkInterfacesInfoRequiredModels != null && AdditionalNetworkInterfacesInfoRequiredModels.Contains(args.DeviceInfo.Model))
            {
                // ContinueWith runs after the update finishes, whether it succeeded or faulted.
                // The device is therefore still reported when the interface lookup fails. This
                // method returns without waiting.
                UpdateNetworkInterfacesAsync(args.DeviceInfo).ContinueWith((Task t) => { base.ProcessDeviceFound(args); });
                return;
            }

            base.ProcessDeviceFound(args);
        }

        async Task UpdateNetworkInterfacesAsync(DeviceInfo deviceInfo)
        {
            var networkInterfaces = await this.GetNetworkInterfacesFromCgiAsync(deviceInfo).ConfigureAwait(false);
            if (networkInterfaces != null)
            {
                // FindIndex gives the position of the interface whose address matches the one the
                // device was found at. For example, with Ethernet then Wi-Fi found via the Wi-Fi
                // address, the index is 1. It is -1 when nothing matches.
                deviceInfo.MainNetworkInterfaceIndex = networkInterfaces.FindIndex((NetworkInterfaceInfo network) => network.IPAddress == deviceInfo.IPAddress);
                
                // Clearing first replaces the interface list instead of appending to it. On a null
                // result the existing list is left untouched.
                deviceInfo.NetworkInterfaces.Clear();
                deviceInfo.NetworkInterfaces.AddRange(networkInterfaces);
            }
        }

        async Task<List<NetworkInterfaceInfo>> GetNetworkInterfacesFromCgiAsync(DeviceInfo deviceInfo)
        {
            Camera camera = new Camera(deviceInfo);
            // Fixed admin credentials are used for these reads.
            camera.conString.login = "admin";
            camera.conString.password = "admin";
            
            // Any failure while reading, including a null DHCPOn value, makes the method return
            // null instead of a partial list.
            try
            {
                List<NetworkInterfaceInfo> networkInterfaces = new List<NetworkInterfaceInfo>();

                //Ethernet
                if (camera.Capabilities.Network.EthernetSettingsSupported)
                {
                    var ethernetParams = await camera.Network.EthernetSettings.GetAsync().ConfigureAwait(false);
                    // Ethernet is added first, so it sits at index 0 whenever it is supported.
                    networkInterfaces.Add(new NetworkInterfaceInfo()
                    {
                        Type = ConnectionType.Ethernet,
                        IPAddress = ethernetParams.IPAddress,
                        NetMask = ethernetParams.SubnetMask,
                        MacAddress = ethernetParams.MacAddress,
                        PrimaryDNS = ethernetParams.DNS1,
                        SecondaryDNS = ethernetParams.DNS2,
                        Gateway = ethernetParams.Gateway,
                        DhcpOn = ethernetParams.DHCPOn.Value
                    });
                }
                
                //Wifi
                if (camera.Capabilities.Network.WiFiSettingsSupported)
                {
                    // The Wi-Fi interface is listed only when Wi-Fi is enabled.
                    var wifiParams = await camera.Network.WiFiSettings.GetAsync().ConfigureAwait(false);
                    // если Wi-Fi не настроен, установлены адреса 0.0.0.0
                    if (wifiParams.Enabled)
                    networkInterfaces.Add(new NetworkInterfaceInfo()
                    {
                        Type = ConnectionType.WiFi,
                        IPAddress = wifiParams.IPAddress,
                        NetMask = wifiParams.SubnetMask,
                        MacAddress = wifiParams.MacAddress,
                        PrimaryDNS = wifiParams.DNS1,
                        SecondaryDNS = wifiParams.DNS2,
                        Gateway = wifiParams.Gateway,
                        DhcpOn = wifiParams.DHCPOn.Value
                    });
                }

                return networkInterfaces;
            }
            catch { }

            return null;
        }

    }
    #endregion
}
