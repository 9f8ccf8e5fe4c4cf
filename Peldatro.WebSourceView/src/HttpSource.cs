/*
 * Talks HTTP to cameras in two ways. As a WebSource, its worker thread opens one long GET to the
 * device's stream URL and splits the multipart body into frames. The boundary comes from the
 * Content-Type header, and each part's headers give its length or type; each part then becomes a
 * StreamFrame passed to OnNewFrame until the stream ends or stopEvent is set. The static helpers
 * build HttpWebRequest or HttpClient objects with the ConString's credentials and a timeout from
 * IRequestTimeout, send them, and wrap the answers in CameraResponse. A raw-socket sender and a
 * multipart file upload serve devices that need them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using Peldatro.Net;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.JPEG;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.CameraStream;

namespace Peldatro.WebSourceView
{
    /// <summary>
    /// HTTP access to the devices (static helpers) and the source that receives a multipart
    /// (MJPEG) video stream from the camera's HTTP server.
    /// </summary>
    public class HttpSource : WebSource
    {
        #region MJPEG source
        /// <summary>
        /// Put before the boundary of the Content-Type header to get the separator line of the body.
        /// </summary>
        protected string boundaryPrefix = "";

        public HttpSource(string source, ConString connectingParams, StreamInfo streamInfo)
            : base(source, connectingParams, streamInfo)
        {
        }

        /// <summary>
        /// Reads the parts of the multipart answer to http://ip:port/source, each part one frame.
        /// </summary>
        protected override void WorkerThread()
        {
            // The ping timer runs only while this read lasts; the finally block stops it however
            // the loop ends.
            StartPingTimer();
            // A positive port in streamInfo wins; otherwise the ConString's HTTP port is used,
            // e.g. Port 0 with HttpPort 8080 gives 8080.
            int port = streamInfo.Port > 0 ? streamInfo.Port : connectingParams.HttpPort;
            string url = source.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? source
                : "http://" + connectingParams.ip + ":" + port + "/" + source.TrimStart('/');
            // The timeout is videoLostTimeout when positive, otherwise infinite. It also becomes
            // the ReadWriteTimeout, so a stream that stalls that long fails the blocking read.
            HttpWebRequest request = GetWebRequest(url, connectingParams, true, true, videoLostTimeout > 0 ? videoLostTimeout : Timeout.Infinite);
            try
            {
                // Cancelling the token aborts the request, which unblocks GetResponse or a pending
                // read. The registration is disposed with the using block.
                using (cancellationToken.Register(request.Abort))
                using (WebResponse response = request.GetResponse())
                using (Stream stream = new BufferedStream(response.GetResponseStream()))
                {
                    string contentType = response.ContentType ?? "";
                    // For "multipart/x-mixed-replace; boundary=\"frame\"", i points at "boundary="
                    // and Substring(i + 9) yields "\"frame\"", which the trim turns into frame.
                    int i = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                    // boundaryPrefix is empty here. With no boundary parameter the boundary is
                    // then "", which every line starts with, so the skip loop below stops at the
                    // first line.
                    string boundary = boundaryPrefix + (i < 0 ? "" : contentType.Substring(i + 9).Trim('"', ' '));
                    // The leading CRLF belongs to the separator, so ReadUntil also strips the line
                    // end that precedes the boundary from the frame bytes.
                    byte[] separator = Encoding.ASCII.GetBytes("\r\n" + boundary);
                    string line;
                    // Skips any preamble up to the first boundary line. If the stream ends first,
                    // line is null and no frame is read.
                    while ((line = ReadLine(stream)) != null && !line.StartsWith(boundary)) { }
                    // One pass per part. WaitOne(0) only polls the stop flag and does not wait.
                    while (line != null && !stopEvent.WaitOne(0))
                    {
                        // -1 marks that no Content-Length header was seen.
                        int length = -1;
                        string partType = "";
                        // Part headers end at the first empty line. Only Content-Length and
                        // Content-Type are kept; other headers are ignored.
                        while ((line = ReadLine(stream)) != null && line.Length > 0)
                        {
                            // 15 and 13 are the lengths of "Content-Length:" and "Content-Type:",
                            // so Substring keeps just the value.
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                length = int.Parse(line.Substring(15).Trim());
                            else if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                                partType = line.Substring(13).Trim();
                        }
                        // A null line means the stream ended inside the part headers.
                        if (line == null) break;
                        // A known length is read exactly; otherwise bytes are scanned up to the
                        // next separator.
                        byte[] content = length >= 0 ? ReadBytes(stream, length) : ReadUntil(stream, separator);
                        // null means the stream ended before the part was complete; the partial
                        // bytes are dropped.
                        if (content == null) break;
                        // OnNewFrame runs on this worker thread, once per part.
                        OnNewFrame(CreateFrame(content, partType));
                        // the rest of the separator line when the length was given, else the line end after the boundary
                        while ((line = ReadLine(stream)) != null && !line.StartsWith(boundary) && length >= 0) { }
                    }
                }
            }
            catch (WebException) when (stopEvent.WaitOne(0)) { }
            catch (IOException) when (stopEvent.WaitOne(0)) { }
            finally
            {
                // Aborting here closes the connection after a normal end, a stop or an exception.
                // WebException and IOException are swallowed only when stopEvent is set; other
                // exceptions still propagate after this block.
                request.Abort();
                pingTimer?.Stop();
            }
        }

        private StreamFrame CreateFrame(byte[] content, string partType)
        {
            // The format is detected once: it is set to MJPEG only while still NONE and the part
            // is image/jpeg. Other part types leave NONE.
            if (streamInfo.VideoFormat == StreamFormat.NONE && partType.StartsWith("image/jpeg", StringComparison.OrdinalIgnoreCase))
                streamInfo.VideoFormat = StreamFormat.MJPEG;
            // Environment.TickCount turns negative after about 24.9 days of uptime. The uint cast
            // keeps the timestamp increasing across that sign change.
            StreamFrame frame = new StreamFrame(content, "video", content.Length, (uint)Environment.TickCount, DateTime.Now)
            {
                VideoFormat = streamInfo.VideoFormat
            };
            // Only MPEG4 content is parsed for its frame type. Every other format is marked
            // VideoI, since each JPEG decodes on its own.
            frame.Type = streamInfo.VideoFormat == StreamFormat.MPEG4 ? MPEG4Core.GetFrameType(content, content.Length) : FrameType.VideoI;
            // The resolution is read from JPEG data only while Width is still 0. A null result
            // from GetResolution assigns a null Representation.
            if (streamInfo.Resolution.Width == 0 && streamInfo.VideoFormat == StreamFormat.MJPEG)
                streamInfo.Resolution.Representation = JPEGCore.GetResolution(content)?.Representation;
            return frame;
        }

        private static string ReadLine(Stream stream)
        {
            // Each byte becomes one char directly, which matches ASCII header text.
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                sb.Append((char)b);
            // null is returned only when the stream ended before any byte was read; a last line
            // without '\n' is still returned. For example, bytes "ab\r\n" give "ab".
            return b < 0 && sb.Length == 0 ? null : sb.ToString().TrimEnd('\r');
        }

        private static byte[] ReadBytes(Stream stream, int length)
        {
            byte[] buffer = new byte[length];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until
            // length bytes have arrived. A length of 0 returns an empty array without reading.
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(buffer, read, length - read)) <= 0) return null;
            return buffer;
        }

        /// <summary>
        /// Reads up to the separator, which is consumed and not returned.
        /// </summary>
        private static byte[] ReadUntil(Stream stream, byte[] separator)
        {
            // The separator bytes are written too and are cut off once fully matched.
            MemoryStream memory = new MemoryStream();
            int b, matched = 0;
            while ((b = stream.ReadByte()) >= 0)
            {
                memory.WriteByte((byte)b);
                // matched counts separator bytes seen in a row. On a mismatch it restarts at 1 if
                // the byte equals the first separator byte, else at 0. For separator "\r\n--b" and
                // input "\r\r\n--b", the counts run 1, 1, 2, 3, 4, 5.
                matched = b == separator[matched] ? matched + 1 : (b == separator[0] ? 1 : 0);
                if (matched == separator.Length)
                {
                    // Drops the separator from the end, leaving only the frame bytes.
                    memory.SetLength(memory.Length - separator.Length);
                    return memory.ToArray();
                }
            }
            // The stream ended without a separator, so the bytes collected are discarded.
            return null;
        }
        #endregion

        #region Requests
        private static int GetTimeout(IRequestTimeout timeoutNet, ConString conString)
        {
            // Uses the per-IP timeout, in milliseconds, or 100000 ms (100 s) when timeoutNet is
            // null.
            return timeoutNet?.GetRequestTimeoutByIP(conString?.ip) ?? 100000;
        }

        private static string GetUrl(string url, ConString conString)
        {
            return url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? url : "http://" + conString.HttpHost + url;
        }

        /// <summary>
        /// Creates a request to the device.
        /// </summary>
        /// <param name="enableKeepAlive">keep the connection open for later requests</param>
        /// <param name="useCredentials">answer a Basic/Digest challenge with the login and password of conString</param>
        public static HttpWebRequest GetWebRequest(string url, ConString conString, IRequestTimeout timeoutNet,
            bool enableKeepAlive = true, bool useCredentials = true, string httpMethod = "GET")
        {
            return GetWebRequest(url, conString, enableKeepAlive, useCredentials, GetTimeout(timeoutNet, conString), httpMethod);
        }

        public static HttpWebRequest GetWebRequest(string url, ConString conString, bool enableKeepAlive, bool useCredentials = true,
            int timeout = 100000, string httpMethod = "GET")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = httpMethod;
            request.KeepAlive = enableKeepAlive;
            // Both the response timeout and the stream read/write timeout get the same value in
            // milliseconds; Timeout.Infinite (-1) disables both.
            request.Timeout = request.ReadWriteTimeout = timeout;
            // Credentials are attached only when asked for and when a ConString is given.
            if (useCredentials && conString != null)
                request.Credentials = conString.GetCredentials();
            return request;
        }

        public static HttpWebRequest GetWebRequestUseCredentionals(string url, ConString conString, IRequestTimeout timeoutNet)
        {
            return GetWebRequest(url, conString, timeoutNet, true, true);
        }

        /// <summary>
        /// Splits a long "url?a&amp;b&amp;c" into requests no longer than maxUrlLength (where the
        /// parameters allow), each repeating the part before the first '&amp;'.
        /// </summary>
        public static HttpWebRequest[] GetWebRequestUseCredentionals(string url, ConString conString, int maxUrlLength, IRequestTimeout timeoutNet)
        {
            // Example with maxUrlLength 10: "a?x=1&b=2&c=3" splits into "a?x=1", "b=2" and "c=3".
            // "a?x=1&b=2" (9 chars) is built first. Adding "&c=3" would give 13, so that request
            // is flushed and "a?x=1&c=3" starts the next one.
            string[] parts = url.Split('&');
            List<HttpWebRequest> requests = new List<HttpWebRequest>();
            string current = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                // The current != parts[0] test keeps at least one parameter in every request, even
                // when that makes a request longer than maxUrlLength.
                if (current != parts[0] && current.Length + 1 + parts[i].Length > maxUrlLength)
                {
                    requests.Add(GetWebRequestUseCredentionals(current, conString, timeoutNet));
                    current = parts[0];
                }
                current += "&" + parts[i];
            }
            // The last group is always added, so a url without '&' gives one request.
            requests.Add(GetWebRequestUseCredentionals(current, conString, timeoutNet));
            return requests.ToArray();
        }

        /// <summary>
        /// Sends a request to the device and reads its answer.
        /// </summary>
        /// <param name="url">a path on conString.HttpHost, or a whole URL</param>
        /// <param name="requestLifetime">seconds the answer is taken from the cache</param>
        /// <param name="requestHandler">changes the request before it is sent (headers, body)</param>
        /// <param name="addHttpResponseCodeCheck">an answer other than 200 throws CameraErrorResponseException</param>
        /// <param name="noBodyLines">keep the body text only</param>
        /// <param name="isByForce">ask the device even if the cache holds an answer</param>
        public static CameraResponse GetCameraResponse(string url, ConString conString, IRequestTimeout timeoutNet, int requestLifetime = 0,
            Func<string, string> receiveHandler = null, CancellationToken cancelToken = default(CancellationToken),
            Action<HttpWebRequest> requestHandler = null, bool addHttpResponseCodeCheck = false, string verb = "GET",
            bool noBodyLines = false, bool isByForce = false)
        {
            return GetCameraResponse(url, conString, GetTimeout(timeoutNet, conString), requestLifetime, receiveHandler, cancelToken,
                requestHandler, addHttpResponseCodeCheck, verb, noBodyLines, isByForce);
        }

        public static CameraResponse GetCameraResponse(string url, ConString conString, int timeout, int requestLifetime = 0,
            Func<string, string> receiveHandler = null, CancellationToken cancelToken = default(CancellationToken),
            Action<HttpWebRequest> requestHandler = null, bool addHttpResponseCodeCheck = false, string verb = "GET",
            bool noBodyLines = false, bool isByForce = false)
        {
            string uri = GetUrl(url, conString);
            // Dropping the cached answer makes CameraResponse ask the device. A 200 answer is
            // cached again when requestLifetime is positive.
            if (isByForce) CameraResponse.ForgetCached(uri);
            HttpWebRequest request = GetWebRequest(uri, conString, true, true, timeout, verb);
            CameraResponse response = null;
            try
            {
                // Runs before CameraResponse sends the request, so it can still set headers or
                // write a body.
                requestHandler?.Invoke(request);
                // authUsed is true, so a 401 answer throws CameraUnauthorizedResponseException.
                // Error bodies are not checked because parserException stays false.
                response = new CameraResponse(request, conString, requestLifetime, true, receiveHandler, cancelToken, onlyGetBody: noBodyLines);
                // Without this check, an answer other than 200 is returned to the caller as it is.
                if (addHttpResponseCodeCheck && response.ResponseCode != HttpStatusCode.OK)
                    throw new CameraErrorResponseException(conString, uri, response.BodyLinesStr, response.ResponseCode);
                return response;
            }
            finally
            {
                // The extension calls request.Abort in every case, including when CameraResponse
                // threw and response is still null.
                request.Abort(response);
            }
        }

        /// <summary>
        /// Sends a request whose answer nobody reads (PTZ commands and the like).
        /// </summary>
        public static void SendCameraWebRequest(string url, ConString conString, IRequestTimeout timeoutNet)
        {
            HttpWebRequest request = GetWebRequest(GetUrl(url, conString), conString, timeoutNet);
            try
            {
                // The answer is closed unread. An error status makes GetResponse throw a
                // WebException, which reaches the caller.
                request.GetResponse().Close();
            }
            finally
            {
                request.Abort();
            }
        }

        /// <summary>
        /// Sends a request and hands over the open answer; the container closes both.
        /// </summary>
        public static HttpWebContainer GetCameraWebResponse(string url, ConString conString, IRequestTimeout timeoutNet)
        {
            HttpWebRequest request = GetWebRequest(GetUrl(url, conString), conString, timeoutNet);
            try
            {
                // The caller owns the container and must dispose it to close the request and the
                // response.
                return new HttpWebContainer(request, (HttpWebResponse)request.GetResponse());
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                // An error status still hands back its response, so the caller can read the code
                // and body.
                return new HttpWebContainer(request, response);
            }
        }

        /// <summary>
        /// Creates an HttpClient for the device.
        /// </summary>
        /// <param name="useCredentials">answer a Basic/Digest challenge with the login and password of conString</param>
        /// <param name="useProxy">go through the system proxy</param>
        /// <param name="reuseSocket">keep the connection open between requests</param>
        public static HttpClient GetHttpClient(ConString conString, IRequestTimeout timeouts, bool useCredentials = true, bool useProxy = false, bool reuseSocket = false)
        {
            // PreAuthenticate follows useCredentials, letting later requests send credentials
            // without waiting for a challenge first.
            HttpClientHandler handler = new HttpClientHandler { UseProxy = useProxy, PreAuthenticate = useCredentials };
            if (useCredentials)
                handler.Credentials = conString.GetCredentials();
            HttpClient client = GetHttpClient(handler, GetTimeout(timeouts, conString));
            // Unless reuseSocket is set, every request sends "Connection: close".
            client.DefaultRequestHeaders.ConnectionClose = !reuseSocket;
            return client;
        }

        /// <param name="enableSSL">accept the device's own (self-signed) certificate on https</param>
        public static HttpClient GetHttpClient(HttpClientHandler handler, int timeout, bool enableSSL = false)
        {
            if (enableSSL)
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
            // A negative timeout means no limit; otherwise it is in milliseconds, e.g. 100000
            // gives 100 s.
            return new HttpClient(handler) { Timeout = timeout < 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(timeout) };
        }

        /// <summary>
        /// Sends a request through an HttpClient. An answer other than 2xx, or no answer, throws
        /// CameraResponseException (the HTTP code in its inner CameraErrorResponseException).
        /// </summary>
        public static async Task<CameraResponse> GetResponseAsync(Uri uri, ConString conString, IRequestTimeout timeout, HttpMethod method = null,
            HttpContent content = null, CancellationToken cancelToken = default(CancellationToken), CreateResponseOptions options = null)
        {
            CameraResponse response;
            try
            {
                // A new client is created and disposed for each call.
                using (HttpClient client = GetHttpClient(conString, timeout))
                using (HttpRequestMessage message = new HttpRequestMessage(method ?? HttpMethod.Get, uri) { Content = content })
                using (HttpResponseMessage answer = await client.SendAsync(message, cancelToken).ConfigureAwait(false))
                    response = await CameraResponse.FromHttpResponseAsync(answer, options).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                throw new CameraResponseException(uri.Authority, uri.ToString(), e);
            }
            catch (TaskCanceledException e) when (!cancelToken.IsCancellationRequested)
            {
                // Reached only when the caller's token is not cancelled, so it is HttpClient's own
                // timeout. Cancellation by the caller passes through unchanged.
                throw new CameraResponseException(uri.Authority, uri.ToString(), e, WebExceptionStatus.Timeout);
            }
            // The body is decoded before this check unless options turn decoding off, so the inner
            // exception can carry the device's error text.
            if ((int)response.ResponseCode < 200 || (int)response.ResponseCode > 299)
                throw new CameraResponseException(uri.Authority, uri.ToString(),
                    new CameraErrorResponseException(conString, uri.ToString(), response.BodyLinesStr, response.ResponseCode), null, response.ResponseCode);
            return response;
        }

        /// <summary>
        /// Sends "GET path HTTP/1.0" over a plain TCP socket (for HTTP servers that answer outside the
        /// standard) and returns the body; a 401 challenge is answered with Basic or Digest.
        /// </summary>
        /// <param name="readResponse">false - send only, return "" without waiting for the answer</param>
        public static string SendRequestOverSocket(string url, ConString conString, IRequestTimeout timeoutNet, bool readResponse = true)
        {
            Uri uri = new Uri(url);
            int timeout = GetTimeout(timeoutNet, conString);
            string authorization = "";
            // There are at most two connections: first without authorization, then once more if
            // the 401 carried a usable challenge.
            for (int attempt = 0; ; attempt++)
            {
                string answer;
                using (TcpClient client = new TcpClient { SendTimeout = timeout, ReceiveTimeout = timeout })
                {
                    // Any negative timeout waits without limit. Otherwise a connect that takes too
                    // long throws with a TimeoutException inside.
                    if (!client.ConnectAsync(uri.Host, uri.Port).Wait(timeout < 0 ? Timeout.Infinite : timeout))
                        throw new CameraErrorResponseException(conString, url, new TimeoutException());
                    NetworkStream stream = client.GetStream();
                    // HTTP/1.0 makes the server close the connection after answering, which lets
                    // ReadToEnd finish.
                    byte[] request = Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.0\r\nHost: " + uri.Authority + "\r\n" + authorization + "\r\n");
                    stream.Write(request, 0, request.Length);
                    // The client is disposed on return, which closes the connection right after
                    // the request is written.
                    if (!readResponse) return "";
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        answer = reader.ReadToEnd();
                }
                // The head ends at the first blank line. Without one, the whole answer counts as
                // head and the body is empty.
                int headEnd = answer.IndexOf("\r\n\r\n");
                string head = headEnd < 0 ? answer : answer.Substring(0, headEnd);
                string body = headEnd < 0 ? "" : answer.Substring(headEnd + 4);
                string[] status = head.Split('\n')[0].Split(' ');
                // "HTTP/1.0 401 Unauthorized" gives 401. A status line without a numeric second
                // word is treated as 200.
                HttpStatusCode code = status.Length > 1 && int.TryParse(status[1], out int c) ? (HttpStatusCode)c : HttpStatusCode.OK;
                if (code == HttpStatusCode.Unauthorized && attempt == 0)
                {
                    // If there are several WWW-Authenticate lines, the last one's result is kept.
                    foreach (string line in head.Split('\n'))
                        if (line.StartsWith("WWW-Authenticate:", StringComparison.OrdinalIgnoreCase))
                            authorization = Peldatro.Net.HttpAuthentication.GetAuthorizationHead(Peldatro.Net.HttpAuthentication.ParseWWWAuthenticateHead(line.Trim()), conString, uri.PathAndQuery, "GET");
                    // If no challenge was found, authorization stays empty and the 401 is thrown
                    // below.
                    if (authorization.Length > 0) continue;
                }
                // Any code other than 200 throws with the body, including a 401 on the second
                // attempt.
                if (code != HttpStatusCode.OK)
                    throw new CameraErrorResponseException(conString, url, body, code);
                return body;
            }
        }

        /// <summary>
        /// Posts the stream as one file of a multipart/form-data request and reads the answer.
        /// </summary>
        /// <param name="contentDisposition">the Content-Disposition of the file part</param>
        /// <param name="uploadProgress">gets the percent sent so far</param>
        public static CameraResponse UploadFile(string url, ConString conString, Stream stream, CancellationToken cancelToken, int bufferSize = 100000,
            string contentDisposition = "form-data; name=\"file\"; filename=\"filename\"", string contentType = "application/octet-stream",
            Action<int> uploadProgress = null)
        {
            // The "N" format gives 32 hex digits without dashes.
            string boundary = Guid.NewGuid().ToString("N");
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: " + contentDisposition + "\r\nContent-Type: " + contentType + "\r\n\r\n");
            byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            HttpWebRequest request = GetWebRequest(GetUrl(url, conString), conString, true, true, Timeout.Infinite, "POST");
            CameraResponse response = null;
            try
            {
                // The method disposes the caller's stream once it has been sent.
                using (stream)
                {
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    // The length must match exactly the bytes written below, so the stream must
                    // report its Length; e.g. a 100-byte head, a 1000-byte file and a 40-byte tail
                    // give 1140.
                    request.ContentLength = head.Length + stream.Length + tail.Length;
                    // buffered, so that the body goes again when the device answers the first try with a challenge
                    request.AllowWriteStreamBuffering = true;
                    // The body is sent at once instead of first waiting for a 100 Continue reply.
                    request.ServicePoint.Expect100Continue = false;
                    using (Stream output = request.GetRequestStream())
                    {
                        output.Write(head, 0, head.Length);
                        byte[] buffer = new byte[bufferSize];
                        for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                        {
                            // Cancellation is checked once per chunk, so at most one more buffer
                            // is written after the token fires.
                            cancelToken.ThrowIfCancellationRequested();
                            output.Write(buffer, 0, n);
                            // Position is a long, so the product does not overflow, and Math.Max
                            // avoids dividing by zero for an empty stream. For example, 50000
                            // bytes of 200000 reports 25.
                            uploadProgress?.Invoke((int)(stream.Position * 100 / Math.Max(1, stream.Length)));
                        }
                        output.Write(tail, 0, tail.Length);
                    }
                }
                // The answer is read only after the whole body has been written, with authUsed set
                // so that a 401 throws.
                response = new CameraResponse(request, conString, 0, true, null, cancelToken);
                return response;
            }
            finally
            {
                // The request is aborted whether the upload succeeded, was cancelled or failed.
                request.Abort(response);
            }
        }
        #endregion
    }
}
