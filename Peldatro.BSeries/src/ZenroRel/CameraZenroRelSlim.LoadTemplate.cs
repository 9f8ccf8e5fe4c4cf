/*
 * Applies a list of settings items to a camera in two phases. First it groups the items by their
 * group string. For each group it reads the matching configuration from the device, compares each
 * item with it, edits the in-memory copy and raises a per-area flag. Then a write loop of at most
 * two passes sends each flagged configuration in a fixed order, keeping a flag raised when a
 * setter returns nonzero so the second pass retries it. Failures are collected under stage keys,
 * and a connection failure or unauthorized response stops further work. If anything was collected,
 * the call ends by throwing one wrapping exception.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.MotionDetection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VideoSource;

namespace Peldatro.BSeries.ZenroRel
{
	public partial class CameraZenroRelSlim : BSeriesBaseCamera, IAMCamera
	{
		/// <summary>
		/// Returns HHERR_NOERROR only when no read, edit or save step recorded an exception;
		/// otherwise it throws after every possible write has been attempted, so a throw does not
		/// mean nothing was changed on the device.
		/// </summary>
		public override VideoSource.HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
		{
			// The predicate accepts only a security level that equals 2047 when cast to UInt32;
			// this runs before any configuration is read or written.
			CheckSecurityLevel(sl => (UInt32)sl == 2047, true); // 0x7FF
			// The result of this short wait is passed to every RebootDelay call below, and at the
			// end it decides whether the event is Set or Reset again.
			bool reconnect = awaitReconnectEvent.Wait(1);

			// Keys are group strings such as "Time." with a trailing dot; within each list the
			// items keep their input order, so a later item for the same setting overwrites an
			// earlier one.
			Dictionary<string, List<SettingsItemDescription>> groupedTemplate = new Dictionary<string, List<SettingsItemDescription>>();

			try
			{
				foreach (SettingsItemDescription item in template)
				{
					// Items without a group are dropped; a group string that no case below names
					// is still collected but ignored by the switch.
					if (item.group == null)
						continue;

					// The first item of a group creates its list; later items are appended to the
					// existing one.
					if (!groupedTemplate.ContainsKey(item.group))
					{
						List<SettingsItemDescription> val = new List<SettingsItemDescription>();
						val.Add(item);
						groupedTemplate.Add(item.group, val);
						continue;
					}
					groupedTemplate[item.group].Add(item);
				}
			}
			catch (Exception ex)
			{
				// Any failure while grouping, such as a null template list, reaches the caller
				// before any device configuration has been read.
				throw ex;
			}

			//actions
			bool restartVideo = false;
			// There is one flag per save step. It is raised in the read phase when a value
			// differs, cleared by the write loop when the send returns zero, and otherwise left
			// raised so the second pass sends it again.
			bool restartTime = false;
			bool restartImageOtherOptions = false;
			bool restartOSDConfig = false;
			bool restartAudio = false;
			bool restartMotion = false;
			bool restartPir = false;
			bool restartNTP = false;
			bool restartSchedule = false;
			bool restartSchedule2 = false;
			bool restartSchedule3 = false;
			bool restartStorageConfig = false;
			bool restartStorageConfig2 = false;
			bool restartNetwork = false;
			bool restartRtsp = false;
			bool restartRecordConfig = false;
			bool restartRecordOnlineConfig = false;
			bool restartUsers = false;

			// A non-null placeholder; the Video group replaces it with the device's profiles, and
			// it is only sent when restartVideo was raised there.
			DeviceProfiles profiles = new DeviceProfiles(conString, null);
			// Set only when a Resolution item parses and is accepted. The write loop then uses it
			// to switch the camera's current profile and to derive the record stream type.
			VideoProfileInfo profBsCurrent = null;
			BSeriesImageOptions imageOtherOptions = null;
			TextOverlay textOverlay = null;
			BaseAudioSettings audioConfig = null;
			MotionDetectorConfigExtended mdConfig = null;
			BSeriesPirDetectorConfig pirConfig = null;
			NTPConfig ntpConfig = null;
			// Placeholder; replaced by the device time when the Time group is processed.
			DateTime dt = DateTime.MinValue;
			Peldatro.Camera.CamSchedule schedule = null;
            Peldatro.Camera.CamSchedule schedule2 = null;
            Peldatro.Camera.CamSchedule schedule3 = null;
			NetworkStorageConfig networkStorage = null;
			LocalStorageConfig localStorage = null;
			NetworkOptions networkOptions = null;
			RtspSettings rtspConfig = null;
			RecordConfig record = null;
			RecordOnlineConfig recordOnline = null;
			List<UserOptions> users = null;

			// Once true, the group loop and the write loop both stop. It is assigned from
			// CheckInnerException with predicate2 after a read or save failure, so only failures
			// matching that predicate halt processing.
			bool anyIncorrect = false;

			// Matches a WebException whose status is ConnectFailure, or a
			// CameraUnauthorizedResponseException, meaning the device cannot be reached or refuses
			// the request, so further calls would fail the same way.
			Predicate<Exception> predicate2 = delegate (Exception item)
			{
				return (item is WebException inner && inner.Status == WebExceptionStatus.ConnectFailure) || item is CameraUnauthorizedResponseException;
			};

			// Keys name the stage: "get.*" for reads, "set.*.*" for single items, "case.*" for a
			// whole group and "save.*" for writes. Assigning through the indexer means a repeated
			// key keeps the latest exception instead of throwing.
			Dictionary<string, Exception> exceptions = new Dictionary<string, Exception>();
			//General
			foreach (string group in groupedTemplate.Keys)
			{
				// Checked before each group, so a fatal read failure in one group skips all groups
				// enumerated after it.
				if (anyIncorrect)
					break;

				switch (group)
				{
					case "Time.":
						{
							try
							{
								// The break in this catch leaves the switch on the group, skipping
								// all of this group's items; if the failure is not fatal, the loop
								// goes on with the next group.
								try { dt = base.GetDateTime(); }
								catch (Exception ex)
								{
									exceptions["get.dateTime"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								// NTP settings are read only after the device time was read
								// successfully, since a failure above already left the group.
								try { ntpConfig = GetNTPConfig(); }
								catch (Exception ex)
								{
									exceptions["get.ntp"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "DateTime":
											try
											{
												// The comparison is on text: the device time
												// formatted with the current culture against the
												// item string, which Convert.ToDateTime also parses
												// with the current culture. A string that does not
												// parse is recorded under set.dateTime.DateTime.
												if (dt.ToString() != item.defstrval)
												{
													dt = Convert.ToDateTime(item.defstrval);
													restartTime = true;
												}
											}
											catch (Exception ex) { exceptions["set.dateTime.DateTime"] = ex; }
											break;
										case "NTPTimeZone":
											try
											{
												// The selected index itself is stored as the time
												// zone value; the item's values list is not
												// consulted here.
												if (ntpConfig.TimeZone != item.selvalIndex)
												{
													ntpConfig.TimeZone = item.selvalIndex;
													restartNTP = true;
												}
											}
											catch (Exception ex) { exceptions["set.ntp.TimeZone"] = ex; }
											break;
										case "NTPServer":
											try
											{
												if (ntpConfig.ServerURL != item.defstrval)
												{
													ntpConfig.ServerURL = item.defstrval;
													restartNTP = true;
												}
											}
											catch (Exception ex) { exceptions["set.ntp.NTPServer"] = ex; }
											break;
										case "UtcDiffering":
											try
											{
												// varObj must box a TimeSpan; any other type or null
												// throws, and the error is recorded under
												// set.ntp.UtcDiffering.
												TimeSpan utcDiffering = (TimeSpan)item.varObj;
												if (ntpConfig.UtcDiffering != utcDiffering)
												{
													ntpConfig.UtcDiffering = utcDiffering;
													restartNTP = true;
												}
											}
											catch (Exception ex) { exceptions["set.ntp.UtcDiffering"] = ex; }
											break;
										case "SyncSource":
											try
											{
												// NTP is enabled unless the selected text is exactly
												// "PC" or "No". For example, with values ["No",
												// "PC", "NTP"] and selvalIndex 2, the text is "NTP",
												// so Enabled becomes true. An out-of-range index is
												// recorded under set.ntp.On.
												bool val = item.values[item.selvalIndex] != "PC" && item.values[item.selvalIndex] != "No";
												if (ntpConfig.Enabled != val)
												{
													ntpConfig.Enabled = val;
													restartNTP = true;
												}
											}
											catch (Exception ex) { exceptions["set.ntp.On"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Time"] = ex; }
						}
						break;
					case "Image.":
						{
							try
							{
								// The item loop below edits this object, and only this object is
								// sent by SendImageOtherOptions2Camera in the write loop.
								try { imageOtherOptions = this.GetImageOtherOptions(null); }
								catch (Exception ex)
								{
									exceptions["get.imageOther"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "Lightning":
											try
											{
												// The current value is compared by enum name. If the
												// selected text matches no PowerFrequency member,
												// the search below finds nothing and the setting is
												// left unchanged without an error.
												PowerFrequency curVal = (PowerFrequency)imageOtherOptions.PowerFreq;
												if (curVal.ToString() != item.values[item.selvalIndex])
												{
													foreach (PowerFrequency eType in Enum.GetValues(typeof(PowerFrequency)))
													{
														if (eType.ToString() == item.values[item.selvalIndex])
														{
															imageOtherOptions.PowerFreq = eType;
															restartImageOtherOptions = true;
															break;
														}
													}
												}
											}
											catch (Exception ex) { exceptions["set.imageOther.PowerFreq"] = ex; }
											break;
										case "LedIrLighting":
											try
											{
												// Convert.ToByte throws OverflowException for a
												// value outside 0 to 255, which is recorded and
												// leaves the setting unchanged.
												if (imageOtherOptions.IrLightingType != item.defval)
												{
													imageOtherOptions.IrLightingType = Convert.ToByte(item.defval);
													restartImageOtherOptions = true;
												}
											}
											catch (Exception ex) { exceptions["set.imageOther.IrLightingType"] = ex; }
											break;
									}
								}

							}
							catch (Exception ex) { exceptions["case.Image"] = ex; }
						}

						break;
					case "Video.":
						{
							try
							{
								// Every profile in this collection is edited by the items below,
								// and the whole collection is sent later by SetVideoConfigAll.
								try { profiles = GetAvaliableProfiles(); }
								catch (Exception ex)
								{
									exceptions["get.video"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "VideoFormat":
											try
											{
												// The same format is applied to every profile. A
												// profile changes only when some StreamFormat
												// member's GetName equals the selected text.
												foreach (BSeriesProfile currentProfile in profiles)
												{
													BSeriesVideoOptions profileOptions = currentProfile.ProfileOptions;
													if (profileOptions.VideoFormat.GetName() != item.values[item.selvalIndex])
													{
														foreach (StreamFormat eFormat in Enum.GetValues(typeof(StreamFormat)))
														{
															if (eFormat.GetName() == item.values[item.selvalIndex])
															{
																profileOptions.VideoFormat = eFormat;
																restartVideo = true;
																break;
															}
														}
													}
												}
											}
											catch (Exception ex) { exceptions["set.video.VideoFormat"] = ex; }
											break;
										case "Resolution":
											try
											{
												VideoResolution resolution = default(VideoResolution);
												// A resolution text that does not parse is skipped
												// silently. A parsed resolution that
												// TrySetResolutionInProfiles rejects for the current
												// TV system becomes an ArgumentInvalidException,
												// recorded under set.video.Resolution.
												if (VideoResolution.TryParse(item.values[item.selvalIndex], ref resolution))
												{
													if (!TrySetResolutionInProfiles(profiles, resolution, GetTVSystem(), out var needReset))
													{
														throw new ArgumentInvalidException("Resolution");
													}
													if (needReset)
													{
														restartVideo = true;
													}
													// Captured whenever the resolution was accepted,
													// even when needReset is false, so the record stream
													// type is still checked in the write loop.
													profBsCurrent = profiles.Current;
												}
											}
											catch (Exception ex) { exceptions["set.video.Resolution"] = ex; }
											break;
										case "Bitrate":
											try
											{
												foreach (BSeriesProfile currentProfile in profiles)
												{
													BSeriesVideoOptions profileOptions = currentProfile.ProfileOptions;
													// The try wraps the whole profile loop, so a
													// conversion failure on one profile (for example a
													// negative value, which ToUInt32 rejects) leaves the
													// remaining profiles unchanged for this item.
													if (profileOptions.Bitrate != item.defval)
													{
														profileOptions.Bitrate = Convert.ToUInt32(item.defval);
														restartVideo = true;
													}
												}
											}
											catch (Exception ex) { exceptions["set.video.Bitrate"] = ex; }
											break;
										case "FrameRate":
											try
											{
												foreach (BSeriesProfile currentProfile in profiles)
												{
													BSeriesVideoOptions profileOptions = currentProfile.ProfileOptions;
													// Frame rate follows the same rule as bitrate: every
													// profile gets the value, and a failed conversion
													// stops at the profile where it happened.
													if (profileOptions.FrameRate != item.defval)
													{
														profileOptions.FrameRate = Convert.ToUInt32(item.defval);
														restartVideo = true;
													}
												}
											}
											catch (Exception ex) { exceptions["set.video.FrameRate"] = ex; }
											break;
										case "KeyInterval":
											try
											{
												foreach (BSeriesProfile currentProfile in profiles)
												{
													BSeriesVideoOptions profileOptions = currentProfile.ProfileOptions;
													// Key interval follows the same rule: the value goes
													// to all profiles, and a conversion failure ends
													// this item's loop.
													if (profileOptions.KeyInterval != item.defval)
													{
														profileOptions.KeyInterval = Convert.ToUInt32(item.defval);
														restartVideo = true;
													}
												}
											}
											catch (Exception ex) { exceptions["set.video.KeyInterval"] = ex; }
											break;
										case "RateControl":
											try
											{
												foreach (BSeriesProfile currentProfile in profiles)
												{
													BSeriesVideoOptions profileOptions = currentProfile.ProfileOptions;
													// The difference check uses GetName, but the member
													// search compares the lowercased ToString name. A
													// change is therefore applied only when the selected
													// text is the lowercase form of a RateControl member
													// name.
													if (profileOptions.RateControl.GetName() != item.values[item.selvalIndex])
													{
														foreach (RateControl eType in Enum.GetValues(typeof(RateControl)))
														{
															if (eType.ToString().ToLower() == item.values[item.selvalIndex])
															{
																profileOptions.RateControl = eType;
																restartVideo = true;
																break;
															}
														}
													}
												}
											}
											catch (Exception ex) { exceptions["set.video.RateControl"] = ex; }
											break;
									}
								}

							}
							catch (Exception ex) { exceptions["case.Video"] = ex; }
						}

						break;
					case "OSD.":
						{
							try
							{
								// The cast to TextOverlay sits inside the read try, so a
								// configuration of another type is recorded under get.textOverlay
								// and the group is skipped.
								try { textOverlay = (TextOverlay)GetOSDConfig(); }
								catch (Exception ex)
								{
									exceptions["get.textOverlay"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "OSDTime":
											try
											{
												if (textOverlay.IsVisibleTime != item.Check)
												{
													textOverlay.IsVisibleTime = item.Check;
													restartOSDConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.textOverlay.IsVisibleTime"] = ex; }
											break;
										case "OSDDate":
											try
											{
												if (textOverlay.IsVisibleDate != item.Check)
												{
													textOverlay.IsVisibleDate = item.Check;
													restartOSDConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.textOverlay.IsVisibleDate"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.OSD"] = ex; }
						}
						break;
					case "Audio.":
						{
							try
							{
								try
								{
									// On a device without audio settings support, this
									// NotSupportedException is recorded under get.audio and the
									// group is skipped. predicate2 does not match it, so other
									// groups still run.
									if (!base.Capabilities.Audio.AudioSettingsSupported)
										throw new NotSupportedException("AudioSettings");

									audioConfig = base.AudioSettings.Get();
								}
								catch (Exception ex)
								{
									exceptions["get.audio"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "AudioOn":
											try
											{
												if (audioConfig.AudioOn.Value != item.Check)
												{
													audioConfig.AudioOn.Value = item.Check;
													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.AudioOn"] = ex; }
											break;
										case "AudioFormat":
											try
											{
												// restartAudio is raised whenever the names differ,
												// even if no StreamFormat member matches the
												// selected text; in that case the unchanged format
												// is sent.
												if (audioConfig.AudioFormat.GetName() != item.values[item.selvalIndex])
												{
													foreach (StreamFormat eFormat in Enum.GetValues(typeof(StreamFormat)))
													{
														if (eFormat.GetName() == item.values[item.selvalIndex])
														{
															audioConfig.AudioFormat = eFormat;
															break;
														}
													}

													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.AudioFormat"] = ex; }
											break;
										case "AudioInputGain":
											try
											{
												// The gain items compare and set the Value of the
												// existing gain objects on audioConfig, so the later
												// save sends the edited objects.
												if (audioConfig.AudioInputGain.Value != item.defval)
												{
													audioConfig.AudioInputGain.Value = item.defval;
													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.AudioInVolume"] = ex; }
											break;
										case "AudioOutputGain":
											try
											{
												if (audioConfig.AudioOutputGain.Value != item.defval)
												{
													audioConfig.AudioOutputGain.Value = item.defval;
													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.AudioOutVolume"] = ex; }
											break;
										case "TalkInputGain":
											try
											{
												// When the talk input gain is not Visible on this
												// device, the value goes to AudioInputGain instead.
												// If the template also holds AudioInputGain,
												// whichever item comes later in the list wins.
												if (audioConfig.TalkInputGain.Visible)
												{
													if (audioConfig.TalkInputGain.Value != item.defval)
													{
														audioConfig.TalkInputGain.Value = item.defval;
														restartAudio = true;
													}
												}
												else if (audioConfig.AudioInputGain.Value != item.defval)
												{
													audioConfig.AudioInputGain.Value = item.defval;
													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.TalkInVolume"] = ex; }
											break;
										case "TalkOutputGain":
											try
											{
												// Mirrors the talk input case: a hidden talk output
												// gain redirects the value to AudioOutputGain.
												if (audioConfig.TalkOutputGain.Visible)
												{
													if (audioConfig.TalkOutputGain.Value != item.defval)
													{
														audioConfig.TalkOutputGain.Value = item.defval;
														restartAudio = true;
													}
												}
												else if (audioConfig.AudioOutputGain.Value != item.defval)
												{
													audioConfig.AudioOutputGain.Value = item.defval;
													restartAudio = true;
												}
											}
											catch (Exception ex) { exceptions["set.audio.TalkOutVolume"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Audio"] = ex; }
						}
						break;
					case "Schedule.":
						{
							try
							{
								// Schedules are not read from the device. Each starts as a new
								// object and is replaced by the item's varObj, and its flag is
								// raised without any comparison. These assignments have no
								// per-item try, so a bad cast ends the whole group under
								// case.Schedule.
								schedule = new Peldatro.Camera.CamSchedule();
                                schedule2 = new Peldatro.Camera.CamSchedule();
                                schedule3 = new Peldatro.Camera.CamSchedule();

                                foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "RecordAlarmSendSchedule":
											schedule = (Peldatro.Camera.CamSchedule)item.varObj;
											restartSchedule = true;
											break;
										case "RecordInputSendSchedule":
											schedule2 = (Peldatro.Camera.CamSchedule)item.varObj;
											restartSchedule2 = true;
											break;
										case "RecordPeriodicSendSchedule":
											schedule3 = (Peldatro.Camera.CamSchedule)item.varObj;
											restartSchedule3 = true;
											break;
										// This item writes schedule2 and restartSchedule2, the
										// same target as RecordInputSendSchedule, so when both are
										// present the later one in the list is the one sent.
										case "RecordPirSendSchedule":
											schedule2 = (Peldatro.Camera.CamSchedule)item.varObj;
											restartSchedule2 = true;
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Schedule"] = ex; }
						}
						break;
					case "NetworkStorage.":
						{
							try
							{
								// All items in this group are plain string comparisons against the
								// device's network storage settings; any change raises
								// restartStorageConfig.
								try { networkStorage = (NetworkStorageConfig)GetNetworkStorageConfig(); }
								catch (Exception ex)
								{
									exceptions["get.networkStorage"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "NetStorPath":
											try
											{
												if (networkStorage.Path != item.defstrval)
												{
													networkStorage.Path = item.defstrval;
													restartStorageConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkStorage.Path"] = ex; }
											break;
										case "FSType":
											try
											{
												if (networkStorage.Type != item.defstrval)
												{
													networkStorage.Type = item.defstrval;
													restartStorageConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkStorage.Type"] = ex; }
											break;
										case "NetStorLogin":
											try
											{
												if (networkStorage.Login != item.defstrval)
												{
													networkStorage.Login = item.defstrval;
													restartStorageConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkStorage.Login"] = ex; }
											break;
										case "NetStorPass":
											try
											{
												if (networkStorage.Password != item.defstrval)
												{
													networkStorage.Password = item.defstrval;
													restartStorageConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkStorage.Password"] = ex; }
											break;
										case "NetStorWorkgroup":
											try
											{
												if (networkStorage.Workgroup != item.defstrval)
												{
													networkStorage.Workgroup = item.defstrval;
													restartStorageConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkStorage.Workgroup"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.NetworkStorage"] = ex; }
						}
						break;
					case "LocalStorage.":
						{
							try
							{
								try { localStorage = (LocalStorageConfig)GetLocalStorageConfig(); }
								catch (Exception ex)
								{
									exceptions["get.localStorage"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "MemoryCardOverwrite":
											try
											{
												// Only the exact lowercase string "on" enables
												// overwriting; any other text, including "On",
												// disables it.
												bool val = item.defstrval == "on";
												if (localStorage.CleanDiskEnable != val)
												{
													localStorage.CleanDiskEnable = val;
													restartStorageConfig2 = true;
												}
											}
											catch (Exception ex) { exceptions["set.localStorage.CleanDiskEnable"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.LocalStorage"] = ex; }
						}
						break;
					case "PUSH.":
						{
							try
							{
								try
								{
									// Network options are read only on first use and filled in
									// through the ref parameter; only the PUSH group uses them.
									if (networkOptions == null)
									{
										networkOptions = new NetworkOptions();
										GetNetworkParameters(ref networkOptions);
									}
								}
								catch (Exception ex)
								{
									exceptions["get.networkOptions"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								// Null when the device reports no push notification support; each
								// item below then logs a warning with the group, item name and
								// device identificator instead of failing.
								PushNotificationOptions pushOptions = networkOptions.PushNotificationOptions;
								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "IsPushEnabled":
											try
											{
												if (pushOptions == null)
												{
													log.Warn("Параметр " + item.group + item.name + " не задается на устройстве " + GetIdentificator() + " т.к. не поддерживается.");
													// This continue moves on to the next template item,
													// skipping the comparison for this one.
													continue;
												}
												if (pushOptions.IsPushEnabled != item.Check)
												{
													pushOptions.IsPushEnabled = item.Check;
													restartNetwork = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkOptions.IsPushEnabled"] = ex; }
											break;
										case "MainPushServerUrl":
											try
											{
												if (pushOptions == null)
												{
													log.Warn("Параметр " + item.group + item.name + " не задается на устройстве " + GetIdentificator() + " т.к. не поддерживается.");
													continue;
												}
												if (pushOptions.MainPushServerUrl != item.defstrval)
												{
													pushOptions.MainPushServerUrl = item.defstrval;
													restartNetwork = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkOptions.MainPushServerUrl"] = ex; }
											break;
										case "AlternativePushServerUrl":
											try
											{
												if (pushOptions == null)
												{
													log.Warn("Параметр " + item.group + item.name + " не задается на устройстве " + GetIdentificator() + " т.к. не поддерживается.");
													continue;
												}
												if (pushOptions.AlternativePushServerUrl != item.defstrval)
												{
													pushOptions.AlternativePushServerUrl = item.defstrval;
													restartNetwork = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkOptions.AlternativePushServerUrl"] = ex; }
											break;
										case "CallRetryTimeout":
											try
											{
												if (pushOptions == null)
												{
													log.Warn("Параметр " + item.group + item.name + " не задается на устройстве " + GetIdentificator() + " т.к. не поддерживается.");
													continue;
												}
												// The timeout is compared and assigned as-is from
												// defval, with no conversion or range check here.
												if (pushOptions.CallRetryTimeout != item.defval)
												{
													pushOptions.CallRetryTimeout = item.defval;
													restartNetwork = true;
												}
											}
											catch (Exception ex) { exceptions["set.networkOptions.CallRetryTimeout"] = ex; }
											break;
									}
								}

							}
							catch (Exception ex) { exceptions["case.PUSH"] = ex; }
						}
						break;
					case "RTSP.":
						{
							try
							{
								// Without RTSP settings support, the group is ignored and nothing
								// is recorded, unlike the Audio group, which records a
								// NotSupportedException.
								if (base.Capabilities.Network.RtspSettingsSupported)
								{
									try { rtspConfig = base.Network.RtspSettings.Get(); }
									catch (Exception ex)
									{
										exceptions["get.rtspConfig"] = ex;
										anyIncorrect = ex.CheckInnerException(predicate2);
										break;
									}

									foreach (SettingsItemDescription item in groupedTemplate[group])
									{
										switch (item.name)
										{
											case "RTSPAuth":
												try
												{
													bool val = item.Check;
													// RTSP authentication takes the item's Check state
													// directly; a difference raises restartRtsp, and the
													// save step checks support again before sending.
													if (rtspConfig.AuthenticationRequired != val)
													{
														rtspConfig.AuthenticationRequired = val;
														restartRtsp = true;
													}
												}
												catch (Exception ex) { exceptions["set.rtspConfig.RTSPAuthorization"] = ex; }
												break;
										}
									}
								}
							}
							catch (Exception ex) { exceptions["case.RTSP"] = ex; }
						}
						break;
					case "Record.":
						{
							try
							{
								try { record = GetRecordConfig(); }
								catch (Exception ex)
								{
									exceptions["get.recordConfig"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "NetStorRecordSize":
											try
											{
												// Package size is changed only when the device
												// reported one; when the nullable is empty the item
												// is ignored without an error.
												if (record.PackageSize.HasValue)
												{
													if (record.PackageSize.Value != item.defval)
													{
														record.PackageSize = (UInt32)item.defval;
														restartRecordConfig = true;
													}
												}
											}
											catch (Exception ex) { exceptions["set.recordConfig.PackageSize"] = ex; }
											break;
										case "NetStorRecordTime":
											try
											{
												if (record.PackageTime.HasValue)
												{
													if (record.PackageTime.Value != item.defval)
													{
														record.PackageTime = (UInt32)item.defval;
														restartRecordConfig = true;
													}
												}
											}
											catch (Exception ex) { exceptions["set.recordConfig.PackageTime"] = ex; }
											break;
										case "NetStorRecordLimitType":
											try
											{
												// Enum.TryParse is case-sensitive here and also
												// accepts numeric strings. The flag is raised
												// whenever parsing succeeds, even if the value is
												// already the same.
												if (Enum.TryParse<RecordLimitType>(item.defstrval, out RecordLimitType value))
												{
													record.RecordLimitType = value;
													restartRecordConfig = true;
												}
											}
											catch (Exception ex) { exceptions["set.recordConfig.RecordLimitType"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Record"] = ex; }
						}
						break;
					case "RecordOnline.":
						{
							try
							{
								// Online recording settings are built fresh rather than read, so
								// any field not set by the items keeps the default of a new
								// RecordOnlineConfig.
								recordOnline = new RecordOnlineConfig();

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "Action":
											try
											{
												// State is matched by lowercased member name against
												// the selected text; with no match, nothing is set
												// and the flag stays down.
												foreach (RecordOnlineState state in Enum.GetValues(typeof(RecordOnlineState)))
												{
													if (state.ToString().ToLower() == item.values[item.selvalIndex])
													{
														recordOnline.State = state;
														restartRecordOnlineConfig = true;
														break;
													}
												}
											}
											catch (Exception ex) { exceptions["set.recordOnlineConfig.Action"] = ex; }
											break;
										case "Timeout":
											try
											{
												// Convert.ToUInt16 limits the timeout to 0 through
												// 65535; larger or negative values are recorded
												// under set.recordOnlineConfig.Timeout.
												recordOnline.Timeout = Convert.ToUInt16(item.defval);
												restartRecordOnlineConfig = true;
											}
											catch (Exception ex) { exceptions["set.recordOnlineConfig.Timeout"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.RecordOnline"] = ex; }
						}
						break;
					case "Motion.":
						{
							try
							{
								try
								{
									// The area count and area list are cleared right after
									// reading, so any motion configuration sent later carries an
									// empty area list and a maximum count of 0.
									mdConfig = (MotionDetectorConfigExtended)GetMotionDetectorConfig();
									mdConfig.MonitoredAreaMaxCount = 0;
									mdConfig.MonitoredAreas.Clear();
								}
								catch (Exception ex)
								{
									exceptions["get.motion"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "NetStorAlarm":
											try
											{
												if (mdConfig.RecordSwitch != item.Check)
												{
													mdConfig.RecordSwitch = item.Check;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.RecordSwitch"] = ex; }
											break;
										// The same item names as in the Record group, such as
										// NetStorRecordTime and NetStorRecordLimitType, are told
										// apart only by group, so each one here edits the motion
										// configuration.
										case "NetStorRecordTime":
											try
											{
												if (mdConfig.MaxRecordTime != (Int32)item.defval)
												{
													mdConfig.MaxRecordTime = (Int32)item.defval;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.MaxRecordTime"] = ex; }
											break;
										case "NetStorAlarmRecordSize":
											try
											{
												if (mdConfig.MaxRecordSize != (Int32)item.defval)
												{
													mdConfig.MaxRecordSize = (Int32)item.defval;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.MaxRecordSize"] = ex; }
											break;
										case "NetStorRecordLimitType":
											try
											{
												// Parsed the same way as in the Record group, and it
												// also raises the flag without comparing against the
												// current value.
												if (Enum.TryParse<RecordLimitType>(item.defstrval, out RecordLimitType limitType))
												{
													mdConfig.RecordLimitType = limitType;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.RecordLimitType"] = ex; }
											break;
										case "MemoryCardPreAlarm":
											try
											{
												if (mdConfig.PreRecordTime != (Int32)item.defval)
												{
													mdConfig.PreRecordTime = (Int32)item.defval;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.PreRecordTime"] = ex; }
											break;
										case "MemoryCardPostAlarm":
											try
											{
												if (mdConfig.PostRecordTime != (Int32)item.defval)
												{
													mdConfig.PostRecordTime = (Int32)item.defval;
													restartMotion = true;
												}
											}
											catch (Exception ex) { exceptions["set.motion.PostRecordTime"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Motion"] = ex; }
						}
						break;
					case "Pir.":
						{
							try
							{
								try { pirConfig = GetPirDetectorConfig(); }
								catch (Exception ex)
								{
									exceptions["get.pir"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								// A null PIR configuration means the items are ignored without an
								// error.
								if (pirConfig != null)
								{
									foreach (SettingsItemDescription item in groupedTemplate[group])
									{
										// Unlike the other groups, item names are parsed as
										// DeviceSettingsParameter members; names that are not
										// members are skipped.
										if (Enum.TryParse<DeviceSettingsParameter>(item.name, out DeviceSettingsParameter parameter))
										{
											switch (parameter)
											{
												case DeviceSettingsParameter.PirMaxRecordSize:
													try
													{
														// The maximum size and time are updated only when
														// the device reported a value for them; post and pre
														// record times are always compared.
														if (pirConfig.MaxRecordSize != null && pirConfig.MaxRecordSize != (Int64)item.defval)
														{
															pirConfig.MaxRecordSize = (Int64)item.defval;
															restartPir = true;
														}
													}
													catch (Exception ex) { exceptions["set.pir.MaxRecordSize"] = ex; }
													break;

												case DeviceSettingsParameter.PirMaxRecordTime:
													try
													{
														if (pirConfig.MaxRecordTime != null && pirConfig.MaxRecordTime != (Int32)item.defval)
														{
															pirConfig.MaxRecordTime = (Int32)item.defval;
															restartPir = true;
														}
													}
													catch (Exception ex) { exceptions["set.pir.MaxRecordTime"] = ex; }
													break;
												case DeviceSettingsParameter.PirPostRecordTime:
													try
													{
														if (pirConfig.PostRecordTime != (Int32)item.defval)
														{
															pirConfig.PostRecordTime = (Int32)item.defval;
															restartPir = true;
														}
													}
													catch (Exception ex) { exceptions["set.pir.PostRecordTime"] = ex; }
													break;
												case DeviceSettingsParameter.PirPreRecordTime:
													try
													{
														if (pirConfig.PreRecordTime != (Int32)item.defval)
														{
															pirConfig.PreRecordTime = (Int32)item.defval;
															restartPir = true;
														}
													}
													catch (Exception ex) { exceptions["set.pir.PreRecordTime"] = ex; }
													break;
												case DeviceSettingsParameter.PirRecordLimitType:
													try
													{
														if (Enum.TryParse<RecordLimitType>(item.defstrval, out RecordLimitType limitType))
														{
															// Unlike the Record and Motion groups, the parsed
															// limit type raises the flag only when it differs.
															if (pirConfig.RecordLimitType != limitType)
															{
																pirConfig.RecordLimitType = limitType;
																restartPir = true;
															}
														}
													}
													catch (Exception ex) { exceptions["set.pir.RecordLimitType"] = ex; }
													break;
											}
										}
									}
								}
							}
							catch (Exception ex) { exceptions["case.Pir"] = ex; }
						}
						break;
					case "Users.":
						{
							try
							{
								try { users = GetUserConfig(); }
								catch (Exception ex)
								{
									exceptions["get.users"] = ex;
									anyIncorrect = ex.CheckInnerException(predicate2);
									break;
								}

								foreach (SettingsItemDescription item in groupedTemplate[group])
								{
									switch (item.name)
									{
										case "UserList":
											try
											{
												// The user count comes from the device, and value i
												// must read "name:password:level". For example,
												// "op:pw:2" gives Username op, Password pw and Level
												// 2. With fewer values than users, the users already
												// edited keep their changes, but the exception skips
												// restartUsers.
												for (int i = 0; i < users.Count; ++i)
												{
													// The split happens on every colon, so a colon
													// inside a name or password moves the later fields
													// and changes what reaches Convert.ToInt32.
													string[] arr = item.values[i].Split(new char[1] { ':' });
													users[i].Username = arr[0];
													users[i].Password = arr[1];
													users[i].Level = Convert.ToInt32(arr[2]);
												}
												restartUsers = true;
											}
											catch (Exception ex) { exceptions["set.users.UserList"] = ex; }
											break;
									}
								}
							}
							catch (Exception ex) { exceptions["case.Users"] = ex; }
						}
						break;
				}
			}

			// The second pass resends only configurations whose flag is still raised. A thrown
			// save also leaves its flag raised, so it is retried unless the failure was fatal. A
			// nonzero return on both passes adds no entry to exceptions.
			for (int i = 0; i < 2; ++i)
			{
				if (anyIncorrect)
					break;

				try
				{
					if (restartStorageConfig)
					{
						// Removing the previous pass's error first means a save that succeeds on
						// retry leaves no recorded failure. The same pattern is used by every save
						// step below.
						exceptions.Remove("save.networkStorage");
						restartStorageConfig = SetNetworkStorageConfig(networkStorage) != 0;
						// RebootDelay is called after each send with the reconnect state and the
						// label of the step just sent.
						RebootDelay(reconnect, "networkStorage");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.networkStorage"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartTime)
					{
						exceptions.Remove("save.dateTime");
						restartTime = SetDateTime(dt) != 0;
						RebootDelay(reconnect, "dateTime");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.dateTime"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartNTP)
					{
						exceptions.Remove("save.ntp");
						// NTP is saved after the date and time, so both changes are sent in this
						// fixed order whatever order the groups were read in.
						restartNTP = SetNTPConfig(ntpConfig) != 0;
						RebootDelay(reconnect, "ntp");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.ntp"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartImageOtherOptions)
					{
						exceptions.Remove("save.imageOther");
						restartImageOtherOptions = SendImageOtherOptions2Camera(imageOtherOptions) != 0;
						RebootDelay(reconnect, "imageOther");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.imageOther"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					// profBsCurrent is applied to the camera's own Profiles, not to the local
					// collection. If the keys differ, the current profile is switched before the
					// record stream type is derived.
					if (profBsCurrent != null)
					{
						if (Profiles.Current.ProfileKey != profBsCurrent.ProfileKey)
						{
							Profiles.Current = profBsCurrent;
						}
						// The stream type is 0 only when the current profile key is the string
						// "0"; any other key, for example "1", gives 1.
						StreamType streamType = (StreamType)((Profiles.Current.ProfileKey == "0") ? 0 : 1);
						if (record == null)
						{
							// When the Record group was absent, an empty RecordConfig is created
							// so that the stream type can still be sent.
							record = new RecordConfig();
						}
						if (!record.StreamType.HasValue || record.StreamType.Value != streamType)
						{
							// Forcing the record save here works on either pass; on the second
							// pass the stream type already matches, so the save repeats only if
							// the first send returned nonzero.
							record.StreamType = streamType;
							restartRecordConfig = true;
						}
					}
					if (restartRecordConfig)
					{
						exceptions.Remove("save.recordConfig");
						restartRecordConfig = SetRecordConfig(record) != 0;
						RebootDelay(reconnect, "recordConfig");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.recordConfig"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartRecordOnlineConfig)
					{
						exceptions.Remove("save.recordOnlineConfig");
						// recordOnline holds only the fields the template set, since it was not
						// read from the device.
						restartRecordOnlineConfig = SetOnlineRecordConfig(recordOnline) != 0;
						RebootDelay(reconnect, "recordOnlineConfig");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.recordOnlineConfig"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartOSDConfig)
					{
						exceptions.Remove("save.textOverlay");
						restartOSDConfig = SetOSDConfig(textOverlay) != 0;
						RebootDelay(reconnect, "textOverlay");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.textOverlay"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartSchedule)
					{
						exceptions.Remove("save.scheduleMotion");
						// The three schedules are sent separately with their own schedule type; a
						// null varObj would send null here.
						restartSchedule = SetSchedule(schedule, ScheduleTypesZenroRel.RecordMotionSend) != 0;
						RebootDelay(reconnect, "scheduleMotion");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.scheduleMotion"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartSchedule2)
					{
						exceptions.Remove("save.scheduleInput");
						restartSchedule2 = SetSchedule(schedule2, ScheduleTypesZenroRel.RecordInputSend) != 0;
						RebootDelay(reconnect, "scheduleInput");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.scheduleInput"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartSchedule3)
					{
						exceptions.Remove("save.schedulePeriodic");
						restartSchedule3 = SetSchedule(schedule3, ScheduleTypesZenroRel.RecordPermanentSend) != 0;
						RebootDelay(reconnect, "schedulePeriodic");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.schedulePeriodic"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartStorageConfig2)
					{
						exceptions.Remove("save.localStorage");
						restartStorageConfig2 = SetLocalStorageConfig(localStorage) != 0;
						RebootDelay(reconnect, "localStorage");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.localStorage"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartMotion)
					{
						exceptions.Remove("save.motion");
						// The return value is not examined; the flag is cleared after the call, so
						// only an exception causes a retry.
						SetMotionDetectorConfig(mdConfig);
						restartMotion = false;
						RebootDelay(reconnect, "motion");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.motion"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartPir)
					{
						exceptions.Remove("save.pir");
						// Like motion, the return value is ignored, but no RebootDelay follows
						// this step.
						SetPirDetectorConfig(pirConfig);
						restartPir = false;
					}
				}
				catch (Exception ex)
				{
					exceptions["save.pir"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartVideo)
					{
						exceptions.Remove("save.video");
						// The whole local profile collection edited in the Video group is sent at
						// once.
						restartVideo = SetVideoConfigAll(profiles) != 0;
						RebootDelay(reconnect, "video");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.video"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartAudio)
					{
						exceptions.Remove("save.audio");
						// The inner catch rethrows unchanged, so restartAudio is cleared only when
						// Set returns normally, and the outer catch records the failure.
						try
						{
							base.AudioSettings.Set(audioConfig);
							restartAudio = false;
						}
						catch
						{
							throw;
						}
						RebootDelay(reconnect, "audio");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.audio"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartNetwork)
					{
						exceptions.Remove("save.networkOptions");
						SetNetworkParameters(networkOptions);
						restartNetwork = false;
						RebootDelay(reconnect, "networkOptions");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.networkOptions"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					// Support is checked again, so a raised flag on a device without RTSP support
					// sends nothing and leaves the flag raised.
					if (restartRtsp && base.Capabilities.Network.RtspSettingsSupported)
					{
						exceptions.Remove("save.rtspConfig");
						base.Network.RtspSettings.Set(rtspConfig);
						restartRtsp = false;
						RebootDelay(reconnect, "rtspConfig");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.rtspConfig"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}

				if (anyIncorrect)
					break;
				try
				{
					if (restartUsers)
					{
						exceptions.Remove("save.users");
						// The users list sent here is the device's own list, edited in place by
						// the UserList item.
						restartUsers = SetUserConfig(users) != 0;
						RebootDelay(reconnect, "users");
					}
				}
				catch (Exception ex)
				{
					exceptions["save.users"] = ex;
					anyIncorrect = ex.CheckInnerException(predicate2);
				}
			}

			// Puts the reconnect event back into the state seen by the short wait at the start,
			// now that every send and its RebootDelay are done.
			if (reconnect)
			{
				awaitReconnectEvent.Set();
			}
			else
			{
				awaitReconnectEvent.Reset();
			}

			// A single recorded failure is wrapped as-is; two or more go into an
			// AggregateException. Because each item and group catches its own errors, one failed
			// item makes the call throw even though other settings were already written.
			if (exceptions.Count > 0)
			{
				Exception exception = exceptions.Count > 1
					? (Exception)new AggregateException(exceptions.Values)
					: exceptions.First().Value;

				throw new CameraTemplateLoadingException(_conString, exception);
			}

			// Reached only when no read, edit or save step left an entry.
			return HHERR_CODE.HHERR_NOERROR;
		}
	}


}
