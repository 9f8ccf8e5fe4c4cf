/*
 * Exposes wired network settings through IEthernetSettingsManager, creating a fresh
 * EthernetCgiRequest for each call. A Set writes the parameters and then reboots the camera, in
 * that order. Exceptions propagate unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.NSeries.CgiRequests;

namespace Peldatro.NSeries.Components {
    internal class EthernetSettingsManager : NSeriesSettingsManager, IEthernetSettingsManager{
        public EthernetSettingsManager(Camera nCamera) : base(nCamera) {}

        public EthernetSettings Get()
        {
            return new EthernetCgiRequest(NCamera).GetEthernetSettings();
        }

        public async Task<EthernetSettings> GetAsync(CancellationToken cancellationToken = default)
        {
            return await new EthernetCgiRequest(NCamera).GetEthernetSettingsAsync(cancellationToken).ConfigureAwait(false);
        }

        public void Set(EthernetSettings settings) {
            new EthernetCgiRequest(NCamera).SetEthernetSettings(settings);
            // Reached only after the write succeeded; if the write throws, no reboot is sent.
            // Afterwards the camera is restarting and may be unreachable for a while.
            new RebootCgiRequest(NCamera).Reboot();
        }

        public async Task SetAsync(EthernetSettings settings, CancellationToken cancellationToken = default)
        {
            await new EthernetCgiRequest(NCamera).SetEthernetSettingsAsync(settings, cancellationToken).ConfigureAwait(false);
            await new RebootCgiRequest(NCamera).RebootAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
