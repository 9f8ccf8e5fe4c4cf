/*
 * Reads and writes a camera's image adjustments, network, motion-detector, sensor and system
 * settings over HTTP CGI requests and the network-settings object. Getters send a request, treat a
 * non-OK status or a body containing "Request failed" as an error, and copy only the keys present
 * in the reply into a fresh options object. Setters check for Administrator rights, push the
 * values, refresh the cached parameters through UpdateParams, raise a settings-changed
 * notification and, when _needReboot is set, start a disconnect-and-wait cycle.
 * getNetworkParameters sets _connectionMethod, and setNetworkParameters later reads it to pick
 * which interface gets the new addresses, so a network read should come before a network write.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing.Imaging;
using System.Net;	

using Peldatro.Net;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using Peldatro.DifferentPublishExceptions;
using Peldatro.AudioVideoFormats;

using Peldatro.BSeries.Support;
using Peldatro.BSeries.NetworkSettings;

using VideoSource;

namespace Peldatro.BSeries.API
{
	public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters
	{
		/// <summary>
		/// Получение значений яркости, контраста, насыщенности, резкости, оттенка и гамма-коррекции.
		/// </summary>
		public override IAMImageOptions GetImageOptions()
		{
			// Kept outside the try so the catch block can abort a request that was already
			// created.
			HttpWebRequest homeCmdRequest = null;
			CameraResponse response = null;
			BSeriesImageOptions imageOptions = new BSeriesImageOptions();

			// On any other protocol no request is made, and the options come back with their
			// constructor defaults.
			if (CamSupportFunctions.ImageOptionsProtocol == ImageOptionsProtocol.CGI)
			{
				try
				{
					#region Запрос к камере

					homeCmdRequest = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", _conString.HttpHost, "videoparameter_cgi", "get", _conString.login, _conString.password, _conString.channel),
																	_conString, NetworkTimeouts);
					response = new CameraResponse(homeCmdRequest);

					// A camera can answer with status OK but still report a failure in the body,
					// so both checks are needed.
					if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
						throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);

					#endregion

					#region Обработка ответа

					String key = String.Empty;
					byte tempRes = 0;

					// Picks the per-model and per-firmware maximum for each parameter; the same
					// lookup is repeated when sending, so reading and writing agree on ranges.
					ImageOptionsStandart optStandard = ImageOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);

					key = "brightness";
					// Keys missing from the reply leave the matching property at its default.
					// Convert.ToByte throws on a value above 255 or on non-numeric text, and the
					// catch below wraps that as a reception failure.
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						// The camera's model-specific maximum is the source range and
						// maxValueParamImageOptions the target; SendImageOptions2Camera passes the
						// same two ranges in the opposite order.
						imageOptions.Brightness = Helper.Scaling(tempRes, optStandard.BrightnessMax, maxValueParamImageOptions);
					}

					key = "contrast";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.Contrast = Helper.Scaling(tempRes, optStandard.ContrastMax, maxValueParamImageOptions);
					}

					key = "saturation";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.Saturation = Helper.Scaling(tempRes, optStandard.SaturationMax, maxValueParamImageOptions);
					}

					key = "acutance";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.Acutance = Helper.Scaling(tempRes, optStandard.AcutanceMax, maxValueParamImageOptions);
					}

					// The camera's "chroma" key is stored as Hue, and SendImageOptions2Camera
					// sends Hue back as Chroma.
					key = "chroma";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.Hue = Helper.Scaling(tempRes, optStandard.HueMax, maxValueParamImageOptions);
					}

					key = "gamma";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.Gamma = Helper.Scaling(tempRes, optStandard.GammaMax, maxValueParamImageOptions);
					}

					// The red, blue and green keys fill the white-balance channels.
					key = "red";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.WBRed = Helper.Scaling(tempRes, optStandard.WBRedMax, maxValueParamImageOptions);
					}

					key = "blue";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.WBBlue = Helper.Scaling(tempRes, optStandard.WBBlueMax, maxValueParamImageOptions);
					}

					key = "green";
					if (response.BodyLines.Contains(key))
					{
						tempRes = Convert.ToByte(response.BodyLines[key].ToString());
						imageOptions.WBGreen = Helper.Scaling(tempRes, optStandard.WBGreenMax, maxValueParamImageOptions);
					}

					#endregion
				}
				catch (ThreadAbortException) { }
				catch (Exception exc)
				{
					// The request is aborted, with whatever response was received, before the
					// error is wrapped in CameraParamsReceptionException.
					if (homeCmdRequest != null)
						homeCmdRequest.Abort(response);
					throw new CameraParamsReceptionException(_conString, "GetImageOptions", exc);
				}
			}

			return imageOptions;
		}

		/// <summary>
		/// Отправка на камеру полученных значений яркости, контраста, насыщенности, резкости, оттенка и гамма-коррекции.
		/// </summary>
		protected override HHERR_CODE SendImageOptions2Camera(IAMImageOptions value)
		{
			HttpWebRequest homeCmdRequest = null;
			CameraResponse response = null;
			HHERR_CODE res = HHERR_CODE.HHERR_NOERROR;

			try
			{
				// A value of another options type makes this cast throw, and the catch below wraps
				// the InvalidCastException as CameraParamsSetException.
				BSeriesImageOptions iOptions = (BSeriesImageOptions)value;
				#region URL

				String url = String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", _conString.HttpHost, "videoparameter_cgi", "set", _conString.login, _conString.password, _conString.channel);

				ImageOptionsStandart optStandard = ImageOptionsStandart.Distribute(_camModel, FirmwareVersion as BSeriesFirmwareVersion);

				// Only parameters that this model's standard marks as supported are appended, so
				// the query string varies in length between models.
				if (optStandard.BrightnessSupported)
					url += String.Format("&Brightness={0}", Helper.Scaling(iOptions.Brightness, maxValueParamImageOptions, optStandard.BrightnessMax));

				if (optStandard.ContrastSupported)
					url += String.Format("&Contrast={0}", Helper.Scaling(iOptions.Contrast, maxValueParamImageOptions, optStandard.ContrastMax));

				if (optStandard.SaturationSupported)
					url += String.Format("&Saturation={0}", Helper.Scaling(iOptions.Saturation, maxValueParamImageOptions, optStandard.SaturationMax));

				if (optStandard.AcutanceSupported)
					url += String.Format("&Acutance={0}", Helper.Scaling(iOptions.Acutance, maxValueParamImageOptions, optStandard.AcutanceMax));

				if (optStandard.HueSupported)
					url += String.Format("&Chroma={0}", Helper.Scaling(iOptions.Hue, maxValueParamImageOptions, optStandard.HueMax));

				if (optStandard.GammaSupported)
					url += String.Format("&Gamma={0}", Helper.Scaling(iOptions.Gamma, maxValueParamImageOptions, optStandard.GammaMax));

				if (optStandard.WBRedSupported)
					url += String.Format("&Red={0}", Helper.Scaling(iOptions.WBRed, maxValueParamImageOptions, optStandard.WBRedMax));

				if (optStandard.WBBlueSupported)
					url += String.Format("&Blue={0}", Helper.Scaling(iOptions.WBBlue, maxValueParamImageOptions, optStandard.WBBlueMax));

				if (optStandard.WBGreenSupported)
					url += String.Format("&Green={0}", Helper.Scaling(iOptions.WBGreen, maxValueParamImageOptions, optStandard.WBGreenMax));

				#endregion

				#region Оправка запроса и получение ответа

				homeCmdRequest = HttpSource.GetWebRequest(url,
																 _conString, NetworkTimeouts);
				response = new CameraResponse(homeCmdRequest);

				// Unlike GetImageOptions, a refused request returns an error code rather than
				// throwing, and only transport or build failures become exceptions.
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					res = HHERR_CODE.HHNET_COM_ERROR;
				#endregion

			}
			catch (ThreadAbortException) { res = HHERR_CODE.HHNET_COM_ERROR; }
			catch (Exception exc)
			{
				if (homeCmdRequest != null)
					homeCmdRequest.Abort(response);
				throw new CameraParamsSetException(_conString, "SendImageOptions2Camera", exc);
			}

			return res;
		}

		public override async Task<byte[]> GetImageAsync(ImageFormat imageFormat = null, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default)
		{
			// ConfigureAwait(false) lets the continuation run without returning to the caller's
			// synchronization context.
			byte[] image = await GetImageByCgiAsync(imageFormat, resolution, timeout, cancelToken).ConfigureAwait(false);

			return image;
		}

		protected override BSeriesNetworkSettings CreateNetworkSettings(String deviceModel, Camera.FirmwareVersion firmwareVersion)
		{
			// The model and firmware arguments are not used, and every call gets a new settings
			// object bound to this camera.
			return new BSeriesAPINetworkSettings(this);
		}

		/// <summary>
		/// Получение сетевых настроек
		/// </summary>
		public override IAMNetworkOptions GetNetworkConfig()
		{
			NetworkOptions networkOptions = new NetworkOptions();

			try
			{
				// Ethernet-based values are always read; DDNS and VPN values, which include
				// passwords, are read only at Administrator level.
				getNetworkParameters(ref networkOptions);

				if (securityLevel == UserSecurityLevelType.Administrator)
				{
					getDDNSParameters(ref networkOptions);
					getVPNParameters(ref networkOptions);
				}

				UpdateParams(networkOptions);
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				throw new CameraParamsReceptionException(_conString, "GetNetworkConfig", exc);
			}

			return networkOptions;
		}

		/// <summary>
		/// Works out which interface the connection uses by comparing each interface's IP with the
		/// connection-string IP, then fills the options from that interface.
		/// </summary>
		private void getNetworkParameters(ref NetworkOptions networkOptions)
		{
			IEthernetSettings clientNetworkSettings = networkSettingsNew.GetEthernetSettings();
			networkOptions.IP = clientNetworkSettings.IPAddress;
			// Ports are copied only when the camera reports them, so a null port keeps the
			// options' default.
			if (clientNetworkSettings.WebPort != null)
				networkOptions.WebPort = (int)clientNetworkSettings.WebPort;
			if (clientNetworkSettings.DataPort != null)
				networkOptions.DataPort = (int)clientNetworkSettings.DataPort;
			networkOptions.MAC = clientNetworkSettings.MacAddress;
			networkOptions.Subnet = clientNetworkSettings.SubnetMask;
			networkOptions.Gateway = clientNetworkSettings.Gateway;
			networkOptions.DNS = clientNetworkSettings.DNS1;
			networkOptions.DNS2 = clientNetworkSettings.DNS2;

			// A match on the wired address marks the connection as LAN, and only this branch fills
			// DHCP state and its default.
			if (clientNetworkSettings.IPAddress == _conString.ip)
			{
				_connectionMethod = ConnectionMethods.LAN;

				if (clientNetworkSettings.DHCPOn != null)
					networkOptions.DHCPOn = clientNetworkSettings.DHCPOn.Value;
				networkOptions.DefaultDHCPOn = CamSupportFunctions.DHCPOnByDefault;
			}
			else
			{
				// While the method is still Unknown and the wired IP does not match, nothing is
				// overridden: the options keep the Ethernet values and _connectionMethod stays
				// Unknown.
				if (_connectionMethod != ConnectionMethods.Unknown)
				{
					// Wi-Fi is tried first, then LTE, and an interface is accepted only if it is
					// enabled, exists and owns the connection IP.
					IWiFiSettings wifiSettings = networkSettingsNew.IsWiFiSupported ? networkSettingsNew.GetWiFiSettings() : null;
					if (wifiSettings != null && wifiSettings.Enabled && wifiSettings.Exists &&
						wifiSettings.IPAddress == _conString.ip)
					{
						_connectionMethod = ConnectionMethods.WiFi;
						// A Wi-Fi interface without its own MAC borrows a copy of the wired MAC,
						// so the two settings objects do not share one array.
						if (wifiSettings.MacAddress == null)
							wifiSettings.MacAddress = (Byte[])clientNetworkSettings.MacAddress.Clone();
						// The wired WebPort and DataPort read above are kept, because only address
						// fields are replaced here.
						networkOptions.IP = wifiSettings.IPAddress;
						networkOptions.MAC = wifiSettings.MacAddress;
						networkOptions.Subnet = wifiSettings.SubnetMask;
						networkOptions.Gateway = wifiSettings.Gateway;
						networkOptions.DNS = wifiSettings.DNS1;
						networkOptions.DNS2 = wifiSettings.DNS2;

						if (wifiSettings.DHCPOn != null)
							networkOptions.DHCPOn = wifiSettings.DHCPOn.Value;
					}
					else
					{
						IMobileSettings lteSettings = networkSettingsNew.IsLTESupported ? networkSettingsNew.GetLTESettings() : null;
						if (lteSettings != null && lteSettings.Enabled && lteSettings.Exists &&
							lteSettings.IPAddress == _conString.ip)
						{
							_connectionMethod = ConnectionMethods.Mobile;
							networkOptions.IP = lteSettings.IPAddress;
							networkOptions.MAC = lteSettings.MacAddress;
							networkOptions.Subnet = lteSettings.SubnetMask;
							networkOptions.Gateway = lteSettings.Gateway;
							networkOptions.DNS = lteSettings.DNS1;
							networkOptions.DNS2 = lteSettings.DNS2;
						}
						else
						{
							// No interface owns the connection IP, so the connection is treated as
							// VPN and the address and ports come from the connection string rather
							// than from the camera.
							_connectionMethod = ConnectionMethods.VPN;

							networkOptions.IP = _conString.ip;
							networkOptions.WebPort = _conString.HttpPort;
							networkOptions.DataPort = _conString.port;
						}
					}
				}
			}
		}

		private void getDDNSParameters(ref NetworkOptions networkOptions)
		{
			// Leaves the DDNS fields untouched on cameras without DDNS support.
			if (!networkSettingsNew.IsDDNSSupported) return;

			IDDNSSettings ddnsSettings = networkSettingsNew.GetDDNSSettings();

			networkOptions.DDNSProvider = ddnsSettings.Provider;
			networkOptions.DDNSOn = ddnsSettings.Enabled;
			networkOptions.DDNSRegname = ddnsSettings.UserName;
			networkOptions.DDNSPass = ddnsSettings.Password;
			networkOptions.DDNSDomainName = ddnsSettings.DomainName;
			// Each DDNS port is copied only when the camera reports one.
			if (ddnsSettings.ServerPort != null) networkOptions.DDNSServerPort = (int)ddnsSettings.ServerPort;
			if (ddnsSettings.MapDataPort != null) networkOptions.DDNSDataPort = (int)ddnsSettings.MapDataPort;
			if (ddnsSettings.MapWebPort != null) networkOptions.DDNSWebPort = (int)ddnsSettings.MapWebPort;
		}

		private void getVPNParameters(ref NetworkOptions networkOptions)
		{
			if (!networkSettingsNew.IsVPNSupported)
				return;

			IVPNSettings vpnSettings = networkSettingsNew.GetVPNSettings();
			networkOptions.VPNOn = vpnSettings.Enabled;
			networkOptions.VPNServer = vpnSettings.ServerURL;
			networkOptions.VPNLogin = vpnSettings.UserName;
			networkOptions.VPNPassword = vpnSettings.Password;
			networkOptions.VPNIP = vpnSettings.IPAddress;
		}

		/// <summary>
		/// Установка сетевых настроек
		/// Нельзя менять DataPort, пока open
		/// </summary>
		public override void SetNetworkConfig(IAMNetworkOptions value)
		{
			// The null check and rights check run outside the try, so their exceptions reach the
			// caller unwrapped.
			if (value == null) throw new ArgumentNullException();
			CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator, true);

			try
			{
				NetworkOptions networkOptions = (NetworkOptions)value;

				// DDNS and VPN are written before the interface addresses and ports, and each step
				// returns early when the camera lacks that feature.
				setDDNSParameters(networkOptions);
				setVPNParameters(networkOptions);
				setNetworkParameters(networkOptions);

				// A clone is passed to UpdateParams, while the caller's object goes to the change
				// notification.
				UpdateParams(networkOptions.Clone());
				SendCameraSettingsChanged(networkOptions);

				// The reboot flag is cleared only after the disconnect-and-wait cycle has been
				// started.
				if (_needReboot == true)
				{
					DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval); // перезагрузка
					_needReboot = false;
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				throw new CameraParamsSetException(_conString, "SetNetworkConfig", exc);
			}
		}

		/// <summary>
		/// Sends addresses to whichever interface getNetworkParameters chose; with VPN or Unknown,
		/// no interface addresses are written.
		/// </summary>
		private void setNetworkParameters(NetworkOptions networkOptions)
		{
			if (_connectionMethod == ConnectionMethods.LAN)
			{
				if (networkSettingsNew.IsEthernetSupported)
				{
					IEthernetSettings ethernetSettings = networkSettingsNew.GetEthernetSettings();

					ethernetSettings.IPAddress = networkOptions.IP;
					ethernetSettings.SubnetMask = networkOptions.Subnet;
					ethernetSettings.Gateway = networkOptions.Gateway;
					ethernetSettings.DNS1 = networkOptions.DNS;
					ethernetSettings.DNS2 = networkOptions.DNS2;
					ethernetSettings.DHCPOn = networkOptions.DHCPOn;

					// Convert.ToUInt16 throws OverflowException for ports outside 0 to 65535, for
					// example 70000, and SetNetworkConfig wraps that as a set failure.
					ethernetSettings.WebPort = Convert.ToUInt16(networkOptions.WebPort);
					// A null DataPort leaves the camera's current data port unchanged.
					if (networkOptions.DataPort != null)
						ethernetSettings.DataPort = Convert.ToUInt16(networkOptions.DataPort.Value);

					networkSettingsNew.SetEthernetSettings(ethernetSettings);
				}
			}
			else if (_connectionMethod == ConnectionMethods.WiFi)
			{
				if (networkSettingsNew.IsWiFiSupported)
				{
					IWiFiSettings wifiSettings = networkSettingsNew.GetWiFiSettings();

					wifiSettings.IPAddress = networkOptions.IP;
					wifiSettings.SubnetMask = networkOptions.Subnet;
					wifiSettings.Gateway = networkOptions.Gateway;
					wifiSettings.DNS1 = networkOptions.DNS;
					wifiSettings.DNS2 = networkOptions.DNS2;
					wifiSettings.DHCPOn = networkOptions.DHCPOn;

					networkSettingsNew.SetWiFiSettings(wifiSettings);
				}
			}
			else if (_connectionMethod == ConnectionMethods.Mobile)
			{
				// The LTE branch writes no DHCP state.
				if (networkSettingsNew.IsLTESupported)
				{
					IMobileSettings lteSettings = networkSettingsNew.GetLTESettings();

					lteSettings.IPAddress = networkOptions.IP;
					lteSettings.SubnetMask = networkOptions.Subnet;
					lteSettings.Gateway = networkOptions.Gateway;
					lteSettings.DNS1 = networkOptions.DNS;
					lteSettings.DNS2 = networkOptions.DNS2;

					networkSettingsNew.SetLTESettings(lteSettings);
				}
			}

			// Ports live on the Ethernet settings, so for Wi-Fi, Mobile, VPN or Unknown
			// connections they are written there in a separate request.
			if (_connectionMethod != ConnectionMethods.LAN && networkSettingsNew.IsEthernetSupported)
			{
				IEthernetSettings ethernetSettings = networkSettingsNew.GetEthernetSettings();

				ethernetSettings.WebPort = Convert.ToUInt16(networkOptions.WebPort);
				if (networkOptions.DataPort != null)
					ethernetSettings.DataPort = Convert.ToUInt16(networkOptions.DataPort.Value);

				networkSettingsNew.SetEthernetSettings(ethernetSettings);
			}
		}

		private void setDDNSParameters(NetworkOptions networkOptions)
		{
			if (!networkSettingsNew.IsDDNSSupported) return;

			IDDNSSettings ddnsSettings = networkSettingsNew.GetDDNSSettings();

			ddnsSettings.Enabled = networkOptions.DDNSOn;
			ddnsSettings.Provider = networkOptions.DDNSProvider;
			ddnsSettings.UserName = networkOptions.DDNSRegname;
			ddnsSettings.Password = networkOptions.DDNSPass;
			ddnsSettings.DomainName = networkOptions.DDNSDomainName;

			// All three DDNS ports are converted without a null check, so values outside the
			// UInt16 range throw here.
			ddnsSettings.ServerPort = Convert.ToUInt16(networkOptions.DDNSServerPort);
			ddnsSettings.MapDataPort = Convert.ToUInt16(networkOptions.DDNSDataPort);
			ddnsSettings.MapWebPort = Convert.ToUInt16(networkOptions.DDNSWebPort);

			networkSettingsNew.SetDDNSSettings(ddnsSettings);
		}

		private void setVPNParameters(NetworkOptions networkOptions)
		{
			if (!networkSettingsNew.IsVPNSupported)
				return;

			IVPNSettings vpnSettings = networkSettingsNew.GetVPNSettings();
			vpnSettings.Enabled = networkOptions.VPNOn;
			vpnSettings.ServerURL = networkOptions.VPNServer;
			vpnSettings.UserName = networkOptions.VPNLogin;
			vpnSettings.Password = networkOptions.VPNPassword;
			vpnSettings.IPAddress = networkOptions.VPNIP;
			networkSettingsNew.SetVPNSettings(vpnSettings);
		}

		public override Peldatro.MotionDetection.MotionDetectorConfig GetMotionDetectorConfig()
		{
			// The first profile's resolution and the current delay and timeouts are pushed into
			// the motion-detector helper before it is queried; Profiles[0] must exist and be a
			// BSeriesProfile, or this line throws.
			if (MotionDetectorFunctions.MaxVideoResolution != (Profiles[0] as BSeriesProfile).ProfileOptions.Resolution)
				MotionDetectorFunctions.MaxVideoResolution = (Profiles[0] as BSeriesProfile).ProfileOptions.Resolution;
			if (MotionDetectorFunctions.ProgramMotionDetectionDelay != ProgramMotionDetectionDelay)
				MotionDetectorFunctions.ProgramMotionDetectionDelay = ProgramMotionDetectionDelay;
			if (MotionDetectorFunctions.NetworkTimeouts != NetworkTimeouts)
				MotionDetectorFunctions.NetworkTimeouts = NetworkTimeouts;

			return MotionDetectorFunctions.GetMotionDetectorConfig();
		}

		public override void SetMotionDetectorConfig(MotionDetectorConfig motionConfig)
		{
			if (motionConfig == null) throw new ArgumentNullException("motionConfig");
			CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator, true);

			MotionDetectorFunctions.SetMotionDetectorConfig(motionConfig);
			// The helper's delay is read back after the set, so the camera-level value matches
			// what the helper accepted.
			ProgramMotionDetectionDelay = MotionDetectorFunctions.ProgramMotionDetectionDelay;
			// Alarm handling is reconnected with the new configuration once it has been applied.
			MotionAlarmReconnect(motionConfig);
		}

		public override PinOptions GetSensorConfig()
		{
			// Multi-sensor cameras get the multisensor request type, and all others get the plain
			// sensor request, both built with the same arguments.
			SensorCgiRequest sensorCgiRequest = CamSupportFunctions.MultipleSensorSupported
				? new MultisensorCgiRequest(_conString, networkTimeouts,
					SensorOptionsStandart.Distribute(_camModel), CamSupportFunctions.HttpAuthenticationProtocol)
				: new SensorCgiRequest(_conString, networkTimeouts,
					SensorOptionsStandart.Distribute(_camModel), CamSupportFunctions.HttpAuthenticationProtocol);

			PinOptions pinOptions = sensorCgiRequest.GetInputOptions();
			// Every pin's program delay is overwritten with the camera-level value, and any pin
			// that is not a BSeriesInputPin makes the foreach cast throw.
			foreach (BSeriesInputPin pin in pinOptions.Pins)
				pin.ProgramSensorDelay = ProgramInputDetectionDelay;

			return pinOptions;
		}

		public override HHERR_CODE SetSensorConfig(PinOptions inputConfig)
		{
			if (inputConfig == null) throw new ArgumentNullException("inputConfig");
			CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator, true);

			SensorCgiRequest sensorCgiRequest = CamSupportFunctions.MultipleSensorSupported
				? new MultisensorCgiRequest(_conString, networkTimeouts,
					SensorOptionsStandart.Distribute(_camModel), CamSupportFunctions.HttpAuthenticationProtocol)
				: new SensorCgiRequest(_conString, networkTimeouts,
					SensorOptionsStandart.Distribute(_camModel), CamSupportFunctions.HttpAuthenticationProtocol);

			sensorCgiRequest.SetInputOptions(inputConfig);
			// Only the first pin's delay is kept as the camera-wide value, so Pins must hold at
			// least one BSeriesInputPin.
			ProgramInputDetectionDelay = (UInt16)(inputConfig.Pins[0] as BSeriesInputPin).ProgramSensorDelay;
			SensorAlarmReconnect(inputConfig);

			// Always reports success here; failures can only reach the caller as exceptions.
			return HHERR_CODE.HHERR_NOERROR;
		}

		public override IAMSysOptions GetSysConfig()
		{
			BSeriesSystemOptions sysOptions = new BSeriesSystemOptions();
			try
			{
				// The request and the parsing are split, and either one failing is wrapped as a
				// reception error.
				CameraResponse response = GetResponseSysConfig();
				sysOptions = (BSeriesSystemOptions)GetSysConfig(response);
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				throw new CameraParamsReceptionException(_conString, "GetSysConfig", exc);
			}

			return sysOptions;
		}

		private IAMSysOptions GetSysConfig(CameraResponse response)
		{
			BSeriesSystemOptions sysOptions = new BSeriesSystemOptions();
			if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
				throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
			#region Обработка ответа

			String key = String.Empty;

			key = "softwareversion";
			if (response.BodyLines.Contains(key))
				sysOptions.SysVer = response.BodyLines[key].ToString();

			key = "devicemodel";
			if (response.BodyLines.Contains(key))
				sysOptions.SysModel = BCamModels.ConvertDeviceModelToMarketingAlias(response.BodyLines[key].ToString());

			key = "hostname";
			if (response.BodyLines.Contains(key))
				sysOptions.SysName = response.BodyLines[key].ToString();

			key = "channelnum";
			if (response.BodyLines.Contains(key))
				sysOptions.SysInputNum = Convert.ToByte(response.BodyLines[key]);

			key = "standard";
			if (response.BodyLines.Contains(key))
			{
				TVSystem standard = TVSystem.NONE;
				// Parsing ignores case; if the text matches no TVSystem name, TryParse sets
				// standard to the enum's default value.
				Enum.TryParse(response.BodyLines[key].ToString(), true, out standard);
				sysOptions.SysStandart = standard;
			}

			key = "deviceid";
			if (response.BodyLines.Contains(key))
				sysOptions.SysID = Convert.ToUInt32(response.BodyLines[key]);

			key = "zenrorel";
			if (response.BodyLines.Contains(key))
				sysOptions.ZenroRelEnabled = response.BodyLines[key].ToString() == "1";

			key = "webversion";
			if (response.BodyLines.Contains(key))
				sysOptions.SysWebVer = response.BodyLines[key].ToString();

			// A reply with no model name but 8 channels is treated as a B-1018.
			if (String.IsNullOrEmpty(sysOptions.SysModel) && sysOptions.SysInputNum == 8)
				sysOptions.SysModel = "B-1018";

			#endregion

			return sysOptions;
		}

		private CameraResponse GetResponseSysConfig()
		{
			HttpWebRequest homeCmdRequest = null;
			CameraResponse response = null;

			try
			{
				homeCmdRequest = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/{1}?user={2}&pwd={3}", _conString.HttpHost, "systeminfo_cgi", _conString.login, _conString.password),
				_conString, NetworkTimeouts);
				response = new CameraResponse(homeCmdRequest, _conString, 2, true);
			}
			finally { if (homeCmdRequest != null) homeCmdRequest.Abort(response); }

			return response;
		}

		public override void SetSysConfig(IAMSysOptions value)
		{
			if (value == null) throw new ArgumentNullException("value");

			CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator, true);
			HttpWebRequest homeCmdRequest = null;
			CameraResponse response = null;
			try
			{
				SysOptions sysOptions = (SysOptions)value;

				#region URL и отправка запроса на камеру

				// The system request carries only the host name; Uri.EscapeDataString turns "Front
				// door" into "Front%20door", and a null name is sent as empty.
				String url = String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", _conString.HttpHost, "network_cgi", "set", _conString.login, _conString.password)
						   + String.Format("&HostName={0}", Uri.EscapeDataString(sysOptions.SysName ?? String.Empty));

				homeCmdRequest = HttpSource.GetWebRequest(url,
																 _conString, NetworkTimeouts);
				response = new CameraResponse(homeCmdRequest);

				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);

				#endregion

				// The TV standard is applied by a separate call, after the host-name request
				// succeeds.
				SetTVSystem(sysOptions.SysStandart);
				UpdateParams(sysOptions.Clone());
				SendCameraSettingsChanged(sysOptions);

				// The reboot runs only while connected or reconnecting; in other states
				// _needReboot stays true for a later call.
				if (status == ConStatus.Connected || status == ConStatus.Reconnect)
				{
					if (_needReboot == true)
					{
						DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval); // перезагрузка
						_needReboot = false;
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				if (homeCmdRequest != null)
					homeCmdRequest.Abort(response);
				throw new CameraParamsSetException(_conString, "SetSysConfig", exc);
			}
		}

		private uint getChannelNum()
		{
			// While connected, the cached channel count is returned without any request.
			if (status == ConStatus.Connected)
				return channelNum;

			HttpWebRequest homeCmdRequest = null;
			CameraResponse response = null;
			// Stays 0 if the reply lacks "channelnum" or the thread is aborted.
			uint value = 0;
			try
			{
				#region URL и отправка запроса на камеру
				homeCmdRequest = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/{1}?user={2}&pwd={3}", _conString.HttpHost, "systeminfo_cgi", _conString.login, _conString.password),
																 _conString, NetworkTimeouts);
				response = new CameraResponse(homeCmdRequest);
				#endregion

				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
				#region Обработка ответа

				String key = "channelnum";
				if (response.BodyLines.Contains(key))
					value = Convert.ToByte(response.BodyLines[key].ToString());

				#endregion
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				if (homeCmdRequest != null)
					homeCmdRequest.Abort(response);
				throw new CameraParamsReceptionException(_conString, "getChannelNum", exc);
			}

			return value;
		}
	} // class
}// namespace
