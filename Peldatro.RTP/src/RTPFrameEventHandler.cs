/*
 * An event-style callback carrying a sender and an RTPFrame.
 */
namespace Peldatro.RTP
{
	public delegate void RTPFrameEventHandler(object sender, RTPFrame frame);
}
