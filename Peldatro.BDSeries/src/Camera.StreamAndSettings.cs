/*
 * Partial class of the BD-series camera that runs the live stream, reads and writes video, image
 * and network parameters, finds the user's access level, sets the audio duplex mode, subscribes to
 * alarms, shares parameters with other cameras of the same device, and builds the PTZ controller.
 * GetVideoStream creates an RTSP or HTTP source from the current profile URI and sends its frames
 * through NewFrameReceived. CameraSourceDisconnect is the one teardown path, used by
 * CloseVideoStream, Disconnect and the stream error path. Settings are read with
 * param.cgi?action=list into lookups keyed by lowercase root.* names, and written with
 * param.cgi?action=update requests built from changed values. Every setter checks for
 * Administrator level first, and currentSettings changes only after the device request returns
 * without error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BDSeries
{
	/// <summary>
	/// Видео, изображение, сеть, поток и PTZ камеры BD серии
	/// </summary>
	public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
	{
		#region Поток видео

		/// <summary>
		/// The stream lock is awaited for at most 10 seconds; on timeout the method throws rather
		/// than blocking. While reconnecting it reports no access rights. If a source already
		/// exists it returns success without doing anything, so repeated calls start only one
		/// source.
		/// </summary>
		public override HHERR_CODE GetVideoStream()
		{
			HHERR_CODE err = HHERR_CODE.HHERR_NOERROR;
			bool taken = Monitor.TryEnter(videoStreamLockObject, 10000);
			if (!taken)
				throw new CameraStreamReceivingException(conString, new TimeoutException());
			try
			{
				// The Reconnect check comes before the source check, so a caller gets the
				// no-access code during a reconnect even if an old source object still exists.
				if (status == ConStatus.Reconnect)
					return HHERR_CODE.HHERR_NOACCESSRIGHTS;
				if (cameraSource != null)
					return err;
				// Only Connected status gets past this point; Error, Reconnect and other states
				// never open a stream.
				if (status != ConStatus.Connected)
					throw new GetVideoStreamFromUnconnectedDeviceException(conString);

				StreamInfo streamInfo = currentSettings.StreamInfo;
				// The current profile's URI is the stream path; when there is no profile or its
				// URI is empty, the path is "jpeg" for MJPEG and "h264" for any other format.
				string uri = Profiles?.Current?.Uri;
				if (string.IsNullOrEmpty(uri))
					uri = currentSettings.VideoFormat == StreamFormat.MJPEG ? "jpeg" : "h264";

				// For RTSP the stream port is replaced by the configured RTSP port, so a changed
				// RTSP port needs the reconnect that the setters request through NeedReconnect.
				if (isRTSPUsed)
				{
					// RTSP на порту root.Network.RTSP.Port, путь - Uri текущего профиля
					streamInfo.Port = currentSettings.RtspPort;
					cameraSource = new RTSPSource(uri, _conString, streamInfo);
				}
				else
					cameraSource = new HttpSource(uri, _conString, streamInfo);

				// Both handlers are attached before Start, so the first frames and state changes
				// raised by the new source are delivered.
				cameraSource.NewFrame += NewFrameReceived;
				cameraSource.CameraStreamStateChanged += CameraStreamStateChanged;
				// Frame counters are reset before Start, so the statistics of the new source start
				// from zero.
				streamInfo.InitCounts();
				cameraSource.Start();
				isReconnecting = false;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception exc)
			{
				// On failure the status becomes Error and any half-built source is torn down.
				// Errors from that teardown are swallowed so that the original failure is the one
				// wrapped and thrown.
				status = ConStatus.Error;
				try { CameraSourceDisconnect(); }
				catch { }
				throw new CameraStreamReceivingException(conString, exc);
			}
			finally
			{
				if (taken) Monitor.Exit(videoStreamLockObject);
			}
			return err;
		}

		/// <summary>
		/// Audio frames are dropped unless listening or talk is on. Video frames always pass.
		/// Handler failures are rethrown wrapped with the connection string.
		/// </summary>
		private void NewFrameReceived(object sender, StreamFrame frame)
		{
			if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled)
				return;
			try
			{
				OnFrameRecived(this, frame);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception exc)
			{
				throw new FrameReceivingException(_conString, exc);
			}
		}

		/// <summary>
		/// Runs under its own lock. A null source returns at once, so repeated calls do nothing.
		/// isSourceDisconnected is true only while teardown runs. Handlers are removed before the
		/// stop signal, so frames raised while the source is stopping reach no subscriber.
		/// </summary>
		private void CameraSourceDisconnect()
		{
			lock (cameraSourceDiscLockObj)
			{
				if (cameraSource == null)
					return;
				isSourceDisconnected = true;
				cameraSource.NewFrame -= NewFrameReceived;
				cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
				cameraSource.SignalToStop();
				cameraSource.Dispose();
				cameraSource = null;
				isSourceDisconnected = false;
			}
		}

		public override void CloseVideoStream()
		{
			CameraSourceDisconnect();
		}

		/// <summary>
		/// Tries to connect first when the camera is not connected. The player gets audio when
		/// listening or talking is on, and crop when the Crop flag is set in the crop mask.
		/// </summary>
		public override Player.IAMPlayer GetVideoPlayer()
		{
			if (status != ConStatus.Connected && Connect() != HHERR_CODE.HHERR_NOERROR)
				throw new NotConnectedCameraUsedException();
			try
			{
				return new Player.GroundPlayer(_conString, currentSettings.StreamInfo, IsAudioOn || IsTalkOn,
					(SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop, curTextOverlay);
			}
			catch (Player.VideoPlayerInitException)
			{
				// A player init exception is rethrown unchanged, so it is not wrapped a second
				// time by the catch below.
				throw;
			}
			catch (Exception ex)
			{
				throw new Player.VideoPlayerInitException(_conString, ex);
			}
		}

		protected override void CameraStreamStateChanged(StreamState state, string note)
		{
			base.CameraStreamStateChanged(state, note);
			// The state is stored after base handling, so VideoStreamState shows the latest state
			// only once base subscribers have been notified.
			VideoStreamState = state;
		}

		public override HHERR_CODE Disconnect()
		{
			// The stream is stopped before the base disconnect. The PTZ controller and its checked
			// flag are cleared, so the next BD_PTZ_Controller access queries the device again.
			CameraSourceDisconnect();
			HHERR_CODE result = base.Disconnect();
			bd_PTZ_Controller = null;
			isPTZChecked = false;
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes a second Dispose do nothing. The alarm listener is released
			// only on explicit disposal, but base disposal always runs.
			if (disposed)
				return;
			disposed = true;
			if (disposing)
			{
				AlarmDisconnect();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Настройки видео

		/// <summary>
		/// Разбор ответа param.cgi?action=list (группы root.X.Y=value) в текущие настройки видео и звука
		/// </summary>
		private void ExtractVideoConfig(CameraResponse response)
		{
			Hashtable values = response.BodyLines;
			try
			{
				// Settings are reinitialised from this camera before parsing, so parameters
				// missing from the response keep their initial values and not values from an
				// earlier read.
				currentSettings.Init(this);

				if (values.ContainsKey(detectedTypeKey))
				{
					currentSettings.TVSystemStr = values[detectedTypeKey].ToString();
					currentSettings.BDVideoSettings.TVSystem = BDSettingsContainer.ParseTVSystem(currentSettings.TVSystemStr);
				}

				if (currentSettings.BDAudioSettings != null)
					currentSettings.BDAudioSettings.ParseDeviceResponse(values);

				// When the profile type is unknown, it is looked up in the model description by
				// firmware and model, with None as the default.
				if (currentSettings.BDVideoSettings.ProfileType == ProfileManagement.None)
				{
					currentSettings.BDVideoSettings.ProfileType = XmlParser.Instance.GetEnumCamInfo(FirmwareVersion, CamModel, ProfileManagement.None);
				}
				// Profiles are rebuilt from the same response, and the block below then copies the
				// current profile's values into the flat settings.
				RefreshAvailableProfiles(currentSettings.BDVideoSettings.ProfileType, values);

				if (Profiles?.Current is BDProfileInfo current)
				{
					currentSettings.StreamInfo.VideoFormat = current.VideoFormat;
					currentSettings.StreamInfo.Fps = current.FrameRate;
					currentSettings.MaxFramerate = current.MaxFramerate;
					currentSettings.Resolution.CopyValues(current.Resolution);
					// The bitrate is stored in the field for its codec; an MJPEG profile stores
					// only its Q factor.
					if (current.VideoFormat == StreamFormat.H264)
						currentSettings.Bitrate_H264 = (uint)current.Bitrate;
					else if (current.VideoFormat == StreamFormat.MPEG4)
						currentSettings.Bitrate_MPEG4 = (uint)current.Bitrate;
					currentSettings.MjpegQFactor = current.MjpegQFactor;
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, "VideoConfig", ex, "");
			}
		}

		/// <summary>
		/// Запись изменённых настроек видео (профили, звук) одним запросом param.cgi?action=update
		/// </summary>
		private void SetVideoSettings(BDSettingsContainer settings)
		{
			if (securityLevel < UserSecurityLevelType.Administrator)
				throw new PermissionRestrictionException(_conString, securityLevel);
			try
			{
				var request = new StringBuilder();
				if (Profiles != null && Profiles.EditingProfiles != null)
				{
					// The request builder depends on how the device manages profiles: XML profiles
					// or HTML form profiles.
					StringBuilder profilesRequest = settings.BDVideoSettings.ProfileType == ProfileManagement.XmlProfiles
						? GetRequestStr_XmlProfiles()
						: GetRequestStr_HtmlProfiles();
					request.Append(profilesRequest);
				}
				// The port is sent only when it is positive and different. NeedReconnect is set
				// because an RTSP stream opens on this port.
				if (settings.RtspPort != currentSettings.RtspPort && settings.RtspPort > 0)
				{
					request.Append("&Network.RTSP.Port=" + settings.RtspPort);
					NeedReconnect = true;
				}
				if (settings.BDAudioSettings != null)
					request.Append(settings.BDAudioSettings.GetRequestString());

				// When nothing changed, no request is sent and currentSettings stays the same
				// object.
				if (request.Length == 0)
					return;
				string url = request.ToString();
				// Profile builders may return a complete /cgi-bin/ path. Otherwise the update
				// prefix is added, for example "&Network.RTSP.Port=554" becomes
				// "/cgi-bin/admin/param.cgi?action=update&Network.RTSP.Port=554".
				if (!url.StartsWith("/cgi-bin/"))
					url = "/cgi-bin/admin/param.cgi?action=update" + url;
				HttpSource.GetCameraResponse(url, conString, NetworkTimeouts);

				// Changes are accepted and the container becomes currentSettings only after the
				// device call returns. A failure leaves the old settings in place.
				settings.AcceptChanges();
				currentSettings = settings;
				if (Profiles != null && Profiles.EditingProfiles != null)
					RefreshAvailableProfiles(currentSettings.BDVideoSettings.ProfileType);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, "VideoSettings", ex);
			}
		}

		/// <summary>
		/// Any object that is neither container type is ignored without error.
		/// </summary>
		public override void ConfigureVideo(object settings)
		{
			if (settings is BDSettingsContainer container)
				SetVideoSettings(container);
			else if (settings is IAMVideoOptions options)
				SetVideoConfig(options);
		}

		/// <summary>
		/// Snapshot of the current settings. GetImageOptions makes its own network request, so this
		/// method can block and can throw a parameter reception exception.
		/// </summary>
		public override IAMVideoOptions GetVideoConfig()
		{
			var options = new BDSeriesVideoOptions
			{
				ConString = _conString,
				CamModel = CamModel,
				FwVersion = FirmwareVersion?.ToString(),
				StreamInfo = currentSettings.StreamInfo,
				VideoFormat = currentSettings.VideoFormat,
				RtspPort = currentSettings.RtspPort,
				RtspEnabled = isRTSPUsed,
				Bitrate_H264 = currentSettings.Bitrate_H264,
				Bitrate_MPEG4 = currentSettings.Bitrate_MPEG4,
				MjpegQFactor = currentSettings.MjpegQFactor,
				FrameSkip_H264 = currentSettings.FrameSkip_H264,
				FrameSkip_MJPEG = currentSettings.FrameSkip_MJPEG,
				FrameSkip_MPEG4 = currentSettings.FrameSkip_MPEG4,
				RateControl = currentSettings.RateControl,
				ImageOptions = (BDSeriesImageOptions)GetImageOptions()
			};
			if (currentSettings.Resolution != null)
			{
				options.ResolutionWidth = currentSettings.Resolution.Width;
				options.ResolutionHeight = currentSettings.Resolution.Height;
			}
			options.TVSystem = currentSettings.BDVideoSettings.TVSystem;
			return options;
		}

		/// <summary>
		/// Options of any other type are ignored and success is returned.
		/// </summary>
		public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
		{
			if (securityLevel < UserSecurityLevelType.Administrator)
				throw new PermissionRestrictionException(_conString, securityLevel);
			var options = opt as BDSeriesVideoOptions;
			if (options == null)
				return HHERR_CODE.HHERR_NOERROR;
			try
			{
				var request = new StringBuilder("/cgi-bin/admin/param.cgi?action=update");
				// The length of the base URL is kept so that "nothing appended" can be detected
				// below without sending an empty update.
				int length = request.Length;
				if (options.RtspPort > 0 && options.RtspPort != currentSettings.RtspPort)
				{
					request.Append("&Network.RTSP.Port=" + options.RtspPort);
					NeedReconnect = true;
				}
				// Each value is sent only when it is positive and differs from the stored one, so
				// a zero never reaches the device.
				if (options.Bitrate_H264 != currentSettings.Bitrate_H264 && options.Bitrate_H264 > 0)
					request.Append("&Image.I0.Appearance.H264Bitrate=" + options.Bitrate_H264);
				if (options.Bitrate_MPEG4 != currentSettings.Bitrate_MPEG4 && options.Bitrate_MPEG4 > 0)
					request.Append("&Image.I0.Appearance.Mpeg4Bitrate=" + options.Bitrate_MPEG4);
				if (options.MjpegQFactor != currentSettings.MjpegQFactor && options.MjpegQFactor > 0)
					request.Append("&Image.I0.Appearance.MjpegQfactor=" + options.MjpegQFactor);
				if (request.Length == length)
					return HHERR_CODE.HHERR_NOERROR;

				HttpSource.GetCameraResponse(request.ToString(), conString, NetworkTimeouts);
				// A zero port leaves the stored RTSP port unchanged. The bitrate and Q factor
				// fields are copied as given in the options.
				currentSettings.RtspPort = options.RtspPort > 0 ? options.RtspPort : currentSettings.RtspPort;
				currentSettings.Bitrate_H264 = options.Bitrate_H264;
				currentSettings.Bitrate_MPEG4 = options.Bitrate_MPEG4;
				currentSettings.MjpegQFactor = options.MjpegQFactor;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Unlike SetVideoSettings, failures are published and returned as a communication
				// error code rather than thrown.
				ExceptionManager.Publish(new CameraParamsSetException(conString, "VideoConfig", ex));
				return HHERR_CODE.HHNET_COM_ERROR;
			}
			return HHERR_CODE.HHERR_NOERROR;
		}

		/// <summary>
		/// Модели, у которых 1920x1080 идёт не быстрее 25 кадров/с (описание моделей xml\modelInfo.xml)
		/// </summary>
		internal static bool Is25fpsOn1920x1080(string camModel)
		{
			// An empty model returns false without consulting the model description.
			return !string.IsNullOrEmpty(camModel) && XmlParser.Instance.GetBoolean(camModel, "Is25fpsOn1920x1080");
		}

		/// <summary>
		/// Режим размытых границ кадра: сетка детектора движения уменьшается вместе с разрешением
		/// </summary>
		private bool IsVariableFrameBoundaries()
		{
			return XmlParser.Instance.GetBoolean(CamModel, "IsVariableFrameBoundaries");
		}

		#endregion

		#region Изображение

		private void GetImageSettings()
		{
			// One request lists the sensor, appearance and video groups together; the image
			// settings object parses all three from the same lines.
			CameraResponse response = HttpSource.GetCameraResponse(
				"/cgi-bin/admin/param.cgi?action=list&group=ImageSource.I0.Sensor&group=Image.I0.Appearance&group=ImageSource.I0.Video",
				conString, NetworkTimeouts);
			currentSettings.ImageSettings.ParseDeviceResponse(response.BodyLines);
		}

		private void SetImageSettings(BDSeriesImageSettings settings)
		{
			if (securityLevel < UserSecurityLevelType.Administrator)
				throw new PermissionRestrictionException(_conString, securityLevel);
			// An empty or null request string means nothing changed, so no request is sent.
			StringBuilder request = settings.GetRequestString();
			if (request == null || request.Length == 0)
				return;
			try
			{
				HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update" + request, conString, NetworkTimeouts);
				settings.AcceptChanges();
				// When the saved object is not the one held in currentSettings, the stored copy is
				// re-read from the device so it matches what was written.
				if (!ReferenceEquals(settings, currentSettings.ImageSettings))
					GetImageSettings();
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, "ImageSettings", ex);
			}
		}

		protected override void SaveImageSettings(object settings)
		{
			if (settings is BDSeriesImageSettings imageSettings)
				SetImageSettings(imageSettings);
			else
				base.SaveImageSettings(settings);
		}

		/// <summary>
		/// Any brightness, colour level, contrast, sharpness or hue value that is missing or not a
		/// byte becomes 0 through ReadByte. A thread abort returns null.
		/// </summary>
		public override IAMImageOptions GetImageOptions()
		{
			try
			{
				CameraResponse response = HttpSource.GetCameraResponse(
					"/cgi-bin/admin/param.cgi?action=list&group=ImageSource.I0.Sensor", conString, NetworkTimeouts);
				Hashtable values = response.BodyLines;
				var options = new BDSeriesImageOptions(
					ReadByte(values, "root.imagesource.i0.sensor.brightness"),
					ReadByte(values, "root.imagesource.i0.sensor.colorlevel"),
					ReadByte(values, "root.imagesource.i0.sensor.contrast"),
					ReadByte(values, "root.imagesource.i0.sensor.sharpness"));
				options.Hue = ReadByte(values, "root.imagesource.i0.sensor.hue");
				return options;
			}
			catch (ThreadAbortException)
			{
				return null;
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, "ImageOptions", ex, "");
			}
		}

		public override void SetImageOptions(IAMImageOptions opt)
		{
			if (securityLevel < UserSecurityLevelType.Administrator)
				throw new PermissionRestrictionException(_conString, securityLevel);
			var options = opt as BDSeriesImageOptions;
			if (options == null)
				return;
			try
			{
				// All five values are sent on every call, whether or not they changed.
				HttpSource.GetCameraResponse(string.Format(
					"/cgi-bin/admin/param.cgi?action=update&ImageSource.I0.Sensor.Brightness={0}&ImageSource.I0.Sensor.ColorLevel={1}&ImageSource.I0.Sensor.Contrast={2}&ImageSource.I0.Sensor.Sharpness={3}&ImageSource.I0.Sensor.Hue={4}",
					options.Brightness, options.ColorLevel, options.Contrast, options.Sharpness, options.Hue), conString, NetworkTimeouts);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, "ImageOptions", ex);
			}
		}

		/// <summary>
		/// Возврат настроек изображения к заводским (значения из описания модели DefaultImageSet)
		/// </summary>
		public override IAMImageOptions SetDefaultImageSet()
		{
			// Each value starts at 50. The model's default string holds name=value entries
			// separated by ',' or ';'. Entries without exactly one '=', values that are not a
			// byte, and unknown names are skipped. For example "brightness=60;hue=40" gives
			// brightness 60, hue 40 and 50 for the rest. An empty string gives all 50.
			string defaults = XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.DefaultImageSet, "");
			var options = new BDSeriesImageOptions(50, 50, 50, 50) { Hue = 50 };
			foreach (string pair in defaults.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split('=');
				byte value;
				if (parts.Length != 2 || !byte.TryParse(parts[1].Trim(), out value))
					continue;
				switch (parts[0].Trim().ToLowerInvariant())
				{
					case "brightness": options.Brightness = value; break;
					case "colorlevel": options.ColorLevel = value; break;
					case "contrast": options.Contrast = value; break;
					case "sharpness": options.Sharpness = value; break;
					case "hue": options.Hue = value; break;
				}
			}
			// The defaults are written to the device before they are returned, so a write failure
			// throws and nothing is returned.
			SetImageOptions(options);
			return options;
		}

		private static byte ReadByte(Hashtable values, string key)
		{
			byte result;
			// A missing key or a value outside 0–255 gives 0; for example "300" fails byte parsing
			// and reads as 0.
			return values.ContainsKey(key) && byte.TryParse(values[key].ToString(), out result) ? result : (byte)0;
		}

		#endregion

		#region Сеть

		public override IAMNetworkOptions GetNetworkConfig()
		{
			try
			{
				CameraResponse response = HttpSource.GetCameraResponse(
					"/cgi-bin/admin/param.cgi?action=list&group=Network", conString, NetworkTimeouts);
				Hashtable values = response.BodyLines;
				// Missing keys read as an empty string, so flags compare false and address fields
				// come back empty instead of throwing.
				Func<string, string> read = key => values.ContainsKey(key) ? values[key].ToString() : string.Empty;

				var options = new NetworkOptions
				{
					DHCPOn = read("root.network.bootproto") == "dhcp",
					IP = read("root.network.eth0.ipaddress"),
					Subnet = read("root.network.eth0.subnetmask"),
					Gateway = read("root.network.defaultrouter"),
					DNS = read("root.network.resolver.nameserver1"),
					DNS2 = read("root.network.resolver.nameserver2"),
					PPPOEOn = read("root.network.pppoe.enabled") == cYes,
					PPPOELogin = read("root.network.pppoe.username"),
					PPPOEPwd = read("root.network.pppoe.password"),
					PPPOEIP = read("root.network.pppoe.ipaddress"),
					DDNSOn = read("root.network.ddns.enabled") == cYes,
					DDNSProvider = read("root.network.ddns.provider"),
					DDNSRegname = read("root.network.ddns.username"),
					DDNSPass = read("root.network.ddns.password"),
					DDNSDomainName = read("root.network.ddns.domainname")
				};
				int port;
				// A missing or non-numeric HTTP port falls back to the port of the current
				// connection.
				options.WebPort = int.TryParse(read("root.network.http.port"), out port) ? port : conString.port;
				if (values.ContainsKey("root.network.eth0.macaddress"))
					options.MAC = MACAddress.StringToMacAddress(read("root.network.eth0.macaddress"));
				// An empty device IP falls back to the address used for the connection.
				if (string.IsNullOrEmpty(options.IP))
					options.IP = conString.ip;

				// The mask, gateway and first DNS are cached in NetworkSettings, and networkFilled
				// marks that cache as loaded.
				NetworkSettings.Mask = options.Subnet;
				NetworkSettings.Gateway = options.Gateway;
				NetworkSettings.DNS = options.DNS;
				NetworkSettings.networkFilled = true;
				return options;
			}
			catch (ThreadAbortException)
			{
				return null;
			}
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException(_conString, "NetworkConfig", ex, "");
			}
		}

		public override void SetNetworkConfig(IAMNetworkOptions opt)
		{
			if (securityLevel < UserSecurityLevelType.Administrator)
				throw new PermissionRestrictionException(_conString, securityLevel);
			if (opt == null)
				return;
			try
			{
				var request = new StringBuilder("/cgi-bin/admin/param.cgi?action=update");
				// Boot protocol is always sent. The static address, mask, router and name servers
				// are sent only when DHCP is off.
				request.Append("&Network.BootProto=" + (opt.DHCPOn ? "dhcp" : "none"));
				if (!opt.DHCPOn)
				{
					request.Append("&Network.eth0.IPAddress=" + opt.IP);
					request.Append("&Network.eth0.SubnetMask=" + opt.Subnet);
					request.Append("&Network.DefaultRouter=" + opt.Gateway);
					request.Append("&Network.Resolver.NameServer1=" + opt.DNS);
					request.Append("&Network.Resolver.NameServer2=" + opt.DNS2);
				}
				if (opt.WebPort > 0)
					request.Append("&Network.HTTP.Port=" + opt.WebPort);
				// The DDNS flag is always sent; provider and account fields are sent only when
				// DDNS is on, URI-escaped, with null treated as empty.
				request.Append("&Network.DDNS.Enabled=" + (opt.DDNSOn ? cYes : cNo));
				if (opt.DDNSOn)
				{
					request.Append("&Network.DDNS.Provider=" + Uri.EscapeDataString(opt.DDNSProvider ?? string.Empty));
					request.Append("&Network.DDNS.UserName=" + Uri.EscapeDataString(opt.DDNSRegname ?? string.Empty));
					request.Append("&Network.DDNS.Password=" + Uri.EscapeDataString(opt.DDNSPass ?? string.Empty));
					request.Append("&Network.DDNS.DomainName=" + Uri.EscapeDataString(opt.DDNSDomainName ?? string.Empty));
				}

				HttpSource.GetCameraResponse(request.ToString(), conString, NetworkTimeouts);

				// новые адрес и порт вступают в силу после перезагрузки устройства
				if (!opt.DHCPOn && !string.IsNullOrEmpty(opt.IP))
					conString.ip = opt.IP;
				if (opt.WebPort > 0)
					conString.port = (ushort)opt.WebPort;
				NeedReboot = true;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(_conString, "NetworkConfig", ex);
			}
		}

		#endregion

		#region Права и звук

		/// <summary>
		/// Уровень доступа пользователя подключения: запрос группы, открытой только администратору,
		/// затем оператору; отказ (401) на обоих означает только просмотр
		/// </summary>
		public override UserSecurityLevelType GetUserSecurityLevel()
		{
			// The administrator group is probed before the operator group, so the highest level
			// that answers OK is returned.
			var levels = new[]
			{
				Tuple.Create("/cgi-bin/admin/param.cgi?action=list&group=Network.HostName", UserSecurityLevelType.Administrator),
				Tuple.Create("/cgi-bin/operator/param.cgi?action=list&group=Network.HostName", UserSecurityLevelType.Operator)
			};
			foreach (var level in levels)
			{
				try
				{
					CameraResponse response = HttpSource.GetCameraResponse(level.Item1, conString, NetworkTimeouts);
					// A non-OK response that does not throw moves on to the next, lower level.
					if (response.ResponseCode == System.Net.HttpStatusCode.OK)
						return level.Item2;
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (CameraUnauthorizedResponseException)
				{
				}
				catch (Exception ex)
				{
					// An unauthorized answer, whether thrown directly, as the inner exception, or
					// as a 401 web response anywhere in the chain, means "try the next level". Any
					// other failure is rethrown wrapped.
					if (!(ex.InnerException is CameraUnauthorizedResponseException) && !IsUnauthorized(ex))
						throw new CameraParamsReceptionException(_conString, "SecurityLevel", ex, "");
				}
			}
			return UserSecurityLevelType.Viewer;
		}

		private static bool IsUnauthorized(Exception ex)
		{
			// Walks the whole inner-exception chain, because the 401 web response may be nested
			// several levels deep.
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				var webException = e as System.Net.WebException;
				if (webException?.Response is System.Net.HttpWebResponse httpResponse && httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Для передачи звука на камеру устройство должно работать в дуплексном режиме:
		/// при необходимости режим включается на устройстве
		/// </summary>
		private bool RegulateAudioOnState(bool isTalkNeeded)
		{
			// Talk needs both audio output and duplex support on the model; without them the
			// device is not queried.
			if (isTalkNeeded && (!IsOutAudioSupported || !hasDuplexAudio))
				return false;
			try
			{
				CameraResponse response = HttpSource.GetCameraResponse(
					"/cgi-bin/admin/param.cgi?action=list&group=Audio.DuplexMode", conString, NetworkTimeouts);
				string mode = response.BodyLines.ContainsKey("root.audio.duplexmode") ? response.BodyLines["root.audio.duplexmode"].ToString() : string.Empty;
				string needed = isTalkNeeded ? "full" : "half";
				// A device already in full mode is left alone when only listening is needed. For
				// example: mode "full" and listening sends nothing; mode "half" and talk sends
				// "full"; an empty mode and listening sends "half".
				if (mode != needed && !(mode == "full" && !isTalkNeeded))
					HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update&Audio.DuplexMode=" + needed, conString, NetworkTimeouts);
				// Audio is marked enabled on every successful path, whether or not an update was
				// sent.
				isAudioEnabled = true;
				return true;
			}
			catch (ThreadAbortException)
			{
				return false;
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new CameraParamsSetException(conString, "Audio.DuplexMode", ex));
				return false;
			}
		}

		#endregion

		#region Тревоги

		protected override void MotionAlarmConnect(MotionDetectorConfig motionConfig = null, bool throwException = false)
		{
			// Motion and input alarms share one listener, so both connect paths end in
			// AlarmConnect.
			AlarmConnect();
		}

		protected override void InputAlarmConnect(PinOptions sensorConfig = null, bool throwException = false)
		{
			AlarmConnect();
		}

		private void AlarmReconnect()
		{
			AlarmDisconnect();
			// After the listener is dropped, it is reconnected only when at least one alarm is
			// configured and the camera is connected.
			if ((motionDetectorAlarm != null || inputAlarm != null) && status == ConStatus.Connected)
				AlarmConnect();
		}

		protected override void AlarmDisconnect()
		{
			// The shared-element lock is taken inside the alarm lock; other code that takes both
			// locks needs the same order.
			lock (lockAlarmListener)
			{
				if (alarmListener != null)
				{
					alarmListener.AlarmOn -= alarmOnOff;
					alarmListener.AlarmOff -= alarmOnOff;
					alarmListener.MotionDetectorSignalGet -= motionDetector_MotionDetectorSignalGet;

					bool isShared = false;
					// A listener shared through the joint parameters is counted. For example, a
					// count of 2 drops to 1 and the listener keeps running for the other camera.
					// Only the last user stops and disposes it.
					if (jointParameters != null && jointParameters.AlarmListener == alarmListener)
						lock (jointUseElementLock)
						{
							jointParameters.CountAlarmListener--;
							isShared = jointParameters.CountAlarmListener > 0;
							if (!isShared)
								jointParameters.AlarmListener = null;
						}
					if (!isShared)
					{
						alarmListener.Stop();
						alarmListener.Dispose();
					}
					alarmListener = null;
				}
			}
			base.AlarmDisconnect();
		}

		/// <summary>
		/// Сигнал тревоги от приёмника: детектор движения или вход
		/// </summary>
		private void alarmOnOff(object sender, object message)
		{
			var alarmStatus = message as AlarmStatusOutput;
			if (alarmStatus == null)
				return;
			// A motion event is raised when motion is active, or as "off" when neither sensor nor
			// output is active. Input is handled the same way. For example, all three zero raises
			// both alarms as off, while motion 1 with the rest zero raises only motion on.
			if (alarmStatus.StatusMotionAlarm > 0 || (alarmStatus.StatusSensorAlarm == 0 && alarmStatus.StatusAlarmOutput == 0))
				OnMotionDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.Motion, alarmStatus.StatusMotionAlarm > 0, alarmStatus.DetectorId));
			if (alarmStatus.StatusSensorAlarm > 0 || (alarmStatus.StatusMotionAlarm == 0 && alarmStatus.StatusAlarmOutput == 0))
				OnInputAlarm(this, new AlarmStatusChangedArgs(AlarmType.Input, alarmStatus.StatusSensorAlarm > 0, alarmStatus.DetectorId));
		}

		private void motionDetector_MotionDetectorSignalGet(object sender, object signal)
		{
			// Signals that are not motion detector packets are ignored.
			var packet = signal as Peldatro.CameraStream.MotionDetectorPacket;
			if (packet != null)
				OnMotionDetectorPacketReceived(packet);
		}

		#endregion

		#region Совместное использование и ePTZ

		private void jointUseCameraElement_RegStateDeviceChanged(object sender, SourceEventArgs e)
		{
			// Events raised by this camera are ignored; otherwise the shared parameters object is
			// picked up again under the shared lock.
			if (e.Source == this)
				return;
			// другая камера того же устройства подключилась или ушла: параметры берутся из общего элемента
			lock (jointUseElementLock)
			{
				if (jointUseElement?.Parameters != null)
					jointParameters = jointUseElement.Parameters;
			}
		}

		private void jointUseCameraElement_ReceiveMessages(object sender, MessageEventArgs e)
		{
			// Profiles, network settings and the two display profile keys are copied from the
			// shared parameters. Messages from this camera, or messages before any shared
			// parameters exist, are ignored.
			if (e.Source == this || jointParameters == null)
				return;
			lock (jointUseElementLock)
			{
				profiles = jointParameters.Profiles;
				base.NetworkSettings = jointParameters.NetworkSettings;
				base.DisplayOnFullScreenProfileKey = jointParameters.DisplayOnFullScreenProfileKey;
				base.DisplayOnMultyScreenProfileKey = jointParameters.DisplayOnMultyScreenProfileKey;
			}
		}

		/// <summary>
		/// Включение или выключение ePTZ: настройка видео следует за состоянием преобразования,
		/// при необходимости поток переподключается
		/// </summary>
		internal void ePTZEnabledChanged(bool isEnabled, bool isReconnectNeeded)
		{
			// The ePTZ flag is updated only when the video settings expose it.
			if (currentSettings?.BDVideoSettings?.EPTZ != null)
				currentSettings.BDVideoSettings.EPTZ.Value = isEnabled;
			// The stream is reconnected, with a 30 second limit, only when asked and when a source
			// is running.
			if (isReconnectNeeded && cameraSource != null)
				ReconnectVideoStream(new TimeSpan(0, 0, 30));
		}

		#endregion

		#region Входы, выходы, обслуживание

		private IOControllerManagerBDSeries IOControllerManagerBDSeries
		{
			// Uses the field set by CreateIOControllerManagerImpl, or else casts the base manager.
			get { return ioControllerManagerBDSeries ?? (IOControllerManager as IOControllerManagerBDSeries); }
		}

		protected override IIOControllerManager CreateIOControllerManagerImpl()
		{
			// The created manager is kept in the field so the typed property returns it without a
			// cast.
			return ioControllerManagerBDSeries = new IOControllerManagerBDSeries(this);
		}

		protected override BaseMaintenanceManager CreateMaintenanceManagerImpl()
		{
			return new MaintenanceManagerBDSeries(this);
		}

		#endregion

		#region PTZ

		/// <summary>
		/// Управление PTZ: создаётся по ответу root.Properties.PTZ; у B89X-3218 щётка включается пресетом
		/// </summary>
		public IBDPTZ BD_PTZ_Controller
		{
			get
			{
				// The checked flag is set before the request, so a failed query is not repeated on
				// every access. Disconnect clears the flag so the next connection queries again.
				if (!isPTZChecked && status == ConStatus.Connected)
				{
					isPTZChecked = true;
					try
					{
						CameraResponse response = HttpSource.GetCameraResponse(
							"/cgi-bin/admin/param.cgi?action=list&group=Properties.PTZ", conString, NetworkTimeouts);
						string ptzList = response.BodyLines.ContainsKey("root.properties.ptz") ? response.BodyLines["root.properties.ptz"].ToString() : string.Empty;
						// The B89X-3218 model gets its own controller first, then any model whose
						// PTZ property list reports support, then models with only zoom or focus.
						// Any other model leaves the controller null.
						if (CamModel == B89X_3218)
							bd_PTZ_Controller = new PTZ_B89X_3218(this, response, true, false);
						else if (PTZ.IsPTZSupported(ptzList))
							bd_PTZ_Controller = new PTZ(this, response, IsAutoStopPTZBrush, false);
						else if (IsZoomSupported || IsFocusSupported)
							bd_PTZ_Controller = new PTZ(this, false, false, IsZoomSupported, IsFocusSupported);
						// The base PTZ field mirrors the controller, including null when nothing
						// was created.
						_ptzCtrl = bd_PTZ_Controller;
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new CameraParamsReceptionException(_conString, "PTZ", ex, ""));
					}
				}
				return bd_PTZ_Controller;
			}
		}

		public override IAMPTZ ptzCtrl
		{
			get { return BD_PTZ_Controller; }
		}

		#endregion
	}
}
