/*
 * Event arguments for RawFrameReceived: a byte copy of one audio frame, and whether it came
 * unchanged from the provider rather than from a decoder.
 */
using System;

namespace Peldatro.Camera.TalkHandler
{
    public class TalkHandlerFrameEventArgs : EventArgs
    {
        public byte[] Frame { get; private set; }

        public bool IsRaw { get; private set; }

        public TalkHandlerFrameEventArgs(byte[] frame, bool isRaw)
        {
            Frame = frame;
            IsRaw = isRaw;
        }
    }
}
