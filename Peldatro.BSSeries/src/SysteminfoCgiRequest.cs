/*
 * Fetches the device's systeminfo CGI page and reads the software version and host name into a
 * SysOptions object. The sync and async methods build the same URL and share ParseGetResponse.
 * Both wrap any failure except ThreadAbortException in CameraParamsReceptionException, and both
 * return null when the reply holds neither key.
 */
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSSeries
{
    class SysteminfoCgiRequest : BaseHttpRequest
    {
        /// <summary>
        /// Adds the port only when it is positive: port 0 gives just the IP, port 8080 gives
        /// "ip:8080".
        /// </summary>
        public string IpAddPort => conString.ip + (conString.port > 0 ? $":{conString.port}" : string.Empty);

        public SysteminfoCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }
        public SysOptions GetSysOptions(CancellationToken token = default)
        {
            SysOptions sysOptions = null;
            HttpWebRequest httpWebRequest = null;
            try
            {
                // Login and password are escaped so characters such as & or = cannot split the
                // query; null is sent as an empty value.
                httpWebRequest = HttpSource.GetWebRequest($"http://{IpAddPort}/cgi-bin/systeminfo_cgi?&user={Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? string.Empty)}", conString, base.networkTimeouts);
                ParseGetResponse(new CameraResponse(httpWebRequest, null, 0, true, null, token), ref sysOptions);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "SysOptions", ex);
            }
            finally
            {
                // The request is aborted here whether parsing succeeded or threw.
                httpWebRequest?.Abort();
            }
            return sysOptions;
        }

        public async Task<SysOptions> GetSysOptionsAsync(CancellationToken token = default)
        {
            SysOptions sysOptions = null;
            try
            {
                var response = await HttpSource.GetResponseAsync(new Uri($"http://{IpAddPort}/cgi-bin/systeminfo_cgi?&user={Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(conString.password ?? string.Empty)}"), conString, networkTimeouts, null, null, token).ConfigureAwait(false);
                ParseGetResponse(response, ref sysOptions);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "SysOptions", ex);
            }
            return sysOptions;
        }

        /// <summary>
        /// SysOptions is created only when the first known key appears, so a reply with neither key
        /// leaves the result null; the string casts throw if a value is not a string, and the
        /// callers wrap that.
        /// </summary>
        private static void ParseGetResponse(CameraResponse response, ref SysOptions sysOptions)
        {
            var swKey = "softwareversion";
            if (response.BodyLines.ContainsKey(swKey))
            {
                sysOptions = new SysOptions();
                sysOptions.SysVer = (string)response.BodyLines[swKey];
            }

            var hwKey = "hostname";
            if (response.BodyLines.ContainsKey(hwKey))
            {
                if (sysOptions == null)
                {
                    sysOptions = new SysOptions();
                }
                sysOptions.SysName = (string)response.BodyLines[hwKey];
            }
        }
    }
}
