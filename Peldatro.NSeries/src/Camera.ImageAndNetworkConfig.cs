/*
 * Reads and writes a camera's image settings and network settings through HTTP parameter queries.
 * Parsed key/value responses fill an NSeriesImageOptions object in ExtractImageOptions.
 * SendImageOptions2Camera sends only the values that differ from the cached
 * curVideoOptions.ImageOptions, then copies them into that cache. GetLanConfig runs four list
 * queries and stores the result in cachedLAN, clearing invalidateLAN. GetNetworkConfig refreshes
 * the caches when needed, chooses Wi-Fi or LAN addressing and records that choice in
 * _connectionMethod. SetNetworkConfig checks permissions and refreshes that state before
 * SetLanConfig diffs the new values against cachedLAN, sends one update and marks the cache stale.
 */
using System;
using System.Linq;

namespace Peldatro.NSeries
{
	public partial class Camera : 
      Peldatro.Camera.BaseCamera,
      System.Runtime.Serialization.ISerializable
	{
      /// <summary>
      /// Gets the available time zones.
      /// </summary>
      /// <returns>List of available timezone</returns>
      private string[] GetAvailableTimeZones()
		{
			// Each entry is a GMT offset label and a region/city zone name joined by a slash, in
			// roughly ascending offset order, and several entries share one offset. A new array is
			// built on every call, so a caller can change the returned array without affecting
			// later calls.
			return new string[]
			{
				"GMT-12:00/Etc/GMT-12",
				"GMT-11:00/Pacific/Apia",
				"GMT-10:00/Pacific/Honolulu",
				"GMT-09:00/America/Anchorage",
				"GMT-08:00/America/Los_Angeles",
				"GMT-07:00/America/Denver",
				"GMT-07:00/America/Tegucigalpa",
				"GMT-07:00/America/Phoenix",
				"GMT-06:00/America/Winnipeg",
				"GMT-06:00/America/Mexico_City",
				"GMT-06:00/America/Chicago",
				"GMT-06:00/America/Costa_Rica",
				"GMT-05:00/America/Indianapolis",
				"GMT-05:00/America/New_York",
				"GMT-05:00/America/Bogota",
				"GMT-04:00/America/Santiago",
				"GMT-04:00/America/Caracas",
				"GMT-04:00/America/Montreal",
				"GMT-03:30/America/St_Johns",
				"GMT-03:00/America/Thule",
				"GMT-03:00/America/Buenos_Aires",
				"GMT-03:00/America/Sao_Paulo",
				"GMT-02:00/Atlantic/South_Georgia",
				"GMT-01:00/Atlantic/Cape_Verde",
				"GMT-01:00/Atlantic/Azores",
				"GMT 00:00/Europe/Dublin",
				"GMT 00:00/Africa/Casablanca",
				"GMT 01:00/Europe/Amsterdam",
				"GMT 01:00/Europe/Belgrade",
				"GMT 01:00/Europe/Brussels",
				"GMT 01:00/Europe/Warsaw",
				"GMT 01:00/Africa/Lagos",
				"GMT 02:00/Europe/Athens",
				"GMT 02:00/Europe/Bucharest",
				"GMT 02:00/Africa/Cairo",
				"GMT 02:00/Africa/Harare",
				"GMT 02:00/Europe/Helsinki",
				"GMT 02:00/Asia/Jerusalem",
				"GMT 03:00/Asia/Baghdad",
				"GMT 03:00/Asia/Kuwait",
				"GMT 03:00/Europe/Moscow",
				"GMT 03:00/Africa/Nairobi",
				"GMT 03:30/Asia/Tehran",
				"GMT 04:00/Asia/Dubai",
				"GMT 04:00/Asia/Baku",
				"GMT 04:30/Asia/Kabul",
				"GMT 05:00/Asia/Yekaterinburg",
				"GMT 05:00/Asia/Karachi",
				"GMT 05:30/Asia/Calcutta",
				"GMT 05:45/Asia/Katmandu",
				"GMT 06:00/Asia/Almaty",
				"GMT 06:00/Asia/Dhaka",
				"GMT 06:00/Asia/Colombo",
				"GMT 06:30/Asia/Rangoon",
				"GMT 07:00/Asia/Bangkok",
				"GMT 07:00/Asia/Krasnoyarsk",
				"GMT 08:00/Asia/Hong_Kong",
				"GMT 08:00/Asia/Irkutsk",
				"GMT 08:00/Asia/Kuala_Lumpur",
				"GMT 08:00/Australia/Perth",
				"GMT 08:00/Asia/Taipei",
				"GMT 09:00/Asia/Tokyo",
				"GMT 09:00/Asia/Seoul",
				"GMT 09:00/Asia/Yakutsk",
				"GMT 09:30/Australia/Adelaide",
				"GMT 10:00/Australia/Brisbane",
				"GMT 10:00/Australia/Sydney",
				"GMT 10:00/Pacific/Guam",
				"GMT 10:00/Australia/Hobart",
				"GMT 10:00/Asia/Vladivostok",
				"GMT 11:00/Asia/Magadan",
				"GMT 12:00/Pacific/Auckland",
				"GMT 12:00/Pacific/Fiji"
			};
		}

      /// <summary>
      /// Gets the image options.
      /// </summary>
      /// <returns>Options of camera's image</returns>
      public override VideoSource.IAMImageOptions GetImageOptions()
		{
         // The null-conditional access returns null while no video options are loaded, instead of
         // throwing.
         return curVideoOptions?.ImageOptions;
		}

      /// <summary>
      /// Fills imageOptions in place from a parameter-list response whose keys are lowercase dotted
      /// paths. For each numeric setting, the Is...Supported flag is true exactly when the
      /// current-value key is present. The default-value key is read on its own, so a default can
      /// be set for a setting reported as unsupported. If a conversion fails, fields assigned
      /// before the failure keep their new values, and the error is wrapped as a reception
      /// exception tagged VideoParams.
      /// </summary>
      private void ExtractImageOptions(Peldatro.WebSourceView.CameraResponse response, NSeriesImageOptions imageOptions)
      {
         try
         {
            imageOptions.IsBrightnessSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.brightness");
            if (imageOptions.IsBrightnessSupported)
            {
               // Convert.ToByte accepts 0 to 255. For example, "128" gives 128, while "300" or
               // non-numeric text throws and lands in the general catch below.
               imageOptions.Brightness = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.brightness"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.brightness"))
            {
               imageOptions.Brightness_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.brightness"]);
            }

            imageOptions.IsContrastSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.contrast");
            if (imageOptions.IsContrastSupported)
            {
               imageOptions.Contrast = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.contrast"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.contrast"))
            {
               imageOptions.Contrast_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.contrast"]);
            }

            imageOptions.IsSaturationSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.saturation");
            if (imageOptions.IsSaturationSupported)
            {
               imageOptions.Saturation = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.saturation"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.saturation"))
            {
               imageOptions.Saturation_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.saturation"]);
            }

