/*
 * Fetches the device's RTSP settings by posting to GetRtspParam, checking the HTTP status and
 * mapping the "info" object of the reply onto RtspSettings. The blocking and async methods differ
 * only in how they wait for the response; both read the body synchronously. Both wrap every
 * failure, including invalid JSON, in CameraParamsReceptionException tagged "RtspSettings". The
 * request object is not aborted on either path; only the response is disposed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.NetworkInformation;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peldatro.WebSourceView;

using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class RtspParamTFRRequest : BaseTFRRequest
    {
        public RtspParamTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        { }

        public Camera.RtspSettings GetRtspSettings()
        {
            Camera.RtspSettings configs = null;
            try
            {
                string url = GetRequestString("action/GetRtspParam");
                HttpWebRequest request = Peldatro.WebSourceView.HttpSource.GetWebRequest(url, conString, networkTimeouts, true, true, "POST");
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only the HTTP status is checked; the body's API code is not.
                    CheckResponceStatusOK(response);
                    configs = RtspParamTFRJsonAssistant.GetConfigFromJson(GetResponceBodyLines(response));
                }

            }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(conString, "RtspSettings", ex);
            }

            return configs;
        }

        public async Task<Camera.RtspSettings> GetRtspSettingsAsync()
        {
            Camera.RtspSettings configs = null;
            try
            {
                string url = GetRequestString("action/GetRtspParam");
                HttpWebRequest request = Peldatro.WebSourceView.HttpSource.GetWebRequest(url, conString, networkTimeouts, true, true, "POST");
                // Only waiting for the response is asynchronous; GetResponceBodyLines then reads
                // the body synchronously, on whatever thread the continuation runs on because of
                // ConfigureAwait(false).
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                {
                    CheckResponceStatusOK(response);
                    configs = RtspParamTFRJsonAssistant.GetConfigFromJson(GetResponceBodyLines(response));
                }

            }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(conString, "RtspSettings", ex);
            }

            return configs;
        }
    }   

    internal class RtspParamTFRJsonAssistant
    {
        internal static Camera.RtspSettings GetConfigFromJson(string bodyLinesStr)
        {
            Camera.RtspSettings configs = new Camera.RtspSettings();
            // A reply without "info" gives a null token, so both lookups fail and the defaults are
            // returned.
            JToken obj = JObject.Parse(bodyLinesStr)["info"];
            string strVal = "";

            if (BaseTFRRequest.TryGetParameterValue(obj, "EnableVerify", out strVal))
            {
                // Only "0" and "1" are understood; any other value leaves AuthenticationRequired
                // at its default.
                if (strVal == "0")
                    configs.AuthenticationRequired = false;
                else if (strVal == "1")
                    configs.AuthenticationRequired = true;
            }            

            // The port must parse as a ushort (0–65535), so a value such as "70000" leaves the
            // default port.
            if (BaseTFRRequest.TryGetParameterValue(obj, "RTSPPort", out strVal) && ushort.TryParse(strVal, out ushort rtspPort))
                configs.Port = rtspPort;
                        
            return configs;
        }
    }
}
