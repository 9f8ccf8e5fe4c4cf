/*
 * Shared base for requests to the device's HTTP API. It builds plain http URLs from the connection
 * host, reads response bodies as UTF-8 text, and turns failures into CameraResponseException in
 * two stages: first the HTTP status, then the JSON "code" field of the body. Derived request
 * classes send a request, pass the response and its body text to one of the combined checks, then
 * hand the same text to a JSON helper that reads fields with the TryGetParameterValue overloads.
 * JsonExtensions reads single JProperty items the same way, returning false instead of throwing,
 * for code that walks an object property by property.
 */
using Peldatro.Camera;
using System;
using System.Net;
using VideoSource;
using System.Text;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.TFR.Requests
{
    internal abstract class BaseTFRRequest : Peldatro.Camera.BaseHttpRequest
    {

        protected BaseTFRRequest(ConString conString, VideoSource.INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        { }

        /// <summary>
        /// Runs the HTTP check before the API check, so a non-200 status is reported even when the
        /// body also holds an error code. Callers that pass only the response leave bodyLinesStr
        /// empty, and then only the HTTP status is checked.
        /// </summary>
        protected void CheckResponceStatusOK(HttpWebResponse response, string bodyLinesStr = "")
        {
            CheckHTTPStatusOK(response, "");
            CheckTfrApiStatusOK(bodyLinesStr, "");

        }

        /// <summary>
        /// Same two checks for a response already read into a CameraResponse, using its stored body
        /// text.
        /// </summary>
        protected void CheckResponseStatusOK(CameraResponse response)
        {            
            CheckHTTPStatusOK(response, "");
            CheckTfrApiStatusOK(response.BodyLinesStr, "");        
        }
               

        protected void CheckHTTPStatusOK(HttpWebResponse response, string additionalMessage = "")
        {
            if (response == null)
                throw new ArgumentNullException("response");

            if (response.StatusCode != HttpStatusCode.OK)
            {
                StringBuilder messageBuilder = new StringBuilder();
                // StatusCode is formatted by enum name, so a 404 with description "Not Found" and
                // no extra text gives: Code=NotFound, Detail="Not Found".
                messageBuilder.AppendFormat("Code={0}", response.StatusCode);
                messageBuilder.AppendFormat(", Detail=\"{0}\"", response.StatusDescription);
                if (additionalMessage != "")
                    messageBuilder.AppendFormat(", {0}", additionalMessage);
                
                throw new CameraResponseException(conString, messageBuilder.ToString());                
            }
        }

        protected void CheckHTTPStatusOK(CameraResponse response, string additionalMessage = "")
        {
            if (response == null)
                throw new ArgumentNullException("response");

            if (response.ResponseCode != HttpStatusCode.OK)
            {
                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.AppendFormat("Code={0}", response.ResponseCode);
                messageBuilder.AppendFormat(", Detail=\"{0}\"", response.ResponseCodeDescription);
                if (additionalMessage != "")
                    messageBuilder.AppendFormat(", {0}", additionalMessage);

                throw new CameraResponseException(conString, messageBuilder.ToString());
            }
        }

        protected void CheckTfrApiStatusOK(string bodyLinesStr, string additionalMessage = "")
        {            
            // An empty body has no API status to check. A body that isn't JSON, or has no "code",
            // makes TryGetParameterValue return false, so the check passes. A code of 0 also
            // passes, because that overload treats default values as absent.
            if (bodyLinesStr != string.Empty)
            {
                if(TryGetParameterValue(bodyLinesStr, "code", out int respApiCode) && respApiCode != 200)
                {
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.AppendFormat("Code={0}", respApiCode);
                    // Reparses the body to reach the nested "info" object. For example,
                    // {"code":403,"info":{"Detail":"denied"}} throws with Code=403,
                    // Detail="denied". A missing info or Detail only leaves the detail part out.
                    if (TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string respApiDetail))
                    {
                        messageBuilder.AppendFormat(", Detail=\"{0}\"", respApiDetail);
                    }

                    if (additionalMessage != "")
                        messageBuilder.AppendFormat(", {0}", additionalMessage);

                    throw new CameraResponseException(conString, messageBuilder.ToString());
                }
            }
        }

        protected string GetResponceBodyLines(HttpWebResponse response)
        {        
            if (response == null)
                throw new ArgumentNullException("response");

            string result = string.Empty;            
            using (Stream receiveStream = response.GetResponseStream())
            {
                // A null stream yields an empty string rather than an error.
                if (receiveStream != null)
                {
                    using (StreamReader sr = new StreamReader(receiveStream, Encoding.UTF8))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }
            return result;            
        }

        /// <summary>
        /// Reads paramKey from an object token and converts it to T. Returns false when the
        /// container is null or empty, the key is absent, conversion throws, or the result is null.
        /// For a value type such as int, a parsed 0 still counts as found.
        /// </summary>
        internal static bool TryGetParameterValue<T>(JToken paramsContainer, string paramKey, out T paramValue)
        {
            paramValue = default;
            try
            {
                if (paramsContainer == null || !paramsContainer.HasValues || paramsContainer[paramKey] == null)
                    return false;

                paramValue = paramsContainer[paramKey].ToObject<T>();
                return paramValue != null;

            }
            catch { }

            return false;
        }

        /// <summary>
        /// Parses content as a JSON object and reads a top-level key. Unlike the token overload, a
        /// value equal to default(T) also returns false, so a "code" of 0 counts as absent.
        /// Malformed JSON returns false instead of throwing.
        /// </summary>
        internal static bool TryGetParameterValue<T>(string content, string key, out T paramValue)
        {
            paramValue = default;
            try
            {
                JToken jt;
                if (JObject.Parse(content).TryGetValue(key, out jt))
                    paramValue = jt.ToObject<T>();

                return paramValue != null && !paramValue.Equals(default(T));

            }
            catch { }

            return false;
        }

        protected HttpContent GetJsonHttpContent( string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        protected string GetRequestString(string action)
        {
            return "http://" + conString.HttpHost + "/" + action;
        }

    }

    internal static class JsonExtensions
    {
        /// <summary>
        /// Returns false instead of throwing when the property value can't be converted to T or
        /// converts to null.
        /// </summary>
        internal static bool TryGetValue<T>(this JProperty paramsContainer, out T value)
        {
            value = default;
            try
            {                
                value = paramsContainer.GetValue<T>();
                return value != null;
            } catch { }            
            return false;
        }             

        /// <summary>
        /// Unlike TryGetValue, a conversion error here propagates to the caller.
        /// </summary>
        internal static T GetValue<T>(this JProperty paramsContainer)
        {            
            return paramsContainer.Value.ToObject<T>();
        }
    }

}
