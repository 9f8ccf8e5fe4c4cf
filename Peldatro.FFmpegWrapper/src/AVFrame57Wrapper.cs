/*
 * Owns one unmanaged FFmpeg 57 frame from construction to disposal. The constructor allocates the
 * frame with its own plane buffers and remembers their pointers. Fill swaps caller memory into the
 * planes and sets the timestamp, and may be called any number of times. Dispose puts the
 * remembered pointers back before freeing the frame.
 */
using System;
using System.Runtime.ExceptionServices;

using System.Security;



using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public unsafe class AVFrame57Wrapper : CheckDisposable   

    {
        

        private FFmpeg57.AVFrame* frame = (FFmpeg57.AVFrame*)IntPtr.Zero;
        public FFmpeg57.AVFrame* Frame { get {return frame;} }

        /// <summary>
        /// Plane pointers from the constructor's allocation, kept so Dispose can hand the frame its
        /// own buffers back.
        /// </summary>
        private byte*[] frameNativeData = null;
        
        public int[] Stride { get { return frame->LinesizeAsArray; } }


        public AVFrame57Wrapper (CommonPixelFormat pixelFormat,int width,int height)
        {
            frame = FFmpeg57.av_frame_alloc();
            frame->format = (int)pixelFormat.ToFFmpeg57PixelFormat();
            frame->width = width;
            frame->height = height;
            FFmpeg57.av_frame_make_writable(frame);
            FFmpeg57.av_frame_get_buffer(frame, 32);
            frameNativeData = frame->DataAsArray;
        }

        public void Fill(IntPtr[] encodedData,long pts)
        {            
            byte*[] frameData = new byte*[this.frameNativeData.Length];
            for (int i = 0; i < frameData.Length; i++)
            {
                // Planes past the end of the caller's array keep the frame's own buffers; e.g. two
                // pointers for a three-plane format leave plane 2 unchanged.
                frameData[i] = i < encodedData.Length ? (byte*)encodedData[i] : this.frameNativeData[i];
            }
            frame->DataAsArray = frameData;       
            frame->pts = pts;
        }

        #region dispose
        [HandleProcessCorruptedStateExceptions] // ругается на pin_ptr
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            lock (base.InternalDisposeLockObject)
            {
                if (frame != (FFmpeg57.AVFrame*)IntPtr.Zero)
                {
                    // Puts the frame's own plane pointers back before it is freed, so the frame no
                    // longer refers to memory given to Fill.
                    if (this.frameNativeData != null)this.frame->DataAsArray = this.frameNativeData;
                    try
                    {
                        fixed (FFmpeg57.AVFrame** framePtr = &frame)
                        {
                            FFmpeg57.av_frame_free(framePtr);
                        }
                    }
                    finally
                    {
                        frame = (FFmpeg57.AVFrame*)IntPtr.Zero;
                    }
                }
            }
        }
        #endregion 

    }
}
