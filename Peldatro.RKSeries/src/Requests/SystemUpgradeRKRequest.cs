/*
 * Uploads a firmware file to an RK device. It fetches secondary authentication values, builds a
 * JSON part holding them with the device MAC address, reads the whole file into memory and posts
 * both as multipart form data to the SystemUpgrade endpoint. Cancellation ends the call quietly;
 * other failures become CameraParamsSetException.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class SystemUpgradeRKRequest : BaseRKRequest
    {
        private readonly string macAddress;

        public SystemUpgradeRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, string macAddress, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        {
            this.macAddress = macAddress;
        }

        /// <summary>
        /// Загрузить файл прошивки на устройство
        /// </summary>
        public async Task UpdateFirmware(string fullPath, CancellationToken token = default)
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Maintenance/SystemUpgrade/Set";
                // Item1 goes into the cipher field and Item2 into seq. This runs before the file
                // is read, so a missing file fails after the authentication request.
                var secondaryAuthentication = await auth.GetBaseSecondaryAuthentication(conString, networkTimeouts, token).ConfigureAwait(false);
                string jsonStr = new JObject(
                    new JProperty("version", "1.0"),
                    new JProperty("data",
                        new JObject(
                            new JProperty("base_secondary_authentication",
                                new JObject(
                                    new JProperty("seq", secondaryAuthentication.Item2),
                                    new JProperty("cipher", secondaryAuthentication.Item1))),
                            new JProperty("mac_address", macAddress)))).ToString();
                byte[] firmware = File.ReadAllBytes(fullPath);

                // Each call of the factory builds a new multipart body, all sharing the one
                // firmware array. The parts are named data and file, and the file part carries the
                // file name only.
                await SendRequestAsync(requestStr, HttpMethod.Post, () => new MultipartFormDataContent
                {
                    { GetJsonHttpContent(jsonStr), "data" },
                    { new ByteArrayContent(firmware), "file", Path.GetFileName(fullPath) }
                }, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, nameof(UpdateFirmware), exc);
            }
        }
    }
}
