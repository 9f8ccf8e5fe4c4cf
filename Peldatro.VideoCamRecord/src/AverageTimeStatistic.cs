/*
 * Keeps a sliding window of the newest intervals together with their running sum, so averaging
 * needs no loop. Every method locks the same object, so calls from different threads do not
 * interleave.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Средний интервал (мс) между последними отметками времени, например между приходами
    /// видеокадров. Усредняются не больше sampleCount последних интервалов.
    /// </summary>
    public class AverageTimeStatistic
    {
        private readonly int sampleCount;
        private readonly Queue<double> intervals;
        private DateTime lastTime;
        /// <summary>
        /// Always equals the sum of the queued intervals once UpdateInformation returns.
        /// </summary>
        private double sum;
        private readonly object syncRoot = new object();

        public AverageTimeStatistic(int sampleCount)
        {
            if (sampleCount <= 0)
                throw new ArgumentOutOfRangeException("sampleCount");
            this.sampleCount = sampleCount;
            intervals = new Queue<double>(sampleCount);
            // MinValue marks that no previous time exists yet. Clear restores this marker.
            lastTime = DateTime.MinValue;
        }

        /// <summary>
        /// Отмечает очередное событие.
        /// </summary>
        public void UpdateInformation(DateTime time)
        {
            lock (syncRoot)
            {
                // Первая отметка только запоминается; время назад не считается интервалом.
                if (lastTime != DateTime.MinValue && time >= lastTime)
                {
                    // Equal times count as a zero interval.
                    double interval = (time - lastTime).TotalMilliseconds;
                    intervals.Enqueue(interval);
                    sum += interval;
                    // With sampleCount 3 and queued intervals 40, 40, 40, the sum is 120. Adding
                    // 100 makes it 220 with four items, and dequeuing 40 leaves 180 over three, an
                    // average of 60.
                    if (intervals.Count > sampleCount)
                        sum -= intervals.Dequeue();
                }
                // Updated even when time went backward, so the next interval is measured from that
                // earlier time.
                lastTime = time;
            }
        }

        public bool HasInformation()
        {
            lock (syncRoot)
                return intervals.Count > 0;
        }

        /// <summary>
        /// Средний интервал в миллисекундах.
        /// </summary>
        public double GetInformation()
        {
            lock (syncRoot)
            {
                // At least two non-decreasing marks are needed first, so callers should check
                // HasInformation.
                if (intervals.Count == 0)
                    throw new InvalidOperationException();
                return sum / intervals.Count;
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                intervals.Clear();
                sum = 0;
                lastTime = DateTime.MinValue;
            }
        }
    }
}
