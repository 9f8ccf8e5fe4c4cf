/*
 * Reads and writes a camera's network-share storage, local disk, recording and weekly schedule
 * settings through HTTP CGI endpoints, and tears down the stream source, talk handler and upload
 * timer on dispose. Each getter sends a request to a cgi with action=get, treats a non-OK status
 * or a body containing "Request failed" as failure, and copies only the keys present in the parsed
 * body into a new config object. Setters require Administrator level and append their parameters
 * to an action=set URL. CreateScheduleElement and GetScheduleRequestByDayOfWeek convert between
 * CamSchedule day lists and per-day text lines of comma-separated HH:mm-HH:mm slots.
 */
namespace Peldatro.BSeries.ZenroRel
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Dynamic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Management.Instrumentation;
  using System.Net;
  using System.Net.Http;
  using System.Net.NetworkInformation;
  using System.Net.Sockets;
  using System.Runtime.InteropServices;
  using System.Runtime.Serialization;
  using System.Security.Cryptography;
  using System.Threading;
  using System.Timers;
  using System.Web;
  using System.Windows.Forms;
  using Peldatro.Camera;
  using Peldatro.Camera.TalkHandler;
  using Peldatro.RecordFileStreamBase;
  using Peldatro.WebSourceView;
  using Microsoft.ApplicationBlocks.ExceptionManagement;
  using VideoSource;
  using RecordLimitType = Peldatro.DeviceStreamReceptionInterface.RecordLimitType;
  using RecordOnlineState = Peldatro.DeviceStreamReceptionInterface.RecordOnlineState;
  using DeviceInfo = Peldatro.NetworkDeviceInfo.DeviceInfo;
  using DVS_MACHINE_TYPE = Peldatro.BSeries.SDK.Definitions.DVS_MACHINE_TYPE;
  using ScheduleElement = Peldatro.Camera.ScheduleElement;

  public partial class CameraZenroRelSlim : BSeriesBaseCamera, IAMCamera, ICheckDisposable
  {
    /// <summary>
    /// Kept out of serialization; the field initializer gives every instance its own lock object,
    /// including instances built by the deserialization constructor.
    /// </summary>
    [NonSerialized]
    protected readonly object audioLockObject = new object();
    /// <summary>
    /// Also excluded from serialization and created fresh by its initializer.
    /// </summary>
    [NonSerialized]
    protected readonly object cameraSourceDiscLockObj = new object();

    /// <summary>
    /// Public, so other code can synchronize on it as well; Dispose holds it only while checking
    /// and setting the disposed flag.
    /// </summary>
    public object DisposeLockObject { get; } = new object();

    /// <summary>
    /// Every constructor here forwards straight to BSeriesBaseCamera and adds no setup of its own;
    /// the optional model string defaults to null.
    /// </summary>
    public CameraZenroRelSlim(string camModel = null)
        : base(camModel)
    {
    }

    protected CameraZenroRelSlim(BSeriesBaseCamera value)
        : base(value)
    {
    }

    public CameraZenroRelSlim(ConString connectionString)
        : base(connectionString)
    {
    }

    public CameraZenroRelSlim(DeviceInfo deviceInfo, uint channel)
        : base(deviceInfo, channel)
    {
    }

    public CameraZenroRelSlim(ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
        : base(connectionString, channelNum, deviceType, networkSettings, deviceID)
    {
    }

    /// <summary>
    /// Deserialization constructor for the ISerializable pattern; restoring state is left to the
    /// base class.
    /// </summary>
    public CameraZenroRelSlim(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    protected override void Dispose(bool disposing)
    {
      // The check and the flag set happen under one lock, so when two threads dispose at once only
      // the first gets past this block; the rest of the teardown runs without the lock.
      lock (DisposeLockObject)
      {
        if (this.CheckDisposed(false))
        {
          return;
        }

        IsDisposed = true;
      }

      // Base teardown runs before the members below are released.
      base.Dispose(disposing);

      // The timer is stopped before it is disposed and then nulled, so later null checks treat it
      // as gone.
      if (fileUploadProgressTimer != null)
      {
        fileUploadProgressTimer.Stop();
        fileUploadProgressTimer.Dispose();
        fileUploadProgressTimer = null;
      }

      if (cameraSource != null)
      {
        try
        {
          // Handlers are detached before the source is stopped so stopping it does not raise
          // callbacks into this object; any exception from the source is swallowed and the field
          // is cleared in finally either way.
          cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
          cameraSource.NewFrame -= NewFrameReceived;
          cameraSource.SignalToStop();
          cameraSource.Dispose();
        }
        catch { }
        finally
        {
          cameraSource = null;
        }
      }

      if (talkHandler != null)
      {
        try
        {
          // Same pattern as the camera source: unsubscribe, dispose, swallow errors, always clear
          // the field.
          talkHandler.AsyncError -= talkHandler_AsyncError;
          talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
          talkHandler.Dispose();
        }
        catch { }
        finally
        {
          talkHandler = null;
        }
      }

      // The PTZ controller is only dropped here, not disposed.
      _ptzCtrl = null;
    }

    protected override INetworkManager CreateNetworkManagerImpl()
    {
      // Network management for this camera goes through the cloud network manager, which receives
      // this instance.
      return new Components.Network.BSeriesCloudNetworkManager(this);
    }

    /// <summary>
    /// Reads the network-share settings. A key missing from the response leaves the value a new
    /// NetworkStorageConfig starts with. Failures other than a thread abort are wrapped in
    /// CameraParamsReceptionException after the request is aborted; on success the request is not
    /// aborted here.
    /// </summary>
    public StorageConfig GetNetworkStorageConfig()
    {
      HttpWebRequest req = null;
      CameraResponse response = null;
      var config = new NetworkStorageConfig();
      try
      {
        const string cgi = "nas_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"get"}";
        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        // A 200 reply still counts as failure when the body text contains "Request failed"; the
        // thrown exception lands in the catch below and is wrapped.
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }

        const string paramName = "type";
        var bl = response.BodyLines;
        if (bl.Contains(paramName))
        {
          config.Type = bl[paramName].ToString();
        }

        const string paramName2 = "host";
        if (bl.Contains(paramName2))
        {
          config.Host = bl[paramName2].ToString();
        }

        const string paramName3 = "path";
        if (bl.Contains(paramName3))
        {
          config.Path = bl[paramName3].ToString();
        }

        const string paramName4 = "password";
        if (bl.Contains(paramName4))
        {
          config.Password = bl[paramName4].ToString();
        }

        // Login and workgroup are read only for a CIFS share; Type is lowercased first, so "CIFS"
        // matches too.
        if (config.Type.ToLower() == "cifs")
        {
          const string paramName5 = "user";
          if (bl.Contains(paramName5))
          {
            config.Login = bl[paramName5].ToString();
          }

          const string paramName6 = "workgroup";
          if (bl.Contains(paramName6))
          {
            config.Workgroup = bl[paramName6].ToString();
          }
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          req.Abort(response);
        }

        throw new CameraParamsReceptionException(_conString, nameof(GetNetworkStorageConfig), ex);
      }

      return config;
    }

    /// <summary>
    /// Writes the network-share settings. The argument must be a NetworkStorageConfig: the cast
    /// below sits outside the try, so any other StorageConfig throws an unwrapped cast exception.
    /// </summary>
    public HHERR_CODE SetNetworkStorageConfig(StorageConfig opt)
    {
      if (opt == null)
      {
        throw new ArgumentNullException();
      }

      // Only an Administrator-level session passes this predicate; the check runs before any URL
      // is built.
      CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
      var config = (NetworkStorageConfig)opt;
      HttpWebRequest req = null;
      CameraResponse response = null;
      var error = HHERR_CODE.HHERR_NOERROR;
      try
      {
        const string cgi = "nas_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"set"}";
        url += $"&Type={config.Type}";
        // Host, path and password are percent-escaped, and a null value is sent as an empty
        // parameter.
        url += $"&Host={Uri.EscapeDataString(config.Host ?? string.Empty)}";
        url += $"&Path={Uri.EscapeDataString(config.Path ?? string.Empty)}";
        url += $"&Password={Uri.EscapeDataString(config.Password ?? string.Empty)}";
        // Mirrors the getter: user and workgroup are sent only for a CIFS share.
        if (config.Type.ToLower() == "cifs")
        {
          url += $"&User={Uri.EscapeDataString(config.Login ?? string.Empty)}";
          url += $"&Workgroup={Uri.EscapeDataString(config.Workgroup ?? string.Empty)}";
        }

        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }
      }
      catch (ThreadAbortException)
      {
        // A thread abort is not turned into CameraParamsSetException; the method records
        // HHNET_COM_ERROR instead.
        error = HHERR_CODE.HHNET_COM_ERROR;
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          req.Abort(response);
        }

        // Any other failure, including the "Request failed" body check, is rethrown wrapped with
        // the connection string and method name.
        throw new CameraParamsSetException(_conString, nameof(SetNetworkStorageConfig), ex);
      }

      return error;
    }

    /// <summary>
    /// Reads the local disk state. Unlike the network getter, the request is released in finally,
    /// so it is aborted after success as well as after failure.
    /// </summary>
    public StorageConfig GetLocalStorageConfig()
    {
      HttpWebRequest req = null;
      CameraResponse response = null;
      var config = new LocalStorageConfig();
      try
      {
        const string cgi = "storagedevices_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"get"}";
        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }

        var paramName = string.Empty;
        paramName = "cleandiskenable";
        if (response.BodyLines.Contains(paramName))
        {
          // Only the exact text "open" means enabled; any other value, including a different
          // letter case, reads as false.
          config.CleanDiskEnable = response.BodyLines[paramName].ToString() == "open";
        }

        paramName = "cleandiskthreshold";
        if (response.BodyLines.Contains(paramName))
        {
          // Kept as the camera reports it, without the scaling applied to the sizes below;
          // non-numeric text throws FormatException, which the catch wraps.
          config.CleanDiskThreshold = Convert.ToInt64(response.BodyLines[paramName].ToString());
        }

        paramName = "diskexists";
        if (response.BodyLines.Contains(paramName))
        {
          config.Enabled = response.BodyLines[paramName].ToString() == "open";
        }

        paramName = "disktotalsizemb";
        if (response.BodyLines.Contains(paramName))
        {
          // The camera reports megabytes and multiplying by 1024 twice gives bytes, e.g. 2048
          // becomes 2,147,483,648. The arithmetic is on Int64, so realistic disk sizes do not
          // overflow.
          config.TotalSize = Convert.ToInt64(response.BodyLines[paramName].ToString()) * 1024 * 1024;
        }

        paramName = "diskfreesizemb";
        if (response.BodyLines.Contains(paramName))
        {
          config.FreeSize = Convert.ToInt64(response.BodyLines[paramName].ToString()) * 1024 * 1024;
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        throw new CameraParamsReceptionException(_conString, nameof(GetLocalStorageConfig), ex);
      }
      finally
      {
        if (req != null)
        {
          req.Abort(response);
        }
      }

      return config;
    }

    /// <summary>
    /// Only the cleanup switch and threshold are written; the existence and size fields the getter
    /// reads are not sent. The argument must be a LocalStorageConfig for the cast to succeed.
    /// </summary>
    public HHERR_CODE SetLocalStorageConfig(StorageConfig opt)
    {
      if (opt == null)
      {
        throw new ArgumentNullException();
      }

      CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
      var config = (LocalStorageConfig)opt;
      HttpWebRequest req = null;
      CameraResponse response = null;
      var error = HHERR_CODE.HHERR_NOERROR;
      try
      {
        const string cgi = "storagedevices_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"set"}";
        // Encodes the boolean with the same open/close words the getter parses.
        url += $"&cleandiskenable={(config.CleanDiskEnable ? "open" : "close")}";
        url += $"&cleandiskthreshold={config.CleanDiskThreshold}";
        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }
      }
      catch (ThreadAbortException)
      {
        error = HHERR_CODE.HHNET_COM_ERROR;
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          req.Abort(response);
        }

        throw new CameraParamsSetException(_conString, nameof(SetLocalStorageConfig), ex);
      }

      return error;
    }

    /// <summary>
    /// Reads stream type, limit type and package values; absent keys leave the new RecordConfig's
    /// defaults in place.
    /// </summary>
    public RecordConfig GetRecordConfig()
    {
      HttpWebRequest req = null;
      CameraResponse response = null;
      var config = new RecordConfig();
      try
      {
        const string cgi = "record_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"get"}";
        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }

        var paramName = string.Empty;
        paramName = "streamtype";
        if (response.BodyLines.Contains(paramName))
        {
          // Matching ignores case; an unrecognized stream name leaves StreamType unset.
          switch (response.BodyLines[paramName].ToString().ToLower())
          {
            case "preferredstream":
              config.StreamType = StreamType.Main;
              break;
            case "alternatestream":
              config.StreamType = StreamType.Alternative;
              break;
          }
        }

        paramName = "recordlimittype";
        if (response.BodyLines.Contains(paramName))
        {
          // "length", "duration" and any unrecognized value all map to Duration; only "size"
          // selects Size.
          switch (response.BodyLines[paramName].ToString().ToLower())
          {
            case "length":
              config.RecordLimitType = RecordLimitType.Duration;
              break;
            case "duration":
            default:
              config.RecordLimitType = RecordLimitType.Duration;
              break;
            case "size":
              config.RecordLimitType = RecordLimitType.Size;
              break;
          }
        }

        paramName = "packagetime";
        if (response.BodyLines.Contains(paramName))
        {
          // Convert.ToUInt32 throws on negative or non-numeric text, which the catch wraps into
          // CameraParamsReceptionException.
          config.PackageTime = Convert.ToUInt32(response.BodyLines[paramName].ToString());
        }

        paramName = "packagesize";
        if (response.BodyLines.Contains(paramName))
        {
          config.PackageSize = Convert.ToUInt32(response.BodyLines[paramName].ToString());
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          req.Abort(response);
        }

        throw new CameraParamsReceptionException(_conString, nameof(GetRecordConfig), ex);
      }

      return config;
    }

    /// <summary>
    /// Writes recording settings. StreamType, PackageTime and PackageSize are sent only when they
    /// have a value, and package values only when the model and firmware support them;
    /// RecordLimitType is always sent.
    /// </summary>
    public HHERR_CODE SetRecordConfig(RecordConfig opt)
    {
      if (opt == null)
      {
        throw new ArgumentNullException();
      }

      CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
      HttpWebRequest req = null;
      CameraResponse response = null;
      var error = HHERR_CODE.HHERR_NOERROR;
      try
      {
        const string cgi = "record_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={"set"}";

        // Support limits depend on both model and firmware; the "as" cast yields null when
        // FirmwareVersion is not a BSeriesFirmwareVersion.
        var supports = Support.RecordOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);

        if (opt.StreamType.HasValue)
        {
          switch (opt.StreamType.Value)
          {
            case StreamType.Main:
              url += $"&StreamType=PreferredStream";
              break;
            case StreamType.Alternative:
              url += $"&StreamType=AlternateStream";
              break;
            default:
              // A stream type without a mapping throws here, and the catch wraps it into
              // CameraParamsSetException.
              throw new NotImplementedException($"{nameof(RecordConfig)}.{nameof(RecordConfig.StreamType)} = {opt.StreamType.Value}");
          }
        }

        if (supports.PackageTimeSupported)
        {
          if (opt.PackageTime.HasValue)
          {
            // Out-of-range values are clamped, not rejected: with a supported range of 1 to 60,
            // for example, a requested 90 sends 60 and logs a warning naming the requested value,
            // the bounds and the value used.
            var tmp = MathEx.Clamp(opt.PackageTime.Value, (uint)supports.PackageTimeMin, (uint)supports.PackageTimeMax);
            if (tmp != opt.PackageTime.Value)
            {
              log.WarnFormat(BSeries.LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), nameof(RecordConfig.PackageTime), opt.PackageTime, supports.PackageTimeMin, supports.PackageTimeMax, tmp);
            }

            url += $"&PackageTime={tmp}";
          }
        }

        if (supports.PackageSizeSupported)
        {
          if (opt.PackageSize.HasValue)
          {
            // Same clamp-and-warn handling as PackageTime, using the package size bounds.
            var tmp = MathEx.Clamp(opt.PackageSize.Value, (uint)supports.PackageSizeMin, (uint)supports.PackageSizeMax);
            if (tmp != opt.PackageSize.Value)
            {
              log.WarnFormat(BSeries.LogMessages.Log_ArgumentOutOfRange, GetIdentificator(), nameof(RecordConfig.PackageSize), opt.PackageSize, supports.PackageSizeMin, supports.PackageSizeMax, tmp);
            }

            url += $"&PackageSize={tmp}";
          }
        }

        // Size is sent as "size"; every other limit type is sent under a firmware-dependent name.
        switch (opt.RecordLimitType)
        {
          case RecordLimitType.Size:
            url += $"&RecordLimitType={"size"}";
            break;
          default:
            // Platform 18 at or above either listed version, platform 17 at or above its version,
            // or platform 25 or 27 at any version sends "duration"; all other firmware, including
            // a FirmwareVersion that is not BSeriesFirmwareVersion, sends "length".
            if (FirmwareVersion is BSeriesFirmwareVersion bfw && (
                  (bfw.Platform == 18 && FirmwareVersion >= BCamModels.FirmwareVersionCD1_0_0_0_3_18) ||
                  (bfw.Platform == 18 && FirmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18) ||
                  (bfw.Platform == 17 && FirmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17) ||
                  bfw.Platform.In(25u, 27u)
              ))
            {
              url += $"&RecordLimitType={"duration"}";
            }
            else
            {
              url += $"&RecordLimitType={"length"}";
            }

            break;
        }

        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }
      }
      catch (ThreadAbortException)
      {
        error = HHERR_CODE.HHNET_COM_ERROR;
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          req.Abort(response);
        }

        throw new CameraParamsSetException(_conString, nameof(SetRecordConfig), ex);
      }

      return error;
    }

    /// <summary>
    /// Starts or stops on-demand recording. Any state other than Start is sent as "stop", and
    /// Timeout is appended only when it has a value. The request is aborted in finally, after
    /// success too.
    /// </summary>
    public HHERR_CODE SetOnlineRecordConfig(RecordOnlineConfig config)
    {
      if (config == null)
      {
        throw new ArgumentNullException(nameof(config));
      }

      CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
      HttpWebRequest req = null;
      CameraResponse response = null;
      var error = HHERR_CODE.HHERR_NOERROR;
      try
      {
        var stateStr = config.State == RecordOnlineState.Start ? "start" : "stop";
        const string cgi = "online_record_cgi";
        var url = $"http://{_conString.HttpHost}/cgi-bin/{cgi}?action={stateStr}";
        if (config.Timeout != null)
        {
          url += $"&Timeout={config.Timeout.Value}";
        }

        req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        response = new CameraResponse(req, null);
        if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }
      }
      catch (ThreadAbortException)
      {
        error = HHERR_CODE.HHNET_COM_ERROR;
      }
      catch (Exception ex)
      {
        throw new CameraParamsSetException(_conString, nameof(SetOnlineRecordConfig), ex);
      }
      finally
      {
        if (req != null)
        {
          req.Abort(response);
        }
      }

      return error;
    }

    /// <summary>
    /// Reads a weekly schedule for the given trigger type. If the type is unmatched or the model
    /// lacks the matching detector or sensor, no request is made and an empty CamSchedule with
    /// NewModel set is returned; a rejected reply returns null instead of throwing.
    /// </summary>
    public CamSchedule GetSchedule(ScheduleTypesZenroRel type)
    {
      CamSchedule scheduleParams = null;
      HttpWebRequest req = null;

      try
      {
        // The level check sits inside the try, so any exception from it is wrapped in
        // CameraParamsReceptionException.
        CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

        scheduleParams = new CamSchedule()
        {
          NewModel = true
        };

        var cgi = "";
        switch (type)
        {
          case ScheduleTypesZenroRel.RecordPermanentSend:
            cgi = "record_cgi";
            break;
          case ScheduleTypesZenroRel.RecordMotionSend:
            // Support is looked up per model and camera type; an unsupported motion detector
            // leaves cgi empty.
            if (Support.SupportFunctions.Distribute(CamModel, GetType(), null).MotionDetectorProtocol != Support.MotionDetectorProtocol.Unsupported)
            {
              cgi = "motion_cgi";
            }

            break;
          case ScheduleTypesZenroRel.RecordInputSend:
            if (Support.SupportFunctions.Distribute(CamModel, GetType(), null).SensorSupported)
            {
              cgi = "sensor_cgi";
            }

            break;
          // Input and PIR schedules are both read from sensor_cgi.
          case ScheduleTypesZenroRel.RecordPirSend:
            if (Support.SupportFunctions.Distribute(CamModel, GetType(), null).PirDetectorProtocol != Support.PirDetectorProtocol.Unsupported)
            {
              cgi = "sensor_cgi";
            }

            break;
        }

        if (!string.IsNullOrEmpty(cgi))
        {
          // Built from ip, plus an explicit port only when HttpPort is positive, rather than from
          // HttpHost.
          var url =
              $"http://{_conString.ip}{(_conString.HttpPort > 0 ? ":" + _conString.HttpPort : "")}/cgi-bin/{cgi}?action={"get"}";
          req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
          var response = new CameraResponse(req, null);
          if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
          {
            return null;
          }

          // Keys schedmon to schedsun map to day indexes 0 to 6, Monday first; a missing key adds
          // nothing to that day's list.
          var paramName = "schedmon";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 0);
          }

          paramName = "schedtue";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 1);
          }

          paramName = "schedwed";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 2);
          }

          paramName = "schedthu";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 3);
          }

          paramName = "schedfri";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 4);
          }

          paramName = "schedsat";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 5);
          }

          paramName = "schedsun";
          if (response.BodyLines.ContainsKey(paramName))
          {
            CreateScheduleElement(scheduleParams, (string)response.BodyLines[paramName], 6);
          }
        }
      }
      catch (ThreadAbortException)
      {
        // A thread abort yields null rather than a partly filled schedule.
        return null;
      }
      catch (Exception ex)
      {
        if (req != null)
        {
          // Only the request is aborted here; no response is passed.
          req.Abort();
        }

        throw new CameraParamsReceptionException(_conString, nameof(GetSchedule), ex);
      }

      return scheduleParams;
    }

    /// <summary>
    /// Parses one day's comma-separated slots and appends the active ones to that day's list.
    /// "none" slots are skipped, so list positions do not match slot positions. For "10:00-23:00"
    /// it adds an element from 10:00 to 23:00 on today's date, because ParseExact with a time-only
    /// format uses the current date.
    /// </summary>
    private void CreateScheduleElement(CamSchedule schedule, string scheduleLine, int dayNumber)
    {
      //schedmon= 10:00-23:00,none,none,none,none,none,none,none,none,none,none,none
      var scheduleElementsAll = scheduleLine.Split(',');
      // Holds the text being parsed, so a FormatException reports the exact piece that failed.
      var currTimeStr = "";
      try
      {
        foreach (var scheduleElement in scheduleElementsAll)
        {
          if (scheduleElement != "none")
          {
            var splittedElement = scheduleElement.Split('-');
            currTimeStr = splittedElement[0];
            var current = DateTime.ParseExact(currTimeStr, "HH:mm", CultureInfo.InvariantCulture);
            var is24 = false;
            // HH:mm cannot parse 24:00, so the end of day is parsed as 00:00 and moved forward one
            // day below; e.g. "22:00-24:00" gives 22:00 today to 00:00 tomorrow.
            if (splittedElement[1] == "24:00")
            {
              splittedElement[1] = "00:00";
              is24 = true;
            }

            currTimeStr = splittedElement[1];
            var finish = DateTime.ParseExact(currTimeStr, "HH:mm", CultureInfo.InvariantCulture);
            if (is24)
            {
              finish = finish.AddDays(1);
            }

            List<ScheduleElement> currentDay = null;
            var leftGrigth = 0x00;
            switch (dayNumber)
            {
              case 0:
                currentDay = schedule.Monday;
                leftGrigth = schedule.leftMonday;
                break;
              case 1:
                currentDay = schedule.Tuesday;
                leftGrigth = schedule.leftTuesday;
                break;
              case 2:
                currentDay = schedule.Wednesday;
                leftGrigth = schedule.leftWednesday;
                break;
              case 3:
                currentDay = schedule.Thursday;
                leftGrigth = schedule.leftThursday;
                break;
              case 4:
                currentDay = schedule.Friday;
                leftGrigth = schedule.leftFriday;
                break;
              case 5:
                currentDay = schedule.Saturday;
                leftGrigth = schedule.leftSaturday;
                break;
              case 6:
                currentDay = schedule.Sunday;
                leftGrigth = schedule.leftSunday;
                break;
            }

            // The slot is added only when the schedule's left field for that day is non-zero. A
            // dayNumber outside 0 to 6 leaves leftGrigth at 0, so nothing is added.
            if (leftGrigth != 0)
            {
              currentDay.Add(new ScheduleElement(current, finish, true));
            }
          }
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (FormatException ex)
      {
        // Bad time text is reported as a conversion error; a slot without "-" fails on the index
        // instead and ends in CreateScheduleElementException.
        throw new DataConvertException(currTimeStr, "string", nameof(DateTime), ex);
      }
      catch (Exception ex)
      {
        throw new CreateScheduleElementException(_conString, ex);
      }
    }

    /// <summary>
    /// Writes a weekly schedule for the given trigger type. Unlike the other setters, failures are
    /// published through ExceptionManager and returned as HHNET_COM_ERROR rather than thrown; the
    /// level check sits outside the try, so its exception still propagates.
    /// </summary>
    private HHERR_CODE SetSchedule(CamSchedule options, ScheduleTypesZenroRel type)
    {
      CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
      var error = HHERR_CODE.HHERR_NOERROR;
      try
      {
        // FillAllDays is called before the day lists are serialized below.
        options.FillAllDays();

        var cgi = "";
        // No support check here, unlike GetSchedule; input and PIR both go to sensor_cgi.
        switch (type)
        {
          case ScheduleTypesZenroRel.RecordPermanentSend:
            cgi = "record_cgi";
            break;
          case ScheduleTypesZenroRel.RecordMotionSend:
            cgi = "motion_cgi";
            break;
          case ScheduleTypesZenroRel.RecordInputSend:
            cgi = "sensor_cgi";
            break;
          case ScheduleTypesZenroRel.RecordPirSend:
            cgi = "sensor_cgi";
            break;
        }

        var url =
            $"http://{_conString.ip}{(_conString.HttpPort > 0 ? ":" + _conString.HttpPort : "")}/cgi-bin/{cgi}?action={"set"}";
        // Each day becomes one parameter, e.g. SchedMon=10:00-23:00,none.
        url += "&" + GetScheduleRequestByDayOfWeek(options.Monday, "SchedMon");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Tuesday, "SchedTue");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Wednesday, "SchedWed");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Thursday, "SchedThu");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Friday, "SchedFri");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Saturday, "SchedSat");
        url += "&" + GetScheduleRequestByDayOfWeek(options.Sunday, "SchedSun");
        // A PIR schedule also sends DetectSwitch=open with the days.
        if (type == ScheduleTypesZenroRel.RecordPirSend)
        {
          url += "&DetectSwitch=open";
        }

        var req = HttpSource.GetWebRequest(url, _conString, NetworkTimeouts);
        var rsp = new CameraResponse(req, null);
        if (rsp.ResponseCode != HttpStatusCode.OK || rsp.BodyLinesStr.IndexOf("Request failed") >= 0)
        {
          throw new RequestFailedException(url);
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(new CameraParamsSetException(_conString, "ScheduleParams", ex));
        error = HHERR_CODE.HHNET_COM_ERROR;
      }

      return error;
    }

    /// <summary>
    /// Serializes a day's list as Name=slot,slot: inactive elements become "none" and active ones
    /// "HH:mm-HH:mm". A finish on a later date than its start is written as 24:00, the inverse of
    /// the parsing in CreateScheduleElement. The list needs at least one element, because the
    /// trailing comma is removed with Remove(length - 1).
    /// </summary>
    private string GetScheduleRequestByDayOfWeek(List<ScheduleElement> dayOfWeek, string dayOfWeekStr)
    {
      var res = string.Empty;
      var resChars = "";
      foreach (var scheduleDay in dayOfWeek)
      {
        if (!scheduleDay.Active)
        {
          resChars += "none,";
        }
        else
        {
          resChars += scheduleDay.Start.ToString("HH:mm", CultureInfo.InvariantCulture) + "-" + (scheduleDay.Finish.Date > scheduleDay.Start.Date ? "24:00" : scheduleDay.Finish.ToString("HH:mm", CultureInfo.InvariantCulture)) + ",";
        }
      }

      // Drops the trailing comma left by the loop; e.g. "10:00-23:00,none," becomes
      // "10:00-23:00,none".
      res = resChars.Remove(resChars.Length - 1);
      return dayOfWeekStr + '=' + res;
    }

    protected override IIOControllerManager CreateIOControllerManagerImpl()
    {
      // Returns null when the capabilities report no IO controller support, so callers get no
      // manager instead of a CGI-based one.
      if (!Capabilities.IOControllerManagerSupported)
      {
        return null;
      }

      return new IOControllerManagerCgi(this);
    }

    protected override void InitializeParams()
    {
      base.InitializeParams();
      // Runs after base initialization, so these values override anything the base sets; MinValue
      // is earlier than any real refresh time.
      lastTimeRefreshAvailableProfiles = DateTime.MinValue;
      IsWaitCompleteRebootDevice = true;
    }
  }
}
