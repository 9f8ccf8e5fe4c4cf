/*
 * Animates an indeterminate progress stripe: a timer advances a step counter and repaints, and
 * OnPaint draws a quarter-width block placed by the counter, only while the timer runs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// A stripe with a block running across it while work of unknown length goes on.
    /// </summary>
    public class BusyStripe : Control
    {
        private readonly Timer _timer = new Timer();
        private int _position;

        public int UpdatesPerSecond { get; set; }

        public BusyStripe()
        {
            UpdatesPerSecond = 25;
            DoubleBuffered = true;
            _timer.Tick += delegate
            {
                _position = (_position + 1) % UpdatesPerSecond;
                Invalidate();
            };
        }

        public void StartReportProgress()
        {
            // At the default 25 this is 40 ms; zero UpdatesPerSecond divides by zero.
            _timer.Interval = 1000 / UpdatesPerSecond;
            _timer.Start();
        }

        public void StopReportProgress()
        {
            _timer.Stop();
            _position = 0;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            // With Width 200 the block is 50 wide at x = 250*p/25 - 50, from -50 at p 0 to 190 at
            // p 24, so it enters from the left.
            if (_timer.Enabled)
                using (Brush brush = new SolidBrush(ForeColor))
                    e.Graphics.FillRectangle(brush, (Width + Width / 4) * _position / UpdatesPerSecond - Width / 4, 0, Width / 4, Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
