/*
 * Reads the eth0 MAC address from the camera's view-level parameter CGI, stores it in
 * camera.MacAddress and returns it wrapped in a MacAddress. The sync path builds an HttpWebRequest
 * and reads a CameraResponse. The async path uses a disposable HttpClient. Both reject a missing
 * or blank value with DeviceResponseNotContainParamException and wrap that, like other failures,
 * in FillCamMACException, while cancellation passes through unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.NSeries.Components {
    public class MacSettings : BaseSettingsManager, IMacSettingsManager {
        /// <summary>
        /// Set once at construction. When true, the proxy flag is raised even if the camera model
        /// is known.
        /// </summary>
        private bool isEmptyWebProxyNeed;
        
        public MacSettings(IAMCamera camera, bool isEmptyWebProxyNeed) : base(camera) {
            this.isEmptyWebProxyNeed = isEmptyWebProxyNeed;
        }

        public MacAddress Get(INetworkTimeoutAggregator networkTimeouts = null, CancellationToken token = default) {
            try {
                HttpWebRequest webRequest = null;
                CameraResponse response = null;
                try {
                    string requestString = "&group=General.Network.eth0.MACAddress";
                    // Port 8080 gives ":8080", while port 0 or 80 gives "" so the URL uses the
                    // HTTP default.
                    string port = camera.conString.port > 0 && camera.conString.port != 80
                        ? $":{camera.conString.port}"
                        : "";
                    string uri = $"http://{camera.conString.ip}{port}/cgi-bin/view/param?action=list{requestString}";
                    // Raised when the model is null or empty, or when the constructor flag asks
                    // for it.
                    bool isNeedWebProxy = string.IsNullOrEmpty(camera.CamModel) || isEmptyWebProxyNeed;
                    webRequest = HttpSource.GetWebRequest(uri,
                        camera.conString,
                        networkTimeouts ?? camera.NetworkTimeouts,
                        isNeedWebProxy);
                    response = new CameraResponse(webRequest, camera.conString,
                        NSeriesConstant.RequestLifetime, true, token: token);
                } catch (CameraUnauthorizedResponseException e) {
                    // Only a message containing "401 Unauthorized" becomes CameraAuthException.
                    // Both rethrows are still caught by the outer catch, so callers receive them
                    // as the inner exception of FillCamMACException.
                    if (e.Message.Contains("401 Unauthorized")) {
                        throw new CameraAuthException(camera.conString, e);
                    }
                    else {
                        throw e;
                    }
                }
                finally {
                    // Runs on success and on failure; the ?. covers a GetWebRequest call that
                    // threw before assignment.
                    webRequest?.Abort(response);
                }

                string key = "root.general.network.eth0.macaddress";
                if (!response.BodyLines.ContainsKey(key)) {
                    throw new DeviceResponseNotContainParamException(camera.conString, key);
                }

                // A value that is not a string becomes "" through the as cast and is then rejected
                // by the blank check below.
                string macValue = response.BodyLines[key] as string ?? "";
                if (string.IsNullOrWhiteSpace(macValue)) {
                    throw new DeviceResponseNotContainParamException(camera.conString, key);
                }
                
                camera.MacAddress = MACAddress.StringToMacAddress(macValue);

                return new MacAddress(camera.MacAddress);
            } catch (ThreadAbortException) {
                throw;
            } catch (OperationCanceledException) {
                throw;
            } catch (Exception e) {
                throw new FillCamMACException(camera.conString, e);
            }
        }

        public async Task<MacAddress> GetAsync(VideoSource.INetworkTimeoutAggregator networkTimeouts = null, CancellationToken token = default)
        {
            try {
                string requestString = "&group=General.Network.eth0.MACAddress";
                string port = camera.conString.port > 0 && camera.conString.port != 80
                    ? $":{camera.conString.port}"
                    : "";
                string uri = $"http://{camera.conString.ip}{port}/cgi-bin/view/param?action=list{requestString}";
        
                bool isNeedWebProxy = string.IsNullOrEmpty(camera.CamModel) || isEmptyWebProxyNeed;
        
                using (HttpClient httpClient = HttpSource.GetHttpClient(camera.conString, networkTimeouts ?? camera.NetworkTimeouts, true, !isNeedWebProxy))
                {
                    CameraResponse response = await CameraResponse.FromHttpClientAsync(httpClient, uri, null, null,  null, token).ConfigureAwait(false);
                    
                    string key = "root.general.network.eth0.macaddress";
                    // A single check rejects empty and whitespace values; unlike the sync path
                    // there is no separate ContainsKey test.
                    if (string.IsNullOrWhiteSpace(response[key]))
                    {
                        throw new DeviceResponseNotContainParamException(camera.conString, key);
                    }

                    camera.MacAddress = MACAddress.StringToMacAddress(response[key]);
                    return new MacAddress(camera.MacAddress);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FillCamMACException(camera.conString, ex);
            }
        }
    }
}
