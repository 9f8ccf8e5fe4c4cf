/*
 * Holds one frame from a b900 stream and classifies it by streamFlag as audio, video I-frame,
 * video P-frame or unknown. The frame also carries an unmanaged HHAV_INFO block. CopyTo copies
 * that block into the target frame's own memory, and Dispose releases it, so each frame frees only
 * the block it points to.
 */
namespace Peldatro.CameraStream
{
    using System;
    using System.Collections.Generic;
    using Peldatro.AudioVideoFormats;
    using VideoSource;
    using System.Runtime.InteropServices;

    [Serializable]
    public class b900Frame : BaseFrame, IDisposable, ICloneable
    {
        /// <summary>
        /// Unmanaged memory sized for one HHAV_INFO; zero means no block is attached.
        /// </summary>
        public IntPtr pHHAV_INFO = IntPtr.Zero;
        public ENCODE_VIDEO_TYPE videoType;
        public byte streamFlag; 

        public b900Frame() : base() { }

        protected b900Frame(b900Frame source) : base(source) { }

        /// <summary>
        /// Both I-frame and P-frame flags count as video; any other flag makes the frame neither
        /// video nor audio.
        /// </summary>
        public override bool IsVideo { get { return streamFlag == constant.FRAME_FLAG_VI || streamFlag == constant.FRAME_FLAG_VP; } }
        public override bool IsAudio { get { return streamFlag == constant.FRAME_FLAG_A; } }
        public override FrameType Type
        {
            get
            {
                switch (this.streamFlag)
                {
                    case constant.FRAME_FLAG_A: return FrameType.Audio;
                    case constant.FRAME_FLAG_VI: return FrameType.VideoI;
                    case constant.FRAME_FLAG_VP: return FrameType.VideoP;
                    default: return FrameType.Unknown;
                }
            }
        }

        public override void CopyTo(BaseFrame target, bool contentDuplicate = true)
        {
            base.CopyTo(target, contentDuplicate);
            if (target is b900Frame)
            {
                b900Frame trg = (b900Frame)target;
                // A target that already has a block is reused without reallocating. A source with
                // no block leaves the target's pointer as it was.
                if (this.pHHAV_INFO != IntPtr.Zero)
                {
                    int size = Marshal.SizeOf(typeof(HHAV_INFO));
                    if (trg.pHHAV_INFO == IntPtr.Zero)
                        trg.pHHAV_INFO = Marshal.AllocHGlobal(size);
                    ToolsClass.memcpy(trg.pHHAV_INFO, this.pHHAV_INFO, size);
                }
                trg.streamFlag = this.streamFlag;
                trg.videoType = this.videoType;
            }
        }

        public override object Clone()
        {
            return new b900Frame(this);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
                // The block is freed whether or not disposing is true. The pointer is zeroed in
                // finally, so a second Dispose skips freeing.
                if (this.pHHAV_INFO != IntPtr.Zero)
                {
                    try
                    {
                        try { Marshal.FreeHGlobal(this.pHHAV_INFO); } catch { }
                    }
                    finally
                    {
                        pHHAV_INFO = IntPtr.Zero;
                    }
                }
                if (disposing)
                {
                    streamFlag = 0x00;
                    videoType = ((ENCODE_VIDEO_TYPE)65535);
                }
            }
            catch { }
        }
    }
}
