/*
 * Reads and writes a camera's SMTP notification settings, user accounts and firmware properties
 * through HTTP parameter and file CGI requests, and keeps the local audio, two-way talk and
 * video-option state of the same Camera object. Each network method builds its URL from conString,
 * adding ":port" only when the port is positive and not 80. It sends the URL through
 * HttpSource.GetWebRequest and reads the parsed pairs from CameraResponse.BodyLines under
 * lower-case keys. SetNotifyConfig, SetUserConfig and GetSysConfig resolve securityLevel lazily
 * through GetUserSecurityLevel before touching the device. Readers turn failures into
 * CameraParamsReceptionException, while setters publish them and return HHNET_COM_ERROR. In
 * finally, the most recently created request object is aborted.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using Peldatro.Core;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using VideoSource;
using System.Runtime.Serialization;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;


namespace Peldatro.NSeries
{
  public partial class Camera : BaseCamera, ISerializable
  {
    /// <summary>
    /// Issues three GET requests in order: the IPNotify.SMTPNotify parameter group, then the
    /// subject file, then the message file. The enabled flag and the recipient address are
    /// required. Each one that is missing is appended to a comma-separated error text, so both
    /// missing gives "Enabled,ToAddr". That text is thrown only after finally has aborted the
    /// request. The DHCP, static and PPPoE flags stay null when their keys are absent, which lets
    /// SetNotifyConfig leave them out of its update.
    /// </summary>
    private NotifyConfig GetNotifyConfig()
    {
      NotifyConfig opt = new NotifyConfig();
      HttpWebRequest req = null;
      string error = "";
      try
      {
        req = HttpSource.GetWebRequest(string.Concat("http://", conString.ip, (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : ""), "/cgi-bin/admin/param?action=list&group=IPNotify.SMTPNotify"), conString, NetworkTimeouts);
        // Only BodyLines of the constructed response is used afterwards. Any exception raised
        // while requesting or parsing is wrapped by the catch below as a "NotifyParams" reception
        // error.
        CameraResponse resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);
        if (resp.BodyLines.ContainsKey("root.ipnotify.smtpnotify.enabled"))
        {
          // Only the exact text "on" enables the flag. Any other value, including "ON" or "off",
          // sets it to false.
          if ((string)resp.BodyLines["root.ipnotify.smtpnotify.enabled"] == "on")
            opt.On = true;
          else
            opt.On = false;
        }
        else
        {
          // The first required field writes error directly. Later required fields join it with a
          // comma.
          error = "Enabled";
        }

        if (resp.BodyLines.ContainsKey("root.ipnotify.smtpnotify.dhcp"))
        {
          if ((string)resp.BodyLines["root.ipnotify.smtpnotify.dhcp"] == "on")
            opt.DHCP = true;
          else
            opt.DHCP = false;
        }
        else
        {
          // Null means the device did not report this flag, which is distinct from a reported
          // "off".
          opt.DHCP=null;
        }

        if (resp.BodyLines.ContainsKey("root.ipnotify.smtpnotify.static"))
        {
          if ((string)resp.BodyLines["root.ipnotify.smtpnotify.static"] == "on")
            opt.Manual = true;
          else
            opt.Manual = false;
        }
        else
        {
          opt.Manual = null;
        }

        if (resp.BodyLines.ContainsKey("root.ipnotify.smtpnotify.pppoe"))
        {
          // PPPoE is compared with "yes" rather than "on", matching the "yes"/"no" that
          // SetNotifyConfig writes back.
          if ((string)resp.BodyLines["root.ipnotify.smtpnotify.pppoe"] == "yes")
            opt.PPPOE = true;
          else
            opt.PPPOE = false;
        }
        else
        {
          opt.PPPOE = null;
        }

        if (resp.BodyLines.ContainsKey("root.ipnotify.smtpnotify.rcptaddr"))
        {
          opt.ToAddr= (string)resp.BodyLines["root.ipnotify.smtpnotify.rcptaddr"];
        }
        else
        {
          // The comma is added only when an earlier field is already listed, so the text never
          // starts with a separator.
          error += (error.Length == 0 ? "" : ",") + "ToAddr";
        }

        //получаем тему
        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + 
          "/cgi-bin/admin/fileread?READ.filePath=/mnt/mtd/ipntfysubject.txt", conString, NetworkTimeouts);
        // The file contents come back as BodyLines keys rather than as key/value pairs.
        resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

        // An empty file leaves Subject at its default. Otherwise the loop keeps only the last key
        // the enumeration yields, so a body with several lines ends up as a single line.
        if (resp.BodyLines.Keys.Count != 0)
        {
          foreach (string key in resp.BodyLines.Keys)
          {
              opt.Subject = key;
          }
        }

        //получаем сообщение
        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + 
          "/cgi-bin/admin/fileread?READ.filePath=/mnt/mtd/ipntfymessage.txt", conString, NetworkTimeouts);
        resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

        // The message file is handled exactly like the subject: only the last enumerated key
        // survives in Message.
        if (resp.BodyLines.Keys.Count != 0)
        {
          foreach (string key in resp.BodyLines.Keys)
          {
              opt.Message = key;
          }
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception ex)
      {
        // The group name "NotifyParams" identifies which read failed. The missing-field check
        // below is skipped on this path.
        throw new CameraParamsReceptionException(_conString, "NotifyParams", ex, "");
      }
      finally
      {
        // Only the last request object is still referenced here. Earlier requests in this method
        // were replaced when req was reassigned.
        if (req != null)
          req.Abort();
      }

      // This check runs after the request is aborted, so missing fields are reported even though
      // the reads themselves succeeded.
      if (error.Length > 0)
        throw new CameraParamsReceptionException(_conString, error);

      return opt;
    }

    /// <summary>
    /// Writes the settings with one parameter update followed by two filewrite requests, for the
    /// subject and then the message. The nullable flags are sent only when they have a value. Text
    /// fields are URI-escaped, with null sent as an empty string. A failure in an earlier request
    /// skips the later ones, is published rather than thrown, and turns into HHNET_COM_ERROR.
    /// </summary>
    public HHERR_CODE SetNotifyConfig(NotifyConfig options)
    {
      // The level is fetched once and cached in securityLevel, so later setters skip the extra
      // request.
      if (securityLevel == UserSecurityLevelType.Unknown)
      {
        securityLevel = GetUserSecurityLevel();
      }

      // The check relies on the enum ordering: any level ordered below Administrator is refused
      // before a request is made.
      if (securityLevel < UserSecurityLevelType.Administrator)
      {
        throw new PermissionRestrictionException(_conString, securityLevel);
      }


      // The method stays at HHERR_NOERROR unless the generic catch runs.
      HHERR_CODE res = HHERR_CODE.HHERR_NOERROR;
      HttpWebRequest req = null;
      try
      {
        // Example: with On=true, DHCP=null, Manual=null, PPPOE=false and ToAddr=null, the query is
        // "action=update&IPNotify.SMTPNotify.Enabled=on&IPNotify.SMTPNotify.Pppoe=no&IPNotify.SMTPNotify.RcptAddr=".
        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + 
          "/cgi-bin/admin/param?action=update&IPNotify.SMTPNotify.Enabled=" + (options.On ? "on" : "off") +
          (options.DHCP != null ? "&IPNotify.SMTPNotify.Dhcp=" + (options.DHCP.Value? "on" : "off") : "")+
          (options.Manual != null ? "&IPNotify.SMTPNotify.Static=" + (options.Manual.Value? "on" : "off") : "")+
          (options.PPPOE != null ? "&IPNotify.SMTPNotify.Pppoe=" + (options.PPPOE.Value ? "yes" : "no") : "")+
          "&IPNotify.SMTPNotify.RcptAddr=" + Uri.EscapeDataString(options.ToAddr ?? ""), conString, NetworkTimeouts);
        CameraResponse resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

        // The subject and message are written as whole files. Escaping keeps spaces, ampersands
        // and line breaks in the text from splitting the query.
        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + 
          "/cgi-bin/admin/filewrite?SAVE.filePath=/mnt/mtd/ipntfysubject.txt&SAVE.fileData=" + Uri.EscapeDataString(options.Subject ?? ""), conString, NetworkTimeouts);
        resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + 
          "/cgi-bin/admin/filewrite?SAVE.filePath=/mnt/mtd/ipntfymessage.txt&SAVE.fileData=" + Uri.EscapeDataString(options.Message ?? ""), conString, NetworkTimeouts);
        resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

      }
      catch (ThreadAbortException) { }
      catch (Exception ex)
      {
        // The exception is published to the exception manager instead of being rethrown, so
        // callers only see the returned code.
        ExceptionManager.Publish(new CameraParamsSetException(conString, "NotifyParams", ex));
        res = HHERR_CODE.HHNET_COM_ERROR;
      }
      finally
      {
        if (req != null)
          req.Abort();
      }

      return res;
    }

    /// <summary>
    /// Returns a clone bound to another stream profile. On the copy, ConnectionChannel is
    /// incremented by one and ProfileKey is set to the profile number as text. The copy's current
    /// profile is then looked up by that key in this camera's Profiles. The motion and sensor
    /// listeners are wrapped once in a JointUseAlarmListener stored on this camera, and that same
    /// instance is given to every copy made afterwards. When neither listener exists, the copy
    /// receives null.
    /// </summary>
    public override IAMCamera GetCopyForProfile(int profile)
    {
      Camera cam = (Camera)Clone();
      cam.conString.ConnectionChannel += 1;
      cam.conString.ProfileKey = profile.ToString();
      cam.Profiles.Current = (NProfileInfo) Profiles.GetProfileByKey(cam.conString.ProfileKey);

      if (jointUseAlarmListener == null)
      {
        if (motionAlarmListener != null || sensorAlarmListener != null)
        {
          jointUseAlarmListener = new JointUseAlarmListener<MotionAlarmListener, SensorAlarmListener>(motionAlarmListener, sensorAlarmListener);
        }
      }
      cam.jointUseAlarmListener = jointUseAlarmListener;
      return cam;
    }

    /// <summary>
    /// Starts outgoing talk only when the camera is connected and no talk handler exists. Otherwise
    /// it returns -1 and changes nothing. If any step fails, StopOutAudio disposes the half-built
    /// handler and clears the field, and a TalkStopException from that cleanup is ignored. The
    /// original TalkInitException is rethrown, and any other error is wrapped in a new
    /// TalkInitException.
    /// </summary>
    public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
    {
      if (status == ConStatus.Connected && talkHandler == null)
      {
        try
        {
          // The handler is stored before SetFrameProviderFactory and Start run, so StopOutAudio
          // can find and dispose it if either of them throws.
          talkHandler = GetTalkHandler();
          talkHandler.SetFrameProviderFactory(frameProviderFactory);
          talkHandler.Start(StreamInfo);
          // The enabled flag is set only after Start succeeds.
          isTalkEnabled = true;
          return 0;
        }
        catch (TalkInitException ex)
        {
          try { StopOutAudio(); } catch (TalkStopException) { }
          throw ex;
        }
        catch (Exception ex)
        {
          try { StopOutAudio(); } catch (TalkStopException) { }
          throw new TalkInitException(_conString, ex, false);
        }
      }
      else
      {
        return -1;
      }
    }

    /// <summary>
    /// Disposes the talk handler if there is one. The field is cleared in finally even when Dispose
    /// throws, so a later StartOutAudio can build a new handler. When no handler exists the method
    /// simply returns 0.
    /// </summary>
    public override int StopOutAudio()
    {
      if (talkHandler != null)
      {
        try
        {
          // The flag is cleared before Dispose, so it reads false even if disposal fails.
          isTalkEnabled = false;
          talkHandler.Dispose();
          return 0;
        }
        catch (Exception ex)
        {
          throw new TalkStopException(conString, ex);
        }
        finally
        {
          talkHandler = null;
        }
      }

      return 0;
    }

    public override ITalkHandler GetTalkHandler()
    {
        return new TalkHandler(this);
    }

    /// <summary>
    /// Sets the local audio flag and then makes sure the device has audio turned on. For N37210,
    /// N13200 and N13201 it also makes sure the audio input gain is at least 6. The configuration
    /// is written back through SetVideoConfig only when one of these values changed. Example: a
    /// gain of 4 on an N13200 is raised to 6 and saved, while a gain of 8 with audio already on
    /// causes no write.
    /// </summary>
    public override int StartAudio()
    {
      isAudioEnabled = true;
      var videoOptions = GetVideoConfig() as NSeriesVideoOptions;
      var isVideoOptionsChanged = false;
      if (!videoOptions.AudioOn)
      {
        // The chained assignment sets AudioOn and marks the options as changed in one step.
        videoOptions.AudioOn = isVideoOptionsChanged = true;
      }

      if (CamModel == N37210 || CamModel == N13200 || CamModel == N13201)
      {
        if (videoOptions.AudioInputGain < 6)
        {
          videoOptions.AudioInputGain = 6;
          isVideoOptionsChanged = true;
        }
      }
      if (isVideoOptionsChanged)
      {
        SetVideoConfig(videoOptions);
      }

      return 0;
    }

    /// <summary>
    /// Only the local flag is cleared; the device's audio setting is left as StartAudio made it.
    /// </summary>
    public override int StopAudio()
    {
      isAudioEnabled = false;

      return 0;
    }

    protected override IAudioSettingsManager CreateAudioSettingsManagerImpl()
    {
      // Returns null when the capabilities report no audio settings support, so callers get no
      // manager for such devices.
      if (!this.Capabilities.Audio.AudioSettingsSupported) return null;
      return new Peldatro.NSeries.Components. AudioSettingsManagerNSeries(this);
    }

    /// <summary>
    /// Reads the General.UserID group in one request. The admin entry is Base64 of "name:password"
    /// and is always reported as level 3; if it is missing, "Admin" is thrown after the request is
    /// aborted. Up to nine further slots are then checked, each in one of two layouts. Entries
    /// found under the prefix layout are marked CanBeDeleted. A level code not listed in a switch
    /// leaves Level at its default.
    /// </summary>
    public override List<UserOptions> GetUserConfig()
    {
      List<UserOptions> res = new List<UserOptions>();

      UserOptions opt = null;
      string[] values = null;

      HttpWebRequest req = null;

      string error = "";
      try
      {
        req = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=list&group=General.UserID", conString, NetworkTimeouts);
        CameraResponse resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);

        // The admin account is added first, so it is the first element of the result, which is
        // where SetUserConfig expects it.
        if (resp.BodyLines.ContainsKey("root.general.userid.admin"))
        {
          opt = new UserOptions();
          // The value is Base64 text decoded with Encoding.Default, so non-ASCII names depend on
          // the platform's default encoding. The first colon-separated part is the user name and
          // the second is the password.
          values = Encoding.Default.GetString(Convert.FromBase64String((string)resp.BodyLines["root.general.userid.admin"]))
            .Split(new char[] { ':' });

          opt.Username = values[0];
          opt.Password = values[1];
          opt.Level = 3;

          res.Add(opt);
        }
        else
        {
          error += (error.Length == 0 ? "" : ",") + "Admin";
        }

        // Without a reported prefix the second layout uses "u". A reported prefix is lower-cased
        // to match the lower-case keys.
        string userPrefix = "u";
        if (resp.BodyLines.ContainsKey("root.general.userid.prifix"))
        {
          userPrefix = ((string)resp.BodyLines["root.general.userid.prifix"]).ToLower();
        }

        string[] subs = null;
        // Example for i=0: first "root.general.userid.user1" is tried, and only if it is absent
        // "root.general.userid.u0.user". The first layout counts 1 to 9, while the prefix layout
        // counts 0 to 8.
        for (int i = 0; i < 9; i++)
        {
          if (resp.BodyLines.ContainsKey("root.general.userid.user" + (i + 1).ToString()))
          {
            opt = new UserOptions();

            // The value has the form "<Base64 credentials>,<level code>": subs[0] holds the
            // credentials and subs[1] the code.
            subs = ((string)resp.BodyLines["root.general.userid.user" + (i + 1).ToString()]).Split(new char[] { ',' });
            values = Encoding.Default.GetString(Convert.FromBase64String(subs[0])).Split(new char[] { ':' });

            opt.Username = values[0];
            opt.Password = values[1];
            switch (subs[1])
            {
              // These first-layout codes are the ones SetUserConfig writes back for levels 3, 1
              // and 0.
              case "000007ff":opt.Level = 3;break;
              case "0000063f":opt.Level = 1;break;
              case "0000003f":opt.Level = 0;break;
            }

            res.Add(opt);
          }
          else if (resp.BodyLines.ContainsKey("root.general.userid."+ userPrefix + i.ToString() + ".user"))
          {
            opt = new UserOptions();

            subs = ((string)resp.BodyLines["root.general.userid."+ userPrefix + i.ToString() + ".user"]).Split(new char[] { ',' });
            values = Encoding.Default.GetString(Convert.FromBase64String(subs[0])).Split(new char[] { ':' });

            opt.Username = values[0];
            opt.Password = values[1];
            switch (subs[1])
            {
              // The prefix layout uses a separate set of codes for the same three levels.
              case "01000001":opt.Level = 3;break;
              case "00010000":opt.Level = 1;break;
              case "00000100":opt.Level = 0;break;
            }

            // Only prefix-layout entries are flagged this way. SetUserConfig skips flagged entries
            // when it writes.
            opt.CanBeDeleted = true;

            res.Add(opt);
          }
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception ex)
      {
        // Any parse or request failure, including a malformed Base64 value, ends the whole read
        // with this exception.
        throw new CameraParamsReceptionException(_conString, "UserParams", ex, "");
      }
      finally
      {
        if (req != null)
          req.Abort();
      }

      if (error.Length > 0)
        throw new CameraParamsReceptionException(_conString, error);

      return res;
    }

    /// <summary>
    /// Установка параметров безопасности
    /// </summary>
    /// <param name="opt">Настройки пользователей</param>
    public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
    {
      if (securityLevel == UserSecurityLevelType.Unknown)
      {
        securityLevel = GetUserSecurityLevel();
      }

      if (securityLevel < UserSecurityLevelType.Administrator)
      {
        throw new PermissionRestrictionException(_conString, securityLevel);
      }

      HHERR_CODE res = HHERR_CODE.HHERR_NOERROR;
      HttpWebRequest req = null;
      try
      {
        string url = "http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update";

        url += "&General.UserID.Admin=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.Default.GetBytes(opt[0].Username + ":" + opt[0].Password)));

        // Example: a list of admin, A and B writes User1 from opt[1] and User2 from opt[2]. If A
        // is flagged CanBeDeleted, B is still written as User2.
        for (int i = 0; i < opt.Count - 1; i++)
        {

          if (!opt[i + 1].CanBeDeleted)
          {
            string levelCode = "";
            switch (opt[i + 1].Level)
            {
              case 0: levelCode = "0000003f"; break;
              case 1: levelCode = "0000063f"; break;
              case 3: levelCode = "000007ff"; break;
            }

            // The Base64 text is escaped because it can contain '+', '/' and '=', which would
            // otherwise change meaning in a query string.
            url += "&General.UserID.User" + (i + 1) + "=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.Default.GetBytes(opt[i + 1].Username + ":" + opt[i + 1].Password))) + "," + levelCode;
          }
        }

        // The URL is sent only after every entry is appended, so the update is one request.
        req = HttpSource.GetWebRequest(url, conString, NetworkTimeouts);
        CameraResponse resp = new CameraResponse(req, null, 0, true, null, default(CancellationToken), true);
      }
      catch (ThreadAbortException) { }
      catch (Exception ex)
      {
        ExceptionManager.Publish(new CameraParamsSetException(conString, "UserParams", ex));
        res = HHERR_CODE.HHNET_COM_ERROR;
      }
      finally
      {
        if (req != null)
          req.Abort();
      }

      return res;
    }

    /// <summary>
    /// Получение параметров системы
    /// </summary>
    public override IAMSysOptions GetSysConfig()
    {
      if (securityLevel == UserSecurityLevelType.Unknown)
      {
        securityLevel = GetUserSecurityLevel();
      }
      // This flag is true only for N37210-group cameras whose user is an Administrator or an
      // Operator.
      var useN37210Emulation = IsN37210Group && (securityLevel == UserSecurityLevelType.Administrator || securityLevel == UserSecurityLevelType.Operator);
      if (securityLevel < UserSecurityLevelType.Administrator && !useN37210Emulation)
      {
        throw new PermissionRestrictionException(_conString, securityLevel);
      }

      HttpWebRequest req = null;

      // Example: a non-group administrator requests "/cgi-bin/admin/param?...". A group operator
      // requests "/cgi-bin/<query user name>/param?...".
      string prefix = "admin";

      if (IsN37210Group & useN37210Emulation) 
      {
        prefix = GetQueryUserName(null);
      }
      if (sysOptions == null)
      {
        sysOptions = new SysOptions();
      }
      // Model and name are filled before the cache check, so even a cached result carries them
      // when they were empty.
      if (String.IsNullOrEmpty(sysOptions.SysModel)) sysOptions.SysModel = this.CamModel;
      if (String.IsNullOrEmpty(sysOptions.SysName)) sysOptions.SysName = this.DeviceName;
      CameraResponse resp = null;
      try
      {
        if (sysOptions != null && sysOptions.SysVer != "")
        {
          return sysOptions;
        }

        req = HttpSource.GetWebRequest("http://" + _conString.ip + (_conString.port > 0 && _conString.port != 80 ? ":" + _conString.port.ToString() : "") + 
          "/cgi-bin/" + prefix + "/param?action=list&group=Properties.Firmware", _conString, NetworkTimeouts);
        // Unlike the other requests in this class, this one passes NSeriesConstant.RequestLifetime
        // instead of 0.
        resp = new CameraResponse(req, null, NSeriesConstant.RequestLifetime, true, null, default(CancellationToken), true);

        // The options object is passed by ref and filled in place, so the cache now holds the
        // parsed firmware data.
        ExtractSystemConfig(resp, ref sysOptions);

        return sysOptions;
      }
      catch (ThreadAbortException tEx) { throw tEx; }
      catch (Exception ex)
      {
        throw new CameraParamsReceptionException(_conString, "SysConfig", ex, "");
      }
      finally
      {
        if (req != null)
          req.Abort(resp);
      }
    }

    public override void SetSysConfig(IAMSysOptions opt)
    {

    }

    /// <summary>
    /// Получение параметров видеопотока и сведений о доступных профилях
    /// </summary>
    public override IAMVideoOptions GetVideoConfig()
    {
      try
      {
        switch (status)
        {
          case ConStatus.Connecting:
          case ConStatus.Reconnect:
            // The starting status is remembered so that any change, not only reaching Connected,
            // ends the wait.
            ConStatus prevStatus = status;
            DateTime startTime = DateTime.Now;
            while (status == prevStatus)
            {
              Thread.Sleep(100);
              if ((DateTime.Now - startTime).TotalSeconds > 30)
                break;
            }
            if (status == prevStatus)
            {
              // This exception is caught by the generic handler below and published, so callers
              // still receive the cached options.
              throw new DeviceConnectTimeoutException(conString);
            }
            break;
          case ConStatus.Connected:
            break;
          case ConStatus.VideoLost:
            break;
          default:
            Connect(conString);
            break;
        }
      }
      catch (ThreadAbortException) { return null; }
      catch (CameraConnectParamsInvalidException) { throw; }
      catch (Exception ex)
      {
        ExceptionManager.Publish(new GetVideoConfigConnectException(conString, ex));
      }

      return (IAMVideoOptions)curVideoOptions.Clone();
    }

    /// <summary>
    /// Pads a collection with defaultValue until its Count reaches newSize and never removes items.
    /// Example: Count 2 and newSize 4 appends two defaults, while Count 5 and newSize 4 changes
    /// nothing.
    /// </summary>
    private void ResizeUp<T>(ICollection<T> array, int newSize, T defaultValue = default(T))
    {
      for (int i = array.Count; i < newSize; i++)
      {
        array.Add(defaultValue);
      }
    }

    /// <summary>
    /// Logs a warning when the user is not an Administrator but carries on. It fills ProfileNames
    /// from profiles, building the profile list from the response first if none exists.
    /// ProfileIndex is set to the current profile key parsed as an integer, so key "2" gives 2, not
    /// a position in the list. Any failure there is swallowed and leaves the index at 0. Field
    /// parsing is then delegated to FillVideoOptions.
    /// </summary>
    private void ExtractVideoConfig(CameraResponse response, NSeriesVideoOptions videoOptions)
    {
      if (securityLevel != UserSecurityLevelType.Administrator)
      {
        log.WarnFormat("Уровень прав пользователя {0} при получении видеопараметров устройства {1}:{2} недостаточен: {3}.", conString.login, conString.ip, conString.port, securityLevel);
      }

      int profile = 0;
      try
      {
        if (profiles == null)
          FillProfileList(response.BodyLines);

        // A key that is not numeric leaves profile at 0 without raising an error.
        int.TryParse(profiles.Current.ProfileKey, out profile);

        // The names are rebuilt from scratch, so their count matches the current profile list.
        // FillVideoOptions pads its per-profile lists to this count.
        videoOptions.ProfileNames.Clear();
        foreach (VideoProfileInfo pr in profiles)
        {
          videoOptions.ProfileNames.Add(pr.Name);
        }
      }
      catch { }

      videoOptions.ProfileIndex = profile;

      FillVideoOptions(response, videoOptions);
    }
  }
}
