using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents.ShadowedComponents
{
	/// <summary>
	/// Gives controls of a form the focus glow of ShadowedContainer without wrapping them: each
	/// control whose type name (GetType().Name, e.g. "TextBox" or "IPTextBox") is in ControlsTypes
	/// gets, while the focus is in it, a ShadowSize-wide glow in ShadowColor painted around it on
	/// its parent.
	/// </summary>
	public class ShadowComponent : Component
	{
		private readonly HashSet<Control> parents = new HashSet<Control>();
		private readonly List<Control> shadowed = new List<Control>();

		public ShadowComponent(IContainer container)
		{
			container.Add(this);
		}

		public List<string> ControlsTypes { get; set; } = new List<string>();
		public Color ShadowColor { get; set; } = Color.Gold;
		public Size ShadowSize { get; set; } = new Size(2, 2);

		/// <summary>
		/// Call after InitializeComponent: finds the controls to shadow among all the form's controls.
		/// </summary>
		public void Initialize(Form form)
		{
			Attach(form.Controls);
		}

		private void Attach(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				if (!ControlsTypes.Contains(control.GetType().Name))
				{
					Attach(control.Controls);
					continue;
				}
				shadowed.Add(control);
				control.Enter += Control_FocusChanged;
				control.Leave += Control_FocusChanged;
				if (parents.Add(control.Parent))
					control.Parent.Paint += Parent_Paint;
			}
		}

		private Rectangle GlowBounds(Control control)
		{
			return Rectangle.Inflate(control.Bounds, ShadowSize.Width, ShadowSize.Height);
		}

		private void Control_FocusChanged(object sender, EventArgs e)
		{
			Control control = (Control)sender;
			control.Parent?.Invalidate(GlowBounds(control));
		}

		/// <summary>
		/// Two crossing rectangles and four corner ellipses, as ShadowedContainer draws them; the
		/// control itself covers the middle.
		/// </summary>
		private void Parent_Paint(object sender, PaintEventArgs e)
		{
			int w = ShadowSize.Width, h = ShadowSize.Height;
			using (Brush brush = new SolidBrush(ShadowColor))
				foreach (Control control in shadowed)
				{
					if (control.Parent != sender || !control.ContainsFocus || !control.Visible)
						continue;
					Rectangle r = GlowBounds(control);
					e.Graphics.FillRectangle(brush, r.X, r.Y + h, r.Width, r.Height - 2 * h);
					e.Graphics.FillRectangle(brush, r.X + w, r.Y, r.Width - 2 * w, r.Height);
					e.Graphics.FillEllipse(brush, r.X, r.Y, 2 * w, 2 * h);
					e.Graphics.FillEllipse(brush, r.Right - 2 * w - 1, r.Y, 2 * w, 2 * h);
					e.Graphics.FillEllipse(brush, r.X, r.Bottom - 2 * h - 1, 2 * w, 2 * h);
					e.Graphics.FillEllipse(brush, r.Right - 2 * w - 1, r.Bottom - 2 * h - 1, 2 * w, 2 * h);
				}
		}
	}
}
