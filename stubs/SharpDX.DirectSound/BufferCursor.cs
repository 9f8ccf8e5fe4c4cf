// Stand-in for the sound card's clock behind SharpDX.DirectSound buffers (DirectSound on Windows):
// a cursor that moves through a circular buffer at the format's byte rate in real time and signals
// each notification position as it passes it.
using System;
using System.Diagnostics;
using System.Threading;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    internal sealed class BufferCursor : IDisposable
    {
        private readonly int length;
        private readonly int blockAlign;
        private readonly double bytesPerSecond;
        private readonly Stopwatch clock = new Stopwatch();
        private long consumedBefore;
        private long limit = long.MaxValue;
        private long notified;
        private NotificationPosition[] positions = new NotificationPosition[0];
        private Thread thread;
        private volatile bool disposed;

        public BufferCursor(WaveFormat format, int length)
        {
            this.length = length;
            blockAlign = Math.Max(1, format.BlockAlign);
            bytesPerSecond = format.AverageBytesPerSecond;
        }

        public int Length => length;

        /// <summary>Bytes the card has taken since the buffer was made, whole blocks only.</summary>
        private long Consumed
        {
            get
            {
                long run = (long)(clock.Elapsed.TotalSeconds * bytesPerSecond) / blockAlign * blockAlign;
                return Math.Min(consumedBefore + run, limit);
            }
        }

        public bool IsRunning { get { lock (this) return clock.IsRunning && Consumed < limit; } }

        public int Position { get { lock (this) return (int)(Consumed % length); } }

        /// <summary>Write cursor: the card has already fetched about 10 ms past the play cursor.</summary>
        public int Ahead => Math.Max(blockAlign, (int)(bytesPerSecond / 100) / blockAlign * blockAlign);

        public void SetNotificationPositions(NotificationPosition[] notificationPositions)
        {
            lock (this) positions = (NotificationPosition[])notificationPositions.Clone();
        }

        public void Start(bool looping)
        {
            lock (this)
            {
                // A one-shot run stops at the end of the buffer.
                limit = looping ? long.MaxValue : consumedBefore - consumedBefore % length + length;
                clock.Start();
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "DirectSound stand-in cursor" };
                    thread.Start();
                }
            }
        }

        public void Stop()
        {
            lock (this)
            {
                consumedBefore = Consumed;
                clock.Reset();
            }
            Notify();
        }

        private void Run()
        {
            while (!disposed)
            {
                Thread.Sleep(5);
                Notify();
            }
        }

        /// <summary>Signals every position whose byte was played since the last call.</summary>
        private void Notify()
        {
            NotificationPosition[] current;
            long from, to;
            lock (this)
            {
                current = positions;
                from = notified;
                to = notified = Consumed;
            }
            foreach (NotificationPosition p in current)
            {
                if (FloorDiv(to - 1 - p.Offset, length) > FloorDiv(from - 1 - p.Offset, length))
                {
                    try { (p.WaitHandle as EventWaitHandle)?.Set(); }
                    catch (ObjectDisposedException) { }
                }
            }
        }

        private static long FloorDiv(long a, long b) => a >= 0 ? a / b : -((-a + b - 1) / b);

        public void Dispose()
        {
            disposed = true;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }
    }
}
