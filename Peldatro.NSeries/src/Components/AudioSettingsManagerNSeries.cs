/*
 * Exposes audio settings through IAudioSettingsManager by delegating every call to a single
 * AudioCgiRequest. That request lives as long as the manager, so the profile count and codec
 * cached by the first Get or Set are reused by every later Set. Exceptions from the request class
 * propagate unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.NSeries.CgiRequests;

namespace Peldatro.NSeries.Components {
    internal class AudioSettingsManagerNSeries : NSeriesSettingsManager, IAudioSettingsManager {
        /// <summary>
        /// Shared across calls so the request's cached device info survives between reads and
        /// writes.
        /// </summary>
        private readonly AudioCgiRequest cgiRequest;
        public AudioSettingsManagerNSeries(Camera nCamera) : base(nCamera) {
            cgiRequest = new AudioCgiRequest(nCamera);
        }

        public BaseAudioSettings Get(CancellationToken cancelToken = default) {
            return cgiRequest.GetAudioSettings();
        }

        public async Task<BaseAudioSettings> GetAsync(CancellationToken cancelToken = default)
        {
            return await cgiRequest.GetAudioSettingsAsync().ConfigureAwait(false);
        }

        public void Set(BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default) {
            cgiRequest.SetAudioSettings(settings, forced);
        }

        public async Task SetAsync(BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default)
        {
            await cgiRequest.SetAudioSettingsAsync(settings, forced).ConfigureAwait(false);
        }
    }
}
