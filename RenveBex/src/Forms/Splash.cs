/*
 * Shows a borderless, centred startup window that stays out of the taskbar, with a background
 * image and a bottom label naming the program and its version, and closes it from a timer tick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenveBex.Forms
{
	/// <summary>
	/// Заставка при запуске: картинка, название и версия программы; закрывается сама
	/// </summary>
	public class Splash : Form
	{
		/// <summary>
		/// The interval is in milliseconds, so the window closes about two seconds after the
		/// constructor starts the timer.
		/// </summary>
		private readonly Timer closeTimer = new Timer { Interval = 2000 };

		public Splash()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			ClientSize = new Size(480, 300);
			BackColor = Color.FromArgb(44, 44, 44);
			BackgroundImage = OEMResources.Resources.PeldatroIPVSplash;
			BackgroundImageLayout = ImageLayout.Center;
			Controls.Add(new Label
			{
				Dock = DockStyle.Bottom,
				Height = 60,
				ForeColor = Color.White,
				BackColor = Color.Transparent,
				Font = new Font(Font.FontFamily, 14f),
				TextAlign = ContentAlignment.MiddleCenter,
				Text = OEMResources.Items.IPVisorName + " " + IPVAssemblyInfo.Version
			});
			// Stopping the timer first means Close runs on only one tick.
			closeTimer.Tick += delegate { closeTimer.Stop(); Close(); };
			closeTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				closeTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
