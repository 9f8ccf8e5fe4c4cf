/*
 * Wraps a raw frame together with its Dravinia frame header, taking type, length and time from the
 * header and falling back to defaults when no header is set.
 */
using System;

using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.Dravinia.FrameStreamDRAVINIA
{
    public class DRAVINIAFrame : RawFrame
    {
        public DRAVINIA_FRAME_HEAD frameHead;
        public TimeSpan CorrectionTime { get; set; }

        public override DateTime FrameTime
        {
            get
            {
                if (frameHead == null)
                {
                    return DateTime.MinValue;
                }

                // TimeSpan.MinValue is the same no-correction value
                // DraviniaFrameIndex.CorrectionTime uses. With the default TimeSpan.Zero, the
                // header time comes back unchanged.
                if (this.CorrectionTime != TimeSpan.MinValue)
                {
                    return frameHead.Timestamp.Add(this.CorrectionTime);
                }

                return frameHead.Timestamp;
            }
            // Assignments are ignored; the time always comes from frameHead.
            set
            { }
        }

        public override FrameType Type
        {
            get
            {
                return (frameHead != null) ? frameHead.Type : FrameType.Unknown;
            }
        }

        public override int Frame_Length
        {
            get
            {
                // frameHead is read once into a local, so the null check and the field access use
                // the same object even if another thread reassigns the field.
                DRAVINIA_FRAME_HEAD localFrameHead = frameHead;
                return (localFrameHead != null) ? localFrameHead.storeHead.content_legth : 0;
            }
        }

        public override void CopyTo(RawFrame destFrame)
        {
            base.CopyTo(destFrame);
            // Only a DRAVINIAFrame target gets the header, and it receives the same object rather
            // than a copy. CorrectionTime is not copied.
            if (destFrame is DRAVINIAFrame)
            {
                ((DRAVINIAFrame)destFrame).frameHead = frameHead;
            }
        }
    }
}
