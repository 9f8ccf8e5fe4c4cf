/*
 * Logs in with a POST through HttpSource and builds the session client from the response. The
 * X-csrftoken header and Set-Cookie are required; the client gets a handler holding the cookies
 * and sends the token on every request. Cancellation returns null; other failures are wrapped in
 * CameraParamsReceptionException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class LoginRKRequest : BaseHttpRequest
    {
        public LoginRKRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        public async Task<Tuple<HttpClient, CookieContainer>> SendAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Web/Login";
                CameraResponse response = await HttpSource.GetResponseAsync(new Uri(requestStr), conString, networkTimeouts, HttpMethod.Post, cancelToken: token).ConfigureAwait(false);

                if (response.ResponseCode != HttpStatusCode.OK)
                {
                    throw new CameraResponseException(conString.Host, requestStr, null, httpStatusCode: response.ResponseCode);
                }

                string xcsrftoken = string.Empty;
                CookieContainer cookie = null;
                // Header names are compared after ToLower, so case does not matter; a repeated
                // token header or Set-Cookie entry replaces the earlier one, so only the last
                // survives.
                foreach (var headerItem in response.ResponseHeaders)
                {
                    if (headerItem.Key.ToLower() == HttpAuthorizationContext.headerTokenName.ToLower())
                    {
                        xcsrftoken = headerItem.Value;
                    }
                    else if (headerItem.Key.ToLower() == "set-cookie")
                    {
                        cookie = new CookieContainer();
                        cookie.SetCookies(new Uri("http://" + conString.HttpHost), headerItem.Value);
                    }
                }

                // An empty token is treated as missing, so a header present with an empty value
                // also fails here.
                if (xcsrftoken == String.Empty)
                {
                    throw new CameraResponseHeaderException(conString, "X-xcsrftoken");
                }

                if (cookie == null)
                {
                    throw new CameraResponseHeaderException(conString, "Set-Cookie");
                }

                HttpClientHandler handler = new HttpClientHandler
                {
                    CookieContainer = cookie
                };
                HttpClient hc = HttpSource.GetHttpClient(handler, networkTimeouts.GetRequestTimeoutByIP(conString.ip), enableSSL: false);
                hc.DefaultRequestHeaders.Add(HttpAuthorizationContext.headerTokenName, xcsrftoken);

                return Tuple.Create(hc, cookie);
            }
            catch (OperationCanceledException) { return null; }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, nameof(SendAsync), e);
            }
        }
    }
}
