/*
 * Reads and writes a camera's FTP upload and RTP streaming settings through its HTTP parameter
 * CGI, creates the camera's network and I/O managers, and works out which schedule format the
 * camera's firmware uses. Each reader sends one "list" request for a parameter group and maps the
 * key/value lines in CameraResponse.BodyLines onto an FTPConfig or RTPConfig. While mapping, it
 * records the names of any keys that are missing, and after the request is released it throws a
 * single CameraParamsReceptionException that names all of them. Each writer first checks the
 * cached security level, then sends one or more "update" requests in a fixed order. Writers
 * publish a failure and return HHNET_COM_ERROR instead of throwing. Schedule detection reads
 * schedule lines for every type and weekday and lets the more common format win.
 */
using System;
using System.Globalization;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Камера
    /// </summary>
    public partial class Camera : Peldatro.Camera.BaseCamera, System.Runtime.Serialization.ISerializable
    {
        #region ************  Конфигурация  ************
        /// <summary>
        /// Получить конфигурацию FTP
        /// </summary>
        /// <returns>Конфигурацию FTP</returns>
        private FTPConfig GetFTPConfig()
        {
            // Stays null if the method returns early: for a CD model, or when the camera reports
            // no "enabled" key. A caller must therefore treat null as "FTP client not available",
            // not as an error.
            FTPConfig options = null;
            // Declared outside the try so the finally block can abort whichever request was
            // created last. The same variable is reused for the second request on megapixel
            // cameras.
            System.Net.HttpWebRequest webRequest = null;
            // Comma-separated list of settings the camera did not report, for example
            // "FtpHost,FtpPassive". Reading goes on after a missing key, so one exception can name
            // every gap.
            string wrongNames = "";
            try
            {
                // CD models skip the network entirely. The finally block still runs, but
                // webRequest is still null, so nothing is aborted.
                if (IsCDModel)
                    return null;
                //
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest(
                    "http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=list&group=FtpClient", conString, NetworkTimeouts);
                // Keys in BodyLines are looked up in lowercase with the "root." prefix, such as
                // "root.ftpclient.enabled", while the update URLs in SetFTPConfig use mixed-case
                // names.
                var response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                //
                if (response.BodyLines.ContainsKey("root.ftpclient.enabled"))
                {
                    // The "enabled" key is the only one whose absence is not reported as an error.
                    // Without it the whole group counts as unsupported, and null is returned
                    // before any other key is read.
                    options = new FTPConfig();
                    // Only the exact value "on" gives true. Any other value, including "On" or
                    // "yes", reads as off. The other on/off flags below follow the same rule.
                    if ((string)response.BodyLines["root.ftpclient.enabled"] == "on")
                        options.FTPOn = true;
                    else
                        options.FTPOn = false;
                }
                else return null;
                //
                if (response.BodyLines.ContainsKey("root.ftpclient.servername"))
                    options.FtpUrl = NoneToEmpty((string)response.BodyLines["root.ftpclient.servername"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpHost";
                // The key spelling "usernam" is the one this code looks up and matches the
                // "FtpClient.UserNam" name used when writing.
                if (response.BodyLines.ContainsKey("root.ftpclient.usernam"))
                    options.FtpUser = NoneToEmpty((string)response.BodyLines["root.ftpclient.usernam"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpLogin";
                // Server name, user name, password, and both remote paths go through NoneToEmpty.
                // Only a value that is exactly "None" becomes empty.
                if (response.BodyLines.ContainsKey("root.ftpclient.password"))
                    options.FtpPsw = NoneToEmpty((string)response.BodyLines["root.ftpclient.password"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPassword";
                // FtpPassive is set only when the key is present. Otherwise it keeps the FTPConfig
                // default, and "FtpPassive" is added to the error list.
                if (response.BodyLines.ContainsKey("root.ftpclient.passive"))
                {
                    if ((string)response.BodyLines["root.ftpclient.passive"] == "on")
                        options.FtpPassive = true;
                    else
                        options.FtpPassive = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPassive";
                // Only "mpeg4" maps to video. Any other image type, such as "jpeg", gives FtpVideo
                // = false, which SetFTPConfig writes back as "jpeg".
                if (response.BodyLines.ContainsKey("root.ftpclient.imagetype"))
                {
                    if ((string)response.BodyLines["root.ftpclient.imagetype"] == "mpeg4")
                        options.FtpVideo = true;
                    else
                        options.FtpVideo = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpVideo";
                // FTPSave mirrors the alarm-upload switch, which SetFTPConfig writes as
                // FtpClient.Alarm.Enabled.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.enabled"))
                {
                    if ((string)response.BodyLines["root.ftpclient.alarm.enabled"] == "on")
                        options.FTPSave = true;
                    else
                        options.FTPSave = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmEnabled";
                // The motion, audio, sensor and buffer triggers are separate alarm sources, each
                // stored as its own boolean flag.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.motion"))
                {
                    if ((string)response.BodyLines["root.ftpclient.alarm.motion"] == "on")
                        options.MotionTrigger = true;
                    else
                        options.MotionTrigger = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmMotion";
                // The audio trigger key is expected only on megapixel cameras. On other subtypes
                // its absence is not an error and AudioTrigger keeps its default.
                if (CameraSubtype == CameraSubtype.Megapixel)
                {
                    if (response.BodyLines.ContainsKey("root.ftpclient.alarm.audio"))
                    {
                        if ((string)response.BodyLines["root.ftpclient.alarm.audio"] == "on")
                            options.AudioTrigger = true;
                        else
                            options.AudioTrigger = false;
                    }
                    else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmAudio";
                }
                // Sensor input trigger, written back as FtpClient.Alarm.SensorIn.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.sensorin"))
                {
                    if ((string)response.BodyLines["root.ftpclient.alarm.sensorin"] == "on")
                        options.SensorTrigger = true;
                    else
                        options.SensorTrigger = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmSensor";
                // "bufferenabled" maps to LossTrigger, and SetFTPConfig writes it back under
                // FtpClient.Alarm.BufferEnabled.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.bufferenabled"))
                {
                    if ((string)response.BodyLines["root.ftpclient.alarm.bufferenabled"] == "on") options.LossTrigger = true;
                    else options.LossTrigger = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmNet";
                // Remote directory for alarm uploads. Only the exact value "None" becomes empty.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.remotepath"))
                    options.FtpPath = NoneToEmpty((string)response.BodyLines["root.ftpclient.alarm.remotepath"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmRemotePath";
                // Unlike NoneToEmpty, Replace removes "None" anywhere inside the value. For
                // example, "NoneSnap" becomes "Snap". The suffix and periodic names below are read
                // the same way.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.imagename"))
                    options.FileName = ((string)response.BodyLines["root.ftpclient.alarm.imagename"]).Replace("None", "");
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmFilename";
                // Alarm file suffix, read with the same substring-removing Replace as the alarm
                // image name.
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.suffix"))
                    options.FileSuffix = ((string)response.BodyLines["root.ftpclient.alarm.suffix"]).Replace("None", "");
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmSuffix";
                // Периоды
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.enabled"))
                {
                    // Switch for periodic (timed) uploads, separate from the alarm upload switch.
                    if ((string)response.BodyLines["root.ftpclient.periodical.enabled"] == "on") options.PeriodicEnabled = true;
                    else options.PeriodicEnabled = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPeriodicEnabled";

                // "schedule" means alarm uploads follow a schedule. Any other value gives false,
                // which SetFTPConfig writes back as "always".
                if (response.BodyLines.ContainsKey("root.ftpclient.alarm.period"))
                {
                    if ((string)response.BodyLines["root.ftpclient.alarm.period"] == "schedule") options.ActionPeriod = true;
                    else options.ActionPeriod = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpAlarmActionPeriod";

                // Same mapping for periodic uploads: "schedule" gives true, and anything else
                // gives false.
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.period"))
                {
                    if ((string)response.BodyLines["root.ftpclient.periodical.period"] == "schedule") options.ScheduledPeriod = true;
                    else options.ScheduledPeriod = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpScheduledPeriod";

                // Periodic file suffix, with every "None" substring removed.
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.suffix"))
                    options.PeriodSuffix = ((string)response.BodyLines["root.ftpclient.periodical.suffix"]).Replace("None", "");
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPeriodSuffix";

                // Periodic image name, with every "None" substring removed.
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.imagename"))
                    options.PeriodImageName = ((string)response.BodyLines["root.ftpclient.periodical.imagename"]).Replace("None", "");
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPeriodicImageName";

                // Periodic remote path. Only an exact "None" becomes empty.
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.remotepath"))
                    options.PeriodPath = NoneToEmpty((string)response.BodyLines["root.ftpclient.periodical.remotepath"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpPeriodicPath";

                // The interval is sent as six digits in HHMMSS form, with no separators.
                if (response.BodyLines.ContainsKey("root.ftpclient.periodical.interval"))
                {
                    string strTime = (string)response.BodyLines["root.ftpclient.periodical.interval"];
                    // Parses fixed positions, so "010530" gives 1 h 5 min 30 s. A value shorter
                    // than six characters, or one with non-digits, throws here. The outer catch
                    // then wraps that as an FTPParams reception error.
                    options.SendInterval = new TimeSpan(Int32.Parse(strTime.Substring(0, 2)), Int32.Parse(strTime.Substring(2, 2)), Int32.Parse(strTime.Substring(4, 2)));
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpSendInterval";
                //
                if (CameraSubtype == CameraSubtype.Megapixel)
                {
                    // A second request, to the ImageSource group, because the stream used for
                    // recording is stored outside FtpClient. The first request object is replaced
                    // without being aborted. Only this one is aborted in finally.
                    webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest(
                        "http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                        "/cgi-bin/admin/param?action=list&group=ImageSource", conString, NetworkTimeouts);
                    // Reassigning response discards the FtpClient lines, so every FtpClient key
                    // must be read before this point.
                    response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                    // The record index is parsed with Convert.ToInt32. A non-numeric value throws
                    // and is wrapped by the catch below.
                    if (response.BodyLines.ContainsKey("root.imagesource.recordindex"))
                        options.FtpStream = Convert.ToInt32((string)response.BodyLines["root.imagesource.recordindex"]);
                    else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "FtpStreamIndex";
                }
            }
            catch (System.Threading.ThreadAbortException){}
            catch (System.Exception ex)
            {
                // Any failure during the request or parsing, including a format error from an
                // interval or number, becomes one FTPParams reception exception with the cause as
                // the inner exception. A thread abort is not wrapped.
                throw new Peldatro.Camera.CameraParamsReceptionException(_conString, "FTPParams", ex);
            }
            finally { if (webRequest != null) webRequest.Abort(); webRequest = null; }
            // Runs only after the finally block has released the request. Missing keys are
            // reported together, and options is then not returned at all.
            if (wrongNames.Length > 0) throw new Peldatro.Camera.CameraParamsReceptionException(_conString, wrongNames);
            // Reached with a fully read config, or with null when the ThreadAbortException handler
            // swallowed an abort before options was set.
            return options;
        }
        /// <summary>
        /// Значение параметра, где "None" означает пустое значение
        /// </summary>
        private static string NoneToEmpty(string value)
        {
            // Exact match only: "None" becomes "" and any other string, including null, is
            // returned unchanged.
            return value == "None" ? "" : value;
        }
        /// <summary>
        /// Установить конфигурацию FTP
        /// </summary>
        /// <param name="options">Параметры конфигурации</param>
        /// <returns>Код ошибки</returns>
        public VideoSource.HHERR_CODE SetFTPConfig(FTPConfig options)
        {
            #region  ------------------------------  Проверяем на подлинность  ---------------------------------------
            // The level is fetched once and stored in the securityLevel field, so later calls skip
            // the round trip until it is reset to Unknown.
            if(securityLevel == Peldatro.Camera.UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            // The check runs before any request is sent. A level numerically below 2047 throws
            // instead of returning an error code, unlike network failures, which are returned as
            // codes.
            if((long)securityLevel < 2047L)
                throw new Peldatro.Camera.PermissionRestrictionException(_conString, securityLevel);
            #endregion

            // Stays HHERR_NOERROR unless the catch block runs. The camera's reply is not
            // inspected, so a completed request counts as success.
            VideoSource.HHERR_CODE rcode = VideoSource.HHERR_CODE.HHERR_NOERROR;
            // Holds the most recent of the four update requests so the finally block can abort it.
            System.Net.HttpWebRequest webRequest = null;
            // The four updates are sent in order: general settings, alarm upload target, alarm
            // triggers, then periodic upload. If one throws, the earlier ones stay applied on the
            // camera and the later ones are never sent.
            try
            {
                // For CD models this returns an error code without contacting the camera, whereas
                // GetFTPConfig returns null for the same case.
                if (IsCDModel) return VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                //
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=update&FtpClient.Enabled=" + (options.FTPOn ? "on" : "off") +
                    "&FtpClient.ServerName=" + Uri.EscapeDataString(options.FtpUrl ?? "") +
                    "&FtpClient.UserNam=" + Uri.EscapeDataString(options.FtpUser ?? "") +
                    "&FtpClient.Password=" + Uri.EscapeDataString(options.FtpPsw ?? "") +
                    "&FtpClient.ImageType=" + (options.FtpVideo ? "mpeg4" : "jpeg") +
                    "&FtpClient.Passive=" + (options.FtpPassive ? "on" : "off"), conString, NetworkTimeouts);
                // Creating the CameraResponse is the step that carries out the request. The
                // response itself is not checked.
                var response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                //
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=update&FtpClient.Alarm.Enabled=" + (options.FTPSave ? "on" : "off") +
                    "&FtpClient.Alarm.RemotePath=" + Uri.EscapeDataString(options.FtpPath ?? "") +
                    "&FtpClient.Alarm.ImageName=" + options.FileName +
                    "&FtpClient.Alarm.Suffix=" + options.FileSuffix +
                    "&ImageSource.RecordIndex=" + options.FtpStream.ToString(), conString, NetworkTimeouts);
                // This batch also sets ImageSource.RecordIndex from FtpStream, on every camera
                // subtype. GetFTPConfig reads that value only on megapixel cameras.
                response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                //
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=update&FtpClient.Alarm.Motion=" + (options.MotionTrigger ? "on" : "off") +
                    "&FtpClient.Alarm.SensorIn=" + (options.SensorTrigger ? "on" : "off") +
                    "&FtpClient.Alarm.BufferEnabled=" + (options.LossTrigger ? "on" : "off") +
                    "&FtpClient.Alarm.Period=" + (options.ActionPeriod ? "schedule" : "always") +
                    (CameraSubtype == CameraSubtype.Megapixel ? "&FtpClient.Alarm.Audio=" + (options.AudioTrigger ? "on" : "off") : ""), conString, NetworkTimeouts);
                // The audio trigger parameter is added only for megapixel cameras, which matches
                // the condition used when reading.
                response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                //
                string strTime = ((int)options.SendInterval.TotalHours).ToString("00") + options.SendInterval.Minutes.ToString("00") + options.SendInterval.Seconds.ToString("00");
                // The interval is built in HHMMSS form. For example, 1 h 5 min 30 s gives
                // "010530". Hours come from TotalHours, so 36 h gives "36" rather than wrapping to
                // a day count. If the string contains a dot, only the text after the first dot is
                // kept.
                if (strTime.Contains(".")) strTime = strTime.Split(new Char[] { '.' })[1];
                // Removes any colons so only digits are sent, matching the six-digit form that
                // GetFTPConfig parses.
                strTime = strTime.Replace(":", "");
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=update&FtpClient.Periodical.Enabled=" + (options.PeriodicEnabled ? "on" : "off") +
                    "&FtpClient.Periodical.Period=" + (options.ScheduledPeriod ? "schedule" : "always") +
                    "&FtpClient.Periodical.Suffix=" + options.PeriodSuffix +
                    "&FtpClient.Periodical.RemotePath=" + Uri.EscapeDataString(options.PeriodPath ?? "") +
                    "&FtpClient.Periodical.Interval=" + strTime +
                    "&FtpClient.Periodical.ImageName=" + options.PeriodImageName, conString, NetworkTimeouts);
                // Last update. Its request object is the one aborted in finally.
                response = new Peldatro.WebSourceView.CameraResponse(webRequest);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (System.Exception ex)
            {
                // The error is published and not thrown, so callers see only the HHNET_COM_ERROR
                // code. They cannot tell which of the four batches failed.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(conString, "FTPParams", ex));
                // The code is set only here, so a swallowed thread abort still returns
                // HHERR_NOERROR.
                rcode = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
            }
            finally { if (webRequest != null) webRequest.Abort(); webRequest = null; }
            // Returned after the finally block has aborted the last request.
            return rcode;
        }

        /// <summary>
        /// Получить конфигурацию RTP
        /// </summary>
        /// <returns>Конфигурацию RTP</returns>
        private RTPConfig GetRTPConfig()
        {
            // Created up front, unlike in GetFTPConfig, so this method never returns null because
            // of a missing group. Unread fields keep their RTPConfig defaults.
            RTPConfig options = new RTPConfig();
            // Only one request is made here, and it is aborted in finally.
            System.Net.HttpWebRequest webRequest = null;
            // Missing-key names are collected as in GetFTPConfig. The r0 and r1 stream names are
            // not prefixed, so a camera missing both can list "MulticastOn" twice.
            string wrongNames = "";
            try
            {
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest(
                    "http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=list&group=General.Network.RTP", conString, NetworkTimeouts);
                // There is no CD-model check here. Every camera is asked for the
                // General.Network.RTP group.
                var response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                // Port range keys exist in two layouts. The flat "rtp.startport" is tried first,
                // then the per-stream "rtp.r0.startport". Only when both are absent is the name
                // recorded.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.startport"))
                    options.StartPort = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.startport"]);
                else if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.startport"))
                    options.StartPort = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r0.startport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "StartPort";
                // The end port uses the same two-layout fallback. Convert.ToUInt16 throws for
                // values above 65535 or below 0, and the catch turns that into an RTPParams error.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.endport"))
                    options.EndPort = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.endport"]);
                else if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.endport"))
                    options.EndPort = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r0.endport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "EndPort";

                // Stream r0 fills the _H264 fields. Multicast is on only for the exact value
                // "yes".
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.multicast"))
                {
                    if ((string)response.BodyLines["root.general.network.rtp.r0.multicast"] == "yes")
                        options.MulticastOn_H264 = true;
                    else
                        options.MulticastOn_H264 = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "MulticastOn";
                // The multicast address is stored as the raw string, with no parsing or
                // validation.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.ipaddress"))
                    options.MulticastIP_H264 = (string)response.BodyLines["root.general.network.rtp.r0.ipaddress"];
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "MulticastIP";
                // r0 ports and TTL are all parsed as 16-bit unsigned values.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.videoport"))
                    options.VideoPort_H264 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r0.videoport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "VideoPort";
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.audioport"))
                    options.AudioPort_H264 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r0.audioport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "AudioPort";
                // A TTL that is absent is reported as "TTL", without naming the stream.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r0.ttl"))
                    options.TTL_H264 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r0.ttl"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "TTL";

                // Stream r1 fills the _MPEG4 fields with the same rules as r0, and its missing
                // keys are also reported.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r1.multicast"))
                {
                    if ((string)response.BodyLines["root.general.network.rtp.r1.multicast"] == "yes")
                        options.MulticastOn_MPEG4 = true;
                    else
                        options.MulticastOn_MPEG4 = false;
                }
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "MulticastOn";
                // r1 multicast address, stored as the raw string.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r1.ipaddress"))
                    options.MulticastIP_MPEG4 = (string)response.BodyLines["root.general.network.rtp.r1.ipaddress"];
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "MulticastIP";
                // r1 video port, parsed as an unsigned 16-bit value.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r1.videoport"))
                    options.VideoPort_MPEG4 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r1.videoport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "VideoPort";
                // r1 audio port, parsed as an unsigned 16-bit value.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r1.audioport"))
                    options.AudioPort_MPEG4 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r1.audioport"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "AudioPort";
                // r1 TTL, again reported only as "TTL" if absent.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r1.ttl"))
                    options.TTL_MPEG4 = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r1.ttl"]);
                else wrongNames += (wrongNames.Length == 0 ? "" : ",") + "TTL";

                // Stream r2 fills the _MJPEG fields, but every r2 key is optional. A missing key
                // leaves the default and adds nothing to the error list.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r2.multicast"))
                {
                    if ((string)response.BodyLines["root.general.network.rtp.r2.multicast"] == "yes")
                        options.MulticastOn_MJPEG = true;
                    else
                        options.MulticastOn_MJPEG = false;
                }

                // Optional r2 multicast address.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r2.ipaddress"))
                    options.MulticastIP_MJPEG = (string)response.BodyLines["root.general.network.rtp.r2.ipaddress"];
                // Optional r2 video port.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r2.videoport"))
                    options.VideoPort_MJPEG = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r2.videoport"]);
                // Optional r2 audio port.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r2.audioport"))
                    options.AudioPort_MJPEG = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r2.audioport"]);
                // Optional r2 TTL.
                if (response.BodyLines.ContainsKey("root.general.network.rtp.r2.ttl"))
                    options.TTL_MJPEG = Convert.ToUInt16((string)response.BodyLines["root.general.network.rtp.r2.ttl"]);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (System.Exception ex)
            {
                // A parse or network failure is thrown at once, wrapped as an RTPParams error. In
                // that case any missing-key names gathered so far are not reported.
                throw new Peldatro.Camera.CameraParamsReceptionException(_conString, "RTPParams", ex);
            }
            finally { if (webRequest != null) webRequest.Abort(); webRequest = null; }
            #region ------------------------------  Проверяем на подлинность  ---------------------------------------
            // Missing r0, r1 or port-range keys make the whole read fail, even when other values
            // were read correctly.
            if (wrongNames.Length > 0) throw new Peldatro.Camera.CameraParamsReceptionException(_conString, wrongNames);
            #endregion
            // Returned only when every required key was present.
            return options;
        }
        /// <summary>
        /// Установить конфигурацию RTP
        /// </summary>
        /// <param name="options">Параметры конфигурации</param>
        /// <returns>Код ошибки</returns>
        private VideoSource.HHERR_CODE SetRTPConfig(RTPConfig options)
        {
            #region  ------------------------------  Проверяем на подлинность  ---------------------------------------
            // Same lazy, cached security lookup as in SetFTPConfig.
            if(securityLevel == Peldatro.Camera.UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            // The permission failure is thrown before any request is sent, so no partial RTP
            // update can happen for this reason.
            if((long)securityLevel < 2047L)
                throw new Peldatro.Camera.PermissionRestrictionException(_conString, securityLevel);
            #endregion

            // Returned unchanged when every request completed. The camera's replies are not
            // checked.
            VideoSource.HHERR_CODE rcode = VideoSource.HHERR_CODE.HHERR_NOERROR;
            // Holds the latest request so the finally block can abort it.
            System.Net.HttpWebRequest webRequest = null;
            try
            {
                // The port range is written on every camera subtype. Because it is sent first, the
                // range is already changed if a later per-stream update fails.
                webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                    "/cgi-bin/admin/param?action=update&General.Network.RTP.StartPort=" + options.StartPort +
                    "&General.Network.RTP.EndPort=" + options.EndPort, conString, NetworkTimeouts);
                // Creating the CameraResponse runs the port-range request.
                var response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                // Per-stream settings are written only for megapixel cameras. On other subtypes,
                // the values in the r0, r1 and r2 fields are ignored.
                if (CameraSubtype == CameraSubtype.Megapixel)
                {
                    // r0 settings come from the _H264 fields. Multicast is written as "1" or "0",
                    // and the IP address is appended unescaped.
                    webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                        "/cgi-bin/admin/param?action=update&General.Network.RTP.R0.VideoPort=" + options.VideoPort_H264 +
                        "&General.Network.RTP.R0.AudioPort=" + options.AudioPort_H264 +
                        "&General.Network.RTP.R0.TTL=" + options.TTL_H264 +
                        "&General.Network.RTP.R0.IPAddress=" + options.MulticastIP_H264 +
                        "&General.Network.RTP.R0.Multicast=" + (options.MulticastOn_H264 ? "1" : "0"), conString, NetworkTimeouts);
                    // The r0 update is carried out before r1 is built. If it fails, r1 and r2 are
                    // skipped.
                    response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                    //
                    webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                        "/cgi-bin/admin/param?action=update&General.Network.RTP.R1.VideoPort=" + options.VideoPort_MPEG4 +
                        "&General.Network.RTP.R1.AudioPort=" + options.AudioPort_MPEG4 +
                        "&General.Network.RTP.R1.TTL=" + options.TTL_MPEG4 +
                        "&General.Network.RTP.R1.IPAddress=" + options.MulticastIP_MPEG4 +
                        "&General.Network.RTP.R1.Multicast=" + (options.MulticastOn_MPEG4 ? "1" : "0"), conString, NetworkTimeouts);
                    // r1 settings are written from the _MPEG4 fields.
                    response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                    //
                    webRequest = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + conString.ip + (conString.port <= 0 || conString.port == 80 ? "" : ":" + conString.port) +
                        "/cgi-bin/admin/param?action=update&General.Network.RTP.R2.VideoPort=" + options.VideoPort_MJPEG +
                        "&General.Network.RTP.R2.AudioPort=" + options.AudioPort_MJPEG +
                        "&General.Network.RTP.R2.TTL=" + options.TTL_MJPEG +
                        "&General.Network.RTP.R2.IPAddress=" + options.MulticastIP_MJPEG +
                        "&General.Network.RTP.R2.Multicast=" + (options.MulticastOn_MJPEG ? "1" : "0"), conString, NetworkTimeouts);
                    // r2 settings are written from the _MJPEG fields, even when those values were
                    // never read and are still defaults.
                    response = new Peldatro.WebSourceView.CameraResponse(webRequest);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (System.Exception ex)
            {
                // The error is published rather than thrown, so the caller only gets the code
                // back.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(conString, "RTPParams", ex));
                // Set only on a failure other than a thread abort.
                rcode = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
            }
            finally { if (webRequest != null) webRequest.Abort(); webRequest = null; }
            // Returned after the last request has been aborted in finally.
            return rcode;
        }
        #endregion

        #region ==============================  Операции с камерой  =====================================
        /// <summary>
        /// Создать менеджер сетевых настроек
        /// </summary>
        /// <returns>Менеджер сетевых настроек</returns>
        protected override Peldatro.Camera.INetworkManager CreateNetworkManagerImpl()
        {
            // IsEmptyWebProxyNeed is passed through to the manager, which decides how its requests
            // use a proxy.
            return new NSeriesNetworkManager(this, IsEmptyWebProxyNeed);
        }

        /// <summary>
        /// Создать менеджер входов/выходов
        /// </summary>
        /// <returns>Менеджер входов/выходов или null, если не поддерживается</returns>
        protected override Peldatro.Camera.IIOControllerManager CreateIOControllerManagerImpl()
        {
            // Returns null when the capabilities report no I/O controller support, so callers must
            // check for null before use.
            if (!base.Capabilities.IOControllerManagerSupported)
                return null;
            // Each call creates a new manager bound to this camera.
            return new IOControllerManagerNSeries(this);
        }

        /// <summary>
        /// Определить, использует ли камера новый формат расписаний
        /// </summary>
        /// <param name="response">Ответ камеры с параметрами расписаний</param>
        /// <returns>true, если записей нового формата больше, чем старого</returns>
        public bool IsNewModelTypeSchedule(Peldatro.WebSourceView.CameraResponse response)
        {
            // Each schedule type is combined with each weekday in daysOfWeek to build a key in
            // IsNewModelTypeScheduleItem. Entries are counted once per occurrence in this array.
            string[] scheduleTypes = new string[] { "FTPAlarmSend", "FTPAlarmPeriod", "SMTPAlarmSend", "SMTPAlarmPeriod", "AlarmOutSend", "AlarmOutSend", "HTTPEventAlarmSend", "LEDAlarmSend", "MemoryAlarmSend", "MemoryPeriodicalSend", "RecordAlarmSend", "RecordRecordSend" };
            // The leading dot lets each day be appended straight onto the type to form the key
            // path.
            string[] daysOfWeek = new string[] { ".Mon", ".Tue", ".Wed", ".Thu", ".Fri", ".Sat", ".Sun" };
            // Counts the keys whose items look like the old format.
            int oldCount = 0;
            // Counts the keys whose items look like the new format.
            int newCount = 0;
            // Every type is checked against all seven days. Keys that are absent return null and
            // add nothing to either count.
            foreach (string scheduleType in scheduleTypes)
            {
                // Each combination is judged on its own, so one malformed key cannot change the
                // outcome for the others.
                foreach (string dayOfWeek in daysOfWeek)
                {
                    try
                    {
                        // Each key gets one vote, whatever the number of time items on that line.
                        bool? isNew = IsNewModelTypeScheduleItem(response, scheduleType, dayOfWeek);
                        // A null result means the key is absent, and it does not count for either
                        // side.
                        if (isNew.HasValue)
                        {
                            // Each key that is present adds one to exactly one of the two counts.
                            if (isNew.Value) newCount++;
                            else oldCount++;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failure on one key is published and skipped, and the loop goes on with
                        // the rest.
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                    }
                }
            }
            // A tie counts as old. For example, 3 new and 3 old gives false, and a response with
            // no schedule keys at all also gives false.
            return newCount > oldCount;
        }

        /// <summary>
        /// Определить формат расписания для указанного типа и дня недели
        /// </summary>
        /// <param name="response">Ответ камеры с параметрами расписаний</param>
        /// <param name="type">Тип расписания</param>
        /// <param name="dayOfWeak">День недели</param>
        /// <returns>true - новый формат, false - старый, null - параметр отсутствует</returns>
        public bool? IsNewModelTypeScheduleItem(Peldatro.WebSourceView.CameraResponse response, string type, string dayOfWeak)
        {
            // Errors from reading or casting the value are wrapped below. Errors from parsing
            // single items are absorbed by inner catches.
            try
            {
                // Both parts are lowercased to match BodyLines keys. For example, "FTPAlarmSend"
                // and ".Mon" give "root.schedule.ftpalarmsend.mon".
                string key = "root.schedule." + type.ToLowerInvariant() + dayOfWeak.ToLowerInvariant();
                // When the key is absent, control falls through to return null.
                if (response.BodyLines.ContainsKey(key))
                {
                    // Items are separated by commas. Each item is judged on its own by the rules
                    // below.
                    string[] items = ((string)response.BodyLines[key]).Split(new Char[] { ',' });
                    // Counts items in the old compact form.
                    int oldItems = 0;
                    // Counts items in the new form.
                    int newItems = 0;
                    // The index matters, because the first item has its own rule for the old
                    // format.
                    for (int index = 0; index < items.Length; index++)
                    {
                        // The exact lowercase "none" counts as new format. "None" would go on to
                        // the checks below.
                        if (items[index] == "none")
                        {
                            newItems++;
                            continue;
                        }
                        // A hyphen marks a new-format range such as "08:00-17:30".
                        if (items[index].IndexOf('-') >= 0)
                        {
                            // Only the first two parts are checked. For example, "08:00-17:30"
                            // splits into "08:00" and "17:30".
                            string[] range = items[index].Split(new Char[] { '-' });
                            try
                            {
                                // The start must be a valid two-digit "HH:mm" time, so "8:00" is
                                // rejected.
                                DateTime.ParseExact(range[0], "HH:mm", CultureInfo.InvariantCulture);
                                // "24:00" is accepted as an end-of-day bound even though "HH:mm"
                                // cannot parse it.
                                if (range[1] != "24:00")
                                    DateTime.ParseExact(range[1], "HH:mm", CultureInfo.InvariantCulture);
                                // Counted only when both ends are valid. A bad range counts for
                                // neither format.
                                newItems++;
                            }
                            catch { }
                            // Items with a hyphen never reach the old-format checks below, whether
                            // or not they parsed.
                            continue;
                        }
                        // In the old format, the first item is accepted as any integer rather than
                        // as a time.
                        if (index == 0)
                        {
                            try
                            {
                                // An integer first item such as "1" counts as old. Anything else
                                // counts for neither.
                                Int32.Parse(items[index]);
                                oldItems++;
                            }
                            catch { }
                            // The first item is never also checked as an "HHmm" time.
                            continue;
                        }
                        // Later items are old-format times in four-digit form.
                        try
                        {
                            // "2400" is accepted as end of day without parsing. Otherwise it must
                            // be a valid "HHmm" time, such as "0800".
                            if (items[index] != "2400")
                                DateTime.ParseExact(items[index], "HHmm", CultureInfo.InvariantCulture);
                            // A time that fails to parse is skipped by the catch and never reaches
                            // this count.
                            oldItems++;
                        }
                        catch { }
                    }
                    // Ties count as old. For example, "08:00-12:00,13:00-18:00" gives 2 new and 0
                    // old, so true. "1,0800,1700" gives 3 old, so false. An empty value yields one
                    // unparseable item, 0 to 0, so false.
                    return newItems > oldItems;
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (System.Exception ex)
            {
                // Failures outside the per-item parsing, such as a value that is not a string, are
                // wrapped with the schedule type in the parameter name.
                throw new Peldatro.Camera.CameraParamsReceptionException(_conString, type + "ScheduleParams", ex);
            }
            // Reached when the key is absent or after a swallowed thread abort.
            // IsNewModelTypeSchedule skips it in its vote.
            return null;
        }
        #endregion
    }
}
