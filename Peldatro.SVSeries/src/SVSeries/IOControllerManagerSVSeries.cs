/*
 * Drives an SV device's alarm output relay over HTTP. The base manager calls ChangeTriggerState or
 * its async form, and both send the query built by GetRequest. The sync form sends it as a
 * relative path; the async form sends it as an absolute http URI on the camera's host. The
 * reported settings are fixed, and setting them sends nothing to the device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.Components;
using Peldatro.WebSourceView;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Тревожный выход устройства: состояние реле задаётся запросом operator.cgi?action=set.event.output.
    /// </summary>
    public class IOControllerManagerSVSeries : IOControllerManagerBase
    {
        public IOControllerManagerSVSeries(Camera camera) : base(camera)
        {
        }

        public override Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default)
        {
            return Task.FromResult(GetIOControllerSettings(token));
        }

        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default)
        {
            // A new one-element array with an enabled Output controller is returned on each call;
            // the device is not queried.
            return new[] { new IOControllerSettings() { Type = ControllerType.Output, Enabled = true } };
        }

        public override Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            // Completes at once with no request sent.
            return Task.FromResult(string.Empty);
        }

        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
        }

        private string GetRequest(bool status, int outputIndex)
        {
            // Example: status true and outputIndex 1 give event_output_status_1=1; status false
            // gives =0.
            return string.Format("/cgi-bin/operator/operator.cgi?action=set.event.output&event_output_status_{0}={1}", outputIndex, status ? 1 : 0);
        }

        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            await HttpSource.GetResponseAsync(new System.Uri("http://" + camera.conString.HttpHost + GetRequest(status, outputIndex)), camera.conString, camera.NetworkTimeouts, null, null, token).ConfigureAwait(false);
        }

        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            HttpSource.GetCameraResponse(GetRequest(status, outputIndex), camera.conString, camera.NetworkTimeouts, 0, null, token);
        }
    }
}
