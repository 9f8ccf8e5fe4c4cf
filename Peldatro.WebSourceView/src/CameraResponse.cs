using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;
using VideoSource;

namespace Peldatro.WebSourceView
{
    /// <summary>
    /// The answer of a device to one HTTP request: code, headers, raw body, body text and the body's
    /// "key=value" lines.
    /// </summary>
    public class CameraResponse
    {
        /// <summary>
        /// Body lines: for "key=value" lines the lower-cased key and the value; a line without '='
        /// is a key of its own, as written, with a null value.
        /// </summary>
        public Hashtable BodyLines { get; private set; } = new Hashtable();

        public string BodyLinesStr { get; private set; } = "";

        public HttpStatusCode ResponseCode { get; private set; }

        public string ResponseCodeDescription { get; private set; }

        public byte[] RawData { get; private set; }

        public Dictionary<string, string> ResponseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string key] { get { return BodyLines[key] as string; } }

        /// <summary>
        /// Sends the request and reads the answer.
        /// </summary>
        /// <param name="requestLifetime">seconds an answer to the same URL is taken from the cache; 0 - never</param>
        /// <param name="authUsed">credentials went with the request, so a 401 answer throws CameraUnauthorizedResponseException</param>
        /// <param name="receiveHandler">transforms the body text before its lines are parsed</param>
        /// <param name="parserException">an answer whose body reports an error throws CameraErrorResponseException</param>
        /// <param name="onlyGetBody">keeps the body text only, without BodyLines</param>
        public CameraResponse(HttpWebRequest request, ConString conString = null, int requestLifetime = 0, bool authUsed = false,
            Func<string, string> receiveHandler = null, CancellationToken token = default(CancellationToken),
            bool parserException = false, bool onlyGetBody = false)
        {
            string url = request.RequestUri.ToString();
            if (requestLifetime > 0 && NetCache.TryGet(url, requestLifetime, out NetCacheItem cached))
            {
                ResponseCode = HttpStatusCode.OK;
                BodyLinesStr = cached.Response;
                BodyLines = (Hashtable)cached.BodyLines.Clone();
                return;
            }

            HttpWebResponse webResponse = null;
            try
            {
                using (token.Register(request.Abort))
                {
                    try
                    {
                        webResponse = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException e) when (e.Response is HttpWebResponse)
                    {
                        webResponse = (HttpWebResponse)e.Response;
                    }
                    catch (WebException e)
                    {
                        token.ThrowIfCancellationRequested();
                        throw new CameraErrorResponseException(conString, e.Status.ToString(), e);
                    }
                    ResponseCode = webResponse.StatusCode;
                    ResponseCodeDescription = webResponse.StatusDescription;
                    foreach (string name in webResponse.Headers.AllKeys)
                        ResponseHeaders[name] = webResponse.Headers[name];
                    using (Stream stream = webResponse.GetResponseStream())
                    using (MemoryStream memory = new MemoryStream())
                    {
                        stream.CopyTo(memory);
                        RawData = memory.ToArray();
                    }
                }
            }
            finally
            {
                webResponse?.Close();
            }

            if (authUsed && ResponseCode == HttpStatusCode.Unauthorized)
            {
                ResponseHeaders.TryGetValue("WWW-Authenticate", out string authParams);
                throw new CameraUnauthorizedResponseException(url, request.RequestUri.Authority, authParams,
                    new WebException(string.Format("{0} {1}", (int)ResponseCode, ResponseCodeDescription)));
            }
            SetBody(Encoding.UTF8.GetString(RawData), receiveHandler, onlyGetBody);
            if (parserException && IsErrorBody(BodyLinesStr))
                throw new CameraErrorResponseException(conString, url, BodyLinesStr, ResponseCode);
            if (requestLifetime > 0 && ResponseCode == HttpStatusCode.OK)
                NetCache.Put(url, BodyLinesStr, BodyLines);
        }

        /// <summary>
        /// Sends the requests one after another (the parts of a split URL) and joins their answers;
        /// stops at the first answer other than 200.
        /// </summary>
        public CameraResponse(HttpWebRequest[] requests, ConString conString)
        {
            foreach (HttpWebRequest request in requests)
            {
                CameraResponse part = new CameraResponse(request, conString);
                ResponseCode = part.ResponseCode;
                ResponseCodeDescription = part.ResponseCodeDescription;
                ResponseHeaders = part.ResponseHeaders;
                RawData = part.RawData;
                BodyLinesStr += part.BodyLinesStr;
                foreach (DictionaryEntry line in part.BodyLines)
                    BodyLines[line.Key] = line.Value;
                if (ResponseCode != HttpStatusCode.OK) break;
            }
        }

