/*
 * Shows a dotted four-part numeric value as four borderless TextBoxes separated by three dot
 * Labels, all on a Panel inset inside the outer TextBox. The Text getter joins the boxes with
 * dots, and its setter splits a dotted string back into them. Box_KeyPress filters typing in each
 * box and moves focus between boxes on separators, overflow and backspace. CheckTextBox clamps
 * each box to its MinValues/MaxValues entry when focus leaves. Layout is recomputed on resize
 * using DPI scale factors taken in the constructor, and TextChanged/TextEntered are raised from
 * key handling, focus loss and the Text setter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VisualComponents
{
	public class IPTextBox : TextBox
	{
		#region Fields
		/// <summary>
		/// Number of parts; the code also hard-codes the last index as 3 and uses three labels, so
		/// changing this alone breaks those paths.
		/// </summary>
		const int boxesCount = 4;
		/// <summary>
		/// Message id compared in ProcessKeyPreview so that key-up messages for the arrow keys are
		/// swallowed and only key-down moves the caret.
		/// </summary>
		const int WM_KEYUP = 0x0101;
		IContainer components;

		EventHandler textChanged;
		EventHandler textEntered;

		[Browsable(true)]
		public event EventHandler TextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding means subscribing the same handler twice still gives a
				// single call per raise; the Synchronized attribute serialises add and remove on
				// the instance.
				textChanged -= value;
				textChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				textChanged -= value;
			}
		}

		protected void OnTextChanged()
		{
			if (textChanged != null)
				this.textChanged(this, EventArgs.Empty);
		}

		[Browsable(true)]
		public event EventHandler TextEntered
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				textEntered -= value;
				textEntered += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				textEntered -= value;
			}
		}

		protected void OnTextEntered()
		{
			if (textEntered != null)
				this.textEntered(this, EventArgs.Empty);
		}

		/// <summary>
		/// Wired to every box's TextChanged, so any change in any box, typed or set by code, raises
		/// TextEntered with the original EventArgs.
		/// </summary>
		protected void OnTextEntered(object sender, EventArgs e)
		{
			if (textEntered != null)
				this.textEntered(this, e);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Applies the colour to the panel and the boxes but not to the labels, and keeps it in
		/// backColor so ReadOnly can restore it after switching to ReadOnlyColor.
		/// </summary>
		public Color BackColor
		{
			get { return this.panel.BackColor; }
			set
			{
				panel.BackColor = backColor = value;

				foreach (TextBox box in boxes)
				{
					box.BackColor = value;
				}
			}
		}

		public Color ForeColor
		{
			get { return this.panel.ForeColor; }
			set
			{
				panel.ForeColor = value;

				foreach (TextBox box in boxes)
				{
					box.ForeColor = value;
				}

				foreach (Label label in labels)
				{
					label.ForeColor = value;
				}
			}
		}

		public Color ReadOnlyColor
		{
			get { return readOnlyColor; }
			// Always stored, but shown at once only while ReadOnly is set; otherwise the ReadOnly
			// setter applies it later.
			set
			{
				readOnlyColor = value;
				if (!ReadOnly)
					return;
				panel.BackColor = value;
				foreach (TextBox box in boxes)
				{
					box.BackColor = value;
				}
				foreach (Label label in labels)
				{
					label.BackColor = value;
				}
			}
		}

		public override string Text
		{
			get
			{
				// Empty boxes still give their dots, so an all-empty control reads "...", which
				// the setter treats as empty.
				string result = boxes[0].Text;
				for (int i = 1; i < boxesCount; i++)
				{
					result += "." + boxes[i].Text;
				}
				return result;
			}
			set
			{
				// An equal value is ignored, so TextChanged is not raised for a no-op assignment.
				if (value == this.Text)
				{
					return;
				}
				string backup = "";
				bool done = false;
				try
				{
					// Null, blank or "..." counts as empty: done is set and the finally block
					// clears all four boxes, without raising TextChanged.
					if (string.IsNullOrWhiteSpace(value) || value == "...")
						done = true;
					else
					{
						string[] values = value.ToString().Split('.');
						if (values.Length != boxesCount)
						{
							throw new IPFormatException(value);
						}
						else
						{
							int val = 0;
							for (int i = 0; i < boxesCount; i++)
							{
								if (int.TryParse(values[i], out val))
								{
									boxes[i].Text = values[i];
								}
								else
								{
									throw new IPFormatException(value);
								}
							}
						}
						OnTextChanged();
					}

				}
				catch (Exception exception)
				{
					// On a bad value, boxes already filled from earlier parts are cleared by the
					// finally block; the exception is rethrown at run time but swallowed in the
					// designer, leaving the control empty.
					done = true;
					if (!DesignMode)
						throw exception;
				}
				finally
				{
					if (done)
					{
						foreach (TextBox box in boxes)
						{
							box.Text = backup;
						}
					}
				}
			}
		}

		public bool ReadOnly
		{
			// Reads the outer TextBox's flag, which the setter keeps equal to every box's flag.
			get { return base.ReadOnly; }
			set
			{
				base.ReadOnly = value;
				foreach (TextBox item in boxes)
				{
					item.ReadOnly = value;
				}
				// Uses ReadOnlyColor or the stored normal colour, independent of the panel's
				// current colour.
				panel.BackColor = value ? this.ReadOnlyColor : backColor;
			}
		}

		/// <summary>
		/// Returns the live array, so a caller's element changes take effect in CheckTextBox and
		/// paste handling without going through Maximum.
		/// </summary>
		public int[] MaxValues
		{
			get { return maxValues; }
		}
		public int[] MinValues
		{
			get { return minValues; }
		}

		public string Maximum
		{
			get
			{
				string result = "";
				for (int i = 0; i < boxesCount; i++)
				{
					result += maxValues[i];
					if (i < 3)
						result += ".";
				}
				return result;
			}
			set
			{
				// Empty input, a count other than four parts, or any part that fails int parsing
				// leaves the old limits untouched. There is no range or ordering check;
				// CheckTextBox swaps a reversed pair when it uses it.
				if (string.IsNullOrEmpty(value))
					return;
				string[] values = value.ToString().Split('.');
				if (values.Length == boxesCount)
				{
					int val = 0;
					int[] result = new int[boxesCount];
					for (int i = 0; i < boxesCount; i++)
					{
						if (int.TryParse(values[i], out val))
						{
							result[i] = val;
						}
						else
						{
							return;
						}
					}
					this.maxValues = result;
				}
			}
		}

		public string Minimum
		{
			get
			{
				string result = "";
				for (int i = 0; i < boxesCount; i++)
				{
					result += minValues[i];
					if (i < 3)
						result += ".";
				}
				return result;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					return;
				string[] values = value.ToString().Split('.');
				if (values.Length == boxesCount)
				{
					int val = 0;
					int[] result = new int[boxesCount];
					for (int i = 0; i < boxesCount; i++)
					{
						if (int.TryParse(values[i], out val))
						{
							result[i] = val;
						}
						else
						{
							return;
						}
					}
					this.minValues = result;
				}
			}
		}

		/// <summary>
		/// Reports focus for the whole control: true if the outer TextBox or any inner box holds
		/// focus, so focus handlers treat the group as one.
		/// </summary>
		public override bool Focused
		{
			get
			{
				bool returnFocus = base.Focused;

				if (!returnFocus)
				{
					foreach (TextBox box in boxes)
					{
						if (box.Focused || box.ContainsFocus)
						{
							returnFocus = true;
							break;
						}
					}
				}
				return returnFocus;
			}
		}

		#endregion

		#region Functions
		public IPTextBox()
			: base()
		{
			InitializeComponent();
			// Defaults each part to the range 0..255.
			minValues = new int[boxesCount];
			maxValues = new int[boxesCount];
			for (int i = 0; i < boxesCount; i++)
			{
				minValues[i] = 0;
				maxValues[i] = 255;
			}

			// The scale is 96/DPI, for example 0.667 at 144 DPI; IPTextBox_SizeChanged multiplies
			// widths and offsets by it.
			Graphics currentGraphics = this.CreateGraphics();
			float currentDpiX = currentGraphics.DpiX;
			float currentDpiY = currentGraphics.DpiY;
			currentGraphics.Dispose();
			scaleX = 96f / currentDpiX;
			scaleY = 96f / currentDpiY;
		}
		#endregion

		#region VARS
		List<TextBox> boxes = new List<TextBox>();
		List<Label> labels = new List<Label>();

		int[] minValues;
		int[] maxValues;

		string lastTextValue = "";

		Color readOnlyColor = SystemColors.Control;
		Color backColor = SystemColors.Window;
		#endregion

		#region GUI
		private Panel panel;
		float scaleX;
		float scaleY;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel = new Panel();
			InitializeBoxes();
			InitializeLabels();
			this.panel.SuspendLayout();
			this.SuspendLayout();

			#region panel
			this.panel.BackColor = System.Drawing.SystemColors.Window;
			this.panel.Controls.AddRange(boxes.ToArray());
			this.panel.Controls.AddRange(labels.ToArray());
			this.panel.Location = new System.Drawing.Point(1, 1);
			this.panel.Name = "panel";
			this.panel.TabIndex = 333;
			this.panel.TabStop = false;
			this.panel.Size = new System.Drawing.Size(126, 18);
			this.panel.EnabledChanged += panel_EnabledChanged;
			this.panel.GotFocus += IPTextBox_GotFocus;
			this.panel.MouseClick += panel_MouseClick;
			#endregion

			this.Controls.Add(this.panel);
			this.MinimumSize = new System.Drawing.Size(128, 20);
			this.Size = new System.Drawing.Size(128, 20);

			this.Leave += IPTextBox_Leave;
			this.Resize += IPTextBox_Resize;
			this.ParentChanged += IPTextBox_ParentChanged;

			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// The outer boxes are anchored to their own edges; on resize IPTextBox_SizeChanged resets
		/// all positions anyway.
		/// </summary>
		private void InitializeBoxes()
		{
			for (int i = 0; i < boxesCount; i++)
			{
				TextBox box = new TextBox();

				box.Anchor = i == 3 ? (AnchorStyles.Right | AnchorStyles.Bottom) :
					(i == 0 ? (AnchorStyles.Left | AnchorStyles.Bottom) :
					AnchorStyles.Bottom);

				box.BorderStyle = System.Windows.Forms.BorderStyle.None;
				box.Location = new System.Drawing.Point(1 + (i * 32), 1);
				// Three characters fit 0..255; Box_KeyPress relies on a caret position of 3
				// meaning the box is full.
				box.MaxLength = 3;
				box.Name = "box" + i.ToString();
				box.Size = new System.Drawing.Size(20, 13);
				box.TabIndex = i + 1;
				box.TabStop = true;
				box.TextAlign = HorizontalAlignment.Center;
				box.Leave += Box_Leave;
				box.KeyPress += Box_KeyPress;
				box.GotFocus += IPTextBox_GotFocus;
				box.LostFocus += IPTextBox_LostFocus;
				box.TextChanged += OnTextEntered;

				boxes.Add(box);
			}
		}
		private void InitializeLabels()
		{
			for (int i = 0; i < 3; i++)
			{
				Label label = new Label();

				label.Anchor = AnchorStyles.Bottom;
				label.AutoSize = true;
				label.Location = new System.Drawing.Point(57, 1);
				label.Name = "label" + i.ToString();
				label.Size = new System.Drawing.Size(10, 13);
				label.Text = ".";
				label.TabIndex = 100 * (i + 1);
				label.TabStop = false;
				label.EnabledChanged += label_EnabledChanged;
				label.MouseClick += label_MouseClick;
				labels.Add(label);
			}
		}

		/// <summary>
		/// When the outer TextBox itself takes focus, focus is passed to the first box. When called
		/// from a box's GotFocus handler, base.Focused is false, so the event is raised for the
		/// whole control.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (base.Focused)
			{
				boxes[0].Focus();
			}
			else base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// A box losing focus to a sibling box keeps Focused true, so LostFocus is raised only
			// when focus leaves every part.
			if (!this.Focused)
				base.OnLostFocus(e);
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			int keyPressed = (int)m.WParam;
			switch (keyPressed)
			{
				case(int)Keys.Left:
					{
						if (m.Msg == WM_KEYUP)
						{
							return true;
						}
						// Left moves the caret one place. At position 0 it jumps to the end of the
						// previous box, and returning true keeps the default arrow handling from
						// running as well.
						for (int i = 0; i < boxesCount; i++)
						{
							TextBox box = boxes[i];
							if (box.Focused)
							{
								if (box.SelectionStart > 0)
								{
									box.SelectionStart--;
								}
								else
								{
									if (i > 0)
									{
										box = boxes[i - 1];
										box.Focus();
										box.SelectionStart = box.Text.Length;
									}
								}
								return true;
							}
						}
						break;
					}
				case(int)Keys.Right:
					{
						if (m.Msg == WM_KEYUP)
						{
							return true;
						}
						for (int i = 0; i < boxesCount; i++)
						{
							TextBox box = boxes[i];
							if (box.Focused)
							{
								if (box.SelectionStart < box.Text.Length)
								{
									box.SelectionStart++;
								}
								else
								{
									// At the end of a box, Right enters the next box with the
									// caret at 0; in the last box it does nothing and is still
									// consumed.
									if (i < 3)
									{
										box = boxes[i + 1];
										box.Focus();
										box.Select(0, 0);
										box.SelectionStart = 0;
									}
								}
								return true;
							}
						}
						break;
					}
				case(int)Keys.C:
					{
						// Whenever the previewed key code is C, the joined dotted text goes to the
						// clipboard and normal processing continues.
						Clipboard.SetText(this.Text);
						break;
					}
			}
			return base.ProcessKeyPreview(ref m);
		}

		protected override void OnLeave(EventArgs e)
		{
			// Clamps every box into its range when focus leaves the control; read-only values are
			// left as they are.
			if (!ReadOnly)
				foreach (TextBox tb in boxes)
					this.CheckTextBox(tb);

			base.OnLeave(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		#endregion


		#region Handlers

		void Box_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (ReadOnly)
				return;

			TextBox next = null;
			TextBox prev = null;

			TextBox current = sender as TextBox;
			// Index selects neighbours. The first box has no prev and the last has no next, and
			// each branch checks for null before moving.
			int index = this.boxes.IndexOf(current);
			if (index > 0)
				prev = boxes[index - 1];

			if (index < 3)
				next = boxes[index + 1];

			// Dot and space act as separators: they move to the next box only when the current one
			// holds typed text (not empty, not wholly selected as after a move from a full box) and
			// is 0..255, and are never inserted.
			if (e.KeyChar.ToString() == "."
				|| Char.IsDigit(e.KeyChar)
				|| e.KeyChar == 8
				|| e.KeyChar == ' ')
			{
				//	обработка точек, пробелов и пр. "квази-разделителей"
				if (e.KeyChar.ToString() == "."
					|| e.KeyChar.ToString() == " ")
				{
					//	текущий не пустой
					if (current.Text != "" && current.SelectionLength < current.Text.Length)
					{
						//	текущая валидна
						if (IsValid(current.Text) && next != null)
						{
							//	переходим...
							next.Focus();
							next.SelectAll();
						}
						else
						{
							current.SelectAll();
						}
					}
					e.Handled = true;
				}
				else if (Char.IsDigit(e.KeyChar))
				{
					// A digit typed when the caret is at position 3 (box full) is not inserted
					// here; it starts the next box as that box's whole text.
					if (current.SelectionStart == 3 && next != null)
					{
						next.Focus();
						next.Text = e.KeyChar.ToString();
						next.SelectionStart = next.Text.Length;
						e.Handled = true;
					}
					else
					{
						int caret = current.SelectionStart;
						string newText = current.Text;
						bool isAlreadyHaveSelection = false;

						// Replaces the current selection with the digit, as normal typing would,
						// to test the result before accepting it.
						if (current.SelectionLength > 0)
						{
							newText = current.Text.Remove(current.SelectionStart, current.SelectionLength);
							isAlreadyHaveSelection = true;
						}

						newText = newText.Insert(caret, e.KeyChar.ToString());

						// Example: box holds "25" with the caret at the end and 6 is typed. "256"
						// is above 255 and there is no selection, so the 6 goes to the next box;
						// in the middle of the text it only beeps and selects all.
						if (!IsValid(newText))
						{
							if (!isAlreadyHaveSelection)
							{
								if (current.SelectionStart == current.Text.Length && next != null)
								{
									next.Focus();
									next.Text = e.KeyChar.ToString();
									next.SelectionStart = next.Text.Length;
								} else
								{
									System.Media.SystemSounds.Beep.Play();
									current.SelectAll();
								}
							} else   //	было значение и введено невалидное значение
							{
								System.Media.SystemSounds.Beep.Play();
								current.SelectAll();
							}
							e.Handled = true;
						}
						else
						{
							// Reparsing drops leading zeros, so "0" then 7 shows "7".
							int octet = int.Parse(newText);
							current.Text = octet.ToString();
							current.SelectionStart = caret + 1;
							e.Handled = true;
						}
						// After three characters focus moves on and the next box is fully
						// selected, so typing replaces its contents.
						if (current.SelectionStart == 3 && next != null)
						{
							next.Focus();
							next.SelectAll();
							e.Handled = true;
						}
					}
				}

				// Backspace (code 8) at the very start of a box with no selection moves to the end
				// of the previous box and deletes its last character. Elsewhere backspace is left
				// unhandled, so the box deletes normally.
				if (current.SelectionStart == 0 && current.SelectionLength == 0 && e.KeyChar == 8 && prev != null)
				{
					prev.Focus();
					prev.SelectionStart = prev.Text.Length;
					if (prev.Text.Length > 0)
						prev.Text = prev.Text.Remove(prev.Text.Length - 1);
					prev.SelectionStart = prev.Text.Length;
				}
				// Both events fire for every digit, separator or backspace, even when the key was
				// rejected.
				OnTextEntered();
				OnTextChanged();
			}
			else
			{
				// Enter (code 13) only raises TextChanged.
				if ((int)e.KeyChar == 13)
				{
					OnTextChanged();
				}
				else
				{
					if ((int)e.KeyChar == 22)
					{
						// Вставка из буфера
						string clipText = Clipboard.GetText();
						if (!string.IsNullOrWhiteSpace(clipText))
						{
							int value = 0;
							clipText = clipText.Replace("http://", "").Replace("/", "");
							string[] values = clipText.ToString().Split('.');
							if (values.Length == boxesCount)
							{
								// Parts are copied in order until the first one that fails parsing
								// or the part's range. Earlier boxes keep their new values and
								// later ones stay unchanged.
								for (int i = 0; i < boxesCount; i++)
								{
									if (int.TryParse(values[i], out value))
									{
										if (value >= minValues[i] && value <= maxValues[i])
										{
											this.boxes[i].Text = value.ToString();
										}
										else
											break;
									}
									else
										break;
								}
							}
							else
							{
								// A single number is pasted into the current box only; no range
								// check is made here.
								if (int.TryParse(clipText, out value))
								{
									current.Text = value.ToString();
								}
							}
						}
					}
					else
					{
						if ((int)e.KeyChar == 3)
						{
							// Копировать
							Clipboard.SetText(this.Text);
						}
					}

				}
				// Every other character, letters included, is suppressed.
				e.Handled = true;
			}
		}

		void Box_Leave(object sender, EventArgs e)
		{
			if (ReadOnly)
				return;

			TextBox current = sender as TextBox;

			this.CheckTextBox(current);

			current.SelectionStart = 0;
			current.SelectionLength = 0;
			this.OnTextChanged();
		}

		void CheckTextBox(TextBox tb)
		{
			int index = this.boxes.IndexOf(tb);
			int value = 0;

			// A reversed pair of limits is swapped in the stored arrays, so the fix persists for
			// later checks.
			if (maxValues[index] < minValues[index])
			{
				int temp = maxValues[index];
				maxValues[index] = minValues[index];
				minValues[index] = temp;
			}

			// Empty or non-numeric text becomes the minimum, so with the defaults an empty box
			// turns into "0" when focus leaves.
			if (!int.TryParse(tb.Text, out value) || value < minValues[index])
			{
				tb.Text = minValues[index].ToString();
			}
			else if (value > maxValues[index])
			{
				tb.Text = maxValues[index].ToString();
			}
		}

		void IPTextBox_GotFocus(object sender, EventArgs e)
		{
			TextBoxBase tb = sender as TextBoxBase;

			if (tb != null)
			{
				tb.SelectAll();
				// Under Mono a click sets its caret after the box took the focus: select again after it.
				if (Control.MouseButtons != MouseButtons.None)
					tb.BeginInvoke(new MethodInvoker(tb.SelectAll));
			}

			OnGotFocus(e);
		}

		void IPTextBox_LostFocus(object sender, EventArgs e)
		{
			OnLostFocus(e);
		}

		void IPTextBox_Leave(object sender, EventArgs e)
		{
			// lastTextValue holds the text seen at the previous leave, so TextChanged fires here
			// only for a real change.
			if (lastTextValue != this.Text)
			{
				lastTextValue = this.Text;
				this.OnTextChanged();
			}
		}

		void IPTextBox_Resize(object sender, EventArgs e)
		{
			// Keeps the panel inset by its location on each side: 128x20 gives a 126x18 panel.
			this.panel.Size = new Size(this.Size.Width - this.panel.Location.X * 2, this.Size.Height - this.panel.Location.Y * 2);
			this.IPTextBox_SizeChanged(sender, e);
		}

		void IPTextBox_SizeChanged(object sender, EventArgs e)
		{
			// Width minus 18 pixels of margin and gaps, shared by four boxes. Example: at 96 DPI
			// (scale 1) a width of 128 gives (128 - 18) / 4 = 27.
			int boxWidth = (int)((scaleX * this.Width - 6 - 12) / 4); //	3 - l,r margin
			int boxX = this.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D ? 0 : 3;
			int boxY = (int)(scaleY * ((this.Height - boxes[0].Height) / 2.0 - (this.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D ? 3 : 0)));
			int labelY = (int)(scaleY * ((this.Height - labels[0].Height) / 2.0 - (this.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D ? 3 : 0)));
			// Boxes and labels overlap by half the label width beyond 4 pixels. Example: a
			// 10-pixel label at scale 1 gives 3, so box 0 at x=3 is followed by a label at 27 and
			// box 1 at 34.
			int overlap = (int)Math.Round((labels[0].Width - 4) / 2.0 / scaleX, MidpointRounding.ToEven);

			for (int i = 0; i < boxesCount; i++)
			{
				TextBox tb = boxes[i];
				tb.Width = boxWidth;
				tb.Location = new Point(boxX, boxY);
				boxX += tb.Width - overlap;
				if (i < labels.Count)
				{
					Label label = labels[i];
					label.Location = new Point(boxX, labelY);
					boxX += label.Width - overlap;
				}
			}

		}

		void IPTextBox_ParentChanged(object sender, EventArgs e)
		{
			IPTextBox_Resize(sender, e);
		}

		void label_MouseClick(object sender, MouseEventArgs e)
		{
			Label label = sender as Label;
			int index = labels.IndexOf(label);
			Rectangle labelRegion = label.ClientRectangle;
			// Shifting the client rectangle left by half its width makes it contain only clicks on
			// the left half of the dot. Those go to the box before the dot, and clicks on the
			// right half go to the box after it.
			labelRegion.Offset(-label.Width / 2, 0);
			if (labelRegion.Contains(e.Location))
				boxes[index].Focus();
			else
				boxes[index + 1].Focus();
		}

		void label_EnabledChanged(object sender, EventArgs e)
		{
			Label label = (Label)sender;
			if (label.Enabled)
				label.BackColor = SystemColors.Window;
			else
				label.BackColor = SystemColors.Control;
		}

		void panel_MouseClick(object sender, MouseEventArgs e)
		{
			// Splits the panel into four equal columns, so a click in the gaps around a box still
			// focuses the box for that column.
			Size sizeTB = new Size((int)(this.panel.ClientRectangle.Width / 4.0), this.panel.ClientRectangle.Height);
			Point origin = this.panel.ClientRectangle.Location;
			for (int i = 0; i < boxesCount; i++)
			{
				Rectangle selectedRegion = new Rectangle(origin.X + i * sizeTB.Width, origin.Y, sizeTB.Width, sizeTB.Height);
				if (selectedRegion.Contains(e.Location))
				{
					boxes[i].Focus();
					return;
				}
			}
		}

		void panel_EnabledChanged(object sender, EventArgs e)
		{
			Panel panel = (Panel)sender;
			if (panel.Enabled)
				panel.BackColor = SystemColors.Window;
			else
				panel.BackColor = SystemColors.Control;
		}


		#endregion
		#region Functions

		/// <summary>
		/// Checks only the fixed range 0..255, not MinValues/MaxValues. Empty, non-numeric or
		/// overflowing text parses with an exception and yields false.
		/// </summary>
		private bool IsValid(string inString)
		{
			try
			{
				int value = int.Parse(inString);
				if ((value >= 0) && (value <= 255))
					return true;
				else
					return false;
			}
			catch
			{
				return false;
			}
		}
		#endregion
	}
}
