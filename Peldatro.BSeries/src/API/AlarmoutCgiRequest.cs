/*
 * Builds and sends the alarmout_cgi request that sets an output contact on the camera, either
 * blocking or async. Both send methods get their URL from GetRequestStr. The URL's shape depends
 * on the isZenrorel, isIntercom and firmware values fixed in the constructor and on the contact
 * number passed in. Each send treats a status other than 200, or a body containing "Request
 * failed", as failure and throws RequestFailedException carrying the request string.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using System.Net;


using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.API
{
    class AlarmoutCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// In the intercom branch the contact number and state are sent only on firmware at or
        /// above FirmwareVersion3Gen. Older or unknown firmware always gets status=0&amp;delay=300,
        /// whatever status was asked for.
        /// </summary>
        bool isIntercom;

        FirmwareVersion firmwareVersion;

        /// <summary>
        /// When true, the base URL carries only the channel, with no user and pwd query parameters.
        /// </summary>
        bool isZenrorel;

        public AlarmoutCgiRequest(bool isIntercom, bool isZenrorel, FirmwareVersion firmwareVersion, 
            ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
            this.isIntercom = isIntercom;
            this.isZenrorel = isZenrorel;
            this.firmwareVersion = firmwareVersion;
        }

        /// <param name="numberContact"> >0 or -1 specific for currently connected camera.</param>
        public void SetOutputPinState(int numberContact, bool status, int timeout)
        {
            // Kept outside the try so the finally block can abort the request both after success
            // and after any exception.
            HttpWebRequest request = null;
            CameraResponse response = null;
            try
            {
                string requestStr = GetRequestStr(numberContact, status);

                request = HttpSource.GetWebRequest(requestStr, conString, true, true, timeout);

                response = new CameraResponse(request, parserException: true);

                // An OK status is not enough on its own, since the body is also searched for the
                // failure text.
                if (response.ResponseCode != HttpStatusCode.OK 
                    || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new RequestFailedException(requestStr);
                }
            }
            finally
            {
                if (request != null)
                {
                    request.Abort(response);
                }
            }
        }

        /// <param name="numberContact"> >0 or -1 specific for currently connected camera.</param>
        public async Task SetOutputPinStateAsync(int numberContact, bool status, 
            int requestTimeout = -1, CancellationToken token = default)
        {
            string requestStr = GetRequestStr(numberContact, status);

            INetworkTimeoutAggregator timeout = networkTimeouts;
            // A positive requestTimeout replaces the shared aggregator with one whose local and
            // global timeouts both equal it; 0 or the default -1 keeps networkTimeouts.
            if (requestTimeout > 0)
            {
                timeout = new NetworkTimeoutAggregator()
                {
                    LocalRequestTimeout = requestTimeout,
                    GlobalRequestTimeout = requestTimeout
                };
            }

            using (HttpClient httpClient = HttpSource.GetHttpClient(conString, timeout, true))
            {
                CameraResponse response = await CameraResponse.FromHttpClientAsync(httpClient, requestStr,
                    token: token).ConfigureAwait(false);

                if (response.ResponseCode != HttpStatusCode.OK
                    || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new RequestFailedException(requestStr);
                }
            }
        }

        string GetRequestStr(int numberContact, bool status)
        {
            string requestStr = string.Empty;
            if (isZenrorel)
            {
                requestStr =
                      $"http://{conString.HttpHost}/cgi-bin/alarmout_cgi?channel={conString.channel}";
            }
            else
            {
                requestStr =
                    $"http://{conString.HttpHost}/cgi-bin/alarmout_cgi?user={Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? string.Empty)}&channel={conString.channel}";
            }
            if (isIntercom)
            {
                // The null check runs first, so a missing firmware version takes the legacy branch
                // instead of reaching the comparison.
                if (firmwareVersion != null && firmwareVersion >= (FirmwareVersion)BCamModels.FirmwareVersion3Gen)
                {
                    requestStr += $"&Output={numberContact}";
                    requestStr += $"&Status={Convert.ToByte(status)}";
                }
                else
                {
                    requestStr += $"&status=0";
                    requestStr += $"&delay={300}";
                }
            }
            else
            {
                if (numberContact > 0)
                {
                    requestStr = $"http://{conString.HttpHost}/cgi-bin/" +
                        "alarmout_cgi" +
                        $"?channel={numberContact}&status={Convert.ToByte(status)}";
                }
                else
                {
                    requestStr += $"&status={Convert.ToByte(status)}";
                }
            }
            return requestStr;
        }
    }
}
