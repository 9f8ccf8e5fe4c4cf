/*
 * Applies a settings template to an N-series camera. Each template item is first tagged with a
 * group prefix based on its name, then the items are gathered into per-group lists. For each
 * group, the camera's current configuration is fetched, edited from the items and written back.
 * That fetch-edit-write pass runs inside a retry loop driven by retCode and a caught exception,
 * and WiFi or LAN address changes come last because they reboot the camera and reconnect through
 * awaitReconnectEvent and a swapped conString. Afterwards the selected video format is synced to
 * curVideoOptions, and progress is reported on two event channels throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Net;
using VideoSource;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {
        /// <summary>
        /// Takes a list of named template items and returns retCode as last assigned in the final
        /// pass. Each item carries its value in one of several forms: an index into values
        /// (selvalIndex), a number (defval), a string (defstrval), a flag (Check) or an object
        /// (varObj). Each group handler reads whichever of these its names use. Non-administrators
        /// are refused before the camera is touched. A failed last pass surfaces as
        /// CameraTemplateLoadingException, and a failed format sync surfaces as
        /// ChangeVideoFormatStreamRequestingException.
        /// </summary>
        public override VideoSource.HHERR_CODE LoadTemplate( List<Peldatro.Camera.SettingsItemDescription> template)
        {
            // The security level is cached in the securityLevel field. The camera is asked only
            // while the level is still Unknown, so later template loads reuse the stored answer
            // without a round trip.
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = GetUserSecurityLevel();  
            }

            // The check is an equality test against Administrator alone, so every other level is
            // refused. That includes a level that is still Unknown after the query.
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                // The exception carries the connection string and the level that was found. It is
                // thrown before any progress event is raised and before the reconnect event is
                // reset.
                throw new PermissionRestrictionException(_conString, securityLevel);
            }
            // Cleared at the start so that a reconnect signal left over from an earlier operation
            // cannot release any of the waits further down in this method.
            awaitReconnectEvent.Reset();
            // Holds the exception of the most recent failed pass. A successful pass sets it back
            // to null, so only the outcome of the last pass decides whether the method throws at
            // the end.
            Exception exceptionResult = null;
            // Pass counter for the retry loop. The loop test reads the value before incrementing
            // it, so the values 0, 1, 2 and 3 pass and at most four passes run.
            int iteration = 0;
            // Starts as the communication-error code because that value is what keeps the retry
            // loop going. The first pass therefore always runs, and each later pass runs only
            // while the last assigned code is still this one.
            VideoSource.HHERR_CODE retCode = VideoSource.HHERR_CODE.HHNET_COM_ERROR;

            // Maps a group prefix such as "Video." to the template items tagged with it. It is
            // filled once before the retry loop and read by every pass, so tagging and grouping
            // are not repeated on retries.
            Dictionary<string, List<SettingsItemDescription>> groups = new Dictionary<string, List<SettingsItemDescription>>();

            try
            {
                // Both progress channels start at 0. The upload channel also carries templateName
                // so its listeners know which template the numbers refer to.
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, templateName, 0);
                // First pass over the template sets groupReal from the item's name. A name missing
                // from every case list leaves groupReal as it arrived, so an item that was already
                // tagged is still grouped under that tag.
                foreach (SettingsItemDescription t in template)
                {
                    switch (t.name)
                    {
                        // Codec-specific and general video, audio and RTSP names all go to the
                        // "Video." group. There they are written together into one fetched video
                        // configuration, and the per-codec entries can also update the active
                        // codec values.
                        case "Resolution_H264":
                        case "Resolution_MPEG4":
                        case "Resolution_MJPEG":
                        case "Resolution_3GPP":
                        case "KeyInterval_H264":
                        case "KeyInterval_MPEG4":
                        case "KeyInterval_3GPP":
                        case "Bitrate_H264":
                        case "Bitrate_MJPEG":
                        case "Bitrate_MPEG4":
                        case "Bitrate_3GPP":
                        case "FrameRate_H264":
                        case "FrameRate_MJPEG":
                        case "FrameRate_MPEG4":
                        case "FrameRate_3GPP":
                        case "MaxFPS":
                        case "Quant_H264":
                        case "Quant_MJPEG":
                        case "Quant_MPEG4":
                        case "Quant_3GPP":
                        case "RateControl_H264":
                        case "RateControl_MJPEG":
                        case "RateControl_MPEG4":
                        case "RateControl_3GPP":
                        case "MaxCompression":
                        case "MinCompression":

                        //В новых шаблонах эти параметры тут
                        case "VideoFormat":
                        case "CompressionLevel":
                        case "Flip":
                        case "Mirror":
                        case "NightMode":
                        case "WhiteBalance":
                        case "Lightning":
                        case "LedIrLighting":
                        case "LedIndicator":
                        case "RTSP":
                        case "RTSPPort":
                        case "BLC":
                        case "AudioFormat":
                        case "AudioOn":
                        case "AudioBitrate":
                        case "AudioFullDuplex":
                        case "PowerFrequencyCompensation":
                        case "MPEG4AVPort":
                        case "MJPEGAVPort":
                        case "ViewAuth":
                        case "RTSPViewAuth_H264":
                        case "RTSPViewAuth_MPEG4":
                        case "RTSPViewAuth_MJPEG":
                        case "RTSPViewAuth_3GPP":
                        case "AudioInputGain":
                        case "AudioOutputGain":


                            // The prefix strings end with a dot and are matched verbatim against
                            // the case labels of the apply loop. A prefix that is spelled
                            // differently would be collected but never applied.
                            t.groupReal = "Video.";
                            break;

                        //Параметры из вкладки Соединение
                        case "IP":
                        case "Mask":
                        case "Gateway":
                        case "DNS":
                        case "DNS2":
                        case "AutoDNS":
                        case "DHCPOn":
                        case "PPPOEOn":
                        case "PPPOEIP":
                        case "PPPOELogin":
                        case "PPPOEPwd":
                        case "PPPOEDNS1":
                        case "PPPOEDNS2":
                        case "DDNSOn":
                        case "DDNSProvider":
                        case "DomainName":
                        case "RegName":
                        case "RegPwd":
                        case "PPPOEAutoDNS":
                        case "WebPort":

                            // Addressing items for the wired link. The apply loop raises the LAN
                            // write flag only when one of these differs from the camera's current
                            // value, and that write can lead to a reboot and reconnect.
                            t.groupReal = "Connection.";

                            break;


                        //Параметры из вкладки Изображение
                        case "Brightness":
                        case "Saturation":
                        case "Contrast":
                        case "Sharpness":
                        case "Hue":
                        case "ExpTarget":
                        case "Gain":
                        case "Exposure":
                        case "SlowShutter":
                        case "ShutterSpeed":
                            // Image items are applied to a clone of the camera's image options.
                            // Numeric ones are applied only when the camera reports support for
                            // them.
                            t.groupReal = "Image.";
                            break;

                        //Параметры из вкладки WiFi
                        case "WifiOn":
                        case "WF_DHCPOn":
                        case "WF_AutoDNS":
                        case "WF_Managed":
                        case "WF_IP":
                        case "WF_Subnet":
                        case "WF_DNS":
                        case "WF_DNS2":
                        case "WF_Gateway":
                        case "WF_SSID":
                        case "WF_PWDSTR":
                        case "WF_PWDHEX":
                        case "WF_SelectedAdapter":
                        case "WF_AuthType":
                        case "WF_WPAEncr":
                        case "WF_WPAMethod":
                        case "WF_WEPEncr":
                        case "WF_WEPLong":
                        case "WF_WEPHexMethod":
                        case "WF_WEPActKey":
                        case "WF_WEPKey0":
                        case "WF_WEPKey1":
                        case "WF_WEPKey2":
                        case "WF_WEPKey3":
                        case "WF_WEPPass":
                            // WiFi items take effect only on models for which the apply loop
                            // fetches a WiFi configuration. On other models this group is
                            // collected but skipped.
                            t.groupReal = "Wifi.";
                            break;

                        //Параметры из вкладки FTP
                        case "FTPOn":
                        case "PassiveFTP":
                        case "FTPAlarm":
                        case "FTPAudioTrigger":
                        case "FTPNetworkTrigger":
                        case "FTPMotionTrigger":
                        case "FTPSensorTrigger":
                        case "FTPUrl":
                        case "FTPPath":
                        case "FTPFileName":
                        case "FTPSuffix":
                        case "FTPImageMode":
                        case "FTPUser":
                        case "FTPPwd":
                        case "FTPVideoType":
                        case "FTPPeriodicSchedule":
                        case "FTPPeriodicSuffix":
                        case "FTPPeriodicFileName":
                        case "FTPPeriodicPath":
                        case "FTPPeriodicInterval":
                        case "FTPPeriodicOn":
                        case "FTPActionPeriod":
                            // FTP trigger, upload and periodic-send items. They are written as a
                            // single FTP configuration after all groups are processed.
                            t.groupReal = "FTP.";
                            break;

                        //Параметры из вкладки UPNP
                        case "UPNPOn":
                        case "UPNPNATOn":
                        case "UPNPHTTPPort":
                        case "UPNPHTTPSPort":
                        case "UPNPRTSPPort":
                            // UPnP items. The apply loop does not fetch a UPnP configuration when
                            // the model equals N1250, so on that model these items have no effect.
                            t.groupReal = "UPNP.";
                            break;

                        //Параметры из вкладки Почта
                        case "MailOn":
                        case "MailAlarm":
                        case "Sender":
                        case "Receiver":
                        case "SMTPServer":
                        case "SMTPPort":
                        case "SMTPLogin":
                        case "SMTPPwd":
                        case "POPServer":
                        case "POPLogin":
                        case "POPPwd":
                        case "Message":
                        case "MessageSubject":
                        case "SSLOn":
                        case "MailAudioTrigger":
                        case "MailNetworkTrigger":
                        case "MailMotionTrigger":
                        case "MailSensorTrigger":
                        case "MailFileName":
                        case "MailVideo":
                        case "MailSuffix":
                        case "MailAuthOn":
                        case "MailAuthPOP":
                        case "MailPeriodicEnabled":
                        case "MailPeriodicSuffix":
                        case "MailScheduledPeriod":
                        case "MailSendInterval":
                        case "MailPeriodicFileName":
                        case "MailActionPeriod":
                            // Mail items. MailAuthOn and MailAuthPOP are not copied one to one;
                            // they are combined into a single authentication mode string once the
                            // whole group has been read.
                            t.groupReal = "Mail.";
                            break;

                        //Параметры из вкладки Время и дата
                        case "DHCPTime":
                        case "DateTime":
                        case "TimeServer":
                        case "TempServer":
                        case "UpdateInterval":
                        case "DateFormat":
                        case "SyncSource":
                        case "NTPTimeZone":
                        case "TimeZone":
                        case "NTPServer":

                            // Time items. TimeZone and NTPTimeZone both end up in the same
                            // TimeZone property, so when both are present the later one in
                            // template order wins.
                            t.groupReal = "Time.";
                            break;

                        //Параметры из вкладки Политика доступа
                        case "StartPort":
                        case "EndPort":
                        case "VideoPort_H264":
                        case "AudioPort_H264":
                        case "TTL_H264":
                        case "MulticastOn_H264":
                        case "MulticastIP_H264":

                        case "VideoPort_MPEG4":
                        case "AudioPort_MPEG4":
                        case "TTL_MPEG4":
                        case "MulticastOn_MPEG4":
                        case "MulticastIP_MPEG4":

                        case "VideoPort_MJPEG":
                        case "AudioPort_MJPEG":
                        case "TTL_MJPEG":
                        case "MulticastOn_MJPEG":
                        case "MulticastIP_MJPEG":

                            // RTP port and multicast items for three codecs. Ports and TTL are
                            // narrowed to 16-bit unsigned values when applied, so a defval above
                            // 65535 or below zero makes that pass throw.
                            t.groupReal = "RTP.";
                            break;

                        //Параметры из вкладки Пользователи
                        case "UserList":
                            // The user list is a single item whose values array holds every user
                            // entry. Its handler replaces the whole user table on the camera
                            // rather than merging into it.
                            t.groupReal = "Users.";
                            break;

                        //Параметры из вкладки OSD
                        case "OSDOn":
                        case "OSDDate":
                        case "Title":
                        case "OSDBackColor":
                        case "OSDTextColor":
                        case "OSDPosition":
                            // OSD text items, written together as one OSD configuration.
                            t.groupReal = "OSD.";
                            break;

                        //Параметры из вкладки РасписанияV3.9.1.1
                        case "FTPAlarmSendSchedule":
                        case "FTPAlarmPeriodSchedule":
                        case "SMTPAlarmSendSchedule":
                        case "SMTPAlarmPeriodSchedule":
                        case "AlarmOutSendSchedule":
                        case "AlarmOutTimerSchedule":
                        case "HTTPEventAlarmSendSchedule":
                        case "RecordAlarmSendSchedule":
                        case "RecordPeriodicSendSchedule":
                        case "RecordRecordSendSchedule":
                        case "MemoryAlarmSendSchedule":
                        case "MemoryPeriodicalSendSchedule":
                        case "LEDAlarmSendSchedule":
                            // Schedule items are handled differently from every other group. Each
                            // one is written to the camera at once inside the group loop, instead
                            // of being edited into a fetched object and written after the loop.
                            t.groupReal = "Schedules.";
                            break;

                        // Network storage items. The apply loop clones the fetched configuration
                        // before editing it and passes both the old and the new object to the
                        // setter.
                        case "NetStorEnabled":
                        case "FSType":
                        case "NetStorPath":
                        case "NetStorLogin":
                        case "NetStorPass":
                        case "NetStorAlarm":
                        case "NetStorAlarmFile":
                        case "NetStorAlarmSuffix":
                        case "NetStorMotion":
                        case "NetStorAudio":
                        case "NetStorSensor":
                        case "NetStorLoss":
                        case "NetStorRecordTime":
                        case "NetStorPeriodical":
                        case "NetStorRecord":
                        case "NetStorRecordName":
                        case "NetStorRecordSuffix":
                        case "NetStorRecordSize":
                        case "NetStorAllRecordsSize":
                        case "NetStorRecordPeriodical":
                        case "NetStorVideo":
                        case "NetStorPreAlarm":
                        case "NetStorPostAlarm":
                        case "NetStorInterval":
                        case "NetStorTriggerCondition":
                        case "NetStorWorkgroup":
                            t.groupReal = "NetworkStorage.";
                            break;

                        // Memory card items. They are applied the same way as network storage,
                        // with an unedited clone passed along to the setter.
                        case "MemoryCardPreAlarm":
                        case "MemoryCardPostAlarm":
                        case "MemoryCardOverwrite":
                        case "MemoryCardEnabled":
                            t.groupReal = "MemoryCard.";
                            break;
                        // Notification items, written as one notify configuration.
                        case "NotifyOn":
                        case "NotifyDHCP":
                        case "NotifyManual":
                        case "NotifyPPPoE":
                        case "NotifyToAddr":
                        case "NotifyMessage":
                        case "NotifySubject":
                            t.groupReal = "Notify.";
                            break;

                        // The single input item decides the normal state of the first input pin
                        // only.
                        case "InputTrigMode":
                            t.groupReal = "Input.";
                            break;
                    }
                }

                // Second pass builds the groups dictionary. Items whose groupReal is still null
                // are dropped here and never reach the camera. Template order is kept inside each
                // list, which matters wherever a later item overrides an earlier one.
                foreach (SettingsItemDescription t in template)
                {
                    if (t.groupReal != null)
                    {
                        // The first item with a given prefix creates that prefix's list, and later
                        // items append to it. Example: Brightness followed by Hue gives
                        // groups["Image."] holding Brightness, then Hue.
                        if (!groups.ContainsKey(t.groupReal))
                        {
                            var list = new List<SettingsItemDescription> { t };
                            groups.Add(t.groupReal, list);
                        }
                        else
                        {
                            groups[t.groupReal].Add(t);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during tagging or grouping leaves the method at once. At that point
                // no configuration has been fetched from or written to the camera.
                retCode = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                throw ex;
            }
            // Tagging and grouping count as 30 percent of progress, and each pass adds 10 before
            // its writes and 10 after them. Trace of a first pass: 30, then 40 before the writes,
            // then 50 after.
            int prog = 30;
            OnTemplateLoadingInProgress(this, prog);
            OnFileUploadInProgress(this, templateName, prog);
            // Retry loop. Because iteration is compared before it is incremented, at most four
            // passes run. The loop stops as soon as a pass leaves retCode at anything other than
            // HHNET_COM_ERROR. A caught exception forces retCode back to that code, so the next
            // pass retries.
            while (((iteration++) <= 3) && (retCode == VideoSource.HHERR_CODE.HHNET_COM_ERROR))
            {
                try
                {
                    // Every configuration object and its write flag are declared inside the pass.
                    // Each retry therefore starts from null and false and fetches fresh
                    // configurations from the camera, instead of reusing objects half edited by a
                    // failed pass.
                    UpnpOptions upnp = null;
                    WifiOptions wifiOptions = null;
                    NSeriesVideoOptions videoOptions = null;
                    bool bVideoOptionsSet = false;
                    VideoSource.IAMNetworkOptions lanConfig = null;
                    bool bLanSettingsSet = false;
                    NSeriesImageOptions imageSettings = null;
                    bool bImageOptionsSet = false;
                    VideoSource.IAMSysOptions sysSettings = null;
                    bool bSysSettingsSet = false;
                    // Raised by the WiFi group. It decides whether the WiFi configuration is
                    // written and the camera rebooted after the other writes.
                    bool bNeedReboot = false;
                    FTPConfig ftpSettings = null;
                    bool bFtpSettingsSet = false;
                    // Raised by the UPnP group. It is the condition for the SetUpnpConfig call
                    // after the group loop.
                    bool bNeedDisconnect = false;
                    MailConfig mailSettings = null;
                    bool bMailConfigSet = false;
                    TimeConfig timeSettings = null;
                    bool bTimeConfigSet = false;
                    RTPConfig RTPSettings = null;
                    bool bRTPSettingsSet = false;
                    List<UserOptions> userConfig = null;
                    bool bUsersSet = false;
                    OSDConfig osd = null;
                    bool bOsdSet = false;
                    NetworkStorageConfig nsConfig = null;
                    // Holds the network storage configuration as fetched, before any template item
                    // is applied to it.
                    NetworkStorageConfig oldNetworkStorageConfig = null;
                    bool bNetworkStorageConfigSet = false;
                    NotifyConfig notifyConfig = null;
                    bool bNotifyConfigSet = false;
                    PinOptions inputOptions = null;
                    bool bInputOptionsConfigSet = false;
                    MemoryCardConfig memoryCardConfig = null;
                    MemoryCardConfig oldMemoryCardConfig = null;
                    bool bMemoryCardConfigSet = false;
                    // Each group is handled once per pass: fetch its configuration, copy the items
                    // into it, then set its write flag. Writing to the camera happens after this
                    // loop for every group except schedules.
                    foreach (string groupName in groups.Keys)
                    {
                        switch (groupName)
                        {
                            case "Video.":
                                {
                                    // Cast to the N-series video options type. Every video item
                                    // edits this one object, which is written by SetVideoConfig
                                    // only when the fetch returned an object.
                                    videoOptions = (NSeriesVideoOptions)GetVideoConfig();
                                    if (videoOptions != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "Resolution_H264":
                                                    // Items chosen from a list take their value as
                                                    // values[selvalIndex]. An index outside the array
                                                    // throws, which fails the whole pass and counts
                                                    // toward the retries.
                                                    videoOptions.ResolutionRepresentation_H264 = t.values[t.selvalIndex];
                                                    break;
                                                case "Resolution_MJPEG":
                                                    videoOptions.ResolutionRepresentation_MJPEG = t.values[t.selvalIndex];
                                                    // The per-codec value is always stored. The active
                                                    // value is also updated, but only when the codec
                                                    // matches VideoFormat at the moment this item is
                                                    // read. Example: with VideoFormat MJPEG on the
                                                    // camera and a later VideoFormat item selecting
                                                    // MPEG4, Resolution_MJPEG still overwrote
                                                    // ResolutionRepresentation because it was processed
                                                    // first.
                                                    if (videoOptions.VideoFormat == StreamFormat.MJPEG) 
                                                        videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_MJPEG;
                                                    break;
                                                case "Resolution_MPEG4":
                                                    videoOptions.ResolutionRepresentation_MPEG4 = t.values[t.selvalIndex];
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4)
                                                        videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_MPEG4;
                                                    break;
                                                case "Resolution_3GPP":
                                                    // The 3GPP values go only to the G3PP properties and
                                                    // never update the active values.
                                                    videoOptions.ResolutionRepresentation_G3PP = t.values[t.selvalIndex];
                                                    break;
                                                case "KeyInterval_H264":
                                                    // Key interval labels are parsed as unsigned 32-bit
                                                    // numbers. A negative or non-numeric label throws
                                                    // and fails the pass.
                                                    videoOptions.KeyInterval_H264 = Convert.ToUInt32(t.values[t.selvalIndex]);
                                                    break;
                                                case "KeyInterval_MPEG4":
                                                    videoOptions.KeyInterval_MPEG4 = Convert.ToUInt32(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4)
                                                        videoOptions.KeyInterval = videoOptions.KeyInterval_MPEG4;
                                                    break;
                                                case "KeyInterval_3GPP":
                                                    videoOptions.KeyInterval_G3PP = Convert.ToUInt32(t.values[t.selvalIndex]);
                                                    break;
                                                case "Bitrate_H264":
                                                    // For H.264 only the bitrate string is stored. The
                                                    // MJPEG and MPEG4 cases below also parse their
                                                    // string into the numeric active Bitrate when their
                                                    // codec is current.
                                                    videoOptions.Bitrate_string_H264 = t.values[t.selvalIndex];
                                                    break;
                                                case "Bitrate_MJPEG":
                                                    videoOptions.Bitrate_string_MJPEG = t.values[t.selvalIndex];
                                                    if(videoOptions.VideoFormat == StreamFormat.MJPEG)
                                                        videoOptions.Bitrate = Convert.ToUInt32(videoOptions.Bitrate_string_MJPEG);
                                                    break;
                                                case "Bitrate_MPEG4":
                                                    videoOptions.Bitrate_string_MPEG4 = t.values[t.selvalIndex];
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4)
                                                        videoOptions.Bitrate = Convert.ToUInt32(videoOptions.Bitrate_string_MPEG4);
                                                    break;
                                                case "Bitrate_3GPP":
                                                    videoOptions.Bitrate_string_G3PP = t.values[t.selvalIndex];
                                                    break;
                                                case "FrameRate_H264":
                                                    videoOptions.FrameRate_H264 = (float)Convert.ToDouble(t.values[t.selvalIndex]);
                                                    break;
                                                case "FrameRate_MJPEG":
                                                    videoOptions.FrameRate_MJPEG = (float)Convert.ToDouble(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.MJPEG)
                                                        videoOptions.FrameRate = videoOptions.FrameRate_MJPEG;
                                                    break;
                                                case "FrameRate_MPEG4":
                                                    videoOptions.FrameRate_MPEG4 = (float)Convert.ToDouble(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4)
                                                        videoOptions.FrameRate = videoOptions.FrameRate_MPEG4;
                                                    break;
                                                case "FrameRate_3GPP":
                                                    videoOptions.FrameRate_G3PP = (float)Convert.ToDouble(t.values[t.selvalIndex]);
                                                    break;
                                                case "MaxFPS":
                                                    // MaxFPS is written only when the fetched options
                                                    // already carry a value, so a camera without this
                                                    // setting is left unchanged. The new value comes
                                                    // from defstrval rather than from the selected list
                                                    // entry.
                                                    if(videoOptions.MaxFPS != null)
                                                        videoOptions.MaxFPS = Convert.ToUInt32(t.defstrval);
                                                    break;
                                                case "RateControl_H264":
                                                    // Rate control is stored per codec as the selected
                                                    // label. MJPEG and MPEG4 also copy it into the
                                                    // active RateControl when their codec is current.
                                                    videoOptions.RateControl_H264 = t.values[t.selvalIndex];
                                                    break;
                                                case "RateControl_MJPEG":
                                                    videoOptions.RateControl_MJPEG = t.values[t.selvalIndex];
                                                    if (videoOptions.VideoFormat == StreamFormat.MJPEG) 
                                                        videoOptions.RateControl = videoOptions.RateControl_MJPEG;
                                                    break;
                                                case "RateControl_MPEG4":
                                                    videoOptions.RateControl_MPEG4 = t.values[t.selvalIndex];
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4) 
                                                        videoOptions.RateControl = videoOptions.RateControl_MPEG4;
                                                    break;

                                                case "RateControl_3GPP":
                                                    videoOptions.RateControl_G3PP = t.values[t.selvalIndex];
                                                    break;
                                                case "Quant_H264":
                                                    // The quantizer is kept per codec as an int, while
                                                    // the active Quality is a byte. A label above 255
                                                    // throws here only when that codec is the current
                                                    // one.
                                                    videoOptions.Quant_H264 = Convert.ToInt32(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.H264)
                                                        videoOptions.Quality = Convert.ToByte(t.values[t.selvalIndex]);
                                                    break;
                                                case "Quant_MJPEG":
                                                    videoOptions.Quant_MJPEG = Convert.ToInt32(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.MJPEG)
                                                        videoOptions.Quality = Convert.ToByte(t.values[t.selvalIndex]);
                                                    break;
                                                case "Quant_MPEG4":
                                                    videoOptions.Quant_MPEG4 = Convert.ToInt32(t.values[t.selvalIndex]);
                                                    if (videoOptions.VideoFormat == StreamFormat.MPEG4)
                                                        videoOptions.Quality = Convert.ToByte(t.values[t.selvalIndex]);
                                                    break;
                                                case "Quant_3GPP":
                                                    // Unlike the other codecs, the 3GPP quantizer and
                                                    // the compression limits take defval instead of a
                                                    // selected label.
                                                    videoOptions.Quant_G3PP = t.defval;
                                                    break;
                                                case "MaxCompression":
                                                    videoOptions.MaxCompression = Convert.ToUInt32(t.defval);
                                                    break;
                                                case "MinCompression":
                                                    videoOptions.MinCompression = Convert.ToUInt32(t.defval);
                                                    break;

                                                //В новых шаблонах эти параметры объявлены: TemplateForm->saveRTSPClientOptions
                                                case "VideoFormat":
                                                    // Maps the selected label to a stream format.
                                                    // "MPEG4" and "MJPEG" map directly, and every other
                                                    // label falls through to H264.
                                                    if (t.values[t.selvalIndex] == "MPEG4")
                                                        videoOptions.VideoFormat = StreamFormat.MPEG4;
                                                    else
                                                        videoOptions.VideoFormat = (t.values[t.selvalIndex] == "MJPEG") ? StreamFormat.MJPEG : StreamFormat.H264;
                                                    break;
                                                case "CompressionLevel":
                                                    videoOptions.CompressionLevel = Convert.ToUInt32(t.defval);
                                                    break;
                                                case "Flip":
                                                    // Flip and Mirror are sent as the strings "on" and
                                                    // "off", chosen by the check box.
                                                    videoOptions.Flip = t.Check ? "on" : "off";
                                                    break;
                                                case "Mirror":
                                                    videoOptions.Mirror = t.Check ? "on" : "off";
                                                    break;
                                                case "NightMode":
                                                    videoOptions.NightMode = t.values[t.selvalIndex];
                                                    break;
                                                case "WhiteBalance":
                                                    videoOptions.WhiteBalance = t.values[t.selvalIndex];
                                                    break;
                                                case "Lightning":
                                                case "PowerFrequencyCompensation":
                                                    {
                                                        // On the Normal subtype, the selected index becomes
                                                        // a frequency value: 0 gives 0, 1 gives 50 and 2
                                                        // gives 60. Any other index leaves Lighting
                                                        // unchanged. Other subtypes send the selected label
                                                        // itself through Lighting_string. Both item names
                                                        // share this handling.
                                                        if (cameraSubtype == CameraSubtype.Normal)
                                                        {
                                                            switch (t.selvalIndex)
                                                            {
                                                                case 0:
                                                                    videoOptions.Lighting = 0;
                                                                    break;
                                                                case 1:
                                                                    videoOptions.Lighting = 50;
                                                                    break;
                                                                case 2:
                                                                    videoOptions.Lighting = 60;
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            videoOptions.Lighting_string = t.values[t.selvalIndex];
                                                        }
                                                        break;
                                                    }
                                                case "LedIrLighting":
                                                    // The selected index is stored as it is, so the
                                                    // position in the template's list is the value the
                                                    // camera receives.
                                                    videoOptions.LedIrLightingType = t.selvalIndex;
                                                    break;
                                                case "LedIndicator":
                                                    // LED indicator, RTSP, BLC and the
                                                    // view-authentication switches below all come
                                                    // straight from the item's check box.
                                                    videoOptions.LedIndicator = t.Check;
                                                    break;
                                                case "RTSP":
                                                    videoOptions.RtspEnabled = t.Check;
                                                    break;
                                                case "RTSPPort":
                                                    // Ports come from defval and are narrowed to 16-bit
                                                    // unsigned values. A value above 65535 or below zero
                                                    // throws and fails the pass.
                                                    videoOptions.RtspPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "BLC":
                                                    videoOptions.BLC = t.Check;
                                                    break;
                                                case "AudioFormat":
                                                    // Audio labels are mapped as follows: "G711U" gives
                                                    // PCMU, "G711A" gives PCMA, and the name of the G726
                                                    // enum member gives G726. Any other label sets the
                                                    // audio format to NONE.
                                                    if (t.values[t.selvalIndex] == "G711U")
                                                        videoOptions.AudioFormat = StreamFormat.PCMU;
                                                    else if (t.values[t.selvalIndex] == "G711A")
                                                        videoOptions.AudioFormat = StreamFormat.PCMA;
                                                    else if (t.values[t.selvalIndex] == StreamFormat.G726.ToString())
                                                        videoOptions.AudioFormat = StreamFormat.G726;
                                                    else
                                                        videoOptions.AudioFormat = StreamFormat.NONE;
                                                    break;
                                                case "AudioOn":
                                                    videoOptions.AudioOn = t.Check;
                                                    break;
                                                case "AudioInputGain":
                                                    // Input and output gain are sent as the selected
                                                    // index, so list position n becomes gain n.
                                                    videoOptions.AudioInputGain = t.selvalIndex;
                                                    break;
                                                case "AudioOutputGain":
                                                    videoOptions.AudioOutputGain = t.selvalIndex;
                                                    break;
                                                case "MPEG4AVPort":
                                                    videoOptions.MPEGPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "MJPEGAVPort":
                                                    videoOptions.MJPEGPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "ViewAuth":
                                                    videoOptions.ViewAuth = t.Check;
                                                    break;
                                                case "RTSPViewAuth_H264":
                                                    videoOptions.ViewAuth_H264 = t.Check;
                                                    break;
                                                case "RTSPViewAuth_MPEG4":
                                                    videoOptions.ViewAuth_MPEG4 = t.Check;
                                                    break;
                                                case "RTSPViewAuth_MJPEG":
                                                    videoOptions.ViewAuth_MJPEG = t.Check;
                                                    break;
                                                case "RTSPViewAuth_G3PP":
                                                    videoOptions.ViewAuth_G3PP = t.Check;
                                                    break;
                                                case "AudioBitrate":
                                                    // Audio bitrate is sent as the selected label text,
                                                    // not parsed into a number.
                                                    videoOptions.AudioBitrate = t.values[t.selvalIndex];
                                                    break;
                                                case "AudioFullDuplex":
                                                    videoOptions.AudioFullDuplex = t.Check;
                                                    break;
                                            }
                                        }
                                        // The flag is set whenever the video configuration was
                                        // fetched and no item threw, even if nothing changed. A
                                        // Video group therefore leads to a SetVideoConfig call in
                                        // that case.
                                        bVideoOptionsSet = true;
                                    }
                                    break;
                                }
                            case "Connection.":
                                {
                                    // LAN settings are fetched through the network options
                                    // interface. Unlike most groups, bLanSettingsSet is raised
                                    // only by an actual change, so values that already match cause
                                    // no write and no reboot.
                                    lanConfig = GetLanConfig();
                                    if (lanConfig != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "IP":
                                                    // Each address item is compared with the camera's
                                                    // current value first. Example: when the camera's IP
                                                    // already equals defstrval, neither the value nor
                                                    // the flag is touched.
                                                    if (lanConfig.IP != t.defstrval)
                                                    {
                                                        lanConfig.IP = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "Mask":
                                                    if (lanConfig.Subnet != t.defstrval)
                                                    {
                                                        lanConfig.Subnet = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "Gateway":
                                                    if (lanConfig.Gateway != t.defstrval)
                                                    {
                                                        lanConfig.Gateway = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DNS":
                                                    if (lanConfig.DNS != t.defstrval)
                                                    {
                                                        lanConfig.DNS = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DNS2":
                                                    if (lanConfig.DNS2 != t.defstrval)
                                                    {
                                                        lanConfig.DNS2 = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "AutoDNS":
                                                    // Boolean LAN items follow the same compare-then-set
                                                    // pattern, using the check box instead of defstrval.
                                                    if (lanConfig.AutoDNS != t.Check)
                                                    {
                                                        lanConfig.AutoDNS = t.Check;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DHCPOn":
                                                    if (lanConfig.DHCPOn != t.Check)
                                                    {
                                                        lanConfig.DHCPOn = t.Check;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;

                                                case "PPPOEOn":
                                                    if (lanConfig.PPPOEOn != t.Check)
                                                    {
                                                        lanConfig.PPPOEOn = t.Check;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOEIP":
                                                    if (lanConfig.PPPOEIP != t.defstrval)
                                                    {
                                                        lanConfig.PPPOEIP = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOELogin":
                                                    if (lanConfig.PPPOELogin != t.defstrval)
                                                    {
                                                        lanConfig.PPPOELogin = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOEPwd":
                                                    if (lanConfig.PPPOEPwd != t.defstrval)
                                                    {
                                                        lanConfig.PPPOEPwd = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOEDNS1":
                                                    if (lanConfig.PPPOEDNS1 != t.defstrval)
                                                    {
                                                        lanConfig.PPPOEDNS1 = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOEDNS2":
                                                    if (lanConfig.PPPOEDNS2 != t.defstrval)
                                                    {
                                                        lanConfig.PPPOEDNS2 = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DDNSOn":
                                                    if (lanConfig.DDNSOn != t.Check)
                                                    {
                                                        lanConfig.DDNSOn = t.Check;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DDNSProvider":
                                                    // The selected DDNS entry is a comma-separated
                                                    // label, and only its second field is compared and
                                                    // stored. A label without a comma throws and fails
                                                    // the pass.
                                                    if (lanConfig.DDNSProvider != t.values[t.selvalIndex].Split(',')[1])
                                                    {
                                                        lanConfig.DDNSProvider = t.values[t.selvalIndex].Split(',')[1];
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "DomainName":
                                                    if (lanConfig.DDNSDomainName != t.defstrval)
                                                    {
                                                        lanConfig.DDNSDomainName = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "RegName":
                                                    if (lanConfig.DDNSRegname != t.defstrval)
                                                    {
                                                        lanConfig.DDNSRegname = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "RegPwd":
                                                    if (lanConfig.DDNSPass != t.defstrval)
                                                    {
                                                        lanConfig.DDNSPass = t.defstrval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "PPPOEAutoDNS":
                                                    if (lanConfig.PPPOEAutoDNS != t.Check)
                                                    {
                                                        lanConfig.PPPOEAutoDNS = t.Check;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                                case "WebPort":
                                                    // The web port is compared and stored as the raw
                                                    // defval number, without the 16-bit conversion used
                                                    // for the other ports.
                                                    if (lanConfig.WebPort != t.defval)
                                                    {
                                                        lanConfig.WebPort = t.defval;
                                                        bLanSettingsSet = true;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Image.":
                                {
                                    // The result of GetImageOptions is cast and cloned, and all
                                    // edits go to the object returned by Clone. That clone is the
                                    // one later handed to SetImageOptions.
                                    imageSettings = (NSeriesImageOptions)((NSeriesImageOptions)GetImageOptions()).Clone();
                                    if (imageSettings != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "Brightness":
                                                    // Numeric image values are written only when the
                                                    // camera reports support for them; unsupported ones
                                                    // are skipped without notice. They pass through
                                                    // Convert.ToByte, so defval has to lie in 0..255 or
                                                    // the pass fails.
                                                    if (imageSettings.IsBrightnessSupported)
                                                        imageSettings.Brightness = Convert.ToByte(t.defval);
                                                    break;
                                                case "Saturation":
                                                    if (imageSettings.IsSaturationSupported)
                                                        imageSettings.Saturation = Convert.ToByte(t.defval);
                                                    break;
                                                case "Contrast":
                                                    if (imageSettings.IsContrastSupported)
                                                        imageSettings.Contrast = Convert.ToByte(t.defval);
                                                    break;
                                                case "Sharpness":
                                                    if (imageSettings.IsSharpnessSupported)
                                                        imageSettings.Sharpness = Convert.ToByte(t.defval);
                                                    break;
                                                case "Hue":
                                                    if (imageSettings.IsHueSupported)
                                                        imageSettings.Hue = Convert.ToByte(t.defval);
                                                    break;
                                                case "ExpTarget":
                                                    if (imageSettings.IsExpTargetSupported)
                                                        imageSettings.ExpTarget = Convert.ToByte(t.defval);
                                                    break;
                                                case "SlowShutter":
                                                    // Slow shutter comes from the check box.
                                                    imageSettings.SlowShutter = t.Check;
                                                    break;
                                                case "Gain":
                                                    // Gain and shutter speed are sent as the selected
                                                    // index rendered as text, so index 2 becomes "2".
                                                    // Exposure, by contrast, sends the selected label.
                                                    imageSettings.Gain = t.selvalIndex.ToString();
                                                    break;
                                                case "Exposure":
                                                    imageSettings.Exposure = t.values[t.selvalIndex];
                                                    break;
                                                case "ShutterSpeed":
                                                    imageSettings.ShutterSpeed = t.selvalIndex.ToString();
                                                    break;
                                            }
                                        }
                                        bImageOptionsSet = true;
                                    }
                                    break;
                                }
                            case "Wifi.":
                                {
                                    // A WiFi configuration is fetched only when the model is
                                    // N13100W or equals N1250. For any other model wifiOptions
                                    // stays null and the whole group is skipped.
                                    if (CamModel == "N13100W" ||CamModel == N1250)
                                        wifiOptions = GetWifiConfig();
                                    if (wifiOptions != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "WifiOn":
                                                    // Each WiFi item that differs from the camera both
                                                    // updates wifiOptions and raises bNeedReboot.
                                                    // Matching values leave both alone.
                                                    if (wifiOptions.WifiOn != t.Check)
                                                    {
                                                        wifiOptions.WifiOn = t.Check;
                                                        bNeedReboot = true;
                                                    }
                                                    break;

                                                case "WF_DHCPOn":
                                                    if (wifiOptions.DHCPOn != t.Check)
                                                    {
                                                        wifiOptions.DHCPOn = t.Check;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_AutoDNS":
                                                    if (wifiOptions.DNSAuto != t.Check)
                                                    {
                                                        wifiOptions.DNSAuto = t.Check;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_Managed":
                                                    // WF_Managed is read by position: index 1 sets
                                                    // ManagedType true and any other index sets it
                                                    // false. The comparison runs first so that a
                                                    // matching value does not raise the flag.
                                                    if ((t.selvalIndex == 1) != wifiOptions.ManagedType)
                                                    {
                                                        if (t.selvalIndex == 1)
                                                            wifiOptions.ManagedType = true;
                                                        else
                                                            wifiOptions.ManagedType = false;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_IP":
                                                    if(wifiOptions.IP != t.defstrval)
                                                    {
                                                        wifiOptions.IP = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_Subnet":
                                                    if(wifiOptions.Subnet != t.defstrval)
                                                    {
                                                        wifiOptions.Subnet = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_Gateway":
                                                    if(wifiOptions.Gateway != t.defstrval)
                                                    {
                                                        wifiOptions.Gateway = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_DNS":
                                                    if (wifiOptions.DNS != t.defstrval)
                                                    {
                                                        wifiOptions.DNS = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_DNS2":
                                                    if (wifiOptions.DNS2 != t.defstrval)
                                                    {
                                                        wifiOptions.DNS2 = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_SSID":
                                                    if (wifiOptions.SSID != t.defstrval)
                                                    {
                                                        wifiOptions.SSID = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_PWDSTR":
                                                    // String WiFi values such as the SSID and the key
                                                    // texts are compared and copied from defstrval.
                                                    if (wifiOptions.WpaPhrase != t.defstrval)
                                                    {
                                                        wifiOptions.WpaPhrase = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_PWDHEX":
                                                    if (wifiOptions.WpaKey != t.defstrval)
                                                    {
                                                        wifiOptions.WpaKey = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_SelectedAdapter":
                                                    // The selected adapter is compared and stored as the
                                                    // raw defval number.
                                                    if(wifiOptions.SelectedAdapter != t.defval)
                                                    {
                                                        wifiOptions.SelectedAdapter = t.defval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_AuthType":
                                                    // Authentication type, WPA encryption and WPA method
                                                    // are compared and stored as the selected labels.
                                                    if(wifiOptions.AuthType != t.values[t.selvalIndex])
                                                    {
                                                        wifiOptions.AuthType = t.values[t.selvalIndex];
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WPAEncr":
                                                    if(wifiOptions.WpaEncr != t.values[t.selvalIndex])
                                                    {
                                                        wifiOptions.WpaEncr = t.values[t.selvalIndex];
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WPAMethod":
                                                    if(wifiOptions.WpaMethod != t.values[t.selvalIndex])
                                                    {
                                                        wifiOptions.WpaMethod = t.values[t.selvalIndex];
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPEncr":
                                                    // WEP encryption is a boolean on the camera. The
                                                    // label "SharedKey" gives true and any other label
                                                    // gives false.
                                                    if((t.values[t.selvalIndex] == "SharedKey") != wifiOptions.WepEncr)
                                                    {
                                                        if (t.values[t.selvalIndex] == "SharedKey")
                                                            wifiOptions.WepEncr = true;
                                                        else
                                                            wifiOptions.WepEncr = false;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPLong":
                                                    // The label "128bit" sets WepLong true; any other
                                                    // label sets it false.
                                                    if ((t.values[t.selvalIndex] == "128bit") != wifiOptions.WepLong)
                                                    {
                                                        if (t.values[t.selvalIndex] == "128bit")
                                                            wifiOptions.WepLong = true;
                                                        else
                                                            wifiOptions.WepLong = false;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPHexMethod":
                                                    // The label "Hex" sets WepHexMode true; any other
                                                    // label sets it false.
                                                    if((t.values[t.selvalIndex] == "Hex") != wifiOptions.WepHexMode)
                                                    {
                                                        if (t.values[t.selvalIndex] == "Hex")
                                                            wifiOptions.WepHexMode = true;
                                                        else
                                                            wifiOptions.WepHexMode = false;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPActKey":
                                                    // The active WEP key index is compared and stored as
                                                    // the raw defval number.
                                                    if (wifiOptions.WepActiveKey != t.defval)
                                                    {
                                                        wifiOptions.WepActiveKey = t.defval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPKey0":
                                                    if (wifiOptions.WepKey0 != t.defstrval)
                                                    {
                                                        wifiOptions.WepKey0 = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPKey1":
                                                    if (wifiOptions.WepKey1 != t.defstrval)
                                                    {
                                                        wifiOptions.WepKey1 = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPKey2":
                                                    if (wifiOptions.WepKey2 != t.defstrval)
                                                    {
                                                        wifiOptions.WepKey2 = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPKey3":
                                                    if (wifiOptions.WepKey3 != t.defstrval)
                                                    {
                                                        wifiOptions.WepKey3 = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                                case "WF_WEPPass":
                                                    if (wifiOptions.WepPass != t.defstrval)
                                                    {
                                                        wifiOptions.WepPass = t.defstrval;
                                                        bNeedReboot = true;
                                                    }
                                                    break;
                                            }
                                        }
                                        // After the items are read, bNeedReboot is raised
                                        // regardless of the comparisons above. Whenever a WiFi
                                        // configuration was fetched and no item threw, the pass
                                        // therefore writes it and reboots the camera.
                                        bNeedReboot = true;
                                    }
                                    break;
                                }
                            case "FTP.":
                                {
                                    // FTP items are copied without comparing them to the camera.
                                    // The configuration is written whenever it was fetched and no
                                    // item threw.
                                    ftpSettings = GetFTPConfig();
                                    if (ftpSettings != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "FTPOn":
                                                    ftpSettings.FTPOn = t.Check;
                                                    break;
                                                case "FTPActionPeriod":
                                                    // Two-choice lists are read by position: index 1
                                                    // means true and every other index means false. The
                                                    // same rule applies to the image mode and periodic
                                                    // schedule items below.
                                                    if (t.selvalIndex == 1)
                                                        ftpSettings.ActionPeriod = true;
                                                    else
                                                        ftpSettings.ActionPeriod = false;
                                                    break;
                                                case "PassiveFTP":
                                                    ftpSettings.FtpPassive = t.Check;
                                                    break;
                                                case "FTPAlarm":
                                                    ftpSettings.FTPSave = t.Check;
                                                    break;
                                                case "FTPAudioTrigger":
                                                    ftpSettings.AudioTrigger = t.Check;
                                                    break;
                                                case "FTPMotionTrigger":
                                                    ftpSettings.MotionTrigger = t.Check;
                                                    break;
                                                case "FTPNetworkTrigger":
                                                    // The network trigger item sets LossTrigger on the
                                                    // FTP configuration.
                                                    ftpSettings.LossTrigger = t.Check;
                                                    break;
                                                case "FTPSensorTrigger":
                                                    ftpSettings.SensorTrigger = t.Check;
                                                    break;
                                                case "FTPUrl":
                                                    ftpSettings.FtpUrl = t.defstrval;
                                                    break;
                                                case "FTPPath":
                                                    ftpSettings.FtpPath = t.defstrval;
                                                    break;
                                                case "FTPFileName":
                                                    ftpSettings.FileName = t.defstrval;
                                                    break;
                                                case "FTPUser":
                                                    ftpSettings.FtpUser = t.defstrval;
                                                    break;
                                                case "FTPPwd":
                                                    ftpSettings.FtpPsw = t.defstrval;
                                                    break;
                                                case "FTPSuffix":
                                                    ftpSettings.FileSuffix = t.values[t.selvalIndex];
                                                    break;
                                                case "FTPImageMode":
                                                    if (t.selvalIndex == 1)
                                                        ftpSettings.FtpVideo = true;
                                                    else
                                                        ftpSettings.FtpVideo = false;
                                                    break;
                                                case "FTPVideoType":
                                                    // The video stream choice for FTP is sent as the
                                                    // selected index.
                                                    ftpSettings.FtpStream = t.selvalIndex;
                                                    break;         
                                                case "FTPPeriodicSchedule":
                                                    if (t.selvalIndex == 1)
                                                        ftpSettings.ScheduledPeriod = true;
                                                    else
                                                        ftpSettings.ScheduledPeriod = false;
                                                    break;
                                                case "FTPPeriodicSuffix":
                                                    ftpSettings.PeriodSuffix = t.values[t.selvalIndex];
                                                    break;
                                                case "FTPPeriodicFileName":
                                                    ftpSettings.PeriodImageName = t.defstrval;
                                                    break;
                                                case "FTPPeriodicPath":
                                                    ftpSettings.PeriodPath = t.defstrval;
                                                    break;
                                                case "FTPPeriodicInterval":
                                                    // The periodic interval is parsed from defstrval as
                                                    // a TimeSpan, so "00:05:00" gives five minutes.
                                                    TimeSpan vartS = ftpSettings.SendInterval;
                                                    TimeSpan.TryParse(t.defstrval, out vartS);
                                                    ftpSettings.SendInterval = vartS;
                                                    break;
                                                case "FTPPeriodicOn":
                                                    // The periodic upload switch comes from the check
                                                    // box, separately from ScheduledPeriod above.
                                                    ftpSettings.PeriodicEnabled = t.Check;
                                                    break;
                                            }
                                        }
                                        bFtpSettingsSet = true;
                                    }
                                    break;
                                }
                            case "UPNP.":
                                {
                                    // The UPnP configuration is not fetched for the N1250 model,
                                    // which leaves upnp null and skips the group.
                                    if (CamModel != N1250)
                                        upnp = GetUpnpConfig();
                                    if (upnp != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "UPNPOn":
                                                    upnp.UpnpOpn = t.Check;
                                                    break;
                                                case "UPNPNATOn":
                                                    upnp.UpnpNatOpn = t.Check;
                                                    break;
                                                case "UPNPHTTPPort":
                                                    // UPnP ports are narrowed to 16-bit unsigned values
                                                    // from defval; out-of-range values throw and fail
                                                    // the pass.
                                                    upnp.UpnpHTTP = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "UPNPHTTPSPort":
                                                    upnp.UpnpHTTPS = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "UPNPRTSPPort":
                                                    upnp.UpnpRTSP = Convert.ToUInt16(t.defval);
                                                    break;

                                            }
                                        }
                                        // Raised whenever UPnP was fetched and no item threw. This
                                        // flag is what triggers SetUpnpConfig after the group
                                        // loop.
                                        bNeedDisconnect = true;
                                    }
                                    break;
                                }
                            case "Mail.":
                                {
                                    // Mail items are copied straight into the fetched
                                    // configuration. Only the two authentication items are
                                    // deferred until the whole group has been read.
                                    mailSettings = GetMailConfig();
                                    if (mailSettings != null)
                                    {
                                        // The two authentication items are collected across the
                                        // whole group, so the mode can be chosen once both are
                                        // known, whatever their order in the template.
                                        bool bSetSmtpAuthMode = false;
                                        bool bMailAuthOn = false;
                                        bool bMailAuthPOP = false;

                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "MailOn":
                                                    mailSettings.MailEnabled = t.Check;
                                                    break;
                                                case "MailActionPeriod":
                                                    if (t.selvalIndex == 1)
                                                        mailSettings.ActionPeriod = true;
                                                    else
                                                        mailSettings.ActionPeriod = false;
                                                    break;
                                                case "MailAlarm":
                                                    mailSettings.MailOnAlarm = t.Check;
                                                    break;
                                                case "MailAudioTrigger":
                                                    mailSettings.AudioTrigger = t.Check;
                                                    break;
                                                case "MailNetworkTrigger":
                                                    mailSettings.LossTrigger = t.Check;
                                                    break;
                                                case "MailMotionTrigger":
                                                    mailSettings.MotionTrigger = t.Check;
                                                    break;
                                                case "MailSensorTrigger":
                                                    mailSettings.SensorTrigger = t.Check;
                                                    break;
                                                case "MailVideo":
                                                    mailSettings.MailVideo = t.Check;
                                                    break;
                                                case "SSLOn":
                                                    mailSettings.SSL = t.Check;
                                                    break;
                                                case "SMTPPort":
                                                    // The SMTP port is narrowed from defval to a 16-bit
                                                    // unsigned value.
                                                    mailSettings.SmtpPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "SMTPServer":
                                                    mailSettings.SmtpServer = t.defstrval;
                                                    break;
                                                case "SMTPLogin":
                                                    mailSettings.SmtpUser = t.defstrval;
                                                    break;
                                                case "SMTPPwd":
                                                    mailSettings.SmtpPassword = t.defstrval;
                                                    break;
                                                case "POPServer":
                                                    mailSettings.Pop3Server = t.defstrval;
                                                    break;
                                                case "POPLogin":
                                                    mailSettings.Pop3User = t.defstrval;
                                                    break;
                                                case "POPPwd":
                                                    mailSettings.Pop3Password = t.defstrval;
                                                    break;
                                                case "Message":
                                                    mailSettings.TextMail = t.defstrval;
                                                    break;
                                                case "MessageSubject":
                                                    mailSettings.SubjectMail = t.defstrval;
                                                    break;
                                                case "MailFileName":
                                                    mailSettings.FileName = t.defstrval;
                                                    break;
                                                case "MailSuffix":
                                                    mailSettings.FileSuffix = t.values[t.selvalIndex];
                                                    break;
                                                case "MailAuthOn":
                                                    // Either authentication item turns on
                                                    // bSetSmtpAuthMode. The mode is rewritten only when
                                                    // the template contains at least one of them;
                                                    // otherwise the camera's mode is kept.
                                                    bMailAuthOn = t.Check;
                                                    bSetSmtpAuthMode = true;
                                                    break;
                                                case "MailAuthPOP":
                                                    bMailAuthPOP = t.Check;
                                                    bSetSmtpAuthMode = true;
                                                    break;
                                                case "Sender":
                                                    mailSettings.FromMailAddr = t.defstrval;
                                                    break;
                                                case "Receiver":
                                                    mailSettings.ToMailAddr = t.defstrval;
                                                    break;
                                                case "MailPeriodicEnabled":
                                                    mailSettings.PeriodicEnabled = t.Check;
                                                    break;
                                                case "MailPeriodicSuffix":
                                                    mailSettings.PeriodicSuffix = t.values[t.selvalIndex];
                                                    break;
                                                case "MailScheduledPeriod":
                                                    mailSettings.ScheduledPeriod = t.Check;
                                                    break;
                                                case "MailSendInterval":
                                                    // The send interval is parsed from defstrval as a
                                                    // TimeSpan, the same way as the FTP periodic
                                                    // interval.
                                                    TimeSpan mailT = mailSettings.SendInterval;
                                                    TimeSpan.TryParse(t.defstrval, out mailT);
                                                    mailSettings.SendInterval = mailT;
                                                    break;
                                                case "MailPeriodicFileName":
                                                    mailSettings.PeriodicImageName = t.defstrval;
                                                    break;
                                            }
                                        }
                                        // Auth mode rules: MailAuthOn unchecked gives "none"
                                        // whatever MailAuthPOP says; checked with MailAuthPOP
                                        // gives "smtp-pop"; checked without it gives "smtp".
                                        // Example: if only MailAuthOn is present and checked,
                                        // bMailAuthPOP stays false, so the mode is "smtp".
                                        if (bSetSmtpAuthMode)
                                        {
                                            if (!bMailAuthOn)
                                            {
                                                mailSettings.AuthMode = "none";
                                            }
                                            else
                                            {
                                                if (bMailAuthPOP)
                                                {
                                                    mailSettings.AuthMode = "smtp-pop";
                                                }
                                                else
                                                {
                                                    mailSettings.AuthMode = "smtp";
                                                }
                                            }
                                        }
                                        bMailConfigSet = true;
                                    }
                                    break;
                                }
                            case "Time.":
                                {
                                    // Time items are copied into the fetched time configuration
                                    // without comparison.
                                    timeSettings = GetTimeConfig();
                                    if (timeSettings != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "DHCPTime":
                                                    timeSettings.UseDHCP = t.Check;
                                                    break;
                                                case "DateTime":
                                                    // The date and time are parsed from defstrval by
                                                    // Convert.ToDateTime, which follows the current
                                                    // culture's format and throws on text it cannot
                                                    // read, failing the pass.
                                                    timeSettings.Datetime = Convert.ToDateTime(t.defstrval);
                                                    break;
                                                case "NTPServer":
                                                    timeSettings.TimeServer = t.defstrval;
                                                    break;
                                                case "UpdateInterval":
                                                    // The update interval list holds hour counts, which
                                                    // become a time of day. "6" becomes "6:00:00", so
                                                    // 06:00. "24" is not a valid hour and is mapped to
                                                    // 23:59:59 on the minimum date.
                                                    if (t.values[t.selvalIndex] == "24")
                                                        timeSettings.UpdateInterval = new DateTime(1, 1, 1, 23, 59, 59);
                                                    else
                                                        timeSettings.UpdateInterval = Convert.ToDateTime(t.values[t.selvalIndex] + ":00:00");
                                                    break;
                                                case "DateFormat":
                                                    // Date format and sync source are sent as the
                                                    // selected labels.
                                                    timeSettings.DateFormat = t.values[t.selvalIndex];
                                                    break;
                                                case "SyncSource":
                                                    timeSettings.SyncSource = t.values[t.selvalIndex];
                                                    break;
                                                case "TimeZone":
                                                case "NTPTimeZone":
                                                    timeSettings.TimeZone = t.values[t.selvalIndex];
                                                    break;
                                            }
                                        }
                                        bTimeConfigSet = true;
                                    }
                                    break;
                                }
                            case "RTP.":
                                {
                                    // RTP items are copied without comparison. Ports and TTL come
                                    // from defval as 16-bit unsigned values, and the multicast
                                    // addresses come from defstrval.
                                    RTPSettings = GetRTPConfig();
                                    if (RTPSettings != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "StartPort":
                                                    RTPSettings.StartPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "EndPort":
                                                    RTPSettings.EndPort = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "MulticastOn_H264":
                                                    RTPSettings.MulticastOn_H264 = t.Check;
                                                    break;
                                                case "MulticastIP_H264":
                                                    RTPSettings.MulticastIP_H264 = t.defstrval;
                                                    break;
                                                case "VideoPort_H264":
                                                    RTPSettings.VideoPort_H264 = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "AudioPort_H264":
                                                    RTPSettings.AudioPort_H264 = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "TTL_H264":
                                                    RTPSettings.TTL_H264 = Convert.ToUInt16(t.defval);
                                                    break;

                                                case "MulticastOn_MPEG4":
                                                    RTPSettings.MulticastOn_MPEG4 = t.Check;
                                                    break;
                                                case "MulticastIP_MPEG4":
                                                    RTPSettings.MulticastIP_MPEG4 = t.defstrval;
                                                    break;
                                                case "VideoPort_MPEG4":
                                                    RTPSettings.VideoPort_MPEG4 = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "AudioPort_MPEG4":
                                                    RTPSettings.AudioPort_MPEG4 = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "TTL_MPEG4":
                                                    RTPSettings.TTL_MPEG4 = Convert.ToUInt16(t.defval);
                                                    break;

                                                case "MulticastOn_MJPEG":
                                                    RTPSettings.MulticastOn_MJPEG = t.Check;
                                                    break;
                                                case "MulticastIP_MJPEG":
                                                    RTPSettings.MulticastIP_MJPEG = t.defstrval;
                                                    break;
                                                case "VideoPort_MJPEG":
                                                    RTPSettings.VideoPort_MJPEG = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "AudioPort_MJPEG":
                                                    RTPSettings.AudioPort_MJPEG = Convert.ToUInt16(t.defval);
                                                    break;
                                                case "TTL_MJPEG":
                                                    RTPSettings.TTL_MJPEG = Convert.ToUInt16(t.defval);
                                                    break;

                                            }
                                        }
                                        bRTPSettingsSet = true;
                                    }
                                    break;
                                }
                            case "OSD.":
                                {
                                    // OSD options are fetched, edited from the items and marked
                                    // for writing.
                                    osd = GetNOSDConfig();
                                    if (osd != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "OSDOn":
                                                    osd.OSDOn = t.Check;
                                                    break;
                                                case "OSDDate":
                                                    osd.DateOn = t.Check;
                                                    break;
                                                case "Title":
                                                    osd.Title = t.defstrval;
                                                    break;
                                                case "OSDBackColor":
                                                    // Background and text colors are sent as the
                                                    // selected labels.
                                                    osd.BColor = t.values[t.selvalIndex];
                                                    break;
                                                case "OSDTextColor":
                                                    osd.TColor = t.values[t.selvalIndex];   
                                                    break;
                                                case "OSDPosition":

                                                    // The position list is read by index: index 0 sets
                                                    // PositionTop true and any other index sets it
                                                    // false.
                                                    if (t.selvalIndex == 0)
                                                        osd.PositionTop = true;
                                                    else
                                                        osd.PositionTop = false;
                                                    break;

                                            }
                                        }
                                        bOsdSet = true;
                                    }
                                    break;
                                }
                            case "Users.":
                                {
                                    // The user table is fetched only to be replaced. Its existing
                                    // entries matter only for whether any of them can be deleted.
                                    userConfig = GetUserConfig();
                                    // Computed before the table is cleared, because Clear would
                                    // lose that information. Every rebuilt entry, including the
                                    // blank padding, gets this same CanBeDeleted value.
                                    bool bCanBeDeleted = userConfig != null && userConfig.Any(o => o.CanBeDeleted);
                                    if (userConfig != null)
                                    {
                                        foreach (SettingsItemDescription t in groups[groupName])
                                        {
                                            switch (t.name)
                                            {
                                                case "UserList":
                                                    {
                                                        // The whole table is rebuilt from the item, so users
                                                        // not listed in the template disappear from the
                                                        // camera.
                                                        userConfig.Clear();
                                                        for (int k = 0; k < t.values.Length; k++)
                                                        {
                                                            UserOptions user = new UserOptions();
                                                            // Each entry has the form "name:password:level". An
                                                            // entry with fewer than three fields throws, as does
                                                            // a non-numeric level, and either fails the pass.
                                                            string[] us = t.values[k].Split(':');
                                                            user.Username = us[0];
                                                            user.Password = us[1];
                                                            user.Level = Convert.ToInt32(us[2]);
                                                            user.CanBeDeleted = bCanBeDeleted;
                                                            userConfig.Add(user);
                                                        }

                                                        // The table is padded to ten entries with blank
                                                        // level-3 users. Example: three template users give
                                                        // seven blank entries. With more than ten users
                                                        // countEmpty is negative, the loop does not run, and
                                                        // nothing is added.
                                                        int countEmpty = 10 - userConfig.Count;

                                                        for (int i = 0; i < countEmpty; i++)
                                                        {
                                                            userConfig.Add(new UserOptions() { Username = "", Password = "", Level = 3, CanBeDeleted = bCanBeDeleted } );
                                                        }

                                                        // The users flag is raised only inside the UserList
                                                        // case, so a Users group without that item writes
                                                        // nothing.
                                                        bUsersSet = true;
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Schedules.":
                                // Schedules have no fetch step. Each item's varObj is cast to
                                // CamSchedule and written immediately, so its return code lands in
                                // retCode before any of the later writes overwrite it.
                                foreach (SettingsItemDescription t in groups[groupName])
                                {
                                    switch (t.name)
                                    {
                                        case "FTPAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.FTPAlarmSend);
                                            break;
                                        case "FTPAlarmPeriodSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.FTPAlarmPeriod);
                                            break;
                                        case "SMTPAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.SMTPAlarmSend);
                                            break;
                                        case "SMTPAlarmPeriodSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.SMTPAlarmPeriod);
                                            break;
                                        case "AlarmOutSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.AlarmOutSend);
                                            break;
                                        case "AlarmOutTimerSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.AlarmOutTimer);
                                            break;
                                        case "HTTPEventAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.HTTPEventAlarmSend);
                                            break;
                                        case "RecordAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.RecordAlarmSend);
                                            break;
                                        case "RecordPeriodicSendSchedule":
                                        // Both record schedule names are written with the
                                        // RecordRecordSend type. When both are present, the later
                                        // one in template order is the one that remains on the
                                        // camera.
                                        case "RecordRecordSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.RecordRecordSend);
                                            break;
                                        case "MemoryAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.MemoryAlarmSend);
                                            break;
                                        case "MemoryPeriodicalSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.MemoryPeriodicalSend);
                                            break;
                                        case "LEDAlarmSendSchedule":
                                            retCode = SetSchedule((CamSchedule)t.varObj, ScheduleTypes.LEDAlarmSend);
                                            break;
                                    }
                                }
                                break;
                            case "NetworkStorage.":
                                nsConfig = GetNetworkStorageConfig();//запросить объекта конфигурации  хранилища
                                if(nsConfig != null)
                                {
                                    // The unedited copy is taken before any item is applied and is
                                    // later passed, together with the edited configuration, to
                                    // SetNetworkStorageConfig.
                                    oldNetworkStorageConfig = (NetworkStorageConfig)nsConfig.Clone();
                                    foreach (SettingsItemDescription t in groups[groupName])
                                    {
                                        switch (t.name)
                                        {
                                            case "NetStorEnabled":
                                                nsConfig.On = t.Check;
                                                break;
                                            case "NetStorVideo":
                                                nsConfig.VideoRecord = t.Check;
                                                break;
                                            case "FSType":
                                                // File system type, suffixes and file names come
                                                // from the selected labels or from defstrval, with
                                                // no checking here.
                                                nsConfig.FsType = t.values[t.selvalIndex];
                                                break;
                                            case "NetStorPath":
                                                nsConfig.Path = t.defstrval;
                                                break;
                                            case "NetStorWorkgroup":
                                                nsConfig.Workgroup = t.defstrval;
                                                break;
                                            case "NetStorLogin":
                                                nsConfig.Login = t.defstrval;
                                                break;
                                            case "NetStorPass":
                                                nsConfig.Password = t.defstrval;
                                                break;
                                            case "NetStorAlarm":
                                                nsConfig.AlarmReact = t.Check;
                                                break;
                                            case "NetStorAlarmFile":
                                                nsConfig.AlarmFile = t.defstrval;
                                                break;
                                            case "NetStorAlarmSuffix":
                                                nsConfig.AlarmSuffix = t.values[t.selvalIndex];
                                                break;
                                            case "NetStorMotion":
                                                nsConfig.AlarmMotion = t.Check;
                                                break;
                                            case "NetStorAudio":
                                                nsConfig.AlarmAudio = t.Check;
                                                break;
                                            case "NetStorSensor":
                                                nsConfig.AlarmSensor = t.Check;
                                                break;
                                            case "NetStorLoss":
                                                nsConfig.AlarmBuffer = t.Check;
                                                break;
                                            case "NetStorRecordTime":
                                                // Record time comes from the selected label parsed
                                                // as a byte, so the labels have to be numbers in
                                                // 0..255 or the pass fails.
                                                nsConfig.RecordTime = Convert.ToByte(t.values[t.selvalIndex]);
                                                break;
                                            case "NetStorPeriodical":
                                                // Periodical and RecordPeriodical are read by
                                                // position: index 1 means true and any other index
                                                // means false.
                                                if (t.selvalIndex == 1)
                                                    nsConfig.Periodical = true;
                                                else
                                                    nsConfig.Periodical = false;
                                                break;
                                            case "NetStorRecord":
                                                nsConfig.RecordEnabled = t.Check;
                                                break;
                                            case "NetStorRecordName":
                                                nsConfig.RecordFile = t.defstrval;
                                                break;
                                            case "NetStorRecordSuffix":
                                                nsConfig.RecordSuffix = t.values[t.selvalIndex];
                                                break;
                                            case "NetStorRecordSize":
                                                // Record size is narrowed from defval to a byte, and
                                                // the total size to an unsigned 32-bit value.
                                                // Out-of-range values throw.
                                                nsConfig.RecordSize = Convert.ToByte(t.defval);
                                                break;
                                            case "NetStorAllRecordsSize":
                                                nsConfig.RecordFullSize = Convert.ToUInt32(t.defval);
                                                break;
                                            case "NetStorRecordPeriodical":
                                                if (t.selvalIndex == 1)
                                                    nsConfig.RecordPeriodical = true;
                                                else
                                                    nsConfig.RecordPeriodical = false;
                                                break;
                                            case "NetStorPreAlarm":
                                                // Pre-alarm, post-alarm and interval are stored as
                                                // the raw defval numbers.
                                                nsConfig.PreAlarm = t.defval;
                                                break;
                                            case "NetStorPostAlarm":
                                                nsConfig.PostAlarm = t.defval;
                                                break;
                                            case "NetStorInterval":
                                                nsConfig.Interval = t.defval;
                                                break;
                                            case "NetStorTriggerCondition":
                                                nsConfig.TriggerCondition = t.defstrval;
                                                break;
                                        }
                                    }
                                    bNetworkStorageConfigSet = true;
                                }
                                break;
                            case "MemoryCard.":
                                memoryCardConfig = GetMemoryCardConfig();//запросить объекта конфигурации
                                if (memoryCardConfig != null)
                                {
                                    // Same pattern as network storage: clone first, then edit, and
                                    // pass both objects to SetMemoryCardConfig.
                                    oldMemoryCardConfig = (MemoryCardConfig)memoryCardConfig.Clone();
                                    foreach (SettingsItemDescription t in groups[groupName])
                                    {
                                        switch (t.name)
                                        {
                                            case "MemoryCardPreAlarm":
                                                memoryCardConfig.PreAlarm = t.defval;
                                                break;
                                            case "MemoryCardPostAlarm":
                                                memoryCardConfig.PostAlarm = t.defval;
                                                break;
                                            case "MemoryCardOverwrite":
                                                // Overwrite takes the item's text value rather than
                                                // its check box.
                                                memoryCardConfig.Overwrite = t.defstrval;
                                                break;
                                            case "MemoryCardEnabled":
                                                memoryCardConfig.Enabled = t.Check;
                                                break;
                                            
                                        }
                                    }
                                    bMemoryCardConfigSet = true;
                                }
                                break;
                            case "Notify.":
                                // Notify items are copied into the fetched configuration and
                                // marked for writing.
                                notifyConfig = GetNotifyConfig();
                                if (notifyConfig != null)
                                {
                                    foreach (SettingsItemDescription t in groups[groupName])
                                    {
                                        switch (t.name)
                                        {
                                            case "NotifyOn":
                                                notifyConfig.On = t.Check;
                                                break;
                                            case "NotifyDHCP":
                                                notifyConfig.DHCP = t.Check;
                                                break;
                                            case "NotifyManual":
                                                notifyConfig.Manual = t.Check;
                                                break;
                                            case "NotifyPPPoE":
                                                notifyConfig.PPPOE = t.Check;
                                                break;
                                            case "NotifyToAddr":
                                                notifyConfig.ToAddr = t.defstrval;
                                                break;
                                            case "NotifySubject":
                                                notifyConfig.Subject = t.defstrval;
                                                break;
                                            case "NotifyMessage":
                                                notifyConfig.Message = t.defstrval;
                                                break;
                                        }
                                    }
                                    bNotifyConfigSet = true;
                                }
                                break;
                            case "Input.":
                                // Input options are fetched; the group's only handled item edits
                                // the first pin.
                                inputOptions = GetInputOptions();
                                if (inputOptions != null)
                                {
                                    foreach (SettingsItemDescription t in groups[groupName])
                                    {
                                        if (t.name == "InputTrigMode")
                                        {
                                            // A defval above zero means normally closed, and zero
                                            // or below means normally open. Example: defval 1
                                            // gives NormalClosed.
                                            PinNormalState normalState = t.defval > 0 ? PinNormalState.NormalClosed : PinNormalState.NormalOpen;
                                            // Only pin 0 is touched. The write flag is raised only
                                            // when that pin's state actually changes.
                                            if (inputOptions.Pins[0].NormalState != normalState)
                                            {
                                                inputOptions.Pins[0].NormalState = t.defval > 0 ? PinNormalState.NormalClosed : PinNormalState.NormalOpen;
                                                bInputOptionsConfigSet = true;
                                            }
                                        }
                                    }

                                }
                                break;
                        }
                    }

                    // The first progress step of the pass, reported after all groups are edited
                    // and before any write.
                    prog += 10;
                    OnTemplateLoadingInProgress(this, prog);
                    OnFileUploadInProgress(this, templateName, prog);

                    // Writes run in a fixed order after all groups are edited. Each assignment
                    // replaces retCode, so the loop test sees the code of the last call that ran.
                    // Image and system writes do not touch retCode.
                    if (bNetworkStorageConfigSet)
                        retCode = SetNetworkStorageConfig(nsConfig, oldNetworkStorageConfig);
                    if (bVideoOptionsSet)
                        retCode = SetVideoConfig(videoOptions);
                    if (bImageOptionsSet)
                        SetImageOptions(imageSettings);
                    if (bSysSettingsSet)
                        SetSysConfig(sysSettings);
                    if (bFtpSettingsSet)
                        retCode = SetFTPConfig(ftpSettings);
                    // The UPnP write is gated by bNeedDisconnect, the flag the UPnP group raises.
                    if (bNeedDisconnect)
                        retCode = SetUpnpConfig(upnp);
                    if (bMailConfigSet)
                        retCode = SetMailConfig(mailSettings);
                    if (bTimeConfigSet)
                        retCode = SetTimeConfig(timeSettings);
                    if (bRTPSettingsSet)
                        retCode = SetRTPConfig(RTPSettings);
                    if (bOsdSet)
                        retCode = SetNOSDConfig(osd);
                    // The rebuilt, padded user table replaces the camera's table in one call.
                    if (bUsersSet)
                        retCode = SetUserConfig(userConfig);
                    if (bMemoryCardConfigSet)
                        retCode = SetMemoryCardConfig(memoryCardConfig, oldMemoryCardConfig);
                    if (bNotifyConfigSet)
                        retCode = SetNotifyConfig(notifyConfig);
                    if (bInputOptionsConfigSet)
                        retCode = SetInputOptions(inputOptions);
                    // Template progress is set to 50 while upload progress repeats prog, then both
                    // advance by 10. First-pass trace: template 50 and upload 40, then both 50.
                    OnTemplateLoadingInProgress(this, 50);
                    OnFileUploadInProgress(this, templateName, prog);
                    prog += 10;
                    OnTemplateLoadingInProgress(this, prog);
                    OnFileUploadInProgress(this, templateName, prog);

                    // WiFi changes are applied after all the other writes because they end in a
                    // camera reboot.
                    if (bNeedReboot)// это надо поставить после конфигурирования wifi
                    {
                        // When the session itself runs over WiFi, the connection string is swapped
                        // around the reboot so that the camera can be reached both before and
                        // after it.
                        if (_connectionMethod == ConnectionMethods.WiFi)
                        {
                            // A copy of the connection string taken before the WiFi write. It is
                            // used to reach the camera for the reboot command.
                            ConString varConStr = (ConString)conString.Clone();
                            awaitReconnectEvent.Reset();
                            // The event is reset right before the write, so only a reconnect that
                            // follows this change can release the wait below.
                            retCode = SetWifiConfig(wifiOptions, true);
                            if(retCode == HHERR_CODE.HHERR_NOERROR)
                            {
                                // The connection string as it stands after the WiFi write is
                                // saved. The pre-write copy is put back so that the reboot command
                                // goes out through the earlier connection.
                                ConString tempConStr = (ConString)conString.Clone();
                                conString = varConStr;

                                // A reboot happens here only when NeedReboot is set. Progress -1
                                // is reported to both channels before the reboot.
                                if (NeedReboot)
                                {
                                    try
                                    {
                                        OnTemplateLoadingInProgress(this, -1);
                                        OnFileUploadInProgress(this, templateName, prog);
                                        Reboot(RebootInterval, ConnectInterval, true, true);
                                    }
                                    catch { }  //ошибка будет из-за чтения овтета после перезагрузки, т.к. подключение по IP уже нет.


                                }
                                // The post-write connection string is restored. The method then
                                // waits up to 90000 ms for the reconnect signal and calls Connect
                                // whether or not the signal arrived.
                                conString = tempConStr;
                                awaitReconnectEvent.Wait(90000);//прогресс бар, уже идет переподключение 
                                this.Connect();
                                // Cleared so that the general reboot step after the LAN block does
                                // not reboot the camera a second time.
                                NeedReboot = false;
                            }

                        }
                        else
                        {
                            // Over a session that is not WiFi, the WiFi write, the reboot and the
                            // wait happen unconditionally. The wait has no timeout, so it blocks
                            // until the reconnect event is set. Exceptions from this reboot are
                            // not caught here and fail the pass.
                            retCode = SetWifiConfig(wifiOptions, true);
                            OnTemplateLoadingInProgress(this, -1);
                            OnFileUploadInProgress(this, templateName, prog);
                            Reboot(RebootInterval, ConnectInterval, true, true);
                            awaitReconnectEvent.Wait();

                        }
                    }
                    // LAN changes follow the WiFi step and use the same connection-string swap
                    // when the session runs over the LAN.
                    if (bLanSettingsSet)
                    {
                        if (_connectionMethod == ConnectionMethods.LAN)
                        {
                            ConString varConStr = (ConString)conString.Clone();
                            awaitReconnectEvent.Reset();
                            // The event is reset just before the LAN write so that the 90000 ms
                            // wait below counts only a reconnect caused by this change.
                            retCode = SetLanConfig(lanConfig, true);
                            if (retCode == HHERR_CODE.HHERR_NOERROR)
                            {
                                ConString tempConStr = (ConString)conString.Clone();
                                // The pre-write connection string is restored for the reboot, and
                                // the post-write one is held in tempConStr for the reconnect.
                                conString = varConStr;
                                if (NeedReboot)
                                {
                                    try
                                    {
                                        OnTemplateLoadingInProgress(this, -1);
                                        OnFileUploadInProgress(this, templateName, prog);
                                        Reboot(RebootInterval, ConnectInterval, true, true);
                                    }
                                    catch { } //ошибка будет из-за чтения овтета после перезагрузки, т.к. подключение по IP уже нет.
                                }
                                conString = tempConStr;
                                awaitReconnectEvent.Wait(90000);
                                this.Connect();
                                // NeedReboot is cleared only on this success path. If SetLanConfig
                                // returns an error, the general reboot step below can still run.
                                NeedReboot = false;
                            }
                        }
                        else
                        {
                            // Over a session that is not LAN, the LAN write is followed by an
                            // unconditional reboot and an untimed wait for the reconnect event.
                            OnTemplateLoadingInProgress(this, -1);
                            OnFileUploadInProgress(this, templateName, prog);
                            retCode = SetLanConfig(lanConfig, true);
                            Reboot(RebootInterval, ConnectInterval, true, true);
                            awaitReconnectEvent.Wait();
                          
                        }
                    }

                    // General reboot step for any case in which NeedReboot is still set after the
                    // WiFi and LAN steps.
                    if (NeedReboot)
                    {
                        try
                        {
                            OnTemplateLoadingInProgress(this, -1);
                            OnFileUploadInProgress(this, templateName, prog);
                            // The event is reset inside the try so that the 90000 ms wait counts
                            // only a reconnect after this reboot. A failing reboot is ignored, and
                            // the wait and Connect still run.
                            awaitReconnectEvent.Reset();
                            Reboot(RebootInterval, ConnectInterval, true, true);
                            
                        }
                        catch { }
                        awaitReconnectEvent.Wait(90000);
                        Connect();
                    }

                    // Reconnects when NeedReconnect is set, and restores the video stream if it
                    // was running before the disconnect.
                    if(NeedReconnect)
                    {
                        // The function flags start at None and gain VideoStream only when the
                        // stream was Started, so a stopped stream stays stopped after
                        // reconnecting. The reconnect is given 30 seconds.
                        var chanFunction = ConnectAdditionalFunction.None;
                        if (VideoStreamState == Peldatro.CameraStream.StreamState.Started)
                            chanFunction |= ConnectAdditionalFunction.VideoStream;
                        Disconnect();
                        ConnectWithAdditionalFunction(chanFunction, new TimeSpan(0, 0, 30));
                    }
                    // A pass that reaches this point clears any exception left by earlier passes,
                    // so a success after retries makes the method return normally.
                    exceptionResult = null;
                }
                catch (Exception ex)
                {
                    // Any exception in a pass is stored and retCode is forced back to
                    // HHNET_COM_ERROR. This makes the loop try again while passes remain.
                    exceptionResult = ex;
                    retCode = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                }
            }

            // Runs after the retry loop no matter how that loop ended. It syncs curVideoOptions
            // with the template's VideoFormat item and restarts the stream if the format changed.
            try
            {
                foreach (SettingsItemDescription t in template)
                {
                    if (t.name == "VideoFormat")
                    {
                        StreamFormat streamFormat = StreamFormat.NONE;
                        // Labels map here as follows: "H.264" gives H264, "MPEG4" gives MPEG4, and
                        // every other label gives MJPEG.
                        if (t.values[t.selvalIndex] == "H.264")
                        {
                            streamFormat = StreamFormat.H264;
                        }
                        else if (t.values[t.selvalIndex] == "MPEG4")
                        {
                            streamFormat = StreamFormat.MPEG4;
                        }
                        else
                        {
                            streamFormat = StreamFormat.MJPEG;
                        }

                        // Every VideoFormat item in the template is checked. The stream is
                        // reconnected, with a 30 second limit, only when the format differs from
                        // the current one.
                        if (curVideoOptions.VideoFormat != streamFormat)
                        {
                            curVideoOptions.VideoFormat = streamFormat;
                            ReconnectVideoStream(new TimeSpan(0, 0, 30));
                        }
                        
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure here, including a selvalIndex outside the array, is wrapped together
                // with the connection string. In that case the completion events below are not
                // raised.
                throw new ChangeVideoFormatStreamRequestingException(conString, ex);
            }
            // Progress is reported as 100 on both channels before the outcome is examined.
            OnTemplateLoadingInProgress(this, 100);
            OnFileUploadInProgress(this, templateName, 100);
            // The outcome comes from the last pass. If it stored an exception, the finished events
            // fire with false and that exception is thrown wrapped in
            // CameraTemplateLoadingException.
            if (exceptionResult != null)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, templateName, false);
                throw new CameraTemplateLoadingException(conString, exceptionResult);
            }
            else
            {
                OnTemplateLoadingFinished(this, true);
                OnFileUploadFinished(this, templateName, true);
                // Otherwise both finished events report success and retCode is returned as last
                // assigned. It can still be an error code from a setter when no pass threw.
                return retCode;
            }
        }
    }
}
