/*
 * Camera-side operations for a networked camera: motion-level normalization, cloning, recovery
 * after a video stream stops, factory reset, player, recorder and snapshot creation, disposal and
 * reflective serialization, plus uploading language, firmware, certificate and settings-template
 * files. UpdateFirmware checks the user's rights and picks an upload method by file extension. For
 * firmware, UploadCameraFirmware posts the file as multipart data and may start a watcher thread
 * whose timer calls FwProgressTick to poll the camera's progress. The upload and the watcher share
 * timerStopEvent, _uploadPercent, stringProgressGlobal, sharedFileName and autoRebooted. The
 * upload blocks on timerStopEvent until polling reports completion, an error or a self-reboot,
 * then reboots the camera or waits for it to come back. A stream stop that was not an intentional
 * disconnect starts ResetCameraSourceMethod on a background thread, which either reports the
 * source's fatal error or requests the stream again.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {
        #region BaseCamera members

        /// <summary>
        /// Event Handler вызывается при возникновении сигнала детектора движения
        /// </summary>
        private void MotionAlarmListener_MotionDetectorSignalGet(object sender, object signal)
        {
            // Every exception except a thread abort is published rather than rethrown, so a bad
            // packet never reaches the code that raised the event.
            try
            {
                if (signal is MotionDetectorPacket)
                {
                    MotionDetectorPacket msg = signal as MotionDetectorPacket;
                    // Rescales the raw level into a percentage of the
                    // minMotionLevel..maxMotionLevel range, for example min 10, max 60, raw 35
                    // gives 25 / 50 * 100 = 50. The result is not clamped, so raw values outside
                    // the range give results below 0 or above 100.
                    msg.Level = (int)(((double)(msg.Level - minMotionLevel)) / (maxMotionLevel - minMotionLevel) * 100);
                    // The packet is changed in place, so the sender's instance carries the
                    // rescaled level from here on.
                    OnMotionDetectorPacketReceived(msg);
                }
            }
            // прерывание потока
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // _conString is attached so the published error identifies which camera failed.
                ExceptionManager.Publish(new EventProcessingException("MotionDetectorSignalGet", _conString, ex));
            }
        }


        /// <summary>
        /// Создает клона камеры
        /// </summary>
        /// <returns>фделанный клон</returns>
        public override object Clone()
        {
            // The connection string, MAC array, type-specific parameters, network settings,
            // profiles and firmware version are cloned so the copy shares no mutable settings with
            // this instance. Strings and values are copied as they are. conString and
            // networkSettings are dereferenced without a null check, so both must be set before
            // cloning. The other members use ?. and may be null. Profiles is filled from the
            // profiles field.
            return new Camera
            {
                
                conString = (ConString)conString.Clone(),
                MacAddress = (byte[])MacAddress?.Clone(),

                channelNum = channelNum,
                DeviceName = DeviceName,
                Protocol = Protocol,
                _camModel = _camModel,
                               
                cameraTypeSpecificParameters = (CameraTypeSpecificParameters)cameraTypeSpecificParameters?.Clone(),
                networkSettings = (CameraNetworkSettings)networkSettings.Clone(),
                channelName=channelName,
                Profiles = (DeviceProfiles)profiles?.Clone(),
                FirmwareVersion = (FirmwareVersion)FirmwareVersion?.Clone()
            };
        }

        /// <summary>
        /// Коллбек, вызываемый при изменении состояния трансляции видео.
        /// </summary>
        /// <param name="state">новое состояние трансляции видео</param>
        protected override void CameraStreamStateChanged(Peldatro.CameraStream.StreamState state, string note)
        {
            // The base handler runs first, and the recovery logic below reacts only afterwards.
            base.CameraStreamStateChanged(state, note);

            // Only a Stopped state while isSourceDisconnected is false starts recovery. When that
            // flag is set, the stop is left alone.
            if (state == CameraStream.StreamState.Stopped && !isSourceDisconnected)
            {
                try
                {
                    Note.CameraStatusChangeNote = note;
                    status = ConStatus.Reconnect;
                    isReconnecting = true;
                    // The reset runs on a background thread so this callback returns at once
                    // instead of waiting for disconnect and reconnect, and the thread does not
                    // keep the process alive. The camera's IP is put in the thread name to help
                    // identify it.
                    var th=new Thread(ResetCameraSourceMethod) { IsBackground = true, Name = "kill camera source (" + conString.ip + ")" };
                    th.Start();
                     
                        
                }
                catch
                {

                }
            }

            // VideoStreamState is updated for every state, and by this point the recovery thread
            // may already be running.
            VideoStreamState = state;
        }





        /// <summary>
        /// Пересоздать источник камеры
        /// </summary>
        private void ResetCameraSourceMethod()
        {
            try
            {
                Exception calleeException = null;
                // The source's FatalError is read before CameraSourceDisconnect is called, so the
                // error of the stopped source is captured first.
                if (cameraSource != null)
                {
                    calleeException = cameraSource.FatalError;
                    CameraSourceDisconnect();
                }

                // если остановка потока была по ошибке - оповещаем всех об ошибке
                if (calleeException != null)
                {
                    // When an asyncCallException subscriber exists, the failure goes to it.
                    // Otherwise it is published globally. Either way the status ends as Error and
                    // no reconnect is attempted.
                    if (asyncCallException != null)
                        OnAsyncCallException(this, new ExceptionDescription("KillCameraSourceMethod", new CameraStreamFatalException(_conString, calleeException)));
                    else
                        ExceptionManager.Publish(new CameraStreamFatalException(_conString, calleeException));
                    status = ConStatus.Error;
                }
                else
                {
                    log.Warn(string.Format(Messages.Log_StreamAutoRequest,
                        _conString.ip, _conString.port, _conString.channel, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---"));
                    // Without a fatal error the stop is treated as an ordinary drop. A warning is
                    // logged with ip, port, channel and the MAC, or "---" when there is none, and
                    // the stream is requested again with a zero timeout.
                    GetVideoStreamWithConnect(TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                // A failure while resetting leaves the camera in Error, with the exception
                // published rather than thrown, because nothing on this background thread would
                // catch it.
                status = ConStatus.Error;
                ExceptionManager.Publish(new CameraStreamFatalException(_conString, ex));
            }

        }

        #endregion

        /// <summary>
        /// Lists the identifiers that CheckFirmwareModel looks for in a .bin header. Only a model
        /// name containing "13100" gets real entries. Every other model gets a single empty
        /// placeholder, which the caller skips, so no .bin matches for those models.
        /// </summary>
        private string[] CamVariantsList() {
            string[] res = new string[]{""};
            if (_camModel.Contains("13100"))
                res = new string[] { "13100", "F3105" };
            return res;

        }

        public override CheckFirmwareStates CheckFirmwareVersion(string file)
        {
            // Returns OK for any path without opening the file.
            return  CheckFirmwareStates.OK;
        }

        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            // Five file-type filters, each a label with its wildcard, covering language, both
            // firmware formats, certificates and settings templates.
            return new FirmwareFileType[]{
                new FirmwareFileType("Language (*.lang)","*.lang"),
                new FirmwareFileType("Firmware (*.bin)","*.bin"),
                new FirmwareFileType("Firmware (*.img)","*.img"),
                new FirmwareFileType("Certificate (*.p12)","*.p12"),
                new FirmwareFileType("Settings template (*.bst)", "*.bst")

            };
        }

        private void UploadCameraLanguage(string fileName)
        {
            // Declared outside the try so the finally block can abort it whatever happened.
            HttpWebRequest request = null;
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fileName));
                }

                // The request is created as a GET with authentication and then turned into a POST
                // below.
                request = HttpSource.GetWebRequest(
                    "http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port : "") + "/cgi-bin/admin/language",
                    _conString,
                    NetworkTimeouts,
                    true, //useAuth
                    true, //driveActivity
                    WebRequestMethods.Http.Get);

                // A fresh GUID is used as the multipart boundary, so the boundary is very unlikely
                // to occur inside the file bytes.
                string boundary = System.Guid.NewGuid().ToString();
                Encoding enc = Encoding.UTF8;
                request.Method = WebRequestMethods.Http.Post;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // Turning off Expect: 100-continue sends the body straight away, without waiting
                // for the camera to approve the headers.
                request.ServicePoint.Expect100Continue = false;

                string strData = "--" + boundary + "\r\n";
                strData += "Content-Disposition: form-data; name=\"SetFileName\"; filename=\"" + fileInfo.Name + "\"\r\n";
                strData += "Content-Type: application/octet-stream\r\n\r\n";

                string strTrailer = "\r\n--" + boundary + "--\r\n";

                byte[] dataBytes = enc.GetBytes(strData);
                byte[] trailerBytes = enc.GetBytes(strTrailer);

                // ContentLength must equal exactly what is written: the part header, the raw file
                // and the closing boundary. For example, a 150-byte header, a 2000-byte file and a
                // 44-byte trailer give 2194. A mismatch makes the write or the request fail.
                request.ContentLength = dataBytes.Length + fileInfo.Length + trailerBytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);

                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        // The file is copied in 1 KB chunks until Read returns 0, and then the
                        // closing boundary is written.
                        byte[] buffer = new byte[1024];
                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            stream.Write(buffer, 0, bytesRead);
                            bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        }
                        stream.Write(trailerBytes, 0, trailerBytes.Length);
                    }
                }

                // The camera's reply is obtained through CameraResponse. An error there is caught
                // below and wrapped as a language-setting failure.
                CameraResponse response = new CameraResponse(request, null);
                OnFileUploadFinished(this, fileInfo.FullName, true);
            }
            catch (ThreadAbortException)
            {
                // Thread aborts are rethrown unwrapped, so the abort is not disguised as a
                // parameter error.
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "language", ex);
            }
            finally
            {
                // Aborting in finally releases the connection both after success and after a
                // failure.
                if (request != null)
                    request.Abort();
            }
        }



        private void StartUploadProgressWatcher(object fileNameObj)
        {
            // Stores the file name so GetUploadProgressState and the progress events can refer to
            // the upload being watched.
            sharedFileName = (string)fileNameObj;

            // autoEvent starts signalled, so the first timer tick can take it.
            using (AutoResetEvent autoEvent = new AutoResetEvent(true))
            {
                // The timer first fires after 5 s and then every second. This thread blocks until
                // timerStopEvent is set, and the using blocks then dispose the timer and the
                // event.
                using (Timer stateTimer = new Timer(FwProgressTick, autoEvent, 5000, 1000))
                {
                    timerStopEvent.WaitOne();
                }


            }
        }
        /// <summary>
        /// Timer callback that polls the camera's firmware progress. autoEvent makes ticks take
        /// turns: a tick waits up to 900 ms for it, so when the previous tick is still querying the
        /// camera, the new tick is skipped.
        /// </summary>
        private void FwProgressTick(object state)
        {
            HttpWebRequest request = null;
            AutoResetEvent autoEvent = (AutoResetEvent)state;

            bool acquired;
            try
            {
                acquired = autoEvent.WaitOne(900);
            }
            catch (ObjectDisposedException)
            {
                // The watcher may already have disposed autoEvent when a late tick fires, and such
                // a tick simply ends.
                return;
            }

            if (acquired)
            {
                try
                {

                    request = HttpSource.GetWebRequest(
                    "http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port : "") + "/cgi-bin/admin/firmwareupgrade?action=progress",
                    _conString,
                    NetworkTimeouts,
                    true, //useAuth
                    true, //driveActivity
                    WebRequestMethods.Http.Get);

                    CameraResponse response = new CameraResponse(request, null);

                    // Lines without a "progress" key leave the percentage and the text unchanged.
                    if (response.BodyLines.Contains("progress"))
                    {
                        string line = ((string)response.BodyLines["progress"]).ToLower();
                        // The raw lower-cased text is kept for GetUploadProgressState.
                        stringProgressGlobal = line;
                        int oldPrecent = _uploadPercent;
                        // An "error" or "complete" text ends the process, and the percentage is
                        // forced to 100. Setting timerStopEvent releases both the watcher thread
                        // and UploadCameraFirmware, which is waiting for it.
                        if (line.Contains("error") || line.Contains("complete"))
                        {
                            _uploadPercent = 100;
                            timerStopEvent.Set();
                        }
                        else
                        {
                            // The regex match is converted to an int. Its meaning depends on the
                            // phase prefix below.
                            Match match = uploadPercentageRegex.Match(line);
                            if (match.Success)
                            {
                                int x = Convert.ToInt32(match.Value);
                                if (line.Contains(":"))
                                {
                                    // The text before the first colon names the phase, and each
                                    // phase is mapped to a slice of one overall bar: kernel or app
                                    // erasing 0–10, writing 10–50, web erasing 50–60, web writing
                                    // 60–100. For example, "app writing" with a match of 50 gives
                                    // 10 + 50 / 10 * 4 = 30.
                                    string changingType = line.Substring(0, line.IndexOf(":"));
                                    switch (changingType)
                                    {
                                        case "app erasing":
                                        case "ker erasing":
                                            _uploadPercent = (int)(((double)x) / 10);
                                            break;
                                        case "app writing":
                                        case "ker writing":
                                            _uploadPercent = 10 + (int)(((double)x) / 10 * 4);
                                            break;
                                        case "web erasing":
                                            _uploadPercent = 50 + (int)(((double)x) / 10);
                                            break;
                                        case "web writing":
                                            _uploadPercent = 60 + (int)(((double)x) / 10 * 4);
                                            break;
                                        default:
                                            // An unrecognized phase leaves the previous percentage
                                            // in place.
                                            break;

                                    }
                                }
                                else
                                { 
                                    // Text without a colon is taken as the overall percentage
                                    // directly.
                                    _uploadPercent = x;
                                }
                                // Caps the value at 100, since a phase value above 100 would push
                                // past the bar.
                                _uploadPercent = _uploadPercent <= 100 ? _uploadPercent : 100;

                            }

                        }
                        // The event is raised only when the percentage moved, and the -1 start
                        // value makes the first reading always fire.
                        if (oldPrecent != _uploadPercent)
                            OnFileUploadInProgress(this, sharedFileName, _uploadPercent);
                    }

                }
                // прерывание потока
                catch (ThreadAbortException)
                {
                }
                catch (CameraErrorResponseException ex)
                {
                    // An error response while polling is taken to mean the camera has restarted on
                    // its own. The flag makes UploadCameraFirmware wait for availability instead
                    // of sending its own reboot, and polling stops.
                    autoRebooted = true;
                    timerStopEvent.Set();
                }
                catch (Exception ex)
                {

                    // Other failures are published, and polling goes on at the next tick.
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    if (request != null)
                        request.Abort();
                    // освобождаем событие обработки запроса
                    try
                    {
                        // Releasing autoEvent lets the next tick run. This is guarded because the
                        // watcher may have disposed the event in the meantime.
                        autoEvent.Set();
                    }
                    catch
                    { }
                }
            }

        }

        /// <summary>
        /// Restores factory defaults. For IsCDModel up to three attempts are made, with 5 s between
        /// them, and only once otherwise. The last failure is thrown as
        /// SetDefaultCameraParameterException.
        /// </summary>
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            HttpWebRequest request = null;
            for (int i = 0; i < (IsCDModel ? 3 : 1); i++)
            {
                try
                {
                    if (IsCDModel)
                    {
                        // For IsCDModel, the server name is first set to the marker
                        // "_MediaServer". After the reset, the code reads it back: a remaining
                        // marker, or a missing key, means the reset did not take effect.
                        request = HttpSource.GetWebRequest(
                            $"http://{_conString.ip + (_conString.port > 0 ? ":" + _conString.port : "")}/cgi-bin/admin/param?action=update&Event.Server.S0.Name=_MediaServer",
                            _conString,
                            NetworkTimeouts,
                            true, //useAuth
                            true, //driveActivity
                            WebRequestMethods.Http.Get);
                        var response = new CameraResponse(request, conString);

                    }

                    // IsN37210Group cameras use restoredevconf, which keeps the TCP/IP and
                    // Date/Time groups when the model is IsCDModel or saveNetworkSettings is true.
                    // All other cameras get a full hardfactorydefault.
                    request = HttpSource.GetWebRequest(
                         "http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port : "") + (IsN37210Group ? "/cgi-bin/admin/restoredevconf" + (IsCDModel || saveNetworkSettings ? "?group=TCP/IP&group=Date/Time" : "") : "/cgi-bin/admin/hardfactorydefault"),
                         _conString,
                         NetworkTimeouts,
                         true, //useAuth
                         true, //driveActivity
                         WebRequestMethods.Http.Get);
                    var req = new CameraResponse(request, conString);
                    if (IsCDModel)
                    {
                        // After a reset an IsCDModel camera is disconnected if connected and then
                        // reconnected while waiting up to 5 minutes for it to become available.
                        // The thread blocks on AwaitReconnectEvent until the reconnect completes,
                        // and the marker check follows.
                        if (status == ConStatus.Connected)
                        {
                            NeedReconnect = true;
                            Disconnect();
                        }
                        AwaitReconnectEvent.Reset();
                        ConnectWithAdditionalFunction(ConnectAdditionalFunction.WaitForAvialability, TimeSpan.FromMinutes(5));
                        AwaitReconnectEvent.Wait();
                        request = HttpSource.GetWebRequest(
                        $"http://{_conString.ip + (_conString.port > 0 ? ":" + _conString.port : "")}/cgi-bin/operator/param?action=list&group=Event.Server.S0.Name",
                        _conString,
                        NetworkTimeouts,
                            true, //useAuth
                            true, //driveActivity
                            WebRequestMethods.Http.Get);
                        var response = new CameraResponse(request, conString);
                        if (!response.BodyLines.ContainsKey("root.event.server.s0.name") || (string)response.BodyLines["root.event.server.s0.name"] == "_MediaServer")
                        {
                            throw new SetDefaultCameraParameterException(conString);
                        }
                    }
                    else {
                        // Other models are rebooted, and the connection then switches to the
                        // default credentials the camera will have after the reset.
                        Reboot(RebootInterval, ConnectInterval, true, waitForAvialability);
                        var conStr = GetDefaultConnectOptions().DefaultConString;
                        
                        // ZenrorelGroup models, and IsN37210Group models that kept their network
                        // settings, keep the current address and take only the default login and
                        // password. Everything else takes the whole default connection string.
                        if (ZenrorelGroup.Contains(CamModel) || (IsN37210Group && saveNetworkSettings))
                        {
                            // The string is cloned before editing so the object held elsewhere
                            // keeps its old credentials.
                            _conString = (ConString)_conString.Clone();
                            _conString.login = conStr.login;
                            _conString.password = conStr.password;
                        }                       
                        else _conString = conStr;
                    }
                    // Cached device info is marked stale so it is read again. The network part
                    // stays marked filled only when the network settings were kept.
                    networkSettings.infoFilled = false;
                    networkSettings.networkFilled = saveNetworkSettings;

                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    if (request != null) request.Abort();
                    // Only the last attempt throws. An exception that is already a
                    // SetDefaultCameraParameterException is rethrown as is, and others are
                    // wrapped.
                    if (i == (IsCDModel ? 3 : 1) - 1)
                    {
                        throw (ex is SetDefaultCameraParameterException) ? ex : new SetDefaultCameraParameterException(conString, ex);
                    }
                    else Thread.Sleep(5000); continue;
                }
                // A successful attempt ends the retry loop.
                break;
            }
        }

        public CameraResponse GetResponse(HttpWebRequest request, bool useWaitCursor = true)
        {
            // Wraps the request in CameraResponse with no connection string, and useWaitCursor has
            // no effect on the result.
            return new CameraResponse(request, null);
        }

        public CameraResponse GetResponse(HttpWebRequest[] request, bool useWaitCursor = true)
        {
            // Same as the single-request overload, for several requests at once.
            return new CameraResponse(request, null);
        }



        /// <summary>
        /// Получить видеоплэер камеры
        /// </summary>
        /// <returns></returns>
        public override Player.IAMPlayer GetVideoPlayer()
        {
            // Connects on demand, and throws when the camera is not connected and Connect does not
            // return HHERR_NOERROR.
            if (_status != ConStatus.Connected && Connect() != HHERR_CODE.HHERR_NOERROR)
            {
                throw new NotConnectedCameraUsedException();
            }


           Player.IAMPlayer player = null;
           
            try
            {
                // The player uses the current stream info and text overlay. Audio is enabled when
                // either listening or talk is on, and cropping is enabled when the Crop bit is set
                // in the special parameters.
                player = new Player.GroundPlayer(_conString, curVideoOptions.StreamInfo,
                    IsAudioOn || IsTalkOn, (SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop, curTextOverlay, true, true, false);
            }
            // прерывание потока
            catch (ThreadAbortException)
            {
            }
            catch (Player.VideoPlayerInitException)
            {
                // Player init errors pass through unchanged, and any other error is wrapped into
                // one, so callers see a single exception type.
                throw;
            }
            catch (Exception ex)
            {
                throw new Player.VideoPlayerInitException(_conString, ex);
            }
          
            return player;
        }





        /// <summary>
        /// Получить видеорекордер камеры
        /// </summary>
        /// <returns></returns>
        public override IAMRecorder GetRecorder()
        {
            // The recorder is bound to this camera and follows the current isAudioEnabled setting.
            return new Recorder(this, true, isAudioEnabled);
        }
        /// <summary>
        /// смотрит на файл и делает проверку на соответствие модели камеры
        /// </summary>
        /// <param name="file">файл для проверки</param>
        /// <returns>ok-файл подходит, нет, не подходит</returns>
        public override CheckFirmwareStates CheckFirmwareModel(string file)
        {
            // Starts as UnknownFileType and chooses a check by exact, case-sensitive extension. A
            // file that does not exist falls through to UnknownFileType.
            CheckFirmwareStates res = CheckFirmwareStates.UnknownFileType;
            if (File.Exists(file) && Path.GetExtension(file) == Peldatro.Camera.Constants.bin)
            {


                // Reads the first 512 characters as text. A shorter file leaves the rest of the
                // buffer as '\0', which does not affect the Contains checks.
                StreamReader sr = new StreamReader(file);
                char[] firstSymbols = new char[512];
                int byteRead = sr.Read(firstSymbols, 0, 512);
                sr.Dispose();

                if (byteRead > 0)
                {
                    string st = new string(firstSymbols);
                    bool camCod = false;
                    // OK when any non-empty variant from CamVariantsList appears in the header,
                    // otherwise AnotherFirmwareFile. An empty file keeps UnknownFileType.
                    foreach (var item in CamVariantsList())
                    {

                        if (st.Contains(item) && item!="")
                        {
                            camCod = true;
                        }
                    }
                    if (camCod)
                    {
                        res = CheckFirmwareStates.OK;
                    }
                    else
                    {
                        res = CheckFirmwareStates.AnotherFirmwareFile;
                    }

                }
            }
            else if(File.Exists(file) && Path.GetExtension(file) == Peldatro.Camera.Constants.img)
            {
                //image
                if(CamModel.Contains("N3"))
                    res = CheckFirmwareStates.OK;
                else 
                    res = CheckFirmwareStates.AnotherFirmwareFile;
            }
            else if(File.Exists(file) && Path.GetExtension(file) == Peldatro.Camera.Constants.lang)
            {

                // Language files are accepted without inspecting their content.
                res = CheckFirmwareStates.OK;
            }
            else if(File.Exists(file) && Path.GetExtension(file) == ".p12")
            {

                // Certificate files are accepted without inspecting their content.
                res = CheckFirmwareStates.OK;
            }
            else if (File.Exists(file) && Path.GetExtension(file) == Peldatro.Camera.Constants.bst)
            {
                // Reads the template's header fields. paramsGuid is passed by value and stays
                // Guid.Empty here.
                Peldatro.TemplateRepositor.TextTemplateRepositor templateRepositor = new Peldatro.TemplateRepositor.TextTemplateRepositor();
                templateRepositor.Filename = file;
                List<SettingsItemDescription> settingsDescription = new List<SettingsItemDescription>();
                string modelName = "";
                string romVersion = "";
                Guid paramsGuid = Guid.Empty;
                bool template = false;
                string ipAddress = "";
                templateRepositor.LoadParamsFromRepository(settingsDescription, ref modelName, ref romVersion, paramsGuid, ref template, ref ipAddress);
                // The model recorded in the template must equal CamModel exactly, otherwise the
                // file is UnknownFileType.
                if (modelName == CamModel)
                {
                    try
                    {
                        // A model match still needs a known security level and a ROM version equal
                        // to the camera's current SysVer. If GetSysConfig fails, the file is
                        // reported as AnotherFirmwareFile.
                        if ((securityLevel != UserSecurityLevelType.Unknown) && (romVersion == GetSysConfig().SysVer))
                            return CheckFirmwareStates.OK;
                        else
                            return CheckFirmwareStates.AnotherFirmwareFile;

                    }
                    catch (Exception)
                    {
                        return CheckFirmwareStates.AnotherFirmwareFile;
                    }
                }
                else return CheckFirmwareStates.UnknownFileType;
            }
            else
                res = CheckFirmwareStates.UnknownFileType;
            return res;
        }





        /// <summary>
        /// Обновляем прошивку
        /// </summary>
        /// <param name="file">файл с прошивкой</param>
        /// <param name="cancelSource">токен отменя</param>
        /// <param name="checkFirmware">проверка прошивки на подходимость</param>
        public override void UpdateFirmware(string file, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            try
            {
                // The security level is fetched lazily once and cached, and anything below
                // Operator is refused before the file is touched.
                if (securityLevel == UserSecurityLevelType.Unknown)
                    securityLevel = GetUserSecurityLevel();
                if (securityLevel < UserSecurityLevelType.Operator)
                {
                    throw new PermissionRestrictionException(_conString, securityLevel);
                }
                // проверка параметров
                FileInfo fileInfo = new FileInfo(file);
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(String.Format(Messages.MSG_FileNotFound, file));
                }
                // The extension match is exact and case-sensitive, so an upper-case extension
                // falls to the default case and throws UnknownFirmwareTypeException.
                switch (fileInfo.Extension)
                {
                    case Peldatro.Camera.Constants.lang:
                        UploadCameraLanguage(fileInfo.FullName);
                        break;
                    case Peldatro.Camera.Constants.img:
                    case Peldatro.Camera.Constants.bin:
                        // Only an UnknownFileType result blocks the upload. Other results,
                        // including AnotherFirmwareFile, still go ahead.
                        if (CheckFirmwareFile(fileInfo.FullName) != CheckFirmwareStates.UnknownFileType)
                            UploadCameraFirmware(fileInfo.FullName, cancelSource);
                        else throw new IncompatibleFirmwareFileException(conString.ip);
                        break;
                    case ".p12":
						UploadCameraCertificate(fileInfo.FullName, cancelSource);
						break;

                    case Peldatro.Camera.Constants.bst:
                        UploadCameraFirmware(fileInfo.FullName, cancelSource);
                        break;
                    default:
                        throw new UnknownFirmwareTypeException(fileInfo.Extension);

                }

            }
            catch (OperationCanceledException)
            { }
            catch (Exception ex)
            {
                throw new FirwareUpdateException(_conString, ex);
            }
        }
       






        public string GetUploadProgressState(string filename)
        {
            // Progress text is returned only for the file the watcher is tracking, and any other
            // name gets an empty string.
            if (filename == sharedFileName)
                return stringProgressGlobal;
            return string.Empty;
        }

        /// <summary>
        /// Выслать на камеру файл прошивки
        /// </summary>
        /// <param name="fileName">файл</param>
        /// <param name="cancelSource">токен отмены</param>
        private void UploadCameraFirmware(string fileName, CancellationTokenSource cancelSource = null)
        {
            // With no cancellation source, CancellationToken.None makes every check below a no-op.
            CancellationToken cancelToken = cancelSource == null ? CancellationToken.None : cancelSource.Token;

            HttpWebRequest request = null;
            Thread progressThread = null;
            // A .bst is recognized by a substring of the path, not by its extension. Its settings
            // are applied through LoadTemplate, and the method returns without any HTTP upload or
            // progress polling.
            if (fileName.Contains(Peldatro.Camera.Constants.bst))
            {
                Peldatro.TemplateRepositor.TextTemplateRepositor templateRepositor = new TemplateRepositor.TextTemplateRepositor();
                List<SettingsItemDescription> settingsDescription = new List<SettingsItemDescription>();
                templateRepositor.Filename = fileName;
                string modelName = "";
                string romVersion = "";
                Guid paramsGuid = Guid.Empty;
                bool template = false;
                string ipAddress = "";
                templateRepositor.LoadParamsFromRepository(settingsDescription, ref modelName, ref romVersion, paramsGuid, ref template, ref ipAddress);
                LoadTemplate(settingsDescription);
                return;
            }
            // timerStopEvent is created on first use and reset for this upload. It is the signal
            // the progress watcher and this method share.
            if (timerStopEvent == null) timerStopEvent = new ManualResetEvent(false);

            try
            {
                timerStopEvent.Reset();
                FileInfo fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(String.Format(Messages.MSG_FileNotFound, fileName));
                }
                // The alarm connection is dropped before flashing, and cancellation is checked
                // before any request goes out.
                AlarmDisconnect();
                cancelToken.ThrowIfCancellationRequested();
                string url = "http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port : "") + "/cgi-bin/admin/firmwareupgrade";
                //производим переход по правильному адресу 
 
                if (_camModel.Contains(N1000) || _camModel.Contains(N1251) || _camModel.Contains(N1001) || IsN6603Group )
                {
                     var webPreset = (HttpWebRequest)WebRequest.Create(url + "?action=preset");
                    webPreset.Method = "GET";
                    webPreset.ProtocolVersion = HttpVersion.Version11;
                    webPreset.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_conString.login + ":" + _conString.password)));

                    var response = new CameraResponse(webPreset, null);
                    cancelToken.ThrowIfCancellationRequested();
                    request = HttpSource.GetWebRequest(
                        url,
                        _conString,
                        NetworkTimeouts,
                        true, //useAuth
                        true, //driveActivity
                        WebRequestMethods.Http.Get);

                }
                else
                   request = HttpSource.GetWebRequest(
                       url + "?action=preset&action=default",
                        _conString,
                        NetworkTimeouts,
                        true, //useAuth
                        true, //driveActivity
                        WebRequestMethods.Http.Get);


                string boundary = System.Guid.NewGuid().ToString();
                Encoding enc = Encoding.UTF8;
                // The request is converted into a POST for the multipart upload.
                request.Method = WebRequestMethods.Http.Post;
                request.ProtocolVersion = HttpVersion.Version11;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.ServicePoint.Expect100Continue = false;
                // Without write buffering the file is streamed instead of held in memory, which
                // requires ContentLength to be set before GetRequestStream. The response timeout
                // is 5 minutes, and reads and writes may take up to 90 minutes.
                request.AllowWriteStreamBuffering = false;
                request.KeepAlive = true;
                request.Timeout = 5 * 60 * 1000;//5 минут                
                request.ReadWriteTimeout = 90 * 60 * 1000;


              

                string strData = "--" + boundary + "\r\n";
                strData += "Content-Disposition: form-data; name=\"SetFWFileName\"; filename=\"" + fileInfo.Name + "\"\r\n";
                strData += "Content-Type: application/octet-stream\r\n\r\n";

                string strTrailer = "\r\n--" + boundary + "--\r\n";

                byte[] dataBytes = enc.GetBytes(strData);
                byte[] trailerBytes = enc.GetBytes(strTrailer);

                // The byte count must match the header, file and trailer exactly, as in the
                // language upload.
                request.ContentLength = dataBytes.Length + fileInfo.Length + trailerBytes.Length;


                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);


                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        byte[] buffer = new byte[4096];
                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        var counter = 0;
                        while (bytesRead > 0)
                        {
                            // Cancellation is checked before each 4 KB chunk, so a cancel stops
                            // the transfer mid-file and the finally block aborts the request.
                            cancelToken.ThrowIfCancellationRequested();
                            counter += bytesRead;
                            stream.Write(buffer, 0, bytesRead);
                            bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        }
                        stream.Write(trailerBytes, 0, trailerBytes.Length);
                    }
                }





                // The watcher thread runs only when someone listens for progress events. Otherwise
                // timerStopEvent is set at once so the wait below returns immediately. Setting
                // _uploadPercent to -1 ensures the first poll fires an event.
                if (fileUploadInProgress != null)
                {
                    _uploadPercent = -1;
                    stringProgressGlobal = String.Empty;
                    progressThread = new Thread(StartUploadProgressWatcher)
                    {
                        IsBackground = true,
                        CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                        CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture
                    };
                    progressThread.Start(fileInfo.FullName);
                }
                else
                    timerStopEvent.Set();


                // For ZenrorelGroup models whose IP starts with "10.", the reply, the wait and the
                // reboot are all skipped, and only the finish event is raised.
                if (!ZenrorelGroup.Contains(CamModel) || !conString.ip.StartsWith("10."))
                {
                    // Reads the upload reply and then blocks until polling reports completion, an
                    // error or a self-reboot.
                    CameraResponse response = new CameraResponse(request, null);
                    timerStopEvent.WaitOne();
                    if (!this.IsCDModel)
                    {
                        // IsN37210Group cameras are always treated as rebooting by themselves.
                        autoRebooted = autoRebooted || IsN37210Group;
                        // Waits at least 1 min 30 s, or RebootInterval when that is longer. For
                        // example, a 2-minute RebootInterval is used as is, and a 1-minute one
                        // becomes 1 min 30 s.
                        TimeSpan minimalTimeout = new TimeSpan(0, 1, 30);
                        if (this.RebootInterval.TotalMilliseconds > minimalTimeout.TotalMilliseconds)
                        {
                            minimalTimeout = this.RebootInterval;
                        }
                        if (!autoRebooted)
                        {
                            this.Reboot(minimalTimeout, this.ConnectInterval, true, true);
                        }
                        else
                        {
                            // When the camera restarted on its own, only disconnect and wait for
                            // it to return, instead of sending another reboot.
                            DisconnectAndStartWaitingForAvialability(minimalTimeout, ConnectInterval);
                        }
                    }
                    timerStopEvent.Reset();
                }
                OnFileUploadFinished(this, fileInfo.FullName, true);
                // Cached system options are dropped so they are read again from the updated
                // firmware.
                sysOptions = null;
            }
            // прерывание потока
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "firmware", ex);
            }
            finally
            {
                // Cleanup always runs. Setting the event releases the watcher's wait, the thread
                // is then aborted, and the reset leaves the event clear for the next upload.
                // autoRebooted is cleared so it cannot leak into the next upload.
                autoRebooted = false;
                timerStopEvent.Set();
                if (progressThread != null)
                {
                    progressThread.Abort();
                    progressThread = null;
                }
                timerStopEvent.Reset();

                if (request != null)
                    request.Abort();
            }
        }

        /// <summary>
        /// Выслать на камеру файл сертификата
        /// </summary>
        /// <param name="fileName">файл</param>
        /// <param name="cancelSource">токен отмены</param>
        private void UploadCameraCertificate(string fileName, CancellationTokenSource cancelSource = null)
        {
            // With no cancellation source, CancellationToken.None is used, so the upload cannot be
            // cancelled.
            CancellationToken cancelToken = cancelSource == null ? CancellationToken.None : cancelSource.Token;

            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fileName));
                }
                // The certificate goes through HttpSource.UploadFile as a PKCS#12 form part, with
                // the cancellation token passed along.
                HttpSource.UploadFile("/cgi-bin/admin/uploadfile", _conString, new FileStream(fileName, FileMode.Open, FileAccess.Read), cancelToken, 100000, $"form-data; name=\"SetCertFileName\"; filename=\"{fileInfo.Name}\"", "application/x-pkcs12", null);

                OnFileUploadFinished(this, fileInfo.FullName, true);
            }
            // прерывание потока
            catch (ThreadAbortException)
            {
                // Aborts and cancellations pass through unwrapped, and other failures become a
                // certificate-setting error.
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "certificate", ex);
            }
        }

        /// <summary>
        /// Получить изображение с камеры
        /// </summary>
        /// <param name="imageFormat">формат</param>
        /// <param name="resolution">масштаб</param>
        /// <param name="timeout">таймаут получения</param>
        /// <returns>массив, содержащий данные изображения в указанном формате</returns>
        public override async Task<byte[]> GetImageAsync(ImageFormat imageFormat = null, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                // Fetches a JPEG snapshot from the camera's HTTP host.
                string uri = "http://" + conString.HttpHost + "/jpg/image.jpg";

                // A timeout of zero or more replaces both the local and the global request
                // timeout. A negative value keeps the camera's usual NetworkTimeouts.
                var requestTimeout = timeout >= 0 ? new VideoSource.NetworkTimeoutAggregator { LocalRequestTimeout = timeout, GlobalRequestTimeout = timeout } : NetworkTimeouts;

                // Decoding is turned off so the raw image bytes come back untouched.
                var response =
                    await HttpSource.GetResponseAsync(new Uri(uri), conString, requestTimeout, null, null, cancelToken, new CreateResponseOptions { DecodeResponseData = false })
                        .ConfigureAwait(false);

                // The raw JPEG is passed to ScaleAndFormat with the requested format and
                // resolution.
                return ScaleAndFormat(response.RawData, imageFormat, resolution);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (CameraResponseException ex)
            {
                // A camera error code 502 is reported as a NotSupportedException inside
                // GetDeviceImageException. Any other response error is wrapped as it is.
                if (ex.CheckInnerException(x => x is CameraErrorResponseException ? ((CameraErrorResponseException)x).ErrorCode == 502 : false))
                    throw new GetDeviceImageException(_conString, MacAddress, imageFormat, resolution, new NotSupportedException());
                else
                    throw new GetDeviceImageException(_conString, MacAddress, imageFormat, resolution, ex);
            }
            catch (Exception ex)
            {
                throw new GetDeviceImageException(_conString, MacAddress, imageFormat, resolution, ex);
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        /// <param name="disposing">признак освобождения ресурсов</param>
        protected override void Dispose(bool disposing)
        {
            if (log.IsDebugEnabled)
                log.Debug(GenMLog(String.Format(Messages.Log_BeginMethod, "Dispose")));

            // The disposed flag makes a second Dispose skip the event cleanup, while the base
            // Dispose still runs on every call.
            if (!this.disposed)
            {
                if (timerStopEvent != null)
                {
                    // Disposing and nulling timerStopEvent means a later upload would create a
                    // fresh one on first use.
                    timerStopEvent.Dispose();
                    timerStopEvent = null;
                }
                disposed = true;
            }

            base.Dispose(disposing);

            if (log.IsDebugEnabled)
                log.Debug(GenMLog(String.Format(Messages.Log_EndMethod, "Dispose")));
        }
        #endregion


        /// <summary>
        /// Добавление полей в сериализатор
        /// </summary>
        /// <param name="info">Объект сериализатора</param>
        /// <param name="context">Контекст</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes every instance field that ObjectType's reflection returns, public or not,
            // under its field name, and skips fields marked NonSerialized.
            info.SetType(GetType());
            foreach (System.Reflection.FieldInfo field in info.ObjectType.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (!field.IsNotSerialized)
                    info.AddValue(field.Name, field.GetValue(this));
            }
        }

        /// <summary>
        /// Генерация Текста для вывода в лог.
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <returns>Текст сообщения</returns>
        private string GenMLog(string message)
        {
            // Prefixes log text with the host, or "empty" when there is no connection string, and
            // with the managed thread id, so lines from concurrent cameras and threads can be told
            // apart.
            var host = this.conString != null ? this.conString.Host : "empty";
            return $"[{host}][{Thread.CurrentThread.ManagedThreadId}]: {message}";
        }
    }



}
