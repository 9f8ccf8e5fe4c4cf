/*
 * Network manager for cloud B-series cameras whose only addition is MAC address access: the
 * MacSettings property creates a MacSettings over the same device on first read and reuses that
 * instance afterward.
 */
namespace Peldatro.BSeries.Components.Network
{
    public class BSeriesCloudNetworkManager : BSeriesBaseNetworkManager
    {
        private Peldatro.Camera.IMacSettingsManager macSettings;
        public override Peldatro.Camera.IMacSettingsManager MacSettings
        {
            get
            {
                if (macSettings == null)
                {
                    macSettings = new MacSettings(this.device);
                }

                return macSettings;
            }
        }

        public BSeriesCloudNetworkManager(BSeriesBaseCamera device) : base(device)
        {
        }
    }
}
