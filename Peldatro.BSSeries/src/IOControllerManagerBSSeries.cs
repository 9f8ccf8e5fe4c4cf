/*
 * Presents the device as having one fixed, enabled output controller and drives its output pin
 * through the alarm-out CGI request. Reading settings never contacts the device, and writing them
 * has no effect; only the trigger methods send anything.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;
using Peldatro.Camera;
using Peldatro.Camera.Components;

namespace Peldatro.BSSeries
{
    public class IOControllerManagerBSSeries : IOControllerManagerBase
    {
        public IOControllerManagerBSSeries(IAMCamera camera) : base(camera)
        {
        }
        public override Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default)
        {
            return Task.FromResult(GetIOControllerSettings());
        }
        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default)
        {
            // Built fresh on each call with only Type and Enabled set; the async version wraps
            // this same result.
            return new[] { new IOControllerSettings() { Type = ControllerType.Output, Enabled = true } };
        }

        public override Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            // Returns an already completed task, so awaiting it finishes at once.
            return Task.FromResult(string.Empty);
        }
        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
        }
        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            // A new request is built on each call from the camera's current connection string and
            // timeouts; only status and outputIndex are passed to it.
            var aloutstateCgiRequest = new CgiRequests.AlarmoutstateCgiRequest(camera.conString, camera.NetworkTimeouts);
            await aloutstateCgiRequest.SetOutputPinStateAsync(status, outputIndex, token).ConfigureAwait(false);
        }
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            var aloutstateCgiRequest = new CgiRequests.AlarmoutstateCgiRequest(camera.conString, camera.NetworkTimeouts);
            aloutstateCgiRequest.SetOutputPinState(status, outputIndex, token);
        }
    }
}
