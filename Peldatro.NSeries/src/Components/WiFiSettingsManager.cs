/*
 * Exposes wireless settings through IWiFiSettingsManager by creating a new WiFiCgiRequest for each
 * call, with the async methods forwarding their cancellation token. Unlike the Ethernet manager, a
 * Set here sends no reboot afterwards. Exceptions from the request class propagate unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.NSeries.CgiRequests;

namespace Peldatro.NSeries.Components {
    internal class WiFiSettingsManager : NSeriesSettingsManager, IWiFiSettingsManager {
        public WiFiSettingsManager(Camera nCamera) : base(nCamera) {}

        public WiFiSettings Get() {
            return new WiFiCgiRequest(NCamera).GetWiFiSettings();
        }

        public async Task<WiFiSettings> GetAsync(CancellationToken cancellationToken = default)
        {
            return await new WiFiCgiRequest(NCamera).GetWiFiSettingsAsync(cancellationToken).ConfigureAwait(false);
        }

        public void Set(WiFiSettings settings)
        {
            new WiFiCgiRequest(NCamera).SetWiFiSettings(settings);
        }

        public async Task SetAsync(WiFiSettings settings, CancellationToken cancellationToken = default)
        {
            await new WiFiCgiRequest(NCamera).SetWiFiSettingsAsync(settings, cancellationToken).ConfigureAwait(false);
        }
    }
}
