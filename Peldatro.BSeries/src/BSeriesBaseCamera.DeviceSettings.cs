/*
 * Implements the device-settings side of a B-series camera: enabling audio and talk-back, the
 * on-screen title, still-image capture, image options, network and alarm hooks, the PIR detector
 * and output-contact programs. Most features first read which protocol the model and firmware
 * support from CamSupportFunctions or SupportFunctions. They then pick an SDK or CGI
 * implementation, falling back to SDK or null when the protocol or the user level rules CGI out.
 * Most setters require administrator level through CheckSecurityLevel, and failures are wrapped in
 * camera exceptions that carry the connection string. Shared state lives in fields such as
 * specificParams.textOverlay, isAudioEnabledOnDevice, cameraTitle and outputContactProgramList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Peldatro.BSeries.NetworkSettings;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.CameraStream;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.Log4net.Extensions;
using Peldatro.Player;
using Peldatro.RecordFileStream;
using Peldatro.WebSourceView;
using Peldatro;
using Peldatro.TemplateRepositor;
using log4net;
using Newtonsoft.Json;

using VideoSource;

namespace Peldatro.BSeries
{
  public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
  {
	#region BaseCamera Members

    #region AudioSettings

    /// <summary>
    /// Chooses the audio settings manager from the protocol the model supports. Unsupported and any
    /// unlisted protocol value both yield null, so callers must handle a missing manager.
    /// </summary>
    protected override Camera.IAudioSettingsManager CreateAudioSettingsManagerImpl()
    {
        switch (CamSupportFunctions.AudioSettingsProtocol)
        {
            case AudioSettingsProtocol.SDK: 
                return new AudioSettingsManagerSdk(this);
            case AudioSettingsProtocol.CGIv1:
                return new AudioSettingsManagerCgi(this, CamSupportFunctions.HttpAuthenticationProtocol);
            case AudioSettingsProtocol.Unsupported:
            default:
                return null;
        }
    }

    /// <summary>
    ///	Выравнить состояние аудио (в камере и в плеере)
    /// Возвращает TRUE при необходимости переподключиться к потоку
    /// </summary>
    protected bool RegulateAudioOnState()
	{
        // Stays false unless one of the two branches below changes the device or player state.
        bool isNeedReconnect = default(bool);

        try
        {
            // Without an audio settings API the device cannot be queried, so audio is assumed to
            // be on and a reconnect is still requested to pick it up in the player.
            if (!this.Capabilities.Audio.AudioSettingsSupported)
            {
                isAudioEnabledOnDevice = true;

                isNeedReconnect = true;
            }
            else if (!isAudioEnabledOnDevice && this.securityLevel == UserSecurityLevelType.Administrator)
            {
                // Only an administrator can switch audio on in the device. Other users fall
                // through with isNeedReconnect false and isAudioEnabledOnDevice unchanged.
                var settings = new BSeriesAudioSettings(CamModel, (BSeriesFirmwareVersion)FirmwareVersion, CloudType.Other);
                settings.AudioOn.Value = true;

                this.AudioSettings.Set(settings, true);

                isAudioEnabledOnDevice = true;

                isNeedReconnect = true;

                // The stream is reconnected here as well as reported to the caller through the
                // return value.
                ReconnectVideoStream(TimeSpan.FromSeconds(30));
            }
        }
        catch (Exception) { }

        // Any exception above is swallowed, so this returns whatever value the flag had reached
        // before the failure.
        return isNeedReconnect;
	}
    #endregion


    /// <summary>
    /// Maps the model's audio-out protocol to a talk handler. The AdminOnly CGI variants are used
    /// only for administrators, and other users get the SDK handler instead; Unsupported returns
    /// null and unknown values throw.
    /// </summary>
    public override ITalkHandler GetTalkHandler()
    {
        switch (CamSupportFunctions.AudioOutProtocol)
        {
            case AudioOutProtocol.SDK:
                return new TalkHandlerSDK(conString);
            case AudioOutProtocol.CGIv1AdminOnly:
                // The false argument is passed to the security check here, unlike the setters
                // below, which pass true; the result selects between CGI and SDK.
                if (CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, false))
                {
                    return new TalkHandlerCGIv1(conString, networkTimeouts);
                }
                else
                {
                    return new TalkHandlerSDK(conString);
                }
            case AudioOutProtocol.CGIv1AllUsers:
                return new TalkHandlerCGIv1(conString, networkTimeouts);
            case AudioOutProtocol.CGIv2AdminOnly:
                if (CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, false))
                {
                    return new TalkHandlerCGIv2(conString, networkTimeouts);
                }
                else
                {
                    return new TalkHandlerSDK(conString);
                }
            case AudioOutProtocol.CGIv2AllUsers:
                return new TalkHandlerCGIv2(conString, networkTimeouts);
            case AudioOutProtocol.Unsupported:
                return null;
            default:
                throw new EnumValueIsUnexpectedException<AudioOutProtocol>(camSupportFunctions.AudioOutProtocol);
        }
    }
	public override AudioVideoStreamParameters GetCapitureAudioSettings()
	{
        // Capture is always described as 16-bit PCM, with the sample rate copied from the current
        // stream info.
        return new AudioVideoStreamParameters
        {
            audioBitsPerSample = 16,
            audioChannels = Math.Max(StreamInfo.AudioChannels, 1),// иногда в потоке может содержаться информация о том, что аудио записывается с 0-ю каналами, а на самом деле оно есть, по этому приходится выставлять последствия захвата если в потоке нет информации об аудиоканалах, чтобы потом корректно читать полученый файл
            audioFormatTag = AudioVideoFormats.AudioFormatTag.WAVE_FORMAT_PCM,
            audioSamplesPerSec = StreamInfo.AudioSamplesPerSec
        };
	}
	public override IAMTextOverlay GetOSDConfig()
	{
		IAMTextOverlay response = new TextOverlay();//результат всегда должен быть с конкретным типом TextOverlay, так как работа с ним ведется как с TextOverlay'ом по всей программе
		try
		{
            // IsHardwareTitleUsing decides whether the title lives in the camera (hardware) or is
            // drawn by this program from specificParams (software).
            if (IsHardwareTitleUsing)
            {
                return GetOSDConfigHardware();
            }
            else
            {
                return GetOSDConfigSoftware();
            }
		}
		catch (ThreadAbortException) { }
		catch (Exception ex)
		{
			// Any failure other than a thread abort is rethrown as CameraParamsReceptionException
			// naming this operation.
			throw new CameraParamsReceptionException(_conString, "GetOSDConfig", ex);
		}

		return response;
	}
    protected virtual IAMTextOverlay GetOSDConfigHardware()
    {
        // Base hardware read returns an empty overlay; derived cameras override it to query the
        // device.
        return new TextOverlay();
    }
    protected virtual IAMTextOverlay GetOSDConfigSoftware()
    {
        // Returns the Clone of the stored overlay, not the stored instance itself.
        return (TextOverlay)specificParams.textOverlay.Clone();
    }
	/// <summary>
	/// Writes the overlay to the active target first and only touches the other target after that
	/// succeeds, so both stay consistent when the first write fails.
	/// </summary>
	public override HHERR_CODE SetOSDConfig(IAMTextOverlay value)
	{
	    if (value == null)
	        throw new ArgumentNullException();

	    var response = HHERR_CODE.HHERR_NOERROR;
		try
		{
            if (IsHardwareTitleUsing)
            {
                // In hardware mode the device is written first, then the same values are mirrored
                // into the software store.
                response = SetOSDConfigHardware(value);
                if (response == HHERR_CODE.HHERR_NOERROR)
                {
                    SetOSDConfigSoftware(value);
                }
            }
            else
            {
                response = SetOSDConfigSoftware(value);
                if (response == HHERR_CODE.HHERR_NOERROR)
                {
                    // In software mode the device overlay is reset with an empty TextOverlay so
                    // the camera does not draw a second title. The result of that call is not
                    // checked.
                    SetOSDConfigHardware(new TextOverlay());
                }
            }

            if (response == HHERR_CODE.HHERR_NOERROR)
            {
                // cameraTitle follows the primary write only, so a failed write leaves the old
                // title in place.
                cameraTitle = value.Title;
            }
		}
		catch (ThreadAbortException)
		{ //прерывание (остановка потока, которфый управляет данной операцией)
            // An aborted controlling thread is reported to the caller as a connection failure
            // instead of an exception.
            response = HHERR_CODE.HHNETERR_CONNECTFAIL;
		}
		catch (Exception ex)
		{
			throw new CameraParamsSetException(_conString, "SetOSDConfig", ex);
		}

		return response;
	}
    protected virtual HHERR_CODE SetOSDConfigHardware(IAMTextOverlay value)
    {
        // Base hardware write does nothing and reports success; derived cameras override it to
        // send the overlay to the device.
        return HHERR_CODE.HHERR_NOERROR;
    }
    protected virtual HHERR_CODE SetOSDConfigSoftware(IAMTextOverlay value)
    {
        // Edits the shared specificParams.textOverlay in place, copying seven display fields from
        // the argument.
        TextOverlay textOverlay = specificParams.textOverlay;

        textOverlay.IsVisibleBitrate = value.IsVisibleBitrate;
        textOverlay.IsVisibleDate = value.IsVisibleDate;
        textOverlay.IsVisibleTime = value.IsVisibleTime;
        textOverlay.IsVisibleTitle = value.IsVisibleTitle;
        textOverlay.IsVisibleWeek = value.IsVisibleWeek;
        textOverlay.Title = value.Title;
        textOverlay.Color = value.Color;

        return HHERR_CODE.HHERR_NOERROR;
    }

	/// <summary>
	/// Validates a title only in hardware mode. In software mode it returns true and leaves both
	/// ref arguments untouched.
	/// </summary>
	public override bool CheckTitle(string title, ref string allowRule, ref string restrictedChar)
	{
		bool ok = true;
        if (IsHardwareTitleUsing)
        {
            allowRule = "a-z, A-Z, 0-9, (), -, ., _";
            // restrictedChar collects every offending character in order, including repeats. For
            // example, "Cam#1!#" returns false with restrictedChar "#!#".
            restrictedChar = "";
            foreach (char ch in title.ToCharArray())
            {                
                // The numeric ranges are the ASCII codes for a-z, A-Z and 0-9; a space is accepted
                // alongside the listed punctuation.
                if (!(((ch >= 97) && (ch <= 122)) || //a-z
                      ((ch >= 65) && (ch <= 90)) || //A-Z
                      ((ch >= 48) && (ch <= 57)) || //0-9
                      (ch == '(') || (ch == ')') || (ch == ' ') ||
                      (ch == '-') || (ch == '.') || (ch == '_')))
                {
                    restrictedChar = restrictedChar + ch.ToString();
                    ok = false;
                }
            }
        }
		
		return ok;
	}
	#endregion

	/// <summary>
	/// Обновить список доступных профилей
	/// </summary>
  public override void RefreshAvailableProfiles()
	{
        // Reloads profiles only when a list has already been loaded; a null list stays null here.
        if (profiles != null)
		{
            profiles = GetAvaliableProfiles();
		}
	}

    /// <summary>
    /// Maps a requested size onto something the device can produce. An exact profile match is
    /// returned as is; otherwise each side is rounded down to a multiple of 16 and then clamped to
    /// the profile range.
    /// </summary>
    private AudioVideoFormats.VideoResolution GetCorrectImageResolution(AudioVideoFormats.VideoResolution requested)
    {
        if (requested == null)
            throw new ArgumentException("requested");

        // Reading Profiles with no entries makes Min and Max throw InvalidOperationException,
        // which the image getters wrap as GetDeviceImageException.
        var capabilityResolutions = Profiles.Select(x => x.Resolution).ToArray();
        int minCapWidth = capabilityResolutions.Min(x => x.Width);
        int maxCapWidth = capabilityResolutions.Max(x => x.Width);
        // Minimum and maximum width and height are taken independently, so a clamped result can
        // pair a width and a height that come from different profiles.
        int minCapHeight = capabilityResolutions.Min(x => x.Height);
        int maxCapHeight = capabilityResolutions.Max(x => x.Height);

        if (requested.In(capabilityResolutions))
        {
            return requested;
        }

        // Example with profiles 640x480 and 1920x1080: 1000x700 aligns to 992x688 and is returned,
        // 300x200 aligns to 288x192 and becomes 640x480, and 4000x3000 becomes 1920x1080.
        var alignedRequested = new AudioVideoFormats.VideoResolution(
            requested.Width / 16 * 16,
            requested.Height / 16 * 16);
        if (alignedRequested.Width < minCapWidth || alignedRequested.Height < minCapHeight)
        {
            return new AudioVideoFormats.VideoResolution(minCapWidth, minCapHeight);
        }

        if (alignedRequested.Width > maxCapWidth || alignedRequested.Height > maxCapHeight)
        {
            return new AudioVideoFormats.VideoResolution(maxCapWidth, maxCapHeight);
        }

        return alignedRequested;
    }
    /// <summary>
    /// Takes a frame through the SDK and then rescales and re-encodes it with ScaleAndFormat.
    /// </summary>
    protected async Task<byte[]> GetImageBySdkAsync(ImageFormat imageFormat = null, AudioVideoFormats.VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default(CancellationToken))
    {
        try
        {
            TimeSpan? cancellationTimeout = null;
            // A negative timeout, the default -1, passes no timeout, leaving the SDK call to the
            // cancel token and its own limits.
            if (timeout >= 0)
            {
                cancellationTimeout = TimeSpan.FromMilliseconds(timeout);
            }

            var capturedImage = await DirectSDK.GetImageAsync(conString, cancellationTimeout, cancelToken).ConfigureAwait(false); ;

            return ScaleAndFormat(capturedImage, imageFormat, resolution);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown unchanged so callers can tell it apart from the
            // GetDeviceImageException used for every other failure.
            throw;
        }
        catch (Exception ex)
        {
            throw new GetDeviceImageException(conString, MacAddress, imageFormat, resolution, ex);
        }
    }
    /// <summary>
    /// Fetches a still image over HTTP, choosing the CGI version from the model's protocol and the
    /// user level. Unsupported returns null without making a request.
    /// </summary>
    protected async Task<byte[]> GetImageByCgiAsync(ImageFormat imageFormat = null, AudioVideoFormats.VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default(CancellationToken))
    {
        try
        {
            string requestURI = "";
            switch (CamSupportFunctions.ImageGettingProtocol)
            {
                case ImageGettingProtocol.CGIv1:
                    requestURI = GetImageRequestURI_CGIv1(resolution);
                    break;
                case ImageGettingProtocol.CGIv2AdminOnly:
                    // CGIv2 is used only for administrators; other users get the CGIv1 URI.
                    if (CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, false))
                    {
                        requestURI = GetImageRequestURI_CGIv2(resolution);
                    }
                    else
                    {
                        requestURI = GetImageRequestURI_CGIv1(resolution);
                    }
                    break;
                case ImageGettingProtocol.Unsupported:
                    return null;
                default:
                    throw new EnumValueIsUnexpectedException<ImageGettingProtocol>(CamSupportFunctions.ImageGettingProtocol);
            }

            // A negative timeout uses the camera's configured NetworkTimeouts. Otherwise both the
            // local and global request timeouts are set to the given milliseconds.
            var cancellationTimeout = (timeout < 0) ? NetworkTimeouts :
                new NetworkTimeoutAggregator
                {
                    LocalRequestTimeout = timeout,
                    GlobalRequestTimeout = timeout
                };

            // The body is kept as raw bytes (DecodeResponseData false) because it is image data
            // that ScaleAndFormat decodes.
            var options = new CreateResponseOptions
            {
                DecodeResponseData = false
            };
            var response = await HttpSource.GetResponseAsync(new Uri(requestURI), conString, cancellationTimeout, null, null, cancelToken, options).ConfigureAwait(false);

            return ScaleAndFormat(response.RawData, imageFormat, resolution);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new GetDeviceImageException(conString, MacAddress, imageFormat, resolution, ex);
        }
    }

    private string GetImageRequestURI_CGIv1(AudioVideoFormats.VideoResolution resolution = null)
    {
        // The port is appended only when it is set and not 80. For example, HttpPort 8080 gives
        // "host:8080", while 80 or 0 gives just "host".
        string hostPort = conString.ip + ((conString.HttpPort > 0) && (conString.HttpPort != 80) ? ":" + conString.HttpPort : "");

        // Credentials go into the query when the firmware is unknown or its first level is below
        // 3. For example, levels starting 2 add "&user=...&pwd=...", while levels starting 3, or a
        // firmware with no levels, add nothing.
        string authCredentials = (FirmwareVersion != null && (!(FirmwareVersion.Levels?.Length > 0) || (FirmwareVersion.Levels[0] >= 3))) ? "" : "&user=" + conString.login + "&pwd=" + conString.password;
        string requestURI = String.Format("http://{0}/cgi-bin/images_cgi?channel={1}{2}",
            hostPort,
            conString.channel,
            authCredentials
        );

        if (resolution != null)
        {
            // A requested size is first fitted to the device profiles, so the URI never asks for
            // an arbitrary size.
            var correctResolution = GetCorrectImageResolution(resolution);

            requestURI = String.Format("{0}&width={1}&height={2}",
                requestURI,
                correctResolution.Width, correctResolution.Height
            );
        }

        return requestURI;
    }
    private string GetImageRequestURI_CGIv2(AudioVideoFormats.VideoResolution resolution = null)
    {
        string hostPort = conString.ip + ((conString.HttpPort > 0) && (conString.HttpPort != 80) ? ":" + conString.HttpPort : "");
        // CGIv2 requests always carry a fixed compression value of 35.
        int compression = 35;
        string requestURI = String.Format("http://{0}/cgi-bin/jpg/image.cgi?channel={1}&compression={2}",
            hostPort,
            conString.channel,
            compression
        );

        if (resolution != null)
        {
            var correctResolution = GetCorrectImageResolution(resolution);

            // CGIv2 takes the size as one "WxH" parameter instead of separate width and height
            // parameters.
            requestURI = String.Format("{0}&resolution={1}x{2}",
                requestURI,
                correctResolution.Width, correctResolution.Height
            );
        }

        return requestURI;
    }

    public override void SetImageOptions(IAMImageOptions value)
	{
        if (value == null)
            throw new ArgumentNullException("value");

        // Administrator level is checked before anything is sent; the true argument is used by all
        // the setters in this file.
        CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

		try
		{
            // The cast means only BSeriesImageOptions are accepted. Any other IAMImageOptions
            // implementation fails with InvalidCastException.
            SendImageOptions2Camera((BSeriesImageOptions)value);
		}
		catch (ThreadAbortException) { }
		catch (Exception ex)
		{
			throw ex;
		}
	}
    /// <summary>
    /// Builds default image options from the per-model and per-firmware standard table, without
    /// contacting the camera.
    /// </summary>
    public virtual IAMImageOptions GetDefaultImageOptions()
    {
        BSeriesImageOptions response = new BSeriesImageOptions();

        try
        {
            BSeriesFirmwareVersion fv = FirmwareVersion as BSeriesFirmwareVersion;//всегда конкретным типом

            ImageOptionsStandart formTitle = ImageOptionsStandart.Distribute(
                _camModel,
                fv);

            // Each default is converted with Helper.Scaling from the device range, bounded by its
            // ...Max value, to the program-wide range maxValueParamImageOptions.
            response.Brightness = Helper.Scaling(formTitle.BrightnessDefault, formTitle.BrightnessMax, maxValueParamImageOptions);
            response.Hue = Helper.Scaling(formTitle.HueDefault, formTitle.HueMax, maxValueParamImageOptions);
            response.Saturation = Helper.Scaling(formTitle.SaturationDefault, formTitle.SaturationMax, maxValueParamImageOptions);

            response.Contrast = Helper.Scaling(formTitle.ContrastDefault, formTitle.ContrastMax, maxValueParamImageOptions);
            response.Acutance = Helper.Scaling(formTitle.AcutanceDefault, formTitle.AcutanceMax, maxValueParamImageOptions);
            response.Gamma = Helper.Scaling(formTitle.GammaDefault, formTitle.GammaMax, maxValueParamImageOptions);

            response.WBRed = Helper.Scaling(formTitle.WbRedDefault, formTitle.WBRedMax, maxValueParamImageOptions);
            response.WBGreen = Helper.Scaling(formTitle.WbGreenDefault, formTitle.WBGreenMax, maxValueParamImageOptions);
            response.WBBlue = Helper.Scaling(formTitle.WbBlueDefault, formTitle.WBBlueMax, maxValueParamImageOptions);

            response.Mirror = formTitle.MirrorDefault;
            response.Flip = formTitle.FlipDefault;
            if (formTitle.PowerFreqSupported)
            {
                // PowerFreqAvailable is a ';'-separated list and PowerFreqDefault is an index into
                // it. For example, with "A;B" and index 1, the enum member whose GetName() is "B"
                // is chosen; with no match, PowerFreq keeps the default of a new
                // BSeriesImageOptions.
                var freqs = formTitle.PowerFreqAvailable.Split(new[] { ';' });
                foreach (PowerFrequency freq in Enum.GetValues(typeof(PowerFrequency)))
                {
                    if (freq.GetName() == freqs[formTitle.PowerFreqDefault])
                    {
                        response.PowerFreq = freq;
                        break;
                    }
                }
            }
        }
        catch (ThreadAbortException) { }
        catch (Exception ex)
        {
            throw new CameraParamsReceptionException(_conString, "GetDefaultImageOptions", ex);
        }

        return response;
    }
    /// <summary>
    /// Resets the camera to its standard image defaults and returns the options that were sent, so
    /// the caller can refresh its view.
    /// </summary>
    public override IAMImageOptions SetDefaultImageSet()
    {
        CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

        IAMImageOptions result = new BSeriesImageOptions();

        try
        {
            result = GetDefaultImageOptions();

            SendImageOptions2Camera(result);
        }
        catch (ThreadAbortException) { }
        catch (Exception ex)
        {
            throw new CameraParamsSetException(_conString, "SetDefaultImageSet", ex);
        }

        return result;
    }
    #region NetworkSettings

    protected virtual BSeriesNetworkSettings CreateNetworkSettings(string deviceModel, FirmwareVersion firmwareVersion)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Applies changed network settings to the camera parameters. A reboot is only marked as needed
    /// while the camera is connected or connecting, since otherwise there is no session to restart.
    /// </summary>
    protected virtual void networkSettings_SettingsChanged(object sender, SettingsChangedArgs e)
    {
        this.UpdateParams(e.Settings);

        if (e.IsNeedReboot)
        {
            if ((this.status == ConStatus.Connected) || (this.status == ConStatus.Connecting))
            {
                this._needReboot = true;
            }
        }
    }

    protected override INetworkManager CreateNetworkManagerImpl()
    {
        return new BSeriesBaseNetworkManager(this);
    }
    #endregion


    /// <summary>
    /// Each alarm object gets its own log4net-backed logger for DeviceAlarms.
    /// </summary>
    protected override DeviceAlarms CreateAlarmsImpl()
    {
        return new BSeriesAlarms(this, new Log4NetLoggerFactory().CreateLogger<DeviceAlarms>());
    }
    protected override void CheckAlarmStatus(out bool isMotionAlarmOn, out bool isInputAlarmOn, out bool isAudioAlarmOn)
    {
        // A missing alarm listener or audio detector counts as "no alarm" and does not throw.
        isMotionAlarmOn = alarmListener?.IsAlarmOn(AlarmType.Motion) ?? false;
        isInputAlarmOn = alarmListener?.IsAlarmOn(AlarmType.Input) ?? false;
        isAudioAlarmOn = audioDetector?.IsRaised ?? false;
    }
    protected override bool CheckPirAlarmStatus()
    {
        return alarmListener?.IsAlarmOn(AlarmType.PirMotionDetector) ?? false;
    }
    /// <summary>
    /// Reads the PIR detector settings with two CGI requests: param.cgi for the enable flag, then
    /// sensor_cgi for the recording limits. It returns null when the firmware is not a
    /// BSeriesFirmwareVersion or the model does not support the PIR protocol.
    /// </summary>
    public BSeriesPirDetectorConfig GetPirDetectorConfig()
    {
        HttpWebRequest request = null;
        CameraResponse response = null;
        BSeriesFirmwareVersion firmwareVersion = FirmwareVersion as BSeriesFirmwareVersion;
        if (firmwareVersion == null || SupportFunctions.Distribute(CamModel, GetType(), firmwareVersion).PirDetectorProtocol == PirDetectorProtocol.Unsupported)
            return null;

        var result = new BSeriesPirDetectorConfig();

        try
        {
            string requestURI = String.Format("http://{0}/cgi-bin/{1}?action={2}",
                _conString.HttpHost,
                "param.cgi",
                "list"
            );
            requestURI += String.Format("&group={0}",
                 "PIR"
                );
            request = HttpSource.GetWebRequest(requestURI, _conString, NetworkTimeouts);
            response = new CameraResponse(request, null, 0, true, null);
            // param.cgi signals an error either with a non-OK status or with a body that starts
            // with '#'.
            if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.StartsWith("#"))
                throw new RequestFailedException(requestURI);

            string key = "root.pir.enable";
            if (response.BodyLines.Contains(key))
            {
                // Only the exact value "yes" means enabled. A missing key leaves IsDetectorOn as
                // the default of a new BSeriesPirDetectorConfig.
                result.IsDetectorOn = response.BodyLines[key].ToString() == "yes";
            }


            requestURI = String.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                _conString.HttpHost,
                "sensor_cgi",
                "get",
                _conString.channel
            );
            request = HttpSource.GetWebRequest(requestURI, _conString, NetworkTimeouts);
            response = new CameraResponse(request, null, 0, true, null);
            // sensor_cgi errors are detected by the text "Request failed" in the body, and the
            // body is reported with line breaks flattened to spaces.
            if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);

            key = "prerecordtime";
            if (response.BodyLines.Contains(key))
            {
                // Keys missing from the response leave the matching property unset. Non-numeric
                // values make Convert throw, and that is wrapped below.
                result.PreRecordTime = Convert.ToInt32(response.BodyLines[key]);
            }
            key = "postrecordtime";
            if (response.BodyLines.Contains(key))
            {
                result.PostRecordTime = Convert.ToInt32(response.BodyLines[key]);
            }
            key = "maxrecordtime";
            if (response.BodyLines.Contains(key))
            {
                result.MaxRecordTime = Convert.ToInt32(response.BodyLines[key]);
            }
            key = "maxrecordsize";
            if (response.BodyLines.Contains(key))
            {
                result.MaxRecordSize = Convert.ToInt64(response.BodyLines[key]);
            }
            key = "recordlimittype";
            if (response.BodyLines.Contains(key))
            {
                switch (response.BodyLines[key].ToString().ToLower())
                {
                    case "size":
                        result.RecordLimitType = RecordLimitType.Size;
                        break;
                    case "duration":
                    // Any value other than "size", compared case-insensitively, is read as
                    // Duration.
                    default:      
                        result.RecordLimitType = RecordLimitType.Duration;
                        break;
                }
            }
        }
        catch (ThreadAbortException) { }
        catch (Exception ex)
        {
            // On failure the last request is aborted with its response before the error is
            // wrapped.
            if (request != null)
            {
                request.Abort(response);
            }
            throw new CameraParamsReceptionException(_conString, "GetPirDetectorConfig", ex);
        }

        return result;
    }
    /// <summary>
    /// Writes PIR settings with the same two CGI endpoints as the reader. Unlike the reader, an
    /// unsupported model or firmware throws NotImplementedException instead of returning null.
    /// </summary>
    public void SetPirDetectorConfig(BSeriesPirDetectorConfig config)
    {
        if (config == null)
            throw new ArgumentNullException("config");

        BSeriesFirmwareVersion firmwareVersion = FirmwareVersion as BSeriesFirmwareVersion;
        if (firmwareVersion == null || SupportFunctions.Distribute(CamModel, GetType(), firmwareVersion).PirDetectorProtocol == PirDetectorProtocol.Unsupported)
            throw new NotImplementedException();

        CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);


        HttpWebRequest request = null;
        CameraResponse response = null;
        try
        {
            string requestURI = String.Format("http://{0}/cgi-bin/{1}?action={2}",
                _conString.HttpHost,
                "param.cgi",
                "update"
            );
            // The enable flag is always sent, as "yes" or "no", even when the limit fields below
            // are all null.
            requestURI += String.Format("&PIR.Enable={0}",
                config.IsDetectorOn ? "yes" : "no"
                );
            request = HttpSource.GetWebRequest(requestURI, _conString, NetworkTimeouts);
            response = new CameraResponse(request, null, 0, true, null);
            if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.StartsWith("#"))
                throw new RequestFailedException(requestURI);


            requestURI = String.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                _conString.HttpHost,
                "sensor_cgi",
                "set",
                _conString.channel
            );
            // Only fields with values are appended, so null fields stay unchanged on the device.
            // For example, PreRecordTime 5 and Size give
            // "...&channel=N&PreRecordTime=5&RecordLimitType=size".
            if (config.PreRecordTime.HasValue)
            {
                requestURI += String.Format("&PreRecordTime={0}",
                    config.PreRecordTime
                );
            }
            if (config.PostRecordTime.HasValue)
            {
                requestURI += String.Format("&PostRecordTime={0}",
                    config.PostRecordTime
                );
            }
            if (config.RecordLimitType.HasValue)
            {
                requestURI += String.Format("&RecordLimitType={0}",
                    config.RecordLimitType == RecordLimitType.Size ? "size" : "duration"
                );
            }
            if (config.MaxRecordSize.HasValue)
            {
                requestURI += String.Format("&MaxRecordSize={0}",
                    config.MaxRecordSize
                );
            }
            if (config.MaxRecordTime.HasValue)
            {
                requestURI += String.Format("&MaxRecordTime={0}",
                    config.MaxRecordTime
                );
            }
            request = HttpSource.GetWebRequest(requestURI, _conString, NetworkTimeouts);
            response = new CameraResponse(request, null, 0, true, null);
            if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.Contains("Request failed"))
                throw new RequestFailedException(requestURI);
        }
        catch (ThreadAbortException) { }
        catch (Exception ex)
        {
            throw new CameraParamsSetException(_conString, "SetPirDetectorConfig", ex);
        }
        finally
        {
            // The last request is aborted in every case, including success, which releases its
            // response.
            if (request != null)
            {
                request.Abort(response);
            }
        }
    }

    /// <summary>
    /// Runs synchronously. After the administrator check, the output programs are rebuilt only when
    /// both support flags are exactly true; a null flag counts as unsupported.
    /// </summary>
    public void UpdateOutputSensorConfigAsync(IOControllerSettings value)
    {
        if (value == null)
            throw new ArgumentNullException("value");

        CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

        if ((IsOutputSensorSupported == true) && (IsOutputSensorSettingSupported == true))
        {
            RefreshOutputContactProgramList(value);
        }
    }
    protected virtual void RefreshOutputContactProgramList(IOControllerSettings sensorConfig)
    {
        if (sensorConfig == null)
            throw new ArgumentNullException("value");

        // Default type, title, enabled state and closure confirmation come from a table chosen by
        // controller type and model, and may have fewer entries than there are outputs.
        var dynamicDefaults = OutputContactProgramStandart.Distribute(sensorConfig.Type, _camModel);

        // Sum skips outputs whose trigger duration is null. It gives the total time of a chain of
        // outputs that close one after another.
        int? daisyChainTimeout = sensorConfig.Outputs.Sum(x => x.TriggerDurationMs);

        // Resize keeps existing programs for indexes that still exist, drops extra ones and leaves
        // new slots null, so settings users made earlier survive a refresh.
        Array.Resize(ref outputContactProgramList, sensorConfig.Outputs.Count());
        for (int i = 0; i < sensorConfig.Outputs.Count(); i++)
        {
            var output = sensorConfig.Outputs.ElementAt(i);


            var currentOutput = outputContactProgramList[i];
            if (currentOutput == null)
            {
                // A new program is enabled only for the first output, unless the default table
                // supplies a value for that index.
                currentOutput = new OutputContactProgram(i, enabled: i == 0);
                currentOutput.LocalizeDefaultTitle = true;

                if (i < dynamicDefaults.Length)
                {
                    currentOutput.Type = dynamicDefaults[i].TypeContactDefault;
                    currentOutput.Title = dynamicDefaults[i].TitleDefault;
                    currentOutput.Enabled = dynamicDefaults[i].EnabledDefault;
                    currentOutput.ConfirmClosure = dynamicDefaults[i].ConfirmClosureDefault;
                }
            }

            currentOutput.Closure = false;
            // Adds 6000 ms to the output's own duration when the controller can close outputs at
            // the same time, and to the chain total otherwise. For example, with 1000 and 2000 ms
            // the values are 7000 and 8000 in the first case and 9000 for both in the second.
            currentOutput.DurationClosure = Convert.ToUInt32(
                (sensorConfig.Type.SupportsSimultaneousClosure() ? output.TriggerDurationMs : daisyChainTimeout) + 6000);
            if (i < dynamicDefaults.Length && dynamicDefaults[i].AutoDeactivetedByTimeout)
            {
                // The device releases the output itself only when the table marks it as
                // auto-deactivated by timeout; otherwise 0 is sent.
                currentOutput.DurationClosureOnDevice = (uint)output.TriggerDurationMs.GetValueOrDefault();
            }
            else
            {
                currentOutput.DurationClosureOnDevice = 0;// must this is 0
            }
            currentOutput.KeepClosed = output.KeepTriggered;

            if (currentOutput.KeepClosed != null)
            {
                // Closure is taken from KeepTriggered first and then from Triggered, so a reported
                // Triggered value always wins.
                currentOutput.Closure = currentOutput.KeepClosed.Value;
            }

            if (output.Triggered != null)
            {
                currentOutput.Closure = output.Triggered.Value;
            }

            outputContactProgramList[i] = currentOutput;

			if (!currentOutput.Closure)
			{
				if (currentOutput.DurationClosure > 0)
				{
					// For an output that is now open, any pending close task for this program is
					// cancelled and removed, so it cannot act on the contact later.
					if (closeOutputContactProcessing.ContainsKey(currentOutput))
					{
						closeOutputContactProcessing[currentOutput].Item2.Cancel();
						closeOutputContactProcessing.Remove(currentOutput);
					}
				}
			}
        }
    }
  }
}
