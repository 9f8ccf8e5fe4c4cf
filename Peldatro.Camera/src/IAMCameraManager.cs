/*
 * Contract for searching for all cameras within a timeout and creating camera objects.
 */
using VideoSource;

namespace Peldatro.Camera
{
    public interface IAMCameraManager
    {
        void SearchAllCam(uint oneSearchTimeOut, FindCam FindCamera, object param);

        IAMCamera CreateCamera();
    }
}
