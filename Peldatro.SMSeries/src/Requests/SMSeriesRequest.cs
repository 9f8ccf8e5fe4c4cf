/*
 * Base class for SM-series HTTP requests. Its helpers build UTF-8 XML bodies, turn HTTP status
 * codes into camera-specific exceptions, and check the device's RetCode XML reply. Each helper
 * reports errors through the connection string held by the base class.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Uri = System.Uri;
using VideoSource;
using System.IO;
using System.Xml;

namespace Peldatro.SMSeries.Requests
{
    public class SMSeriesRequest : BaseHttpRequest
    {
        #region Constructors
        protected SMSeriesRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }
        #endregion Constructors

        #region Protected methods
        protected HttpContent GetXmlHttpContent(string xml)
        {
            return new StringContent(xml, Encoding.UTF8, "text/xml");
        }

        /// <summary>
        /// For the HttpClient path, an HTTP 401 becomes CameraUnauthorizedResponseException, which
        /// carries the request URI, the host and the Authorization header text (null if the request
        /// had no such header).
        /// </summary>
        protected void EnsureSuccessStatusCode(HttpRequestMessage request, HttpResponseMessage response)
        {
            try { response.EnsureSuccessStatusCode(); }
            catch (HttpRequestException e)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new CameraUnauthorizedResponseException(request.RequestUri.ToString(), conString.Host, request.Headers.Authorization?.ToString(), e);
            }
        }

        /// <summary>
        /// Only 200 OK passes. 401 and 403 map to their own exceptions, and every other status,
        /// including other 2xx codes such as 204, becomes CameraErrorResponseException with that
        /// status.
        /// </summary>
        protected void EnsureSuccessStatusCode(HttpWebRequest request, HttpWebResponse response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return;
                case HttpStatusCode.Unauthorized:
                    throw new CameraUnauthorizedResponseException(request.RequestUri.ToString(), conString.Host, request.Headers.Get("Authorization"));
                case HttpStatusCode.Forbidden:
                    throw new CameraForbiddenResponseException(request.RequestUri.ToString(), conString);
                default:
                    throw new CameraErrorResponseException(conString, response.ResponseUri.ToString(), response.StatusCode);
            }
        }

        /// <summary>
        /// The body passes if any RetCode element anywhere in the document reads "0". For example,
        /// &lt;RetCode&gt;1&lt;/RetCode&gt;&lt;RetCode&gt; 0 &lt;/RetCode&gt; passes. Having no
        /// RetCode at all counts as an error, and malformed XML lets the XmlException from LoadXml
        /// escape unwrapped.
        /// </summary>
        protected void EnsureSuccessRetCode(string body)
        {
            var doc = new XmlDocument();
            doc.LoadXml(body);
            var retCodeList = doc.GetElementsByTagName("RetCode");
            if (retCodeList.Count <= 0) throw new CameraErrorResponseException(conString, body);

            var success = false;
            foreach (XmlNode retCodeNode in retCodeList)
            {
                // Only spaces are trimmed, so a "0" surrounded by tabs or line breaks does not
                // count as success.
                if (retCodeNode.InnerText.Trim(' ') != "0") continue;

                success = true;
                break;
            }
            if (!success) throw new CameraErrorResponseException(conString, body);
        }

        protected string GetResponseBodyLines(HttpWebResponse response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            var responseStr = string.Empty;
            // A null response stream yields an empty string. Text is decoded with
            // Encoding.Default, not with the charset the response declares.
            using (var st = response.GetResponseStream())
            {
                if (st != null)
                    using (var sr = new StreamReader(st, Encoding.Default)) { responseStr = sr.ReadToEnd(); }
            }

            return responseStr;
        }
        #endregion Protected methods
    }
}
