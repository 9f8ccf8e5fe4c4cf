/*
 * Builds the settings template for a camera: a flat list of SettingsItemDescription entries that
 * hold the device's current values and allowed ranges or choices, grouped under the prefixes
 * System, Time, Connection, RTSP, Video, Image, OSD, Audio and Users. Each group is read inside
 * its own try with an empty catch, so a group that fails to read simply adds fewer items or none.
 * Video, Image, OSD and Audio read every channel by writing _conString.channel before each device
 * call, then put back the channel saved at the start. This shared connection state is why the
 * reads must stay in that order. Per-model capability objects built by the Distribute calls decide
 * which items appear and what their limits are. A camera with more than one channel gets the Mul*
 * item types, which hold one value per channel; a single-channel camera gets scalar types that use
 * channel 0 only.
 */
using Peldatro.Camera;
using Peldatro.Core;
using Peldatro.NetworkDeviceInfo;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.Support;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using Peldatro.Camera.Settings;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.BSeries.API
{
    public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters
    {
        #region Template

        /// <summary>
        /// Returns the items in the order the sections run, because later sections only append to
        /// the same list. A section that throws keeps whatever it had already added and loses the
        /// items it had not reached yet. An exception outside the per-section try blocks goes to
        /// the outer catch and is wrapped.
        /// </summary>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // The predicate accepts a security level only when it equals 2047. The call sits
            // before the outer try, so any exception it throws reaches the caller unwrapped rather
            // than as CameraTemplateGettingException.
            CheckSecurityLevel(sl => (long)sl == 2047L, true);

            // If every section fails, this list is still returned, just empty, because the section
            // catches swallow their errors and never reach the outer catch.
            var list = new List<SettingsItemDescription>();
            try
            {
                // This assigns a static delegate on SettingsItemDescription, so it affects every
                // instance, not just the ones built here. It runs first so that localized text
                // lookups resolve through this assembly's Messages resources.
                SettingsItemDescription.GetLocalizedText = Messages.ResourceManager.GetString;
                // The channel is saved here because the per-channel loops below overwrite
                // _conString.channel on the shared connection. Each of those sections writes this
                // value back after reading so that later calls address the original channel again.
                var channelBKP = _conString.channel;
                // One flag picks the item shape everywhere below. With channelNum 1 an item is
                // Integer, Str or Checkbox and is filled from index 0. With channelNum 2 it is
                // MulInt, MulEnum, MulCheck or MulStr and is filled for channels 0 and 1.
                var isMultiChannel = (channelNum > 1);
                // One variable is reused for every item. Each item is created fresh, finished and
                // added to the list before the next constructor call replaces it.
                SettingsItemDescription p = null;
                // The section prefix is passed as the first constructor argument. It is reassigned
                // at the top of each section, so an item always takes the prefix of the section it
                // is built in.
                var pref = "";

                //System
                try
                {
                    // The cast follows the call directly, so a result of another type raises
                    // InvalidCastException. The empty catch swallows it and the template then has
                    // no System item.
                    VideoSource.SysOptions sys = (VideoSource.SysOptions)GetSysConfig();
                    pref = "System.";
                    // The camera title is a free-text item limited to 32 characters, with the
                    // device's current name as its default string.
                    p = new SettingsItemDescription(pref, "CameraTitle", SettingsItemTypes.Str, channelNum);
                    p.defstrval = sys.SysName;
                    p.maxlen = 32;
                    // Both paths pair a group label and an item label with a dot. The Russian and
                    // English texts are kept in parallel for every item.
                    p.ruPath = "Системные.Имя камеры";
                    p.enPath = "System.Camera name";
                    list.Add(p);
                }
                catch { }

                // Date and time get their own try, so a clock read failure does not stop the NTP
                // items below from being built.
                try
                {
                    // The device clock is read once here. The value is only shown as a default
                    // string and is not kept anywhere else.
                    DateTime time = GetDateTime();
                    pref = "Time.";
                    p = new SettingsItemDescription(pref, "DateTime", SettingsItemTypes.Str, channelNum);
                    // DateTime.ToString() without a format uses the current thread culture, so the
                    // default text differs between machines with different regional settings.
                    p.defstrval = time.ToString();
                    p.ruPath = "Дата и время.Дата и время";
                    p.enPath = "Date and time.Date and time";
                    list.Add(p);
                }
                catch { }

                // NTP has its own try. If GetNTPConfig throws, neither NTP item is added; if it
                // succeeds, both are added.
                try
                {
                    NTPConfig ntp_config = GetNTPConfig();
                    pref = "Time.";
                    p = new SettingsItemDescription(pref, "NTPServer", SettingsItemTypes.Str, channelNum);
                    // The server address is limited to 32 characters, the same as the camera
                    // title.
                    p.defstrval = ntp_config.ServerURL;
                    p.maxlen = 32;
                    p.ruPath = "Дата и время.Адрес сервера NTP";
                    p.enPath = "Date and time.NTP server address";
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "NTPTimeZone", SettingsItemTypes.Integer, channelNum);
                    // The time zone is offered as a fixed list of labels. Some labels repeat, so a
                    // zone is identified by its position in the list, not by its text.
                    p.SetValues(new string[] {
                        "GMT -12:00","GMT -11:00","GMT -10:00","GMT -9:00","GMT -8:00","GMT -7:00",
                        "GMT -6:00","GMT -5:00","GMT -5:00","GMT -4:00","GMT -3:30","GMT -3:00","GMT -2:00","GMT -1:00",
                        "GMT","GMT +1:00","GMT +1:00","GMT +1:00","GMT +1:00","GMT +2:00","GMT +2:00","GMT +3:00","GMT +3:30",
                        "GMT +4:00","GMT +4:30","GMT +5:00","GMT +5:30","GMT +6:00","GMT +7:00","GMT +8:00","GMT +9:00",
                        "GMT +9:30","GMT +10:00","GMT +11:00","GMT +12:00"
                    });
                    // The device's TimeZone number is used directly as the list index, with no
                    // lookup by name. For example, TimeZone 14 selects "GMT", and 0 selects "GMT
                    // -12:00".
                    p.selvalIndex = ntp_config.TimeZone;
                    p.ruPath = "Дата и время.Часовой пояс";
                    p.enPath = "Date and time.Timezone";
                    list.Add(p);
                }
                catch { }

                //Connection
                try
                {
                    // All Connection items come from this single read. If it throws, or any later
                    // property read in this block throws, the items added before that point stay
                    // in the list and the rest of the section is skipped.
                    VideoSource.NetworkOptions net = (VideoSource.NetworkOptions)GetNetworkConfig();

                    pref = "Connection.";
                    p = new SettingsItemDescription(pref, "MAC", SettingsItemTypes.Str, channelNum);
                    p.ruPath = "Подключение.MAC адрес";
                    p.enPath = "Connection.MAC address";
                    // The raw MAC value is formatted with "-" between its parts and offered as a
                    // string of at most 25 characters.
                    p.defstrval = MACAddress.MacAddressToString(net.MAC, "-");
                    p.maxlen = 25;
                    list.Add(p);

                    // Checkbox items carry their state in Check rather than in defval or
                    // defstrval.
                    p = new SettingsItemDescription(pref, "DHCPOn", SettingsItemTypes.Checkbox, channelNum);
                    p.ruPath = "Подключение.DHCP вкл/выкл";
                    p.enPath = "Connection.DHCP on/off";
                    p.Check = net.DHCPOn;
                    list.Add(p);

                    // The IP address, mask, gateway and both DNS entries are plain strings of at
                    // most 25 characters. Their format is not validated here.
                    p = new SettingsItemDescription(pref, "IP", SettingsItemTypes.Str, channelNum);
                    p.ruPath = "Подключение.IP адрес";
                    p.enPath = "Connection.IP address";
                    p.defstrval = net.IP;
                    p.maxlen = 25;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "Mask", SettingsItemTypes.Str, channelNum);
                    p.ruPath = "Подключение.Подсеть";
                    p.enPath = "Connection.Subnet";
                    p.defstrval = net.Subnet;
                    p.maxlen = 25;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "Gateway", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.Gateway;
                    p.ruPath = "Подключение.Шлюз";
                    p.enPath = "Connection.Gateway";
                    p.maxlen = 25;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DNS", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DNS;
                    p.ruPath = "Подключение.Предпочитаемый DNS";
                    p.enPath = "Connection.DNS";
                    p.maxlen = 25;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DNS2", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DNS2;
                    p.ruPath = "Подключение.Альтернативный DNS";
                    p.enPath = "Connection.Alternative DNS";
                    p.maxlen = 25;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DataPort", SettingsItemTypes.Integer, channelNum);
                    // DataPort is nullable and is read through .Value. When it is null this throws
                    // InvalidOperationException, which drops DataPort and every Connection item
                    // after it while keeping MAC through DNS2.
                    p.defval = net.DataPort.Value;
                    p.ruPath = "Подключение.Порт данных";
                    p.enPath = "Connection.Data port";
                    // The data port is limited to 18..65534. The web port below uses 80..65534 and
                    // the DDNS port uses 1..65534, so each port has its own lower bound but all
                    // share the same upper bound.
                    p.minval = 18;
                    p.maxval = 65534;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "WebPort", SettingsItemTypes.Integer, channelNum);
                    // Unlike DataPort, WebPort is assigned without .Value, so it has no null check
                    // at this point.
                    p.defval = net.WebPort;
                    p.ruPath = "Подключение.Порт веб";
                    p.enPath = "Connection.Web port";
                    p.minval = 80;
                    p.maxval = 65534;
                    list.Add(p);

                    // The DDNS switch and the four DDNS text items that follow are built
                    // regardless of whether DDNS is on. Their defaults are whatever the device
                    // reports.
                    p = new SettingsItemDescription(pref, "DDNSOn", SettingsItemTypes.Checkbox, channelNum);
                    p.Check = net.DDNSOn;
                    p.ruPath = "Подключение.DDNS вкл/выкл";
                    p.enPath = "Connection.DDNS on/off";
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DDNSProvider", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DDNSProvider;
                    p.ruPath = "Подключение.Адрес провайдера DDNS";
                    p.enPath = "Connection.DDNS provider address";
                    // The DDNS provider, domain, user name and password all share a 100-character
                    // limit, which is longer than the 25-character limit used for the address
                    // fields above.
                    p.maxlen = 100;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DDNSPort", SettingsItemTypes.Integer, channelNum);
                    p.defval = net.DDNSServerPort;
                    p.ruPath = "Подключение.Порт DDNS";
                    p.enPath = "Connection.DDNS port";
                    p.minval = 1;
                    p.maxval = 65534;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "DomainName", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DDNSDomainName;
                    p.ruPath = "Подключение.Домен DDNS";
                    p.enPath = "Connection.DDNS domain";
                    p.maxlen = 100;
                    list.Add(p);

                    p = new SettingsItemDescription(pref, "RegName", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DDNSRegname;
                    p.ruPath = "Подключение.Имя пользователя DDNS";
                    p.enPath = "Connection.DDNS username";
                    p.maxlen = 100;
                    list.Add(p);

                    // The DDNS password is placed in defstrval as its current value, the same way
                    // as the other DDNS strings.
                    p = new SettingsItemDescription(pref, "RegPwd", SettingsItemTypes.Str, channelNum);
                    p.defstrval = net.DDNSPass;
                    p.ruPath = "Подключение.Пароль для DDNS";
                    p.enPath = "Connection.DDNS password";
                    p.maxlen = 100;
                    list.Add(p);
                }
                catch { }

                // RTSP has its own try, so a missing or failing RTSP read leaves the earlier
                // Connection items in place.
                try
                {
                    // The RTSP port item appears only when the network capabilities report RTSP
                    // settings as supported. Otherwise the block adds nothing and does not call
                    // the device.
                    if (Capabilities.Network.RtspSettingsSupported)
                    {
                        Peldatro.Camera.RtspSettings rtsp = Network.RtspSettings.Get();
                        pref = "RTSP.";
                        p = new SettingsItemDescription(pref, "RTSPPort", SettingsItemTypes.Integer, channelNum);
                        // Port is read through .Value. A null port throws, the empty catch
                        // swallows it, and no RTSP item is added.
                        p.defval = rtsp.Port.Value;
                        p.ruPath = "RTSP.Порт RTSP";
                        p.enPath = "RTSP.RTSP Port";
                        p.minval = 1;
                        p.maxval = 65534;
                        list.Add(p);
                    }
                }
                catch { }

                //Video
                try
                {
                    // Exactly two profiles are built. The loop below reads indexes 0 and 1 of each
                    // channel's profile set, and the two Distribute calls produce one capability
                    // object per profile.
                    var profileCount = 2;
                    // The TV system is read once and passed to both Distribute calls, so both
                    // profiles' capabilities are computed for the same TV system.
                    var tvSystem = GetTVSystem();

                    // The dictionary maps a profile index to an array holding one options object
                    // per channel. For example, profilesOptions[1][0] is profile 2 on channel 0.
                    var profilesOptions = new Dictionary<int, BSeriesVideoOptions[]>();
                    profilesOptions.Add(0, new BSeriesVideoOptions[channelNum]);
                    profilesOptions.Add(1, new BSeriesVideoOptions[channelNum]);

                    // Each pass points the shared connection at one channel before reading its
                    // profiles. The cast to BSeriesProfile throws if the returned type differs,
                    // and that exception ends the whole Video section through the catch below.
                    for (uint channel = 0; channel < channelNum; channel++)
                    {
                        _conString.channel = channel;
                        DeviceProfiles profs20 = GetAvaliableProfiles();

                        profilesOptions[0][channel] = ((BSeriesProfile)profs20[0]).ProfileOptions;
                        profilesOptions[1][channel] = ((BSeriesProfile)profs20[1]).ProfileOptions;
                    }

                    // Profile 0's resolution on channel 0 is taken as the common resolution. It is
                    // passed into the capability calculation for profile 1, while profile 0 is
                    // calculated with null in that position.
                    VideoResolution profileCommonResolution = profilesOptions[0][0].Resolution;
                    var vsss = new VideoCodingStandart[profileCount];
                    // The firmware version is passed with "as", so a version of another type
                    // arrives as null rather than throwing.
                    vsss[0] = VideoCodingStandart.Distribute(_camModel, tvSystem, 0, null, FirmwareVersion as BSeriesFirmwareVersion);
                    vsss[1] = VideoCodingStandart.Distribute(_camModel, tvSystem, 1, profileCommonResolution, FirmwareVersion as BSeriesFirmwareVersion);
                    // The saved channel is written back only after the per-channel reads and both
                    // Distribute calls have finished.
                    _conString.channel = channelBKP;

                    for (int i = 0; i < profileCount; i++)
                    {
                        // For i = 0 this gives "Profile1." and a prefix of "Video.Profile1.". Item
                        // names also start with prefixId, so the first item is built from
                        // "Video.Profile1." and "Profile1.VideoFormat".
                        var prefixId = "Profile" + (i + 1).ToString() + ".";
                        pref = "Video." + prefixId;

                        // Each Supported flag on the profile's capability object controls one
                        // item. A profile can therefore show any subset of format, resolution,
                        // bitrate, frame rate, key interval, quality and rate control.
                        if (vsss[i].VideoFormatSupported)
                        {
                            if (isMultiChannel)
                            {
                                // A multi-channel enum item gets one shared list of choices and
                                // one selected index per channel in multiSel.
                                p = new SettingsItemDescription(pref, prefixId + "VideoFormat", SettingsItemTypes.MulEnum, channelNum);
                                // The available formats arrive as one ';'-separated string. For
                                // example, "A;B;C" becomes three choices, and an empty string
                                // becomes a single empty choice.
                                p.values = vsss[i].VideoFormatAvailable.Split(';');

                                // The outer loop covers every channel of this profile, and the
                                // inner loop looks for the channel's current format among the
                                // choices.
                                for (int ch = 0; ch < profilesOptions[i].Length; ch++)
                                {
                                    for (int vv = 0; vv < p.values.Length; vv++)
                                    {
                                        // Matching compares strings exactly, including case,
                                        // against the enum's name from
                                        // NamedEnumExtensions.GetName. If no choice matches,
                                        // multiSel[ch] keeps whatever value it already had.
                                        if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(profilesOptions[i][ch].VideoFormat))
                                        {
                                            p.multiSel[ch] = vv;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A single-channel camera gets the same choices, but as an Integer
                                // item whose selvalIndex points at channel 0's current format.
                                p = new SettingsItemDescription(pref, prefixId + "VideoFormat", SettingsItemTypes.Integer, channelNum);
                                p.values = vsss[i].VideoFormatAvailable.Split(';');

                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    // break stops at the first match, so if a name appears twice
                                    // in the list, the earlier index is selected.
                                    if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(profilesOptions[i][0].VideoFormat))
                                    {
                                        p.selvalIndex = vv;
                                        break;
                                    }
                                }
                            }
                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Формат видео";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Video format";
                            list.Add(p);
                        }

                        // Resolution works like video format, but each channel's value is matched
                        // through its ResolutionRepresentation string rather than an enum name.
                        if (vsss[i].ResolutionSupported)
                        {
                            if (isMultiChannel)
                            {
                                p = new SettingsItemDescription(pref, prefixId + "Resolution", SettingsItemTypes.MulEnum, channelNum);
                                p.values = vsss[i].ResolutionAvailable.Split(';');

                                for (int ch = 0; ch < profilesOptions[i].Length; ch++)
                                {
                                    for (int vv = 0; vv < p.values.Length; vv++)
                                    {
                                        // The representation text must equal a list entry exactly
                                        // for the channel's selection to be set.
                                        if (p.values[vv] == profilesOptions[i][ch].ResolutionRepresentation)
                                        {
                                            p.multiSel[ch] = vv;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "Resolution", SettingsItemTypes.Integer, channelNum);
                                p.values = vsss[i].ResolutionAvailable.Split(';');

                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == profilesOptions[i][0].ResolutionRepresentation)
                                    {
                                        p.selvalIndex = vv;
                                        break;
                                    }
                                }
                            }

                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Разрешение";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Resolution";
                            list.Add(p);
                        }

                        if (vsss[i].BitrateSupported)
                        {
                            if (isMultiChannel)
                            {
                                // Bitrate is numeric, so a multi-channel camera gets a MulInt item
                                // with one value per channel in multiVal. The min and max come
                                // from the profile's capability object.
                                p = new SettingsItemDescription(pref, prefixId + "Bitrate", SettingsItemTypes.MulInt, channelNum);
                                p.minval = vsss[i].BitrateMin;
                                p.maxval = vsss[i].BitrateMax;
                                for (int j = 0; j < profilesOptions[i].Length; j++)
                                {
                                    // Convert.ToInt32 throws OverflowException for values outside
                                    // the Int32 range. That would end the Video section at this
                                    // item, including the profiles that have not been processed
                                    // yet.
                                    p.multiVal[j] = Convert.ToInt32(profilesOptions[i][j].Bitrate);
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "Bitrate", SettingsItemTypes.Integer, channelNum);
                                p.minval = vsss[i].BitrateMin;
                                p.maxval = vsss[i].BitrateMax;
                                // Single-channel bitrate becomes defval, converted the same way
                                // from channel 0's options.
                                p.defval = Convert.ToInt32(profilesOptions[i][0].Bitrate);
                            }

                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Битрейт";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Bitrate";
                            list.Add(p);
                        }

                        if (vsss[i].FramerateSupported)
                        {
                            if (isMultiChannel)
                            {
                                // Frame rate follows the bitrate pattern, with its own minimum and
                                // maximum from the capability object.
                                p = new SettingsItemDescription(pref, prefixId + "FrameRate", SettingsItemTypes.MulInt, channelNum);
                                p.minval = vsss[i].FramerateMin;
                                p.maxval = vsss[i].FramerateMax;
                                for (int j = 0; j < profilesOptions[i].Length; j++)
                                {
                                    p.multiVal[j] = Convert.ToInt32(profilesOptions[i][j].FrameRate);
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "FrameRate", SettingsItemTypes.Integer, channelNum);
                                p.minval = vsss[i].FramerateMin;
                                p.maxval = vsss[i].FramerateMax;
                                p.defval = Convert.ToInt32(profilesOptions[i][0].FrameRate);
                            }

                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Частота кадров";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Frame rate";
                            list.Add(p);
                        }

                        if (vsss[i].KeyIntervalSupported)
                        {
                            if (isMultiChannel)
                            {
                                // The key interval also follows the bitrate pattern and takes its
                                // limits from the profile's capability object.
                                p = new SettingsItemDescription(pref, prefixId + "KeyInterval", SettingsItemTypes.MulInt, channelNum);
                                p.minval = vsss[i].KeyIntervalMin;
                                p.maxval = vsss[i].KeyIntervalMax;
                                for (int j = 0; j < profilesOptions[i].Length; j++)
                                {
                                    p.multiVal[j] = Convert.ToInt32(profilesOptions[i][j].KeyInterval);
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "KeyInterval", SettingsItemTypes.Integer, channelNum);
                                p.minval = vsss[i].KeyIntervalMin;
                                p.maxval = vsss[i].KeyIntervalMax;
                                p.defval = Convert.ToInt32(profilesOptions[i][0].KeyInterval);
                            }

                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Интервал между опорными кадрами";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Primary frame interval";
                            list.Add(p);
                        }

                        if (vsss[i].QualitySupported)
                        {
                            if (isMultiChannel)
                            {
                                p = new SettingsItemDescription(pref, prefixId + "Quality", SettingsItemTypes.MulInt, channelNum);
                                // Quality limits are fixed at 0..5 here instead of being taken
                                // from the capability object as the other numeric video items are.
                                p.minval = 0;
                                p.maxval = 5;
                                for (int j = 0; j < profilesOptions[i].Length; j++)
                                {
                                    p.multiVal[j] = Convert.ToInt32(profilesOptions[i][j].Quality);
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "Quality", SettingsItemTypes.Integer, channelNum);
                                p.minval = 0;
                                p.maxval = 5;
                                p.defval = Convert.ToInt32(profilesOptions[i][0].Quality);
                            }

                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Уровень качества";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Quality level";
                            list.Add(p);
                        }

                        if (vsss[i].RateControlSupported)
                        {
                            if (isMultiChannel)
                            {
                                // Rate control follows the video format pattern: a ';'-separated
                                // list of choices, and each channel's enum name matched exactly
                                // against it.
                                p = new SettingsItemDescription(pref, prefixId + "RateControl", SettingsItemTypes.MulEnum, channelNum);
                                p.values = vsss[i].RateControlAvailable.Split(';');

                                for (int ch = 0; ch < profilesOptions[i].Length; ch++)
                                {
                                    for (int vv = 0; vv < p.values.Length; vv++)
                                    {
                                        // A channel whose rate control name is not in the list
                                        // keeps its prior multiSel entry.
                                        if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(profilesOptions[i][ch].RateControl))
                                        {
                                            p.multiSel[ch] = vv;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                p = new SettingsItemDescription(pref, prefixId + "RateControl", SettingsItemTypes.Integer, channelNum);
                                p.values = vsss[i].RateControlAvailable.Split(';');

                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(profilesOptions[i][0].RateControl))
                                    {
                                        p.selvalIndex = vv;
                                        break;
                                    }
                                }
                            }


                            p.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Управление потоком";
                            p.enPath = "Video.Profile" + (i + 1).ToString() + ".Rate control";
                            list.Add(p);
                        }
                    }
                }
                catch { }

                //Image
                try
                {
                    // One image capability object covers all channels, because it is computed only
                    // from the model and firmware version.
                    ImageOptionsStandart imosst1 = ImageOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);
                    var imos = new BSeriesImageOptions[channelNum];
                    // Image options are read per channel by redirecting the shared connection. The
                    // cast to BSeriesImageOptions must succeed on every channel or the whole Image
                    // section is skipped.
                    for (uint channel = 0; channel < channelNum; channel++)
                    {
                        _conString.channel = channel;
                        imos[channel] = (BSeriesImageOptions)GetImageOptions();
                    }

                    // The original channel is written back once every channel's image options are
                    // read, before any items are built.
                    _conString.channel = channelBKP;
                    pref = "Image.";

                    if (imosst1.BrightnessSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Brightness", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.BrightnessMin;
                            // The item's maximum is maxValueParamImageOptions rather than the
                            // device maximum. The minimum, however, stays the device minimum
                            // without conversion.
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                // Helper.Scaling receives the raw device value, the device's
                                // maximum for the setting and maxValueParamImageOptions, and its
                                // result is converted to Int32. The item therefore shows values on
                                // the common maxValueParamImageOptions range instead of on each
                                // setting's own device range.
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Brightness, imosst1.BrightnessMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Brightness", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.BrightnessMin;
                            p.maxval = maxValueParamImageOptions;
                            // The single-channel branch applies the same scaling to channel 0 and
                            // stores the result in defval.
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Brightness, imosst1.BrightnessMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Яркость";
                        p.enPath = "Image.Brightness";
                        list.Add(p);
                    }

                    if (imosst1.HueSupported)
                    {
                        if (isMultiChannel)
                        {
                            // Hue, saturation, contrast, acutance, gamma and the three
                            // white-balance levels all repeat the brightness pattern: the
                            // capability's own minimum, the shared maximum, and values scaled from
                            // the capability's own maximum.
                            p = new SettingsItemDescription(pref, "Hue", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.HueMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Hue, imosst1.HueMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Hue", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.HueMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Hue, imosst1.HueMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Оттенок";
                        p.enPath = "Image.Hue";
                        list.Add(p);
                    }

                    if (imosst1.SaturationSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Saturation", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.SaturationMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Saturation, imosst1.SaturationMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Saturation", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.SaturationMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Saturation, imosst1.SaturationMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Насыщенность";
                        p.enPath = "Image.Saturation";
                        list.Add(p);
                    }

                    if (imosst1.ContrastSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Contrast", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.ContrastMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Contrast, imosst1.ContrastMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Contrast", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.ContrastMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Contrast, imosst1.ContrastMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Контраст";
                        p.enPath = "Image.Contrast";
                        list.Add(p);
                    }

                    if (imosst1.AcutanceSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Acutance", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.AcutanceMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Acutance, imosst1.AcutanceMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Acutance", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.AcutanceMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Acutance, imosst1.AcutanceMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Резкость";
                        p.enPath = "Image.Acutance";
                        list.Add(p);
                    }

                    if (imosst1.GammaSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Gamma", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.GammaMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].Gamma, imosst1.GammaMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Gamma", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.GammaMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].Gamma, imosst1.GammaMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Гамма";
                        p.enPath = "Image.Gamma";
                        list.Add(p);
                    }

                    if (imosst1.WBRedSupported)
                    {
                        if (isMultiChannel)
                        {
                            // The white-balance red level is published under the plain name "Red".
                            // Green and Blue below follow the same naming.
                            p = new SettingsItemDescription(pref, "Red", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.WBRedMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].WBRed, imosst1.WBRedMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Red", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.WBRedMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].WBRed, imosst1.WBRedMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Уровень красного";
                        p.enPath = "Image.Red level";
                        list.Add(p);
                    }

                    if (imosst1.WBGreenSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Green", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.WBGreenMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].WBGreen, imosst1.WBGreenMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Green", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.WBGreenMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].WBGreen, imosst1.WBGreenMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Уровень зеленого";
                        p.enPath = "Image.Green level";
                        list.Add(p);
                    }

                    if (imosst1.WBBlueSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Blue", SettingsItemTypes.MulInt, channelNum);
                            p.minval = imosst1.WBBlueMin;
                            p.maxval = maxValueParamImageOptions;
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiVal[j] = Convert.ToInt32(Helper.Scaling(imos[j].WBBlue, imosst1.WBBlueMax, maxValueParamImageOptions));
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Blue", SettingsItemTypes.Integer, channelNum);
                            p.minval = imosst1.WBBlueMin;
                            p.maxval = maxValueParamImageOptions;
                            p.defval = Convert.ToInt32(Helper.Scaling(imos[0].WBBlue, imosst1.WBBlueMax, maxValueParamImageOptions));
                        }
                        p.ruPath = "Изображениие.Уровень синего";
                        p.enPath = "Image.Blue level";
                        list.Add(p);
                    }

                    if (imosst1.FlipSupported)
                    {
                        if (isMultiChannel)
                        {
                            // Flip is a boolean, so a multi-channel camera gets a MulCheck item
                            // with one entry per channel in multiCheck.
                            p = new SettingsItemDescription(pref, "Flip", SettingsItemTypes.MulCheck, channelNum);
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiCheck[j] = imos[j].Flip;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Flip", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = imos[0].Flip;
                        }
                        p.ruPath = "Изображение.Переворот";
                        p.enPath = "Image.Flip";
                        list.Add(p);
                    }

                    if (imosst1.MirrorSupported)
                    {
                        if (isMultiChannel)
                        {
                            // Mirror follows the same pattern as Flip: MulCheck for several
                            // channels, Checkbox for one.
                            p = new SettingsItemDescription(pref, "Mirror", SettingsItemTypes.MulCheck, channelNum);
                            for (int j = 0; j < imos.Length; j++)
                            {
                                p.multiCheck[j] = imos[j].Mirror;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Mirror", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = imos[0].Mirror;
                        }
                        p.ruPath = "Изображение.Зеркальное отображение";
                        p.enPath = "Image.Mirrored image";
                        list.Add(p);
                    }
                }
                catch { }

                //OSD
                try
                {
                    // The overlay capability object is computed from the camera model and the
                    // second argument. No firmware version is passed here, unlike the Image and
                    // Audio sections.
                    TextOverlayStandart tos1 = TextOverlayStandart.Distribute(_camModel, "");
                    var oss = new VideoSource.TextOverlay[channelNum];
                    for (uint channel = 0; channel < channelNum; channel++)
                    {
                        _conString.channel = channel;
                        // Each channel's overlay read has its own try. A failing channel gets a
                        // newly constructed TextOverlay, so the section continues with that
                        // object's default values instead of being dropped.
                        try
                        {
                            oss[channel] = (VideoSource.TextOverlay)GetOSDConfig();
                        }
                        catch
                        {
                            oss[channel] = new VideoSource.TextOverlay();
                        }
                    }
                    // The channel is written back once the loop finishes. A read failure cannot
                    // skip this line because it is handled inside the loop.
                    _conString.channel = channelBKP;
                    pref = "OSD.";

                    // The five visibility switches for bitrate, date, time, title and week-day
                    // each become a MulCheck or Checkbox item, gated by their own capability flag.
                    if (tos1.IsVisibleBitrateSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "OSDBitrate", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiCheck[i] = oss[i].IsVisibleBitrate;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "OSDBitrate", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = oss[0].IsVisibleBitrate;
                        }
                        p.ruPath = "OSD.Отображение битрейта";
                        p.enPath = "OSD.Show bitrate";
                        list.Add(p);
                    }

                    if (tos1.IsVisibleDateSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "OSDDate", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiCheck[i] = oss[i].IsVisibleDate;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "OSDDate", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = oss[0].IsVisibleDate;
                        }
                        p.ruPath = "OSD.Отображение даты";
                        p.enPath = "OSD.Show date";
                        list.Add(p);
                    }

                    if (tos1.IsVisibleTimeSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "OSDTime", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiCheck[i] = oss[i].IsVisibleTime;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "OSDTime", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = oss[0].IsVisibleTime;
                        }
                        p.ruPath = "OSD.Отображение времени";
                        p.enPath = "OSD.Show time";
                        list.Add(p);
                    }

                    if (tos1.IsVisibleTitleSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "OSDTitle", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiCheck[i] = oss[i].IsVisibleTitle;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "OSDTitle", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = oss[0].IsVisibleTitle;
                        }
                        p.ruPath = "OSD.Отображение примечания";
                        p.enPath = "OSD.Show title";
                        list.Add(p);
                    }

                    if (tos1.IsVisibleWeekSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "OSDWeek", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiCheck[i] = oss[i].IsVisibleWeek;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "OSDWeek", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = oss[0].IsVisibleWeek;
                        }
                        p.ruPath = "OSD.Отображение дня недели";
                        p.enPath = "OSD.Show day of week";
                        list.Add(p);
                    }

                    if (tos1.TitleSupported)
                    {
                        if (isMultiChannel)
                        {
                            // Title text is a per-channel string, so a multi-channel camera gets
                            // MulStr with one entry per channel in multiStr.
                            p = new SettingsItemDescription(pref, "Title", SettingsItemTypes.MulStr, channelNum);
                            for (int i = 0; i < oss.Length; i++)
                            {
                                p.multiStr[i] = oss[i].Title;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Title", SettingsItemTypes.Str, channelNum);
                            p.defstrval = oss[0].Title;
                        }
                        // The 64-character limit is set after the branch, so it applies to both
                        // the MulStr and the Str form.
                        p.maxlen = 64;
                        p.ruPath = "OSD.Текст примечания";
                        p.enPath = "OSD.Title text";
                        list.Add(p);
                    }

                    if (tos1.ColorSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Color", SettingsItemTypes.MulEnum, channelNum);
                            // The color choices come from a ';'-separated list, just like the
                            // video enums.
                            p.values = tos1.ColorAvailable.Split(';');

                            for (int i = 0; i < oss.Length; i++)
                            {
                                // Color is used directly as an index into that list, unlike the
                                // name matching used for the other enums. A device color of 2
                                // selects the third entry.
                                p.multiSel[i] = oss[i].Color;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Color", SettingsItemTypes.Integer, channelNum);
                            p.values = tos1.ColorAvailable.Split(';');
                            p.selvalIndex = oss[0].Color;
                        }
                        // maxlen is also set on the color item, using the same value as the title.
                        p.maxlen = 64;
                        p.ruPath = "OSD.Цвет текста";
                        p.enPath = "OSD.Color";
                        list.Add(p);
                    }
                }
                catch { }

                //Audio
                try
                {
                    // The audio capability object is computed from model, firmware version and the
                    // default CloudType value.
                    AudioOptionsStandart aoss1 = AudioOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion, default(CloudType));
                    var aos = new BaseAudioSettings[channelNum];
                    // When audio settings are not supported, this throws before the channel is
                    // changed. The section catch swallows it, so the template has no Audio items.
                    if (Capabilities.Audio.AudioSettingsSupported == false) { throw new NotSupportedException("AudioSettings"); }
                    // The finally writes the saved channel back even when AudioSettings.Get throws
                    // on some channel. That exception then continues to the section catch.
                    try
                    {
                        for (uint channel = 0; channel < channelNum; channel++)
                        {
                            _conString.channel = channel;
                            aos[channel] = AudioSettings.Get();
                        }
                    }
                    finally
                    {
                        _conString.channel = channelBKP;
                    }
                    pref = "Audio.";

                    if (aoss1.AudioOnSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "AudioOn", SettingsItemTypes.MulCheck, channelNum);
                            for (int i = 0; i < aos.Length; i++)
                            {
                                // AudioOn is nullable and is read through .Value. A null value on
                                // any channel throws and drops this item along with every audio
                                // item after it.
                                p.multiCheck[i] = aos[i].AudioOn.Value;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "AudioOn", SettingsItemTypes.Checkbox, channelNum);
                            p.Check = aos[0].AudioOn.Value;
                        }
                        p.ruPath = "Аудио.Звук вкл/выкл";
                        p.enPath = "Audio.Sound on/off";
                        list.Add(p);
                    }

                    if (aoss1.AudioFormatSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "AudioFormat", SettingsItemTypes.MulEnum, channelNum);
                            // The available formats are a sequence of enum values, turned into
                            // their names. Each channel's current format is then matched by name
                            // against that list.
                            p.values = aoss1.AudioFormatAvailable.Select(value => VideoSource.NamedEnumExtensions.GetName(value)).ToArray();
                            for (int i = 0; i < aos.Length; i++)
                            {
                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(aos[i].AudioFormat))
                                    {
                                        p.multiSel[i] = vv;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "AudioFormat", SettingsItemTypes.Integer, channelNum);
                            p.values = aoss1.AudioFormatAvailable.Select(value => VideoSource.NamedEnumExtensions.GetName(value)).ToArray();
                            for (int vv = 0; vv < p.values.Length; vv++)
                            {
                                if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(aos[0].AudioFormat))
                                {
                                    p.selvalIndex = vv;
                                    break;
                                }
                            }
                        }
                        p.ruPath = "Аудио.Кодек аудио";
                        p.enPath = "Audio.Audio codec";
                        list.Add(p);
                    }

                    if (aoss1.SamplingFreqSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "SampleRate", SettingsItemTypes.MulEnum, channelNum);
                            // Sample rates arrive as a ';'-separated string and are compared with
                            // SampleRateValue.ToString(). The list must therefore contain the
                            // rate's plain numeric text for a channel to be selected.
                            p.values = aoss1.SamplingFreqAvailable.Split(';');
                            for (int i = 0; i < aos.Length; i++)
                            {
                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == aos[i].SampleRateValue.ToString())
                                    {
                                        p.multiSel[i] = vv;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "SampleRate", SettingsItemTypes.Integer, channelNum);
                            p.values = aoss1.SamplingFreqAvailable.Split(';');
                            for (int vv = 0; vv < p.values.Length; vv++)
                            {
                                if (p.values[vv] == aos[0].SampleRateValue.ToString())
                                {
                                    p.selvalIndex = vv;
                                    break;
                                }
                            }
                        }
                        p.ruPath = "Аудио.Частота дискретизации";
                        p.enPath = "Audio.Samplerate";
                        list.Add(p);
                    }

                    if (aoss1.SourceSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "Source", SettingsItemTypes.MulEnum, channelNum);
                            // Sources are enum values mapped to names, like the audio formats, and
                            // each channel's AudioSourceValue is matched by its name.
                            p.values = aoss1.SourceAvailable.Select(value => VideoSource.NamedEnumExtensions.GetName(value)).ToArray();
                            for (int i = 0; i < aos.Length; i++)
                            {
                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(aos[i].AudioSourceValue))
                                    {
                                        p.multiSel[i] = vv;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "Source", SettingsItemTypes.Integer, channelNum);
                            p.values = aoss1.SourceAvailable.Select(value => VideoSource.NamedEnumExtensions.GetName(value)).ToArray();
                            for (int vv = 0; vv < p.values.Length; vv++)
                            {
                                if (p.values[vv] == VideoSource.NamedEnumExtensions.GetName(aos[0].AudioSourceValue))
                                {
                                    p.selvalIndex = vv;
                                    break;
                                }
                            }
                        }
                        p.ruPath = "Аудио.Источник";
                        p.enPath = "Audio.Source";
                        list.Add(p);
                    }

                    if (aoss1.AudioBitrateSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "AudioBitrate", SettingsItemTypes.MulEnum, channelNum);
                            // Audio bitrate choices are matched as text against
                            // BitrateValue.ToString(), the same way as sample rates.
                            p.values = aoss1.AudioBitrateAvailable.Split(';');
                            for (int i = 0; i < aos.Length; i++)
                            {
                                for (int vv = 0; vv < p.values.Length; vv++)
                                {
                                    if (p.values[vv] == aos[i].BitrateValue.ToString())
                                    {
                                        p.multiSel[i] = vv;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "AudioBitrate", SettingsItemTypes.Integer, channelNum);
                            p.values = aoss1.AudioBitrateAvailable.Split(';');
                            for (int vv = 0; vv < p.values.Length; vv++)
                            {
                                if (p.values[vv] == aos[0].BitrateValue.ToString())
                                {
                                    p.selvalIndex = vv;
                                    break;
                                }
                            }
                        }
                        p.ruPath = "Аудио.Битрейт";
                        p.enPath = "Audio.Bitrate";
                        list.Add(p);
                    }

                    if (aoss1.AudioInVolumeSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "AudioInVolume", SettingsItemTypes.MulInt, channelNum);
                            // Volume limits come straight from the audio capability object, and
                            // gains are stored unscaled, unlike the image settings.
                            p.minval = aoss1.AudioInVolumeMin;
                            p.maxval = aoss1.AudioInVolumeMax;
                            for (int i = 0; i < aos.Length; i++)
                            {
                                // AudioInputGain is nullable and is read through .Value. A null
                                // gain throws and ends the Audio section before the output volume
                                // item is built.
                                p.multiVal[i] = aos[i].AudioInputGain.Value;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "AudioInVolume", SettingsItemTypes.Integer, channelNum);
                            p.minval = aoss1.AudioInVolumeMin;
                            p.maxval = aoss1.AudioInVolumeMax;
                            p.defval = aos[0].AudioInputGain.Value;
                        }
                        p.ruPath = "Аудио.Входное усиление";
                        p.enPath = "Audio.In volume";
                        list.Add(p);
                    }

                    if (aoss1.AudioOutVolumeSupported)
                    {
                        if (isMultiChannel)
                        {
                            p = new SettingsItemDescription(pref, "AudioOutVolume", SettingsItemTypes.MulInt, channelNum);
                            p.minval = aoss1.AudioOutVolumeMin;
                            p.maxval = aoss1.AudioOutVolumeMax;
                            for (int i = 0; i < aos.Length; i++)
                            {
                                // AudioOutputGain is also read through .Value, with the same
                                // behavior when null.
                                p.multiVal[i] = aos[i].AudioOutputGain.Value;
                            }
                        }
                        else
                        {
                            p = new SettingsItemDescription(pref, "AudioOutVolume", SettingsItemTypes.Integer, channelNum);
                            p.minval = aoss1.AudioOutVolumeMin;
                            p.maxval = aoss1.AudioOutVolumeMax;
                            p.defval = aos[0].AudioOutputGain.Value;
                        }
                        p.ruPath = "Аудио.Выходное усиление";
                        p.enPath = "Audio.Out volume";
                        list.Add(p);
                    }
                }
                catch { }

                //Users
                try
                {
                    // The user list is read from the device once. Any failure here leaves the
                    // template without a Users item.
                    var us = GetUserConfig();
                    pref = "Users.";
                    p = new SettingsItemDescription(pref, "UserList", SettingsItemTypes.Integer, channelNum);
                    // The choices array has exactly one entry per user. If the device reports no
                    // users, the item is still added, with no choices.
                    p.values = new string[us.Count];
                    for (int i = 0; i < us.Count; i++)
                    {
                        // Each choice joins the user name, password and level with colons.
                        p.values[i] = us[i].Username + ":" + us[i].Password + ":" + us[i].Level.ToString();
                        // The selected index follows level 1. With several level-1 users the last
                        // one wins, and with none selvalIndex is not set here.
                        if (us[i].Level == 1)
                        {
                            p.selvalIndex = i;
                        }
                    }
                    p.ruPath = "Пользователи.Список пользователей";
                    p.enPath = "Users.User list";
                    list.Add(p);
                }
                catch { }
            }
            catch (Exception serr)
            {
                // Only exceptions outside the per-section try blocks reach this catch, and they
                // are rethrown wrapped with the connection details as context.
                throw new CameraTemplateGettingException(_conString, serr);
            }
            // The list reaches the caller with each section's items in the order they were added,
            // including any partial sections.
            return list;
        }

        #endregion
    }
}
