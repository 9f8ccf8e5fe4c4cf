/*
 * Adapts one family of network cameras to the BaseCamera contract: it answers capability questions
 * mostly by matching the model name against fixed lists, normalises reported model strings, and
 * runs the connection sequence. Connect checks the current status, probes the camera, re-reads its
 * model, picks the megapixel or normal parameter query, then fills sysOptions, curVideoOptions,
 * image options and device info from that one CameraResponse before marking the camera Connected
 * and attaching alarms. Many getters read CamModel, and CamModel itself calls FillCamInfo when the
 * model is empty and credentials are present, so a plain property read can do network I/O. The
 * conString and Profiles setters keep curVideoOptions and profiles on the same connection object.
 * Deserialization restores every field not marked NonSerialized by reflection.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Properties;
using Peldatro.Camera.TalkHandler;
using Peldatro.CameraStream;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Player;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using VideoSource;
using CameraResponse = Peldatro.WebSourceView.CameraResponse;
using Size = System.Drawing.Size;

namespace Peldatro.NSeries
{
  [Serializable]
  public partial class Camera : BaseCamera, ISerializable
  {
    public override bool IsMotionDetectorSupport
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Set to true at declaration and in the string constructor; IsSensorSupport only looks at it
    /// after the model check has passed.
    /// </summary>
    private bool isSensorSupport = true;

    public override bool IsSensorSupport
    {
      get
      {
        // Reads _camModel rather than CamModel, so this getter never starts the FillCamInfo
        // lookup.
        if (!IsSensorSupported(_camModel))
          return false;
        return this.isSensorSupport;
      }
    }

    /// <summary>
    /// Returns false when the model matches an entry of the list and true otherwise, so any model
    /// not listed, including an unrecognised one, counts as having a sensor. The bare "13100" and
    /// "13101" entries match model strings that have not gone through GetMarketingModel's "N"
    /// prefixing.
    /// </summary>
    public static bool IsSensorSupported(string model)
    {
      return !model.In(new string[25]
      {
        Camera.N100,
        Camera.N120,
        Camera.N13201,
        Camera.N600,
        Camera.N630,
        Camera.N1000,
        Camera.N1001,
        Camera.N1000v2,
        Camera.N1003,
        Camera.N1250,
        Camera.N1251,
        Camera.N1250v2,
        Camera.N1253,
        "13100",
        "13101",
        Camera.N13100,
        "N13100W",
        "N13101",
        Camera.N13102,
        Camera.N13103,
        Camera.N13200,
        Camera.CD100,
        Camera.CD120,
        Camera.CD121,
        Camera.CD600
      });
    }

    /// <summary>
    /// The reflective deserialization constructor skips NonSerialized fields. Because it chains to
    /// this(), those fields end up with their initializer values, for example a new lock object and
    /// maxMotionLevel 1000. Unmarked fields such as sharedFileName, disposed, isReconnecting,
    /// cameraSubtype and profiles are read back from the SerializationInfo.
    /// </summary>
    [NonSerialized]
    private readonly object lockAlarmListener = new object();
    [NonSerialized]
    private int maxMotionLevel = 1000;
    private string sharedFileName = "";
    [NonSerialized]
    private readonly object cameraSourceDiscLockObj = new object();
    [NonSerialized]
    private bool autoRebooted;
    [NonSerialized]
    private bool invalidateLAN;
    [NonSerialized]
    private bool invalidateWifi;
    private string stringProgressGlobal = string.Empty;
    /// <summary>
    /// Working copy of the stream settings, filled during Connect and RefreshAvailableProfiles.
    /// FPS, StreamInfo and VideoFormat read straight from it, and the conString setter keeps its
    /// ConString current.
    /// </summary>
    [NonSerialized]
    private NSeriesVideoOptions curVideoOptions = new NSeriesVideoOptions();
    [NonSerialized]
    private VideoSource.TextOverlay curTextOverlay = new VideoSource.TextOverlay();
    [NonSerialized]
    private IAMNetworkOptions cachedLAN;
    [NonSerialized]
    private WifiOptions cachedWifi;
    [NonSerialized]
    private int minMotionLevel;
    /// <summary>
    /// Overwritten on every settings read: on the normal path it comes from
    /// cameraTypeSpecificParameters, or true when those are null; on the megapixel path it is
    /// always true.
    /// </summary>
    [NonSerialized]
    public bool isRTSPUsed = true;
    private bool disposed;
    [NonSerialized]
    private ManualResetEvent timerStopEvent;
    /// <summary>
    /// Video format seen at the previous successful Connect. While it is NONE, which is its
    /// starting value, no player-type change is raised.
    /// </summary>
    [NonSerialized]
    private StreamFormat lastStreamType;
    [NonSerialized]
    public WebSource cameraSource;
    [NonSerialized]
    private bool isSourceDisconnected;
    [NonSerialized]
    private SysOptions sysOptions;
    [NonSerialized]
    private MotionAlarmListener motionAlarmListener;
    [NonSerialized]
    private SensorAlarmListener sensorAlarmListener;
    [NonSerialized]
    private JointUseAlarmListener<MotionAlarmListener, SensorAlarmListener>
      jointUseAlarmListener;
    /// <summary>
    /// When set, these values take precedence over what the camera reports for the title, video
    /// format, RTSP use and the OSD flags.
    /// </summary>
    [NonSerialized]
    public CameraTypeSpecificParameters cameraTypeSpecificParameters;
    [NonSerialized]
    private ITalkHandler talkHandler;
    [NonSerialized]
    private bool isPTZRequired;
    /// <summary>
    /// Decides whether Connect reports Reconnect or Connecting while the connection is in progress.
    /// </summary>
    private bool isReconnecting;
    private CameraSubtype cameraSubtype;
    /// <summary>
    /// Stays null until IsScheduleNewFormat has queried the camera once; a failed query leaves it
    /// null, so the next read tries again.
    /// </summary>
    [NonSerialized]
    private bool? _isScheduleNewFormat;
    [NonSerialized]
    private bool _isMotionDetectorNewFormat;
    private DeviceProfiles profiles;
    /// <summary>
    /// These are const, so GetMarketingModel's switch can use them as case labels. The static
    /// string properties further down cannot be used that way.
    /// </summary>
    public const string N1000v2 = "N1000(v2)", N1003 = "N1003", N1250v2 = "N1250(v2)", N1253 = "N1253", N1250 = "N1250", N1251 = "N1251", N1000 = "N1000", N1001 = "N1001", N6601 = "N6601", N6602 = "N6602", N6603 = "N6603", N13100 = "N13100", N35110 = "N35110", N13102 = "N13102", N13103 = "N13103";

    /// <summary>
    /// The pan, tilt, zoom, focus, autofocus, brush and lamp flags are all true exactly when a
    /// ptzCtrl object is present; EPTZ is always false.
    /// </summary>
    public override bool isPanSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isTiltSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isZoomSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isFocusSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isAutoFocusSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isBrushSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isLampSupported
    {
      get
      {
        return this.ptzCtrl != null;
      }
    }

    public override bool isEPTZSupported
    {
      get
      {
        return false;
      }
    }

    public override TimeSpan ConnectInterval
    {
      get
      {
        // Returns a fixed one-minute interval and does not read the 90-second _connectInterval
        // that the constructor sets.
        return new TimeSpan(0, 1, 0);
      }
    }

    public override bool IsAudioEnabled
    {
      get
      {
        return this.isAudioEnabled;
      }
    }

    public override bool IsTalkEnabled
    {
      get
      {
        return this.isTalkEnabled;
      }
    }

    public override int FPS
    {
      get
      {
        return (int) this.curVideoOptions.StreamInfo.RealVideoFps10;
      }
    }

    public override Peldatro.CameraStream.StreamInfo StreamInfo
    {
      get
      {
        return this.curVideoOptions.StreamInfo;
      }
    }

    public override string CameraTitle
    {
      get
      {
        // A non-empty custom title wins; an empty one falls back to the base title.
        if (this.cameraTypeSpecificParameters != null && this.cameraTypeSpecificParameters.Title != "")
          return this.cameraTypeSpecificParameters.Title;
        return base.CameraTitle;
      }
    }

    protected override StreamFormat VideoFormat
    {
      get
      {
        return this.curVideoOptions.VideoFormat;
      }
    }

    public override string DeviceGroup
    {
      get
      {
        // The Length check keeps Substring(0, 6) in range. A model beginning with "N13100", such
        // as "N13100W", is grouped as "N13100"; any other model is its own group.
        if (this.CamModel.Length > 5 && this.CamModel.Substring(0, 6) == Camera.N13100)
          return this.CamModel.Substring(0, 6);
        return this.CamModel.ToString();
      }
    }

    public CameraSubtype CameraSubtype
    {
      get
      {
        return this.cameraSubtype;
      }
    }

    public override string CamModel
    {
      get
      {
        // Looks up the model only when none is cached and both login and password are non-empty. A
        // ThreadAbortException is swallowed here, but the runtime raises it again at the end of
        // the catch unless the abort is reset. Any other failure is wrapped with the connection
        // details. The result can still be empty.
        if (string.IsNullOrEmpty(this._camModel) && !string.IsNullOrEmpty(this.conString.login) && !string.IsNullOrEmpty(this.conString.password))
        {
          try
          {
            this.FillCamInfo();
          }
          catch (ThreadAbortException)
          {
          }
          catch (Exception ex)
          {
            throw new DeviceModelIdentificationException(this.conString, this.type, ex);
          }
        }
        return this._camModel;
      }
      set
      {
        this._camModel = value;
      }
    }

    public static List<string> CamModelList => Camera._CamModelList;

    public override ConString conString
    {
      get
      {
        return this._conString;
      }
      set
      {
        // The setter also passes the same object to curVideoOptions and profiles so that later
        // requests use the new address and credentials; with no profiles it returns early.
        this._conString = value;
        if (this.curVideoOptions != null)
          this.curVideoOptions.ConString = this._conString;
        if (this.profiles == null)
          return;
        this.profiles.ConString = this._conString;
      }
    }

    public bool IsRtspOnTcpNeedFeedback
    {
      get
      {
        // True for every model not on this list; the match is on the exact CamModel string.
        return !(new string[15]
        {
          Camera.N1000,
          Camera.N1250,
          "N5010",
          "N6100",
          "N6130",
          "N7000",
          "N7100",
          "N7130",
          Camera.N13102,
          Camera.N13103,
          Camera.N6601,
          Camera.N6602,
          Camera.N6603,
          Camera.N1001,
          Camera.N1251
        }).Contains<string>(this.CamModel);
      }
    }

    public override bool IsOutAudioSupported
    {
      get
      {
        return this.Capabilities.Audio.AudioOutSupported;
      }
    }

    public override bool IsAudioSupported
    {
      get
      {
        return this.Capabilities.Audio.AudioInSupported;
      }
    }

    public System.Nullable<bool> IsScheduleNewFormat
    {
      get
      {
        if (!this._isScheduleNewFormat.HasValue)
        {
          HttpWebRequest request = null;
          try
          {
            request = HttpSource.GetWebRequest("http://" + this.conString.ip + (this.conString.port <= 0 || this.conString.port == 80 ? "" : ":" + this.conString.port.ToString()) + "/cgi-bin/admin/param?action=list&group=Schedule", this.conString, this.NetworkTimeouts, true, true, "GET");
            this._isScheduleNewFormat = new bool?(this.IsNewModelTypeSchedule(new CameraResponse(request, null, 0, true, null, new CancellationToken(), true)));
          }
          catch (Exception ex)
          {
            // Any failure, including in parsing the response, is reported as a Schedule parameter
            // error, and nothing is cached.
            throw new CameraParamsReceptionException(this.conString, "Schedule", ex, "");
          }
          finally
          {
            // Runs on success as well, so the request is always aborted once its response has been
            // read.
            request?.Abort();
          }
        }
        return this._isScheduleNewFormat;
      }
    }

    public bool IsMotionDetectorNewFormat
    {
      get
      {
        return this._isMotionDetectorNewFormat;
      }
    }

    public bool IsN1250Group
    {
      get
      {
        // The group checks compare the whole model string with the members of the static group
        // lists, so a suffixed variant matches only if it is listed.
        return Camera.N1250Group.Contains<string>(this.CamModel);
      }
    }

    public bool IsN1000Group
    {
      get
      {
        return Camera.N1000Group.Contains<string>(this.CamModel);
      }
    }

    public bool IsN6603Group
    {
        get
        {
          return Camera.N6603Group.Contains<string>(this.CamModel);
        }
    }
    public bool IsN13100Group
    {
      get
      {
        return Camera.N13100Group.Contains<string>(this.CamModel);
      }
    }

    public bool IsN35110Group
    {
      get
      {
        return Camera.N35110Group.Contains<string>(this.CamModel);
      }
    }

    public bool IsN13102Group
    {
      get
      {
        return Camera.N13102Group.Contains<string>(this.CamModel);
      }
    }

    public static string N100
    {
      get
      {
        return "N100";
      }
    }

    public static string N120
    {
      get
      {
        return "N120";
      }
    }

    public static string N300
    {
      get
      {
        return "N300";
      }
    }

    public static string N320
    {
      get
      {
        return "N320";
      }
    }

    public static string N500
    {
      get
      {
        return "N500";
      }
    }

    public static string N520
    {
      get
      {
        return "N520";
      }
    }

    public static string N600
    {
      get
      {
        return "N600";
      }
    }

    public static string N630
    {
      get
      {
        return "N630";
      }
    }

    public static string CD100
    {
      get
      {
        return "CD100";
      }
    }

    public static string CD120
    {
      get
      {
        return "CD120";
      }
    }

    public static string CD121
    {
      get
      {
        return "CD121";
      }
    }

    public static string CD600
    {
      get
      {
        return "CD600";
      }
    }

    public static string N37210
    {
      get
      {
        return "N37210";
      }
    }

      public static string N13200
      {
      get
      {
         return "N13200";
      }
      }

      public static string N13201
     {
     get
    {
    return "N13201";
         }
    }
      public bool IsN37210Group
    {
      get
      {
        return Camera.N37210Group.Contains<string>(this.CamModel);
      }
    }

              public bool IsN37210GroupIPV
    {
      get
      {
        // Tests for three exact models only, unlike IsN37210Group, which uses the N37210Group
        // list.
        return this.CamModel == Camera.N13201 ||this.CamModel == Camera.N13200 || this.CamModel == Camera.N37210;
      }
    }

    private bool IsH264NotSupported
    {
      get
      {
        // True for any model in the N1250 or N1000 group, or on the explicit list; false for every
        // other model.
        if (!this.IsN1250Group)
          return this.IsN1000Group || (new string[12]
          {
            Camera.N1000v2,
            Camera.N1250v2,
            Camera.N1253,
            "N5010",
            "N6100",
            "N6130",
            Camera.N6601,
            Camera.N6602,
            Camera.N6603,
            "N7000",
            "N7100",
            "N7130"
          }).Contains<string>(this.CamModel);
        return true;
      }
    }

    private bool IsEmptyWebProxyNeed
    {
      get
      {
        // False for N300, N500, N520 and N37210, and true for every other model.
        if (this.CamModel != Camera.N300 && this.CamModel != Camera.N500 && this.CamModel != Camera.N520)
          return this.CamModel != Camera.N37210;
        return false;
      }
    }

    public override bool IsZenrorelEnabled
    {
      get
      {
        return Camera.ZenrorelGroup.Contains<string>(this.CamModel);
      }
    }

    public bool IsCDModel
    {
      get
      {
        // Needs a CamModel at least two characters long; for a shorter one, Substring throws
        // ArgumentOutOfRangeException.
        return this.CamModel.Substring(0, 2) == "CD";
      }
    }

    public override IEnumerable<MotionDetectorState> AvailableStates
    {
      get
      {
        // A one-element array holding default(MotionDetectorState).
        return new MotionDetectorState[1];
      }
    }

    public override DeviceProfiles Profiles
    {
      get
      {
        // The first read fetches the profiles from the camera. If that refresh is aborted,
        // profiles can stay null and null is returned.
        if (this.profiles == null)
          this.RefreshAvailableProfiles();
        return this.profiles;
      }
      set
      {
        this.profiles = value;
        if (this.profiles == null)
          return;
        this.profiles.ConString = this._conString;
      }
    }

    public bool IsProfilesEmpty
    {
      get
      {
        // Lets callers check for loaded profiles without starting the network refresh that the
        // Profiles getter would do.
        return this.profiles == null;
      }
    }

    internal void SetSecurityLevel(UserSecurityLevelType level)
    {
      // Connect sets the level back to Administrator on every attempt, so a value set here only
      // holds until the next connect.
      this.securityLevel = level;
    }

    public string GetQueryUserName(UserSecurityLevelType? level = null)
    {
      // An explicit level takes precedence over the current one; any value outside the three known
      // levels maps to "admin".
      switch (level ?? this.SecurityLevel)
      {
        case UserSecurityLevelType.Administrator:
          return "admin";
        case UserSecurityLevelType.Operator:
          return "operator";
        case UserSecurityLevelType.Viewer:
          return "view";
        default:
          return "admin";
      }
    }

    public override ConStatus status
    {
      get
      {
        return base.status;
      }
      set
      {
        // Logs only changes to Disconnected, and includes the stack trace so the caller can be
        // found. The old status is read before base.status is assigned.
        if (Camera.log.IsDebugEnabled && value == ConStatus.Disconnected)
          Camera.log.Debug(this.GenMLog(string.Format(Messages.Log_ChangeDeviceStatus, this.status, value, Environment.StackTrace)));
        base.status = value;
      }
    }

    /// <summary>
    /// Every other constructor chains here, so each instance starts with the NSeries type, a
    /// 20-second reboot interval and a 90-second connect interval.
    /// </summary>
    public Camera()
    {
      this._type = CamType.NSeries;
      this._rebootInterval = TimeSpan.FromSeconds(20.0);
      this._connectInterval = TimeSpan.FromSeconds(90.0);
    }

    /// <summary>
    /// new Camera() binds to the parameterless constructor rather than this one, so that call does
    /// not set NetworkSettings.CameraSeries. _camModel keeps the marketing name while
    /// NetworkSettings keeps the raw string; for a model outside N37210Group, "N1253" is stored as
    /// "N1250(v2)".
    /// </summary>
    public Camera(string camModel = null)
      : this()
    {
      this.NetworkSettings.CameraSeries = this._type;
      if (!string.IsNullOrEmpty(camModel))
      {
        this._camModel = Camera.GetMarketingModel(camModel);
        this.NetworkSettings.CameraModel = camModel;
      }
      this.isSensorSupport = true;
    }

    public Camera(DeviceInfo camInfo)
      : this(string.IsNullOrEmpty(camInfo.Model) ? "unknown" : camInfo.Model)
    {
      // The web port defaults to 80 when the discovery record has 0, and null credentials become
      // empty strings.
      this.conString = new ConString()
      {
        ip = camInfo.IPAddress,
        port = (ushort) (camInfo.WebPort != 0 ? camInfo.WebPort : 80),
        channel = camInfo.Channel,
        login = camInfo.Login ?? "",
        password = camInfo.Password ?? ""
      };
      // The MAC array is cloned, so later changes to camInfo do not alter this camera's address.
      this._macAddress = (byte[]) camInfo.MacAddress.Clone();
      this.DeviceName = camInfo.Model;
      if (string.IsNullOrWhiteSpace(this.DeviceName) || this.DeviceName == "IP camera")
        this.DeviceName = "IP CMOS camera";
      this.channelNum = 1U;
      this.NetworkSettings.conString.ip = camInfo.IPAddress;
      // Uses the marketing model set by the chained constructor, which replaces the raw model
      // string stored there.
      this.NetworkSettings.CameraModel = this.CamModel;
      this.NetworkSettings.MACAddress = this._macAddress;
      this.NetworkSettings.CameraName = this.DeviceName;
      this.NetworkSettings.conString.port = this._conString.port;
      this.NetworkSettings.Port = this._conString.port;
      this.NetworkSettings.WebPort =this._conString.port;
      this.NetworkSettings.CameraSeries = this._type;
    }

    /// <summary>
    /// Uses the settings object directly and copies its model without passing it through
    /// GetMarketingModel.
    /// </summary>
    public Camera(ConString conString, uint channelNum, CameraNetworkSettings networkSettings)
      : this()
    {
      this.conString = conString;
      this._macAddress = networkSettings.MACAddress;
      this.DeviceName = networkSettings.CameraName;
      if (string.IsNullOrWhiteSpace(this.DeviceName) || this.DeviceName == "IP camera")
        this.DeviceName = "IP CMOS camera";
      this.channelNum = channelNum;
      this.NetworkSettings = networkSettings;
      this.NetworkSettings.CameraSeries = this._type;
      this._camModel = networkSettings.CameraModel;
    }

    /// <summary>
    /// Each field of the serialized type not marked NonSerialized is read back by name. GetValue
    /// throws SerializationException when a name is missing from info. Restored values replace
    /// those set by this().
    /// </summary>
    public Camera(SerializationInfo info, StreamingContext context)
      : this()
    {
      foreach (FieldInfo field in info.ObjectType.GetFields(
                                      BindingFlags.Instance |
                                      BindingFlags.Public |
                                      BindingFlags.NonPublic))
      {
        if (!field.IsNotSerialized)
          field.SetValue(this, info.GetValue(field.Name, field.FieldType));
      }
    }

    /// <summary>
    /// The order of the checks matters. For a model outside N37210Group, anything containing
    /// "N1003" becomes "N1000(v2)" and anything containing "CD" is returned unchanged. Otherwise a
    /// missing "N" is added, so "13100" becomes "N13100" and then "N13100W", and "13101" becomes
    /// "N13101" and then "N13100". An empty string or "unknown" gets no prefix.
    /// </summary>
    public static string GetMarketingModel(string deviceModel)
    {
      if (deviceModel.In(Camera.N37210Group))
        return deviceModel;
      if (deviceModel.Contains(Camera.N1003))
        return Camera.N1000v2;
      if (deviceModel.Contains(Camera.N1253))
        return Camera.N1250v2;
      if (deviceModel.Contains("CD"))
        return deviceModel;
      if (deviceModel.Length > 0 && deviceModel.ToLower() != "unknown" && deviceModel.Substring(0, 1) != "N")
        deviceModel = "N" + deviceModel;
      switch (deviceModel)
      {
        case Camera.N13100:
          return "N13100W";
        case "N13101":
          return Camera.N13100;
        default:
          return deviceModel;
      }
    }

    public static bool IsNSeriesModel(string model)
    {
      // Normalises the model first, so raw strings such as "13101" are tested under their
      // marketing name.
      return Camera.CamModelList.Contains(Camera.GetMarketingModel(model));
    }

    public override VideoSource.HHERR_CODE Connect(ConString connectingParams)
    {
      
      // Every attempt starts with Administrator rights, whatever level was set before.
      this.securityLevel = UserSecurityLevelType.Administrator;
      VideoSource.HHERR_CODE hheErrCode = VideoSource.HHERR_CODE.HHERR_NOERROR;
      // When already Connected, only the waiters are released. Kill logs and returns the disposed
      // code. Rebooting marks that a connect is still needed and returns the disposed code without
      // releasing the waiters.
      switch (this._status)
      {
        case ConStatus.Connected:
          this.awaitReconnectEvent.Set();
          return VideoSource.HHERR_CODE.HHERR_NOERROR;
        case ConStatus.Kill:
          this.awaitReconnectEvent.Set();
          Camera.log.Error(string.Format(Messages.Log_AttemptConnectDisposedObject, connectingParams != null ? string.Format("{0}:{1}", connectingParams.ip, connectingParams.port) : "", this.type));
          return VideoSource.HHERR_CODE.HHERR_DISPOSEDOBJECT;
        case ConStatus.Rebooting:
          this._needConnectFl = true;
          return VideoSource.HHERR_CODE.HHERR_DISPOSEDOBJECT;
        default:
          string previousCamModel;
          // A missing IP is published and reported as a parameter error, and the status is left
          // unchanged.
          if (connectingParams.ip == null)
          {
            ExceptionManager.Publish(new CameraParamsReceptionException(connectingParams, "ip addres", ""));
            return VideoSource.HHERR_CODE.ERR_SDK_PARAM;
          }
          // Clears the system options, the NetworkSettings filled flags and the LAN and Wi-Fi
          // cache flags, so nothing from a previous connection is reused.
          this.sysOptions = null;
          this.conString = connectingParams;
          this.status = this.isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
          this.NetworkSettings.infoFilled = this.NetworkSettings.networkFilled = false;
          this.invalidateLAN = this.invalidateWifi = true;
          previousCamModel = string.Empty;
          try
          {
            // An unreachable camera is reported by return code rather than by exception, and
            // _needConnectFl stays set so that a later connect is requested.
            if (!this.IsAccessibleCamera(true))
            {
              this._needConnectFl = true;
              this.status = ConStatus.ConnectionError;
              return VideoSource.HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
            // Clearing _camModel makes the CamModel getter below look up the model again. If that
            // fails, the previous model is put back in the catch.
            previousCamModel = this._camModel;
            this._camModel = string.Empty;
            // Megapixel when DeviceName contains "megapixel" or "h.264" in any case, otherwise
            // Normal. If no model comes back, the subtype from the previous connection is kept;
            // N35110-group models are always treated as Megapixel.
            if (!string.IsNullOrEmpty(this.CamModel))
              this.cameraSubtype = string.IsNullOrEmpty(this.DeviceName) || !this.DeviceName.ToLower().Contains("megapixel") && !this.DeviceName.ToLower().Contains("h.264") ? CameraSubtype.Normal : CameraSubtype.Megapixel;
            if (this.cameraSubtype != CameraSubtype.Megapixel && this.IsN35110Group)
              this.cameraSubtype = CameraSubtype.Megapixel;
          }
          catch (ThreadAbortException ex)
          {
            throw;
          }
          catch (Exception ex)
          {
            this.Note.CameraStatusChangeNote = ex.Message;
            if (string.IsNullOrEmpty(this._camModel))
              this._camModel = previousCamModel;
            this.status = ConStatus.ConnectionError;
            // Walks the whole InnerException chain. An unauthorized response at any depth becomes
            // an invalid-parameters error; anything else becomes a general connection error.
            for (Exception inner = ex; inner != null; inner = inner.InnerException)
            {
              if (inner is CameraUnauthorizedResponseException)
                throw new CameraConnectParamsInvalidException(this._conString, ex);
            }
            throw new CameraConnectionException(this._conString.ip, this._conString.login, ex);
          }
          try
          {
            CameraResponse source = this.cameraSubtype == CameraSubtype.Megapixel ? this.GetMegaPixelSetting() : this.GetNormalCameraSetting();
            this.ExtractSystemConfig(source, ref this.sysOptions);
            // Falls back to a separate system query when no version was extracted. A permission
            // restriction there is ignored, so the connect continues without it.
            if (this.sysOptions == null || !(this.sysOptions.SysVer != ""))
            {
              try
              {
                this.GetSysConfig();
              }
              catch (PermissionRestrictionException ext)
              {
              }
            }
            this.ExtractVideoConfig(source, this.curVideoOptions);
            StreamFormat audioFormat = this.curVideoOptions.AudioFormat;
            // An audio encoding other than none, PCMU or PCMA is switched to PCMU. The change is
            // made on a clone and sent through SetVideoConfig.
            if (audioFormat != StreamFormat.NONE && audioFormat != StreamFormat.PCMU && audioFormat != StreamFormat.PCMA)
            {
              NSeriesVideoOptions nseriesVideoOptions = (NSeriesVideoOptions) this.curVideoOptions.Clone();
              nseriesVideoOptions.AudioFormat = StreamFormat.PCMU;
              this.SetVideoConfig(nseriesVideoOptions);
            }
            if (this.cameraTypeSpecificParameters != null)
            {
              // Copies the custom OSD flags into the overlay; an empty custom title falls back to
              // DeviceName.
              this.curTextOverlay.IsVisibleDate = Convert.ToBoolean(this.cameraTypeSpecificParameters.DateOSD);
              this.curTextOverlay.IsVisibleTime = Convert.ToBoolean(this.cameraTypeSpecificParameters.TimeOSD);
              this.curTextOverlay.IsVisibleWeek = Convert.ToBoolean(this.cameraTypeSpecificParameters.WeekOSD);
              this.curTextOverlay.IsVisibleTitle = Convert.ToBoolean(this.cameraTypeSpecificParameters.TitleOSD);
              this.curTextOverlay.IsVisibleBitrate = Convert.ToBoolean(this.cameraTypeSpecificParameters.BitrateOSD);
              this.curTextOverlay.Title = this.cameraTypeSpecificParameters.Title == "" ? this.DeviceName : this.cameraTypeSpecificParameters.Title;
            }
            this.ExtractImageOptions(source, this.curVideoOptions.ImageOptions);
            this.FillCamInfo(source);
            // The model is checked only after FillCamInfo. A non-NSeries model throws here, and
            // the general catch below turns that into ConnectionError and a
            // CameraConnectionException.
            if (!Camera.IsNSeriesModel(this.CamModel))
              throw new UnknownManufacturerException(this.conString);
            // Raised only when a format was known from an earlier connect and it differs, for
            // example MJPEG before and MPEG4 now.
            if (this.lastStreamType != StreamFormat.NONE && this.lastStreamType != this.curVideoOptions.VideoFormat)
              this.OnPlayerTypeChanged(this);
            this.lastStreamType = this.curVideoOptions.VideoFormat;
            this.NetworkSettings.conString.ip = this.conString.ip;
            this.NetworkSettings.conString.port = this.conString.port;
            this.NetworkSettings.conString.login = this.conString.login;
            this.NetworkSettings.conString.password = this.conString.password;
            this.NetworkSettings.conString.ProfileKey = this.conString.ProfileKey;
            this.NeedReconnect = false;
            // Connected is set before base.Connect runs.
            this.status = ConStatus.Connected;
            base.Connect(connectingParams);
          }
          catch (ThreadAbortException ex)
          {
            throw;
          }
          catch (CameraUnauthorizedResponseException ex)
          {
            // An unauthorized response while settings are read is turned into
            // ShowNetworkConfigException; this catch does not change the status.
            throw new ShowNetworkConfigException(this._conString, ex);
          }
          catch (Exception ex)
          {
            this.status = ConStatus.ConnectionError;
            throw new CameraConnectionException(connectingParams.ip, connectingParams.login, ex);
          }
          // Reached only on success: alarms are attached, the reboot flag is cleared and the
          // waiters are released. hheErrCode is still HHERR_NOERROR at this point.
          this.AlarmConnect();
          this.NeedReboot = false;
          this.awaitReconnectEvent.Set();
          return hheErrCode;
      }
    }

    public override void RefreshAvailableProfiles()
    {
      try
      {
        // A single request returns the stream-profile, image, resolution-format and RTSP groups.
        // The four Fill calls below all parse that same response, with the video format first.
        string props = "&group=StreamProfile&group=Image&group=Properties.Image.ResolutionFormat&group=General.Network.RTSP";
        CameraResponse paramsResponse = this.GetParamsResponse(props, NSeriesConstant.RequestLifetime);
        this.FillVideoFormat(paramsResponse);
        this.FillProfileList(paramsResponse.BodyLines);
        this.FillResolution(paramsResponse, this.curVideoOptions);
        this.FillFps(paramsResponse, this.curVideoOptions);
      }
      catch (ThreadAbortException ex)
      {
      }
      catch (CameraParamsReceptionException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        // Failures other than a thread abort or a parameter-reception error are wrapped as a
        // ProfileConfig error.
        throw new CameraParamsReceptionException(this.conString, "ProfileConfig", ex, "");
      }
    }

    private void FillProfileList(IDictionary bodyLines)
    {
      try
      {
        // ProfileKey must be numeric for Convert.ToInt32; otherwise the FormatException is wrapped
        // as a ProfileConfig error.
        string profileKey = this.conString.ProfileKey;
        if (this.curVideoOptions != null && !string.IsNullOrEmpty(profileKey))
          this.curVideoOptions.ProfileIndex = Convert.ToInt32(profileKey);
        this.profiles = this.GetAvaliableProfiles(bodyLines);
        // The current profile is the one whose key matches the connection's ProfileKey.
        this.profiles.Current = (NProfileInfo) this.profiles.GetProfileByKey(this.conString.ProfileKey);
        this.FillProfilesUri(this.curVideoOptions);
      }
      catch (ThreadAbortException ex)
      {
      }
      catch (Exception ex)
      {
        throw new CameraParamsReceptionException(this.conString, "ProfileConfig", ex, "");
      }
    }

    private CameraResponse GetNormalCameraSetting()
    {
      // Parameter groups for the non-megapixel query; the response keys read below are in lower
      // case.
      string props = "&group=General.System&group=General.Network.RTSP&group=General.Network.eth0.MACAddress&group=General.Network.Wireless.MACAddress&group=General.Network.eth0.IPAddress&group=General.Network.Wireless.IPAddress&group=Image.I0.MPEG4.PCount&group=Image.I0.MPEG4.Resolution&group=Image.I0.MPEG4.FPS&group=Image.I0.MPEG4.RateControl&group=Image.I0.MJPEG.Resolution&group=Image.I0.MJPEG.FPS&group=Image.I0.MJPEG.RateControl.TargetBitrate&group=Image.I0.MJPEG.RateControl.Mode&group=ImageSource.I0.Sensor&group=ImageSource.I0.IR.Type&group=Properties.Image.Resolution&group=Properties.Image.Format&group=Properties.Firmware&group=Layout.DefaultVideoFormat&group=Image.I0.OSD.Alias&group=Image.I0.Appearance&group=General.UserID&group=General.Brand.ProdNbr&group=General.Brand.ProdFullName&group=Motion&group=Audio.AudioSource.A0.AudioEncoding";
      CameraResponse paramsResponse = this.GetParamsResponse(props);
      string missingParams = string.Empty;
      // The video format comes from cameraTypeSpecificParameters when they name one, otherwise
      // from the camera's default layout format ("mpeg4" or "mjpeg"). With neither, the format
      // from an earlier read is kept.
      if (this.cameraTypeSpecificParameters != null && this.cameraTypeSpecificParameters.videoFormat != StreamFormat.NONE)
        this.curVideoOptions.VideoFormat = this.cameraTypeSpecificParameters.videoFormat;
      else if (paramsResponse.BodyLines.ContainsKey("root.layout.defaultvideoformat"))
      {
        string defaultVideoFormat = (string) paramsResponse.BodyLines["root.layout.defaultvideoformat"];
        if (defaultVideoFormat == "mpeg4")
          this.curVideoOptions.VideoFormat = StreamFormat.MPEG4;
        else if (defaultVideoFormat == "mjpeg")
          this.curVideoOptions.VideoFormat = StreamFormat.MJPEG;
      }
      if (this.curVideoOptions.VideoFormat == StreamFormat.NONE)
        throw new CameraParamsReceptionException(this._conString, "videoformat", "");
      // With only httpviewerport present, for example 8080, both ports become 8080, and Port takes
      // 8080 for either MPEG4 or MJPEG.
      if (paramsResponse.BodyLines.ContainsKey("root.general.system.httpviewerport"))
        this.curVideoOptions.MPEGPort = Convert.ToUInt16(paramsResponse.BodyLines["root.general.system.httpviewerport"]);
      if (paramsResponse.BodyLines.ContainsKey("root.general.system.httpviewerport2"))
        this.curVideoOptions.MJPEGPort = Convert.ToUInt16(paramsResponse.BodyLines["root.general.system.httpviewerport2"]);
      else
        this.curVideoOptions.MJPEGPort = this.curVideoOptions.MPEGPort;
      if (this.curVideoOptions.VideoFormat == StreamFormat.MPEG4)
        this.curVideoOptions.Port = this.curVideoOptions.MPEGPort;
      else if (this.curVideoOptions.VideoFormat == StreamFormat.MJPEG)
        this.curVideoOptions.Port = this.curVideoOptions.MJPEGPort;
      // A port of 0 is collected as a missing parameter and reported after the RTSP settings have
      // been read.
      if (this.curVideoOptions.Port == 0)
        missingParams = (missingParams.Length == 0 ? "" : missingParams + ",") + "Port";
      if (paramsResponse.BodyLines.ContainsKey("root.general.network.rtsp.r0.port"))
        this.curVideoOptions.RtspPort = Convert.ToInt32(paramsResponse.BodyLines["root.general.network.rtsp.r0.port"]);
      this.isRTSPUsed = this.cameraTypeSpecificParameters?.isRTSPUsed ?? true;
      if (missingParams.Length > 0)
        throw new CameraParamsReceptionException(this._conString, missingParams, "");
      return paramsResponse;
    }

    private CameraResponse GetMegaPixelSetting()
    {
      try
      {
        // Same numeric ProfileKey rule as FillProfileList. A FormatException here ends up wrapped
        // as GetMegaPixelSettingException.
        if (this.curVideoOptions != null && !string.IsNullOrEmpty(this.conString.ProfileKey))
          this.curVideoOptions.ProfileIndex = Convert.ToInt32(this.conString.ProfileKey);
        string props = "&group=General.Brand.ProdNbr&group=General.Brand.ProdFullName&group=General.Network.eth0.MACAddress&group=General.Network.eth0.IPAddress&group=Image.I0&group=Image.I1&group=Image.I2&group=Image.I3&group=General.System&group=General.Network.RTSP&group=ImageSource.I0.Sensor&group=ImageSource.I0.IR.Type&group=Audio.AudioSource.A0.AudioEncoding&group=General.UserID&group=Properties.Firmware&group=Motion";

        // N35110-group models also request the full ImageSource and audio-source groups.
        // N37210-group models request profile and platform groups in place of the wireless address
        // groups.
        if (this.IsN35110Group)
        {
          props += "&group=ImageSource";
          props += "&group=Audio.AudioSource.A0";
        }
        if (this.IsN37210Group)
        {
          props += "&group=Audio.AudioSource.A0";
          props += "&group=StreamProfile";
          props += "&group=Image";
          props += "&group=Properties.Hardware.Platform";
          props += "&group=Properties.Image.ResolutionFormat";
          props += "&group=StreamProfile.I0.Audio.Enabled";
        }
        else
        {
          props += "&group=General.Network.Wireless.MACAddress";
          props += "&group=General.Network.Wireless.IPAddress";
        }


        // Only CD models ask for the LED indicator setting.
        if (this.IsCDModel)
          props += "&group=General.LedIndicator.Enabled";
        CameraResponse paramsResponse = this.GetParamsResponse(props, NSeriesConstant.RequestLifetime);
        string missingParams = string.Empty;
        this.FillVideoFormat(paramsResponse);
        // Megapixel models stream on the connection's web port rather than on separate viewer
        // ports.
        this.curVideoOptions.Port = this._conString.port;
        if (paramsResponse.BodyLines.ContainsKey("root.general.network.rtsp.port"))
          this.curVideoOptions.RtspPort = Convert.ToInt32(paramsResponse.BodyLines["root.general.network.rtsp.port"]);
        if (paramsResponse.BodyLines.ContainsKey("root.general.ledindicator.enabled"))
          this.curVideoOptions.LedIndicator = new bool?((string) paramsResponse.BodyLines["root.general.ledindicator.enabled"] == "yes");
        this.isRTSPUsed = true;
        if (missingParams.Length > 0)
          throw new CameraParamsReceptionException(this._conString, missingParams, "");
        return paramsResponse;
      }
      catch (ThreadAbortException ex)
      {
        // On abort the method returns null; the runtime raises the abort again after the catch
        // unless it is reset.
        return null;
      }
      catch (CameraUnauthorizedResponseException ex)
      {
        // Rethrown unchanged so that Connect can turn it into ShowNetworkConfigException; any
        // other failure is wrapped here and then wrapped again by Connect.
        throw;
      }
      catch (Exception ex)
      {
        throw new GetMegaPixelSettingException(this._conString, ex);
      }
    }
  }
}
