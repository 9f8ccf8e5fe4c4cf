using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents
{
	/// <summary>
	/// The panel a video view is drawn into (players render to its Handle). It draws a frame of
	/// BorderWidth in BorderColor and inside it an alarm frame of AlarmBorderWidth in
	/// AlarmBorderColor; statusText (the view's state, e.g. connecting or video lost) is written in
	/// the middle and BottomStatusText (the source) along the bottom edge at TextPanelLocation.
	/// </summary>
	public class VideoPanel : Panel
	{
		public enum TextPanelLocations
		{
			BottomMiddle,
			BottomRight
		}

		private string _statusText = "";
		private string _bottomStatusText = "";
		private Color _borderColor = Color.Gray;
		private Color _alarmBorderColor = Color.Red;
		private int _borderWidth;
		private int _alarmBorderWidth;

		public VideoPanel()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public string statusText
		{
			get { return _statusText; }
			set { _statusText = value ?? ""; Invalidate(); }
		}

		public string BottomStatusText
		{
			get { return _bottomStatusText; }
			set { _bottomStatusText = value ?? ""; Invalidate(); }
		}

		public Color BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; Invalidate(); }
		}

		public int BorderWidth
		{
			get { return _borderWidth; }
			set { _borderWidth = value; Invalidate(); }
		}

		public Color AlarmBorderColor
		{
			get { return _alarmBorderColor; }
			set { _alarmBorderColor = value; Invalidate(); }
		}

		public int AlarmBorderWidth
		{
			get { return _alarmBorderWidth; }
			set { _alarmBorderWidth = value; Invalidate(); }
		}

		/// <summary>Texts are written on a dark plate instead of straight on the picture.</summary>
		public bool StringInPanel { get; set; }

		/// <summary>Texts use the control's Font instead of a bold font sized to the panel.</summary>
		public bool UseControlFontForStatusText { get; set; }

		public TextPanelLocations TextPanelLocation { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle rect = ClientRectangle;
			DrawFrame(e.Graphics, ref rect, BorderColor, BorderWidth);
			DrawFrame(e.Graphics, ref rect, AlarmBorderColor, AlarmBorderWidth);
			if (_statusText.Length == 0 && _bottomStatusText.Length == 0)
				return;

			Font font = UseControlFontForStatusText ? Font
				: new Font(FontFamily.GenericSansSerif, Math.Max(8f, Math.Min(16f, rect.Height / 20f)), FontStyle.Bold);
			try
			{
				DrawText(e.Graphics, _statusText, font, rect, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
				var bottom = new StringFormat
				{
					Alignment = TextPanelLocation == TextPanelLocations.BottomRight ? StringAlignment.Far : StringAlignment.Center,
					LineAlignment = StringAlignment.Far
				};
				DrawText(e.Graphics, _bottomStatusText, font, rect, bottom);
			}
			finally
			{
				if (font != Font) font.Dispose();
			}
		}

		/// <summary>Draws a frame width pixels wide along the inside of rect and shrinks rect by it.</summary>
		private static void DrawFrame(Graphics g, ref Rectangle rect, Color color, int width)
		{
			if (width <= 0) return;
			using (var pen = new Pen(color))
				for (int i = 0; i < width; i++)
				{
					g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
					rect.Inflate(-1, -1);
				}
		}

		private void DrawText(Graphics g, string text, Font font, Rectangle rect, StringFormat format)
		{
			if (text.Length == 0) return;
			if (StringInPanel)
			{
				SizeF size = g.MeasureString(text, font, rect.Width, format);
				float x = format.Alignment == StringAlignment.Center ? rect.X + (rect.Width - size.Width) / 2
					: format.Alignment == StringAlignment.Far ? rect.Right - size.Width : rect.X;
				float y = format.LineAlignment == StringAlignment.Center ? rect.Y + (rect.Height - size.Height) / 2 : rect.Bottom - size.Height;
				using (var plate = new SolidBrush(Color.FromArgb(160, Color.Black)))
					g.FillRectangle(plate, x, y, size.Width, size.Height);
			}
			using (var brush = new SolidBrush(ForeColor))
				g.DrawString(text, font, brush, rect, format);
		}
	}
}
