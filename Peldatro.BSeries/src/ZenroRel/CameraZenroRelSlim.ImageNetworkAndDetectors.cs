/*
 * Reads and writes camera settings through HTTP GET calls to the device's cgi-bin scripts
 * (videoparameter_cgi, videoother_cgi, network_cgi, ddns_cgi), hands motion and sensor settings to
 * helper objects, and starts alarm listeners. Each HTTP method builds a URL from
 * _conString.HttpHost, sends it through HttpSource.GetWebRequest and wraps the reply in
 * CameraResponse. Other failures abort the request and are rethrown as a camera parameter
 * exception. SetNetworkConfig sends DDNS before the network settings and then acts on the
 * _needReboot flag that SetNetworkParameters raises.
 */
using System;
using System.Drawing.Imaging;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Peldatro.Net;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.BSeries.Support;
using Peldatro.Log4net.Extensions;

using VideoSource;
using ExManager = Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager;
using Peldatro.BSeries.API;
using Peldatro.AlarmListeners;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.Core;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.BSeries.ZenroRel
{
    public partial class CameraZenroRelSlim : BSeriesBaseCamera
    {
        /// <summary>
        /// Fills value, or a new BSeriesImageOptions, from videoparameter_cgi for the connection's
        /// channel. Each key that is found is parsed as a byte and passed through Helper.Scaling,
        /// together with the maximum that ImageOptionsStandart.Distribute gives for this model and
        /// firmware and with maxValueParamImageOptions. A key absent from the reply leaves the
        /// matching property unchanged.
        /// </summary>
        public BSeriesImageOptions GetImageBaseOptions(BSeriesImageOptions value = null)
        {
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            if (value == null) value = new BSeriesImageOptions();
            try
            {
                string url = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                    _conString.HttpHost, "videoparameter_cgi", "get", this._conString.channel);
                request = HttpSource.GetWebRequest(url, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                // A 200 reply whose body contains "Request failed" is treated as an error too.
                // Newlines in the body are replaced by spaces for the exception text.
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(this._conString, httpResponse.BodyLinesStr.Replace('\n', ' '), httpResponse.ResponseCode);
                }
                string opt = string.Empty;
                byte valueForDiblType = 0;
                var currImageOptionsStandart = ImageOptionsStandart.Distribute(this.CamModel, this.FirmwareVersion as BSeriesFirmwareVersion);
                if (httpResponse.BodyLines.Contains(opt = "brightness"))
                {
                    // Convert.ToByte accepts only 0..255, so a reply of "300" throws
                    // OverflowException, which the catch below wraps in
                    // CameraParamsReceptionException.
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    value.Brightness = Helper.Scaling(valueForDiblType, currImageOptionsStandart.BrightnessMax, maxValueParamImageOptions);
                }
                if (httpResponse.BodyLines.Contains(opt = "contrast"))
                {
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    value.Contrast = Helper.Scaling(valueForDiblType, currImageOptionsStandart.ContrastMax, maxValueParamImageOptions);
                }
                if (httpResponse.BodyLines.Contains(opt = "saturation"))
                {
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    value.Saturation = Helper.Scaling(valueForDiblType, currImageOptionsStandart.SaturationMax, maxValueParamImageOptions);
                }
                if (httpResponse.BodyLines.Contains(opt = "acutance"))
                {
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    value.Acutance = Helper.Scaling(valueForDiblType, currImageOptionsStandart.AcutanceMax, maxValueParamImageOptions);
                }
                if (httpResponse.BodyLines.Contains(opt = "chroma"))
                {
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    // The camera's chroma key feeds the Hue property; SendImageBaseOptions2Camera
                    // writes it back as Chroma.
                    value.Hue = Helper.Scaling(valueForDiblType, currImageOptionsStandart.HueMax, maxValueParamImageOptions);
                }
                if (httpResponse.BodyLines.Contains(opt = "gamma"))
                {
                    valueForDiblType = Convert.ToByte(httpResponse.BodyLines[opt].ToString());
                    value.Gamma = Helper.Scaling(valueForDiblType, currImageOptionsStandart.GammaMax, maxValueParamImageOptions);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                // On any other failure the pending request is aborted through the Abort overload
                // that takes the response, and the error is wrapped with the method name.
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsReceptionException(this._conString, "GetImageBaseOptions", exc);
            }
            return value;
        }

        /// <summary>
        /// Получить доп-е опции изображения камеры
        /// </summary>
        /// <param name="value">Если не null, то считанные параметры заполняются в созданный объект данных</param>
        /// <returns>Возвращает объект типа ImageOptions, заполненный считанными данными</returns>
        /// <exception cref="CameraParamsReceptionException"></exception>
        public BSeriesImageOptions GetImageOtherOptions(BSeriesImageOptions value = null)
        {
            // Reads videoother_cgi for the channel into value, or into a new object. Here a bad
            // reply throws RequestFailedException with the URL instead of
            // CameraErrorResponseException; either way the outer catch wraps it in
            // CameraParamsReceptionException.
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            if (value == null) value = new BSeriesImageOptions();
            try
            {
                string url = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                    _conString.HttpHost, "videoother_cgi", "get", this._conString.channel);
                request = HttpSource.GetWebRequest(url, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new RequestFailedException(url);
                }
                string opt = string.Empty;
                if (httpResponse.BodyLines.Contains(opt = "powerfrequency"))
                {
                    string valueAsStr = httpResponse.BodyLines[opt].ToString();
                    // Matching is case-insensitive through ToLower, so "50Hz" and "50HZ" both give
                    // v50HZ. Unknown text throws NotImplementedException, which the outer catch
                    // also wraps.
                    switch (valueAsStr.ToLower())
                    {
                        case "auto":
                            value.PowerFreq = PowerFrequency.Auto;
                            break;
                        case "50hz":
                            value.PowerFreq = PowerFrequency.v50HZ;
                            break;
                        case "60hz":
                            value.PowerFreq = PowerFrequency.v60HZ;
                            break;
                        default:
                            throw new NotImplementedException($"ImageOptions.PowerFrequency = {valueAsStr}");
                    }
                }
                if (httpResponse.BodyLines.Contains(opt = "irlamptype"))
                {
                    string valueAsStr = httpResponse.BodyLines[opt].ToString();
                    // The text is mapped to the numeric IrLightingType: high → 0, low → 1, off →
                    // 2. This is the inverse of the table in SendImageOtherOptions2Camera.
                    switch (valueAsStr.ToLower())
                    {
                        case "high":
                            value.IrLightingType = 0;
                            break;
                        case "low":
                            value.IrLightingType = 1;
                            break;
                        case "off":
                            value.IrLightingType = 2;
                            break;
                        default:
                            throw new NotImplementedException($"ImageOptions.IrLightingType = {valueAsStr}");
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsReceptionException(this._conString, "GetImageOtherOptions", exc);
            }
            return value;
        }

        #region Set ImageOptions

        /// <summary>
        /// Устанавливает у камеры заполннеые параметры изображения/отображения
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Если true-1 - параметры изображения в камере установлены</returns>
        /// <exception cref="CameraParamsSetException"></exception>
        protected override HHERR_CODE SendImageOptions2Camera(IAMImageOptions value)
        {
            // Sends the base options first and then the other options, and stops at the first step
            // that returns anything but HHERR_NOERROR. A value that is not a BSeriesImageOptions
            // fails the cast and is reported as CameraParamsSetException.
            HHERR_CODE rt = HHERR_CODE.HHERR_NOERROR;
            try
            {
                BSeriesImageOptions imgOpt = (BSeriesImageOptions)value;
                rt = SendImageBaseOptions2Camera(imgOpt);
                // SendImageBaseOptions2Camera reports a rejected request by returning
                // HHNET_COM_ERROR rather than throwing. This return therefore stops the second
                // request from being sent after the first one failed.
                if (rt != HHERR_CODE.HHERR_NOERROR) return rt;
                rt = SendImageOtherOptions2Camera(imgOpt);
                if (rt != HHERR_CODE.HHERR_NOERROR) return rt;
            }
            catch (ThreadAbortException) { rt = HHERR_CODE.HHNET_COM_ERROR; }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(this._conString, "SendImageOptions2Camera", exc);
            }
            return rt;
        }

        /// <summary>
        /// Устанавливает у камеры заполнненые базовые параметры изображения/отображения
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Если true-1 - параметры изображения в камере установлены</returns>
        /// <exception cref="CameraParamsSetException"></exception>
        protected HHERR_CODE SendImageBaseOptions2Camera(IAMImageOptions value)
        {
            // Builds one videoparameter_cgi set request that holds only the parameters
            // ImageOptionsStandart marks as supported for this model and firmware. Each value goes
            // through Helper.Scaling with maxValueParamImageOptions and the device maximum, in the
            // reverse order of GetImageBaseOptions. For example, with only brightness and contrast
            // supported, the URL ends in "&channel=N&Brightness=a&Contrast=b".
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            HHERR_CODE rt = HHERR_CODE.HHERR_NOERROR;

            try
            {
                BSeriesImageOptions imgOpt = (BSeriesImageOptions)value;

                //Управляющие параметры
                string command = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                    _conString.HttpHost, "videoparameter_cgi", "set", this._conString.channel);
                var currImageOptionsStandart = ImageOptionsStandart.Distribute(this._camModel, this.FirmwareVersion as BSeriesFirmwareVersion);
                if (currImageOptionsStandart.BrightnessSupported)
                    command += string.Format("&Brightness={0}", Helper.Scaling(imgOpt.Brightness, maxValueParamImageOptions, currImageOptionsStandart.BrightnessMax));
                if (currImageOptionsStandart.ContrastSupported)
                    command += string.Format("&Contrast={0}", Helper.Scaling(imgOpt.Contrast, maxValueParamImageOptions, currImageOptionsStandart.ContrastMax));
                if (currImageOptionsStandart.SaturationSupported)
                    command += string.Format("&Saturation={0}", Helper.Scaling(imgOpt.Saturation, maxValueParamImageOptions, currImageOptionsStandart.SaturationMax));
                if (currImageOptionsStandart.AcutanceSupported)
                    command += string.Format("&Acutance={0}", Helper.Scaling(imgOpt.Acutance, maxValueParamImageOptions, currImageOptionsStandart.AcutanceMax));
                if (currImageOptionsStandart.HueSupported)
                    command += string.Format("&Chroma={0}", Helper.Scaling(imgOpt.Hue, maxValueParamImageOptions, currImageOptionsStandart.HueMax));
                if (currImageOptionsStandart.GammaSupported)
                    command += string.Format("&Gamma={0}", Helper.Scaling(imgOpt.Gamma, maxValueParamImageOptions, currImageOptionsStandart.GammaMax));
                // White-balance red, blue and green are written here but are not read back by
                // GetImageBaseOptions.
                if (currImageOptionsStandart.WBRedSupported)
                    command += string.Format("&Red={0}", Helper.Scaling(imgOpt.WBRed, maxValueParamImageOptions, currImageOptionsStandart.WBRedMax));
                if (currImageOptionsStandart.WBBlueSupported)
                    command += string.Format("&Blue={0}", Helper.Scaling(imgOpt.WBBlue, maxValueParamImageOptions, currImageOptionsStandart.WBBlueMax));
                if (currImageOptionsStandart.WBGreenSupported)
                    command += string.Format("&Green={0}", Helper.Scaling(imgOpt.WBGreen, maxValueParamImageOptions, currImageOptionsStandart.WBGreenMax));

                //Запрос у видеосервера
                request = HttpSource.GetWebRequest(command, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                // A rejected set is returned as HHNET_COM_ERROR. Only exceptions raised while
                // building or sending the request become CameraParamsSetException.
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    rt = HHERR_CODE.HHNET_COM_ERROR;
                }
            }
            catch (ThreadAbortException) { rt = HHERR_CODE.HHNET_COM_ERROR; }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsSetException(this._conString, "SendImageBaseOptions2Camera", exc);
            }
            return rt;
        }
        /// <summary>
        /// Устанавливает у камеры заполннеые доп-е параметры изображения/отображения
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Если true-1 - параметры изображения в камере установлены</returns>
        /// <exception cref="CameraParamsSetException"></exception>
        protected HHERR_CODE SendImageOtherOptions2Camera(IAMImageOptions value)
        {
            // Builds one videoother_cgi set request. PowerFrequency is appended only when the
            // model and firmware support it, while IRLamptype is always appended.
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            HHERR_CODE rt = HHERR_CODE.HHERR_NOERROR;
            try
            {
                BSeriesImageOptions imgOpt = (BSeriesImageOptions)value;

                //Управляющие параметры
                string command = string.Format("http://{0}/cgi-bin/{1}?action={2}&channel={3}",
                    _conString.HttpHost, "videoother_cgi", "set", this._conString.channel);

                ImageOptionsStandart currImageOptionsStandart = ImageOptionsStandart.Distribute(this._camModel, this.FirmwareVersion as BSeriesFirmwareVersion);
                string valueString = "";
                if (currImageOptionsStandart.PowerFreqSupported)
                {
                    // The enum values map to the texts auto, 50HZ and 60HZ. GetImageOtherOptions
                    // lower-cases the reply, so reading these back gives the same enum.
                    switch (imgOpt.PowerFreq)
                    {
                        case PowerFrequency.Auto:
                            valueString = "auto";
                            break;
                        case PowerFrequency.v50HZ:
                            valueString = "50HZ";
                            break;
                        case PowerFrequency.v60HZ:
                            valueString = "60HZ";
                            break;
                        default:
                            throw new NotImplementedException($"ImageOptions.PowerFrequency = {imgOpt.PowerFreq}");
                    }
                    command += string.Format("&PowerFrequency={0}", valueString);
                }

                valueString = "";
                // An IrLightingType outside 0..2 throws here, before any request is sent. A value
                // of 3, for example, ends in CameraParamsSetException and leaves the camera
                // unchanged.
                switch (imgOpt.IrLightingType)
                {
                    case 0:
                        valueString = "high";
                        break;
                    case 1:
                        valueString = "low";
                        break;
                    case 2:
                        valueString = "off";
                        break;
                    default:
                        throw new NotImplementedException($"ImageOptions.IrLightingType = {imgOpt.IrLightingType}");
                }
                command += string.Format("&IRLamptype={0}", valueString);
                //Запрос у видеосервера
                request = HttpSource.GetWebRequest(command, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                // Unlike the base options, a rejected set throws RequestFailedException, so the
                // caller gets CameraParamsSetException rather than an error code.
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new RequestFailedException(command);
                }
            }
            catch (ThreadAbortException)
            {
                rt = HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsSetException(this._conString, "SendImageOtherOptions2Camera", exc);
            }
            return rt;
        }
        #endregion

        #region GetImage
        /// <summary>
        /// Snapshots are taken through the CGI path. ConfigureAwait(false) lets the continuation
        /// run without the caller's synchronization context.
        /// </summary>
        public override async Task<Byte[]> GetImageAsync(ImageFormat imageFormat = null, AudioVideoFormats.VideoResolution resolution = null, Int32 timeout = -1, CancellationToken cancelToken = default(CancellationToken))
        {
            return await GetImageByCgiAsync(imageFormat, resolution, timeout, cancelToken).ConfigureAwait(false);
        }
        #endregion

        #region Network Config

        /// <summary>
        /// Collects the network settings and copies DHCPOnByDefault from the model's supported
        /// functions. DDNS settings are added only when the session is Administrator; otherwise
        /// those fields keep the defaults of a new NetworkOptions. The result is passed to
        /// UpdateParams before it is returned.
        /// </summary>
        public override IAMNetworkOptions GetNetworkConfig()
        {
            NetworkOptions rt = new NetworkOptions();
            try
            {
                this.GetNetworkParameters(ref rt);
                if (this.securityLevel == UserSecurityLevelType.Administrator)
                    this.GetDDNSParameters(ref rt);
                rt.DefaultDHCPOn = this.CamSupportFunctions.DHCPOnByDefault;

                // When the IP the camera reports differs from the one in the connection string,
                // for example when the camera is reached through another address, the connection
                // method is switched to Other.
                if (rt.IP != this._conString.ip)
                    this._connectionMethod = ConnectionMethods.Other;

                this.UpdateParams(rt);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(this._conString, "GetNetworkConfig", exc);
            }
            return rt;
        }

        /// <summary>
        /// Reads network_cgi, which takes no channel, and copies each key that is present into
        /// value; absent keys leave the field as it was. Numeric keys go through Convert.ToInt32,
        /// so a non-numeric port ends in CameraParamsReceptionException.
        /// </summary>
        protected virtual void GetNetworkParameters(ref NetworkOptions value)
        {
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;

            try
            {
                string url;
                url = string.Format("http://{0}/cgi-bin/{1}?action={2}", _conString.HttpHost, "network_cgi", "get");
                request = HttpSource.GetWebRequest(url, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(this._conString,
                        httpResponse.BodyLinesStr.Replace('\n', ' '), httpResponse.ResponseCode);
                }

                string opt = string.Empty;
                if (httpResponse.BodyLines.Contains(opt = "subnetmask"))
                    value.Subnet = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "defaultrouter"))
                    value.Gateway = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "dnsserver1"))
                    value.DNS = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "dnsserver2"))
                    value.DNS2 = httpResponse.BodyLines[opt].ToString();

                // When both port and webport appear, webport is read second and its value wins.
                if (httpResponse.BodyLines.Contains(opt = "port"))
                    value.WebPort = Convert.ToInt32(httpResponse.BodyLines[opt]);

                //если такой параметр есть значит была считана не проприетарная страница
                if (httpResponse.BodyLines.Contains(opt = "webport"))
                    value.WebPort = Convert.ToInt32(httpResponse.BodyLines[opt]);

                if (httpResponse.BodyLines.Contains(opt = "dataport"))
                    value.DataPort = Convert.ToInt32(httpResponse.BodyLines[opt]);

                // Only the exact text "dhcp" turns DHCPOn on. Any other boot protocol, such as the
                // none that SetNetworkParameters writes, gives false.
                if (httpResponse.BodyLines.Contains(opt = "bootproto"))
                    value.DHCPOn = httpResponse.BodyLines[opt].ToString() == "dhcp";

                if (httpResponse.BodyLines.Contains(opt = "macaddress"))
                    value.MAC = MACAddress.StringToMacAddress(httpResponse.BodyLines[opt].ToString());

                if (httpResponse.BodyLines.Contains(opt = "ipaddress"))
                    value.IP = httpResponse.BodyLines[opt].ToString();

                var optPushSwitch = "pushkitswitch";
                var optPushMainServer = "pushkitmainserver";
                var optPushAltServer = "pushkitaltserver";
                var optPushRetryTimeout = "pushkitcallretrytimeout";
                // PushNotificationOptions is created only if at least one of the four push keys is
                // present, and is set to null otherwise. Each of the four reads below runs only
                // when its own key, and therefore the object, is present, so none of them can
                // dereference null.
                if (httpResponse.BodyLines.Contains(optPushSwitch) ||
                    httpResponse.BodyLines.Contains(optPushMainServer) ||
                    httpResponse.BodyLines.Contains(optPushAltServer) ||
                    httpResponse.BodyLines.Contains(optPushRetryTimeout))
                    value.PushNotificationOptions = new PushNotificationOptions();
                else
                    value.PushNotificationOptions = null;

                // Only "open" counts as enabled, matching the open/close values that
                // SetNetworkParameters sends.
                if (httpResponse.BodyLines.Contains(optPushSwitch))
                    value.PushNotificationOptions.IsPushEnabled = httpResponse.BodyLines[optPushSwitch].ToString() == "open";

                if (httpResponse.BodyLines.Contains(optPushMainServer))
                    value.PushNotificationOptions.MainPushServerUrl = httpResponse.BodyLines[optPushMainServer].ToString();

                if (httpResponse.BodyLines.Contains(optPushAltServer))
                    value.PushNotificationOptions.AlternativePushServerUrl = httpResponse.BodyLines[optPushAltServer].ToString();

                if (httpResponse.BodyLines.Contains(optPushRetryTimeout))
                    value.PushNotificationOptions.CallRetryTimeout = Convert.ToInt32(httpResponse.BodyLines[optPushRetryTimeout]);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsReceptionException(this._conString, "GetNetworkParameters", exc);
            }
        }

        /// <summary>
        /// Reads ddns_cgi into value; GetNetworkConfig calls it only for Administrator sessions.
        /// </summary>
        protected virtual void GetDDNSParameters(ref NetworkOptions value)
        {
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;

            try
            {
                string url;
                url = string.Format("http://{0}/cgi-bin/{1}?action={2}", _conString.HttpHost, "ddns_cgi", "get");
                request = HttpSource.GetWebRequest(url, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                if (httpResponse.ResponseCode != HttpStatusCode.OK || httpResponse.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(this._conString,
                        httpResponse.BodyLinesStr.Replace('\n', ' '), httpResponse.ResponseCode);
                }

                string opt = string.Empty;
                if (httpResponse.BodyLines.Contains(opt = "provider"))
                    value.DDNSProvider = httpResponse.BodyLines[opt].ToString();
                // DDNSOn is derived, not read: it is true when DDNSProvider is non-empty. If the
                // provider key is absent, that can be a value already in the object.
                value.DDNSOn = !string.IsNullOrEmpty(value.DDNSProvider);

                if (httpResponse.BodyLines.Contains(opt = "ddnsname"))
                    value.DDNSRegname = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "ddnspass"))
                    value.DDNSPass = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "domain"))
                    value.DDNSDomainName = httpResponse.BodyLines[opt].ToString();

                if (httpResponse.BodyLines.Contains(opt = "serverport"))
                    value.DDNSServerPort = Convert.ToInt32(httpResponse.BodyLines[opt].ToString());
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsReceptionException(this._conString, "GetDDNSParameters", exc);
            }
        }

        /// <exception cref="ArgumentNullException">Значение value не может быть null</exception>
        /// <exception cref="CameraParamsSetException"></exception>
        public override void SetNetworkConfig(IAMNetworkOptions value)
        {
            // Requires a non-null value and an Administrator session, both checked before any
            // request. The value must be a NetworkOptions, or the cast fails and is wrapped in
            // CameraParamsSetException.
            if (value == null) throw new ArgumentNullException();
            this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            try
            {
                // DDNS is sent before the network settings, while the camera is still reached at
                // the address in _conString. The network request carries the IP address and can
                // start a reboot.
                var viewOpt = (NetworkOptions)value;

                //Settings of DDNS
                this.SetDDNSParameters(viewOpt);

                //Settings of other options
                this.SetNetworkParameters(viewOpt);
                // The stored parameters are updated from a Clone of the options, and
                // SendCameraSettingsChanged is raised before any reconnect begins.
                this.UpdateParams(viewOpt.Clone());

                base.SendCameraSettingsChanged(viewOpt);
                if (this.status == ConStatus.Connected || this.status == ConStatus.Reconnect)
                {
                    // SetNetworkParameters raises _needReboot when the reply says "Device is
                    // rebooting". In that case the connection is dropped, the camera is awaited
                    // using RebootInterval and ConnectInterval, and the flag is cleared for the
                    // next change. Otherwise AwaitReconnectEvent is signalled so the existing
                    // connection logic picks up the change.
                    if (this._needReboot)
                    {
                        base.DisconnectAndStartWaitingForAvialability(this.RebootInterval, this.ConnectInterval);
                        this._needReboot = false;
                    }
                    else
                    {
                        this.AwaitReconnectEvent.Set();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(this._conString, "SetNetworkConfig", exc);
            }
        }

        /// <summary>
        /// Writes every network field in one network_cgi set request. The reply is scanned for
        /// "Device is rebooting", and only while the status is Connected, to raise _needReboot for
        /// SetNetworkConfig.
        /// </summary>
        protected virtual void SetNetworkParameters(NetworkOptions value)
        {
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            try
            {
                string command;
                command = string.Format("http://{0}/cgi-bin/{1}?action={2}", _conString.HttpHost, "network_cgi", "set");

                command += $"&IPAddress={value.IP}";
                command += $"&SubnetMask={value.Subnet}";
                command += $"&DefaultRouter={value.Gateway}";
                command += $"&DNSServer1={value.DNS}";
                command += $"&DNSServer2={value.DNS2}";
                // DS05M(P) takes the web port under Port and other models under WebPort;
                // GetNetworkParameters reads either key.
                if (this.CamModel == "DS05M(P)")
                    command += $"&Port={value.WebPort}";
                else
                    command += $"&WebPort={value.WebPort}";
                if (value.DataPort.HasValue)
                    command += $"&DataPort={value.DataPort.Value}";
                // Anything other than DHCPOn == true sends BootProto=none.
                command += $"&BootProto={(value.DHCPOn == true ? "dhcp" : "none")}";
                // The MAC is written with - separators through MACAddress.MacAddressToString.
                command += $"&MACAddress={MACAddress.MacAddressToString(value.MAC, "-")}";

                // Push settings are sent only when the object exists. The server URLs are escaped
                // with Uri.EscapeDataString, and null becomes an empty string.
                if (value.PushNotificationOptions != null)
                {
                    var pushOpt = value.PushNotificationOptions;
                    command += "&PushKitSwitch=" + (pushOpt.IsPushEnabled ? "open" : "close");
                    command += "&PushKitMainServer=" + Uri.EscapeDataString(pushOpt.MainPushServerUrl ?? string.Empty);
                    command += "&PushKitAltServer=" + Uri.EscapeDataString(pushOpt.AlternativePushServerUrl ?? string.Empty);
                    command += $"&PushKitCallRetryTimeout={pushOpt.CallRetryTimeout}";
                }

                request = HttpSource.GetWebRequest(command, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
                if (this.status == ConStatus.Connected && httpResponse.BodyLinesStr.IndexOf("Device is rebooting") >= 0)
                    this._needReboot = true;
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsSetException(this._conString, "SetNetworkParameters", exc);
            }
        }

        /// <summary>
        /// Sends all DDNS fields in one ddns_cgi set request. Domain, name and password are
        /// URL-escaped, with null sent as empty. Provider is the literal NULL unless DDNSOn is
        /// true, so DDNSOn false with a provider set still sends Provider=NULL.
        /// </summary>
        protected virtual void SetDDNSParameters(NetworkOptions value)
        {
            HttpWebRequest request = null;
            CameraResponse httpResponse = null;
            try
            {
                string command;
                command = string.Format("http://{0}/cgi-bin/{1}?action={2}", _conString.HttpHost, "ddns_cgi", "set");

                command += $"&Domain={Uri.EscapeDataString(value.DDNSDomainName ?? string.Empty)}";
                command += $"&DdnsName={Uri.EscapeDataString(value.DDNSRegname ?? string.Empty)}";
                command += $"&DdnsPass={Uri.EscapeDataString(value.DDNSPass ?? string.Empty)}";
                command += $"&Provider={(value.DDNSOn == true ? value.DDNSProvider : "NULL")}";
                command += $"&ServerPort={value.DDNSServerPort}";

                request = HttpSource.GetWebRequest(command, this._conString, this.NetworkTimeouts, true, true);
                httpResponse = new CameraResponse(request);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null) request.Abort(httpResponse);
                throw new CameraParamsSetException(this._conString, "SetDdnsParameters", exc);
            }
        }
        #endregion

        #region MotionDetection
        /// <summary>
        /// Before delegating, MotionDetectorFunctions is brought in line with the camera: the first
        /// profile's resolution, ProgramMotionDetectionDelay, and the NetworkTimeouts object,
        /// compared by reference. Profiles[0] must exist and be a BSeriesProfile. These lines sit
        /// outside any try, so errors here are not wrapped.
        /// </summary>
        public override MotionDetection.MotionDetectorConfig GetMotionDetectorConfig()
        {
            if (this.MotionDetectorFunctions.MaxVideoResolution != ((BSeriesProfile)this.Profiles[0]).ProfileOptions.Resolution)
                this.MotionDetectorFunctions.MaxVideoResolution = ((BSeriesProfile)this.Profiles[0]).ProfileOptions.Resolution;

            if (this.MotionDetectorFunctions.ProgramMotionDetectionDelay != this.ProgramMotionDetectionDelay)
                this.MotionDetectorFunctions.ProgramMotionDetectionDelay = this.ProgramMotionDetectionDelay;

            if (!object.ReferenceEquals(this.MotionDetectorFunctions.NetworkTimeouts, this.NetworkTimeouts))
                this.MotionDetectorFunctions.NetworkTimeouts = this.NetworkTimeouts;

            return this.MotionDetectorFunctions.GetMotionDetectorConfig();
        }

        /// <summary>
        /// A null config and non-Administrator sessions are rejected first. After the helper writes
        /// the config, its ProgramMotionDetectionDelay is copied back, so the camera keeps whatever
        /// delay the helper holds. The motion alarm is reconnected only when IsDetectorOn is set; a
        /// config that leaves it null updates the settings without touching the listener.
        /// </summary>
        public override void SetMotionDetectorConfig(MotionDetection.MotionDetectorConfig config)
        {
            if (config == null) throw new ArgumentNullException();
            this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            MotionDetectorFunctions.SetMotionDetectorConfig(config);
            this.ProgramMotionDetectionDelay = this.MotionDetectorFunctions.ProgramMotionDetectionDelay;

            if (config.IsDetectorOn != null)
                base.MotionAlarmReconnect(config);
        }
        #endregion

        #region  Sensor
        /// <summary>
        /// Получает текущее состояние входа DI
        /// </summary>
        /// <returns></returns>
        /// <exception cref="RequestFailedException">При неудачном запросе к камере</exception>
        public override PinOptions GetSensorConfig()
        {
            // Cameras with MultipleSensorSupported use the multi-sensor CGI request and others the
            // single-sensor one, each built for this model's SensorOptionsStandart.
            // ProgramSensorDelay does not come from the camera: every pin is stamped with
            // ProgramInputDetectionDelay. Each pin must be a BSeriesInputPin for the foreach cast
            // to succeed.
            var sensorQuery = this.CamSupportFunctions.MultipleSensorSupported
                ? new MultisensorCgiRequest(this._conString, this.networkTimeouts, SensorOptionsStandart.Distribute(this._camModel))
                : new SensorCgiRequest(this._conString, this.networkTimeouts, SensorOptionsStandart.Distribute(this._camModel));
            PinOptions rt = sensorQuery.GetInputOptions();
            foreach (BSeriesInputPin pin in rt.Pins)
                pin.ProgramSensorDelay = this.ProgramInputDetectionDelay;
            return rt;
        }

        /// <summary>
        /// Устанвливает выделенные параметры
        /// </summary>
        /// <param name="inputConfig"></param>
        /// <exception cref="RequestFailedException">При неудачном запросе к камере</exception>
        /// <exception cref="ArgumentNullException">Значение inputConfig не может быть null</exception>
        public override HHERR_CODE SetSensorConfig(PinOptions inputConfig)
        {
            // The same request type as in GetSensorConfig writes the inputs. The delay is then
            // taken from the first pin only and cast to ushort, so Pins must not be empty, and the
            // sensor alarm is reconnected last. Failures propagate unwrapped, so any return is
            // HHERR_NOERROR.
            if (inputConfig == null) throw new ArgumentNullException("inputConfig");
            this.CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            var sensorQuery = this.CamSupportFunctions.MultipleSensorSupported
                ? new MultisensorCgiRequest(this._conString, this.networkTimeouts, SensorOptionsStandart.Distribute(this._camModel))
                : new SensorCgiRequest(this._conString, this.networkTimeouts, SensorOptionsStandart.Distribute(this._camModel));
            sensorQuery.SetInputOptions(inputConfig);
            this.ProgramInputDetectionDelay = (ushort)((BSeriesInputPin)inputConfig.Pins[0]).ProgramSensorDelay;

            base.SensorAlarmReconnect(inputConfig);
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        #region AlarmConnect
        /// <summary>
        /// Any protocol other than the enum's default value gets a MotionAlarmListenerCGIv1; the
        /// default gets null, meaning no listener.
        /// </summary>
        protected override BaseAlarmListener GetMotionAlarmListener(MotionDetectorProtocol protocol, MotionDetection.MotionDetectorConfig motionDetectorConfig)
        {
            if (protocol != default(MotionDetectorProtocol))
                return new MotionAlarmListenerCGIv1(this._conString, this.NetworkTimeouts, motionDetectorConfig);
            return null;
        }

        /// <summary>
        /// Under lockAlarmListener, starts the motion listener if one exists. The detector is
        /// switched on first: the config is fetched from the camera when none is given or its
        /// IsDetectorOn is unset. If the detector is off, it is turned on through
        /// SetMotionDetectorConfig, which also calls base.MotionAlarmReconnect. Errors become
        /// AlarmOnException, thrown when throwException is true and otherwise published through
        /// ExceptionManager.
        /// </summary>
        protected override void MotionAlarmConnect(MotionDetection.MotionDetectorConfig motionConfig = null, Boolean throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    var listener = this.alarmListener?[AlarmType.Motion];
                    if (listener != null)
                    {
                        if (motionConfig == null || motionConfig.IsDetectorOn == null)
                            motionConfig = this.GetMotionDetectorConfig();

                        if (!motionConfig.IsDetectorOn)
                        {
                            motionConfig.IsDetectorOn = true;
                            this.SetMotionDetectorConfig(motionConfig);
                        }
                        this.alarmListener[AlarmType.Motion].Start();
                    }
                }
            }
            catch (Exception exc)
            {
                var excAlMe = new AlarmOnException(this._conString, AlarmType.Motion.ToString(), exc);
                if (throwException) throw excAlMe;
                else ExManager.Publish(excAlMe);
            }
        }

        /// <summary>
        /// Starts the PIR listener if there is one; the ?. chain makes a null alarmListener or a
        /// null PIR entry a no-op. Errors are handled as in MotionAlarmConnect.
        /// </summary>
        protected override void PirAlarmConnect(Boolean throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    this.alarmListener?[AlarmType.PirMotionDetector]?.Start();
                }
            }
            catch (Exception exc)
            {
                var excAlMe = new AlarmOnException(_conString, AlarmType.PirMotionDetector.ToString(), exc);
                if (throwException) throw excAlMe;
                else ExManager.Publish(excAlMe);
            }
        }
        #endregion
    }
}
