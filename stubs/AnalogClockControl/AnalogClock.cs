// Stands in for AnalogClockControl.AnalogClock (outside library): a dial with hour, minute and second hands
// showing the local time, redrawn every second.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AnalogClockControl
{
    public class AnalogClock : Control
    {
        private readonly Timer timer = new Timer { Interval = 1000 };

        public AnalogClock()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            timer.Tick += (s, e) => Invalidate();
            timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float r = Math.Min(Width, Height) / 2f - 2;
            if (r <= 0)
                return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TranslateTransform(Width / 2f, Height / 2f);
            using (var pen = new Pen(ForeColor, 2))
            {
                g.DrawEllipse(pen, -r, -r, 2 * r, 2 * r);
                for (int i = 0; i < 12; i++)
                {
                    double a = i * Math.PI / 6;
                    g.DrawLine(pen, (float)(Math.Sin(a) * r * 0.85), (float)(-Math.Cos(a) * r * 0.85), (float)(Math.Sin(a) * r), (float)(-Math.Cos(a) * r));
                }
                DateTime now = DateTime.Now;
                DrawHand(g, pen, (now.Hour % 12 + now.Minute / 60.0) / 12, r * 0.5f, 3);
                DrawHand(g, pen, (now.Minute + now.Second / 60.0) / 60, r * 0.75f, 2);
                DrawHand(g, Pens.Red, now.Second / 60.0, r * 0.9f, 1);
            }
        }

        private static void DrawHand(Graphics g, Pen pen, double turn, float length, float width)
        {
            double a = turn * 2 * Math.PI;
            using (var p = new Pen(pen.Color, width))
                g.DrawLine(p, 0, 0, (float)(Math.Sin(a) * length), (float)(-Math.Cos(a) * length));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
