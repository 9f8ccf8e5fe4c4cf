/*
 * Exposes a camera's network settings, here the RTSP server settings manager, and picks the
 * concrete manager from the RTSP configuration protocol that the device reports among its
 * supported functions. The manager is built on the first read and cached in a field for later
 * reads.
 */
using System;

using Peldatro.Camera;
using Peldatro.BSeries.API.CgiRequests;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Класс для работы с сетевыми настройками устройства.
    /// </summary>
    public class BSeriesBaseNetworkManager : BaseNetworkManager
    {
        protected readonly BSeriesBaseCamera device;

        private IRtspSettingsManager rtspSetting;
        
        /// <summary>
        /// Получение информации о настройках RTSP-сервера.
        /// </summary>
        public override IRtspSettingsManager RtspSettings
        {
            get
            {
                if(rtspSetting == null)
                {
                    // Only the CGI and TFR protocols produce a manager. Any other value leaves the
                    // field null, so the getter returns null and runs this switch again on the
                    // next read.
                    switch(device.CamSupportFunctions.RTSPConfigProtocol)
                    {
                        case RTSPConfigProtocol.CGI:
                            rtspSetting = new RtspSettingsManagerCgi(device, device.CamSupportFunctions.HttpAuthenticationProtocol);
                            break;
                        case RTSPConfigProtocol.TFR:
                            rtspSetting = new RtspSettingsManagerTfr(device);
                            break;
                    }
                }

                return rtspSetting;
            }
        }  

        public BSeriesBaseNetworkManager(BSeriesBaseCamera device)
        {
            this.device = device ??
                throw new ArgumentNullException(nameof(device));
        }
    }
}
