/*
 * Posts a logout on a client supplied by the caller, with the same error handling as the
 * heartbeat. The heartbeat loop calls it without a token and ignores any exception it throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using VideoSource;
using Peldatro.WebSourceView;

namespace Peldatro.RKSeries.Requests
{
    internal class LogoutRKRequest : BaseHttpRequest
    {
        public LogoutRKRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        public async Task SendAsync(HttpClient httpClient, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Web/Logout";
                // With the default token this send cannot be cancelled, so it ends only with a
                // response or an error.
                var response = await CameraResponse.FromHttpClientAsync(httpClient, requestStr, HttpMethod.Post, token: token).ConfigureAwait(false);

                if (response.ResponseCode != HttpStatusCode.OK)
                {
                    throw new CameraResponseException(conString, response.BodyLinesStr);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, nameof(SendAsync), e);
            }
        }
    }
}
