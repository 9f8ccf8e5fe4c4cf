/*
 * Reads and writes a camera's RTSP settings through the rtsp_cgi script, in synchronous and
 * asynchronous forms. Every path builds the URL, passes it through AppendAuthIfNeeded, sends it,
 * and checks the reply with ThrowExceptionIfErrorRespose before anything is parsed. Gets turn the
 * key/value lines of the reply into an RtspSettings. Sets add the settings as query parameters.
 * Failures reach the caller as CameraParamsReceptionException for reads and
 * CameraParamsSetException for writes.
 */
namespace Peldatro.BSeries.API.CgiRequests
{
    using Peldatro.Camera;
    using Peldatro.WebSourceView;
    using System;
    using System.Collections;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using VideoSource;

    internal class RtspCgiRequest : UrlAuthCgiRequest
    {
        public RtspCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, Support.HttpAuthenticationProtocol? authProtocol = null)
        : base(conString: conString, networkTimeouts: networkTimeouts, authProtocol: authProtocol)
        {
        }

        public RtspSettings GetRtspSettings()
        {
            RtspSettings settings = null;
            // Declared outside the try so the catch can report the URL being requested; it is
            // still empty if the failure happens before the URL is built.
            string requestStr = "";

            try
            {
                requestStr = $"/cgi-bin/rtsp_cgi?action=get";
                requestStr = AppendAuthIfNeeded(requestStr);

                // This path hands a host-relative path plus conString to GetCameraResponse, while
                // the async version builds an absolute URI from conString.HttpHost itself.
                var response = HttpSource.GetCameraResponse(
                    url: requestStr,
                    conString: conString,
                    timeoutNet: networkTimeouts);
                // If this throws, ParseGetResponse is skipped and the exception goes to the catch
                // below.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                settings = ParseGetResponse(response.BodyLines);
            }
            catch (Exception e)
            {
                // Every exception, including a failed port conversion during parsing, is passed
                // with the URL to HandleCommonException, and its result becomes the inner
                // exception.
                var exc = HandleCommonException(e, requestStr);
                throw new CameraParamsReceptionException(conString, "RtspSettings", exc);
            }

            return settings;
        }

        public async Task<RtspSettings> GetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken))
        {
            RtspSettings settings = null;
            string requestStr = "";
            try
            {
                requestStr = $"http://{conString.HttpHost}/cgi-bin/rtsp_cgi?action=get";
                requestStr = AppendAuthIfNeeded(requestStr);

                // ConfigureAwait(false) lets the status check and parsing continue without the
                // caller's synchronization context; if cancelToken cancels the request, that
                // exception is wrapped like any other.
                var response = await HttpSource.GetResponseAsync(new Uri(requestStr), conString: conString, timeout: networkTimeouts, cancelToken: cancelToken).ConfigureAwait(false);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                settings = ParseGetResponse(response.BodyLines);
            }
            catch (Exception e)
            {
                var exc = HandleCommonException(e, requestStr);
                throw new CameraParamsReceptionException(conString, "RtspSettings", exc);
            }

            return settings;
        }

        public void SetRtspSettings(RtspSettings settings)
        {
            string requestStr = "";
            try
            {
                requestStr = $"/cgi-bin/rtsp_cgi?action=set";
                requestStr = AppendAuthIfNeeded(requestStr);

                // Runs after the auth step, so the settings parameters follow whatever
                // AppendAuthIfNeeded returned.
                FillRequestString(settings, ref requestStr);

                var response = HttpSource.GetCameraResponse(url: requestStr,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (Exception exc)
            {
                // Unlike the get path, the caught exception is wrapped directly, without
                // HandleCommonException.
                throw new CameraParamsSetException(conString, "RtspSettings", exc);
            }
        }

        public async Task SetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
        {
            string requestStr = "";
            try
            {
                requestStr = $"http://{conString.HttpHost}/cgi-bin/rtsp_cgi?action=set";
                requestStr = AppendAuthIfNeeded(requestStr);

                FillRequestString(settings, ref requestStr);

                var response = await HttpSource.GetResponseAsync(new Uri(requestStr), conString: conString, timeout: networkTimeouts, cancelToken: cancelToken).ConfigureAwait(false);
                this.ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "RtspSettings", exc);
            }
        }

        /// <summary>
        /// Looks up lower-case keys in the reply table; a missing key leaves its property at its
        /// default, so a partial reply gives a partly filled RtspSettings.
        /// </summary>
        private RtspSettings ParseGetResponse(Hashtable bodyLines)
        {
            RtspSettings settings = new RtspSettings();

            string requestStr = "rtspswitch";
            // The value is lower-cased before it is compared with "open", so "Open" means enabled
            // and any other text, "close" included, means disabled.
            if (bodyLines.Contains(requestStr))
                settings.Enabled = bodyLines[requestStr].ToString().ToLower() == "open";

            requestStr = "rtspport";
            // Example: "554" gives port 554. Non-numeric text or a value above 65535 makes
            // Convert.ToUInt16 throw, and the calling method reports it.
            if (bodyLines.Contains(requestStr))
                settings.Port = Convert.ToUInt16(bodyLines[requestStr].ToString());

            requestStr = "rtspauth";
            if (bodyLines.Contains(requestStr))
                settings.AuthenticationRequired = bodyLines[requestStr].ToString().ToLower() == "open";

            return settings;
        }

        /// <summary>
        /// Each switch is written only when it has a value, while RtspPort is always appended.
        /// Example: Enabled true, AuthenticationRequired null and Port 554 add
        /// "&amp;RtspSwitch=open&amp;RtspPort=554".
        /// </summary>
        private void FillRequestString(RtspSettings settings, ref string requestStr)
        {
            if (settings.Enabled.HasValue)
                requestStr += $"&RtspSwitch={(settings.Enabled.Value ? "open" : "close")}";

            if (settings.AuthenticationRequired.HasValue)
                requestStr += $"&RtspAuth={(settings.AuthenticationRequired.Value ? "open" : "close")}";

            requestStr += $"&RtspPort={settings.Port}";
        }
    }
}
