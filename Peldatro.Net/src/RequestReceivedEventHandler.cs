
/*
 * Generic event signature; IClientReceiver uses it with IBufferObject for asynchronously received
 * data.
 */
namespace Peldatro.Net
{
    public delegate void RequestReceivedEventHandler<T>(object sender, RequestReceivedEventArgs<T> args);
}
