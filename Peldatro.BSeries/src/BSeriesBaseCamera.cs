/*
 * Holds the shared state of the abstract B-series camera. This includes helpers built on first
 * use, such as profiles, support functions, new-style network settings and the intercom, and
 * capability flags taken from Capabilities or from the model/firmware support table. UpdateParams
 * applies each kind of device response to the connection string, network settings, specific
 * parameters and audio state. StreamInfo is built on demand from video, RTSP and audio settings,
 * and non-fatal errors are gathered into one exception thrown at the end. Device type changes are
 * announced through an asynchronous event, and the caller then waits on a handle for the change to
 * finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Timers;
using System.Xml.XPath;

using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;


using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.Camera;


using Peldatro.BSeries.Support;


using Peldatro.Camera.Settings;
using Peldatro.NetworkDeviceInfo;



using Peldatro.AlarmListeners;







namespace Peldatro.BSeries
{
  [Serializable]
  public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
  {
    #region Fields&Properties

    /// <summary>
    /// Cache of the model/firmware support table; CamSupportFunctions builds it on first read and
    /// UpdateCamSupportFunctions replaces it.
    /// </summary>
    [NonSerialized]
    protected Support.SupportFunctions camSupportFunctions;

    /// <summary>
    /// Created by the networkSettingsNew property on first access; FillCamInfo tests this field so
    /// that it does not create the object itself.
    /// </summary>
    [NonSerialized]
    protected Peldatro.BSeries.NetworkSettings.BSeriesNetworkSettings _networkSettingsNew;

    [NonSerialized]
    protected Peldatro.AlarmListeners.CombinedAlarmListener alarmListener;

    /// <summary>
    /// Passed by TryGetForm to the image settings form as the upper limit for image parameters.
    /// </summary>
    [NonSerialized]
    protected byte maxValueParamImageOptions;

    /// <summary>
    /// Profile keys are generated from this count, giving "0" and "1".
    /// </summary>
    protected const int numberOfProfiles = 2;

    /*====================================================================*/
    internal AutoResetEvent DeviceTypeChangeWaitHandle { get { return deviceTypeChangeWaitHandle; } }
    /// <summary>
    /// Filled by the Profiles getter on first read and given the current connection string whenever
    /// it changes.
    /// </summary>
    protected Peldatro.Camera.DeviceProfiles profiles;

    /// <summary>
    /// Set from the OSD overlay; when it is empty, CameraTitle falls back to the base title.
    /// </summary>
    protected string cameraTitle;

    /// <summary>
    /// Saved and restored by Write/ReadCameraTypeParameters; UpdateParams creates it on demand
    /// before storing controller type or overlay.
    /// </summary>
    protected CameraTypeSpecificParametersNew specificParams;


    /// <summary>
    /// Флаг реконнекта камеры
    /// </summary>
    [NonSerialized]
    protected bool isReconnecting;



    /// <summary>
    /// Флаг включенности звука на устройсве.
    /// В параметре AudioSettings значение OFF может сохраняться при переключении PttByVoiceActivate.
    /// Для обработки ПТТ нужно использовать именно этот параметр.
    /// </summary>
    [NonSerialized]
    protected bool isAudioEnabledOnDevice;

    [NonSerialized]
    protected StreamInfo streamInfo;


    private bool disposed;


    [NonSerialized]
    protected bool isIntermediateFirmware;

    /// <summary>
    /// Cleared by PerformDeviceTypeChange after its wait, whether or not the handle was signalled.
    /// </summary>
    [NonSerialized]
    protected bool isNeedDeviceTypeChange;

    /// <summary>
    /// PerformDeviceTypeChange blocks on this handle for at most 90000 ms after raising
    /// DeviceTypeChange.
    /// </summary>
    [NonSerialized]
    protected AutoResetEvent deviceTypeChangeWaitHandle;

    [NonSerialized]
    protected Dictionary<OutputContactProgram, Tuple<DateTime, CancellationTokenSource>> closeOutputContactProcessing;

    #endregion Fields&Properties
    /*------------------------------------------------------------------*/ 

    #region interface IDispose    

    #endregion interface IDispose

    /*------------------------------------------------------------------*/
    #region Обработчики устройства 

    public override string FirmwareVersionRaw
    {
      set
      {
        // Any raw firmware string is parsed into a BSeriesFirmwareVersion.
        FirmwareVersion = new BSeriesFirmwareVersion(value);
      }
    }


    /// <summary>
    /// Включен ли звук с камеры
    /// </summary>
    /// 
    public override bool IsAudioEnabled { get { return isAudioEnabled; } }


    /// <summary>
    /// Включен ли микрофон
    /// </summary>
    /// 
    public override bool IsTalkEnabled { get { return isTalkEnabled; } }

    #endregion Обработчики устройства
    #region Профили



    protected override IEnumerable<string> AvaliableKeys
    {
      get
      {
        // Yields the keys "0" and "1" for the two profiles.
        return Enumerable.Range(0, numberOfProfiles).Select(i => i.ToString());
      }
    }

    protected abstract Camera.DeviceProfiles GetAvaliableProfiles();

    public override Peldatro.Camera.DeviceProfiles Profiles
    {
      get
      {

        // Profiles are fetched from the device once; later reads reuse the cached set.
        if(profiles == null)
        {
          profiles = GetAvaliableProfiles();
        }

        // Every read overwrites each profile's Name with the localized name for its key, so any
        // name assigned elsewhere is replaced.
        foreach(VideoProfileInfo profile in profiles)
        {
          profile.Name = BSeriesProfile.GetLocalizedNameForKey(profile.ProfileKey);
        }

        
        return profiles;
      }
      set
      {
        profiles = value;

        if(profiles != null)
        {
          // A newly assigned set takes the current connection string; null is stored without it.
          profiles.ConString = _conString;
        }
      }
    }


    #endregion Профили
    /*====================================================================*/

    #region Connection info

    public override string CameraTitle
    {
      get
      {
        if(string.IsNullOrEmpty(cameraTitle))
        {
          return base.CameraTitle;
        }

        return cameraTitle;
      }
    }


    /// <summary>
    /// Конструк подключения к камере
    /// </summary>
    /// 
    public override ConString conString
    {
      get
      {
        return _conString;
      }
      set
      {
        // Assigning a value that compares equal to the current one does nothing, so OldConString
        // keeps the earlier connection.
        if(_conString == value)
        {
          return;
        }

        OldConString = _conString;
        _conString = value;

        if(streamInfo != null)
        {
          streamInfo.ConString = _conString;
        }


        // networkSettings mirrors the connection; a null connection resets both its web port and
        // data port to 0.
        if(networkSettings != null)
        {
          if(_conString == null)
          {
            networkSettings.conString = null;
            networkSettings.WebPort = 0;
            networkSettings.Port = 0;
          }
          else
          {
            networkSettings.conString = _conString;
            networkSettings.WebPort = _conString.HttpPort;
            networkSettings.Port = _conString.port;
          }
        }


        if(profiles != null)
        {
          profiles.ConString = _conString;
        }
      }
    }


    public virtual BSeries.SDK.Definitions.DVS_MACHINE_TYPE ChineseDeviceType
    {
      get
      {
        // The device type is computed from the model on every read, and the setter stores the
        // model computed from the type.
        return BSeriesBaseCamera.CalculateDeviceType(_camModel);
      }
      set
      {
        _camModel = CalculateCamModel(value);
      }
    }



    public override bool IsHardwareTitleUsing
    {
      get
      {
        return CamSupportFunctions.HardwareTitleSupported;
      }
    }



    public override bool IsIntercom
    {
      get
      {
        return BCamModels.IsIntercom(_camModel);
      }
    }




    [NonSerialized]
    private Intercom intercom;

    public override IIntercom Intercom
    {
      get
      {
        if(intercom == null)
        {
          intercom = new Intercom(this);
        }

        return intercom;
      }
    }





    protected override bool IsInputAlarmListenerNeeded
    {
      get
      {
        return base.IsInputAlarmListenerNeeded;
      }
    }

    protected override bool IsOutputAlarmListenerNeeded
    {
      get
      {
        return base.IsOutputAlarmListenerNeeded;
      }
    }


    public override bool IsMaxResolution
    {
      get
      {
        // Reads the profiles field directly, unlike VideoFormat, which goes through Profiles.
        var videoOptions = ((BSeriesProfile)profiles.Current).ProfileOptions;

        if(!string.IsNullOrEmpty(videoOptions.PossibleResolution))
        {
          var pres = videoOptions.PossibleResolution.Split(',');

          if(pres.Length > 0)
          {
            // The first PossibleResolution entry counts as the maximum; with "2592x1944,1920x1080"
            // and a current resolution of "2592x1944", the result is true.
            return videoOptions.Resolution.Representation == pres[0];
          }

        }

        return false;
      }
    }


    public override int FPS
    {
      get
      {
        if(streamInfo != null)
        {
          return (int)streamInfo.RealVideoFps10;
        }

        // Returns 0 until streamInfo has been created.
        return 0;
      }
    }

    public override byte[] MacAddress
    {
      set
      {
        // The address is also copied into networkSettings when that object exists; the field is
        // updated in every case.
        if(networkSettings != null)
        {
          networkSettings.MACAddress = value;
        }

        _macAddress = value;
      }
      get
      {
        return _macAddress;
      }
    }


    public override ushort ProgramInputDetectionDelay
    {
      get
      {
        var val = base.ProgramInputDetectionDelay;

        // For intercoms with firmware strictly between 2.1.0.1.53.18 and 3.1.0.0.1.18.3, the value
        // read is 5 more than the stored one; the setter below removes the same 5.
        if(IsIntercom && FirmwareVersion != null && FirmwareVersion.LevelsCompareTo((FirmwareVersion)new BSeriesFirmwareVersion("2.1.0.1.53.18")) > 0 && FirmwareVersion.LevelsCompareTo((FirmwareVersion)new BSeriesFirmwareVersion("3.1.0.0.1.18.3")) < 0)
        {
          val += 5;
        }

        return val;
      }
      set
      {
        base.ProgramInputDetectionDelay = value;

        if(IsIntercom && FirmwareVersion != null && FirmwareVersion.LevelsCompareTo((FirmwareVersion)new BSeriesFirmwareVersion("2.1.0.1.53.18")) > 0 && FirmwareVersion.LevelsCompareTo((FirmwareVersion)new BSeriesFirmwareVersion("3.1.0.0.1.18.3")) < 0)
        {
          // Stores the value minus 5, clamped at 0; setting 12 stores 7 and reads back 12, while
          // setting 3 or 5 stores 0 and reads back 5.
          programInputDetectionDelay = (ushort)(programInputDetectionDelay > 5 ? programInputDetectionDelay -= 5 : 0);
        }
      }
    }



    public override StreamInfo StreamInfo
    {
      get
      {
        // Errors are published rather than thrown, so callers may receive null or a partly filled
        // object; UpdateStreamInfo assigns streamInfo before querying, so after a failed update
        // later reads do not query again.
        try
        {
          // Если камера добавлена, то проинициализированы все параметры и RtspUrl собран заранее - не запрашиваем параметры и не пересобираем Url
          if(streamInfo == null)
          {
            UpdateStreamInfo();
          }
        }
        catch(Exception ex)
        {
          ExceptionManager.Publish(ex);
        }

        return streamInfo;
      }
    }


    protected override StreamFormat VideoFormat
    {
      get
      {
        // Goes through Profiles, so the profiles are loaded if they have not been yet.
        return ((BSeriesProfile)Profiles.Current).ProfileOptions.VideoFormat;
      }
    }

    public override DateTime UserPTZLastTimeAction
    {
      get
      {
        return base.UserPTZLastTimeAction;
      }
      set
      {
        base.UserPTZLastTimeAction = value;

        // The PTZ timer restarts only when a PTZ action is configured with a positive pause and
        // TourStarted is not -1; a pause of 30 gives an interval of 30000 ms.
        if((ActionOnPTZEvent != null) && (ActionOnPTZEvent.PauseIfTourStoped > 0) && (TourStarted != -1))
        {
          PTZ_Timer.Stop();
          PTZ_Timer.Interval = ActionOnPTZEvent.PauseIfTourStoped * 1000;
          PTZ_Timer.Start();
        }
      }
    }


    protected Peldatro.Camera.NetworkSettings.INetworkSettings networkSettingsNew
    {
      get
      {
        // Built with the model and firmware current at first access, and the change handler is
        // attached only at that point, so it is subscribed once.
        if(_networkSettingsNew == null)
        {
          _networkSettingsNew = CreateNetworkSettings(_camModel, FirmwareVersion);
          _networkSettingsNew.SettingsChanged += networkSettings_SettingsChanged;
        }

        return _networkSettingsNew;
      }
    }




    public virtual Peldatro.BSeries.Support.SupportFunctions CamSupportFunctions
    {
      get
      {
        if(camSupportFunctions == null)
        {
          // Built on first read from the model, the runtime type and the firmware;
          // UpdateCamSupportFunctions replaces it without any network call.
          camSupportFunctions = BSeries.Support.SupportFunctions.Distribute(_camModel, GetType(), _FirmwareVersion as BSeriesFirmwareVersion);
        }

        return camSupportFunctions;
      }
    }

    #endregion Connection info
    /*------------------------------------------------------------------*/

    #region specific capabilitys

    public override bool IsAudioSupported { get { return Capabilities.Audio.AudioInSupported; } }
    /// <summary>
    /// Audio and PTZ flags come from Capabilities, while sensor, output and detector flags come
    /// from CamSupportFunctions.
    /// </summary>
    public override bool IsOutAudioSupported { get { return Capabilities.Audio.AudioOutSupported; } }

    public override bool isPanSupported { get { return Capabilities.Ptz.PanSupported; } }
    public override bool isTiltSupported { get { return Capabilities.Ptz.TiltSupported; } }
    public override bool isZoomSupported { get { return Capabilities.Ptz.ZoomSupported; } }
    public override bool isFocusSupported { get { return Capabilities.Ptz.ManualFocusSupported; } }
    public override bool isAutoFocusSupported { get { return Capabilities.Ptz.AutoFocusSupported; } }
    public override bool isBrushSupported { get { return Capabilities.Ptz.BrushSupported; } }
    public override bool isLampSupported { get { return Capabilities.Ptz.ManualLightSupported; } }
    public override bool isEPTZSupported { get { return Capabilities.Ptz.EPtzSupported; } }


    public override bool IsSensorSupport { get { return CamSupportFunctions.SensorSupported; } }
    public override bool IsOutputSensorSupported { get { return CamSupportFunctions.OutputSensorSupported; } }
    /// <summary>
    /// True for every settings protocol other than Unsupported.
    /// </summary>
    public bool IsOutputSensorSettingSupported { get { return CamSupportFunctions.OutputSensorSettingsProtocol != OutputSensorSettingsProtocol.Unsupported; } }

    public override bool IsMotionDetectorSupport { get { return CamSupportFunctions.MotionDetectorSupported; } }
    public bool IsPirDetectorSupported { get { return CamSupportFunctions.PirDetectorProtocol != PirDetectorProtocol.Unsupported; } }

    public override bool IsUpdatePTZProtocolSupported { get { return Capabilities.Ptz.UpdatePTZProtocolSupported; } }



    protected override int defaultOutputContactNumber
    {
      get
      {

        // Uses the first default-enabled contact for the stored controller type and model; the
        // base value is used when specificParams is null or no contact is enabled by default.
        if(specificParams != null)
        {
          var ocSts = Support.OutputContactProgramStandart.Distribute(specificParams.controllerType, _camModel);

          var dOc = ocSts.Where(oc => oc.EnabledDefault).FirstOrDefault();

          if(dOc != null)
          {
            return dOc.NumberContact;
          }
        }

        return base.defaultOutputContactNumber;
      }
    }



    #endregion specific capabilitys









    public event DeviceTypeChangeEventHandler DeviceTypeChange;

    /// <summary>
    /// Invokes the subscribers through BeginInvoke, so this method returns without waiting; an
    /// exception from a handler surfaces in the callback and is published as
    /// EventProcessingException.
    /// </summary>
    protected void OnDeviceTypeChange(DeviceTypeChangeEventArgs e)
    {
      DeviceTypeChangeEventHandler handler = DeviceTypeChange;
      if(handler != null)
      {

        // регистрируем асинхронный обработчик
        handler.BeginInvoke(this, e, new AsyncCallback((IAsyncResult ar) =>
        {
          try
          {
            handler.EndInvoke(ar);
          }
          catch(Exception ex)
          {
            EventProcessingException error = new EventProcessingException("DeviceTypeChange", _conString, ex);
            ExceptionManager.Publish(error);
          }
        }), null);
      }
    }

    #region Update Info


    /// <summary>
    /// В прошивках v1.1.4.224.3.10.20.4 и v1.1.4.228.2.10.20.5 поддерживается только сервер
    /// VS_NET_PROTOCOL_RTSP. Если пользователь не выбрал другой вариант,
    /// то в конструктор подключения записывается VS_NET_PROTOCOL_UDP.
    /// Нужно это перезаписать.
    /// </summary>
    /// 
    protected virtual void RegulateTransportProtocolType(string deviceModel)
    {
      // Only RTSP_AUTO is replaced, with the default for the model and firmware; a protocol chosen
      // explicitly is kept.
      if(_protocol == VideoSource.NET_PROTOCOL_TYPE.RTSP_AUTO)
      {
        var sysOpts = BSeries.Support.SystemOptionsStandart.Distribute(deviceModel, FirmwareVersion as BSeriesFirmwareVersion);

        _protocol = sysOpts.TransportProtocolTypeDefault;
      }
    }


    /// <summary>
    /// Creates streamInfo if needed and picks the video, audio and RTSP settings out of values by
    /// type, with the last of each type winning. It then updates video, RTSP, connection data,
    /// protocol and audio in that order. A connect failure or unauthorized response anywhere in an
    /// exception chain stops the remaining steps, while other errors are collected and the next
    /// step still runs. A ThreadAbortException is rethrown as is.
    /// </summary>
    protected virtual void UpdateStreamInfo(params object[] values)
    {

      List<Exception> stExeptions = new List<Exception>();

      try
      {

        Predicate<Exception> predicateSearchInnerException = item => item is WebException && ((WebException)item).Status == WebExceptionStatus.ConnectFailure ||
                                                                     item is CameraUnauthorizedResponseException;

        // Если камера добавлена, то проинициализированы все параметры и RtspUrl собран заранее - не запрашиваем параметры и не пересобираем Url
        if(streamInfo == null)
        {
          streamInfo = new StreamInfo();
        }



        BSeriesVideoOptions videoOptions = null;
        Camera.Settings.BaseAudioSettings audioSettings = null;
        RtspSettings rtspSettings = null;

        if(values != null)
        {
          foreach(var value in values)
          {
            if(value is BSeriesVideoOptions)
            {
              videoOptions = (BSeriesVideoOptions)value;
            }
            else if(value is Camera.Settings.BaseAudioSettings)
            {
              audioSettings = (Camera.Settings.BaseAudioSettings)value;
            }
            else if(value is RtspSettings)
            {
              rtspSettings = (RtspSettings)value;
            }
          }
        }


        try
        {
          UpdateStreamInfoVideo(videoOptions);
        }
        catch(Exception vex)
        {
          if(vex.CheckInnerException(predicateSearchInnerException))
          {
            // This rethrow is caught by the outer catch and added to the list, so the remaining
            // steps are skipped but the error still ends up in UpdateStreamInfoException.
            throw vex;
          }
          else
          {
            stExeptions.Add(vex);
          }
        }


        try
        {
          UpdateStreamInfoRTSP(rtspSettings);
        }
        catch(Exception rex)
        {
          if(rex.CheckInnerException(predicateSearchInnerException))
          {
            throw rex;
          }
          else
          {
            stExeptions.Add(rex);
          }
        }


        // Connection data and the transport protocol are set after the RTSP step and before audio,
        // whether or not the video or RTSP step failed.
        if(_conString != null)
        {
          streamInfo.ConString = _conString;
          streamInfo.Port = (int)_conString.port;
        }

        streamInfo.TransportProtocolType = GetTransportProtocolTypeForStreamInfo();

        try
        {
          UpdateStreamInfoAudio(audioSettings);
        }
        catch(Exception vex)
        {
          if(vex.CheckInnerException(predicateSearchInnerException))
          {
            throw vex;
          }
          else
          {
            stExeptions.Add(vex);
          }
        }





      }
      catch(ThreadAbortException) { throw; }
      catch(Exception exception)
      {
        stExeptions.Add(exception);
      }
      finally
      {
        if(stExeptions.Count != 0)
        {
          // A single error is wrapped on its own; if both the video and audio steps fail, the two
          // are wrapped together as one AggregateException.
          var e = stExeptions.Count > 1 ? new AggregateException(stExeptions) : stExeptions[0];
          var excpt = new UpdateStreamInfoException(_conString, e);

          throw excpt;
        }
      }

    }

    protected void UpdateStreamInfoAudio(Camera.Settings.BaseAudioSettings audioSettings = null)
    {

      if(streamInfo == null)
      {
        streamInfo = new StreamInfo();
      }


      // Audio is filled only when audio input is supported, and settings are fetched from the
      // device only when none were passed and audio settings are supported.
      if(Capabilities.Audio.AudioInSupported)
      {
        if(audioSettings == null)
        {
          if(Capabilities.Audio.AudioSettingsSupported)
          {
            audioSettings = AudioSettings.Get();
          }
        }

        if(audioSettings != null)
        {

          streamInfo.AudioFormat = audioSettings.AudioFormat;
          streamInfo.AudioBitrate = (uint)audioSettings.BitrateValue;
          streamInfo.AudioSamplesPerSec = audioSettings.SampleRateValue;


          // PCMA, PCMU and G726 get 320 and ADPCM gets 80; any other format leaves
          // AudioFrameLength unchanged.
          switch(streamInfo.AudioFormat)
          {
            // все G. идут фреймами по 20мс
            // ADPCM_A фреймов 20мс нет, но пакетизация идёт по 20 мс, поэтому тоже даём 320
            case StreamFormat.PCMA:
            case StreamFormat.PCMU:
            case StreamFormat.G726:
            {
              streamInfo.AudioFrameLength = 320;
              break;
            }

            case StreamFormat.ADPCM:
            {
              streamInfo.AudioFrameLength = 80;

              break;
            }
          }



          // A clone is applied through UpdateParams, which records whether audio is on and stops
          // active audio or talk streams if it is off.
          this.UpdateParams(audioSettings.Clone());
        }
      }
    }

    protected void UpdateStreamInfoVideo(BSeriesVideoOptions value = null)
    {
      if(streamInfo == null)
      {
        streamInfo = new StreamInfo();
      }


      // When no options are passed, the video config is fetched from the device.
      if(value == null)
      {
        value = (BSeriesVideoOptions)GetVideoConfig();
      }

      if(value != null)
      {

        streamInfo.Resolution = value.Resolution;
        streamInfo.Fps = (int)value.FrameRate;
        streamInfo.VideoFormat = value.VideoFormat;
        streamInfo.VideoBitrate = value.Bitrate;
        // EncodeType is the numeric value of the same VideoFormat enum.
        streamInfo.EncodeType = (int)value.VideoFormat;
      }
    }

    protected void UpdateStreamInfoRTSP(RtspSettings settings = null)
    {

      if(streamInfo == null)
      {
        streamInfo = new StreamInfo();
      }

      // Device RTSP settings are fetched only when none were passed and RTSP settings are
      // supported; otherwise the RTSP fields are left unchanged.
      if(settings == null && Capabilities.Network.RtspSettingsSupported)
      {
        settings = Network.RtspSettings.Get();
      }

      if(settings != null)
      {
        // A connection port other than 554 wins; with 554, the device's port is used if set. For
        // example, 8554 gives 8554, 554 with a device port of 10554 gives 10554, and 554 with no
        // device port gives 554.
        streamInfo.RtspPort = _conString.RtspPort != 554 ? _conString.RtspPort : (settings.Port ?? _conString.RtspPort);
        streamInfo.RtspAuthorization = settings.AuthenticationRequired ?? false;
      }

    }

    /// <summary>
    /// В прошивках v1.1.4.224.3.10.20.4 и v1.1.4.228.2.10.20.5 поддерживается только сервер
    /// VS_NET_PROTOCOL_RTSP. Если пользователь не выбрал другой вариант,
    /// то в конструктор подключения записывается VS_NET_PROTOCOL_UDP.
    /// Необходимо переопределить это протокол для Stream Info в этом случае.
    /// </summary>
    protected VideoSource.NET_PROTOCOL_TYPE GetTransportProtocolTypeForStreamInfo()
    {

      // RTSP_AUTO becomes UDP only for a local IP on a model/firmware that lists UDP as available,
      // and TCP otherwise; any explicit protocol is passed through unchanged.
      VideoSource.NET_PROTOCOL_TYPE protocolForStreamInfo = VideoSource.NET_PROTOCOL_TYPE.TCP;

      if(_protocol == VideoSource.NET_PROTOCOL_TYPE.RTSP_AUTO)
      {
        var sysOpts = BSeries.Support.SystemOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);
        if(ConString.IsIPLocal(_conString.ip) && sysOpts.TransportProtocolTypeAvailable.Contains(VideoSource.NET_PROTOCOL_TYPE.UDP))
        {
          protocolForStreamInfo = VideoSource.NET_PROTOCOL_TYPE.UDP;
        }
      }
      else
      {
        protocolForStreamInfo = _protocol;
      }

      return protocolForStreamInfo;
    }




    /// <summary>
    /// Dispatches on the runtime type of value: system, IO controller, network, Wi-Fi, Ethernet,
    /// text overlay and audio settings each update their own state. Null and any other type are
    /// ignored. Any exception is rethrown as UpdateParamsException with the MAC address and the
    /// type name.
    /// </summary>
    public virtual void UpdateParams(object value)
    {
      try
      {

        if(value is VideoSource.SysOptions)
        {

          var sOptions = (VideoSource.SysOptions)value;
          // Convert.ToInt32 throws if SysID is not numeric, which ends in UpdateParamsException
          // before any other field is changed.
          _CamID = Convert.ToInt32(sOptions.SysID);
          channelNum = sOptions.SysInputNum;

          if(!string.IsNullOrEmpty(sOptions.SysName))
          {
            DeviceName = sOptions.SysName;
          }

          if(!string.IsNullOrEmpty(sOptions.SysVer))
          {
            // Parsing goes through a virtual method, so derived types can use their own version
            // format.
            FirmwareVersion = GetFirmwareVersionFromStr(sOptions.SysVer);
            if(log.IsDebugEnabled)
            {
              log.DebugFormat(LogMessages.Log_DeviceFirmwareVersion, conString.ip, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---", FirmwareVersion);
            }
          }

          if(!string.IsNullOrEmpty(sOptions.SysWebVer))
          {
            WebServerVersion = (FirmwareVersion)new BSeriesFirmwareVersion(sOptions.SysWebVer);
          }

          if(!string.IsNullOrEmpty(sOptions.SysModel))
          {
            _camModel = sOptions.SysModel;
          }

          // networkSettings is created on demand here and in the network, Wi-Fi and Ethernet
          // branches, so any of them may be the first to be applied.
          if(networkSettings == null)
          {
            networkSettings = new CameraNetworkSettings();
          }

          networkSettings.CameraModel = _camModel;
          networkSettings.CameraName = DeviceName;


          // SendCameraSettingsChanged is called only when cameraSettingsChanged is not null.
          if(cameraSettingsChanged != null)
          {
            SendCameraSettingsChanged(value);
          }
        }

        else if(value is IOControllerSettings)
        {
          var ioctrl = (IOControllerSettings)value;

          if(specificParams == null)
          {
            specificParams = new CameraTypeSpecificParametersNew();
          }

          // The controller type is stored before the output contact list is refreshed, and
          // defaultOutputContactNumber later reads it.
          specificParams.controllerType = ioctrl.Type;


          // кэш выходных контактов
          RefreshOutputContactProgramList(ioctrl);






        }
        else if(value is VideoSource.NetworkOptions)
        {
          VideoSource.NetworkOptions  nwOptions = (VideoSource.NetworkOptions)value;

          // The MAC field is assigned directly, bypassing the MacAddress setter.
          _macAddress = nwOptions.MAC;

          // IP CONSTRING

          if(_connectionMethod != ConnectionMethods.Direct)
          {

            if(!string.IsNullOrEmpty(nwOptions.IP))
            {
              if(_connectionMethod == ConnectionMethods.Registration)
              {
                // For registration connections, SetRegistrationIP returns the previous address,
                // and a different non-empty one is logged as a warning with the application
                // culture set on the current thread.
                var oldIP = _conString.SetRegistrationIP(nwOptions.IP);

                if(!string.IsNullOrEmpty(oldIP) && oldIP != nwOptions.IP)
                {
                  Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                  log.WarnFormat(LogMessages.Log_ResetRegistrationIpPrevented, conString, MACAddress.MacAddressToString(MacAddress, "-"), oldIP, nwOptions.IP);
                }
              }
              else
              {
                _conString.ip = nwOptions.IP;
              }
            }

            // A web port of 0 means none was reported, so the HTTP port is kept.
            if(nwOptions.WebPort != 0)
            {
              _conString.HttpPort = (ushort)nwOptions.WebPort;
            }


            // TFR and SM series use the web port as their data port; other models take DataPort
            // only when it is not null.
            if(BCamModels.IsTFRSeries(_camModel) || BCamModels.IsSMSeries(_camModel))
            {
              _conString.port = nwOptions.WebPort != 0 ? (ushort)nwOptions.WebPort : _conString.port;
            }
            else if(nwOptions.DataPort != null)
            {
              _conString.port = (ushort)nwOptions.DataPort;
            }

          }



          // NETWORK SETTINGS

          if(networkSettings == null)
          {
            networkSettings = new CameraNetworkSettings();
          }

          networkSettings.MACAddress = nwOptions.MAC;

          // networkSettings receives _conString.Clone() together with the ports as they stand
          // after the updates above.
          networkSettings.conString = (ConString)_conString.Clone();
          networkSettings.WebPort = _conString.HttpPort;
          networkSettings.Port = _conString.port;

          networkSettings.Mask = nwOptions.Subnet;
          networkSettings.Gateway = nwOptions.Gateway;
          networkSettings.DNS = nwOptions.DNS;
          networkSettings.MulticastIP = nwOptions.MulticastIP;
          networkSettings.MulticastPort = (ushort)nwOptions.MulticastPort;
          networkSettings.DDNSEnabled = nwOptions.DDNSOn;
          networkSettings.DDNSProvider = nwOptions.DDNSProvider;
          networkSettings.DDNSServerPort = (ushort)nwOptions.DDNSServerPort;
          networkSettings.DDNSDomain = nwOptions.DDNSDomainName;
          networkSettings.DDNSRegName = nwOptions.DDNSRegname;
          networkSettings.DDNSPassword = nwOptions.DDNSPass;
          return;
        }

        else if(value is Camera.NetworkSettings.IWiFiSettings)
        {
          if(networkSettings == null)
          {
            networkSettings = new CameraNetworkSettings();
          }

          networkSettings.WifiSettings = (Camera.NetworkSettings.IWiFiSettings)value;
        }

        else if(value is Camera.NetworkSettings.IEthernetSettings)
        {
          if(networkSettings == null)
          {
            networkSettings = new CameraNetworkSettings();
          }

          networkSettings.EthernetSettings = (Camera.NetworkSettings.IEthernetSettings)value;
        }




        else if(value is VideoSource.TextOverlay)
        {
          VideoSource.TextOverlay to = (VideoSource.TextOverlay)value;

          if(specificParams == null)
          {
            specificParams = new CameraTypeSpecificParametersNew();
          }

          cameraTitle = to.Title;
          // The overlay title also becomes cameraTitle, which CameraTitle returns in preference to
          // the base title.
          specificParams.textOverlay = to;

        }

        else if(value is Camera.Settings.BaseAudioSettings)
        {
          var settings = value as Camera.Settings.BaseAudioSettings;


          // This flag follows the device's AudioOn value, while the audio settings object itself
          // may hold OFF for other reasons, as the field's comment notes.
          isAudioEnabledOnDevice = settings.AudioOn.Value;

          // When the device reports audio off, any running audio and talk streams are stopped.
          if(settings.AudioOn.Value == false)
          {
            if(isAudioEnabled)
            {
              this.StopAudio();
            }

            if(isTalkEnabled)
            {
              this.StopOutAudio();
            }

          }

        }


      }
      catch(Exception exception)
      {
        throw new UpdateParamsException(conString, MACAddress.MacAddressToString(MacAddress, "-"), value?.GetType().ToString(), exception);
      }
      return;
    }



    protected virtual Camera.FirmwareVersion GetFirmwareVersionFromStr(string firmVer)
    {
      return new BSeriesFirmwareVersion(firmVer);
    }



    #region Support & specific functions 

    /// <summary>
    /// Update cam support instance on the same parameters but without network getting
    /// </summary>
    protected void UpdateCamSupportFunctions(string camModel, FirmwareVersion firmwareVersion = null)
    {
      // Rebuilds the support table from the given model and firmware without any network request,
      // replacing the cached instance.
      camSupportFunctions = BSeries.Support.SupportFunctions.Distribute(camModel, GetType(), firmwareVersion as BSeriesFirmwareVersion);
    }

    /// <summary>
    /// Queries the user level once while it is Unknown and then reuses it. Returns true when the
    /// predicate holds; otherwise it throws PermissionRestrictionException, or returns false when
    /// throwing is disabled.
    /// </summary>
    protected bool CheckSecurityLevel(Predicate<UserSecurityLevelType> userSecurityLevelCondition, bool throwPermissionRestrictionException = true)
    {

      if(securityLevel == UserSecurityLevelType.Unknown)
      {
        securityLevel = GetUserSecurityLevel();

      }

      var result = userSecurityLevelCondition(securityLevel);

      if(result)
      {
        return result;
      }


      if(throwPermissionRestrictionException)
      {
        throw new PermissionRestrictionException(_conString, securityLevel);
      }

      return result;
    }

    protected virtual bool IsIntermediateFirmware(BSeriesSystemOptions config)
    {
      // The base class reports no intermediate firmware; derived types that need the check
      // override this method.
      return false;
    }

    protected virtual bool IsDeviceTypeChange(BSeriesSystemOptions config)
    {
      // The base class never requests a device type change; derived types that need one override
      // this method.
      return false;
    }

    /// <summary>
    /// Raises DeviceTypeChange asynchronously and then blocks for at most 90000 ms until the handle
    /// is signalled. Returns true if it was signalled in time and false on timeout, and clears
    /// isNeedDeviceTypeChange either way.
    /// </summary>
    protected virtual bool PerformDeviceTypeChange(BSeriesSystemOptions config)
    {
      OnDeviceTypeChange(new DeviceTypeChangeEventArgs(config));
      var result = deviceTypeChangeWaitHandle.WaitOne(90000);
      isNeedDeviceTypeChange = false;
      return result;
    }



    /// <summary>
    /// Used by ConfigureSensor to read the current pin options before the dialog and to write the
    /// edited ones after it.
    /// </summary>
    public abstract PinOptions GetSensorConfig();
    public abstract VideoSource.HHERR_CODE SetSensorConfig(PinOptions value);


    protected abstract VideoSource.HHERR_CODE SendImageOptions2Camera(VideoSource.IAMImageOptions value);

    #endregion

    #endregion Update Info 
  }
}
