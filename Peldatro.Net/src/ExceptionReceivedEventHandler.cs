/*
 * Event signature that IClientReceiver.ReceiverErrorReceived uses to report receive errors.
 */
namespace Peldatro.Net
{
    public delegate void ExceptionReceivedEventHandler(object sender, ExceptionReceivedEventArgs args);
}
