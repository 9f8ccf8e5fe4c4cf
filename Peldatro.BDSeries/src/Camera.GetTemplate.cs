/*
 * Builds the administrator-only settings template for a BD-series camera. The template is a flat
 * list of SettingsItemDescription entries, each holding a machine name, a group prefix, Russian
 * and English display paths, a control type, and the camera's current value or selected index.
 * GetTemplate first settles the caller's security level. It then clones the cached settings and
 * calls each Get...Config method (network, FTP, mail, time, RTP, users, OSD, events, plus UPnP and
 * schedule for most models). Next it walks fixed sections in order, appending entries whose
 * presence, option lists and numeric ranges depend on the CamModel string and flags such as IsNSX.
 * Any exception raised while building is wrapped in CameraTemplateGettingException.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Peldatro.AudioVideoFormats;
using Peldatro.MotionDetection;
using Peldatro.NetworkDeviceInfo;
using System.Runtime.Serialization;
using Peldatro.Camera;
using System.Linq;
using VideoSource;

namespace Peldatro.BDSeries
{
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
        /// <summary>
        /// Entries come out in a fixed section order: Connection, Video, Image, FTP, Mail, Time,
        /// Users, RTP, OSD, UPnP, Events, Schedule, and last the camera title. Many entries appear
        /// or vanish by model, so positions in the returned list differ from camera to camera. The
        /// literal name string of each entry is the only key that stays the same across models.
        /// </summary>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // The security level is cached in a field, and GetUserSecurityLevel is called only
            // while that field still holds Unknown. After the first lookup succeeds, later calls
            // on the same Camera reuse the stored level without asking again.
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = GetUserSecurityLevel();
            }


            // This check runs before the try block. A caller below Administrator therefore gets
            // PermissionRestrictionException directly, not wrapped in
            // CameraTemplateGettingException. None of the configuration calls below run in that
            // case, so a refused request costs only the security-level lookup.
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                throw new PermissionRestrictionException(_conString, securityLevel);
            }

            // List.Add stores the reference it is given, not a snapshot. So desc, the scratch
            // variable, must point at a fresh SettingsItemDescription before each entry is filled.
            // Reusing one object across two Add calls would leave two list slots pointing at the
            // same, last-written entry.
            List<SettingsItemDescription> template = new List<SettingsItemDescription>();
            SettingsItemDescription desc = null;

            // One try covers every fetch and every entry up to the camera title. A failure
            // anywhere aborts the whole template: the caller never receives a partial list, only
            // the wrapped exception from the catch at the end.
            try
            {

                // Video values are read from cs, the result of currentSettings.Clone(), not from
                // currentSettings itself. The cast to BDSettingsContainer assumes the clone has
                // that type. An InvalidCastException here is wrapped by the outer catch like any
                // other failure.
                BDSettingsContainer cs = (BDSettingsContainer)currentSettings.Clone();


                // imgs and curVS come from the cloned container. The Image section tests imgs and
                // the Video section tests curVS for null, so either can be missing without
                // stopping the rest of the template.
                BDSeriesImageSettings imgs = (BDSeriesImageSettings)cs.ImageSettings; //getimagesettings
                BDSeriesVideoSettings curVS = cs.BDVideoSettings; //getbdvideosettings
                // The Get...Config calls run one after another before any entry is built, so a
                // throw from any of them fails the template before a single entry exists. Where a
                // section below is wrapped in a null test of its object, a null result only
                // removes that section's entries.
                IAMNetworkOptions nw = GetNetworkConfig();
                FtpOptions ftp = GetFTPConfig();
                MailOptions mail = GetMailConfig();
                TimeOptions time = GetTimeConfig();
                RTPOptions rtp = GetRTPConfig();
                List<UserOptions> users = GetUserConfig();
                OSDOptions osd = GetNOSDConfig();
                EventIOptions eventIO = GetEventConfig();
                
                // UPnP is fetched only when the model string does not contain "BD75" anywhere;
                // this is a substring test. Otherwise upnpOptions stays null and the UPnP section
                // near the end adds nothing.
                UPNPOptions upnpOptions = null;
                if (!CamModel.Contains("BD75"))
                    upnpOptions = GetUPNPConfig();

                // The schedule test is an exact comparison with BD75_5, unlike the substring test
                // just above. A model whose name merely contains BD75 can still reach GetSchedule,
                // while exact BD75_5 never does and gets no Schedule entry.
                CamSchedule Schedule = null;
                if (CamModel != BD75_5)
                    Schedule = GetSchedule();


                // GetLocalizedText is set through the type name, so it is a static member shared
                // by every SettingsItemDescription in the process, not just this template's
                // entries. It is assigned here, before the first SetLocalizedValueNames call
                // below.
                SettingsItemDescription.GetLocalizedText = Messages.ResourceManager.GetString;

                #region "Подключение: CONNECTION"

                // All fifteen Connection entries need a non-null network config and share the
                // group "Connection.". The same field-to-type pairing holds through the whole
                // method: Checkbox uses Check, Str uses defstrval, Integer uses defval with minval
                // and maxval, and Enumeration uses values with selvalIndex.
                if (nw != null)
                {
                    // network
                    desc = new SettingsItemDescription();
                    desc.Check = nw.DHCPOn;
                    // name is the machine key for the entry. group is the section prefix ending in
                    // a dot. ruPath and enPath repeat the section title, a dot, then the item
                    // label in each language. Every entry in the method follows this layout.
                    desc.name = "DHCPOn";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.DHCP вкл/выкл";
                    desc.enPath = "Connection.DHCP on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // IP, mask, gateway and both DNS entries are plain strings with no maxlen
                    // assigned. The text held by the network config is passed through unchanged;
                    // no address format is checked in this method.
                    desc.defstrval = nw.IP;
                    desc.name = "IP";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.IP адрес";
                    desc.enPath = "Connection.IP address";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.Subnet;
                    desc.name = "Mask";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Маска подсети";
                    desc.enPath = "Connection.Subnet";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);


                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.Gateway;
                    desc.name = "Gateway";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Шлюз";
                    desc.enPath = "Connection.Gateway";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.DNS;
                    desc.name = "DNS";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Предпочитаемый DNS";
                    desc.enPath = "Connection.Primary DNS";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.DNS2;
                    desc.name = "DNS2";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Альтернативный DNS";
                    desc.enPath = "Connection.Secondary DNS";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // DDNSOn is a checkbox, separate from the provider, domain, user name and
                    // password entries that follow. Those entries are added whether the flag is on
                    // or off.
                    desc.Check = nw.DDNSOn;
                    desc.name = "DDNSOn";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.DDNS вкл/выкл";
                    desc.enPath = "Connection.DDNS on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The provider list is the two exact strings that nw.DDNSProvider is compared
                    // with. SetLocalizedValueNames receives display keys in the same index order,
                    // so values[i] and its label stay paired.
                    desc.values = new string[2];
                    desc.values[0] = "DynDNS.org(Dynamic)";
                    desc.values[1] = "DynDNS.org(Custom)";
                    desc.SetLocalizedValueNames(new string[] { "DDNSDynamic", "DDNSCustom" });

                    // Index 0 is the fallback: if nw.DDNSProvider matches neither string,
                    // "DynDNS.org(Dynamic)" is preselected. The loop has no break, but the two
                    // strings differ, so at most one assignment happens.
                    desc.selvalIndex = 0;
                    for (int i = 0; i < desc.values.Length; i++)
                    {
                        if (desc.values[i] == nw.DDNSProvider)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "DDNSProvider";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.DDNS провайдер";
                    desc.enPath = "Connection.DDNS provider";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // Domain, user name and password all allow 100 characters, the same maxlen as
                    // the provider entry. The DDNS password is carried in defstrval as plain text,
                    // like every other string entry in the method.
                    desc.defstrval = nw.DDNSDomainName;
                    desc.name = "DomainName";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Домен DDNS";
                    desc.enPath = "Connection.DDNS domain";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.DDNSRegname;
                    desc.name = "RegName";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Имя пользователя DDNS";
                    desc.enPath = "Connection.DDNS user name";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.DDNSPass;
                    desc.name = "RegPwd";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Пароль DDNS";
                    desc.enPath = "Connection.DDNS password";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The HTTP port range 1..65535 is the full TCP port range without 0. Example:
                    // a stored WebPort of 80 becomes defval 80 within those bounds.
                    desc.defval = nw.WebPort;
                    desc.name = "WebPort";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Порт HTTP";
                    desc.enPath = "Connection.HTTP порт";
                    desc.minval = 1;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);


                    desc = new SettingsItemDescription();
                    // The three PPPoE entries (login, password, IP) are built from nw fields in
                    // the same way as the DDNS strings. They are added whatever the DHCP and DDNS
                    // checkboxes hold.
                    desc.defstrval = nw.PPPOELogin;
                    desc.name = "PPPOELogin";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Логин PPPoE";
                    desc.enPath = "Connection.PPPoE login";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.PPPOEPwd;
                    desc.name = "PPPOEPwd";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.Пароль PPPoE";
                    desc.enPath = "Connection.PPPoE password";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = nw.PPPOEIP;
                    desc.name = "PPPOEIP";
                    desc.group = "Connection.";
                    desc.ruPath = "Подключение.IP-адрес PPPoE";
                    desc.enPath = "Connection.PPPoE IP address";
                    desc.maxlen = 0;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);
                }

                #endregion  «CONNECTION"

                #region "Видео": VIDEO

                // The whole Video block depends on curVS, including audio, frame-rate, exposure,
                // white-balance, IR and compression entries. When it is null none of them appear,
                // but Image, FTP and the later sections still do.
                if (curVS != null)
                {
                    // resolutions maps a key to the resolution strings offered under it. In the
                    // first pass the keys are codec names, only ever "h264" or "jpeg". In the
                    // fallback pass they become each profile's Uri.
                    Dictionary<string, string[]> resolutions = new Dictionary<string, string[]>();
                    bool isInvalidProfiles = false;
                    // This inner try turns any problem while reading the profiles into
                    // isInvalidProfiles = true, without aborting the template. That covers missing
                    // keys, duplicate keys and exceptions thrown inside the profile objects.
                    try
                    {
                        if(Profiles != null)
                        {
                            var TVSys = curVS.TVSystem;
                            foreach (var Profile in Profiles)
                            {
                                // Dictionary.Add throws ArgumentException on a duplicate key, so
                                // two H264 profiles, or two MJPEG ones, land in the catch and
                                // trigger the fallback. H264 strings come from GetResolutionString
                                // and MJPEG strings from GetMJPEGrResolutionString. Profiles of
                                // any other format add nothing.
                                if (Profile.VideoFormat == StreamFormat.H264)
                                    resolutions.Add("h264", Profile.AvailableResolutions.Select(res => res.GetResolutionString()).ToArray());
                                else if (Profile.VideoFormat == StreamFormat.MJPEG)
                                    resolutions.Add("jpeg", Profile.AvailableResolutions.Select(res => res.GetMJPEGrResolutionString()).ToArray());
                            }
                        }

                       // The indexer throws KeyNotFoundException when a codec key is absent. A
                       // camera lacking either an H264 or an MJPEG profile therefore also reaches
                       // the catch. An empty array for either codec sets the flag directly.
                       // Example: H264 with three sizes and MJPEG with none gives
                       // isInvalidProfiles = true.
                       if (Profiles == null || resolutions["jpeg"].Count() == 0 || resolutions["h264"].Count() == 0)
                        {
                            isInvalidProfiles = true;
                        }
                    }
                    catch
                    {
                        // The exception object is discarded here. Its only effect is to select the
                        // Uri-keyed fallback below, or, when Profiles is null, to leave an empty
                        // map.
                        isInvalidProfiles = true;
                    }

                    // The fallback needs a non-null Profiles list. When Profiles is null the map
                    // stays empty, since the first pass never ran, and none of the resolution
                    // entries below are added.
                    if (isInvalidProfiles && Profiles != null)
                    {//fallback - if platform videosource cannot detect resolutions for each profile
                        // The first pass may have added "h264" before failing on "jpeg". Clearing
                        // first stops those codec-keyed arrays from mixing with, or colliding
                        // with, the Uri-keyed entries added next.
                        resolutions.Clear();
                        foreach (BDProfileInfo bdprofile in Profiles)
                        {
                            // Each profile is cast to BDProfileInfo and keyed by its Uri, with
                            // strings from GetFFmpegResolutionString. Two profiles sharing a Uri
                            // make Add throw here, outside the inner try, and the outer catch then
                            // fails the template.
                            resolutions.Add(bdprofile.Uri, bdprofile.AvailableResolutions.Select(res => res.GetFFmpegResolutionString()).ToArray());
                        }
                    }
                     

                    // After the fallback, "h264" exists only if some profile's Uri is exactly
                    // "h264". So this entry can be absent even on a camera that streams H264.
                    if (resolutions.ContainsKey("h264"))
                    {
                        desc = new SettingsItemDescription();
                        // For models whose name contains BD2070, "1920x1080" is appended when the
                        // current profile lists no resolution of height 1080. Example:
                        // {"1280x720","640x360"} becomes {"1280x720","640x360","1920x1080"}. The
                        // test reads curVS.Profiles.Current, not the profile these strings came
                        // from.
                        if(CamModel.Contains(BD2070))
                        {
                            if (!curVS.Profiles.Current.AvailableResolutions.Any(res => res.Height == 1080))
                            {
                                var tempResolutions = resolutions["h264"];
                                // A new array one element longer receives the copy, and the extra
                                // size goes into its last slot. The array stored in resolutions is
                                // never written to, so later lookups of the same key see the
                                // device list unchanged.
                                desc.values = new string[tempResolutions.Length + 1];
                                Array.Copy(tempResolutions, desc.values, tempResolutions.Length);
                                desc.values[desc.values.Length - 1] = "1920x1080";
                            }
                            else
                            {
                                // Without the append, desc.values and the map entry refer to the
                                // same array object. Writing into desc.values later would also
                                // change resolutions["h264"].
                                desc.values = resolutions["h264"];
                            }
                        }
                        else
                        desc.values = resolutions["h264"];

                        // selvalIndex starts at 0, so a current resolution not in the list
                        // preselects the first size. The break keeps the first exact match if a
                        // size string appears twice.
                        desc.selvalIndex = 0;
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            // This is an exact string comparison. cs.ResolutionRepresentation_H264
                            // must be formatted like the strings produced for this map
                            // (GetResolutionString, or GetFFmpegResolutionString after the
                            // fallback), or nothing is selected beyond index 0.
                            if (desc.values[i] == cs.ResolutionRepresentation_H264)
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "Resolution_H264";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Разрешение H264";
                        desc.enPath = "Video.H264 resolution";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // The MJPEG entry mirrors the H264 one. It reads the "jpeg" key, applies the
                    // same BD2070 1080 append rule, and matches against
                    // cs.ResolutionRepresentation_MJPEG.
                    if (resolutions.ContainsKey("jpeg"))
                    {
                        desc = new SettingsItemDescription();
                        if (CamModel.Contains(BD2070))
                        {
                            if (!curVS.Profiles.Current.AvailableResolutions.Any(res => res.Height == 1080))
                            {
                                var tempResolutions = resolutions["jpeg"];
                                desc.values = new string[tempResolutions.Length + 1];
                                Array.Copy(tempResolutions, desc.values, tempResolutions.Length);
                                desc.values[desc.values.Length - 1] = "1920x1080";
                            }
                            else
                            {
                                desc.values = resolutions["jpeg"];
                            }
                        }
                        else
                        desc.values = resolutions["jpeg"];

                        // As for H264, index 0 is the fallback and the break keeps the first
                        // match. Example: a representation equal to the second listed size gives
                        // selvalIndex 1.
                        desc.selvalIndex = 0;
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i] == cs.ResolutionRepresentation_MJPEG)
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "Resolution_MJPEG";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Разрешение MJPEG";
                        desc.enPath = "Video.MJPEG resolution";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // The first pass never creates a "mjpeg" key, so this block can run only after
                    // the fallback, when some profile's Uri is exactly "mjpeg". It uses the same
                    // entry name, Resolution_MJPEG, and the same selection rule as the block
                    // above.
                    if (resolutions.ContainsKey("mjpeg"))
                    {
                        desc = new SettingsItemDescription();
                        if (CamModel.Contains(BD2070))
                        {
                            if (!curVS.Profiles.Current.AvailableResolutions.Any(res => res.Height == 1080))
                            {
                                var tempResolutions = resolutions["mjpeg"];
                                desc.values = new string[tempResolutions.Length + 1];
                                Array.Copy(tempResolutions, desc.values, tempResolutions.Length);
                                desc.values[desc.values.Length - 1] = "1920x1080";
                            }
                            else
                            {
                                desc.values = resolutions["mjpeg"];
                            }
                        }
                        else
                        desc.values = resolutions["mjpeg"];

                        // The selection compares with ResolutionRepresentation_MJPEG, the same
                        // setting the "jpeg" block uses, so both entries point at the same current
                        // size.
                        desc.selvalIndex = 0;
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i] == cs.ResolutionRepresentation_MJPEG)
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "Resolution_MJPEG";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Разрешение MJPEG";
                        desc.enPath = "Video.MJPEG resolution";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // MPEG4 resolution needs both the exact BD3070 model and an "mpeg4" key. Like
                    // "mjpeg", that key can only come from a profile Uri in the fallback map.
                    if (CamModel == BD3070 && resolutions.ContainsKey("mpeg4"))
                    {
                        desc = new SettingsItemDescription();
                        desc.values = resolutions["mpeg4"];
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i] == cs.ResolutionRepresentation_MPEG4)
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "Resolution_MPEG4";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Разрешение MPEG4";
                        desc.enPath = "Video.MPEG4 resolution";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // H264BitrateSetting builds this entry from curVS, and it is appended exactly
                    // as returned. It is added whenever curVS exists, whether or not any
                    // resolution key was found.
                    desc = H264BitrateSetting(curVS);
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = cs.RtspPort;
                    // The RTSP port floor is 554 rather than 1, so the allowed range is
                    // 554..65535. Example: a stored RtspPort of 8554 falls inside it.
                    desc.minval = 554;
                    desc.maxval = 65535;
                    desc.name = "RTSPPort";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.RTSP-порт";
                    desc.enPath = "Video.RTSP port";
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // CompressionLevel is converted to int and used directly as the index. The
                    // option strings equal their own indices, so a level of 2 selects "2", and
                    // only 0..2 point at an option.
                    desc.selvalIndex = Convert.ToInt32(cs.CompressionLevel);
                    desc.values = new string[3];
                    desc.values[0] = "0";
                    desc.values[1] = "1";
                    desc.values[2] = "2";
                    desc.name = "CompressionLevel";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Сжатие";
                    desc.enPath = "Video.Compression";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        // MPEG4 bitrate exists only on exact BD3070, bounded 64..8000.
                        // Convert.ToInt32 turns the stored Bitrate_MPEG4 into the integer defval;
                        // an unconvertible value fails the template through the outer catch.
                        desc.defval = Convert.ToInt32(cs.Bitrate_MPEG4);
                        desc.minval = 64;
                        desc.maxval = 8000;
                        desc.name = "Bitrate_MPEG4";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Битрейт MPEG4";
                        desc.enPath = "Video.MPEG4 bitrate";
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    // The audio bitrate, mode, input gain and output gain entries are added only
                    // when IsAudioSupported is true. Everything after this block in Video is added
                    // regardless of audio support.
                    if (IsAudioSupported)
                    {
                        desc = new SettingsItemDescription();
                        // The first four options are bitrates written as numbers. The last two are
                        // codecs, and the code recognises them by a 64000 bitrate, which has no
                        // numeric slot in this list.
                        desc.values = new string[6];
                        desc.values[0] = "16000";
                        desc.values[1] = "24000";
                        desc.values[2] = "32000";
                        desc.values[3] = "40000";
                        desc.values[4] = "u-law";
                        desc.values[5] = "a-law";

                        // A 64000 bitrate never reaches the numeric search. With format PCMA it
                        // selects "a-law" (index 5); with any other format it selects "u-law"
                        // (index 4).
                        if (cs.BDAudioSettings.BitrateValue == 64000)
                        {
                            if (cs.BDAudioSettings.AudioFormat == StreamFormat.PCMA)
                            {
                                desc.selvalIndex = 5;
                            }
                            else
                            {
                                desc.selvalIndex = 4;
                            }
                        }
                        else
                        {
                            // Only indices 0..3 are searched, so the codec strings are never
                            // compared with a number. Example: BitrateValue 32000 becomes "32000"
                            // and selects index 2. A bitrate that is not listed leaves selvalIndex
                            // at its initial value.
                            for (int i = 0; i < 4; i++)
                            {
                                if (desc.values[i] == cs.BDAudioSettings.BitrateValue.ToString())
                                {
                                    desc.selvalIndex = i;
                                }
                            }
                        }

                        desc.name = "AudioBitrate";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Битрейт аудио";
                        desc.enPath = "Video.Audio bitrate";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        // Exact BD4070D offers only "disable" and "get". Every other model gets
                        // five modes. The localized key arrays match their value arrays position
                        // by position.
                        if (CamModel == BD4070D)
                        {
                            desc.values = new string[2];
                            desc.values[0] = "disable";
                            desc.values[1] = "get";
                            desc.SetLocalizedValueNames(new string[] { "Disable", "SimplexListen" });
                        }
                        else
                        {
                            desc.values = new string[5];
                            desc.values[0] = "disable";
                            desc.values[1] = "half";
                            desc.values[2] = "full";
                            desc.values[3] = "post";
                            desc.values[4] = "get";
                            desc.SetLocalizedValueNames(new string[] { "Disable", "HalfDuplex", "FullDuplex", "SimplexTalk", "SimplexListen" });
                        }

                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            // The option strings are compared with AudioMode.Value.ToString(), so
                            // they must equal that textual form exactly. The break keeps the first
                            // match.
                            if (desc.values[i] == cs.BDAudioSettings.AudioMode.Value.ToString())
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "AudioMode";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Режим аудио";
                        desc.enPath = "Video.Audio mode";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);


                        desc = new SettingsItemDescription();
                        desc.values = new string[7];
                        // One loop fills "0".."6" and also selects the index equal to
                        // AudioInputGain.Value. A gain of 4 selects index 4; a gain outside 0..6
                        // selects nothing.
                        for (int i = 0; i < 7; i++)
                        {
                            desc.values[i] = i.ToString();
                            if (i == cs.BDAudioSettings.AudioInputGain.Value) { desc.selvalIndex = i; }
                        }

                        desc.name = "AudioInputGain";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Усиление аудиовхода";
                        desc.enPath = "Video.Audio Input Gain";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[7];
                        for (int i = 0; i < 7; i++)
                        {
                            desc.values[i] = i.ToString();
                            // Output gain follows the same rule as input gain, over the same seven
                            // options "0".."6", and is compared with AudioOutputGain.Value.
                            if (i == cs.BDAudioSettings.AudioOutputGain.Value) { desc.selvalIndex = i; }
                        }
                        desc.name = "AudioOutputGain";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Усиление аудиовыхода";
                        desc.enPath = "Video.Audio Output Gain";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // This entry is created before the frame-rate list is known, because both
                    // branches below fill the same object. Its name, paths and type are set only
                    // after the branches.
                    desc = new SettingsItemDescription();

                    float[] framerates;
                    // The frame rates are 1..MaxFramerate of the first profile, as floats.
                    // Example: MaxFramerate 25 gives 25 entries, "1" to "25". Enumerable.Range
                    // throws on a negative count, and the outer catch wraps that.
                    framerates = Enumerable.Range(1, ((BDProfileInfo)Profiles[0]).MaxFramerate).Select(x => (float)x).ToArray();
                        
                    var count = framerates.Length;
                    // A MaxFramerate of 0 yields an empty range, which selects the skip-frame list
                    // instead. That list has four entries from GetFrameRateBySkipFrame(i,
                    // CamModel) for skip counts 0..3.
                    if(count == 0) // fallback
                    {
                        count = 4;
                        desc.values = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            desc.values[i] = cs.GetFrameRateBySkipFrame(i, CamModel).ToString();
                        }
                        // In the fallback, FrameSkip_H264 is used directly as the index, so the
                        // selected entry is the rate for that skip count. Valid skip counts are
                        // 0..3.
                        desc.selvalIndex = cs.FrameSkip_H264;
                    }
                    else
                    {
                        desc.values = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            desc.values[i] = framerates[i].ToString();
                            // The comparison is exact float equality, and the last match is kept.
                            // A fractional current rate such as 12.5 matches nothing, because this
                            // list holds whole numbers only.
                            if (cs.FrameRate_h264_1 == framerates[i])
                            {
                                desc.selvalIndex = i;
                            }
                        }
                    }

                    // The name stays Frameskip_H264 in both branches, although the profile branch
                    // lists frame rates and only the fallback lists skip-count rates.
                    desc.name = "Frameskip_H264";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Частота кадров H264";
                    desc.enPath = "Video.H264 frame rate";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    // The MJPEG frame-rate list always uses the four skip-frame rates from
                    // GetFrameRateBySkipFrame, never the profile's MaxFramerate.
                    desc = new SettingsItemDescription();
                    desc.values = new string[4];
                    for (int i = 0; i < 4; i++)
                    {
                        desc.values[i] = cs.GetFrameRateBySkipFrame(i, CamModel).ToString();
                    }

                    // FrameSkip_MJPEG is taken directly as the index, so valid stored values are
                    // 0..3, one per rate built above.
                    desc.selvalIndex = cs.FrameSkip_MJPEG;
                    desc.name = "Frameskip_MJPEG";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Частота кадров MJPEG";
                    desc.enPath = "Video.MJPEG frame rate";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        desc.values = new string[4];

                        for (int i = 0; i < 4; i++)
                        {
                            desc.values[i] = cs.GetFrameRateBySkipFrame(i, CamModel).ToString();
                        }

                        // MPEG4 frame rate exists only on exact BD3070 and uses the same
                        // skip-count scheme, with FrameSkip_MPEG4 as the index.
                        desc.selvalIndex = cs.FrameSkip_MPEG4;
                        desc.name = "Frameskip_MPEG4";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Частота кадров MPEG4";
                        desc.enPath = "Video.MPEG4 frame rate";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // The format list depends on the model. Exact BD3070 offers H264, MPEG4 and
                    // MJPEG; every other model offers H264 and MJPEG.
                    desc = new SettingsItemDescription();
                    if (CamModel == BD3070)
                    {
                        desc.values = new string[3];
                        desc.values[0] = "H264";
                        desc.values[1] = "MPEG4";
                        desc.values[2] = "MJPEG";
                        // Any format that is not H264 (or MPEG4 on BD3070) maps to the MJPEG
                        // index. A format outside this list still shows as MJPEG.
                        if (cs.VideoFormat == StreamFormat.H264)
                        {
                            desc.selvalIndex = 0;
                        }
                        else if (cs.VideoFormat == StreamFormat.MPEG4)
                        {
                            desc.selvalIndex = 1;
                        }
                        else
                        {
                            desc.selvalIndex = 2;
                        }
                    }
                    else
                    {
                        desc.values = new string[2];
                        desc.values[0] = "H264";
                        desc.values[1] = "MJPEG";
                        if (cs.VideoFormat == StreamFormat.H264)
                        {
                            desc.selvalIndex = 0;
                        }
                        else
                        {
                            desc.selvalIndex = 1;
                        }
                    }

                    desc.name = "VideoFormat";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Формат видео";
                    desc.enPath = "Video.Video format";
                    desc.type = SettingsItemTypes.Enumeration;

                    template.Add(desc);

                    // Rotation is offered to models containing any of the eight listed names, to
                    // three exact names, and to IsBD13xx cameras. Other models get no Rotation
                    // entry at all.
                    if (CamModel.Contains(BD3070) || CamModel.Contains(BD4070) || CamModel.Contains(BD2070) || CamModel.Contains(BD3370) || CamModel.Contains(BD4370) || CamModel.Contains(BD3570) || CamModel.Contains(BD4570) || CamModel.Contains(BD2570) || CamModel == BD2570DVZ || CamModel == BD2570RVZ || CamModel == BD3570RC || IsBD13xx)
                    {
                        desc = new SettingsItemDescription();
                        desc.values = new string[4];   // 0, 1, 2, 3
                        desc.values[0] = "0";
                        desc.values[1] = "flip";
                        desc.values[2] = "mirror";
                        desc.values[3] = "rotate";
                        desc.SetLocalizedValueNames(new string[] { "No", "FlipVideo", "MirrorVideo", "RotateVideo" });

                        // The four option strings are matched exactly against
                        // curVS.Rotation.Value. The loop has no break, but the strings differ, so
                        // at most one index is selected.
                        for (int i = 0; i < 4; i++)
                        {
                            if (desc.values[i] == curVS.Rotation.Value)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "Rotation";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Поворот";
                        desc.enPath = "Video.Rotation";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // The BD3070 minimum shutter is a plain index list. PAL gives "0".."30" (31
                    // entries) and other systems "0".."25" (26 entries). Example: RequestValue 12
                    // selects index 12.
                    if (CamModel.Contains(BD3070))
                    {
                        desc = new SettingsItemDescription();
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.values = new string[31];
                        }
                        else
                        {
                            desc.values = new string[26];
                        }

                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            desc.values[i] = i.ToString();
                        }

                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            // RequestValue is turned into text and compared with each index
                            // string. A RequestValue beyond the list, such as 28 on a non-PAL
                            // system, selects nothing.
                            if (desc.values[i] == curVS.Shutter.RequestValue.ToString())
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "MinShutterSpeed";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Минимальная скорость затвора";
                        desc.enPath = "Video.Minimal shutter speed";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // For models containing BD4070, the options are fractions. The PAL and
                    // other-system lists share their first four entries and differ in the last
                    // two: 15 and 30 versus 12 and 25.
                    if (CamModel.Contains(BD4070))
                    {
                        // Минимальная скорость затвора
                        desc = new SettingsItemDescription();
                        desc.values = new string[6];
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.values[0] = "1/1";
                            desc.values[1] = "1/2";
                            desc.values[2] = "1/4";
                            desc.values[3] = "1/8";
                            desc.values[4] = "1/15";
                            desc.values[5] = "1/30";
                        }
                        else
                        {
                            desc.values[0] = "1/1";
                            desc.values[1] = "1/2";
                            desc.values[2] = "1/4";
                            desc.values[3] = "1/8";
                            desc.values[4] = "1/12";
                            desc.values[5] = "1/25";
                        }

                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            // Matching uses the text after '/'. Example: on PAL, RequestValue 15
                            // matches "1/15".Split('/')[1] = "15" and selects index 4.
                            if (desc.values[i].Split(new char[] { '/' })[1] == curVS.Shutter.RequestValue.ToString())
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "MinShutterSpeed";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Минимальная скорость затвора";
                        desc.enPath = "Video.Minimal shutter speed";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // BD2070 gets four fractions and BD3370 six. Both TV-system branches write the
                    // same first four strings, so the TV system does not change these lists.
                    if (CamModel.Contains(BD2070) || CamModel.Contains(BD3370))
                    {
                        // Минимальная скорость затвора
                        desc = new SettingsItemDescription();
                        if (CamModel.Contains(BD2070))
                        {
                            desc.values = new string[4];
                        }
                        else
                        {
                            desc.values = new string[6];
                        }

                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.values[0] = "1/1";
                            desc.values[1] = "1/2";
                            desc.values[2] = "1/3";
                            desc.values[3] = "1/6";

                        }
                        else
                        {
                            desc.values[0] = "1/1";
                            desc.values[1] = "1/2";
                            desc.values[2] = "1/3";
                            desc.values[3] = "1/6";

                        }

                        // Entries 4 and 5 are written only when the name contains BD3370, whose
                        // array has six slots. The four-slot BD2070 array never receives them.
                        if (CamModel.Contains(BD3370))
                        {
                            if (curVS.TVSystem == TVSystem.PAL)
                            {
                                desc.values[4] = "1/12";
                                desc.values[5] = "1/25";
                            }
                            else
                            {
                                desc.values[4] = "1/12";
                                desc.values[5] = "1/25";
                            }
                        }

                        // Matching again reads the denominator after '/'. Example: RequestValue 6
                        // selects "1/6" at index 3, and RequestValue 25 selects index 5, which
                        // exists only on BD3370.
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i].Split(new char[] { '/' })[1] == curVS.Shutter.RequestValue.ToString())
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "MinShutterSpeed";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Минимальная скорость затвора";
                        desc.enPath = "Video.Minimal shutter speed";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // These models store the device value in values, a number such as "30" or
                    // "25", and show a fraction label in valuenames at the same index.
                    if (CamModel.Contains(BD3570) || CamModel.Contains(BD4570) || CamModel.Contains(BD2570) || CamModel == BD2570DVZ || CamModel == BD2570RVZ || CamModel == BD3570RC)
                    {
                        // Минимальная скорость затвора
                        desc = new SettingsItemDescription();
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.values = new string[6];
                            desc.values[0] = "30";
                            desc.values[1] = "15";
                            desc.values[2] = "8";
                            desc.values[3] = "4";
                            desc.values[4] = "2";
                            desc.values[5] = "1";

                            // PAL has six labels, "1/1" to "1/30", one for each stored value "30"
                            // down to "1". The index pairs the value with its label.
                            String[] valuestReplaced = { "1/1", "1/2", "1/4", "1/8", "1/15", "1/30" };

                            desc.valuenames = valuestReplaced;

                        }
                        else
                        {
                            desc.values = new string[5];
                            desc.values[0] = "25";
                            desc.values[1] = "12";
                            desc.values[2] = "6";
                            desc.values[3] = "3";
                            desc.values[4] = "1";

                            // The other TV system has five pairs, and the first label, "1/1.5",
                            // goes with the value "25".
                            String[] valuestReplaced = { "1/1.5", "1/3", "1/6", "1/12", "1/25" };

                            desc.valuenames = valuestReplaced;

                        }

                        // Matching reads the denominator from valuenames, not from values.
                        // Example: on PAL, RequestValue 15 matches "1/15" at index 4, so index 4
                        // is selected, and its stored value is "2".
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.valuenames[i].Split(new char[] { '/' })[1] == curVS.Shutter.RequestValue.ToString())
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "MinShutterSpeed";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Минимальная скорость затвора";
                        desc.enPath = "Video.Minimal shutter speed";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // Баланс белого
                    desc = new SettingsItemDescription();
                    desc.name = "WhiteBalance";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Баланс белого";
                    desc.enPath = "Video.White balance";


                    

                    // The model groups are: exact BD3070 with four presets, the eight named models
                    // with auto, ATW and manual, BD75_5 with five options, exact BD4070 with
                    // three, and everything else with auto and manual.
                    if (CamModel == BD3070)
                    {
                        desc.values = new string[4];
                        desc.values[0] = "auto";
                        desc.values[1] = "fixed_indoor";
                        desc.values[2] = "fixed_outdoor";
                        desc.values[3] = "manual";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "Indoor", "Outdoor", "Manual" });
                    }
                    else if (CamModel.In(BD2070, BD3370, BD3570, BD4570, BD2570, BD2570DVZ, BD2570RVZ, BD3570RC))
                    {
                        desc.values = new string[3];
                        desc.values[0] = "auto";
                        desc.values[1] = "ATW";
                        desc.values[2] = "manual";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "ATW", "Manual" });
                    }
                    else if (CamModel == BD75_5)
                    {
                        desc.values = new string[5];
                        desc.values[0] = "auto";
                        desc.values[1] = "fixed_indoor";
                        desc.values[2] = "fixed_outdoor";
                        desc.values[3] = "manual";
                        desc.values[4] = "ATW";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "Indoor", "Outdoor", "Manual", "ATW" });
                    }
                    else if (CamModel == BD4070)
                    {
                        desc.values = new string[3];
                        desc.values[0] = "auto";
                        desc.values[1] = "manual";
                        desc.values[2] = "ATW";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "Manual", "ATW" });
                    }
                    else
                    {
                        desc.values = new string[2];
                        desc.values[0] = "auto";
                        desc.values[1] = "manual";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "Manual" });
                    }

                    

                    for (int i = 0; i < desc.values.Length; i++)
                    {
                        // Selection is by substring: WhiteBalance.Value only has to contain an
                        // option. With no break, the last option it contains wins. Example:
                        // "manual32" contains "manual" and selects it.
                        if (curVS.WhiteBalance.Value.Contains(desc.values[i]))
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    // Only exact BD3070 has a manual white-balance level, bounded 0..63. It is
                    // read from the same WhiteBalance text.
                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        desc.name = "WhiteBalanceManual";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Ручной баланс белого";
                        desc.enPath = "Video.Manual white balance";
                        desc.minval = 0;
                        desc.maxval = 63;
                        desc.type = SettingsItemTypes.Integer;

                        if (curVS.WhiteBalance.Value.Contains("manual"))
                        {
                            // The level is the text after the six characters of "manual". Example:
                            // "manual32" gives defval 32. A non-numeric remainder makes
                            // Convert.ToInt32 throw, which the outer catch wraps.
                            desc.defval = Convert.ToInt32(curVS.WhiteBalance.Value.Substring(6));
                        }

                        template.Add(desc);
                    }

                    // Выдержка
                    desc = new SettingsItemDescription();
                    desc.name = "Exposure";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Выдержка";
                    desc.enPath = "Video.Exposure";

                    if (CamModel == BD3070)
                    {
                        desc.values = new string[5];
                        desc.values[0] = "auto";
                        desc.values[1] = "autoiris";
                        desc.values[2] = "fixedshutter";
                        desc.values[3] = "flickerless";
                        desc.values[4] = "manual";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "AutoIris", "FixedShutter", "Flickerless", "Manual" });
                    }
                    else if (CamModel == BD75_5)
                    {
                        desc.values = new string[3];
                        desc.values[0] = "auto";
                        desc.values[1] = "shutterpriority";
                        desc.values[2] = "fixedshutter";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "ShutterPriority", "FixedShutter" });
                    }
                    else if (CamModel.Contains(BD4070D))
                    {
                        // Any model whose name contains BD4070D gets only auto and fixed shutter.
                        // This test uses Contains, unlike the exact BD3070 and BD75_5 branches
                        // before it.
                        desc.values = new string[2];
                        desc.values[0] = "auto";
                        desc.values[1] = "fixedshutter";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "FixedShutter" });
                    }
                    else
                    {
                        desc.values = new string[3];
                        desc.values[0] = "auto";
                        desc.values[1] = "autoiris";
                        desc.values[2] = "fixedshutter";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "AutoIris", "FixedShutter" });
                    }

                    // The last option contained in Exposure.Value wins. Example on BD3070:
                    // "autoiris" contains both "auto" (index 0) and "autoiris" (index 1). The loop
                    // reaches index 1 last, so AutoIris is selected.
                    for (int i = 0; i < desc.values.Length; i++)
                    {
                        if (curVS.Exposure.Value.Contains(desc.values[i]))
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        if (curVS.Exposure.Value.Contains("manual"))
                        {
                            // Substring(7) skips seven characters, one more than the length of
                            // "manual", so the number starts at the eighth character. A
                            // non-numeric remainder throws and fails the template.
                            desc.defval = Convert.ToInt32(curVS.Exposure.Value.Substring(7));
                        }
                        else
                        {
                            // Outside manual mode the manual exposure is 0, the bottom of its
                            // 0..255 range.
                            desc.defval = 0;
                        }

                        desc.minval = 0;
                        desc.maxval = 255;
                        desc.name = "ManualExposure";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Ручная выдержка";
                        desc.enPath = "Video.Manual exposure";
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (CamModel == BD75_5)//shutterpriority
                    {
                        desc = new SettingsItemDescription();
                        if (curVS.Exposure.Value.Contains("shutterpriority"))
                        {
                            // Substring(16) skips one character past "shutterpriority", which has
                            // 15 characters. Outside that mode defval is 6, the bottom of the
                            // 6..21 range.
                            desc.defval = Convert.ToInt32(curVS.Exposure.Value.Substring(16));
                        }
                        else
                        {
                            desc.defval = 6;
                        }

                        desc.minval = 6;
                        desc.maxval = 21;
                        desc.name = "ShutterPriority";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Приоритет затвора";
                        desc.enPath = "Video.Shutter priority";
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        desc.name = "FixedShutter";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Фиксированный затвор";
                        desc.enPath = "Video.Fixed shutter";
                        // The BD3070 fixed-shutter steps are 20 ascending numbers. The device
                        // value is snapped to one of them below.
                        desc.values = new string[20];
                        desc.values[0] = "1";
                        desc.values[1] = "3";
                        desc.values[2] = "5";
                        desc.values[3] = "10";
                        desc.values[4] = "14";
                        desc.values[5] = "20";
                        desc.values[6] = "28";
                        desc.values[7] = "40";
                        desc.values[8] = "56";
                        desc.values[9] = "83";
                        desc.values[10] = "100";
                        desc.values[11] = "111";
                        desc.values[12] = "167";
                        desc.values[13] = "333";
                        desc.values[14] = "667";
                        desc.values[15] = "1250";
                        desc.values[16] = "2500";
                        desc.values[17] = "5000";
                        desc.values[18] = "10000";
                        desc.values[19] = "15000";


                        if (curVS.Exposure.Value.Contains("fixedshutter"))
                        {
                            // Substring(13) skips one character past "fixedshutter", which has 12
                            // characters, and parses the rest as dw. The later model groups use
                            // Substring(12) instead.
                            int dw = Convert.ToInt32(curVS.Exposure.Value.Substring(13));

                            // Index 19 ("15000") is the starting choice. It stays the result when
                            // dw exceeds every step, because neither branch in the loop fires
                            // then.
                            desc.selvalIndex = 19;
                            // Walking upward, an exact text match wins. Otherwise the first step
                            // above dw ends the search, and dw rounds to the nearer neighbour,
                            // with ties going up. Example: dw = 12 lies between "10" and "14";
                            // 14−12 = 2 is not greater than 12−10 = 2, so index 4 ("14") is
                            // chosen.
                            for (int i = 0; i < 20; i++)
                            {
                                if (dw.ToString() == desc.values[i])
                                {
                                    desc.selvalIndex = i;
                                    break;
                                }
                                else if (i != 19 && dw < Convert.ToInt32(desc.values[i + 1]))
                                {
                                    // index3 is the step just below dw. Example: dw = 11 gives
                                    // 14−11 = 3 > 11−10 = 1, so index 3 ("10") is kept.
                                    int index3 = Convert.ToInt32(desc.values[i]);

                                    if (Convert.ToInt32(desc.values[i + 1]) - dw > dw - index3)
                                    {
                                        desc.selvalIndex = i;
                                    }
                                    else
                                    {
                                        desc.selvalIndex = i + 1;
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // When the camera is not in fixed-shutter mode, index 19, the largest
                            // step, is preselected.
                            desc.selvalIndex = 19;
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else if (CamModel == BD75_5)
                    {
                        desc = new SettingsItemDescription();
                        desc.name = "FixedShutter";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Фиксированный затвор";
                        desc.enPath = "Video.Fixed shutter";
                        // BD75_5 uses 22 plain index strings, "0".."21". The text after the
                        // 13-character skip is matched against them exactly, so "05" would not
                        // select "5".
                        desc.values = new string[22];
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            desc.values[i] = i.ToString();
                        }

                        if (curVS.Exposure.Value.Contains("fixedshutter"))
                        {
                            string ef = curVS.Exposure.Value.Substring(13);
                            for (int i = 0; i < desc.values.Length; i++)
                            {
                                if (desc.values[i] == ef)
                                {
                                    desc.selvalIndex = i;
                                }
                            }
                        }
                        else
                        {
                            // Outside fixed-shutter mode BD75_5 preselects index 21, the last of
                            // its 22 entries.
                            desc.selvalIndex = 21;
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else if (CamModel.In(BD3370, BD3570, BD4570, BD2570, BD2570DVZ, BD2570RVZ, BD3570RC))
                    {
                        // These models pair device values, listed from largest to smallest, with
                        // fraction labels. values[i] and the label at i describe one shutter
                        // setting.
                        desc = new SettingsItemDescription();
                        desc.name = "FixedShutter";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Фиксированный затвор";
                        desc.enPath = "Video.Fixed shutter";
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            // PAL gets 18 values and 18 labels, starting with "5000" labelled
                            // "1/3". The value and label arrays must stay the same length to keep
                            // the indices paired.
                            desc.SetValues(new String[]{"5000", "2500", "1250", "667", "333", "167", "111", "100", "83", "56", "40", "28", "20", "14", "10",
                                "5", "3", "1" });
                            desc.SetValueNames(new String[]{"1/3", "1/5", "1/10", "1/14", "1/20", "1/28", "1/40", "1/56", "1/83", "1/100", "1/111", "1/167", "1/333", "1/667", "1/1250",
                                "1/2500", "1/5000", "1/10000" });
                        }
                        else
                        {
                            // The other TV system also has 18 pairs, starting with "5000" labelled
                            // "1/1.5" and ending with "1" labelled "1/10000".
                            desc.SetValues(new String[]{"5000", "3333", "1666", "833", "400", "200", "133", "100", "83", "66", "46",
                                        "33", "23", "16", "8", "4", "2", "1"});
                            desc.SetValueNames(new String[]{"1/1.5", "1/3", "1/6", "1/12", "1/25", "1/50", "1/75", "1/100", "1/120", "1/150", "1/215",
                                        "1/300", "1/425", "1/600", "1/1250", "1/2500", "1/3500", "1/10000"});
                        }


                        // Substring(12) takes everything after the 12 characters of
                        // "fixedshutter", one character fewer than the BD3070 and BD75_5 branches.
                        // The loop below reads desc.values after SetValues, and the last equal
                        // entry wins.
                        if (curVS.Exposure.Value.Contains("fixedshutter"))
                        {
                            string ef = curVS.Exposure.Value.Substring(12);
                            for (int i = 0; i < desc.values.Length; i++)
                            {
                                if (desc.values[i] == ef)
                                {
                                    desc.selvalIndex = i;
                                }
                            }
                        }
                        else
                        {
                            // Outside fixed-shutter mode index 9 is preselected: "56" labelled
                            // "1/100" on PAL, and "66" labelled "1/150" otherwise.
                            desc.selvalIndex = 9;
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else if (CamModel.Contains(BD2070))
                    {
                        desc = new SettingsItemDescription();
                        desc.name = "FixedShutter";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Фиксированный затвор";
                        desc.enPath = "Video.Fixed shutter";
                        // BD2070 tables have 19 entries, one more than the group above, because
                        // they add "10000" labelled "1/1" at the front.
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.SetValues(new String[]{"10000", "5000", "2500", "1250", "667", "333", "167", "111", "100", "83", "56", "40", "28", "20", "14", "10",
                                                "5", "3", "1" });
                            desc.SetValueNames(new String[]{"1/1", "1/3", "1/5", "1/10", "1/14", "1/20", "1/28", "1/40", "1/56", "1/83", "1/100", "1/111", "1/167", "1/333", "1/667", "1/1250",
                                                "1/2500", "1/5000", "1/10000" });
                        }
                        else
                        {
                            desc.SetValues(new String[]{"10000", "5000","3333", "1666", "833", "400", "200", "133", "100", "83", "66", "46",
                                                        "33", "23", "16", "8", "4", "2", "1"});
                            // On the non-PAL system the second entry is "5000" labelled "1/2", so
                            // every later label shifts one place compared with the 18-entry table.
                            desc.SetValueNames(new String[]{"1/1", "1/2", "1/3","1/6", "1/12", "1/25", "1/50", "1/75", "1/100", "1/120", "1/150", "1/215",
                                                        "1/300", "1/425", "1/600", "1/1250", "1/2500", "1/3500", "1/10000"});
                        }

                        if (curVS.Exposure.Value.Contains("fixedshutter"))
                        {
                            // The same Substring(12) rule applies: the text after "fixedshutter"
                            // must equal a value string exactly, and the last match wins.
                            string ef = curVS.Exposure.Value.Substring(12);
                            for (int i = 0; i < desc.values.Length; i++)
                            {
                                if (desc.values[i] == ef)
                                {
                                    desc.selvalIndex = i;
                                }
                            }
                        }
                        else
                        {
                            // The default index 9 is "83" on both systems, labelled "1/83" on PAL
                            // and "1/120" otherwise.
                            desc.selvalIndex = 9;
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else
                    {
                        // The remaining models get 19 ascending values with no separate labels.
                        // Indices 0, 9, 10, 17 and 18 hold the same numbers in both TV-system
                        // tables.
                        desc = new SettingsItemDescription();
                        desc.name = "FixedShutter";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Фиксированный затвор";
                        desc.enPath = "Video.Fixed shutter";
                        if (curVS.TVSystem == TVSystem.PAL)
                        {
                            desc.values = new string[19];
                            desc.values[0] = "1";
                            desc.values[1] = "3";
                            desc.values[2] = "5";
                            desc.values[3] = "10";
                            desc.values[4] = "14";
                            desc.values[5] = "20";
                            desc.values[6] = "28";
                            desc.values[7] = "40";
                            desc.values[8] = "56";
                            desc.values[9] = "83";
                            desc.values[10] = "100";
                            desc.values[11] = "111";
                            desc.values[12] = "167";
                            desc.values[13] = "333";
                            desc.values[14] = "667";
                            desc.values[15] = "1250";
                            desc.values[16] = "2500";
                            desc.values[17] = "5000";
                            desc.values[18] = "10000";
                        }
                        else
                        {
                            // The non-PAL table runs 1, 2, 4, 8, 16 at the low end, where PAL has
                            // 1, 3, 5, 10, 14. The tables meet again at "83" and "100".
                            desc.values = new string[19];
                            desc.values[0] = "1";
                            desc.values[1] = "2";
                            desc.values[2] = "4";
                            desc.values[3] = "8";
                            desc.values[4] = "16";
                            desc.values[5] = "23";
                            desc.values[6] = "33";
                            desc.values[7] = "46";
                            desc.values[8] = "66";
                            desc.values[9] = "83";
                            desc.values[10] = "100";
                            desc.values[11] = "133";
                            desc.values[12] = "200";
                            desc.values[13] = "400";
                            desc.values[14] = "833";
                            desc.values[15] = "1666";
                            desc.values[16] = "3333";
                            desc.values[17] = "5000";
                            desc.values[18] = "10000";
                        }

                        // As in the preceding groups, the remainder after "fixedshutter" is
                        // compared as text against the chosen table.
                        if (curVS.Exposure.Value.Contains("fixedshutter"))
                        {
                            string ef = curVS.Exposure.Value.Substring(12);
                            for (int i = 0; i < desc.values.Length; i++)
                            {
                                if (desc.values[i] == ef)
                                {
                                    desc.selvalIndex = i;
                                }
                            }
                        }
                        else
                        {
                            // Outside fixed-shutter mode, index 18 is preselected, the last entry,
                            // "10000" in both tables.
                            desc.selvalIndex = 18;
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    if (CamModel == BD3070)
                    {
                        // Шумоподавление
                        desc = new SettingsItemDescription();
                        // Exact BD3070 has three noise-reduction levels, matched exactly against
                        // ThreeDNR.Value. The strings differ, so the missing break changes
                        // nothing.
                        desc.values = new string[3];
                        desc.values[0] = "off";
                        desc.values[1] = "low";
                        desc.values[2] = "high";
                        desc.SetLocalizedValueNames(new string[] { "No", "Weak", "Strong" });

                        for (int i = 0; i < 3; i++)
                        {
                            if (desc.values[i] == curVS.ThreeDNR.Value)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "NoiseReduction";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Шумоподавление";
                        desc.enPath = "Video.Noise reduction";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else if (CamModel.In(BD3370, BD4370, BD3570, BD4570, BD2570, BD2570DVZ, BD2570RVZ, BD3570RC))
                    {
                        desc = new SettingsItemDescription();
                        // The eight options include comma-joined combinations such as
                        // "spq,3dnrlow", so ThreeDNR.Value must equal the whole string. Example:
                        // "spq" alone selects index 4, and the break stops at the first equal
                        // entry.
                        desc.values = new string[8];
                        desc.values[0] = "off";
                        desc.values[1] = "low";
                        desc.values[2] = "middle";
                        desc.values[3] = "high";
                        desc.values[4] = "spq";
                        desc.values[5] = "spq,3dnrlow";
                        desc.values[6] = "spq,3dnrmiddle";
                        desc.values[7] = "spq,3dnrhigh";
                        desc.SetLocalizedValueNames(new string[] { "No", "Weak", "Middle", "Strong", "SPQ", "SPQLow", "SPQMiddle", "SPQHigh" });

                        for (int i = 0; i < 8; i++)
                        {
                            if (desc.values[i] == curVS.ThreeDNR.Value)
                            {
                                desc.selvalIndex = i;
                                break;
                            }
                        }

                        desc.name = "NoiseReduction";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Шумоподавление";
                        desc.enPath = "Video.Noise reduction";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }
                    else if (CamModel == BD75_5)
                    {
                        desc = new SettingsItemDescription();
                        // BD75_5 shows noise reduction as a checkbox. Exactly "on" is checked;
                        // anything else, including "off" or an empty string, is unchecked.
                        if (curVS.ThreeDNR.Value == "on")
                        {
                            desc.Check = true;
                        }
                        else
                        {
                            desc.Check = false;
                        }

                        desc.name = "3DNR";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.3D шумоподавление";
                        desc.enPath = "Video.3D noise reduction";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }

                    // Backlight compensation is offered to every model whose name does not contain
                    // BD2070. Its checkbox state comes straight from the boolean BLC.Value.
                    if (!CamModel.Contains(BD2070))
                    {
                        // Компенсация встречной засветки
                        desc = new SettingsItemDescription();
                        desc.Check = curVS.BLC.Value;
                        desc.name = "BLC";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Компенсация встречной засветки";
                        desc.enPath = "Video.Backlight compensation";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }

                    // ИК
                    desc = new SettingsItemDescription();
                    // The IR entry is added for every model; only its options vary. BD2070 gets
                    // six modes, the six named models get four, and all others get three. Each
                    // list is matched by exact string with no break.
                    if (CamModel.Contains(BD2070))
                    {
                        desc.values = new string[6];
                        desc.values[0] = "auto";
                        desc.values[1] = "manualon";
                        desc.values[2] = "manualoff";
                        desc.values[3] = "lightsensor";
                        desc.values[4] = "lighton";
                        desc.values[5] = "lightoff";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "On", "Off", "Lightsensor", "Lighton", "Lightoff" });
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i] == curVS.FunctionIR.Value)
                            {
                                desc.selvalIndex = i;
                            }
                        }
                    }
                    else if (CamModel.In(BD3570, BD4570, BD2570, BD2570DVZ, BD2570RVZ, BD3570RC))
                    {
                        desc.values = new string[4];
                        desc.values[0] = "auto";
                        desc.values[1] = "on";
                        desc.values[2] = "off";
                        desc.values[3] = "smart";
                        desc.SetLocalizedValueNames(new string[] { "Auto", "On", "Off", "Smart" });
                        for (int i = 0; i < desc.values.Length; i++)
                        {
                            if (desc.values[i] == curVS.FunctionIR.Value)
                            {
                                desc.selvalIndex = i;
                            }
                        }
                    }
                    else
                    {
                        desc.values = new string[3];
                        desc.values[0] = "auto";
                        desc.values[1] = "manualon";
                        desc.values[2] = "manualoff";
                        // The labels for "manualon" and "manualoff" use the same On and Off keys
                        // as the four-option list uses for "on" and "off". Different device
                        // strings can therefore share one label.
                        desc.SetLocalizedValueNames(new string[] { "Auto", "On", "Off" });
                        for (int i = 0; i < 3; i++)
                        {
                            if (desc.values[i] == curVS.FunctionIR.Value)
                            {
                                desc.selvalIndex = i;
                            }
                        }
                    }


                    desc.name = "IR";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.ИК";
                    desc.enPath = "Video.IR";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    // Only exact BD75_5 gets a Flip entry, with the options off, ME and image.
                    if (CamModel == BD75_5)
                    {
                        desc = new SettingsItemDescription();
                        desc.values = new string[3];
                        desc.values[0] = "3D Deinterlacing";
                        desc.values[1] = "Intra-Field Deinterlacing";
                        desc.values[2] = "Inter-Field Deinterlacing";
                        desc = new SettingsItemDescription();
                        desc.values = new string[3];
                        desc.values[0] = "off";
                        desc.values[1] = "ME";
                        desc.values[2] = "image";
                        desc.SetLocalizedValueNames(new string[] { "Off", "ME", "Image" });

                        desc.name = "Flip";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Переворот";
                        desc.enPath = "Video.Flip";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // Red and blue gain are offered to every model except exact BD3070. The upper
                    // bound is 255 for IsNSX, BD75_5 and BD3170, and 127 otherwise.
                    if (CamModel != BD3070)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = curVS.WBRedGain.Value;
                        desc.name = "WBRedGain";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Усиление красного";
                        desc.enPath = "Video.Red gain";
                        if (IsNSX || CamModel == BD75_5 || CamModel == BD3170)
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 127;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // Blue gain repeats the red-gain bounds exactly, so both sliders on one
                        // camera always share the same 0..255 or 0..127 range.
                        desc = new SettingsItemDescription();
                        desc.defval = curVS.WBBlueGain.Value;
                        desc.name = "WBBlueGain";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Усиление синего";
                        desc.enPath = "Video.Blue gain";
                        if (IsNSX || CamModel == BD75_5 || CamModel == BD3170)
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 127;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    // Digital zoom is left out for the exact names BD4070 and BD4070D. BD75_5 gets
                    // off and on. The other models get zoom factors counted from 1.
                    if (CamModel != BD4070 && CamModel != BD4070D)
                    {
                        desc = new SettingsItemDescription();
                        desc.name = "DigitalZoom";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Цифровой зум";
                        desc.enPath = "Video.Digital zoom";

                        if (CamModel == BD75_5)
                        {
                            desc.values = new string[2];
                            desc.values[0] = "off";
                            desc.values[1] = "on";
                            desc.SetLocalizedValueNames(new string[] { "Off", "On" });
                        }
                        else if (CamModel == BD3070)
                        {
                            // Exact BD3070 lists "1".."16". The loop writes i + 1, so index 0
                            // holds "1", not "0".
                            desc.values = new string[16];
                            for (int i = 0; i < 16; i++)
                            {
                                desc.values[i] = (i + 1).ToString();
                            }
                        }
                        else if (CamModel.In(BD3370, BD3570, BD4570, BD2570, BD2570DVZ, BD2570RVZ, BD3570RC))
                        {
                            // The seven named models list "1".."8", and any model reaching the
                            // final branch lists "1".."12".
                            desc.values = new string[8];
                            for (int i = 0; i < 8; i++)
                            {
                                desc.values[i] = (i + 1).ToString();
                            }
                        }
                        else
                        {
                            desc.values = new string[12];
                            for (int i = 0; i < 12; i++)
                            {
                                desc.values[i] = (i + 1).ToString();
                            }
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }


                    if (CamModel == BD3070)
                    {
                        desc = new SettingsItemDescription();
                        // On exact BD3070, Mpeg4Compression is used directly as the index into
                        // "0".."5". The option text equals the index.
                        desc.selvalIndex = cs.Mpeg4Compression;
                        desc.name = "Compression_MPEG4";
                        desc.group = "Video.";
                        desc.ruPath = "Видео.Компрессия MPEG4";
                        desc.enPath = "Video.MPEG4 compression";
                        desc.values = new string[6];
                        for (int i = 0; i < 6; i++)
                        {
                            desc.values[i] = i.ToString();
                        }

                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    desc = new SettingsItemDescription();
                    // selvalIndex is set from cs.H264Compression before the list exists. The list
                    // length depends on the model: 6 for BD3070, 3 for BD75_5, 5 for all others.
                    // Valid stored values are 0 up to that length minus 1.
                    desc.selvalIndex = cs.H264Compression;
                    desc.name = "Compression_H264";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Компрессия H264";
                    desc.enPath = "Video.H264 compression";

                    if (CamModel == BD3070)
                    {
                        desc.values = new string[6];
                    }
                    else if (CamModel == BD75_5)
                    {
                        desc.values = new string[3];
                    }
                    else if (CamModel.In(BD4070, BD4070D))
                    {
                        desc.values = new string[5];
                    }
                    else
                    {
                        desc.values = new string[5];
                    }

                    // Each H264 compression option is its own index as text. Example: on BD75_5
                    // the list is "0","1","2".
                    for (int i = 0; i < desc.values.Length; i++)
                    {
                        desc.values[i] = i.ToString();
                    }

                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The MJPEG quality factor range is 1..70, and the stored MjpegQFactor becomes
                    // defval.
                    desc.defval = cs.MjpegQFactor;
                    desc.name = "MjpegQfactor";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Фактор качества MJPEG";
                    desc.enPath = "Video.MJPEG quality factor";
                    desc.minval = 1;
                    desc.maxval = 70;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // This Contrast entry's name includes the group prefix, "Video.Contrast", with
                    // a 0..255 range. It is a different entry from the Image section's "Contrast".
                    desc = new SettingsItemDescription();
                    desc.name = "Video.Contrast";
                    desc.group = "Video.";
                    desc.ruPath = "Видео.Видеоконтраст";
                    desc.enPath = "Video.Videocontrast";
                    desc.minval = 0;
                    desc.maxval = 255;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // The WDR checkbox appears only when FunctionWDR.Value is not the empty
                    // string. It is checked only for exactly "on".
                    if (curVS.FunctionWDR.Value != "")
                    {
                        // WDR
                        desc = new SettingsItemDescription();
                        desc.Check = curVS.FunctionWDR.Value == "on";
                        desc.name = "WDR";
                        desc.group = "Video.";
                        desc.ruPath = "WDR";
                        desc.enPath = "WDR";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }
                }
                #endregion «VIDEO»

                #region "Изображение": IMAGE

                // Each Image entry appears only when its setting's Visible flag is true. Ranges
                // are chosen per model, and IsNSX is tested first, so it takes precedence over any
                // CamModel match.
                if (imgs != null)
                {
                    if (imgs.Brightness.Visible)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = imgs.Brightness.Value;
                        desc.name = "Brightness";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Яркость";
                        desc.enPath = "Image.Brightness";
                        // Brightness ranges: IsNSX 0..175, exact BD3070 0..63, all other models
                        // 0..255.
                        if (IsNSX)
                        {
                            desc.minval = 0;
                            desc.maxval = 175;
                        }
                        else if (CamModel == BD3070)
                        {
                            desc.minval = 0;
                            desc.maxval = 63;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (imgs.Contrast.Visible)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = imgs.Contrast.Value;
                        desc.name = "Contrast";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Контраст";
                        desc.enPath = "Image.Contrast";
                        // Contrast runs 0..250 on IsNSX cameras and 0..255 on all others.
                        if (IsNSX)
                        {
                            desc.minval = 0;
                            desc.maxval = 250;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (imgs.Hue.Visible)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = imgs.Hue.Value;
                        desc.name = "Hue";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Тон";
                        desc.enPath = "Image.Hue";
                        // Hue runs 0..120 on IsNSX cameras and 0..255 on all others.
                        if (IsNSX)
                        {
                            desc.minval = 0;
                            desc.maxval = 120;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (imgs.Sharpness.Visible)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = imgs.Sharpness.Value;
                        desc.name = "Sharpness";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Резкость";
                        desc.enPath = "Image.Sharpness";
                        // Sharpness ranges: IsNSX 0..250, exact BD3070 or BD3370 0..255, BD75_5
                        // 1..15, all other models 0..15.
                        if (IsNSX)
                        {
                            desc.minval = 0;
                            desc.maxval = 250;
                        }
                        else if (CamModel == BD3070 || CamModel == BD3370)
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }
                        else if (CamModel == BD75_5)
                        {
                            desc.minval = 1;
                            desc.maxval = 15;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 15;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (imgs.ColorLevel.Visible)
                    {
                        desc = new SettingsItemDescription();
                        // The ColorLevel setting is exposed under the entry name Saturation. Its
                        // range is 0..250 on IsNSX and 0..255 otherwise.
                        desc.defval = imgs.ColorLevel.Value;
                        desc.name = "Saturation";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Насыщенность";
                        desc.enPath = "Image.Saturation";
                        if (IsNSX)
                        {
                            desc.minval = 0;
                            desc.maxval = 250;
                        }
                        else
                        {
                            desc.minval = 0;
                            desc.maxval = 255;
                        }

                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    if (imgs.ExposureCompensation.Visible)
                    {
                        desc = new SettingsItemDescription();
                        desc.defval = imgs.ExposureCompensation.Value;
                        desc.name = "Expcomp";
                        desc.group = "Image.";
                        desc.ruPath = "Изображение.Экспокоррекция";
                        desc.enPath = "Image.Expcomp";
                        // Exposure compensation uses 1..15 for every model; no model test applies
                        // to it.
                        desc.minval = 1;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                }

                #endregion

                #region "FTP": FTP

                // FTP entries describe a primary and a secondary server plus per-alarm upload
                // settings. Exact BD75_5 gets alarm inputs 2–4 and no motion entries; every other
                // model gets input 1 plus motion detection.
                if (ftp != null)
                {
                    desc = new SettingsItemDescription();
                    desc.Check = ftp.FTPPassive;
                    desc.name = "PassiveFTP";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Пассивный режим основного сервера";
                    desc.enPath = "FTP.Primary server passive mode";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    // Input 1 upload is offered on every model. Only the entries after it depend
                    // on the BD75_5 split.
                    desc = new SettingsItemDescription();
                    desc.Check = ftp.InputAlarm;
                    desc.name = "FTPInput";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Загрузка записи по 1му входу";
                    desc.enPath = "FTP.1st input alarm record upload";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    // This exact-BD75_5 split recurs in the Mail and Events sections. The other
                    // branch adds one motion entry, while the BD75_5 branch adds three input
                    // entries.
                    if (CamModel != BD75_5) // Model depended
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.MotionAlarm;
                        desc.name = "FTPMotion";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Загрузка записи по детектору";
                        desc.enPath = "FTP.Detection alarm record upload";
                        desc.type = SettingsItemTypes.Checkbox;

                        template.Add(desc);
                    }
                    else
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputAlarm2;
                        desc.name = "FTPInput2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Загрузка записи по 2му входу";
                        desc.enPath = "FTP.2nd input alarm record upload";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputAlarm3;
                        desc.name = "FTPInput3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Загрузка записи по 3му входу";
                        desc.enPath = "FTP.3rd input alarm record upload";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputAlarm4;
                        desc.name = "FTPInput4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Загрузка записи по 4му входу";
                        desc.enPath = "FTP.4th input alarm record upload";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }

                    desc = new SettingsItemDescription();
                    // Server address, path, login and password strings are limited to 32
                    // characters. The passwords travel in defstrval as plain text.
                    desc.defstrval = ftp.FTPAddress;
                    desc.maxlen = 32;
                    desc.name = "FTPUrl";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Адрес основного сервера";
                    desc.enPath = "FTP.Secondary server path";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPPath;
                    desc.maxlen = 32;
                    desc.name = "FTPPath";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Каталог на основного сервере";
                    desc.enPath = "FTP.Primary server path";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPLogin;
                    desc.maxlen = 32;
                    desc.name = "FTPUser";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Имя пользователя основного сервера";
                    desc.enPath = "FTP.Primary server login";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPPassword;
                    desc.maxlen = 32;
                    desc.name = "FTPPwd";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Пароль основного сервера";
                    desc.enPath = "FTP.Primary server password";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // FTP ports use 0..65535, so 0 is accepted here, unlike the web and SMTP
                    // ports.
                    desc.defval = ftp.FTPPort;
                    desc.minval = 0;
                    desc.maxval = 65535;
                    desc.name = "FTPPort";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Порт основного сервера";
                    desc.enPath = "FTP.Primary server port";
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // The secondary server repeats the primary's five fields with the same
                    // 32-character and 0..65535 limits.
                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPAddress2;
                    desc.maxlen = 32;
                    desc.name = "FTPUrl2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Адрес вспомогательного сервера";
                    desc.enPath = "FTP.Secondary server path";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPPath2;
                    desc.maxlen = 32;
                    desc.name = "FTPPath2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Каталог на вспомогательном сервере";
                    desc.enPath = "FTP.Secondary server path";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPLogin2;
                    desc.maxlen = 32;
                    desc.name = "FTPUser2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Имя пользователя вспомогательного сервера";
                    desc.enPath = "FTP.Secondary server login";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = ftp.FTPPassword2;
                    desc.maxlen = 32;
                    desc.name = "FTPPwd2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Пароль вспомогательного сервера";
                    desc.enPath = "FTP.Secondary server password";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = ftp.FTPPort2;
                    desc.minval = 0;
                    desc.maxval = 65535;
                    desc.name = "FTPPort2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Порт вспомогательного сервера";
                    desc.enPath = "FTP.Secondary server port";
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.Check = ftp.FTPPassive2;
                    desc.name = "PassiveFTP2";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Пассивный режим вспомогательного сервера";
                    desc.enPath = "FTP.Secondary server passive mode";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.values = new string[2];
                    desc.values[0] = "Primary server";
                    desc.values[1] = "Secondary server";
                    desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                    // InputServer is used directly as the index: 0 is the primary server and 1 the
                    // secondary. The Mail server fields below are numbered from 1 instead and need
                    // the −1 shift.
                    desc.selvalIndex = ftp.InputServer;
                    desc.name = "InputServer";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Сервер для загрузки записей по 1му входу";
                    desc.enPath = "FTP.1st input alarm record upload server";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    if (CamModel != BD75_5) // Model depended
                    {
                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = ftp.MotionServer;
                        desc.name = "MotionServer";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Сервер для загрузки записей по детектору";
                        desc.enPath = "FTP.Detection alarm record upload server";
                        desc.type = SettingsItemTypes.Enumeration;

                        template.Add(desc);
                    }
                    else
                    {
                        // For BD75_5, inputs 2–4 each get their own server choice, read directly
                        // from InputServer2–4 as indices.
                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = ftp.InputServer2;
                        desc.name = "InputServer2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Сервер для загрузки записей по 2му входу";
                        desc.enPath = "FTP.2nd input alarm record upload server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = ftp.InputServer3;
                        desc.name = "InputServer3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Сервер для загрузки записей по 3му входу";
                        desc.enPath = "FTP.3rd input alarm record upload server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = ftp.InputServer4;
                        desc.name = "InputServer4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Сервер для загрузки записей по 4му входу";
                        desc.enPath = "FTP.4th input alarm record upload server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    // Each alarm source has a best-effort checkbox, pre- and post-alarm durations
                    // in 1..20, an effort duration in 0..99999, and an effort interval in 0..15.
                    desc = new SettingsItemDescription();
                    desc.Check = ftp.InputBestEffort;
                    desc.name = "FTPInputBestEffort";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Использовать лучшую запись по тревоге по 1му входу";
                    desc.enPath = "FTP.1rd input recording best effort";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = ftp.InputPreFrame;
                    desc.name = "FTPInputPreFrame";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Длительность записи перед тревогой по 1му входу";
                    desc.enPath = "FTP.1st input recording duration before alarm";
                    desc.minval = 1;
                    desc.maxval = 20;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = ftp.InputPostFrame;
                    desc.name = "FTPInputPostFrame";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Длительность записи после тревоги по 1му входу";
                    desc.enPath = "FTP.1st input recording duration after alarm";
                    desc.minval = 1;
                    desc.maxval = 20;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // The effort duration allows up to 99999, a much wider range than the 0..15 of
                    // the interval entry that follows.
                    desc = new SettingsItemDescription();
                    desc.defval = ftp.InputEffortDuration;
                    desc.name = "FTPInputEffortDuration";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Длительность попыткок записи по 1му входу";
                    desc.enPath = "FTP.1st input snap effort duration";
                    desc.minval = 0;
                    desc.maxval = 99999;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = ftp.InputEffortInterval;
                    desc.name = "FTPInputEffortInterval";
                    desc.group = "FTP.";
                    desc.ruPath = "FTP.Интервал между попытками записи по 1му входу";
                    desc.enPath = "FTP.1st input snap effort interval";
                    desc.minval = 0;
                    desc.maxval = 15;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);
                    if (CamModel != BD75_5)
                    {
                        // Motion detection on non-BD75_5 models repeats input 1's five recording
                        // parameters with the same bounds.
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.MotionBestEffort;
                        desc.name = "FTPMotionBestEffort";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Использовать лучшую запись по тревоге по детектору";
                        desc.enPath = "FTP.Detection recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.MotionPreFrame;
                        desc.name = "FTPMotionPreFrame";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи перед тревогой по детектору";
                        desc.enPath = "FTP.Detection recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.MotionPostFrame;
                        desc.name = "FTPMotionPostFrame";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи после тревоги по детектору";
                        desc.enPath = "FTP.Detection recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.MotionEffortDuration;
                        desc.name = "FTPMotionEffortDuration";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность попыткок записи по детектору";
                        desc.enPath = "FTP.Detection snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.MotionEffortInterval;
                        desc.name = "FTPMotionEffortInterval";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Интервал между попытками записи по детектору";
                        desc.enPath = "FTP.Detection snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                    else
                    {
                        // BD75_5 repeats the five recording parameters for each of inputs 2, 3 and
                        // 4, with the input number as a name suffix.
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputBestEffort2;
                        desc.name = "FTPInputBestEffort2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Использовать лучшую запись по тревоге по 2му входу";
                        desc.enPath = "FTP.2nd input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPreFrame2;
                        desc.name = "FTPInputPreFrame2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи перед тревогой по 2му входу";
                        desc.enPath = "FTP.2nd input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPostFrame2;
                        desc.name = "FTPInputPostFrame2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи после тревоги по 2му входу";
                        desc.enPath = "FTP.2nd input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortDuration2;
                        desc.name = "FTPInputEffortDuration2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность попыткок записи по 2му входу";
                        desc.enPath = "FTP.2nd input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortInterval2;
                        desc.name = "FTPInputEffortInterval2";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Интервал между попытками записи по 2му входу";
                        desc.enPath = "FTP.2nd input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // Input 3's parameters mirror input 2's field for field, reading the
                        // fields that end in 3.
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputBestEffort3;
                        desc.name = "FTPInputBestEffort3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Использовать лучшую запись по тревоге по 3му входу";
                        desc.enPath = "FTP.3rd input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPreFrame3;
                        desc.name = "FTPInputPreFrame3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи перед тревогой по 3му входу";
                        desc.enPath = "FTP.3rd input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPostFrame3;
                        desc.name = "FTPInputPostFrame3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи после тревоги по 3му входу";
                        desc.enPath = "FTP.3rd input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortDuration3;
                        desc.name = "FTPInputEffortDuration3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность попыткок записи по 3му входу";
                        desc.enPath = "FTP.3rd input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortInterval3;
                        desc.name = "FTPInputEffortInterval3";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Интервал между попытками записи по 3му входу";
                        desc.enPath = "FTP.3rd input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // Input 4 completes the set. With input 1 above, BD75_5 therefore gets
                        // twenty FTP recording-parameter entries.
                        desc = new SettingsItemDescription();
                        desc.Check = ftp.InputBestEffort4;
                        desc.name = "FTPInputBestEffort4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Использовать лучшую запись по тревоге по 4му входу";
                        desc.enPath = "FTP.4th input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPreFrame4;
                        desc.name = "FTPInputPreFrame4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи перед тревогой по 4му входу";
                        desc.enPath = "FTP.4th input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputPostFrame4;
                        desc.name = "FTPInputPostFrame4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность записи после тревоги по 4му входу";
                        desc.enPath = "FTP.4th input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortDuration4;
                        desc.name = "FTPInputEffortDuration4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Длительность попыткок записи по 4му входу";
                        desc.enPath = "FTP.4th input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = ftp.InputEffortInterval4;
                        desc.name = "FTPInputEffortInterval4";
                        desc.group = "FTP.";
                        desc.ruPath = "FTP.Интервал между попытками записи по 4му входу";
                        desc.enPath = "FTP.4th input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                }

                #endregion "FTP"

                #region "Mail": MAIL

                // Mail entries need a non-null mail config. They describe a sender, two receivers,
                // two SMTP servers and per-alarm sending and recording settings.
                if (mail != null)
                {
                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.FromMailAddress;
                    desc.name = "Sender";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Адрес отправителя";
                    desc.enPath = "E-Mail.Sender address";
                    // Mail strings are limited to 32 characters, like FTP. SMTP ports use
                    // 1..65535, so 0 is rejected here, unlike the FTP ports.
                    desc.maxlen = 32;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.ToMailAddress;
                    desc.maxlen = 32;
                    desc.name = "Receiver";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Адрес основного получателя";
                    desc.enPath = "E-Mail.Primary receiver address";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailServer;
                    desc.name = "SMTPServer";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Адрес основного сервера";
                    desc.enPath = "E-Mail.Primary server address";
                    desc.maxlen = 32;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = mail.MailPort;
                    desc.name = "SMTPPort";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Порт основного сервера";
                    desc.enPath = "E-Mail.Primary server port";
                    desc.minval = 1;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailLogin;
                    desc.maxlen = 32;
                    desc.name = "SMTPLogin";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Имя пользователя основного сервера";
                    desc.enPath = "E-Mail.Primary server login";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailPwd;
                    desc.name = "SMTPPwd";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Пароль основного сервера";
                    desc.enPath = "E-Mail.Primary server password";
                    desc.maxlen = 32;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    // Only the receiver and server have secondary variants. A single sender
                    // address serves both.
                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.ToMailAddress2;
                    desc.maxlen = 32;
                    desc.name = "Receiver2";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Адрес вспомогательного получателя";
                    desc.enPath = "E-Mail.Secondary receiver address";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailServer2;
                    desc.name = "SMTPServer2";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Адрес вспомогательного сервера";
                    desc.enPath = "E-Mail.Secondary server address";
                    desc.maxlen = 32;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = mail.MailPort2;
                    desc.name = "SMTPPort2";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Порт вспомогательного сервера";
                    desc.enPath = "E-Mail.Secondary server port";
                    desc.minval = 1;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailLogin2;
                    desc.maxlen = 32;
                    desc.name = "SMTPLogin2";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Имя пользователя вспомогательного сервера";
                    desc.enPath = "E-Mail.Secondary server login";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = mail.MailPwd2;
                    desc.name = "SMTPPwd2";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Пароль вспомогательного сервера";
                    desc.enPath = "E-Mail.Secondary server password";
                    desc.maxlen = 32;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    // Input 1 mail sending is offered on every model. What follows depends on the
                    // BD75_5 split.
                    desc = new SettingsItemDescription();
                    desc.Check = mail.InputAlarm;
                    desc.name = "MailInput";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Отправка почты по 1му входу";
                    desc.enPath = "E-Mail.1st input alarm mail send";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    if (CamModel != BD75_5) // Model depended
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = mail.MotionAlarm;
                        desc.name = "MailMotion";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Отправка почты по детектору";
                        desc.enPath = "E-Mail.Detection alarm mail send";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }
                    else
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputAlarm2;
                        desc.name = "MailInput2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Отправка почты по 2му входу";
                        desc.enPath = "E-Mail.2nd input alarm mail send";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputAlarm3;
                        desc.name = "MailInput3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Отправка почты по 3му входу";
                        desc.enPath = "E-Mail.3rd input alarm mail send";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputAlarm4;
                        desc.name = "MailInput4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Отправка почты по 4му входу";
                        desc.enPath = "E-Mail.4th input alarm mail send";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }

                    // first input alarm primary 
                    desc = new SettingsItemDescription();
                    desc.values = new string[2];
                    desc.values[0] = "Primary server";
                    desc.values[1] = "Secondary server";
                    desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                    // Mail server choices are stored counting from 1, so subtracting 1 gives the
                    // index. Example: FirstInputServer 2 gives index 1, "Secondary server".
                    desc.selvalIndex = mail.FirstInputServer - 1;
                    desc.name = "FirstInputServer";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Основной сервер для отправки почты по 1му входу";
                    desc.enPath = "E-Mail.1st input alarm primary mail server";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    // first input alarm secondary 
                    desc = new SettingsItemDescription();
                    desc.values = new string[2];
                    desc.values[0] = "Primary server";
                    desc.values[1] = "Secondary server";
                    desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                    // Input 1 has both a primary and a secondary server choice. Each is an
                    // independent index into the same two options.
                    desc.selvalIndex = mail.SecondInputServer - 1;
                    desc.name = "SecondInputServer";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Вспомогательный сервер для отправки почты по 1му входу";
                    desc.enPath = "E-Mail.1st input alarm secondary mail server";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    if (CamModel != BD75_5) // Model depended
                    {
                        // motion package primary 
                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        // Motion alarms on non-BD75_5 models get the same primary and secondary
                        // choice, shifted by −1 in the same way.
                        desc.selvalIndex = mail.FirstMotionServer - 1;
                        desc.name = "FirstMotionServer";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Основной сервер для отправки почты по детекции";
                        desc.enPath = "E-Mail.Detector alarm primary mail server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        // motion package secondary 
                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = mail.SecondMotionServer - 1;
                        desc.name = "SecondMotionServer";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Вспомогательный сервер для отправки почты по детекции";
                        desc.enPath = "E-Mail.Detector alarm secondary mail server";
                        desc.type = SettingsItemTypes.Enumeration;

                        template.Add(desc);
                    }
                    else
                    {
                        // For BD75_5, inputs 2–4 get only one server choice each, not a primary
                        // and secondary pair, still shifted by −1.
                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = mail.FirstInputServer2 - 1;
                        desc.name = "FirstInputServer2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Сервер для отправки почты по 2му входу";
                        desc.enPath = "E-Mail.2nd input alarm mail server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = mail.FirstInputServer3 - 1;
                        desc.name = "FirstInputServer3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Сервер для отправки почты по 3му входу";
                        desc.enPath = "E-Mail.3rd input alarm mail server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[2];
                        desc.values[0] = "Primary server";
                        desc.values[1] = "Secondary server";
                        desc.SetLocalizedValueNames(new string[] { "Primary", "Secondary" });
                        desc.selvalIndex = mail.FirstInputServer4 - 1;
                        desc.name = "FirstInputServer4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Сервер для отправки почты по 4му входу";
                        desc.enPath = "E-Mail.4th input alarm mail server";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);
                    }

                    desc = new SettingsItemDescription();
                    desc.Check = mail.InputBestEffort;
                    desc.name = "MailInputBestEffort";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Использовать лучшую запись по тревоге по 1му входу";
                    desc.enPath = "E-Mail.1st input recording best effort";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    // The mail recording parameters use the same bounds as FTP: pre- and
                    // post-alarm durations 1..20, effort duration 0..99999, effort interval 0..15.
                    desc = new SettingsItemDescription();
                    desc.defval = mail.InputPreFrame;
                    desc.name = "MailInputPreFrame";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Длительность записи перед тревогой по 1му входу";
                    desc.enPath = "E-Mail.1st input recording duration before alarm";
                    desc.minval = 1;
                    desc.maxval = 20;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = mail.InputPostFrame;
                    desc.name = "MailInputPostFrame";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Длительность записи после тревоги по 1му входу";
                    desc.enPath = "E-Mail.1st input recording duration after alarm";
                    desc.minval = 1;
                    desc.maxval = 20;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = mail.InputEffortDuration;
                    desc.name = "MailInputEffortDuration";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Длительность попыткок записи по 1му входу";
                    desc.enPath = "E-Mail.1st input snap effort duration";
                    desc.minval = 0;
                    desc.maxval = 99999;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = mail.InputEffortInterval;
                    desc.name = "MailInputEffortInterval";
                    desc.group = "Mail.";
                    desc.ruPath = "E-Mail.Интервал между попытками записи по 1му входу";
                    desc.enPath = "E-Mail.1st input snap effort interval";
                    desc.minval = 0;
                    desc.maxval = 15;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // Motion mail recording parameters exist only on non-BD75_5 models and read
                    // the Motion-prefixed fields.
                    if (CamModel != BD75_5) // Model depended
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = mail.MotionBestEffort;
                        desc.name = "MailMotionBestEffort";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Использовать лучшую запись по тревоге по детектору";
                        desc.enPath = "E-Mail.Detection recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.MotionPreFrame;
                        desc.name = "MailMotionPreFrame";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи перед тревогой по детектору";
                        desc.enPath = "E-Mail.Detection recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.MotionPostFrame;
                        desc.name = "MailMotionPostFrame";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи после тревоги по детектору";
                        desc.enPath = "E-Mail.Detection recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.MotionEffortDuration;
                        desc.name = "MailMotionEffortDuration";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность попыткок записи по детектору";
                        desc.enPath = "E-Mail.Detection snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.MotionEffortInterval;
                        desc.name = "MailMotionEffortInterval";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Интервал между попытками записи по детектору";
                        desc.enPath = "E-Mail.Detection snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                    else
                    {
                        // BD75_5 repeats the five recording parameters for inputs 2–4, reading the
                        // fields whose names end in the input number.
                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputBestEffort2;
                        desc.name = "MailInputBestEffort2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Использовать лучшую запись по тревоге по 2му входу";
                        desc.enPath = "E-Mail.2nd input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPreFrame2;
                        desc.name = "MailInputPreFrame2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи перед тревогой по 4му входу";
                        desc.enPath = "E-Mail.2nd input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPostFrame2;
                        desc.name = "MailInputPostFrame2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи после тревоги по 4му входу";
                        desc.enPath = "E-Mail.2nd input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortDuration2;
                        desc.name = "MailInputEffortDuration2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность попыткок записи по 4му входу";
                        desc.enPath = "E-Mail.2nd input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortInterval2;
                        desc.name = "MailInputEffortInterval2";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Интервал между попытками записи по 2му входу";
                        desc.enPath = "E-Mail.2nd input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputBestEffort3;
                        desc.name = "MailInputBestEffort3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Использовать лучшую запись по тревоге по 3му входу";
                        desc.enPath = "E-Mail.3rd input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPreFrame3;
                        desc.name = "MailInputPreFrame3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи перед тревогой по 3му входу";
                        desc.enPath = "E-Mail.3rd input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPostFrame3;
                        desc.name = "MailInputPostFrame3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи после тревоги по 3му входу";
                        desc.enPath = "E-Mail.3rd input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortDuration3;
                        desc.name = "MailInputEffortDuration3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность попыткок записи по 3му входу";
                        desc.enPath = "E-Mail.3rd input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortInterval3;
                        desc.name = "MailInputEffortInterval3";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Интервал между попытками записи по 3му входу";
                        desc.enPath = "E-Mail.3rd input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = mail.InputBestEffort4;
                        desc.name = "MailInputBestEffort4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Использовать лучшую запись по тревоге по 4му входу";
                        desc.enPath = "E-Mail.4th input recording best effort";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPreFrame4;
                        desc.name = "MailInputPreFrame4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи перед тревогой по 4му входу";
                        desc.enPath = "E-Mail.4th input recording duration before alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputPostFrame4;
                        desc.name = "MailInputPostFrame4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность записи после тревоги по 4му входу";
                        desc.enPath = "E-Mail.4th input recording duration after alarm";
                        desc.minval = 1;
                        desc.maxval = 20;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortDuration4;
                        desc.name = "MailInputEffortDuration4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Длительность попыткок записи по 4му входу";
                        desc.enPath = "E-Mail.4th input snap effort duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = mail.InputEffortInterval4;
                        desc.name = "MailInputEffortInterval4";
                        desc.group = "Mail.";
                        desc.ruPath = "E-Mail.Интервал между попытками записи по 4му входу";
                        desc.enPath = "E-Mail.4th input snap effort interval";
                        desc.minval = 0;
                        desc.maxval = 15;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                }

                #endregion "MAIL"

                #region "TIME": TIME

                // Time entries need a non-null time config. They cover the current clock, the NTP
                // server, the update interval, the sync source and the time zone.
                if (time != null)
                {
                    desc = new SettingsItemDescription();
                    // The date part comes from ToShortDateString, which follows the current
                    // culture. The time part is TimeOfDay's TimeSpan text, hh:mm:ss plus any
                    // fraction. The result is one editable string, not a date control.
                    desc.defstrval = time.SysTime.ToShortDateString() + " " + time.SysTime.TimeOfDay;
                    desc.name = "DateTime";
                    desc.group = "Time.";
                    desc.ruPath = "Дата и время.Дата и время";
                    desc.enPath = "Date and time.Date and time";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The NTP server address is limited to 32 characters, like the FTP and mail
                    // hosts.
                    desc.defstrval = time.NTPServer;
                    desc.maxlen = 32;
                    desc.name = "NTPServer";
                    desc.group = "Time.";
                    desc.ruPath = "Дата и время.Адрес сервера NTP";
                    desc.enPath = "Date and time.NTP server address";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.values = new string[3];
                    desc.values[0] = "hour";
                    desc.values[1] = "day";
                    desc.values[2] = "week";
                    desc.SetLocalizedValueNames(new string[] { "Hour", "Day", "Week" });
                    for (int i = 0; i < 3; i++)
                    {
                        // UpdateInterval must equal "hour", "day" or "week" exactly. Any other
                        // value leaves the selection at its initial state.
                        if (desc.values[i] == time.UpdateInterval)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "UpdateInterval";
                    desc.group = "Time.";
                    desc.ruPath = "Дата и время.Частота обновления";
                    desc.enPath = "Date and time.Update interval";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.values = new string[3];
                    desc.values[0] = "PC";
                    desc.values[1] = "NTP";
                    desc.values[2] = "None";
                    desc.SetLocalizedValueNames(new string[] { "PC", "NTP", "No" });
                    for (int i = 0; i < 3; i++)
                    {
                        // SyncSource is matched exactly against "PC", "NTP" and "None". The "None"
                        // option is labelled with the No key.
                        if (desc.values[i] == time.SyncSource)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "SyncSource";
                    desc.group = "Time.";
                    desc.ruPath = "Дата и время.Метод синхронизации";
                    desc.enPath = "Date and time.Sync method";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The 33 time-zone strings are compared literally with time.TimeZone. The
                    // comma decimals, as in "GMT+5,5", and the spacing of "GMT -01:00" must match
                    // the device's text exactly.
                    desc.values = new string[33];
                    desc.values[0] = "GMT-12";
                    desc.values[1] = "GMT-11";
                    desc.values[2] = "GMT-10";
                    desc.values[3] = "GMT-9";
                    desc.values[4] = "GMT-8";
                    desc.values[5] = "GMT-7";
                    desc.values[6] = "GMT-6";
                    desc.values[7] = "GMT-5";
                    desc.values[8] = "GMT-4";
                    desc.values[9] = "GMT-3,5";
                    desc.values[10] = "GMT-3";
                    desc.values[11] = "GMT-2";
                    desc.values[12] = "GMT-1";
                    desc.values[13] = "GMT -01:00";
                    desc.values[14] = "GMT";
                    desc.values[15] = "GMT+1";
                    desc.values[16] = "GMT+2";
                    desc.values[17] = "GMT+3";
                    desc.values[18] = "GMT+3,5";
                    desc.values[19] = "GMT+4";
                    desc.values[20] = "GMT+4,5";
                    desc.values[21] = "GMT+5";
                    desc.values[22] = "GMT+5,5";
                    desc.values[23] = "GMT+5,75";
                    desc.values[24] = "GMT+6,5";
                    desc.values[25] = "GMT+7";
                    desc.values[26] = "GMT+8";
                    desc.values[27] = "GMT+9";
                    desc.values[28] = "GMT+9,5";
                    desc.values[29] = "GMT+10";
                    desc.values[30] = "GMT+11";
                    desc.values[31] = "GMT+12";
                    desc.values[32] = "GMT+13";
                    for (int i = 0; i < 33; i++)
                    {
                        if (desc.values[i] == time.TimeZone)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "NTPTimeZone";
                    desc.group = "Time.";
                    desc.ruPath = "Дата и время.Часовой пояс для NTP";
                    desc.enPath = "Date and time.NTP time zone";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);
                }

                #endregion "TIME"


                #region "Пользователь": USERS


                // Each user becomes one enumeration value, "name:password:level". Example: user
                // op, password abc, level 2 becomes "op:abc:2". The array has one slot per user,
                // so slot i always matches users[i].
                if (users != null)
                {
                    desc = new SettingsItemDescription();
                    desc.values = new string[users.Count];
                    for (int i = 0; i < users.Count; i++)
                    {
                        // A user whose name and password are both empty leaves its slot null
                        // rather than being dropped, so indices stay aligned with the user list.
                        if (!(users[i].Username == "" && users[i].Password == ""))
                        {
                            desc.values[i] = users[i].Username + ":" + users[i].Password + ":" + users[i].Level;
                        }
                    }

                    desc.name = "UserList";
                    desc.group = "Users.";
                    desc.ruPath = "Пользователи.Список пользователей";
                    desc.enPath = "User.User list";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);
                }

                #endregion "Пользователь"


                #region "RTP": RTP

                // RTP entries need a non-null rtp config. Every port is limited to 1024..65535,
                // and TTL to 1..255.
                if (rtp != null)
                {
                    desc = new SettingsItemDescription();
                    desc.defval = rtp.AudioPort;
                    desc.name = "AudioPort";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.Порт аудио";
                    desc.enPath = "RTP.Audio port";
                    desc.minval = 1024;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = rtp.H264Port;
                    desc.name = "H264Port";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.Порт H264";
                    desc.enPath = "RTP.H264 Port";
                    desc.minval = 1024;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = rtp.H264Port2;
                    desc.name = "H264Port2";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.Порт H264#2";
                    desc.enPath = "RTP.H264 Port#2";
                    desc.minval = 1024;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = rtp.MpegPort;
                    desc.name = "MPEGPort";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.Порт MPEG";
                    desc.enPath = "RTP.MPEG Port";
                    desc.minval = 1024;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = rtp.MjpegPort;
                    desc.name = "MJPEGPort";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.Порт MJPEG";
                    desc.enPath = "RTP.MJPEG Port";
                    desc.minval = 1024;
                    desc.maxval = 65535;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = rtp.TTL;
                    desc.name = "TTL";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.TTL";
                    desc.enPath = "RTP.TTL";
                    desc.minval = 1;
                    desc.maxval = 255;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The audio and video IP strings allow at most 25 characters, fewer than the
                    // 32 used for server names.
                    desc.defstrval = rtp.AudioIP;
                    desc.name = "AudioIP";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.IP аудио";
                    desc.enPath = "RTP.Audio IP";
                    desc.maxlen = 25;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defstrval = rtp.VideoIP;
                    desc.name = "VideoIP";
                    desc.group = "RTP.";
                    desc.ruPath = "RTP.IP видео";
                    desc.enPath = "RTP.Video IP";
                    desc.maxlen = 25;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);
                }

                #endregion "RTP"

                #region "OSD": OSD

                // Background and text colour choices exist only on exact BD3070. The four colours
                // are compared exactly with osd.BGColor and osd.Color.
                if (CamModel == BD3070)
                {
                    desc = new SettingsItemDescription();
                    desc.values = new string[4];
                    desc.values[0] = "black";
                    desc.values[1] = "white";
                    desc.values[2] = "red";
                    desc.values[3] = "transparent";
                    desc.SetLocalizedValueNames(new string[] { "Black", "White", "Red", "Transparent" });
                    for (int i = 0; i < 4; i++)
                    {
                        if (desc.values[i] == osd.BGColor)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "OSDBackColor";
                    desc.group = "OSD.";
                    desc.ruPath = "OSD.Цвет фона";
                    desc.enPath = "OSD.Background color";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.values = new string[4];
                    desc.values[0] = "black";
                    desc.values[1] = "white";
                    desc.values[2] = "red";
                    desc.values[3] = "transparent";
                    desc.SetLocalizedValueNames(new string[] { "Black", "White", "Red", "Transparent" });
                    for (int i = 0; i < 4; i++)
                    {
                        if (desc.values[i] == osd.Color)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "OSDTextColor";
                    desc.group = "OSD.";
                    desc.ruPath = "OSD.Цвет текста";
                    desc.enPath = "OSD.Text color";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);
                }

                // The date, time and title switches and the title text are added for every model,
                // after the BD3070-only colour entries.
                desc = new SettingsItemDescription();
                desc.Check = osd.DateOn;
                desc.name = "OSDDate";
                desc.group = "OSD.";
                desc.ruPath = "OSD.Дата вкл/выкл";
                desc.enPath = "OSD.Date on/off";
                desc.type = SettingsItemTypes.Checkbox;
                template.Add(desc);

                desc = new SettingsItemDescription();
                desc.Check = osd.ClockOn;
                desc.name = "OSDTime";
                desc.group = "OSD.";
                desc.ruPath = "OSD.Время вкл/выкл";
                desc.enPath = "OSD.Time on/off";
                desc.type = SettingsItemTypes.Checkbox;
                template.Add(desc);

                desc = new SettingsItemDescription();
                desc.Check = osd.TextOn;
                desc.name = "OSDTitle";
                desc.group = "OSD.";
                desc.ruPath = "OSD.Примечание вкл/выкл";
                desc.enPath = "OSD.Title on/off";
                desc.type = SettingsItemTypes.Checkbox;
                template.Add(desc);

                desc = new SettingsItemDescription();
                // The title text has no maxlen set, unlike most other string entries in the
                // method.
                desc.defstrval = osd.Text;
                desc.name = "Title";
                desc.group = "OSD.";
                desc.ruPath = "OSD.Текст примечания";
                desc.enPath = "OSD.Title text";
                desc.type = SettingsItemTypes.Str;
                template.Add(desc);

                #endregion "OSD"


                #region "UPNP": UPNP

                // UPnP entries appear only when upnpOptions was fetched, that is, when the model
                // string does not contain "BD75".
                if (upnpOptions != null)
                {
                    desc = new SettingsItemDescription();
                    desc.Check = upnpOptions.UPNPOn;
                    desc.name = "UPNPOn";
                    desc.group = "UPNP.";
                    desc.ruPath = "UPnP.UPnP вкл/выкл";
                    desc.enPath = "UPnP.UPnP on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.Check = upnpOptions.NATTraversal;
                    desc.name = "UPNPNATOn";
                    desc.group = "UPNP.";
                    desc.ruPath = "UPnP.Прохождение NAT используя UPnP, вкл/выкл";
                    desc.enPath = "UPnP.UPnP NAT traversal on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The UPnP friendly name allows 100 characters, the same limit as the DDNS
                    // strings.
                    desc.defstrval = upnpOptions.FriendlyName;
                    desc.name = "UPNPName";
                    desc.group = "UPNP.";
                    desc.ruPath = "UPnP.Имя UPnP";
                    desc.enPath = "UPnP.UPnP name";
                    desc.maxlen = 100;
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);
                }

                #endregion "UPNP"


                #region "Event": EVENT

                // Event entries cover input and output levels and what each alarm triggers: the
                // alarm output, recording with a file name, a maximum file number and a suffix
                // mode, pre-record time, and record duration.
                if (eventIO != null)
                {
                    desc = new SettingsItemDescription();
                    desc.Check = eventIO.HighInput;
                    desc.name = "HighInput";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Уровень 1го входа";
                    desc.enPath = "Event-triggered actions.1st input level";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    // BD75_5 has four alarm inputs, so it gets level checkboxes for inputs 2–4.
                    // Every other model shows only input 1's level.
                    if (CamModel == BD75_5)
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.HighInput2;
                        desc.name = "HighInput2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Уровень 2го входа";
                        desc.enPath = "Event-triggered actions.2nd input level";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.HighInput3;
                        desc.name = "HighInput3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Уровень 3го входа";
                        desc.enPath = "Event-triggered actions.3rd input level";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.HighInput4;
                        desc.name = "HighInput4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Уровень 4го входа";
                        desc.enPath = "Event-triggered actions.4th input level";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);
                    }

                    // One output-level checkbox is added for every model, whatever its input
                    // count.
                    desc = new SettingsItemDescription();
                    desc.Check = eventIO.HighOutput;
                    desc.name = "HighOutput";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Уровень выхода";
                    desc.enPath = "Event-triggered actions.Output level";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.Check = eventIO.InputOn;
                    desc.name = "InputEventEnabled";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Тревожный вход 1 вкл/выкл";
                    desc.enPath = "Event-triggered actions.1th alarm input on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.Check = eventIO.InputOutTrigger;
                    desc.name = "InputEventOutTrigger";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Активация тревожного выхода по 1му входу вкл/выкл";
                    desc.enPath = "Event-triggered actions.1st input alarm output triggering on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.Check = eventIO.InputRecording;
                    desc.name = "InputEventRecording";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Запись по 1му входу вкл/выкл";
                    desc.enPath = "Event-triggered actions.1st input recording on/off";
                    desc.type = SettingsItemTypes.Checkbox;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The file name passes through as text with no maxlen, unlike the FTP and mail
                    // strings.
                    desc.defstrval = eventIO.InputFile;
                    desc.name = "InputEventFileName";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Имя файла записи по 1му входу";
                    desc.enPath = "Event-triggered actions.1st input record file name";
                    desc.type = SettingsItemTypes.Str;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // The maximum file number is converted with Convert.ToInt32. An unconvertible
                    // value raises an exception that the outer catch wraps, and the range allows
                    // 0..9999999.
                    desc.defval = Convert.ToInt32(eventIO.InputMaxNubmer);
                    desc.name = "InputEventMaxFileNumber";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Максимальный номер файла записи по 1му входу";
                    desc.enPath = "Event-triggered actions.1st input record file maximum number";
                    desc.minval = 0;
                    desc.maxval = 9999999;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.values = new string[4];
                    desc.values[0] = "Date/Time suffix";
                    desc.values[1] = "Sequence without limit";
                    desc.values[2] = "Sequence till max number";
                    desc.values[3] = "Overwrite";
                    desc.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNoLimit", "SequenceToMax", "Overwrite" });
                    // InputSuffix is an integer index into the four suffix modes. A value outside
                    // 0..3 leaves the selection at its initial state.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == eventIO.InputSuffix)
                        {
                            desc.selvalIndex = i;
                        }
                    }

                    desc.name = "InputEventFileSuffix";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Суффикс имени файла записи по 1му входу";
                    desc.enPath = "Event-triggered actions.1st input record file suffix";
                    desc.type = SettingsItemTypes.Enumeration;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    // Pre-record time is limited to 1..3, much tighter than the 0..99999 of the
                    // record duration that follows.
                    desc.defval = Convert.ToInt32(eventIO.InputRecordPreTime);
                    desc.name = "InputRecordPreTime";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Длительность пре-съемки по 1му входу";
                    desc.enPath = "Event-triggered actions.1st input snap pre-record duration";
                    desc.minval = 1;
                    desc.maxval = 3;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    desc = new SettingsItemDescription();
                    desc.defval = eventIO.InputRecordFrameInterval;
                    desc.name = "InputRecordFrameInterval";
                    desc.group = "Events.";
                    desc.ruPath = "Действия при событиях.Длительность съемки по 1му входу";
                    desc.enPath = "Event-triggered actions.1st input snap record duration";
                    desc.minval = 0;
                    desc.maxval = 99999;
                    desc.type = SettingsItemTypes.Integer;
                    template.Add(desc);

                    // Only BD75_5 gets PTZ actions on alarm inputs, with an on/off switch, a
                    // function, a line number and a duration.
                    if (CamModel == BD75_5) // BD_RVZ
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputPTZEnabled;
                        desc.name = "InputPTZEnabled";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.PTZ по 1му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.1st input PTZ on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        // Subtracting 1 maps 1 to preset, 2 to sequence, 3 to autopan and 4 to
                        // cruise. A stored 0 gives −1, which is clamped to index 0. Example: 3
                        // gives index 2, autopan.
                        desc.selvalIndex = eventIO.InputPTZFunction - 1;
                        if (desc.selvalIndex == -1) { desc.selvalIndex = 0; }
                        desc.values = new string[4];
                        desc.values[0] = "preset";
                        desc.values[1] = "sequence";
                        desc.values[2] = "autopan";
                        desc.values[3] = "cruise";
                        desc.SetLocalizedValueNames(new string[] { "Preset", "Sequence", "AutoPan", "Cruise" });
                        desc.name = "InputPTZFunction";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Действие PTZ по 1му входу";
                        desc.enPath = "Event-triggered actions.1st input PTZ action";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        // The PTZ line runs 0..255 and the PTZ time 0..127, both converted with
                        // Convert.ToInt32.
                        desc.defval = Convert.ToInt32(eventIO.InputPTZLine);
                        desc.name = "InputPTZLine";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Линия действия PTZ по 1му входу";
                        desc.enPath = "Event-triggered actions.1st input PTZ line duration";
                        desc.minval = 0;
                        desc.maxval = 255;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputPTZTime);
                        desc.name = "InputPTZTime";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность действия PTZ по 1му входу";
                        desc.enPath = "Event-triggered actions.1st input PTZ action duration";
                        desc.minval = 0;
                        desc.maxval = 127;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }

                    // Non-BD75_5 models get motion-detection events with the same seven parameters
                    // as input 1 and the same bounds.
                    if (CamModel != BD75_5) // Model depended
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.MotionOn;
                        desc.name = "MotionEventEnabled";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Тревога по детектору вкл/выкл";
                        desc.enPath = "Event-triggered actions.Motion alarm on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.MotionOutTrigger;
                        desc.name = "MotionEventOutTrigger";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Включение тревожного выхода по детектору";
                        desc.enPath = "Event-triggered actions.Alarm output activation on detection";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.MotionRecording;
                        desc.name = "MotionEventRecording";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Включение записи по детектору";
                        desc.enPath = "Event-triggered actions.Recording on detection";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defstrval = eventIO.MotionFile;
                        desc.name = "MotionEventFileName";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Имя файла записи по детектору";
                        desc.enPath = "Event-triggered actions.Detector recording file name";
                        desc.type = SettingsItemTypes.Str;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.MotionMaxNubmer);
                        desc.name = "MotionEventMaxFileNumber";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Максимальный номер файла записи по детектору";
                        desc.enPath = "Event-triggered actions.Detection record file maximum number";
                        desc.minval = 0;
                        desc.maxval = 9999999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[4];
                        desc.values[0] = "Date/Time suffix";
                        desc.values[1] = "Sequence without limit";
                        desc.values[2] = "Sequence till max number";
                        desc.values[3] = "Overwrite";
                        desc.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNoLimit", "SequenceToMax", "Overwrite" });
                        // MotionSuffix follows the same rule as InputSuffix: an integer index 0..3
                        // into the four suffix modes.
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == eventIO.MotionSuffix)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "MotionEventFileSuffix";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Суффикс имени файла записи по детектору";
                        desc.enPath = "Event-triggered actions.Detection record file suffix";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.MotionRecordPreTime);
                        desc.name = "MotionRecordPreTime";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность пре-съемки по детектору";
                        desc.enPath = "Event-triggered actions.Detector snap pre-record duration";
                        desc.minval = 1;
                        desc.maxval = 3;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = eventIO.MotionRecordFrameInterval;
                        desc.name = "MotionRecordFrameInterval";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность съемки по детектору";
                        desc.enPath = "Event-triggered actions.Detector snap record duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);
                    }
                    else // BD_RVZ 4 inputs and no motion
                    {
                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOn2;
                        desc.name = "InputEventEnabled2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Тревожный вход 2 вкл/выкл";
                        desc.enPath = "Event-triggered actions.2nd alarm input on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOutTrigger2;
                        desc.name = "InputEventOutTrigger2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Активация тревожного выхода по 2му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.2nd input alarm output triggering on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputRecording2;
                        desc.name = "InputEventRecording2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Запись по 2му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.2nd input recording on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defstrval = eventIO.InputFile2;
                        desc.name = "InputEventFileName2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Имя файла записи по 2му входу";
                        desc.enPath = "Event-triggered actions.2nd input record file name";
                        desc.type = SettingsItemTypes.Str;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputMaxNubmer2);
                        desc.name = "InputEventMaxFileNumber2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Максимальный номер файла записи по 2му входу";
                        desc.enPath = "Event-triggered actions.2nd input record file maximum number";
                        desc.minval = 0;
                        desc.maxval = 9999999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[4];
                        desc.values[0] = "Date/Time suffix";
                        desc.values[1] = "Sequence without limit";
                        desc.values[2] = "Sequence till max number";
                        desc.values[3] = "Overwrite";
                        desc.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNoLimit", "SequenceToMax", "Overwrite" });
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == eventIO.InputSuffix2)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "InputEventFileSuffix2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Суффикс имени файла записи по 2му входу";
                        desc.enPath = "Event-triggered actions.2nd input record file suffix";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputRecordPreTime2);
                        desc.name = "InputRecordPreTime2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность пре-съемки по 2му входу";
                        desc.enPath = "Event-triggered actions.2nd input snap pre-record duration";
                        desc.minval = 1;
                        desc.maxval = 3;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = eventIO.InputRecordFrameInterval2;
                        desc.name = "InputRecordFrameInterval2";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность съемки по 2му входу";
                        desc.enPath = "Event-triggered actions.2nd input snap record duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // This branch runs only when CamModel equals BD75_5, so this test always
                        // passes and input 2's PTZ entries are always added.
                        if (CamModel == BD75_5)
                        {
                            desc = new SettingsItemDescription();
                            desc.Check = eventIO.InputPTZEnabled2;
                            desc.name = "InputPTZEnabled2";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.PTZ по 2му входу вкл/выкл";
                            desc.enPath = "Event-triggered actions.2nd input PTZ on/off";
                            desc.type = SettingsItemTypes.Checkbox;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            // The same −1 shift and clamp of 0 to index 0 apply to
                            // InputPTZFunction2.
                            desc.selvalIndex = eventIO.InputPTZFunction2 - 1;
                            if (desc.selvalIndex == -1) { desc.selvalIndex = 0; }
                            desc.values = new string[4];
                            desc.values[0] = "preset";
                            desc.values[1] = "sequence";
                            desc.values[2] = "autopan";
                            desc.values[3] = "cruise";
                            desc.SetLocalizedValueNames(new string[] { "Preset", "Sequence", "AutoPan", "Cruise" });
                            desc.name = "InputPTZFunction2";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Действие PTZ по 2му входу";
                            desc.enPath = "Event-triggered actions.2nd input PTZ action";
                            desc.type = SettingsItemTypes.Enumeration;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZLine2);
                            desc.name = "InputPTZLine2";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Линия действия PTZ по 2му входу";
                            desc.enPath = "Event-triggered actions.2nd input PTZ line duration";
                            desc.minval = 0;
                            desc.maxval = 255;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZTime2);
                            desc.name = "InputPTZTime2";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Длительность действия PTZ по 2му входу";
                            desc.enPath = "Event-triggered actions.2nd input PTZ action duration";
                            desc.minval = 0;
                            desc.maxval = 127;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);
                        }

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOn3;
                        desc.name = "InputEventEnabled3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Тревожный вход 3 вкл/выкл";
                        desc.enPath = "Event-triggered actions.3rd alarm input on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOutTrigger3;
                        desc.name = "InputEventOutTrigger3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Активация тревожного выхода по 3му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.3rd input alarm output triggering on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputRecording3;
                        desc.name = "InputEventRecording3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Запись по 3му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.3rd input recording on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defstrval = eventIO.InputFile3;
                        desc.name = "InputEventFileName3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Имя файла записи по 3му входу";
                        desc.enPath = "Event-triggered actions.3rd input record file name";
                        desc.type = SettingsItemTypes.Str;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputMaxNubmer3);
                        desc.name = "InputEventMaxFileNumber3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Максимальный номер файла записи по 3му входу";
                        desc.enPath = "Event-triggered actions.3rd input record file maximum number";
                        desc.minval = 0;
                        desc.maxval = 9999999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[4];
                        desc.values[0] = "Date/Time suffix";
                        desc.values[1] = "Sequence without limit";
                        desc.values[2] = "Sequence till max number";
                        desc.values[3] = "Overwrite";
                        desc.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNoLimit", "SequenceToMax", "Overwrite" });
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == eventIO.InputSuffix3)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "InputEventFileSuffix3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Суффикс имени файла записи по 3му входу";
                        desc.enPath = "Event-triggered actions.3rd input record file suffix";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputRecordPreTime3);
                        desc.name = "InputRecordPreTime3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность пре-съемки по 3му входу";
                        desc.enPath = "Event-triggered actions.3rd input snap pre-record duration";
                        desc.minval = 1;
                        desc.maxval = 3;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = eventIO.InputRecordFrameInterval3;
                        desc.name = "InputRecordFrameInterval3";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность съемки по 3му входу";
                        desc.enPath = "Event-triggered actions.3rd input snap record duration";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // As for input 2, this test always passes within the BD75_5 branch, so
                        // input 3's PTZ entries are always added.
                        if (CamModel == BD75_5) // BD_RVZ
                        {
                            desc = new SettingsItemDescription();
                            desc.Check = eventIO.InputPTZEnabled3;
                            desc.name = "InputPTZEnabled3";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.PTZ по 3му входу вкл/выкл";
                            desc.enPath = "Event-triggered actions.3rd input PTZ on/off";
                            desc.type = SettingsItemTypes.Checkbox;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            // InputPTZFunction3 uses the same shift: a stored 4 gives index 3,
                            // cruise.
                            desc.selvalIndex = eventIO.InputPTZFunction3 - 1;
                            if (desc.selvalIndex == -1) { desc.selvalIndex = 0; }
                            desc.values = new string[4];
                            desc.values[0] = "preset";
                            desc.values[1] = "sequence";
                            desc.values[2] = "autopan";
                            desc.values[3] = "cruise";
                            desc.SetLocalizedValueNames(new string[] { "Preset", "Sequence", "AutoPan", "Cruise" });
                            desc.name = "InputPTZFunction3";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Действие PTZ по 3му входу";
                            desc.enPath = "Event-triggered actions.3rd input PTZ action";
                            desc.type = SettingsItemTypes.Enumeration;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZLine3);
                            desc.name = "InputPTZLine3";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Линия действия PTZ по 3му входу";
                            desc.enPath = "Event-triggered actions.3rd input PTZ line duration";
                            desc.minval = 0;
                            desc.maxval = 255;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZTime3);
                            desc.name = "InputPTZTime3";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Длительность действия PTZ по 3му входу";
                            desc.enPath = "Event-triggered actions.3rd input PTZ action duration";
                            desc.minval = 0;
                            desc.maxval = 127;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);
                        }

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOn4;
                        desc.name = "InputEventEnabled4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Тревожный вход 4 вкл/выкл";
                        desc.enPath = "Event-triggered actions.4th alarm input on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputOutTrigger4;
                        desc.name = "InputEventOutTrigger4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Активация тревожного выхода по 4му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.4th input alarm output triggering on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.Check = eventIO.InputRecording4;
                        desc.name = "InputEventRecording4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Запись по 4му входу вкл/выкл";
                        desc.enPath = "Event-triggered actions.4th input recording on/off";
                        desc.type = SettingsItemTypes.Checkbox;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defstrval = eventIO.InputFile4;
                        desc.name = "InputEventFileName4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Имя файла записи по 4му входу";
                        desc.enPath = "Event-triggered actions.4th input record file name";
                        desc.type = SettingsItemTypes.Str;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputMaxNubmer4);
                        desc.name = "InputEventMaxFileNumber4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Максимальный номер файла записи по 4му входу";
                        desc.enPath = "Event-triggered actions.4th input record file maximum number";
                        desc.minval = 0;
                        desc.maxval = 9999999;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.values = new string[4];
                        desc.values[0] = "Date/Time suffix";
                        desc.values[1] = "Sequence without limit";
                        desc.values[2] = "Sequence till max number";
                        desc.values[3] = "Overwrite";
                        desc.SetLocalizedValueNames(new string[] { "DateTime", "SequenceNoLimit", "SequenceToMax", "Overwrite" });
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == eventIO.InputSuffix4)
                            {
                                desc.selvalIndex = i;
                            }
                        }

                        desc.name = "InputEventFileSuffix4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Суффикс имени файла записи по 4му входу";
                        desc.enPath = "Event-triggered actions.4th input record file suffix";
                        desc.type = SettingsItemTypes.Enumeration;
                        template.Add(desc);

                        desc = new SettingsItemDescription();
                        desc.defval = Convert.ToInt32(eventIO.InputRecordPreTime4);
                        desc.name = "InputRecordPreTime4";
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность пре-съемки по 4му входу";
                        desc.enPath = "Event-triggered actions.4th input snap pre-record duration";
                        desc.minval = 1;
                        desc.maxval = 3;
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        // The fields are set in a different order here, which has no effect
                        // because the entry is added only after all of them are set.
                        desc = new SettingsItemDescription();
                        desc.defval = eventIO.InputRecordFrameInterval4;
                        desc.name = "InputRecordFrameInterval4";
                        desc.minval = 0;
                        desc.maxval = 99999;
                        desc.group = "Events.";
                        desc.ruPath = "Действия при событиях.Длительность съемки по 4му входу";
                        desc.enPath = "Event-triggered actions.4th input snap record duration";
                        desc.type = SettingsItemTypes.Integer;
                        template.Add(desc);

                        if (CamModel == BD75_5) // BD_RVZ
                        {
                            desc = new SettingsItemDescription();
                            desc.Check = eventIO.InputPTZEnabled4;
                            desc.name = "InputPTZEnabled4";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.PTZ по 4му входу вкл/выкл";
                            desc.enPath = "Event-triggered actions.4th input PTZ on/off";
                            desc.type = SettingsItemTypes.Checkbox;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            // InputPTZFunction4 gets the same −1 shift, and a stored 0 is clamped
                            // to index 0, preset.
                            desc.selvalIndex = eventIO.InputPTZFunction4 - 1;
                            if (desc.selvalIndex == -1) { desc.selvalIndex = 0; }
                            desc.values = new string[4];
                            desc.values[0] = "preset";
                            desc.values[1] = "sequence";
                            desc.values[2] = "autopan";
                            desc.values[3] = "cruise";
                            desc.SetLocalizedValueNames(new string[] { "Preset", "Sequence", "AutoPan", "Cruise" });
                            desc.name = "InputPTZFunction4";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Действие PTZ по 4му входу";
                            desc.enPath = "Event-triggered actions.4th input PTZ action";
                            desc.type = SettingsItemTypes.Enumeration;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZLine4);
                            desc.name = "InputPTZLine4";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Линия действия PTZ по 4му входу";
                            desc.enPath = "Event-triggered actions.4th input PTZ line duration";
                            desc.minval = 0;
                            desc.maxval = 255;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);

                            desc = new SettingsItemDescription();
                            desc.defval = Convert.ToInt32(eventIO.InputPTZTime4);
                            desc.name = "InputPTZTime4";
                            desc.group = "Events.";
                            desc.ruPath = "Действия при событиях.Длительность действия PTZ по 4му входу";
                            desc.enPath = "Event-triggered actions.4th input PTZ action duration";
                            desc.minval = 0;
                            desc.maxval = 127;
                            desc.type = SettingsItemTypes.Integer;
                            template.Add(desc);
                        }
                    }
                }

                #endregion EVENT

                #region "Schedule: SCHEDULE"

                // The schedule entry exists only when the model is not exactly BD75_5 and
                // GetSchedule returned an object. It carries that CamSchedule object itself in
                // varObj, not a default value.
                if (Schedule != null)
                {
                    desc = new SettingsItemDescription();
                    desc.varObj = Schedule;
                    desc.name = "Schedule";
                    desc.group = "Schedule.";
                    desc.ruPath = "Расписание.Расписание записи";
                    desc.enPath = "Schedule.Recording schedule";
                    desc.type = SettingsItemTypes.Schedule;
                    template.Add(desc);
                }


                // The camera title is added for every model as the final entry, taken from
                // DeviceName and placed in the System group.
                desc = new SettingsItemDescription();
                desc.defstrval = DeviceName;
                desc.name = "CameraTitle";
                desc.group = "System.";
                desc.ruPath = "Системные.Имя камеры";
                desc.enPath = "Systeme.Camera name";
                desc.type = SettingsItemTypes.Str;
                template.Add(desc);

                #endregion
            }
            catch (Exception e)
            {
                // Every exception inside the try, including those from the config calls and from
                // number parsing, is wrapped with conString and the original as the cause. The
                // permission exception is not wrapped, because it is thrown before the try.
                throw new CameraTemplateGettingException(conString, e);
            }

            // This is reached only when every section was built without throwing. The list is
            // created new on each call, so it is not shared between calls.
            return template;
        }
    }
}
