/*
 * Reads the camera's MAC address over HTTP from mac_cgi with action=get, either blocking through
 * HttpWebRequest or asynchronously through HttpClient. Both paths look up the macaddress key in
 * the parsed response body and parse it into the camera's MacAddress. Each then returns a new
 * MacAddress built from that stored value. When no timeouts are passed, the camera's own are used.
 * Cancellation exceptions pass through unwrapped, while every other failure, including a missing
 * key, is wrapped in FillCamMACException with the connection string.
 */
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.WebSourceView;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.Components.Network
{
    public class MacSettings : BaseSettingsManager, IMacSettingsManager
    {
        public MacSettings(BSeriesBaseCamera camera) : base(camera)
        {
        }

        public Net.MacAddress Get(INetworkTimeoutAggregator networkTimeouts = null, CancellationToken token = default)
        {
            HttpWebRequest wr = null;
            CameraResponse response = null;

            try
            {
                string requestString = String.Format("http://{0}/cgi-bin/mac_cgi?action=get", camera.conString.HttpHost);
                wr = HttpSource.GetWebRequest(requestString, camera.conString, networkTimeouts ?? camera.NetworkTimeouts);
                response = new CameraResponse(wr, null, 0, true, null, token, true);

                // The blocking path counts a non-200 status or a body containing the text Request
                // failed as failure, and flattens newlines to spaces for the exception message.
                if ((response.ResponseCode != HttpStatusCode.OK) || (response.BodyLinesStr.IndexOf("Request failed") >= 0))
                {
                    throw new RequestFailedException(requestString, response.BodyLinesStr.Replace('\n', ' '));
                }

                string pname = "macaddress";
                if (response.BodyLines.Contains(pname))
                {
                    // The camera's cached MacAddress is overwritten before the result is built
                    // from it, so a successful read also updates the camera object.
                    camera.MacAddress = MACAddress.StringToMacAddress(response.BodyLines[pname].ToString());
                    return new Net.MacAddress(camera.MacAddress);
                }
                else
                {
                    throw new Peldatro.Camera.CameraParamsReceptionException(camera.conString, pname, requestString);
                }
            }
            catch (ThreadAbortException)
            {
                // Thread aborts and cancellations are rethrown unchanged, without wrapping and
                // without aborting the web request.
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (wr != null)
                {
                    // Only the generic catch aborts the request, passing whatever response exists,
                    // which is still null if the failure came before the response was created.
                    wr.Abort(response);
                }

                throw new FillCamMACException(camera.conString, e);
            }
        }

        public async Task<Net.MacAddress> GetAsync(INetworkTimeoutAggregator networkTimeouts = null, CancellationToken token = default)
        {
            try
            {
                string requestString = String.Format("http://{0}/cgi-bin/mac_cgi?action=get", camera.conString.HttpHost);

                // A new HttpClient is created for each call and disposed when the using block
                // ends.
                using (var httpClient = HttpSource.GetHttpClient(camera.conString, networkTimeouts ?? camera.NetworkTimeouts))
                {
                    // This method makes no status or Request failed check of its own; a body
                    // without macaddress still ends in the missing-parameter error, wrapped below.
                    var cameraResponse = await CameraResponse.FromHttpClientAsync(httpClient, requestString, null, null, null, token).ConfigureAwait(false);

                    string pname = "macaddress";
                    if (cameraResponse.BodyLines.Contains(pname))
                    {
                        camera.MacAddress = MACAddress.StringToMacAddress(cameraResponse.BodyLines[pname].ToString());
                        return new Net.MacAddress(camera.MacAddress);
                    }
                    else
                    {
                        throw new Peldatro.Camera.CameraParamsReceptionException(camera.conString, pname, requestString);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new FillCamMACException(camera.conString, e);
            }
        }
    }
}
