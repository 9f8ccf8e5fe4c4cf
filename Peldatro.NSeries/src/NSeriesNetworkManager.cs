/*
 * Gives access to a camera's network setting components, each built on first read of its property
 * from the single camera passed to the constructor and then cached in a field, so later reads
 * return the same instance. The constructor rejects a null camera, so every component receives a
 * non-null device. The Wi-Fi component is built only when the camera's capabilities report Wi-Fi
 * support, so that property can return null.
 */
using System;

using VideoSource;

using Peldatro.Camera;
using Components = Peldatro.NSeries.Components;

namespace Peldatro.NSeries
{
    #region класс, инкапсулирующий работу с сетевыми настройками камеры (ipv4)
    /// <summary>
    /// класс, инкапсулирующий работу с сетевыми настройками камеры (ipv4)
    /// </summary>
    public class NSeriesNetworkManager : BaseNetworkManager
    {
        #region поля

        readonly Camera device;
        /// <summary>
        /// Read only when building the MAC settings component, which receives it as a constructor
        /// argument.
        /// </summary>
        readonly bool isEmptyWebProxyNeed;
        IEthernetSettingsManager ethernetSettings;
        IMacSettingsManager macSettings;
        IRtspSettingsManager rtspSettings;
        /// <summary>
        /// Stays null while the camera reports no Wi-Fi support.
        /// </summary>
        IWiFiSettingsManager wifiSettings;

        #endregion

        public NSeriesNetworkManager(Camera device, bool isEmptyWebProxyNeed)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            this.device = device;
            this.isEmptyWebProxyNeed = isEmptyWebProxyNeed;
        }

        #region реализация интерфейса IEarlyNetworkManager

        /// <summary>
        /// Компонент для работы с настройками камеры.
        /// </summary>
        #region IEarlyNetworkManager Members
        public override IEthernetSettingsManager EthernetSettings
        {
            get
            {
                // Lazy creation: the first read builds the component, and later reads skip this
                // branch and return the cached one.
                if (ethernetSettings == null)
                {
                    ethernetSettings = new Components.EthernetSettingsManager(device);
                }
                return ethernetSettings;
            }
        }

        /// <summary>
        /// Компонент для работы с настройками Mac адреса.
        /// </summary>
        public override IMacSettingsManager MacSettings
        {
            get
            {
                if (macSettings == null)
                {
                    macSettings = new Components.MacSettings(device, this.isEmptyWebProxyNeed);
                }
                return macSettings;
            }
        }

        /// <summary>
        /// Компонент для работы с настройками протокола RTSP.
        /// </summary>
        public override IRtspSettingsManager RtspSettings
        {
            get
            {
                if (rtspSettings == null)
                {
                    rtspSettings = new Components.RtspSettingsManager(device);
                }
                return rtspSettings;
            }
        }

        /// <summary>
        /// Компонент для работы с настройками Wi-Fi.
        /// </summary>
        public override IWiFiSettingsManager WiFiSettings
        {
            get
            {
                // Both conditions are checked on every read while the field is null, so an
                // unsupported camera gets null each time rather than a component.
                if ((wifiSettings == null) && (device.Capabilities.Network.WiFiSettingsSupported))
                {
                    wifiSettings = new Components.WiFiSettingsManager(device);
                }
                return wifiSettings;
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
