/*
 * Holds the RTSP server settings: whether the server is on, its port and whether it asks for
 * authentication. The values come either from defaults or from an SDK MEDIA_SERVER structure.
 */
using System;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries
{
    /// <summary>
    /// RTSP параметры сервера.
    /// </summary>
    public class RTSPConfig : ICloneable
    {
        private bool rtspOn;
        
        /// <summary>
        /// Вкл/Выкл RTSP.
        /// </summary>
        public bool RTSPOn
        {
            get { return rtspOn; }
            set { rtspOn = value; }
        }

        private ushort rtspPort;
        
        /// <summary>
        /// Порт RTSP сервера.
        /// </summary>
        public ushort RTSPPort
        {
            get { return rtspPort; }
            set { rtspPort = value; }
        }
        
        private bool rtspAuthorization;

        /// <summary>
        /// Включена ли RTSP аутентификация.
        /// </summary>
        public bool RTSPAuthorization
        {
            get { return rtspAuthorization; }
            set { rtspAuthorization = value; }
        }

        public RTSPConfig()
        {
            rtspOn = true;
            // 554 is the standard RTSP port; authentication starts off.
            rtspPort = 554;
        }
        public RTSPConfig(MEDIA_SERVER mediaConf)
        {
            // Any non-zero bRtspOpen means on. Authentication is not read from the structure and
            // stays false.
            if (mediaConf.bRtspOpen == 0)
            {
                rtspOn = false;
            }
            else
            {
                rtspOn = true;
            }
            rtspPort = mediaConf.rtspPort;
        }

        #region ICloneable Members

        /// <summary>
        /// Implemented explicitly, so Clone is reachable only through an ICloneable reference. The
        /// initializer overwrites the parameterless constructor's defaults with all three values.
        /// </summary>
        object ICloneable.Clone()
        {
            return new RTSPConfig()
            {
                rtspOn = this.rtspOn,
                rtspPort = this.rtspPort,
                rtspAuthorization = this.rtspAuthorization
            };
        }

        #endregion
    }
}
