using Peldatro.BSeries.API;
using Peldatro.Camera;
using Peldatro.Camera.Helpers;
using Peldatro.Camera.Settings;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Base for B-series audio settings managers, using template methods. Subclasses supply DoGet
    /// and DoSet for a specific transport, and the public Get and Set wrap them. A read result is
    /// passed to the camera's UpdateParams, and a write that reports true causes the camera to be
    /// rebooted with its own reboot and connect intervals.
    /// </summary>
    public abstract class AudioSettingsManagerBSeries : BaseSettingsManager
        , IAudioSettingsManager
    {
        protected abstract BaseAudioSettings DoGet(CancellationToken cancelToken);

        protected abstract Task<BaseAudioSettings> DoGetAsync(CancellationToken cancelToken);

        /// <summary>
        /// Returns true when the change requires a reboot. Set and SetAsync act on that value.
        /// </summary>
        protected abstract bool DoSet(BaseAudioSettings settings, bool forced, CancellationToken cancelToken);

        protected abstract Task<bool> DoSetAsync(BaseAudioSettings settings, bool forced, CancellationToken cancelToken);

        /// <summary>
        /// Casts the camera passed to the constructor on each access, so a camera that is not a
        /// BSeriesBaseCamera throws InvalidCastException on first use.
        /// </summary>
        protected BSeriesBaseCamera BSeriesCamera
        {
            get
            {
                return (BSeriesBaseCamera)camera;
            }
        }

        protected AudioSettingsManagerBSeries(IAMCamera camera) : base(camera)
        {
        }

        public BaseAudioSettings Get(CancellationToken cancelToken = default)
        {
            var settings = DoGet(cancelToken);
            BSeriesCamera.UpdateParams(settings);
            return settings;
        }

        public async Task<BaseAudioSettings> GetAsync(CancellationToken cancelToken = default)
        {
            var settings = await DoGetAsync(cancelToken).ConfigureAwait(false);
            BSeriesCamera.UpdateParams(settings);
            return settings;
        }

        public void Set(BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default)
        {
            if (DoSet(settings, forced, cancelToken))
            {
                BSeriesCamera.Reboot(BSeriesCamera.RebootInterval, BSeriesCamera.ConnectInterval, false, true);
            }
        }

        public async Task SetAsync(BaseAudioSettings settings, bool forced = false, CancellationToken cancellationToken = default)
        {
            if (await DoSetAsync(settings, forced, cancellationToken).ConfigureAwait(false))
            {
                // Reboot is a synchronous call that is not awaited, so SetAsync blocks for as long
                // as the reboot call takes.
                BSeriesCamera.Reboot(BSeriesCamera.RebootInterval, BSeriesCamera.ConnectInterval, false, true);
            }
        }
    }
}
