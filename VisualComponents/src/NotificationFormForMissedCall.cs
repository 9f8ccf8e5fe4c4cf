/*
 * Shows a borderless pop-up in the bottom-right corner of the primary screen with an image, a
 * caption and the day and time of a missed call. A static CloseNotification event ties every
 * instance together: each new pop-up first raises it to close any open ones, then adds its own
 * close handler. A pop-up also closes when the main form's visibility changes. Any mouse click on
 * the form, caption or icon raises Clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualComponents
{
    public class NotificationFormForMissedCall : Form
    {
        private Timer closeTimer = new Timer();
        public const int defaultTimeout = 15000;
        private int Timeout;
        private int borderWidth = 4;
        private Color borderColor = Color.FromArgb(81, 81, 81);
        private Form mainForm;
        private bool hasBorder;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox Icon_pbx;
        private System.Windows.Forms.Label caption_lbl;
        private System.Windows.Forms.Label lastRing_time;
        /// <summary>
        /// Raised from OnMouseClick for clicks on the form itself and for clicks that the Load
        /// handler forwards from the caption and the icon.
        /// </summary>
        public event EventHandler Clicked;

        private void OnClicked()
        {
            if (Clicked != null) Clicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// mainform must not be null, because its VisibleChanged event is subscribed without a
        /// check; img may be null, which leaves the picture box empty.
        /// </summary>
        public NotificationFormForMissedCall(DateTime missedRings, Form mainform, Image img = null, string caption = "", int timeout = defaultTimeout)
        {
            InitializeComponent();
            // Must run before the subscription below, or this new form would close itself. Earlier
            // notifications close, so only one stays open.
            CloseOldNotification();

            CloseNotification += close;

            // This reads Width after InitializeComponent, and with no border the form is 275x89.
            // On a 1920x1040 working area, for example, it lands at (1645, 951), flush with the
            // right edge and the top of the taskbar.
            Location = new System.Drawing.Point(
                            Screen.PrimaryScreen.WorkingArea.Right - this.Width, //X – правая граница экрана
                            Screen.PrimaryScreen.WorkingArea.Bottom - this.Height); //Y – нижняя граница экрана
            this.mainForm = mainform;
            // Closes the pop-up on any change of the main form's visibility, both showing and
            // hiding.
            this.mainForm.VisibleChanged += close;

            Picture = img;
            caption_lbl.Text = caption;
            // E.g. 14:07 on 5 March gives 05.03 and 14:07.
            lastRing_time.Text = Messages.LastRingTime + "  " + missedRings.ToString("dd.MM") + "  " + Messages.At + "  " + missedRings.ToString("HH:mm");  
            Timeout = timeout;
        }

        /// <summary>
        /// Static, so it holds a reference to every open notification until its close handler
        /// removes itself.
        /// </summary>
        public static event EventHandler CloseNotification;

        /// <summary>
        /// Public, so other code can dismiss whichever notification is open; it passes null as the
        /// sender.
        /// </summary>
        public static void CloseOldNotification()
        {
            if (CloseNotification != null) CloseNotification(null, EventArgs.Empty);
        }

        private void NotificationFormForMissedCall_Load(object sender, EventArgs e)
        {
            ShowInTaskbar = false;
            ShowIcon = false;
            TopMost = true;
            TopLevel = true;

            // Replaces the field defaults (width 4, dark grey) with a one-pixel black border.
            HasBorder = true;
            BorderWidth = 1;
            BorderColor = Color.Black;
            // Clicks on the caption and the icon are forwarded as a left click so they raise
            // Clicked; the time label is not wired.
            caption_lbl.MouseClick += (o, ev) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
            Icon_pbx.MouseClick += (o, ev) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        }

        /// <summary>
        /// Handles both CloseNotification and the main form's VisibleChanged event, so it ignores
        /// its arguments.
        /// </summary>
        private void close(object sender, EventArgs e)
        {
            // Unsubscribe first so later visibility changes of the main form do not reach this
            // closed form.
            if (mainForm != null) mainForm.VisibleChanged -= close;
            CloseNotification -= close;
            closeTimer.Stop();
            closeTimer.Dispose();
            this.Close();
            base.Dispose();
        }

        /// <summary>
        /// These three values are read only in the Paint handler, and setting them does not
        /// invalidate the form, so a change shows at the next repaint.
        /// </summary>
        public bool HasBorder
        {
            get { return hasBorder; }
            set { hasBorder = value; }
        }

        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// Wraps the form's own BackColor, which InitializeComponent sets to gray.
        /// </summary>
        public Color BackGroundColor
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        public Color CaptionColor
        {
            get { return caption_lbl.ForeColor; }
            set { caption_lbl.ForeColor = value; }
        }

        public Image Picture
        {
            get { return Icon_pbx.Image; }
            set { Icon_pbx.Image = value; }
        }

        private void NotificationForm_Paint(object sender, PaintEventArgs e)
        {
            if (this.hasBorder)
            {
                // The pen is centred on the line, so the rectangle is inset by half the width; at
                // width 1 on a 275x89 form it is (0, 0, 274, 88), putting the line on the
                // outermost pixels.
                Rectangle drawRectangle = new Rectangle(this.borderWidth / 2, this.borderWidth / 2, this.Width - this.borderWidth, this.Height - this.borderWidth);
                Graphics g = e.Graphics;
                using (Pen p = new Pen(this.BorderColor, this.borderWidth))
                {
                    g.DrawRectangle(p, drawRectangle);
                }
            }
        }

        /// <summary>
        /// Clicked fires before the base handler runs; an exception from either one is caught and
        /// dropped, so it never leaves this method.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            try{
                OnClicked();
                base.OnMouseClick(e);
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides laying out the controls, this wires the Load and Paint handlers that set up the
        /// border, the window flags and the click forwarding.
        /// </summary>
        private void InitializeComponent()
        {
            this.Icon_pbx = new System.Windows.Forms.PictureBox();
            this.caption_lbl = new System.Windows.Forms.Label();
            this.lastRing_time = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Icon_pbx)).BeginInit();
            this.SuspendLayout();
            // 
            // Icon_pbx
            // 
            this.Icon_pbx.Location = new System.Drawing.Point(12, 20);
            this.Icon_pbx.Margin = new System.Windows.Forms.Padding(0);
            this.Icon_pbx.Name = "Icon_pbx";
            this.Icon_pbx.Size = new System.Drawing.Size(48, 48);
            this.Icon_pbx.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Icon_pbx.TabIndex = 0;
            this.Icon_pbx.TabStop = false;
            // 
            // caption_lbl
            // 
            this.caption_lbl.AutoSize = true;
            this.caption_lbl.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.caption_lbl.Location = new System.Drawing.Point(66, 9);
            this.caption_lbl.MaximumSize = new System.Drawing.Size(180, 0);
            this.caption_lbl.MinimumSize = new System.Drawing.Size(150, 37);
            this.caption_lbl.Name = "caption_lbl";
            this.caption_lbl.Size = new System.Drawing.Size(150, 37);
            this.caption_lbl.TabIndex = 1;
            // 
            // lastRing_time
            // 
            this.lastRing_time.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lastRing_time.ForeColor = System.Drawing.Color.Black;
            this.lastRing_time.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lastRing_time.Location = new System.Drawing.Point(67, 50);
            this.lastRing_time.Name = "lastRing_time";
            this.lastRing_time.Size = new System.Drawing.Size(202, 30);
            this.lastRing_time.TabIndex = 11;
            this.lastRing_time.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NotificationFormForMissedCall
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(275, 89);
            this.Controls.Add(this.lastRing_time);
            this.Controls.Add(this.Icon_pbx);
            this.Controls.Add(this.caption_lbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NotificationFormForMissedCall";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NotificationForm";
            this.Load += new System.EventHandler(this.NotificationFormForMissedCall_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NotificationForm_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.Icon_pbx)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
