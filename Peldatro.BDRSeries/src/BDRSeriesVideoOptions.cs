/*
 * Keeps the RTSP connection settings for a camera's video stream: the transport protocol and RTSP
 * port live in a StreamInfo object, and the two properties of the same name read and write through
 * to it. The constructor creates StreamInfo first and then sets TCP and port 554. Clone gives the
 * copy its own StreamInfo.
 */
using Peldatro.CameraStream;
using System;
using VideoSource;

namespace Peldatro.BDRSeries 
{
    ///<summary>
    ///Параметры видеоптока камеры.
    ///</summary>
    public class BDRSeriesVideoOptions : VideoOptions, ICloneable
    {
        /// <summary>
        /// RTSP连接参数信息
        /// </summary>
        public StreamInfo StreamInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 传输协议类型
        /// </summary>
        public NET_PROTOCOL_TYPE TransportProtocolType
        {
            get
            {
                // Reads through StreamInfo, so setting StreamInfo to null makes this getter and
                // the other forwarding accessors throw NullReferenceException.
                return StreamInfo.TransportProtocolType;
            }
            set
            {
                StreamInfo.TransportProtocolType = value;
            }
        }

        /// <summary>
        /// 默认的传输协议类型，默认使用TCPIP方式传输
        /// </summary>
        public NET_PROTOCOL_TYPE DefaultTransportProtocolType
        {
            get
            {
                return NET_PROTOCOL_TYPE.TCP;
            }
        }

        /// <summary>
        /// RTSP端口
        /// </summary>
        public int RtspPort
        {
            get
            {
                return StreamInfo.RtspPort;
            }
            set
            {
                StreamInfo.RtspPort = value;
            }
        }

        #region 构造方法

        /// <summary>
        /// 实例化媒体链接类型
        /// </summary>
        public BDRSeriesVideoOptions()
        {
            // Must come first, because the next two setters write into StreamInfo.
            StreamInfo = new StreamInfo();
            TransportProtocolType = DefaultTransportProtocolType;
            RtspPort = 554;
        }

        #endregion

        #region 实现 ICloneable.Clone()

        override public object Clone()
        {
            BDRSeriesVideoOptions option = (BDRSeriesVideoOptions)base.MemberwiseClone();
            // MemberwiseClone copies only the StreamInfo reference. Without this line, changing
            // the port on the clone would also change it on the original.
            option.StreamInfo = (StreamInfo)StreamInfo.Clone();
            return option;
        }

        #endregion
    }
}
