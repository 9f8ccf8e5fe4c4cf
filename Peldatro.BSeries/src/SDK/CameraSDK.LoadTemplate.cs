/*
 * Applies a settings template to the camera in two phases. First, items are grouped by their group
 * prefix. Each group then reads the camera's current settings, copies in only the values that
 * differ, and raises a dirty flag for that group (or per channel or profile). Second, up to two
 * passes write each dirty group in a fixed order (system, time, NTP, LAN, Wi-Fi, RTSP, video,
 * lens, image, audio, OSD, users, mail, FTP, UPnP, COM, schedules), clearing flags on success and
 * calling rebootDelay after each write. Per-channel groups switch _conString.channel, and for
 * video the profile key, then restore them. Any flag still raised after the passes ends in a
 * failure event and CameraTemplateLoadingException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Peldatro.AudioFilter;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.Camera.Settings;
using Peldatro.Core;
using Peldatro.Log4net.Extensions;
using Peldatro.Player;
using Peldatro.RecordFileStream;
using Peldatro.UPnP;
using log4net;
using Microsoft.Win32;
using VideoSource;
using AudioSource = VideoSource.AudioSource;
using CheckType = VideoSource.CheckType;
using FileInfo = System.IO.FileInfo;
using FlowControl = VideoSource.FlowControl;
using NetworkOptions = VideoSource.NetworkOptions;
using RateControl = VideoSource.RateControl;
using StreamFormat = Peldatro.AudioVideoFormats.StreamFormat;
using SysOptions = VideoSource.SysOptions;
using TextOverlay = VideoSource.TextOverlay;
using UserOptions = VideoSource.UserOptions;

namespace Peldatro.BSeries.SDK
{
	public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
	{
		/// <summary>
		/// Applies a template of settings items to the camera; the caller needs administrator
		/// level. Returns HHERR_NOERROR only when every changed group was written; otherwise the
		/// finished events report failure and CameraTemplateLoadingException is thrown. A failure
		/// while reading a group's current settings is swallowed, and the group keeps whatever
		/// flags were raised before the failure.
		/// </summary>
		public override HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
			{
				CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);
				// Wait(1) samples awaitReconnectEvent with a 1 ms timeout without blocking the
				// load. The result goes to every rebootDelay call and decides at the end whether
				// the event is set or reset.
				bool isReconnect = awaitReconnectEvent.Wait(1);
				// Maps each group prefix, such as "Time.", to its items in template order; each
				// group is then processed once.
				Dictionary<string, List<SettingsItemDescription>> groupedTemplate = new Dictionary<string, List<SettingsItemDescription>>();
				try
				{
					// Progress is reported through both the template-loading and the file-upload
					// events with the same percentage throughout the method.
					OnTemplateLoadingInProgress(this, 0);
					OnFileUploadInProgress(this, templateName, 0);
					foreach (SettingsItemDescription item in template)
					{
						// Items without a group are dropped and never applied.
						if (item.group != null)
						{
							if (!groupedTemplate.ContainsKey(item.group))
							{
								List<SettingsItemDescription> param = new List<SettingsItemDescription>();
								param.Add(item);
								groupedTemplate.Add(item.group, param);
							}
							else
							{
								groupedTemplate[item.group].Add(item);
							}
						}
					}
					OnTemplateLoadingInProgress(this, 5);
					OnFileUploadInProgress(this, templateName, 5);
				}
				catch (Exception e)
				{
					// A failure while grouping, such as a null template, reaches the caller before
					// any device read or write.
					throw e;
				}

				// Per-channel groups switch _conString.channel while they read or write, so the
				// caller's channel is kept here and restored afterwards.
				uint currentChannel = _conString.channel;

				// Each group below pairs a dirty flag with the config read from the camera. The
				// flag means the config differs from the device and must be written; in the write
				// phase the same flag means the write is still pending.
				bool sysSet = false;								//'System.' group customization
				SysOptions SysData = null;

				bool dateTimeSet = false;							//'Time.' group customization
				DateTime dateTime = DateTime.MinValue;
				bool NTPConfigSet = false;
				NTPConfig ntpConfig = null;

				bool networkSet = false;							//'Connection.' group customization
				NetworkOptions networkOptions = null;

				bool wifiSet = false;								//'Wifi.' group customization
				WiFiSettings wifiSettings = null;

				bool rtspSet = false;                               //'RTSP.' group customization
				RtspSettings rtspSettings = null;

				// Here channels counts video profiles, not inputs: 2 on new models (main and sub
				// stream) and 1 otherwise. videoParamsSet is indexed as [profile, channel].
				int channels = this.IsNewModel ? 2 : 1;
				bool[,] videoParamsSet = new bool[channels, (int)channelNum];				//'Video.Profile1.' - 'Video.Profile2.' group customization
				bool videoSet = false;
                // Created by the first video group only, so Profile1 and Profile2 share one read
                // of the device.
                Dictionary<int, BSeriesVideoOptions[]> videoConfigs = null;

				bool lensControlSet = false;                //'Lens.' group customization
				LensConfig lensConfig = null;
                // B130 lens settings are edited in this raw struct instead of a LensConfig.
                HH_DOOM_CONFIG camLensConfig = new HH_DOOM_CONFIG();

				// These per-channel flag arrays have one slot more than there are channels. Slots
				// 0 to channelNum-1 mark changed channels, and slot channelNum is the aggregate
				// failure flag used by the write phase and the final check.
				bool[] imageParamsSet = new bool[(int)channelNum + 1];						//'Image.'	group customization
				BSeriesImageOptions[] imageConfigs = null;

				bool[] txtOverlaySet = new bool[(int)channelNum + 1];						//'OSD.' group customization
				TextOverlay[] txtOverlayConfigs = null;
                
                bool[] audioParamsSet = new bool[(int)channelNum + 1];						//'Audio.' group customization
				BaseAudioSettings[] audioConfigs = null;

				bool usersSet = false;						//'Users.' group customization
				List<UserOptions> users = null;

				bool emailSet = false;						//'Email.' group customization
				MailConfig mailConfig = null;

				bool txtFTPSet = false;						//'FTP.' group customization
				FTPConfig txtFTP = null;

				bool upnpSet = false;                       //'UPNP.' group customization
				UpnpConfig upnpConfig = null;
			    
				bool comPortSet = false;						//'COM.' group customization
				PTZProtocolConfig portConfig = null;

				bool genScheduleSet = false;
				CamSchedule[] GenSchedules = null;
                
				bool shootScheduleSet = false;
				CamSchedule[] shootSchedules = null;
				
                bool serverScheduleSet = false;
				CamSchedule[] serverSchedules = null;



				// With more than one channel, items carry one value per channel in multiVal,
				// multiSel, multiCheck or multiStr, indexed by channel. With one channel, the
				// single defval, selvalIndex, Check or defstrval applies to channel 0.
				bool multiChannelTemp = channelNum > 1;
                
                OnTemplateLoadingInProgress(this, 10);
				OnFileUploadInProgress(this, templateName, 10);

				int progressPercent;
				// progressPercent restarts at 10 for each group, so the report after a group is 10
				// plus that group's increment, not a running total. A successful video group
				// reports 30 and an image group reports 20.
				foreach (string groupName in groupedTemplate.Keys)
				{
					progressPercent = 10;
					switch (groupName)
					{
						case ("Time."):		//SetDateTime
                            try
							{
								// Reads the camera's date/time and NTP config once; items are then
								// compared one by one.
								dateTime = GetDateTime();
								#region udpate date & time
								ntpConfig = GetNTPConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("DateTime"):
											// The comparison uses the device time's ToString text,
											// and the template string is parsed with
											// Convert.ToDateTime, both under the current culture.
											// Any difference schedules the template's stored time
											// to be written, not the current time.
											if (dateTime.ToString() != item.defstrval)
											{
												dateTime = Convert.ToDateTime(item.defstrval);
                                                dateTimeSet = true;
											}
											break;
										case ("NTPServer"):
											if (ntpConfig.ServerURL != item.defstrval)
											{
												ntpConfig.ServerURL = item.defstrval;
												NTPConfigSet = true;
											}
											break;
										case ("Timezone"):
											// The time zone is compared as the selected option
											// index, which is stored unchanged in TimeZone.
											if (ntpConfig.TimeZone != item.selvalIndex)
											{
												ntpConfig.TimeZone = item.selvalIndex;
												NTPConfigSet = true;
											}
											break;
									}
								}
								#endregion
								// Added only when the whole group was read without an exception.
								// The empty catch skips the increment but leaves any flag already
								// raised.
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("Wifi."):			//SetWiFiSettings
                            try
							{
								// The Wi-Fi settings are cast to WiFiSettings; a different runtime
								// type throws and the group is skipped.
								wifiSettings = (WiFiSettings)GetWiFiSettings();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("WifiOn"):
											if (wifiSettings.Enabled != item.Check)
											{
												wifiSettings.Enabled = item.Check;
												wifiSet = true;
											}
											break;
										case ("WF_IP"):
											if (wifiSettings.IPAddress != item.defstrval)
											{
												wifiSettings.IPAddress = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_DNS"):
											if (wifiSettings.DNS1 != item.defstrval)
											{
												wifiSettings.DNS1 = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_MAC"):
											// MAC addresses are compared as text with '-' between
											// bytes, and a differing value is parsed back with the
											// same format.
											if (MACAddress.MacAddressToString(wifiSettings.MacAddress, "-") != item.defstrval)
											{
												wifiSettings.MacAddress = MACAddress.StringToMacAddress(item.defstrval);
												wifiSet = true;
											}
											break;
										case ("WF_PWD"):
											if (wifiSettings.Password != item.defstrval)
											{
												wifiSettings.Password = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_DHCPOn"):
											// DHCPOn and Channel change only when the device
											// reported a value; a null from the device stays null
											// whatever the template says.
											if ((wifiSettings.DHCPOn != null))
												if (wifiSettings.DHCPOn != item.Check)
												{
													wifiSettings.DHCPOn = item.Check;
													wifiSet = true;
												}
											break;
										case ("WF_Subnet"):
											if (wifiSettings.SubnetMask != item.defstrval)
											{
												wifiSettings.SubnetMask = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_Gateway"):
											if (wifiSettings.Gateway != item.defstrval)
											{
												wifiSettings.Gateway = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_Channel"):
											if (wifiSettings.Channel != null)
												if (wifiSettings.Channel != item.defval)
												{
													wifiSettings.Channel = item.defval;
													wifiSet = true;
												}
											break;
										case ("WF_DNS2"):
											if (wifiSettings.DNS2 != item.defstrval)
											{
												wifiSettings.DNS2 = item.defstrval;
												wifiSet = true;
											}
											break;
										case ("WF_SSID"):
											if (wifiSettings.SSID != item.defstrval)
											{
												wifiSettings.SSID = item.defstrval;
												wifiSet = true;
											}
											break;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
                        case ("RTSP."):           //RTSPSettings
                            try
                            {
                                // Read only when the capability reports RTSP support. Without it,
                                // the group still adds its progress but never raises rtspSet.
                                if (base.Capabilities.Network.RtspSettingsSupported)
                                {
                                    rtspSettings = base.Network.RtspSettings.Get();
                                    foreach (SettingsItemDescription item in groupedTemplate[groupName])
                                    {
                                        switch (item.name)
                                        {
                                            case ("RTSP"):
                                                if (rtspSettings.Enabled != item.Check)
                                                {
                                                    rtspSettings.Enabled = item.Check;
                                                    rtspSet = true;
                                                }
                                                break;
                                            case ("RTSPPort"):
                                                if (rtspSettings.Port != item.defval)
                                                {
                                                    // The template's integer port is narrowed to ushort
                                                    // for the nullable setting.
                                                    rtspSettings.Port = (ushort?)item.defval;
                                                    rtspSet = true;
                                                }
                                                break;
                                        }
                                    }
                                }
                                progressPercent += 5;
                            }
                            catch
                            {
                            }
                            break;
                        case ("Lens."):				//SetLensControlConfig
                            try
                            {
                                // There are three model paths. B130 edits the raw struct from
                                // GET_HH_DOOM_CONFIG, B1000Server models skip the group entirely,
                                // and the rest edit the LensConfig from GetLensControlConfig.
                                if (_camModel == "B130")
                                {
                                    camLensConfig = GET_HH_DOOM_CONFIG();
                                    // On B130, every recognised item raises lensControlSet even
                                    // when the value equals the device's; items outside this list
                                    // are ignored.
                                    foreach (SettingsItemDescription item in groupedTemplate[groupName])
                                    {
                                        switch (item.name)
                                        {
                                            case "AWB":
                                                camLensConfig.bAWB = Convert.ToByte(item.Check);
                                                lensControlSet = true;
                                                break;
                                            case "BLC":
                                                camLensConfig.bBLC = Convert.ToByte(item.Check);
                                                lensControlSet = true;
                                                break;
                                            case "WDR":
                                                camLensConfig.bWDRMode = Convert.ToByte(item.Check);
                                                lensControlSet = true;
                                                break;
                                            case "AutoIris":
                                                // The first AutoIris option (index 0) turns iris
                                                // control on: index 0 stores 1 and any other index
                                                // stores 0.
                                                camLensConfig.bIrisCtrl = Convert.ToByte(item.selvalIndex == 0);
                                                lensControlSet = true;
                                                break;
                                            case "BLCValue":
                                                camLensConfig.bBLC = Convert.ToByte(item.defval);
                                                lensControlSet = true;
                                                break;
                                            case "AWBRed":
                                                camLensConfig.nAWBRed = Convert.ToByte(item.defval);
                                                lensControlSet = true;
                                                break;
                                            case "Mirror":
                                                camLensConfig.bMirror = Convert.ToByte(item.Check);
                                                lensControlSet = true;
                                                break;
                                            case "ZoomNormalSpeed":
                                                camLensConfig.bZoomSpeed = Convert.ToByte(item.selvalIndex);
                                                lensControlSet = true;
                                                break;
                                            case "ZoomAutoControl":
                                                camLensConfig.bFocusManl = Convert.ToByte(item.Check);
                                                lensControlSet = true;
                                                break;
                                            case "IRcfControl":
                                                camLensConfig.bIRCFMode = Convert.ToByte(item.selvalIndex);
                                                lensControlSet = true;
                                                break;
                                            case "IRLightMode":
                                                camLensConfig.bIRLight = Convert.ToByte(item.selvalIndex);
                                                lensControlSet = true;
                                                break;
                                            case "AWBBlue":
                                                camLensConfig.nAWBBlue = Convert.ToByte(item.defval);
                                                lensControlSet = true;
                                                break;
                                            case "ImageMode":
                                                camLensConfig.bImageMode = Convert.ToByte(item.selvalIndex);
                                                lensControlSet = true;
                                                break;
                                            case "ShutterPriorityValue":
                                                // Uses the number after the slash in the chosen
                                                // option: "1/50" gives 50.
                                                camLensConfig.nShutterPriValue = Convert.ToInt32(item.values[item.selvalIndex].Split('/')[1]);
                                                lensControlSet = true;
                                                break;
                                            case "ExposurePriorityValue":
                                                // Parses the chosen option as a number and
                                                // multiplies by ten: "1.5" gives 15 under a culture
                                                // that uses '.' as the decimal separator.
                                                camLensConfig.nExposurePriValue = Convert.ToInt32(Convert.ToDouble(item.values[item.selvalIndex].Remove(1, 0)) * 10);
                                                lensControlSet = true;
                                                break;
                                            case "AutoGainPriority":
                                                // Uses the text before the first 'd': "30dB" gives
                                                // 30.
                                                camLensConfig.nAGCPriValue = Convert.ToInt32(item.values[item.selvalIndex].Split('d')[0]);
                                                lensControlSet = true;
                                                break;
                                            case "PowerFrequencyCompensation":
                                                // The selected option index is stored as the
                                                // power-frequency setting.
                                                camLensConfig.nVideoHZ = Convert.ToByte(item.selvalIndex);
                                                lensControlSet = true;
                                                break;
                                        }
                                    }
                                }
                                else if (!_camModel.In(BCamModels.B1000Server))
                                {
                                    // GetLensControlConfig returns null for IsNew2Model cameras.
                                    // The first assignment then throws NullReferenceException, and
                                    // the empty catch skips the group.
                                    lensConfig = GetLensControlConfig();
                                    foreach (SettingsItemDescription item in groupedTemplate[groupName])
                                    {
                                        switch (item.name)
                                        {
                                            case "AWB":
                                                lensConfig.AWB = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "BLC":
                                                lensConfig.BLC = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "AGC":
                                                lensConfig.AGC = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "ManualExposition":
                                                lensConfig.ME = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "SlowShutterSpeed":
                                                // Speed and shutter values are copied straight from
                                                // defval; a template value of -1 makes
                                                // SetLensControlConfig skip that record.
                                                lensConfig.SlowShutterSpeed = item.defval;
                                                lensControlSet = true;
                                                break;
                                            case "SlowShutter":
                                                lensConfig.SlowShutter = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "AutoShutter":
                                                lensConfig.AutoShutter = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "ColorConvertion":
                                                lensConfig.ColorConvertion = item.Check;
                                                lensControlSet = true;
                                                break;
                                            case "ManualExpoSpeed":
                                                lensConfig.MESpeed = item.defval;
                                                lensControlSet = true;
                                                break;
                                            case "AutoIris":
                                                // As on B130, option index 0 means AutoIris is on.
                                                lensConfig.AutoIrisConfig = item.selvalIndex == 0;
                                                lensControlSet = true;
                                                break;
                                            case "FixedShutterValue":
                                                lensConfig.FixedShutterValue = item.defval;
                                                lensControlSet = true;
                                                break;
                                        }
                                    }
                                }
                                progressPercent += 10;
                            }
                            catch
                            {
                            }
                            break;
                        case ("UPNP."):				//UpnpConfig
                            try
                            {
                                // UPnP values are compared in the device's types: booleans as 0/1
                                // bytes, option indexes as bytes, ports as Int16 and the host as
                                // an integer from SDKUtils.IPtoInt.
                                upnpConfig = GetUpnpConfig();
                                foreach (SettingsItemDescription item in groupedTemplate[groupName])
                                {
                                    switch (item.name)
                                    {
                                        case ("UPNPOn"):
                                            if (upnpConfig.UpnpOpen != Convert.ToByte(item.Check))
                                            {
                                                upnpConfig.UpnpOpen = Convert.ToByte(item.Check);
                                                upnpSet = true;
                                            }
                                            break;
                                        case ("UPNPInterface"):
                                            // Interface and mode are stored as the selected option
                                            // indexes.
                                            if (upnpConfig.UpnpEthNo != Convert.ToByte(item.selvalIndex))
                                            {
                                                upnpConfig.UpnpEthNo = Convert.ToByte(item.selvalIndex);
                                                upnpSet = true;
                                            }
                                            break;
                                        case ("UPNPMode"):
                                            if (upnpConfig.UpnpMode != Convert.ToByte(item.selvalIndex))
                                            {
                                                upnpConfig.UpnpMode = Convert.ToByte(item.selvalIndex);
                                                upnpSet = true;
                                            }
                                            break;
                                        case ("UPNPWebPort"):
                                            // Convert.ToInt16 throws OverflowException for ports
                                            // above 32767. That ends the group in the empty catch,
                                            // and any UPnP flag raised earlier is kept.
                                            if (upnpConfig.UpnpPortWeb != Convert.ToInt16(item.defval))
                                            {
                                                upnpConfig.UpnpPortWeb = Convert.ToInt16(item.defval);
                                                upnpSet = true;
                                            }
                                            break;
                                        case ("UPNPDataPort"):
                                            if (upnpConfig.UpnpPortData != Convert.ToInt16(item.defval))
                                            {
                                                upnpConfig.UpnpPortData = Convert.ToInt16(item.defval);
                                                upnpSet = true;
                                            }
                                            break;
                                        case ("UPNPHost"):
                                            if (upnpConfig.UpnpHost != SDKUtils.IPtoInt(item.defstrval))
                                            {
                                                upnpConfig.UpnpHost = SDKUtils.IPtoInt(item.defstrval);
                                                upnpSet = true;
                                            }
                                            break;
                                    }
                                }
                                progressPercent += 5;
                            }
                            catch
                            {
                            }
                            break;
                        // Both profile groups share this case. The first one to run reads every
                        // channel's profiles by switching _conString.channel and calling
                        // GetAvaliableProfiles, and takes entry j of the result as profile j.
                        case ("Video.Profile1."):			//SetVideoConfig
						case ("Video.Profile2."):
							{
							    try
							    {
							        if (videoConfigs == null)
							        {
							            videoConfigs = new Dictionary<int, BSeriesVideoOptions[]>();
							            for (int profileNum = 0; profileNum < channels; profileNum++)
							            {
							                // One array per profile, each with a slot per channel.
							                videoConfigs.Add(profileNum, new BSeriesVideoOptions[channelNum]);
							            }
							            for (uint i = 0; i < channelNum; i++)
							            {
							                _conString.channel = i;
							                DeviceProfiles deviceProfs = GetAvaliableProfiles();
							                for (int j = 0; j < channels; j++)
							                {
							                    videoConfigs[j][i] = ((BSeriesProfile)deviceProfs[j]).ProfileOptions;
							                }
							            }
							            // Restored after the read loop. If GetAvaliableProfiles
							            // throws, this line is skipped and the channel is restored
							            // at the end of the method.
							            _conString.channel = currentChannel;
							        }
							        // Profile1 is index 0 and Profile2 is index 1. On old models
							        // videoConfigs holds only key 0, so a Profile2 item that
							        // reaches a case throws KeyNotFoundException and ends the
							        // group.
							        int numProfile = groupName == "Video.Profile1." ? 0 : 1;
							        foreach (SettingsItemDescription item in groupedTemplate[groupName])
							        {
							            // Item names carry the profile prefix: "Profile2.Bitrate"
							            // becomes "Bitrate" for the switch.
							            string n = item.name.Replace("Profile" + (numProfile + 1) + ".", String.Empty);
							            switch (n)
							            {
							                case "VideoFormat":
							                    // Formats are matched by display name (GetName)
							                    // across all StreamFormat values. The first match is
							                    // applied and marks the entry dirty; a name with no
							                    // match leaves the entry untouched.
							                    if (multiChannelTemp)
							                    {
							                        // Channel i takes values[multiSel[i]], the option
							                        // chosen for that channel.
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            if (videoConfigs[numProfile][i].VideoFormat.GetName() != item.values[item.multiSel[i]])
							                            {
							                                foreach (StreamFormat sf in Enum.GetValues(typeof(StreamFormat)))
							                                {
							                                    if (sf.GetName() == item.values[item.multiSel[i]])
							                                    {
							                                        videoConfigs[numProfile][i].VideoFormat = sf;
							                                        videoParamsSet[numProfile, i] = true;
							                                        break;
							                                    }
							                                }
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].VideoFormat.GetName() != item.values[item.selvalIndex])
							                    {
							                        foreach (StreamFormat sf in Enum.GetValues(typeof(StreamFormat)))
							                        {
							                            if (sf.GetName() == item.values[item.selvalIndex])
							                            {
							                                videoConfigs[numProfile][0].VideoFormat = sf;
							                                videoParamsSet[numProfile, 0] = true;
							                                break;
							                            }
							                        }
							                    }
							                    break;
							                case "Resolution":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            if (videoConfigs[numProfile][i].ResolutionRepresentation != item.values[item.multiSel[i]])
							                            {
							                                // The resolution is stored as its text form, e.g.
							                                // "1280x720", and marks only the channels whose text
							                                // differs.
							                                videoConfigs[numProfile][i].ResolutionRepresentation = item.values[item.multiSel[i]];
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].ResolutionRepresentation != item.values[item.selvalIndex])
							                    {
							                        videoConfigs[numProfile][0].ResolutionRepresentation = item.values[item.selvalIndex];
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							                case "Bitrate":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            // Compared as long because Bitrate is unsigned.
							                            // Convert.ToUInt32 throws on a negative value, which
							                            // ends the group.
							                            if ((long)videoConfigs[numProfile][i].Bitrate != item.multiVal[i])
							                            {
							                                videoConfigs[numProfile][i].Bitrate = Convert.ToUInt32(item.multiVal[i]);
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if ((long)videoConfigs[numProfile][0].Bitrate != item.defval)
							                    {
							                        videoConfigs[numProfile][0].Bitrate = Convert.ToUInt32(item.defval);
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							                case "FrameRate":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            if (videoConfigs[numProfile][i].FrameRate != item.multiVal[i])
							                            {
							                                // Frame rate and key interval follow the same rule:
							                                // compare per channel, convert with
							                                // Convert.ToUInt32, and mark only the changed entry.
							                                videoConfigs[numProfile][i].FrameRate = Convert.ToUInt32(item.multiVal[i]);
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].FrameRate != item.defval)
							                    {
							                        videoConfigs[numProfile][0].FrameRate = Convert.ToUInt32(item.defval);
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							                case "KeyInterval":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            if ((long)videoConfigs[numProfile][i].KeyInterval != item.multiVal[i])
							                            {
							                                videoConfigs[numProfile][i].KeyInterval = Convert.ToUInt32(item.multiVal[i]);
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if ((long)videoConfigs[numProfile][0].KeyInterval != item.defval)
							                    {
							                        videoConfigs[numProfile][0].KeyInterval = Convert.ToUInt32(item.defval);
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							                case "Quality":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            if (videoConfigs[numProfile][i].Quality != item.multiVal[i])
							                            {
							                                // Quality must fit a byte; values above 255 throw
							                                // and end the group.
							                                videoConfigs[numProfile][i].Quality = Convert.ToByte(item.multiVal[i]);
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].Quality != item.defval)
							                    {
							                        videoConfigs[numProfile][0].Quality = Convert.ToByte(item.defval);
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							                case "RateControl":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            // Rate control is matched by display name across the
							                            // RateControl values, as with VideoFormat.
							                            if (videoConfigs[numProfile][i].RateControl.GetName() != item.values[item.multiSel[i]])
							                            {
							                                foreach (RateControl brc in Enum.GetValues(typeof(RateControl)))
							                                {
							                                    if (brc.GetName() == item.values[item.multiSel[i]])
							                                    {
							                                        videoConfigs[numProfile][i].RateControl = brc;
							                                        videoParamsSet[numProfile, i] = true;
							                                        break;
							                                    }
							                                }
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].RateControl.GetName() != item.values[item.selvalIndex])
							                    {
							                        foreach (RateControl brc in Enum.GetValues(typeof(RateControl)))
							                        {
							                            if (brc.GetName() == item.values[item.selvalIndex])
							                            {
							                                videoConfigs[numProfile][0].RateControl = brc;
							                                videoParamsSet[numProfile, 0] = true;
							                                break;
							                            }
							                        }
							                    }
							                    break;
							                case "EncoderMode":
							                    if (multiChannelTemp)
							                    {
							                        for (int i = 0; i < videoConfigs[numProfile].Length; i++)
							                        {
							                            // The selected option index itself becomes
							                            // BitflowType.
							                            if (videoConfigs[numProfile][i].BitflowType != item.multiSel[i])
							                            {
							                                videoConfigs[numProfile][i].BitflowType = Convert.ToByte(item.multiSel[i]);
							                                videoParamsSet[numProfile, i] = true;
							                            }
							                        }
							                    }
							                    else if (videoConfigs[numProfile][0].BitflowType != item.selvalIndex)
							                    {
							                        videoConfigs[numProfile][0].BitflowType = Convert.ToByte(item.selvalIndex);
							                        videoParamsSet[numProfile, 0] = true;
							                    }
							                    break;
							            }
							        }
							        // Video adds 20, so a successful video group reports 30.
							        progressPercent += 20;
							    }
							    catch
							    {
							    }
							}
							break;
					    case ("Image."):				//SetImageOptions
							try
							{
								// Unlike the video path, image options are read for every channel
								// each time this group runs, with _conString.channel switched per
								// read. The cast throws if GetImageOptions returns a type not
								// derived from BSeriesImageOptions.
								imageConfigs = new BSeriesImageOptions[channelNum];
								for (uint i = 0; i < channelNum; i++)
								{
									_conString.channel = i;
									imageConfigs[i] = (BSeriesImageOptions)GetImageOptions();
								}
								_conString.channel = currentChannel;
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("Brightness"):
											if (multiChannelTemp)
											{
												// Every channel is compared against its own multiVal
												// entry, and only differing channels are marked.
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Brightness != item.multiVal[i])
													{
														imageConfigs[i].Brightness = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}

											}
											else
											{
												// Single-channel templates touch only channel 0.
												if (imageConfigs[0].Brightness != item.defval)
												{
													imageConfigs[0].Brightness = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Hue"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Hue != item.multiVal[i])
													{
														imageConfigs[i].Hue = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Hue != item.defval)
												{
													imageConfigs[0].Hue = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Saturation"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Saturation != item.multiVal[i])
													{
														imageConfigs[i].Saturation = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Saturation != item.defval)
												{
													imageConfigs[0].Saturation = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Contrast"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Contrast != item.multiVal[i])
													{
														imageConfigs[i].Contrast = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Contrast != item.defval)
												{
													imageConfigs[0].Contrast = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Acutance"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Acutance != item.multiVal[i])
													{
														imageConfigs[i].Acutance = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Acutance != item.defval)
												{
													imageConfigs[0].Acutance = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Gamma"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Gamma != item.multiVal[i])
													{
														imageConfigs[i].Gamma = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Gamma != item.defval)
												{
													imageConfigs[0].Gamma = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										// Template names Red, Green and Blue map to the
										// white-balance fields WBRed, WBGreen and WBBlue.
										case ("Red"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].WBRed != item.multiVal[i])
													{
														imageConfigs[i].WBRed = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].WBRed != item.defval)
												{
													imageConfigs[0].WBRed = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Green"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].WBGreen != item.multiVal[i])
													{
														imageConfigs[i].WBGreen = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].WBGreen != item.defval)
												{
													imageConfigs[0].WBGreen = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Blue"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].WBBlue != item.multiVal[i])
													{
														imageConfigs[i].WBBlue = Convert.ToByte(item.multiVal[i]);
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].WBBlue != item.defval)
												{
													imageConfigs[0].WBBlue = Convert.ToByte(item.defval);
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Flip"):
											if (multiChannelTemp)
											{
												// Flip and Mirror take per-channel booleans from
												// multiCheck.
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Flip != item.multiCheck[i])
													{
														imageConfigs[i].Flip = item.multiCheck[i];
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Flip != item.Check)
												{
													imageConfigs[0].Flip = item.Check;
													imageParamsSet[0] = true;
												}
											}
											break;
										case ("Mirror"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < imageConfigs.Length; i++)
													if (imageConfigs[i].Mirror != item.multiCheck[i])
													{
														imageConfigs[i].Mirror = item.multiCheck[i];
														imageParamsSet[i] = true;
													}
											}
											else
											{
												if (imageConfigs[0].Mirror != item.Check)
												{
													imageConfigs[0].Mirror = item.Check;
													imageParamsSet[0] = true;
												}
											}
											break;
									}
								}
								progressPercent += 10;
							}
							catch
							{
							}
							break;
						case ("Audio."):					//SetAudioSettings
							try
							{
								// Unsupported audio throws NotSupportedException straight into the
								// empty catch, so the group is skipped without raising any flag.
								if (!base.Capabilities.Audio.AudioSettingsSupported)
									throw new NotSupportedException("AudioSettings");

								audioConfigs = new BaseAudioSettings[(int)channelNum];
								for (uint i = 0; i < channelNum; i++)
								{
									_conString.channel = i;
									// base.AudioSettings.Get reads the channel selected in
									// _conString.channel, which is why the channel is switched per
									// read.
									audioConfigs[i] = base.AudioSettings.Get();
								}
								_conString.channel = currentChannel;
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("AudioOn"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].AudioOn.Value != item.multiCheck[i])
													{
														// AudioOn is read and set through its Value
														// property, and each differing channel is marked.
														audioConfigs[i].AudioOn.Value = item.multiCheck[i];
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].AudioOn.Value != item.Check)
												{
													audioConfigs[0].AudioOn.Value = item.Check;
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("AudioFormat"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].AudioFormat.GetName() != item.values[item.multiSel[i]])
													{
														foreach (StreamFormat sf in Enum.GetValues(typeof(StreamFormat)))
														{
															if (sf.GetName() == item.values[item.multiSel[i]])
															{
																audioConfigs[i].AudioFormat = sf;
																break;
															}

														}
														// Unlike the video format, the channel is marked
														// dirty even when no StreamFormat name matches, so
														// the unchanged format is written back.
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].AudioFormat.GetName() != item.values[item.selvalIndex])
												{
													foreach (StreamFormat sf in Enum.GetValues(typeof(StreamFormat)))
													{
														if (sf.GetName() == item.values[item.selvalIndex])
														{
															audioConfigs[0].AudioFormat = sf;
															break;
														}

													}
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("SampleRate"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].SampleRateValue != Convert.ToInt32(item.values[item.multiSel[i]]))
													{
														audioConfigs[i].SampleRateValue = Convert.ToInt32(item.values[item.multiSel[i]]);
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].SampleRateValue != Convert.ToInt32(item.values[item.selvalIndex]))
												{
													audioConfigs[0].SampleRateValue = Convert.ToInt32(item.values[item.selvalIndex]);
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("Source"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].AudioSourceValue.GetName() != item.values[item.multiSel[i]])
													{
														foreach (AudioSource AS in Enum.GetValues(typeof(AudioSource)))
														{
															if (AS.GetName() == item.values[item.multiSel[i]])
															{
																audioConfigs[i].AudioSourceValue = AS;
																break;
															}
														}
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].AudioSourceValue.GetName() != item.values[item.selvalIndex])
												{
													foreach (AudioSource AS in Enum.GetValues(typeof(AudioSource)))
													{
														if (AS.GetName() == item.values[item.selvalIndex])
														{
															audioConfigs[0].AudioSourceValue = AS;
															break;
														}
													}
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("AudioBitrate"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].BitrateValue.ToString() != item.values[item.multiSel[i]])
													{
														audioConfigs[i].BitrateValue = Convert.ToInt32(item.values[item.multiSel[i]]);
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].BitrateValue.ToString() != item.values[item.selvalIndex])
												{
													audioConfigs[0].BitrateValue = Convert.ToInt32(item.values[item.selvalIndex]);
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("AudioInVolume"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].AudioInputGain.Value != item.multiVal[i])
													{
														// The multi-channel branch assigns the int directly,
														// while the single-channel branch converts through
														// Convert.ToByte, which throws above 255.
														audioConfigs[i].AudioInputGain.Value = item.multiVal[i];
														audioParamsSet[i] = true;
													}
											}
											else
											{
												if (audioConfigs[0].AudioInputGain.Value != item.defval)
												{
													audioConfigs[0].AudioInputGain.Value = Convert.ToByte(item.defval);
													audioParamsSet[0] = true;
												}
											}
											break;
										case ("AudioOutVolume"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < audioConfigs.Length; i++)
													if (audioConfigs[i].AudioOutputGain.Value != item.multiVal[i])
													{
														audioConfigs[i].AudioOutputGain.Value = item.multiVal[i];
														audioParamsSet[i] = true;
													}
											}
											else if (audioConfigs[0].AudioOutputGain.Value != item.defval)
											{
												audioConfigs[0].AudioOutputGain.Value = item.defval;
												audioParamsSet[0] = true;
											}
											break;
									}
								}
								progressPercent += 10;
							}
							catch
							{
							}
							break;
						case ("Users."):			//SetUserConfig
							try
							{
								// UserList entries are "name:password:level" strings applied by
								// position to the users the device returns: "viewer:pw:1" sets
								// name viewer, password pw and level 1. Only as many entries as
								// existing users are used, and a template with fewer entries, or
								// an entry with fewer fields, throws and skips the group.
								users = GetUserConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									if (item.name == "UserList")
										for (int i = 0; i < users.Count; i++)
										{
											string[] data = item.values[i].Split(':');
											users[i].Username = data[0];
											users[i].Password = data[1];
											users[i].Level = Convert.ToInt32(data[2]);
										}
								}
								// Raised whenever the group was read without error, with no
								// comparison, so the user list is rewritten whenever this group is
								// present.
								usersSet = true;
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("Email."):			//SetMailConfig
							try
							{
								mailConfig = GetMailConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("MailOnMotionDetect"):
											// Mail switches are stored as 0/1 bytes.
											if (mailConfig.MotionMailOpen != Convert.ToByte(item.Check))
											{
												mailConfig.MotionMailOpen = Convert.ToByte(item.Check);
												emailSet = true;
											}
											break;
										case ("MailOnDetector"):
											if (mailConfig.SensorMailOpen != Convert.ToByte(item.Check))
											{
												mailConfig.SensorMailOpen = Convert.ToByte(item.Check);
												emailSet = true;
											}
											break;
										case ("SnapshotOnDetector"):
											if (multiChannelTemp)
											{
												// The loop runs over the template's multiCheck
												// length rather than channelNum, indexing SensorMail
												// per entry.
												for (int i = 0; i < item.multiCheck.Length; i++)
													if (mailConfig.SensorMail[i] != Convert.ToByte(item.multiCheck[i]))
													{
														mailConfig.SensorMail[i] = Convert.ToByte(item.multiCheck[i]);
														emailSet = true;
													}
											}

											else
											{
												if (mailConfig.SensorMail[0] != Convert.ToByte(item.Check))
												{
													mailConfig.SensorMail[0] = Convert.ToByte(item.Check);
													emailSet = true;
												}
											}
											break;
										case ("SnapshotOnMotionDetect"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < item.multiCheck.Length; i++)
													if (mailConfig.MotionMail[i] != Convert.ToByte(item.multiCheck[i]))
													{
														mailConfig.MotionMail[i] = Convert.ToByte(item.multiCheck[i]);
														emailSet = true;
													}
											}
											else
											{
												if (mailConfig.MotionMail[0] != Convert.ToByte(item.Check))
												{
													mailConfig.MotionMail[0] = Convert.ToByte(item.Check);
													emailSet = true;
												}
											}
											break;
										case ("Sender"):
											if (mailConfig.FromMailAddr != item.defstrval)
											{
												mailConfig.FromMailAddr = item.defstrval;
												emailSet = true;
											}
											break;
										case ("Receiver"):
											if (mailConfig.ToMailAddr != item.defstrval)
											{
												mailConfig.ToMailAddr = item.defstrval;
												emailSet = true;
											}
											break;
										case ("MessageSubject"):
											if (mailConfig.SubjectMail != item.defstrval)
											{
												mailConfig.SubjectMail = item.defstrval;
												emailSet = true;
											}
											break;
										case ("SMTPServer"):
											if (mailConfig.SmtpServer != item.defstrval)
											{
												mailConfig.SmtpServer = item.defstrval;
												emailSet = true;
											}
											break;
										case ("SMTPPort"):
											if (mailConfig.SmtpPort != Convert.ToUInt16(item.defval))
											{
												mailConfig.SmtpPort = Convert.ToUInt16(item.defval);
												emailSet = true;
											}
											break;
										case ("SMTPLogin"):
											if (mailConfig.SmtpUser != item.defstrval)
											{
												mailConfig.SmtpUser = item.defstrval;
												emailSet = true;
											}
											break;
										case ("SMTPPwd"):
											if (mailConfig.SmtpPassword != item.defstrval)
											{
												mailConfig.SmtpPassword = item.defstrval;
												emailSet = true;
											}
											break;
										case ("SSLOn"):
											if (mailConfig.ProtocolType != Convert.ToByte(item.Check))
											{
												// SSLOn is stored as ProtocolType 0 or 1.
												mailConfig.ProtocolType = Convert.ToByte(item.Check);
												emailSet = true;
											}
											break;
									}
								}
								progressPercent += 10;
							}
							catch
							{
							}
							break;
						case ("OSD."):				//SetOSDConfig
							try
							{
								// OSD text is read per channel through GetOSDConfig with the
								// channel switched, and each result is cast to TextOverlay.
								txtOverlayConfigs = new TextOverlay[(int)channelNum];
								for (uint i = 0; i < channelNum; i++)
								{
									_conString.channel = i;
									txtOverlayConfigs[i] = (TextOverlay)GetOSDConfig();
								}
								_conString.channel = currentChannel;
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("Title"):
											if (multiChannelTemp)
											{
												// Titles come from multiStr per channel in
												// multi-channel templates, or from defstrval for
												// channel 0.
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].Title != item.multiStr[i])
													{
														txtOverlayConfigs[i].Title = item.multiStr[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].Title != item.defstrval)
												{
													txtOverlayConfigs[0].Title = item.defstrval;
													txtOverlaySet[0] = true;
												}
											}
											break;
										case ("OSDTitle"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].IsVisibleTitle != item.multiCheck[i])
													{
														txtOverlayConfigs[i].IsVisibleTitle = item.multiCheck[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].IsVisibleTitle != item.Check)
												{
													txtOverlayConfigs[0].IsVisibleTitle = item.Check;
													txtOverlaySet[0] = true;
												}
											}
											break;
										case ("OSDTime"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].IsVisibleTime != item.multiCheck[i])
													{
														txtOverlayConfigs[i].IsVisibleTime = item.multiCheck[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].IsVisibleTime != item.Check)
												{
													txtOverlayConfigs[0].IsVisibleTime = item.Check;
													txtOverlaySet[0] = true;
												}
											}

											break;
										case ("OSDDate"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].IsVisibleDate != item.multiCheck[i])
													{
														txtOverlayConfigs[i].IsVisibleDate = item.multiCheck[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].IsVisibleDate != item.Check)
												{
													txtOverlayConfigs[0].IsVisibleDate = item.Check;
													txtOverlaySet[0] = true;
												}
											}
											break;
										case ("OSDWeek"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].IsVisibleWeek != item.multiCheck[i])
													{
														txtOverlayConfigs[i].IsVisibleWeek = item.multiCheck[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].IsVisibleWeek != item.Check)
												{
													txtOverlayConfigs[0].IsVisibleWeek = item.Check;
													txtOverlaySet[0] = true;
												}
											}
											break;
										case ("OSDBitrate"):
											if (multiChannelTemp)
											{
												for (int i = 0; i < txtOverlayConfigs.Length; i++)
													if (txtOverlayConfigs[i].IsVisibleBitrate != item.multiCheck[i])
													{
														txtOverlayConfigs[i].IsVisibleBitrate = item.multiCheck[i];
														txtOverlaySet[i] = true;
													}
											}
											else
											{
												if (txtOverlayConfigs[0].IsVisibleBitrate != item.Check)
												{
													txtOverlayConfigs[0].IsVisibleBitrate = item.Check;
													txtOverlaySet[0] = true;
												}
											}
											break;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("FTP."):				//SetFtpConfig
							try
							{
								// Two FTP targets are handled; items with the 2 suffix go to the
								// second target's fields.
								txtFTP = GetFtpConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("FTPUrl"):
											if (txtFTP.FtpUrl != item.defstrval)
											{
												txtFTP.FtpUrl = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTPPwd"):
											if (txtFTP.FtpPsw != item.defstrval)
											{
												txtFTP.FtpPsw = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTPPath"):
											if (txtFTP.FtpPath != item.defstrval)
											{
												txtFTP.FtpPath = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTPUser"):
											if (txtFTP.FtpUser != item.defstrval)
											{
												txtFTP.FtpUser = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTPPort"):
											if (txtFTP.FtpPort != item.defval)
											{
												txtFTP.FtpPort = item.defval;
												txtFTPSet = true;
											}
											break;
										case ("FTP2Url"):
											if (txtFTP.FtpURL2 != item.defstrval)
											{
												txtFTP.FtpURL2 = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTP2Pwd"):
											if (txtFTP.FtpPsw2 != item.defstrval)
											{
												txtFTP.FtpPsw2 = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTP2Path"):
											if (txtFTP.FtpPath2 != item.defstrval)
											{
												txtFTP.FtpPath2 = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTP2User"):
											if (txtFTP.FtpUser2 != item.defstrval)
											{
												txtFTP.FtpUser2 = item.defstrval;
												txtFTPSet = true;
											}
											break;
										case ("FTP2Port"):
											if (txtFTP.FtpPort2 != item.defval)
											{
												txtFTP.FtpPort2 = item.defval;
												txtFTPSet = true;
											}
											break;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("COM."):			//SetPTZProtocolConfig
							try
							{
								portConfig = GetPTZProtocolConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("BaudRate"):
											// Serial settings for port 0 use the plain names and
											// port 1 the names ending in 1. Numeric fields are
											// parsed from the chosen option text, e.g. "9600"
											// gives 9600.
											if (portConfig.PortConfigurationList[0].BaudRate != Convert.ToInt32(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[0].BaudRate = Convert.ToInt32(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("DataBits"):
											if (portConfig.PortConfigurationList[0].DataBit != Convert.ToByte(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[0].DataBit = Convert.ToByte(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("StopBits"):
											if (portConfig.PortConfigurationList[0].StopBit != Convert.ToByte(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[0].StopBit = Convert.ToByte(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("BaudRate1"):
											if (portConfig.PortConfigurationList[1].BaudRate != Convert.ToInt32(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[1].BaudRate = Convert.ToInt32(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("DataBits1"):
											if (portConfig.PortConfigurationList[1].DataBit != Convert.ToByte(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[1].DataBit = Convert.ToByte(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("StopBits1"):
											if (portConfig.PortConfigurationList[1].StopBit != Convert.ToByte(item.values[item.selvalIndex]))
											{
												portConfig.PortConfigurationList[1].StopBit = Convert.ToByte(item.values[item.selvalIndex]);
												comPortSet = true;
											}
											break;
										case ("RS485TargetAddr"):
											// Multi-channel templates set one RS485 address per
											// channel in DevicesAddresses; single-channel
											// templates set DeviceAddress.
											if (multiChannelTemp)
											{
												for (int i = 0; i < (int)channelNum; i++)
													if (portConfig.DevicesAddresses[i] != item.multiVal[i])
													{
														portConfig.DevicesAddresses[i] = item.multiVal[i];
														comPortSet = true;
													}
											}
											else if (portConfig.DeviceAddress != item.defval)
											{
												portConfig.DeviceAddress = item.defval;
												comPortSet = true;
											}
											break;
										case ("Parity"):
											// Parity and flow control are matched by enum ToString
											// rather than GetName, and the flag is raised even
											// when no enum name matches.
											if (portConfig.PortConfigurationList[0].Check.ToString() != item.values[item.selvalIndex])
											{
												foreach (CheckType chtype in Enum.GetValues(typeof(CheckType)))
												{
													if (chtype.ToString() == item.values[item.selvalIndex])
													{
														portConfig.PortConfigurationList[0].Check = chtype;
														break;
													}
												}
												comPortSet = true;
											}
											break;
										case ("FlowControl"):
											if (portConfig.PortConfigurationList[0].FlowCtrl.ToString() != item.values[item.selvalIndex])
											{
												foreach (FlowControl fc in Enum.GetValues(typeof(FlowControl)))
												{
													if (fc.ToString() == item.values[item.selvalIndex])
													{
														portConfig.PortConfigurationList[0].FlowCtrl = fc;
														break;
													}
												}
												comPortSet = true;
											}
											break;
										case ("Parity1"):
											if (portConfig.PortConfigurationList[1].Check.ToString() != item.values[item.selvalIndex])
											{
												foreach (CheckType chtype in Enum.GetValues(typeof(CheckType)))
												{
													if (chtype.ToString() == item.values[item.selvalIndex])
													{
														portConfig.PortConfigurationList[1].Check = chtype;
														break;
													}
												}
												comPortSet = true;
											}
											break;
										case ("FlowControl1"):
											if (portConfig.PortConfigurationList[1].FlowCtrl.ToString() != item.values[item.selvalIndex])
											{
												foreach (FlowControl fc in Enum.GetValues(typeof(FlowControl)))
												{
													if (fc.ToString() == item.values[item.selvalIndex])
													{
														portConfig.PortConfigurationList[1].FlowCtrl = fc;
														break;
													}
												}
												comPortSet = true;
											}
											break;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("System."):
							try
							{
								SysData = (SysOptions)GetSysConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									// Only CameraTitle is applied from the System group, as the
									// camera's SysName.
									if (item.name == "CameraTitle" && SysData.SysName != item.defstrval)
									{
										SysData.SysName = item.defstrval;
										sysSet = true;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("Connection."):		//SetLanConfig
							try
							{
								// LAN settings are read once and cast to NetworkOptions; each
								// listed item raises networkSet when it differs.
								networkOptions = (NetworkOptions)GetLanConfig();
								foreach (SettingsItemDescription item in groupedTemplate[groupName])
								{
									switch (item.name)
									{
										case ("DHCPOn"):
											if (networkOptions.DHCPOn != item.Check)
											{
												networkOptions.DHCPOn = item.Check;
												networkSet = true;
											}
											break;
										case ("DDNSOn"):
											if (networkOptions.DDNSOn != item.Check)
											{
												networkOptions.DDNSOn = item.Check;
												networkSet = true;
											}
											break;
										case ("RegPwd"):
											if (networkOptions.DDNSPass != item.defstrval)
											{
												networkOptions.DDNSPass = item.defstrval;
												networkSet = true;
											}
											break;
										case ("IP"):
											if (networkOptions.IP != item.defstrval)
											{
												// A changed IP is written together with the other
												// LAN fields at the connection step, after system,
												// date/time and NTP.
												networkOptions.IP = item.defstrval;
												networkSet = true;
											}
											break;
										case ("Mask"):
											if (networkOptions.Subnet != item.defstrval)
											{
												networkOptions.Subnet = item.defstrval;
												networkSet = true;
											}
											break;
										case ("DNS"):
											if (networkOptions.DNS != item.defstrval)
											{
												networkOptions.DNS = item.defstrval;
												networkSet = true;
											}
											break;
										case ("DNS2"):
											if (networkOptions.DNS2 != item.defstrval)
											{
												networkOptions.DNS2 = item.defstrval;
												networkSet = true;
											}
											break;
										case ("Gateway"):
											if (networkOptions.Gateway != item.defstrval)
											{
												networkOptions.Gateway = item.defstrval;
												networkSet = true;
											}
											break;
										case ("WebPort"):
											if (networkOptions.WebPort != item.defval)
											{
												networkOptions.WebPort = item.defval;
												networkSet = true;
											}
											break;
										case ("DataPort"):
											if (networkOptions.DataPort != item.defval)
											{
												networkOptions.DataPort = item.defval;
												networkSet = true;
											}
											break;
										case ("RegName"):
											if (networkOptions.DDNSRegname != item.defstrval)
											{
												networkOptions.DDNSRegname = item.defstrval;
												networkSet = true;
											}
											break;
										case ("DDNSProvider"):
											if (networkOptions.DDNSProvider != item.defstrval)
											{
												networkOptions.DDNSProvider = item.defstrval;
												networkSet = true;
											}
											break;
										case ("DDNSPort"):
											if (networkOptions.DDNSServerPort != item.defval)
											{
												networkOptions.DDNSServerPort = item.defval;
												networkSet = true;
											}
											break;
										case ("DomainName"):
											if (networkOptions.DDNSDomainName != item.defstrval)
											{
												networkOptions.DDNSDomainName = item.defstrval;
												networkSet = true;
											}
											break;
									}
								}
								progressPercent += 5;
							}
							catch
							{
							}
							break;
						case ("Schedules."):
							try
							{
							    // Which schedules are read depends on the model. B1000Server and
							    // B-9xx use RecordSchedule as the general schedule; others use
							    // TimerVideoSchedule plus TimerSnapSchedule; B1000Server also
							    // reads server and shoot schedules. The reads only gate the item
							    // loop, because schedule items replace these arrays wholesale.
							    if (_camModel.In(BCamModels.B1000Server) || _camModel.In("B-9xx"))
							    {
							        GenSchedules = GetSchedule(ScheduleTypes.RecordSchedule);
							    }
							    else
							    {
							        shootSchedules = GetSchedule(ScheduleTypes.TimerSnapSchedule);
							        GenSchedules = GetSchedule(ScheduleTypes.TimerVideoSchedule);
							    }
							    if (_camModel.In(BCamModels.B1000Server))
							    {
							        serverSchedules = GetSchedule(ScheduleTypes.TimerVideoSchedule);
							        shootSchedules = GetSchedule(ScheduleTypes.TimerSnapSchedule);
							    }

							    // Items are processed only when at least one read returned a
							    // schedule; otherwise the group changes nothing.
							    if (GenSchedules != null || serverSchedules != null || shootSchedules != null)
							    {
							        foreach (SettingsItemDescription item in groupedTemplate[groupName])
							        {
							            switch (item.name)
							            {
							                case ("RecordSchedule"):
							                    if (channelNum > 1)
							                    {
							                        // Multi-channel templates supply one CamSchedule per
							                        // channel in multiVarObj; a single channel wraps
							                        // varObj in a one-element array.
							                        GenSchedules = (CamSchedule[]) item.multiVarObj;
							                    }
							                    else
							                    {
							                        GenSchedules = new CamSchedule[1];
							                        GenSchedules[0] = (CamSchedule) item.varObj;
							                    }
							                    genScheduleSet = true;
							                    break;
							                case ("ShootSchedule"):
							                    if (channelNum > 1)
							                    {
							                        shootSchedules = (CamSchedule[]) item.multiVarObj;
							                    }
							                    else
							                    {
							                        shootSchedules = new CamSchedule[1];
							                        shootSchedules[0] = (CamSchedule) item.varObj;
							                    }
							                    shootScheduleSet = true;
							                    break;
							                case ("ServerSchedule"):
							                    if (channelNum > 1)
							                    {
							                        serverSchedules = (CamSchedule[]) item.multiVarObj;
							                    }
							                    else
							                    {
							                        serverSchedules = new CamSchedule[1];
							                        serverSchedules[0] = (CamSchedule) item.varObj;
							                    }
							                    serverScheduleSet = true;
							                    break;
							                case ("RecordScheduleOverwrite"):
							                    // extSchConf is class state, changed in place and
							                    // not reset here. Several item names write the same
							                    // members (GenOverwrite, RecordLocalStorage,
							                    // RecordEmail, RecordFTP, GenRecordLength,
							                    // SecondChannel, CheckDisk), so the last such item
							                    // in template order decides.
							                    extSchConf.GenOverwrite = item.Check;
							                    genScheduleSet = true;
							                    break;
							                case ("RecordScheduleKeepTime"):
							                    // Keep times are per channel and converted with
							                    // Convert.ToUInt16, which throws above 65535 and
							                    // ends the group.
							                    if (channelNum > 1)
							                        for (int i = 0; i < (int)channelNum; i++)
							                            extSchConf.KeepRecord[i] = Convert.ToUInt16(item.multiVal[i]);
							                    else
							                        extSchConf.KeepRecord[0] = Convert.ToUInt16(item.defval);
							                    genScheduleSet = true;
							                    break;
							                case ("RecordScheduleRecordTime"):
							                    // Record length is the chosen option text parsed as
							                    // a byte, e.g. "30" gives 30.
							                    extSchConf.GenRecordLength = Convert.ToByte(item.values[item.selvalIndex]);
							                    genScheduleSet = true;
							                    break;
							                case ("ShootScheduleOverwrite"):
							                    extSchConf.ShootOverwrite = item.Check;
							                    shootScheduleSet = true;
							                    break;
							                case ("ShootScheduleInterval"):
							                    if (channelNum > 1)
							                        for (int i = 0; i < (int)channelNum; i++)
							                            extSchConf.ShootInterval[i] = (item.multiVal[i] / 100f);
							                    else
							                        extSchConf.ShootInterval[0] = (item.defval / 100f);
							                    shootScheduleSet = true;
							                    break;
							                case ("ShootScheduleKeepTime"):
							                    if (channelNum > 1)
							                        for (int i = 0; i < (int)channelNum; i++)
							                            extSchConf.KeepShoot[i] = Convert.ToUInt16(item.multiVal[i]);
							                    else
							                        extSchConf.KeepShoot[0] = Convert.ToUInt16(item.defval);
							                    shootScheduleSet = true;
							                    break;
							                case ("TimerScheduleLocalRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordLocalStorage = item.multiCheck;
							                    else
							                        extSchConf.RecordLocalStorage[0] = item.Check;
							                    genScheduleSet = true;
							                    break;
							                case ("TimerScheduleMailRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordEmail = item.multiCheck;
							                    else
							                        extSchConf.RecordEmail[0] = item.Check;
							                    genScheduleSet = true;
							                    break;
							                case ("TimerScheduleFTPRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordFTP = item.multiCheck;
							                    else
							                        extSchConf.RecordFTP[0] = item.Check;
							                    genScheduleSet = true;
							                    break;
							                case ("ShootScheduleLocalRecord"):
							                    if (channelNum > 1)
							                        extSchConf.ShootLocalStorage = item.multiCheck;
							                    else
							                        extSchConf.ShootLocalStorage[0] = item.Check;
							                    shootScheduleSet = true;
							                    break;
							                case ("ShootScheduleMailRecord"):
							                    if (channelNum > 1)
							                        extSchConf.ShootEmail = item.multiCheck;
							                    else
							                        extSchConf.ShootEmail[0] = item.Check;
							                    shootScheduleSet = true;
							                    break;
							                case ("ShootScheduleFTPRecord"):
							                    if (channelNum > 1)
							                        extSchConf.ShootFTP = item.multiCheck;
							                    else
							                        extSchConf.ShootFTP[0] = item.Check;
							                    shootScheduleSet = true;
							                    break;
							                case ("TimerScheduleUseSecondary"):
							                    extSchConf.SecondChannel = item.Check;
							                    genScheduleSet = true;
							                    break;
							                case ("TimerScheduleKeepTime"):
							                    if (channelNum > 1)
							                        for (int i = 0; i < (int)channelNum; i++)
							                            extSchConf.KeepTimer[i] = Convert.ToUInt16(item.multiVal[i]);
							                    else
							                        extSchConf.KeepTimer[0] = Convert.ToUInt16(item.defval);
							                    // Keep time for timer records marks both the general
							                    // and the server schedule for writing.
							                    genScheduleSet = true;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleOverwrite"):
							                    extSchConf.GenOverwrite = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleLocalRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordLocalStorage = item.multiCheck;
							                    else
							                        extSchConf.RecordLocalStorage[0] = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleMailRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordEmail = item.multiCheck;
							                    else
							                        extSchConf.RecordEmail[0] = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleFTPRecord"):
							                    if (channelNum > 1)
							                        extSchConf.RecordFTP = item.multiCheck;
							                    else
							                        extSchConf.RecordFTP[0] = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleRecordTime"):
							                    extSchConf.GenRecordLength = Convert.ToByte(item.values[item.selvalIndex]);
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleUseSecondary"):
							                    extSchConf.SecondChannel = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("ServerScheduleCheckDisk"):
							                    extSchConf.CheckDisk = item.Check;
							                    serverScheduleSet = true;
							                    break;
							                case ("TimerScheduleCheckDisk"):
							                    extSchConf.CheckDisk = item.Check;
							                    genScheduleSet = true;
							                    break;
							            }
							        }
							    }
							}
							catch
							{
							}
							break;
					}
					// Reports each group's progress once, after its case has run.
					OnTemplateLoadingInProgress(this, progressPercent);
					OnFileUploadInProgress(this, templateName, progressPercent);
				}
				// The write phase makes at most two passes; the second retries only the groups
				// whose flags are still raised.
				int numberSetting = 2;

                for (int attempt = 0; attempt < numberSetting; attempt++)
				{
					try //Setting system
					{
						if (sysSet)
						{
							// The flag is cleared before rebootDelay, so a throw from either
							// SetSysConfig or rebootDelay raises it again through the catch.
							SetSysConfig(SysData);
							sysSet = false;
							rebootDelay(isReconnect, "system");
						}
					}
					catch
					{
						sysSet = true;
					}

					// The write phase reports fixed percentages from 82 upward on each pass; they
					// repeat on a second pass and do not reflect success.
					OnTemplateLoadingInProgress(this, 82);
					OnFileUploadInProgress(this, templateName, 82);

					try //Setting date & time
					{
						if (dateTimeSet)
						{
							// For setters that return HHERR_CODE, the flag stays raised unless the
							// result is HHERR_NOERROR; rebootDelay runs after the call either way.
							dateTimeSet = SetDateTime(dateTime) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "dateTime");
						}
					}
					catch
					{
						dateTimeSet = true;
					}

					OnTemplateLoadingInProgress(this, 84);
					OnFileUploadInProgress(this, templateName, 84);

					try //Setting NTP server
					{
						if (NTPConfigSet)
						{
							NTPConfigSet = SetNTPConfig(ntpConfig) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "ntp");
						}
					}
					catch
					{
						NTPConfigSet = true;
					}

					OnTemplateLoadingInProgress(this, 86);
					OnFileUploadInProgress(this, templateName, 86);

					try //Setting connection settings
					{
						if (networkSet)
						{
							networkSet = SetLanConfig(networkOptions, true) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "lan");
						}
					}
					catch
					{
						networkSet = true;
					}

					OnTemplateLoadingInProgress(this, 88);
					OnFileUploadInProgress(this, templateName, 88);

					try //Setting Wi-Fi
					{
						if (wifiSet)
						{
							wifiSet = SetWiFiSettings(wifiSettings, true) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "wifi");
						}
					}
					catch
					{
						wifiSet = true;
					}

					OnTemplateLoadingInProgress(this, 88);
					OnFileUploadInProgress(this, templateName, 88);

                    try //Setting RTSP
                    {
                        // Guarded by the same capability check as the read phase.
                        if (rtspSet && base.Capabilities.Network.RtspSettingsSupported)
                        {
                            base.Network.RtspSettings.Set(rtspSettings);
                            rtspSet = false;
                            rebootDelay(isReconnect, "rtsp");
                        }
                    }
                    catch
                    {
                        rtspSet = true;
                    }

                    OnTemplateLoadingInProgress(this, 90);
					OnFileUploadInProgress(this, templateName, 90);

					try //Setting video
					{
						// videoSet is recomputed on each pass from per-entry failures. Entries
						// written successfully clear their own videoParamsSet slot, so the second
						// pass resends only the failed ones.
						videoSet = false;

					    if (videoConfigs!=null)
					    {
					        string profileKey = _conString.ProfileKey;
					        for (int profileNum = 0; profileNum < channels; profileNum++)
					        {
					            for (uint i = 0; i < videoConfigs[profileNum].Length; i++)
					            {
					                if (videoParamsSet[profileNum, i])
					                {
					                    _conString.channel = i;
					                    // The profile index becomes the profile key ("0" or "1")
					                    // so SetVideoConfig targets that profile on channel i;
					                    // both values are restored after each profile.
					                    _conString.ProfileKey = profileNum.ToString();
					                    try
					                    {
					                        // A failure on one entry marks videoSet, but the loop
					                        // continues with the remaining profiles and channels.
					                        SetVideoConfig(videoConfigs[profileNum][i]);
					                        rebootDelay(isReconnect, "video");
					                        videoParamsSet[profileNum, i] = false;
					                    }
					                    catch
					                    {
					                        videoSet = true;
					                    }
					                }
					            }
					            _conString.ProfileKey = profileKey;
					            _conString.channel = currentChannel;
					        }
					    }
					}
					catch
					{
						videoSet = true;
					}

					OnTemplateLoadingInProgress(this, 92);
					OnFileUploadInProgress(this, templateName, 92);

					try //Setting control over camera lens
					{
						if (lensControlSet)
						{
						    if (_camModel == "B130")
						    {
						        // B130 writes the raw struct edited in the read phase, and other
						        // models go through SetLensControlConfig. B1000Server models do
						        // not reach here, because their lens group raises no flag.
						        lensControlSet = SET_HH_DOOM_CONFIG(camLensConfig) != HHERR_CODE.HHERR_NOERROR;
						    }
						    else
						    {
						        lensControlSet = SetLensControlConfig(lensConfig) != HHERR_CODE.HHERR_NOERROR;
						    }

						    rebootDelay(isReconnect, "lens");
						}
					}
					catch
					{
						lensControlSet = true;
					}

					OnTemplateLoadingInProgress(this, 92);
					OnFileUploadInProgress(this, templateName, 92);

					try //Setting image settings
					{
						// The aggregate slot is cleared at the start of each pass and raised again
						// by any channel whose write throws; per-channel slots are cleared only on
						// success.
						imageParamsSet[channelNum] = false;
						if (imageConfigs != null)
						{
							for (uint i = 0; i < imageConfigs.Length; i++)
								if (imageParamsSet[i])
								{
									_conString.channel = i;
									try
									{
										// A failure for one channel marks the aggregate slot, and
										// the loop carries on with later channels.
										SetImageOptions(imageConfigs[i]);
										rebootDelay(isReconnect, "image");
										imageParamsSet[i] = false;
									}
									catch
									{
										imageParamsSet[channelNum] = true;
									}
								}
							_conString.channel = currentChannel;
						}
					}
					catch
					{
						imageParamsSet[channelNum] = true;
					}

					OnTemplateLoadingInProgress(this, 94);
					OnFileUploadInProgress(this, templateName, 94);

					try //Setting audio
					{
						audioParamsSet[channelNum] = false;
						if (audioConfigs != null)
						{
							for (uint i = 0; i < audioConfigs.Length; i++)
								if (audioParamsSet[i])
								{
									_conString.channel = i;
									try
									{
										// Audio is written per channel with the channel switched,
										// following the same pattern and aggregate slot handling
										// as image settings.
										base.AudioSettings.Set(audioConfigs[i], false);
										rebootDelay(isReconnect, "audio");
										audioParamsSet[i] = false;
									}
									catch
									{
										audioParamsSet[channelNum] = true;
									}
								}
							_conString.channel = currentChannel;
						}
					}
					catch
					{
						audioParamsSet[channelNum] = true;
					}

					OnTemplateLoadingInProgress(this, 96);
					OnFileUploadInProgress(this, templateName, 96);

					try //Setting title text / Timestamp
					{
						txtOverlaySet[channelNum] = false;
						if (txtOverlayConfigs != null)
						{
							for (uint i = 0; i < txtOverlayConfigs.Length; i++)
								if (txtOverlaySet[i])
								{
									_conString.channel = i;
									try
									{
										// Text overlay follows the same per-channel pattern with
										// its own aggregate slot in txtOverlaySet.
										SetOSDConfig(txtOverlayConfigs[i]);
										rebootDelay(isReconnect, "textOverlay");
										txtOverlaySet[i] = false;
									}
									catch
									{
										txtOverlaySet[channelNum] = true;
									}
								}
							_conString.channel = currentChannel;
						}
					}
					catch
					{
						txtOverlaySet[channelNum] = true;
					}

					OnTemplateLoadingInProgress(this, 98);
					OnFileUploadInProgress(this, templateName, 98);

					try //Setting users
					{
						if (usersSet)
						{
							// The full user list is written back in one call.
							usersSet = SetUserConfig(users) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "users");
						}
					}
					catch
					{
						usersSet = true;
					}

					// Progress reaches 100 here, before mail, FTP, UPnP, COM and schedules are
					// written; those steps report 100 again.
					OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					try //Setting 'Actions' category
					{
						if (emailSet)
						{
							emailSet = SetMailConfig(mailConfig) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "mail");
						}
					}
					catch
					{
						emailSet = true;
					}

					OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					try
					{
						if (txtFTPSet)
						{
							txtFTPSet = SetFtpConfig(txtFTP) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "ftp");
						}
					}
					catch
					{
						txtFTPSet = true;
					}

					OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					try //Setting upnp
					{
					    if (upnpSet)
					    {
					        upnpSet = SetUpnpConfig(upnpConfig) != HHERR_CODE.HHERR_NOERROR;
					        rebootDelay(isReconnect, "upnp");
					    }
					}
					catch
					{
					    upnpSet = true;
					}

                    OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					try
					{
						if (comPortSet)
						{
							comPortSet = SetPTZProtocolConfig(portConfig) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "ptzProtocol");
						}
					}
					catch
					{
						comPortSet = true;
					}

					OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					try //Setting schedules
					{
						if (genScheduleSet)
						{
						    // The general schedule type uses the same model test as the read
						    // phase, so the write matches the type GenSchedules was read with.
						    if (_camModel.In(BCamModels.B1000Server) || _camModel.In("B-9xx"))
						    {
						        genScheduleSet = SetSchedule(GenSchedules, ScheduleTypes.RecordSchedule) != HHERR_CODE.HHERR_NOERROR;
						    }
						    else
						    {
						        genScheduleSet = SetSchedule(GenSchedules, ScheduleTypes.TimerVideoSchedule) != HHERR_CODE.HHERR_NOERROR;
						    }

						    rebootDelay(isReconnect, "genSchedule");
						}
					}
					catch
					{
						genScheduleSet = true;
					}

					try
					{
						if (shootScheduleSet)
						{
							// Shoot schedules are written with TimerSnapSchedule on every model,
							// and only when a shoot item raised the flag.
							shootScheduleSet = SetSchedule(shootSchedules, ScheduleTypes.TimerSnapSchedule) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "shootSchedule");
						}
					}
					catch
					{
						shootScheduleSet = true;
					}

					try
					{
						// Server schedules are written only on B1000Server. On other models the
						// flag is cleared regardless, since items such as TimerScheduleKeepTime
						// can raise it on any model.
						if (serverScheduleSet && serverSchedules != null && _camModel.In(BCamModels.B1000Server))
						{
							serverScheduleSet = SetSchedule(serverSchedules, ScheduleTypes.TimerVideoSchedule) != HHERR_CODE.HHERR_NOERROR;
							rebootDelay(isReconnect, "serverSchedule");
						}
						else if (!_camModel.In(BCamModels.B1000Server))
						{
							serverScheduleSet = false;
						}
					}
					catch
					{
						serverScheduleSet = true;
					}

					OnTemplateLoadingInProgress(this, 100);
					OnFileUploadInProgress(this, templateName, 100);

					// Leaves the retry loop as soon as no flag remains, so a fully successful
					// first pass skips the second.
					if (!sysSet && !dateTimeSet && !NTPConfigSet && !networkSet && !wifiSet && !rtspSet && !videoSet && !lensControlSet && !imageParamsSet[channelNum] && !txtOverlaySet[channelNum] &&
							!audioParamsSet[channelNum] && !usersSet && !emailSet && !txtFTPSet && !upnpSet && !comPortSet && !genScheduleSet && !serverScheduleSet && !shootScheduleSet)
						break;
				}
				// Restores the caller's channel even when a per-channel loop exited through an
				// exception with another channel selected.
				_conString.channel = currentChannel;

				// Puts awaitReconnectEvent in the state that Wait(1) observed at the start: set if
				// it was signalled, reset otherwise.
				if (isReconnect == true)
					awaitReconnectEvent.Set();
				else
					awaitReconnectEvent.Reset();

				// Any group flag still raised after both passes, including the aggregate slots of
				// the per-channel arrays, ends with failure events and an exception. The
				// individual channel slots are not checked here.
				if (sysSet || dateTimeSet || NTPConfigSet || networkSet || wifiSet || rtspSet || videoSet || lensControlSet
					|| imageParamsSet[channelNum] || txtOverlaySet[channelNum] || audioParamsSet[channelNum]
					|| usersSet
					|| emailSet || txtFTPSet || upnpSet || comPortSet || genScheduleSet || shootScheduleSet || serverScheduleSet)
				{
					OnTemplateLoadingFinished(this, false);
					OnFileUploadFinished(this, templateName, false);
					throw new CameraTemplateLoadingException(_conString);
				}
				// Success is reported only after every flagged group was written.
				OnTemplateLoadingFinished(this, true);
				OnFileUploadFinished(this, templateName, true);

				return HHERR_CODE.HHERR_NOERROR;
		    }
	}
}
