/*
 * Sends the camera's "reboot" CGI command, either blocking or awaited with a cancellation token.
 * It reads no response content and wraps any failure in a CameraRebootException carrying
 * conString. EthernetSettingsManager calls it right after writing network parameters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.NSeries.CgiRequests {
    internal class RebootCgiRequest : NSeriesCgiRequest {
        public RebootCgiRequest(Camera nCamera) : base(nCamera) {
        }
        
        public void Reboot() {
            try {
                Send("reboot");
            }
            catch (Exception e) {
                throw new CameraRebootException(conString, e);
            }
        }

        public async Task RebootAsync(CancellationToken cancellationToken = default)
        {
            try {
                await SendAsync("reboot", cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) {
                throw new CameraRebootException(conString, e);
            }
        }
    }
}
