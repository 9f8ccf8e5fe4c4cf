/*
 * Shows a borderless, topmost form that stays out of the taskbar, at 80% opacity, with a message
 * centred on a docked label over a stretched background image. If a positive delay is given, a
 * one-shot threading timer closes the form after that many seconds by marshalling Close to the UI
 * thread. SetFormToTransparent adds layered and click-through extended styles on top of
 * InitialStyle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public partial class TranslucentStatusWindow : Form
    {
		private System.Threading.Timer _timer = null;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(nint hWnd, int nIndex, long dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        public static extern bool SetLayeredWindowAttributes(nint hWnd, int crKey, byte alpha, UInt32 dwFlags);

        public int InitialStyle { get; set; }

        public TranslucentStatusWindow(string text, int visibleDelaySeconds)
        {
            try
            {
            	this.ShowInTaskbar = false;
            	this.FormBorderStyle = FormBorderStyle.None;
            	this.StartPosition = FormStartPosition.CenterScreen;
            	this.TopMost = TopLevel = true;
            	
	            InitializeComponent();
	            Opacity = 0.8;
	            BackgroundImage = VisualComponents.Properties.Resources.CloseFormBG;
                this.BackgroundImageLayout = ImageLayout.Stretch;
	
	            Label label = new Label();
	            label.ForeColor = Color.FromArgb(0, 0, 0);
	            label.Text = text;
	            label.Dock = DockStyle.Fill;
	            label.TextAlign = ContentAlignment.MiddleCenter;
	            label.Font = new Font("Segoe UI", 15F);
	            label.BackColor = Color.Transparent;
	            Image back = VisualComponents.Properties.Resources.CloseFormBG;
	            label.Image = back;
	
	            label.Parent = this;
	            label.Visible = true;
	            this.Controls.Add(label);
	            this.Size = new Size(300, 100);
	            
	            if (visibleDelaySeconds > 0)
                {
            	    // Due time is in milliseconds, so 3 seconds becomes 3000; a period of -1 makes
            	    // the timer fire only once. With a delay of zero or less, the caller must
            	    // close the form.
            	    _timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerTick), null, visibleDelaySeconds * 1000, -1);
                }
            }
            catch
            {
                // Any failure while building disposes the form and is passed on to the
                // caller.
                base.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so Close is posted via BeginInvoke; when the form is not
        /// visible, the tick only disposes the timer.
        /// </summary>
        private void TimerTick(object pid)
        {
            try
            {
				_timer.Dispose();
                if (this.Visible)
                {
                    this.BeginInvoke(new MethodInvoker(() => { this.Close(); }));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Index -20 selects the extended window style; 0x80000 and 0x20 add the layered and
        /// transparent bits to InitialStyle, and flag 2 applies an alpha of 178 of 255, since
        /// Convert.ToByte rounds 178.5 to the even value.
        /// </summary>
        public void SetFormToTransparent()
        {
        	SetWindowLong(this.Handle,
        	              -20,
                          InitialStyle | 0x80000 | 0x20);
        	SetLayeredWindowAttributes(this.Handle,
                                       0,
                                       Convert.ToByte(178.5),
                                       2);
        }
    }
}
