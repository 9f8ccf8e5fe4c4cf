/*
 * Exposes RTSP settings through IRtspSettingsManager by creating a new RtspParamRequest for every
 * call, so nothing is cached between a read and a later write. The async methods pass their
 * cancellation token through to the request. Exceptions propagate unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.NSeries.CgiRequests;

namespace Peldatro.NSeries.Components {
    internal class RtspSettingsManager : NSeriesSettingsManager, IRtspSettingsManager {
        public RtspSettingsManager(Camera nCamera) : base(nCamera) {}

        public RtspSettings Get()
        {
            var cgiRequest = new RtspParamRequest(NCamera);
            return cgiRequest.GetRtspSettings();
        }

        public async Task<RtspSettings> GetAsync(CancellationToken cancelToken = default)
        {
            var cgiRequest = new RtspParamRequest(NCamera);
            return await cgiRequest.GetRtspSettingsAsync(cancelToken).ConfigureAwait(false);
        }

        public void Set(RtspSettings settings) {
            var cgiRequest = new RtspParamRequest(NCamera);
            // Unlike EthernetSettingsManager.Set, writing RTSP settings triggers no reboot.
            cgiRequest.SetRtspSettings(settings);
        }

        public async Task SetAsync(RtspSettings settings, CancellationToken cancelToken = default)
        {
            var cgiRequest = new RtspParamRequest(NCamera);
            await cgiRequest.SetRtspSettingsAsync(settings, cancelToken).ConfigureAwait(false);
        }
    }
}
