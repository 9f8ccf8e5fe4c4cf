/*
 * Keeps an NVR device's channel list loaded on demand and talks to the device over HTTP with
 * built-in authentication retries. Reading Channels triggers Refresh on first use. Refresh clears
 * the list and calls Load under syncObject; Load connects through the device context and then
 * calls the overridable LoadConfiguration. ActualizeChannelsConfig updates existing channel items
 * from the context's camera and stream JSON answers. DevicesResponsesRecipient builds each
 * request, adds Authorization and Cookie headers from its shared authParams, and handles 401
 * challenges and HTML re-login pages before deserializing JSON or XML. Most other members of
 * DeviceConfiguration are virtual defaults that return empty, null or Unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using log4net;
using Peldatro.Camera;
using Peldatro.NVR;
using Peldatro.Net;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BDRSeries
{
    /// <summary>
    /// Представляет конфигурацию NVR-устройства
    /// </summary>
    internal class DeviceConfiguration : IDeviceConfiguration
    {
        #region Fields
        public const string NO_UPDATE_TEXT = "no update";

        /// <summary>
        /// Set once by the constructor; supplies the connection status, Connect, JSON requests and
        /// the connection string used in log messages and descriptor rows.
        /// </summary>
        protected CommonDeviceContextBDR nvrDeviceContext;
        /// <summary>
        /// Null until a load fills it, and reset to null at the start of every reload, so a failed
        /// load leaves it null.
        /// </summary>
        protected List<IChannelItem> channels = null;     
        #endregion

        #region Properties
        virtual public FirmwareVersion FirmwareVersion { 
            get;set;
        }

        public string DeviceModel { //#-3107
            get;set;
        }

        virtual public bool IsDefaultNetworkSettingsSupported{ 
            get{return false;}
        }

        /// <summary>
        /// The getter runs CheckLoadingRelevance first, so the first read connects and loads; it
        /// can still return null when that load fails.
        /// </summary>
        public List<IChannelItem> Channels {
            get {
                CheckLoadingRelevance();
                return channels;
            }

            protected set {
                channels = value;
            }
        }

        /// <summary>
        /// Standard RTSP and HTTP ports; subclasses override them for devices that use others.
        /// </summary>
        virtual public int RtspPort {
            get {return 554;}
        }

        virtual public int HttpPort {
            get {return 80;}
        }

        /// <summary>
        /// Builds a new list on every read, holding only active items, and is empty when Channels
        /// is null. A channel named Cam1 on host cam-host is listed as "NVR, Cam1 (cam-host)". The
        /// lock is re-entrant, so a Refresh started by the Channels getter on this thread does not
        /// deadlock.
        /// </summary>
        public List<ChannelInfo> ConnectedChannels {
            get {
                List<ChannelInfo> cha = new List<ChannelInfo>();

                lock (syncObject) {
                    if (Channels != null)
                    foreach (IChannelItem cha_ in Channels)
                        if (cha_.IsActive) {
                            cha.Add(
                                new ChannelInfo() {
                                    SequenceNumber = cha_.Number,
                                    ChannelName = string.Format("NVR, {0} ({1})", cha_.Name, cha_.Host)
                                }
                            );
                        }
                }

                return cha;
            }
        }

        #region time refreshing
        /// <summary>
        /// MinValue means no load has succeeded yet; it is set only after Load returns true.
        /// </summary>
        protected DateTime lastRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Guards the clear-and-load step in Refresh and the enumeration in ConnectedChannels, so
        /// readers never see a half-loaded list.
        /// </summary>
        protected object syncObject = new object();        
        #endregion time refreshing
        #endregion Properties

        /// <summary>
        /// Only stores the context; nothing is loaded until Channels is first read.
        /// </summary>
        public DeviceConfiguration(
          CommonDeviceContextBDR nvrDeviceComponent
        )
        { //#-3107
            nvrDeviceContext = nvrDeviceComponent;
        }

        virtual public void FillDeviceInfo() {
        }

        /// <summary>
        /// The name is derived from the model: model X16 gives "NVR-X16", and a null model gives
        /// "NVR-".
        /// </summary>
        virtual public void FillNetworkSettings(NVRNetworkSettings networkSettings)
        {
            networkSettings.CameraModel = this.DeviceModel;
            networkSettings.CameraName = string.Format("NVR-{0}", networkSettings.CameraModel);
        }

        /// <summary>
        /// These defaults report no command text, no options and no user level; device-specific
        /// subclasses override the ones they support.
        /// </summary>
        virtual public string GetRebootCommandText() {
            return "";
        }

        virtual public string GetSetDefaultParametersCommandText() {
            return "";
        }

        virtual public string GetNetworkRestartCommandText(IAMNetworkOptions modifiedNetworkOptions) {

            return "";
        }   
        
        virtual public IAMDefaultConnectOptions GetDefaultConnectOptions() {
            return null;
        }

        virtual public IAMNetworkOptions GetNetworkInfo() {
            return null;
        }

        virtual public void PlaybackStart(string playbackKey, DateTime initTime, int direction = 0, double speed = 1){
        }

        virtual public void ReleaseNetworkInfo() {
        }

        virtual public UserSecurityLevelType GetUserSecurityLevel(
          string username,
          int channel
        )
        {
            return UserSecurityLevelType.Unknown;
        }

        /// <summary>
        /// Loads only while no load has succeeded yet, so after a failure each read of Channels
        /// tries to connect again.
        /// </summary>
        virtual protected void CheckLoadingRelevance()
        {
           if (lastRefreshTime == DateTime.MinValue) //если еще ни разу не загружались
            {
                Refresh();
            }
        }

        virtual public List<FrameStream> GetFrameStreams(int channel, TimeSpanBound interval, DataTable descriptor) {
            return null;
        }

        /// <summary>
        /// With an interval and a prior success, a call made sooner than that interval returns at
        /// once. For example, with 5 minutes and a last load 2 minutes ago, nothing happens. With
        /// no interval, or before any success, it always reloads.
        /// </summary>
        virtual public void Refresh(TimeSpan? refreshInterval=default(TimeSpan?))
        {
            // The age check runs outside the lock, so two threads can both pass it and reload one
            // after the other.
            if (refreshInterval != null && lastRefreshTime != DateTime.MinValue) 
            {
                TimeSpan inter = DateTime.Now - lastRefreshTime;

                if (inter < refreshInterval)
                    return;
            }

            lock (syncObject) { // иначе доступ к конфигурации будет вестись
                // Cleared before Load so stale items are not kept alongside a new or failed load.
                Channels = null;                        // из нескольких потоков одновременно
                // The timestamp moves only on success, which keeps CheckLoadingRelevance retrying
                // after failures.
                if (Load()) //если конфигурация была успешно загружена
                    lastRefreshTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns false without connecting when the status is ConnectionError, Disconnected or
        /// Kill. Otherwise it calls Connect and requires Connected before running
        /// LoadConfiguration. A thread abort returns false, and any other exception is wrapped with
        /// the connection string.
        /// </summary>
        virtual protected bool Load ()
        {
           try {
                ConStatus congSt = nvrDeviceContext.ConnectionStatus;

                #region попытки подключения к устройству
                if (
                       congSt == ConStatus.ConnectionError   // В результате ошибки не совпадения аутентификации или таймаута попытки подключений установились ошибкой
                    || congSt == ConStatus.Disconnected         // В результате закрытия видеопотока вручную попытки подключений установились ошибкой
                    || congSt == ConStatus.Kill                 // Устанавливается в деструкторе объекта навсегда                    
                )
                    return false;

                // Connect is attempted on each load; only the status read afterwards decides
                // whether to continue.
                nvrDeviceContext.Connect();

                if (nvrDeviceContext.ConnectionStatus != ConStatus.Connected)
                    return false;
                #endregion попытки подключения к устройству

                LoadConfiguration();
                return true;

           } catch (System.Threading.ThreadAbortException) {
                return false; // прерывание попытки подключения пользователем
           } catch (Exception exc) 
           {
              throw new DeviceConfigurationLoadException(nvrDeviceContext != null ? nvrDeviceContext.NetworkSettings.conString : null, exc);
           }
        }

        
        /// <summary>
        /// Загружает данные, необходимые для работы NVR-устройства
        /// </summary>
        virtual protected void LoadConfiguration() {

        }
                          
        /// <summary>
        /// Only updates items already in channels and never adds new ones, so the list must be
        /// filled first. Any failure is logged as a warning instead of thrown, and a thread abort
        /// is ignored silently.
        /// </summary>
        protected void ActualizeChannelsConfig() {

            try
            {
                Dictionary<string, object> data = nvrDeviceContext.GetResponseJSONObject("/camera/camera_info_get", "GET") as Dictionary<string, object>;
                // The untyped deserializer gives objects as dictionaries and arrays as object[],
                // which is why these casts are used.
                if (data != null && data.Keys.Contains("camera")) {
                    object[] camerasInfo = data["camera"] as object[];
                    if (camerasInfo != null)
                        foreach (Dictionary<string, object> cameraInfo in camerasInfo) {
                            // A value such as "CH3" becomes channel 3. A non-numeric value throws,
                            // which ends the whole update through the outer catch.
                            int channel = Convert.ToInt32(Convert.ToString(cameraInfo["Channel"]).Replace("CH", ""));
                            // Camera entries whose number matches no existing item are skipped.
                            var channelItem = channels.Cast<IChannelItem>().Where(c => c.Number == channel).FirstOrDefault();
                            if (channelItem != null) {
                                channelItem.Update(cameraInfo);
                            }
                        }
                }

                Dictionary<string, object> streamsInfo = nvrDeviceContext.GetResponseJSONObject("/information/stream_info_get", "GET") as Dictionary<string, object>;

                if (streamsInfo != null)
                    foreach (string streamName in new string[] { "Main_Stream", "Sub_Stream" })
                    {
                        if (streamsInfo.Keys.Contains(streamName))
                        {
                            object[] streamsArr = streamsInfo[streamName] as object[];
                            if (streamsArr != null)
                                for (int channel = 0; channel < streamsArr.Length; channel++)
                                    if (channel < channels.Count)
                                        channels[channel].UpdateStream(streamName, (Dictionary<string, object>)streamsArr[channel]);
                        }
                        else
                            log.WarnFormat(Messages.Log_StreamnameNotFound, nvrDeviceContext.ConString.ip, nvrDeviceContext.ConString.port, streamName);//#-3455
                    }
            }
            catch (System.Threading.ThreadAbortException) { ; }
            catch (Exception exc) {
                // The warning itself is wrapped so that an error while building the message cannot
                // escape the method.
                try {
                    log.WarnFormat(Messages.Log_ChannelsConfigLoadFail, nvrDeviceContext.ConString != null ? string.Format("{0}:{1}({2})", nvrDeviceContext.ConString.ip, nvrDeviceContext.ConString.port, nvrDeviceContext.ConString.channel): "---", exc.UnitedMessage()); //#-3417
                } catch { }
            }
        }

        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); //#-3108

        #region конвертация даты и времени
        /// <summary>
        /// Unix epoch. Neither conversion adjusts the time zone, so the DateTime Kind is ignored.
        /// </summary>
        private readonly DateTime linuxStartTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// The cast truncates fractional seconds toward zero: epoch plus 1.9 seconds gives 1.
        /// </summary>
        public long ToLinuxTime(DateTime dateTime)
        {
            return (long)(dateTime - linuxStartTime).TotalSeconds;
        }

        /// <summary>
        /// The inverse of ToLinuxTime: 86400 gives the epoch plus one day.
        /// </summary>
        public DateTime FromLinuxTime(long linuxTime)
        {
            return linuxStartTime.AddSeconds(linuxTime);
        }
        #endregion конвертация даты и времени

        #region добавленияе элемента в коллекцию записей БВ
        /// <summary>
        /// Splits the bound into its low and high times for the main overload.
        /// </summary>
        protected void AddDescriptorRow(DataTable descriptor, int channel, string fileName, TimeSpanBound bound, RecordType recordType= RecordType.ServerRequest)
        {
            AddDescriptorRow(descriptor, channel, fileName, bound.lowBound, bound.highBound, recordType);
        }

        /// <summary>
        /// The descriptor must already have the FILENAME, DEVICEIP, CHANNEL, TIMETAG,
        /// CLOSE_TIMETAG, MOTIONDETECTION and DESTINATION columns. MOTIONDETECTION stores the
        /// numeric value of recordType.
        /// </summary>
        protected void AddDescriptorRow(DataTable descriptor, int channel, string fileName, DateTime timetag, DateTime closeTimetag, RecordType recordType = RecordType.ServerRequest)  
        {
            DataRow newRow = descriptor.NewRow();

            newRow["FILENAME"] = fileName;
            newRow["DEVICEIP"] = nvrDeviceContext.ConString.ip;
            newRow["CHANNEL"] = nvrDeviceContext.ConString.channel;
            newRow["TIMETAG"] = timetag;
            newRow["CLOSE_TIMETAG"] = closeTimetag;
            newRow["MOTIONDETECTION"] = (int)recordType;
            newRow["DESTINATION"] = "";
            // This overwrites the CHANNEL value set above, so the row keeps the channel argument.
            newRow["CHANNEL"] = channel;  //#-3686

            descriptor.Rows.Add(newRow);
        }
        #endregion добавленияе элемента в коллекцию записей БВ
    }

    #region обработка HTTP-запросов
    /// <summary>
    /// HTTP client for one device, holding its connection string, the stored authentication data
    /// and an optional MAC address used only in log text.
    /// </summary>
    public class DevicesResponsesRecipient {
        private ConString conString;
        /// <summary>
        /// Empty means requests go out without an Authorization header. It is filled from a
        /// WWW-Authenticate challenge, and a "cookie" entry is added from the first Set-Cookie of
        /// an OK response.
        /// </summary>
        private Dictionary<string, string> authParams = new Dictionary<string, string>();
        private byte[] macAddress;

        public INetworkTimeoutAggregator NetworkTimeouts { get; set; }
        
        public DevicesResponsesRecipient (
            ConString conString,
            INetworkTimeoutAggregator networkTimeouts = null,
            byte[] macAddress = null
        ) {
            this.conString = conString;
            NetworkTimeouts = networkTimeouts; 
            // A null aggregator falls back to MaximumDefault, so NetworkTimeouts is never null
            // after construction.
            if(NetworkTimeouts == null) NetworkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
            this.macAddress = macAddress;
        }

        /// <summary>
        /// After clearing, the next request goes out without credentials until the device
        /// challenges again.
        /// </summary>
        public void ClearAuthenticationParams() {
            lock(authParams) authParams.Clear();
            log.Debug(string.Format("Выполнена очистка параметров аутентификации"));
        }

        /// <summary>
        /// When the new connection string differs, the stored challenge and cookie are dropped so
        /// they are not sent to the new target; the return value tells whether anything changed.
        /// </summary>
        public bool ResetConnectParams(ConString conString) {
            bool paramsIsDifferent = this.conString != conString;            
            if(paramsIsDifferent) {
                this.conString = conString;
                authParams.Clear();
                log.Debug(string.Format("Обновлены параметры подключения к устройству"));
            }

            return paramsIsDifferent;
        }

        public object GetResponseJSONObject(string uri, string method = "GET", byte[] postContent = null, string contentType = @"text/plain") //#-5359
        {
            CameraResponse response = GetResponse(uri, method, postContent, contentType);
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Untyped result: JSON objects become Dictionary<string, object> and arrays become
            // object[].
            return serializer.DeserializeObject(response.BodyLinesStr);
        }

        /// <summary>
        /// Requires a "Code" key whose value matches "success" ignoring case. "Success" passes,
        /// "Fail" throws BadReturnCodeInDeviceResponseException, and a missing key throws
        /// DeviceResponseNotContainsReturnCodeException.
        /// </summary>
        public Dictionary<string, string> GetResponseJSON(string uri, string method = "GET", byte[] postContent = null, string contentType = @"text/plain") { //#-5359
            var returnObjectDictionary = GetResponseJSON<Dictionary<string, string>>(uri, method, postContent, contentType);

            const string conditionParameter = "Code";
            if(returnObjectDictionary.ContainsKey(conditionParameter) == false)
                throw new DeviceResponseNotContainsReturnCodeException(uri);

            string returnCode = returnObjectDictionary[conditionParameter];
            if(returnCode.ToLower() != "success")
                throw new BadReturnCodeInDeviceResponseException(uri, returnCode);

            return returnObjectDictionary;
        }

        public T GetResponseJSON<T>(string uri, string method = "GET", byte[] postContent = null, string contentType = @"text/plain") { //#-5359
            CameraResponse response = GetResponse(uri, method, postContent, contentType); 
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Deserialize<T>(response.BodyLinesStr);
        }

        /// <summary>
        /// XDocument.Parse throws when the body is not well-formed XML, for example on an HTML
        /// page.
        /// </summary>
        public XDocument GetResponseXML(string uri, string method = "GET", byte [] postContent = null, string contentType = @"text/plain"){
            return XDocument.Parse(GetResponse(uri, method, postContent, contentType).BodyLinesStr);
        }

        #region работа с GetResponse
        /// <summary>
        /// Sends one HTTP request and retries inside the same call. A 401 with WWW-Authenticate
        /// stores the new challenge and retries with no limit. An HTML page in the body counts as a
        /// lost session: it logs in once via /auth/login and retries. A second HTML page, or one in
        /// answer to /auth/login itself, throws UnsuccessfulDeviceAuthenticateException. Any exception
        /// aborts the pending request and is rethrown.
        /// </summary>
        public CameraResponse GetResponse(string uri, string method = "GET", byte [] postContent = null, string contentType = @"text/plain") {  //#-5349  //#-5359
            // Passed to CameraResponse; once set, it stays true for the rest of the call.
            bool authUsed = false;
            bool reauthRepeat = false;
            CameraResponse camResponse = null;
            System.Net.HttpWebRequest req = null;

            while (true) {
            try {
                // An empty IP throws before any request is built; the catch below finds req still
                // null on the first pass and only rethrows.
                if(string.IsNullOrEmpty(conString.ip))
                    throw new WrongIPAddressException("<>");

                req = HttpSource.GetWebRequest(string.Format(@"http://{0}{1}{2}", conString.ip, conString.port > 0 ? ":" + conString.port : "", uri), conString, NetworkTimeouts);

                lock(authParams) { // вставка Authorization-заголовка в запрос при наличии в authParams данных для этого
                    if(authParams.Keys.Count > 0) {
                        // The header is built from the stored challenge fields together with this
                        // uri and method. authUsed is set even when the header comes back empty.
                        string authorizationMessage = VideoSource.HttpAuthentication.GetAuthorizationHeadValue(authParams, conString, uri, method);
                        if(!string.IsNullOrEmpty(authorizationMessage))
                            req.Headers.Add(@"Authorization", authorizationMessage); //#-5251
                        authUsed = true;

                        if(authParams.ContainsKey(@"cookie"))
                            req.Headers.Add("Cookie", authParams[@"cookie"]);
                    }
                }

                #region GET-vs-POST //#-5038
                // GET keeps the request's default method. A body is written only for POST with
                // content, and the content type, length and no-buffering settings are set before
                // the stream is written.
                if (method.ToUpper() != @"GET") {
                    req.Method = method;

                    if(method.ToUpper() == @"POST" && postContent != null) {
                        req.ContentType = contentType;
                        req.AllowWriteStreamBuffering = false;
                        req.ServicePoint.Expect100Continue = false;
                        req.KeepAlive = true; 
                        req.ContentLength = postContent.Length;
                        req.GetRequestStream().Write(postContent, 0, postContent.Length);
                    }
                }
                #endregion GET-vs-POST

                log.DebugFormat(@"Выполнение {0}-запроса: {1}, наличие аутентификации: {2}", method, req.Address, authParams.Keys.Count > 0);

                camResponse = new CameraResponse(req, null, 0, authUsed);
                // A 401 without WWW-Authenticate falls through to the checks below and is returned
                // to the caller as it is.
                if(camResponse.ResponseCode == System.Net.HttpStatusCode.Unauthorized) { //#-5038
                    if(camResponse != null && camResponse.ResponseHeaders.ContainsKey(@"WWW-Authenticate")) { //#-5038
                        // Replaces the whole dictionary with the parsed challenge, which also
                        // discards any stored cookie.
                        lock(authParams) authParams = VideoSource.HttpAuthentication.ParseWWWAuthenticateHead(camResponse.ResponseHeaders[@"WWW-Authenticate"]);
                        log.Debug(@"Устройство отказало в подключении и вернуло параметры аутентификации");

                        authUsed = true;
                        continue;
                    }
                }

                // Only the first HTML page triggers a re-login. reauthRepeat stays true for the
                // rest of this call, so the second one throws, as does one in answer to the login.
                if(camResponse.BodyLinesStr.Contains("<html>") && camResponse.BodyLinesStr.Contains(@"</html>")) {
                    if(!reauthRepeat && uri != "/auth/login") {
                        log.Warn(string.Format(Messages.Log_DeviceReAuthenticate, conString.ip, conString.port, conString.channel, macAddress != null ? MACAddress.MacAddressToString(macAddress, @":") : "---")); //#-5465  //#-6467
                        lock(authParams) authParams.Clear();
                        // Re-enters GetResponse through GetResponseJSON. Because that uri is
                        // /auth/login, an HTML answer there throws instead of looping, and a Code
                        // other than success throws too.
                        GetResponseJSON("/auth/login", "GET"); //#-5439
                        reauthRepeat = true;
                        continue;
                    } else
                        throw new UnsuccessfulDeviceAuthenticateException(conString, macAddress);
                }

                // A cookie is stored only while none is held; later Set-Cookie values are ignored
                // until authParams is cleared. "session=abc; path=/" stores "session=abc".
                if(camResponse.ResponseCode == System.Net.HttpStatusCode.OK) { 
                    lock(authParams)
                        if(!authParams.ContainsKey(@"cookie")) {
                            if(camResponse.ResponseHeaders.ContainsKey(@"Set-Cookie")) {
                                string [] arr = camResponse.ResponseHeaders[@"Set-Cookie"].Split(new char [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                if(arr.Length > 0) {
                                    authParams.Add(@"cookie", arr[0]);
                                    log.Debug("Из ответа устройства извлечено и затарено значение cookie");
                                }
                            }
                        }
                }

                return camResponse;

            } catch {
                // Aborts the request of the current attempt before rethrowing, so a failed call
                // does not leave the connection pending.
                if(req != null)
                    req.Abort();

                throw;
            }
            }
        }
        #endregion работа с GetResponse

        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); //#-3108
    }
    #endregion обработка HTTP-запросов
}
