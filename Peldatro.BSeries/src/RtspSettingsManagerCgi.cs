/*
 * Implements the RTSP get and set steps over CGI. Each call builds a fresh request from the
 * camera's connection string, network timeouts and the stored HTTP authentication protocol, with
 * nothing kept between calls.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Peldatro.Camera;
using Peldatro.BSeries.API.CgiRequests;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries
{
    public class RtspSettingsManagerCgi : RtspSettingsManagerBSeries
    {
        /// <summary>
        /// Set once in the constructor. It may be null and is handed to every request unchanged.
        /// </summary>
        HttpAuthenticationProtocol? authProtocol;

        /// <summary>
        /// Requires a B-series camera, though the base class takes any IAMCamera. The network
        /// manager passes the protocol from the device's supported functions.
        /// </summary>
        public RtspSettingsManagerCgi(BSeriesBaseCamera camera, HttpAuthenticationProtocol? authProtocol = default(HttpAuthenticationProtocol?))
            : base(camera)
        {
            this.authProtocol = authProtocol;
        }

        protected override RtspSettings DoGetRtspSettings()
        {
            var rtspCgiRequest = new RtspCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
            return rtspCgiRequest.GetRtspSettings();
        }

        protected override async Task<RtspSettings> DoGetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken))
        {
            var rtspCgiRequest = new RtspCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
            return await rtspCgiRequest.GetRtspSettingsAsync(cancelToken).ConfigureAwait(false);
        }

        protected override void DoSetRtspSettings(RtspSettings settings)
        {
            var rtspCgiRequest = new RtspCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
            rtspCgiRequest.SetRtspSettings(settings);
        }

        protected override async Task DoSetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
        {
            var rtspCgiRequest = new RtspCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);
            await rtspCgiRequest.SetRtspSettingsAsync(settings, cancelToken).ConfigureAwait(false);
        }
    }
}
