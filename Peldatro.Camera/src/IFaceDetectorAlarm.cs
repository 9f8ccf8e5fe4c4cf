/*
 * Marker interface fixing IDeviceAlarm to FaceDetectorEventArgs; adds no members.
 */
namespace Peldatro.Camera
{
    public interface IFaceDetectorAlarm : IDeviceAlarm<FaceDetectorEventArgs>
    {
    }
}
