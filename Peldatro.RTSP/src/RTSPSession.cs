/*
 * Runs one RTSP client conversation with a media source over a single TCP socket. Open connects
 * and sends OPTIONS and DESCRIBE, then SETUP for the video track and, when the SDP has one, for
 * the audio track; the media properties are then read from the parsed answers. Play and Pause need
 * the socket and the session id that Open leaves behind; the Session property pulls the id lazily
 * from the SETUP answers. Setting GetParameterSendInterval above zero starts a timer that sends
 * GET_PARAMETER and raises the send and receive events around each request. All requests share the
 * cseq counter, and once a 401 answer has supplied challenge parameters they also carry an
 * Authorization header. Dispose stops the timer, releases the reserved client ports, sends
 * TEARDOWN and closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoSource;
using System.Net;
using System.Net.Sockets;
using Peldatro;
using Peldatro.SDP;
using Peldatro.Net;
using log4net;
using System.Globalization;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Timers;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Класс, реализующий самостоятельную сессию RTSP
    /// </summary>
    public class RTSPSession : IDisposable
    {
        #region PrivateMembers

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private VideoSource.ConString sourceConString;
        private int rtspPort;
        private string endAddress = "";
        private string clientIP = "";
        
        /// <summary>
        /// CSeq counter shared by every request; each request pre-increments it, so the first
        /// OPTIONS carries CSeq 1 and later commands keep counting up on the same socket.
        /// </summary>
        int cseq;
        /// <summary>
        /// A complete header line without its CRLF, so every user appends "\r\n"; GET_PARAMETER and
        /// TEARDOWN requests are built without it.
        /// </summary>
        readonly string userAgent = "User-Agent: Peldatro RTSP Receiver";
        private Socket rtspSocket;

        /// <summary>
        /// Parsed DESCRIBE answer; once set, its Content-Base header takes over the request URI in
        /// sourceUri for all later commands.
        /// </summary>
        private RTSPServerAnswer describeSourceResponse;
        private SDPMessage describeSourceResponseSdp;     
        /// <summary>
        /// Cache for the Session property; it stays empty until a SETUP answer containing a Session
        /// header has been read.
        /// </summary>
        string sessionId = String.Empty;

        private RTSPServerAnswer videoSetupSourceResponse;
        private RTSPServerAnswer audioSetupSourceResponse;

        /// <summary>
        /// Filled lazily by VideoServerPorts from the Transport header of the video SETUP answer;
        /// AudioServerPorts does the same for audio.
        /// </summary>
        private List<int> videoServerPorts;
        private List<int> audioServerPorts;
       
        /// <summary>
        /// With UDP, Open reserves a client port pair per track and sends client_port; with TCP it
        /// asks for interleaved channels 0-1 for video and 2-3 for audio, and no ports are
        /// reserved.
        /// </summary>
        private NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.UDP;

        /// <summary>
        /// Receives the two reserved client ports for the video track in UDP mode; Dispose releases
        /// them through NetUtils.ReleasePorts and clears the list.
        /// </summary>
        private List<int> videoClientPorts = new List<int>();
        private List<int> audioClientPorts = new List<int>();

        private VideoMedia videoMedia;
        private AudioMedia audioMedia;

        private IPEndPoint localEndPoint;

        /// <summary>
        /// Null until a 401 answer with a WWW-Authenticate header has been parsed; while it is
        /// null, GetAuthorizationHead adds nothing to requests.
        /// </summary>
        private Dictionary<string, string> authParams = null;

        /// <summary>
        /// Interval in milliseconds; zero or less means no periodic GET_PARAMETER.
        /// </summary>
        protected int getParameterSendInterval;
        private System.Timers.Timer getParameterTimer;
       
        #endregion

        #region Properties

        /// <summary>
        /// Конечная точка сокета RTSP
        /// </summary>
        public IPEndPoint LocalEndPoint { get { return localEndPoint; } }

        /// <summary>
        /// Идентификатор сессии, полученный в ответ на SETUP
        /// </summary>
        private string Session
        {
            get
            {
                // The video SETUP answer is tried before the audio one. The header value is cut at
                // the first ';', so "12345678;timeout=60" yields "12345678". While no answer has
                // the header, the id stays empty and is searched again on every read.
                if (String.IsNullOrEmpty(sessionId))
                {
                    if (videoSetupSourceResponse != null && videoSetupSourceResponse.content.Contains("Session"))
                        sessionId = (string)videoSetupSourceResponse.content["Session"];
                    else
                        if (audioSetupSourceResponse != null && audioSetupSourceResponse.content.Contains("Session"))
                          sessionId = (string)audioSetupSourceResponse.content["Session"];
                    if (!String.IsNullOrEmpty(sessionId))
                    {
                        int sidx = sessionId.IndexOf(';');
                        if (sidx > 0)
                            sessionId = sessionId.Substring(0, sidx);
                    }
                }
                return sessionId;
            }

        }

        /// <summary>
        /// Порты источника выделенные под видео.
        /// </summary>
        public List<int> VideoServerPorts
        {
            get
            {
                // The result is cached even when it is an empty list, so a read made before the
                // video SETUP answer exists fixes this property to an empty list.
                if (videoServerPorts == null)
                    videoServerPorts = GetAssignedPorts(videoSetupSourceResponse, "server_port");
                return videoServerPorts;
            }
        }

        /// <summary>
        /// Порты получателя выделенные под видео.
        /// </summary>
        public List<int> VideoClientPorts { get { return videoClientPorts; } }


        /// <summary>
        /// Порты источника выделенные под аудио
        /// </summary>
        public List<int> AudioServerPorts
        {
            get
            {
                if (audioServerPorts == null)
                    audioServerPorts = GetAssignedPorts(audioSetupSourceResponse, "server_port");
                return audioServerPorts;
            }
        }

        /// <summary>
        /// Порты получателя выделенные под аудио
        /// </summary>
        public List<int> AudioClientPorts { get { return audioClientPorts; } }
     
        /// <summary>
        /// Формат видеопотока
        /// </summary>
        public int PacketizationMode
        {
            get 
            {
                // Like all media getters below, this one falls back to a neutral value (0, null,
                // -1 or NONE) when Open did not parse the track from the DESCRIBE answer.
                if (videoMedia == null)
                    return 0;
                return videoMedia.PacketizationMode; 
            }
        }

        /// <summary>
        /// NAL-заголовок SPS видеопотока в байтах
        /// </summary>
        public byte[] Sps_Nal_Unit_Content
        {
            get 
            { 
                if (videoMedia == null)
                    return null;
                return videoMedia.Sps_Nal_Unit_Content; 
            }
        }

        /// <summary>
        /// NAL-заголовок PPS видеопотока в байтах
        /// </summary>
        public byte[] Pps_Nal_Unit_Content
        {
            get 
            {
                if (videoMedia == null)
                    return null;
                return videoMedia.Pps_Nal_Unit_Content; 
            }
        }

        /// <summary>
        /// Значение параметра sprop-vps видеопотока, переданного источником в ответ на DESCRIBE
        /// </summary>
        public byte[] Sprop_Vps_Content
        {
            get 
             {
                if (videoMedia == null)
                    return null;
                return videoMedia.Sprop_Vps_Content; 
            }
        }
       
        /// <summary>
        /// Значение параметра sprop-sps видеопотока, переданного источником в ответ на DESCRIBE
        /// </summary>
        public byte[] Sprop_Sps_Content
        {
            get
            {
                if (videoMedia == null)
                    return null;
                return videoMedia.Sprop_Sps_Content; 
            }
        }

        /// <summary>
        /// Значение параметра sprop-pps видеопотока, переданного источником в ответ на DESCRIBE
        /// </summary>
        public byte[] Sprop_Pps_Content
        {
            get 
            {
                if (videoMedia == null)
                    return null;
                return videoMedia.Sprop_Pps_Content; 
            }
        }

        /// <summary>
        /// Значение параметра sprop-max-don-diff видеопотока, переданного источником в ответ на DESCRIBE
        /// </summary>
        public int Sprop_Max_Don_Diff
        {
            get
            {
                if (videoMedia == null)
                    return 0;
                return videoMedia.Sprop_Max_Don_Diff; 
            }
        }

        /// <summary>
        /// Формат видеопотока, полученный контроллером, с которым ведется работа
        /// </summary>
        public Peldatro.AudioVideoFormats.StreamFormat VideoFormat
        {
            get 
            {
                if (videoMedia == null)
                    return Peldatro.AudioVideoFormats.StreamFormat.NONE;
                return  videoMedia.Format;
            }
        }

        /// <summary>
        /// Тип полезной нагрузки RTP пакетов видеопотока в ответ на DESCRIBE
        /// </summary>
        public int VideoPayloadType
        {
            get { 
                    if (videoMedia == null)
                       return -1;
                    return Convert.ToInt32(videoMedia.PayloadType); 
            }
        }

        /// <summary>
        /// Частота кадров видеопотока в ответ на DESCRIBE
        /// </summary>
        public int VideoFrameRate
        {
            get
            {
                if (videoMedia == null)
                    return 0;
                return videoMedia.FrameRate; 
            }
        }

        /// <summary>
        /// Битрейт видеопотока в ответ на DESCRIBE
        /// </summary>
        public int VideoBitrate
        {
            get 
            {
                if (videoMedia == null)
                    return 0;
                return videoMedia.Bandwidth; 
            }
        }

        /// <summary>
        /// Порт 
        /// </summary>
        public int VideoPort
        { 
            get 
            {
                if (videoMedia == null)
                    return 0;
                return videoMedia.Port; 
            }
        }

        /// <summary>
        /// Частота дискретизации видеопотока в ответ на DESCRIBE
        /// </summary>
        public int VideoClockRate
        {
            get
            {
                if (videoMedia == null)
                    return 0;
                return videoMedia.ClockRate; 
            }
        }

        /// <summary>
        /// Заголовок видеопотока
        /// </summary>
        public byte[] VideoCodecExtraData
        {
            get 
            {
                if (videoMedia == null)
                    return null;
                return videoMedia.ExtraData; 
            }
        }

        /// <summary>
        /// Формат аудиопотока, полученный контроллером, с которым ведется работа
        /// </summary>
        public Peldatro.AudioVideoFormats.StreamFormat AudioFormat
        {
            get 
            {
                if (audioMedia == null)
                    return Peldatro.AudioVideoFormats.StreamFormat.NONE;
                return audioMedia.Format;
            }
        }

        /// <summary>
        /// Тип полезной нагрузки RTP пакетов аудиопотока в ответ на DESCRIBE
        /// </summary>
        public int AudioPayloadType
        {
            get 
            {
                if (audioMedia == null)
                    return -1;
                return Convert.ToInt32(audioMedia.PayloadType); 
            }
        }

        /// <summary>
        /// Битрейт аудиопотока в ответ на DESCRIBE
        /// </summary>
        public int AudioBitrate
        {
            get 
            {
                if (audioMedia == null)
                    return 0;
                return audioMedia.Bitrate; 
            }
        }
        
        /// <summary>
        /// Частота дискретизации аудиопотока в ответ на DESCRIBE
        /// </summary>
        public int AudioSamplesPerSec
        {
            get 
            {
                if (audioMedia == null)
                    return 0;
                return audioMedia.SamplesPerSec; 
            }
        }

        /// <summary>
        /// Количество каналов записи аудиопотока
        /// </summary>
        public int AudioChannels
        {
            get 
            {
                if (audioMedia == null)
                    return 0;
                return audioMedia.Channels; 
            }
        }

        /// <summary>
        /// Заголовок аудиопотока
        /// </summary>
        public byte[] AudioCodecExtraData
        {
            get
            {
                if (audioMedia == null)
                    return null;
                return audioMedia.Config;

            }
        }

        public string AudioMode
        {
            get 
            {
                if (audioMedia == null)
                    return null;
                return audioMedia.Mode; 
            }
        }

        /// <summary>
        /// Аудиопорт
        /// </summary>
        public int AudioPort
         {
            get 
            {
                if (audioMedia == null)
                    return 0;
                return audioMedia.Port; 
            }
        }

        public int AudioClockRate
        {
            get 
            {
                if (audioMedia == null)
                    return 0;
                return audioMedia.ClockRate; 
            }
        }

        public Object AudioFormatSpecificParameters
        {
          get
            {
                if (audioMedia == null)
                    return null;
                return audioMedia.SpecificParameters;
            }
        }
        private string sourceUri
        {
              get
                {
                    string serverUri = "";
                    if (describeSourceResponse != null && describeSourceResponse.content.Contains("Content-Base"))
                    {
                        serverUri = (string)describeSourceResponse.content["Content-Base"];
                        if (!string.IsNullOrEmpty(serverUri) && serverUri.EndsWith("/"))
                            serverUri = serverUri.Substring(0, serverUri.Length - 1);
                        return serverUri;
                    }
                    
                    //если не из ответа сервера, то формируем uri от пользователя
                     if (sourceConString is UrlConString)
                        serverUri = ((UrlConString)sourceConString).Url;
                     if (string.IsNullOrEmpty(serverUri))
                     {
                         return "rtsp://" + sourceConString.ip + ":" + rtspPort + "/" + (endAddress.StartsWith("/") ? endAddress.Substring(1) : endAddress);
                     }
                     else
                         return "rtsp://" + serverUri + "/" + endAddress;
                }
        }

        /// <summary>
        /// Socket RTSP-соединения с источником
        /// </summary>
        public Socket RtspSocket { get { return rtspSocket; } }

        /// <summary>
        /// Разрешение видеопотока
        /// </summary>
        public Peldatro.AudioVideoFormats.VideoResolution Resolution
        {
            get
            {
                if (videoMedia == null)
                    return null;
                return videoMedia.Resolution; 
            }
        }    

        /// <summary>
        /// Период отправки GET_PARAMETER в миллисекундах
        /// </summary>
        public int GetParameterSendInterval
        {
            get { return getParameterSendInterval; }
            set
            {
                getParameterSendInterval = value;                
                // The timer is created on the first positive value and then reused. A value of
                // zero or less only stops it, so a later positive value restarts it with the new
                // interval. After Dispose the value is stored but the timer is left untouched.
                lock (isDisposed)
                {
                    if (!(bool)isDisposed)
                    {
                        if (getParameterSendInterval > 0)
                        {
                            if (getParameterTimer == null)
                            {
                                getParameterTimer = new System.Timers.Timer();
                                getParameterTimer.Elapsed += new ElapsedEventHandler(getParameterTimer_Elapsed);
                            }
                            getParameterTimer.Interval = getParameterSendInterval;
                            getParameterTimer.Start();
                        }
                        else if (getParameterTimer != null)
                            getParameterTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Default GET_PARAMETER body; an empty or null value sends a request without a body unless
        /// a GetParameterSend handler supplies Data.
        /// </summary>
        public string GetParameterSendData { get; set; }

        /// <summary>
        /// Raised on the timer's thread before each GET_PARAMETER; exceptions from handlers are
        /// swallowed.
        /// </summary>
        public event GetParameterSendDelegate GetParameterSend;

        /// <summary>
        /// Raised after each GET_PARAMETER attempt with the response text, or with an empty text
        /// and the exception when sending failed; exceptions from handlers are swallowed.
        /// </summary>
        public event GetParameterReceiveDelegate GetParameterReceive;

        #endregion
        
        #region ConstructorDestructor

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="conString">Соединение с устройствами</param>
        /// <param name="rtspPort">Порт соединения RTSP, используемый источником</param>
        /// <param name="endAddress">Имя канала, с которым осуществляется работа</param>
        /// <param name="transportProtocolType">Протокол RTP пакетов</param>
        public RTSPSession(string clientIP, VideoSource.ConString conString, int rtspPort, string endAddress, NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.UDP)
        {
            // The constructor only stores its arguments; no connection is made until Open.
            this.clientIP = clientIP;
            this.sourceConString = conString;
            this.rtspPort = rtspPort;
            this.endAddress = endAddress;
            this.transportProtocolType = transportProtocolType;
            if (log.IsDebugEnabled)
                log.Debug(string.Format(LogMessages.Log_RtspSessionCreate, conString != null ? conString.ip : "---", rtspPort, endAddress));
                
        }

        #endregion

        /// <summary>
        /// Отправляет на источник команды OPTIONS, DESCRIBE, SETUP (видео), SETUP (аудио). 
        /// Обрабатывает ответы и формирует структуры, используемые контроллером.
        /// </summary>
        public void Open()
        {
            try
            {
                string request;
                string answer = "";

                // An empty clientIP binds to any local address. Port 0 lets the system pick the
                // local port, which is then exposed through LocalEndPoint.
                IPEndPoint localEndPoint = new IPEndPoint(clientIP != "" ? IPAddress.Parse(clientIP) : IPAddress.Any, 0);

                //при помощи специальных встроенных функций подключаемся с устройству           
                rtspSocket = GetSocket.ConnectSocket(localEndPoint, sourceConString.ip, rtspPort, 0);
                // When ConnectSocket returns null, Open returns without error and without a
                // session; Play and Pause then throw ConnectionNotExistsException.
                if (rtspSocket != null)
                {
                    this.localEndPoint = (IPEndPoint)rtspSocket.LocalEndPoint;
                    rtspSocket.ReceiveTimeout = 60000;

                    cseq++;
                    request = "OPTIONS " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n" + userAgent + "\r\n\r\n";
                    // SocketExceptions are retried on the same request: the check throws when
                    // attempt reaches 5, so OPTIONS is sent at most five times. Any other
                    // exception, including a non-200 status, is wrapped immediately.
                    int attempt = 0;        
                    while (true)
                    {
                        try
                        {
                            answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                            // The status line begins with "RTSP/1.0", so a 401 is found past index
                            // 0. The challenge is parsed and the request is resent once with a new
                            // CSeq and credentials; a second 401 then fails the status check
                            // below.
                            if (!string.IsNullOrEmpty(answer) && answer.ToLower().IndexOf("401 unauthorized") > 0)
                            {
                                SelectWWWAuthenticateHead(answer);
                                cseq++;
                                request = "OPTIONS " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n" + GetAuthorizationHead("OPTIONS") + userAgent + "\r\n\r\n";

                                answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                            }
                            // An empty answer is accepted without a status check and ends the
                            // loop.
                            if (!string.IsNullOrEmpty(answer))
                            {
                                RTSPServerAnswer optionsResponse = new RTSPServerAnswer(answer);
                                if (optionsResponse.returnCode.numValue != 200)
                                    throw new RtspServerResponseCodeNotOKException("OPTIONS", sourceUri, optionsResponse.returnCode);
                            }
                            break;
                        }
                        catch (SocketException)
                        {
                            if (++attempt > 4) 
                                throw;
                        }
                        catch (Exception ex)
                        {
                            // This also wraps the RtspServerResponseCodeNotOKException thrown
                            // inside the try, so a bad status surfaces as RTSPCommandSendException
                            // and then as RTSPSessionOpeningException.
                            throw new RTSPCommandSendException("OPTIONS", sourceUri, ex);
                        }
                    }


                    cseq++;
                    // If OPTIONS was challenged, authParams is already set, so DESCRIBE goes out
                    // with credentials from the start.
                    request = "DESCRIBE " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\nAccept: application/sdp\r\n" + GetAuthorizationHead("DESCRIBE") + userAgent + "\r\n\r\n";
                    try
                    {
                        answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                        if (!string.IsNullOrEmpty(answer) && answer.ToLower().IndexOf("401 unauthorized") > 0)
                        {
                            SelectWWWAuthenticateHead(answer);
                            cseq++;
                            request = "DESCRIBE " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\nAccept: application/sdp\r\n" + GetAuthorizationHead("DESCRIBE") + userAgent + "\r\n\r\n";

                            answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                        }
                        if (!string.IsNullOrEmpty(answer))
                        {
                            RTSPServerAnswer describeResponse = new RTSPServerAnswer(answer);
                            if (describeResponse.returnCode.numValue != 200)
                                throw new RtspServerResponseCodeNotOKException("DESCRIBE", sourceUri, describeResponse.returnCode);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new RTSPCommandSendException("DESCRIBE", sourceUri, ex);
                    }
                    // An empty DESCRIBE answer skips media parsing and both SETUPs, and Open then
                    // returns with no session id.
                    if (answer.Length > 0)
                    {
                        describeSourceResponse = new RTSPServerAnswer(answer);
                        describeSourceResponseSdp = new SDPMessage();
                        describeSourceResponseSdp.Parse(answer);
                        // Lower bound for the client port search in UDP mode; the audio search
                        // starts just above the pair chosen for video.
                        int tmpClientEvenPort = 6000;
                        SDPMedia media;
                        try
                        {
                            
                            // The video track is required: a missing track throws, and any parsing
                            // failure is wrapped with the "videoset" marker. The audio track below
                            // is optional.
                            media = describeSourceResponseSdp.FindMedia("video");
                            if (media == null)
                                throw new ServerAnswerNotContainRequiredDataException(answer, sourceUri, "videoset");
                            videoMedia = new VideoMedia(media);
                        }
                        catch (ServerAnswerNotContainRequiredDataException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new ServerAnswerNotContainRequiredDataException(answer, sourceUri, "videoset", ex);
                        }
                        // Without a control attribute, no video SETUP is sent. The audio SETUP can
                        // still run, but it then sends an empty Session value.
                        SDPAttribute controlAttr = videoMedia.SDP.FindAttribute("control");
                        if (controlAttr != null)
                        {
                            cseq++;
                            // The SETUP URI is sourceUri, a slash and the control value, so a
                            // control of "trackID=1" gives sourceUri + "/trackID=1".
                            request = "SETUP " + (sourceUri) + "/" + controlAttr.KeyValue.Value + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n";
                            if (transportProtocolType == NET_PROTOCOL_TYPE.UDP)
                            {
                                // The returned port N and N+1 are recorded as the track's RTP/RTCP
                                // pair and advertised as "client_port=N-(N+1)"; the ++ below
                                // leaves tmpClientEvenPort at N+1.
                                tmpClientEvenPort = NetUtils.GetFreePorts(tmpClientEvenPort, 60000, 2, 2);
                                videoClientPorts.Add(tmpClientEvenPort);
                                videoClientPorts.Add(tmpClientEvenPort + 1);
                                request = request + "Transport: RTP/AVP;unicast;client_port=" + tmpClientEvenPort + "-" + (++tmpClientEvenPort) + "\r\n";
                            }
                            else
                                if (transportProtocolType == NET_PROTOCOL_TYPE.TCP)
                                    request = request + "Transport: RTP/AVP/TCP;interleaved=0-1\r\n";
                            // The video SETUP carries no Session header, so the server assigns the
                            // session id in its answer.
                            request = request + GetAuthorizationHead("SETUP");
                            request = request + userAgent + "\r\n\r\n";                          
                            try
                            {
                                answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                                // The answer is stored whatever its status code; Play and Pause
                                // find a missing session id through the Session property.
                                if (answer.Length > 0)
                                {
                                    videoSetupSourceResponse = new RTSPServerAnswer(answer);
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new RTSPCommandSendException("SETUP (video)", sourceUri, ex);
                            }
                        }
                        
                        SDPMedia amedia;
                        try
                        {
                            amedia = describeSourceResponseSdp.FindMedia("audio");
                            if (amedia != null)
                            {
                                this.audioMedia = new AudioMedia(amedia);
                            }
                        }
                        catch (ServerAnswerNotContainRequiredDataException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new ServerAnswerNotContainRequiredDataException(answer, sourceUri, "audioset", ex);
                        }
                        if (audioMedia != null)
                        {
                            controlAttr = audioMedia.SDP.FindAttribute("control");
                            if (controlAttr != null)
                            {
                                cseq++;
                                request = "SETUP " + (sourceUri) + "/" + controlAttr.KeyValue.Value + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n";
                                if (transportProtocolType == NET_PROTOCOL_TYPE.UDP)
                                {
                                    // Searching starts at N+2, right after the video pair, so
                                    // video 6000-6001 makes the audio search begin at 6002.
                                    tmpClientEvenPort = NetUtils.GetFreePorts(++tmpClientEvenPort, 60000, 2, 2);
                                    audioClientPorts.Add(tmpClientEvenPort);
                                    audioClientPorts.Add(tmpClientEvenPort + 1);
                                    request = request + "Transport: RTP/AVP;unicast;client_port=" + tmpClientEvenPort + "-" + (++tmpClientEvenPort) + "\r\n";
                                }
                                else
                                    if (transportProtocolType == NET_PROTOCOL_TYPE.TCP)
                                        request = request + "Transport: RTP/AVP/TCP;interleaved=2-3\r\n";
                                request = request + GetAuthorizationHead("SETUP");
                                // The audio SETUP sends the id taken from the video SETUP answer,
                                // so both tracks belong to one session.
                                request = request + "Session: " + Session + "\r\n" + userAgent + "\r\n\r\n";
                                
                                try
                                {
                                    answer = GetSocket.SocketSendReceive(rtspSocket, request, true);
                                    if (answer.Length > 0)
                                    {
                                        this.audioSetupSourceResponse = new RTSPServerAnswer(answer);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw new RTSPCommandSendException("SETUP (audio)", sourceUri, ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new RTSPSessionOpeningException(sourceUri, exc);
            }
        }

        /// <summary>
        /// Посылает источнику RTSP команду PLAY с дополнительными параметрами
        /// </summary>
        public void Play(string clockBegin = "", string clockEnd = "", decimal scale = 0, bool withoutRange = false)
        {
            // Play needs both a connected socket and a session id from SETUP; without either,
            // nothing is sent.
            if (rtspSocket == null)
                throw new Peldatro.Net.ConnectionNotExistsException(sourceUri);
            if (Session == string.Empty)
                throw new RTSPSessionIdReceivingException(sourceUri); 
            string strRangeForRequest = "Range: ";
            // With no times, the range is "npt=0.000-". With both times, or with a begin not
            // starting with "-", it is "clock=begin-end", so begin "A" alone gives "clock=A-".
            // Otherwise only begin is used: "-A" gives "clock=-A", and an empty begin with an end
            // "B" gives "clock=".
            if (string.IsNullOrEmpty(clockBegin) && string.IsNullOrEmpty(clockEnd))
                strRangeForRequest += "npt=0.000-";
            else
                if (!string.IsNullOrEmpty(clockBegin) && !string.IsNullOrEmpty(clockEnd) || (!string.IsNullOrEmpty(clockBegin) && !clockBegin.StartsWith("-")))
                    strRangeForRequest += string.Format("clock={0}-{1}",clockBegin, clockEnd);
                else
                    strRangeForRequest += string.Format("clock={0}", clockBegin);
            // Play, Pause, the timer handler and Dispose all lock the object in isDisposed, so
            // CSeq numbering and socket writes from the timer thread do not interleave with these
            // calls.
            lock (isDisposed)
            {
            string request = "PLAY " + sourceUri + " RTSP/1.0\r\n" + string.Format("CSeq: {0}\r\n", ++cseq) + userAgent + "\r\n" +
              (withoutRange ? "" : strRangeForRequest + "\r\n")
              + GetAuthorizationHead("PLAY")
              + (scale == 0 ? "" : string.Format(new CultureInfo("en-US", true), "Scale: {0:0.#######}\r\n", scale))
              + string.Format("Session: {0}\r\n", Session) + "\r\n";
            try
            {
                // Any answer returned here is not examined; only an exception counts as failure.
                GetSocket.SocketSendReceive(rtspSocket, request, false);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                //вызвать обработку исключения из функции SocketSendReceive  
                throw new RTSPCommandSendException("PLAY", sourceUri, ex);
            }
            }

        }

        /// <summary>
        /// Посылает источнику RTSP команду PAUSE
        /// </summary>
        public void Pause()
        {
            if (rtspSocket == null)
                throw new Peldatro.Net.ConnectionNotExistsException(sourceUri);
            if (Session == string.Empty)
                throw new RTSPSessionIdReceivingException(sourceUri); 
            lock (isDisposed)
            {
            cseq++;
            // The PAUSE request carries the same session id and CSeq sequence as PLAY; the answer
            // is not examined either.
            string request = "PAUSE " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\nSession: " + Session + "\r\n" + GetAuthorizationHead("PAUSE") + userAgent + "\r\n\r\n";
            try
            {
                GetSocket.SocketSendReceive(rtspSocket, request, transportProtocolType == NET_PROTOCOL_TYPE.UDP);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {                
                throw new RTSPCommandSendException("PAUSE", sourceUri, ex);
            }
            }

        }

        #region PrivateMethods
      
        /// <summary>
        /// Определяет выделенные источником порты для видео и аудио
        /// </summary>
        /// <returns>Список выделенных портов</returns>
        private List<int> GetAssignedPorts(RTSPServerAnswer setupServerAnswer, string portsGroupName)
        {
            // Example: a Transport header of
            // "RTP/AVP;unicast;client_port=6000-6001;server_port=5000-5001;ssrc=1" is cut after
            // "server_port=" to "5000-5001;ssrc=1", then at ';' to "5000-5001", and yields [5000,
            // 5001].
            List<int> ports = new List<int>();
            if (setupServerAnswer != null && setupServerAnswer.content.Contains("Transport"))
            {
                string svrPort = (string)setupServerAnswer.content["Transport"];
                int idx = svrPort.IndexOf(portsGroupName);
                if (idx != -1)
                {
                    // The fixed offset matches only "server_port=", which is the only group name
                    // passed in this class.
                    svrPort = svrPort.Substring(idx + 12); //12 - количество символов в 'server_port='
                    int semicolonIndex = svrPort.IndexOf(';');
                    if (semicolonIndex > 0)
                        svrPort = svrPort.Substring(0, semicolonIndex);
                    string[] svrPortRange = svrPort.Split('-');
                    // A single port without '-' yields an empty list, and a non-numeric part makes
                    // Convert.ToInt32 throw FormatException to the property reader. The range
                    // check only bounds firstPort from below and lastPort from above.
                    if (svrPortRange.Length > 1)
                    {
                        int firstPort = Convert.ToInt32(svrPortRange[0]);
                        int lastPort = Convert.ToInt32(svrPortRange[1]);
                        if (firstPort >= IPEndPoint.MinPort && lastPort <= IPEndPoint.MaxPort)
                            for (int i = firstPort; i <= lastPort; i++)
                                ports.Add(i);
                    }
                }
            }
            return ports;
        }

        /// <summary>
        /// Runs on a timer thread on every interval. It does nothing once the session is disposed
        /// or when there is no socket or session id, and it swallows every exception so the timer
        /// keeps firing.
        /// </summary>
        void getParameterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            lock (isDisposed)
            {
                try
                {
                    if ((bool)isDisposed || rtspSocket == null || string.IsNullOrEmpty(Session))
                        return;
                    // Если не установить Current Culture и Culture потока, возможно его завершение по ThreadAbortException 
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                    //содержимое GetParameter, которое будет передано
                    string content = GetParameterSendData ?? "";
                    // The delegate is copied to a local first, so a handler removed between the
                    // null check and the call cannot cause a NullReferenceException.
                    GetParameterSendDelegate sendDelegate = GetParameterSend;
                    if(sendDelegate != null)
                        try
                        {
                            GetParameterSendEventArgs arg = new GetParameterSendEventArgs(sourceUri, Session);
                            sendDelegate(this, arg);
                            if (!String.IsNullOrEmpty(arg.Data))
                                content = arg.Data;
                        }
                        catch
                        { }
                    // Without a body, the header block ends with a blank line right after the
                    // Authorization header. With a body, Content-Type and Content-Length are
                    // added, and the body follows a blank line; "position" gives "Content-Length:
                    // 8". This request carries no User-Agent header.
                    string request = "GET_PARAMETER " + sourceUri + " RTSP/1.0" +
                        String.Format("\r\nCSeq: {0}", ++cseq) +
                        String.Format("\r\nSession: {0}", Session) +
                        (content.Length == 0 ? "\r\n" : String.Format("\r\nContent-Type: text/parameters\r\nContent-Length: {0}\r\n", content.Length)) +
                        GetAuthorizationHead("GET_PARAMETER") +
                        (content.Length > 0 ? "\r\n" + content : "") +
                        "\r\n";
                    Exception exc = null;
                    string responseText = "";
                    try
                    {
                        // For UDP the third argument is true and for TCP it is false, the same
                        // choice Pause makes.
                        responseText = GetSocket.SocketSendReceive(rtspSocket, request, transportProtocolType == NET_PROTOCOL_TYPE.UDP);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // The failure is published and also handed to GetParameterReceive
                        // handlers, while responseText stays empty.
                        exc = ex;
                        ExceptionManager.Publish(new RTSPCommandSendException("GET_PARAMETER", sourceUri, ex));
                    }
                    GetParameterReceiveDelegate receiveDelegate = GetParameterReceive;
                    if (receiveDelegate != null)
                        try
                        {
                            receiveDelegate(this, new GetParameterReceiveEventArgs(sourceUri, Session, responseText, exc));
                        }
                        catch
                        { }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Takes the first answer line containing "www-authenticate:" in any letter case. If no
        /// such line exists, the earlier authParams are kept. The result is true whenever
        /// parameters are available, but Open ignores it.
        /// </summary>
        private bool SelectWWWAuthenticateHead(string answer)
        {
            string[] list = answer.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string authHead = list.FirstOrDefault(s => s.ToLower().Contains("www-authenticate:"));
            if (!String.IsNullOrEmpty(authHead))
                authParams = Peldatro.Net.HttpAuthentication.ParseWWWAuthenticateHead(authHead);
            return authParams != null;
        }

        /// <summary>
        /// Until a challenge has been parsed, this returns an empty string. After that, every
        /// request, including GET_PARAMETER and TEARDOWN, gets a header computed from the
        /// connection string, the current sourceUri and the given method.
        /// </summary>
        private string GetAuthorizationHead(string method)
        {
            if (authParams == null)
                return "";
            return Peldatro.Net.HttpAuthentication.GetAuthorizationHead(authParams, sourceConString, sourceUri, method);
        }
        #endregion

        #region IDisposable

        #region IDisposableMembers

        /// <summary>
        /// Флаг, указывающий, был ли вызван IDispose()
        /// </summary>
        object isDisposed = false;

        #endregion

        /// <summary>
        /// Освобождает ресурсы, занятые отправителем RTSP
        /// </summary>
        public void Dispose()
        {
            // The unlocked check returns quickly on repeated calls; the second check inside the
            // lock stops two concurrent calls from both tearing down.
            if ((bool)isDisposed)
                return;
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
                isDisposed = true;
                // The timer is stopped before the socket closes so no new GET_PARAMETER starts.
                // The finally clears the field even if Stop or Dispose throws.
                if (getParameterTimer != null)
                    try
                    {
                        getParameterTimer.Stop();
                        getParameterTimer.Dispose();
                    }
                    finally
                    {
                        getParameterTimer = null;
                    }
                

                try
                {
                    // The client ports of both tracks are released together, and failures are
                    // ignored. The lists are cleared afterwards, so VideoClientPorts and
                    // AudioClientPorts then return empty lists.
                    NetUtils.ReleasePorts(videoClientPorts.Union(audioClientPorts));
                    videoClientPorts.Clear();
                    audioClientPorts.Clear();
                }
                catch
                {}

                if (rtspSocket != null)
                {
                    // TEARDOWN is sent only when a session id was obtained; a session that never
                    // completed SETUP just has its socket closed.
                    if (Session != string.Empty)
                    {
                        cseq++;
                        string request = "TEARDOWN " + sourceUri + " RTSP/1.0\r\nCSeq: " + cseq + "\r\n" + GetAuthorizationHead("TEARDOWN") + "Session: " + Session + "\r\n\r\n";
                        try
                        {
                            //посылаем в режиме после которого не закрываем соединение
                            GetSocket.SocketSendReceive(rtspSocket, request, false);
                        }
                        catch (Exception ex)
                        {
                            // Failure is published rather than thrown, so Dispose goes on to close
                            // the socket; the report names the remote address instead of the URI.
                            ExceptionManager.Publish(new RTSPCommandSendException("TEARDOWN", ((IPEndPoint)rtspSocket.RemoteEndPoint).Address.ToString(), ex));
                        }
                    }
                    try
                    {
                        try
                        {
                            // Shutdown and close errors are ignored. The finally nulls the field,
                            // so RtspSocket returns null afterwards and Play and Pause throw
                            // ConnectionNotExistsException.
                            rtspSocket.Shutdown(SocketShutdown.Both);
                            rtspSocket.Dispose();
                        }
                        catch { }
                    }
                    finally
                    {
                        rtspSocket = null;
                    }
                }
                if (log.IsDebugEnabled)
                    log.Debug(string.Format(LogMessages.Log_RtspSessionDispose, sourceConString != null ? sourceConString.ip : "---", rtspPort, endAddress));
            }
        }

        #endregion

    }

}
