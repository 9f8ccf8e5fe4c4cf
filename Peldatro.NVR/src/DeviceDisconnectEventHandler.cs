/*
 * Declares the delegate type used for device disconnect events.
 */
namespace Peldatro.NVR
{
    public delegate void DeviceDisconnectEventHandler(object sender, DeviceDisconnectEventArgs args);
}
