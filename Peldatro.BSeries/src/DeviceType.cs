/*
 * Device kinds: SDK, API and ZenroRel cameras, three device families, and Unknown.
 */
namespace Peldatro.BSeries
{
    internal enum DeviceType
    {
        CameraSDK,
        CameraAPI,
        CameraZenroRel,
        DeviceDK103M,
        DeviceDKS,
        DeviceTFR,
        Unknown
    }
}
