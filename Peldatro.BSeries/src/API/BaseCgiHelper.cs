/*
 * Shared plumbing for the camera CGI helpers. Subclasses keep the connection string and timeouts
 * set here and send their requests. Each raw response then goes through
 * ThrowExceptionIfErrorRespose, and caught exceptions go through HandleCommonException before the
 * subclass wraps them. ParseListResponse turns numbered response keys into an ordered list, and
 * the static codecs and the escaper prepare values for request strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal abstract class BaseCgiHelper
    {
        /// <summary>
        /// Shared with subclasses and read on every request. A subclass may change its login and
        /// password after changing accounts on the device, so later requests use the new
        /// credentials.
        /// </summary>
        protected ConString conString;
        protected INetworkTimeoutAggregator networkTimeouts;

        protected BaseCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
        {
            this.conString = conString;
            this.networkTimeouts = networkTimeouts;
        }

        /// <summary>
        /// Collects the numeric suffix of every key that starts with specialParamName and sorts
        /// them. createOptionsFunc then builds one item per index, and null items are dropped.
        /// </summary>
        protected List<T> ParseListResponse<T>(Hashtable respBodyLines, string specialParamName, Func<int, T> createOptionsFunc)
        {
            List<T> resultList = new List<T>();

            List<int> indexes = new List<int>();
            IDictionaryEnumerator enumerator = respBodyLines.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int paramIndex = GetIndexFromParamStr(enumerator.Key.ToString(), specialParamName);
                if (paramIndex >= 0) indexes.Add(paramIndex);
            }

            // Hashtable enumeration order is not defined, so sorting gives a stable ascending
            // order: keys code2 and code0 yield indexes 0 then 2.
            indexes.Sort();

            foreach (var index in indexes)
            {
                T item = createOptionsFunc(index);
                if (item != null)
                    resultList.Add(item);
            }

            return resultList;
        }

        /// <summary>
        /// Returns the number after the prefix, or -1. With paramName "code", "code12" gives 12,
        /// while "code", "codex" and "key3" each give -1.
        /// </summary>
        protected int GetIndexFromParamStr(string paramStr, string paramName)
        {
            int num;
            if (paramStr.StartsWith(paramName) && int.TryParse(paramStr.Substring(paramName.Length), out num))
                return num;

            return -1;
        }

        protected void ThrowExceptionIfErrorRespose(ConString conString, string request, string response, System.Net.HttpStatusCode statusCode)
        {
            if (conString == null || string.IsNullOrEmpty(conString.ip)) throw new ArgumentNullException("conString");
            if (string.IsNullOrEmpty(request)) throw new ArgumentNullException("request");
            if (response == null) throw new ArgumentNullException("conString");

            string lowerResponse = response.ToLower();

            // The text test ignores case because of ToLower. A login failure counts only when the
            // status is 200, while the failure texts below count with any status.
            if (statusCode == System.Net.HttpStatusCode.OK && lowerResponse.Contains("user or password error"))
            {
                throw new CameraForbiddenResponseException(request, conString);
            }

            if (lowerResponse.Contains("request failed") || lowerResponse.Contains("internal error"))
            {
                // Line breaks become spaces so the body fits on one line in the exception message.
                throw new CameraErrorResponseException(conString, request, response.Replace('\r', ' ').Replace('\n', ' '), statusCode);
            }
        }

        /// <summary>
        /// Returns instead of throwing so the caller can wrap the result in its own exception. A
        /// ServerProtocolViolation web error found by CheckInnerException becomes a forbidden
        /// response; anything else comes back unchanged.
        /// </summary>
        protected Exception HandleCommonException(Exception ex, string request)
        {
            if (ex.CheckInnerException(item => item is System.Net.WebException && ((System.Net.WebException)item).Status == System.Net.WebExceptionStatus.ServerProtocolViolation))
            {
                return new CameraForbiddenResponseException(request, conString, ex);
            }

            return ex;
        }

        /// <summary>
        /// SecStatus of bezopasnost_cgi: "0" disarmed, "1" armed, anything else unknown.
        /// </summary>
        internal static Xml.SecurityStatus DecodeSecurityStatus(string value)
        {
            switch (value?.Trim())
            {
                case "0": return Xml.SecurityStatus.Disarmed;
                case "1": return Xml.SecurityStatus.Armed;
                default: return Xml.SecurityStatus.Unknown;
            }
        }

        /// <summary>
        /// The SecStatus value of a set request.
        /// </summary>
        internal static string EncodeSecurityStatus(Xml.SecurityStatus status)
        {
            switch (status)
            {
                case Xml.SecurityStatus.Disarmed: return "0";
                case Xml.SecurityStatus.Armed: return "1";
                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        /// <summary>
        /// Percent-encodes the three characters that a query string would otherwise read as a
        /// space, a fragment start or a parameter separator; other characters pass through.
        /// </summary>
        protected static string EscapeCgiValue(string value)
        {
            return value.Replace("+", "%2B").Replace("#", "%23").Replace("&", "%26");
        }
    }
}
