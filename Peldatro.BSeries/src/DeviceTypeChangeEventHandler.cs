/*
 * Handler signature for events that carry DeviceTypeChangeEventArgs.
 */
namespace Peldatro.BSeries
{
    public delegate void DeviceTypeChangeEventHandler(object sender, DeviceTypeChangeEventArgs e);
}
