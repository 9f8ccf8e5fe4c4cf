/*
 * Holds an RTSP on/off flag and a port, set through the properties or read from a MEDIA_SERVER
 * structure, and copyable through ICloneable.
 */
using System;
using VideoSource;

namespace Peldatro.BSeries.CamSettings
{
    public class RTSPConfig : ICloneable
    {
        private bool rtspOn;
        public bool RTSPOn
        {
            get
            {
                return rtspOn;
            }
            set
            {
                rtspOn = value;
            }
        }
        private UInt16 rtspPort;
        public UInt16 RTSPPort
        {
            get
            {
                return rtspPort;
            }
            set
            {
                rtspPort = value;
            }
        }

        public RTSPConfig()
        {
        }
        public RTSPConfig(MEDIA_SERVER mediaConf)
        {
            // Any nonzero bRtspOpen counts as on: 0 gives false, while 1 or 255 both give true.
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
        /// Because this is an explicit implementation, Clone can only be reached through an
        /// ICloneable reference; both fields are value types, so the copy shares no state with the
        /// original.
        /// </summary>
        object ICloneable.Clone()
        {
            RTSPConfig myClone = new RTSPConfig();
            myClone.rtspOn = rtspOn;
            myClone.rtspPort = rtspPort;
            return myClone;
        }
        #endregion
    }
}
