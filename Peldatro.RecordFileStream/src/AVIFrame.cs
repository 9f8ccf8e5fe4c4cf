/*
 * AVIFrame lets a frame be written as an AVI data chunk. Each Fill overload records the frame's
 * type, length and stream position, then builds a DataCHUNK header from the type and length. Chunk
 * joins that header with the payload and pads the result to an even size. Fill must be called
 * before Chunk, or Chunk returns null.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using VideoSource;
using Peldatro.AudioVideoFormats;
using DirectShowLib;
using Peldatro.CameraStream;

namespace Peldatro.RecordFileStream
{
    public class AVIFrame : RawFrame
    {
        private DataCHUNK dataChunk = null;

        public byte[] Chunk
        {
            get
            {
                if (dataChunk == null || Length < 0)
                    return null;

                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] bufferChunk = dataChunk.ToByteArray();
                    ms.Write(bufferChunk, 0, bufferChunk.Length);
                    // The unmanaged buffer is read only when it exists and the managed array is
                    // not flagged as current; otherwise Content is written.
                    if (ContentPtr != IntPtr.Zero && isByteArrValid == false)
                    {
                        bufferChunk = new Byte[Length];
                        Marshal.Copy(ContentPtr, bufferChunk, 0, Length);
                        ms.Write(bufferChunk, 0, bufferChunk.Length);
                    }
                    else
                        ms.Write(Content, 0, Length);
                    // An odd payload gets one zero pad byte, so a 5-byte frame produces 6 bytes
                    // after the header.
                    if ((Length & 1) == 1)
                        ms.WriteByte(0);

                    return ms.ToArray();
                }
            }
        }

        public void Fill(IntPtr content_ptr, int content_length, FrameType type, DateTime time, FrameStream frameStream, int full_length = 0, long streamPosition = 0)
        {
            base.Fill(content_ptr, content_length, type, time, frameStream, full_length);
            // Set after the base call, because its FillFrameStreamParams overwrites StreamPosition
            // with the value from frameStream.
            this.StreamPosition = streamPosition;

            this.dataChunk = new DataCHUNK(type, content_length);
        }

        /// <summary>
        /// Sets only metadata and length and copies no data, so Chunk later writes whatever
        /// ContentPtr or Content already holds.
        /// </summary>
        public void Fill(int contentLength, FrameType type, DateTime time, FrameStream frameStream, long streamPosition)
        {
            // Checked again inside the lock, because disposal can happen between this check and
            // taking the lock.
            if ((bool)isDisposed)
                throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    throw new ObjectDisposedException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                this.Type = type;
                this.frameTime = time;

                this.length = contentLength;
                FillFrameStreamParams(frameStream);
                // Placed after FillFrameStreamParams so the caller's position wins over the one
                // taken from frameStream.
                this.StreamPosition = streamPosition;

                this.dataChunk = new DataCHUNK(type, contentLength);
            }
        }

        public override void Fill(byte[] content, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int contentLength = -1, int contentOffset = 0)
        {
            base.Fill(content, frameStream, streamPosition, frameType, frameTime, contentLength, contentOffset);
            this.isByteArrValid = true;
            // Sized from Length, the amount of frame data actually taken from the array.
            this.dataChunk = new DataCHUNK(type, Length);
        }
    }
}
