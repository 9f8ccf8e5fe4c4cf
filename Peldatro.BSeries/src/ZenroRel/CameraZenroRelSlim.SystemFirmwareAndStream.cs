/*
 * Reads and writes a camera's system, time-server and firmware settings through cgi-bin HTTP
 * endpoints, and opens and closes its live video through an RTSP source. The getters send a
 * request, treat a non-OK status or a body containing "Request failed" as an error, and copy any
 * recognised key lines into an options object. The setters require administrator level and send
 * their values in the query string. A firmware update uploads a .udx file as a multipart POST,
 * retrying up to three times on a busy device, cancellation or disposal, while a one-second timer
 * reports progress that holds at 80 percent until the upload ends. It then waits for the reboot
 * and reconnect. Stream open and close share videoStreamLockObject, and a stream error starts a
 * background thread that deletes the source and then either reports the fatal error or reconnects.
 */
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using Peldatro.AlarmListeners;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.ZenroRel
{
    /// <summary>
    /// Peldatro.BSeries.ZenroRel.CameraZenroRelSlim
    /// </summary>
    public partial class CameraZenroRelSlim : BSeriesBaseCamera, IAMCamera, IDisposable, ICloneable, ICheckDisposable
    {
        /// <summary>
        /// Under lockAlarmListener, starts the input alarm listener only when one is registered. If
        /// no options are passed, it reads the sensor config first. Failures become
        /// AlarmOnException, which is thrown when throwException is set and published otherwise.
        /// </summary>
        protected override void InputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    // The null-conditional index skips everything, including the config read, when
                    // alarmListener is null or holds no input listener.
                    if (alarmListener?[AlarmType.Input] != null)
                    {
                        if (inputOptions == null)
                        {
                            inputOptions = GetSensorConfig();
                        }
                        
                        // SetSensorConfig is sent only when EnabledAll is false, so a fully
                        // enabled config costs no write request.
                        if (!inputOptions.EnabledAll)
                        {
                            inputOptions.EnsureEnabledAll();
                            SetSensorConfig(inputOptions);
                        }

                        alarmListener?[AlarmType.Input].Start();
                    }
                }
            }
            catch (Exception exc)
            {
                var ex = new AlarmOnException(_conString, AlarmType.Input.ToString(), exc);
                if (throwException)
                    throw ex;
                else
                    ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Mirrors InputAlarmConnect for the output listener. It reads and writes the same sensor
        /// config, through a parameter that is also named inputOptions.
        /// </summary>
        public override void OutputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    if (alarmListener?[AlarmType.Output] != null)
                    {
                        if (inputOptions == null)
                        {
                            inputOptions = GetSensorConfig();
                        }

                        if (!inputOptions.EnabledAll)
                        {
                            inputOptions.EnsureEnabledAll();
                            SetSensorConfig(inputOptions);
                        }

                        alarmListener?[AlarmType.Output].Start();
                    }
                }            
            }
            catch (Exception exc)
            {
                var ex = new AlarmOnException(_conString, AlarmType.Output.ToString(), exc);
                if (throwException)
                    throw ex;
                else
                    ExceptionManager.Publish(ex);
            }
        }
        /// <summary>
        /// Peldatro.BSeries.GetSysConfig
        /// </summary>
        public override IAMSysOptions GetSysConfig()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            // Created before the request, so any key missing from the reply leaves that property
            // at its default.
            BSeriesSystemOptions cfg = new BSeriesSystemOptions();
            try
            {
                request = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/{1}", _conString.HttpHost, "systeminfo_cgi"), _conString, NetworkTimeouts);
                response = new CameraResponse(request, _conString, 2);
                // Failure rule shared by the requests in this file: a non-200 status or any
                // "Request failed" text in the body. Newlines are flattened to spaces so the
                // exception text stays on one line.
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
                }

                String key = String.Empty;
                key = "softwareversion";
                // Every key is optional and is tested with Contains before reading, so a firmware
                // that omits a line only leaves that field unset.
                if (response.BodyLines.Contains(key))
                    cfg.SysVer = response.BodyLines[key].ToString();

                key = "devicemodel";
                if (response.BodyLines.Contains(key))
                    cfg.SysModel = response.BodyLines[key].ToString();

                key = "hostname";
                if (response.BodyLines.Contains(key))
                    cfg.SysName = response.BodyLines[key].ToString();

                key = "channelnum";
                // Convert.ToByte throws for non-numeric text or values above 255, such as "300".
                // The outer catch turns that into CameraParamsReceptionException, and the other
                // fields are lost with it.
                if (response.BodyLines.Contains(key))
                    cfg.SysInputNum = Convert.ToByte(response.BodyLines[key]);

                key = "standard";
                if (response.BodyLines.Contains(key))
                {
                    TVSystem system = TVSystem.PAL;
                    // Parsing ignores case, so "pal" and "PAL" map to the same member.
                    Enum.TryParse(response.BodyLines[key].ToString(), true, out system);
                    cfg.SysStandart = system;
                }

                key = "deviceid";
                // A negative or non-numeric deviceid throws here and aborts the whole read, just
                // like channelnum.
                if (response.BodyLines.Contains(key))
                    cfg.SysID = Convert.ToUInt32(response.BodyLines[key]);

                key = "webversion";
                if (response.BodyLines.Contains(key))
                    cfg.SysWebVer = response.BodyLines[key].ToString();

                key = "zenrorel";
                // Only the exact text "1" counts as enabled. "true" or "01" leaves ZenroRelEnabled
                // false.
                if (response.BodyLines.Contains(key))
                    cfg.ZenroRelEnabled = response.BodyLines[key].ToString() == "1";

            } 
            catch (ThreadAbortException) { }
            catch (Exception exp)
            {
                // Aborts the pending request on any failure, passing the response, which may still
                // be null if the failure came before it was created.
                if (request != null)
                    request.Abort(response);     
                throw new CameraParamsReceptionException(_conString, "GetSysConfig", exp);
            }
            return cfg;
        }

        /// <summary>
        /// Sends only SysName, as the HostName parameter of network_cgi's set action. The other
        /// system fields in value are not transmitted, although the whole object is stored and
        /// announced on success.
        /// </summary>
        public override void SetSysConfig(IAMSysOptions value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // Only the administrator level satisfies this predicate. The same gate guards every
            // setter and the firmware update in this file.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                // value must be a SysOptions. Any other IAMSysOptions throws InvalidCastException,
                // which the catch below wraps as CameraParamsSetException.
                var options = (SysOptions)value;

                // Example: SysName "cam 1" gives "...?action=set&HostName=cam%201". A null name is
                // sent as an empty value.
                request = HttpSource.GetWebRequest(String.Format("http://{0}/cgi-bin/{1}?action={2}",
                    _conString.HttpHost, "network_cgi", "set") +
                    String.Format("&HostName={0}", Uri.EscapeDataString(options.SysName ?? String.Empty))
                    , _conString, NetworkTimeouts);
                response = new CameraResponse(request);
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new CameraErrorResponseException(_conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
                }

                // Stores options.Clone() rather than the caller's instance, then raises the
                // settings-changed notification with the caller's object.
                UpdateParams(options.Clone());
                SendCameraSettingsChanged(options);

                // The reboot runs only while connected or reconnecting, and only when _needReboot
                // was set elsewhere. The flag is cleared after the disconnect-and-wait starts, so
                // one change triggers one reboot.
                if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                {
                    if (_needReboot)
                    {
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);

                        _needReboot = false;
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null)
                    request.Abort(response);
                throw new CameraParamsSetException(_conString, "SetSysConfig", exc);
            }
        }

        /// <summary>
        /// Returns PAL whatever standard GetSysConfig read from the device. Being virtual, a
        /// derived camera can override it.
        /// </summary>
        public virtual TVSystem GetTVSystem()
        {
            return TVSystem.PAL;
        }

        /// <summary>
        /// Peldatro.BSeries.GetNTPConfig
        /// </summary>
        public NTPConfig GetNTPConfig()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            NTPConfig cfg = new NTPConfig();
            try
            {
                // Reads the date_cgi "get" action. The reply's lowercase keys timezone, ntpenable
                // and ntphost map to TimeZone, Enabled and ServerURL.
                String requestText = String.Format("http://{0}/cgi-bin/{1}?action={2}",
                    this._conString.HttpHost, "date_cgi", "get");

                request = HttpSource.GetWebRequest(requestText, _conString, NetworkTimeouts);

                response = new CameraResponse(request);
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    // This failure carries the request URL. The catch wraps it as
                    // CameraParamsReceptionException, the same type GetSysConfig uses.
                    throw new RequestFailedException(requestText);
                }

                String key = String.Empty;

                key = "timezone";
                if (response.BodyLines.Contains(key))
                    cfg.TimeZone = Convert.ToInt32(response.BodyLines[key].ToString());

                key = "ntpenable";
                // Only "open" means enabled. SetNTPConfig writes "open" or "close", so a value
                // written there reads back the same way.
                if (response.BodyLines.Contains(key))
                    cfg.Enabled = response.BodyLines[key].ToString() == "open";

                key = "ntphost";
                if (response.BodyLines.Contains(key))
                    cfg.ServerURL = response.BodyLines[key].ToString();
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                if (request != null)
                    request.Abort(response);     
                throw new CameraParamsReceptionException(_conString, "GetNTPConfig", exc);
            }
            return cfg;
        }

        /// <summary>
        /// Returns HHERR_NOERROR after a successful set. The ThreadAbortException catch assigns hhe
        /// hherr_code_needpolling, and all other failures throw CameraParamsSetException.
        /// </summary>
        public HHERR_CODE SetNTPConfig(NTPConfig value)
        {
            if (value == null)
                throw new ArgumentNullException();

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            HttpWebRequest request = null;
            CameraResponse response = null;
            HHERR_CODE hhe = HHERR_CODE.HHERR_NOERROR;
            try
            {
                String requestText = String.Format("http://{0}/cgi-bin/{1}?action={2}",
                    this._conString.HttpHost, "date_cgi", "set");
                // The set parameters are camel-cased (ntpEnable, ntpHost), unlike the lowercase
                // keys in the get reply. Example: TimeZone -5, Enabled true, ServerURL
                // "pool.ntp.org" gives "&timezone=-5&ntpEnable=open&ntpHost=pool.ntp.org".
                requestText += String.Format("&timezone={0}",
                    value.TimeZone.ToString());
                requestText += String.Format("&ntpEnable={0}",
                    value.Enabled ? "open" : "close");
                requestText += String.Format("&ntpHost={0}",
                    Uri.EscapeDataString(value.ServerURL ?? String.Empty));

                request = HttpSource.GetWebRequest(requestText, _conString, NetworkTimeouts);

                response = new CameraResponse(request);
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new RequestFailedException(requestText);
                }
            }
            catch (ThreadAbortException)
            {
                hhe = HHERR_CODE.hherr_code_needpolling;
            }
            catch (Exception exc)
            {
                if (request != null)
                    request.Abort(response);
                throw new CameraParamsSetException(_conString, "SetNTPConfig", exc);
            }
            return hhe;
        }

        /// <summary>
        /// Peldatro.BSeries.GetUserOptionsManager
        /// </summary>
        protected override IUserOptionsManager GetUserOptionsManager()
        {
            // Builds a new CGI-backed manager bound to this camera on every call.
            return new UserOptionsManagerCgi(this);
        }

        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            // Reports administrator level unconditionally, without asking the device.
            return UserSecurityLevelType.Administrator;
        }

        /// <summary>
        /// Checks its preconditions in this order: a non-empty path, administrator level, the file
        /// exists, the extension check (skipped when checkFirmware is false), and no upload already
        /// running. Only then does it touch the shared upload state.
        /// </summary>
        public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            if (String.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("fullPath");

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator, true);

            FileInfo fInfo = new FileInfo(fullPath);
            if (!fInfo.Exists)
            {
                throw new FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));
            }
            if (checkFirmware && CheckFirmwareModel(fInfo.FullName) != CheckFirmwareStates.OK)
            {
                throw new UnknownFirmwareTypeException("*." + fInfo.Extension);
            }
            // A non-empty _uploadPath marks an upload in progress. The finally block below resets
            // it to empty on every exit path.
            if (!string.IsNullOrEmpty(_uploadPath))
            {
                throw new BeingCurrentlyUpgradedException(_conString);
            }

            // Without a source, CancellationToken.None never cancels, so every
            // ThrowIfCancellationRequested in this method and in UploadFile becomes a no-op.
            CancellationToken cancelToken = cancelSource != null ? cancelSource.Token : CancellationToken.None;
            bool reconnected = false;
            try
            {
                cancelToken.ThrowIfCancellationRequested();

                //Prepare variables and start upload event
                updateInProgress = true;
                _uploadPath = fInfo.FullName;
                _uploadPercent = 0;
                // AutoReset is false, so each tick fires once. fileUploadProgressTimer_Elapsed
                // restarts it, which lets the handler pause progress simply by not restarting.
                fileUploadProgressTimer = new System.Timers.Timer(1000);
                fileUploadProgressTimer.AutoReset = false;
                fileUploadProgressTimer.Elapsed += fileUploadProgressTimer_Elapsed;
                fileUploadProgressTimer.Start();


                // These three exception types are retryable, whether thrown directly or found
                // through CheckInnerException. UploadFile wraps DeviceIsBusyException inside
                // CameraUploadFileException, which is why the inner search is needed.
                Predicate<Exception> filterBy = (item) =>
                {
                    return item is DeviceIsBusyException || item is OperationCanceledException || item is ObjectDisposedException;
                };
                int attemptsCount = 3;
                
                // Up to three attempts with a 10-second pause between them. Example: busy twice,
                // then success gives about 20 extra seconds. A third retryable failure is rethrown
                // to the outer catches.
                for (int i = 0; i < attemptsCount; i++)
                {
                    try
                    {
                        // A cancellation seen here matches the retry filter. After the last
                        // attempt, the rethrown OperationCanceledException reaches the outer
                        // catch, which returns quietly.
                        cancelToken.ThrowIfCancellationRequested();
                        
                        UploadFile(fInfo, cancelSource);
                        break;
                    }
                    catch (Exception exc) when (exc.CheckInnerException(filterBy))
                    {
                        #region Exception part
                        if (i == attemptsCount - 1)
                            throw;
                        Thread.Sleep(10000);
                        #endregion
                    }
                    
                    catch (Exception exc)
                    {
                        // Non-retryable errors leave the loop at once, and the outer catch wraps
                        // them as FirwareUpdateException.
                        throw exc;
                    }
                }

                // Clearing this flag before the token check releases the timer handler's hold at
                // 80 percent.
                updateInProgress = false;
                cancelToken.ThrowIfCancellationRequested();

                #region Update complete. Camera is rebooting
                //Device rebooting
                TimeSpan awaitInterval = new TimeSpan(RebootInterval.Ticks * 3);
                // Spreads the remaining percentage over the reboot wait. Example: RebootInterval
                // 60 s gives awaitInterval 180,000 ms. At 80 percent, the tick becomes 180,000 /
                // 20 = 9,000 ms, so the bar reaches 100 near the end of the wait.
                fileUploadProgressTimer.Interval = awaitInterval.TotalMilliseconds / (100 - _uploadPercent);
                // Restarts the timer, which may have stopped at 80 while updateInProgress was
                // true.
                fileUploadProgressTimer.Start();
                DisconnectAndStartWaitingForAvialability(awaitInterval, ConnectInterval);

                TimeSpan awaitReconnectInterval = awaitInterval;
                // When reboot timing is known, the wait is its TotalInterval plus 5 seconds
                // instead of three reboot intervals.
                if (rebootInfo != null)
                {
                    awaitReconnectInterval = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);
                }

                // True only if awaitReconnectEvent is signalled before the timeout. Cancellation
                // here throws OperationCanceledException, which the catch below treats as a quiet
                // return.
                reconnected = awaitReconnectEvent.Wait(awaitReconnectInterval, cancelToken);
                #endregion

                return;

            }
            catch (ThreadAbortException) { return; }
            catch (OperationCanceledException) { return; }
            catch (Exception e)
            {
                throw new FirwareUpdateException(_conString, e);
            }
            finally
            {
                // Stops, unsubscribes, disposes and then nulls the timer. The null also stops a
                // handler that is already running from restarting it, because the handler checks
                // for null.
                if (fileUploadProgressTimer != null)
                {
                    fileUploadProgressTimer.Stop();
                    fileUploadProgressTimer.Elapsed -= fileUploadProgressTimer_Elapsed;
                    fileUploadProgressTimer.Dispose();
                    fileUploadProgressTimer = null;
                }
                updateInProgress = false;
                _uploadPath = String.Empty;
                _uploadPercent = 0;
                // When no reconnect was observed, the event is set here so anything waiting on it
                // is released.
                if (!reconnected)
                    awaitReconnectEvent.Set();

                // Raised on every exit path, including cancellation and failure, with reconnected
                // telling listeners whether the camera came back.
                OnFileUploadFinished(this, fInfo.FullName, reconnected);
            }
        }

        /// <summary>
        /// Builds a multipart/form-data POST by hand and streams the file unbuffered, in 2 KB
        /// chunks. It then reads the reply text to classify failures. Cancellation returns
        /// normally, so the caller must check its own token.
        /// </summary>
        public override void UploadFile(FileInfo fileInfo, CancellationTokenSource cancelSource = null, string requestStr = null)
        {
            CancellationToken cancelToken = cancelSource != null ? cancelSource.Token : CancellationToken.None;

            HttpWebRequest request = null;
            try
            {
                cancelToken.ThrowIfCancellationRequested();

                // Defaults to the camera's upgrade_cgi endpoint when the caller passes no URL.
                if (string.IsNullOrEmpty(requestStr))
                {
                    requestStr = string.Format("http://{0}/cgi-bin/{1}",
                    _conString.HttpHost, "upgrade_cgi");
                }

                request = (HttpWebRequest)WebRequest.Create(requestStr);
                request.Method = "POST";
                request.ProtocolVersion = HttpVersion.Version11;

                #region Basic authorization header
                // The Basic header is set directly, so credentials go with the first request and
                // no 401 challenge is needed. Encoding.Default uses the system code page, so
                // non-ASCII characters in the login or password depend on that page.
                string authInfo = _conString.login + ":" + _conString.password;
                authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));
                request.Headers.Set("Authorization", "Basic " + authInfo);
                #endregion

                // The GUID text serves as the multipart boundary. Both the opening line and the
                // closing "--boundary--" line reuse it.
                String boundary = Guid.NewGuid().ToString();
                request.ContentType = "multipart/form-data; boundary=" + boundary;

                #region RequestFile
                System.Text.Encoding enc = System.Text.Encoding.UTF8;

                String dataStart = "--" + boundary + "\r\n";
                dataStart += "Content-Disposition: form-data; name=\"" + fileInfo.Name +
                    "\"; filename=\"" + fileInfo.Name + "\"\r\n";
                dataStart += "Content-Type: application/octet-stream\r\n\r\n";
                byte[] dataStartIn = enc.GetBytes(dataStart);

                String dataEnd = "\r\n--" + boundary + "--\r\n";
                byte[] dataEndIn = enc.GetBytes(dataEnd);

                // Must equal exactly the bytes written, because write buffering is off. dataEnd is
                // always 44 bytes (4 + 36 GUID characters + 4), so a 1,000,000-byte file with a
                // 150-byte header declares 1,000,194.
                request.ContentLength = dataStartIn.Length + fileInfo.Length + dataEndIn.Length;
                // Sends the body immediately instead of waiting for a 100 Continue reply.
                request.ServicePoint.Expect100Continue = false;
                request.AllowWriteStreamBuffering = false;
                request.KeepAlive = true;
                // Timeout (5 minutes) covers obtaining the request stream and the response.
                // ReadWriteTimeout (90 minutes) covers each write and read on the streams during a
                // long upload.
                request.Timeout = 300000;
                request.ReadWriteTimeout = 5400000;
                
                DateTime sentDT = DateTime.UtcNow;

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Log_FirmwareFileUploadStart,
                        conString.ip,
                        MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---",
                        fileInfo.Name);
                }
                
                Stream reqStream = request.GetRequestStream();
                reqStream.Write(dataStartIn, 0, dataStartIn.Length);

                using (FileStream fStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[2048]; //Buffer size is 2048 bytes

                    int readSize = fStream.Read(buffer, 0, buffer.Length);
                    // Checks cancellation before each chunk. Cancelling mid-file leaves the body
                    // shorter than ContentLength, and the finally block then aborts the request.
                    while (readSize > 0)
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        reqStream.Write(buffer, 0, readSize);

                        readSize = fStream.Read(buffer, 0, buffer.Length);
                    }
                }

                reqStream.Write(dataEndIn, 0, dataEndIn.Length);

                #endregion

                #region Response data

                WebResponse response = null;
                StreamReader sr = null;
                try
                {
                    response = request.GetResponse();

                    // Cancellation is checked after headers arrive and again after the body is
                    // read, so a late cancel still discards the result.
                    cancelToken.ThrowIfCancellationRequested();

                    sr = new StreamReader(response.GetResponseStream());
                    String resp = sr.ReadToEnd();
                    cancelToken.ThrowIfCancellationRequested();

                    // The device reports failure in the reply text. A "Request failed" body
                    // containing "The file cannot be currently upgraded" becomes
                    // DeviceIsBusyException, which UpdateFirmware retries. Any other failure text
                    // is not retried.
                    if (resp.IndexOf("Request failed") >= 0)
                    {
                        Exception reqFinalExc = new RequestFailedException(requestStr, resp);
                        if (resp.IndexOf("The file cannot be currently upgraded") >= 0)
                        {
                            reqFinalExc = new DeviceIsBusyException(_conString, reqFinalExc);
                        }
                        
                        throw reqFinalExc;
                    }
                }
                finally
                {
                    // Logs the upload duration measured from sentDT whether the response succeeded
                    // or threw. The reader and response are then closed.
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(LogMessages.Log_FirmwareFileUploadFinish,
                            conString.ip,
                            MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---",
                            fileInfo.Name,
                            DateTime.UtcNow - sentDT);
                    }

                    if (sr != null)
                        sr.Close();

                    if (response != null)
                        response.Close();
                }

                #endregion

                return;

            }
            catch (OperationCanceledException) { return; }
            catch (Exception ex)
            {
                // Wraps every non-cancellation failure, including DeviceIsBusyException, as
                // CameraUploadFileException, keeping the original as its inner exception.
                throw new CameraUploadFileException(fileInfo.Name, _conString, ex);
            }
            finally
            {
                // Aborts the request on every exit, after the response has already been closed on
                // the normal path.
                if (request != null)
                    request.Abort();
            }
        }

        /// <summary>
        /// Each tick adds one percent up to 100 and restarts the timer. While updateInProgress is
        /// true, it stops at 80 without restarting. Example: a 1-second tick reaches 80 after about
        /// 80 s, then waits for UpdateFirmware to restart it with a longer interval.
        /// </summary>
        private void fileUploadProgressTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_uploadPercent < 100)
            {
                if (!updateInProgress || _uploadPercent != 80)
                {
                    _uploadPercent++;
                    try
                    {
                        // A listener's exception is published rather than rethrown, so one faulty
                        // handler does not stop the progress ticks.
                        OnFileUploadInProgress(this, _uploadPath, _uploadPercent);
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(new EventProcessingException("FileUploadInProgress", _conString, exc));
                    }

                    #region Этот кусок кода для бесконечного срабатывания таймера
                    // The null check matters because UpdateFirmware's finally block may have
                    // disposed and nulled the timer while this tick was running.
                    if (fileUploadProgressTimer != null)
                    {
                        fileUploadProgressTimer.Start();
                    }
                    #endregion
                }
            }
        }

        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            // Offers a single selectable type, .udx, which matches the only extension
            // CheckFirmwareModel accepts.
            return new[] { new FirmwareFileType("UDX file (*.udx)", "*.udx")};
        }

        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            if (String.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("file");
            if (!File.Exists(fullPath))
                throw new FileNotFoundException(String.Format(Messages.MSG_FileNotFound, fullPath));

            CheckFirmwareStates chs = CheckFirmwareStates.OK;
            // Only the extension is checked, and the comparison is case-sensitive. "fw.udx"
            // passes, while "fw.UDX" returns UnknownFileType.
            String ext = Path.GetExtension(fullPath);

            if (ext != ".udx")
                return CheckFirmwareStates.UnknownFileType;

            return chs;
        }
        #region IAMCamera members

        public override HHERR_CODE GetVideoStream()
        {
            // A disposed camera returns needpolling instead of throwing.
            if (this.CheckDisposed(false))
            {
                return HHERR_CODE.hherr_code_needpolling;
            }

            // Waits up to 10 seconds for the lock shared with CloseVideoStream. On timeout it
            // throws instead of opening a second stream in parallel.
            bool videoStreamLockObjectTaken = Monitor.TryEnter(videoStreamLockObject, 10000);
            if (!videoStreamLockObjectTaken)
                throw new CameraStreamReceivingException(_conString, new TimeoutException());
            try
            {
                #region Обработка  в соответствии со статусом соединения
                // Reconnect leaves the background reset thread to finish its work. Error is reset
                // to Connected, so a failed open is retried on the next call.
                switch (status)
                {
                    case ConStatus.Reconnect:
                        return HHERR_CODE.hherr_code_needpolling;
                    case ConStatus.Error:
                        status = ConStatus.Connected;
                        break;
                }

                // Any other state is not connected. The flag records that a stream is wanted, the
                // source is closed, and the call throws unless the camera was disposed meanwhile.
                if (status != ConStatus.Connected)
                {
                    _needGetVideoStreamFl = true;
                    // CloseVideoStream takes the same lock again on this thread, which Monitor
                    // allows because it is re-entrant.
                    CloseVideoStream();

                    if (this.CheckDisposed(false))
                    {
                        _needGetVideoStreamFl = false;
                        return HHERR_CODE.hherr_code_needpolling;
                    }
                    else
                        throw new GetVideoStreamFromUnconnectedDeviceException(_conString);
                }
                #endregion

                // An existing source counts as success, so repeated calls do not open a second
                // RTSP session.
                if (cameraSource != null)
                {
                    return HHERR_CODE.HHERR_NOERROR;
                }

                // Disposal is rechecked between each slow step. If it surfaces as
                // ObjectDisposedException, the catch below closes the source and returns
                // needpolling.
                this.CheckDisposed(true);

                RefreshByIntervalAvailableProfiles();

                BSeriesVideoOptions options = ((BSeriesProfile)Profiles.Current).ProfileOptions;

                this.CheckDisposed(true);

                UpdateStreamInfo(options);

                this.CheckDisposed(true);

                // The source is built from the current profile's Uri and the prepared streamInfo.
                // The source's own StreamInfo then replaces the local copy.
                cameraSource = new RTSPSourceZenroRel(Profiles.Current.Uri, _conString, streamInfo);
                streamInfo = cameraSource.StreamInfo;

                // Both handlers are attached and the counters reset before Start, so the first
                // frames and state changes reach this class.
                cameraSource.NewFrame += new CameraEventHandler(NewFrameReceived);
                cameraSource.CameraStreamStateChanged += this.CameraStreamStateChanged;
                streamInfo.InitCounts();
                cameraSource.Start();

                this.CheckDisposed(true);

                //Write log
                if (cameraSettingsChanged != null)
                {
                    // The settings-changed notification is sent only when someone is subscribed.
                    SendCameraSettingsChanged(options, _protocol);
                }

                return HHERR_CODE.HHERR_NOERROR;
            }
            catch (ThreadAbortException) { throw; }
            catch (ObjectDisposedException)
            {
                CloseVideoStream();
                return HHERR_CODE.hherr_code_needpolling;
            }
            catch (Exception exc)
            {
                // Marking Error lets the next GetVideoStream call retry, because the switch above
                // treats Error as Connected.
                status = ConStatus.Error;
                CloseVideoStream();

                throw new CameraStreamReceivingException(_conString, exc);
            }
            finally
            {
                if (videoStreamLockObjectTaken)
                {
                    Monitor.Exit(videoStreamLockObject);
                }
            }
        }

        public override void CloseVideoStream()
        {
            bool videoStreamLockObjectTaken = Monitor.TryEnter(videoStreamLockObject, 10000);
            if (!videoStreamLockObjectTaken)
                throw new CameraStreamDisconnectionException(_conString, new TimeoutException());
            try
            {
                // The base cleanup runs first, then the RTSP source is deleted, all under the
                // stream lock. A ThreadAbortException during close is swallowed.
                base.CloseVideoStream();

                cameraSourceDelete();
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraStreamDisconnectionException(_conString, exc);
            }
            finally
            {
                if (videoStreamLockObjectTaken)
                    Monitor.Exit(videoStreamLockObject);
            }
        }

        /// <summary>
        /// Peldatro.BSeries.CameraStreamStateChanged
        /// </summary>
        protected override void CameraStreamStateChanged(StreamState state, string note)
        {
            // The base handler always runs first. The reset is skipped when isSourceDisconnected
            // is true, because cameraSourceDelete sets that flag while it stops the source
            // deliberately.
            base.CameraStreamStateChanged(state, note);

            if (state == StreamState.Error && !isSourceDisconnected)
            {
                try
                {
                    Note.CameraStatusChangeNote = note;
                    // Setting Reconnect makes GetVideoStream return needpolling until the reset
                    // thread finishes.
                    status = ConStatus.Reconnect;
                    _needReconnect = true;

                    // The reset runs on a background thread, so this handler returns without
                    // waiting for the source to be stopped and disposed.
                    Thread th = new Thread(new ThreadStart(this.ResetCameraSourceMethod));
                    th.Name = "Source reset thread for camera " + _conString.ip;
                    th.IsBackground = true;
                    th.Start();
                }
                catch { }
            }

            // VideoStreamState is updated for every state, not only errors.
            VideoStreamState = state;
        }

        private void ResetCameraSourceMethod()
        {
            try
            {
                Exception srcEx = null;
                if (cameraSource != null)
                {
                    // FatalError is read before cameraSourceDelete, because the source is disposed
                    // and nulled there.
                    srcEx = cameraSource.FatalError;
                    cameraSourceDelete();
                }

                if (srcEx != null)
                {
                    // A fatal error goes to asyncCallException subscribers when there are any, and
                    // is published otherwise. Either way status ends as Error.
                    if (asyncCallException != null)
                    {
                        OnAsyncCallException(this, new Peldatro.Camera.ExceptionDescription("ResetCameraSourceMethod", 
                            new CameraStreamFatalException(_conString, srcEx)));
                    }
                    else
                    {
                        ExceptionManager.Publish(new CameraStreamFatalException(_conString, srcEx));
                    }
                    status = ConStatus.Error;
                }
                else
                {
                    // With no fatal error, this reconnects at once with a zero delay.
                    GetVideoStreamWithConnect(TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                status = ConStatus.Error;
                ExceptionManager.Publish(new CameraStreamFatalException(_conString, ex));
            };
        }

        private void cameraSourceDelete()
        {
            // This lock is separate from videoStreamLockObject. The null check means that when
            // several callers race, only the first tears the source down.
            lock (cameraSourceDiscLockObj)
            {
                if (cameraSource == null) return;

                #region Закрыть sourceZenrorel
                // The flag suppresses the reset thread for errors raised during shutdown. Frame
                // delivery is unhooked before stopping, the state handler after, then a 250 ms
                // pause before Dispose.
                isSourceDisconnected = true;
                cameraSource.NewFrame -= NewFrameReceived;
                cameraSource.SignalToStop();
                cameraSource.CameraStreamStateChanged -= this.CameraStreamStateChanged;
                Thread.Sleep(250);
                cameraSource.Dispose();
                cameraSource = null;
                isSourceDisconnected = false;
                #endregion
            }
        }

        private void NewFrameReceived(Object sender, StreamFrame frame)
        {
            #region Check audio
            // Audio frames are dropped unless audio or talk is enabled. Video always passes.
            if (frame.IsAudio && !(isAudioEnabled || isTalkEnabled))
            {
                return;
            }
            #endregion

            try
            {
                OnFrameRecived(this, frame);

                #region Если требуется запись картинки
                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        if (frame.Type == FrameType.VideoI && pictureBuffer.Count > 0)
                        {
                            pictureBuffer.Clear();
                        }

                        // Copies exactly frame.Length bytes into a new array instead of storing
                        // frame.Content.
                        byte[] br = new byte[frame.Length];
                        Array.Copy(frame.Content, br, frame.Length);

                        pictureBuffer.Add(br);
                    }
                }
                #endregion
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // Other errors are rethrown as FrameReceivingException to whatever invoked the
                // source's NewFrame event.
                throw new FrameReceivingException(_conString, e);
            }
        }
        #endregion
    }
}