        private CameraResponse()
        {
        }

        /// <summary>
        /// Sends a request through an HttpClient made by HttpSource.GetHttpClient and reads the answer;
        /// an answer other than 2xx throws CameraErrorResponseException holding the body.
        /// </summary>
        public static async Task<CameraResponse> FromHttpClientAsync(HttpClient httpClient, string requestUri, HttpMethod method = null,
            HttpContent content = null, Func<string, string> receiveHandler = null, CancellationToken token = default(CancellationToken),
            bool parserException = false, bool onlyGetBody = false)
        {
            using (HttpRequestMessage message = new HttpRequestMessage(method ?? HttpMethod.Get, requestUri) { Content = content })
            using (HttpResponseMessage response = await httpClient.SendAsync(message, token).ConfigureAwait(false))
            {
                CameraResponse result = await FromHttpResponseAsync(response, null).ConfigureAwait(false);
                result.SetBody(Encoding.UTF8.GetString(result.RawData), receiveHandler, onlyGetBody);
                if (!response.IsSuccessStatusCode)
                    throw new CameraErrorResponseException(message.RequestUri.Authority, requestUri, result.BodyLinesStr, result.ResponseCode);
                if (parserException && IsErrorBody(result.BodyLinesStr))
                    throw new CameraErrorResponseException(message.RequestUri.Authority, requestUri, result.BodyLinesStr, result.ResponseCode);
                return result;
            }
        }

        internal static async Task<CameraResponse> FromHttpResponseAsync(HttpResponseMessage response, CreateResponseOptions options)
        {
            CameraResponse result = new CameraResponse
            {
                ResponseCode = response.StatusCode,
                ResponseCodeDescription = response.ReasonPhrase,
                RawData = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
            };
            foreach (var header in response.Headers)
                result.ResponseHeaders[header.Key] = string.Join(", ", header.Value);
            foreach (var header in response.Content.Headers)
                result.ResponseHeaders[header.Key] = string.Join(", ", header.Value);
            if (options == null || options.DecodeResponseData)
                result.SetBody(Encoding.UTF8.GetString(result.RawData), options?.ResponseTransformation, false);
            return result;
        }

        /// <summary>
        /// True for a body that reports a failure: "# Error", "Request failed" or "internal error".
        /// </summary>
        private static bool IsErrorBody(string body)
        {
            return body.IndexOf("# Error", StringComparison.OrdinalIgnoreCase) >= 0
                || body.IndexOf("Request failed", StringComparison.OrdinalIgnoreCase) >= 0
                || body.IndexOf("internal error", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void SetBody(string body, Func<string, string> receiveHandler, bool onlyGetBody)
        {
            BodyLinesStr = receiveHandler != null ? receiveHandler(body) : body;
            BodyLines = new Hashtable();
            if (onlyGetBody) return;
            foreach (string rawLine in BodyLinesStr.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Trim().Length == 0) continue;
                int i = line.IndexOf('=');
                if (i < 0)
                    BodyLines[line.Trim()] = null;
                else
                    BodyLines[line.Substring(0, i).Trim().ToLower()] = line.Substring(i + 1);
            }
        }

        /// <summary>
        /// Answers kept for a while per URL, for callers that give a request lifetime.
        /// </summary>
        private static class NetCache
        {
            private static readonly Dictionary<string, NetCacheItem> items = new Dictionary<string, NetCacheItem>();

            public static bool TryGet(string url, int lifetime, out NetCacheItem item)
            {
                lock (items)
                    return items.TryGetValue(url, out item) && item.State == NetCacheItemState.SuccessResponse
                        && (DateTime.Now - item.ResponseDateTime).TotalSeconds < lifetime;
            }

            public static void Put(string url, string body, Hashtable lines)
            {
                NetCacheItem item = new NetCacheItem(url, body);
                item.RegisterSuccessResponse((Hashtable)lines.Clone());
                lock (items)
                    items[url] = item;
            }

            public static void Remove(string url)
            {
                lock (items)
                    items.Remove(url);
            }
        }

        internal static void ForgetCached(string url)
        {
            NetCache.Remove(url);
        }
    }

    public static class HttpWebRequestExtensions
    {
        /// <summary>
        /// Ends the request once its answer, if any, has been read into the CameraResponse.
        /// </summary>
        public static void Abort(this HttpWebRequest request, CameraResponse response)
        {
            request.Abort();
        }
    }
}
