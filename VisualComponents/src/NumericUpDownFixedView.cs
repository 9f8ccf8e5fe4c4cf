/*
 * A NumericUpDown that paints its own spin buttons and border and clamps its text to Minimum and
 * Maximum. The constructor hooks a Paint handler on the first child control, which is the
 * spin-button control, switches that control to user painting through reflection, and reads its
 * private pushed and mouseOver fields so the paint code can pick button states. Typed text is
 * normalised and clamped on each text change, and checked again on leave and on Enter key-up by
 * CheckValue.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Reflection;

namespace VisualComponents
{
	public class NumericUpDownFixedView : NumericUpDown
	{
		#region Fields
		private const int DefaultButtonsWidth = 16;

		[DefaultValue(NumericUpDownFixedType.WideAndTall)]
		public NumericUpDownFixedType ViewTypeUpDownButtons
		{
			get { return type; }
			// Refresh repaints at once so the button style change shows immediately.
			set
			{
				type = value;
				Refresh();
			}
		}
		NumericUpDownFixedType type = NumericUpDownFixedType.WideAndTall;

		/// <summary>
		/// Matches the field's initial value, so the designer serialises the colour only when it
		/// differs.
		/// </summary>
		[DefaultValue(typeof(Color), "171; 173; 179")]
		public Color BorderColor
		{
			get { return borderColor; }
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					Invalidate();
				}
			}
		}
		Color borderColor = Color.FromArgb(171, 173, 179);
		#endregion

		#region Functions
		public NumericUpDownFixedView()
			: base()
		{
			// Controls[0] is assumed to be the spin-button child; the state properties and the
			// paint handler read its fields and draw into it.
			Controls[0].Paint += new PaintEventHandler(upDownButtons_Paint);
			buttonPushedState = Controls[0].GetType().GetField("pushed",
				BindingFlags.NonPublic | BindingFlags.Instance);
			buttonMouseOverState = Controls[0].GetType().GetField("mouseOver",
				BindingFlags.NonPublic | BindingFlags.Instance);

			SetStyleReflected(Controls[0], ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer);
			//	ключи
			KeyPress += new KeyPressEventHandler(this_KeyPress);
			TextChanged += new EventHandler(NumericUpDownShadowed_TextChanged);

			Leave += this_Leave;
			KeyUp += this_KeyUp;
		}

		private void this_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				CheckValue();
		}

		private void this_Leave(object sender, EventArgs e)
		{
			CheckValue();
		}

		private void CheckValue()
		{
			decimal parsed = 0;
			// Above Maximum clamps to Maximum. Above Minimum takes the text. A value equal to or
			// below Minimum leaves Value unchanged. Unparsable text falls back to Minimum.
			if (decimal.TryParse(Text, out parsed))
			{
				if (parsed > Maximum)
				{
					Value = Maximum;
					Text = Maximum.ToString();
					return;
				}

				if (parsed > Minimum)
					Value = Convert.ToDecimal(Text);
			} else
			{
				Value = Minimum;
				Text = Minimum.ToString();
			}
		}


		void NumericUpDownShadowed_TextChanged(object sender, EventArgs e)
		{
			int parsed = 0;

			// Runs only once the text is at least as long as Minimum's text. For example, with
			// Minimum 10, a single typed digit is not yet processed.
			if (Text.Length >= Minimum.ToString().Length)
			{
				string text = Value.ToString();
				// Leading zeros are trimmed from Value's text unless the second character is the
				// decimal separator. "007" becomes "7", "0.5" is kept, and an all-zero string
				// becomes "0".
				if (text.Length > 1 && text.IndexOf("0") == 0 && text.Substring(1, 1) != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
				{
					text = text.TrimStart(new Char[] { '0' });

					if (text == "")
						text = "0";
					else if (text.Substring(0, 1) == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
						text = text.Insert(0, "0");
					Text = text;
				}

				// A decimal text such as "2.5" fails int parsing and leaves parsed at 0, so the
				// clamping below is skipped.
				int.TryParse(text, out parsed);

				if (parsed > Maximum)
				{
					Value = Maximum;
					Text = Maximum.ToString();
					return;
				}

				if (parsed > Minimum)
				{
					decimal currentValue = Convert.ToDecimal(Text);

					if (currentValue > Maximum)
					{
						Value = Maximum;
						return;
					}

					if (currentValue < Minimum)
					{
						Value = Minimum;
						return;
					}

					Value = currentValue;
				}
			}
		}

		private void this_KeyPress(object sender, KeyPressEventArgs e)
		{
			// A minus sign is dropped when the value is already negative.
			if (e.KeyChar == '-' && Value < decimal.Zero)
				e.Handled = true;
		}

		/// <summary>
		/// SetStyle is protected on Control, so it is invoked through reflection to change another
		/// control's styles; the flags are always switched on.
		/// </summary>
		public static void SetStyleReflected(Control control, ControlStyles flag)
		{
			control.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { flag, true });
		}
		#endregion

		#region State

		protected bool DownButtonPushed
		{
			// The reflected field holds which button is involved; the code treats 1 as the up
			// button and 2 as the down button, for both pushed and mouse-over.
			get { return (int)buttonPushedState.GetValue(Controls[0]) == 2; }
		}
		protected bool UpButtonPushed
		{
			get { return (int)buttonPushedState.GetValue(Controls[0]) == 1; }
		}
		protected bool DownButtonMouseOver
		{
			get { return (int)buttonMouseOverState.GetValue(Controls[0]) == 2; }
		}
		protected bool UpButtonMouseOver
		{
			get { return (int)buttonMouseOverState.GetValue(Controls[0]) == 1; }
		}
		FieldInfo buttonPushedState;
		FieldInfo buttonMouseOverState;

		#endregion

		#region EventHandlers

		private void upDownButtons_Paint(object sender, PaintEventArgs e)
		{
			// Standart leaves the default painting untouched.
			if (type == NumericUpDownFixedType.Standart) return;

			int arrowSize;
			arrowSize = ClientSize.Height / 2;

			if (Application.RenderWithVisualStyles)
			{
				VisualStyleRenderer vsStyle = new VisualStyleRenderer(UpButtonMouseOver ?
					VisualStyleElement.Spin.Up.Hot :
					VisualStyleElement.Spin.Up.Normal);

				if (type == NumericUpDownFixedType.FixedUpButton)
				{
					// In FixedUpButton mode only a dark grey line is drawn across the top, and
					// neither arrow is painted.
					e.Graphics.DrawLine(Pens.DarkGray, 1, 1, e.ClipRectangle.Width - 2, 1);
					return;
				}

				if (!Enabled)
					vsStyle.SetParameters((VisualStyleElement.Spin.Up.Disabled));
				else
					if (UpButtonPushed)
					vsStyle.SetParameters(VisualStyleElement.Spin.Up.Pressed);

				// Rectangles start at -1 and are slightly wider and taller than half the height,
				// so the themed parts cover the default edges; the down part starts one pixel
				// above the midpoint.
				vsStyle.DrawBackground(e.Graphics, new Rectangle(-1, -2, DefaultButtonsWidth + 3, arrowSize + 1));

				if (!Enabled)
					vsStyle.SetParameters((VisualStyleElement.Spin.Down.Disabled));
				else
					if (DownButtonPushed)
					vsStyle.SetParameters(VisualStyleElement.Spin.Down.Pressed);
				else
					vsStyle.SetParameters(DownButtonMouseOver ?
					  VisualStyleElement.Spin.Down.Hot : VisualStyleElement.Spin.Down.Normal);
				vsStyle.DrawBackground(e.Graphics, new Rectangle(-1,
				  arrowSize - 1, DefaultButtonsWidth + 3, arrowSize + 1));
			}
			else
			{
				// Without visual styles, FixedSingle borders draw flat buttons. Pushed takes
				// precedence over disabled, which shows as Inactive.
				ButtonState borderStyle = (ButtonState)
					(BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle ?
					ButtonState.Flat : ButtonState.Normal);

				ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(-1, -1, DefaultButtonsWidth + 2,
					arrowSize + 1), ScrollButton.Up,
					UpButtonPushed ? ButtonState.Pushed :
					Enabled ? borderStyle : ButtonState.Inactive);

				ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(-1, arrowSize,
					DefaultButtonsWidth + 2, arrowSize + 1), ScrollButton.Down,
					DownButtonPushed ? ButtonState.Pushed :
					Enabled ? borderStyle : ButtonState.Inactive);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Override the border color, since the base class doesn't let you change it.
			if (BorderStyle != BorderStyle.None)
			{
				using (Pen p = new Pen(this.BorderColor))
				{
					e.Graphics.DrawRectangle(p, this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
				}
			}
		}
		#endregion
	}
}
