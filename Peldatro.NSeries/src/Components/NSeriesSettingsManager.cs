/*
 * Base for this series' settings managers, exposing the base camera field cast to this series'
 * Camera type.
 */
using Peldatro.Camera;

namespace Peldatro.NSeries.Components {
    internal class NSeriesSettingsManager : BaseSettingsManager {
        protected Camera NCamera => (Camera) camera;

        public NSeriesSettingsManager(Camera nCamera) : base(nCamera) {}
    }
}
