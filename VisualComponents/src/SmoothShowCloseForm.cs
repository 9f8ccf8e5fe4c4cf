/*
 * Fades a form in after it is shown and out before it closes, using one Windows Forms timer whose
 * Tick handler moves Opacity by 0.1 in the direction set by isOpening. The first close request is
 * cancelled, the pending DialogResult is saved and a fade-out starts. When opacity reaches zero,
 * the handler calls Close again, and that close completes with the saved result. OnLoad saves
 * TopMost and keeps the form on top until the fade-in ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents
{
	/// <summary>
	/// Represents a base form with custom show and close behavior.
	/// </summary>
	public class SmoothShowCloseForm : Form
	{
		bool topMost;

		bool isCloseRequested;

		/// <summary>
		/// Result captured at the first close attempt and reapplied when the close completes.
		/// </summary>
		DialogResult dialogResult;

		volatile bool isOpening = true;

		Timer showCloseTimer = new Timer();

		int interval = 30;

		/// <summary>
		/// Gets or sets a form behaviour speed
		/// </summary>
		protected int Interval
		{
			get { return interval; }
			set
			{
				this.interval = value;
				this.showCloseTimer.Interval = this.interval;
			}
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="SmoothShowCloseForm"/>.
		/// </summary>
		public SmoothShowCloseForm()
		{
			DoubleBuffered = true;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			showCloseTimer.Interval = interval;
			showCloseTimer.Tick += showCloseTimer_Tick;
		}

		/// <inheritdoc />
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Activate();
			if (StartPosition == FormStartPosition.CenterParent && Owner != null)
			{
				System.Drawing.Point p = Owner.Location;
				Location = new System.Drawing.Point(p.X + Owner.Width / 2 - Width / 2, p.Y + Owner.Height / 2 - Height / 2);
			}
			// Starting at half opacity with 0.1 steps, the fade-in ends after about five ticks,
			// about 150 ms at the default 30 ms interval.
			Opacity = 0.5;
			showCloseTimer.Start();
		}
		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			topMost = TopMost;
			using (Graphics g = CreateGraphics())
			{
				if (g.DpiX != 96)
				{
					Font = new System.Drawing.Font(Font.FontFamily, Font.Size * 96 / g.DpiX, Font.Style, Font.Unit);
				}
				
			}
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = AutoScaleMode.None;
			Activate();
			TopMost = true;
		}

		/// <inheritdoc />
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			showCloseTimer.Stop();
			if (!isCloseRequested)
			{
				dialogResult = DialogResult;
				// Cancelling keeps the form visible while the timer fades it out.
				isCloseRequested = e.Cancel = true;
				isOpening = false;
				showCloseTimer.Start();
			}
			else if (showCloseTimer.Enabled)
				e.Cancel = true;
			else
			{
				base.OnFormClosing(e);
				DialogResult = dialogResult;
			}
		}

		private void showCloseTimer_Tick(object sender, EventArgs e)
		{
			if (isOpening)
			{
				if (Opacity < 1d)
					Opacity += 0.1d;
				else
				{
					isOpening = false;
					showCloseTimer.Stop();
					Activate();
					BringToFront();
					TopMost = topMost;
					Refresh();
					ShowInTaskbar = ShowInTaskbar;
				}
			}
			else
			{
				if (Opacity > 0d)
					Opacity -= 0.1d;
				else
				{
					// The timer is stopped before Close, so OnFormClosing reaches its final branch
					// and the form actually closes.
					showCloseTimer.Stop();
					Close();
				}

			}
		}

	}
}
