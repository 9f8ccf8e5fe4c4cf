using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Serialization;
using System.Globalization;
using Peldatro.Camera;
using Peldatro.Core;
using VideoSource;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {        
        /// <summary>
        /// Entries are appended in a fixed section order: connection, video, image, Wi-Fi, FTP,
        /// UPnP, mail, time, users, RTP, OSD, schedules, network storage, memory card,
        /// notification, and finally the camera title. The title entry is added unconditionally at
        /// the end of the try body, so a call that returns normally never returns an empty list.
        /// </summary>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // Every branch below appends to this one list. Nothing is removed or reordered after
            // it has been added, so the order of the blocks in this method is the order of the
            // result.
            List<SettingsItemDescription> retList = new List<SettingsItemDescription>();
            // descr is a reused scratch reference. Each block assigns a fresh instance before
            // setting any field, so an entry already added to the list is never touched by the
            // next block. A new block must keep that pattern: setting fields before the new
            // allocation would overwrite the previous entry.
            SettingsItemDescription descr = null;

            // The security level is cached in a field and asked of the device only while it is
            // still Unknown. Once GetUserSecurityLevel has returned any other level, later calls
            // on the same instance skip this query.
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                // The result is written back into the shared field rather than a local, so it also
                // governs every later call that reads securityLevel.
                securityLevel = GetUserSecurityLevel();
            }            

            // Only Administrator passes. Every other level, including Unknown if the query itself
            // returned Unknown, ends the call here. This check sits outside the try block, so the
            // permission exception reaches the caller as it is and is not wrapped in
            // CameraTemplateGettingException.
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                // The exception carries the connection string and the level that was found, so the
                // caller learns both which camera refused and at what level.
                throw new PermissionRestrictionException(_conString, securityLevel);
            }

            // Everything from here on runs inside one try, device queries and descriptor building
            // alike. Any exception aborts the whole template, and the entries built so far are
            // discarded rather than returned.
            try
            {
                // Each options holder starts as null and stays null when its query is not made for
                // this model. The sections further down test these for null, so a skipped query,
                // or one that returns null, silently drops that whole section from the result.
                NSeriesVideoOptions IAMVO = null;
                IAMNetworkOptions IAMnetOpts = null;
                IAMImageOptions ImgOpts = null;

                WifiOptions WifiOpts = null;

                FTPConfig IAMFTPopts = null;
                UpnpOptions IAMUPnPOpts = null;
                MailConfig IAMMailOpts = null;
                TimeConfig IAMTimeOpts = null;
                RTPConfig IAMRTPOpts = null;
                List<UserOptions> IAMusers = null;
                OSDConfig IAMOSDOpts = null;
                NotifyConfig IAMNotifyOpts = null; 
                NetworkStorageConfig NRSOpts = null;
                MemoryCardConfig IAMMCOpts = null;
                // The seven schedule variables are filled only when IsN37210Group is false. The
                // schedule section near the end repeats the same test before reading them, and
                // also checks each one for null.
                CamSchedule FTPASSched = null, FTPAPSched = null, SMTPASSched = null, SMTPAPSched = null, AlarmOutSched = null, AlarmOutTimerSched = null, HTTPEventASSched = null;
                // GetSysConfig is called first, ahead of every other device query in this method.
                GetSysConfig();
                // The explicit cast needs GetVideoConfig to return an NSeriesVideoOptions or null.
                // Any other type throws InvalidCastException, which the general catch turns into a
                // template error. A null result leaves IAMVO null and drops the video section.
                IAMVO = (NSeriesVideoOptions)GetVideoConfig();
                IAMnetOpts = GetLanConfig();
                ImgOpts = GetImageOptions();
                // Wi-Fi settings are queried only for the three listed model values. For every
                // other model WifiOpts stays null and no WiFi entries are produced. The
                // comparisons are exact string equality on CamModel.
                if (CamModel == "N13100W" || CamModel == N1250 || CamModel == N1251)
                    WifiOpts = GetWifiConfig();
                IAMFTPopts = GetFTPConfig();
                // UPnP is fetched for every model except N1250, so that model gets no UPnP entries
                // at all.
                if (CamModel != N1250)
                    IAMUPnPOpts = GetUpnpConfig();
                // Mail, time, RTP, user, OSD and notification settings are fetched for every
                // model. If one of them returns null, only its own section is left out and the
                // rest of the template is still built.
                IAMMailOpts = GetMailConfig();
                IAMTimeOpts = GetTimeConfig();
                IAMRTPOpts = GetRTPConfig();
                IAMusers = GetUserConfig();
                IAMOSDOpts = GetNOSDConfig();
                IAMNotifyOpts = GetNotifyConfig();
                // Network storage is queried for megapixel cameras of any model, and also for the
                // three listed models whatever their subtype.
                if (cameraSubtype == CameraSubtype.Megapixel || CamModel == N1251 || CamModel == N1001 || CamModel == N6602)
                    NRSOpts = GetNetworkStorageConfig();
                // The memory card configuration is always queried. Which of its entries appear is
                // decided later, field by field, from the values the device reports.
                IAMMCOpts = GetMemoryCardConfig();
                // Each GetSchedule call is a separate query per schedule type. A null result omits
                // only that one schedule entry, not the others.
                if (!IsN37210Group)
                {
                    FTPAPSched = GetSchedule(ScheduleTypes.FTPAlarmPeriod);
                    FTPASSched = GetSchedule(ScheduleTypes.FTPAlarmSend);
                    SMTPAPSched = GetSchedule(ScheduleTypes.SMTPAlarmPeriod);
                    SMTPASSched = GetSchedule(ScheduleTypes.SMTPAlarmSend);
                    AlarmOutSched = GetSchedule(ScheduleTypes.AlarmOutSend);
                    AlarmOutTimerSched = GetSchedule(ScheduleTypes.AlarmOutTimer);
                    HTTPEventASSched = GetSchedule(ScheduleTypes.HTTPEventAlarmSend);
                }
                System.Globalization.CultureInfo CI = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.CultureInfo UICI = System.Threading.Thread.CurrentThread.CurrentUICulture;


                // The localization hook is a static delegate on SettingsItemDescription. Assigning
                // it here affects every instance in the process, not just this list. It is set on
                // each call before any SetLocalizedValueNames call below.
                SettingsItemDescription.GetLocalizedText = new SettingsItemDescription.GetLocalizedTextDelegate(Messages.ResourceManager.GetString);

                // The connection section uses Str entries for addresses and Checkbox entries for
                // switches. Every group string ends with a dot, and both display paths use the
                // same dot to separate the section name from the field label.
                if (IAMnetOpts != null)
                {
                    descr = new SettingsItemDescription();
                    // The wired MAC address is rendered as text by MacAddressToString with '-' as
                    // its separator argument. The entry is a Str with no maxlen.
                    descr.defstrval = MACAddress.MacAddressToString(IAMnetOpts.MAC, "-");
                    descr.name = "MAC";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.MAC адрес";
                    descr.enPath = "Connection.MAC address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Checkbox entries carry their state in Check rather than in defstrval or
                    // defval. The DHCP flag is copied as the device reported it.
                    descr.Check = IAMnetOpts.DHCPOn;
                    descr.name = "DHCPOn";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Использовать DHCP";
                    descr.enPath = "Connection.Use DHCP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    // The IP, subnet, gateway and both DNS entries copy the device strings
                    // unchanged and set no length limit, unlike the PPPoE fields further down.
                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.IP;
                    descr.name = "IP";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.IP адрес";
                    descr.enPath = "Connection.IP address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.Subnet;
                    descr.name = "Mask";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Подсеть";
                    descr.enPath = "Connection.Subnet";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.Gateway;
                    descr.name = "Gateway";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Шлюз";
                    descr.enPath = "Connection.Gateway";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.DNS;
                    descr.name = "DNS";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Предпочитаемый DNS";
                    descr.enPath = "Connection.DNS";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.DNS2;
                    descr.name = "DNS2";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Альтернативный DNS";
                    descr.enPath = "Connection.Secondary DNS";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The automatic DNS flag for the wired interface is a separate checkbox from
                    // the PPPoE one below. The two are read from different properties.
                    descr.Check = IAMnetOpts.AutoDNS;
                    descr.name = "AutoDNS";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Автоопределение DNS";
                    descr.enPath = "Connection.DNS autodetect";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The PPPoE switch is independent of the DHCP switch above. Both are exposed
                    // as they stand on the device, and nothing here enforces that only one is on.
                    descr.Check = IAMnetOpts.PPPOEOn;
                    descr.name = "PPPOEOn";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Использовать PPPoE";
                    descr.enPath = "Connection.Use PPPoE";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The PPPoE DNS autodetect flag sits next to the two PPPoE DNS strings below.
                    // They are all exposed together whatever its state.
                    descr.Check = IAMnetOpts.PPPOEAutoDNS;
                    descr.name = "PPPOEAutoDNS";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Автоопределение DNS для PPPoE";
                    descr.enPath = "Connection.PPPoE DNS autodetect";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    // The PPPoE address, login, password and both DNS fields all carry maxlen 25
                    // as the length limit handed to the editor.
                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.PPPOEIP;
                    descr.name = "PPPOEIP";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.IP адрес PPPoE";
                    descr.enPath = "Connection.PPPoE IP address";
                    descr.maxlen = 25;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.PPPOELogin;
                    descr.name = "PPPOELogin";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Имя пользователя PPPoE";
                    descr.enPath = "Connection.PPPoE login";
                    descr.maxlen = 25;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.PPPOEPwd;
                    descr.name = "PPPOEPwd";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Пароль PPPoE";
                    descr.enPath = "Connection.PPPoE password";
                    descr.maxlen = 25;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.PPPOEDNS1;
                    descr.name = "PPPOEDNS1";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.DNS для PPPoE";
                    descr.enPath = "Connection.DNS for PPPoE";
                    descr.maxlen = 25;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.PPPOEDNS2;
                    descr.name = "PPPOEDNS2";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Вспомогательный DNS для PPPoE";
                    descr.enPath = "Connection.Secondary DNS for PPPoE";
                    descr.maxlen = 25;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The DDNS switch is followed by the provider choice and three text fields.
                    // They are exposed whether or not DDNS is on.
                    descr.Check = IAMnetOpts.DDNSOn;
                    descr.name = "DDNSOn";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Использовать DDNS";
                    descr.enPath = "Connection.Use DDNS";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Each DDNS option packs a display URL and the device's provider code into one
                    // comma-separated value. Only the part after the comma is compared with
                    // IAMnetOpts.DDNSProvider.
                    descr.values = new string[] { "http://www.dyndns.org,dyndns", "http://www.dhs.org,dhs", "http://www.tzo.com,tzo" };
                    descr.name = "DDNSProvider";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.DDNS провайдер";
                    descr.enPath = "Connection.DDNS provider";
                    descr.maxlen = 100;
                    descr.type = SettingsItemTypes.Enumeration;
                    // The loop is fixed at three, matching the three options. If the device
                    // reports the code found after the comma of the second option, Split(',')[1]
                    // matches at i = 1 and selvalIndex becomes 1. With no match, selvalIndex keeps
                    // whatever the new descriptor started with.
                    for (int i = 0; i < 3; i++)
                        if (descr.values[i].Split(',')[1] == IAMnetOpts.DDNSProvider)
                            descr.selvalIndex = i;
                    // The value names hold only the URL part of each option, while values keep the
                    // combined url-comma-code text that the match above depends on.
                    descr.SetValueNames(new string[] { "http://www.dyndns.org", "http://www.dhs.org", "http://www.tzo.com" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The DDNS domain, login and password entries share maxlen 100, four times the
                    // PPPoE limit above.
                    descr.defstrval = IAMnetOpts.DDNSDomainName;
                    descr.name = "DomainName";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Домен DDNS";
                    descr.enPath = "Connection.DDNS domain";
                    descr.maxlen = 100;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.DDNSRegname;
                    descr.name = "RegName";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Имя пользователя DDNS";
                    descr.enPath = "Connection.DDNS login";
                    descr.maxlen = 100;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMnetOpts.DDNSPass;
                    descr.name = "RegPwd";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Пароль DDNS";
                    descr.enPath = "Connection.DDNS password";
                    descr.maxlen = 100;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The HTTP port is an Integer entry bounded to 1024–65535, so the editor's
                    // range leaves out the ports below 1024.
                    descr.defval = IAMnetOpts.WebPort;
                    descr.name = "WebPort";
                    descr.group = "Connection.";
                    descr.ruPath = "Подключение.Порт HTTP";
                    descr.enPath = "Connection.HTTP port";
                    descr.minval = 1024;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);
                }



                // The video section is built only when the cast video options exist. Most
                // per-codec fields come in four variants, H264, MJPEG, MPEG4 and 3GPP, each read
                // from its own property.
                if (IAMVO != null)
                {
                    descr = new SettingsItemDescription();
                    // The three format names are in a fixed order that the checks below rely on:
                    // H264 is index 0, MJPEG 1, MPEG4 2. The three ifs are independent, and a
                    // format other than these leaves selvalIndex untouched.
                    descr.values = new string[] { "H264", "MJPEG", "MPEG4" };
                    descr.name = "VideoFormat";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Формат видео";
                    descr.enPath = "Video.Video format";
                    descr.type = SettingsItemTypes.Enumeration;
                    if (IAMVO.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.H264)
                        descr.selvalIndex = 0;
                    if (IAMVO.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MJPEG)
                        descr.selvalIndex = 1;
                    if (IAMVO.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.MPEG4)
                        descr.selvalIndex = 2;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Resolution options come from a comma-separated list reported by the device.
                    // For a list 'A,B,C' with current value 'B', values become the three strings
                    // and the loop sets selvalIndex to 1. Split keeps empty pieces, so a trailing
                    // comma adds an empty option.
                    descr.values = IAMVO.PossibleResolution.Split(',');
                    descr.name = "Resolution";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Разрешение";
                    descr.enPath = "Video.resolution";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The loop has no break, so if the same text appears twice the last match
                    // wins. A current value absent from the list leaves selvalIndex as
                    // initialised.
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.ResolutionRepresentation)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The per-codec resolution lists repeat the same split-and-match pattern, each
                    // with its own current value. A null list string makes Split throw, which
                    // aborts the whole template through the general catch.
                    descr.values = IAMVO.PossibleResolution_H264.Split(',');
                    descr.name = "Resolution_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Разрешение H264";
                    descr.enPath = "Video.H264 resolution";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.ResolutionRepresentation_H264)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleResolution_MJPEG.Split(',');
                    descr.name = "Resolution_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Разрешение MJPEG";
                    descr.enPath = "Video.MJPEG resolution";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.ResolutionRepresentation_MJPEG)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleResolution_MPEG4.Split(',');
                    descr.name = "Resolution_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Разрешение MPEG4";
                    descr.enPath = "Video.MPEG4 resolution";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.ResolutionRepresentation_MPEG4)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The entries named with 3GPP read the G3PP properties of the video options.
                    // Both spellings have to be kept in step when either side is renamed.
                    descr.values = IAMVO.PossibleResolution_G3PP.Split(',');
                    descr.name = "Resolution_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Разрешение 3GPP";
                    descr.enPath = "Video.3GPP resolution";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.ResolutionRepresentation_G3PP)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    // Key-frame interval entries exist only for megapixel cameras, and each one is
                    // added only when the device supplied its option list.
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        if (IAMVO.PossibleKeyInterval_H264 != null)
                        {
                            descr = new SettingsItemDescription();
                            // values and valuenames are split separately, which gives two
                            // independent arrays. Relabelling valuenames[0] below therefore leaves
                            // the stored value '0' intact.
                            descr.values = IAMVO.PossibleKeyInterval_H264.Split(',');
                            descr.valuenames = IAMVO.PossibleKeyInterval_H264.Split(',');
                            descr.name = "KeyInterval_H264";
                            descr.group = "Video.";
                            descr.ruPath = "Видео.Интервал опорных кадров H264";
                            descr.enPath = "Video.H264 key frame interval";
                            descr.type = SettingsItemTypes.Enumeration;
                            // A leading '0' option is labelled with the localized Auto text, while
                            // the underlying value stays '0'. For example, '0,10,30' gives values
                            // '0', '10', '30' and names Auto, '10', '30'. Only index 0 is checked,
                            // so a '0' later in the list keeps its plain label.
                            if (descr.valuenames[0] == "0")
                                descr.valuenames[0] = Messages.Auto;
                            // The current interval is matched as text through ToString. The
                            // device's number must therefore format exactly like one of the list
                            // items to be selected.
                            for (int i = 0; i < descr.values.Length; i++)
                                if (descr.values[i] == IAMVO.KeyInterval_H264.ToString())
                                    descr.selvalIndex = i;
                            retList.Add(descr);
                        }

                        // The MPEG4 key interval repeats the H264 handling with its own list and
                        // current value, including the Auto relabel of a leading '0'.
                        if (IAMVO.PossibleKeyInterval_MPEG4 != null)
                        {
                            descr = new SettingsItemDescription();
                            descr.values = IAMVO.PossibleKeyInterval_MPEG4.Split(',');
                            descr.valuenames = IAMVO.PossibleKeyInterval_MPEG4.Split(',');
                            descr.name = "KeyInterval_MPEG4";
                            descr.group = "Video.";
                            descr.ruPath = "Видео.Интервал опорных кадров MPEG4";
                            descr.enPath = "Video.MPEG4 key frame interval";
                            descr.type = SettingsItemTypes.Enumeration;
                            if (descr.valuenames[0] == "0")
                                descr.valuenames[0] = Messages.Auto;
                            for (int i = 0; i < descr.values.Length; i++)
                                if (descr.values[i] == IAMVO.KeyInterval_MPEG4.ToString())
                                    descr.selvalIndex = i;
                            retList.Add(descr);
                        }

                        // The 3GPP key interval follows the same pattern again, reading the G3PP
                        // list and current value.
                        if (IAMVO.PossibleKeyInterval_G3PP != null)
                        {
                            descr = new SettingsItemDescription();
                            descr.values = IAMVO.PossibleKeyInterval_G3PP.Split(',');
                            descr.valuenames = IAMVO.PossibleKeyInterval_G3PP.Split(',');
                            descr.name = "KeyInterval_3GPP";
                            descr.group = "Video.";
                            descr.ruPath = "Видео.Интервал опорных кадров 3GPP";
                            descr.enPath = "Video.3GPP key frame interval";
                            descr.type = SettingsItemTypes.Enumeration;
                            if (descr.valuenames[0] == "0")
                                descr.valuenames[0] = Messages.Auto;
                            for (int i = 0; i < descr.values.Length; i++)
                                if (descr.values[i] == IAMVO.KeyInterval_G3PP.ToString())
                                    descr.selvalIndex = i;
                            retList.Add(descr);
                        }
                    }

                    // Frame-rate options follow the split-and-match pattern, comparing each option
                    // with the current rate's ToString text. For example, options '5,15,30' with a
                    // rate of 15 select index 1.
                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleFPS_H264.Split(',');
                    descr.name = "FrameRate_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Частота кадров H264";
                    descr.enPath = "Video.H264 frame rate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.FrameRate_H264.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleFPS_MJPEG.Split(',');
                    descr.name = "FrameRate_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Частота кадров MJPEG";
                    descr.enPath = "Video.MJPEG frame rate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.FrameRate_MJPEG.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleFPS_MPEG4.Split(',');
                    descr.name = "FrameRate_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Частота кадров MPEG4";
                    descr.enPath = "Video.MPEG4 frame rate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.FrameRate_MPEG4.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleFPS_G3PP.Split(',');
                    descr.name = "FrameRate_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Частота кадров 3GPP";
                    descr.enPath = "Video.3GPP frame rate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.FrameRate_G3PP.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // When MaxFPS is null, the ?. operator yields null, so defstrval is null
                    // rather than an empty string. Otherwise the number is stored as text in a Str
                    // entry.
                    descr.defstrval = IAMVO.MaxFPS?.ToString();
                    descr.name = "MaxFPS";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Максимальная частота кадров";
                    descr.enPath = "Video.Max frame rate";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "Quant_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Качество H264";
                    descr.enPath = "Video.H264 quality";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The quality list is reversed before it is stored, so the editor gets the
                    // device's order backwards. For example, '1,2,3' becomes '3','2','1', and a
                    // current Quant_H264 of 3 then matches at index 0, not at index 2.
                    string[] strArr = IAMVO.PossibleQuant_H264.Split(',');
                    string[] reverted_array = new string[strArr.Length];

                    // Element i is written to slot Length-1-i, a plain reversal. A one-item list
                    // comes out unchanged.
                    for (int i = 0; i < strArr.Length; i++)
                        reverted_array[strArr.Length - 1 - i] = strArr[i];
                    // The match loop that follows reads descr.values after this call, so the
                    // selected index refers to positions in the reversed order.
                    descr.SetValues(reverted_array);
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Quant_H264.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "Quant_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Качество MJPEG";
                    descr.enPath = "Video.MJPEG quality";
                    descr.type = SettingsItemTypes.Enumeration;
                    // strArr and reverted_array are reassigned to fresh arrays for each codec, so
                    // no item carries over from the previous codec's list.
                    strArr = IAMVO.PossibleQuant_MJPEG.Split(',');
                    reverted_array = new string[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                        reverted_array[strArr.Length - 1 - i] = strArr[i];
                    descr.SetValues(reverted_array);

                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Quant_MJPEG.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "Quant_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Качество MPEG4";
                    descr.enPath = "Video.MPEG4 quality";
                    descr.type = SettingsItemTypes.Enumeration;
                    strArr = IAMVO.PossibleQuant_MPEG4.Split(',');
                    reverted_array = new string[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                        reverted_array[strArr.Length - 1 - i] = strArr[i];
                    descr.SetValues(reverted_array);
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Quant_MPEG4.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "Quant_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Качество 3GPP";
                    descr.enPath = "Video.3GPP quality";
                    descr.type = SettingsItemTypes.Enumeration;
                    strArr = IAMVO.PossibleQuant_G3PP.Split(',');
                    reverted_array = new string[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                        reverted_array[strArr.Length - 1 - i] = strArr[i];
                    descr.SetValues(reverted_array);
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Quant_G3PP.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Bitrates are compared as strings on both sides, the device's option list and
                    // its Bitrate_string value, with no conversion to numbers.
                    descr.values = IAMVO.PossibleBitrate_string_H264.Split(',');
                    descr.name = "Bitrate_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт H264";
                    descr.enPath = "Video.H264 bitrate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Bitrate_string_H264)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleBitrate_string_MJPEG.Split(',');
                    descr.name = "Bitrate_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт MJPEG";
                    descr.enPath = "Video.MJPEG bitrate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Bitrate_string_MJPEG)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleBitrate_string_MPEG4.Split(',');
                    descr.name = "Bitrate_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт MPEG4";
                    descr.enPath = "Video.MPEG4 bitrate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Bitrate_string_MPEG4)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = IAMVO.PossibleBitrate_string_G3PP.Split(',');
                    descr.name = "Bitrate_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт 3GPP";
                    descr.enPath = "Video.3GPP bitrate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.Bitrate_string_G3PP)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The compression values go through Convert.ToInt32 into Integer entries.
                    // These entries set no minval or maxval.
                    descr.defval = Convert.ToInt32(IAMVO.MaxCompression);
                    descr.name = "MaxCompression";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Максимальное сжатие";
                    descr.enPath = "Video.Maximal compression";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = Convert.ToInt32(IAMVO.MinCompression);
                    descr.name = "MinCompression";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Минимальное сжатие";
                    descr.enPath = "Video.Minimal compression";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The compression level sits between the maximum and minimum entries above.
                    // Nothing here checks that it falls within them.
                    descr.defval = Convert.ToInt32(IAMVO.CompressionLevel);
                    descr.name = "CompressionLevel";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Уровень сжатия";
                    descr.enPath = "Video.Compression level";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The RTSP switch and its port are separate entries. The port is exposed even
                    // when RTSP is off.
                    descr.Check = IAMVO.RtspEnabled;
                    descr.name = "RTSP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Использовать RTSP";
                    descr.enPath = "Video.Use RTSP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The RTSP port range stops at 65532, lower than the 65535 used for the HTTP
                    // port, with the same 1024 floor.
                    descr.defval = Convert.ToInt32(IAMVO.RtspPort);
                    descr.minval = 1024;
                    descr.maxval = 65532;
                    descr.name = "RTSPPort";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Порт RTSP";
                    descr.enPath = "Video.RTSP port";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Backlight compensation is a plain boolean copied into a checkbox.
                    descr.Check = IAMVO.BLC;
                    descr.name = "BLC";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Компенсация встречной засветки";
                    descr.enPath = "Video.Backlight compensation";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "AudioFormat";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Формат аудио";
                    descr.enPath = "Video.Audio format";
                    descr.type = SettingsItemTypes.Enumeration;
                    // Normal-subtype cameras are offered only the two G.711 codes. Every other
                    // subtype also gets AMR and NONE, and NONE is labelled with the localized Off
                    // text. The match uses AudioFormat.ToString, so the device value's text must
                    // equal one of these codes exactly, such as 'ULAW8000'.
                    if (cameraSubtype == CameraSubtype.Normal)
                    {
                        descr.SetValues(new string[] { "ULAW8000", "ALAW8000" });
                        descr.SetValueNames(new string[] { "G.711 u-law", "G.711 a-law" });
                    }
                    else
                    {
                        descr.SetValues(new string[] { "ULAW8000", "ALAW8000", "AMR8000", "NONE" });
                        descr.SetValueNames(new string[] { "G.711 u-law", "G.711 a-law", "AMR", Messages.Off });
                    }
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.AudioFormat.ToString())
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMVO.AudioOn;
                    descr.name = "AudioOn";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Аудио вкл/выкл";
                    descr.enPath = "Video.Audio on/off";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The rate-control codes are lowercase and matched with case-sensitive string
                    // equality, so a device value of 'VBR' would match nothing. The loop stops at
                    // the first hit.
                    descr.values = new string[] { "auto", "vbr", "cbr" };
                    descr.name = "RateControl_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Управление потоком H264";
                    descr.enPath = "Video.H264 rate control";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The localized value names are resource keys, Auto, VBR and CBR, set in the
                    // same order as the three codes.
                    descr.SetLocalizedValueNames(new string[] { "Auto", "VBR", "CBR" });
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.RateControl_H264)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "auto", "vbr", "cbr" };
                    descr.name = "RateControl_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Управление потоком MJPEG";
                    descr.enPath = "Video.MJPEG rate control";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Auto", "VBR", "CBR" });
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.RateControl_MJPEG)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "auto", "vbr", "cbr" };
                    descr.name = "RateControl_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Управление потоком MPEG4";
                    descr.enPath = "Video.MPEG4 rate control";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Auto", "VBR", "CBR" });
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.RateControl_MPEG4)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "auto", "vbr", "cbr" };
                    descr.name = "RateControl_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Управление потоком 3GPP";
                    descr.enPath = "Video.3GPP rate control";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Auto", "VBR", "CBR" });
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.RateControl_G3PP)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Checkbox;
                    // Flip and Mirror are strings on the device side. Only the exact text 'on'
                    // checks the box, and any other value, null included, leaves it clear.
                    descr.Check = IAMVO.Flip == "on";
                    descr.name = "Flip";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Переворот";
                    descr.enPath = "Video.Flip";
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Checkbox;
                    // Mirror uses the same rule as Flip: exactly 'on' checks the box.
                    descr.Check = IAMVO.Mirror == "on";
                    descr.name = "Mirror";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Отражение";
                    descr.enPath = "Video.Mirror";
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.name = "LedIrLighting";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Режим светодиодной/инфракрасной подсветки";
                    descr.enPath = "Video.Led/IR lighting mode";
                    // The LED/IR mode is taken directly as an index. This entry sets no values
                    // array, so the index is passed on exactly as the device reported it.
                    descr.selvalIndex = IAMVO.LedIrLightingType;
                    retList.Add(descr);

                    // LedIndicator is nullable. The entry is added only when the device reports a
                    // value, so the bool cast below only ever runs on a present value.
                    if (IAMVO.LedIndicator != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.type = SettingsItemTypes.Checkbox;
                        descr.name = "LedIndicator";
                        descr.group = "Video.";
                        descr.ruPath = "Видео.Включение/отключение индикации";
                        descr.enPath = "Video.Enabled/disabled indication";
                        descr.Check = ((bool)IAMVO.LedIndicator);
                        retList.Add(descr);
                    }

                    // The audio gain entries exist only for IsN37210Group cameras. Like the LED/IR
                    // mode, they store the device's number directly as selvalIndex, with no values
                    // array.
                    if (IsN37210Group)
                    {
                        descr = new SettingsItemDescription();
                        descr.type = SettingsItemTypes.Enumeration;
                        descr.name = "AudioInputGain";
                        descr.group = "Video.";
                        descr.ruPath = "Видео.Уровень входного усиления звука";
                        descr.enPath = "Video.Audio input gain";
                        descr.selvalIndex = IAMVO.AudioInputGain;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.type = SettingsItemTypes.Enumeration;
                        descr.name = "AudioOutputGain";
                        descr.group = "Video.";
                        descr.ruPath = "Видео.Уровень выходного усиления звука";
                        descr.enPath = "Video.Audio output gain";
                        descr.selvalIndex = IAMVO.AudioOutputGain;
                        retList.Add(descr);
                    }

                    descr = new SettingsItemDescription();
                    descr.name = "WhiteBalance";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Баланс белого";
                    descr.enPath = "Video.White balance";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The N13100 model gets five white-balance modes, and every other model also
                    // gets 'blackwhite' as a sixth. Because the index is found by search with a
                    // break, a device value absent from the list leaves selvalIndex unchanged.
                    if (CamModel == N13100)
                    {
                        descr.SetValues(new string[] { "auto", "fluorescent", "incandescent", "sunny", "cloudy" });
                        descr.SetLocalizedValueNames(new string[] { "Auto", "Fluorescent", "Incandescent", "Sunny", "Cloudy" });
                    }
                    else
                    {
                        descr.SetValues(new string[] { "auto", "fluorescent", "incandescent", "sunny", "cloudy", "blackwhite" });
                        descr.SetLocalizedValueNames(new string[] { "Auto", "Fluorescent", "Incandescent", "Sunny", "Cloudy", "BlackAndWhite" });
                    }
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.WhiteBalance)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.name = "NightMode";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Ночной режим";
                    descr.enPath = "Video.Night mode";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetValues(new string[] { "auto", "on", "off" });
                    descr.SetLocalizedValueNames(new string[] { "Auto", "On", "Off" });
                    // Night mode is matched against auto, on and off in that order, stopping at
                    // the first equal string.
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMVO.NightMode)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The single Bitrate value is converted to an integer with no bounds, separate
                    // from the per-codec bitrate choices above.
                    descr.defval = Convert.ToInt32(IAMVO.Bitrate);
                    descr.name = "Bitrate";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт";
                    descr.enPath = "Video.Bitrate";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The MPEG4 and MJPEG stream ports allow 0–65535, a wider range than the 1024
                    // floor used for the HTTP and RTSP ports.
                    descr.defval = IAMVO.MPEGPort;
                    descr.name = "MPEG4AVPort";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Порт для MPEG4";
                    descr.enPath = "Video.MPEG4 port";
                    descr.minval = 0;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = IAMVO.MJPEGPort;
                    descr.minval = 0;
                    descr.maxval = 65535;
                    descr.name = "MJPEGAVPort";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Порт для MJPEG";
                    descr.enPath = "Video.MJPEG port";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // ViewAuth is a plain boolean, while the four per-codec RTSP variants below
                    // are nullable.
                    descr.Check = IAMVO.ViewAuth;
                    descr.name = "ViewAuth";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Авторизация для видео";
                    descr.enPath = "Video.Video authorisation";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The per-codec RTSP authorisation flags are nullable, and a missing value
                    // shows as unchecked through ?? false.
                    descr.Check = IAMVO.ViewAuth_H264 ?? false;
                    descr.name = "RTSPViewAuth_H264";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Авторизация для H264 по RTSP";
                    descr.enPath = "Video.Authorisation for H264 over RTSP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMVO.ViewAuth_MPEG4 ?? false;
                    descr.name = "RTSPViewAuth_MPEG4";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Авторизация для MPEG4 по RTSP";
                    descr.enPath = "Video.Authorisation for MPEG4 over RTSP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMVO.ViewAuth_MJPEG ?? false;
                    descr.name = "RTSPViewAuth_MJPEG";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Авторизация для MJPEG по RTSP";
                    descr.enPath = "Video.Authorisation for MJPEG over RTSP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMVO.ViewAuth_G3PP ?? false;
                    descr.name = "RTSPViewAuth_3GPP";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Авторизация для 3GPP по RTSP";
                    descr.enPath = "Video.Authorisation for 3GPP over RTSP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The eight audio bitrate options are fixed strings. The loop bound of 8
                    // matches the array length, so adding an option means changing both. With no
                    // break, the last equal string wins, which only matters if an option is
                    // duplicated.
                    descr.values = new string[] { "4.75k", "5.15k", "5.9k", "6.7k", "7.4k", "7.95k", "10.2k", "12.2k" };
                    descr.name = "AudioBitrate";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Битрейт аудио";
                    descr.enPath = "Video.Audio bitrate";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 0; i < 8; i++)
                        if (descr.values[i] == IAMVO.AudioBitrate)
                        {
                            descr.selvalIndex = i;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Full duplex audio is the last video entry and is added for every subtype.
                    descr.Check = IAMVO.AudioFullDuplex;
                    descr.name = "AudioFullDuplex";
                    descr.group = "Video.";
                    descr.ruPath = "Видео.Полнодуплексный звук";
                    descr.enPath = "Video.Full duplex audio";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);
                }

                // The image section depends on ImgOpts. Each slider is added only when the NSeries
                // support flag for it is true. The cast to NSeriesImageOptions throws
                // InvalidCastException for any other options type, which the general catch wraps.
                if (ImgOpts != null)
                {

                    if (((NSeriesImageOptions)ImgOpts).IsBrightnessSupported)
                    {
                        descr = new SettingsItemDescription();
                        // Brightness, saturation and contrast read the base options, while
                        // sharpness, hue and exposure target read NSeries-specific properties. All
                        // six share the range 0–99.
                        descr.defval = ImgOpts.Brightness;
                        descr.name = "Brightness";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Яркость";
                        descr.enPath = "Image.Brightness";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    if (((NSeriesImageOptions)ImgOpts).IsSaturationSupported)
                    {
                        descr = new SettingsItemDescription();
                        descr.defval = ImgOpts.Saturation;
                        descr.name = "Saturation";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Насыщенность";
                        descr.enPath = "Image.Saturation";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    if (((NSeriesImageOptions)ImgOpts).IsContrastSupported)
                    {
                        descr = new SettingsItemDescription();
                        descr.defval = ImgOpts.Contrast;
                        descr.name = "Contrast";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Контраст";
                        descr.enPath = "Image.Contrast";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    if (((NSeriesImageOptions)ImgOpts).IsSharpnessSupported)
                    {
                        descr = new SettingsItemDescription();
                        descr.defval = ((NSeriesImageOptions)ImgOpts).Sharpness;
                        descr.name = "Sharpness";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Резкость";
                        descr.enPath = "Image.Sharpness";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    if (((NSeriesImageOptions)ImgOpts).IsHueSupported)
                    {
                        descr = new SettingsItemDescription();
                        descr.defval = ((NSeriesImageOptions)ImgOpts).Hue;
                        descr.name = "Hue";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Тон";
                        descr.enPath = "Image.Hue";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    if (((NSeriesImageOptions)ImgOpts).IsExpTargetSupported)
                    {
                        descr = new SettingsItemDescription();
                        descr.defval = ((NSeriesImageOptions)ImgOpts).ExpTarget;
                        descr.name = "ExpTarget";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Экспозиция";
                        descr.enPath = "Image.Exposition";
                        descr.minval = 0;
                        descr.maxval = 99;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);
                    }

                    // The lighting frequency entry always appears when image options exist, with
                    // the codes auto, 50Hz and 60Hz. Its current value is read from the video
                    // options, IAMVO, not from ImgOpts.
                    descr = new SettingsItemDescription();
                    descr.name = "Lightning";
                    descr.group = "Image.";
                    descr.ruPath = "Изображение.Частота освещения";
                    descr.enPath = "Image.Lightning frequency";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetValues(new string[] { "auto", "50Hz", "60Hz" });
                    descr.SetLocalizedValueNames(new string[] { "Auto", "Freq50", "Freq60" });
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        // Megapixel cameras report the frequency as text, which is compared with
                        // the three codes. For example, '60Hz' selects index 2.
                        for (int i = 0; i < 3; i++)
                            if (IAMVO.Lighting_string == descr.values[i])
                            {
                                descr.selvalIndex = i;
                            }
                    }
                    else
                    {
                        // Other subtypes report a number. 0 maps to auto at index 0, 50 to index 1
                        // and 60 to index 2. Any other number leaves selvalIndex unchanged because
                        // the switch has no default.
                        switch (IAMVO.Lighting)
                        {
                            case 0:
                                descr.selvalIndex = 0;
                                break;
                            case 50:
                                descr.selvalIndex = 1;
                                break;
                            case 60:
                                descr.selvalIndex = 2;
                                break;
                        }
                    }
                    retList.Add(descr);

                    // Slow shutter, gain, exposure mode and shutter speed are megapixel-only image
                    // entries.
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        descr.Check = ((NSeriesImageOptions)ImgOpts).SlowShutter;
                        descr.name = "SlowShutter";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Плавный затвор";
                        descr.enPath = "Image.Slow shutter";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // The gain options are the digits '0' to '9', so index and value coincide.
                        // The current gain is converted straight to an index without a search: a
                        // gain of 4 selects index 4, whose value is '4'.
                        descr.values = new string[10];
                        descr.name = "Gain";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Усиление";
                        descr.enPath = "Image.Gain";
                        descr.type = SettingsItemTypes.Enumeration;
                        for (int i = 0; i < 10; i++)
                            descr.values[i] = i.ToString();
                        descr.selvalIndex = Convert.ToInt32(((NSeriesImageOptions)ImgOpts).Gain);
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.values = new string[] { "auto", "autofastshutter", "manual" };
                        descr.name = "Exposure";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Выдержка";
                        descr.enPath = "Image.Exposure";
                        descr.type = SettingsItemTypes.Enumeration;
                        descr.SetLocalizedValueNames(new string[] { "Auto", "AutoFastShutter", "Manual" });
                        // The exposure mode is matched against three lowercase codes with no
                        // break. An unknown mode leaves selvalIndex unchanged.
                        for (int i = 0; i < 3; i++)
                            if (descr.values[i] == ((NSeriesImageOptions)ImgOpts).Exposure)
                            {
                                descr.selvalIndex = i;
                            }
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // The shutter speeds are six fixed labels, and the device value is used
                        // directly as their index. 0 selects '1/100' and 5 selects '1/4'.
                        descr.values = new string[] { "1/100", "1/50", "1/25", "1/10", "1/5", "1/4" };
                        descr.selvalIndex = Convert.ToInt32(((NSeriesImageOptions)ImgOpts).ShutterSpeed);
                        descr.name = "ShutterSpeed";
                        descr.group = "Image.";
                        descr.ruPath = "Изображение.Скорость затвора";
                        descr.enPath = "Image.Shutter speed";
                        descr.type = SettingsItemTypes.Enumeration;
                        retList.Add(descr);
                    }
                }
                // Wi-Fi entries appear only for the models queried above. Their names share the
                // WF_ prefix, and the text fields carry maxlen 32.
                if (WifiOpts != null)
                {
                    descr = new SettingsItemDescription();
                    // The Wi-Fi switch comes first. The entries after it are exposed whatever its
                    // state.
                    descr.Check = WifiOpts.WifiOn;
                    descr.name = "WifiOn";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Использовать WiFi";
                    descr.enPath = "WiFi.Use WiFi";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The Wi-Fi interface has its own DHCP flag, separate from the wired DHCPOn in
                    // the connection section.
                    descr.Check = WifiOpts.DHCPOn;
                    descr.name = "WF_DHCPOn";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Использовать DHCP";
                    descr.enPath = "WiFi.Use DHCP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = WifiOpts.DHCPOn;
                    descr.name = "WF_AutoDNS";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Получать DNS по DHCP";
                    descr.enPath = "WiFi.Obtain DNS from DHCP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // ManagedType true selects 'Managed' at index 1, and false selects 'Ad-Hoc' at
                    // index 0. The localized names label them AdHoc and Client.
                    descr.values = new string[] { "Ad-Hoc", "Managed" };
                    descr.selvalIndex = WifiOpts.ManagedType ? 1 : 0;
                    descr.name = "WF_Managed";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Режим WiFi";
                    descr.enPath = "WiFi.WiFi mode";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "AdHoc", "Client" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The Wi-Fi address, mask, gateway and DNS entries copy the device strings
                    // with a 32-character limit, unlike their wired counterparts, which carry
                    // none.
                    descr.defstrval = WifiOpts.IP;
                    descr.name = "WF_IP";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.IP адрес";
                    descr.enPath = "WiFi.IP address";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.Subnet;
                    descr.name = "WF_Subnet";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Маска подсети";
                    descr.enPath = "WiFi.Subnet mask";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.Gateway;
                    descr.name = "WF_Gateway";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Шлюз";
                    descr.enPath = "WiFi.Gateway";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.DNS;
                    descr.name = "WF_DNS";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.DNS";
                    descr.enPath = "WiFi.DNS";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.DNS2;
                    descr.name = "WF_DNS2";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Вспомогательный DNS";
                    descr.enPath = "WiFi.Secondary DNS";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.SSID;
                    descr.name = "WF_SSID";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.SSID";
                    descr.enPath = "WiFi.SSID";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The WPA passphrase and the hex key are separate text entries. Which one
                    // applies is chosen by the WF_WPAMethod entry below.
                    descr.defstrval = WifiOpts.WpaPhrase;
                    descr.name = "WF_PWDSTR";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.ASCII-пароль";
                    descr.enPath = "WiFi.ASCII password";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = WifiOpts.WpaKey;
                    descr.name = "WF_PWDHEX";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.HEX-пароль";
                    descr.enPath = "WiFi.HEX password";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = WifiOpts.SelectedAdapter;
                    descr.name = "WF_SelectedAdapter";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Номер адаптера";
                    descr.enPath = "WiFi.Interface number";
                    descr.minval = 0;
                    descr.maxval = 0;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Four authentication codes are matched exactly against AuthType, stopping at
                    // the first hit. The loop bound of 4 equals the array length.
                    descr.values = new string[] { "Open", "SharedKey", "WPA-PSK", "WPA2-PSK" };
                    descr.name = "WF_AuthType";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Тип шифрования";
                    descr.enPath = "WiFi.Encryption type";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "OpenSystem", "SharedKey", "WPA", "WPA2" });
                    for (int i = 0; i < 4; i++)
                        if (descr.values[i] == WifiOpts.AuthType)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "TKIP", "AES" };
                    descr.name = "WF_WPAEncr";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Тип шифрования WPA";
                    descr.enPath = "WiFi.WPA encryption type";
                    descr.type = SettingsItemTypes.Enumeration;
                    // TKIP and AES are matched against WpaEncr with a break. Any other text leaves
                    // the selection unchanged.
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == WifiOpts.WpaEncr)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "Ascii", "Hex" };
                    descr.name = "WF_WPAMethod";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Тип ключа WPA";
                    descr.enPath = "WiFi.WPA key type";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The WPA key type codes are 'Ascii' and 'Hex' with that exact capitalisation,
                    // matched against WpaMethod.
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == WifiOpts.WpaMethod)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "NoSecurity", "WEP" };
                    descr.selvalIndex = WifiOpts.WepEncr ? 1 : 0;
                    descr.name = "WF_WEPEncr";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Шифрование WEP";
                    descr.enPath = "WiFi.WEP encryption";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Off", "WEP" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "64bit", "128bit" };
                    // WepLong true selects '128bit', and false selects '64bit'.
                    descr.selvalIndex = WifiOpts.WepLong ? 1 : 0;
                    descr.name = "WF_WEPLong";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Длина ключа WEP";
                    descr.enPath = "WiFi.WEP key length";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Wep64", "Wep128" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "Hex", "Ascii" };
                    // This mapping runs the other way from the neighbouring flags. WepHexMode true
                    // selects 'Hex' at index 0, and false selects 'Ascii' at index 1.
                    descr.selvalIndex = WifiOpts.WepHexMode ? 0 : 1;
                    descr.name = "WF_WEPHexMethod";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Тип ключа WEP";
                    descr.enPath = "WiFi.WEP key type";
                    descr.type = SettingsItemTypes.Enumeration;
                    retList.Add(descr);

                    // The active WEP key number is bounded to 0–3, one per key entry from
                    // WF_WEPKey0 to WF_WEPKey3 below.
                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPActKey";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Номер ключа WEP";
                    descr.enPath = "WiFi.WEP key number";
                    descr.minval = 0;
                    descr.maxval = 3;
                    descr.defval = WifiOpts.WepActiveKey;
                    retList.Add(descr);

                    // Each of the four WEP keys and the WEP password copy the device text into
                    // defstrval with maxlen 65.
                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPKey0";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Ключ WEP #0";
                    descr.enPath = "WiFi.WEP key #0";
                    descr.maxlen = 65;
                    descr.defstrval = WifiOpts.WepKey0;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPKey1";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Ключ WEP #1";
                    descr.enPath = "WiFi.WEP key #1";
                    descr.maxlen = 65;
                    descr.defstrval = WifiOpts.WepKey1;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPKey2";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Ключ WEP #2";
                    descr.enPath = "WiFi.WEP key #2";
                    descr.maxlen = 65;
                    descr.defstrval = WifiOpts.WepKey2;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPKey3";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Ключ WEP #3";
                    descr.enPath = "WiFi.WEP key #3";
                    descr.maxlen = 65;
                    descr.defstrval = WifiOpts.WepKey3;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.type = SettingsItemTypes.Integer;
                    descr.name = "WF_WEPPass";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.Пароль WEP";
                    descr.enPath = "WiFi.WEP password";
                    descr.maxlen = 65;
                    descr.defstrval = WifiOpts.WepPass;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The Wi-Fi MAC is converted from WifiOpts.MAC by
                    // VideoSource.ToolsClass.ByteToStr, not by the MacAddressToString helper used
                    // for the wired MAC.
                    descr.defstrval = VideoSource.ToolsClass.ByteToStr(WifiOpts.MAC, null, -1);
                    descr.name = "WF_MAC";
                    descr.group = "WiFi.";
                    descr.ruPath = "WiFi.MAC адрес";
                    descr.enPath = "WiFi.MAC address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);
                }

                // The FTP section holds switches, triggers, paths and names, interval and suffix
                // choices, and credentials. Text fields carry maxlen 32.
                if (IAMFTPopts != null)
                {
                    descr = new SettingsItemDescription();
                    // The FTP switch and passive mode are independent checkboxes.
                    descr.Check = IAMFTPopts.FTPOn;
                    descr.name = "FTPOn";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Использовать FTP";
                    descr.enPath = "FTP.Use FTP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMFTPopts.FtpPassive;
                    descr.name = "PassiveFTP";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Пассивный режим FTP";
                    descr.enPath = "FTP.Passive FTP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMFTPopts.PeriodicEnabled;
                    descr.name = "FTPPeriodicOn";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Периодический режим";
                    descr.enPath = "FTP.Periodic mode";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The alarm-recording checkbox is keyed FTPAlarm and reads the FTPSave
                    // property.
                    descr.Check = IAMFTPopts.FTPSave;
                    descr.name = "FTPAlarm";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Запись по тревоге";
                    descr.enPath = "FTP.Record on alarm";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    // The audio trigger exists only on megapixel cameras, so FTPAudioTrigger is
                    // absent for other subtypes.
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        descr.Check = IAMFTPopts.AudioTrigger;
                        descr.name = "FTPAudioTrigger";
                        descr.group = "FTP.";
                        descr.ruPath = "FTP.Запись по звуку";
                        descr.enPath = "FTP.Record on audio";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);
                    }

                    descr = new SettingsItemDescription();
                    // The network-loss, motion and sensor triggers are plain booleans, exposed for
                    // every subtype.
                    descr.Check = IAMFTPopts.LossTrigger;
                    descr.name = "FTPNetworkTrigger";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Запись по потере сети";
                    descr.enPath = "FTP.Record on network loss";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMFTPopts.MotionTrigger;
                    descr.name = "FTPMotionTrigger";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Запись по детекции";
                    descr.enPath = "FTP.Record on detection";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMFTPopts.SensorTrigger;
                    descr.name = "FTPSensorTrigger";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Запись по сенсору";
                    descr.enPath = "FTP.Record on sensor";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The server address, path and file names all copy the device strings with
                    // maxlen 32.
                    descr.defstrval = IAMFTPopts.FtpUrl;
                    descr.maxlen = 32;
                    descr.name = "FTPUrl";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Адрес FTP сервера";
                    descr.enPath = "FTP.FTP server address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMFTPopts.FtpPath;
                    descr.maxlen = 32;
                    descr.name = "FTPPath";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Каталог для записи";
                    descr.enPath = "FTP.Recording path";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMFTPopts.FileName;
                    descr.maxlen = 32;
                    descr.name = "FTPFileName";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Имя файла записи";
                    descr.enPath = "FTP.Recording file name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The periodic recording has its own file name and directory, separate from
                    // the alarm recording above.
                    descr.defstrval = IAMFTPopts.PeriodImageName;
                    descr.maxlen = 32;
                    descr.name = "FTPPeriodicFileName";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Имя файла периодической записи";
                    descr.enPath = "FTP.Periodic recording file name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMFTPopts.PeriodPath;
                    descr.maxlen = 32;
                    descr.name = "FTPPeriodicPath";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Каталог для периодической записи";
                    descr.enPath = "FTP.Periodic recording path";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The send interval is shown as hours:minutes. TotalHours is truncated by the
                    // int cast, and Minutes is the minute component, unpadded. 90 minutes gives
                    // '1:30', 65 minutes gives '1:5', and 26 hours gives '26:0'.
                    descr.defstrval = (int)IAMFTPopts.SendInterval.TotalHours + ":" + IAMFTPopts.SendInterval.Minutes;
                    descr.maxlen = 32;
                    descr.name = "FTPPeriodicInterval";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Интервал периодической записи";
                    descr.enPath = "FTP.Periodic recording interval";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The file suffix codes 'date' and 'seq' are matched against FileSuffix. Any
                    // other value leaves selvalIndex unchanged.
                    descr.values = new string[] { "date", "seq" };
                    descr.name = "FTPSuffix";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Суффикс записи";
                    descr.enPath = "FTP.Record suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == IAMFTPopts.FileSuffix)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "always", "schedule" };
                    // ScheduledPeriod true selects 'schedule' at index 1, and false selects
                    // 'always' at index 0.
                    descr.selvalIndex = IAMFTPopts.ScheduledPeriod ? 1 : 0;
                    descr.name = "FTPPeriodicSchedule";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Расписание периодической записи";
                    descr.enPath = "FTP.Periodic record schedule";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Always", "Schedule" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "date", "seq" };
                    descr.name = "FTPPeriodicSuffix";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Суффикс периодических записей";
                    descr.enPath = "FTP.Periodic record suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    // The periodic suffix uses the same two codes, matched against PeriodSuffix.
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == IAMFTPopts.PeriodSuffix)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "jpeg", "mpeg4" };
                    // FtpVideo true selects 'mpeg4' at index 1, and false selects 'jpeg' at index
                    // 0. The localized names label them Image and Video.
                    descr.selvalIndex = IAMFTPopts.FtpVideo ? 1 : 0;
                    descr.name = "FTPImageMode";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Тип записей";
                    descr.enPath = "FTP.Record type";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Image", "Video" });
                    retList.Add(descr);

                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        descr.values = new string[] { "H264", "MPEG4" };
                        // FtpStream is used directly as the index: 0 for H264, 1 for MPEG4.
                        descr.selvalIndex = IAMFTPopts.FtpStream;
                        descr.name = "FTPVideoType";
                        descr.group = "FTP.";
                        descr.ruPath = "FTP.Формат видео";
                        descr.enPath = "FTP.Video format";
                        descr.type = SettingsItemTypes.Enumeration;
                        retList.Add(descr);
                    }

                    descr = new SettingsItemDescription();
                    // The FTP login and password are plain Str entries holding the device values,
                    // each limited to 32 characters.
                    descr.defstrval = IAMFTPopts.FtpUser;
                    descr.maxlen = 32;
                    descr.name = "FTPUser";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Имя пользователя FTP";
                    descr.enPath = "FTP.FTP login";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMFTPopts.FtpPsw;
                    descr.maxlen = 32;
                    descr.name = "FTPPwd";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Пароль FTP";
                    descr.enPath = "FTP.FTP password";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "always", "schedule" };
                    // ActionPeriod true selects 'schedule' at index 1, and false selects 'always'
                    // at index 0, the same mapping as the periodic schedule above.
                    descr.selvalIndex = IAMFTPopts.ActionPeriod ? 1 : 0;
                    descr.name = "FTPActionPeriod";
                    descr.group = "FTP.";
                    descr.ruPath = "FTP.Режим отправки по тревоге";
                    descr.enPath = "FTP.Send by alarm mode";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Always", "Schedule" });
                    retList.Add(descr);
                }

                // UPnP entries are absent for N1250, which skipped the query. The three ports
                // share the 1024–65535 range of the main HTTP port.
                if (IAMUPnPOpts != null)
                {
                    descr = new SettingsItemDescription();
                    descr.Check = IAMUPnPOpts.UpnpOpn;
                    descr.name = "UPNPOn";
                    descr.group = "UPNP.";
                    descr.ruPath = "UPnP.Использовать UPnP";
                    descr.enPath = "UPnP.Use UPnP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The NAT traversal flag is independent of the UPnP switch above.
                    descr.Check = IAMUPnPOpts.UpnpNatOpn;
                    descr.name = "UPNPNATOn";
                    descr.group = "UPNP.";
                    descr.ruPath = "UPnP.Проходить NAT";
                    descr.enPath = "UPnP.NAT traversal";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = IAMUPnPOpts.UpnpHTTP;
                    descr.name = "UPNPHTTPPort";
                    descr.group = "UPNP.";
                    descr.ruPath = "UPnP.Порт HTTP";
                    descr.enPath = "UPnP.HTTP Port";
                    descr.minval = 1024;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = IAMUPnPOpts.UpnpHTTPS;
                    descr.name = "UPNPHTTPSPort";
                    descr.group = "UPNP.";
                    descr.ruPath = "UPnP.Порт HTTPS";
                    descr.enPath = "UPnP.HTTPS Port";
                    descr.minval = 1024;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = IAMUPnPOpts.UpnpRTSP;
                    descr.name = "UPNPRTSPPort";
                    descr.group = "UPNP.";
                    descr.ruPath = "UPnP.Порт RTSP";
                    descr.enPath = "UPnP.RTSP Port";
                    descr.minval = 1024;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);
                }

                // The mail section covers switches, addresses, SMTP and POP credentials, message
                // text, triggers, suffixes, authorisation and periodic sending.
                if (IAMMailOpts != null)
                {
                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.MailEnabled;
                    descr.name = "MailOn";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.E-Mail вкл/выкл";
                    descr.enPath = "E-Mail.E-Mail on/off";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.MailOnAlarm;
                    descr.name = "MailAlarm";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Отправка по тревоге";
                    descr.enPath = "E-Mail.Send on alarm";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The attachment flag is a plain boolean next to the alarm-send flag.
                    descr.Check = IAMMailOpts.FileAttach;
                    descr.name = "MailFileAttach";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Вложение";
                    descr.enPath = "E-Mail.Attachment";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The sender, receiver, server and credential fields copy the device strings
                    // with maxlen 32.
                    descr.defstrval = IAMMailOpts.FromMailAddr;
                    descr.name = "Sender";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Адрес отправителя";
                    descr.enPath = "E-Mail.Sender address";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.ToMailAddr;
                    descr.maxlen = 32;
                    descr.name = "Receiver";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Адрес получателя";
                    descr.enPath = "E-Mail.Receiver address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.SmtpServer;
                    descr.name = "SMTPServer";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Адрес сервера SMTP";
                    descr.enPath = "E-Mail.SMTP server address";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The SMTP port allows 1–65535, so unlike the HTTP and RTSP ports it accepts
                    // values below 1024.
                    descr.defval = IAMMailOpts.SmtpPort;
                    descr.name = "SMTPPort";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Порт сервера SMTP";
                    descr.enPath = "E-Mail.SMTP server port";
                    descr.minval = 1;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.SmtpUser;
                    descr.maxlen = 32;
                    descr.name = "SMTPLogin";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Имя пользователя SMTP";
                    descr.enPath = "E-Mail.SMTP login";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.SmtpPassword;
                    descr.name = "SMTPPwd";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Пароль SMTP";
                    descr.enPath = "E-Mail.SMTP password";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The POP server and credentials appear whatever the authorisation mode. The
                    // MailAuthPOP entry below records whether POP is used.
                    descr.defstrval = IAMMailOpts.Pop3Server;
                    descr.name = "POPServer";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Адрес сервера POP";
                    descr.enPath = "E-Mail.POP server address";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.Pop3User;
                    descr.maxlen = 32;
                    descr.name = "POPLogin";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Имя пользователя POP";
                    descr.enPath = "E-Mail.POP login";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.Pop3Password;
                    descr.name = "POPPwd";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Пароль POP";
                    descr.enPath = "E-Mail.POP password";
                    descr.maxlen = 32;
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.SubjectMail;
                    descr.maxlen = 32;
                    descr.name = "MessageSubject";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Тема письма";
                    descr.enPath = "E-Mail.Message subject";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.TextMail;
                    // The message body allows 1024 characters, far more than the 32 used for the
                    // other mail text fields.
                    descr.maxlen = 1024;
                    descr.name = "Message";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Текст письма";
                    descr.enPath = "E-Mail.Message text";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.SSL;
                    descr.name = "SSLOn";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.SSL";
                    descr.enPath = "E-Mail.SSL";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    // The audio trigger for mail exists only on megapixel cameras, as in the FTP
                    // section.
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        descr.Check = IAMMailOpts.AudioTrigger;
                        descr.name = "MailAudioTrigger";
                        descr.group = "Mail.";
                        descr.ruPath = "E-Mail.Отправка почты по звуку";
                        descr.enPath = "E-Mail.Send mail on audio trigger";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);
                    }

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.LossTrigger;
                    descr.name = "MailNetworkTrigger";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Отправка почты по потере сети";
                    descr.enPath = "E-Mail.Send mail on network loss";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.MotionTrigger;
                    descr.name = "MailMotionTrigger";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Отправка почты по детекции";
                    descr.enPath = "E-Mail.Send mail on detection";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.SensorTrigger;
                    descr.name = "MailSensorTrigger";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Отправка почты по сенсору";
                    descr.enPath = "E-Mail.Send mail on sensor";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The video-recording flag for mail is a plain boolean.
                    descr.Check = IAMMailOpts.MailVideo;
                    descr.name = "MailVideo";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Записывать видео";
                    descr.enPath = "E-Mail.Record video";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.FileName;
                    descr.maxlen = 32;
                    descr.name = "MailFileName";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Имя файла записи";
                    descr.enPath = "E-Mail.Record file name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "date", "seq" };
                    descr.name = "MailSuffix";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Суффикс записи ";
                    descr.enPath = "E-Mail.Record suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    // The mail suffix codes are matched against FileSuffix with no break. An
                    // unknown value leaves the selection unchanged.
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == IAMMailOpts.FileSuffix)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // AuthMode is split into two checkboxes. Any value other than 'none' turns
                    // authorisation on, and only 'smtp-pop' also turns POP on. So 'none' gives off
                    // and off, 'smtp-pop' gives on and on, and any other mode, null included,
                    // gives on and off.
                    descr.Check = IAMMailOpts.AuthMode != "none";
                    descr.name = "MailAuthOn";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Авторизация ";
                    descr.enPath = "E-Mail.Authorisation";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.AuthMode == "smtp-pop";
                    descr.name = "MailAuthPOP";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Авторизация через POP";
                    descr.enPath = "E-Mail.POP authorisation";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "always", "schedule" };
                    // ActionPeriod true selects 'schedule' at index 1, and false selects 'always'
                    // at index 0.
                    descr.selvalIndex = IAMMailOpts.ActionPeriod ? 1 : 0;
                    descr.name = "MailActionPeriod";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Режим отправки по тревоге";
                    descr.enPath = "E-Mail.Send by alarm mode";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Always", "Schedule" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = IAMMailOpts.PeriodicEnabled;
                    descr.name = "MailPeriodicEnabled";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Отправка периодических записей";
                    descr.enPath = "E-Mail.Send periodic records";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "date", "seq" };
                    descr.name = "MailPeriodicSuffix";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Суффикс периодических записей";
                    descr.enPath = "E-Mail.Periodic records suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    // The periodic suffix is matched against PeriodicSuffix with the same two
                    // codes.
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == IAMMailOpts.PeriodicSuffix)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // Here ScheduledPeriod is a checkbox, whereas the FTP section presents its own
                    // ScheduledPeriod as an always/schedule enumeration.
                    descr.Check = IAMMailOpts.ScheduledPeriod;
                    descr.name = "MailScheduledPeriod";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Использовать периодическое расписание";
                    descr.enPath = "E-Mail.Use periodical schedule";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The mail interval uses the same hours:minutes text as the FTP interval. 90
                    // minutes gives '1:30'.
                    descr.defstrval = (int)IAMMailOpts.SendInterval.TotalHours + ":" + IAMMailOpts.SendInterval.Minutes;
                    descr.maxlen = 32;
                    descr.name = "MailSendInterval";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Интервал отправки почты";
                    descr.enPath = "E-Mail.Mail sending interval";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMMailOpts.PeriodicImageName;
                    descr.maxlen = 32;
                    descr.name = "MailPeriodicFileName";
                    descr.group = "Mail.";
                    descr.ruPath = "E-Mail.Имя файла периодической записи";
                    descr.enPath = "E-Mail.Periodical recording file name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);
                }

                // The date and time section exposes the DHCP time flag, the device clock, the NTP
                // servers, the update interval, the date format, the sync source and the time
                // zone.
                if (IAMTimeOpts != null)
                {
                    descr = new SettingsItemDescription();
                    descr.Check = IAMTimeOpts.UseDHCP;
                    descr.name = "DHCPTime";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Получать время по DHCP";
                    descr.enPath = "Date and time.Recieve time from DHCP";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The device date and time are turned into text with a parameterless ToString,
                    // and the result is stored as a Str entry.
                    descr.defstrval = IAMTimeOpts.Datetime.ToString();
                    descr.name = "DateTime";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Дата и время";
                    descr.enPath = "Date and time.Date and time";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The configured NTP server is limited to 32 characters.
                    descr.defstrval = IAMTimeOpts.TimeServer;
                    descr.maxlen = 32;
                    descr.name = "NTPServer";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Адрес сервера NTP";
                    descr.enPath = "Date and time.NTP server address";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = IAMTimeOpts.TempServer;
                    // The current-server entry is set with maxlen 0, unlike the 32 of the
                    // configured NTP server.
                    descr.maxlen = 0;
                    descr.name = "TempServer";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Текущий сервер NTP";
                    descr.enPath = "Date and time.Current NTP server";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The update interval options are '1' to '24', filled by shifting i down by
                    // one: slot 0 holds '1', and slot 23 holds '24'.
                    descr.values = new string[24];
                    descr.name = "UpdateInterval";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Частота обновления";
                    descr.enPath = "Date and time.Update interval";
                    descr.type = SettingsItemTypes.Enumeration;
                    for (int i = 1; i < 25; i++)
                        descr.values[i - 1] = i.ToString();

                    // A time of 23:59:59 stands for the 24 option and selects index 23. Otherwise
                    // the hour is matched as text: an hour of 6 selects index 5, whose value is
                    // '6'. An hour of 0 matches nothing and leaves selvalIndex unchanged.
                    if (IAMTimeOpts.UpdateInterval.Hour == 23 && IAMTimeOpts.UpdateInterval.Minute == 59 && IAMTimeOpts.UpdateInterval.Second == 59)
                        descr.selvalIndex = 23;
                    else
                        for (int i = 0; i < 24; i++)
                            if (descr.values[i] == IAMTimeOpts.UpdateInterval.Hour.ToString())
                            {
                                descr.selvalIndex = i;
                            }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[3] { "ymd", "mdy", "dmy" };
                    descr.name = "DateFormat";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Формат даты";
                    descr.enPath = "Date and time.Date format";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "yyyymmdd", "mmddyyyy", "ddmmyyyy" });
                    // The date format codes ymd, mdy and dmy are matched exactly against
                    // DateFormat. Their localized keys spell out the digit order.
                    for (int i = 0; i < 3; i++)
                        if (descr.values[i] == IAMTimeOpts.DateFormat)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The sync-source codes PC, NTP and None are labelled through the localized
                    // keys PC, NTP and No.
                    descr.values = new string[] { "PC", "NTP", "None" };
                    descr.name = "SyncSource";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Метод синхронизации";
                    descr.enPath = "Date and time.Sync method";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "PC", "NTP", "No" });
                    for (int i = 0; i < 2; i++)
                        if (descr.values[i] == IAMTimeOpts.SyncSource)
                            descr.selvalIndex = i;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The time zone values come from GetAvailableTimeZones. Each gets a
                    // localization key built from its position, 'GMT_0', 'GMT_1' and so on, so the
                    // key follows the array order rather than the zone text. The third zone
                    // returned gets 'GMT_2'.
                    descr.values = GetAvailableTimeZones();
                    descr.name = "NTPTimeZone";
                    descr.group = "Datetime.";
                    descr.ruPath = "Дата и время.Часовой пояс для NTP";
                    descr.enPath = "Date and time.NTP time zone";
                    descr.type = SettingsItemTypes.Enumeration;
                    string[] locvalnames = new string[descr.values.Length];
                    for (int i = 0; i < descr.values.Length; i++)
                        locvalnames[i] = "GMT_" + i;
                    descr.SetLocalizedValueNames(locvalnames);
                    // The configured time zone is matched exactly against the returned values,
                    // stopping at the first hit.
                    for (int i = 0; i < descr.values.Length; i++)
                        if (descr.values[i] == IAMTimeOpts.TimeZone)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);
                }

                // The user list is one Enumeration entry whose values encode each account as
                // username, password and level joined by colons. It sets no selvalIndex.
                if (IAMusers != null)
                {
                    descr = new SettingsItemDescription();
                    descr.name = "UserList";
                    descr.group = "Users.";
                    descr.ruPath = "Пользователи.Список пользователей";
                    descr.enPath = "Users.User list";
                    descr.type = SettingsItemTypes.Enumeration;
                    // The array is filled in two passes. The first counts the accounts that are
                    // not entirely blank, meaning name and password both empty, so the array is
                    // sized exactly. The second pass fills it in the same order.
                    int userscount = 0;
                    for (int i = 0; i < IAMusers.Count; i++)
                    {
                        // An account with an empty name but a password is still counted and
                        // becomes ':password:level'. Only the case where both are empty is
                        // skipped.
                        if ((IAMusers[i].Username == "") && (IAMusers[i].Password == ""))
                            continue;
                        userscount++;
                    }
                    descr.values = new string[userscount];
                    int userIndex = 0;
                    // The fill condition is the exact negation of the skip test above, so
                    // userIndex ends equal to userscount. For example, accounts admin/x,
                    // blank/blank and guest/blank give two values.
                    for (int i = 0; i < IAMusers.Count; i++)
                        if (IAMusers[i].Username != "" || IAMusers[i].Password != "")
                            descr.values[userIndex++] = IAMusers[i].Username + ":" + IAMusers[i].Password + ":" + IAMusers[i].Level;
                    retList.Add(descr);
                }

                // The RTP port range bounds differ by one: start 1024–65532 and end 1025–65535.
                // Nothing here compares the two current values with each other.
                if (IAMRTPOpts != null)
                {
                    descr = new SettingsItemDescription();
                    descr.defval = IAMRTPOpts.StartPort;
                    descr.name = "StartPort";
                    descr.group = "RTP.";
                    descr.ruPath = "RTP.Начало диапазона портов";
                    descr.enPath = "RTP.Port range beginning";
                    descr.minval = 1024;
                    descr.maxval = 65532;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = IAMRTPOpts.EndPort;
                    descr.name = "EndPort";
                    descr.group = "RTP.";
                    descr.ruPath = "RTP.Конец диапазона портов";
                    descr.enPath = "RTP.Port range end";
                    descr.minval = 1025;
                    descr.maxval = 65535;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    // The per-codec RTP entries exist only for megapixel cameras. Each codec gets
                    // a video port, an audio port, a TTL, a multicast flag and a multicast
                    // address.
                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        // The per-codec video and audio ports allow 0–65535.
                        descr.defval = IAMRTPOpts.VideoPort_H264;
                        descr.name = "VideoPort_H264";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Видео порт для H264";
                        descr.enPath = "RTP.H264 video port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defval = IAMRTPOpts.AudioPort_H264;
                        descr.name = "AudioPort_H264";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Аудио порт для H264";
                        descr.enPath = "RTP.H264 audio port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // TTL is bounded to 0–255, the range of the one-byte IP time-to-live
                        // field.
                        descr.defval = IAMRTPOpts.TTL_H264;
                        descr.name = "TTL_H264";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.TTL для H264";
                        descr.enPath = "RTP.TTL for H264 ";
                        descr.minval = 0;
                        descr.maxval = 255;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // The multicast flag and the address below are exposed together, whether
                        // multicast is on or not.
                        descr.Check = IAMRTPOpts.MulticastOn_H264;
                        descr.name = "MulticastOn_H264";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Мультикаст H264 вкл/выкл";
                        descr.enPath = "RTP.H264 multicast on/off";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defstrval = IAMRTPOpts.MulticastIP_H264;
                        descr.name = "MulticastIP_H264";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.IP адрес мультикаста H264";
                        descr.enPath = "RTP.H264 multicast IP address";
                        descr.maxval = 25;
                        descr.type = SettingsItemTypes.Str;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // The MPEG4 block repeats the H264 block with the MPEG4 properties.
                        descr.defval = IAMRTPOpts.VideoPort_MPEG4;
                        descr.name = "VideoPort_MPEG4";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Видео порт для MPEG4";
                        descr.enPath = "RTP.MPEG4 video port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defval = IAMRTPOpts.AudioPort_MPEG4;
                        descr.name = "AudioPort_MPEG4";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Аудио порт для MPEG4";
                        descr.enPath = "RTP.MPEG4 audio port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defval = IAMRTPOpts.TTL_MPEG4;
                        descr.name = "TTL_MPEG4";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.TTL для MPEG4";
                        descr.enPath = "RTP.TTL for MPEG4 ";
                        descr.minval = 0;
                        descr.maxval = 255;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.Check = IAMRTPOpts.MulticastOn_MPEG4;
                        descr.name = "MulticastOn_MPEG4";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Мультикаст MPEG4 вкл/выкл";
                        descr.enPath = "RTP.MPEG4 multicast on/off";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defstrval = IAMRTPOpts.MulticastIP_MPEG4;
                        descr.name = "MulticastIP_MPEG4";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.IP адрес мультикаста MPEG4";
                        descr.enPath = "RTP.MPEG4 multicast IP address";
                        descr.maxlen = 25;
                        descr.type = SettingsItemTypes.Str;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        // The MJPEG block repeats the same five entries for MJPEG.
                        descr.defval = IAMRTPOpts.VideoPort_MJPEG;
                        descr.name = "VideoPort_MJPEG";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Видео порт для MJPEG";
                        descr.enPath = "RTP.MJPEG video port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defval = IAMRTPOpts.AudioPort_MJPEG;
                        descr.name = "AudioPort_MJPEG";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Аудио порт для MJPEG";
                        descr.enPath = "RTP.MJPEG audio port";
                        descr.minval = 0;
                        descr.maxval = 65535;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defval = IAMRTPOpts.TTL_MJPEG;
                        descr.name = "TTL_MJPEG";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.TTL для MJPEG";
                        descr.enPath = "RTP.TTL for MJPEG ";
                        descr.minval = 0;
                        descr.maxval = 255;
                        descr.type = SettingsItemTypes.Integer;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.Check = IAMRTPOpts.MulticastOn_MJPEG;
                        descr.name = "MulticastOn_MJPEG";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.Мультикаст MJPEG вкл/выкл";
                        descr.enPath = "RTP.MJPEG multicast on/off";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);

                        descr = new SettingsItemDescription();
                        descr.defstrval = IAMRTPOpts.MulticastIP_MJPEG;
                        descr.name = "MulticastIP_MJPEG";
                        descr.group = "RTP.";
                        descr.ruPath = "RTP.IP адрес мультикаста MJPEG";
                        descr.enPath = "RTP.MJPEG multicast IP address";
                        descr.maxlen = 25;
                        descr.type = SettingsItemTypes.Str;
                        retList.Add(descr);
                    }
                }

                // OSDOn is nullable, and a missing value counts as on through ?? true. The other
                // nullable flags in this method default to false instead.
                if (IAMOSDOpts != null)
                {
                    descr = new SettingsItemDescription();
                    descr.Check = IAMOSDOpts.OSDOn ?? true;
                    descr.name = "OSDOn";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Использовать OSD";
                    descr.enPath = "OSD.Use OSD";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The date overlay flag is a plain boolean copied into a checkbox.
                    descr.Check = IAMOSDOpts.DateOn;
                    descr.name = "OSDDate";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Отображать дату";
                    descr.enPath = "OSD.Display date ";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The overlay title is free text with no maxlen.
                    descr.defstrval = IAMOSDOpts.Title;
                    descr.name = "Title";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Текст примечания";
                    descr.enPath = "OSD.Title text";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "top", "bottom" };
                    // PositionTop true selects 'top' at index 0, and false selects 'bottom' at
                    // index 1.
                    descr.selvalIndex = IAMOSDOpts.PositionTop ? 0 : 1;
                    descr.name = "OSDPosition";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Расположение";
                    descr.enPath = "OSD.Position";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Top", "Bottom" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "black", "white" };
                    descr.name = "OSDTextColor";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Цвет текста";
                    descr.enPath = "OSD.Text color";
                    // For the text colour, exactly 'black' selects index 0. Anything else, null
                    // included, selects white at index 1.
                    descr.selvalIndex = IAMOSDOpts.TColor == "black" ? 0 : 1;
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Black", "White" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The background colour is searched among three codes with a break. An unknown
                    // value leaves selvalIndex unchanged rather than defaulting to white.
                    descr.values = new string[] { "black", "white", "transparent" };
                    descr.name = "OSDBackColor";
                    descr.group = "OSD.";
                    descr.ruPath = "OSD.Цвет фона";
                    descr.enPath = "OSD.Background color";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Black", "White", "Transparent" });
                    for (int i = 0; i < 3; i++)
                        if (descr.values[i] == IAMOSDOpts.BColor)
                        {
                            descr.selvalIndex = i;
                            break;
                        }
                    retList.Add(descr);
                }

                // Schedule entries pass the CamSchedule object through varObj instead of a text or
                // number value. This block repeats the IsN37210Group test used when the schedules
                // were fetched, and each entry is added only when its fetch returned non-null.
                if (!IsN37210Group)
                {
                    if (FTPASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = FTPASSched;
                        descr.name = "FTPAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание записи на FTP по тревоге";
                        descr.enPath = "Schedule.FTP alarm recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (FTPAPSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = FTPAPSched;
                        descr.name = "FTPAlarmPeriodSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание периодической записи на FTP";
                        descr.enPath = "Schedule.FTP periodical recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (SMTPASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = SMTPASSched;
                        descr.name = "SMTPAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание отправки по SMTP по тревоге";
                        descr.enPath = "Schedule.SMTP alarm sending schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (SMTPAPSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = SMTPAPSched;
                        descr.name = "SMTPAlarmPeriodSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание периодической отправки по SMTP";
                        descr.enPath = "Schedule.SMTP periodical sending schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (AlarmOutSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = AlarmOutSched;
                        descr.name = "AlarmOutSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание тревожного выхода";
                        descr.enPath = "Schedule.Alarm out schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (AlarmOutTimerSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = AlarmOutTimerSched;
                        descr.name = "AlarmOutTimerSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание таймера тревожного выхода";
                        descr.enPath = "Schedule.Alarm out timer schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (HTTPEventASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = HTTPEventASSched;
                        descr.name = "HTTPEventAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание HTTP события";
                        descr.enPath = "Schedule.HTTP event schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }
                }

                // The network-storage schedules are fetched here rather than with the others. The
                // condition is the subtype test from the network-storage query above, combined
                // with CamModel.In over the same three model constants.
                if (cameraSubtype == CameraSubtype.Megapixel || CamModel.In(N1251, N1001, N6602))
                {
                    // Both record schedules are fetched before either is checked. A failure in
                    // either query aborts the template through the general catch.
                    CamSchedule recASSched = GetSchedule(ScheduleTypes.RecordAlarmSend);
                    CamSchedule recRSched = GetSchedule(ScheduleTypes.RecordRecordSend);

                    if (recASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = recASSched;
                        descr.name = "RecordAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание записи на сетевой диск по тревоге";
                        descr.enPath = "Schedule.Network storage alarm recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (recRSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = recRSched;
                        descr.name = "RecordRecordSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание периодической записи на сетевой диск";
                        descr.enPath = "Schedule.Network storage periodical recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }
                }
                // The memory card and LED schedules need a megapixel camera outside the
                // IsN37210Group group. The three are fetched first and then added only when they
                // are non-null.
                if (cameraSubtype == CameraSubtype.Megapixel && !IsN37210Group)
                {
                    CamSchedule memASSched = GetSchedule(ScheduleTypes.MemoryAlarmSend);
                    CamSchedule memPSched = GetSchedule(ScheduleTypes.MemoryPeriodicalSend);
                    CamSchedule LEDASSched = GetSchedule(ScheduleTypes.LEDAlarmSend);

                    if (memASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = memASSched;
                        descr.name = "MemoryAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание записи на карту памяти по тревоге";
                        descr.enPath = "Schedule.Memory card alarm recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (memPSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = memPSched;
                        descr.name = "MemoryPeriodicalSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание периодической записи на карту памяти";
                        descr.enPath = "Schedule.Memory card periodical recording schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }

                    if (LEDASSched != null)
                    {
                        descr = new SettingsItemDescription();
                        descr.varObj = LEDASSched;
                        descr.name = "LEDAlarmSendSchedule";
                        descr.group = "Schedule.";
                        descr.ruPath = "Расписание.Расписание тревоги светодиодов";
                        descr.enPath = "Schedule.LED alarm schedule";
                        descr.type = SettingsItemTypes.Schedule;
                        retList.Add(descr);
                    }
                }

                // The network storage section appears only when NRSOpts was fetched and non-null,
                // that is for megapixel cameras or the listed models.
                if (NRSOpts != null)
                {
                    descr = new SettingsItemDescription();
                    // The storage switch and the alarm, video and record flags are plain booleans.
                    descr.Check = NRSOpts.On;
                    descr.name = "NetStorEnabled";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Использовать сетевой диск";
                    descr.enPath = "Network storage.Use network storage";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = NRSOpts.AlarmReact;
                    descr.name = "NetStorAlarm";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись по тревоге";
                    descr.enPath = "Network storage.Record on alarm";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = NRSOpts.VideoRecord;
                    descr.name = "NetStorVideo";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись видео";
                    descr.enPath = "Network storage.Video recording";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = NRSOpts.RecordEnabled;
                    descr.name = "NetStorRecord";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись";
                    descr.enPath = "Network storage.Recording";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "always", "period" };
                    // Periodical true selects 'period' at index 1, and false selects 'always' at
                    // index 0.
                    descr.selvalIndex = NRSOpts.Periodical ? 1 : 0;
                    descr.name = "NetStorPeriodical";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись по тревоге периодами";
                    descr.enPath = "Network storage.Periodical alarm recording";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "Always", "Schedule" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "always", "period" };
                    descr.selvalIndex = NRSOpts.RecordPeriodical ? 1 : 0;
                    descr.name = "NetStorRecordPeriodical";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись периодами";
                    descr.enPath = "Network storage.Periodical recording";
                    descr.type = SettingsItemTypes.Checkbox;
                    descr.SetLocalizedValueNames(new string[] { "Always", "Schedule" });
                    retList.Add(descr);

                    if (cameraSubtype == CameraSubtype.Megapixel)
                    {
                        descr = new SettingsItemDescription();
                        // The audio trigger for network storage exists only on megapixel cameras.
                        descr.Check = NRSOpts.AlarmAudio;
                        descr.name = "NetStorAudio";
                        descr.group = "NetStorage.";
                        descr.ruPath = "Сетевой диск.Запись по звуку";
                        descr.enPath = "Network storage.Record on audio trigger";
                        descr.type = SettingsItemTypes.Checkbox;
                        retList.Add(descr);
                    }

                    descr = new SettingsItemDescription();
                    // The network-loss entry reads the AlarmBuffer property.
                    descr.Check = NRSOpts.AlarmBuffer;
                    descr.name = "NetStorLoss";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись по потере сети";
                    descr.enPath = "Network storage.Record on network loss";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = NRSOpts.AlarmSensor;
                    descr.name = "NetStorSensor";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись по сенсору";
                    descr.enPath = "Network storage.Record on sensor";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.Check = NRSOpts.AlarmMotion;
                    descr.name = "NetStorMotion";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Запись по детектору";
                    descr.enPath = "Network storage.Record on detector";
                    descr.type = SettingsItemTypes.Checkbox;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "cifs", "nfs" };
                    // Exactly 'cifs' selects index 0. Any other file-system text, null included,
                    // selects 'nfs' at index 1.
                    descr.selvalIndex = NRSOpts.FsType == "cifs" ? 0 : 1;
                    descr.name = "FSType";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Тип сетевой ФС";
                    descr.enPath = "Network storage.Network FS type";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "WindowsNet", "UnixNet" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The storage path, login, password and file names are free text with no
                    // maxlen.
                    descr.defstrval = NRSOpts.Path;
                    descr.name = "NetStorPath";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Каталог на сетевом диске";
                    descr.enPath = "Network storage.Network storage directory";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = NRSOpts.Workgroup;
                    descr.name = "NetStorWorkgroup";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Имя пользователя сетевого диска";
                    descr.enPath = "Network storage.Network storage login";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = NRSOpts.Login;
                    descr.name = "NetStorLogin";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Имя пользователя сетевого диска";
                    descr.enPath = "Network storage.Network storage login";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = NRSOpts.Password;
                    descr.name = "NetStorPass";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Пароль сетевого диска";
                    descr.enPath = "Network storage.Network storage password";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = NRSOpts.AlarmFile;
                    descr.name = "NetStorAlarmFile";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Имя записи по тревоге";
                    descr.enPath = "Network storage.Alarm record name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "date", "seq" };
                    // Exactly 'date' selects index 0. Anything else selects 'seq' at index 1.
                    descr.selvalIndex = NRSOpts.AlarmSuffix == "date" ? 0 : 1;
                    descr.name = "NetStorAlarmSuffix";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Суффикс записи по тревоге";
                    descr.enPath = "Network storage.Alarm record suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defstrval = NRSOpts.RecordFile;
                    descr.name = "NetStorRecordName";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Имя записи";
                    descr.enPath = "Network storage.Record name";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[] { "date", "seq" };
                    // The record suffix follows the same rule as the alarm suffix: only the exact
                    // text 'date' selects index 0.
                    descr.selvalIndex = NRSOpts.RecordSuffix == "date" ? 0 : 1;
                    descr.name = "NetStorRecordSuffix";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Суффикс записей";
                    descr.enPath = "Network storage.Record suffix";
                    descr.type = SettingsItemTypes.Enumeration;
                    descr.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNumber" });
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.values = new string[12];
                    descr.name = "NetStorRecordTime";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Длительность записи";
                    descr.enPath = "Network storage.Record length";
                    descr.type = SettingsItemTypes.Enumeration;                    
                    // The record length options are multiples of five from 5 to 60, built and
                    // matched in one loop. The value is (i+1)*5, so a RecordTime of 15 matches at
                    // i = 2. A time that is not such a multiple leaves selvalIndex unchanged.
                    for (int i = 0; i < 12; i++)
                    {
                        descr.values[i] = ((i + 1) * 5).ToString();
                        if (descr.values[i] == NRSOpts.RecordTime.ToString())
                        {
                            descr.selvalIndex = i;
                        }
                    }
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The total records size is bounded to 1–100, and the single record size to
                    // 1–50.
                    descr.defval = Convert.ToInt32(NRSOpts.RecordFullSize);
                    descr.name = "NetStorAllRecordsSize";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Общий размер записей";
                    descr.enPath = "Network storage.Total records size";
                    descr.minval = 1;
                    descr.maxval = 100;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = NRSOpts.RecordSize;
                    descr.name = "NetStorRecordSize";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Размер записи";
                    descr.enPath = "Network storage.Record size";
                    descr.minval = 1;
                    descr.maxval = 50;
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The pre-alarm, post-alarm and interval values are Integer entries with no
                    // bounds.
                    descr.defval = NRSOpts.PreAlarm;
                    descr.name = "NetStorPreAlarm";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Предбуфер записи";
                    descr.enPath = "Network storage.PreAlarm";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = NRSOpts.PostAlarm;
                    descr.name = "NetStorPostAlarm";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Постбуфер записи";
                    descr.enPath = "Network storage.PostAlarm";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    descr.defval = NRSOpts.Interval;
                    descr.name = "NetStorInterval";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Интервал";
                    descr.enPath = "Network storage.Interval";
                    descr.type = SettingsItemTypes.Integer;
                    retList.Add(descr);

                    descr = new SettingsItemDescription();
                    // The trigger condition is passed through as the device's text, not split into
                    // choices.
                    descr.defstrval = NRSOpts.TriggerCondition;
                    descr.name = "NetStorTriggerCondition";
                    descr.group = "NetStorage.";
                    descr.ruPath = "Сетевой диск.Условие срабатывания события";
                    descr.enPath = "Network storage.Trigger Condition";
                    descr.type = SettingsItemTypes.Str;
                    retList.Add(descr);
                }

                // The memory card entries use object initializers, and each one is added only when
                // the device supplied that field. A card config with every field null adds
                // nothing.
                if (IAMMCOpts != null)
                {
                    if (IAMMCOpts.Enabled.HasValue)
                    {
                        // The bool cast is reached only after HasValue is true.
                        retList.Add(new SettingsItemDescription
                        {
                            Check = (bool)IAMMCOpts.Enabled,
                            name = "MemoryCardEnabled",
                            group = "MemoryCard.",
                            ruPath = "Карта памяти. Доступность карты памяти",
                            enPath = "Memory card. MemoryCard Enabled",
                            type = SettingsItemTypes.Checkbox
                        });
                    }
                    if (IAMMCOpts.PreAlarm.HasValue)
                    {
                        // The pre-alarm and post-alarm values are nullable numbers converted with
                        // Convert.ToInt32, and each is added only when present.
                        retList.Add(new SettingsItemDescription
                        {
                            defval = Convert.ToInt32(IAMMCOpts.PreAlarm),
                            name = "MemoryCardPreAlarm",
                            group = "MemoryCard.",
                            ruPath = "Карта памяти. Размер буфера предзаписи на карту памяти",
                            enPath = "Memory card. MemoryCard PreAlarm",
                            type = SettingsItemTypes.Integer
                        });
                    }
                    if (IAMMCOpts.PostAlarm.HasValue)
                    {
                        retList.Add(new SettingsItemDescription
                        {
                            defval = Convert.ToInt32(IAMMCOpts.PostAlarm),
                            name = "MemoryCardPostAlarm",
                            group = "MemoryCard.",
                            ruPath = "Карта памяти. Размер буфераа постзаписи на карту памяти",
                            enPath = "Memory card. MemoryCard PostAlarm",
                            type = SettingsItemTypes.Integer
                        });
                    }
                    if (IAMMCOpts.Overwrite != null)
                    {
                        // Overwrite is converted with Convert.ToString and offered as free text,
                        // not as a checkbox or a choice.
                        retList.Add(new SettingsItemDescription
                        {
                            defstrval = Convert.ToString(IAMMCOpts.Overwrite),
                            name = "MemoryCardOverwrite",
                            group = "MemoryCard.",
                            ruPath = "Карта памяти. Статус перезаписи файлов при заполнении карты памяти",
                            enPath = "Memory card. MemoryCard Overwrite",
                            type = SettingsItemTypes.Str
                        });
                    }
                }


                // The notification section copies On directly, while DHCP, Manual and PPPOE are
                // nullable and default to unchecked.
                if (IAMNotifyOpts != null)
                {

                    retList.Add(new SettingsItemDescription
                    {
                        Check = IAMNotifyOpts.On,
                        name = "NotifyOn",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Уведомление вкл/выкл",
                        enPath = "IP notification.Notify on/off",
                        type = SettingsItemTypes.Checkbox
                    });

                    retList.Add(new SettingsItemDescription
                    {
                        Check = IAMNotifyOpts.DHCP ?? false,
                        name = "NotifyDHCP",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Уведомлять о DHCP",
                        enPath = "IP notification.Notify on DHCP",
                        type = SettingsItemTypes.Checkbox
                    });

                    retList.Add(new SettingsItemDescription
                    {
                        Check = IAMNotifyOpts.Manual ?? false,
                        name = "NotifyManual",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Уведомлять о ручной смене IP",
                        enPath = "IP notification.Notify on manual IP change",
                        type = SettingsItemTypes.Checkbox
                    });

                    retList.Add(new SettingsItemDescription
                    {
                        Check = IAMNotifyOpts.PPPOE ?? false,
                        name = "NotifyPPPoE",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Уведомлять о PPPoE",
                        enPath = "IP notification.Notify on PPPoE",
                        type = SettingsItemTypes.Checkbox
                    });

                    // The receiver address allows 100 characters, and the message and subject
                    // allow 250 each.
                    retList.Add(new SettingsItemDescription
                    {
                        defstrval = IAMNotifyOpts.ToAddr,
                        name = "NotifyToAddr",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Адрес получателя",
                        enPath = "IP notification.Receiver address",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    retList.Add(new SettingsItemDescription
                    {
                        defstrval = IAMNotifyOpts.Message,
                        name = "NotifyMessage",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Текст уведомления",
                        enPath = "IP notification.Notification message",
                        maxlen = 250,
                        type = SettingsItemTypes.Str
                    });

                    retList.Add(new SettingsItemDescription
                    {
                        defstrval = IAMNotifyOpts.Subject,
                        name = "NotifySubject",
                        group = "IPNotify.",
                        ruPath = "IP-уведомление.Тема уведомления",
                        enPath = "IP notification.Notification subject",
                        maxlen = 250,
                        type = SettingsItemTypes.Str
                    });
                }

                // The camera title is added after every optional section and outside their null
                // checks, so it is the last entry of every completed list. Its value comes from
                // DeviceName, not from a query made in this method.
                descr = new SettingsItemDescription();
                descr.defstrval = DeviceName;
                descr.name = "CameraTitle";
                descr.group = "System.";
                descr.ruPath = "Системные.Имя камеры";
                descr.enPath = "Systeme.camera name";
                descr.type = SettingsItemTypes.Str;
                retList.Add(descr);



            }
            catch (ThreadAbortException)
            {
                // Thread aborts are rethrown unchanged, so they are never turned into a template
                // error. This clause has to come before the Exception clause, because C# rejects a
                // specific catch placed after a more general one.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, whether from a device query, a cast, a Split on a null list
                // or an index lookup, is wrapped together with the connection string. Callers
                // therefore see one exception type, with the original passed along.
                throw new CameraTemplateGettingException(conString, ex);
            }
            // Reached only when the whole try body succeeded. The list is returned in the order
            // its entries were added.
            return retList;
        }
    }
}
