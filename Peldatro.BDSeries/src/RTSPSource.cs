namespace Peldatro.BDSeries
{
    /// <summary>
    /// Класс на основе RTSP-соединения
    /// </summary>
    public class RTSPSource : WebSourceView.RTSPSource
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="endAddress">Адрес</param>
        /// <param name="connectingParams">Параметры подключения</param>
        /// <param name="streamInfo">Информация о типе аудио видео формата</param>
        public RTSPSource(string endAddress, VideoSource.ConString connectingParams, CameraStream.StreamInfo streamInfo)
            : base(endAddress, connectingParams, streamInfo)
        {
            base.RTCPSendEnabled = true;
            base.RTCPSendInterval = BDSeriesConstant.rtcpSendInterval;
            if (streamInfo.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.TCP)
                base.GetParameterSendInterval = base.RTCPSendInterval;
        }
    }
}
