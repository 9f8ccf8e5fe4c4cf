/*
 * Base for RTSP settings managers: subclasses supply only the protocol-specific get and set steps,
 * and this class exposes them through the public interface. Get returns the device's settings as
 * read. Each set writes the settings and then reboots the camera with its configured reboot and
 * connect intervals.
 */
using System;
using Peldatro.Camera;
using System.Threading.Tasks;
using System.Threading;

namespace Peldatro.BSeries
{
    public abstract class RtspSettingsManagerBSeries : BaseSettingsManager, IRtspSettingsManager
    {
        protected RtspSettingsManagerBSeries(IAMCamera camera)
            : base(camera)
        { }

        protected abstract RtspSettings DoGetRtspSettings();

        protected abstract Task<RtspSettings> DoGetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken));

        protected abstract void DoSetRtspSettings(RtspSettings settings);

        protected abstract Task DoSetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken));

        public RtspSettings Get()
        {
            return DoGetRtspSettings();
        }

        public async Task<RtspSettings> GetAsync(CancellationToken cancelToken = default(CancellationToken))
        {
            return await DoGetRtspSettingsAsync(cancelToken).ConfigureAwait(false);
        }

        public void Set(RtspSettings settings)
        {
            DoSetRtspSettings(settings);
            // The reboot is reached only when the write returns without throwing, so a failed
            // write skips it.
            camera.Reboot(camera.RebootInterval, camera.ConnectInterval, false, true);
        }

        public async Task SetAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
        {
            await DoSetRtspSettingsAsync(settings, cancelToken).ConfigureAwait(false);
            // The reboot here is a plain synchronous call, the same as in Set, and the
            // cancellation token is not passed to it.
            camera.Reboot(camera.RebootInterval, camera.ConnectInterval, false, true);
        }
    }
}
