/*
 * Part of the N-Series camera class. It reads device identity, network and motion-detector
 * settings from a parameter response, reports feature capabilities per model, and restores default
 * image settings. It also sets the camera clock, reboots it, discovers PTZ support, and reads or
 * changes the PTZ serial-port setup. All device calls are HTTP GET requests to /cgi-bin paths
 * built from the connection string's IP, with the port appended only when it is set and not 80.
 * Most requests are aborted in a finally block once their reply is read. ReadCameraTypeParameters
 * and WriteCameraTypeParameters must stay mirror images, because each reads or writes the base
 * data first and then one serialized parameter object.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Net;
using System.Threading;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Extensions.Logging;

using VideoSource;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using Peldatro;

namespace Peldatro.NSeries
{
    ///


    /// represents type of N-Series cameras
    ///

    public partial class Camera : BaseCamera, ISerializable
    {
        #region FillCamInfo

        /// <summary>
        /// Fills model, MAC address, device name and motion-detector limits from a parsed parameter
        /// reply whose keys are lower-case dotted paths. Missing model, name or MAC do not stop
        /// parsing. Their labels are collected and thrown together at the end, so all other fields
        /// are still filled first.
        /// </summary>
        private void FillCamInfo(CameraResponse response)
        {
            // Comma-separated labels of missing values. For example, a reply lacking both product
            // keys ends as "ProdNbr,ProdFullName".
            string errorParams = "";
            try
            {
                // The firmware version is only replaced when the reply carries it, so an older
                // value survives a reply without that key.
                string fv = response["root.properties.firmware.version"];
                if (fv != null)
                {
                    FirmwareVersion = new FirmwareVersion(fv);
                }

                channelNum = 1;
                if (response.BodyLines.ContainsKey("root.general.brand.prodnbr"))
                {
                    _camModel = (string)response.BodyLines["root.general.brand.prodnbr"];
                    _camModel = GetMarketingModel(_camModel);
                    NetworkSettings.CameraModel = CamModel;
                }
                else
                {
                    _camModel = "";
                    errorParams = "ProdNbr";
                }

                // The connection type is found by matching the connected IP against each
                // interface's reported address. Wi-Fi is checked second, so it wins if both match.
                // If neither matches, the previous value is kept.
                if (response.BodyLines.ContainsKey("root.general.network.eth0.ipaddress") && _conString.ip == (string)response.BodyLines["root.general.network.eth0.ipaddress"])
                    _connectionMethod = ConnectionMethods.LAN;
                if (response.BodyLines.ContainsKey("root.general.network.wireless.ipaddress") && _conString.ip == (string)response.BodyLines["root.general.network.wireless.ipaddress"])
                    _connectionMethod = ConnectionMethods.WiFi;

                // Both MACs are kept without colons, so "00:11:22:33:44:55" becomes
                // "001122334455".
                string eth0Mac = "";
                string wifiMac = "";

                if (response.BodyLines.ContainsKey("root.general.network.eth0.macaddress"))
                {
                    eth0Mac = ((string)response.BodyLines["root.general.network.eth0.macaddress"]).Replace(":", "");
                    // An all-zero Ethernet MAC is not adopted here, even on a LAN connection.
                    if (_connectionMethod == ConnectionMethods.LAN && eth0Mac != "000000000000")
                    {
                        this.MacAddress = MACAddress.StringToMacAddress(eth0Mac);
                        networkSettings.MACAddress = MACAddress.StringToMacAddress(eth0Mac);
                    }
                    // When ARP lookup is enabled and a nonzero MAC is already known that differs
                    // from the Ethernet one, the Ethernet MAC is dropped. It then cannot be used
                    // by the Unknown-connection fallback below.
                    if (EnableGetMacByARP)
                    {
                        string testMac = MACAddress.MacAddressToString(MacAddress, "-").Replace("-", "");
                        if (testMac != "000000000000" && testMac != eth0Mac.ToLower())
                        {
                            eth0Mac = "";
                        }
                    }

                }
                if (response.BodyLines.ContainsKey("root.general.network.wireless.macaddress"))
                {
                    wifiMac = ((string)response.BodyLines["root.general.network.wireless.macaddress"]).Replace(":", "");
                    if (_connectionMethod == ConnectionMethods.WiFi)
                    {
                        this.MacAddress = MACAddress.StringToMacAddress(wifiMac);
                        networkSettings.MACAddress = MACAddress.StringToMacAddress(wifiMac);
                    }
                }
                // With no detected connection type, the Ethernet MAC is preferred. An ARP lookup
                // on the camera IP is used only when no Ethernet MAC remains. If the lookup fails
                // or is disabled, a zeroed six-byte MAC is stored and "MACAddress" is recorded as
                // missing.
                if (eth0Mac != "" && _connectionMethod == ConnectionMethods.Unknown)
                {
                    MacAddress = MACAddress.StringToMacAddress(eth0Mac);
                    NetworkSettings.MACAddress = (byte[])MacAddress.Clone();
                }
                else if (_connectionMethod == ConnectionMethods.Unknown && eth0Mac == "")
                {
                    if (EnableGetMacByARP)
                    {
                        try
                        {
                            MacAddress = ToolsClass.GetMacByARP(_conString.ip);
                            networkSettings.MACAddress = (byte[])MacAddress.Clone();
                        }
                        catch (System.Exception)
                        {
                            MacAddress = new byte[6];
                            errorParams = (errorParams.Length == 0 ? "" : errorParams + ",") + "MACAddress";
                        }
                    }
                    else
                    {
                        MacAddress = new byte[6];
                        errorParams = (errorParams.Length == 0 ? "" : errorParams + ",") + "MACAddress";
                    }
                }

                if (response.BodyLines.ContainsKey("root.general.brand.prodfullname"))
                {
                    DeviceName = (string)response.BodyLines["root.general.brand.prodfullname"];
                    NetworkSettings.CameraName = DeviceName;
                }
                else
                {
                    DeviceName = "";
                    errorParams = (errorParams.Length == 0 ? "" : errorParams + ",") + "ProdFullName";
                }

                NetworkSettings.infoFilled = true; // хак. без этого не обновляется свойство IsSettingsSupported

                #region Motion Detector 

                // Motion limits are read from a "min-max" string. For example, "1-100" splits into
                // two parts, giving a minimum of 1 and a maximum of 100. Any other part count
                // leaves both limits unchanged. A part that fails to parse becomes 0 through
                // TryParse.
                if (response.BodyLines.ContainsKey("root.motion.thresholdformat"))
                {
                    string[] motionLevels = response.BodyLines["root.motion.thresholdformat"].ToString().Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (motionLevels.Length == 2)
                    {
                        int.TryParse(motionLevels[0], out minMotionLevel);
                        int.TryParse(motionLevels[1], out maxMotionLevel);
                    }

                    // The newer motion-detector format is assumed only when all three extra keys
                    // are present. This flag steers later motion handling, such as the listener
                    // reconnect in WriteCameraTypeParameters.
                    _isMotionDetectorNewFormat = response.BodyLines.ContainsKey("root.motion.sensitivityformat")
                        && response.BodyLines.ContainsKey("root.motion.setupstreamindex")
                        && response.BodyLines.ContainsKey("root.motion.nbrofwindows");
                }

                #endregion 

            }
            catch (ThreadAbortException)
            {
                // Thread aborts pass through unwrapped. Any other failure during parsing is
                // wrapped as a "CamInfo" reception error.
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, "CamInfo", e);
            }
            // Raised outside the try block, so missing-value errors are not rewrapped as
            // "CamInfo". The raw reply lines are attached for diagnosis.
            if (errorParams.Length > 0)
                throw new UnexpectedDeviceResponse(_conString, response.ResponseCode, response.BodyLinesStr, new CameraParamsReceptionException(_conString, errorParams, ""));

        }
        #endregion

        #region
        /// <summary>
        /// Builds the feature set from the model. Motion detection and RTSP over both TCP and UDP
        /// are always on. Input alarms and the IO controller follow sensor support. Wi-Fi settings
        /// are offered only for models in the Wi-Fi list.
        /// </summary>
        protected override Capabilities GetCapabilities()
        {
            // Audio input and audio settings are off only for N600 and N630. Audio output is off
            // for the longer list below.
            bool audio = CamModel != N600 && CamModel != N630;
            var capabilities = new Capabilities
            {
                Alarms = { MotionDetectorSupported = true, InputSupported = IsSensorSupport },
                MediaReceivingProtocols = { RtspTcpSupported = true, RtspUdpSupported = true },
                Network = { RtspSettingsSupported = true, EthernetSettingsSupported = true, WiFiSettingsSupported = (CamModel.In(WiFiSupportedModels)) },

                IOControllerManagerSupported = IsSensorSupport,
                Audio = new AudioCapabilities
                {
                    AudioInSupported = audio,
                    AudioOutSupported = !CamModel.In(N100, N120, N600, N630, CD100, CD120, CD121),
                    AudioSettingsSupported = audio
                }
            };

            return capabilities;
        }
        #endregion
        #region SetDefaultImageSet

        /// <summary>
        /// Picks default image values by model, copies the current support flags onto them, sends
        /// them to the camera and returns them. Branch order matters: a model name containing "61"
        /// takes the fixed values first, even if it is also megapixel.
        /// </summary>
        public override VideoSource.IAMImageOptions SetDefaultImageSet()
        {
            NSeriesImageOptions imagePropertyValues;
            if (CamModel.Contains("61"))
            {
                imagePropertyValues = new NSeriesImageOptions(Convert.ToByte(50), Convert.ToByte(0), Convert.ToByte(50), Convert.ToByte(50), 0, 0);
            }
            else if (cameraSubtype == CameraSubtype.Megapixel)
            {
                // The megapixel branch works from a clone of the current options, so the live
                // options object is not changed before sending. The cast requires the current
                // image options to be NSeriesImageOptions.
                imagePropertyValues = ((NSeriesImageOptions)curVideoOptions.ImageOptions.Clone());
                imagePropertyValues.Brightness = imagePropertyValues.Brightness_Default;
                imagePropertyValues.Contrast = imagePropertyValues.Contrast_Default;
                imagePropertyValues.Hue = imagePropertyValues.Hue_Default;
                imagePropertyValues.Saturation = imagePropertyValues.Saturation_Default;
                imagePropertyValues.Sharpness = imagePropertyValues.Sharpness_Default;
                imagePropertyValues.ExpTarget = imagePropertyValues.ExpTarget_Default;
            }
            else if (IsN6603Group || CamModel == N6601)
            {
                imagePropertyValues = new NSeriesImageOptions(Convert.ToByte(40), Convert.ToByte(50), Convert.ToByte(50), Convert.ToByte(40), 0, 0);
            }
            else
            {
                imagePropertyValues = new NSeriesImageOptions(Convert.ToByte(50), Convert.ToByte(50), Convert.ToByte(50), Convert.ToByte(35), 0, 0);
            }
            // The support flags are copied in every branch, so the returned object reports the
            // same supported properties as the current options.
            imagePropertyValues.IsBrightnessSupported = curVideoOptions.ImageOptions.IsBrightnessSupported;
            imagePropertyValues.IsContrastSupported = curVideoOptions.ImageOptions.IsContrastSupported;
            imagePropertyValues.IsHueSupported = curVideoOptions.ImageOptions.IsHueSupported;
            imagePropertyValues.IsSaturationSupported = curVideoOptions.ImageOptions.IsSaturationSupported;
            imagePropertyValues.IsSharpnessSupported = curVideoOptions.ImageOptions.IsSharpnessSupported;
            imagePropertyValues.IsExpTargetSupported = curVideoOptions.ImageOptions.IsExpTargetSupported;
            SendImageOptions2Camera(imagePropertyValues);
            return imagePropertyValues;
        }
        #endregion
        #region SetDateTime

        ///


        /// Устанавливает текущую дату и время на камеру
        ///

        ///


        /// 0 в случае успеха, иначе HHERR_CODE.FAILED
        ///

        public override VideoSource.HHERR_CODE SetDateTime(DateTime dt)
        {
            // The request is sent asynchronously. The method returns no-error as soon as the
            // request starts, and a failure on the device side is only published from
            // DateTimeSetCallback.
            VideoSource.HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            HttpWebRequest httpWebRequest = null;
            try
            {
                httpWebRequest = HttpSource.GetWebRequest("http://" + this.conString.ip + (conString.port > 0 && this.conString.port != 80 ? ":" + this.conString.port : "") + "/cgi-bin/" + GetQueryUserName() + "/param?action=update" + GetDeviceTimeSettingsRequest(dt), conString, this.NetworkTimeouts, true, true, "GET");
                httpWebRequest.BeginGetResponse(new AsyncCallback(DateTimeSetCallback), httpWebRequest);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                if (httpWebRequest != null)
                    httpWebRequest.Abort();
                // Setup failures are published rather than thrown, and the caller sees
                // HHNET_COM_ERROR. A thread abort is swallowed and leaves the result as no-error.
                ExceptionManager.Publish(new CameraParamsSetException(this.conString, "DateTime", e));
                result = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
            }

            return result;
        }

        /// <summary>
        /// Builds the query suffix with ServerDate as yyyy-MM-dd and ServerTime as 24-hour
        /// HH:mm:ss. Invariant culture keeps the separators and digits fixed whatever the local
        /// culture is.
        /// </summary>
        string GetDeviceTimeSettingsRequest(DateTime dt)
        {
            return string.Format("&General.Time.ServerDate={0}&General.Time.ServerTime={1}",
                                                            dt.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                                            dt.ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Completes the asynchronous clock request. Errors are published, not rethrown, because no
        /// caller is waiting. The request is aborted in every case once the reply is taken.
        /// </summary>
        void DateTimeSetCallback(IAsyncResult asynchronousResult)
        {
            HttpWebRequest httpWebRequest = null;
            try
            {
                httpWebRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                httpWebRequest.EndGetResponse(asynchronousResult);
            }
            catch (ThreadAbortException) { return; }
            catch (Exception e)
            {
                ExceptionManager.Publish(new CameraParamsSetException(this.conString, "DateTime", e));
            }
            finally
            {
                if (httpWebRequest != null)
                    httpWebRequest.Abort();
            }
        }
        #endregion

        #region Reboot

        ///


        /// (пере)загружает камеру
        ///

        ///


        /// время перезагрузки
        ///

        ///


        /// время до первого подключения после окончания перезагрузки
        ///

        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            // When asked, the reboot command is sent before disconnecting. NeedReboot is cleared
            // before the request, so it stays cleared even if the request fails.
            if (sendRequestToDevice)
            {
                HttpWebRequest httpWebRequest = null;
                try
                {
                    NeedReboot = false;
                    // The URL uses the old connection address while credentials come from the
                    // current connection string. This lets a reboot reach the device at the
                    // address it still answers on.
                    httpWebRequest = HttpSource.GetWebRequest("http://" + OldConString.ip + (OldConString.port > 0 && OldConString.port != 80 ? ":" + OldConString.port : "") + "/cgi-bin/admin/reboot", conString, this.NetworkTimeouts, true, true, "GET");
                    // The response object is built only for its side effect, and its value is
                    // discarded.
                    new CameraResponse(httpWebRequest);
                }
                catch (ThreadAbortException) { }
                catch (Exception e)
                {
                    if (httpWebRequest != null)
                        httpWebRequest.Abort();
                    // A failed reboot request throws, so neither disconnect path below runs. A
                    // thread abort is swallowed, and the method goes on to disconnect.
                    throw new CameraRebootException(this.conString, e);
                }
            }
            if (waitForAvialability)
            {
                this.DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else
                this.Disconnect();
        }
        #endregion

        protected override TimeSpan GetReconnectTimeout()
        {
            // One minute.
            return new TimeSpan(0, 1, 0);
        }

        #region ptzCtrl
        ///


        /// Возвращает ссылку на PTZ камеры
        ///

        public override Peldatro.Camera.IAMPTZ ptzCtrl
        {
            // Probes the camera for PTZ support once. isPTZRequired is set in finally, so after
            // any attempt, successful or not, later reads return the cached controller, which may
            // be null, without asking the camera again.
            get
            {
                CameraResponse response = null;
                if (!isPTZRequired)
                {
                    HttpWebRequest httpWebRequest = null;
                    try
                    {

                        httpWebRequest = HttpSource.GetWebRequest("http://" + this.conString.ip + (conString.port > 0 && this.conString.port != 80 ? ":" + this.conString.port : "") + "/cgi-bin/view/param?action=list&group=Properties.PTZ.PTZ&group=PTZ.Speed",
                                                                        this.conString, this.NetworkTimeouts, IsEmptyWebProxyNeed, true, "GET");
                        response = new CameraResponse(httpWebRequest, null, NSeriesConstant.MaxRequestLifetime);

                        // A controller is created only when the camera reports the PTZ property as
                        // exactly "yes". The same reply, which also holds the PTZ.Speed group, is
                        // passed to the controller.
                        if (response.BodyLines.ContainsKey("root.properties.ptz.ptz") && (string)response.BodyLines["root.properties.ptz.ptz"] == "yes")
                        {
                            this._ptzCtrl = new PTZ(this, response);
                        }

                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception e)
                    {
                        throw new CameraParamsReceptionException(this._conString, "PTZ", e);
                    }
                    finally
                    {
                        if (httpWebRequest != null)
                            httpWebRequest.Abort(response);
                        isPTZRequired = true;
                    }
                }

                return _ptzCtrl;
            }
        }
        #endregion

        #region ReadCameraTypeParameters
        ///


        /// метод выполняется при считывании параметров камеры из настроечной таблицы
        ///

        ///


        /// поток, который читается в этом методе 
        ///

        public override void ReadCameraTypeParameters(System.IO.MemoryStream stream)
        {
            base.ReadCameraTypeParameters(stream);

            if (cameraTypeSpecificParameters == null) cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            // Must read the object in the same position and order that WriteCameraTypeParameters
            // writes it: the base data first, then this serialized object.
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new CameraTypeSpecificParametersDeserializationBinder();

            cameraTypeSpecificParameters = (CameraTypeSpecificParameters)bf.Deserialize(stream);

            // A stored detector port of 0 is treated as unset and replaced with 19999. A missing
            // timeouts object gets the maximum defaults.
            if (cameraTypeSpecificParameters.detectorPort == 0)
                cameraTypeSpecificParameters.detectorPort = 19999;

            if (cameraTypeSpecificParameters.networkTimeouts == null)
                cameraTypeSpecificParameters.networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;

            if (curTextOverlay == null)
                curTextOverlay = new VideoSource.TextOverlay();
            // OSD flags are stored as bytes, and any nonzero value becomes true.
            curTextOverlay.IsVisibleDate = Convert.ToBoolean(cameraTypeSpecificParameters.DateOSD);
            curTextOverlay.IsVisibleTime = Convert.ToBoolean(cameraTypeSpecificParameters.TimeOSD);
            curTextOverlay.IsVisibleWeek = Convert.ToBoolean(cameraTypeSpecificParameters.WeekOSD);
            curTextOverlay.IsVisibleTitle = Convert.ToBoolean(cameraTypeSpecificParameters.TitleOSD);
            curTextOverlay.IsVisibleBitrate = Convert.ToBoolean(cameraTypeSpecificParameters.BitrateOSD);

            if (curVideoOptions == null) curVideoOptions = new NSeriesVideoOptions();
            curVideoOptions.VideoFormat = cameraTypeSpecificParameters.videoFormat;
            curVideoOptions.RtspEnabled = cameraTypeSpecificParameters.isRTSPUsed;
            curVideoOptions.TransportProtocolType = cameraTypeSpecificParameters.transportProtocolType;

            // The transport protocol is applied both to the video options and to the camera's
            // Protocol property, so the two start out equal.
            Protocol = cameraTypeSpecificParameters.transportProtocolType;
            NetworkTimeouts = cameraTypeSpecificParameters.networkTimeouts;

            // Convert.ToUInt16 throws OverflowException if a stored delay is outside 0 to 65535.
            ProgramMotionDetectionDelay = Convert.ToUInt16(cameraTypeSpecificParameters.motionAlarmDelay);
            ProgramInputDetectionDelay = Convert.ToUInt16(cameraTypeSpecificParameters.sensorAlarmDelay);
        }
        #endregion
        #region WriteCameraTypeParameters
        ///


        /// метод выполняется при записи параметров камеры в настроечную таблицу
        ///

        ///


        /// поток, который записывается в этом методе
        ///

        public override void WriteCameraTypeParameters(System.IO.MemoryStream stream)
        {
            // The base data is written first, matching the read order in ReadCameraTypeParameters.
            base.WriteCameraTypeParameters(stream);
            if (cameraTypeSpecificParameters == null) cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
            cameraTypeSpecificParameters.videoFormat = curVideoOptions.VideoFormat;
            // Visibility flags are stored as 1 or 0 bytes.
            cameraTypeSpecificParameters.DateOSD = Convert.ToByte(curTextOverlay.IsVisibleDate);
            cameraTypeSpecificParameters.TimeOSD = Convert.ToByte(curTextOverlay.IsVisibleTime);
            cameraTypeSpecificParameters.WeekOSD = Convert.ToByte(curTextOverlay.IsVisibleWeek);
            cameraTypeSpecificParameters.TitleOSD = Convert.ToByte(curTextOverlay.IsVisibleTitle);
            cameraTypeSpecificParameters.BitrateOSD = Convert.ToByte(curTextOverlay.IsVisibleBitrate);
            cameraTypeSpecificParameters.transportProtocolType = Protocol;
            cameraTypeSpecificParameters.networkTimeouts = NetworkTimeouts;

            cameraTypeSpecificParameters.isRTSPUsed = isRTSPUsed;

            cameraTypeSpecificParameters.motionAlarmDelay = ProgramMotionDetectionDelay;
            cameraTypeSpecificParameters.sensorAlarmDelay = ProgramInputDetectionDelay;

            try
            {
                // For non-megapixel cameras using the older motion format, the motion listener is
                // reopened when its port differs from the stored detector port.
                if (cameraSubtype != CameraSubtype.Megapixel && !IsMotionDetectorNewFormat && motionAlarmListener != null && motionAlarmListener.Port != cameraTypeSpecificParameters.detectorPort)
                    MotionAlarmReconnect(null);
            }
            catch (Exception e)
            {
                // A failure to reopen the listener is published, not thrown, so the parameters are
                // still serialized below.
                ExceptionManager.Publish(new MotionDetectorRecreateException(cameraTypeSpecificParameters.detectorPort, conString, e));
            }

            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(stream, cameraTypeSpecificParameters);
        }
        #endregion
        #region GetPTZProtocolConfig

        ///


        /// получение конфигурации PTZ камеры
        ///

        ///


        /// конфигурация PTZ, либо null в случае ошибки
        ///

        public override VideoSource.PTZProtocolConfig GetPTZProtocolConfig()
        {
            // Returns null when no PTZ controller was found through ptzCtrl, or when the user is
            // below operator level.
            if (_ptzCtrl == null || base.securityLevel < UserSecurityLevelType.Operator) return null;
            VideoSource.PTZProtocolConfig result = null;
            HttpWebRequest httpWebRequest = null;
            try
            {
                httpWebRequest = HttpSource.GetWebRequest("http://" + this.conString.ip + (conString.port > 0 && this.conString.port != 80 ? ":" + this.conString.port : "") + "/cgi-bin/operator/param?action=list&group=PTZ.CtrlParam&group=PTZ.PTZDrivers&group=PTZ.SerDrivers&group=Serial.Ser0&group=Serial.Ser1", conString, this.NetworkTimeouts, true, true, "GET");
                CameraResponse response = new CameraResponse(httpWebRequest);
                result = new VideoSource.PTZProtocolConfig();
                if (response.BodyLines.ContainsKey("root.ptz.ptzdrivers.drivernum"))
                {
                    // Driver names are read from indexes 0 to drivernum-1. Missing indexes are
                    // skipped, so the list can be shorter than the count.
                    int driversCount = Convert.ToInt32(response.BodyLines["root.ptz.ptzdrivers.drivernum"]);
                    for (int i = 0; i < driversCount; i++)
                        if (response.BodyLines.ContainsKey("root.ptz.ptzdrivers.driver" + i))
                            result.AllowProtocolName.Add((string)response.BodyLines["root.ptz.ptzdrivers.driver" + i]);
                }

                if (response.BodyLines.ContainsKey("root.ptz.ctrlparam.address"))
                    result.DeviceAddress = Convert.ToInt32(response.BodyLines["root.ptz.ctrlparam.address"]);

                // Serial ports 0 and 1 are checked. A port is listed only if it has a PTZ driver
                // entry, so list positions follow the order of the ports found.
                for (int i = 0; i < 2; i++)
                {
                    if (response.BodyLines.ContainsKey("root.ptz.serdrivers.ser" + i + "driver"))
                    {
                        VideoSource.PortConfiguration pc = new VideoSource.PortConfiguration();
                        // RS232 is the default type. A reported port mode must match a PortType
                        // name exactly under Enum.Parse's default case-sensitive matching, or the
                        // parse throws and the whole read fails as a "PTZ" error.
                        pc.Type = VideoSource.PortType.RS232;
                        if (response.BodyLines.ContainsKey("root.serial.ser" + i + ".portmode"))
                        {
                            string portMode = (string)response.BodyLines["root.serial.ser" + i + ".portmode"];
                            pc.Type = (VideoSource.PortType)Enum.Parse(typeof(VideoSource.PortType), portMode);
                        }

                        pc.ProtocolName = (string)response.BodyLines["root.ptz.serdrivers.ser" + i + "driver"];
                        if (response.BodyLines.ContainsKey("root.serial.ser" + i + ".baudrate"))
                        {
                            pc.BaudRate = Convert.ToInt32(response.BodyLines["root.serial.ser" + i + ".baudrate"]);
                            // The allowed baud list is offered only when the current baud rate is
                            // known. RS485 ports get two extra rates, giving 12 choices instead of
                            // 10.
                            pc.AllowBaudRate.Add(300);
                            pc.AllowBaudRate.Add(600);
                            pc.AllowBaudRate.Add(1200);
                            pc.AllowBaudRate.Add(2400);
                            pc.AllowBaudRate.Add(4800);
                            pc.AllowBaudRate.Add(9600);
                            pc.AllowBaudRate.Add(19200);
                            pc.AllowBaudRate.Add(38400);
                            pc.AllowBaudRate.Add(57600);
                            pc.AllowBaudRate.Add(115200);
                            if (pc.Type == VideoSource.PortType.RS485)
                            {
                                pc.AllowBaudRate.Add(230400);
                                pc.AllowBaudRate.Add(460800);
                            }
                        }
                        if (response.BodyLines.ContainsKey("root.serial.ser" + i + ".databits"))
                        {
                            pc.DataBit = Convert.ToByte(response.BodyLines["root.serial.ser" + i + ".databits"]);
                            pc.AllowDataBit.Add(7);
                            pc.AllowDataBit.Add(8);
                        }
                        if (response.BodyLines.ContainsKey("root.serial.ser" + i + ".stopbits"))
                        {
                            pc.StopBit = Convert.ToByte(response.BodyLines["root.serial.ser" + i + ".stopbits"]);
                            pc.AllowStopBit.Add(1);
                            pc.AllowStopBit.Add(2);
                        }
                        if (response.BodyLines.ContainsKey("root.serial.ser" + i + ".parity"))
                        {
                            string parity = (string)response.BodyLines["root.serial.ser" + i + ".parity"];
                            // Parity is parsed by CheckType name under the same exact-match rule
                            // as the port mode.
                            pc.Check = (VideoSource.CheckType)Enum.Parse(typeof(VideoSource.CheckType), parity);
                            pc.AllowCheck.Add(VideoSource.CheckType.EVEN);
                            pc.AllowCheck.Add(VideoSource.CheckType.ODD);
                            pc.AllowCheck.Add(VideoSource.CheckType.NONE);
                        }
                        // Flow control is always reported as none, and none is its only allowed
                        // value.
                        pc.FlowCtrl = VideoSource.FlowControl.NONE;
                        pc.AllowFlowControl.Add(VideoSource.FlowControl.NONE);
                        result.PortConfigurationList.Add(pc);

                    }
                }

            }
            catch (ThreadAbortException) { throw; }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(this._conString, "PTZ", e);
            }
            finally
            {
                if (httpWebRequest != null)
                    httpWebRequest.Abort();
            }
            // Thread aborts are rethrown. Other errors are wrapped as a "PTZ" reception error.
            return result;
        }
        #endregion
        #region SetPTZProtocolConfig
        ///


        /// устанавливает конфигурацию PTZ камеры
        ///

        ///


        /// конфигурация PTZ
        ///

        ///


        /// 0, в случае установки настроек, HHERR_CODE.DEVICE_ERROR - в случае ошибки
        ///

        public override VideoSource.HHERR_CODE SetPTZProtocolConfig(VideoSource.PTZProtocolConfig info)
        {
            // Reads the current PTZ setup and sends one update holding only the changed values.
            // Returns HHNET_COM_ERROR on any exception, including when the current setup comes
            // back null for lack of PTZ or operator rights.
            HttpWebRequest httpWebRequest = null;
            VideoSource.HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            try
            {
                string queryParams = "";

                VideoSource.PTZProtocolConfig currentConfig = GetPTZProtocolConfig();
                if (info.DeviceAddress != currentConfig.DeviceAddress)
                {
                    queryParams += "&PTZ.CtrlParam.Address=" + info.DeviceAddress;
                }

                // Each current port is matched to the first port in the new setup with the same
                // type. Ports with no type match are left unchanged.
                for (int i = 0; i < currentConfig.PortConfigurationList.Count; i++)
                {
                    PortConfiguration newPc = null;
                    foreach (PortConfiguration pc in info.PortConfigurationList)
                        if (pc.Type == currentConfig.PortConfigurationList[i].Type)
                        {
                            newPc = pc;
                            break;
                        }

                    if (newPc != null)
                    {
                        if (currentConfig.PortConfigurationList[i].ProtocolName != newPc.ProtocolName)
                        {
                            // For example, a new address of 2 over a current address of 1, plus a
                            // baud change to 9600 on the first listed port, builds
                            // "&PTZ.CtrlParam.Address=2&Serial.Ser0.BaudRate=9600".
                            queryParams += "&PTZ.SerDrivers.Ser" + i + "Driver=" + newPc.ProtocolName;
                        }
                        if (currentConfig.PortConfigurationList[i].BaudRate != newPc.BaudRate)
                        {
                            queryParams += "&Serial.Ser" + i + ".BaudRate=" + newPc.BaudRate;
                        }
                        if (currentConfig.PortConfigurationList[i].DataBit != newPc.DataBit)
                        {
                            queryParams += "&Serial.Ser" + i + ".DataBits=" + newPc.DataBit;
                        }
                        if (currentConfig.PortConfigurationList[i].StopBit != newPc.StopBit)
                        {
                            queryParams += "&Serial.Ser" + i + ".StopBits=" + newPc.StopBit;
                        }
                        if (currentConfig.PortConfigurationList[i].Check != newPc.Check)
                        {
                            // Parity is sent as the CheckType name, such as EVEN.
                            queryParams += "&Serial.Ser" + i + ".Parity=" + newPc.Check;
                        }
                    }
                }

                // No request is sent when nothing differs, and the result stays no-error.
                if (queryParams.Length > 0)
                {
                    httpWebRequest = HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ? ":" + conString.port : "") + "/cgi-bin/operator/param?action=update" + queryParams, _conString, this.NetworkTimeouts, true, true, "GET");
                    // Synchronous here, unlike SetDateTime, so a device error reaches the catch
                    // block and becomes HHNET_COM_ERROR.
                    httpWebRequest.GetResponse();
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception)
            {
                result = HHERR_CODE.HHNET_COM_ERROR;
            }
            finally
            {
                if (httpWebRequest != null)
                    httpWebRequest.Abort();
            }
            return result;
        }
        #endregion

        #region UploadPTZProtocol
        ///


        /// метод предназначен для загрузки на камеру PTZ протокола
        ///

        ///


        /// 0, в случае загрузки настроек, HHERR_CODE.DEVICE_ERROR - в случае ошибки
        ///

        public override VideoSource.HHERR_CODE UploadPTZProtocol(string path)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        protected override void CheckAlarmStatus(out bool isMotionAlarmOn, out bool isInputAlarmOn, out bool isAudioAlarmOn)
        {
            // Each alarm reads false when its listener or detector has not been created.
            isMotionAlarmOn = (motionAlarmListener != null && motionAlarmListener.IsDetectionRaised);
            isInputAlarmOn = (sensorAlarmListener != null && sensorAlarmListener.IsInputActivated);
            isAudioAlarmOn = (audioDetector != null && audioDetector.IsRaised);
        }


    }
}