            imageOptions.IsHueSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.hue");
            if (imageOptions.IsHueSupported)
            {
               imageOptions.Hue = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.hue"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.hue"))
            {
               imageOptions.Hue_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.hue"]);
            }

            // This runs after hue was read, so for these model groups Hue and Hue_Default still
            // hold the camera's values while hue is reported as unsupported.
            if (IsN35110Group || IsN37210Group)
            {
               imageOptions.IsHueSupported = false;
            }
            imageOptions.IsSharpnessSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.sharpness");
            if (imageOptions.IsSharpnessSupported)
            {
               imageOptions.Sharpness = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.sharpness"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.sharpness"))
            {
               imageOptions.Sharpness_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.sharpness"]);
            }

            imageOptions.IsExpTargetSupported = response.BodyLines.ContainsKey("root.imagesource.i0.sensor.exptarget");
            if (imageOptions.IsExpTargetSupported)
            {
               imageOptions.ExpTarget = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.exptarget"]);
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.default.exptarget"))
            {
               imageOptions.ExpTarget_Default = Convert.ToByte(response.BodyLines["root.imagesource.i0.sensor.default.exptarget"]);
            }

            // Exposure, shutter speed and gain stay raw strings with no support flag, and a
            // missing key leaves the earlier value of that field untouched.
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.exposure"))
            {
               imageOptions.Exposure = (string)response.BodyLines["root.imagesource.i0.sensor.exposure"];
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.shutterspeed"))
            {
               imageOptions.ShutterSpeed = (string)response.BodyLines["root.imagesource.i0.sensor.shutterspeed"];
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.gain"))
            {
               imageOptions.Gain = (string)response.BodyLines["root.imagesource.i0.sensor.gain"];
            }
            if (response.BodyLines.ContainsKey("root.imagesource.i0.sensor.slowshutter"))
            {
               var slowShutter = (string)response.BodyLines["root.imagesource.i0.sensor.slowshutter"];
               // Only the exact lowercase text "on" turns slow shutter on. "On", "yes" or any
               // other value counts as off.
               if (slowShutter == "on")
               {
                  imageOptions.SlowShutter = true;
               }
               else
               {
                  imageOptions.SlowShutter = false;
               }
            }
         }
         catch (System.Threading.ThreadAbortException ex)
         {
            // A thread abort is rethrown as it is instead of being converted into a camera
            // parameter error by the general catch.
            throw ex;
         }
         catch (Exception ex)
         {
            throw new Peldatro.Camera.CameraParamsReceptionException(_conString, "VideoParams", ex);
         }
      }

      /// <summary>
      /// Устанавливает видеонастройки камеры.
      /// Sets video settings of camera.
      /// </summary>
      /// <param name="opt">Параматры видеонастройки.</param>
      public override void SetImageOptions(VideoSource.IAMImageOptions opt)
      {
         // The returned code is discarded, so callers learn of a failure only through the
         // CameraParamsSetException thrown inside.
         try
         {
            SendImageOptions2Camera(opt);
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Отправляет параметры видеонастроек камере.
      /// </summary>
      /// <param name="options">The options.</param>
      private VideoSource.HHERR_CODE SendImageOptions2Camera(VideoSource.IAMImageOptions options)
      {
         try
         {
            // oldOpt is the cached image options. When it is null, every field counts as changed
            // and is sent.
            var oldOpt = this.curVideoOptions != null 
               && this.curVideoOptions.ImageOptions != null
               ? this.curVideoOptions.ImageOptions : null;
			string updateParams = "";
            // The cast requires the NSeriesImageOptions type. Any other implementation throws
            // here, and the error is wrapped below as a set exception.
            var newOptions = (NSeriesImageOptions)options;
            // Each setting adds "&Key=value" only when it differs from the cache. Example: cached
            // Brightness 50, new Brightness 60 and all else equal gives exactly
            // "&ImageSource.I0.Sensor.Brightness=60".
            updateParams = ((oldOpt == null || oldOpt.Brightness != newOptions.Brightness) ? ("&ImageSource.I0.Sensor.Brightness=" + newOptions.Brightness) : "");
            updateParams += ((oldOpt == null || oldOpt.Contrast != newOptions.Contrast) ? ("&ImageSource.I0.Sensor.Contrast=" + newOptions.Contrast) : "");
            updateParams += ((oldOpt == null || oldOpt.Saturation != newOptions.Saturation) ? ("&ImageSource.I0.Sensor.Saturation=" + newOptions.Saturation) : "");
            updateParams += ((oldOpt == null || oldOpt.Hue != newOptions.Hue) ? ("&ImageSource.I0.Sensor.Hue=" + options.Hue) : "");
            updateParams += ((oldOpt == null || oldOpt.Sharpness != newOptions.Sharpness) ? ("&ImageSource.I0.Sensor.Sharpness=" + newOptions.Sharpness) : "");
            updateParams += ((oldOpt == null || oldOpt.ExpTarget != newOptions.ExpTarget) ? ("&ImageSource.I0.Sensor.ExpTarget=" + newOptions.ExpTarget) : "");
            // Exposure, slow shutter, shutter speed and gain are considered only for the Megapixel
            // subtype. For other subtypes they are never sent, yet they are still copied into the
            // cache below.
            updateParams += ((cameraSubtype == CameraSubtype.Megapixel) ? (((oldOpt == null || oldOpt.Exposure != newOptions.Exposure) ? ("&ImageSource.I0.Sensor.Exposure=" + newOptions.Exposure) : "") + ((oldOpt == null || oldOpt.SlowShutter != newOptions.SlowShutter) ? ("&ImageSource.I0.Sensor.SlowShutter=" + (newOptions.SlowShutter ? "on" : "off")) : "") + ((oldOpt == null || oldOpt.ShutterSpeed != newOptions.ShutterSpeed) ? ("&ImageSource.I0.Sensor.ShutterSpeed=" + newOptions.ShutterSpeed) : "") + ((oldOpt == null || oldOpt.Gain != newOptions.Gain) ? ("&ImageSource.I0.Sensor.Gain=" + newOptions.Gain) : "")) : "");
            // When nothing differs, no request is made and the cache is left unchanged, and the
            // method still returns success.
            if (updateParams.Length > 0)
            {
               string queryUserName = "admin";
               // The CGI path segment follows the account's level: Operator uses the operator
               // path, and every other level uses the admin path.
               if (securityLevel == Peldatro.Camera.UserSecurityLevelType.Operator)
               {
                  queryUserName = "operator";
               }
               // The port is appended only when it is positive and not 80. Port 8080 adds ":8080"
               // after the host, while 0 or 80 adds nothing.
               Peldatro.WebSourceView.HttpSource.SendRequestOverSocket(
                  "http://" + _conString.ip + ((_conString.port > 0 && _conString.port != 80) ? (":" + _conString.port) : "") + "/cgi-bin/" + queryUserName + "/param?action=update" + updateParams,
                  _conString, NetworkTimeouts);
               // The cache is updated only after the send returns without throwing, so a failed
               // send keeps the old values and the next call resends them. With no cache, nothing
               // is stored.
               if (oldOpt != null)
               {
                  oldOpt.Brightness = newOptions.Brightness;
                  oldOpt.Contrast = newOptions.Contrast;
                  oldOpt.Hue = newOptions.Hue;
                  oldOpt.Sharpness = newOptions.Sharpness;
                  oldOpt.Saturation = newOptions.Saturation;
                  oldOpt.ExpTarget = newOptions.ExpTarget;
                  oldOpt.Exposure = newOptions.Exposure;
                  oldOpt.SlowShutter = newOptions.SlowShutter;
                  oldOpt.ShutterSpeed = newOptions.ShutterSpeed;
                  oldOpt.Gain = newOptions.Gain;
               }
            }
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
         }
         catch (System.Threading.ThreadAbortException ex)
         {
            throw ex;
         }
         catch (Exception ex)
         {
            throw new Peldatro.Camera.CameraParamsSetException(_conString, "image Settings", ex);
         }
      }

      /// <summary>
      /// Completion callback for an asynchronous HttpWebRequest passed as the state object. It ends
      /// the response and publishes any failure through the exception manager instead of
      /// rethrowing. Every path, including a thread abort, aborts the request in finally.
      /// </summary>
      private void ImageOptionsSendCallback(IAsyncResult asynchronousResult)
      {
         System.Net.HttpWebRequest request = null;
         try
         {
            request = (System.Net.HttpWebRequest)asynchronousResult.AsyncState;
            request.EndGetResponse(asynchronousResult);
         }
         catch (System.Threading.ThreadAbortException)
         {
         }
         catch (Exception ex)
         {
            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(conString, "videoparams", ex));
         }
         finally
         {
            if (request != null)
            {
               request.Abort();
            }
         }
      }

		/// <summary>
      /// Gets the network configuration.
		/// </summary>
		/// <returns>Network settings of camera</returns>
		public override VideoSource.IAMNetworkOptions GetNetworkConfig()
		{
         VideoSource.IAMNetworkOptions result = null;
         // The LAN cache is refreshed first because both branches below clone cachedLAN.
         if (cachedLAN == null || this.invalidateLAN)
         {
            GetLanConfig();
         }
         // Wi-Fi addressing is considered for model N13100W, for the N1250 model constant, or when
         // the last recorded connection method was Wi-Fi.
         if (CamModel == "N13100W" ||
             CamModel == N1250 ||
             this._connectionMethod == Peldatro.Camera.ConnectionMethods.WiFi)
         {
            if (this.cachedWifi == null || this.invalidateWifi)
            {
               GetWifiConfig();
            }
            // When the camera's MAC matches the Wi-Fi interface MAC, the result keeps the DDNS,
            // PPPoE and port fields of the LAN clone. Its IP, gateway, subnet and primary DNS are
            // replaced with the Wi-Fi values, while DNS2 stays from LAN.
            if (this.MacAddress.SequenceEqual(this.cachedWifi.MAC))
            {
               this._connectionMethod = Peldatro.Camera.ConnectionMethods.WiFi;
               result = (VideoSource.IAMNetworkOptions)((VideoSource.NetworkOptions)this.cachedLAN).Clone();
               result.IP = this.cachedWifi.IP;
               result.Gateway = this.cachedWifi.Gateway;
               result.Subnet = this.cachedWifi.Subnet;
               result.DNS = this.cachedWifi.DNS;
            }
         }
         // LAN is the fallback whenever Wi-Fi was not selected, including when the MACs differ.
         // _connectionMethod is overwritten in both cases, and SetNetworkConfig relies on it.
         if (result == null)
         {
            this._connectionMethod = Peldatro.Camera.ConnectionMethods.LAN;
            result = (VideoSource.IAMNetworkOptions)((VideoSource.NetworkOptions)this.cachedLAN).Clone();
         }
         // The chosen values are mirrored into the shared NetworkSettings, and networkFilled marks
         // them as populated. Convert.ToUInt16 throws for a port outside 0 to 65535.
         NetworkSettings.Gateway = result.Gateway;
         NetworkSettings.Mask = result.Subnet;
         NetworkSettings.DNS = result.DNS;
			NetworkSettings.Port = Convert.ToUInt16(curVideoOptions.Port);
			NetworkSettings.WebPort = conString.port;
			NetworkSettings.networkFilled = true;
         // These are the same HTTP port bounds that SetLanConfig enforces before sending a new web
         // port.
         result.WebPortLowBound = NSeriesConstant.HttpPortLowBound;
         result.WebPortHighBound = NSeriesConstant.HttpPortHighBound;
         return result;
      }

      /// <summary>
      /// Runs four queries in order: eth0, DDNS, PPPoE and System. Missing eth0 keys are collected
      /// and reported together once the requests are finished. The DDNS, PPPoE and System keys are
      /// optional and simply leave defaults. On success the result is stored in cachedLAN,
      /// invalidateLAN is cleared, and a clone is returned so callers cannot alter the cache.
      /// </summary>
      private VideoSource.IAMNetworkOptions GetLanConfig()
      {
         VideoSource.NetworkOptions curOptions = new VideoSource.NetworkOptions();
         System.Net.HttpWebRequest request = null;
         string exceptionMessage = "";
         try
         {
            #region Network settings

            request = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + this.conString.ip +
               ((this.conString.port > 0
               && this.conString.port != 80) ?
               (":" + this.conString.port) : "") +
               "/cgi-bin/admin/param?action=list&group=General.Network.eth0",
                  this.conString, NetworkTimeouts);

            var response = GetResponse(request, true);

            if (response.BodyLines.ContainsKey("root.general.network.eth0.ipaddress"))
            {
               curOptions.IP = (string)response.BodyLines["root.general.network.eth0.ipaddress"];
            }
            else
            {
               // Each missing eth0 key adds its name, with commas after the first. Example: with
               // the subnet and DNS2 keys missing, the message becomes "Subnet,DNS2".
               exceptionMessage += "IP";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.subnetmask"))
            {
               curOptions.Subnet = (string)response.BodyLines["root.general.network.eth0.subnetmask"];
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "Subnet";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.defaultrouter"))
            {
               curOptions.Gateway = (string)response.BodyLines["root.general.network.eth0.defaultrouter"];
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "Gateway";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.dnsserver1"))
            {
               curOptions.DNS = (string)response.BodyLines["root.general.network.eth0.dnsserver1"];
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "DNS";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.dnsserver2"))
            {
               curOptions.DNS2 = (string)response.BodyLines["root.general.network.eth0.dnsserver2"];
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "DNS2";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.bootproto"))
            {
               var bootP = (string)response.BodyLines["root.general.network.eth0.bootproto"];
               // Only the exact text "dhcp" counts as DHCP on. Any other boot protocol value means
               // off.
               if (bootP == "dhcp")
               {
                  curOptions.DHCPOn = true;
               }
               else
               {
                  curOptions.DHCPOn = false;
               }
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "DHCP";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.dnsauto"))
            {
               var autoDNS = (string)response.BodyLines["root.general.network.eth0.dnsauto"];
               if (autoDNS == "on")
               {
                  curOptions.AutoDNS = true;
               }
               else
               {
                  curOptions.AutoDNS = false;
               }
            }
            else
            {
               exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "AutoDNS";
            }

            if (response.BodyLines.ContainsKey("root.general.network.eth0.macaddress"))
            {
               curOptions.MAC = MACAddress.StringToMacAddress((string)response.BodyLines["root.general.network.eth0.macaddress"]);
            }
            else
            {
               // The ARP fallback resolves the MAC from the IP read above, so it depends on the
               // eth0 IP key. If the lookup fails or is disabled, "MAC" is added to the missing
               // list.
               if (this.EnableGetMacByARP)
               {
                  try
                  {
                     curOptions.MAC = VideoSource.ToolsClass.GetMacByARP(curOptions.IP);
                  }
                  catch (Exception)
                  {
                     exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "MAC";
                  }
               }
               else
               {
                  exceptionMessage += ((exceptionMessage.Length == 0) ? "" : ",") + "MAC";
               }
            }
            #endregion

            #region DDNS Settings

            request = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + this.conString.ip +
               ((this.conString.port > 0
               && this.conString.port != 80) ?
               (":" + this.conString.port) : "") +
               "/cgi-bin/admin/param?action=list&group=General.Network.DDNS",
                  this.conString, NetworkTimeouts);


            // request is reassigned for each query, so the finally block aborts only the most
            // recent one.
            response = new Peldatro.WebSourceView.CameraResponse(request, null, 0, true, null, default(System.Threading.CancellationToken), true);

            // Both capitalisations of the enabled key are accepted, and the mixed-case key wins
            // when both exist. If neither is present, DDNSOn keeps the value set by the
            // NetworkOptions constructor.
            if (response.BodyLines.ContainsKey("root.general.network.ddns.Enabled"))
            {
               var ddns = (string)response.BodyLines["root.general.network.ddns.Enabled"];
               // Only the exact text "yes" enables DDNS. Any other value disables it.
               if (ddns == "yes")
               {
                  curOptions.DDNSOn = true;
               }
               else
               {
                  curOptions.DDNSOn = false;
               }
            }
            else if (response.BodyLines.ContainsKey("root.general.network.ddns.enabled"))
            {
               var ddns = (string)response.BodyLines["root.general.network.ddns.enabled"];
               if (ddns == "yes")
               {
                  curOptions.DDNSOn = true;
               }
               else
               {
                  curOptions.DDNSOn = false;
               }
            }

            if (response.BodyLines.ContainsKey("root.general.network.ddns.ddnsserver"))
            {
               curOptions.DDNSProvider = (string)response.BodyLines["root.general.network.ddns.ddnsserver"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.ddns.username"))
            {
               curOptions.DDNSRegname = (string)response.BodyLines["root.general.network.ddns.username"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.ddns.password"))
            {
               curOptions.DDNSPass = (string)response.BodyLines["root.general.network.ddns.password"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.ddns.hostname"))
            {
               curOptions.DDNSDomainName = (string)response.BodyLines["root.general.network.ddns.hostname"];
            }

            #endregion

            #region PPPOE Settings

            request = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + this.conString.ip +
               ((this.conString.port > 0
               && this.conString.port != 80) ?
               (":" + this.conString.port) : "") +
               "/cgi-bin/admin/param?action=list&group=General.Network.pppoe",
                  this.conString, NetworkTimeouts);


            response = new Peldatro.WebSourceView.CameraResponse(request, null, 0, true, null, default(System.Threading.CancellationToken), true);

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.enabled"))
            {
               var pppoe = (string)response.BodyLines["root.general.network.pppoe.enabled"];
               if (pppoe == "yes")
               {
                  curOptions.PPPOEOn = true;
               }
               else
               {
                  curOptions.PPPOEOn = false;
               }
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.ipaddress"))
            {
               curOptions.PPPOEIP = (string)response.BodyLines["root.general.network.pppoe.ipaddress"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.userid"))
            {
               curOptions.PPPOELogin = (string)response.BodyLines["root.general.network.pppoe.userid"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.password"))
            {
               curOptions.PPPOEPwd = (string)response.BodyLines["root.general.network.pppoe.password"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.dnsautod"))
            {
               var pppoeAutoDNS = (string)response.BodyLines["root.general.network.pppoe.dnsautod"];
               if (pppoeAutoDNS == "yes")
               {
                  curOptions.PPPOEAutoDNS = true;
               }
               else
               {
                  curOptions.PPPOEAutoDNS = false;
               }
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.dnsserver1"))
            {
               curOptions.PPPOEDNS1 = (string)response.BodyLines["root.general.network.pppoe.dnsserver1"];
            }

            if (response.BodyLines.ContainsKey("root.general.network.pppoe.dnsserver2"))
            {
               curOptions.PPPOEDNS2 = (string)response.BodyLines["root.general.network.pppoe.dnsserver2"];
            }

            #endregion

            #region WEB Settings

            request = Peldatro.WebSourceView.HttpSource.GetWebRequest("http://" + this.conString.ip +
                  ((this.conString.port > 0 && this.conString.port != 80) ? (":" + this.conString.port) : "")
                  + "/cgi-bin/admin/param?action=list&group=General.System",
               this.conString, NetworkTimeouts);

            response = new Peldatro.WebSourceView.CameraResponse(request, null, 0, true, null, default(System.Threading.CancellationToken), true);
            if (response.BodyLines.ContainsKey("root.general.system.httpport"))
            {
               curOptions.WebPort = Convert.ToInt32(response.BodyLines["root.general.system.httpport"]);
            }

            #endregion

            // No data port is reported for this camera, so the field is cleared explicitly.
            curOptions.DataPort = null;

            // This overwrites any HTTP port read from General.System above, so the cached web port
            // is always the port currently used to connect.
            curOptions.WebPort = conString.port;
            NetworkSettings.WebPort = conString.port;
            NetworkSettings.Port = Convert.ToUInt16(curVideoOptions.Port);

         }
         catch (System.Threading.ThreadAbortException)
         {
         }
         catch (Exception ex)
         {
            // Any failure other than a thread abort is wrapped as a reception exception tagged
            // NetworkParams, and cachedLAN is left unchanged.
            throw new Peldatro.Camera.CameraParamsReceptionException(_conString, "NetworkParams", ex);
         }
         finally
         {
            if (request != null)
            {
               request.Abort();
            }
         }

         // This check runs after finally has aborted the request. If any mandatory eth0 key was
         // missing, nothing is cached, even though the other values were read.
         if (exceptionMessage.Length > 0)
         {
            throw new Peldatro.Camera.CameraParamsReceptionException(_conString, exceptionMessage, "");
         }

         // invalidateLAN is cleared only on this success path, so GetNetworkConfig refetches after
         // any failure.
         cachedLAN = curOptions;
         this.invalidateLAN = false;
         return (VideoSource.IAMNetworkOptions)curOptions.Clone();

      }

      /// <summary>
      /// Устанавливает сетевую конфигурацию камеры.
      /// Sets network configuration of camera.
      /// </summary>
      /// <param name="options">Options of conenction</param>
      public override void SetNetworkConfig(VideoSource.IAMNetworkOptions options)
      {
         // The security level is looked up once and kept in the field. Anything below
         // Administrator throws before any request is sent.
         if (securityLevel == Peldatro.Camera.UserSecurityLevelType.Unknown)
         {
            securityLevel = GetUserSecurityLevel();
         }

         if (securityLevel < Peldatro.Camera.UserSecurityLevelType.Administrator)
         {
            throw new Peldatro.Camera.PermissionRestrictionException(_conString, securityLevel);
         }

         // The refresh guarantees that _connectionMethod and cachedLAN are current, because
         // SetLanConfig diffs the new options against cachedLAN.
         if (_connectionMethod == Peldatro.Camera.ConnectionMethods.Unknown ||
            this.invalidateLAN ||
            this.invalidateWifi)
         {
            GetNetworkConfig();
         }
         if (_connectionMethod == Peldatro.Camera.ConnectionMethods.LAN)
         {
            // Over LAN, addressing, DNS, DHCP, port, DDNS and PPPoE all go through the LAN update.
            SetLanConfig(options, fullSetting: true);
         }
         else
         {
            // Over Wi-Fi, the LAN update sends only port, DDNS and PPPoE. The IP, gateway, DNS and
            // subnet go to the Wi-Fi configuration instead. The error codes returned by both calls
            // are ignored here.
            SetLanConfig(options, fullSetting: false);
            var wifiOptions = new WifiOptions();
            wifiOptions.IP = options.IP;
            wifiOptions.Gateway = options.Gateway;
            wifiOptions.DNS = options.DNS;
            wifiOptions.Subnet = options.Subnet;
            SetWifiConfig(wifiOptions, fullSetting: false);
         }
         // SetLanConfig sets NeedReboot before building its query, whether or not any value
         // differs. The flag is cleared after the reboot call so the next change starts fresh.
         if (NeedReboot)
         {
            Reboot(RebootInterval, ConnectInterval, true, true);
            NeedReboot = false;
         }
			// Listeners receive the submitted options object, not values read back from the
			// camera.
			SendCameraSettingsChanged(new object[]
			{
				options
			});
		}

      /// <summary>
      /// Sets the lan config.
      /// </summary>
      /// <param name="options">The options.</param>
      private VideoSource.HHERR_CODE SetLanConfig(VideoSource.IAMNetworkOptions options, bool fullSetting)
      {
         // Repeats the permission and freshness checks, so this method keeps its own preconditions
         // even when called without SetNetworkConfig.
         if (securityLevel == Peldatro.Camera.UserSecurityLevelType.Unknown)
         {
           securityLevel = GetUserSecurityLevel();
         }

         if (securityLevel < Peldatro.Camera.UserSecurityLevelType.Administrator)
         {
            throw new Peldatro.Camera.PermissionRestrictionException(_conString, securityLevel);
         }

         if (_connectionMethod == Peldatro.Camera.ConnectionMethods.Unknown ||
            invalidateLAN ||
            invalidateWifi)
         {
            GetNetworkConfig();
         }

         VideoSource.HHERR_CODE result = VideoSource.HHERR_CODE.HHERR_NOERROR;
         // Every changed parameter is appended to this single update URL, so the camera receives
         // all of them in one request.
         string urlStr = "http://" + this.conString.Host + "/cgi-bin/admin/param?action=update";
         System.Net.HttpWebRequest request = null;
         try
         {
            NeedReboot = true;
            #region Network settings
            if (fullSetting)
            {
               if (IsIPValid(options.IP) && cachedLAN.IP != options.IP)
               {
                  urlStr += "&General.Network.eth0.IPAddress=" + options.IP;
               }

               if (IsIPValid(options.Subnet) && cachedLAN.Subnet != options.Subnet)
               {
                  urlStr += "&General.Network.eth0.SubnetMask=" + options.Subnet;
               }

               if (IsIPValid(options.Gateway) && cachedLAN.Gateway != options.Gateway)
               {
                  urlStr += "&General.Network.eth0.DefaultRouter=" + options.Gateway;
               }

               if (options.DNS != "" && options.DNS != "..." && cachedLAN.DNS != options.DNS)
               {
                  urlStr += "&General.Network.eth0.DNSServer1=" + options.DNS;
               }

               if (cachedLAN.DNS2 != options.DNS2)
               {
                  urlStr += "&General.Network.eth0.DNSServer2=" + options.DNS2;
               }

               if (cachedLAN.AutoDNS != options.AutoDNS)
               {
                  urlStr += "&General.Network.eth0.DNSAuto=" + (options.AutoDNS ? "on" : "off");
               }

               if (cachedLAN.DHCPOn != options.DHCPOn)
               {
                  urlStr += "&General.Network.eth0.BootProto=" + (options.DHCPOn ? "dhcp" : "none");
               }
            }

            if (cachedLAN.WebPort != options.WebPort)
            {
               // Port 80 is always accepted, and any other port must lie within the bounds.
               // Example: a port outside the bounds is only logged and is not added to the query.
               if (options.WebPort == 80 || (options.WebPort >= NSeriesConstant.HttpPortLowBound && options.WebPort <= NSeriesConstant.HttpPortHighBound))
               {
                  urlStr += "&General.System.HTTPPort=" + options.WebPort;
               }
               else
               {
                  log.Warn(string.Format(Messages.Log_InvalidHttpPort, options.WebPort, CamModel));
               }
            }
            #endregion

            #region DDNS settings
            if (cachedLAN.DDNSOn != options.DDNSOn)
            {
               urlStr += "&General.Network.DDNS.Enabled=" + (options.DDNSOn ? "yes" : "no");
            }

            // Free-text DDNS and PPPoE fields are URI-escaped, while address fields are appended
            // as they are. An empty value is never sent, so these fields cannot be cleared from
            // here.
            if (!string.IsNullOrEmpty(options.DDNSProvider) && cachedLAN.DDNSProvider != options.DDNSProvider)
            {
               urlStr += "&General.Network.DDNS.DDNSServer=" + Uri.EscapeDataString(options.DDNSProvider);
            }

            if (!string.IsNullOrEmpty(options.DDNSRegname) && cachedLAN.DDNSRegname != options.DDNSRegname)
            {
               urlStr += "&General.Network.DDNS.UserName=" + Uri.EscapeDataString(options.DDNSRegname);
            }

            if (!string.IsNullOrEmpty(options.DDNSPass) && cachedLAN.DDNSPass != options.DDNSPass)
            {
               urlStr += "&General.Network.DDNS.Password=" + Uri.EscapeDataString(options.DDNSPass);
            }

            if (!string.IsNullOrEmpty(options.DDNSDomainName) && cachedLAN.DDNSDomainName != options.DDNSDomainName)
            {
               urlStr += "&General.Network.DDNS.HostName=" + Uri.EscapeDataString(options.DDNSDomainName);
            }
            #endregion

            #region PPPOE settings

            if (cachedLAN.PPPOEOn != options.PPPOEOn)
            {
               urlStr += "&General.Network.PPPoE.Enabled=" + (options.PPPOEOn ? "yes" : "no");
            }

            if (!string.IsNullOrEmpty(options.PPPOEIP) && cachedLAN.PPPOEIP != options.PPPOEIP)
            {
               urlStr += "&General.Network.PPPoE.IPAddress=" + options.PPPOEIP;
            }

            if (!string.IsNullOrEmpty(options.PPPOELogin) && cachedLAN.PPPOELogin != options.PPPOELogin)
            {
               urlStr += "&General.Network.PPPoE.UserID=" + Uri.EscapeDataString(options.PPPOELogin);
            }

            if (!string.IsNullOrEmpty(options.PPPOEPwd) && cachedLAN.PPPOEPwd != options.PPPOEPwd)
            {
               urlStr += "&General.Network.PPPoE.Password=" + Uri.EscapeDataString(options.PPPOEPwd);
            }

            if (cachedLAN.PPPOEAutoDNS != options.PPPOEAutoDNS)
            {
               urlStr += "&General.Network.PPPoE.DNSAutod=" + (options.PPPOEAutoDNS ? "on" : "off");
            }

            if (!string.IsNullOrEmpty(options.PPPOEDNS1) && cachedLAN.PPPOEDNS1 != options.PPPOEDNS1)
            {
               urlStr += "&General.Network.PPPoE.DNSServer1=" + options.PPPOEDNS1;
            }

            if (!string.IsNullOrEmpty(options.PPPOEDNS2) && cachedLAN.PPPOEDNS2 != options.PPPOEDNS2)
            {
               urlStr += "&General.Network.PPPoE.DNSServer2=" + options.PPPOEDNS2;
            }

            #endregion

            request = Peldatro.WebSourceView.HttpSource.GetWebRequest(urlStr, conString, NetworkTimeouts);

            var response = new Peldatro.WebSourceView.CameraResponse(request, null, 0, true, null, default(System.Threading.CancellationToken), true);
            // This update runs only if the request above did not throw. Over LAN, a valid new IP
            // becomes the target of later requests. Over Wi-Fi the IP is left unchanged, because
            // the LAN address is not the one in use.
            if (_connectionMethod == Peldatro.Camera.ConnectionMethods.LAN && IsIPValid(options.IP))
            {
               conString.ip = options.IP;
            }
            conString.port = (ushort)options.WebPort;
            NetworkSettings.conString.port = conString.port;
            // The shared NetworkSettings mirror is updated for the LAN interface only, using the
            // same filters as the query.
            if (_connectionMethod == Peldatro.Camera.ConnectionMethods.LAN)
            {
               NetworkSettings.conString.ip = conString.ip;
               if (IsIPValid(options.Subnet))
               {
                  NetworkSettings.Mask = options.Subnet;
               }
               if (IsIPValid(options.Gateway))
               {
                  NetworkSettings.Gateway = options.Gateway;
               }
               if (options.DNS != "" && options.DNS != "...")
               {
                  NetworkSettings.DNS = options.DNS;
               }
               NetworkSettings.networkFilled = true;
            }
            // cachedLAN still holds the values from before the update, so it is marked stale and
            // the next GetNetworkConfig reads the camera again.
            this.invalidateLAN = true;
         }
         catch (Exception ex)
         {
            // Failures are not thrown. The request is aborted, the error is published unless it is
            // a thread abort, and ERR_SDK_PARAM is returned.
            if (request != null)
            {
               request.Abort();
            }
            if (!(ex is System.Threading.ThreadAbortException))
            {
               Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(conString, "NetworkParams", ex));
            }
            result = VideoSource.HHERR_CODE.ERR_SDK_PARAM;
         }
         return result;
      }

		/// <summary>
		/// Rejects only the three placeholder forms and does no format check. "abc" or null returns
		/// true.
		/// </summary>
		private static bool IsIPValid(string ip)
		{
			bool result;
			if (ip == "" || ip == "..." || ip == "0.0.0.0")
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
   }
}
