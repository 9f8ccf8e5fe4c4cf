/*
 * Wraps a SharpAvi video stream together with the pass-through encoder it was created with, so
 * that already-compressed frames can be written. A null wrapped stream makes every member return a
 * default or do nothing. Writing a frame takes two steps. First a descriptor holding the frame's
 * length and key flag is queued on the encoder. Then the bytes go to the stream, and the encoder's
 * EncodeFrame dequeues that descriptor to decide how many bytes to copy and whether the frame is a
 * key frame. The pointer overload first copies unmanaged bytes into a reusable buffer, and the
 * asynchronous members throw NotSupportedException.
 */
using System;
using System.Linq;
using SharpAvi;
using SharpAvi.Output;
using System.Runtime.InteropServices;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Класс видеопотока, расширенный для доступа к некоторым параметрам.
    /// </summary>
    public class ExtAviVideoStream : IExtAviVideoStream
    {
        /// <summary>
        /// May be null. Every member checks it and falls back to a default value or to doing
        /// nothing.
        /// </summary>
        private IAviVideoStream videoStream;
        /// <summary>
        /// This is the same encoder instance the stream encodes with, which is how descriptors
        /// queued here reach its EncodeFrame.
        /// </summary>
        private WithoutTransformationVideoEncoder videoEncoder;
        /// <summary>
        /// Scratch buffer for the pointer overload. It grows to the largest frame seen and never
        /// shrinks, so it can be longer than the current frame; that is why frameLength, not
        /// buffer.Length, is passed on.
        /// </summary>
        private byte[] buffer;
        /// <inheritdoc cref="IAviVideoStream.FramesWritten" />
        public int FramesWritten => videoStream == null ? 0 : videoStream.FramesWritten;
        /// <inheritdoc cref="IAviStream.Index" />
        public int Index => videoStream == null ? -1 : videoStream.Index;
        /// <inheritdoc cref="IAviStream.Name" />
        public string Name { get => videoStream == null ? "" : videoStream.Name; set { if (videoStream != null) videoStream.Name = value; } }
        /// <inheritdoc cref="IAviVideoStream.Width" />
        public int Width { get => videoStream == null ? 0 : videoStream.Width; set { if (videoStream != null) videoStream.Width = value; } }
        /// <inheritdoc cref="IAviVideoStream.Height" />
        public int Height { get => videoStream == null ? 0 : videoStream.Height; set { if (videoStream != null) videoStream.Height = value; } }
        /// <inheritdoc cref="IAviVideoStream.BitsPerPixel" />
        public BitsPerPixel BitsPerPixel { get => videoStream == null ? BitsPerPixel.Bpp8 : videoStream.BitsPerPixel; set { if (videoStream != null) videoStream.BitsPerPixel = value; } }
        /// <inheritdoc cref="IAviVideoStream.Codec" />
        public FourCC Codec { get => videoStream == null ? (FourCC)(string)null : videoStream.Codec; set { if (videoStream != null) videoStream.Codec = value; } }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="videoStream">Экземпляр класса видеопотока.</param>
        /// <param name="videoEncoder">Видеокодек потока.</param>
        public ExtAviVideoStream(IAviVideoStream videoStream, WithoutTransformationVideoEncoder videoEncoder)
        {
            // Neither argument is checked. If either one is null, the byte-array WriteFrame writes
            // nothing.
            this.videoStream = videoStream;
            this.videoEncoder = videoEncoder;
        }
        /// <inheritdoc cref="IExtAviVideoStream.WriteFrame(nint, int)"/>
        public void WriteFrame(nint framePtr, int frameLength, bool isKeyFrame = true, int count = 1)
        {
            // Reallocates only when the buffer is missing or too small. For example, frames of
            // 5000, then 3000, then 8000 bytes allocate twice, and the 5000-byte buffer is reused
            // for the 3000-byte frame.
            if (buffer == null || buffer.Length < frameLength)
            {
                buffer = new byte[frameLength];
            }
            // framePtr must point to at least frameLength readable bytes.
            Marshal.Copy(framePtr, buffer, 0, frameLength);
            // The copied frame starts at index 0 of the buffer.
            WriteFrame(buffer, frameLength, 0, isKeyFrame, count);
        }

        /// <summary>
        /// One-byte payload written for every padding frame; only its length matters here.
        /// </summary>
        private byte[] dummyBuffer = new byte[1];
        /// <inheritdoc cref="IExtAviVideoStream.WriteFrame(byte[], int, int)"/>
        public void WriteFrame(byte[] frameData, int frameLength, int startIndex = 0, bool isKeyFrame = true, int count = 1)
        {
            // Both are required, because writing without first queueing a descriptor would leave
            // EncodeFrame with nothing to dequeue.
            if (videoStream != null && videoEncoder != null)
            {
                // count is the number of frame slots this call fills, and all but the last are
                // padding. For example, count 3 gives 2 padding frames and then the real frame,
                // while count 0 or a negative count is treated as 1 and gives no padding.
                int zeroFrames = Math.Max(count, 1) - 1;
                if (zeroFrames > 0)
                {
                    for (int i = 0; i < zeroFrames; i++)
                    {
                        // Each padding frame is a 1-byte non-key frame, and its descriptor is
                        // queued first so the encoder copies exactly that one byte.
                        videoEncoder.AddFrameDescriptor(dummyBuffer.Length, false);
                        WriteFrame(false, dummyBuffer, 0, dummyBuffer.Length);
                    }
                }
                // Queued immediately before the write so that, in the encoder's first-in-first-out
                // queue, this descriptor pairs with this frame's bytes.
                videoEncoder.AddFrameDescriptor(frameLength, isKeyFrame);
                WriteFrame(isKeyFrame, frameData, startIndex, frameLength);
            }
        }
        /// <inheritdoc cref="IAviVideoStream.WriteFrame(bool, byte[], int, int)" path="/*[not(self::exception)]"/>
        public void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int length)
        {
            if (videoStream != null)
            {
                // A caller that uses this overload directly must queue a descriptor on the encoder
                // first; otherwise EncodeFrame finds none and encodes 0 bytes.
                videoStream.WriteFrame(isKeyFrame, frameData, startIndex, length);
            }
        }
        /// <inheritdoc cref="IAviVideoStream.BeginWriteFrame(bool, byte[], int, int, AsyncCallback, object)"/>
        public IAsyncResult BeginWriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int length, AsyncCallback userCallback, object stateObject)
        {
            // Only the synchronous write overloads are offered.
            throw new NotSupportedException();
        }
        /// <inheritdoc cref="IAviVideoStream.EndWriteFrame(IAsyncResult)" />
        public void EndWriteFrame(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }
    }
}
