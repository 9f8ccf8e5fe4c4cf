/*
 * Builds a list of RTCP compound packets for a given RtpParticipant.
 */
using System.Collections.Generic;

namespace Peldatro.RTP
{
	public delegate List<RTCPCompoundPacket> RTCPTimerHandler(RtpParticipant participant);
}
