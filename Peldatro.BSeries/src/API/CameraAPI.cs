/*
 * Implements audio, two-way talk, motion detection, PTZ, on-screen text and video encoding control
 * for the camera, mostly through CGI requests built from the connection string and in one path
 * through DirectSDK server-config calls. The audio and talk methods share audioLockObject together
 * with the isAudioEnabled, isTalkEnabled and talkHandler state, and they skip work while
 * _needReboot is set or status is Rebooting. The video setters turn profile options into one set
 * request and set _needReboot when it is accepted; when connected they then notify listeners and
 * call DisconnectAndStartWaitingForAvialability. For the CGI requests, a non-200 status or a body
 * containing "Request failed" makes getters throw CameraErrorResponseException and makes setters
 * return HHERR_CODE.NOT_EXIST.
 */
using System;
using VideoSource;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net;
using Peldatro.Net;
using System.Threading;
using Peldatro.Camera.TalkHandler;
using Peldatro.WebSourceView;
using Peldatro.BSeries.SDK.Definitions;
using System.Reflection;
using System.Timers;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Класс камер с API
    /// </summary>
    [Serializable]
    public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters, ITransmittedParameters
    {
        /// <summary>
        /// Created on demand in StartOutAudio and dropped (set to null) by StopOutAudio or by a
        /// failed start; it is excluded from serialization, so a deserialized camera has no talk
        /// session.
        /// </summary>
        [NonSerialized]
        protected ITalkHandler talkHandler;
        /// <summary>
        /// Cached strategy that MotionDetectorFunctions rebuilds whenever the camera model or
        /// firmware version changes; it is not serialized.
        /// </summary>
        [NonSerialized]
        private IMotionDetectorFunctions motionDetectorFunctions;
        [NonSerialized]
        private System.Timers.Timer fileUploadProgressTimer;
        [NonSerialized]
        private bool updateInProgress;

        private bool disposed = false;

        #region Audio

        /// <summary>
        /// Запускает фильтр аудио
        /// </summary>
        /// <returns> 0 в случае успеха</returns>
        public override int StartAudio()
        {
            // The lock is shared with StopAudio and the talk methods; C# locks are reentrant, so
            // StartOutAudio can call StartAudio and StopOutAudio while it already holds the lock.
            lock (audioLockObject)
            {
                RegulateAudioOnState();

                // While a settings change still awaits a reboot, or the device is rebooting,
                // success is reported but isAudioEnabled is left unchanged.
                if (_needReboot || status == ConStatus.Rebooting)
                {
                    return (int)HHERR_CODE.HHERR_NOERROR;
                }
                isAudioEnabled = true;

                return (int)HHERR_CODE.HHERR_NOERROR;
            }
        }

        /// <summary>
        /// Останавливает фильтр аудио
        /// </summary>
        /// <returns>0 в случае успеха</returns>
        public override int StopAudio()
        {
            lock (audioLockObject)
            {
                // Only clears the flag; an active talk handler is not stopped here.
                isAudioEnabled = false;

                return (int)HHERR_CODE.HHERR_NOERROR;
            }
        }

        /// <summary>
        /// Запускает функцию разговора через камеру
        /// </summary>
        /// <returns>0 в случае успеха</returns>
        public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
        {
            lock (audioLockObject)
            {
                // Talk requires a live connection; any other status returns -1 rather than an
                // HHERR_CODE value.
                if (status != ConStatus.Connected) return -1;
                RegulateAudioOnState();

                if (_needReboot || status == ConStatus.Rebooting)
                {
                    return (int)HHERR_CODE.HHERR_NOERROR;
                }

                try
                {
                    // A restart first does a full stop, which disposes and nulls the old handler
                    // and clears isAudioEnabled, so the subscriptions below are made on a fresh
                    // handler.
                    if (isTalkEnabled || talkHandler != null)
                    {
                        StopOutAudio();
                    }

                    // If GetTalkHandler yields null, no handler is started, but talk is still
                    // marked enabled below.
                    if (talkHandler == null) talkHandler = GetTalkHandler();

                    if (talkHandler != null)
                    {
                        talkHandler.SetFrameProviderFactory(frameProviderFactory);
                        // Event removal matches by delegate equality, so the -= calls elsewhere
                        // detach these handlers even though they create new delegate objects.
                        talkHandler.AsyncError += new EventHandler<TalkHandlerErrorEventArgs>(talkHandler_AsyncError);
                        talkHandler.RawFrameReceived += new EventHandler<TalkHandlerFrameEventArgs>(talkHandler_RawFrameReceived);
                        talkHandler.Start(streamInfo);
                    }
                    // Talk also needs audio on; after a restart the stop above has cleared
                    // isAudioEnabled, so this branch runs in that case.
                    if (!isAudioEnabled) StartAudio();
                    isTalkEnabled = true;
                }
                catch (TalkInitException)
                {
                    // A TalkInitException passes through unchanged, so it is not wrapped a second
                    // time.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure detaches and disposes the half-started handler and ignores
                    // errors from that teardown; the handler is then nulled so the next start
                    // builds a new one.
                    if (talkHandler != null)
                    {
                        try
                        {
                            talkHandler.AsyncError -= new EventHandler<TalkHandlerErrorEventArgs>(talkHandler_AsyncError);
                            talkHandler.RawFrameReceived -= new EventHandler<TalkHandlerFrameEventArgs>(talkHandler_RawFrameReceived);

                            talkHandler.Dispose();
                        }
                        catch { }
                        finally
                        {
                            talkHandler = null;
                        }
                    }

                    throw new TalkInitException(_conString, ex);
                }

                return (int)HHERR_CODE.HHERR_NOERROR;
            }
        }

        /// <summary>
        /// Останавливает функцию разговора через камеру
        /// </summary>
        /// <returns>0 в случае успеха</returns>
        public override int StopOutAudio()
        {
            lock (audioLockObject)
            {
                // Both flags are cleared before disposal, so the camera counts as stopped even if
                // disposing throws; the finally block also drops the handler reference in that
                // case.
                isAudioEnabled = false;
                isTalkEnabled = false;

                try
                {
                    if (talkHandler != null)
                    {
                        talkHandler.AsyncError -= new EventHandler<TalkHandlerErrorEventArgs>(talkHandler_AsyncError);
                        talkHandler.RawFrameReceived -= new EventHandler<TalkHandlerFrameEventArgs>(talkHandler_RawFrameReceived);

                        talkHandler.Dispose();
                    }
                }
                catch (SDKFunctionCallException ex)
                {
                    // Failures of SDK calls are published to the exception manager before they are
                    // wrapped; other errors are only wrapped.
                    ExceptionManager.Publish(ex);
                    throw new TalkStopException(_conString, ex);
                }
                catch (Exception ex)
                {
                    throw new TalkStopException(_conString, ex);
                }
                finally
                {
                    talkHandler = null;
                }

                return (int)HHERR_CODE.HHERR_NOERROR;
            }
        }

        private void talkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
        {
            // Forwards asynchronous handler errors to the camera's listeners, wrapped in a
            // TalkProcessException that carries the connection string.
            OnAsyncCallException(this, new ExceptionDescription("talkHandler_Error", new TalkProcessException(this.conString, e.Error)));
        }

        private void talkHandler_RawFrameReceived(object sender, TalkHandlerFrameEventArgs e)
        {
            // The bytes are copied into a new array, so the listener's buffer does not share
            // storage with e.Frame.
            CapturedAudioFrame frame = new CapturedAudioFrame();
            frame.AudioData = new byte[e.Frame.Length];
            Array.Copy(e.Frame, frame.AudioData, e.Frame.Length);
            OnCapitureAudioFrameRecived(this, frame);
        }

        #endregion Audio

        #region Motion

        /// <summary>
        /// Интерфейс работы с детектором движения
        /// </summary>
        public IMotionDetectorFunctions MotionDetectorFunctions
        {
            get
            {
                // The strategy depends on model and firmware, so a change in either replaces it;
                // the maximum video resolution is taken from the first profile.
                if (motionDetectorFunctions == null ||
                    motionDetectorFunctions.DeviceModel != _camModel ||
                    motionDetectorFunctions.FirmwareVersion != _FirmwareVersion)
                {
                    motionDetectorFunctions = Factory.CreateMotionDetectorStrategy(this);

                    motionDetectorFunctions.MaxVideoResolution = ((BSeriesProfile)Profiles[0]).ProfileOptions.Resolution;
                }
                // A change of connection string alone only updates the existing strategy and does
                // not rebuild it.
                if (motionDetectorFunctions.ConnectionString != _conString)
                {
                    motionDetectorFunctions.ConnectionString = _conString;
                }

                return motionDetectorFunctions;
            }
        }
        
        #endregion

        #region PTZ

        /// <summary>
        /// Реализация функционала PTZ
        /// </summary>
        public override IAMPTZ ptzCtrl
        {
            get
            {
                // Created lazily on first access and reused afterwards; this getter never rebuilds
                // it.
                if (_ptzCtrl == null)
                {
                    _ptzCtrl = getPtzCtrl();
                }

                return _ptzCtrl;
            }
        }

        #endregion PTZ

        #region DirectSDK

        private DVS_Parameter_New getDVSParameterNew()
        {
            DVS_Parameter_New dvsParameter;
            // Fetches the whole parameter block in one call and returns the out value as it is.
            DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER_NEW, out dvsParameter);
            return dvsParameter;
        }

        private VideoSource.HHERR_CODE setVideoConfigNew(VIDEO_CONFIG_NEW value)
        {
            // Writes the video config for the connection's channel; this method itself reports
            // HHERR_NOERROR whenever SetServerConfig returns.
            DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_CONFIG_NEW, value, _conString.channel);
            return HHERR_CODE.HHERR_NOERROR;
        }

        #endregion DirectSDK

        #region Device Info

        protected override bool IsIntermediateFirmware(BSeriesSystemOptions config)
        {
            // Firmware whose version suffix is "T", or a device that reports the generic model
            // string, counts as intermediate firmware.
            return new BSeriesFirmwareVersion(config.SysVer).Suffix == "T" || config.SysModel == "B series";
        }

        protected override bool IsDeviceTypeChange(BSeriesSystemOptions config)
        {
            // Beyond the base checks, the device type also counts as changed when a non-API model
            // that is ZenroRel-compatible reports ZenroRel as enabled.
            return base.IsDeviceTypeChange(config) || (!BCamModels.IsDeviceAPI(config.SysModel) && BCamModels.IsDeviceZenroRelCompatible(config.SysModel, true) && config.ZenroRelEnabled);
        }

        protected override IAMTextOverlay GetOSDConfigHardware()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;

            IAMTextOverlay overlay = new TextOverlay();

            try
            {
                // Reads the text overlay settings of this channel with a get request to
                // textoverlay_cgi.
                request = HttpSource.GetWebRequest(string.Format(@"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                    _conString.HttpHost, "textoverlay_cgi", "get", _conString.login, _conString.password, _conString.channel),
                    _conString, NetworkTimeouts);

                response = new CameraResponse(request);

                if (response.ResponseCode != HttpStatusCode.OK ||
                    response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    // Newlines in the body are flattened into spaces, so the error message stays
                    // on one line.
                    throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
                }

                // Each key is optional, and a missing key leaves the TextOverlay default.
                // Visibility values are parsed as integers and any nonzero value means true, so
                // "1" gives true and "0" gives false; a non-numeric value throws.
                string key = string.Empty;
                key = "title";
                if (response.BodyLines.Contains(key)) { overlay.Title = response.BodyLines[key].ToString(); }
                key = "titlevalue";
                if (response.BodyLines.Contains(key)) { int res = Convert.ToInt32(response.BodyLines[key].ToString()); overlay.IsVisibleTitle = Convert.ToBoolean(res); }
                key = "datevalue";
                if (response.BodyLines.Contains(key)) { int res = Convert.ToInt32(response.BodyLines[key].ToString()); overlay.IsVisibleDate = Convert.ToBoolean(res); }
                key = "timevalue";
                if (response.BodyLines.Contains(key)) { int res = Convert.ToInt32(response.BodyLines[key].ToString()); overlay.IsVisibleTime = Convert.ToBoolean(res); }
                key = "weekvalue";
                if (response.BodyLines.Contains(key)) { int res = Convert.ToInt32(response.BodyLines[key].ToString()); overlay.IsVisibleWeek = Convert.ToBoolean(res); }
                key = "bitratevalue";
                if (response.BodyLines.Contains(key)) { int res = Convert.ToInt32(response.BodyLines[key].ToString()); overlay.IsVisibleBitrate = Convert.ToBoolean(res); }
                key = "color";
                // Color must convert to a byte (0 to 255); a value such as "300" makes the
                // conversion throw.
                if (response.BodyLines.Contains(key)) { overlay.Color = Convert.ToByte(response.BodyLines[key]); }
            }
            catch (Exception ex)
            {
                // On any failure the pending request is aborted with the response before the
                // exception propagates.
                if (request != null) request.Abort(response);

                throw ex;
            }

            return overlay;
        }

        protected override HHERR_CODE SetOSDConfigHardware(IAMTextOverlay value)
        {
            HttpWebRequest request = null;
            CameraResponse response = null;

            HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;

            try
            {
                string url = string.Format(@"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                    _conString.HttpHost, "textoverlay_cgi", "set",
                    _conString.login, _conString.password, _conString.channel);

                
                // The set request carries only the parameters that the model's text-overlay
                // capabilities mark as supported.
                var cap = Support.TextOverlayStandart.Distribute(_camModel, "");
                
                // The title is percent-escaped and a null title is sent as empty; the boolean
                // flags are sent as 1 or 0 through Convert.ToByte.
                if (cap.TitleSupported) { url += string.Format("&Title={0}", Uri.EscapeDataString(value.Title ?? string.Empty)); }
                if (cap.IsVisibleTitleSupported) { url += string.Format("&TitleValue={0}", Convert.ToByte(value.IsVisibleTitle)); }
                if (cap.IsVisibleDateSupported) { url += string.Format("&DateValue={0}", Convert.ToByte(value.IsVisibleDate)); }
                if (cap.IsVisibleTimeSupported) { url += string.Format("&TimeValue={0}", Convert.ToByte(value.IsVisibleTime)); }
                if (cap.IsVisibleWeekSupported) { url += string.Format("&WeekValue={0}", Convert.ToByte(value.IsVisibleWeek)); }
                if (cap.IsVisibleBitrateSupported) { url += string.Format("&BitrateValue={0}", Convert.ToByte(value.IsVisibleBitrate)); }
                if (cap.ColorSupported) { url += string.Format("&Color={0}", value.Color); }

                request = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
                response = new CameraResponse(request);

                // Unlike the getter, a rejected set is reported as NOT_EXIST and not as an
                // exception.
                if (response.ResponseCode != HttpStatusCode.OK ||
                    response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    ret = HHERR_CODE.NOT_EXIST;
                }
            }
            catch (Exception ex)
            {
                if (request != null) request.Abort(response);
                throw ex;
            }

            return ret;
        }
        #endregion Device Info

        #region Video

        protected override DeviceProfiles GetAvaliableProfiles()
        {
            return getAvaliableProfiles();
        }

        private DeviceProfiles getAvaliableProfiles()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;

            DeviceProfiles profiles = new DeviceProfiles(conString, preferredProfileSearchParams);

            // A model without video input gets an empty profile list, and no request is made.
            if (!CamSupportFunctions.VideoInSupported)
            {
                return profiles;
            }

            try
            {
                request = HttpSource.GetWebRequest(string.Format(@"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                        _conString.HttpHost, "videocoding_cgi", "get",
                        _conString.login, _conString.password, _conString.channel),
                        _conString, NetworkTimeouts);
                response = new CameraResponse(request);

                if (response.ResponseCode != HttpStatusCode.OK ||
                    response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
                }

                // One videocoding_cgi response holds the settings of every profile; each key in
                // AvaliableKeys builds its own BSeriesProfile from the same body lines.
                foreach (var s in AvaliableKeys)
                {
                    BSeriesProfile videoOptions = new BSeriesProfile(s);
                    videoOptions.CreateProfile(response.BodyLines);

                    profiles.Add(videoOptions);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Failures other than a thread abort abort the request and are wrapped in a
                // CameraParamsReceptionException.
                if (request != null) request.Abort(response);

                throw new CameraParamsReceptionException(_conString, "getAvaliableProfiles", ex);
            }

            return profiles;
        }
        
        /// <summary>
        /// Возвращает текущую конфигурацию запущенного на сервере видео-процесса
        /// </summary>
        /// <returns>Текущая конфигурация видео-процесса</returns>
        public override IAMVideoOptions GetVideoConfig()
        {
            BSeriesVideoOptions cfg = new BSeriesVideoOptions();

            try
            {
                // Goes through the overridable GetAvaliableProfiles; with this class's
                // implementation, each call queries the device again.
                var profiles = GetAvaliableProfiles();

                foreach (BSeriesProfile profile in profiles)
                {
                    // Names are localized on every profile, but only the profile whose key equals
                    // the connection's ProfileKey is returned; if none matches, the newly
                    // constructed default options are returned.
                    profile.Name = BSeriesProfile.GetLocalizedNameForKey(profile.ProfileKey);

                    if (profile.ProfileKey == _conString.ProfileKey)
                    {
                        cfg = profile.ProfileOptions;
                    }
                }
            }            
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetVideoConfig", ex);
            }

            return cfg;
        }

        /// <summary>
        /// Задаёт конфигурацию запущенного на сервере видео-процесса
        /// </summary>
        /// <param name="opt">Конфигурация видео-процесса</param>
        /// <returns>Возвращает <see cref="HHERR_CODE.OK"/> если выставление режимов прошло успешно</returns>
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            return setVideoConfig(opt);
        }

        private HHERR_CODE setVideoConfig(IAMVideoOptions opt)
        {
            if (opt == null)
            {
                throw new ArgumentNullException();
            }

            // Changing the encoding is limited to the Administrator security level.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            HttpWebRequest request = null;
            CameraResponse response = null;
            var ret = HHERR_CODE.HHERR_NOERROR;

            try
            {
                // The options must be BSeriesVideoOptions; any other implementation fails this
                // cast, and the failure surfaces as a CameraParamsSetException.
                var iP = (BSeriesVideoOptions)opt;

                // CGI parameters are numbered from 1, while profile keys start at 0: ProfileKey
                // "0" gives suffix "1", which yields names such as EncType1 and Resolution1.
                var key = (Convert.ToInt32(_conString.ProfileKey) + 1).ToString();
                
                var url = string.Format(@"http://{0}/cgi-bin/videocoding_cgi?action=set&user={1}&pwd={2}&channel={3}",
                        _conString.HttpHost, _conString.login, _conString.password, _conString.channel);

                var tvsystem = GetTVSystem();
                // Capabilities depend on model, TV system, profile index and firmware; the
                // requested resolution is passed only for main profile "0", and null is passed for
                // the others.
                var videocodingCaps = Support.VideoCodingStandart.Distribute(
                    _camModel, 
                    tvsystem, 
                    Convert.ToUInt32(_conString.ProfileKey), 
                    _conString.ProfileKey == "0" ? iP.Resolution : null,
                    FirmwareVersion as BSeriesFirmwareVersion);

                // Each parameter is appended only when its capability is supported; an unsupported
                // capability or an unlisted format is left out without an error.
                if (videocodingCaps.VideoFormatSupported)
                {
                    switch (iP.VideoFormat)
                    {
                        case StreamFormat.H264:
                            url += string.Format("&EncType{0}={1}", key, "H.264");
                            break;
                        case StreamFormat.H265:
                            url += string.Format("&EncType{0}={1}", key, "H.265");
                            break;
                        case StreamFormat.MJPEG:
                            url += string.Format("&EncType{0}={1}", key, "MJPEG");
                            break;
                    }
                }
                if (videocodingCaps.ResolutionSupported)
                {
                    // The resolution is checked against the options' own PossibleResolution string
                    // when it is present and otherwise against the capability list; the string
                    // check is a substring search.
                    if (string.IsNullOrEmpty(iP.PossibleResolution) ? 
                        videocodingCaps.ResolutionAvailable.Contains(iP.ResolutionRepresentation) :
                        iP.PossibleResolution.Contains(iP.ResolutionRepresentation))
                    {
                        // The device expects '*' as the separator, so "1920x1080" is sent as
                        // "1920*1080".
                        url += string.Format("&Resolution{0}={1}", key, iP.ResolutionRepresentation.Replace('x', '*'));
                    }
                }
                if (videocodingCaps.RateControlSupported)
                {
                    switch (iP.RateControl)
                    {
                        case RateControl.CBR:
                            url += string.Format("&BitflowType{0}={1}", key, "CBR");
                            break;

                        case RateControl.VBR:
                            url += string.Format("&BitflowType{0}={1}", key, "VBR");
                            break;
                    }
                }
                // Numeric values outside the capability range, as judged by IsValueValid, are
                // dropped and not clamped.
                if (videocodingCaps.KeyIntervalSupported &&
                    ((int)iP.KeyInterval).IsValueValid(videocodingCaps.KeyIntervalMin, videocodingCaps.KeyIntervalMax))
                {
                    url += string.Format("&KeyInterval{0}={1}", key, iP.KeyInterval);
                }
                if (videocodingCaps.BitrateSupported &&
                    ((int)iP.Bitrate).IsValueValid(videocodingCaps.BitrateMin, videocodingCaps.BitrateMax))
                {
                    url += string.Format("&NormalBitrate{0}={1}", key, iP.Bitrate);
                }
                if (videocodingCaps.FramerateSupported &&
                    iP.FrameRate.IsValueValid(videocodingCaps.FramerateMin, videocodingCaps.FramerateMax))
                {
                    // The frame rate of the second profile (key "2") on an NTSC system is sent
                    // only from third-generation firmware on; with older firmware FrameRate2 is
                    // omitted, while FrameRate1 is still sent.
                    if (key != "2" || tvsystem != TVSystem.NTSC ||
                        _FirmwareVersion >= BCamModels.FirmwareVersion3Gen)
                        url += string.Format("&FrameRate{0}={1}", key, iP.FrameRate);
                }
                if (videocodingCaps.QualitySupported || videocodingCaps.DeviationSupported)
                {
                    // Quality is stored zero-based but sent one-based, so Quality 0 becomes
                    // ImageQuality=1; it is sent when either quality or deviation is supported,
                    // with no range check.
                    url += string.Format("&ImageQuality{0}={1}", key, (iP.Quality + 1));
                }

                request = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
                response = new CameraResponse(request);

                // A rejected request yields NOT_EXIST; an accepted one sets _needReboot so the new
                // settings are applied through a reboot.
                if (response.ResponseCode != HttpStatusCode.OK ||
                    response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    ret = HHERR_CODE.NOT_EXIST;
                }
                else
                {
                    _needReboot = true;
                }

                // Only a connected camera stores a clone in the current profile, notifies
                // listeners and starts the disconnect-and-wait cycle, and only then is _needReboot
                // cleared; when not connected the flag stays set, and StartAudio and StartOutAudio
                // then skip their work.
                if (status == ConStatus.Connected && ret == HHERR_CODE.HHERR_NOERROR)
                {
                    ((BSeriesProfile)Profiles.Current).ProfileOptions = (BSeriesVideoOptions)iP.Clone();

                    SendCameraSettingsChanged(((BSeriesProfile)Profiles.Current).ProfileOptions);
                    if (_needReboot)
                    {
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                ret = HHERR_CODE.NOT_EXIST;
            }
            catch (Exception ex)
            {
                if (request != null) request.Abort(response);
                // Other failures abort the request and are wrapped in CameraParamsSetException.
                throw new CameraParamsSetException(_conString, "SetVideoConfig", ex);
            }

            return ret;
        }

        /// <summary>
        /// Задаёт конфигурации видео-процессов на сервере
        /// </summary>
        /// <param name="opt">Конфигурации видео-процессов</param>
        /// <returns>Возвращает <see cref="HHERR_CODE.OK"/> если выставление режимов прошло успешно</returns>
        public HHERR_CODE SetVideoConfigAll(DeviceProfiles opt)
        {
            // The five listed models are configured through the DirectSDK server config, and all
            // other models through the videocoding_cgi HTTP interface.
            if (!_camModel.In(new string[] { "B2250", "B4230", "B4230RVZ", "B4230RCVZ", "B5650" }))
            {
                return setVideoConfigAll(opt);
            }
            else
            {
                return setVideoConfigAllThroughSDK(opt);
            }
        }

        private HHERR_CODE setVideoConfigAll(DeviceProfiles opt)
        {
            // An empty collection is rejected in the same way as null, with ArgumentNullException.
            if (opt == null || opt.Count == 0)
            {
                throw new ArgumentNullException();
            }

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            HttpWebRequest request = null;
            CameraResponse response = null;
            var ret = HHERR_CODE.HHERR_NOERROR;

            try
            {
                var url = string.Format(@"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                        _conString.HttpHost, "videocoding_cgi", "set",
                        _conString.login, _conString.password, _conString.channel);

                var tvsystem = GetTVSystem();
                // The default profile drives the checks for every profile: its resolution goes to
                // each capability query, and resIdx is that resolution's position in its
                // comma-separated PossibleResolution. With "1920x1080,1280x720" and a default of
                // 1280x720, resIdx is 1; without a default profile, First throws and the call
                // fails with CameraParamsSetException.
                var od = ((BSeriesProfile)opt.First(item => item.IsDefaultProfileKey)).ProfileOptions;
                var resolutionDef = od.Resolution;
                var resIdx = Array.IndexOf(od.PossibleResolution.Split(','), resolutionDef.Representation);

                // All profiles are appended to one URL, so the device gets a single set request
                // that covers every stream.
                foreach (BSeriesProfile profile in opt)
                {
                    string key = (Convert.ToInt32(profile.ProfileKey) + 1).ToString();

                    var tmpOptions = profile.ProfileOptions;

                    var videocodingCaps = Support.VideoCodingStandart.Distribute(
                        _camModel, 
                        tvsystem, 
                        Convert.ToUInt32(profile.ProfileKey), 
                        resolutionDef,
                        FirmwareVersion as BSeriesFirmwareVersion);

                    if (videocodingCaps.VideoFormatSupported)
                    {
                        switch (tmpOptions.VideoFormat)
                        {
                            case StreamFormat.H264:
                                url += string.Format("&EncType{0}={1}", key, "H.264");
                                break;
                            case StreamFormat.H265:
                                url += string.Format("&EncType{0}={1}", key, "H.265");
                                break;
                            case StreamFormat.MJPEG:
                                url += string.Format("&EncType{0}={1}", key, "MJPEG");
                                break;
                        }
                    }
                    if (videocodingCaps.ResolutionSupported)
                    {
                        // When a profile has an alternative list at index resIdx, its resolution
                        // must appear in AlternativePossibleResolutions[resIdx]; with resIdx 1 the
                        // second list applies. Otherwise the same PossibleResolution or capability
                        // check as in setVideoConfig is used.
                        if ((tmpOptions.AlternativePossibleResolutions != null && resIdx >= 0 &&
                             tmpOptions.AlternativePossibleResolutions.Count > resIdx) ?
                             tmpOptions.AlternativePossibleResolutions[resIdx].Contains(tmpOptions.Resolution) :

                            (string.IsNullOrEmpty(tmpOptions.PossibleResolution) ?
                            videocodingCaps.ResolutionAvailable.Contains(tmpOptions.ResolutionRepresentation) :
                            tmpOptions.PossibleResolution.Contains(tmpOptions.ResolutionRepresentation)))
                        {
                            url += string.Format("&Resolution{0}={1}",
                                key, tmpOptions.ResolutionRepresentation.Replace('x', '*'));
                        }
                    }
                    if (videocodingCaps.RateControlSupported)
                    {
                        switch (tmpOptions.RateControl)
                        {
                            case RateControl.CBR:
                                url += string.Format("&BitflowType{0}={1}", key, "CBR");
                                break;

                            case RateControl.VBR:
                                url += string.Format("&BitflowType{0}={1}", key, "VBR");
                                break;
                        }
                    }
                    if (videocodingCaps.KeyIntervalSupported && 
                        ((int)tmpOptions.KeyInterval).IsValueValid(videocodingCaps.KeyIntervalMin, videocodingCaps.KeyIntervalMax))
                    {
                        url += string.Format("&KeyInterval{0}={1}", key, tmpOptions.KeyInterval);
                    }
                    if (videocodingCaps.BitrateSupported &&
                        ((int)tmpOptions.Bitrate).IsValueValid(videocodingCaps.BitrateMin, videocodingCaps.BitrateMax))
                    {
                        url += string.Format("&NormalBitrate{0}={1}", key, tmpOptions.Bitrate);
                    }
                    if (videocodingCaps.FramerateSupported &&
                        tmpOptions.FrameRate.IsValueValid(videocodingCaps.FramerateMin, videocodingCaps.FramerateMax))
                    {
                        // Same NTSC rule for the second profile as in setVideoConfig, except that
                        // one firmware version, compared exactly, is also excluded.
                        if (key != "2" || tvsystem != TVSystem.NTSC ||
                            (_FirmwareVersion >= BCamModels.FirmwareVersion3Gen && _FirmwareVersion != (FirmwareVersion)new BSeriesFirmwareVersion("3.1.0.0.1.16")))
                            url += string.Format("&FrameRate{0}={1}", key, tmpOptions.FrameRate);
                    }
                    if (videocodingCaps.QualitySupported || videocodingCaps.DeviationSupported)
                    {
                        url += string.Format("&ImageQuality{0}={1}", key, (tmpOptions.Quality + 1));
                    }
                }

                request = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
                response = new CameraResponse(request);

                if (response.ResponseCode != HttpStatusCode.OK ||
                    response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    ret = HHERR_CODE.NOT_EXIST;
                }
                else
                {
                    _needReboot = true;
                }

                if (ret == HHERR_CODE.HHERR_NOERROR)
                {
                    // Listeners are notified with the profile that matches the connection's
                    // ProfileKey, if one exists; unlike setVideoConfig, Profiles.Current is not
                    // replaced here.
                    var od2 = (BSeriesProfile)opt.Find(x => x.ProfileKey == _conString.ProfileKey);
                    if (od2 != null)
                    {
                        SendCameraSettingsChanged(od2.ProfileOptions);
                    }

                    // The reboot cycle runs only when connected; otherwise _needReboot stays set
                    // after a successful request.
                    if (status == ConStatus.Connected && _needReboot)
                    {
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                ret = HHERR_CODE.NOT_EXIST;
            }
            catch (Exception ex)
            {
                if (request != null) request.Abort(response);
                throw new CameraParamsSetException(_conString, "SetVideoConfig", ex);
            }

            return ret;
        }

        private HHERR_CODE setVideoConfigAllThroughSDK(DeviceProfiles opt)
        {
            if (opt == null || opt.Count == 0)
            {
                throw new ArgumentNullException("opt");
            }

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            try
            {
                // The whole parameter block is read first, so fields not set below are written
                // back with the device's current values.
                var dvsParameterNew = getDVSParameterNew();
                var videoConfigNew = dvsParameterNew.sysVideo[_conString.channel];

                foreach (BSeriesProfile profile in opt)
                {
                    var options = profile.ProfileOptions;

                    // Profile "0" fills the main encoder block and every other key fills the sub
                    // encoder block; with several non-zero profiles, the last one processed wins.
                    if (profile.ProfileKey == "0")
                    {
                        videoConfigNew.stMainVEncCtrl.BitflowType = (int)options.RateControl;
                        videoConfigNew.stMainVEncCtrl.Bitrate = (int)options.Bitrate;
                        videoConfigNew.stMainVEncCtrl.FrameRate = options.FrameRate;
                        videoConfigNew.stMainVEncCtrl.KeyInterval = (int)options.KeyInterval;
                        // Values are written raw: unlike the HTTP path, Quality is not shifted by
                        // one, and RateControl and the encoding type are passed as integers.
                        videoConfigNew.stMainVEncCtrl.Qulity = options.Quality;
                        videoConfigNew.stMainVEncCtrl.Width = options.ResolutionWidth;
                        videoConfigNew.stMainVEncCtrl.Height = options.ResolutionHeight;
                        videoConfigNew.stMainVEncCtrl.EncType = (int)options.VideoFormat.ToVideoFormat();
                    }
                    else
                    {
                        videoConfigNew.stMinVEncCtrl.BitflowType = (int)options.RateControl;
                        videoConfigNew.stMinVEncCtrl.Bitrate = (int)options.Bitrate;
                        videoConfigNew.stMinVEncCtrl.FrameRate = options.FrameRate;
                        videoConfigNew.stMinVEncCtrl.KeyInterval = (int)options.KeyInterval;
                        videoConfigNew.stMinVEncCtrl.Qulity = options.Quality;
                        videoConfigNew.stMinVEncCtrl.Width = options.ResolutionWidth;
                        videoConfigNew.stMinVEncCtrl.Height = options.ResolutionHeight;
                        videoConfigNew.stMinVEncCtrl.EncType = (int)options.VideoFormat.ToVideoFormat();
                    }
                }

                setVideoConfigNew(videoConfigNew);

                var od2 = (BSeriesProfile)opt.Find(x => x.ProfileKey == _conString.ProfileKey);
                if (od2 != null)
                {
                    SendCameraSettingsChanged(od2.ProfileOptions);
                }

                // Reboot handling runs only when connected; _needReboot is set and cleared around
                // the call, so a camera that is not connected is not left with the flag set.
                if (status == ConStatus.Connected)
                {
                    _needReboot = true;
                    DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                    _needReboot = false;
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // The wrapped exception gets this method's name through reflection.
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            // HHERR_NOERROR is returned whenever no exception escapes; this path reads no result
            // code from the device.
            return HHERR_CODE.HHERR_NOERROR;
        }

        #endregion Video
    }

}
