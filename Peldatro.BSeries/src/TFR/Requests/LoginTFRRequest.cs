/*
 * Checks that the device accepts the connection's credentials by requesting webs/login. The
 * request is made either synchronously with HttpWebRequest or asynchronously with HttpClient, and
 * both paths pass the result to one shared validator. The validator accepts only a reply whose
 * Server header carries the expected device marker and whose body reports an error number of zero.
 * Anything else ends in an exception: an unauthorized-response exception for a recognised device,
 * or UnexpectedDeviceResponse otherwise.
 */
using Peldatro.Camera;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using System.Net;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class LoginTFRRequest : BaseTFRRequest
    {
        public LoginTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }

        internal void CheckLogin(CancellationToken token = default)
        {
            HttpWebRequest request = null;
            try
            {
                string url = GetRequestString("webs/login");
                request = Peldatro.WebSourceView.HttpSource.GetWebRequest(url, conString, networkTimeouts, true, true, "GET");
                Peldatro.WebSourceView.CameraResponse resp = new Peldatro.WebSourceView.CameraResponse(request, null, 0, true, null, token, true);

                CheckResponseOK(resp);
            }        
            finally
            {
                // The request is aborted in every case, success or failure, so its connection is
                // released before returning.
                if (request != null)
                    request.Abort();
            }
        }

        internal async Task CheckLoginAsync(CancellationToken token = default)
        {            
            using(HttpClient client = Peldatro.WebSourceView.HttpSource.GetHttpClient(conString, networkTimeouts, true))
            {
                CameraResponse resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("webs/login"), HttpMethod.Get, null, null, token, true).ConfigureAwait(false);
                CheckResponseOK(resp);
            }           
        }

        private void CheckResponseOK(CameraResponse response)
        {
            string server;
            // A missing Server header, or one without this marker, skips the credential branch and
            // reaches the UnexpectedDeviceResponse at the end. That exception carries the raw
            // bytes decoded as UTF-8 when present, otherwise the body text.
            if(response.ResponseHeaders.TryGetValue("Server", out server) && server.Contains("FaceGate"))
            {                                
                if (response.BodyLinesStr.Contains($"root.ERR.no=0"))
                    return;

                // The description stays empty when the body has no root.ERR.des entry.
                string errMessage = "";
                if (response.BodyLines.Contains("root.ERR.des"))
                {
                    errMessage = response.BodyLines["root.ERR.des"].ToString();
                }

                // The device's error description becomes the inner exception. The outer one
                // carries the endpoint, the host and the login:password pair, Base64-encoded from
                // Encoding.Default bytes.
                throw new CameraUnauthorizedResponseException("webs/login", conString.HttpHost, Convert.ToBase64String(Encoding.Default.GetBytes(conString.login + ":" + conString.password)),
                    new CameraErrorResponseException(conString, errMessage));
            }
            throw new UnexpectedDeviceResponse(conString, response.ResponseCode, response.RawData != null ? Encoding.UTF8.GetString(response.RawData) : response.BodyLinesStr);
        }        
    }
}
