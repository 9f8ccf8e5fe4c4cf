/*
 * Holds a frame's bytes and its RTP timestamp, plus the local creation time, which keeps only the
 * low 32 bits of the Unix millisecond count.
 */
using System;

namespace Peldatro.RTP
{
	public class RTPFrame
	{
		public byte [] Buffer { get; }
		public uint RtpTimestamp { get; }
		public uint FrameTimestamp { get; }

		public RTPFrame( byte [] buffer, uint rtpTimestamp )
		{
			Buffer = buffer;
			RtpTimestamp = rtpTimestamp;
			FrameTimestamp = ( uint ) DateTimeOffset.Now.ToUnixTimeMilliseconds();
		}
	}
}
