/*
 * Wraps a TextBox in the shadowed container so it gets the focus frame, and exposes several
 * TextBox properties through the wrapper. Key, Enter and TextChanged events are re-raised from the
 * wrapper. The text is captured when the box is entered. On Leave, or on releasing the Enter key,
 * TextEntered is raised only if the text differs from that snapshot. The constructor scales the
 * font down on displays that are not 96 DPI.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace VisualComponents.ShadowedComponents
{
	public class TextBoxShadowed : ShadowedContainer
	{
		#region fields and properties

		/// <summary>
		/// Snapshot of the text taken in textBox_Enter; textBox_Leave and textBox_KeyUp compare
		/// against it.
		/// </summary>
		private string text;

		public new string Text
		{
			get
			{
				return textBox.Text;
			}
			set
			{
				textBox.Text = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return textBox.ReadOnly;
			}
			set
			{
				textBox.ReadOnly = value;
			}
		}

		public int MaxLength
		{
			get
			{
				return textBox.MaxLength;
			}
			set
			{
				textBox.MaxLength = value;
			}
		}

		public new object Tag
		{
			get
			{
				return base.Tag;
			}
			set
			{
				// Set on both controls, so code reading Tag from the wrapper or from the inner
				// TextBox sees the same value.
				base.Tag = value;
				textBox.Tag = value;
			}
		}

        public bool UseSystemPasswordChar
        {
            get
            {
                return textBox.UseSystemPasswordChar;
            }
            set
            {
                textBox.UseSystemPasswordChar = value;
            }

        }

        public bool MultiLine
        {
            get
            {
                return textBox.Multiline;
            }
            set
            {
                textBox.Multiline = value;
            }

        }
		#endregion

		#region events
		public event EventHandler TextEntered;
		public event EventHandler TextChanged;
		#endregion
		#region constructor


		public TextBoxShadowed()
		{
			InitializeComponent();
			textBox.TextChanged+=new EventHandler(textBox_TextChanged);
			textBox.KeyUp+=new KeyEventHandler(textBox_KeyUp);
			textBox.Leave+=new EventHandler(textBox_Leave);
			textBox.Enter+=new EventHandler(textBox_Enter);
			textBox.KeyDown+=new KeyEventHandler(textBox_KeyDown);
			textBox.KeyPress+=new KeyPressEventHandler(textBox_KeyPress);
			// For example, at 120 DPI a 10pt font becomes 10*96/120 = 8pt.
			Graphics g = this.CreateGraphics();
			if(g.DpiX != 96)
				this.Font = new Font(this.Font.FontFamily, this.Font.Size*96/g.DpiX, this.Font.Style);
			g.Dispose();
		}

		#endregion

		#region TextBox event handlers

		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.OnKeyPress(e);
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		private void textBox_Enter(object sender, EventArgs e)
		{
			text = textBox.Text;
			this.OnEnter(e);
		}

		private void textBox_Leave(object sender, EventArgs e)
		{
			// If the text is unchanged since focus entered, no TextEntered is raised.
			if(text != textBox.Text)
				if(TextEntered != null)
					TextEntered(this, e);
		}

		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{
			this.OnKeyUp(e);
			// The snapshot is not refreshed here, so later comparisons still use the text from
			// when focus entered.
			if(e.KeyCode == Keys.Enter)
				if(text != textBox.Text)
					if(TextEntered != null)
						TextEntered(this, e);
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			// Re-raised with the wrapper as sender, not the inner TextBox.
			if(TextChanged != null)
				TextChanged(this, e);
		}
		#endregion

		#region dispose and designer generated code
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.TextBox textBox;

		public TextBox TextBox
		{
			get
			{
				return textBox;
			} 
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Adding the TextBox through Controls.Add triggers the base OnControlAdded, which wires
		/// its focus and size handlers. The 2,2 location and the 134x20 inside 138x24 sizes match
		/// the default 2x2 shadow.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(2, 2);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(134, 20);
			this.textBox.TabIndex = 0;
			// 
			// TextBoxShadowed
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.textBox);
			this.Name = "TextBoxShadowed";
			this.Size = new System.Drawing.Size(138, 24);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
