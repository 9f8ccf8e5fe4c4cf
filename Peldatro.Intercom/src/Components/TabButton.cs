/*
 * A WinForms tab control that draws a caption over a stretched background image and switches the
 * image and caption colour across four states for selection and mouse hover. The caption label
 * fills the whole control, so the label's mouse and click events are passed on to the control. The
 * control's own Click, MouseEnter and MouseLeave handlers then set State. The two state images are
 * static and shared by every instance. The _isSelected flag remembers selection, so leaving the
 * control returns it to the right resting state.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Peldatro.Intercom.Properties;

#endregion
namespace Peldatro.Intercom.Components
{
	public class TabButton : UserControl
    {

        private Label text_lbl;
        private bool _isSelected;
        private Image _image;
        private string _text;
        private TabButtonState _state;
        private Font _font;
        private IContainer components;

        /// <summary>
        /// These are shared by all instances. A constructor fills each one from resources only
        /// while it is still null, so an image assigned before the first construction is kept.
        /// </summary>
        public static Image SelectedImage = null;
        public static Image UnselectedImage = null;



        public Image Image
        {
            get { return this._image; }
            set
            {
                this._image = value;
                this.BackgroundImage = value;
            }
        }
        /// <summary>
        /// This hides the inherited Control.Text. A null value is stored as an empty string before
        /// being copied to the label.
        /// </summary>
        public string Text
        {
            get { return this._text; }
            set
            {
                this._text = value ?? string.Empty;
                this.text_lbl.Text = this._text;
            }
        }
        public enum TabButtonState
        {
            Unselected, UnselectedOver, Selected, SelectedOver
        }
        /// <summary>
        /// Selected, SelectedOver and Unselected also set _isSelected, while UnselectedOver leaves
        /// it unchanged. For example, hovering a selected tab gives SelectedOver, and leaving gives
        /// Selected again.
        /// </summary>
        public TabButtonState State
        {
            get { return this._state; }
            set
            {
                this._state = value;
                switch (this._state)
                {
                    case TabButtonState.Selected:
                        this._isSelected = true;
                        this.Image = TabButton.SelectedImage;
                        this.text_lbl.ForeColor = TabButton.unfocusedForecolor;
                        break;
                    case TabButtonState.SelectedOver:
                        this._isSelected = true;
                        this.Image = TabButton.SelectedImage;
                        this.text_lbl.ForeColor = TabButton.focusedForecolor;
                        break;
                    case TabButtonState.UnselectedOver:
                        this.Image = TabButton.UnselectedImage;
                        this.text_lbl.ForeColor = TabButton.focusedForecolor;
                        break;
                    case TabButtonState.Unselected:
                        this._isSelected = false;
                        this.Image = TabButton.UnselectedImage;
                        this.text_lbl.ForeColor = TabButton.unfocusedForecolor;
                        break;
                    // This is reached only by enum values outside the four declared members.
                    default:
                        this.Image = TabButton.SelectedImage;
                        this.text_lbl.ForeColor = TabButton.focusedForecolor;
                        break;
                }
            }
        }
        /// <summary>
        /// This hides the inherited Control.Font. A null value falls back to a new 10-point Segoe
        /// UI font.
        /// </summary>
        public Font Font
        {
            get { return this._font; }
            set
            {
                this._font = value ?? new Font(new FontFamily("Segoe UI"), 10);
                this.text_lbl.Font = this._font;
            }
        }


        public TabButton(string txt, bool isSelected)
        {
            if (TabButton.SelectedImage == null)
            {
                TabButton.SelectedImage   = Resources.TabActive;
            }

            if (TabButton.UnselectedImage == null)
            {
                TabButton.UnselectedImage = Resources.TabInactive;
            }

            // This must run before the Font, Text and State setters, because each of them writes
            // to text_lbl, which is created here.
            this.InitializeComponent();
            this.Font = new Font("Segoe UI", 10);
            // The label covers the whole control, so without these forwards the hover and click
            // handlers would not fire while the pointer is over the caption.
            this.text_lbl.MouseClick       += (s, e) => this.OnMouseClick(e);
            this.text_lbl.Click            += (s, e) => this.OnClick(e);
            this.text_lbl.MouseEnter       += (s, e) => this.OnMouseEnter(e);
            this.text_lbl.MouseLeave       += (s, e) => this.OnMouseLeave(e);
            this.Padding                    = new Padding(0);
            this.Margin                     = new Padding(2,0,0,0);
            this.BackgroundImageLayout      = ImageLayout.Stretch;
            this.Refresh();
            this.Text                       = txt;
            this._isSelected                = isSelected;
            this.State = isSelected ? TabButtonState.Selected : TabButtonState.Unselected;
        }
        
        private void TabButton_MouseEnter(object sender, EventArgs e)
        {
            this.State = this._isSelected ? TabButtonState.SelectedOver : TabButtonState.UnselectedOver;
        }
        private void TabButton_MouseLeave(object sender, EventArgs e)
        {
            this.State = this._isSelected ? TabButtonState.Selected : TabButtonState.Unselected;
        }

        /// <summary>
        /// A click always selects the tab. Within this class, only setting State to Unselected
        /// clears the flag again.
        /// </summary>
        private void TabButton_Click(object sender, EventArgs e)
        {
            this._isSelected = true;
            this.State = TabButtonState.SelectedOver;
        }


        /// <summary>
        /// White is used for hovered states and grey for resting states, whatever the selection.
        /// </summary>
        private static Color focusedForecolor   = Color.White;
        private static Color unfocusedForecolor = Color.FromArgb(160,160,160);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is docked to fill the 60 by 33 control, with its text centred.
        /// </summary>
        private void InitializeComponent()
        {
            this.text_lbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // text_lbl
            // 
            this.text_lbl.BackColor = System.Drawing.Color.Transparent;
            this.text_lbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.text_lbl.Location = new System.Drawing.Point(0, 0);
            this.text_lbl.Name = "text_lbl";
            this.text_lbl.Size = new System.Drawing.Size(60, 33);
            this.text_lbl.TabIndex = 1;
            this.text_lbl.Text = "label1";
            this.text_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TabButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.text_lbl);
            this.Name = "TabButton";
            this.Size = new System.Drawing.Size(60, 33);
            this.Click += new System.EventHandler(this.TabButton_Click);
            this.MouseEnter += new System.EventHandler(this.TabButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.TabButton_MouseLeave);
            this.ResumeLayout(false);

        }
	}
}
