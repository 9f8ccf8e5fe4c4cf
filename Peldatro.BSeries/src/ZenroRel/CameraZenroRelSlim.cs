/*
 * Implements a camera that is driven through HTTP CGI requests built from the connection string.
 * It reads and writes text-overlay and video-coding settings, and it keeps a cache of the device
 * profiles. GetAvaliableProfiles fills that cache and stamps the refresh time.
 * RefreshByIntervalAvailableProfiles reloads it only after 60 seconds. SetVideoConfig clears the
 * stamp to force a reload, and SetVideoConfigAll patches the cache in place. The audio methods all
 * share audioLockObject, which is reentrant for the same thread, so StartOutAudio can call
 * StopOutAudio and StartAudio while it holds the lock. The motion-detector strategy is built
 * lazily and rebuilt when the model, firmware or cloud type changes.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using VideoSource;

using Peldatro.Log4net.Extensions;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Camera;
using Peldatro.Camera.Helpers;
using Peldatro.Camera.TalkHandler;
using Peldatro.AudioFilter;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStream;
using Peldatro.BSeries.Support;
using Peldatro.Net;
using Peldatro.BSeries.API;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.ZenroRel
{
	/// <summary>
	/// Облегченный вариант камеры
	/// </summary>
	[Serializable()]
	public partial class CameraZenroRelSlim: BSeriesBaseCamera, IAMCamera, IDisposable, ICloneable, ICheckDisposable
	{
		#region Поля

		/// <summary>
		/// Created by StartOutAudio and disposed and set to null by StopOutAudio or by the
		/// StartOutAudio error path. It is only touched while audioLockObject is held.
		/// </summary>
		[NonSerialized]
		protected ITalkHandler talkHandler = null;

		[NonSerialized]
		protected System.Timers.Timer fileUploadProgressTimer = null;
		[NonSerialized]
		protected bool updateInProgress = false;

		[NonSerialized]
		protected RTSPSourceZenroRel cameraSource;

		/// <summary>
		/// MinValue means the profiles were never loaded or the cache was cleared. Either way, the
		/// next RefreshByIntervalAvailableProfiles call always reloads.
		/// </summary>
		[NonSerialized]
		protected DateTime lastTimeRefreshAvailableProfiles = DateTime.MinValue;
		/// <summary>
		/// Cache lifetime for the profile list, in seconds. With a refresh 45 s ago the cached list
		/// is reused; after 61 s it is fetched again.
		/// </summary>
		protected const ushort intervalUpdateSettingsCache = 60; // В секундах

		[NonSerialized]
		protected bool isSourceDisconnected = false;
		#region ViDDet
		/// <summary>
		/// Cached strategy returned by MotionDetectorFunctions. It is rebuilt when the device
		/// model, firmware or cloud type no longer match.
		/// </summary>
		[NonSerialized]
		private IMotionDetectorFunctions motionDetectorFunctions;
		/// <summary>
		/// Stays Unknown until an administrator reads the cloud settings. While it is Unknown on a
		/// device that supports the cloud settings manager, the motion-detector strategy is rebuilt
		/// on every read.
		/// </summary>
		[NonSerialized]
		protected CloudType cloudType;
		#endregion ViDDet
		#endregion

		public bool IsDisposed { get; protected set; }



		/// <summary>
		/// Always true for this class, independent of the device.
		/// </summary>
		public override bool IsZenrorelEnabled => true;
		public override string CamModel
		{
			get
			{
				// The model is loaded lazily. If FillCamInfoSlim leaves _camModel empty, the
				// getter calls it again on every read until the field is filled.
				if (string.IsNullOrEmpty(_camModel))
				{
					FillCamInfoSlim();
				}

				return _camModel;
			}
			set
			{
				base.CamModel = value;
			}
		}

		public override SupportFunctions CamSupportFunctions
		{
			get
			{
				// Computed once from the model, the runtime type and the firmware, then kept. A
				// later firmware or model change does not recompute it while the cached value is
				// non-null.
				if (camSupportFunctions == null)
				{
					camSupportFunctions = SupportFunctions.Distribute(CamModel, this.GetType(), _FirmwareVersion as BSeriesFirmwareVersion);
				}
				return camSupportFunctions;
			}
		}

		
		/// <summary>
		/// When true, SetVideoConfig and SetVideoConfigAll block while a device that reports
		/// "Device is rebooting" restarts. When false, they return immediately.
		/// </summary>
		public bool IsWaitCompleteRebootDevice { get; set; } = false;

		#region ViDDet

		/// <summary>
		/// Свойства детектора движений реализованы так, чтобы по возможности сокращать количество запросов 
		/// к камере для получения настроек viddet.
		/// </summary>
		public IMotionDetectorFunctions MotionDetectorFunctions
		{
			get
			{
				// Rebuild when there is no cached strategy, when the model or firmware differ from
				// the ones it was built for, or when the device supports cloud settings but the
				// cloud type is still unknown.
				if ((this.motionDetectorFunctions == null) || (this.motionDetectorFunctions.DeviceModel != _camModel) || (this.motionDetectorFunctions.FirmwareVersion != _FirmwareVersion) || (this.Capabilities.CloudSettingsManagerSupported && this.cloudType == CloudType.Unknown))
				{
					// The security level is fetched only once, because reading the cloud settings
					// needs administrator rights.
					if (this.SecurityLevel == UserSecurityLevelType.Unknown)
					{
						this.GetUserSecurityLevel();
					}

					// A non-administrator on a cloud-capable device leaves cloudType unchanged, so
					// the strategy is built with the previous value, possibly Unknown.
					if (this.SecurityLevel == UserSecurityLevelType.Administrator && this.Capabilities.CloudSettingsManagerSupported)
					{
						this.cloudType = this.CloudSettingsManager.GetCloudSettings().CloudServiceType;
					}
					else if (!this.Capabilities.CloudSettingsManagerSupported)
					{
						this.cloudType = CloudType.PeldatroCloud;
					}

					this.motionDetectorFunctions = Factory.CreateMotionDetectorStrategy(this, this.cloudType);
					// The maximum resolution comes from the profile with key "0". This requires
					// Profiles to contain that key.
					this.motionDetectorFunctions.MaxVideoResolution = ((BSeriesProfile)(ProfileInfo)this.Profiles.GetProfileByKey("0")).ProfileOptions.Resolution;
				}

				// The connection string is synced on every read, even when the cached strategy is
				// reused, so host or credential changes reach it.
				if (this.motionDetectorFunctions.ConnectionString != this._conString)
					this.motionDetectorFunctions.ConnectionString = this._conString;

				return this.motionDetectorFunctions;
			}
		}
		#endregion ViDDet

		/// <summary>
		/// Builds "host [mac]" for identification. Placeholders are substituted when the connection
		/// string or MAC address is missing, so this never fails on null.
		/// </summary>
		string GetIdentificator()
		{
			string host = _conString != null ? _conString.HttpHost : "0.0.0.0:0";
			string mac = _macAddress != null ? MACAddress.MacAddressToString(_macAddress, ":") : "00:00:00:00:00:00";
			return string.Format("{0} [{1}]", host, mac);
		}

		#region Протокольныe методы
		/// <summary>
		/// Задает в профилях struct'е разрешение
		/// </summary>
		/// <param name="profiles">struct с профилями</param>
		/// <param name="requestedResolution">Требуемое разрешение</param>
		/// <param name="tvSystem">Тип ТВ(из группы BSeriesTVSystem)</param>
		/// <param name="profilesChanged">Были ли изменения в поле разрешения в профилях</param>
		/// <returns> 1 - если настройки заданы, 0 - в противном случае</returns>
		protected bool TrySetResolutionInProfiles(DeviceProfiles profiles, VideoResolution requestedResolution, TVSystem tvSystem, out bool profilesChanged)
		{
			// Strategies are tried in order on the candidate modes: first a mode for the main
			// profile itself, then a mode whose main resolution equals the current one. Returns
			// false if no candidate matches. A null profiles or requestedResolution throws
			// ArgumentException.
			profilesChanged = false;
			if (profiles == null)
				throw new ArgumentException("TrySetResolutionInProfiles", "profiles");
			if (requestedResolution == null)
				throw new ArgumentException("TrySetResolutionInProfiles", "requestedResolution");

			// Мы не можем менять разрешение в дефолтном профиле (0), 
			// поэтому пытаемся найти в одном из остальных профилей требуемое разрешение
			int mainProfileIndex = int.Parse(ProfileInfo.DefaultProfileKey);
			// Read before any change is made, because the second strategy compares candidate modes
			// against the main profile's resolution as it is now.
			VideoResolution curMainProfileResolution = ((BSeriesProfile)profiles.GetProfileByKey(ProfileInfo.DefaultProfileKey)).ProfileOptions.Resolution;

			List<VcsListItem> vcsList = VideoCodingStandart.CreateVcsListForTVSystem(tvSystem, this.CamModel, this.FirmwareVersion as BSeriesFirmwareVersion, 2);

			// Сначала ищем среди вспомогательных - таких, у которых главный профиль может быть 720
			var vcsModeMax4CH = vcsList.Where(x => x.MainProfileResolution.Width * x.MainProfileResolution.Height >= requestedResolution.Width * requestedResolution.Height);
			if (vcsModeMax4CH.Count() > 0)
			{
				// First strategy: the requested resolution can be set directly on the default
				// profile.
				VcsListItem mainProfileModeMax4CH = vcsModeMax4CH.Where(x => x.ProfileIndex == mainProfileIndex).FirstOrDefault();

				if (mainProfileModeMax4CH != null)
				{
					// если главный профиль 720, то все остальные профили - тоже 720
					profiles.Current = profiles.GetProfileByKey(ProfileInfo.DefaultProfileKey);
					BSeriesProfile prof = (BSeriesProfile)profiles.Current;
					// The flag is set only when the value actually differs, so callers can skip
					// sending unchanged settings.
					profilesChanged = prof.ProfileOptions.Resolution != requestedResolution;
					prof.ProfileOptions.Resolution = requestedResolution;

					if (profilesChanged)
					{

						// прошивка сама заботится об изменении vide_res	- так как камера на главном профиле 720 а остальные 720 - не сбрасывает vide_res в default, мы вместо BSeriesVideoResolutionType.D1 сразу получим 0x0
						var videModeMax4CH = vcsList.Where(x => x.ProfileIndex != mainProfileIndex);
						foreach (var item in videModeMax4CH)
						{
							var pr = (BSeriesProfile)profiles.GetProfileByKey(item.ProfileIndex.ToString());
							var vr = item.VideoCodingStandart.ResolutionAvailable.Split(';');
							if (!vr.Contains(pr.ProfileOptions.ResolutionRepresentation)) pr.ProfileOptions.ResolutionRepresentation = vr[item.VideoCodingStandart.ResolutionDefault];

						}
					}

					return true;
				}

				// Second strategy: the main profile keeps its resolution, and the matching
				// secondary profile becomes Current and gets the requested resolution.
				var profMode2 = vcsModeMax4CH.Where(x => x.MainProfileResolution == curMainProfileResolution)
											 .FirstOrDefault();

				if (profMode2 != null)
				{
					profiles.Current = profiles.GetProfileByKey(profMode2.ProfileIndex.ToString());
					var prof = (BSeriesProfile)profiles.Current;
					profilesChanged = prof.ProfileOptions.Resolution != requestedResolution;
					prof.ProfileOptions.Resolution = requestedResolution;
					return true;
				}

				// или ищем среди вспомогательных - таких у которых максимальное разрешение на главном профиле меньше чем запрашивается
				// они имеют больший vide_mode и мы хотим установить для главного профиля его
				var profMode4 = vcsModeMax4CH.Where(x => x.MainProfileResolution.Width * x.MainProfileResolution.Height < requestedResolution.Width * requestedResolution.Height)
											 .FirstOrDefault();

				if (profMode4 != null)
				{
					((BSeriesProfile)profiles.GetProfileByKey(ProfileInfo.DefaultProfileKey)).ProfileOptions.Resolution = profMode4.MainProfileResolution;
					profiles.Current = profiles.GetProfileByKey(profMode4.ProfileIndex.ToString());
					((BSeriesProfile)profiles.Current).ProfileOptions.Resolution = requestedResolution;
					profilesChanged = true;
					return true;
				}
			}

			return false;
		}
		#endregion

		#region методы, управляющие получением потоков при работе с событием
		/// <summary>
		/// Устанавливает состояние "аудио получается"
		/// </summary>
		public override int StartAudio()
		{
			// Требуемое состояние аудиопотока определяется состоянием детектора голоса (воспринимается по событию
			// SoundDetect)
			// Если камера оборудована микрофоном, то состояние определятется событиями SoundDetect и AudioMute,
			// Если камера не оборудована микрофоном делается запрос состояния аудиопотока: 
			bool hasEnableStateFromCameraRequest = false;
			// Any failure while querying the cloud type is swallowed. The flag then stays false
			// and no state request is made.
			try
			{
				// Такие камеры не получают события AudioMute, по этому делаем отдельный запрос при необходимости:
				hasEnableStateFromCameraRequest = CameraHelper.GetCloudType(this) == CloudType.PeldatroLocalServer;
			}
			catch (Exception)
			{

			}

			lock (audioLockObject)
			{
				// When a reboot is pending or in progress, the method returns before setting
				// isAudioEnabled, so the flag keeps its previous value.
				if (hasEnableStateFromCameraRequest)
				{
					// Вся цепочка вложенных методов приведет к установке флага isAudioEnabled для тех камер, 
					// у которых есть микрофон
					this.RegulateAudioOnState();
					// Если потребовалась перезагрузка ничего не делаем:
					if (_needReboot || status == ConStatus.Rebooting) return 0;
				}

				// А это нужно для случая, когда с камерой нет соединения 
				this.isAudioEnabled = true;

				// Always returns 0; the result carries no error information.
				return 0;
			}
		}
		/// <summary>
		/// Устанавливает аудио в состояние "не получается"
		/// </summary>
		/// <returns></returns>
		public override int StopAudio()
		{
			// Only clears the flag under the shared lock; no device request is made.
			lock (audioLockObject)
			{
				this.isAudioEnabled = false;
				return 0;
			}
		}
		#endregion

		/// <summary>
		/// If talk is already running, it is torn down first and rebuilt. StopOutAudio also clears
		/// isAudioEnabled, which is why incoming audio is started again below when it is off.
		/// </summary>
		public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
		{
			lock (audioLockObject)
			{
				try
				{
					// Если получение было запущено - переинициализируем получение
					if (isTalkEnabled || talkHandler != null)
					{
						StopOutAudio();
					}

					// А вот это нужно, чтобы передача инициализировалась даже если было отсутствие соединения:
					if (talkHandler == null)
					{
						talkHandler = GetTalkHandler();
					}

					if (talkHandler != null)
					{
						// Собираем уведомления об ошибках выполнения асинхронных операций
						talkHandler.SetFrameProviderFactory(frameProviderFactory);
						// Handlers are attached on every start. StopOutAudio and the error path
						// detach them before disposal, so repeated starts do not stack
						// subscriptions.
						talkHandler.AsyncError += talkHandler_AsyncError;
						talkHandler.RawFrameReceived += talkHandler_RawFrameReceived;
						talkHandler.Start(streamInfo);
					}

					// Запустить аудио, если не было запущено
					if (!isAudioEnabled) StartAudio();

					isTalkEnabled = true;
				}
				catch (TalkInitException)
				{
					// TalkInitException passes through unchanged. Any other exception first
					// detaches and disposes the handler, then is wrapped in a TalkInitException.
					throw;
				}
				catch (Exception ex)
				{
					if (talkHandler != null)
					{
						try
						{
							talkHandler.AsyncError -= talkHandler_AsyncError;
							talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
							talkHandler.Dispose();
						}
						catch { }
						finally
						{
							talkHandler = null;
						}
					}
					throw new TalkInitException(_conString, ex, false);
				}

				return 0;
			}
		}

		/// <summary>
		/// The finally block sets talkHandler to null even when disposal throws. Errors are wrapped
		/// in TalkStopException after incoming audio is stopped.
		/// </summary>
		public override int StopOutAudio()
		{
			lock (audioLockObject)
			{
				try
				{
					if (talkHandler != null)
					{
						talkHandler.AsyncError -= talkHandler_AsyncError;
						talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
						talkHandler.Dispose();
					}

					StopAudio();
					isTalkEnabled = false;
				}
				catch (Exception ex)
				{
					throw new TalkStopException(_conString, ex);
				}
				finally
				{
					talkHandler = null;
				}

				return 0;
			}
		}

		/// <summary>
		/// Errors from the talk handler's background work are forwarded to the camera's
		/// async-exception notification as TalkProcessException.
		/// </summary>
		private void talkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
		{
			OnAsyncCallException(this, new ExceptionDescription(
				"talkHandler_Error",
				new TalkProcessException(conString, e.Error))
			);
		}

		private void talkHandler_RawFrameReceived(object sender, TalkHandlerFrameEventArgs e)
		{
			// The frame is copied into a new array, so the receiver of the captured frame does not
			// share the handler's buffer.
			CapturedAudioFrame capturedFrame = new CapturedAudioFrame();
			capturedFrame.AudioData = new byte[e.Frame.Length];
			Buffer.BlockCopy(e.Frame, 0, capturedFrame.AudioData, 0, e.Frame.Length);

			OnCapitureAudioFrameRecived(this, capturedFrame);
		}

		/// <summary>
		/// Sends a "get" to textoverlay_cgi for the configured channel. A non-200 status or a body
		/// containing "Request failed" is treated as failure. Keys missing from the response keep
		/// the TextOverlay defaults.
		/// </summary>
		protected override IAMTextOverlay GetOSDConfigHardware()
		{
			HttpWebRequest webRequest = null;
			CameraResponse camResponse = null;

			IAMTextOverlay value = new TextOverlay();
			try
			{
				var urlOptions = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", _conString.HttpHost, "textoverlay_cgi", "get", _conString.channel);
				webRequest = HttpSource.GetWebRequest(urlOptions, _conString, NetworkTimeouts);

				camResponse = new CameraResponse(
					webRequest,
					null,
					0,
					true);

				if (camResponse.ResponseCode != HttpStatusCode.OK ||
					camResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new RequestFailedException(urlOptions);

				string nameValue = String.Empty;

				nameValue = "title";
				if (camResponse.BodyLines.Contains(nameValue)) value.Title = camResponse.BodyLines[nameValue].ToString();

				nameValue = "titlevalue";
				if (camResponse.BodyLines.Contains(nameValue))
				{
					// Flags arrive as numbers and are converted through byte to bool: "1" gives
					// true and "0" gives false. Non-numeric text throws and propagates to the
					// caller.
					byte BSeriesValue = Convert.ToByte(camResponse.BodyLines[nameValue].ToString());
					value.IsVisibleTitle = Convert.ToBoolean(BSeriesValue);
				}

				nameValue = "datevalue";
				if (camResponse.BodyLines.Contains(nameValue))
				{
					byte BSeriesValue = Convert.ToByte(camResponse.BodyLines[nameValue].ToString());
					value.IsVisibleDate = Convert.ToBoolean(BSeriesValue);
				}

				nameValue = "timevalue";
				if (camResponse.BodyLines.Contains(nameValue))
				{
					byte BSeriesValue = Convert.ToByte(camResponse.BodyLines[nameValue].ToString());
					value.IsVisibleTime = Convert.ToBoolean(BSeriesValue);
				}

				nameValue = "weekvalue";
				if (camResponse.BodyLines.Contains(nameValue))
				{
					byte BSeriesValue = Convert.ToByte(camResponse.BodyLines[nameValue].ToString());
					value.IsVisibleWeek = Convert.ToBoolean(BSeriesValue);
				}

				nameValue = "bitratevalue";
				if (camResponse.BodyLines.Contains(nameValue))
				{
					byte BSeriesValue = Convert.ToByte(camResponse.BodyLines[nameValue].ToString());
					value.IsVisibleBitrate = Convert.ToBoolean(BSeriesValue);
				}

				nameValue = "color";
				if (camResponse.BodyLines.Contains(nameValue)) value.Color = Convert.ToByte(camResponse.BodyLines[nameValue]);
			}
			catch (Exception ex)
			{
				// The pending request is aborted before the exception is rethrown.
				if (webRequest != null)
					webRequest.Abort(camResponse);
				throw ex;
			}

			return value;
		}

		/// <summary>
		/// Adds to the "set" URL only the fields that the model's TextOverlayStandart supports.
		/// Booleans are sent as 0 or 1, and a null title is sent as empty.
		/// </summary>
		protected override HHERR_CODE SetOSDConfigHardware(IAMTextOverlay value)
		{
			HttpWebRequest webRequest = null;
			CameraResponse camResponse = null;
			HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;

			try
			{
				var urlSetOption = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", _conString.HttpHost, "textoverlay_cgi", "set", _conString.channel);
				var textoverlayStandart = TextOverlayStandart.Distribute(_camModel, "");

				if (textoverlayStandart.TitleSupported)
				{
					// The title is percent-escaped, so "Gate 1" is sent as "Gate%201".
					urlSetOption += string.Format("&Title={0}", Uri.EscapeDataString(value.Title ?? string.Empty));
				}

				if (textoverlayStandart.IsVisibleTitleSupported)
				{
					urlSetOption += string.Format("&TitleValue={0}", Convert.ToByte(value.IsVisibleTitle));
				}

				if (textoverlayStandart.IsVisibleDateSupported)
				{
					urlSetOption += string.Format("&DateValue={0}", Convert.ToByte(value.IsVisibleDate));
				}

				if (textoverlayStandart.IsVisibleTimeSupported)
				{
					urlSetOption += string.Format("&TimeValue={0}", Convert.ToByte(value.IsVisibleTime));
				}

				if (textoverlayStandart.IsVisibleWeekSupported)
				{
					urlSetOption += string.Format("&WeekValue={0}", Convert.ToByte(value.IsVisibleWeek));
				}

				if (textoverlayStandart.IsVisibleBitrateSupported)
				{
					urlSetOption += string.Format("&BitrateValue={0}", Convert.ToByte(value.IsVisibleBitrate));
				}

				if (textoverlayStandart.ColorSupported)
				{
					urlSetOption += string.Format("&Color={0}", value.Color);
				}

				webRequest = HttpSource.GetWebRequest(urlSetOption, _conString, NetworkTimeouts);

				camResponse = new CameraResponse(
					webRequest,
					null,
					0,
					true);

				if (camResponse.ResponseCode != HttpStatusCode.OK ||
					camResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new RequestFailedException(urlSetOption);
			}
			catch (Exception ex)
			{
				if (webRequest != null)
					webRequest.Abort(camResponse);
				throw ex;
			}

			// Returns HHERR_NOERROR whenever no exception was thrown.
			return ret;
		}

		/// <summary>
		/// Without video-in support it returns an empty collection and makes no request. Otherwise
		/// one videocoding_cgi response fills a profile for each key in AvaliableKeys.
		/// </summary>
		protected override DeviceProfiles GetAvaliableProfiles()
		{
			HttpWebRequest webRequest = null;
			CameraResponse camResponse = null;

			DeviceProfiles avaliableProfiles = new DeviceProfiles(this.conString, this.preferredProfileSearchParams);

			if (CamSupportFunctions.VideoInSupported)
			{
				try
				{
					var urlOptions = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", _conString.HttpHost, "videocoding_cgi", "get", _conString.channel);
					webRequest = HttpSource.GetWebRequest(urlOptions, _conString, NetworkTimeouts);

					camResponse = new CameraResponse(
						webRequest,
						_conString,
						0,
						true);

					if (camResponse.ResponseCode != HttpStatusCode.OK ||
						camResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
						throw new RequestFailedException(urlOptions);

					foreach (string key in AvaliableKeys)
					{
						BSeriesProfile prof = new BSeriesProfile(key);
						prof.CreateProfile(camResponse.BodyLines);
						// The RTSP URI is built from the support functions' pattern, with the
						// channel and the profile key.
						prof.Uri = string.Format(this.CamSupportFunctions.RtspUriPattern, _conString.channel, key);
						avaliableProfiles.Add(prof);
					}


					// Stamped only after every profile has been added, so a failed load leaves the
					// previous timestamp in place.
					lastTimeRefreshAvailableProfiles = DateTime.Now;
				}
				catch (ThreadAbortException) { }
				catch (Exception ex)
				{
					if (webRequest != null)
						webRequest.Abort(camResponse);
					// The request is aborted and the error is wrapped with the method name.
					throw new CameraParamsReceptionException(_conString, "GetAvaliableProfiles", ex);
				}
			}

			return avaliableProfiles;
		}
		
		/// <summary>
		/// Does nothing while no profiles have been loaded. Otherwise it reloads once the cached
		/// list is older than intervalUpdateSettingsCache.
		/// </summary>
		public virtual void RefreshByIntervalAvailableProfiles()
		{
			if (this.profiles != null)
			{

				// Если профили были получены не позднее установленного интервала назад - выходим.
				if ((DateTime.Now - lastTimeRefreshAvailableProfiles).TotalSeconds <= intervalUpdateSettingsCache)
					return;

				// Обновление кэша настроек публикации камеры
				this.profiles = this.GetAvaliableProfiles();
				// Current is cleared because it would still point at an object from the replaced
				// collection.
				this.profiles.Current = null;
			}
		}

		/// <summary>
		/// Returns the options of the profile whose key matches the connection's profile key. If no
		/// profile matches, a fresh default BSeriesVideoOptions is returned.
		/// </summary>
		public override IAMVideoOptions GetVideoConfig()
		{
			BSeriesVideoOptions videoOptions = new BSeriesVideoOptions();
			try
			{
				// Обновление кэша настроек публикации камеры				
				RefreshByIntervalAvailableProfiles();

				foreach (BSeriesProfile prof in Profiles)
				{
					if (prof.ProfileKey == _conString.ProfileKey)
					{
						videoOptions = prof.ProfileOptions;
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, "GetVideoConfig", ex);
			}

			return (IAMVideoOptions)videoOptions;
		}

		
		/// <summary>
		/// Requires administrator rights. Sends one videocoding_cgi "set" for the connection's
		/// profile, containing only the parameters its VideoCodingStandart marks as supported.
		/// </summary>
		public override HHERR_CODE SetVideoConfig(IAMVideoOptions value)
		{
			if (value == null)
				throw new ArgumentNullException();

			// ПРОВЕРКА ПРАВ В КАМЕРЕ
			CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

			BSeriesVideoOptions videoOptions = (BSeriesVideoOptions)value;

			HttpWebRequest webRequest = null;
			CameraResponse camResponse = null;

			HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;

			try
			{
				// The device numbers streams from 1, so profile key "0" produces suffixes such as
				// "&EncType1=H.264".
				string subtype = (Convert.ToInt32(_conString.ProfileKey) + 1).ToString();
				var urlOptions = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", _conString.HttpHost,
					"videocoding_cgi", "set", _conString.channel);

				TVSystem TVSystem = GetTVSystem();

				var videoStandart = VideoCodingStandart.Distribute(_camModel, TVSystem, Convert.ToUInt32(_conString.ProfileKey), null, this.FirmwareVersion as BSeriesFirmwareVersion);

				//Если на профиле поддерживается только одно видеоформат нет необходимости выставлять и его
				if (videoStandart.VideoFormatSupported)
				{
					// A format other than MJPEG or H264 adds no EncType parameter.
					switch (videoOptions.VideoFormat)
					{
						case StreamFormat.MJPEG:
							urlOptions += string.Format("&EncType{0}={1}", subtype, "MJPEG");
							break;
						case StreamFormat.H264:
							urlOptions += string.Format("&EncType{0}={1}", subtype, "H.264");
							break;
					}
				}

				if (videoStandart.ResolutionSupported)
				{
					// The device expects '*' as the separator, so "1920x1080" is sent as
					// "1920*1080".
					urlOptions += string.Format("&Resolution{0}={1}", subtype, videoOptions.ResolutionRepresentation.Replace('x', '*'));
				}

				if (videoStandart.RateControlSupported)
				{
					switch (videoOptions.RateControl)
					{
						case RateControl.VBR:
							urlOptions += string.Format("&BitflowType{0}={1}", subtype, "VBR");
							break;
						case RateControl.CBR:
							urlOptions += string.Format("&BitflowType{0}={1}", subtype, "CBR");
							break;
					}
				}

				if (videoStandart.KeyIntervalSupported)
				{
					urlOptions += string.Format("&KeyInterval{0}={1}", subtype, videoOptions.KeyInterval);
				}

				if (videoStandart.BitrateSupported)
				{
					urlOptions += string.Format("&NormalBitrate{0}={1}", subtype, videoOptions.Bitrate);
				}

				if (videoStandart.FramerateSupported)
				{
					urlOptions += string.Format("&FrameRate{0}={1}", subtype, videoOptions.FrameRate);
				}

				if (videoStandart.QualitySupported)
				{
					// Quality is offset by one: a stored Quality of 0 is sent as ImageQuality=1.
					urlOptions += string.Format("&ImageQuality{0}={1}", subtype, videoOptions.Quality + 1);
				}

				webRequest = HttpSource.GetWebRequest(urlOptions, _conString, NetworkTimeouts);

				camResponse = new CameraResponse(
					webRequest,
					null,
					0,
					true);

				// Обнуляем intervalUpdateSettingsCache для того, чтобы при следующем запросе обновились настройки
				lastTimeRefreshAvailableProfiles = DateTime.MinValue;

				if (camResponse.ResponseCode != HttpStatusCode.OK ||
					camResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new RequestFailedException(urlOptions);

				// Обновление настроек видеопрофиля
				if (Profiles.Current != null)
				{
					((BSeriesProfile)Profiles.Current).ProfileOptions = (BSeriesVideoOptions)videoOptions.Clone();
				}

				// Subscribers are notified with the options that were sent.
				SendCameraSettingsChanged(videoOptions);

				// проверим, идет ли перезагрузка 
				bool isDeviceRebooting = (camResponse.BodyLinesStr.IndexOf("Device is rebooting") >= 0);

				// Waits only when the caller asked for it, the device reports a reboot, and the
				// connection is Reconnect or Connected. _needReboot stays set for the duration of
				// the blocking wait.
				if (IsWaitCompleteRebootDevice && isDeviceRebooting && this.status.In(ConStatus.Reconnect, ConStatus.Connected))
				{
					// Ожидаем перезагрузки

					// Флаг, которым управляется какие уведомления будут отправляться модулю событий.
					// Установленный в true, означает, что сейчас идет перезагрузка устройства, по этому уведомления
					// (что еще хуже, и ДА и НЕТ) о недоступности будут игнориться, плюс к тому вернется AckResult = 7
					_needReboot = true;
					DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
					_needReboot = false;
				}
			}
			catch (ThreadAbortException)
			{
				// A thread abort is reported as HHNET_COM_ERROR instead of an exception.
				ret = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (Exception ex)
			{
				if (webRequest != null)
					webRequest.Abort(camResponse);
				throw new CameraParamsSetException(_conString, "SetVideoConfig", ex);
			}

			return ret;
		}

		/// <summary>
		/// Same rules as SetVideoConfig, but all profiles go into one request, each with its own
		/// suffix. Keys "0" and "1" give EncType1 and EncType2 in the same URL. The cache is
		/// patched in place rather than invalidated.
		/// </summary>
		protected HHERR_CODE SetVideoConfigAll(DeviceProfiles value)
		{
			if (value == null)
				throw new ArgumentNullException("opt");

			// ПРОВЕРКА ПРАВ В КАМЕРЕ
			CheckSecurityLevel(
				sl => sl == UserSecurityLevelType.Administrator,
				true);

			HttpWebRequest webRequest = null;
			CameraResponse camResponse = null;

			HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;

			try
			{
				var urlOptions = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}", _conString.HttpHost,
					"videocoding_cgi", "set", _conString.channel);

				TVSystem TVSystem = GetTVSystem();

				foreach (BSeriesProfile prof in value)
				{
					string subtype = (Convert.ToInt32(prof.ProfileKey) + 1).ToString();
					BSeriesVideoOptions videoOptions = prof.ProfileOptions;

					var videoStandart = VideoCodingStandart.Distribute(_camModel, TVSystem, Convert.ToUInt32(prof.ProfileKey), null, this.FirmwareVersion as BSeriesFirmwareVersion);

					if (videoStandart.VideoFormatSupported)
					{
						switch (videoOptions.VideoFormat)
						{
							case StreamFormat.MJPEG:
								urlOptions += string.Format("&EncType{0}={1}", subtype, "MJPEG");
								break;
							case StreamFormat.H264:
								urlOptions += string.Format("&EncType{0}={1}", subtype, "H.264");
								break;
						}
					}

					if (videoStandart.ResolutionSupported)
					{
						urlOptions += string.Format("&Resolution{0}={1}", subtype, videoOptions.ResolutionRepresentation.Replace('x', '*'));
					}

					if (videoStandart.RateControlSupported)
					{
						switch (videoOptions.RateControl)
						{
							case RateControl.VBR:
								urlOptions += string.Format("&BitflowType{0}={1}", subtype, "VBR");
								break;
							case RateControl.CBR:
								urlOptions += string.Format("&BitflowType{0}={1}", subtype, "CBR");
								break;
						}
					}

					if (videoStandart.KeyIntervalSupported)
					{
						urlOptions += string.Format("&KeyInterval{0}={1}", subtype, videoOptions.KeyInterval);
					}

					if (videoStandart.BitrateSupported)
					{
						urlOptions += string.Format("&NormalBitrate{0}={1}", subtype, videoOptions.Bitrate);
					}

					if (videoStandart.FramerateSupported)
					{
						urlOptions += string.Format("&FrameRate{0}={1}", subtype, videoOptions.FrameRate);
					}

					if (videoStandart.QualitySupported)
					{
						urlOptions += string.Format("&ImageQuality{0}={1}", subtype, videoOptions.Quality + 1);
					}
				}

				webRequest = HttpSource.GetWebRequest(urlOptions, _conString, NetworkTimeouts);

				camResponse = new CameraResponse(
					webRequest,
					null,
					0,
					true);

				if (camResponse.ResponseCode != HttpStatusCode.OK ||
					camResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new RequestFailedException(urlOptions);

				// Обновление настроек видеопрофилей в кеше
				UpdateProfileOptionsInAvailableProfiles(value);

				if (Profiles.Current != null)
				{
					// Only the current profile's options are announced, and only when a current
					// profile is set.
					SendCameraSettingsChanged(((BSeriesProfile)Profiles.Current).ProfileOptions);
				}

				// Проверим, идет ли перезагрузка 
				bool isDeviceRebooting = (camResponse.BodyLinesStr.IndexOf("Device is rebooting") >= 0);

				if (IsWaitCompleteRebootDevice && isDeviceRebooting && this.status.In(ConStatus.Reconnect, ConStatus.Connected))
				{
					// Ожидаем перезагрузки

					// Флаг, которым управляется какие уведомления будут отправляться модулю событий.
					// Установленный в true, означает, что сейчас идет перезагрузка устройства, по этому уведомления
					// (что еще хуже, и ДА и НЕТ) о недоступности будут игнориться, плюс к тому вернется AckResult = 7
					_needReboot = true;
					DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
					_needReboot = false;
				}
			}
			catch (ThreadAbortException)
			{
				ret = HHERR_CODE.HHNET_COM_ERROR;
			}
			catch (Exception ex)
			{
				if (webRequest != null)
					webRequest.Abort(camResponse);
				throw new CameraParamsSetException(_conString, "SetVideoConfigAll", ex);
			}

			return ret;
		}

		/// <summary>
		/// Copies clones of the new options into cached profiles with the same key. Cached keys
		/// absent from newProfiles, and entries with null options, are left as they are.
		/// </summary>
		private void UpdateProfileOptionsInAvailableProfiles(DeviceProfiles newProfiles)
		{
			if ((profiles == null) || (newProfiles == null))
				return;

			foreach (BSeriesProfile cachedprofile in profiles)
			{
				foreach (BSeriesProfile prof in newProfiles)
				{
					if (cachedprofile.ProfileKey == prof.ProfileKey && prof.ProfileOptions != null)
					{
						cachedprofile.ProfileOptions = (BSeriesVideoOptions)prof.ProfileOptions.Clone();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Options are filled in two stages, and each stage receives and returns the object built
		/// so far. Other errors are wrapped in CameraParamsReceptionException.
		/// </summary>
		public override IAMImageOptions GetImageOptions()
		{
			BSeriesImageOptions imageOptions = new BSeriesImageOptions();
			try
			{
				imageOptions = GetImageBaseOptions(imageOptions);

				imageOptions = GetImageOtherOptions(imageOptions);
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, "GetImageOptions", ex);
			}

			return imageOptions;
		}
	}
}
