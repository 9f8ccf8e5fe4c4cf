/*
 * Sets up and tears down the N-series video stream and reads the camera facts it needs.
 * FillVideoFormat picks the codec from config, model group and the parameter-list response.
 * GetVideoStream then opens an RTSP or HTTP source with that codec, falling back to the other
 * transport if the first cannot be used, and updates curVideoOptions from what the stream reports.
 * Frames come in through NewFrameReceived. Disconnect and CameraSourceDisconnect unhook and
 * dispose the source. The shared cameraSource is guarded by videoStreamLockObject for opening and
 * closing, and by cameraSourceDiscLockObj for teardown. The file also works out the user's
 * security level and builds the list of stream profiles from the same responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using Peldatro.Camera;
using VideoSource;
using Peldatro.CameraStream;
using Peldatro.UPnP;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;

namespace Peldatro.NSeries
{
    //Камера серии N
    public partial class Camera : BaseCamera, ISerializable
    {
        #region Свойства
        /// <summary>
        /// Определяет текущий видеоформат на основе ответа на процедуру getparamlist
        /// </summary>
        /// <param name="response">объект - HTML-ответ на процедуру &getparamlist</param>
        private void FillVideoFormat(Peldatro.WebSourceView.CameraResponse response)
        {
            // configurable video format from config
            if (this.cameraTypeSpecificParameters != null &&
                this.cameraTypeSpecificParameters.videoFormat != StreamFormat.NONE)
            {
                // The steps run in order and each later one overrides the earlier ones: first the
                // configured format, then a default, then values read from the response for the
                // model group.
                this.curVideoOptions.VideoFormat = this.cameraTypeSpecificParameters.videoFormat;
            }

            // default by camera
            if (this.curVideoOptions.VideoFormat == StreamFormat.NONE)
            {
                // H264 is the default unless the model cannot do it, in which case MPEG4 is used.
                this.curVideoOptions.VideoFormat = StreamFormat.H264;
                if (this.IsH264NotSupported)
                {
                    this.curVideoOptions.VideoFormat = StreamFormat.MPEG4;
                }
            }

            if (this.IsN35110Group || this.IsN13102Group) // read from codec for 35110 or 13102 serie
            {
                if (response.BodyLines.ContainsKey("root.image.i0.codec"))
                {
                    this.curVideoOptions.VideoFormat = this.GetVideoFormat(response.BodyLines["root.image.i0.codec"].ToString());
                }
            }

            if (this.IsN35110Group) // read from record index for 35110 serie
            {
                if (response.BodyLines.ContainsKey("root.imagesource.recordindex"))
                {
                    string val = response.BodyLines["root.imagesource.recordindex"]?.ToString() ?? "";
                    // The record index overrides the codec key read just above. "0" means H264;
                    // any other value, including empty, means MPEG4.
                    this.curVideoOptions.VideoFormat = val == "0" ? StreamFormat.H264 : StreamFormat.MPEG4;
                }
            }

            if (this.IsN37210Group) //  profiles
            {
                this.curVideoOptions.VideoFormat_Profiles.Clear();
                foreach (string idx in AvaliableKeys)
                {// 372 serie - N12110
                    string valKey = "root.streamprofile.i" + idx + ".video.codec";
                    // Reads profile codecs for indexes 0, 1, 2 and so on, stopping at the first
                    // missing index, so the list only covers consecutive profiles.
                    if (!response.BodyLines.ContainsKey(valKey)) break;
                    curVideoOptions.VideoFormat_Profiles.Add(GetVideoFormat(response.BodyLines[valKey].ToString()));
                }
            }
        }
        StreamFormat GetVideoFormat(string codec)
        {
            // Matching ignores case. null, empty or any unknown codec name maps to MPEG4.
            switch ((codec ?? "").ToLower())
            {
                case "mjpeg":
                    return StreamFormat.MJPEG;
                case "h264":
                    return StreamFormat.H264;
                default:
                    return StreamFormat.MPEG4;
            }
        }


        private void FillProfilesUri(NSeriesVideoOptions opt)
        {
            if (opt == null) return;
            if (this.profiles != null && this.profiles.Any())
            {
                foreach (NProfileInfo profile in profiles.Cast<NProfileInfo>())
                {
                    // Only profiles with a blank URI get one; URIs already set are kept.
                    if (string.IsNullOrWhiteSpace(profile.Uri))
                    {
                        profile.Uri = GetVideoFormatUri(opt.VideoFormat);
                    }
                }
            }
        }
        /// <summary>
        /// Получить уровень безопасности 
        /// </summary>
        /// <returns></returns>
        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            if (this._conString.ip == null)
            {
                return UserSecurityLevelType.Unknown;
            }
            try
            {
                // The response is not used here. The call is made for its side effect: the level
                // fallback in GetParamsResponse stores the first level that works in
                // securityLevel, which is then returned.
                GetParamsResponse("&group=General.UserID", NSeriesConstant.RequestLifetime);
                return this.securityLevel;
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(this._conString, "SecurityLevel", exc);
            }
        }

        UserSecurityLevelType GetUserSecurityLevel(Peldatro.WebSourceView.CameraResponse camParams)
        {
            UserSecurityLevelType userLvl = UserSecurityLevelType.Unknown;
            if (this._conString.ip == null)
            {
                return userLvl;
            }

            // The user table is searched for the Base64 of "login:password", built with
            // Encoding.Default, as a substring of each entry.
            string coded = Convert.ToBase64String(Encoding.Default.GetBytes(_conString.login + ":" + _conString.password));

            if (camParams.BodyLines.ContainsKey(@"root.general.userid.admin") && ((string)camParams.BodyLines[@"root.general.userid.admin"]).IndexOf(coded) > -1)
            {
                userLvl = UserSecurityLevelType.Administrator;
            }
            else
            {
                // Only user1 to user9 are checked, and the search stops at the first entry that
                // matches.
                for (int i = 1; i < 10; i++)
                {
                    if (camParams.BodyLines.ContainsKey(@"root.general.userid.user" + i.ToString()) && ((string)camParams.BodyLines[@"root.general.userid.user" + i.ToString()]).IndexOf(coded) > -1)
                    {
                        // as per protocol : LoginName + ":" + PasswordDigest + "," + Level
                        string userrec = (string)camParams.BodyLines[@"root.general.userid.user" + i.ToString()];
                        int at = userrec.IndexOf(',');
                        // The level is the hexadecimal text after the first comma. "...,2" gives 2
                        // and "...,A" gives 10, and it is kept only if it equals the number of a
                        // UserSecurityLevelType member.
                        long level = Convert.ToInt64(userrec.Substring(++at), 16);
                        foreach (UserSecurityLevelType value in Enum.GetValues(typeof(UserSecurityLevelType)))
                        {
                            if ((int)value == level)
                            {
                                userLvl = value;
                                break; // break foreach
                            }
                        }
                        break;
                    }
                }
            }

            if (userLvl == UserSecurityLevelType.Unknown)
            {
                // If neither the admin entry nor any user entry matches, the level is found by
                // querying the camera.
                userLvl = GetUserSecurityLevel();
            }
            return userLvl;
        }

        protected override IEnumerable<string> AvaliableKeys
        {
            // The profile indexes are "0" to "9".
            get { return Enumerable.Range(0, 10).Select(i => i.ToString()); }
        }
        DeviceProfiles GetAvaliableProfiles(System.Collections.IDictionary values)
        {
            DeviceProfiles availableProfiles = new DeviceProfiles(this.conString);

            foreach (string idx in AvaliableKeys)
            {
                string profNameKey = NProfileInfo.GetName(idx);
                string profUriKey = NProfileInfo.GetUri(idx);
                string profViewAreaKey = NProfileInfo.GetViewAreaIndex(idx);
                string profVideoFormatKey = NProfileInfo.GetVideoFormat(idx);

                // A profile is added only if its name, URI, view-area and video-format keys are
                // all present.
                if (values.Contains(profNameKey) && values.Contains(profUriKey) && values.Contains(profViewAreaKey) && values.Contains(profVideoFormatKey))
                {
                    NProfileInfo profile = new NProfileInfo(idx);
                    profile.CreateProfile(values);
                    availableProfiles.Add(profile);
                }
            }

            if (availableProfiles.Count == 0)
            {// first profile
                // If no profile was found there is always one default profile, named with the
                // localized "Profile" word plus " 1".
                NProfileInfo profile = new NProfileInfo(ProfileInfo.DefaultProfileKey) { Name = Messages.Profile + " 1" };
                availableProfiles.Add(profile);
            }

            if (this.curVideoOptions != null)
                availableProfiles.ForAll(pr => { (pr as NProfileInfo).VideoOptions = this.curVideoOptions; });

            return availableProfiles;
        }
        #endregion

        #region Методы
        public override void CloseVideoStream()
        {
            // Waits up to 10 s for the stream lock but tears down even if it did not get it, and
            // releases the lock only if it was taken. Errors are published rather than thrown.
            bool taken = Monitor.TryEnter(videoStreamLockObject, 10000);
            try
            {
                base.CloseVideoStream();
                CameraSourceDisconnect();
            }
            catch (Exception exc)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CamDisconnectException(_conString, exc));
            }
            finally
            {
                if (taken) Monitor.Exit(videoStreamLockObject);
            }
        }
        public override HHERR_CODE Disconnect()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(GenMLog(String.Format(Messages.Log_BeginMethod, "Disconnect")));
            }

            // Each step runs even if an earlier one failed. Failures add bits: 1 base, 2 audio, 4
            // alarm, 8 source, 16 status. For example, audio and alarm failing gives 6.
            int errorMask = 0;

            try
            {
                base.Disconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ++errorMask;
            }
            try
            {
                if (isTalkEnabled) StopOutAudio();
                if (isAudioEnabled) StopAudio();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                errorMask += 2;
            }
            try
            {
                AlarmDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                errorMask += 4;
            }
            try
            {
                CameraSourceDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                errorMask += 8;
            }

            // The status is left as it is while a reboot is pending.
            if (!this._needReboot)
            {
                try
                {
                    this.status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception exc)
                {
                    errorMask += 16;
                }
            }

            if (errorMask != 0)
            {
                throw new CamDisconnectException(_conString, new Exception("Error code: " + errorMask.ToString()));
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(GenMLog(String.Format(Messages.Log_EndMethod, "Disconnect")));
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        private void CameraSourceDisconnect()
        {
            lock (this.cameraSourceDiscLockObj)
            {
                // The cached system options are cleared, so GetFWVer3Num returns 0 and the
                // firmware entry is skipped in descriptions until they are loaded again.
                this.sysOptions = null;

                if (this.cameraSource != null)
                {
                    this.isSourceDisconnected = true;
                    // The frame handler is unhooked before the stop signal, so no frames reach
                    // NewFrameReceived while the source shuts down. isSourceDisconnected stays
                    // true for the whole teardown.
                    this.cameraSource.NewFrame -= this.NewFrameReceived;
                    this.cameraSource.SignalToStop();
                    this.cameraSource.CameraStreamStateChanged -= this.CameraStreamStateChanged;
                    // Waits 250 ms between the stop signal and Dispose.
                    System.Threading.Thread.Sleep(250);
                    this.cameraSource.Dispose();
                    this.cameraSource = null;
                    this.isSourceDisconnected = false;
                }
            }
        }
        int GetFWVer3Num()
        {
            int fwNum = 0;
            try
            {
                if (this.sysOptions != null && this.sysOptions.SysVer != "")
                {
                    string[] versionParts = this.sysOptions.SysVer.Split('.');
                    if (versionParts.Length >= 4)
                    {
                        string fourthPart = versionParts[3];
                        int len = 0;
                        char[] fourthPartChars = fourthPart.ToCharArray();
                        foreach (char ch in fourthPartChars)
                        {
                            if (ch >= '0' && ch <= '9') ++len;
                            else break;
                        }
                        fwNum = int.Parse(fourthPart.Substring(0, len));
                    }
                }
            }
            catch (Exception e)
            {
                // A parse failure is wrapped together with the SysVer text that failed.
                throw new SysVerParseException(this.conString, this.sysOptions.SysVer, e);
            }
            return fwNum;
        }

        /// <summary>
        /// Подключиться к видео.
        /// </summary>
        /// <returns></returns>
        public override HHERR_CODE GetVideoStream()
        {
            HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;
            // If the lock is not free within 10 s, a TimeoutException is thrown, wrapped.
            bool taken = Monitor.TryEnter(videoStreamLockObject, 10000);
            if (!taken)
                throw new CameraStreamReceivingException(this.conString, new TimeoutException());
            try
            {
                switch (status)
                {
                    // A pending reconnect refuses the call. An earlier Error is reset to Connected
                    // so that this call can try again.
                    case ConStatus.Reconnect:
                        return HHERR_CODE.HHERR_NOACCESSRIGHTS;
                    case ConStatus.Error:
                        status = ConStatus.Connected;
                        break;// запрос обработан, код ошибки в переменной err
                }
                // If a source already exists, success is returned and nothing new is opened.
                if (cameraSource != null)
                {// корректно обработанный запрос
                    return err;
                }

                if (this.status != ConStatus.Connected)
                {
                    throw new GetVideoStreamFromUnconnectedDeviceException(this.conString);
                }

                // RTSP_AUTO is changed to the options' default transport, and the result is stored
                // back on Protocol.
                if (this.Protocol == NET_PROTOCOL_TYPE.RTSP_AUTO)
                {
                    Protocol = curVideoOptions.DefaultTransportProtocolType;
                }

                curVideoOptions.TransportProtocolType = Protocol;

                if (this.isRTSPUsed) // RTSP play session
                {
                    try
                    {
                        // If RTSP cannot be used, the code falls back to HTTP. In both branches
                        // the transport actually used is written to RtspEnabled and to the
                        // type-specific parameters.
                        this.cameraSource = new RTSPSource(GetVideoFormatUri(), this._conString, curVideoOptions.StreamInfo, this);
                        this.curVideoOptions.RtspEnabled = true;
                        if (cameraTypeSpecificParameters == null)
                            cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
                        cameraTypeSpecificParameters.isRTSPUsed = true;
                    }
                    catch (RTSPCannotChangedException)
                    {// http session
                        log.WarnFormat(Messages.Log_VideoStreamProtocolChange, this.conString.ip, this.conString.channel, "Rtsp", "Http");
                        this.cameraSource = new HttpSource(curVideoOptions.VideoFormat == StreamFormat.MPEG4 ? "video.mp4" : "video.mjpg", this._conString, curVideoOptions.StreamInfo, this);
                        this.isRTSPUsed = this.curVideoOptions.RtspEnabled = false;
                        if (cameraTypeSpecificParameters == null)
                            cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
                        cameraTypeSpecificParameters.isRTSPUsed = false;
                    }
                }
                else
                { // HTTP play session
                    try
                    {
                        // The HTTP path asks for "video.mp4" only for MPEG4; every other format,
                        // H264 included, asks for "video.mjpg".
                        this.cameraSource = new HttpSource(curVideoOptions.VideoFormat == StreamFormat.MPEG4 ? "video.mp4" : "video.mjpg", this._conString, curVideoOptions.StreamInfo, this);
                        this.isRTSPUsed = this.curVideoOptions.RtspEnabled = false;
                        if (cameraTypeSpecificParameters == null)
                            cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
                        cameraTypeSpecificParameters.isRTSPUsed = false;
                    }
                    catch (RTSPCannotChangedException)
                    {
                        log.WarnFormat(Messages.Log_VideoStreamProtocolChange, this.conString.ip, this.conString.channel, "Http", "Rtsp");
                        this.cameraSource = new RTSPSource(GetVideoFormatUri(), this._conString, curVideoOptions.StreamInfo, this);
                        this.isRTSPUsed = this.curVideoOptions.RtspEnabled = true;
                        if (cameraTypeSpecificParameters == null)
                            cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
                        cameraTypeSpecificParameters.isRTSPUsed = true;
                    }
                }

                // The format the stream reports overrides the configured one. A stream that
                // reports no video format is treated as a failure.
                if (this.cameraSource.StreamInfo.VideoFormat != Peldatro.AudioVideoFormats.StreamFormat.NONE)
                    this.curVideoOptions.VideoFormat = this.cameraSource.StreamInfo.VideoFormat;
                if (this.cameraSource.StreamInfo.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.NONE)
                    throw new Peldatro.WebSourceView.UnknownStreamVideoFormatException(this._conString);

                // The audio format is taken from the stream only for RTSP.
                if (isRTSPUsed)
                    this.curVideoOptions.AudioFormat = this.cameraSource.StreamInfo.AudioFormat;

                Action<RTSPSource> OnRTSPSource = (rtsp) =>
                {
                    if (rtsp.Resolution != null)
                    {
                        this.curVideoOptions.ResolutionWidth = rtsp.Resolution.Width;
                        this.curVideoOptions.ResolutionHeight = rtsp.Resolution.Height;
                    }
                    // Only a positive frame rate reported by RTSP replaces the stored fps.
                    if (0 < rtsp.VideoFrameRate)
                    {
                        this.curVideoOptions.StreamInfo.Fps = rtsp.VideoFrameRate;
                    }
                };

                if (this.cameraSource is RTSPSource rtspSource)
                {
                    OnRTSPSource(rtspSource);
                }

                this.SendCameraSettingsChanged(new object[] { this.curVideoOptions });

                this.cameraSource.NewFrame += NewFrameReceived;
                this.cameraSource.CameraStreamStateChanged += CameraStreamStateChanged;
                // Listeners are told about the settings, and the handlers are attached and
                // counters reset, before Start, so no early frame is missed.
                this.curVideoOptions.StreamInfo.InitCounts();
                this.cameraSource.Start();

                this.isReconnecting = false;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                // On any failure the status becomes Error, which lets the next call try again, and
                // a half-built source is torn down, ignoring errors, before the exception is
                // rethrown wrapped.
                this.status = ConStatus.Error;
                if (this.cameraSource != null)
                {
                    try
                    {
                        CameraSourceDisconnect();
                    }
                    catch { }
                }
                throw new CameraStreamReceivingException(this.conString, exc);
            }
            finally
            {
                if (taken) Monitor.Exit(videoStreamLockObject);
            }
            return err;
        }

        string GetVideoFormatUri()
        {
            string uri = GetVideoFormatUri(curVideoOptions.VideoFormat);
            if (IsN37210Group)
            {
                // N37210 models stream from the current profile's URI, not from the per-format
                // default.
                uri = Profiles.Current.Uri;
            }
            return uri;
        }

        /// <summary>
        /// H264 maps to video.h264 and MPEG4 to video.mp4; every other format maps to video.mjpg.
        /// </summary>
        string GetVideoFormatUri(StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.H264:
                    return "video.h264";
                case StreamFormat.MPEG4:
                    return "video.mp4";
                default:
                    return "video.mjpg";
            }
        }
        #endregion

        #region ISerializable
        protected override List<SettingsItemDescription> GetDescriptionsForSettingsObject(object settingsObject)
        {
            if (settingsObject == null) return null;

            List<SettingsItemDescription> desc = new List<SettingsItemDescription>();
            SettingsItemDescription itmDesc;
            NSeriesVideoOptions vOpts = settingsObject as NSeriesVideoOptions;
            if (vOpts != null)
            {
                itmDesc = new SettingsItemDescription("Video.", "Resolution", SettingsItemTypes.Str) { defstrval = vOpts.ResolutionRepresentation };
                desc.Add(itmDesc);
                itmDesc = new SettingsItemDescription("Video.", "FrameRate", SettingsItemTypes.Str) { defstrval = vOpts.FrameRate.ToString() };
                desc.Add(itmDesc);
                itmDesc = new SettingsItemDescription("Video.", "VideoFormat", SettingsItemTypes.Str) { defstrval = vOpts.VideoFormat.ToString() };
                desc.Add(itmDesc);
                // Combines the transport with the protocol name minus its "NET_PROTOCOL_" prefix.
                // For example, RTSP with a member named NET_PROTOCOL_TCP gives "RTSP (TCP)".
                itmDesc = new SettingsItemDescription("Video.", "Transport", SettingsItemTypes.Str) { defstrval = (vOpts.RtspEnabled ? "RTSP" : "HTTP") + " (" + vOpts.TransportProtocolType.ToString().Replace("NET_PROTOCOL_", "") + ")" };
                desc.Add(itmDesc);
                // The firmware entry is added only when system options are loaded and SysVer is
                // not empty.
                if (this.sysOptions != null && this.sysOptions.SysVer != "")
                {
                    itmDesc = new SettingsItemDescription("System.", "FIRMWARE", SettingsItemTypes.Str) { defstrval = this.sysOptions.SysVer };
                    desc.Add(itmDesc);
                }
                itmDesc = new SettingsItemDescription("System.", "CAMMODEL", SettingsItemTypes.Str) { defstrval = this.CamModel };
                desc.Add(itmDesc);
            }
            else
            {
                ConnectConfigOptions nsConOpts = settingsObject as ConnectConfigOptions;
                if (nsConOpts != null && cameraTypeSpecificParameters != null)
                {
                    // For connection options, the detector port is copied into the type-specific
                    // parameters and its changed flag is cleared, as a side effect. Any other
                    // object type gives an empty list.
                    cameraTypeSpecificParameters.detectorPort = nsConOpts.DetectorPort;
                    cameraTypeSpecificParameters.DetectorPortChanged = false;
                    itmDesc = new SettingsItemDescription("ConnectConfig", "Specific", SettingsItemTypes.Str);
                    desc.Add(itmDesc);
                }
            }
            return desc;
        }
        #endregion ISerializable

        #region Обработка потоковых данных
        public void NewFrameReceived(object sender, Peldatro.CameraStream.StreamFrame frame)
        {
            // Audio frames are dropped when neither listening nor talking is on.
            if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled)
            {
                return;
            }

            try
            {
                //Вызов событий
                OnFrameRecived(this, frame);
                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        //Чистка буфера кадров в соответствии с порядком передачи данных (обработка отставания)
                        if (frame.Type == FrameType.VideoI)
                        {
                            // A new I-frame empties the buffer, so the buffer only ever holds
                            // frames from the latest key frame onward.
                            if (pictureBuffer.Count > 0)
                                pictureBuffer.Clear();
                        }
                        // Copies exactly Length bytes into a new array, so the buffered frame does
                        // not share storage with frame.Content.
                        byte[] array = new byte[frame.Length];
                        System.Array.Copy(frame.Content, array, frame.Length);

                        pictureBuffer.Add(array);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new FrameReceivingException(this._conString, exc);
            }
        }
        #endregion
    }
}
