/*
 * Reads and writes a camera's video encoder, image, lens and network settings through the device
 * SDK, using a different device structure for each model family. Video profiles go either into the
 * new-model encoder entry for the current channel (main stream for profile key "0", sub stream
 * otherwise) or into the older single-profile config. After that, the live stream is either reset
 * in place or the camera is disconnected and awaited. Image values travel as 0–100 percentages and
 * are rescaled to each model's native range on read and write. B130 cameras keep their image and
 * lens data in a user-data block handled by the two private helpers near the end. Lens control
 * reads bits of a channel number that GetImageOptions caches, so it calls that method first.
 * Network settings pick Wi-Fi, LAN or another path by comparing the connected address with both
 * configurations.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading; 
using System.Collections.Concurrent; 
using System.Reflection;
 
using Peldatro;
using Peldatro.Camera; 
using Peldatro.AudioVideoFormats; 
using Peldatro.DifferentPublishExceptions;


using Peldatro.BSeries.NetworkSettings;
using Peldatro.BSeries.SDK.Definitions;

using VideoSource;
using System.Linq;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries.SDK
{ 
	public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
	{  
        /// <summary>
        /// Pushes every profile in opt to the camera for the current connection channel, then
        /// refreshes the live stream. The caller must hold administrator level, which is checked
        /// before any device traffic. Channels 4 and higher get ERR_NOT_IMPL with nothing sent.
        /// Device and cast failures come back wrapped as CameraParamsSetException.
        /// </summary>
        public VideoSource.HHERR_CODE SetVideoConfigAll(DeviceProfiles opt)
        {
            // An empty collection is rejected like null because the old-model branch reads opt[0]
            // without checking.
            if (opt == null || opt.Count == 0)
                throw new ArgumentNullException(nameof(opt));

            this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            if (_conString.channel >= 4)
                return VideoSource.HHERR_CODE.ERR_NOT_IMPL;

            try
            {
                // Decides how the stream is refreshed at the end. It becomes true when the
                // new-model main stream changes resolution or the old-model system video format
                // changes, which calls for a disconnect and wait. False leaves a plain
                // ResetCameraSource.
                bool resetStream = false;

                if (this.IsNewModel)
                {
                    // The current channel's whole encoder entry is read first and written back
                    // whole by setVideoConfigNew, so any field a profile does not set keeps the
                    // device's value.
                    var config = getDVSParameterNew().sysVideo[(int) _conString.channel];

                    foreach (BSeriesProfile profile in opt)
                    {
                        BSeriesVideoOptions profileOptions =
                            (BSeriesVideoOptions) profile.ProfileOptions;

                        // Key "0" selects the main encoder and every other key goes to the sub
                        // encoder. If opt holds several non-"0" profiles, the last one in the loop
                        // is what gets written.
                        if (profile.ProfileKey == "0")
                        {
                            // Compared before width and height are overwritten below. Moving the
                            // main stream from 1920x1080 to 1280x720 makes this true; changing
                            // only bitrate or frame rate keeps it false.
                            resetStream = config.stMainVEncCtrl.Width != profileOptions.ResolutionWidth
                                          ||
                                          config.stMainVEncCtrl.Height != profileOptions.ResolutionHeight;

                            config.stMainVEncCtrl.BitflowType = (int)profileOptions.RateControl;
                            config.stMainVEncCtrl.Bitrate = (int)profileOptions.Bitrate;
                            config.stMainVEncCtrl.FrameRate = (int)profileOptions.FrameRate;
                            config.stMainVEncCtrl.KeyInterval = (int)profileOptions.KeyInterval;
                            config.stMainVEncCtrl.Qulity = profileOptions.Quality;
                            config.stMainVEncCtrl.Width = profileOptions.ResolutionWidth;
                            config.stMainVEncCtrl.Height = profileOptions.ResolutionHeight;
                            config.stMainVEncCtrl.EncType = (int)profileOptions.VideoFormat.ToVideoFormat();
                        }
                        else
                        {
                            config.stMinVEncCtrl.BitflowType = (int)profileOptions.RateControl;
                            config.stMinVEncCtrl.Bitrate = (int)profileOptions.Bitrate;
                            config.stMinVEncCtrl.FrameRate = (int)profileOptions.FrameRate;
                            config.stMinVEncCtrl.KeyInterval = (int)profileOptions.KeyInterval;
                            config.stMinVEncCtrl.Qulity = profileOptions.Quality;
                            config.stMinVEncCtrl.Width = profileOptions.ResolutionWidth;
                            config.stMinVEncCtrl.Height = profileOptions.ResolutionHeight;

                            // On B900Megapixel models a requested sub-stream height of 600 is
                            // written as 592; any other height, or any other model, passes through
                            // unchanged.
                            if (profileOptions.ResolutionHeight == 600 && this._camModel.In(BCamModels.B900Megapixel))
                                config.stMinVEncCtrl.Height = 592;

                            config.stMinVEncCtrl.EncType = (int)profileOptions.VideoFormat.ToVideoFormat();
                        }
                    }

                    setVideoConfigNew(config);
                }
                else
                {
                    // Old models hold a single profile, so only the first entry is used and the
                    // rest are ignored. The casts throw if that entry is not a BSeriesProfile
                    // carrying BSeriesVideoOptions, which ends as CameraParamsSetException.
                    BSeriesVideoOptions profileOptions = (BSeriesVideoOptions) ((BSeriesProfile)opt[0]).ProfileOptions;

                    VIDEO_CONFIG config;
                    DVS_Parameter dvsParameter = getDVSParameter();

                    config = dvsParameter.sysVideo[_conString.channel];
                    // Packs two values into one byte: bit 0 is 1 for VBR and 0 otherwise, and
                    // BitflowType sits in the upper four bits. For VBR with BitflowType 2 that is
                    // 1 + 32 = 33. A BitflowType of 16 or more exceeds 255, and Convert.ToByte
                    // throws OverflowException.
                    config.BitflowType = Convert.ToByte(
                            ((profileOptions.RateControl == RateControl.VBR) ? 1 : 0) +
                            (profileOptions.BitflowType*16));
                    config.Bitrate = profileOptions.Bitrate;
                    config.FrameRate = (int) profileOptions.FrameRate;
                    config.KeyInterval = (uint) profileOptions.KeyInterval;
                    // The device's quality scale sits one above the profile's: a profile quality
                    // of 3 is stored as 4.
                    config.Qulity = (byte) (profileOptions.Quality + 1);
                    // The old system video format is kept so that, after setVideoConfig, the value
                    // the switch below may set can be checked for an actual change.
                    var tmpSysVideoFormat = dvsParameter.sysVideoFormat;
                    // Only the model string "B-9xx" maps resolution text to a system video format
                    // code. The two sizes listed in each pair share a code, and a resolution not
                    // listed leaves the format as read.
                    if (this.CamModel == "B-9xx")
                    {
                        switch (profileOptions.ResolutionRepresentation)
                        {
                            case "704x576":
                            case "704x480":
                                dvsParameter.sysVideoFormat = 0;
                                break;
                            case "704x288":
                            case "704x240":
                                dvsParameter.sysVideoFormat = 1;
                                break;
                            case "352x288":
                            case "352x240":
                                dvsParameter.sysVideoFormat = 2;
                                break;
                            case "176x144":
                            case "176x120":
                                dvsParameter.sysVideoFormat = 6;
                                break;
                        }
                    }
                    setVideoConfig(config);
                    // A changed format is written separately through the system config and forces
                    // the full reconnect path; an unchanged format is not written again.
                    if (tmpSysVideoFormat != dvsParameter.sysVideoFormat)
                    {
                        IAMSysOptions sysOptions = GetSysConfig();
                        sysOptions.SysVideoFormat = dvsParameter.sysVideoFormat;
                        SetSysConfig(sysOptions);
                        resetStream = true;
                    }
                }

                // Only the profile whose key matches this connection's profile key is announced
                // through SendCameraSettingsChanged; changes to other profiles raise no
                // notification.
                var mainProfile =
                    opt.Find(x => x.ProfileKey == this._conString.ProfileKey) as
                        BSeriesProfile;

                if(mainProfile != null)
                    SendCameraSettingsChanged(new object[] {mainProfile.ProfileOptions});

                // When the source is not connected, the settings stay on the device and no stream
                // work happens.
                if (this.status == VideoSource.ConStatus.Connected)
                {
                    if (resetStream)
                    {
                        // _needReboot is raised only while
                        // DisconnectAndStartWaitingForAvialability runs with the reboot and
                        // connect intervals, and it is lowered as soon as that call returns.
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
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Reads image settings as percentages through one of three model paths: the sensor struct
        /// for IsNew2Model, the user-data block for B130, and VIDEO_SIGNAL_CONFIG otherwise. Only
        /// the last path updates imageOptionsChannelNum, which GetLensControlConfig reads
        /// afterwards.
        /// </summary>
        public override VideoSource.IAMImageOptions GetImageOptions()
		{
            try
            {
                if (this.IsNew2Model)
                {
                    BSeriesImageOptions result = new BSeriesImageOptions();
                    var supportedOptions = ImageOptionsStandart.Distribute(_camModel, (this.FirmwareVersion as BSeriesFirmwareVersion));
                    
                    VIDEO_IN_SENSOR_S video_in_sensor_new =
                        getImageOptionsNew();

                    // Helper.Scaling maps the device value from the model's own maximum onto
                    // maxValueParamImageOptions. SendImageOptions2Camera passes the same two
                    // limits in reverse order to convert back.
                    result.Brightness = Helper.Scaling(video_in_sensor_new.byBrightness,
                                                       supportedOptions.BrightnessMax, maxValueParamImageOptions);
                    result.Saturation = Helper.Scaling(video_in_sensor_new.bySaturation,
                                                       supportedOptions.SaturationMax, maxValueParamImageOptions);
                    result.Acutance = Helper.Scaling(video_in_sensor_new.bySharpness,
                                                     supportedOptions.AcutanceMax, maxValueParamImageOptions);
                    result.WBRed = Helper.Scaling(video_in_sensor_new.byRed,
                                                  supportedOptions.WBRedMax, maxValueParamImageOptions);
                    result.WBBlue = Helper.Scaling(video_in_sensor_new.byBlue,
                                                   supportedOptions.WBBlueMax, maxValueParamImageOptions);
                    result.Contrast = Helper.Scaling(video_in_sensor_new.byContrast,
                                                     supportedOptions.ContrastMax, maxValueParamImageOptions);
                    result.Gamma = Helper.Scaling(video_in_sensor_new.byGamma,
                                                  supportedOptions.GammaMax, maxValueParamImageOptions);
                    result.Hue = Helper.Scaling(video_in_sensor_new.byHue,
                                                supportedOptions.HueMax, maxValueParamImageOptions);

                    return result;
                }

                if (this._camModel == "B130")
                {
                    B130ImageOptions result = new B130ImageOptions();

                    HH_DOOM_CONFIG hh_doom_config;

                    hh_doom_config = this.GET_HH_DOOM_CONFIG();

                    // B130 stores these three values on a 0–255 scale: a raw 128 gives 128/255*100
                    // = 50.2, which rounds to 50.
                    result.BLC = (byte) Math.Round((hh_doom_config.nBLCValue/(float) 255)*(float) 100, 0);
                    result.Red = (byte) Math.Round((hh_doom_config.nAWBRed/(float) 255)*(float) 100, 0);
                    result.Blue = (byte) Math.Round((hh_doom_config.nAWBBlue/(float) 255)*(float) 100, 0);

                    result.BLCFlag = Convert.ToBoolean(hh_doom_config.bBLC);
                    result.WDRFlag = Convert.ToBoolean(hh_doom_config.bWDRMode);
                    result.AWBFlag = Convert.ToBoolean(hh_doom_config.bAWB);

                    return result;
                }

                BSeriesImageOptions tmp = new BSeriesImageOptions();

                VIDEO_SIGNAL_CONFIG config;
                
                DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG, _conString.channel,
                                          out config);
              
                // For models other than B2.970, brightness and hue span 0–255 and contrast and
                // saturation span 0–127. A raw contrast of 64 becomes 50.4, which rounds to 50.
                if (this._camModel != "B2.970")
                {

                    tmp.Brightness = (byte) Math.Round((config.Brightness/(float) 255)*(float) 100, 0);
                    tmp.Contrast = (byte) Math.Round((config.Contrast/(float) 127)*(float) 100);
                    tmp.Hue = (byte) Math.Round((config.Hue/(float) 255)*(float) 100, 0);
                    tmp.Saturation = (byte) Math.Round((config.Saturation/(float) 127)*(float) 100);
                }
                else
                {
                    tmp.Brightness = (byte)Math.Round((config.Brightness / 255f) * 100f, 0);
                    // B2.970 keeps contrast as 1–7 and saturation as 1–3, and these map linearly
                    // onto 0–100. Contrast 4 gives 50 and saturation 2 gives 50; results are
                    // capped at 100.
                    tmp.Contrast = (byte)Math.Round((((float)config.Contrast - 1) / 6f) * 100f, 0);

                    if (tmp.Contrast > 100)
                        tmp.Contrast = 100;

                    if (tmp.Contrast < 0)
                        tmp.Contrast = 0;

                    tmp.Saturation = (byte)Math.Round((((float)config.Saturation - 1) / 2f) * 100f, 0);

                    if (tmp.Saturation > 100)
                        tmp.Saturation = 100;

                    if (tmp.Saturation < 0)
                        tmp.Saturation = 0;

                    VIDEO_SIGNAL_CONFIG config2;

                    // A second read on channel plus 48 carries the orientation flags. A Brightness
                    // of 1 means mirrored, a Hue of 1 means flipped, and any other value means
                    // off.
                    DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG,
                                          _conString.channel + 48, out config2);

                    tmp.Mirror = config2.Brightness == 1;
                    tmp.Flip = config2.Hue == 1;
                }

                // Cached from the plain channel read, not the +48 one; GetLensControlConfig
                // depends on this value being current.
                imageOptionsChannelNum = config.ChannelNum;

                return tmp;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString,
                                                         MethodBase.GetCurrentMethod().Name, ex);
            }

            return new BSeriesImageOptions();
        }

        /// <summary>
        /// Returns per-model factory values without contacting the device. Newer and listed models
        /// defer to the base class, a few models have fixed values here, and any model not matched
        /// falls through to default BSeriesImageOptions.
        /// </summary>
        public override VideoSource.IAMImageOptions GetDefaultImageOptions()
        {
            try
            {
                if (this.IsNew2Model || this._camModel == "B-9xx" 
                    || this._camModel == "B2.970" || this._camModel.In(BCamModels.B1000Server)
                    || this._camModel == "B-10xx")
                        return base.GetDefaultImageOptions();

                // Fixed byte values for B900Server models, passed in the order of the
                // BSeriesImageOptions constructor.
                if (this._camModel.In(BCamModels.B900Server))
                    return new BSeriesImageOptions((byte)50, (byte)50, (byte)51, (byte)59);
                // The B130 defaults are given as percentages and rounded: 3.92 becomes 4, 50.98
                // becomes 51 and 60.00 becomes 60. All three flags start off.
                if (this._camModel == "B130")
                    return new B130ImageOptions() { BLC = (byte)Math.Round(3.9215688705444336, 0), Blue = (byte)Math.Round(50.98039627075195, 0), Red = (byte)Math.Round(60.000003814697266, 0), BLCFlag = false, WDRFlag = false, AWBFlag = false };
                if (this._camModel == "unknown")
                    return new BSeriesImageOptions((byte)50, (byte)0, (byte)55, (byte)74);

            }
            catch(ThreadAbortException)
            { }
            catch(Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetDefaultImageOptions", ex);
            }

            return new BSeriesImageOptions();
        }

		/// <summary>
		/// Writes percentage image settings back in the device's own units, following the same
		/// three model paths as GetImageOptions. The sensor and B130 paths read the current struct
		/// first, change only the mapped fields, then return at once. The last path builds fresh
		/// structs and sends one or two VIDEO_SIGNAL_CONFIG writes.
		/// </summary>
		protected override VideoSource.HHERR_CODE SendImageOptions2Camera(VideoSource.IAMImageOptions value)
		{
			try
			{
                if (this.IsNew2Model)
                {
                    BSeriesImageOptions imageOptions =
                        (BSeriesImageOptions) value;
                    var supportedOptions = ImageOptionsStandart.Distribute(_camModel, (this.FirmwareVersion as BSeriesFirmwareVersion)); 

                    VIDEO_IN_SENSOR_S video_in_sensor_new =
                        getImageOptionsNew();

                    // Each field is rewritten only when the model supports it. Unsupported fields
                    // go back with the values just read, so the device sees them unchanged.
                    if(supportedOptions.BrightnessSupported)
                        video_in_sensor_new.byBrightness = Helper.Scaling(imageOptions.Brightness,
                                                       maxValueParamImageOptions, supportedOptions.BrightnessMax);

                    if(supportedOptions.ContrastSupported)
                        video_in_sensor_new.byContrast = Helper.Scaling(imageOptions.Contrast,
                                                                    maxValueParamImageOptions, supportedOptions.ContrastMax);

                    if(supportedOptions.SaturationSupported)
                        video_in_sensor_new.bySaturation = Helper.Scaling(imageOptions.Saturation,
                                                       maxValueParamImageOptions, supportedOptions.SaturationMax);

                    if(supportedOptions.AcutanceSupported)
                        video_in_sensor_new.bySharpness = Helper.Scaling(imageOptions.Acutance,
                                                     maxValueParamImageOptions, supportedOptions.AcutanceMax);

                    if(supportedOptions.HueSupported)
                        video_in_sensor_new.byHue = Helper.Scaling(imageOptions.Hue,
                                                       maxValueParamImageOptions, supportedOptions.HueMax);

                    if(supportedOptions.GammaSupported)
                        video_in_sensor_new.byGamma = Helper.Scaling(imageOptions.Gamma,
                                                       maxValueParamImageOptions, supportedOptions.GammaMax);

                    if(supportedOptions.WBRedSupported)
                        video_in_sensor_new.byRed = Helper.Scaling(imageOptions.WBRed,
                                                       maxValueParamImageOptions, supportedOptions.WBRedMax);

                    if(supportedOptions.WBBlueSupported)
                        video_in_sensor_new.byBlue = Helper.Scaling(imageOptions.WBBlue,
                                                       maxValueParamImageOptions, supportedOptions.WBBlueMax);

                    // Green is written here, but GetImageOptions does not read it back, so its
                    // value comes only from the caller.
                    if (supportedOptions.WBGreenSupported)
                        video_in_sensor_new.byGreen = Helper.Scaling(imageOptions.WBGreen,
                                                       maxValueParamImageOptions, supportedOptions.WBGreenMax);


                    DirectSDK.SetServerConfig(_conString, HHCMD_NET.NETCMD_SET_VI_SENSOR,
                                              video_in_sensor_new);

                    return HHERR_CODE.HHERR_NOERROR;
                }

				// Percentages return to 0–255 with Math.Round's default to-even rounding: 50%
				// gives 127.5, which rounds to 128. Flags become 0 or 1.
				if (this._camModel.In("B130"))
				{
                    B130ImageOptions imageOptions =
                        (B130ImageOptions)value;
					HH_DOOM_CONFIG config = this.GET_HH_DOOM_CONFIG();

					config.bAWB = Convert.ToByte(imageOptions.AWBFlag);
					config.bBLC = Convert.ToByte(imageOptions.BLCFlag);
					config.bWDRMode = Convert.ToByte(imageOptions.WDRFlag);
					config.nAWBBlue = (byte) Math.Round((imageOptions.Blue/((float) 100))*(float) 255, 0);
					config.nAWBRed = (byte) Math.Round((imageOptions.Red/((float) 100))*(float) 255, 0);
					config.nBLCValue = (byte) Math.Round((imageOptions.BLC/((float) 100))*(float) 255, 0);

					this.SET_HH_DOOM_CONFIG(config);

					return HHERR_CODE.HHERR_NOERROR;
				}

                // This struct is not read from the device, so fields other than the four set below
                // are sent as their defaults.
                VIDEO_SIGNAL_CONFIG value2 = new VIDEO_SIGNAL_CONFIG();

                if (this._camModel != "B2.970")
                {
                    // Saturation and contrast go to 0–127 and brightness and hue to 0–255: 50%
                    // gives 63.5, which rounds to 64, and 127.5, which rounds to 128.
                    value2.Saturation =
                        (byte)Math.Round((((float)value.Saturation) / 100f) * 127f);
                    value2.Hue =
                        (byte)Math.Round((((float)value.Hue) / 100f) * 255f, 0);
                    value2.Contrast =
                        (byte)Math.Round(((float)value.Contrast / 100f) * 127f);
                    value2.Brightness =
                        (byte)Math.Round((((float)value.Brightness) / 100f) * 255f);

                }
                else
                {
                    value2.Brightness =
                        (byte)Math.Round((((float)value.Brightness) / 100f) * 255f, 0);
                    // B2.970 contrast is 1–7 and saturation is 1–3: 50% becomes 4 and 2, 100%
                    // becomes 7 and 3, and the checks below keep both inside their ranges.
                    value2.Contrast =
                        (byte)Math.Round(((float)value.Contrast / 100f) * 6f + 1f, 0);

                    if(value2.Contrast > 7)
                        value2.Contrast = 7;
                    
                    if(value2.Contrast < 1)
                        value2.Contrast = 1;

                    value2.Saturation =
                        (byte)Math.Round(((float)value.Saturation / 100f) * 2f + 1f, 0);

                    if (value2.Saturation > 3)
                        value2.Saturation = 3;
                    if (value2.Saturation < 1)
                        value2.Saturation = 1;

                    // The orientation record for channel plus 48 mirrors the read path: Brightness
                    // carries mirror and Hue carries flip, as 1 or 0. The casts throw if value is
                    // not a BSeriesImageOptions.
                    VIDEO_SIGNAL_CONFIG value2_2 = new VIDEO_SIGNAL_CONFIG();

                    if (((BSeriesImageOptions)value).Mirror)
                        value2_2.Brightness = 1;
                    else
                        value2_2.Brightness = 0;

                    if (((BSeriesImageOptions)value).Flip)
                        value2_2.Hue = 1;
                    else
                        value2_2.Hue = 0;

                    // The raw saturation percentage travels unscaled in this record. ChannelNo and
                    // ChannelNum come from the freshly created struct: ChannelNo is raised by 48,
                    // and ChannelNum keeps only its low four bits.
                    value2_2.Saturation = ((BSeriesImageOptions)value).Saturation;
                    value2_2.ChannelNo = (byte)(value2_2.ChannelNo + 48);
                    value2_2.ChannelNum = Convert.ToByte(value2_2.ChannelNum & 15);

                    // The orientation record is sent before the main record.
                    DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG,
                                              value2_2, _conString.channel + 48);
                }
                
                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG,
                                              value2, _conString.channel);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
			}

			return HHERR_CODE.HHERR_NOERROR;
		}

        /// <summary>
        /// Returns null for IsNew2Model and B130 cameras, so callers must check. Otherwise it
        /// derives four flags from bits of the cached channel number. For B2970Megapixel models it
        /// also reads three more records.
        /// </summary>
        public LensConfig GetLensControlConfig()
        {
            if (this.IsNew2Model || this._camModel == "B130")
                return null;

            LensConfig result= new LensConfig();

            try
            {
                // Called only to refresh imageOptionsChannelNum; the returned options are
                // discarded.
                this.GetImageOptions();

                // Keeps bits 4–7 and tests one bit per flag. A cached value of 0xA5 masks to 0xA0,
                // giving AWB and BLC true and AGC and AutoIris false.
                int intChannelNum = this.imageOptionsChannelNum & 240;

                result.AWB = Convert.ToBoolean(intChannelNum & 128);
                result.AGC = Convert.ToBoolean(intChannelNum & 64);
                result.BLC = Convert.ToBoolean(intChannelNum & 32);
                result.AutoIrisConfig = Convert.ToBoolean(intChannelNum & 16);

                if (this._camModel == "B-10xx")
                    result.IsAGCSupport = true;

                // Three more records at channel plus 64, 80 and 128 reuse VIDEO_SIGNAL_CONFIG.
                // Brightness is the on/off flag and Hue the value, and the last record also uses
                // Saturation.
                if (this._camModel.In(BCamModels.B2970Megapixel))
                {
                    VIDEO_SIGNAL_CONFIG config;

                    DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG,
                                          (uint)64 + _conString.channel, out config);
                    result.ME = Convert.ToBoolean(config.Brightness);
                    result.MESpeed = config.Hue;

                    DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG,
                                          (uint)80 + _conString.channel, out config);
                    result.SlowShutter = Convert.ToBoolean(config.Brightness);
                    // Slow shutter speed is 0–255 on the device and a percentage here: 128 becomes
                    // 50.
                    result.SlowShutterSpeed = (int)Math.Round((config.Hue / 255f) * 100f, 0);

                    DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG,
                                (uint)128 + _conString.channel, out config);
                    result.AutoShutter = Convert.ToBoolean(config.Brightness);
                    result.FixedShutterValue = config.Hue;
                    result.ColorConvertion = Convert.ToBoolean(config.Saturation);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch(Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return result;
        }

        /// <summary>
        /// Writes lens flags to the camera. It requires administrator level and throws on a null
        /// value. IsNew2Model and B130 cameras return HHERR_NOERROR without writing. Four TW2824
        /// writes carry AWB, AGC, BLC and AutoIris, and B2970Megapixel models then get up to three
        /// VIDEO_SIGNAL_CONFIG records.
        /// </summary>
        public HHERR_CODE SetLensControlConfig(LensConfig value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            if (this.IsNew2Model || this._camModel == "B130")
                return HHERR_CODE.HHERR_NOERROR;

            try
            {
                TW2824_CTRL config = new TW2824_CTRL();

                config.Page = 0;
                config.RegNo = 0;
                config.Unknown = 204;
                // The first reserved word selects which setting the Data byte applies to: 0x341
                // for AWB, 0x342 for AGC, 0x343 for BLC and 0x344 for AutoIris, while
                // LensPlusMinus sends 0x345. The same struct is reused, and only Data and this
                // word change between sends.
                config.nReserved = new uint[] {0x341, 0, 0, 0, 0, 0, 0, 0};
                config.Data = Convert.ToByte(value.AWB);

                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_TW2824, config, _conString.channel);

                config.Data = Convert.ToByte(value.AGC);
                config.nReserved[0] = 0x342;
                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_TW2824, config, _conString.channel);

                config.Data = Convert.ToByte(value.BLC);
                config.nReserved[0] = 0x343;
                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_TW2824, config, _conString.channel);

                config.Data = Convert.ToByte(value.AutoIrisConfig);
                config.nReserved[0] = 0x344;
                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_TW2824, config, _conString.channel);

                // A value of -1 in MESpeed, SlowShutterSpeed or FixedShutterValue skips that
                // record. config2 is shared across the three writes, and Saturation is set only
                // for the last record.
                if (this._camModel.In(BCamModels.B2970Megapixel))
                {
                    VIDEO_SIGNAL_CONFIG config2 = new VIDEO_SIGNAL_CONFIG();

                    if (value.MESpeed != -1)
                    {
                        config2.Brightness = Convert.ToByte(value.ME);
                        config2.Hue = (byte)(value.MESpeed);
                        DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG,
                            config2, (uint)64 + _conString.channel);
                    }

                    if (value.SlowShutterSpeed != -1)
                    {
                        config2.Brightness = Convert.ToByte(value.SlowShutter);
                        // The percentage returns to 0–255: 50 gives 127.5, which rounds to 128.
                        config2.Hue = (byte)Math.Round((value.SlowShutterSpeed / 100f) * 255f, 0);
                        DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG,
                            config2, (uint)80 + _conString.channel);
                    }

                    if (value.FixedShutterValue != -1)
                    {
                        config2.Brightness = Convert.ToByte(value.AutoShutter);
                        // In the default unchecked context, the cast keeps only the low eight
                        // bits, so 300 is sent as 44.
                        config2.Hue = (byte)(value.FixedShutterValue);
                        config2.Saturation = Convert.ToByte(value.ColorConvertion);
                        DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG,
                            config2, (uint)128 + _conString.channel);
                    }
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Sends one TW2824 write with reserved word 0x345 and Data 1 for plus or 0 for minus, on
        /// the current channel.
        /// </summary>
        public HHERR_CODE LensPlusMinus(bool plus)
        {
            try
            {
                TW2824_CTRL config = new TW2824_CTRL();

                config.Page = 0;
                config.RegNo = 0;
                config.Unknown = 204;
                config.nReserved = new uint[] { 0x345, 0, 0, 0, 0, 0, 0, 0 };
                config.Data = Convert.ToByte(plus);

                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_TW2824, config, _conString.channel);
            }
            catch(ThreadAbortException)
            {}
            catch(Exception ex)
            {
                throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

		/// <summary>
		/// Reads the B130 lens and image block: user-data index 0x81 is fetched and its bytes are
		/// unmarshalled into HH_DOOM_CONFIG. Other models get a default struct with no device call.
		/// </summary>
		private HH_DOOM_CONFIG GET_HH_DOOM_CONFIG()
		{
			HH_DOOM_CONFIG result = new HH_DOOM_CONFIG();

			if (this._camModel != "B130")
				return result;

			try
			{
				USERDATA_CONFIG config;

                DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_USERDATA, 0x81, out config);
	
				result = MarshalEx.ByteArrayToStructure<HH_DOOM_CONFIG>(config.userData);
			}
			catch (ThreadAbortException)
			{}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, MethodBase.GetCurrentMethod().Name, ex);
			}

			return result;
		}

		/// <summary>
		/// Marshals the struct to bytes, records the real length in nDataLen, then resizes the
		/// buffer to 0xfc bytes (padding with zeros or cutting a longer buffer) and writes it to
		/// user-data index 0x81.
		/// </summary>
		private HHERR_CODE SET_HH_DOOM_CONFIG(HH_DOOM_CONFIG domConfig)
		{
			try
			{
				USERDATA_CONFIG config = new USERDATA_CONFIG();

				config.userData = MarshalEx.StructureToByteArray(domConfig);
				config.nDataLen = config.userData.Length;
				Array.Resize<byte>(ref config.userData, 0xfc);

                DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_USERDATA, config, 0x81);
			}
			catch (ThreadAbortException)
			{}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
			}

			return HHERR_CODE.HHERR_NOERROR;
		}

        /// <summary>
        /// Chooses the network-settings implementation from CheckIsNewModel on the given model
        /// string: new models get BSeriesSDKNewNetworkSettings and others get
        /// BSeriesSDKOldNetworkSettings.
        /// </summary>
        protected override BSeriesNetworkSettings CreateNetworkSettings(string deviceModel,
                                                                        FirmwareVersion firmwareVersion)
        {
            var isNewModel = this.CheckIsNewModel(deviceModel);

            BSeriesSDKNetworkSettings result = null;
            if (isNewModel)
                result = new BSeriesSDKNewNetworkSettings(this);
            else
                result = new BSeriesSDKOldNetworkSettings(this);

            return result;
        }

        /// <summary>
        /// Returns the LAN settings, or the Wi-Fi addressing when the camera is reached over Wi-Fi.
        /// Before passing the result to UpdateParams, it records in _connectionMethod which path
        /// the connection uses.
        /// </summary>
        public override VideoSource.IAMNetworkOptions GetNetworkConfig()
        {
            VideoSource.NetworkOptions result = new VideoSource.NetworkOptions();

            try
            {
                bool isIp = true;

                foreach (char ch in _conString.ip)
                {
                    if (!Char.IsNumber(ch) && !Char.IsPunctuation(ch))
                    {
                        isIp = false;
                        break;
                    }
                }
                string ipStr = _conString.ip; 
                if (!isIp)
                    ipStr = System.Net.Dns.GetHostAddresses(_conString.ip)[0].ToString();

                var lanSettings = GetLanConfig();
                var wifiSettings = GetWiFiSettings();

                // The LAN settings are the base result; only the four addressing fields are
                // replaced in the Wi-Fi case.
                result = (VideoSource.NetworkOptions)lanSettings;

                // Wi-Fi is tested first, so if both interfaces report the connected address, the
                // connection is classed as Wi-Fi.
                if (ipStr == wifiSettings.IPAddress)
                {
                    _connectionMethod = ConnectionMethods.WiFi;

                    result.IP = wifiSettings.IPAddress;
                    result.Gateway = wifiSettings.Gateway;
                    result.Subnet = wifiSettings.SubnetMask;
                    result.DNS = wifiSettings.DNS1;
                }
                else if (ipStr == lanSettings.IP)
                    _connectionMethod = ConnectionMethods.LAN;
                else
                    _connectionMethod = ConnectionMethods.Other;
                
                UpdateParams(result);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(this._conString, "GetNetworkConfig", ex);
            }

            return result;
        }
    }
}
