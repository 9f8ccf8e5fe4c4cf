/*
 * Downloads a video file served over HTTP into a local temporary file on a thread-pool thread, and
 * can also read the first bytes of the file to work out the duration of an AVI recording.
 * BeginLoad resets a manual-reset event and queues Load. Load opens the response through
 * OpenHttpFileStream and copies it chunk by chunk into the temp file, opening a new ranged request
 * when each part is finished. Its finally block closes both streams, reports completion and sets
 * the event again. Load and ReadMetaData both work through the httpFileStream and httpRequest
 * fields, and each open closes whatever those fields held before.
 */
using System;
using Peldatro.Net;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

using Peldatro.ApplicationEnviroment;
using Peldatro.SharpAviExtension;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream
{
    public class FrameStreamHttp: FrameStreamNetwork
    {
        #region System

        /// <summary>
        /// Returns the name held by this class when one is set, otherwise the base class value.
        /// </summary>
        public override string FileFullName
        {
            get
            {
                if (string.IsNullOrEmpty(this.fileFullName))
                    return base.FileFullName;
                else
                    return this.fileFullName;
            }
        }

        /// <summary>
        /// When set, appended to the request URI as the "session" query parameter.
        /// </summary>
        public string UserSessionId { get; set; }

        /// <summary>
        /// HostLogin and HostPassword go into the ConString that is used to build the Authorization
        /// header value.
        /// </summary>
        public string HostLogin { get; set; }

        public string HostPassword { get; set; }

        public FrameStreamHttp(string fileName)
            : this(fileName, DateTime.MinValue)
        {
        }

        public FrameStreamHttp(string fileName, DateTime fileRegistrationTime)
            : base(fileName, fileRegistrationTime)
        {
            // The event starts signaled. BeginLoad resets it and Load's finally sets it, so
            // waiters on it block only while a scheduled load is pending or running.
            this.tmpFileLoadingEvent = _tmpFileLoadingMRE = new ManualResetEvent(true);
        }

        #endregion

        #region Загрузка потока

        /// <summary>
        /// Получить длину видеозаписи и запустить процесс загрузки потока.
        /// </summary>
        public override void BeginLoad()
        {
            // The lock makes the loaded/loading check and the Reset happen as one step for
            // concurrent callers.
            lock (this.tmpFileLoadingEvent)
            {
                if ((!this.IsLoaded) &&
                    (!this.IsLoading))
                {
                    // Reset happens before queueing, so the event is already unsignaled when
                    // BeginLoad returns, even if the work item has not started yet.
                    this._tmpFileLoadingMRE.Reset();
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.Load));
                }
            }
        }

        /// <summary>
        /// Загрузить файл.
        /// </summary>
        protected void Load(object oparam)
        {
            // A non-null token source means another run of Load holds the download, so this run
            // returns at once.
            if (this.loadFileTokenSource != null)
                return;
            this.loadFileTokenSource = new CancellationTokenSource();
            CancellationToken token = this.loadFileTokenSource.Token;
            // Pool threads keep whatever culture they last had, so the application culture is
            // applied before any messages are formatted.
            Thread.CurrentThread.CurrentCulture =
                        Thread.CurrentThread.CurrentUICulture =
                        ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            // A thread's Name can be assigned only once, so a reused pool thread that is already
            // named keeps its name.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = String.Format("загрузка копии файла {0}", fileFullName);
            if (log.IsDebugEnabled)
                log.Debug(String.Format(Messages.Log_FileLoadStart, this.fileFullName));

            FileStream tmpFileStream = null;
            int nByte = 0;
            // Each read requests at most 20480 bytes.
            byte[] arrByte = new byte[20480];

            // Counts bytes across all parts of this download and is reported to progress handlers.
            downloadedBytes = 0;

            long partLength = 0;
            long preReadbytes = 0;

            try
            {
                var strTempPath = Path.GetTempPath();
                long tempFreeSpace = 0;
                #region проверка, хватает ли места под временный файл
                try
                {
                    tempFreeSpace = FSTools.GetDirFreeSpace(strTempPath);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    return;
                }
                catch (Exception exc)
                {
                    throw new GetFreeFolderSpaceException(strTempPath, exc);
                }
                // This compares the length known before the request below, because fileLength is
                // reassigned on the next line.
                if (this.fileLength > tempFreeSpace)
                    throw new NotEnoughFreeFolderSpaceException(strTempPath, tempFreeSpace, this.fileLength);
                #endregion

                // With test parameters, StreamBegin is the start position; -1 asks for the whole
                // resource. The return value is ContentLength, which is -1 when the server sends
                // no length.
                fileLength = OpenHttpFileStream(begPosition: testParameters != null ? testParameters.StreamBegin : -1, endPosition: -1);

                if (this.httpFileStream != null)
                    this.httpFileStream.ReadTimeout = this.downloadFileTimeout;
                else
                    throw new TmpFileStreamOpenException(this.FileFullName, nameof(FrameStreamHttp));

                // With PartNumber 4 and a length of 1,000,000, each part is 250,000 bytes, and
                // each further part is fetched by a new request.
                partLength = this.fileLength;

                if (testParameters != null && testParameters.PartNumber > 1)
                    partLength /= testParameters.PartNumber;

                // Removes the temp file left by an earlier load of this instance.
                if (!string.IsNullOrEmpty(this.tmpFileName))
                    File.Delete(this.tmpFileName);

                var tempFileName = Path.GetTempFileName();
                // GetTempFileName creates an empty .tmp file. Its name is reused with the remote
                // file's extension (for example "tmpA1.tmp" becomes "tmpA1.mp4"), and the
                // placeholder is then deleted.
                tmpFileName = tempFileName.Replace(".tmp", Path.GetExtension(fileFullName.Replace("/", "\\")));
                File.Delete(tempFileName);

                // FileShare.Read lets readers open the file while it is written, and the Flush
                // after each chunk makes the new bytes visible to them.
                tmpFileStream = new FileStream(tmpFileName, FileMode.Create, FileAccess.Write, FileShare.Read);

                while (!token.IsCancellationRequested && this.downloadedBytes < this.TotalBytes)
                {
                    preReadbytes = 0;
                    // The inner loop reads one part; the outer loop opens the next part until
                    // TotalBytes have arrived or cancellation is requested.
                    while (!token.IsCancellationRequested && preReadbytes < partLength)
                    {
                        IAsyncResult ar = httpFileStream.BeginRead(arrByte, 0, arrByte.Length, null, null);

                        // Waiting on both the read and the token's handle lets cancellation end
                        // the load during a pending read. Index 1 means the load was cancelled,
                        // and the else branch returns into the finally block.
                        if (WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, token.WaitHandle }) == 0)
                        {
                            nByte = httpFileStream.EndRead(ar);
                            if (nByte > 0)
                            {
                                preReadbytes += nByte;
                                downloadedBytes += nByte;
                                tmpFileStream.Write(arrByte, 0, nByte);
                                tmpFileStream.Flush();

                                // Progress carries the running total, not the size of this chunk.
                                OnLoadProgressChanged(new LoadProgressChangedArgs(this.downloadedBytes));
                            }
                            else
                            {
                                // A zero-byte read means this response is used up, so the load
                                // ends with the bytes fetched so far.
                                return;
                            }
                        }
                        else
                            return;
                    }
                    // Holding the dispose lock keeps a new request from being opened while the
                    // object is being disposed.
                    lock (this.InternalDisposeLockObject)
                    {
                        if (!IsDisposed)
                        {
                            if (!token.IsCancellationRequested && (downloadedBytes < TotalBytes))
                            {
                                // If TotalBytes is 1,000,000, partLength is 300,000 and 900,000
                                // bytes have been read, then 1,200,000 > 999,999, so partLength
                                // becomes 100,000 and the range is 900000–999999 inclusive.
                                if (downloadedBytes + partLength > this.TotalBytes - 1)
                                    partLength = this.TotalBytes - downloadedBytes;

                                // A byte Range is sent only for .mp4; for .flv only the begin
                                // query parameter carries the position, and other extensions send
                                // no position.
                                OpenHttpFileStream(begPosition: downloadedBytes, endPosition: downloadedBytes + partLength - 1);
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                // The error is published rather than rethrown, so the work item ends normally and
                // the finally block still reports completion with the bytes fetched so far.
                ExceptionManager.Publish(
                    new TmpFileStreamReadException( 
                        this.FileFullName,
                        nameof(FrameStreamHttp),
                        this.downloadedBytes,
                        this.TotalBytes,
                        exc));
            }
            finally
            {

                // The HTTP stream and the temp file are closed before OnLoadComplete and before
                // the event is set, so anything woken by either sees a closed, complete file.
                this.CloseHttpFileStream();
                if (tmpFileStream != null)
                {
                    try
                    {
                        tmpFileStream.Close();
                        tmpFileStream.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        tmpFileStream = null;
                    }
                }

                OnLoadComplete(this.downloadedBytes);

                this._tmpFileLoadingMRE.Set();

                arrByte = null;

                // Disposing and clearing the token source under the dispose lock lets a later run
                // of Load start, as the check at the top of Load requires.
                lock (this.InternalDisposeLockObject)
                {
                    if (loadFileTokenSource != null)
                    {
                        loadFileTokenSource.Dispose();
                        loadFileTokenSource = null;
                    }
                }
            }
        }

        #endregion

        #region ReadMetaData

        /// <summary>
        ///  Открывает поток, читает первые байты, по которым определяет битрейт и длительность видеофайла,
        ///  закрывает поток.
        /// </summary>
        /// <returns>возвращает успешность получения метаданных</returns>
        public bool ReadMetaData(Int32 metaDataSize)
        {
            // Stays false unless bytes were read from an .avi resource and its header was parsed.
            bool result = false;

            try
            {
                if (string.IsNullOrEmpty(this.fileFullName))
                    throw new SourceNameParseException("");

                int readBytes;

                fileLength = OpenHttpFileStream(begPosition: testParameters != null ? testParameters.StreamBegin : -1, endPosition: -1);

                if (this.httpFileStream != null)
                {
                    this.httpFileStream.ReadTimeout = this.downloadFileTimeout;

                    readBytes = 0;
                    // With no content length the buffer holds metaDataSize bytes; otherwise the
                    // smaller value is used, for example a length of 500 and a size of 4096 give
                    // 500.
                    byte[] resultBuffer = new byte[fileLength < 0 ? metaDataSize : Math.Min(fileLength, metaDataSize)];

                    DateTime startLoading = DateTime.Now;

                    // All reads share one budget of one minute measured from startLoading.
                    while (!IsDisposed && readBytes < resultBuffer.Length && (DateTime.Now - startLoading).TotalMinutes < 1)
                    {
                        IAsyncResult ar = this.httpFileStream.BeginRead(resultBuffer, readBytes, Math.Min(20480, resultBuffer.Length - readBytes), null, null);

                        // Each wait gets the time left in the budget; 45 s in, that is 15000 ms.
                        // Math.Max keeps the timeout from becoming negative.
                        if (WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle }, (int)Math.Max(0, 60000 - (DateTime.Now - startLoading).TotalMilliseconds)) == 0)
                        {
                            if (!IsDisposed)
                            {
                                int nByte = this.httpFileStream.EndRead(ar);
                                if (nByte > 0)
                                {
                                    readBytes += nByte;
                                }
                                else
                                    Thread.Sleep(5);
                            }
                        }
                        else
                            break;
                    }

                    if (readBytes > 0)
                    {
                        // Only .avi files are parsed; for any other extension the method returns
                        // false even when bytes arrived.
                        if (System.IO.Path.GetExtension(fileFullName.Replace("/", "\\")) == ".avi")
                        {
                            // Skips the first 8 bytes, which in a RIFF file are the "RIFF" id and
                            // the chunk size.
                            using (MemoryStream input = new MemoryStream(resultBuffer, 8, (resultBuffer.Length - 8)))
                            {
                                SharpAviExtension.FrameStreamAVI.RiffCHUNK chunk = new SharpAviExtension.FrameStreamAVI.RiffCHUNK("");
                                chunk.Parse(input, (int)input.Length);

                                // 40,000 per frame × 250 frames / 1,000,000 gives a duration of
                                // 10.
                                duration = chunk.MicroSecPerSecVideoFrame * chunk.VideoFramesTotal / 1000000;

                                result = true;
                            }
                        }
                    }
                }
                else
                    throw new TmpFileStreamOpenException(this.FileFullName, nameof(FrameStreamHttp));
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                // Other failures are wrapped with the file name, and the finally block still
                // closes the stream.
                throw new ReadMetaDataException(this.FileFullName, exc);
            }
            finally
            {
                this.CloseHttpFileStream();
            }

            return result;
        }

        /// <summary>
        /// Открывает http-поток.
        /// </summary>
        private long OpenHttpFileStream(long begPosition = -1, long endPosition = -1)
        {
            // Only one response is kept at a time, so any earlier stream and request are released
            // first.
            if (this.httpFileStream != null)
                this.CloseHttpFileStream();

            if (string.IsNullOrEmpty(this.fileFullName))
                throw new SourceNameParseException("");

            string uri = this.fileFullName;
            if (!String.IsNullOrEmpty(this.UserSessionId))
                uri = uri + "?session=" + this.UserSessionId;
            // The separator depends on whether a session was added, for example
            // "a.flv?session=s&begin=1000" or "a.flv?begin=1000".
            if (Path.GetExtension(this.fileFullName) == ".flv" && begPosition > -1)
                uri += (String.IsNullOrEmpty(this.UserSessionId) ? "?" : "&") + "begin=" + begPosition.ToString();

            HttpWebResponse response = null;
            Dictionary<String, String> authParams = new Dictionary<String, String>();

            ConString authParameters = new ConString()
            {
                login = this.HostLogin,
                password = this.HostPassword
            };

            if (log.IsDebugEnabled)
                log.Debug(String.Format(Messages.Log_StreamRequestSended, this.fileFullName));

            // At most two attempts are made. The first may fail with 401 and cache a new
            // challenge, and the second sends credentials built from that challenge.
            for (int i = 0; i < 2; i++)
            {
                this.httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                this.httpRequest.ProtocolVersion = HttpVersion.Version11;
                this.httpRequest.Method = "GET";
                this.httpRequest.UserAgent = "FrameStreamHttp version 0.1";

                authParameters.ip = this.httpRequest.RequestUri.Host;
                authParameters.port = Convert.ToUInt16(httpRequest.RequestUri.Port);

                // An endPosition of -1 produces an open-ended range starting at begPosition.
                if (Path.GetExtension(this.fileFullName) == ".mp4" && begPosition > -1)
                    if (endPosition > -1)
                        httpRequest.AddRange(begPosition, endPosition);
                    else httpRequest.AddRange(begPosition);

                try
                {
                    // When parameters are cached for this host, the Authorization header is sent
                    // with the first request.
                    authParams = AuthenticationCache.Instance.GetAuthParameters(authParameters.HttpHost);

                    if (authParams != null)
                    {
                        String authorization = Net.HttpAuthentication.GetAuthorizationHeadValue(authParams, authParameters,
                            uri, this.httpRequest.Method);
                        this.httpRequest.Headers["Authorization"] = authorization;
                    }

                    response = (HttpWebResponse)this.httpRequest.GetResponse();
                }
                catch (WebException exc)
                {
                    // On the second attempt every WebException is rethrown.
                    if (i == 1)
                        throw exc;

                    response = (HttpWebResponse)exc.Response;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        String wwwAuthenticateHeadName = "WWW-Authenticate";

                        if (response.Headers.AllKeys.Contains(wwwAuthenticateHeadName))
                        {
                            Dictionary<String, String> newAuthParams =
                                Net.HttpAuthentication.ParseWWWAuthenticateHead(response.Headers[wwwAuthenticateHeadName]);

                            String schemeHeadName = "scheme";

                            // A 401 with the same scheme as the cached parameters means those
                            // credentials were already rejected, so the error is rethrown instead
                            // of retried.
                            if (authParams != null && authParams.ContainsKey(schemeHeadName) &&
                                newAuthParams.ContainsKey(schemeHeadName) &&
                                authParams[schemeHeadName] == newAuthParams[schemeHeadName])
                                throw exc;

                            authParams = newAuthParams;

                            // The new challenge is cached per host, so later requests to that host
                            // send it straight away.
                            AuthenticationCache.Instance.SetAuthParameters(authParameters.HttpHost, authParams);
                        }
                        else
                            throw exc;

                        // The failed request is aborted before the next attempt creates a new one.
                        this.httpRequest.Abort();
                    }
                    else
                        throw exc;
                    continue;
                }

                // A response arrived, so no retry is needed.
                break;
            }

            this.httpFileStream = response.GetResponseStream();

            // This is -1 when the response has no Content-Length header.
            return response.ContentLength;
        }

        /// <summary>
        /// Закрывает http-поток.
        /// </summary>
        private void CloseHttpFileStream()
        {
            // Errors while closing are ignored, and the fields are cleared in finally, so repeated
            // calls do nothing.
            if (this.httpFileStream != null)
            {
                try
                {
                    this.httpFileStream.Close();
                    this.httpFileStream.Dispose();
                }
                catch { }
                finally
                {
                    this.httpFileStream = null;
                }
            }

            if (this.httpRequest != null)
            {
                try
                {
                    // Aborting releases the request even when its stream was already closed.
                    this.httpRequest.Abort();
                }
                catch { }
                finally
                {
                    this.httpRequest = null;
                }
            }
        }
        #endregion

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FrameStreamHttp));

        /// <summary>
        /// Both fields are set by OpenHttpFileStream and cleared only by CloseHttpFileStream.
        /// </summary>
        private System.IO.Stream httpFileStream;
        private System.Net.HttpWebRequest httpRequest;

        #region Изолирование потоков открытия и закрытия файла
        /// <summary>
        /// Refers to the same event as tmpFileLoadingEvent and is typed as ManualResetEvent so that
        /// Reset and Set can be called on it.
        /// </summary>
        private ManualResetEvent _tmpFileLoadingMRE;
        #endregion
    }
}
