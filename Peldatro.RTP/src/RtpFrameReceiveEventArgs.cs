/*
 * Carries the type, timestamp and size of a received RTP frame to event handlers; only the
 * constructor sets them.
 */
using System;
using Peldatro.AudioVideoFormats;


namespace Peldatro.RTP {
	public class RtpFrameReceiveEventArgs : EventArgs {
		public FrameType FrameType { get; private set; }
		public uint Timestamp { get; private set; }
		public Int32 FrameSize { get; private set; }

		public RtpFrameReceiveEventArgs(FrameType frameType, uint timestamp, Int32 frameSize) {
			FrameType = frameType;
			Timestamp = timestamp;
			FrameSize = frameSize;
		}
	}
}
