/*
 * Uploads firmware images or settings templates to a networked camera, lists the recordings stored
 * on the camera as downloadable frame streams, and builds video stream profiles from the camera's
 * parameter dictionaries. A firmware upload checks the file and its name, runs the camera's
 * pre-upgrade requests, and then posts the whole file as multipart form data, retrying once after
 * an authentication challenge. After the upload it waits for the camera to finish and then reboots
 * or reconnects. Record listing first tries an XML file list at the storage root, then four named
 * subfolders, and falls back to a plain-text storage listing when the camera answers with an HTTP
 * error. Each accepted file yields a FrameStream, a descriptor row and a progress event.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using VideoSource;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using System.Collections.Generic;
using log4net;
using Schedule;
using System.Data;
using Peldatro.AudioVideoFormats;
using Peldatro.TemplateRepositor;
using Peldatro.Net;
using System.Collections;
using Peldatro.RecordFileStream;
using Peldatro.CameraStream;
using System.Runtime.Serialization;
using System.Xml;
using System.Text.RegularExpressions;
using Peldatro.RecordFileStreamBase;
using HttpAuthentication = Peldatro.Net.HttpAuthentication;

namespace Peldatro.BDSeries
{
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
        #region UploadFile
        /// <summary>
        /// Загрузить firmware или шаблон на камеру
        /// </summary>
        /// <param name="file"></param>
        /// <param name="cancelSource"></param>
        /// <param name="checkFirmware">Следует ли проверять файл. Если смысл проверки был, то этот параметр ничего не делает</param>
        public override void UpdateFirmware(string file, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            // With no source, CancellationToken.None is used, so every wait below runs its full
            // time and no cancellation check ever fires; a cancellation raised anywhere in the
            // firmware path ends the update quietly, because the outer catch swallows
            // OperationCanceledException.
            CancellationToken token = cancelSource != null ? cancelSource.Token : CancellationToken.None;
            // The test is a substring match on the whole path, so any path containing ".bst" takes
            // the template branch, not only names that end with it.
            if (file.Contains(".bst"))
            {
                try
                {
                    TextTemplateRepositor rep = new TextTemplateRepositor();
                    rep.Filename = file;
                    templateName = file;

                    List<SettingsItemDescription> collection = new List<SettingsItemDescription>();
                    String nameOfTemplate = "";
                    String description = ""; ;
                    Guid guid = Guid.Empty;
                    bool hasSystem = false;
                    String sVersion = "";

                    // The name, description, system flag and version read back from the template
                    // are not used; only the collected settings items are applied to the camera.
                    rep.LoadParamsFromRepository(collection, ref nameOfTemplate, ref description, guid, ref hasSystem, ref sVersion);
                    LoadTemplate(collection);
                }
                catch (Exception e)
                {
                    // Any template failure, reading or applying, reaches the caller as a
                    // CameraParamsSetException for "template".
                    throw new CameraParamsSetException(_conString, "template", e);
                }
            }
            else
            {
                try
                {
                    token.ThrowIfCancellationRequested();

                    {
                        // A file that CheckFirmwareFile reports as Unknown is not uploaded; the
                        // else branch only publishes an UnknownFirmwareTypeException, and the
                        // method returns without throwing.
                        if (CheckFirmwareFile(file) != CheckFirmwareStates.Unknown)
                        {
                            // The access level is compared as an unsigned value, and anything
                            // below 2047 is refused before the file is even checked for existence.
                            if ((UInt32)securityLevel < 2047)
                                throw new PermissionRestrictionException(_conString, securityLevel);
                            FileInfo fileinfo = new FileInfo(file);
                            if (!fileinfo.Exists)
                                throw new System.IO.FileNotFoundException(string.Format(Messages.MSG_FileNotFound, file));

                            // timerStopEvent must start unset, because the wait after the upload
                            // returns as soon as the event is set.
                            timerStopEvent.Reset();

                            string fileType = "";
                            // The chosen name is sent unchanged as the filename query value and as
                            // the form field name; the first two tests compare the lowercased
                            // name, while the prefix tests are case-sensitive, so a name that
                            // matches none of them is rejected.
                            if (fileinfo.Name.ToLower().Contains("uimage_userland"))
                                fileType = fileinfo.Name;
                            else if (fileinfo.Name.ToLower() == "uimage" ||
                                fileinfo.Name.ToLower() == "camerafw" ||
                                fileinfo.Name.ToLower() == "main.bin" ||
                                fileinfo.Name.ToLower() == "userland.jffs2" ||
                                fileinfo.Name.ToLower() == "var"||
                                fileinfo.Name.ToLower() == "module.bin" ||
                                fileinfo.Name.ToLower() == "switch.bin")
                                fileType = fileinfo.Name;
                            else if (fileinfo.Name.Contains("main_") ||
                                fileinfo.Name.Contains("module_") ||
                                fileinfo.Name.Contains("param_")||
                                fileinfo.Name.Contains("spi_")||
								fileinfo.Name.Contains("switch_"))
								fileType = fileinfo.Name;
                            else
                                throw new UnknownFirmwareTypeException("*." + fileinfo.Extension);

                            // The progress watcher runs on its own thread for the whole upload and
                            // is aborted in the finally block, whether the upload succeeds or
                            // fails.
                            Thread watchThread = new Thread(new ParameterizedThreadStart(CameraProgressWatcher));
                            watchThread.Start(fileinfo.FullName);

                            if (IsBD13xx)
                            {
                                // The check is case-sensitive on the name as given, so "main"
                                // selects mode 5 and any other name containing "module" selects
                                // mode 6.
                                if (fileType.Contains("main") || fileType.Contains("module"))
                                {
                                    int upgradeMode = fileType.Contains("main") ? 5 : 6;
                                    try
                                    {
                                        // A failure here is only published, and the upload goes
                                        // ahead; a thread abort is the one exception that is let
                                        // through.
                                        HttpSource.GetCameraResponse("/cgi-bin/checkmainstatus.cgi?upgrade=" + upgradeMode + "&start=1",
                                            _conString, NetworkTimeouts);
                                    }
                                    catch (ThreadAbortException)
                                    {
                                        throw;
                                    }
                                    catch (Exception ex)
                                    {
                                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                                            new CameraParamsSetException(_conString, "firmware", ex));
                                    }
                                }
                            }
                            // Like the mode request, this pre-upgrade call is best-effort: its
                            // errors are published and do not stop the upload.
                            try
                            {
                                HttpSource.GetCameraResponse("/cgi-bin/admin/beforeupgrade.cgi",
                                    _conString, NetworkTimeouts);
                            }
                            catch (ThreadAbortException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                                    new CameraParamsSetException(_conString, "firmware", ex));
                            }
                            
                            HttpWebRequest request = null;
                            try
                            {
                                token.ThrowIfCancellationRequested();

                                //ждем пока камера подготовится к приему файла
                                token.WaitHandle.WaitOne(5 * 1000);

                                //запоминаем версию системы, чтобы обработать исключение "Connection reset by peer"
                                string oldSystemFirmware = GetSysConfig().SysVer;

                                // The firmware version is read before the upload because the error
                                // handler below decides from it whether a dropped response can be
                                // tolerated.
                                token.ThrowIfCancellationRequested();
                                CameraResponse response = null;
                                bool unauthorized = false;
                                // The loop condition increments first, so i takes the values 1 and
                                // 2 and the body runs at most twice: one plain attempt and one
                                // retry carrying the credentials learned from the first 401. Each
                                // attempt streams the whole file again.
                                for (int i = 0; ++i < 3;)
                                {
                                    try
                                    {
                                        unauthorized = false;
                                        token.ThrowIfCancellationRequested();
                                        request = CreateFirmwareUpgradeHttpRequest(fileinfo, fileType, token);

                                        response = new CameraResponse(request);

                                        if (response.ResponseCode == HttpStatusCode.Unauthorized)
                                        {
                                            //аутификация нужна
                                            if (response.ResponseHeaders.ContainsKey("WWW-Authenticate"))
                                            {
                                                Dictionary<string, string> authparams = HttpAuthentication.ParseWWWAuthenticateHead(
                                                    response.ResponseHeaders["WWW-Authenticate"]);

                                                // Caching the challenge parameters per host is what
                                                // makes the second attempt authenticate, because
                                                // CreateFirmwareUpgradeHttpRequest reads them back
                                                // from the same cache.
                                                AuthenticationCache.Instance.SetAuthParameters(base.conString.HttpHost, authparams);
                                            }
                                            // If the second attempt also gets a 401, the flag
                                            // stays set when the loop ends, and
                                            // UnauthorizedAccessException is thrown after it.
                                            unauthorized = true;
                                            response = null;
                                            continue;
                                        }
                                        else
                                            break;
                                    }
                                    catch (CameraErrorResponseException ex)
                                    {
                                        // The error is rethrown unless the stored system version
                                        // contains one of two markers, the device is NSX or NSA,
                                        // or the model starts with "BD43"; in those cases the
                                        // dropped response is only published.
                                        if (!oldSystemFirmware.Contains("201108") && !oldSystemFirmware.Contains("201109")
											&& !IsNSX && !IsNSA && !CamModel.StartsWith("BD43"))
                                            throw ex;
                                        //3.5.7.202567 камера не генерирует ответа
                                        //3.5.4.201039 на Connection reset by peer
                                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                                            new FirmwareUpdateResponseException(file, _conString, ex));

                                        // Breaking with response still null skips the invalid-file
                                        // test and treats the upload as accepted, so the waits and
                                        // the reboot below still run.
                                        break;
                                    }
                                }

                                token.ThrowIfCancellationRequested();
                                if (unauthorized)
                                    throw new UnauthorizedAccessException();
                                //if invalid file - camera HTTP server does not response
                                if (response != null && response.BodyLines.ContainsKey("Invalid File"))
                                {
                                    // The event is set before throwing so that nothing is left
                                    // waiting on it; the finally block then resets it.
                                    timerStopEvent.Set();
                                    throw new InvalidFirmwareFileException(file, conString);
                                }

                                //need to wait while files are uploading
                                if (IsBD13xx)
                                    token.WaitHandle.WaitOne(240 * 1000);

                                //waiting for ending of uploading process
                                timerStopEvent.Wait(120 * 1000, token);

                                // The steps after the upload run in a fixed order: wait for the
                                // upload to finish, clear the reconnect event and the cached
                                // version, restart the connection, and only then report the upload
                                // as finished.
                                awaitReconnectEvent.Reset();
                                // сбрасываем кэшированную прошивку
                                _FirmwareVersion = null;
                                // The two restart delays differ: with a RebootInterval of 60 s,
                                // IsBD13xx devices wait 60 000 + 5 000 ms = 65 s, and the others
                                // wait 60 s × 1.5 = 90 s.
                                if (IsBD13xx)
                                    DisconnectAndStartWaitingForAvialability(new TimeSpan(0, 0, 0, 0, (int)RebootInterval.TotalMilliseconds + 5000), ConnectInterval);
                                else
                                    Reboot(new TimeSpan((long)(RebootInterval.Ticks * 1.5)), ConnectInterval, true, true);

                                timerStopEvent.Reset();

                                // The finish event is raised only on this success path; every
                                // failure leaves through the catches below without raising it.
                                OnFileUploadFinished(this, fileinfo.FullName, true);
                                if (IsBD13xx)
                                    ClearBD133ModulesInfo();
                            }
                            catch (ThreadAbortException)
                            {
                                throw;
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch (InvalidFirmwareFileException)    //сохраняем тип исключения
                            {
                                // Rethrowing here keeps InvalidFirmwareFileException from being
                                // wrapped in CameraParamsSetException; the outer catch still wraps
                                // it in FirwareUpdateException.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                throw new CameraParamsSetException(_conString, "firmware", ex);
                            }
                            finally
                            {
                                // Cleanup runs on every exit: the event is reset for the next
                                // upload, the watcher thread is stopped, and any pending request
                                // is aborted so its connection is released.
                                timerStopEvent.Reset();
                                watchThread.Abort();
                                if (request != null)
                                    request.Abort();
                            }
                        }
                        else
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                                new UnknownFirmwareTypeException(file));
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Everything except cancellation reaches the caller as FirwareUpdateException,
                    // with the original error inside it.
                    throw new FirwareUpdateException(_conString, ex);
                }
            }
        }
        /// <summary>
        /// Builds and sends the body of a firmware POST and returns the request with its response
        /// still unread; the caller reads the response by passing the request to CameraResponse.
        /// </summary>
        private HttpWebRequest CreateFirmwareUpgradeHttpRequest(FileInfo fileInfo, string fileType, CancellationToken token)
        {
            string cameraUrl = "/cgi-bin/admin/firmwareupgrade.cgi?filename=" + fileType;
            // The request is created as GET with the usual connection settings and is switched to
            // a POST below; the port is added only when it is greater than zero.
            HttpWebRequest request = HttpSource.GetWebRequest(
                    "http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port : "") + cameraUrl,
                    _conString, NetworkTimeouts, true, true, "GET");

            // A fresh GUID string is 36 characters long, which makes a boundary that cannot
            // plausibly occur in the file.
            string boundary = Guid.NewGuid().ToString();

            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Timeout = 240 * 1000;
            // With buffering off, the file is streamed rather than held in memory, which requires
            // ContentLength to be set exactly before the stream is opened.
            request.AllowWriteStreamBuffering = false;
            request.ServicePoint.Expect100Continue = false;


            // Credentials are added only after the host has sent a challenge; on a first attempt
            // the cache is usually empty, and the request goes out without Authorization.
            Dictionary<string, string> info = AuthenticationCache.Instance.GetAuthParameters(conString.HttpHost);
            if (info != null)
            {
                string auth = HttpAuthentication.GetAuthorizationHeadValue(info, conString, cameraUrl, request.Method);
                // Any Authorization header already present is dropped, so that only the value
                // computed for POST and this path is sent.
                request.Headers.Remove("Authorization");
                if (!String.IsNullOrEmpty(auth))
                    request.Headers.Add("Authorization", auth);
            }

            Encoding encoding = Encoding.UTF8;
            // The form part header gives the full local path as the file name and the recognised
            // firmware name as the field name.
            string prefix = "--" + boundary + "\r\n";
            prefix += "Content-Disposition: form-data; name=\"" + fileType + "\"; filename=\"" + fileInfo.FullName + "\"\r\n";
            prefix += "Content-Type: application/octet-stream\r\n\r\n";
            // The closing boundary is "\r\n--" (4 bytes) + 36 + "--\r\n" (4 bytes), which is 44
            // bytes.
            string postfix = "\r\n--" + boundary + "--\r\n";
            byte[] prefixBytes = encoding.GetBytes(prefix);
            byte[] postfixBytes = encoding.GetBytes(postfix);

            // The length is counted in encoded bytes, not characters, so a path with non-ASCII
            // characters still gives a correct total; for example, a 100-byte header, a 1 000
            // 000-byte file and the 44-byte postfix give 1 000 144.
            request.ContentLength = prefixBytes.Length + fileInfo.Length + postfixBytes.Length;
            request.ServicePoint.Expect100Continue = false;
            request.KeepAlive = true;

            // Opening the request stream sends the headers; the prefix, the file and the postfix
            // must then be written in this order and add up exactly to ContentLength.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(prefixBytes, 0, prefixBytes.Length);

                //400MB file uploading
                using (FileStream fsSource = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    // The file is copied in 4096-byte chunks, with a cancellation check before
                    // each chunk, so a cancel stops the upload partway through and leaves the body
                    // incomplete.
                    byte[] buffer = new byte[4096];
                    int bytesRead = fsSource.Read(buffer, 0, buffer.Length);
                    while (bytesRead > 0)
                    {
                        token.ThrowIfCancellationRequested();
                        stream.Write(buffer, 0, bytesRead);
                        bytesRead = fsSource.Read(buffer, 0, buffer.Length);
                    }
                }

                stream.Write(postfixBytes, 0, postfixBytes.Length);
            }

            return request;
        }
        #endregion
        #region Get Frame Streams
        public override IAMRecorder GetRecorder()
        {
            // The last argument is true only when the model equals BD43C.
            return new Recorder(this, true, isAudioEnabled, CamModel == BD43C);
        }
        /// <summary>
        /// Получить список файлов из камеры
        /// </summary>
        /// <param name="interval">Интервал времени, в котором нужно найти файлы</param>
        /// <param name="descriptor"></param>
        /// <param name="snapshot"></param>
        /// <returns>Список найденных файлов</returns>
        public override List<FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor,
			bool snapshot)
		{
            // Snapshots are not supported by this listing, so a request for them is rejected at
            // once.
            if (snapshot)
                throw new ArgumentException("snapshot");
            // The base call also supplies the descriptor table that each found record adds a row
            // to.
            List<FrameStream> streams = base.GetFrameStreams(interval, out descriptor, snapshot);

            //Если старая прошивка, то получаем список, который есть
            bool oldFsolder = false;
            try
            {
                if (streams == null)
                    streams = new List<FrameStream>();
                // An empty subfolder name sends no query, so the camera lists its storage root.
                CreateFrameStreams("", interval, streams, descriptor);

                // The four subfolders are searched only when the root gives nothing, and their
                // results add up in the same list in the order Record, Motion, Tamper, Network.
                if (streams.Count == 0) //если не нашли, то смотрим в подпапках
                {
                    CreateFrameStreams("Record", interval, streams, descriptor);
                    CreateFrameStreams("Motion", interval, streams, descriptor);
                    CreateFrameStreams("Tamper", interval, streams, descriptor);
                    CreateFrameStreams("Network", interval, streams, descriptor);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch(Exception ex)
            {
                //Для старых прошивок в качестве debug-источника записи только SdManager 
                //Эти прошивки отвечают ошибкой 404. Определяем ее и делаем запрос в SDManager
                Exception webEx = ex;
                // The WebException is searched for down the chain of inner exceptions, because
                // CreateFrameStreams wraps every failure in RemoteFileSearchException.
                while (webEx != null)
                {
                    if (webEx is WebException)
                        break;
                    webEx = webEx.InnerException;
                }

                // Only an HTTP error status marks the older listing service; a timeout or a
                // connection failure still ends the search with an error.
                if (webEx != null && ((WebException)webEx).Status == WebExceptionStatus.ProtocolError)
                    oldFsolder = true;
                else
                    throw new RemoteFileSearchException(conString, interval, ex);
            }

            if (oldFsolder)
            {
                HttpWebContainer httpContainer = null;
                try
                {
                    if (streams == null)
                        streams = new List<FrameStream>();
                    //запрос списка в SDManager
                    httpContainer = HttpSource.GetCameraWebResponse("/cgi-bin/admin/storagemanagement.cgi?action=list", conString, NetworkTimeouts);
                    // A status other than OK adds nothing and raises no error, so the caller gets
                    // whatever was found before.
                    if (httpContainer.Response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        using (Stream receiveStream = httpContainer.Response.GetResponseStream())
                            CreateFrameStreamsFromText(receiveStream, interval, streams, descriptor);
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (RemoteFileSearchException)
                {
                    // An exception that is already a RemoteFileSearchException passes through
                    // without being wrapped again.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new RemoteFileSearchException(conString, interval, ex);
                }
                finally
                {
					if (httpContainer != null)
                    	httpContainer.Dispose();
                }
            }

            // Device details are filled in only when missing, and any failure there is ignored so
            // that the list is still returned.
            if (string.IsNullOrEmpty(DeviceName))
            {
                try { FillCamInfo(); }
                catch { }
            }
            return streams;
        }
        /// <summary>
        /// Получение списка файлов в указанной подпапке камеры
        /// </summary>
        /// <param name="recordMode">фильтр логического типа рекорда</param>
        /// <param name="interval">фильтр интервала времени</param>
        /// <param name="streams"></param>
        /// <param name="descriptor"></param>
        private void CreateFrameStreams(string recordMode, TimeSpanBound interval, List<FrameStream> streams, DataTable descriptor)
        {
            HttpWebContainer httpContainer = null;
            try
            {
                // For example, "Motion" becomes "?q=Motion".
                string query = !string.IsNullOrEmpty(recordMode) ? "?q=" + recordMode : "";
                //запрос списка через ссылку на подпапки
                httpContainer = HttpSource.GetCameraWebResponse("/cgi-bin/sd_list_file.cgi" + query, conString, NetworkTimeouts);
                // A status other than OK is treated as an empty folder.
                if (httpContainer.Response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    using (Stream receiveStream = httpContainer.Response.GetResponseStream())
                        CreateFrameStreamsFromXml(receiveStream, interval, streams, descriptor);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (RemoteFileSearchException)
            {
                // An exception that is already a RemoteFileSearchException passes through, so the
                // caller sees one wrapper around the original error.
                throw;
            }
            catch (Exception ex)
            {
                throw new RemoteFileSearchException(conString, interval, ex);
            }
            finally
            {
                if (httpContainer != null)
                    httpContainer.Dispose();
            }
        }
        /// <summary>
        /// Формирование списка записей из xml
        /// </summary>
        /// <param name="receiveStream"></param>
        /// <param name="interval">фильтр интервала времени</param>
        /// <param name="streams"></param>
        /// <param name="descriptor"></param>
        private void CreateFrameStreamsFromXml(Stream receiveStream, TimeSpanBound interval, List<FrameStream> streams, DataTable descriptor)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser fetches no external DTDs or entities referenced by the
            // camera's reply.
            doc.XmlResolver = null;
            doc.Load(receiveStream);

            // Every file element counts, at any depth in the document.
            XmlNodeList list = doc.GetElementsByTagName("file");
            string filesForProtocol = "";
            foreach (XmlNode node in list)
            {
                // The size is given in kilobytes with a unit suffix; "1536KB" becomes 1536. A
                // missing attribute or a non-numeric size throws, and the caller turns that into
                // RemoteFileSearchException.
                CreateFrameStream(node.Attributes["filename"].Value, Convert.ToInt32(node.Attributes["filesize"].Value.Replace("KB", "")),
                interval, streams, descriptor, ref filesForProtocol);
            }

            // All accepted files go into one debug log entry for the whole listing, and the entry
            // is written only if at least one file was accepted.
            if (log.IsDebugEnabled && !string.IsNullOrEmpty(filesForProtocol))
                log.Debug(string.Format(Messages.Log_AddFrameStreamToList, Environment.NewLine, conString.ip, filesForProtocol));
        }
        /// <summary>
        /// Формирование списка записей из текста
        /// </summary>
        /// <param name="receiveStream"></param>
        /// <param name="interval">интервал</param>
        /// <param name="streams"></param>
        /// <param name="descriptor"></param>
        private void CreateFrameStreamsFromText(Stream receiveStream, TimeSpanBound interval, List<FrameStream> streams, DataTable descriptor)
        {
            string filesForProtocol = "";
            using (TextReader reader = new StreamReader(receiveStream))
            {
                // For a line such as "cam_1_2.avi  1-2-3 4:5:6  2048", fileName is "cam_1_2.avi"
                // and fileSize is "2048"; the date and time in the line are matched but not used.
                Regex rxFile = new Regex(@"^(?<fileName>(\w+){1}_(\d+){1}_(\d+){1}\.avi)(\s)*((\d+)\-(\d+)\-(\d+)\s(\d+)\:(\d+)\:(\d+))(\s)*(?<fileSize>(\d*))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                Match fileMatch;

                string input = reader.ReadLine();
                // Reading stops at the end of the stream or at the first empty line, so lines
                // after a blank one are ignored.
                while (!string.IsNullOrEmpty(input))
                {
                    fileMatch = rxFile.Match(input);
                    // A line that does not match leaves the size group empty, Convert.ToInt32 then
                    // throws, and the whole listing ends with RemoteFileSearchException.
                    CreateFrameStream(fileMatch.Groups["fileName"].Value,
                        Convert.ToInt32(fileMatch.Groups["fileSize"].Value),
                        interval, streams, descriptor, ref filesForProtocol);

                    input = reader.ReadLine();
                }
            }

            if (log.IsDebugEnabled && !string.IsNullOrEmpty(filesForProtocol))
                log.Debug(string.Format(Messages.Log_AddFrameStreamToList, Environment.NewLine, conString.ip, filesForProtocol));
        }
        /// <summary>
        /// Сощдание записи из имени
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="interval">интервал</param>
        /// <param name="streams"></param>
        /// <param name="descriptor"></param>
        /// <param name="filesForProtocol"></param>
        private void CreateFrameStream(string fileName, int fileSize, TimeSpanBound interval, List<FrameStream> streams, DataTable descriptor, ref string filesForProtocol)
        {
            // A file name that the template does not match is skipped without any error.
            Match m = fileNameFromFlashTemplate.Match(fileName);
            if (!m.Success)
                return;

            // The date and time groups are joined into one 14-digit stamp and read with the
            // current culture.
            DateTime timeTag = DateTime.ParseExact(m.Groups["date"].Value + m.Groups["time"].Value, "yyyyMMddHHmmss", Thread.CurrentThread.CurrentCulture);

            // Both bounds are inclusive; with a range of 10:00 to 11:00 on the same day, a file
            // stamped 11:00:00 is kept and one stamped 11:00:01 is dropped.
            if (timeTag < interval.lowBound || timeTag > interval.highBound)
                return;

            //производим фильтрацию в строгом соответствии с переданными параметрами;
            RecordType recordType;
            // Only the first character of the type group matters: "R" maps to Permanent, "M" to
            // VideoMotionDetected, and every other letter to MotionTamper.
            switch (m.Groups["type"].Value.Substring(0, 1).Substring(0, 1))//[0]обычная запись, [N]запись по сети, [T] - запись по тамперу, [R] - режим записи, [M]-записьдетекции
            {
                case "R":
                    recordType = RecordType.Permanent;
                    break;
                case "M":
                    recordType = RecordType.VideoMotionDetected;
                    break;
                default:
                    recordType = RecordType.MotionTamper;
                    break;
            }

            // The download address is formed from the connection string's text form and the
            // camera-side file name; login and password are then set on the stream.
            FrameStreamHttpPreloaded fs = new FrameStreamHttpPreloaded(
				string.Format("http://{0}/cgi-bin/admin/storagemanagement.cgi?action=download&filename={1}", conString, fileName), timeTag);
			fs.HostLogin = conString.login;
			fs.HostPassword = conString.password;
            // загружаем полностью записи
            fs.IsHalfLoadingDisabled = true;

            int attempts = 0;
            Exception exception = null;
            bool reslut = false;
            // Only an exception leads to a retry, and there are at most two tries: a throw on each
            // try makes attempts 1 and then 2, and the loop ends. A false result ends the loop at
            // once through the break.
            while (!reslut && attempts < 2)
            {
                try { reslut = fs.ReadMetaData(250); }
                catch(ThreadAbortException) { return; }
                catch (Exception ex)
                {
                    exception = ex;
                    attempts++;
                    continue;
                }
                break;
            }

            // A file whose metadata cannot be read is published as an enumeration error and left
            // out of the list and the descriptor.
            if (!reslut)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new RemoteFileEnumerationException(fileName, conString, exception));
                return;
            }

            if (streams == null)
                streams = new List<FrameStream>();
            streams.Add(fs);

            // Each row gets the time window, the sizes and the channel; the record type is stored
            // as its integer value in MOTIONDETECTION.
            DataRow dr = descriptor.NewRow();
            dr["TIMETAG"] = timeTag;
            dr["DESTINATION"] = "";
            dr["FILENAME"] = fs.FileName;
            dr["FILESIZE"] = fileSize;
            dr["DEVICEIP"] = conString.GetRegistrationIP();
            dr["DEVICETYPE"] = "";
            dr["MOTIONDETECTION"] = (int)recordType;
            // The end time is the start plus the stream's duration in seconds; for example,
            // 10:30:00 plus 120 gives 10:32:00.
            dr["CLOSE_TIMETAG"] = timeTag.AddSeconds(fs.Duration);
            dr["CHANNEL"] = (short)conString.channel;

            descriptor.Rows.Add(dr);

            // The running row count numbers each log line, and the size is written with the "N"
            // format, which adds group separators and decimals in the current culture.
            filesForProtocol += string.Format(
                @"  {0}. {1} {2}-{3} ({4} KB) {5}", descriptor.Rows.Count, fileName,
                ((DateTime)dr["TIMETAG"]).ToString("HH:mm:ss"),
                ((DateTime)dr["CLOSE_TIMETAG"]).ToString("HH:mm:ss"),
                ((int)dr["FILESIZE"]).ToString("N"), Environment.NewLine);

            // The progress event gets the row count after this row is added, so the numbering
            // starts at 1.
            OnGetFrameStreamsInProgress(this, new GetFrameStreamsInProgressArgs(descriptor.Rows.Count, fs, dr, false));
        }
        #endregion
        public override AudioVideoStreamParameters GetCapitureAudioSettings()
        {
            // Captured audio is always described as 16-bit mono PCM; only the sample rate comes
            // from the stream information.
            return new AudioVideoStreamParameters
            {
                audioBitsPerSample = 16,
                audioChannels = 1,
                audioFormatTag = AudioFormatTag.WAVE_FORMAT_PCM,
                audioSamplesPerSec = StreamInfo.AudioSamplesPerSec,
            };
        }
        #region Updates
        private void CurrentProfileChanged()
        {
            // Dewarping is stopped only when the settings still request EPTZ, a decoder exists and
            // the current profile cannot support it; a failure to stop is published and not
            // rethrown.
            if (currentSettings.VideoSettings.EPTZ.Value && EPTZDewarper.Decoder != null && !IsEPTZAvailable)
            {
                try { EPTZDewarper.Decoder.StopAllDewarpers(); }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            }
        }
        private DeviceProfiles GetXmlProfiles(IDictionary values, IDictionary options)
        {
            // Once profiles exists, that same object is cleared and filled again on each call, so
            // callers holding it see the new contents.
            BDDeviceProfiles returnValue = profiles == null ? new BDDeviceProfiles(conString, MinActiveProfileCount, MaxActiveProfileCount) : profiles;
            returnValue.Clear();
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times profiles are rebuilt.
            returnValue.CurrentProfileChanged -= new Action(CurrentProfileChanged);
            returnValue.CurrentProfileChanged += new Action(CurrentProfileChanged);

            List<Tuple<string, bool>> streams = new List<Tuple<string, bool>>();
            TVSystem detectedTypeValue = default(TVSystem);
            // If the TV system key is missing, every profile gets the default TVSystem value.
            if (values.Contains(detectedTypeKey))
                detectedTypeValue = BDSettingsContainer.ParseTVSystem(values[detectedTypeKey].ToString());
            // Streams are counted from s0 upward while a resolution key exists, so a gap stops the
            // count; with s0, s1 and s3 present, only two profiles are built.
            for (int i = 0; values.Contains(string.Format("root.image.i0.appearance.stream.s{0}.resolution", i)); i++)
            {
                // A stream counts as enabled only when its value equals cYes exactly.
                bool enable = values["root.image.i0.appearance.stream.s" + i + ".enabled"].ToString() == cYes;
                streams.Add(Tuple.Create(
                        values[string.Format("root.image.i0.appearance.stream.s{0}.resolution", i)].ToString(), enable));
            }
            for (int i = 0; i < streams.Count; i++)
            {
                BDProfileInfo info = new BDProfileInfo(i, currentSettings.BDVideoSettings.ProfileType);
                info.TVFormat = detectedTypeValue;
                info.Resolution = new BDSeriesVideoResolutionFps(streams[i].Item1, "");
                info.IsEnable = streams[i].Item2;

                string format = values["root.image.i0.appearance.stream.s" + i + ".encodetype"].ToString();
                // Each format listed in the property is parsed without regard to case and offered
                // as available, but the current format is chosen only when the text equals the
                // stream's encodetype exactly.
                foreach (string videoFormat in values["root.properties.image.format"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    StreamFormat fmt;
                    if (Enum.TryParse(videoFormat, true, out fmt))
                    {
                        info.AvailableStreamFormats.Add(fmt);
                        if (videoFormat == format)
                            info.VideoFormat = fmt;
                    }
                }
                // The first stream's URI is the bare format name, and later streams get a
                // one-based suffix; encodetype "h264" on stream 1 gives "h264_2".
                info.Uri = format + (i <= 0 ? "" : "_" + (i + 1).ToString());
                info.FrameRate = Convert.ToSingle(values["root.image.i0.appearance.stream.s" + i + ".framerate"]);
                info.Bitrate = Convert.ToInt32(values["root.image.i0.appearance.stream.s" + i + ".bitrate"]);
                // The bitrate option is read as "min-max"; "20-4000" gives a minimum of 20 and a
                // maximum of 4000.
                string[] sBitrate = options["root.image.i0.appearance.stream.s" + i + ".bitrate"].ToString().Split(new char[] { '-' });
                info.MinBitrate = Convert.ToInt32(sBitrate[0]);
                info.MaxBitrate = Convert.ToInt32(sBitrate[1]);

                string rateControl = XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.RateControls, "");
                // With no rate-control list for this model and firmware, VBR is added as an
                // available mode; otherwise the available modes are replaced by the parsed list,
                // and entries that do not parse are skipped.
                if (string.IsNullOrEmpty(rateControl))
                {
                    info.AvailableRateControl.Add(RateControl.VBR);
                    RateControl rc;
                    if (Enum.TryParse(values["root.image.i0.appearance.stream.s" + i + ".ratecontrol.mode"].ToString(), true, out rc))
                        info.RateControl = rc;
                }
                else
                {
                    info.AvailableRateControl.Clear();
                    foreach (string item in rateControl.Split(new char[] { ',' }))
                    {
                        RateControl rc;
                        if (Enum.TryParse(item, true, out rc))
                            info.AvailableRateControl.Add(rc);
                    }
                    RateControl currentMode;
                    if (Enum.TryParse(values["root.image.i0.appearance.stream.s" + i + ".ratecontrol.mode"].ToString(), true, out currentMode))
                        info.RateControl = currentMode;
                }
                info.MjpegQFactor = Convert.ToByte(values["root.image.i0.appearance.stream.s" + i + ".qfactor"]);

                int maxValue;
                // The minimum frame interval comes from the model table, or is 2 when the table
                // has no number.
                info.FrameIntervalMin = int.TryParse(
                    XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.FrameIntervalMin, "")
                    , out maxValue) ? maxValue : 2;
                // The maximum comes from the model table first; failing that, from the key-frame
                // option with its first two characters removed, so an option whose remaining text
                // is "120" gives 120; failing both, it is 64.
                info.FrameIntervalMax = int.TryParse(
                    XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.FrameIntervalMax, "")
                    , out maxValue) ? maxValue : int.TryParse(options["root.image.i0.appearance.stream.s" + i + ".videokeyframeinterval"].ToString().Substring(2), out maxValue) ? maxValue : 64;
                info.VideoKeyFrameInterval = Convert.ToInt32(values["root.image.i0.appearance.stream.s" + i + ".videokeyframeinterval"]);

                returnValue.Add(info);
            }
            // The highest frame rate is taken from stream s0's option only, by the same rule of
            // removing two leading characters.
            int maxFramerate = Convert.ToInt32(options["root.image.i0.appearance.stream.s0.framerate"].ToString().Substring(2));
            string detectedType = (string)values[detectedTypeKey];
            XmlResolutionCombinations settingsRange = null;
            // The range object is made once and re-initialised on later calls, so the instance
            // already attached to profiles is kept.
            if (returnValue.SettingsRange == null)
                settingsRange = new XmlResolutionCombinations(this, returnValue, maxFramerate, detectedTypeValue, detectedType);
            else
            {
                settingsRange = (XmlResolutionCombinations)returnValue.SettingsRange;
                settingsRange.ReInit(this, returnValue, maxFramerate, detectedTypeValue, detectedType);
            }
            returnValue.SettingsRange = settingsRange;

            // Both updates run after SettingsRange is assigned, because the new range and the
            // rebuilt profiles must both be in place before they are recomputed.
            returnValue.UpdateAvailableResolutions(false);
            returnValue.UpdateMaxFrameRates(false);

            return returnValue;
        }
        #endregion
    }
}
