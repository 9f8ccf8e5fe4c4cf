/*
 * Connects a camera, fills its settings and reads its hardware motion detector configuration.
 * Connect runs a guarded sequence under a lock: it checks the status and whether the camera can be
 * reached. It then copies shared joint parameters from another camera, or makes one param.cgi list
 * request and derives from its response the format, ports, OSD, EPTZ, image, audio, motion
 * detector and input option data. It publishes that data to the joint element, then connects
 * alarms and the base class. Motion detector configs come from the same key/value response lines,
 * are cached for 60 seconds with a timestamp, and are remapped for grid size, frame offset and
 * image rotation.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Text;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.DifferentPublishExceptions;
using Peldatro.SDP;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.MotionDetection;
using Schedule;
using VideoSource;
using Peldatro.WebSourceView;

#endregion

namespace Peldatro.BDSeries
{
	public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
	{
		#region Overrides implementation

		public override HHERR_CODE Connect(ConString connectingParams)
		{
			// A connect during reboot is only remembered through _needConnectFl and reported as a
			// communication error.
			if (_status == ConStatus.Rebooting) {
				_needConnectFl = true; //before Reboot
				return HHERR_CODE.HHNET_COM_ERROR;
			}
			if (_status == ConStatus.Connected)
				return HHERR_CODE.HHERR_NOERROR;
			// A missing IP is published, not thrown, and reported as a connect failure.
			if (connectingParams.ip == null)
			{
				ExceptionManager.Publish(new CameraParamsReceptionException(_conString, "ip addres", ""));
				return HHERR_CODE.HHNETERR_CONNECTFAIL;
			}
			// Cached system options and the network filled flags are reset so the data of the
			// previous connection is read again.
			sysOptions = null;
			var errorCode = HHERR_CODE.HHERR_NOERROR;
			conString = connectingParams;
			// Reconnects get their own status value so observers can tell them apart from a first
			// connection.
			status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
			NetworkSettings.networkFilled = NetworkSettings.infoFilled = false;

			#region Определяем и запоминаем параметры изображения
			try
			{
				// An unreachable camera does not throw: it marks a pending connect, sets
				// ConnectionError and returns an error code.
				if (!IsAccessibleCamera(true))
				{
					_needConnectFl = true;
					status = ConStatus.ConnectionError;
					return HHERR_CODE.ERROR_NOT_INITILIZATION;
				}
				
				// Параметры Joint-камер, в начале создания самой камеры уже должны быть
				// SecurityLevel, ImageParams, FirmwareVersion и VideoFormat в объекте Joint-компонента (jointUseElement)

				// в закрытой области только идет обращение к сетевой камере
				// чтобы обращение пошло только одно (если мы в режиме объединения),
				// мы помечаем один камеру как отвечающую за объединение
				// все остальные получат в объединении параметры первой


				object sync_obj = jointUseElement?.SyncRoot ?? jointUseElementLock;
				// Cameras that share one joint element lock its SyncRoot, so they run this block
				// one at a time; a camera without a joint element uses its own lock object.
				lock (sync_obj)
				{
					// Returns true when another camera already stored joint parameters; then the
					// device query and all parsing below are skipped.
					if (!FillDeviceByJointParameters())
					{
						securityLevel = GetUserSecurityLevel();
						// All groups come back in one response whose BodyLines are reused below;
						// the Fisheye group is requested only for EPTZ-capable cameras.
						var response = HttpSource.GetCameraResponse(
							"/cgi-bin/admin/param.cgi?action=list" +
							"&group=AudioSource.A0" +
							"&group=Audio" +
							"&group=Brand" +
							"&group=Frameskip" +
							"&group=Framerate" +
							"&group=Image.I0.Appearance" +
							"&group=Image.I0.RateControl" +
							"&group=ImageSource.I0.Video" +
							"&group=ImageSource.I0.Sensor" +
							"&group=IR.Mode" +
							"&group=Network.eth0.MACAddress" +
							"&group=Network.HostName" +
							"&group=Network.RTSP.Port" +
							"&group=Network.HTTP.MjpegPort" +
							"&group=Properties.Image" +
							"&group=Properties.Firmware" +
							"&group=Output" +
							"&group=Input" +
							(isEPTZSupported ? "&group=Fisheye" : string.Empty) +
							"&group=PTZ.PresetPos" +
							"&group=Event.E0.Enabled" +
							"&group=Event.E0.Actions" +
							"&group=Washer.Enabled" +
							"&group=" + GetInputOptionsGroupRequestString() +
							"&group=" + GetMotionDetectionGroupRequestString(),
							connectingParams, NetworkTimeouts);

						// Throws UnknownManufacturerException unless the brand web URL key is
						// present with the expected value, or the product short name equals NV103.
						if (isRelationshipVerificationNeeded)
						{
							if ((!response.BodyLines.ContainsKey("root.brand.weburl") ||
								(String)response.BodyLines["root.brand.weburl"] != "www.peldatro.ru")
								&& response.BodyLines["root.brand.prodshortname"].ToString() != NV103)
							{
								throw new UnknownManufacturerException(conString);
							}
						}

						FillCamInfo(response);
						// A format from the type-specific parameters wins unless it is missing or
						// NONE; otherwise H264 is used.
						if (cameraTypeSpecificParameters != null &&
							cameraTypeSpecificParameters.videoFormat != StreamFormat.NONE)
						{
							currentSettings.VideoFormat =
								cameraTypeSpecificParameters.videoFormat;
						}
						else
						{
							currentSettings.VideoFormat = StreamFormat.H264;
						}
						if (currentSettings.VideoFormat == StreamFormat.NONE)
						{
							throw new CameraParamsReceptionException(_conString,
								"videoformat", "");
						}

						
						// RTSP is assumed when there are no type-specific parameters.
						isRTSPUsed = cameraTypeSpecificParameters != null ?
							cameraTypeSpecificParameters.isRTSPUsed : true;

						if (response.BodyLines.ContainsKey("root.network.rtsp.port"))
							currentSettings.RtspPort =
								Convert.ToInt32(response.BodyLines["root.network.rtsp.port"]);

						// A failed video config extraction is only published, so the connection
						// goes on with the values it already has.
						try
						{
							ExtractVideoConfig(response);
						}
						catch (CameraParamsReceptionException ex)
						{
							ExceptionManager.Publish(ex);
						}

						// An empty configured title falls back to DeviceName.
						if (cameraTypeSpecificParameters != null)
						{
							curTextOverlay.IsVisibleDate = Convert.ToBoolean(cameraTypeSpecificParameters.DateOSD);
							curTextOverlay.IsVisibleTime = Convert.ToBoolean(cameraTypeSpecificParameters.TimeOSD);
							curTextOverlay.IsVisibleWeek = Convert.ToBoolean(cameraTypeSpecificParameters.WeekOSD);
							curTextOverlay.IsVisibleTitle = Convert.ToBoolean(cameraTypeSpecificParameters.TitleOSD);
							curTextOverlay.IsVisibleBitrate = Convert.ToBoolean(cameraTypeSpecificParameters.BitrateOSD);
							curTextOverlay.Title = (cameraTypeSpecificParameters.Title == "") ? DeviceName : cameraTypeSpecificParameters.Title;
						}

						// The first camera of a joint group to get here stores its parameters;
						// later ones take them through FillDeviceByJointParameters.
						if (jointUseElement != null)
							FillJointParametersByDevice();
						

						if (isEPTZSupported && eptzDewarper != null)
							SetEPTZDewarperParams(response.BodyLines);

						currentSettings.ImageSettings.ParseDeviceResponse(response.BodyLines);
						
						// The current profile overrides the video format chosen above, and the
						// rate control is stored in lower case.
						if (Profiles.Current != null)
						{
							currentSettings.VideoFormat = Profiles.Current.VideoFormat;
							currentSettings.RateControl = Profiles.Current.RateControl.ToString().ToLower();
							currentSettings.StreamInfo.Fps = Profiles.Current.FrameRate;
						}

						// Null for models without audio, so no audio bitrate is set then.
						if (currentSettings.BDAudioSettings != null)
						{
							currentSettings.StreamInfo.AudioBitrate = (uint)currentSettings.BDAudioSettings.BitrateValue;
						}

						// Over RTSP the stream port becomes the RTSP port; a value above 65535
						// makes Convert.ToUInt16 throw, and the catch below turns that into a
						// CameraConnectionException.
						if(isRTSPUsed)
						{
							currentSettings.Port = currentSettings.RtspPort;
							NetworkSettings.Port = Convert.ToUInt16(currentSettings.RtspPort);
						}

						NeedReconnect = false;
						// Raised only when a format was known before and it changed, so the first
						// connection does not fire it.
						if (lastStreamType != StreamFormat.NONE &&
							lastStreamType != currentSettings.VideoFormat)
						{
							OnPlayerTypeChanged(this);
						}
						lastStreamType = currentSettings.VideoFormat;
						
						if (response.BodyLines.ContainsKey("root.output.nbrofoutputs"))
							NumberOfOutputs = Convert.ToInt32(response.BodyLines["root.output.nbrofoutputs"]);
						#region Configurations of motion detector


						// The timestamp starts the 60-second cache window used by
						// GetMotionDetectorConfigList; any parse failure marks motion detection as
						// unsupported instead of failing the connect.
						try
						{
							motionDetectorConfigListCache = GetMotionDetectorConfigListByResponse(response.BodyLines);
							settingsUpdateTimestamps["motionDetectorConfigListCache"] = DateTime.Now;

							if (motionDetectorConfigListCache != null && motionDetectorConfigListCache.Count > 0)
							{
								motionDetectorCount = (ushort)motionDetectorConfigListCache.Count;

								isMotionDetectorSupport = true;
							}
							else
							{
								motionDetectorCount = 0;
								isMotionDetectorSupport = false;
							}
						}
						catch (Exception ex)
						{
							motionDetectorCount = 0;
							isMotionDetectorSupport = false;

							ExceptionManager.Publish(ex);
						}

						#endregion
						// Stored with its own timestamp.
						inputOptionsCache = GetInputOptions(response);
						settingsUpdateTimestamps["inputOptionsCache"] = DateTime.Now;

					} //FillDeviceByJointParameters
				} //lock

				#endregion

				// Alarms are connected only when an alarm handler exists, and outside the joint
				// lock.
				if (motionDetectorAlarm != null || inputAlarm != null)
					AlarmConnect();


				base.Connect(connectingParams);

				// A completed connection clears any pending reconnect or reboot command.
				currentJointCommand = currentJointCommand.RemoveFlag(BDJointCommandsMessage.ReconnectDevice, BDJointCommandsMessage.RebootDevice);
				status = ConStatus.Connected;

				NetworkSettings.conString.ip = conString.ip;
				NetworkSettings.conString.port = conString.port;
				NetworkSettings.conString.login = conString.login;
				NetworkSettings.conString.password = conString.password;
			}
			catch (ThreadAbortException) { }
			catch (CameraParamsReceptionException ex)
			{
				// A SecurityLevel failure whose inner message mentions Auth is reported as invalid
				// connection parameters; every other failure becomes a CameraConnectionException.
				Note.CameraStatusChangeNote = ex.Message;
				status = ConStatus.ConnectionError;
				if (ex.Message.Contains("SecurityLevel") && ex.InnerException.Message.Contains("Auth"))
				{
					throw new CameraConnectParamsInvalidException(conString, ex);
				}
				throw new CameraConnectionException(connectingParams.ip, connectingParams.login, ex);
			}
			catch (Exception ex)
			{
				Note.CameraStatusChangeNote = ex.Message;
				status = ConStatus.ConnectionError;

				throw new CameraConnectionException(connectingParams.ip, connectingParams.login, ex);
			}
			// Reached only on success; setting the event releases code waiting for the reconnect.
			NeedReboot = false;
			awaitReconnectEvent.Set();
			return errorCode;
		}
	
		/// <summary>
		/// Each value keeps its default when its key is missing; a key whose text fails
		/// Enum.TryParse leaves the variable at the enum's default value, not the initial one set
		/// here.
		/// </summary>
		private void SetEPTZDewarperParams(Hashtable resLines)
		{
			EPTZCamLocation cameraLocation = EPTZCamLocation.Ceiling;
			FishEyeProjection fisheyeProjection = FishEyeProjection.Equidistant;
			int diameter = 0;
			float focallength = 0f;
			string itemInfo;
			itemInfo = "root.fisheye.f0.location";
			if (resLines.ContainsKey(itemInfo))
			{
				Enum.TryParse<EPTZCamLocation>((String)resLines[itemInfo], true, out cameraLocation);
			}
			itemInfo = "root.fisheye.f0.projection";
			if (resLines.ContainsKey(itemInfo))
			{
				Enum.TryParse<FishEyeProjection>((String)resLines[itemInfo], true, out fisheyeProjection);
			}
			itemInfo = "root.fisheye.f0.view.v0.diameter";
			if (resLines.ContainsKey(itemInfo))
			{
				diameter = Convert.ToInt32(resLines[itemInfo]);
			}
			itemInfo = "root.fisheye.f0.view.v0.focallength";
			if (resLines.Contains(itemInfo))
			{
				// Parsed with the invariant culture, so a value such as "2.5" reads the same on
				// any system locale.
				focallength = Convert.ToSingle(resLines[itemInfo].ToString(), CultureInfo.InvariantCulture);
			}

			eptzDewarper.Init(cameraLocation, fisheyeProjection, diameter, focallength);
		}

		/// <summary>
		/// If the joint element has no parameters yet, this camera's settings, profiles and network
		/// data are stored there; otherwise this camera just keeps a reference to the existing set.
		/// </summary>
		private void FillJointParametersByDevice()
		{
			lock (jointUseElementLock)
			{
				if (jointUseElement.Parameters == null)
				{
					// compose params because they are not filled already
					jointParameters = new BDJointParameters
					{
						SecurityLevel = securityLevel,
						FirmwareVersion = _FirmwareVersion,
						CurrentSettings = currentSettings,
						IsRTSPUsed = isRTSPUsed,

						NumberOfOutputs = NumberOfOutputs,
						OverlayTitle = curTextOverlay.Title,
						NetworkSettings = base.NetworkSettings,
						Profiles = profiles,
						AvailableStreamFormats = availableStreamFormats,
						DisplayOnFullScreenProfileKey = base.DisplayOnFullScreenProfileKey,
						DisplayOnMultyScreenProfileKey = base.DisplayOnMultyScreenProfileKey
					};
					jointUseElement.Parameters = jointParameters;
					return;
				}
				jointParameters = jointUseElement.Parameters;
			}
		}

		/// <summary>
		/// Returns false when there is nothing to share; otherwise it copies every shared field
		/// into this camera and initializes the dewarper once from the shared EPTZ parameters.
		/// </summary>
		private bool FillDeviceByJointParameters()
		{
			if (jointUseElement == null || jointUseElement.Parameters == null) return false;

			lock (jointUseElementLock)
			{
				jointParameters = jointUseElement.Parameters;

				securityLevel = jointParameters.SecurityLevel;
				_FirmwareVersion = jointParameters.FirmwareVersion;
				currentSettings = jointParameters.CurrentSettings;
				isRTSPUsed = jointParameters.IsRTSPUsed;
				NumberOfOutputs = jointParameters.NumberOfOutputs;
				curTextOverlay.Title = jointParameters.OverlayTitle;
				base.NetworkSettings = jointParameters.NetworkSettings;
				profiles = jointParameters.Profiles;
				availableStreamFormats = jointParameters.AvailableStreamFormats;
				base.DisplayOnFullScreenProfileKey = jointParameters.DisplayOnFullScreenProfileKey;
				base.DisplayOnMultyScreenProfileKey = jointParameters.DisplayOnMultyScreenProfileKey;
				if(!EPTZDewarper.IsInitialized && jointParameters != null)
				{
					EPTZDewarper.Init(jointParameters.EPTZInitParams);
				}
			}
			return true;
		}

		/// <summary>
		/// Removes stored presets and preset tour rows whose numbers the camera no longer reports,
		/// and saves them back only if a row was deleted.
		/// </summary>
		private void CheckAvailablePresets(CameraResponse response)
		{
			try
			{
				var availablePresets = new HashSet<int>();

				foreach (var key in response.BodyLines.Keys)
				{
					try
					{
						var keyString = key.ToString();
						// The number is the text between the prefix and the next dot, so a key
						// "root.ptz.presetpos.p3.name" adds 3; a key that cannot be parsed is
						// published and skipped.
						if (keyString.IndexOf(@"root.PTZ.PresetPos.P", StringComparison.CurrentCultureIgnoreCase) != -1)
						{
							try
							{
								availablePresets.Add(int.Parse(keyString.Substring(@"root.PTZ.PresetPos.P".Length, 
									keyString.IndexOf('.', @"root.PTZ.PresetPos.P".Length) - @"root.PTZ.PresetPos.P".Length)));
							}
							catch (Exception ex)
							{
								throw new ErrorOfParsePresetNumberException(ex);
							}
						}
					}
					catch (Exception e)
					{
						ExceptionManager.Publish(e);
					}
				}

				bool deletedItemsFl = false;
				var presetData = new DataSet();
				ptzController.GetData(presetData, this);
				if (presetData.Tables.Contains("Preset"))
				{
					foreach (DataRow row in presetData.Tables["Preset"].Rows)
					{
						if(!availablePresets.Contains((int)row["NUMP"]))
						{
							row.Delete();
							deletedItemsFl = true;
						}
					}
				}
				if (presetData.Tables.Contains("PresetTour"))
				{
					foreach (DataRow row in presetData.Tables["PresetTour"].Rows)
					{
						if (!availablePresets.Contains((int)row["NUMP"]))
						{
							row.Delete();
							deletedItemsFl = true;
						}
					}
				}

				if (deletedItemsFl)
				{
					ptzController.SetData(presetData, this);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
		}

		protected override void CheckAlarmStatus(out Boolean isMotionAlarmOn, out Boolean isInputAlarmOn, out Boolean isAudioAlarmOn)
		{
			// Each flag is false when its source object is null.
			isMotionAlarmOn = alarmListener != null && alarmListener.IsDetectionRaised;
			isInputAlarmOn = alarmListener != null && alarmListener.IsSensorRaised;
			isAudioAlarmOn = audioDetector != null && audioDetector.IsRaised;
		}

		#endregion


		#region Бархатные булавки
		/// <summary>
		/// Получение конфигурации аппаратного датчика движения текущей камеры
		/// </summary>
		/// <returns>конфигурация</returns>
		public override MotionDetectorConfig GetMotionDetectorConfig()
		{
			// Returns the first config of the list; an empty list is wrapped in
			// CameraParamsReceptionException.
			var result = new MotionDetectorConfig();
			try
			{
				var configList = GetMotionDetectorConfigList();
				if (configList.Count > 0)
				{
					result = configList[0];
				}
				else
				{
					throw new CameraParamsReceptionException(_conString, "Getting fail", "");
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(conString, "GetMotionDetectorConfig", ex, "");
			}
			return result;
		}

		/// <summary> Получение конфигурации аппаратного датчика движения текущей камеры </summary>
		public override List<MotionDetectorConfig> GetMotionDetectorConfigList()
		{
			// Within 60 seconds of the last read a deep clone of the cache is returned, so callers
			// cannot change the cached configs.
			if (motionDetectorConfigListCache != null &&
				settingsUpdateTimestamps.ContainsKey("motionDetectorConfigListCache") &&
				(DateTime.Now - settingsUpdateTimestamps["motionDetectorConfigListCache"]).TotalSeconds <= 60d)
			{
				return motionDetectorConfigListCache.DeepClone();
			}

			var result = new List<MotionDetectorConfig>();

			HttpWebRequest request = null;
			CameraResponse cameraResponse = null;
			try
			{
				// Unlike Connect, this request asks only for the motion and event groups.
				request = HttpSource.GetWebRequestUseCredentionals(
					string.Format("http://{0}/cgi-bin/admin/param.cgi?action=list&group={1}", _conString.Host,
						GetMotionDetectionGroupRequestString()),
					_conString, NetworkTimeouts);

				cameraResponse = new CameraResponse(request);

				result = GetMotionDetectorConfigListByResponse(cameraResponse.BodyLines);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(conString, "GetMotionDetectorConfigList", ex, "");
			}
			finally
			{
				// Runs on every path, so the request is aborted and released even after a failure.
				request?.Abort(cameraResponse);
			}
			settingsUpdateTimestamps["motionDetectorConfigListCache"] = DateTime.Now;
			// A separate deep clone is cached so the returned list and the cache stay independent.
			motionDetectorConfigListCache = result.DeepClone();
			return result;
		}

		private string GetMotionDetectionGroupRequestString()
		{
			var sb = new StringBuilder();
			// Yields four pairs; motion_id 0 gives "Motion" and "Event.E1.Enabled", and motion_id
			// 2 gives "Motion2" and "Event.E11.Enabled".
			for (ushort motion_id = 0; motion_id < 4; motion_id++)
			{
				sb.Append("&group=Motion" + (motion_id == 0 ? string.Empty : motion_id.ToString()));
				sb.Append("&group=Event.E" + (motion_id == 0 ? "1" : (motion_id + 9).ToString()) + ".Enabled");
			}
			return sb.ToString();
		}

		private List<MotionDetectorConfig> GetMotionDetectorConfigListByResponse(Hashtable bodyLines)
		{
			// Cameras whose XML data gives the SquareMatrix detector type are parsed by the other
			// method.
			if (XmlParser.Instance.GetEnumCamInfo(FirmwareVersion, CamModel, MotionDetector.None) == MotionDetector.SquareMatrix)
			{
				return GetMotionDetectorConfigListByResponseNew(bodyLines);
			}

			var mdConfigList = new List<MotionDetectorConfig>();
			try
			{
				var monitoredAreaMaxCount = 10;

				UInt16 motion_id = 0;
				// Stops at the first detector without sensitivity or detection level, so motion_id
				// ends as the number of detectors parsed.
				for (; motion_id < 4; motion_id++)
				{
					var MotionIndexString = motion_id == 0 ? "" : motion_id.ToString();
					var EventIndexString = motion_id == 0 ? "1" : (motion_id + 9).ToString();
					var result = new MotionDetectorConfig();
					result.IsScheduleEnabled = true;
					result.IsThresholdEnabled = true;
					result.IsThresholdShared = true;
					result.IsSensitivityShared = true;
					result.IsAlarmDelayShared = true;
					result.IsAreaIntersectPossible = true;
					result.MonitoredAreaMaxCount = monitoredAreaMaxCount;
					// Default grid of 29 rows by 39 columns, with no offset.
					result.MonitoredRowCount = 29;
					result.MonitoredColumnCount = 39;

					var offset = new Point(0, 0);
					// если режим размытых границ
					if (IsVariableFrameBoundaries())
					{
						// For "3m" the grid becomes 23 by 31 with offset (4, 3), and for names
						// other than "5m" it becomes 17 by 29 with offset (5, 6).
						var resFpsName = BDSeriesVideoResolutionFps.GetNameByResolutionFps(currentSettings.Resolution, false);
						if (resFpsName == "5m")
						{
							// без изменений - значения не меняются
						}
						else if (resFpsName == "3m")
						{
							result.MonitoredRowCount = 23;
							result.MonitoredColumnCount = 31;
							offset = new Point(4, 3);
						}
						else
						{
							result.MonitoredRowCount = 17;
							result.MonitoredColumnCount = 29;
							offset = new Point(5, 6);
						}
					}

					var sensitivity = 0;
					var threshold = 0;
					var key = String.Format("root.motion{0}.sensitivity", MotionIndexString);
					if (!bodyLines.ContainsKey(key)) break;
					sensitivity = Convert.ToInt32(bodyLines[key]);

					key = String.Format("root.motion{0}.detectionlevel", MotionIndexString);
					if (!bodyLines.ContainsKey(key)) break;
					threshold = Convert.ToInt32(bodyLines[key]);

					key = String.Format("root.event.e{0}.enabled", EventIndexString);
					if (bodyLines.ContainsKey(key))
					{
						string enabled = (String)bodyLines[key];
						var state = MotionDetectorState.Off;
						// cYes and "scheduled" give Scheduled, and any other value gives Off; if
						// the key is missing, State keeps its default.
						switch (enabled)

						{
							case cYes:
							case "scheduled":
								state = MotionDetectorState.Scheduled;
								break;
							case cNo:
								state = MotionDetectorState.Off;
								break;
						}
						result.State = state;
					}


					var scheduleAr = cameraTypeSpecificParameters?.motionDetectionScheduleList;
					ScheduleTask[] scheduleTasks = null;
					// A missing schedule gets eight whole-day tasks with only index 7 used; the
					// tasks are appended to the shared list when that list exists.
					if (scheduleAr == null || motion_id >= scheduleAr.Count)
					{
						var arrayToAdd = new ScheduleTask[8];
						for (int i = 0; i < 8; i++)
						{
							arrayToAdd[i] = new ScheduleTask(i, new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59))
							{
								IsUsed = i == 7
							};
						}
						scheduleAr?.Add(arrayToAdd);
						scheduleTasks = arrayToAdd;
					}
					if (scheduleTasks == null)
						scheduleTasks = scheduleAr[motion_id];
					// Each task is cloned so that editing a config does not change the shared
					// schedule list.
					result.WeeklySchedule = new Dictionary<Int32, ScheduleTask>(scheduleTasks.Length);
					for (int i = 0; i < scheduleTasks.Length; i++)
					{
						result.WeeklySchedule[i] = (ScheduleTask)scheduleTasks[i].Clone();
					}

					for (int onDnum = 0; onDnum < monitoredAreaMaxCount; onDnum++)
					{
						var hasMotionNumberEnabled = false;
						key = String.Format("root.motion{0}.m{1}.enabled", MotionIndexString, onDnum);
						if (bodyLines.ContainsKey(key))
						{
							// An area is enabled when its key exists and its value is anything
							// other than cNo.
							hasMotionNumberEnabled = (string) bodyLines[key] != cNo;
						}

						if (hasMotionNumberEnabled)
						{
							int top = 0;
							int left = 0;
							int right = 0;
							int bottom = 0;
							key = String.Format("root.motion{0}.m{1}.top", MotionIndexString, onDnum);
							if (bodyLines.ContainsKey(key))
							{
								top = Convert.ToInt32(bodyLines[key]);
							}
							key = String.Format("root.motion{0}.m{1}.left", MotionIndexString, onDnum);
							if (bodyLines.ContainsKey(key))
							{
								left = Convert.ToInt32(bodyLines[key]);
							}
							key = String.Format("root.motion{0}.m{1}.right", MotionIndexString, onDnum);
							if (bodyLines.ContainsKey(key))
							{
								right = Convert.ToInt32(bodyLines[key]);
							}
							key = String.Format("root.motion{0}.m{1}.bottom", MotionIndexString, onDnum);
							if (bodyLines.ContainsKey(key))
							{
								bottom = Convert.ToInt32(bodyLines[key]);
							}

							// An area is dropped only when top equals bottom and left equals
							// right.
							if (top != bottom || left != right)
							{
								// For this model at a square resolution both horizontal edges are
								// shifted left by 6.
								if (currentSettings.Resolution.Width == currentSettings.Resolution.Height && CamModel == "BD3670FL")
								{
									left = left - 6;
									right = right - 6;
								}

								if ((currentSettings != null && currentSettings.VideoSettings != null) && (currentSettings.VideoSettings.Rotation != null && currentSettings.VideoSettings.Rotation.Value != "unsupported"))
								{
									if ((currentSettings.VideoSettings.Rotation.Value.In("flip", "rotate")))
									{
										// Flip mirrors the rows: with 29 rows, top 5 and bottom 10
										// become top 19 and bottom 24.
										var tmp = result.MonitoredRowCount - top;
										top = result.MonitoredRowCount - bottom;
										bottom = tmp;
									}
									if ((currentSettings.VideoSettings.Rotation.Value.In("mirror", "rotate")))
									{
										var tmp = result.MonitoredColumnCount - left;
										left = result.MonitoredColumnCount - right;
										right = tmp;
									}
									if ((currentSettings.VideoSettings.Rotation.Value.In("clockwise")))
									{
										// Clockwise: with 29 rows, top 5, bottom 10, left 2 and
										// right 8 become left 19, right 24, top 2 and bottom 8.
										var idNew = result.MonitoredRowCount - bottom;
										var ieNew = result.MonitoredRowCount - top;
										var jdNew = left;
										var jeNew = right;

										left = idNew;
										right = ieNew;
										top = jdNew;
										bottom = jeNew;
									}
									if ((currentSettings.VideoSettings.Rotation.Value.In("counterclockwise")))
									{
										var idNew = top;
										var ieNew = bottom;
										var jdNew = result.MonitoredColumnCount - right;
										var jeNew = result.MonitoredColumnCount - left;

										left = idNew;
										right = ieNew;
										top = jdNew;
										bottom = jeNew;
									}
								}

								// The frame offset is taken away from the origin only; the size is
								// right minus left by bottom minus top.
								var area = new MonitoredArea
								{
									IsEnabled = hasMotionNumberEnabled,
									Sensitivity = sensitivity,
									Threshold = threshold,
									Bounds = new Rectangle(left - offset.X, top - offset.Y, right - left, bottom - top),
									AlarmDelay = 
										(ProgramMotionDetectionDelayList.Count <= motion_id) ? 
											2 // деволтное значение
											: ProgramMotionDetectionDelayList[motion_id]
								};
								result.MonitoredAreas.Add(area);
							}
						}
					}
					// After a quarter-turn the row and column counts are swapped to match the
					// remapped area coordinates.
					if (currentSettings.VideoSettings?.Rotation != null && (currentSettings.VideoSettings.Rotation.Value.In("clockwise", "counterclockwise")))
					{
						int h = result.MonitoredRowCount;
						result.MonitoredRowCount = result.MonitoredColumnCount;
						result.MonitoredColumnCount = h;
					}

					mdConfigList.Add(result);
				}
				// Connect overwrites this count afterwards with the size of the returned list.
				motionDetectorCount = motion_id;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(conString, "GetMotionDetectionListByResponse", ex, "");
			}
			return mdConfigList;
		}
		#endregion
	}
}
