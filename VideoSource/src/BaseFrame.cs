using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;

namespace VideoSource
{
    /// <summary>
    /// A video or audio frame. The data stand either in the managed array content
    /// (isByteArrValid) or in the unmanaged block contentPtr of contentPtrLength bytes, which the
    /// frame owns and frees on Dispose; length is the number of data bytes.
    /// </summary>
    [Serializable]
    public abstract class BaseFrame : IDisposable, ICloneable
    {
        /// <summary>
        /// Size from which a managed array lives in the large object heap.
        /// </summary>
        private const int LargeObjectSize = 85000;

        /// <summary>
        /// When set, disposing a frame with a large managed buffer only lets the collector decide
        /// whether to collect, instead of forcing a full collection.
        /// </summary>
        public static bool IsForcedGarbageCollectionDisabled { get; set; }

        protected FrameType type;
        /// <summary>
        /// Content type text of the frame, e.g. "video" or "audio".
        /// </summary>
        public string frameType;
        protected byte[] content;
        protected int length;
        [NonSerialized]
        protected IntPtr contentPtr = IntPtr.Zero;
        protected int contentPtrLength;
        protected DateTime frameTime;
        protected uint timeStamp;
        protected bool isByteArrValid;
        protected StreamFormat videoFormat;
        protected StreamFormat audioFormat;
        protected int stride;

        protected BaseFrame()
        {
        }

        protected BaseFrame(byte[] content, string type)
        {
            this.content = content;
            this.length = content != null ? content.Length : 0;
            this.frameType = type;
            this.isByteArrValid = true;
        }

        /// <summary>
        /// Copy constructor: the new frame gets its own copy of the source data.
        /// </summary>
        protected BaseFrame(BaseFrame source)
        {
            source.CopyTo(this, true);
        }

        ~BaseFrame()
        {
            Dispose(false);
        }

        public virtual FrameType Type
        {
            get { return type; }
            set { type = value; }
        }

        public virtual bool IsVideo
        {
            get
            {
                switch (type)
                {
                    case FrameType.Video:
                    case FrameType.VideoI:
                    case FrameType.VideoP:
                    case FrameType.VideoB:
                    case FrameType.VideoS:
                    case FrameType.ONLYREFERENCEDVIDEOB:
                    case FrameType.VideoRAWIFrame:
                    case FrameType.VideoRAWPFrame:
                        return true;
                    default:
                        return frameType == "video";
                }
            }
        }

        public virtual bool IsAudio
        {
            get { return type == FrameType.Audio || frameType == "audio"; }
        }

        /// <summary>
        /// The data as a managed array; data held in unmanaged memory is copied into it.
        /// </summary>
        public virtual byte[] Content
        {
            get
            {
                if (!isByteArrValid && contentPtr != IntPtr.Zero)
                {
                    if (content == null || content.Length < length)
                        content = new byte[length];
                    Marshal.Copy(contentPtr, content, 0, length);
                }
                return content;
            }
            set
            {
                content = value;
                isByteArrValid = true;
            }
        }

        public virtual IntPtr ContentPtr
        {
            get { return contentPtr; }
            set { contentPtr = value; }
        }

        public virtual int Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// Size of the unmanaged block.
        /// </summary>
        public int ContentPtrLength
        {
            get { return contentPtrLength; }
            set { contentPtrLength = value; }
        }

        /// <summary>
        /// Size of the managed array.
        /// </summary>
        public int ContentLength
        {
            get { return content != null ? content.Length : 0; }
        }

        /// <summary>
        /// True when the data stand in unmanaged memory.
        /// </summary>
        public bool IsPtrContent
        {
            get { return !isByteArrValid; }
        }

        public virtual DateTime FrameTime
        {
            get { return frameTime; }
            set { frameTime = value; }
        }

        public uint TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        public StreamFormat VideoFormat
        {
            get { return videoFormat; }
            set { videoFormat = value; }
        }

        /// <summary>
        /// Coding of the data of an audio frame.
        /// </summary>
        public StreamFormat EncodingType
        {
            get { return audioFormat; }
            set { audioFormat = value; }
        }

        /// <summary>
        /// Bytes per picture row of decoded video.
        /// </summary>
        public virtual int Stride
        {
            get { return stride; }
            set { stride = value; }
        }

        /// <summary>
        /// Ratio of the stream clock to the time stamp, when known.
        /// </summary>
        public float? RatioTimestamp { get; set; }

        /// <summary>
        /// Number of consumers that have handled the frame.
        /// </summary>
        public int IsProcessed { get; set; }

        /// <summary>
        /// Set when the frame was signalled to its consumers.
        /// </summary>
        public bool SemaphoreSet { get; set; }

        /// <summary>
        /// Copies the description and, with contentDuplicate, the data into target, which keeps
        /// its own buffers (grown when too small).
        /// </summary>
        public virtual void CopyTo(BaseFrame target, bool contentDuplicate = true)
        {
            target.type = type;
            target.frameType = frameType;
            target.length = length;
            target.frameTime = frameTime;
            target.timeStamp = timeStamp;
            target.videoFormat = videoFormat;
            target.audioFormat = audioFormat;
            target.stride = stride;
            target.RatioTimestamp = RatioTimestamp;
            if (!contentDuplicate)
                return;

            if (isByteArrValid)
            {
                if (content != null)
                {
                    if (target.content == null || target.content.Length < length)
                        target.content = new byte[length];
                    Buffer.BlockCopy(content, 0, target.content, 0, length);
                }
                else
                    target.content = null;
            }
            else if (contentPtr != IntPtr.Zero)
            {
                if (target.contentPtrLength < length)
                {
                    if (target.contentPtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(target.contentPtr);
                    target.contentPtr = Marshal.AllocHGlobal(length);
                    target.contentPtrLength = length;
                }
                ToolsClass.memcpy(target.contentPtr, contentPtr, length);
            }
            target.isByteArrValid = isByteArrValid;
        }

        public virtual object Clone()
        {
            BaseFrame copy = (BaseFrame)MemberwiseClone();
            copy.content = null;
            copy.contentPtr = IntPtr.Zero;
            copy.contentPtrLength = 0;
            CopyTo(copy, true);
            return copy;
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (contentPtr != IntPtr.Zero && contentPtrLength > 0)
            {
                Marshal.FreeHGlobal(contentPtr);
                contentPtr = IntPtr.Zero;
                contentPtrLength = 0;
            }
            if (disposing && content != null)
            {
                bool isLarge = content.Length >= LargeObjectSize;
                content = null;
                if (isLarge)
                    GC.Collect(2, IsForcedGarbageCollectionDisabled ? GCCollectionMode.Optimized : GCCollectionMode.Forced);
            }
        }
    }
}
