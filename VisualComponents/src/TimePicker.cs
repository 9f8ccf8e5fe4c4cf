/*
 * Edits a DateTime through a panel holding two borderless boxes, hours and minutes, split by a
 * colon label, with the value held between MinValue and MaxValue. The two KeyPress handlers build
 * the text a keystroke would produce, clamp it (IsValidHours for hours, the bounds for minutes)
 * and write Value. Box_Leave re-parses a box when focus leaves it and rewrites both boxes. A
 * changed Value writes Text as "H:mm", and the Text setter splits that back into the boxes, so the
 * pair keeps the display in step. An hour of 24 appears when Value equals MaxValue and falls at
 * midnight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace VisualComponents
{
	public class TimePicker : TextBox
	{
		private Panel pMain;
		private TextBox txtbxHours;
		private TextBox txtbxMinutes;
		private Label lbDivider;
		private DateTime dateTime;
		private DateTime minDateTime;
		private DateTime maxDateTime;
		private System.ComponentModel.IContainer components;

		#region Конструкторы

		public TimePicker()
			: base()
		{
			// The range starts a thousand years past DateTime.MinValue and runs to
			// DateTime.MaxValue. The last constructor step assigns Value from it, which fills both
			// boxes through the Value setter.
			minDateTime = DateTime.MinValue.AddYears(1000);
			maxDateTime = DateTime.MaxValue;

			// Must run before the subscriptions below, which dereference the child controls it
			// creates.
			InitializeComponent();

			pMain.MouseClick += new MouseEventHandler(pMain_MouseClick);

			// Leaving a box triggers validation, and the focus events are routed to the outer
			// control so it reports one focus state for all three.
			txtbxHours.Leave += new EventHandler(Box_Leave);
			txtbxHours.GotFocus += new EventHandler(TimePicker_GotFocus);
			txtbxHours.LostFocus += new EventHandler(TimePicker_LostFocus);

			txtbxMinutes.Leave += new EventHandler(Box_Leave);
			txtbxMinutes.GotFocus += new EventHandler(TimePicker_GotFocus);
			txtbxMinutes.LostFocus += new EventHandler(TimePicker_LostFocus);

			Value = minDateTime;
		}

		#endregion

		#region Переопределённые свойства и методы

		/// <summary>
		/// The getter joins the boxes, so "9" and "05" give "9:05". The setter ignores design mode,
		/// expects "H:mm" form and splits on the colon; an empty or null value resets the boxes to
		/// "0" and "00".
		/// </summary>
		public override string Text
		{
			get
			{
				return txtbxHours.Text + ":" + txtbxMinutes.Text;
			}

			set
			{
				if (!DesignMode)
				{
					if (value != "" && value != null)
					{
						string[] parts = value.Split(new char[] { ':' });
						txtbxHours.Text = parts[0];
						txtbxMinutes.Text = parts[1];
					}
					else
					{
						txtbxHours.Text = "0";
						txtbxMinutes.Text = "00";
					}
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		public event EventHandler ValueChanged;
		/// <summary>
		/// Out-of-range assignments are dropped silently. The boxes are rewritten only when the
		/// value changes, but ValueChanged is raised for every in-range assignment.
		/// </summary>
		public DateTime Value
		{
			get
			{
				return dateTime;
			}
			set
			{
				if (value >= minDateTime && value <= maxDateTime)
				{
					if (dateTime != value)
					{
						this.dateTime = value;

						// When MaxValue is midnight of the day after MinValue and Value reaches
						// it, the boxes show "24:00" instead of "0:00".
						if (dateTime == maxDateTime)
							if (Value.ToString("H:mm") == "0:00")
							{
								this.Text = "24:00";
							}
							else
								this.Text = Value.ToString("H:mm");
						else
							this.Text = Value.ToString("H:mm");
					}

					if (ValueChanged != null)
						ValueChanged(this, new EventArgs());
				}
			}
		}

		public DateTime MinValue
		{
			get
			{
				return minDateTime;
			}

			// Value is pulled up first, checked against the old bounds, and only then is the new
			// minimum stored, provided it stays below MaxValue.
			set
			{
				if (Value < value)
					this.Value = value;

				if (value < maxDateTime)
				{
					if (minDateTime != value)
					{
						minDateTime = value;
					}
				}
			}
		}

		public DateTime MaxValue
		{
			get
			{
				return maxDateTime;
			}

			// If Value lies above the new maximum it falls back to MinValue, not to the new
			// maximum. The maximum is stored only when it stays above MinValue.
			set
			{
				if (Value > value)
					this.Value = MinValue;

				if (value > minDateTime)
				{
					if (maxDateTime != value)
					{
						maxDateTime = value;
					}
				}
			}
		}

		public override bool Focused
		{
			// TimePicker_LostFocus relies on this to raise LostFocus only once focus has left the
			// control and both boxes.
			get { return base.Focused || txtbxHours.Focused || txtbxMinutes.Focused; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Вспомогательные методы

		private int GetMaxHours()
		{
			// Gives 24 when the calendar dates of the bounds are at least one day apart, otherwise
			// 23. The single-digit hour check uses it as a cap.
			return ((maxDateTime.Date - minDateTime.Date) >= new TimeSpan(1, 0, 0, 0)) ? 24 : 23;
		}

		private int GetMinHours()
		{
			return minDateTime.TimeOfDay.Hours;
		}

		/// <summary>
		/// Clamps the hour to 0..24, builds a candidate time and writes an in-range hour back into
		/// txtbxHours. Non-numeric text returns false and writes MinValue's hour.
		/// </summary>
		private bool IsValidHours(string inString)
		{
			int hours = 0;
			if (int.TryParse(inString, out hours))
			{
				if (hours < 0) hours = 0;
				if (hours > 24) hours = 24;

				DateTime tempDateTime;

				// Hour 24 means midnight: the next day if dateTime shares MinValue's day number,
				// otherwise the start of dateTime's own day. The minutes are forced to "00".
				if (hours == 24)
				{
					if (dateTime.Day - minDateTime.Day == 0)
						tempDateTime = dateTime.Date.AddDays(1).AddSeconds(maxDateTime.Second);
					else
						tempDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, maxDateTime.Second);

					txtbxMinutes.Text = "00";
				}
				else
					tempDateTime = new DateTime(dateTime.Year, dateTime.Month, minDateTime.Day,
						hours, dateTime.Minute, dateTime.Second);

				// Example: with MinValue at 08:00, typing "05" gives a candidate below the
				// minimum, so the box becomes "8". A maximum at hour 0 is written as "24".
				if (tempDateTime < minDateTime)
				{
					txtbxHours.Text = minDateTime.Hour.ToString();
				}
				else if (tempDateTime > maxDateTime)
				{
					txtbxHours.Text = (maxDateTime.Hour == 0 ? "24" : maxDateTime.Hour.ToString());
				}
				else
				{
					txtbxHours.Text = hours.ToString();
				}

				return true;
			}
			else
			{
				txtbxHours.Text = minDateTime.Hour.ToString();
				return false;
			}
		}

		#endregion

		#region События

		protected override void OnGotFocus(EventArgs e)
		{
			// The outer TextBox takes focus only when tabbed or clicked into directly. The boxes'
			// own GotFocus also arrives here, but then base.Focused is false and only the event is
			// raised.
			if (base.Focused)
			{
				txtbxHours.Focus();
			}

			base.OnGotFocus(e);
		}

		//Событие, случающееся когда фокус выходит с одного из боксов
		//Суть: проверка текста, соответствие минимальному и максимальному значениям
		private void Box_Leave(object sender, EventArgs e)
		{
			TextBox box = (TextBox)sender;

			// Now is used only when the sender is neither box.
			DateTime newDateTime = DateTime.Now;

			if (box == txtbxHours)
			{
				int hour = 0;
				if (int.TryParse(txtbxHours.Text, out hour))
				{
					// "24" skips IsValidHours so it is not rewritten. Other text is clamped first,
					// then parsed again from the rewritten box. A 24 maps to hour 0 of dateTime's
					// day.
					if (txtbxHours.Text != "24")
						IsValidHours(txtbxHours.Text);
					hour = int.Parse(txtbxHours.Text);
					if (txtbxHours.Text != "24")
					{
						newDateTime = new DateTime(dateTime.Year, dateTime.Month, minDateTime.Day,
							hour, dateTime.Minute, dateTime.Second);
					}
					else
						newDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
							0, dateTime.Minute, dateTime.Second);
				}
				else
					newDateTime = minDateTime;
			}
			else if (box == txtbxMinutes)
			{
				int minute = 0;
				if (int.TryParse(txtbxMinutes.Text, out minute))
				{
					newDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
						dateTime.Hour, minute, dateTime.Second);
				}
				else
					newDateTime = minDateTime;
			}

			// A candidate outside the range snaps to the nearer bound before it is assigned.
			if (newDateTime > maxDateTime)
			{
				Value = maxDateTime;
			}
			else if (newDateTime < minDateTime)
			{
				Value = minDateTime;
			}
			else
				Value = newDateTime;

			// Both boxes are refreshed from the stored value; minutes are padded, so 5 becomes
			// "05".
			if (dateTime == maxDateTime)
				if (Value.ToString("H:mm") == "0:00")
				{
					this.Text = "24:00";
				}
				else
					txtbxHours.Text = dateTime.Hour.ToString();
			else
				txtbxHours.Text = dateTime.Hour.ToString();

			if (dateTime.Minute < 10)
				txtbxMinutes.Text = "0" + dateTime.Minute.ToString();
			else
				txtbxMinutes.Text = dateTime.Minute.ToString();
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			// WParam carries the virtual-key code. Key-up messages for the arrows are swallowed,
			// so only key-down moves the caret.
			int keyCode = (int)m.WParam;
			switch (keyCode)
			{
				case (int)Keys.Left: //Стрелка влево
					if (m.Msg == 257)//WM_KEYUP              = 0x0101 // key up                message
						return true;

					if (txtbxHours.Focused)
					{
						if (txtbxHours.SelectionStart > 0)
							txtbxHours.SelectionStart--;

						return true;
					}

					if (txtbxMinutes.Focused)
					{
						if (txtbxMinutes.SelectionStart > 0)
						{
							txtbxMinutes.SelectionStart--;
						}
						else
						{
							// Left at the start of the minutes box jumps to the end of the hours
							// box.
							txtbxHours.Focus();
							txtbxHours.SelectionStart = txtbxHours.Text.Length;
						}

						return true;
					}
					break;
				case (int)Keys.Right: //Стрелка вправо
					if (m.Msg == 257)
						return true;

					if (txtbxHours.Focused)
					{
						if (txtbxHours.SelectionStart < txtbxHours.Text.Length)
						{
							txtbxHours.SelectionStart++;
						}
						else
						{
							// Right at the end of the hours box jumps to the start of the minutes
							// box. Right inside the minutes box goes to the base handling.
							txtbxMinutes.Focus();
							txtbxMinutes.Select(0, 0);
							txtbxMinutes.SelectionStart = 0;
						}

						return true;
					}
					break;
			}

			return base.ProcessKeyPreview(ref m);
		}

		//В этом событии могут быть введены только цифры, символ ":" или символ пробела
		private void txtbxHours_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Besides digits, the colon, space and backspace (8) pass the filter. Every other
			// character is swallowed.
			if (e.KeyChar.ToString() == ":" || char.IsDigit(e.KeyChar) || e.KeyChar == 8 || e.KeyChar == ' ')
			{
				if (e.KeyChar.ToString() == ":" || e.KeyChar.ToString() == " ")
				{
					// The colon or space moves on to the minutes only when the hours box holds
					// text that is not wholly selected; the character itself is never inserted.
					if (txtbxHours.Text != "" && txtbxHours.Text.Length != txtbxHours.SelectionLength)
					{
						IsValidHours(txtbxHours.Text);
						txtbxMinutes.Focus();
					}

					e.Handled = true;
					return;
				}

				if (e.KeyChar == 8) return;
				string text;
				// The text this key would produce is built by hand. A selection is first removed
				// from the box itself.
				if (txtbxHours.SelectionLength == 0)
				{
					text = txtbxHours.Text.Insert(txtbxHours.SelectionStart, e.KeyChar.ToString());
				}
				else
				{
					int start = txtbxHours.SelectionStart;
					txtbxHours.Text = txtbxHours.Text.Remove(txtbxHours.SelectionStart, txtbxHours.SelectionLength);
					text = txtbxHours.Text.Insert(start, e.KeyChar.ToString());
				}

				//если была введена одна цифра
				if (text.Length == 1)
				{
					int digit = 0;
					if (int.TryParse(text, out digit))
					{
						if (digit > GetMaxHours())
						{
							txtbxHours.Text = GetMaxHours().ToString();
							txtbxMinutes.Focus();
							e.Handled = true;
							return;
						}

						txtbxHours.Text = text;
						txtbxHours.SelectionStart = 1;
					}
				}
				else
				{
					//проверка на моменты, вышедшие за пределы допустимых границ
					IsValidHours(text);

					//добавили ввод 24 часов
					if (txtbxHours.Text == "24")
					{
						// This uses the same midnight rule for 24 as IsValidHours.
						if (dateTime.Day - minDateTime.Day == 0)
							Value = dateTime.Date.AddDays(1).AddSeconds(dateTime.Second);
						else
							Value = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, dateTime.Second);
					}
					else
						Value = new DateTime(
							dateTime.Year, dateTime.Month, minDateTime.Day, int.Parse(txtbxHours.Text), dateTime.Minute, dateTime.Second);
				}

				if (txtbxHours.Text.Length == 2)
				{
					txtbxMinutes.Focus();
				}

				// Handled stays true so the box does not insert the character a second time over
				// the text written above.
				e.Handled = true;
				return;
			}
			else
			{
				e.Handled = true;
			}
		}

		//В этом событии могут быть введены только цифры
		private void txtbxMinutes_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Backspace (8) is left to the box's default handling.
			if (char.IsDigit(e.KeyChar) || e.KeyChar == 8)//backspace = 8
			{
				string text = null;//новое строковое значение минут
				int minute = 0;//Int32-значение минут, которое присвоится значению даты и времени
				if (e.KeyChar == 8) return;
				if (txtbxMinutes.SelectionLength == 0)//если не выделен текст
				{
					// With no selection, a box already holding two digits takes no more.
					if (txtbxMinutes.Text.Length == txtbxMinutes.MaxLength)//если уже введены 2 цифры
					{
						e.Handled = true;
						return;
					}
					else
						text = txtbxMinutes.Text.Insert(txtbxMinutes.SelectionStart, e.KeyChar.ToString());
				}
				else//если выделен текст
				{
					int start = txtbxMinutes.SelectionStart;
					txtbxMinutes.Text = txtbxMinutes.Text.Remove(txtbxMinutes.SelectionStart, txtbxMinutes.SelectionLength);
					text = txtbxMinutes.Text.Insert(start, e.KeyChar.ToString());
				}

				if (int.TryParse(text, out minute))
				{
					//Окончателная проверка. Если мы вышли за пределы допустимых границ
					if (minute < 0) minute = 0;
					// Example: "75" becomes 59 before the range check.
					if (minute > 59) minute = 59;

					// A single digit is applied at once, clamped only against MaxValue, and shown
					// unpadded with the caret after it.
					if (text.Length == 1)
					{
						if (new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minute, dateTime.Second) > maxDateTime)
							minute = maxDateTime.Minute;

						Value = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
							dateTime.Hour, minute, dateTime.Second);

						txtbxMinutes.Text = (minute).ToString();
						txtbxMinutes.SelectionStart = 1;
					}
					else
					{
						//допустимо ли получившееся время
						DateTime tempDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minute, dateTime.Second);

						//если время недопустимо
						if (tempDateTime < minDateTime)
							minute = minDateTime.Minute;
						else if (tempDateTime > maxDateTime)
							minute = maxDateTime.Minute;

						Value = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minute, dateTime.Second);

						if (minute < 10)
							txtbxMinutes.Text = "0" + minute.ToString();
						else
							txtbxMinutes.Text = (minute).ToString();

						// Two digits are clamped to the bounds and padded (7 becomes "07").
						// Selecting all lets the next digit start over.
						txtbxMinutes.SelectAll();
					}
				}

				e.Handled = true;
				return;
			}
			else
			{
				e.Handled = true;
			}
		}

		private void TimePicker_Resize(object sender, EventArgs e)
		{
			pMain.Size = this.Size;
		}

		private void TimePicker_GotFocus(object sender, EventArgs e)
		{
			OnGotFocus(e);
		}

		private void TimePicker_LostFocus(object sender, EventArgs e)
		{
			if (!Focused)
				this.OnLostFocus(e);
		}

		private void TimePicker_SizeChanged(object sender, EventArgs e)
		{
			// Example: at the minimum width of 60 with an 8-pixel divider, each box gets (60 - 4 -
			// 24) / 2 = 16. The divider and minutes box follow at 1-pixel gaps; the minutes box
			// keeps its own width.
			int boxWidth = (int)((this.Width - 4 - 3 * lbDivider.Width) / 2.0);
			txtbxHours.Width = boxWidth;

			int x = txtbxHours.Location.X + txtbxHours.Width + 1;
			lbDivider.Location = new Point(x, lbDivider.Location.Y);

			x = lbDivider.Location.X + lbDivider.Width + 1;
			txtbxMinutes.Location = new Point(x, txtbxMinutes.Location.Y);
		}

		private void pMain_EnabledChanged(object sender, EventArgs e)
		{
			// The background follows the enabled state so the panel matches a normal text box.
			pMain.BackColor = pMain.Enabled ? SystemColors.Window : SystemColors.Control;
		}

		private void pMain_MouseClick(object sender, MouseEventArgs e)
		{
			// Clicks on the bare panel go to the box on that half; at a width of 60, x below 30
			// selects the hours.
			Size halfSize = new Size((int)(pMain.ClientRectangle.Width / 2.0), pMain.ClientRectangle.Height);
			Rectangle hoursArea = new Rectangle(pMain.ClientRectangle.Location, halfSize);
			Rectangle minutesArea = new Rectangle(hoursArea.Location.X + halfSize.Width, hoursArea.Location.Y,
				halfSize.Width, halfSize.Height);

			if (hoursArea.Contains(e.Location))
			{
				txtbxHours.Focus();
				return;
			}

			if (minutesArea.Contains(e.Location))
				txtbxMinutes.Focus();
		}

		private void lbDivider_EnabledChanged(object sender, EventArgs e)
		{
			lbDivider.BackColor = lbDivider.Enabled ? SystemColors.Window : SystemColors.Control;
		}

		private void lbDivider_MouseClick(object sender, MouseEventArgs e)
		{
			// Shifting the label's rectangle left by half its width leaves only its left half
			// inside. With width 8, x below 4 focuses the hours and anything else the minutes.
			Rectangle leftHalf = lbDivider.ClientRectangle;
			leftHalf.Offset(-lbDivider.Width / 2, 0);

			if (leftHalf.Contains(e.Location))
				txtbxHours.Focus();
			else
				txtbxMinutes.Focus();
		}

		#endregion

		#region Компоненты

		/// <summary>
		/// Lays out the panel, divider and two 2-character centred boxes at fixed positions, limits
		/// the control to height 20 and widths 60 to 1000, and hooks resizing last.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pMain = new Panel();
			this.lbDivider = new Label();
			this.txtbxMinutes = new TextBox();
			this.txtbxHours = new TextBox();
			this.pMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// pMain
			// 
			this.pMain.BackColor = SystemColors.Window;
			this.pMain.Controls.Add(this.lbDivider);
			this.pMain.Controls.Add(this.txtbxMinutes);
			this.pMain.Controls.Add(this.txtbxHours);
			this.pMain.Location = new Point(0, 0);
			this.pMain.Name = "panel1";
			this.pMain.Size = new Size(128, 20);
			this.pMain.TabIndex = 0;
			this.pMain.EnabledChanged += new EventHandler(this.pMain_EnabledChanged);
			// 
			// lbDivider
			// 
			this.lbDivider.Anchor = AnchorStyles.Bottom;
			this.lbDivider.Location = new Point(25, 1);
			this.lbDivider.Name = "label3";
			this.lbDivider.Size = new Size(8, 13);
			this.lbDivider.TabIndex = 6;
			this.lbDivider.Text = ":";
			this.lbDivider.MouseClick += new MouseEventHandler(this.lbDivider_MouseClick);
			this.lbDivider.EnabledChanged += new EventHandler(this.lbDivider_EnabledChanged);
			// 
			// txtbxMinutes
			// 
			this.txtbxMinutes.Anchor = AnchorStyles.Bottom;
			this.txtbxMinutes.BorderStyle = BorderStyle.None;
			this.txtbxMinutes.Location = new Point(33, 1);
			this.txtbxMinutes.MaxLength = 2;
			this.txtbxMinutes.Name = "Box2";
			this.txtbxMinutes.Size = new Size(20, 13);
			this.txtbxMinutes.TabIndex = 2;
			this.txtbxMinutes.TextAlign = HorizontalAlignment.Center;
			this.txtbxMinutes.KeyPress += new KeyPressEventHandler(this.txtbxMinutes_KeyPress);
			// 
			// txtbxHours
			// 
			this.txtbxHours.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.txtbxHours.BorderStyle = BorderStyle.None;
			this.txtbxHours.Location = new Point(4, 1);
			this.txtbxHours.MaxLength = 2;
			this.txtbxHours.Name = "Box1";
			this.txtbxHours.Size = new Size(20, 13);
			this.txtbxHours.TabIndex = 1;
			this.txtbxHours.TextAlign = HorizontalAlignment.Center;
			this.txtbxHours.KeyPress += new KeyPressEventHandler(this.txtbxHours_KeyPress);
			// 
			// TimePicker
			// 
			this.Controls.Add(this.pMain);
			this.MaximumSize = new Size(1000, 20);
			this.MinimumSize = new Size(60, 20);
			this.Size = new Size(60, 20);
			this.Resize += new EventHandler(this.TimePicker_Resize);
			this.SizeChanged += new EventHandler(this.TimePicker_SizeChanged);
			this.pMain.ResumeLayout(false);
			this.pMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
