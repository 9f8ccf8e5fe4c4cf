/*
 * Throttles updates to a ProgressBar: the cached Minimum, Maximum and Value are compared before
 * anything is sent to the bar, and Value changes are pushed only at the range ends or when enough
 * time has passed since the last push. Every push goes through InvokeIfRequired. When UseAnimation
 * is false, values go through SetProgressNoAnimation instead of ProgressBar.Value.
 */
using System;
using System.Windows.Forms;

namespace VisualComponents
{
    /// <summary>
    /// Wraps a standard <see cref="ProgressBar"/> to spare it from an excessive number of updates.
    /// </summary>
    public class ProgressBarUpdater
    {
        /// <summary>
        /// This is the minimum gap in milliseconds between pushes of intermediate values. The check
        /// is strict, so with 10 a change made exactly 10 ms after the last push is still dropped.
        /// </summary>
        private int updateInterval;

        public const int DefaultUpdateInterval = 10;

        /// <summary>
        /// Seeds the cache from the bar's current state, so the first setter comparisons match what
        /// the bar shows.
        /// </summary>
        public ProgressBarUpdater(ProgressBar progressBar, int updateInterval = DefaultUpdateInterval, bool useAnimation = false)
        {
            ProgressBar = progressBar;
            this.updateInterval = updateInterval;
            this.UseAnimation = useAnimation;
            progressBar.InvokeIfRequired((MethodInvoker)(() =>
                                      {
                                          maximum = progressBar.Maximum;
                                          minimum = progressBar.Minimum;
                                          value = progressBar.Value;
                                      }));
        }

        public ProgressBar ProgressBar { get; private set; }

        public bool UseAnimation { get; private set; }

        public int Maximum
        {
            get { return maximum; }
            set
            {
                if (value != maximum)
                {
                    ProgressBar.InvokeIfRequired((MethodInvoker)(() => { ProgressBar.Maximum = value; }));
                    maximum = value;
                }
            }
        }

        public int Minimum
        {
            get { return minimum; }
            set
            {
                if (value != minimum)
                {
                    ProgressBar.InvokeIfRequired((MethodInvoker)(() => { ProgressBar.Minimum = value; }));
                    minimum = value;
                }
            }
        }

        private int maximum;

        private int minimum;

        /// <summary>
        /// This starts at the default DateTime, so the first change to Value is always pushed.
        /// </summary>
        private DateTime lastUpdateTime;

        private int value;

        public int Value
        {
            get { return value; }
            set
            {
                if (value != this.value)
                {
                    var now = DateTime.UtcNow;
                    // The range ends skip the throttle, so start and finish always reach the bar.
                    // With interval 10: 30 is pushed at t=0, 40 at t=5 is dropped and Value still
                    // reads 30, and 50 at t=12 is pushed.
                    if (value == minimum || value == maximum || (now - lastUpdateTime).TotalMilliseconds > updateInterval)
                    {
                        ProgressBar.InvokeIfRequired((MethodInvoker)(() => // Prevent animation
                                                      {
                                                          if (UseAnimation)
                                                          {
                                                              ProgressBar.Value = value;
                                                          }
                                                          else
                                                          {
                                                              ProgressBar.SetProgressNoAnimation(value);
                                                          }
                                                      }));
                        // The cache changes only on a push, so a dropped value is not remembered
                        // and setting it again later still counts as a change.
                        this.value = value;
                        lastUpdateTime = now;
                    }
                }
            }
        }
    }
}
