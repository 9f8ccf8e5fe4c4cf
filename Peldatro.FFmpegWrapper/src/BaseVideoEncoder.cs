/*
 * Abstract base for video encoders behind IVideoEncoder. It holds the shared settings (GOP size,
 * framerate, bitrate, stride, codec extra data and the source and destination pixel formats, which
 * default to YUV420P). Subclasses must supply both EncodeFrame overloads and Reset. One overload
 * takes a single buffer with one stride, the other takes one pointer and stride per plane. Frame
 * timestamps are counted in ticks of a 90 kHz clock.
 */
using Peldatro.AudioVideoFormats;
using System;


namespace Peldatro.FFmpegWrapper
{
    public abstract class BaseVideoEncoder : CheckDisposable, IVideoEncoder
    {
        public static long createdVideoEncoderCounter = 0;
        public static long disposedVideoEncoderCounter = 0;

        /// <summary>
        /// Ticks per second of the timestamp clock. TimestampIncrement divides this by Framerate to
        /// get the ticks per frame.
        /// </summary>
        public const Int32 CLOCK_RATE_DEFAULT = 90000;
        protected const Int32 DEFAULT_FRAMERATE = 25;
        protected const Int32 DEFAULT_GOP_SIZE = 12;
        protected const Int32 DEFAULT_BITRATE = 6000000;
        protected const CommonPixelFormat DEFAULT_PIXEL_FORMAT = CommonPixelFormat.YUV420P;

        public virtual byte[] CodecExtraData { get; protected set; }
        protected VideoResolution resolution;
        /// <summary>
        /// Starts at Int64.MinValue and stays there until a subclass assigns a timestamp.
        /// </summary>
        public virtual Int64 CurrentTimestamp { get; protected set; } = Int64.MinValue;
        public virtual Int32 GopSize { get; protected set; }
        public Int32 Framerate { get; protected set; }
        public Int32 Bitrate { get; protected set; }
        protected virtual Int32 TimestampIncrement
        {
            get
            {
                // A zero or negative Framerate returns a step of 0 instead of dividing by zero.
                if (0 >= Framerate)
                {
                    return 0;
                }

                // Example: 25 fps gives 90000 / 25 = 3600 ticks per frame. 7 fps gives 12857,
                // because integer division drops the remainder.
                return CLOCK_RATE_DEFAULT / Framerate;
            }
        }
        protected Boolean isCodecGlobalHeaderUsed;
        public Int32[] Stride { get; protected set; }
        protected CommonPixelFormat srcPixelFormat = DEFAULT_PIXEL_FORMAT;
        protected CommonPixelFormat dstPixelFormat = DEFAULT_PIXEL_FORMAT;

        public BaseVideoEncoder()
        {
        }

        public abstract IntPtr EncodeFrame(IntPtr data, Int32 stride, out Int32 encodedDataLength, out Boolean isKeyFrame);

        public abstract IntPtr EncodeFrame(IntPtr[] data, Int32[] stride, out Int32 encodedDataLength, out Boolean isKeyFrame);

        public abstract void Reset();

        protected override void Dispose(Boolean disposing)
        {
        }
    }
}
