// Stand-in for SharpDX.DirectSound.SecondarySoundBuffer (a DirectSound playback buffer): a circular
// buffer the card reads at the format's byte rate; it reports its play and write cursors and
// signals its notification positions as the play cursor passes them.
using System;
using System.Threading;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    [Flags]
    public enum BufferFlags
    {
        ControlPositionNotify = 0x100,
        ControlVolume = 0x80,
        GlobalFocus = 0x8000,
        GetCurrentPosition2 = 0x10000,
    }

    [Flags]
    public enum BufferStatus
    {
        Playing = 1,
        BufferLost = 2,
        Looping = 4,
    }

    [Flags]
    public enum PlayFlags
    {
        Looping = 1,
    }

    [Flags]
    public enum LockFlags
    {
        None = 0,
    }

    public struct NotificationPosition
    {
        public int Offset { get; set; }
        public WaitHandle WaitHandle { get; set; }
    }

    public class SoundBufferDescription
    {
        public BufferFlags Flags { get; set; }
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
    }

    public struct BufferCapabilities
    {
        public int BufferBytes { get; set; }
    }

    public class SecondarySoundBuffer : IDisposable
    {
        private readonly byte[] data;
        private readonly BufferCursor cursor;
        private bool looping;

        public SecondarySoundBuffer(DirectSound dSound, SoundBufferDescription description)
        {
            data = new byte[description.BufferBytes];
            cursor = new BufferCursor(description.Format, description.BufferBytes);
        }

        /// <summary>Attenuation in hundredths of a decibel (-10000..0).</summary>
        public int Volume { get; set; }

        public int Status => cursor.IsRunning ? (int)(BufferStatus.Playing | (looping ? BufferStatus.Looping : 0)) : 0;

        public BufferCapabilities Capabilities => new BufferCapabilities { BufferBytes = data.Length };

        public void SetNotificationPositions(NotificationPosition[] positions) => cursor.SetNotificationPositions(positions);

        public void Play(int priority, PlayFlags flags)
        {
            looping = flags.HasFlag(PlayFlags.Looping);
            cursor.Start(looping);
        }

        public void Stop() => cursor.Stop();

        /// <summary>The buffer's memory is never taken away here, so there is nothing to restore.</summary>
        public void Restore() { }

        public void GetCurrentPosition(out int playPosition, out int writePosition)
        {
            playPosition = cursor.Position;
            writePosition = cursor.IsRunning ? (playPosition + cursor.Ahead) % data.Length : playPosition;
        }

        /// <summary>Copies the samples in at bufferOffset, wrapping round the end of the buffer.</summary>
        public void Write<T>(T[] source, int bufferOffset, LockFlags flags) where T : struct
        {
            int count = Buffer.ByteLength(source);
            lock (data)
            {
                int first = Math.Min(count, data.Length - bufferOffset);
                Buffer.BlockCopy(source, 0, data, bufferOffset, first);
                Buffer.BlockCopy(source, first, data, 0, count - first);
            }
        }

        public void Dispose() => cursor.Dispose();
    }
}
