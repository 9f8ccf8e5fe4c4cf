/*
 * Builds the camera's settings template: a flat list of SettingsItemDescription entries. Each
 * entry carries a key under a section prefix, a control type, limits, the value read from the
 * device, and Russian and English display paths. GetTemplate walks the sections in a fixed order,
 * and each section sits in its own catch-all try. A failed read therefore ends only that section,
 * keeps the items it had already added, and moves on. Per-channel reads switch the shared
 * _conString.channel to each channel and then put the saved channel back. With more than one
 * channel, Mul* item types hold one value per channel.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Peldatro.Camera;
using System.Runtime.InteropServices;
using Settings = Peldatro.Camera.Settings;
using Peldatro.Camera.NetworkSettings;
using Peldatro.Log4net.Extensions;
using Peldatro.AudioVideoFormats;
using Peldatro.ApplicationEnviroment;
using System.Windows.Forms;
using Peldatro.BSeries.SDK.Definitions;
using VideoSource;

namespace Peldatro.BSeries.SDK {
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters {

		/// <summary>
		/// Only administrators may call this. Items come back in section order: system, date and
		/// time, wired network, Wi-Fi, RTSP, video, lens, image, OSD, audio, users, e-mail, FTP,
		/// UPnP, COM ports and schedules. Which items appear depends on the model, on the support
		/// tables chosen by model and firmware, and on which reads succeed. Callers cannot rely on
		/// a fixed item count or on any particular key being present.
		/// </summary>
		public override List<SettingsItemDescription> GetTemplate() {

			// The check runs before the outer try. Anything it throws reaches the caller as is and
			// is not wrapped in CameraTemplateGettingException. The predicate accepts only the
			// Administrator level.
			this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);
            List<SettingsItemDescription> template = new List<SettingsItemDescription>();
            try {
                // GetLocalizedText is assigned through the type name, so it is shared by every
                // SettingsItemDescription, not just the items of this template. It is set before
                // any item is built or any SetLocalizedValueNames call below runs.
                SettingsItemDescription.GetLocalizedText = Messages.ResourceManager.GetString;

                // The channel is saved so that each per-channel read loop below can restore
                // _conString.channel afterwards. Those loops rewrite the channel on the shared
                // connection string so that each getter reads a different channel.
                uint channel = _conString.channel;
                // This flag switches every per-channel setting between single and multi forms.
                // With channelNum 4, multy is true, and items use MulInt, MulEnum, MulCheck,
                // MulStr or MulSchedule with arrays indexed by channel 0 to 3. With channelNum 1,
                // they use Integer, Enumeration, Checkbox, Str or Schedule, and only channel 0's
                // value is read.
                bool multy = (channelNum > 1);

                // One variable is reused for every item. Each block creates a new instance, sets
                // its fields, then adds it to the template.
                SettingsItemDescription item = null;
                // This is the prefix of the current section, such as "System." or
                // "Video.Profile1.", and it is passed to every item constructor. Each section
                // reassigns it before building its first item.
                string groupID = "";

                //System
                try {
                    // If GetSysConfig throws or its result is not a SysOptions, the catch below
                    // skips only the camera name item.
                    var sysSettings = (VideoSource.SysOptions)GetSysConfig();
                    groupID = "System.";
                    // The last constructor argument is the channel count. It is passed to every
                    // item in this method, including the single-value ones.
                    item = new SettingsItemDescription(groupID, "CameraTitle", SettingsItemTypes.Str, channelNum);
                    item.defstrval = sysSettings.SysName;
                    // The editable camera name is limited to 32 characters.
                    item.maxlen = 32;
					// ruPath and enPath are dot-separated display paths in Russian and English.
					// The text before the first dot names the section and the rest names the
					// field.
					item.ruPath = "Системные.Имя камеры";
					item.enPath = "System.Camera name";
					template.Add(item);
                } catch { }

				//DateTime
				try {
	                // The date is shown as the ToString text of whatever GetDateTime returns, in a
	                // plain string field with no length limit set.
	                var date = GetDateTime();
					groupID = "Time.";
					item = new SettingsItemDescription(groupID, "DateTime", SettingsItemTypes.Str, channelNum);
					item.defstrval = date.ToString();
					item.ruPath = "Дата и время.Дата и время";
					item.enPath = "Date and time.Date and time";
					template.Add(item);
				} catch { }

                //Time
                try {
                    // Both NTP items come from this one read. The timezone item is added only if
                    // the server item succeeds, because an exception anywhere in the block ends
                    // it.
                    NTPConfig timeServerSettings = (NTPConfig)GetNTPConfig();
                    groupID = "Time.";
                    item = new SettingsItemDescription(groupID, "NTPServer", SettingsItemTypes.Str, channelNum);
                    item.defstrval = timeServerSettings.ServerURL;
                    item.maxlen = 32;
					item.ruPath = "Дата и время.Адрес сервера NTP";
					item.enPath = "Date and time.NTP server address";
					template.Add(item);
                    // The timezone is an index into 35 labels, positions 0 to 34. Repeated labels,
                    // such as the two "GMT -5:00" entries or the four "GMT +1:00" entries, still
                    // sit at separate positions, so the index, not the text, identifies the
                    // setting.
                    item = new SettingsItemDescription(groupID, "NTPTimeZone", SettingsItemTypes.Enumeration, channelNum);
                    item.SetValues(
                        "GMT -12:00",
                        "GMT -11:00",
                        "GMT -10:00",
                        "GMT -9:00",
                        "GMT -8:00",
                        "GMT -7:00",
                        "GMT -6:00",
                        "GMT -5:00",
                        "GMT -5:00",
                        "GMT -4:00",
                        "GMT -3:30",
                        "GMT -3:00",
                        "GMT -2:00",
                        "GMT -1:00",
                        "GMT",
                        "GMT +1:00",
                        "GMT +1:00",
                        "GMT +1:00",
                        "GMT +1:00",
                        "GMT +2:00",
                        "GMT +2:00",
                        "GMT +3:00",
                        "GMT +3:30",
                        "GMT +4:00",
                        "GMT +4:30",
                        "GMT +5:00",
                        "GMT +5:30",
                        "GMT +6:00",
                        "GMT +7:00",
                        "GMT +8:00",
                        "GMT +9:00",
                        "GMT +9:30",
                        "GMT +10:00",
                        "GMT +11:00",
                        "GMT +12:00"
                     );
					// The camera's TimeZone is used directly as the selected position. For
					// example, TimeZone 14 selects "GMT" and TimeZone 0 selects "GMT -12:00". No
					// range check is made here.
					item.selvalIndex = timeServerSettings.TimeZone;
					item.ruPath = "Дата и время.Часовой пояс";
					item.enPath = "Date and time.Timezone";
					template.Add(item);
				} catch { }

				//Lan
				try {
                    // Every wired network item comes from this single read. An exception at any
                    // point keeps the items already added and drops the ones after it.
                    VideoSource.NetworkOptions networkSettings = (VideoSource.NetworkOptions)GetLanConfig();
                    groupID = "Connection.";
                    item = new SettingsItemDescription(groupID, "MAC", SettingsItemTypes.Str, channelNum);
					item.ruPath = "Подключение.MAC адрес";
					item.enPath = "Connection.MAC address";
					// The MAC value is turned into text with "-" as the separator between groups,
					// and the field allows up to 25 characters.
					item.defstrval = MACAddress.MacAddressToString(networkSettings.MAC, "-");
                    item.maxlen = 25;
					template.Add(item);

                    // For checkbox items, the current state goes in Check rather than in defval or
                    // defstrval.
                    item = new SettingsItemDescription(groupID, "DHCPOn", SettingsItemTypes.Checkbox, channelNum);
					item.ruPath = "Подключение.DHCP вкл/выкл";
					item.enPath = "Connection.DHCP on/off";
					item.Check = networkSettings.DHCPOn;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "IP", SettingsItemTypes.Str, channelNum);
					item.ruPath = "Подключение.IP адрес";
					item.enPath = "Connection.IP address";
					item.defstrval = networkSettings.IP;
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "Mask", SettingsItemTypes.Str, channelNum);
					item.ruPath = "Подключение.Подсеть";
					item.enPath = "Connection.Subnet";
					item.defstrval = networkSettings.Subnet;
                    item.maxlen = 25;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "Gateway", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.Gateway;
					item.ruPath = "Подключение.Шлюз";
					item.enPath = "Connection.Gateway";
                    item.maxlen = 25;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "DNS", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DNS;
					item.ruPath = "Подключение.Предпочитаемый DNS";
					item.enPath = "Connection.DNS";
                    item.maxlen = 25;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "DNS2", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DNS2;
					item.ruPath = "Подключение.Альтернативный DNS";
					item.enPath = "Connection.Alternative DNS";
                    item.maxlen = 25;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "DataPort", SettingsItemTypes.Integer, channelNum);
                    // DataPort is read through Value, so it is a nullable field. If the camera
                    // leaves it empty, the exception ends the Lan block here. The items from MAC
                    // to DNS2 stay in the template, while the port and DDNS items are missing.
                    item.defval = networkSettings.DataPort.Value;
					item.ruPath = "Подключение.Порт данных";
					item.enPath = "Connection.Data port";
                    // The data port is allowed 18 to 65534. The web port below starts at 80 and
                    // the DDNS port at 1, and all three share the upper bound 65534.
                    item.minval = 18;
                    item.maxval = 65534;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "WebPort", SettingsItemTypes.Integer, channelNum);
                    item.defval = networkSettings.WebPort;
					item.ruPath = "Подключение.Порт веб";
					item.enPath = "Connection.Web port";
                    item.minval = 80;
                    item.maxval = 65534;
					template.Add(item);

                    // The DDNS items that follow carry the on/off flag, provider, port, domain,
                    // account name and password as read. Their string fields get a 100-character
                    // limit instead of the 25 used for addresses.
                    item = new SettingsItemDescription(groupID, "DDNSOn", SettingsItemTypes.Checkbox, channelNum);
                    item.Check = networkSettings.DDNSOn;
					item.ruPath = "Подключение.DDNS вкл/выкл";
					item.enPath = "Connection.DDNS on/off";
					template.Add(item);

					item = new SettingsItemDescription(groupID, "DDNSProvider", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DDNSProvider;
					item.ruPath = "Подключение.Адрес провайдера DDNS";
					item.enPath = "Connection.DDNS provider address";
                    item.maxlen = 100;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "DDNSPort", SettingsItemTypes.Integer, channelNum);
                    item.defval = networkSettings.DDNSServerPort;
					item.ruPath = "Подключение.Порт DDNS";
					item.enPath = "Connection.DDNS port";
                    item.minval = 1;
                    item.maxval = 65534;
					template.Add(item);

                    item = new SettingsItemDescription(groupID, "DomainName", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DDNSDomainName;
					item.ruPath = "Подключение.Домен DDNS";
					item.enPath = "Connection.DDNS domain";
                    item.maxlen = 100;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "RegName", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DDNSRegname;
					item.ruPath = "Подключение.Имя пользователя DDNS";
					item.enPath = "Connection.DDNS username";
                    item.maxlen = 100;
					template.Add(item);

					// The DDNS password is copied into defstrval exactly as read, like the other
					// DDNS strings.
					item = new SettingsItemDescription(groupID, "RegPwd", SettingsItemTypes.Str, channelNum);
                    item.defstrval = networkSettings.DDNSPass;
					item.ruPath = "Подключение.Пароль для DDNS";
					item.enPath = "Connection.DDNS password";
                    item.maxlen = 100;
					template.Add(item);
				} catch { }

				//Wifi
			    try {
                    // Wi-Fi values come from one GetWiFiSettings call. The group prefix is
                    // "Wifi.", and every key after WifiOn starts with WF_.
                    WiFiSettings wifiSettings = (WiFiSettings)GetWiFiSettings();
					groupID = "Wifi.";
					item = new SettingsItemDescription(groupID, "WifiOn", SettingsItemTypes.Checkbox, channelNum);
		            item.Check = wifiSettings.Enabled;
					item.ruPath = "Wifi.Wifi вкл/выкл";
					item.enPath = "Wifi.Wifi on/off";
					template.Add(item);

					// DHCPOn is nullable, and the item exists only when the camera reports a
					// value. Templates from different devices may therefore differ in whether
					// WF_DHCPOn is present.
					if (wifiSettings.DHCPOn != null) {
						item = new SettingsItemDescription(groupID, "WF_DHCPOn", SettingsItemTypes.Checkbox, channelNum);
						item.Check = (bool)wifiSettings.DHCPOn;
						item.ruPath = "Wifi.Использовать DHCP";
						item.enPath = "Wifi.Use DHCP";
						template.Add(item);
					}

					// The Wi-Fi IP, subnet, gateway and both DNS fields are plain strings limited
					// to 25 characters, like their wired counterparts.
					item = new SettingsItemDescription(groupID, "WF_IP", SettingsItemTypes.Str, channelNum);
					item.defstrval = wifiSettings.IPAddress;
					item.ruPath = "Wifi.IP";
					item.enPath = "Wifi.IP";
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_Subnet", SettingsItemTypes.Str, channelNum);
					item.defstrval = wifiSettings.SubnetMask;
					item.ruPath = "Wifi.Подсеть";
					item.enPath = "Wifi.Subnet";
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_Gateway", SettingsItemTypes.Str, channelNum);
					item.defstrval = wifiSettings.Gateway;
					item.ruPath = "Wifi.Шлюз";
					item.enPath = "Wifi.Gateway";
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_DNS", SettingsItemTypes.Str, channelNum);
					item.defstrval = wifiSettings.DNS1;
					item.ruPath = "Wifi.DNS";
					item.enPath = "Wifi.DNS";
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_DNS2", SettingsItemTypes.Str, channelNum);
					item.defstrval = wifiSettings.DNS2;
					item.ruPath = "Wifi.Дополнительный DNS";
					item.enPath = "Wifi.Secondary DNS";
                    item.maxlen = 25;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_MAC", SettingsItemTypes.Str, channelNum);
					// The Wi-Fi MAC is formatted the same way as the wired one, with "-" between
					// groups.
					item.defstrval = MACAddress.MacAddressToString(wifiSettings.MacAddress, "-");
					item.ruPath = "Wifi.MAC адрес";
					item.enPath = "Wifi.MAC address";
                    item.maxlen = 25;
					template.Add(item);

					// SSID and password are each limited to 32 characters, and the password is
					// shown as read.
					item = new SettingsItemDescription(groupID, "WF_SSID", SettingsItemTypes.Str, channelNum);
	                item.defstrval = wifiSettings.SSID;
					item.ruPath = "Wifi.SSID";
					item.enPath = "Wifi.SSID";
                    item.maxlen = 32;
					template.Add(item);

					item = new SettingsItemDescription(groupID, "WF_PWD", SettingsItemTypes.Str, channelNum);
		            item.defstrval = wifiSettings.Password;
					item.ruPath = "Wifi.Пароль";
					item.enPath = "Wifi.Password";
                    item.maxlen = 32;
					template.Add(item);

					// Channel is nullable too, and its item is added only when a value is present.
					// Only the upper limit 32 is set here; minval is left as the item's default.
					if (wifiSettings.Channel != null) {
						item = new SettingsItemDescription(groupID, "WF_Channel", SettingsItemTypes.Integer, channelNum);
						item.defval = (int)wifiSettings.Channel;
						item.ruPath = "Wifi.Номер канала";
						item.enPath = "Wifi.Channel number";
						item.maxval = 32;
						template.Add(item);
					}
				} catch { }
                
                //rtsp-settings
                try {
                    // The variable starts as null so the block adds nothing when the capability
                    // flag is off. RtspSettings.Get is called only when
                    // Capabilities.Network.RtspSettingsSupported is true.
                    Peldatro.Camera.RtspSettings rtspSettings = null;
                    if (this.Capabilities.Network.RtspSettingsSupported) {
                        rtspSettings = this.Network.RtspSettings.Get();
                    }

                    // A null result from Get also skips the RTSP section.
                    if (rtspSettings != null) {
                        groupID = "RTSP.";
                        item = new SettingsItemDescription(groupID, "RTSP", SettingsItemTypes.Checkbox, channelNum);
                        // A missing Enabled value is shown as on.
                        item.Check = rtspSettings.Enabled ?? true;
                        item.ruPath = "RTSP.RTSP вкл/выкл";
                        item.enPath = "RTSP.RTSP on/off";
                        template.Add(item);
                        item = new SettingsItemDescription(groupID, "RTSPPort", SettingsItemTypes.Integer, channelNum);
                        // A missing port falls back to 554, the standard RTSP port. The allowed
                        // range is 0 to 65535.
                        item.defval = rtspSettings.Port ?? 554;
                        item.ruPath = "RTSP.Порт RTSP";
                        item.enPath = "RTSP.RTSP Port";
                        item.minval = 0;
                        item.maxval = 65535;
                        template.Add(item);
                    }
                } catch { }

				//Video
				try {
					// IsNewModel yields two profiles, otherwise one. This count sizes the support
					// table array, the profile dictionary and the item loop below.
					int profilesNum = IsNewModel ? 2 : 1;
					TVSystem tvSystem = TVSystem.NONE;
					// This nested try means that if the system config can't be read, tvSystem
					// stays NONE. The support tables are still built from it, so the whole video
					// section is not dropped.
					try {
						tvSystem = ((VideoSource.SysOptions)this.GetSysConfig()).SysStandart;
					} catch { }

					// There is one support table per profile, chosen from the model, the TV
					// system, the profile index p and the firmware version. Each table says which
					// video fields the profile offers and what their limits or allowed values are.
					Support.VideoCodingStandart[] videoSupport = new Support.VideoCodingStandart[profilesNum];
					for (uint p = 0; p < profilesNum; p++) {
                        videoSupport[p] = Support.VideoCodingStandart.Distribute(_camModel, tvSystem, p, null, this.FirmwareVersion as BSeriesFirmwareVersion);
					}

                    // The dictionary maps a profile index to an array with one slot per channel.
                    // For example, videoSettingsAll[1][2] holds the second profile's options for
                    // the third channel.
                    Dictionary<int, BSeriesVideoOptions[]> videoSettingsAll = new Dictionary<int, BSeriesVideoOptions[]>();
                    for (int i = 0; i < profilesNum; i++) {
                        videoSettingsAll.Add(i, new BSeriesVideoOptions[channelNum]);
                    }

					// The try/finally puts _conString.channel back to the saved channel even if a
					// read throws. The exception then still leaves the video section through its
					// outer catch, and no video items are added.
					try {
					for (uint ch = 0; ch < channelNum; ch++) {
						// GetAvaliableProfiles reads the channel set on the connection string, so
						// that channel is switched to ch before each call.
						_conString.channel = ch;
                        DeviceProfiles videoChSettings = (DeviceProfiles)this.GetAvaliableProfiles();
						for (int p = 0; p < profilesNum; p++) {
                            // The profile at index p is cast with as. If it is not a
                            // BSeriesProfile, the ProfileOptions access throws and the whole video
                            // section is skipped.
                            videoSettingsAll[p][ch] = (videoChSettings[p] as BSeriesProfile).ProfileOptions;
						}
					}
					} finally {
					_conString.channel = channel;
					}

					for (int i = 0; i < profilesNum; i++) {
						// For i = 0, the prefix is "Video.Profile1." and the keys repeat the
						// profile, as in "Profile1.VideoFormat" and "Profile1.Resolution". For i =
						// 1, both use Profile2.
						groupID = "Video." + "Profile" + (i + 1).ToString() + ".";
						// Each video field is emitted only if this profile's support table enables
						// it, so the two profiles can offer different fields.
						if (videoSupport[i].VideoFormatSupported) {
                            if (multy) {
                                item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".VideoFormat", SettingsItemTypes.MulEnum, channelNum);
                                // Allowed formats arrive as one ';'-separated string. Each
                                // channel's current format name is looked up in it. For example,
                                // with "A;B;C" and a channel set to B, multiSel for that channel
                                // becomes 1. A name not in the list leaves that channel's entry
                                // with its prior value.
                                item.values = videoSupport[i].VideoFormatAvailable.Split(';');
                                for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
                                    for (int j = 0; j < item.values.Length; j++) {
                                        if (item.values[j] == videoSettingsAll[i][ch].VideoFormat.GetName()) {
                                            item.multiSel[ch] = j;
                                            break;
                                        }
                                    }
                                }
                            } else {
                                // In the single-channel form only channel 0's options are read,
                                // and the matching position goes to selvalIndex.
                                item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".VideoFormat", SettingsItemTypes.Enumeration, channelNum);
                                item.values = videoSupport[i].VideoFormatAvailable.Split(';');
                                for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == videoSettingsAll[i][0].VideoFormat.GetName()) {
                                        item.selvalIndex = j;
                                        break;
                                    }
                                }
                            }
							// The display path includes the profile number, so each profile's
							// fields appear under their own path.
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Формат видео";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Video format";
							template.Add(item);
						}

						// Resolution compares the string ResolutionRepresentation against the
						// ';'-separated list, in the same way as the video format.
						if (videoSupport[i].ResolutionSupported) {
							if (multy) {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Resolution", SettingsItemTypes.MulEnum, channelNum);
								item.values = videoSupport[i].ResolutionAvailable.Split(';');
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									for (int j = 0; j < item.values.Length; j++) {
                                        if (item.values[j] == videoSettingsAll[i][ch].ResolutionRepresentation) {
											item.multiSel[ch] = j;
											break;
										}
									}
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Resolution", SettingsItemTypes.Enumeration, channelNum);
								item.values = videoSupport[i].ResolutionAvailable.Split(';');
								for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == videoSettingsAll[i][0].ResolutionRepresentation) {
										item.selvalIndex = j;
										break;
									}
								}
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Разрешение";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Resolution";
							template.Add(item);
						}

						if (videoSupport[i].BitrateSupported) {
							if (multy) {
								// Bitrate limits come from the profile's support table. Each
								// channel's value is converted with Convert.ToInt32 and stored in
								// multiVal at that channel's position.
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Bitrate", SettingsItemTypes.MulInt, channelNum);
								item.minval = videoSupport[i].BitrateMin;
								item.maxval = videoSupport[i].BitrateMax;
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									item.multiVal[ch] = Convert.ToInt32(videoSettingsAll[i][ch].Bitrate);
								}
							} else {
								// The single-channel form puts channel 0's converted bitrate in
								// defval, within the same support-table limits.
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Bitrate", SettingsItemTypes.Integer, channelNum);
								item.minval = videoSupport[i].BitrateMin;
								item.maxval = videoSupport[i].BitrateMax;
								item.defval = Convert.ToInt32(videoSettingsAll[i][0].Bitrate);
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Битрейт";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Bitrate";
							template.Add(item);
						}

						if (videoSupport[i].FramerateSupported) {
							if (multy) {
								// Frame rate follows the bitrate pattern, using FramerateMin and
								// FramerateMax from the support table.
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".FrameRate", SettingsItemTypes.MulInt, channelNum);
								item.minval = videoSupport[i].FramerateMin;
								item.maxval = videoSupport[i].FramerateMax;
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									item.multiVal[ch] = Convert.ToInt32(videoSettingsAll[i][ch].FrameRate);
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".FrameRate", SettingsItemTypes.Integer, channelNum);
								item.minval = videoSupport[i].FramerateMin;
								item.maxval = videoSupport[i].FramerateMax;
								item.defval = Convert.ToInt32(videoSettingsAll[i][0].FrameRate);
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Частота кадров";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Frame rate";
							template.Add(item);
						}

						if (videoSupport[i].KeyIntervalSupported) {
							if (multy) {
								// The key interval follows the same pattern, with its limits taken
								// from KeyIntervalMin and KeyIntervalMax.
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".KeyInterval", SettingsItemTypes.MulInt, channelNum);
								item.minval = videoSupport[i].KeyIntervalMin;
								item.maxval = videoSupport[i].KeyIntervalMax;
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									item.multiVal[ch] = Convert.ToInt32(videoSettingsAll[i][ch].KeyInterval);
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".KeyInterval", SettingsItemTypes.Integer, channelNum);
								item.minval = videoSupport[i].KeyIntervalMin;
								item.maxval = videoSupport[i].KeyIntervalMax;
								item.defval = Convert.ToInt32(videoSettingsAll[i][0].KeyInterval);
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Интервал между опорными кадрами";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Primary frame interval";
							template.Add(item);
						}

						// Quality is fixed at 0 to 5 for every model. This differs from the other
						// numeric video fields, whose limits come from the support table.
						if (videoSupport[i].QualitySupported) {
							if (multy) {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Quality", SettingsItemTypes.MulInt, channelNum);
								item.minval = 0;
								item.maxval = 5;
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									item.multiVal[ch] = Convert.ToInt32(videoSettingsAll[i][ch].Quality);
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".Quality", SettingsItemTypes.Integer, channelNum);
								item.minval = 0;
								item.maxval = 5;
								item.defval = Convert.ToInt32(videoSettingsAll[i][0].Quality);
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Уровень качества";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Quality level";
							template.Add(item);
						}

						// Rate control uses the same name matching as the video format, comparing
						// RateControl.GetName() with each allowed entry.
						if (videoSupport[i].RateControlSupported) {
							if (multy) {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".RateControl", SettingsItemTypes.MulEnum, channelNum);
								item.values = videoSupport[i].RateControlAvailable.Split(';');
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									for (int j = 0; j < item.values.Length; j++) {
										if (item.values[j] == videoSettingsAll[i][ch].RateControl.GetName()) {
											item.multiSel[ch] = j;
											break;
										}
									}
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".RateControl", SettingsItemTypes.Enumeration, channelNum);
								item.values = videoSupport[i].RateControlAvailable.Split(';');
								for (int j = 0; j < item.values.Length; j++) {
									if (item.values[j] == videoSettingsAll[i][0].RateControl.GetName()) {
										item.selvalIndex = j;
										break;
									}
								}
							}
							item.ruPath = "Видео.Профиль" + (i + 1).ToString() + ".Управление потоком";
							item.enPath = "Video.Profile" + (i + 1).ToString() + ".Rate control";
							template.Add(item);
						}

						// The encoder mode is offered only when IsNewModel is false, which means
						// one profile. It is added once per profile inside this loop.
						if (!this.IsNewModel) {

							if (multy) {
								// There are two fixed choices. BitflowType is stored directly as
								// the selected index, so 0 means Quality and 1 means Speed, with
								// no name lookup.
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".EncoderMode", SettingsItemTypes.MulEnum, channelNum);
								item.SetValues("Quality", "Speed");
								for (int ch = 0; ch < videoSettingsAll[i].Length; ch++) {
									item.multiSel[ch] = videoSettingsAll[i][ch].BitflowType;
								}
							} else {
								item = new SettingsItemDescription(groupID, "Profile" + (i + 1).ToString() + ".EncoderMode", SettingsItemTypes.Enumeration, channelNum);
								item.SetValues("Quality", "Speed");
								for (int j = 0; j < item.values.Length; j++) {
									item.selvalIndex = videoSettingsAll[i][0].BitflowType;
								}
							}
							item.ruPath = "Видео.Режим энкодера";
							item.enPath = "Video.Encoder mode";
							template.Add(item);
						}
					}
				} catch { }

                //Lens
                try {
                    // B1000Server models never read the lens config, and the resulting null skips
                    // the whole lens section.
                    var lensControlConfig = !_camModel.In(BCamModels.B1000Server) ? (LensConfig)GetLensControlConfig() : null;

                    if (lensControlConfig != null) {
                        groupID = "Lens.";
                        // Models other than B130 get the generic gain, white balance, backlight
                        // and iris items from LensConfig. B130 builds its own set further down
                        // from a different structure.
                        if (!_camModel.In("B130")) {
                            item = new SettingsItemDescription(groupID, "RTSP", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.AGC;
                            item.ruPath = "Объектив.Автоматическое управление усилением";
                            item.enPath = "Lens.Auto gain control";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AWB", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.AWB;
                            item.ruPath = "Объектив.Автоматический баланс белого";
                            item.enPath = "Lens.Auto white balance";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "BLC", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.BLC;
                            item.ruPath = "Объектив.Компенсация встречной засветки";
                            item.enPath = "Lens.Backlight compensation";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AutoIris", SettingsItemTypes.Enumeration, channelNum);
                            item.Check = lensControlConfig.AutoIrisConfig;
                            item.SetValues("AI", "EE");
                            // Auto iris is a two-way choice. When AutoIrisConfig is true, !true is
                            // false, which converts to byte 0 and selects "AI". When it is false,
                            // index 1, "EE", is selected. Check is also set from the same flag.
                            item.selvalIndex = Convert.ToByte(!lensControlConfig.AutoIrisConfig);
                            item.ruPath = "Объектив.Автоматическая диафрагма";
                            item.enPath = "Lens.Auto iris";
                            template.Add(item);
                        }

                        // The exposure and shutter items exist only for the two named models.
                        // Their three speed or value fields have an upper limit of 255.
                        if (CamModel == "B2.970" || CamModel == "B2.970F") {
                            item = new SettingsItemDescription(groupID, "ManualExposition", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.ME;
                            item.ruPath = "Объектив.Ручная выдержка";
                            item.enPath = "Lens.Manual exposition";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "SlowShutter", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.SlowShutter;
                            item.ruPath = "Объектив.Плавный затвор";
                            item.enPath = "Lens.Slow shutter";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AutoShutter", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.AutoShutter;
                            item.ruPath = "Объектив.Автоматический затвор";
                            item.enPath = "Lens.Auto shutter";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ColorConvertion", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = lensControlConfig.ColorConvertion;
                            item.ruPath = "Объектив.Преобразование цветов";
                            item.enPath = "Lens.Color convertion";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ManualExpoSpeed", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = lensControlConfig.MESpeed;
                            item.ruPath = "Объектив.Скорость ручной выдержки";
                            item.enPath = "Lens.Manual exposition speed";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "SlowShutterSpeed", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = lensControlConfig.SlowShutterSpeed;
                            item.ruPath = "Объектив.Скорость плавного затвора";
                            item.enPath = "Lens.Slow shutter speed";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "FixedShutterValue", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = lensControlConfig.FixedShutterValue;
                            item.ruPath = "Объектив.Фиксированный затвор";
                            item.enPath = "Lens.Fixed shutter";
                            template.Add(item);
                        } else if (CamModel == "B130") {
                            // B130 reads its lens values from the structure returned by
                            // GET_HH_DOOM_CONFIG; only the iris item's Check still comes from
                            // LensConfig. If that call throws, the lens section ends here.
                            HH_DOOM_CONFIG hh_DOOM_CONFIG_B130 = this.GET_HH_DOOM_CONFIG();

                            item = new SettingsItemDescription(groupID, "AutoIris", SettingsItemTypes.Enumeration, channelNum);
                            item.Check = lensControlConfig.AutoIrisConfig;
                            item.SetValues("AI", "EE");
                            // A bIrisCtrl of 1 selects index 0 ("AI"); any other value selects 1
                            // ("EE").
                            item.selvalIndex = hh_DOOM_CONFIG_B130.bIrisCtrl == 1 ? 0 : 1;
                            item.ruPath = "Объектив.Автоматическая диафрагма";
                            item.enPath = "Lens.Auto iris";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "Mirror", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = Convert.ToBoolean(hh_DOOM_CONFIG_B130.bMirror);
                            item.ruPath = "Объектив.Зеркальное отображение";
                            item.enPath = "Lens.Mirrored image";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "BLC", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = Convert.ToBoolean(hh_DOOM_CONFIG_B130.bBLC);
                            item.ruPath = "Объектив.Компенсация встречной засветки";
                            item.enPath = "Lens.Backlight compensation";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AWB", SettingsItemTypes.Checkbox, channelNum);
                            // The checkbox is the inverse of bAWB, so the shown state is the
                            // opposite of Convert.ToBoolean(bAWB).
                            item.Check = !Convert.ToBoolean(hh_DOOM_CONFIG_B130.bAWB);
                            item.ruPath = "Объектив.Автоматический баланс белого";
                            item.enPath = "Lens.Auto white balance";
                            template.Add(item);

                            // bZoomSpeed is used as the index, so 0 is "High Speed" and 1 is
                            // "NormalSpeed". SetLocalizedValueNames supplies a parallel list of
                            // names, one per value.
                            item = new SettingsItemDescription(groupID, "ZoomNormalSpeed", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("High Speed", "NormalSpeed");
                            item.SetLocalizedValueNames("HighSpeed", "NormalSpeed");
                            item.selvalIndex = hh_DOOM_CONFIG_B130.bZoomSpeed;
                            item.ruPath = "Объектив.Скорость приближения";
                            item.enPath = "Lens.Zoom speed";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ZoomAutoControl", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = Convert.ToBoolean(hh_DOOM_CONFIG_B130.bFocusManl);
                            item.ruPath = "Объектив.Автоматическое приближение";
                            item.enPath = "Lens.Auto zoom";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "WDR", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = Convert.ToBoolean(hh_DOOM_CONFIG_B130.bWDRMode);
                            item.ruPath = "Объектив.Расширенный динамический диапазон";
                            item.enPath = "Lens.Wide dynamic range";
                            template.Add(item);

                            // Red, blue and backlight levels are plain integers with an upper
                            // limit of 255, taken from the B130 structure.
                            item = new SettingsItemDescription(groupID, "AWBRed", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = hh_DOOM_CONFIG_B130.nAWBRed;
                            item.ruPath = "Объектив.Уровень красного";
                            item.enPath = "Lens.Red level";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AWBBlue", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = hh_DOOM_CONFIG_B130.nAWBBlue;
                            item.ruPath = "Объектив.Уровень синего";
                            item.enPath = "Lens.Blue level";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "BLCValue", SettingsItemTypes.Integer, channelNum);
                            item.maxval = 255;
                            item.defval = hh_DOOM_CONFIG_B130.nBLCValue;
                            item.ruPath = "Объектив.Уровень компенсации встречной засветки";
                            item.enPath = "Lens.Backlight compensation level";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ImageMode", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("Mode1", "Mode2");
                            item.SetLocalizedValueNames("Mode1", "Mode2");
                            item.ruPath = "Объектив.Режим изображения";
                            item.enPath = "Lens.Image mode";
                            template.Add(item);

                            // bIRCFMode picks one of the two direction labels by index.
                            item = new SettingsItemDescription(groupID, "IRcfControl", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("OUT=>IN", "IN<=OUT");
                            item.selvalIndex = hh_DOOM_CONFIG_B130.bIRCFMode;
                            item.ruPath = "Объектив.Управление ИК";
                            item.enPath = "Lens.IR control";
                            template.Add(item);

                            // There are three IR light options, selected by bIRLight as an index:
                            // 0 is Normal, 1 is 850nm and 2 is 950nm.
                            item = new SettingsItemDescription(groupID, "IRLightMode", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("Normal", "850nm", "950nm");
                            item.selvalIndex = hh_DOOM_CONFIG_B130.bIRLight;
                            item.SetLocalizedValueNames("Normal", "IR850", "IR950");
                            item.ruPath = "Объектив.Тип ИК";
                            item.enPath = "Lens.IR type";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ShutterPriorityValue", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("1/1", "1/2", "1/4", "1/8", "1/15", "1/30", "1/50", "1/60", "1/100", "1/120", "1/180", "1/250", "1/500", "1/1000", "1/2000", "1/4000", "1/10000");

                            // Each label has the form "1/N", and the part after '/' is compared as
                            // text with nShutterPriValue. For example, a value of 250 matches
                            // "1/250" at i = 11. The loop bound 17 equals the label count. With no
                            // match, selvalIndex keeps its prior value.
                            for (int i = 0; i < 17; i++) {
                                if (item.values[i].Split('/')[1] == hh_DOOM_CONFIG_B130.nShutterPriValue.ToString()) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }

                            item.ruPath = "Объектив.Приоритет затвора";
                            item.enPath = "Lens.Shutter priority";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "ExposurePriorityValue", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("F1.6", "F2.2", "F3.6", "F4.4", "F6.4", "F8.8", "F12", "F17", "F24", "F34");

                            // Each label drops its leading 'F' and is parsed with the invariant
                            // culture, so '.' is the decimal point on any system locale. It is
                            // then multiplied by 10 and compared with nExposurePriValue. For
                            // example, "F12" gives 120, so a stored 120 selects i = 6. The bound
                            // 10 equals the label count.
                            for (int i = 0; i < 10; i++) {
                                if ((Convert.ToDouble(item.values[i].Remove(0, 1), CultureInfo.InvariantCulture) * 10) == Convert.ToDouble(hh_DOOM_CONFIG_B130.nExposurePriValue)) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }

                            item.ruPath = "Объектив.Приоритет выдержки";
                            item.enPath = "Lens.Exposure Priority";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "AutoGainPriority", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("0dB", "6dB", "12dB", "18dB", "24dB", "30dB");

                            // Splitting "18dB" on 'd' leaves "18", which parses to 18, so a stored
                            // nAGCPriValue of 18 selects i = 3. There are six labels and six
                            // iterations.
                            for (int i = 0; i < 6; i++) {
                                if (Convert.ToInt32(item.values[i].Split('d')[0]) == hh_DOOM_CONFIG_B130.nAGCPriValue) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }

                            item.ruPath = "Объектив.Приоритет автоматического усиления";
                            item.enPath = "Lens.Auto Gain Priority";
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "PowerFrequencyCompensation", SettingsItemTypes.Enumeration, channelNum);
                            item.SetValues("50Hz", "60Hz");
                            item.SetLocalizedValueNames("Freq50", "Freq60");
                            // nVideoHZ is used as the index: 0 for 50Hz and 1 for 60Hz.
                            item.selvalIndex = hh_DOOM_CONFIG_B130.nVideoHZ;
                            item.ruPath = "Объектив.Компенсация частоты сети питания";
                            item.enPath = "Lens.Power frequency compensation";
                            template.Add(item);
                        }
                    }
                } catch { }

                // Image
                try {
                    // The image support table depends only on model and firmware, so every channel
                    // shares the same flags and limits.
                    Support.ImageOptionsStandart imageSupport = Support.ImageOptionsStandart.Distribute(_camModel, this.FirmwareVersion as BSeriesFirmwareVersion);

                    BSeriesImageOptions[] imageSettings = new BSeriesImageOptions[channelNum];
                    // This uses the same save-and-restore pattern as the video reads. The channel
                    // is switched per read and restored in finally even if a read throws.
                    try {
                    for (uint ch = 0; ch < channelNum; ch++) {
                        _conString.channel = ch;
                        imageSettings[ch] = (BSeriesImageOptions)this.GetImageOptions();
                    }
                    } finally {
                    _conString.channel = channel;
                    }

                    groupID = "Image.";

                    // Brightness and the numeric fields after it share one pattern. The lower
                    // limit is the model's own minimum, and the upper limit is the common
                    // maxValueParamImageOptions. Each camera value goes through Helper.Scaling
                    // together with the model's own maximum before being shown.
                    if (imageSupport.BrightnessSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Brightness", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.BrightnessMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                // Helper.Scaling receives the raw channel value, the model's
                                // BrightnessMax and the common maximum. Its result is converted to
                                // int and placed in multiVal at that channel's index.
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Brightness, imageSupport.BrightnessMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Brightness", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.BrightnessMin;
                            item.maxval = maxValueParamImageOptions;
                            // The single-channel form scales channel 0's brightness the same way
                            // and stores it in defval.
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Brightness, imageSupport.BrightnessMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Яркость";
						item.enPath = "Image.Brightness";
                        template.Add(item);
                    }

                    if (imageSupport.HueSupported) {
                        if (multy) {
                            // Hue follows the brightness pattern, using HueMin as the lower limit
                            // and HueMax as the scaling source.
                            item = new SettingsItemDescription(groupID, "Hue", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.HueMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Hue, imageSupport.HueMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Hue", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.HueMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Hue, imageSupport.HueMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Оттенок";
						item.enPath = "Image.Hue";
                        template.Add(item);
                    }

                    if (imageSupport.SaturationSupported) {
                        if (multy) {
                            // Saturation follows the same pattern, with SaturationMin and
                            // SaturationMax.
                            item = new SettingsItemDescription(groupID, "Saturation", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.SaturationMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Saturation, imageSupport.SaturationMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Saturation", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.SaturationMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Saturation, imageSupport.SaturationMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Насыщенность";
						item.enPath = "Image.Saturation";
                        template.Add(item);
                    }

                    if (imageSupport.ContrastSupported) {
                        if (multy) {
                            // Contrast follows the same pattern, with ContrastMin and ContrastMax.
                            item = new SettingsItemDescription(groupID, "Contrast", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.ContrastMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Contrast, imageSupport.ContrastMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Contrast", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.ContrastMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Contrast, imageSupport.ContrastMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Контраст";
						item.enPath = "Image.Contrast";
						template.Add(item);
                    }

                    if (imageSupport.AcutanceSupported) {
                        if (multy) {
                            // Acutance follows the same pattern, with AcutanceMin and AcutanceMax.
                            item = new SettingsItemDescription(groupID, "Acutance", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.AcutanceMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Acutance, imageSupport.AcutanceMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Acutance", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.AcutanceMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Acutance, imageSupport.AcutanceMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Резкость";
						item.enPath = "Image.Acutance";
                        template.Add(item);
                    }

                    if (imageSupport.GammaSupported) {
                        if (multy) {
                            // Gamma follows the same pattern, with GammaMin and GammaMax.
                            item = new SettingsItemDescription(groupID, "Gamma", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.GammaMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].Gamma, imageSupport.GammaMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Gamma", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.GammaMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].Gamma, imageSupport.GammaMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Гамма";
						item.enPath = "Image.Gamma";
                        template.Add(item);
                    }

                    // The white balance fields use the keys Red, Green and Blue but read WBRed,
                    // WBGreen and WBBlue. Each is scaled like the other image fields.
                    if (imageSupport.WBRedSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Red", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.WBRedMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].WBRed, imageSupport.WBRedMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Red", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.WBRedMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].WBRed, imageSupport.WBRedMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Уровень красного";
						item.enPath = "Image.Red level";
						template.Add(item);
                    }

                    if (imageSupport.WBGreenSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Green", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.WBGreenMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].WBGreen, imageSupport.WBGreenMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Green", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.WBGreenMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].WBGreen, imageSupport.WBGreenMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Уровень зеленого";
						item.enPath = "Image.Green level";
						template.Add(item);
                    }

                    if (imageSupport.WBBlueSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Blue", SettingsItemTypes.MulInt, channelNum);
                            item.minval = imageSupport.WBBlueMin;
                            item.maxval = maxValueParamImageOptions;
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiVal[ch] = Convert.ToInt32(Helper.Scaling(imageSettings[ch].WBBlue, imageSupport.WBBlueMax, maxValueParamImageOptions));
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Blue", SettingsItemTypes.Integer, channelNum);
                            item.minval = imageSupport.WBBlueMin;
                            item.maxval = maxValueParamImageOptions;
                            item.defval = Convert.ToInt32(Helper.Scaling(imageSettings[0].WBBlue, imageSupport.WBBlueMax, maxValueParamImageOptions));
                        }
						item.ruPath = "Изображениие.Уровень синего";
						item.enPath = "Image.Blue level";
						template.Add(item);
                    }

                    // Flip and mirror are booleans. With several channels, each channel's flag
                    // goes into multiCheck at its index; otherwise channel 0's flag goes into
                    // Check.
                    if (imageSupport.FlipSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Flip", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiCheck[ch] = imageSettings[ch].Flip;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Flip", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = imageSettings[0].Flip;
                        }
						item.ruPath = "Изображение.Переворот";
						item.enPath = "Image.Flip";
						template.Add(item);
                    }

                    if (imageSupport.MirrorSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Mirror", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < imageSettings.Length; ch++) {
                                item.multiCheck[ch] = imageSettings[ch].Mirror;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Mirror", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = imageSettings[0].Mirror;
                        }
						item.ruPath = "Изображение.Зеркальное отображение";
						item.enPath = "Image.Mirrored image";
						template.Add(item);
                    }
                } catch { }

                //OSD
                try {
                    // The OSD support table decides which overlay flags and fields appear and
                    // lists the allowed colours.
                    Support.TextOverlayStandart osdSupport = Support.TextOverlayStandart.Distribute(_camModel, "");
                    VideoSource.TextOverlay[] osdSettings = new VideoSource.TextOverlay[channelNum];
                    for (uint ch = 0; ch < channelNum; ch++) {
                        _conString.channel = ch;
                        // Unlike the other per-channel loops, a failed read here is absorbed per
                        // channel. That channel gets a default TextOverlay, so one unreadable
                        // channel does not drop the OSD section.
                        try {
                            osdSettings[ch] = (VideoSource.TextOverlay)GetOSDConfig();
                        } catch {
                            osdSettings[ch] = new VideoSource.TextOverlay();
                        }
                    }

                    // The saved channel is restored after the loop. Each GetOSDConfig call and its
                    // cast sit in their own catch, so the loop runs through every channel before
                    // reaching this line.
                    _conString.channel = channel;
                    groupID = "OSD.";
                    // Each visibility flag becomes a checkbox, or a per-channel check list when
                    // multy is true. Channels that fell back to a default overlay show that
                    // object's values.
                    if (osdSupport.IsVisibleBitrateSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "OSDBitrate", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiCheck[ch] = osdSettings[ch].IsVisibleBitrate;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "OSDBitrate", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = osdSettings[0].IsVisibleBitrate;
                        }
						item.ruPath = "OSD.Отображение битрейта";
						item.enPath = "OSD.Show bitrate";
						template.Add(item);
                    }

                    if (osdSupport.IsVisibleDateSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "OSDDate", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiCheck[ch] = osdSettings[ch].IsVisibleDate;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "OSDDate", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = osdSettings[0].IsVisibleDate;
                        }
						item.ruPath = "OSD.Отображение даты";
						item.enPath = "OSD.Show date";
						template.Add(item);
                    }

                    if (osdSupport.IsVisibleTimeSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "OSDTime", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiCheck[ch] = osdSettings[ch].IsVisibleTime;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "OSDTime", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = osdSettings[0].IsVisibleTime;
                        }
						item.ruPath = "OSD.Отображение времени";
						item.enPath = "OSD.Show time";
						template.Add(item);
                    }

                    if (osdSupport.IsVisibleTitleSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "OSDTitle", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiCheck[ch] = osdSettings[ch].IsVisibleTitle;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "OSDTitle", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = osdSettings[0].IsVisibleTitle;
                        }
						item.ruPath = "OSD.Отображение примечания";
						item.enPath = "OSD.Show title";
						template.Add(item);
                    }

                    if (osdSupport.IsVisibleWeekSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "OSDWeek", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiCheck[ch] = osdSettings[ch].IsVisibleWeek;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "OSDWeek", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = osdSettings[0].IsVisibleWeek;
                        }
						item.ruPath = "OSD.Отображение дня недели";
						item.enPath = "OSD.Show day of week";
						template.Add(item);
                    }

                    // The title text is limited to 64 characters in both forms, and multiStr holds
                    // one title per channel.
                    if (osdSupport.TitleSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Title", SettingsItemTypes.MulStr, channelNum);
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiStr[ch] = osdSettings[ch].Title;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Title", SettingsItemTypes.Str, channelNum);
                            item.defstrval = osdSettings[0].Title;
                        }
                        item.maxlen = 64;
						item.ruPath = "OSD.Текст примечания";
						item.enPath = "OSD.Title text";
						template.Add(item);
                    }

                    // Colour is an index into the ';'-separated ColorAvailable list. It is stored
                    // directly from the camera's Color value, so 0 is the first listed colour.
                    if (osdSupport.ColorSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Color", SettingsItemTypes.MulEnum, channelNum);
                            item.values = osdSupport.ColorAvailable.Split(';');
                            for (int ch = 0; ch < osdSettings.Length; ch++) {
                                item.multiSel[ch] = osdSettings[ch].Color;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Color", SettingsItemTypes.Enumeration, channelNum);
                            item.values = osdSupport.ColorAvailable.Split(';'); ;
                            item.selvalIndex = osdSettings[0].Color;
                        }
                        item.maxlen = 64;
						item.ruPath = "OSD.Цвет текста";
						item.enPath = "OSD.Color";
						template.Add(item);
                    }
                } catch { }

                // Audio
                try {
                    // Throwing here only lands in this section's catch. Devices without audio
                    // settings get no audio items, and the method moves on to users.
                    if (!Capabilities.Audio.AudioSettingsSupported) {
                        throw new NotSupportedException("AudioSettings");
                    }

                    // Per-channel audio settings are read through AudioSettings.Get with the
                    // channel switched, then the channel is restored in finally.
                    Support.AudioOptionsStandart audioSupport = Support.AudioOptionsStandart.Distribute(_camModel, this.FirmwareVersion as BSeriesFirmwareVersion);
                    Peldatro.Camera.Settings.BaseAudioSettings[] audioChSettings = new Peldatro.Camera.Settings.BaseAudioSettings[channelNum];
                    try {
                    for (uint ch = 0; ch < channelNum; ch++) {
                        _conString.channel = ch;
                        audioChSettings[ch] = AudioSettings.Get();
                    }
                    } finally {
                    _conString.channel = channel;
                    }
                    groupID = "Audio.";

                    if (audioSupport.AudioOnSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "AudioOn", SettingsItemTypes.MulCheck, channelNum);
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                // AudioOn is read through Value. A channel without it throws
                                // there, and the remaining audio items are not added.
                                item.multiCheck[ch] = audioChSettings[ch].AudioOn.Value;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "AudioOn", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = audioChSettings[0].AudioOn.Value;
                        }
                        item.ruPath = "Аудио.Звук вкл/выкл";
                        item.enPath = "Audio.Sound on/off";
						template.Add(item);
                    }

                    if (audioSupport.AudioFormatSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "AudioFormat", SettingsItemTypes.MulEnum, channelNum);
                            // Allowed audio formats arrive as a list of values and are turned into
                            // names with GetName. Each channel's format name is then looked up to
                            // find its index.
                            item.values = audioSupport.AudioFormatAvailable.Select(value => value.GetName()).ToArray();
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == audioChSettings[ch].AudioFormat.GetName()) {
                                        item.multiSel[ch] = j;
                                        break;
                                    }
                                }
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "AudioFormat", SettingsItemTypes.Enumeration, channelNum);
                            item.values = audioSupport.AudioFormatAvailable.Select(value => value.GetName()).ToArray();
                            for (int j = 0; j < item.values.Length; j++) {
                                if (item.values[j] == audioChSettings[0].AudioFormat.GetName()) {
                                    item.selvalIndex = j;
                                    break;
                                }
                            }
                        }
						item.ruPath = "Аудио.Кодек аудио";
						item.enPath = "Audio.Audio codec";
						template.Add(item);
                    }

                    if (audioSupport.SamplingFreqSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "SampleRate", SettingsItemTypes.MulEnum, channelNum);
                            // Sample rates are a ';'-separated string compared with
                            // SampleRateValue.ToString(). An entry matches only when its text
                            // equals that number's default string form.
                            item.values = audioSupport.SamplingFreqAvailable.Split(';');
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == audioChSettings[ch].SampleRateValue.ToString()) {
                                        item.multiSel[ch] = j;
                                        break;
                                    }
                                }
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "SampleRate", SettingsItemTypes.Enumeration, channelNum);
                            item.values = audioSupport.SamplingFreqAvailable.Split(';');
                            for (int j = 0; j < item.values.Length; j++) {
                                if (item.values[j] == audioChSettings[0].SampleRateValue.ToString()) {
                                    item.selvalIndex = j;
                                    break;
                                }
                            }
                        }
						item.ruPath = "Аудио.Частота дискретизации";
						item.enPath = "Audio.Samplerate";
						template.Add(item);
                    }

                    if (audioSupport.SourceSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "Source", SettingsItemTypes.MulEnum, channelNum);
                            // Sources are matched by name, as the formats are, comparing
                            // AudioSourceValue.GetName() with each allowed entry.
                            item.values = audioSupport.SourceAvailable.Select(value => value.GetName()).ToArray();
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == audioChSettings[ch].AudioSourceValue.GetName()) {
                                        item.multiSel[ch] = j;
                                        break;
                                    }
                                }
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "Source", SettingsItemTypes.Enumeration, channelNum);
                            item.values = audioSupport.SourceAvailable.Select(value => value.GetName()).ToArray();
                            for (int j = 0; j < item.values.Length; j++) {
                                if (item.values[j] == audioChSettings[0].AudioSourceValue.GetName()) {
                                    item.selvalIndex = j;
                                    break;
                                }
                            }
                        }
						item.ruPath = "Аудио.Источник";
						item.enPath = "Audio.Source";
						template.Add(item);
                    }

                    if (audioSupport.AudioBitrateSupported) {
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "AudioBitrate", SettingsItemTypes.MulEnum, channelNum);
                            // Audio bitrates are matched as text, like sample rates, using
                            // BitrateValue.ToString().
                            item.values = audioSupport.AudioBitrateAvailable.Split(';');
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                for (int j = 0; j < item.values.Length; j++) {
                                    if (item.values[j] == audioChSettings[ch].BitrateValue.ToString()) {
                                        item.multiSel[ch] = j;
                                        break;
                                    }
                                }
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "AudioBitrate", SettingsItemTypes.Enumeration, channelNum);
                            item.values = audioSupport.AudioBitrateAvailable.Split(';');
                            for (int j = 0; j < item.values.Length; j++) {
                                if (item.values[j] == audioChSettings[0].BitrateValue.ToString()) {
                                    item.selvalIndex = j;
                                    break;
                                }
                            }
                        }
						item.ruPath = "Аудио.Битрейт";
						item.enPath = "Audio.Bitrate";
						template.Add(item);
                    }

                    if (audioSupport.AudioInVolumeSupported) {
                        if (multy) {
                            // Input gain limits come from the support table. AudioInputGain is
                            // nullable and read with Value, so a missing value ends the section
                            // here.
                            item = new SettingsItemDescription(groupID, "AudioInVolume", SettingsItemTypes.MulInt, channelNum);
                            item.minval = audioSupport.AudioInVolumeMin;
                            item.maxval = audioSupport.AudioInVolumeMax;
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                item.multiVal[ch] = audioChSettings[ch].AudioInputGain.Value;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "AudioInVolume", SettingsItemTypes.Integer, channelNum);
                            item.minval = audioSupport.AudioInVolumeMin;
                            item.maxval = audioSupport.AudioInVolumeMax;
                            item.defval = audioChSettings[0].AudioInputGain.Value;
                        }
						item.ruPath = "Аудио.Входное усиление";
						item.enPath = "Audio.In volume";
						template.Add(item);
                    }

                    if (audioSupport.AudioOutVolumeSupported) {
                        if (multy) {
                            // Output gain follows the input gain pattern, with AudioOutVolumeMin
                            // and AudioOutVolumeMax and AudioOutputGain.Value.
                            item = new SettingsItemDescription(groupID, "AudioOutVolume", SettingsItemTypes.MulInt, channelNum);
                            item.minval = audioSupport.AudioOutVolumeMin;
                            item.maxval = audioSupport.AudioOutVolumeMax;
                            for (int ch = 0; ch < audioChSettings.Length; ch++) {
                                item.multiVal[ch] = audioChSettings[ch].AudioOutputGain.Value;
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "AudioOutVolume", SettingsItemTypes.Integer, channelNum);
                            item.minval = audioSupport.AudioOutVolumeMin;
                            item.maxval = audioSupport.AudioOutVolumeMax;
                            item.defval = audioChSettings[0].AudioOutputGain.Value;
                        }
						item.ruPath = "Аудио.Выходное усиление";
						item.enPath = "Audio.Out volume";
                        template.Add(item);
                    }
                } catch { }

                // Users
                try {
                    // The user list is a single Enumeration item regardless of channel count,
                    // built from one GetUserConfig read.
                    List<VideoSource.UserOptions> users = (List<VideoSource.UserOptions>)GetUserConfig();
                    groupID = "Users.";
                    item = new SettingsItemDescription(groupID, "UserList", SettingsItemTypes.Enumeration, channelNum);
                    item.values = new string[users.Count];
                    for (int i = 0; i < users.Count; i++) {
                        // Each entry joins the name, password and level with ':'. For example,
                        // user "u" with password "p" at level 1 gives "u:p:1".
                        item.values[i] = users[i].Username + ":" + users[i].Password + ":" + users[i].Level.ToString();
                        // The selected index is the last user whose Level is 1. If no user has
                        // level 1, selvalIndex keeps its prior value.
                        if (users[i].Level == 1) {                            
                            item.selvalIndex = i;
                        }
                    }
                    item.ruPath = "Пользователи.Список пользователей";
                    item.enPath = "Users.User list";
                    template.Add(item);
                } catch { }

                // E-mail
                try {
                    // All e-mail items come from one GetMailConfig read. This section does not
                    // switch channels; per-channel flags come from arrays inside the config.
                    MailConfig emailConfig = (MailConfig)GetMailConfig();
                    groupID = "Email.";
                    item = new SettingsItemDescription(groupID, "MailOnMotionDetect", SettingsItemTypes.Checkbox, channelNum);
                    item.Check = Convert.ToBoolean(emailConfig.MotionMailOpen);
                    item.ruPath = "Email.Отправлять по детектору движения";
                    item.enPath = "Email.Send on motion detection";
                    template.Add(item);

                    if (multy) {
                        item = new SettingsItemDescription(groupID, "SnapshotOnMotionDetect", SettingsItemTypes.MulCheck, channelNum);
                        // The loop runs over MotionMail's own length and writes one flag per
                        // position to multiCheck at the same index.
                        for (int i = 0; i < emailConfig.MotionMail.Length; i++) {
                            item.multiCheck[i] = Convert.ToBoolean(emailConfig.MotionMail[i]);
                        }
                    } else {
                        item = new SettingsItemDescription(groupID, "SnapshotOnMotionDetect", SettingsItemTypes.Checkbox, channelNum);
                        // The single-channel form takes only the first entry of MotionMail.
                        item.Check = Convert.ToBoolean(emailConfig.MotionMail[0]);
                    }
                    item.maxlen = 4;
                    item.ruPath = "Email.Отправлять снимок по детектору движения";
                    item.enPath = "Email.Send snapshot on motion detection";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "MailOnDetector", SettingsItemTypes.Checkbox, channelNum);
                    item.Check = Convert.ToBoolean(emailConfig.SensorMailOpen);
                    item.ruPath = "Email.Отправлять по сенсору";
                    item.enPath = "Email.Send on motion sensor";
                    template.Add(item);

                    if (multy) {
                        item = new SettingsItemDescription(groupID, "SnapshotOnDetector", SettingsItemTypes.MulCheck, channelNum);
                        // Sensor snapshot flags use the same array pattern, with SensorMail.
                        for (int i = 0; i < emailConfig.SensorMail.Length; i++) {
                            item.multiCheck[i] = Convert.ToBoolean(emailConfig.SensorMail[i]);
                        }
                    } else {
                        item = new SettingsItemDescription(groupID, "SnapshotOnDetector", SettingsItemTypes.Checkbox, channelNum);
                        item.Check = Convert.ToBoolean(emailConfig.SensorMail[0]);
                    }
                    item.ruPath = "Email.Отправлять снимок по сенсору";
                    item.enPath = "Email.Send snapshot on sensor";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "Sender", SettingsItemTypes.Str, channelNum);
                    // Replace removes every NUL character from the stored text, so none reach the
                    // field. The receiver, server, login, password and subject below are handled
                    // the same way.
                    item.defstrval = emailConfig.FromMailAddr.Replace("\0", "");
                    item.ruPath = "Email.Адрес отправителя";
                    item.enPath = "Email.Sender address";
                    item.maxlen = 32;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "Receiver", SettingsItemTypes.Str, channelNum);
                    item.defstrval = emailConfig.ToMailAddr.Replace("\0", "");
                    item.maxlen = 32;
                    item.ruPath = "Email.Адрес получателя";
                    item.enPath = "Email.Receiver address";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "SMTPServer", SettingsItemTypes.Str, channelNum);
                    item.defstrval = emailConfig.SmtpServer.Replace("\0", "");
                    item.ruPath = "Email.Адрес SMTP сервера";
                    item.enPath = "Email.SMTP server address";
                    item.maxlen = 32;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "SMTPLogin", SettingsItemTypes.Str, channelNum);
                    item.defstrval = emailConfig.SmtpUser.Replace("\0", "");
                    item.maxlen = 32;
                    item.ruPath = "Email.Имя пользователя для SMTP сервера";
                    item.enPath = "Email.SMTP server username";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "SMTPPwd", SettingsItemTypes.Str, channelNum);
                    item.defstrval = emailConfig.SmtpPassword.Replace("\0", "");
                    item.ruPath = "Email.Пароль для SMTP сервера";
                    item.enPath = "Email.SMTP server password";
                    item.maxlen = 32;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "MessageSubject", SettingsItemTypes.Str, channelNum);
                    item.defstrval = emailConfig.SubjectMail.Replace("\0", "");
                    item.maxlen = 32;
                    item.ruPath = "Email.Тема письма";
                    item.enPath = "Email.Message subject";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "SMTPPort", SettingsItemTypes.Integer, channelNum);
                    // The SMTP port allows 1 to 65535.
                    item.defval = emailConfig.SmtpPort;
                    item.ruPath = "Email.SMTP порт";
                    item.enPath = "Email.SMTP port";
                    item.minval = 1;
                    item.maxval = 65535;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "SSLOn", SettingsItemTypes.Checkbox, channelNum);
                    // The SSL checkbox is derived from ProtocolType through Convert.ToBoolean.
                    item.Check = Convert.ToBoolean(emailConfig.ProtocolType);
                    item.ruPath = "Email.SSL вкл/выкл";
                    item.enPath = "Email.SSL on/off";
                    template.Add(item);
                } catch { }

                // FTP
                try {
                    // Models named "B-9xx" skip the FTP read, and the null skips the section.
                    FTPConfig ftpConfig = ((_camModel != "B-9xx") ? (FTPConfig)GetFtpConfig() : null);
                    if (ftpConfig != null) {
                        groupID = "FTP.";
                        // The primary and secondary FTP servers are described by parallel items,
                        // with keys without and with a "2". String fields are limited to 32
                        // characters, and NUL characters are stripped as in the e-mail section.
                        item = new SettingsItemDescription(groupID, "FTPUrl", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpUrl.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Адрес FTP-сервера";
                        item.enPath = "FTP.FTP server address";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTPPath", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpPath.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Путь к файлу на FTP сервере";
                        item.enPath = "FTP.Path to file on FTP server";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTPUser", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpUser.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Имя пользователя FTP";
                        item.enPath = "FTP.FTP login";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTPPwd", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpPsw.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Пароль FTP";
                        item.enPath = "FTP.FTP password";
                        template.Add(item);

                        // Both FTP ports allow 0 to 65535.
                        item = new SettingsItemDescription(groupID, "FTPPort", SettingsItemTypes.Integer, channelNum);
                        item.defval = ftpConfig.FtpPort;
                        item.ruPath = "FTP.Порт FTP";
                        item.enPath = "FTP.FTP port";
                        item.minval = 0;
                        item.maxval = 65535;
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTP2Url", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpURL2.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Адрес дополнительного FTP-сервера";
                        item.enPath = "FTP.Additional FTP server address";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTP2Path", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpPath2.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Путь к файлу на дополнительном FTP сервере";
                        item.enPath = "FTP.Path to file on additional FTP server";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTP2User", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpUser2.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Имя пользователя дополнительного FTP-сервера";
                        item.enPath = "FTP.Additional FTP server login";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTP2Pwd", SettingsItemTypes.Str, channelNum);
                        item.defstrval = ftpConfig.FtpPsw2.Replace("\0", "");
                        item.maxlen = 32;
                        item.ruPath = "FTP.Пароль дополнительного FTP-сервера";
                        item.enPath = "FTP.Additional FTP server password";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FTP2Port", SettingsItemTypes.Integer, channelNum);
                        item.defval = ftpConfig.FtpPort2;
                        item.ruPath = "FTP.Порт дополнительного FTP-сервера";
                        item.enPath = "FTP.Additional FTP server port";
                        item.minval = 0;
                        item.maxval = 65535;
                        template.Add(item);
                    }
                } catch { }

                // UPNP
                try {
                    // UPnP items come from one GetUpnpConfig read. Unlike most sections, the
                    // result is used without a cast.
                    UpnpConfig upnpConfig = GetUpnpConfig();
                    groupID = "UPNP.";
                    item = new SettingsItemDescription(groupID, "UPNPOn", SettingsItemTypes.Checkbox, channelNum);
                    item.Check = Convert.ToBoolean(upnpConfig.UpnpOpen);
                    item.ruPath = "UPNP.UPNP вкл/выкл";
                    item.enPath = "UPNP.UPNP on/off";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "UPNPInterface", SettingsItemTypes.Enumeration, channelNum);
                    item.SetValues("Wired", "Wireless");
                    item.SetLocalizedValueNames("Wired", "WireLess");
                    // UpnpEthNo is used as the index: 0 is Wired and 1 is Wireless.
                    item.selvalIndex = upnpConfig.UpnpEthNo;
                    item.ruPath = "UPNP.Интерфейс для UPNP";
                    item.enPath = "UPNP.UPNP interface";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "UPNPMode", SettingsItemTypes.Enumeration, channelNum);
                    item.SetValues("Appointed", "Auto");
                    item.SetLocalizedValueNames("Manual", "Auto");
                    // UpnpMode is used the same way: 0 is "Appointed", whose localized name entry
                    // is Manual, and 1 is Auto.
                    item.selvalIndex = upnpConfig.UpnpMode;
                    item.ruPath = "UPNP.Режим UPNP";
                    item.enPath = "UPNP.UPNP mode";
                    template.Add(item);

                    // The web and data ports for UPnP allow 1 to 65535.
                    item = new SettingsItemDescription(groupID, "UPNPWebPort", SettingsItemTypes.Integer, channelNum);
                    item.defval = upnpConfig.UpnpPortWeb;
                    item.ruPath = "UPNP.Веб порт для UPNP";
                    item.enPath = "UPNP.UPNP web port";
                    item.minval = 1;
                    item.maxval = 65535;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "UPNPDataPort", SettingsItemTypes.Integer, channelNum);
                    item.defval = upnpConfig.UpnpPortData;
                    item.ruPath = "UPNP.Порт данных для UPNP";
                    item.enPath = "UPNP.UPNP data port";
                    item.minval = 1;
                    item.maxval = 65535;
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "UPNPHost", SettingsItemTypes.Str, channelNum);
                    // UpnpHost is held as an integer and turned into address text by
                    // SDKUtils.IntToIP.
                    item.defstrval = SDKUtils.IntToIP(upnpConfig.UpnpHost);
                    item.ruPath = "UPNP.Хост UPNP";
                    item.enPath = "UPNP.UPNP host";
                    item.maxlen = 25;
                    template.Add(item);

                    // The two status values are shown as integers with no limits set.
                    item = new SettingsItemDescription(groupID, "UPNPDataStatus", SettingsItemTypes.Integer, channelNum);
                    item.defval = upnpConfig.UpnpStatusData;
                    item.ruPath = "UPNP.Статус порта данных UPNP";
                    item.enPath = "UPNP.UPNP data port status";
                    template.Add(item);

                    item = new SettingsItemDescription(groupID, "UPNPWebStatus", SettingsItemTypes.Integer, channelNum);
                    item.defval = upnpConfig.UpnpStatusWeb;
                    item.ruPath = "UPNP.Статус веб порта UPNP";
                    item.enPath = "UPNP.UPNP web port status";
                    template.Add(item);
                } catch { }

                //COM
                try {
                    // A null PTZ protocol config skips the COM section.
                    VideoSource.PTZProtocolConfig ptzProtocolConfig = (VideoSource.PTZProtocolConfig)GetPTZProtocolConfig();
                    if (ptzProtocolConfig != null) {
                        groupID = "COM.";
                        if (multy) {
                            item = new SettingsItemDescription(groupID, "RS485TargetAddr", SettingsItemTypes.MulInt, channelNum);
                            // Per-channel target addresses come from DevicesAddresses, one per
                            // position, while the single form uses DeviceAddress. maxval 255
                            // applies to both.
                            for (int ch = 0; ch < ptzProtocolConfig.DevicesAddresses.Length; ch++) {
                                item.multiVal[ch] = ptzProtocolConfig.DevicesAddresses[ch];
                            }
                        } else {
                            item = new SettingsItemDescription(groupID, "RS485TargetAddr", SettingsItemTypes.Integer, channelNum);
                            item.defval = ptzProtocolConfig.DeviceAddress;
                        }
                        item.ruPath = "COM-порты.Адрес целевого устройства";
                        item.enPath = "COM ports.Target device address";
                        item.maxval = 255;
                        template.Add(item);

                        // Port settings come from PortConfigurationList. Index 0 is shown as RS485
                        // and index 1 as RS232. Items for index 1 use the same key with a "1"
                        // suffix, such as BaudRate1.
                        item = new SettingsItemDescription(groupID, "BaudRate", SettingsItemTypes.Enumeration, channelNum);
                        // The choices are the port's allowed baud rates as text, and the selection
                        // is the position equal to the current BaudRate. The loop does not break,
                        // so if a rate appears twice the last position wins. With no match,
                        // selvalIndex keeps its prior value.
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[0].AllowBaudRate.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[0].AllowBaudRate[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[0].BaudRate == ptzProtocolConfig.PortConfigurationList[0].AllowBaudRate[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Скорость порта RS485";
                        item.enPath = "COM ports.RS485 port rate";
                        template.Add(item);

                        // The RS232 baud rate uses the second port entry in the same way.
                        item = new SettingsItemDescription(groupID, "BaudRate1", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[1].AllowBaudRate.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[1].AllowBaudRate[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[1].BaudRate == ptzProtocolConfig.PortConfigurationList[1].AllowBaudRate[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Скорость порта RS232";
                        item.enPath = "COM ports.RS232 port rate";
                        template.Add(item);
                        
                        // Data bits use the same allowed-list matching, comparing DataBit with
                        // each entry of AllowDataBit for the first port.
                        item = new SettingsItemDescription(groupID, "DataBits", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[0].AllowDataBit.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[0].AllowDataBit[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[0].DataBit == ptzProtocolConfig.PortConfigurationList[0].AllowDataBit[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Биты данных для RS485";
                        item.enPath = "COM ports.RS485 data bits";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "DataBits1", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[1].AllowDataBit.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[1].AllowDataBit[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[1].DataBit == ptzProtocolConfig.PortConfigurationList[1].AllowDataBit[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Биты данных для RS232";
                        item.enPath = "COM ports.RS232 data bits";
                        template.Add(item);

                        // Stop bits, parity and flow control repeat the pattern for both ports,
                        // matching StopBit, Check and FlowCtrl against their allowed lists.
                        item = new SettingsItemDescription(groupID, "StopBits", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[0].AllowStopBit.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[0].AllowStopBit[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[0].StopBit == ptzProtocolConfig.PortConfigurationList[0].AllowStopBit[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Стоп-бит для RS485";
                        item.enPath = "COM ports.RS485 stop bit";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "StopBits1", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[1].AllowStopBit.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[1].AllowStopBit[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[1].StopBit == ptzProtocolConfig.PortConfigurationList[1].AllowStopBit[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Стоп-бит для RS232";
                        item.enPath = "COM ports.RS232 stop bit";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "Parity", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[0].AllowCheck.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[0].AllowCheck[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[0].Check == ptzProtocolConfig.PortConfigurationList[0].AllowCheck[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Четность для RS485";
                        item.enPath = "COM ports.RS485 parity";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "Parity1", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[1].AllowCheck.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[1].AllowCheck[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[1].Check == ptzProtocolConfig.PortConfigurationList[1].AllowCheck[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Четность для RS232";
                        item.enPath = "COM ports.RS232 parity";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FlowControl", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[0].AllowFlowControl.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[0].AllowFlowControl[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[0].FlowCtrl == ptzProtocolConfig.PortConfigurationList[0].AllowFlowControl[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Управление потоком RS485";
                        item.enPath = "COM ports.RS485 flow control";
                        template.Add(item);

                        item = new SettingsItemDescription(groupID, "FlowControl1", SettingsItemTypes.Enumeration, channelNum);
                        item.values = new string[ptzProtocolConfig.PortConfigurationList[1].AllowFlowControl.Count];
                        for (int i = 0; i < item.values.Length; i++) {
                            item.values[i] = ptzProtocolConfig.PortConfigurationList[1].AllowFlowControl[i].ToString();
                            if (ptzProtocolConfig.PortConfigurationList[1].FlowCtrl == ptzProtocolConfig.PortConfigurationList[1].AllowFlowControl[i]) {
                                item.selvalIndex = i;
                            }
                        }
                        item.ruPath = "COM-порты.Управление потоком RS232";
                        item.enPath = "COM ports.RS232 flow control";
                        template.Add(item);
                    }
                } catch { }

                // Schedule
                try {
                    // These three arrays hold the schedule kinds read below. tsSchedules is reused
                    // for both the server schedule and the snapshot schedule.
                    Peldatro.Camera.CamSchedule[] schedules = null;
                    Peldatro.Camera.CamSchedule[] rvSchedules = null;
                    Peldatro.Camera.CamSchedule[] tsSchedules = null;

                    // extSchConf is not a local. It is replaced on the object each time the
                    // template is built and sized by channelNum. Every overwrite, keep-time,
                    // record-length and storage item below reads from it.
                    extSchConf = new ExtScheduleConfig(channelNum);
                    groupID = "Schedule.";

                    // Server and "B-9xx" models take the record schedule branch. Every other model
                    // takes the timer video schedule branch, which adds disk, secondary stream and
                    // storage options. A B1000Server also gets the server schedule added after
                    // this if/else.
                    if (_camModel.In(BCamModels.B1000Server) || _camModel.In("B-9xx")) {
                        schedules = this.GetSchedule(ScheduleTypes.RecordSchedule);

                        if (schedules != null) {
                            // The schedule type follows multy. With several channels the whole
                            // array goes into multiVarObj; otherwise only element 0 goes into
                            // varObj.
                            item = new SettingsItemDescription(groupID, "RecordSchedule", multy ? SettingsItemTypes.MulSchedule : SettingsItemTypes.Schedule, channelNum);
                            if (multy) {
                                item.multiVarObj = schedules;
                            } else {
                                item.varObj = schedules[0];
                            }
							item.ruPath = "Расписание.Расписание записи";
							item.enPath = "Schedule.Record schedule";
							template.Add(item);

							item = new SettingsItemDescription(groupID, "RecordScheduleOverwrite", SettingsItemTypes.Checkbox, channelNum);
							item.Check = extSchConf.GenOverwrite;
							item.ruPath = "Расписание.Записывать поверх старого";
							item.enPath = "Schedule.Overwrite old records";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "RecordScheduleRecordTime", SettingsItemTypes.Enumeration, channelNum);
                            item.ruPath = "Расписание.Длительность записи";
                            item.enPath = "Schedule.Record length";
                            // Record lengths are eight fixed choices, matched against
                            // GenRecordLength as text. For example, a length of 15 selects index
                            // 3. A length not in the list leaves selvalIndex with its prior value.
                            item.SetValues("1", "5", "10", "15", "20", "25", "30", "60");
                            for (int i = 0; i < 8; i++) {
                                if (item.values[i] == extSchConf.GenRecordLength.ToString()) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }
                            template.Add(item);

                            // The channel count passed here is the length of KeepRecord rather
                            // than channelNum. With several channels, each KeepRecord entry goes
                            // into multiVal at the same index.
                            item = new SettingsItemDescription(groupID, "RecordScheduleKeepTime", multy ? SettingsItemTypes.MulInt : SettingsItemTypes.Integer, (uint)extSchConf.KeepRecord.Length);
                            item.ruPath = "Расписание.Время хранения записи";
                            item.enPath = "Schedule.Record keep duration";
                            if (channelNum == 1) {
                                item.defval = extSchConf.KeepRecord[0];
                            } else {
                                for (int i = 0; i < extSchConf.KeepRecord.Length; i++) {
                                    item.multiVal[i] = extSchConf.KeepRecord[i];
                                }
                            }
                            item.maxval = 231;
                            template.Add(item);
                        }
                    } else {
                        rvSchedules = this.GetSchedule(ScheduleTypes.TimerVideoSchedule);

                        if (rvSchedules != null) {
                            // For the other models the record schedule item is built from the
                            // timer video schedule array, split by multy as above.
                            item = new SettingsItemDescription(groupID, "RecordSchedule", multy ? SettingsItemTypes.MulSchedule : SettingsItemTypes.Schedule, channelNum);
                            if (multy) {
                                item.multiVarObj = rvSchedules;
                            } else {
                                item.varObj = rvSchedules[0];
                            }
							item.ruPath = "Расписание.Расписание записи";
							item.enPath = "Schedule.Record schedule";
							template.Add(item);

							item = new SettingsItemDescription(groupID, "RecordScheduleOverwrite", SettingsItemTypes.Checkbox, channelNum);
							item.Check = extSchConf.GenOverwrite;
							item.ruPath = "Расписание.Записывать поверх старого";
							item.enPath = "Schedule.Overwrite old records";
							template.Add(item);

                            // The disk check and secondary stream options are single checkboxes
                            // shared by all channels.
                            item = new SettingsItemDescription(groupID, "TimerScheduleCheckDisk", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = extSchConf.CheckDisk;
							item.ruPath = "Расписание.Проверять диск перед записью";
							item.enPath = "Schedule.Check drive before recording";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "TimerScheduleUseSecondary", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = extSchConf.SecondChannel;
							item.ruPath = "Расписание.Записывать альтернативный видеопоток";
							item.enPath = "Schedule.Record alternate videostream";
							template.Add(item);

                            // The local storage, mail and FTP flags assign the config's whole
                            // array to multiCheck. Arrays are reference types, so the item refers
                            // to the same array as extSchConf.
                            item = new SettingsItemDescription(groupID, "TimerScheduleLocalRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordLocalStorage;
                            } else {
                                item.Check = extSchConf.RecordLocalStorage[0];
                            }
							item.ruPath = "Расписание.Записывать видео на карту памяти";
							item.enPath = "Schedule.Record video to memory card";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "TimerScheduleMailRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordEmail;
                            } else {
                                item.Check = extSchConf.RecordEmail[0];
                            }
							item.ruPath = "Расписание.Отправлять видео на почту";
							item.enPath = "Schedule.Send video to mail";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "TimerScheduleFTPRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordFTP;
                            } else {
                                item.Check = extSchConf.RecordFTP[0];
                            }
							item.ruPath = "Расписание.Записывать видео на FTP";
							item.enPath = "Schedule.Upload video to FTP";
							template.Add(item);

                            // The timer keep time is sized by channelNum, unlike the record keep
                            // time above, which uses the array length.
                            item = new SettingsItemDescription(groupID, "TimerScheduleKeepTime", multy ? SettingsItemTypes.MulInt : SettingsItemTypes.Integer, channelNum);
                            item.ruPath = "Расписание.Время хранения видеозаписи";
                            item.enPath = "Schedule.Video record keep duration";
                            if (channelNum == 1) {
                                item.defval = extSchConf.KeepTimer[0];
                            } else {
                                for (int i = 0; i < extSchConf.KeepTimer.Length; i++) {
                                    item.multiVal[i] = extSchConf.KeepTimer[i];
                                }
                            }
                            item.maxval = 231;
                            template.Add(item);

                            // In this branch the record length item comes last, with the same
                            // eight choices and matching as in the first branch.
                            item = new SettingsItemDescription(groupID, "RecordScheduleRecordTime", SettingsItemTypes.Enumeration, channelNum);
                            item.ruPath = "Расписание.Длительность записи";
                            item.enPath = "Schedule.Record length";
                            item.SetValues("1", "5", "10", "15", "20", "25", "30", "60");
                            for (int i = 0; i < 8; i++) {
                                if (item.values[i] == extSchConf.GenRecordLength.ToString()) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }
                            template.Add(item);
                        }
                    }

                    // B1000Server models also read the timer video schedule as ServerSchedule.
                    // They took the first branch above, so the TimerScheduleKeepTime item added
                    // here is the only one with that key for them.
                    if (_camModel.In(BCamModels.B1000Server)) {
                        tsSchedules = this.GetSchedule(ScheduleTypes.TimerVideoSchedule);
                        if (tsSchedules != null) {
                            item = new SettingsItemDescription(groupID, "ServerSchedule", multy ? SettingsItemTypes.MulSchedule : SettingsItemTypes.Schedule, channelNum);
                            if (multy) {
                                item.multiVarObj = tsSchedules;
                            } else {
                                item.varObj = tsSchedules[0];
                            }
							item.ruPath = "Расписание.Расписание записи";
							item.enPath = "Schedule.Record schedule";
							template.Add(item);

							item = new SettingsItemDescription(groupID, "ServerScheduleOverwrite", SettingsItemTypes.Checkbox, channelNum);
							item.Check = extSchConf.GenOverwrite;
							item.ruPath = "Расписание.Записывать поверх старого";
							item.enPath = "Schedule.Overwrite old records";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleCheckDisk", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = extSchConf.CheckDisk;
							item.ruPath = "Расписание.Проверять диск перед записью";
							item.enPath = "Schedule.Check drive before recording";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleUseSecondary", SettingsItemTypes.Checkbox, channelNum);
                            item.Check = extSchConf.SecondChannel;
							item.ruPath = "Расписание.Записывать альтернативный видеопоток";
							item.enPath = "Schedule.Record alternate videostream";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleLocalRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordLocalStorage;
                            } else {
                                item.Check = extSchConf.RecordLocalStorage[0];
                            }
							item.ruPath = "Расписание.Записывать видео на карту памяти";
							item.enPath = "Schedule.Record video to memory card";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleMailRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordEmail;
                            } else {
                                item.Check = extSchConf.RecordEmail[0];
                            }
							item.ruPath = "Расписание.Отправлять видео на почту";
							item.enPath = "Schedule.Send video to mail";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleFTPRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.RecordFTP;
                            } else {
                                item.Check = extSchConf.RecordFTP[0];
                            }
							item.ruPath = "Расписание.Записывать видео на FTP";
							item.enPath = "Schedule.Upload video to FTP";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ServerScheduleRecordTime", SettingsItemTypes.Enumeration, channelNum);
                            // defval receives the raw length, and the loop below also sets
                            // selvalIndex to the matching position.
                            item.defval = extSchConf.GenRecordLength;
                            item.ruPath = "Расписание.Длительность записи";
                            item.enPath = "Schedule.Record length";
                            item.SetValues("1", "5", "10", "15", "20", "25", "30", "60");
                            for (int i = 0; i < 8; i++) {
                                if (item.values[i] == extSchConf.GenRecordLength.ToString()) {
                                    item.selvalIndex = i;
                                    break;
                                }
                            }
                            template.Add(item);

                            item = new SettingsItemDescription(groupID, "TimerScheduleKeepTime", multy ? SettingsItemTypes.MulInt : SettingsItemTypes.Integer, (uint)extSchConf.KeepTimer.Length);
                            item.ruPath = "Расписание.Время хранения видеозаписи";
                            item.enPath = "Schedule.Video record keep duration";
                            if (channelNum == 1) {
                                item.defval = extSchConf.KeepTimer[0];
                            } else {
                                for (int i = 0; i < extSchConf.KeepTimer.Length; i++) {
                                    item.multiVal[i] = extSchConf.KeepTimer[i];
                                }
                            }
                            item.maxval = 231;
                            template.Add(item);
                        }
                    }

                    // Snapshot schedules are read for every model except "B-9xx".
                    if (CamModel != "B-9xx") {
                        tsSchedules = this.GetSchedule(ScheduleTypes.TimerSnapSchedule);

                        if (tsSchedules != null) {
                            item = new SettingsItemDescription(groupID, "ShootSchedule", multy ? SettingsItemTypes.MulSchedule : SettingsItemTypes.Schedule, channelNum);
                            if (multy) {
                                item.multiVarObj = tsSchedules;
                            } else {
                                item.varObj = tsSchedules[0];
                            }
							item.ruPath = "Расписание.Расписание записи снимков";
							item.enPath = "Schedule.Shoot record schedule";
							template.Add(item);

							// Snapshot overwrite uses its own flag, ShootOverwrite, not the
							// general GenOverwrite used by the video schedules.
							item = new SettingsItemDescription(groupID, "ShootScheduleOverwrite", SettingsItemTypes.Checkbox, channelNum);
							item.Check = extSchConf.ShootOverwrite;
							item.ruPath = "Расписание.Перезаписывать старые снимки";
							item.enPath = "Schedule.Overwrite old shots";
							template.Add(item);

                            // The shot keep time is sized by the length of KeepShoot, and its
                            // entries fill multiVal by index when there are several channels.
                            item = new SettingsItemDescription(groupID, "ShootScheduleKeepTime", multy ? SettingsItemTypes.MulInt : SettingsItemTypes.Integer, (uint)extSchConf.KeepShoot.Length);
                            item.ruPath = "Расписание.Длительность хранения снимков";
                            item.enPath = "Schedule.Shot keep duration";
                            if (channelNum == 1) {
                                item.defval = extSchConf.KeepShoot[0];
                            } else {
                                for (int i = 0; i < extSchConf.KeepShoot.Length; i++) {
                                    item.multiVal[i] = extSchConf.KeepShoot[i];
                                }
                            }
                            item.maxval = 231;
                            template.Add(item);

                            // The snapshot storage, mail and FTP flags share the config's arrays
                            // in the same way as the video ones.
                            item = new SettingsItemDescription(groupID, "ShootScheduleLocalRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.ShootLocalStorage;
                            } else {
                                item.Check = extSchConf.ShootLocalStorage[0];
                            }
							item.ruPath = "Расписание.Записывать снимки на карту памяти";
							item.enPath = "Schedule.Record shots on memory card";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ShootScheduleMailRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.ShootEmail;
                            } else {
                                item.Check = extSchConf.ShootEmail[0];
                            }
							item.ruPath = "Расписание.Отправлять снимки на почту";
							item.enPath = "Schedule.Send shots to mail";
							template.Add(item);

                            item = new SettingsItemDescription(groupID, "ShootScheduleFTPRecord", multy ? SettingsItemTypes.MulCheck : SettingsItemTypes.Checkbox, channelNum);
                            if (multy) {
                                item.multiCheck = extSchConf.ShootFTP;
                            } else {
                                item.Check = extSchConf.ShootFTP[0];
                            }
							item.ruPath = "Расписание.Загружать снимки на FTP";
							item.enPath = "Schedule.Upload shots to FTP";
							template.Add(item);

                            // The shoot interval is multiplied by 100 and converted to int. For
                            // example, 1.5 becomes 150 and 0.25 becomes 25, with an upper limit of
                            // 999999.
                            item = new SettingsItemDescription(groupID, "ShootScheduleInterval", multy ? SettingsItemTypes.MulInt : SettingsItemTypes.Integer, (uint)extSchConf.ShootInterval.Length);
                            if (multy) {
                                for (int i = 0; i < extSchConf.ShootInterval.Length; i++) {
                                    item.multiVal[i] = Convert.ToInt32(extSchConf.ShootInterval[i] * 100);
                                }
                            } else {
                                item.defval = Convert.ToInt32(extSchConf.ShootInterval[0] * 100);
                            }
                            item.ruPath = "Расписание.Интервал между снимками";
                            item.enPath = "Schedule.Shot interval";
                            item.maxval = 999999;
                            template.Add(item);
                        }
                    }
                } catch { }
            } catch (Exception e) {
                // Only exceptions thrown outside the section blocks reach here, such as from the
                // localization assignment or the opening reads of the channel and count. They are
                // wrapped together with the connection string.
                throw new CameraTemplateGettingException(_conString, e); ;
			}

			// The list is returned even when every section failed, in which case it is empty.
			return template;
		}
	}
}
