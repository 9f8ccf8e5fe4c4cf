/*
 * Holds RTP streaming targets: separate video and audio addresses, one port per video stream and
 * for audio, and a TTL. Clone copies all eight fields.
 */
using System;

namespace Peldatro.BDSeries
{
	public class RTPOptions : ICloneable
	{
        /// <summary>
        /// The addresses are kept as strings and are not parsed or checked here.
        /// </summary>
        private string videoIP;
        private string audioIP;

        /// <summary>
        /// One port each for two H.264 streams, MJPEG, MPEG and audio. Each is a ushort from 0 to
        /// 65535, and nothing checks that they differ.
        /// </summary>
        private ushort h264Port;
        private ushort h264Port2;
        private ushort mjpegPort;
        private ushort mpegPort;
        private ushort audioPort;
        /// <summary>
        /// TTL is stored as a ushort and is not range-checked here.
        /// </summary>
        private ushort ttl;

        #region RTPOptions

        public string VideoIP
        {
            get { return videoIP; }
            set { videoIP = value; }
        }

        public string AudioIP
        {
            get { return audioIP; }
            set { audioIP = value; }
        }

        public ushort H264Port
        {
            get { return h264Port; }
            set { h264Port = value; }
        }

        public ushort H264Port2
        {
            get { return h264Port2; }
            set { h264Port2 = value; }
        }

        public ushort MjpegPort
        {
            get { return mjpegPort; }
            set { mjpegPort = value; }
        }

        public ushort MpegPort
        {
            get { return mpegPort; }
            set { mpegPort = value; }
        }

        public ushort AudioPort
        {
            get { return audioPort; }
            set { audioPort = value; }
        }       

        public ushort TTL
        {
            get { return ttl; }
            set { ttl = value; }
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Explicit ICloneable implementation that copies every field. The values are strings and
        /// ushorts, so the clone shares nothing mutable with the original.
        /// </summary>
        object ICloneable.Clone()
        {
            return new RTPOptions() 
            {
                audioIP = audioIP,
                audioPort = audioPort,
                h264Port = h264Port,
                h264Port2 = h264Port2,                
                mjpegPort = mjpegPort,
                mpegPort = mpegPort,                
                ttl = ttl,
                videoIP = videoIP,
            };
        }
        #endregion			
	}

}
