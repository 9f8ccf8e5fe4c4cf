/*
 * Reads and writes a camera's e-mail notification and clock settings through its HTTP CGI
 * interface, building every URL from conString and the shared NetworkTimeouts. The getters ask for
 * one parameter group, copy the known keys from the response's BodyLines into a MailConfig or
 * TimeConfig, and gather the names of absent keys. Once the request is finished, they throw a
 * CameraParamsReceptionException that names those keys. The setters first check the cached
 * securityLevel and then send parameter update requests, plus file writes for mail text. They
 * publish any failure through ExceptionManager and return an HHERR_CODE instead of throwing.
 * SetTimeConfig depends on GetTimeConfig and sends only the values that differ from what the
 * camera reports.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, System.Runtime.Serialization.ISerializable
    {
        #region Mail Params
        /// <summary>
        /// Builds a MailConfig from the camera's SMTP group, then overrides the subject and message
        /// with the contents of two text files. It returns null for IsCDModel cameras and when the
        /// response has no root.smtp.enabled key, so callers must handle null as well as
        /// exceptions.
        /// </summary>
        private MailConfig GetMailConfig()
        {
            // Fields whose keys are absent keep whatever a freshly constructed MailConfig holds;
            // only their names are recorded in emptyParams.
            MailConfig cfg = new MailConfig();
            // Declared outside the try so the finally block can abort whichever request was
            // created last.
            HttpWebRequest request = null;
            // Comma-separated names of missing keys, built by the repeated pattern below: the
            // first missing key gives "Host", and a second gives "Host,Port".
            string emptyParams = "";
            try
            {
                // Returns before any request is made, so request stays null and the finally block
                // does nothing.
                if (IsCDModel)
                    return null;

                //SMTP MAIL
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=list&group=SMTP", conString, NetworkTimeouts);
                CameraResponse resp = new CameraResponse(request);

                // A missing enabled flag is treated as "no SMTP support" and returns null, rather
                // than being reported as a missing parameter like the keys after it.
                if (resp.BodyLines.ContainsKey("root.smtp.enabled"))
                {
                    // Any value other than exactly "on", including "off" or an unexpected string,
                    // maps to false; the other on/off flags below follow the same rule.
                    if ((string)resp.BodyLines["root.smtp.enabled"] == "on")
                        cfg.MailEnabled = true;
                    else
                        cfg.MailEnabled = false;

                }
                else
                    return null;

                if (resp.BodyLines.ContainsKey("root.smtp.servername"))
                    cfg.SmtpServer = NoneToEmpty((string)(resp.BodyLines["root.smtp.servername"]));
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Host";

                // Convert.ToUInt16 throws on non-numeric text or values above 65535; the catch
                // below wraps that as a MailParams reception failure.
                if (resp.BodyLines.ContainsKey("root.smtp.serverport"))
                    cfg.SmtpPort = Convert.ToUInt16(resp.BodyLines["root.smtp.serverport"]);
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Port";

                if (resp.BodyLines.ContainsKey("root.smtp.serverssl"))
                {
                    if ((string)resp.BodyLines["root.smtp.serverssl"] == "on")
                        cfg.SSL = true;
                    else
                        cfg.SSL = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "SSL";

                if (resp.BodyLines.ContainsKey("root.smtp.rcpttoaddr1"))
                    cfg.ToMailAddr = ((string)(resp.BodyLines["root.smtp.rcpttoaddr1"])).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Recipient";


                if (resp.BodyLines.ContainsKey("root.smtp.adminaddr"))
                    cfg.FromMailAddr = ((string)(resp.BodyLines["root.smtp.adminaddr"])).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Sender";

                if (resp.BodyLines.ContainsKey("root.smtp.subject"))
                    cfg.SubjectMail = ((string)(resp.BodyLines["root.smtp.subject"])).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Subject";

                if (resp.BodyLines.ContainsKey("root.smtp.message"))
                    cfg.TextMail = (string)resp.BodyLines["root.smtp.message"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Message";

                if (resp.BodyLines.ContainsKey("root.smtp.authentication.authenmode"))
                    cfg.AuthMode = ((string)(resp.BodyLines["root.smtp.authentication.authenmode"])).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "AuthMode";


                if (resp.BodyLines.ContainsKey("root.smtp.authentication.athpopservername"))
                    cfg.Pop3Server = NoneToEmpty((string)(resp.BodyLines["root.smtp.authentication.athpopservername"]));
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PopServer";

                if (resp.BodyLines.ContainsKey("root.smtp.authentication.athusernam"))
                {
                    cfg.Pop3User = NoneToEmpty((string)(resp.BodyLines["root.smtp.authentication.athusernam"]));
                    // SmtpUser mirrors the POP3 user read here, and SetMailConfig chooses between
                    // the two by AuthMode when it writes them back.
                    cfg.SmtpUser = cfg.Pop3User; //В камере общий параметр
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PopUser";
                if (resp.BodyLines.ContainsKey("root.smtp.authentication.athpassword"))
                {
                    cfg.Pop3Password = NoneToEmpty((string)(resp.BodyLines["root.smtp.authentication.athpassword"]));
                    cfg.SmtpPassword = cfg.Pop3Password; //В камере общий параметр
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PopPwd";


                if (resp.BodyLines.ContainsKey("root.smtp.alarm.enabled"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.enabled"] == "on")
                        cfg.MailOnAlarm = true;
                    else
                        cfg.MailOnAlarm = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "MailOnAlarm";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.fileattach"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.fileattach"] == "on")
                        cfg.FileAttach = true;
                    else
                        cfg.FileAttach = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "FileAttach";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.imagename"))
                    cfg.FileName = ((string)(resp.BodyLines["root.smtp.alarm.imagename"])).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "FileName";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.suffix"))
                    cfg.FileSuffix = (string)resp.BodyLines["root.smtp.alarm.suffix"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "FileSuffix";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.motion"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.motion"] == "on")
                        cfg.MotionTrigger = true;
                    else
                        cfg.MotionTrigger = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "MotionAlarm";

                // The audio trigger is read and required only for the Megapixel subtype; for other
                // subtypes a missing key is not reported and AudioTrigger keeps its default.
                // SetMailConfig still sends it for every subtype.
                if (cameraSubtype == CameraSubtype.Megapixel)
                {
                    if (resp.BodyLines.ContainsKey("root.smtp.alarm.audio"))
                    {
                        if ((string)resp.BodyLines["root.smtp.alarm.audio"] == "on")
                            cfg.AudioTrigger = true;
                        else
                            cfg.AudioTrigger = false;
                    }
                    else
                        emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "AudioAlarm";
                }


                if (resp.BodyLines.ContainsKey("root.smtp.alarm.sensorin"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.sensorin"] == "on")
                        cfg.SensorTrigger = true;
                    else
                        cfg.SensorTrigger = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "SensorAlarm";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.bufferenabled"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.bufferenabled"] == "on")
                        cfg.LossTrigger = true;
                    else
                        cfg.LossTrigger = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "NetAlarm";

                // Only the exact value "mpeg4" means video mail; any other image type counts as
                // still images, matching the "jpeg" that SetMailConfig writes for false.
                if (resp.BodyLines.ContainsKey("root.smtp.imagetype"))
                {
                    if ((string)resp.BodyLines["root.smtp.imagetype"] == "mpeg4")
                        cfg.MailVideo = true;
                    else
                        cfg.MailVideo = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "MailVideo";

                if (resp.BodyLines.ContainsKey("root.smtp.periodical.enabled"))
                {
                    if ((string)resp.BodyLines["root.smtp.periodical.enabled"] == "on")
                        cfg.PeriodicEnabled = true;
                    else
                        cfg.PeriodicEnabled = false;

                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PeriodicEnabled";

                if (resp.BodyLines.ContainsKey("root.smtp.periodical.imagename"))
                    cfg.PeriodicImageName = ((string)resp.BodyLines["root.smtp.periodical.imagename"]).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PeriodicalImageName";
                if (resp.BodyLines.ContainsKey("root.smtp.periodical.suffix"))
                    cfg.PeriodicSuffix = ((string)resp.BodyLines["root.smtp.periodical.suffix"]).Replace("None", "");
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "PeriodicalSuffix";
                if (resp.BodyLines.ContainsKey("root.smtp.periodical.period"))
                {
                    // Only "schedule" sets ScheduledPeriod; SetMailConfig writes "always" for
                    // false, so that value and any other map to false here.
                    if ((string)resp.BodyLines["root.smtp.periodical.period"] == "schedule")
                        cfg.ScheduledPeriod = true;
                    else
                        cfg.ScheduledPeriod = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "ScheduledPeriod";

                if (resp.BodyLines.ContainsKey("root.smtp.alarm.period"))
                {
                    if ((string)resp.BodyLines["root.smtp.alarm.period"] == "schedule")
                        cfg.ActionPeriod = true;
                    else
                        cfg.ActionPeriod = false;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "ActionPeriod";

                // The camera stores the interval as six digits, HHMMSS, which SetMailConfig
                // produces in the same layout.
                if (resp.BodyLines.ContainsKey("root.smtp.periodical.interval"))
                {
                    string interv = (string)resp.BodyLines["root.smtp.periodical.interval"];
                    // Example: "013000" becomes 1 h 30 min 0 s. A value shorter than six
                    // characters or containing non-digits throws, and the exception is wrapped as
                    // a MailParams reception failure.
                    cfg.SendInterval = new TimeSpan(Int32.Parse(interv.Substring(0, 2)), Int32.Parse(interv.Substring(2, 2)), Int32.Parse(interv.Substring(4, 2)));
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "SendInterval";

                //SUBJECT MESSAGE

                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/fileread?READ.filePath=/mnt/mtd/subject.txt", conString, NetworkTimeouts);
                // Reusing resp and request means the earlier request object is no longer
                // referenced; only the latest is aborted in finally.
                resp = new CameraResponse(request);
                // An empty file response leaves the SubjectMail value taken from the parameter
                // group.
                if (resp.BodyLines.Keys.Count != 0)
                {
                    // Each key overwrites SubjectMail in turn, so when several keys come back only
                    // the one visited last remains.
                    foreach (object k in resp.BodyLines.Keys)
                    {
                        cfg.SubjectMail = ((string)k);
                    }
                }
                // The message text follows the same pattern as the subject: the file contents,
                // when present, win over root.smtp.message.
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/fileread?READ.filePath=/mnt/mtd/message.txt", conString, NetworkTimeouts);
                resp = new CameraResponse(request);
                if (resp.BodyLines.Keys.Count != 0)
                {
                    foreach (object k in resp.BodyLines.Keys)
                    {
                        cfg.TextMail = ((string)k);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Errors inside the try, including parse failures above, are wrapped with the
                // group name "MailParams". A ThreadAbortException is re-raised by the runtime at
                // the end of its empty catch, so it escapes unwrapped.
                throw new CameraParamsReceptionException(this._conString, "MailParams", ex);
            }
            finally
            {
                //закрываем подключение основного
                if (request != null)
                    request.Abort();
            }
            // Checked after finally, so a missing key never prevents the request from being
            // aborted. This exception is thrown outside the try and is therefore not wrapped a
            // second time.
            if (emptyParams.Length > 0)
                throw new CameraParamsReceptionException(this._conString, emptyParams, "");
            return cfg;
        }



        /// <summary>
        /// Writes a MailConfig to the camera in five parameter updates followed by two file writes.
        /// It returns HHERR_NOERROR on success and HHNET_COM_ERROR for CD models or any failure; a
        /// missing privilege still throws.
        /// </summary>
        private VideoSource.HHERR_CODE SetMailConfig(MailConfig options)
        {
            // A securityLevel of zero means it has not been fetched yet. The value obtained is
            // stored in the field, so later calls skip the lookup.
            if (securityLevel == 0)
                securityLevel = this.GetUserSecurityLevel();

            // требуется минимальный уровень привилегий "администратор"                
            if ((long)securityLevel < 2047L)
                throw new PermissionRestrictionException(this._conString, securityLevel);

            VideoSource.HHERR_CODE ec = VideoSource.HHERR_CODE.HHERR_NOERROR;
            HttpWebRequest request = null;
            try
            {
                // The permission check above still runs and may throw before this model check
                // rejects the call.
                if (IsCDModel)
                    return HHERR_CODE.HHNET_COM_ERROR;
            
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update"
                    + "&SMTP.Enabled=" + (options.MailEnabled ? "on" : "off")
                    + "&SMTP.ServerName=" + Uri.EscapeDataString(options.SmtpServer ?? "")
                    + "&SMTP.ServerPort=" + options.SmtpPort.ToString()
                    + "&SMTP.ServerSSL=" + (options.SSL ? "on" : "off")
                    + "&SMTP.RcptToAddr1=" + options.ToMailAddr, conString, NetworkTimeouts);
                // The CameraResponse is constructed only to perform the request; its contents are
                // discarded.
                new CameraResponse(request);
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update"
                    + "&SMTP.AdminAddr=" + options.FromMailAddr
                    + "&SMTP.Subject=" + Uri.EscapeDataString(options.SubjectMail ?? "")
                    + "&SMTP.Message=" + Uri.EscapeDataString(options.TextMail ?? "")
                    + "&SMTP.Authentication.AuthenMode=" + options.AuthMode
                    + "&SMTP.Authentication.AthPopServerName=" + Uri.EscapeDataString(options.Pop3Server ?? ""), conString, NetworkTimeouts);
                new CameraResponse(request);

                // The user and password written depend on AuthMode: "smtp-pop" sends the POP3
                // pair, "smtp" sends the SMTP pair, and any other mode sends the literal "none"
                // for both. Because GetMailConfig fills both pairs from the same keys, a round
                // trip keeps them equal.
                string smtpuser = options.AuthMode == "smtp-pop" ? options.Pop3User : (options.AuthMode == "smtp" ? options.SmtpUser : "none");
                string smtppass = options.AuthMode == "smtp-pop" ? options.Pop3Password : (options.AuthMode == "smtp" ? options.SmtpPassword : "none");

                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update"
                    + "&SMTP.Authentication.AthUserNam=" + Uri.EscapeDataString(smtpuser ?? "")
                    + "&SMTP.Authentication.AthPassword=" + Uri.EscapeDataString(smtppass ?? "")
                    + "&SMTP.Alarm.Period=" + (options.ActionPeriod ? "schedule" : "always")
                    + "&SMTP.Alarm.Enabled=" + (options.MailOnAlarm ? "on" : "off")
                    + "&SMTP.Alarm.FileAttach=" + (options.FileAttach ? "on" : "off")
                    + "&SMTP.Alarm.ImageName=" + options.FileName, conString, NetworkTimeouts);
                // If a later request fails, the groups already sent stay applied on the camera,
                // because nothing here rolls them back.
                new CameraResponse(request);


                // Audio is sent for every subtype, even though GetMailConfig reads it only for
                // Megapixel cameras.
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update"
                    + "&SMTP.Alarm.Suffix=" + options.FileSuffix
                    + "&SMTP.Alarm.Motion=" + (options.MotionTrigger ? "on" : "off")
                    + "&SMTP.Alarm.Audio=" + (options.AudioTrigger ? "on" : "off")
                    + "&SMTP.Alarm.SensorIn=" + (options.SensorTrigger ? "on" : "off")
                    + "&SMTP.Alarm.BufferEnabled=" + (options.LossTrigger ? "on" : "off")
                    + "&SMTP.ImageType=" + (options.MailVideo ? "mpeg4" : "jpeg"), conString, NetworkTimeouts);
                new CameraResponse(request);

                // Builds the six-digit HHMMSS form that GetMailConfig parses, using whole
                // TotalHours so spans over a day are not folded. Example: 1 h 30 min gives "01" +
                // "30" + "00" = "013000". From 100 hours up, the hour part has three digits.
                string sendinterval = ((int)options.SendInterval.TotalHours).ToString("00") + options.SendInterval.Minutes.ToString("00") + options.SendInterval.Seconds.ToString("00");
                if (sendinterval.Contains("."))
                    sendinterval = sendinterval.Split('.')[1];
                sendinterval = sendinterval.Replace(":", "");
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update"
                    + "&SMTP.Periodical.ImageName=" + options.PeriodicImageName
                    + "&SMTP.Periodical.Enabled=" + (options.PeriodicEnabled ? "on" : "off")
                    + "&SMTP.Periodical.Period=" + (options.ScheduledPeriod ? "schedule" : "always")
                    + "&SMTP.Periodical.Suffix=" + options.PeriodicSuffix
                    + "&SMTP.Periodical.Interval=" + sendinterval, conString, NetworkTimeouts);
                new CameraResponse(request);

                // Subject and message are also saved as files after the parameters, and
                // GetMailConfig prefers those files. Both writes therefore carry the same text as
                // the SMTP.Subject and SMTP.Message values.
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/filewrite"
                    + "?SAVE.filePath=/mnt/mtd/subject.txt"
                    + "&SAVE.fileData=" + Uri.EscapeDataString(options.SubjectMail ?? ""), conString, NetworkTimeouts);
                new CameraResponse(request);


                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/filewrite"
                    + "?SAVE.filePath=/mnt/mtd/message.txt"
                    + "&SAVE.fileData=" + Uri.EscapeDataString(options.TextMail ?? ""), conString, NetworkTimeouts);
                new CameraResponse(request);

            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Failures are published and turned into a return code instead of being thrown to
                // the caller.
                ExceptionManager.Publish(new CameraParamsSetException(conString, "MailParams", ex));
                ec = HHERR_CODE.HHNET_COM_ERROR;
            }
            finally
            {
                //закрываем подключение основного
                if (request != null)
                    request.Abort();
            }
            return ec;
        }
        #endregion Mail Params
        #region Time Params
        /// <summary>
        /// Builds a TimeConfig from the General.Time group. Unlike the mail getter it never returns
        /// null; absent keys become a CameraParamsReceptionException after the request is aborted.
        /// </summary>
        public TimeConfig GetTimeConfig()
        {
            TimeConfig timeconf = new TimeConfig();
            HttpWebRequest request = null;
            string emptyParams = "";
            try
            {
                request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=list&group=General.Time", conString, NetworkTimeouts);
                CameraResponse resp = new CameraResponse(request);
                // Two naming schemes are accepted for the DHCP flag, obtainfromdhcp with yes/no or
                // ntp.dhcp with on/off. SetTimeConfig chooses between them by IsN37210Group.
                if (resp.BodyLines.ContainsKey("root.general.time.obtainfromdhcp"))
                {
                    if ((string)resp.BodyLines["root.general.time.obtainfromdhcp"] == "yes")
                        timeconf.UseDHCP = true;
                    else
                        timeconf.UseDHCP = false;
                }
                else if (resp.BodyLines.ContainsKey("root.general.time.ntp.dhcp"))
                {
                    if ((string)resp.BodyLines["root.general.time.ntp.dhcp"] == "on")
                        timeconf.UseDHCP = true;
                    else
                        timeconf.UseDHCP = false;
                }
                else
                    emptyParams = "UseDHCP";

                // DateFormat has to be read before the date parsing below, which builds its
                // pattern from it.
                if (resp.BodyLines.ContainsKey("root.general.time.dateformat"))
                    timeconf.DateFormat = (string)resp.BodyLines["root.general.time.dateformat"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "DateFormat";

                if (resp.BodyLines.ContainsKey("root.general.time.serverdate") && resp.BodyLines.ContainsKey("root.general.time.servertime"))
                {
                    // Turns the camera's letter order into a .NET pattern. For "ymd":
                    // "-yyyy-MM-dd" becomes "yyyy-MM-dd" once the leading dash is cut. For "dmy":
                    // "-dd-MM-yyyy" becomes "dd-MM-yyyy". Lower-case m becomes MM, which means
                    // month.
                    string format = timeconf.DateFormat.Replace("y", "-yyyy").Replace("m", "-MM").Replace("d", "-dd").Substring(1);
                    IFormatProvider provider = new CultureInfo("en-GB", true);
                    bool formatingSuccess = false;
                    Exception exf = null;
                    try
                    {
                        // The first attempt uses the camera's own date order joined to a 24-hour
                        // time, for example "25-12-2020 13:05:00" with "dd-MM-yyyy HH:mm:ss".
                        timeconf.Datetime = DateTime.ParseExact((string)resp.BodyLines["root.general.time.serverdate"] + " " + (string)resp.BodyLines["root.general.time.servertime"], format + " HH:mm:ss", provider);
                        formatingSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        exf = ex;
                    }
                    // If the camera's order does not match, a fixed ISO-style pattern is tried.
                    // Only when both attempts fail is the last exception rethrown, and the outer
                    // catch then wraps it as a TimeParams failure.
                    if (!formatingSuccess)
                    {
                        try
                        {
                            timeconf.Datetime = DateTime.ParseExact((string)resp.BodyLines["root.general.time.serverdate"] + " " + (string)resp.BodyLines["root.general.time.servertime"], "yyyy-MM-dd HH:mm:ss", provider);
                            formatingSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            exf = ex;
                        }
                    }
                    if (!formatingSuccess && exf != null)
                        throw exf;
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "Datetime";

                if (resp.BodyLines.ContainsKey("root.general.time.syncsource"))
                    timeconf.SyncSource = (string)resp.BodyLines["root.general.time.syncsource"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "SyncSource";

                if (resp.BodyLines.ContainsKey("root.general.time.timezone"))
                    timeconf.TimeZone = (string)resp.BodyLines["root.general.time.timezone"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "TimeZone";

                if (resp.BodyLines.ContainsKey("root.general.time.ntp.server"))
                    timeconf.TimeServer = (string)resp.BodyLines["root.general.time.ntp.server"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "TimeServer";


                if (resp.BodyLines.ContainsKey("root.general.time.ntp.volatileserver"))
                    timeconf.TempServer = (string)resp.BodyLines["root.general.time.ntp.volatileserver"];
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "TempServer";


                if (resp.BodyLines.ContainsKey("root.general.time.ntp.update"))
                {
                    // The update interval arrives as an hours:minutes:seconds string.
                    string[] updateInterval = ((string)resp.BodyLines["root.general.time.ntp.update"]).Split(':');

                    if (updateInterval.Length != 0)
                    {
                        // "24:..." cannot be parsed as a time of day, so it is stored as 23:59:59
                        // on 1/1/1. SetTimeConfig maps that exact time back to "24:00:00".
                        if (updateInterval[0] == "24")
                        {
                            timeconf.UpdateInterval = new DateTime(1, 1, 1, 23, 59, 59);
                        }
                        else
                            timeconf.UpdateInterval = Convert.ToDateTime((string)resp.BodyLines["root.general.time.ntp.update"]);
                    }
                    else
                        timeconf.UpdateInterval = new DateTime(1, 1, 1, 1, 0, 0);
                }
                else
                    emptyParams = (emptyParams.Length == 0 ? "" : emptyParams + ",") + "UpdateInterval";

            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // The group name "TimeParams" goes into the wrapper. SetTimeConfig catches this
                // and turns it into a return code.
                throw new CameraParamsReceptionException(this._conString, "TimeParams", ex);
            }
            finally
            {
                //закрываем подключение 
                if (request != null)
                    request.Abort();
            }
            if (emptyParams.Length > 0)
                throw new CameraParamsReceptionException(this._conString, emptyParams, "");
            return timeconf;
        }

        /// <summary>
        /// Applies a TimeConfig by comparing it with a fresh GetTimeConfig and sending one update
        /// request that holds only the changed fields. No request is made when nothing differs.
        /// </summary>
        private VideoSource.HHERR_CODE SetTimeConfig(TimeConfig modifiedTimeConfig)
        {
            if (securityLevel == 0)
                securityLevel = this.GetUserSecurityLevel();

            // Same cached privilege check as SetMailConfig, done before any network access.
            if ((long)securityLevel < 2047L)
                throw new PermissionRestrictionException(this._conString, securityLevel);

            VideoSource.HHERR_CODE ec = VideoSource.HHERR_CODE.HHERR_NOERROR;
            HttpWebRequest request = null;

            try
            {
                // A failure to read the current settings, including missing keys, ends in the
                // catch below, so nothing is written.
                TimeConfig currentTimeConfig = GetTimeConfig();
                string strSendCommand = "";

                // The clock is pushed when SyncSource is "PC" or the requested time is more than 3
                // seconds from the camera's. For example, 12:00:02 against 12:00:00 is not sent
                // unless the source is "PC". This part forms the start of the query string, and
                // the fields below append to it.
                if (modifiedTimeConfig.SyncSource == "PC" || Math.Abs((modifiedTimeConfig.Datetime - currentTimeConfig.Datetime).TotalSeconds) > 3)
                {
                    strSendCommand = this.GetDeviceTimeSettingsRequest(modifiedTimeConfig.Datetime);
                }

                if (modifiedTimeConfig.UseDHCP != currentTimeConfig.UseDHCP)
                {
                    // Key name and value style depend on IsN37210Group: false sends
                    // ObtainFromDHCP=yes/no and true sends NTP.DHCP=on/off, mirroring the two keys
                    // GetTimeConfig accepts.
                    strSendCommand += IsN37210Group == false ? "&General.Time.ObtainFromDHCP=" + (modifiedTimeConfig.UseDHCP ? "yes" : "no") :
                                                               "&General.Time.NTP.DHCP=" + (modifiedTimeConfig.UseDHCP ? "on" : "off");
                }
                if (modifiedTimeConfig.DateFormat != currentTimeConfig.DateFormat)
                {
                    strSendCommand += "&General.Time.DateFormat=" + modifiedTimeConfig.DateFormat;
                }
                if (modifiedTimeConfig.SyncSource != currentTimeConfig.SyncSource)
                {
                    strSendCommand += "&General.Time.SyncSource=" + modifiedTimeConfig.SyncSource;
                }
                if (modifiedTimeConfig.TimeZone != currentTimeConfig.TimeZone)
                {
                    strSendCommand += "&General.Time.TimeZone=" + modifiedTimeConfig.TimeZone;
                }
                if (modifiedTimeConfig.TimeServer != currentTimeConfig.TimeServer)
                {
                    strSendCommand += "&General.Time.NTP.Server=" + modifiedTimeConfig.TimeServer;
                    // Besides NTP.Server, a changed server is also written as DefaultServer with
                    // ServerAuto=yes when IsN37210Group is false, and as ManualServer when it is
                    // true.
                    strSendCommand += IsN37210Group == false ? "&General.Time.NTP.ServerAuto=yes" + "&General.Time.NTP.DefaultServer=" + modifiedTimeConfig.TimeServer :
                                                               "&General.Time.NTP.ManualServer=" + modifiedTimeConfig.TimeServer;
                }
                if (modifiedTimeConfig.UpdateInterval != currentTimeConfig.UpdateInterval)
                {
                    string updInterv = new DateTime(1, 1, 1, 1, 0, 0).ToShortTimeString();
                    // The 23:59:59 marker produced by GetTimeConfig becomes "24:00:00". Any other
                    // value is written as invariant HH:mm:ss, so 06:30:00 becomes "06:30:00".
                    if ((modifiedTimeConfig.UpdateInterval.Hour == 23) && modifiedTimeConfig.UpdateInterval.Minute == 59 && modifiedTimeConfig.UpdateInterval.Second == 59)
                        updInterv = "24:00:00";
                    else
                        updInterv = modifiedTimeConfig.UpdateInterval.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

                    strSendCommand += "&General.Time.NTP.Update=" + updInterv;


                }
                // When every compared field matches and the clock needs no push, no request is
                // made and HHERR_NOERROR is returned.
                if (!string.IsNullOrEmpty(strSendCommand))
                {
                    request = HttpSource.GetWebRequest("http://" + conString.ip + ((conString.port > 0 && conString.port != 80) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update" + strSendCommand, conString, NetworkTimeouts);
                    new CameraResponse(request);
                }

            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                //закрываем подключение 
                if (request != null)
                    request.Abort();
                // As in SetMailConfig, the error is published and reported through the return code
                // rather than rethrown.
                ExceptionManager.Publish(new CameraParamsSetException(conString, "TimeParams", ex));
                ec = HHERR_CODE.HHNET_COM_ERROR;
            }
            return ec;
        }
        #endregion Time Params
    }
}
