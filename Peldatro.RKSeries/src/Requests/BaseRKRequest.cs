/*
 * Base for requests that need a logged-in session. It takes the client from the shared
 * HttpAuthorizationContext, sends through CameraResponse, and retries once when the device replies
 * with a no_login error.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class BaseRKRequest : BaseHttpRequest
    {
        protected HttpAuthorizationContext auth;

        public BaseRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
            auth = authorizationContext;
        }

        protected HttpContent GetJsonHttpContent(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        /// <summary>
        /// createContent is a factory so the retry builds its own HttpContent instead of reusing
        /// the one the first send used; a null factory sends no body.
        /// </summary>
        protected async Task<CameraResponse> SendRequestAsync(string request, HttpMethod httpMethod, Func<HttpContent> createContent = null, CancellationToken token = default(CancellationToken))
        {
            HttpClient httpClient = await auth.GetHttpClientAsync(conString, networkTimeouts).ConfigureAwait(false);

            CameraResponse response;
            try
            {
                response = await CameraResponse.FromHttpClientAsync(httpClient, request, httpMethod, createContent?.Invoke(), token: token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The expired-login case is detected only by this text inside the error message;
                // every other failure is rethrown unchanged.
                if (e is CameraErrorResponseException && e.Message.Contains("\"error_code\":\"no_login\""))
                {
                    // The retry uses whatever GetHttpClientAsync returns now, a new login only if
                    // the session was stopped in between; a second failure propagates.
                    httpClient = await auth.GetHttpClientAsync(conString, networkTimeouts).ConfigureAwait(false);
                    response = await CameraResponse.FromHttpClientAsync(httpClient, request, httpMethod, createContent?.Invoke(), token: token).ConfigureAwait(false);
                    return response;
                }
                throw;
            }
            return response;
        }
    }
}
