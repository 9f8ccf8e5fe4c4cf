/*
 * Reads and writes a camera's multiuser intercom options. Each call hands its work to an
 * IntercomCgiRequest, which is built from the camera's connection string and network timeouts, and
 * no state is kept between calls.
 */
using VideoSource;
using Peldatro.BSeries;
using Peldatro.BSeries.API;


namespace Peldatro.Camera
{
    public class MultiuserIntercomOptionsManagerDks : BaseSettingsManager, IMultiuserIntercomOptionsManager
    {
        public MultiuserIntercomOptionsManagerDks(BSeriesBaseCamera camera)
            : base(camera)
        {
        }

        public MultiuserIntercomOptions GetMultiuserIntercomOptions()
        {
            // A new request object is built on every call, so the get and set calls share only the
            // camera's connection settings.
            IntercomCgiRequest request = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);

            return request.GetMultiuserIntercomOptions();
        }

        public void SetMultiuserIntercomOptions(MultiuserIntercomOptions options)
        {
            IntercomCgiRequest request = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);

            request.SetMultiuserIntercomOptions(options);
        }
    }
}
