/*
 * Reads and writes cloud settings through a ZenrorelCgiRequest created on each call from the
 * camera's connection string and timeouts.
 */
using Peldatro.Camera;
using Peldatro.BSeries.API;
using VideoSource;

namespace Peldatro.BSeries
{
    public class CloudSettingsManager : BaseSettingsManager, ICloudSettingsManager
    {
        #region Constructors

        public CloudSettingsManager(BSeriesBaseCamera camera) : base(camera)
        {
        }

        /// <summary>
        /// Builds a B900Cam from a connection string and model, so cloud settings can be managed
        /// without an existing camera object.
        /// </summary>
        public CloudSettingsManager(ConString conStr, string model) : base(new B900Cam(conStr, model))
        {
        }

        #endregion

        #region ICloudSettingsManager implementation

        public CloudSettings GetCloudSettings()
        {
            ZenrorelCgiRequest zenroRelRequest = new ZenrorelCgiRequest(camera.conString, camera.NetworkTimeouts);
            return zenroRelRequest.GetCloudSettings();
        }

        public void SetCloudSettings(CloudSettings set)
        {
            ZenrorelCgiRequest zenroRelRequest = new ZenrorelCgiRequest(camera.conString, camera.NetworkTimeouts);
            zenroRelRequest.SetCloudSettings(set);
        }

        #endregion
    }
}
