// Stand-in for SharpDX.DirectSound.CaptureBuffer (a DirectSound capture buffer): with no
// microphone here it fills with silence at the format's byte rate and signals its notification
// positions as the capture cursor passes them.
using System;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    public class CaptureBufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
    }

    public class CaptureBuffer : IDisposable
    {
        private readonly byte[] data;
        private readonly BufferCursor cursor;

        public CaptureBuffer(DirectSoundCapture capture, CaptureBufferDescription description)
        {
            data = new byte[description.BufferBytes];
            // 8-bit PCM is unsigned, so its silence is the middle value.
            if (description.Format.BitsPerSample == 8)
                for (int i = 0; i < data.Length; i++) data[i] = 0x80;
            cursor = new BufferCursor(description.Format, description.BufferBytes);
        }

        public void SetNotificationPositions(NotificationPosition[] positions) => cursor.SetNotificationPositions(positions);

        public void Start(bool looping) => cursor.Start(looping);

        public void Stop() => cursor.Stop();

        /// <summary>Copies count elements from bufferOffset (in bytes), wrapping round the end of the buffer.</summary>
        public void Read<T>(T[] target, int startIndex, int count, int bufferOffset, LockFlags flags) where T : struct
        {
            int size = Buffer.ByteLength(target) / target.Length;
            int bytes = count * size;
            int first = Math.Min(bytes, data.Length - bufferOffset);
            Buffer.BlockCopy(data, bufferOffset, target, startIndex * size, first);
            Buffer.BlockCopy(data, 0, target, startIndex * size + first, bytes - first);
        }

        public void Dispose() => cursor.Dispose();
    }
}
