/*
 * Handler signature taking the raising object and a PirDetectorPacketReceivedArgs payload.
 */
namespace Peldatro.CameraStream
{
    public delegate void PirDetectorPacketReceivedHandler(object sender, PirDetectorPacketReceivedArgs args);

}
