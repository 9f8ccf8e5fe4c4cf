/*
 * Implements the audio settings hooks with CGI requests. A new AudioCgiRequest is built on every
 * access from the camera's current connection string, its network timeouts and an optional HTTP
 * authentication protocol. Reads pass the camera model, the B-series firmware version and the
 * cloud type so the request can shape the returned settings, while writes forward the settings and
 * the forced flag unchanged.
 */
using Peldatro.BSeries.API;
using Peldatro.BSeries.Support;
using Peldatro.Camera.Helpers;
using Peldatro.Camera.Settings;

using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.BSeries
{
    public class AudioSettingsManagerCgi : AudioSettingsManagerBSeries
    {
        /// <summary>
        /// When null, the request is built without a chosen authentication protocol.
        /// </summary>
        private readonly HttpAuthenticationProtocol? authProtocol;

        private AudioCgiRequest CgiRequest => new AudioCgiRequest(camera.conString, camera.NetworkTimeouts, authProtocol);

        public AudioSettingsManagerCgi(BSeriesBaseCamera camera, HttpAuthenticationProtocol? authProtocol = null) : base(camera)
        {
            this.authProtocol = authProtocol;
        }

        protected override BaseAudioSettings DoGet(CancellationToken cancellationToken)
        {
            // The firmware version is cast directly, so a camera whose version is another non-null
            // type throws InvalidCastException here.
            return CgiRequest.GetAudioSettings(
                camera.CamModel,
                (BSeriesFirmwareVersion)camera.FirmwareVersion,
                CameraHelper.GetCloudType(camera),
                cancellationToken);
        }

        protected override async Task<BaseAudioSettings> DoGetAsync(CancellationToken cancellationToken)
        {
            return await CgiRequest.GetAudioSettingsAsync(
                camera.CamModel,
                (BSeriesFirmwareVersion)camera.FirmwareVersion,
                CameraHelper.GetCloudType(camera),
                cancellationToken)
            .ConfigureAwait(false);
        }

        protected override bool DoSet(BaseAudioSettings settings, bool forced, CancellationToken cancellationToken)
        {
            return CgiRequest.SetAudioSettings(settings, forced, cancellationToken);
        }

        protected override async Task<bool> DoSetAsync(BaseAudioSettings settings, bool forced, CancellationToken cancellationToken)
        {
            return await CgiRequest.SetAudioSettingsAsync(settings, forced, cancellationToken).ConfigureAwait(false);
        }
    }
}
