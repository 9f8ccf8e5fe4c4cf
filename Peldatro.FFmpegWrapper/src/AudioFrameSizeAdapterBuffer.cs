/*
 * Collects audio bytes that arrive in chunks of any length and returns them in blocks of exactly
 * FrameSize bytes, either as a managed array or copied into one unmanaged block allocated at
 * construction. Callers append with AddFrame, then call an Extract method until it returns null or
 * IntPtr.Zero; any tail shorter than a frame stays queued for the next round.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Peldatro.FFmpegWrapper
{
    public class AudioFrameSizeAdapterBuffer: CheckDisposable
    {
        /// <summary>
        /// Reused by every ExtractFrame call, so the returned array is overwritten by the next
        /// extraction and must be copied if the caller keeps it.
        /// </summary>
        private byte[] frameBuf;
        private byte[] buffer = new byte[0];
        /// <summary>
        /// Reused the same way by ExtractFramePtr; the pointer is freed in Dispose and must not be
        /// used afterwards.
        /// </summary>
        private IntPtr framePtr;

        public int FrameSize
        {
            get;
            private set;
        }

        public AudioFrameSizeAdapterBuffer(int frameSize)
        {
            if(frameSize <= 0)
                throw new ArgumentInvalidException("frameSize");

            this.FrameSize = frameSize;
            this.frameBuf = new byte[this.FrameSize];
            this.framePtr = Marshal.AllocHGlobal(this.FrameSize);
        }

        public void AddFrame(byte[] frame, int size, int offset = 0)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            if (size < 0)
                throw new ArgumentInvalidException("size");

            if (offset < 0)
                throw new ArgumentInvalidException("offset");

            if (offset + size > frame.Length)
                throw new ArgumentInvalidException("offset + size");

            // Grows the queue and appends at its tail; a size of 0 is accepted here, while the
            // pointer overload rejects it.
            Array.Resize(ref this.buffer, this.buffer.Length + size);
            Buffer.BlockCopy(frame, offset, this.buffer, this.buffer.Length - size, size);
        }

        public void AddFrame(IntPtr frame, int size)
        {
            if (frame == IntPtr.Zero)
                throw new ArgumentNullException("frame");

            if (size <= 0)
                throw new ArgumentInvalidException("size");

            Array.Resize(ref this.buffer, this.buffer.Length + size);
            Marshal.Copy(frame, this.buffer, this.buffer.Length - size, size); //копирование из неуправляемой памяти в массив управляемой памяти
        }

        public byte[] ExtractFrame()
        {
            if (this.buffer.Length < this.FrameSize)
                return null;

            Buffer.BlockCopy(this.buffer, 0, this.frameBuf, 0, this.FrameSize);
            // With FrameSize 160 and 200 queued bytes, the first 160 are returned and the other 40
            // become the new queue.
            this.buffer = this.buffer.Skip(this.FrameSize).ToArray();

            return this.frameBuf;
        }

        public IntPtr ExtractFramePtr()
        {
            if (this.buffer.Length < this.FrameSize)
                return IntPtr.Zero;

            Marshal.Copy(this.buffer, 0, this.framePtr, this.FrameSize); //копирование из массива управляемой памяти в неуправляемую память
            this.buffer = this.buffer.Skip(this.FrameSize).ToArray();

            return this.framePtr;
        }

        protected override void Dispose(bool disposing)
        {
            Marshal.FreeHGlobal(this.framePtr);      //освобождение памяти, выделенной под буфер
            this.framePtr = IntPtr.Zero;

            if (disposing)
            {
                this.buffer = null;
                this.frameBuf = null;
            }
        }
    }
}
