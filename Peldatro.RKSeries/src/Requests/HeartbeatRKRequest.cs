/*
 * Posts one heartbeat on a client supplied by the caller. A non-200 status, like any other
 * failure, reaches the caller as CameraParamsSetException, which stops the repeat loop in
 * HttpAuthorizationContext; cancellation is swallowed.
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
    /// <summary>
    /// Derives from BaseHttpRequest and takes the client as an argument, because
    /// StartAuthSessionAsync sends it while holding the non-reentrant semaphore that
    /// GetHttpClientAsync would wait on.
    /// </summary>
    internal class HeartbeatRKRequest : BaseHttpRequest
    {
        public HeartbeatRKRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        /// <summary>
        /// Отправить heartbeat
        /// </summary>
        public async Task SendAsync(HttpClient httpClient, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Login/Heartbeat";
                var response = await CameraResponse.FromHttpClientAsync(httpClient, requestStr, HttpMethod.Post, token: token).ConfigureAwait(false);

                if (response.ResponseCode != HttpStatusCode.OK)
                {
                    throw new CameraResponseException(conString, response.BodyLinesStr);
                }
            }
            catch(OperationCanceledException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, nameof(SendAsync), e);
            }
        }
    }
}
