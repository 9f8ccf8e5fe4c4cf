/*
 * Drives one camera channel through the SDK: it starts and stops local audio and two-way talk,
 * refreshes stream info, routes parameter objects, and reads or writes OSD and video encoder
 * settings. Models whose device type is HH5700 or later (IsNewModel) use the *_NEW SDK structures
 * and two profile keys. Older models use the legacy structures and one key. On the read path,
 * GetAvaliableProfiles loads raw encoder values into a Hashtable and builds one BSeriesProfile per
 * key. GetVideoConfig picks the profile that matches _conString.ProfileKey, and UpdateStreamInfo
 * copies it into streamInfo. On the write path, SetVideoConfig writes settings back, then either
 * reconnects the camera or resets the media source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Net.NetworkInformation;
using Peldatro.Camera;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Log4net.Extensions;
using Peldatro.AudioVideoFormats;
using System.Net.Http;
using Peldatro.Camera.TalkHandler;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries.SDK
{
    [Serializable]
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
    {
        /// <summary>
        /// Holds the current talk session. StartOutAudio creates it, and StopOutAudio or a failed
        /// start sets it back to null.
        /// </summary>
        [NonSerialized]
        protected ITalkHandler talkHandler = null;

        /// <summary>
        /// Device type threshold, the same one that IsNewModel and CheckIsNewModel compare against.
        /// </summary>
        private const DVS_MACHINE_TYPE megaPixelFirst = DVS_MACHINE_TYPE.HH5700;

     
        [NonSerialized]
        private SDKMediaSource cameraSource;
        [NonSerialized]
        private bool isSourceDisconnected;
        /// <summary>
        /// One lock serializes StartAudio, StopAudio, StartOutAudio and StopOutAudio, so the audio
        /// and talk flags and talkHandler change together.
        /// </summary>
        [NonSerialized]
        protected readonly object audioLockObject = new object();

        [NonSerialized]
        private bool updateInProgress;
        [NonSerialized]
        private System.Timers.Timer fileUploadProgressTimer = new System.Timers.Timer();

        [NonSerialized]
        private int imageOptionsChannelNum = 0;
        [NonSerialized]
        private ExtScheduleConfig extSchConf;

        private bool disposed;

        /// <summary>
        /// RegulateAudioOnState always runs first. While a reboot is pending or in progress,
        /// isAudioEnabled is left unchanged, but the method still returns 0.
        /// </summary>
        public override int StartAudio()
        {            
            lock (audioLockObject)
            {
                RegulateAudioOnState();

                if (_needReboot || (status == ConStatus.Rebooting))
                {
                    return 0;
                }

                isAudioEnabled = true;
                return 0;
            }
        }

        /// <summary>
        /// Only clears the flag. Any running talk handler is left alone; StopOutAudio handles that.
        /// </summary>
        public override int StopAudio()
        {            
            lock (audioLockObject)
            {
                isAudioEnabled = false;
                return 0;
            }
        }


        /// <summary>
        /// Returns -1 only when the camera is not connected. During a pending or running reboot it
        /// returns 0 without starting talk. Failures are reported as TalkInitException, and
        /// talkHandler is cleared on that path.
        /// </summary>
        public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
        {
            lock (audioLockObject)
            {
                if (status != ConStatus.Connected)
                {
                    return(-1);
                }

                RegulateAudioOnState();

                if (_needReboot || (status == ConStatus.Rebooting))
                {
                    return 0;
                }

                try
                {

                    // Any earlier session is stopped first. StopOutAudio also clears
                    // isAudioEnabled and sets talkHandler to null, so the check below fetches a
                    // fresh handler.
                    if (isTalkEnabled || (talkHandler != null))
                    {
                        StopOutAudio();
                    }

                    if (talkHandler == null)
                    {
                        talkHandler = GetTalkHandler();
                    }                   
                
                    if (talkHandler != null)
                    {
                        // The factory and both event handlers are set before Start, so errors or
                        // frames raised as soon as the handler starts already reach this class.
                        talkHandler.SetFrameProviderFactory(frameProviderFactory);
                        talkHandler.AsyncError += talkHandler_AsyncError;
                        talkHandler.RawFrameReceived += talkHandler_RawFrameReceived;
                        talkHandler.Start(streamInfo);
                    }

               

                    // talk должен включаться при disabled аудио
                    if (!isAudioEnabled)
                    {
                        // StartAudio takes audioLockObject again on the same thread. Monitor locks
                        // are reentrant, so this nesting does not block.
                        StartAudio();
                    }

                    isTalkEnabled = true;
                }
                catch (TalkInitException)
                {
                       // Rethrown unchanged so it is not wrapped a second time below.
                       throw;
                }
                catch (Exception e)
                {
                    // Any other failure detaches and disposes the partly started handler. Errors
                    // from that cleanup are ignored, and the field is cleared in every case, so
                    // the next call starts from a clean state.
                    if (talkHandler != null)
                    {
                        try
                        {
                            try
                            {
                                talkHandler.AsyncError -= talkHandler_AsyncError;
                                talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
                                talkHandler.Dispose();
                            }
                            catch { }
                        }
                        finally
                        {
                            talkHandler = null;
                        }
                    }

                    throw new TalkInitException(_conString, e, false);
                }          

                return 0;
            }
        }

        /// <summary>
        /// Both flags are cleared before disposal, so they are off even if disposing throws. The
        /// finally block sets talkHandler to null on every path. SDK call errors are published and
        /// then wrapped; any other error is wrapped directly in TalkStopException.
        /// </summary>
        public override int StopOutAudio()
        {
            lock (audioLockObject)
            {
                isAudioEnabled = false;
                isTalkEnabled = false;
                try
                {
                    if (talkHandler != null)
                    {
                        talkHandler.AsyncError -= talkHandler_AsyncError;
                        talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
                        talkHandler.Dispose();
                    }
                }
                catch (SDKFunctionCallException exception)
                {
                    ExceptionManager.Publish(exception);
                    throw new TalkStopException(_conString, exception);
                }
                catch (Exception e) //Возможна ситуация когда после обрыва соединения остановка сопровождается ошибкой InvalidOperationException
                {
                    throw new TalkStopException(_conString, e);
                }
                finally
                {
                    talkHandler = null;
                }
                return 0;
            }
        }

        /// <summary>
        /// Passes errors raised by the talk handler to the camera's asynchronous exception channel,
        /// wrapped in TalkProcessException.
        /// </summary>
        private void talkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
        {
            OnAsyncCallException(this, new Peldatro.Camera.ExceptionDescription(@"talkHandler_Error", new TalkProcessException(conString, e.Error)));
        }

        /// <summary>
        /// Copies the frame into a new array owned by the CapturedAudioFrame before raising the
        /// capture event, so listeners never hold e.Frame itself.
        /// </summary>
        private void talkHandler_RawFrameReceived(object sender, TalkHandlerFrameEventArgs e)
        {
            Peldatro.Camera.CapturedAudioFrame audioFrame = new Peldatro.Camera.CapturedAudioFrame();
            audioFrame.AudioData = new byte[e.Frame.Length];
            Buffer.BlockCopy(e.Frame, 0, audioFrame.AudioData, 0, e.Frame.Length);

            OnCapitureAudioFrameRecived(this, audioFrame);
        }       

        /// <summary>
        /// The comparison uses the enum's underlying value. This flag selects the *_NEW structures,
        /// two profile keys and the RTSP update in UpdateStreamInfo.
        /// </summary>
        private bool IsNewModel
        {
            get
            {
                return (ChineseDeviceType >= DVS_MACHINE_TYPE.HH5700);
            }
        }

        /// <summary>
        /// Compares the upper-cased CamModel with a fixed list whose entries are already upper
        /// case, so the match ignores case.
        /// </summary>
        private bool IsNew2Model
        {
            get
            {
                return new string[]
                { 
                    "B2.980F",
                    "B1720",
                    "B2.920",
                    "B2.970F"
                }.Contains(CamModel.ToUpper());
            }
        }

        protected override IEnumerable<string> AvaliableKeys
        {
            get
            {
                //0 - Основной профиль, 1 - Дополнительный профиль
                if (IsNewModel)
                {
                    // Produces keys "0" and "1"; the older branch produces only "0".
                    // SetVideoConfig treats "0" as the main stream and any other key as the sub
                    // stream.
                    return Enumerable.Range(0, 2).Select(i => i.ToString());
                }
                else
                {
                    return Enumerable.Range(0, 1).Select(i => i.ToString());
                }
            }
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public override Peldatro.Camera.IAMPTZ ptzCtrl
        {
            get
            {
                if (_ptzCtrl == null)
                {
                    _ptzCtrl = new Peldatro.BSeries.SDK.PTZ(this);
                }
                return _ptzCtrl;
            }
        }

        /// <summary>
        /// Applies the same HH5700 threshold as IsNewModel, but to a model string, with both sides
        /// compared as ints.
        /// </summary>
        private bool CheckIsNewModel(string deviceModel)
        {
            return (int)CalculateDeviceType(deviceModel) >= (int)DVS_MACHINE_TYPE.HH5700;
        }
        
        /// <summary>
        /// Fills streamInfo from settings passed in values and reads from the camera anything not
        /// supplied. Other errors are collected so the remaining parts still run. A connection
        /// failure stops the remaining steps at once. Either way, everything collected is thrown
        /// from finally as one UpdateStreamInfoException.
        /// </summary>
        protected override void UpdateStreamInfo(params object[] values)
        {           
            List<Exception> exceptions = new List<Exception>();
            try
            {
                // Treats an error as a connection problem when it, or an inner exception, is a
                // WebException with ConnectFailure or an unauthorized response.
                Predicate<Exception> checkConnectException = (item) =>
                {
                    return ((item is WebException) && ((item as WebException).Status == WebExceptionStatus.ConnectFailure)) ||
                                    (item is CameraUnauthorizedResponseException);              };

                if (streamInfo == null)
			    {
				    streamInfo = new Peldatro.CameraStream.StreamInfo();
			    }
                BSeriesVideoOptions newSetVideoCnf = null;

                BaseAudioSettings newSetAudioCnf = null;
                RtspSettings rtspSettings = null;
                    
                if (values != null)
                {
                    // If several values share a type, the last one wins. Values of other types are
                    // ignored.
                    foreach (object value in values)
                    {
                        if (value is BSeriesVideoOptions)
                        {
                            newSetVideoCnf = value as BSeriesVideoOptions;
                        }
                        else if (value is BaseAudioSettings)
                        {
                            newSetAudioCnf = value as BaseAudioSettings;
                        }
                        else if (value is RtspSettings)
                        {
                            rtspSettings = value as RtspSettings;
                        }
                    }
                }

                if (newSetVideoCnf == null)
                {
                    try
                    {
                        newSetVideoCnf = GetVideoConfig() as BSeriesVideoOptions;
                    }
                    catch (Exception exc)
                    {
                        // A connection failure ends the update. The outer catch collects it, so it
                        // is still reported through UpdateStreamInfoException.
                        if (exc.CheckInnerException(checkConnectException))
                        {
                            throw exc;
                        }
                        else
                        {
                            exceptions.Add(exc);
                        }
                    }
                }
                // Video fields keep their previous values when no video config could be obtained.
                if (newSetVideoCnf != null)
                {
                    streamInfo.Resolution = newSetVideoCnf.Resolution;
                    streamInfo.Fps = newSetVideoCnf.FrameRate;
                    streamInfo.VideoFormat = newSetVideoCnf.VideoFormat;
                    streamInfo.VideoBitrate = newSetVideoCnf.Bitrate;
                }

                // Only new models have RTSP stream data to merge. A null rtspSettings is passed as
                // is.
                if (IsNewModel)
                {
                    try
                    {
                        UpdateStreamInfoRTSP(rtspSettings);
                    }
                    catch (Exception exc)
                    {
                          if (exc.CheckInnerException(checkConnectException))
                        {
                            throw exc;
                        }
                        else
                        {
                            exceptions.Add(exc);
                        }
                    }
                }

                if (_conString != null)
                {
                    streamInfo.ConString = _conString;
                    // The port is narrowed to int for StreamInfo. Without a connection string,
                    // both fields keep their previous values.
                    streamInfo.Port = (int)_conString.port;
                }
                streamInfo.TransportProtocolType = GetTransportProtocolTypeForStreamInfo();

                if (newSetAudioCnf == null)
                {
                    // Audio is read from the camera only when the capabilities report audio
                    // settings support.
                    if (base.Capabilities.Audio.AudioSettingsSupported)
                    {
                        try
                        {
                            newSetAudioCnf = AudioSettings.Get();
                        }
                        catch (Exception exc)
                        {
                            if (exc.CheckInnerException(checkConnectException))
                            {
                                throw exc;
                            }
                            else
                            {
                                exceptions.Add(exc);
                            }
                        }
                    }
                }

                if (newSetAudioCnf != null)
                {
                    streamInfo.AudioFormat = newSetAudioCnf.AudioFormat;
                    streamInfo.AudioSamplesPerSec = newSetAudioCnf.SampleRateValue;

                    // Defaults are one channel and bitrate 0. PCMU and PCMA give 8 bits per
                    // sample, ADPCM gives 2, and TWO_WAY_TALK switches to 2 channels. Other
                    // formats keep the existing AudioBitsPerSample.
                    streamInfo.AudioChannels = 1;
                    streamInfo.AudioBitrate = 0;
                    switch (streamInfo.AudioFormat)
                    {
                        case StreamFormat.PCMU:
                        case StreamFormat.PCMA:
                            streamInfo.AudioBitsPerSample = 8;
                            break;
                        case StreamFormat.ADPCM:
                            streamInfo.AudioBitsPerSample = 2;
                            break;
                        case StreamFormat.TWO_WAY_TALK:
                            streamInfo.AudioChannels = 2;
                            break;
                    }
                    // A clone is passed on, so UpdateParams receives a separate instance from the
                    // one read or supplied here.
                    UpdateParams(newSetAudioCnf.Clone());
                }
            }
            catch (ThreadAbortException exc)
            {
                // Thread aborts are rethrown instead of being added to the list.
                throw exc;
            }
            catch (Exception exc)
            {
                exceptions.Add(exc);
            }
            finally
            {
                if (exceptions.Count > 0)
                {
                    // A single error is wrapped as is; several are grouped. Example: if both the
                    // video and the audio reads fail, the result is an AggregateException of two
                    // inside UpdateStreamInfoException.
                    Exception ex = (exceptions.Count > 1) ? new AggregateException(exceptions) : exceptions[0];
                    throw new UpdateStreamInfoException(this._conString, ex);
                }
            }
        }

        /// <summary>
        /// Dispatches on runtime type. System, overlay and audio settings go straight to the base
        /// class. NetworkOptions is applied only for LAN or Mobile, and WiFiSettings only for WiFi.
        /// Other types are ignored.
        /// </summary>
        public override void UpdateParams(object value)
        {           
            if (value is SysOptions)
            {
                base.UpdateParams(value);
            }
            else if (value is NetworkOptions)
            {
                if (_connectionMethod == ConnectionMethods.Unknown)
                {
                    // GetNetworkConfig is called to set _connectionMethod when it is still
                    // Unknown, before the method is tested.
                    GetNetworkConfig();
                }
                if ((_connectionMethod == ConnectionMethods.LAN) || (_connectionMethod == ConnectionMethods.Mobile))
                {
                    base.UpdateParams(value);
                }
            }
            else if (value is Camera.NetworkSettings.WiFiSettings)
            {               
                if (_connectionMethod == ConnectionMethods.Unknown)
                {
                    GetNetworkConfig();
                }
                if (_connectionMethod == ConnectionMethods.WiFi)
                {
                    // Wi-Fi addressing is copied into networkSettings, which is created if
                    // missing. The ports and connection string come from _conString rather than
                    // from the Wi-Fi settings.
                    Camera.NetworkSettings.WiFiSettings wifiSettings = value as Camera.NetworkSettings.WiFiSettings;
                    if (networkSettings == null)
                    {
                        networkSettings = new CameraNetworkSettings();
                    }
                    networkSettings.MACAddress = wifiSettings.MacAddress;
                    networkSettings.conString = _conString;
                    networkSettings.WebPort = _conString.HttpPort;
                    networkSettings.Port = _conString.port;
                    networkSettings.Mask = wifiSettings.SubnetMask;
                    networkSettings.Gateway = wifiSettings.Gateway;
                    networkSettings.DNS = wifiSettings.DNS1;
                }
            }
            else if (value is TextOverlay)
            {
                base.UpdateParams(value);
            }
            else if (value is BaseAudioSettings)
            {
                base.UpdateParams(value as BaseAudioSettings);
            }
        }

        private EXTINFO_CONFIG_NEW getExtInfoConfigNew()
        {
            EXTINFO_CONFIG_NEW res;
            // Reads the extended data config for the channel in _conString.
            DirectSDK.GetServerConfig<EXTINFO_CONFIG_NEW>(_conString, HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG, _conString.channel, out res);
            return res;
            
        }

        private HHERR_CODE setExtInfoConfigNew(EXTINFO_CONFIG_NEW value)
        {
            DirectSDK.SetServerConfig<EXTINFO_CONFIG_NEW>(_conString, HHCMD_NET.HHCMD_SET_EXT_DATA_CONFIG, value, _conString.channel);
            // The return value is fixed. The outcome of SetServerConfig is not inspected here.
            return HHERR_CODE.HHERR_NOERROR;
        }

        private DVS_Parameter getDVSParameter()
        {
            DVS_Parameter res;
            DirectSDK.GetServerConfig<DVS_Parameter>(_conString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER, out res);

            return res;
        }

        private DVS_Parameter_New getDVSParameterNew()
        { 
            DVS_Parameter_New res;
            DirectSDK.GetServerConfig<DVS_Parameter_New>(_conString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER_NEW, out res);

            return res;
        }

        /// <summary>
        /// Channels 4 and up get a default struct without querying the device. Lower channels read
        /// the whole new-style parameter block and take that channel's entry.
        /// </summary>
        private VIDEO_CONFIG_NEW getVideoConfigNew()
        {
            VIDEO_CONFIG_NEW ret = new VIDEO_CONFIG_NEW();
            if (_conString.channel >= 4)
            {
                return ret;
            }
            ret = getDVSParameterNew().sysVideo[_conString.channel];
            return ret;
        }

        private HHERR_CODE setVideoConfigNew(VIDEO_CONFIG_NEW value)
        {
            DirectSDK.SetServerConfig<VIDEO_CONFIG_NEW>(_conString, HHCMD_NET.HHCMD_SET_VIDEO_CONFIG_NEW, value, _conString.channel);
                return HHERR_CODE.HHERR_NOERROR;
        }
        
        /// <summary>
        /// Legacy version of getVideoConfigNew, with the same channel 4 cutoff.
        /// </summary>
        private VIDEO_CONFIG getVideoConfig()
        {
            VIDEO_CONFIG ret = new VIDEO_CONFIG();
            if (_conString.channel >= 4)
            {
                return ret;
            }
            ret = getDVSParameter().sysVideo[_conString.channel];
            return ret;
        }

        private HHERR_CODE setVideoConfig(VIDEO_CONFIG value)
        {
            DirectSDK.SetServerConfig<VIDEO_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_VIDEO_CONFIG, value, _conString.channel);
            return HHERR_CODE.HHERR_NOERROR;
        }
        
        private VIDEO_IN_SENSOR_S getImageOptionsNew()
        {
            VIDEO_IN_SENSOR_S res;
            DirectSDK.GetServerConfig<VIDEO_IN_SENSOR_S>(_conString, HHCMD_NET.NETCMD_GET_VI_SENSOR, out res);
            return res;
        }

        /// <summary>
        /// Reads OSD visibility flags and the title from the new or the legacy video config. The
        /// title bytes are decoded as ASCII and cut at the first NUL, because the buffer is
        /// zero-padded.
        /// </summary>
        protected override IAMTextOverlay GetOSDConfigHardware()
        {
            TextOverlay ret = new TextOverlay();
            if (IsNewModel)
            {
                VIDEO_CONFIG_NEW newSett = getVideoConfigNew();
                ret.IsVisibleBitrate = Convert.ToBoolean(newSett.stBitrateOSD.Show);
                ret.IsVisibleDate = Convert.ToBoolean(newSett.stDateOSD.Show);
                ret.IsVisibleWeek = Convert.ToBoolean(newSett.stWeekOSD.Show);
                ret.IsVisibleTime = Convert.ToBoolean(newSett.stTimeOSD.Show);
                ret.IsVisibleTitle = Convert.ToBoolean(newSett.stTitleOSD.Show);
                ret.Title = ToolsClass.ByteToStr(newSett.Title, System.Text.Encoding.ASCII).Split(new char[] { '\0' })[0];
            }
            else
            {
                VIDEO_CONFIG cnf = getVideoConfig();
                ret.IsVisibleBitrate = Convert.ToBoolean(cnf.BitrateOSD);
                ret.IsVisibleDate = Convert.ToBoolean(cnf.DateOSD);
                ret.IsVisibleWeek = Convert.ToBoolean(cnf.WeekOSD);
                ret.IsVisibleTime = Convert.ToBoolean(cnf.TimeOSD);
                ret.IsVisibleTitle = Convert.ToBoolean(cnf.TitleOSD);
                ret.Title = ToolsClass.ByteToStr(cnf.Title, System.Text.Encoding.ASCII).Split(new char[] { '\0' })[0];
            }
            return ret;
        }

        /// <summary>
        /// Reads the current config first, so fields not touched here are written back unchanged.
        /// The title buffer is one byte longer than the character limit (65 for 64, or 17 for 16),
        /// which leaves at least one trailing zero. An over-long Title on the caller's object is
        /// itself truncated.
        /// </summary>
        protected override HHERR_CODE SetOSDConfigHardware(IAMTextOverlay value)
        {
            if (IsNewModel)
            {
                VIDEO_CONFIG_NEW newSett = getVideoConfigNew();
                newSett.stBitrateOSD.Show = Convert.ToByte(value.IsVisibleBitrate);
                newSett.stDateOSD.Show = Convert.ToByte(value.IsVisibleDate);
                newSett.stWeekOSD.Show = Convert.ToByte(value.IsVisibleWeek);
                newSett.stTimeOSD.Show = Convert.ToByte(value.IsVisibleTime);
                newSett.stTitleOSD.Show = Convert.ToByte(value.IsVisibleTitle);
                newSett.Title = new byte[65];
                if (value.Title.Length > 64)
                {
                    value.Title = value.Title.Substring(0, 64);
                }
                byte[] text = ToolsClass.StrToByte(value.Title);
                Array.Copy(text, newSett.Title, text.Length);
                setVideoConfigNew(newSett);
            }
            else
            {
                VIDEO_CONFIG cnf = getVideoConfig();
                cnf.BitrateOSD = Convert.ToByte(value.IsVisibleBitrate);
                cnf.DateOSD = Convert.ToByte(value.IsVisibleDate);
                cnf.WeekOSD = Convert.ToByte(value.IsVisibleWeek);
                cnf.TimeOSD = Convert.ToByte(value.IsVisibleTime);
                cnf.TitleOSD = Convert.ToByte(value.IsVisibleTitle);
                cnf.Title = new byte[17];
                if (value.Title.Length > 16)
                {
                    value.Title = value.Title.Substring(0, 16);
                }
                byte[] text = ToolsClass.StrToByte(value.Title);
                Array.Copy(text, cnf.Title, text.Length);
                setVideoConfig(cnf);
            }
            // Always reports success. Errors arrive only as exceptions from the calls above.
            return 0; //HC_NOERROR
        }

        /// <summary>
        /// Collects raw encoder values into a Hashtable. Keys ending in 1 describe the main stream
        /// and keys ending in 2 the sub stream. Each BSeriesProfile for AvaliableKeys then builds
        /// itself from the same table. For channel 4 and up the table stays empty. Errors are
        /// wrapped in CameraParamsReceptionException.
        /// </summary>
        protected override Peldatro.Camera.DeviceProfiles GetAvaliableProfiles()
        {
            Peldatro.Camera.DeviceProfiles profiles = new Peldatro.Camera.DeviceProfiles(conString, preferredProfileSearchParams);
            try
            {
                Hashtable ht = new Hashtable();

                if (_conString.channel < 4)
                {
                    if (IsNewModel)
                    {
                        VIDEO_CONFIG_NEW newSett = getDVSParameterNew().sysVideo[_conString.channel];

                        ht.Add("bitflowtype1", Convert.ToByte(newSett.stMainVEncCtrl.BitflowType));
                        ht.Add("normalbitrate1", Convert.ToUInt32(newSett.stMainVEncCtrl.Bitrate));
                        ht.Add("framerate1", newSett.stMainVEncCtrl.FrameRate);
                        ht.Add("keyinterval1", Convert.ToUInt32(newSett.stMainVEncCtrl.KeyInterval));
                        // One is added to the device quality value before storing. Example: Qulity
                        // 0 becomes imagequality 1.
                        ht.Add("imagequality1", Convert.ToByte(newSett.stMainVEncCtrl.Qulity + 1));
                        ht.Add("resolution1", newSett.stMainVEncCtrl.Width.ToString() + "*" + newSett.stMainVEncCtrl.Height.ToString());
                        ht.Add("enctype1", ((VideoFormat)newSett.stMainVEncCtrl.EncType).GetName());

                        ht.Add("bitflowtype2", Convert.ToByte(newSett.stMinVEncCtrl.BitflowType));
                        ht.Add("normalbitrate2", Convert.ToUInt32(newSett.stMinVEncCtrl.Bitrate));
                        ht.Add("framerate2", newSett.stMinVEncCtrl.FrameRate);
                        ht.Add("keyinterval2", Convert.ToUInt32(newSett.stMinVEncCtrl.KeyInterval));
                        ht.Add("imagequality2", Convert.ToByte(newSett.stMinVEncCtrl.Qulity + 1));
                        // A sub-stream height of 592 is reported as 600. SetVideoConfig maps 600
                        // back to 592 for B900Megapixel models.
                        if (newSett.stMinVEncCtrl.Height == 592)
                        {
                            ht.Add("resolution2", newSett.stMinVEncCtrl.Width.ToString() + "*" + 600);
                        }
                        else
                        {
                            ht.Add("resolution2", newSett.stMinVEncCtrl.Width.ToString() + "*" + newSett.stMinVEncCtrl.Height.ToString());
                        }
                        ht.Add("enctype2", ((VideoFormat)newSett.stMinVEncCtrl.EncType).GetName());

                        ht.Add("protocol", Convert.ToByte(newSett.Protocol));
                    }
                    else
                    {
                        DVS_Parameter res = getDVSParameter();
                        VIDEO_CONFIG newSett = res.sysVideo[_conString.channel];

                        // The legacy BitflowType byte packs flags. Bit 0 is stored inverted as
                        // bitflowtype1, and bit 4 becomes priority1. Example: 0x11 gives
                        // bitflowtype1 0 and priority1 1.
                        BitArray bitflowBits = new BitArray(new byte[1] { newSett.BitflowType });

                        ht.Add("bitflowtype1", Convert.ToByte(!bitflowBits[0]));
                        ht.Add("priority1", Convert.ToByte(bitflowBits[4]));
                      
                        ht.Add("normalbitrate1", Convert.ToUInt32(newSett.Bitrate));
                        ht.Add("framerate1", newSett.FrameRate);
                        ht.Add("keyinterval1", Convert.ToUInt32(newSett.KeyInterval));
                        ht.Add("imagequality1", Convert.ToByte(newSett.Qulity));
                        ht.Add("protocol", Convert.ToByte(newSett.Protocol));
                        string sysVideoFormat = string.Empty;
                        if (CamModel == "B-9xx")
                        {
                            // sysVideoFormat selects the size, and sysStandard 0 picks the first
                            // size of each pair. Example: format 2 with standard 0 gives
                            // "352x288", otherwise "352x240". Unlisted codes leave the string
                            // empty.
                            switch (res.sysVideoFormat)
                            {
                                case 0:
                                    sysVideoFormat = (res.sysStandard == 0) ? "704x576" : "704x480";
                                    break;
                                case 1:
                                    sysVideoFormat = (res.sysStandard == 0) ? "704x288" : "704x240";
                                    break;
                                case 2:
                                    sysVideoFormat = (res.sysStandard == 0) ? "352x288" : "352x240";
                                    break;
                                case 6:
                                    sysVideoFormat = (res.sysStandard == 0) ? "176x144" : "176x120";
                                    break;
                            }
                        }
                        if (CamModel == "B-504C")
                        {
                            sysVideoFormat = "352x288";
                        }
                        VideoResolution testRes = new VideoResolution(sysVideoFormat);
                        // Stored as width*height so it matches the format of the new-model branch.
                        ht.Add("resolution1",testRes.Width.ToString()+"*"+ testRes.Height.ToString());
                    }

                }

                foreach (string profileKey in AvaliableKeys)
                {
                    BSeriesProfile profile = new BSeriesProfile(profileKey);
                    profile.CreateProfile(ht);
                    profiles.Add(profile);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(_conString, @"GetAvaliableProfiles", exc);
               
            }
            return profiles;
        }

        
        public override IAMVideoOptions GetVideoConfig()
        {
            BSeriesVideoOptions ret = new BSeriesVideoOptions();
            try
            {
                // If several profiles match the key, the last one wins. The ?. cast yields null
                // for a profile that is not a BSeriesProfile. With no match, the default options
                // are returned.
                foreach (var profile in GetAvaliableProfiles())
                {                   
                    if (profile.ProfileKey == _conString.ProfileKey)
                    {
                        ret = (profile as BSeriesProfile)?.ProfileOptions;
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(_conString, @"GetVideoConfig", exc);
               
            }
            return ret;
        }

        /// <summary>
        /// Writes the options into the new or legacy encoder config for the current channel and
        /// profile, then notifies listeners. When connected, it either reconnects (for a resolution
        /// or format change) or resets the media source. Failures other than thread aborts become
        /// CameraParamsSetException.
        /// </summary>
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            if (opt == null)
            {
                throw new ArgumentNullException("opt");
            }

            // The predicate accepts only a security level equal to 0x7FF.
            CheckSecurityLevel(new Predicate<UserSecurityLevelType>(sl => sl == (UserSecurityLevelType)0x7FF), true);

            if (_conString.channel >= 4)
            {
                // Channels 4 and up are rejected with an error code, and nothing is written.
                return HHERR_CODE.HHNET_COM_ERROR;
            }

            try
            {
                BSeriesVideoOptions settings = opt as BSeriesVideoOptions;
                bool needRC = false;
                if (IsNewModel)
                {
                    DVS_Parameter_New newSett = getDVSParameterNew();
                    VIDEO_CONFIG_NEW cnf = newSett.sysVideo[_conString.channel];

                    // Profile "0" updates the main encoder and requests a reconnect only when
                    // width or height changes. Any other key updates the sub encoder and never
                    // requests one.
                    if (_conString.ProfileKey == @"0")
                    {
                        needRC = (cnf.stMainVEncCtrl.Width != settings.ResolutionWidth) || (cnf.stMainVEncCtrl.Height != settings.ResolutionHeight);

                        cnf.stMainVEncCtrl.BitflowType = (int)settings.RateControl;
                        cnf.stMainVEncCtrl.Bitrate = (int)settings.Bitrate;
                        cnf.stMainVEncCtrl.FrameRate = settings.FrameRate;
                        cnf.stMainVEncCtrl.KeyInterval = (int)settings.KeyInterval;
                        cnf.stMainVEncCtrl.Qulity = settings.Quality;
                        cnf.stMainVEncCtrl.Width = settings.ResolutionWidth;
                        cnf.stMainVEncCtrl.Height = settings.ResolutionHeight;
                        cnf.stMainVEncCtrl.EncType = (int)settings.VideoFormat.ToVideoFormat();
                    }
                    else
                    {
                        cnf.stMinVEncCtrl.BitflowType = (int)settings.RateControl;
                        cnf.stMinVEncCtrl.Bitrate = (int)settings.Bitrate;
                        cnf.stMinVEncCtrl.FrameRate = settings.FrameRate;
                        cnf.stMinVEncCtrl.KeyInterval = (int)settings.KeyInterval;
                        cnf.stMinVEncCtrl.Qulity = settings.Quality;
                        cnf.stMinVEncCtrl.Width = settings.ResolutionWidth;
                        if ((settings.ResolutionHeight == 600) && (_camModel.In(BCamModels.B900Megapixel)))
                        {
                            cnf.stMinVEncCtrl.Height = 592;
                        }
                        else
                        {
                            cnf.stMinVEncCtrl.Height = settings.ResolutionHeight;
                        }
                        cnf.stMinVEncCtrl.EncType = (int)settings.VideoFormat.ToVideoFormat();
                    }

                      setVideoConfigNew(cnf);
                }
                else
                {
                    DVS_Parameter newSett = getDVSParameter();
                    VIDEO_CONFIG cnf = newSett.sysVideo[_conString.channel];

                    // Rate control goes into bit 0 (CBR 0, otherwise 1), and BitflowType is
                    // shifted up by multiplying by 16. Example: VBR with BitflowType 1 gives 1 +
                    // 16 = 17. Results above 255 make Convert.ToByte throw.
                    cnf.BitflowType = Convert.ToByte(((settings.RateControl == RateControl.CBR) ? 0 : 1) + 16 * settings.BitflowType);

                    cnf.Bitrate = (settings.Bitrate);
                    cnf.FrameRate = settings.FrameRate;
                    cnf.KeyInterval = settings.KeyInterval;
                    // The device value is written as one more than settings.Quality.
                    cnf.Qulity = (byte)(settings.Quality + 1);
                    byte oldSysType = newSett.sysVideoFormat;

                    if (CamModel == "B-9xx")
                    {
                        // Inverse of the table in GetAvaliableProfiles, so both standards of a
                        // size map to the same code. An unknown string keeps the old code and does
                        // not trigger a sys config write.
                        switch (settings.ResolutionRepresentation)
                        {
                            case "704x576":
                            case "704x480":
                                newSett.sysVideoFormat = 0;
                                break;
                            case "704x288":
                            case "704x240":
                                newSett.sysVideoFormat = 1;
                                break;
                            case "352x288":
                            case "352x240":
                                newSett.sysVideoFormat = 2;
                                break;
                            case "176x144":
                            case "176x120":
                                newSett.sysVideoFormat = 6;
                                break;
                        }
                    }

                    // The encoder config is written first. A changed format code is then saved
                    // through the system config and forces a reconnect.
                    setVideoConfig(cnf);
                    if (oldSysType != newSett.sysVideoFormat)
                    {
                        IAMSysOptions opt2 = GetSysConfig();
                        opt2.SysVideoFormat = newSett.sysVideoFormat;
                        SetSysConfig(opt2);
                        needRC = true;
                    }
                }

                // Listeners are told about the new settings before any reconnect or source reset.
                SendCameraSettingsChanged(settings);

                if (status == ConStatus.Connected)
                {
                    // While the disconnect and availability wait run, _needReboot is raised so
                    // StartAudio and StartOutAudio return early. It is cleared once the wait
                    // returns.
                    if (needRC)
                    {
                        _needReboot = true;
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                    else
                    {
                        ResetCameraSource();
                    }
                }

            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, exc);                

            }
            return HHERR_CODE.HHERR_NOERROR; //HC_NOERROR
        }        
    }
}
