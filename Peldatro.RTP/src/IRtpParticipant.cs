/*
 * Declares a participant that raises an event when sending a packet to a client fails.
 */
using System;

namespace Peldatro.RTP
{
	public interface IRtpParticipant
	{
		event EventHandler<SendPacketToClientErrorEventArgs> SendPacketToClientError;
	}
}
