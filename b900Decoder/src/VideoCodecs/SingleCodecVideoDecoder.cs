/*
 * Base class for decoders of one video codec. A subclass implements Decode, which sets the frame
 * size, the per-plane data pointers and strides, the consumed byte count and the aspect ratio
 * parts through the protected setters. The pixel format is fixed at construction. Dispose runs the
 * subclass's Dispose(bool) once and marks the object disposed.
 */
using System;

using Peldatro.FFmpegWrapper;

namespace b900Decoder.VideoCodecs
{
    public abstract class SingleCodecVideoDecoder : Peldatro.ICheckDisposable, IDisposable
    {
        public abstract bool Decode(IntPtr encodedData, int encodedDataSize);

        public int ConsumedBytes { get; protected set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public CommonPixelFormat PixelFormat { get; private set; }
        public IntPtr[] DecodedData { get; protected set; }
        public int[] Stride { get; protected set; }
        public int SarWidth { get; protected set; }
        public int SarHeight { get; protected set; }
        public float Sar
        {
            get
            {
                // A zero width or height part returns 1. Otherwise, for example, 64 and 45 give 64
                // / 45 ≈ 1.42.
                if (SarWidth == 0 || SarHeight == 0)
                    return 1;
                return SarWidth / (float)SarHeight;
            }
        }

        #region ICheckDisposable impl

        public bool IsDisposed
        {
            get
            {
                return isDisposed;
            }
            private set
            {
                isDisposed = value;
            }
        }
        /// <summary>
        /// Volatile, so IsDisposed reads the latest value from any thread without taking the lock.
        /// </summary>
        private volatile bool isDisposed = false;

        public object DisposeLockObject { get { return disposeLockObject; } }
        private readonly object disposeLockObject = new object();

        #endregion

        public SingleCodecVideoDecoder(CommonPixelFormat pixelFormat)
        {
            PixelFormat = pixelFormat;
        }

        public virtual void Reset()
        {
        }

        #region IDisposable impl

        /// <summary>
        /// Calls the virtual Dispose(true) once. IsDisposed is set only after that call returns, so
        /// if it throws, a later call tries again.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;

            Dispose(true);

            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {}

        #endregion

    }
}
