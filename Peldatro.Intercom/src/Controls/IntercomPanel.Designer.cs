namespace Peldatro.Intercom.Controls
{
	partial class IntercomPanel
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntercomPanel));
			this.SuspendLayout();
			// 
			// IntercomPanel
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
			this.DoubleBuffered = true;
			this.Name = "IntercomPanel";
			resources.ApplyResources(this, "$this");
			this.SizeChanged += new System.EventHandler(this.IntercomPanel_SizeChanged);
			this.VisibleChanged += new System.EventHandler(this.IntercomPanel_VisibleChanged);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.IntercomPanel_DragDrop);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.IntercomPanel_DragOver);
			this.DragLeave += new System.EventHandler(this.IntercomPanel_DragLeave);
			this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.IntercomPanel_GiveFeedback);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.IntercomPanel_Paint);
			this.Leave += new System.EventHandler(this.IntercomPanel_Leave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.IntercomPanel_MouseDown);
			this.MouseEnter += new System.EventHandler(this.IntercomPanel_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.IntercomPanel_Leave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.IntercomPanel_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.IntercomPanel_MouseUp);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
