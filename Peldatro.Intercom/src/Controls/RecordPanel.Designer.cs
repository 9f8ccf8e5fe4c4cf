namespace Peldatro.Intercom.Controls
{
    partial class RecordPanel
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
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // RecordPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.Name = "RecordPanel";
            this.Size = new System.Drawing.Size(150, 200);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RecordPanel_MouseDown);
            this.MouseEnter += new System.EventHandler(this.RecordPanel_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.RecordPanel_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RecordPanel_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RecordPanel_MouseUp);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip;
    }
}
