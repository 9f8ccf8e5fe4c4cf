/*
 * An event-style callback carrying a sender and RtpFrameReceiveEventArgs.
 */
namespace Peldatro.RTP
{
	public delegate void RtpFrameReceiveDelegate(object sender, RtpFrameReceiveEventArgs args);
}
