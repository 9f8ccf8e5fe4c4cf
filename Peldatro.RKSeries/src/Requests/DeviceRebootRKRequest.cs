/*
 * Asks the device to reboot by posting a secondary-authentication value to the maintenance
 * endpoint through the session. A fresh value is derived for each call, cancellation ends the call
 * silently, and any other failure is rethrown wrapped in CameraParamsSetException.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class DeviceRebootRKRequest : BaseRKRequest
    {
        public DeviceRebootRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(authorizationContext, conString, networkTimeouts) { }

        public async Task SendAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Maintenance/DeviceReboot/Set";

                var secondaryAuthentication = await auth.GetBaseSecondaryAuthentication(conString, networkTimeouts, token).ConfigureAwait(false);
                string jsonStr = GetJsonStringForRequest(secondaryAuthentication);

                // The response body is not read; only a thrown error marks failure.
                await SendRequestAsync(requestStr, HttpMethod.Post, () => GetJsonHttpContent(jsonStr), token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, nameof(SendAsync), e);
            }
        }

        /// <summary>
        /// Builds
        /// {"version":"1.0","data":{"base_secondary_authentication":{"seq":Item2,"cipher":Item1}}},
        /// where Item2 is the Seg value and Item1 the Base64 derived key.
        /// </summary>
        private static string GetJsonStringForRequest(Tuple<string, int> secondaryAuthentication)
        {
            JObject data = new JObject(
                new JProperty("version", "1.0"),
                new JProperty("data",
                    new JObject(
                      new JProperty("base_secondary_authentication",
                        new JObject(
                          new JProperty("seq", secondaryAuthentication.Item2),
                          new JProperty("cipher", secondaryAuthentication.Item1))))));
            return data.ToString();
        }
    }
}
