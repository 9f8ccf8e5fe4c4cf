namespace Peldatro.Intercom.Forms
{
    partial class IntercomForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            this.pnlVideo = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlNotification = new System.Windows.Forms.Panel();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.flpLeft = new System.Windows.Forms.FlowLayoutPanel();
            this.btTalk = new XCtrls_i.BitmapButton();
            this.btOpen = new XCtrls_i.BitmapButton();
            this.flpRight = new System.Windows.Forms.FlowLayoutPanel();
            this.pbIncoming = new System.Windows.Forms.PictureBox();
            this.btSnapshot = new XCtrls_i.BitmapButton();
            this.btRecord = new XCtrls_i.BitmapButton();
            this.btSound = new XCtrls_i.BitmapButton();
            this.btSettings = new XCtrls_i.BitmapButton();
            this.btExit = new XCtrls_i.BitmapButton();
            this.pbResize = new System.Windows.Forms.PictureBox();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlVideo.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.flpLeft.SuspendLayout();
            this.flpRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // header
            // 
            this.header.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.header.BtCloseVisible = false;
            this.header.BtMaximizeVisible = true;
            this.header.BtMinimizeVisible = true;
            this.header.Dock = System.Windows.Forms.DockStyle.Top;
            this.header.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.header.Name = "header";
            this.header.Parent = this;
            this.header.Size = new System.Drawing.Size(636, 30);
            // 
            // pnlVideo
            // 
            this.pnlVideo.BackColor = System.Drawing.Color.Black;
            this.pnlVideo.Controls.Add(this.pnlNotification);
            this.pnlVideo.Controls.Add(this.lblStatus);
            this.pnlVideo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVideo.Name = "pnlVideo";
            this.pnlVideo.DoubleClick += new System.EventHandler(this.pnlVideo_DoubleClick);
            this.pnlVideo.MouseEnter += new System.EventHandler(this.child_MouseEnter);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(142, 142, 142);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblStatus.DoubleClick += new System.EventHandler(this.pnlVideo_DoubleClick);
            this.lblStatus.MouseEnter += new System.EventHandler(this.child_MouseEnter);
            // 
            // pnlNotification
            // 
            this.pnlNotification.Location = new System.Drawing.Point(0, 0);
            this.pnlNotification.Name = "pnlNotification";
            this.pnlNotification.Visible = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.pnlButtons.Controls.Add(this.flpLeft);
            this.pnlButtons.Controls.Add(this.flpRight);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(636, 56);
            this.pnlButtons.MouseEnter += new System.EventHandler(this.child_MouseEnter);
            // 
            // flpLeft
            // 
            this.flpLeft.Controls.Add(this.btTalk);
            this.flpLeft.Controls.Add(this.btOpen);
            this.flpLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpLeft.Name = "flpLeft";
            this.flpLeft.WrapContents = false;
            // 
            // btTalk
            // 
            this.btTalk.ClampDelay = -1;
            this.btTalk.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btTalk.Name = "btTalk";
            this.btTalk.Click += new System.EventHandler(this.btTalk_Click);
            // 
            // btOpen
            // 
            this.btOpen.AutoUnclampOnTimeout = true;
            this.btOpen.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btOpen.Name = "btOpen";
            this.btOpen.Tag = 0;
            this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
            // 
            // flpRight
            // 
            this.flpRight.AutoSize = true;
            this.flpRight.Controls.Add(this.pbIncoming);
            this.flpRight.Controls.Add(this.btSnapshot);
            this.flpRight.Controls.Add(this.btRecord);
            this.flpRight.Controls.Add(this.btSound);
            this.flpRight.Controls.Add(this.btSettings);
            this.flpRight.Controls.Add(this.btExit);
            this.flpRight.Controls.Add(this.pbResize);
            this.flpRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.flpRight.Name = "flpRight";
            this.flpRight.WrapContents = false;
            // 
            // pbIncoming
            // 
            this.pbIncoming.Image = Peldatro.Intercom.Properties.Resources.IncomingCallIcon;
            this.pbIncoming.Name = "pbIncoming";
            this.pbIncoming.Size = new System.Drawing.Size(32, 48);
            this.pbIncoming.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbIncoming.Visible = false;
            // 
            // btSnapshot
            // 
            this.btSnapshot.AutoUnclampOnTimeout = true;
            this.btSnapshot.ImageInactive = Peldatro.Intercom.Properties.Resources.SnapshotInactive;
            this.btSnapshot.ImageMouseOver = Peldatro.Intercom.Properties.Resources.SnapshotOver;
            this.btSnapshot.ImageNormal = Peldatro.Intercom.Properties.Resources.SnapshotNormal;
            this.btSnapshot.ImagePressed = Peldatro.Intercom.Properties.Resources.SnapshotPressed;
            this.btSnapshot.Name = "btSnapshot";
            this.btSnapshot.Size = new System.Drawing.Size(48, 48);
            this.btSnapshot.Text = "Snap";
            this.btSnapshot.Click += new System.EventHandler(this.btSnapshot_Click);
            // 
            // btRecord
            // 
            this.btRecord.ClampDelay = -1;
            this.btRecord.ImageClampedMouseOver = Peldatro.Intercom.Properties.Resources.MyRecordsPressedOver;
            this.btRecord.ImageInactive = Peldatro.Intercom.Properties.Resources.MyRecordsInactive;
            this.btRecord.ImageMouseOver = Peldatro.Intercom.Properties.Resources.MyRecordsOver;
            this.btRecord.ImageNormal = Peldatro.Intercom.Properties.Resources.MyRecordsNormal;
            this.btRecord.ImagePressed = Peldatro.Intercom.Properties.Resources.MyRecordsPressed;
            this.btRecord.Name = "btRecord";
            this.btRecord.Size = new System.Drawing.Size(48, 48);
            this.btRecord.Text = "Record";
            this.btRecord.Click += new System.EventHandler(this.btRecord_Click);
            // 
            // btSound
            // 
            this.btSound.AutoUnclampOnTimeout = true;
            this.btSound.Name = "btSound";
            this.btSound.Size = new System.Drawing.Size(48, 48);
            this.btSound.Text = "Sound";
            this.btSound.Click += new System.EventHandler(this.btSound_Click);
            // 
            // btSettings
            // 
            this.btSettings.AutoUnclampOnTimeout = true;
            this.btSettings.ImageMouseOver = Peldatro.Intercom.Properties.Resources.SettingsOver_Pressed;
            this.btSettings.ImageNormal = Peldatro.Intercom.Properties.Resources.SettingsNormal;
            this.btSettings.ImagePressed = Peldatro.Intercom.Properties.Resources.SettingsOver_Pressed;
            this.btSettings.Name = "btSettings";
            this.btSettings.Size = new System.Drawing.Size(48, 48);
            this.btSettings.Text = "Settings";
            this.btSettings.Click += new System.EventHandler(this.btSettings_Click);
            // 
            // btExit
            // 
            this.btExit.AutoUnclampOnTimeout = true;
            this.btExit.ImageMouseOver = Peldatro.Intercom.Properties.Resources.ExitOver;
            this.btExit.ImageNormal = Peldatro.Intercom.Properties.Resources.ExitNormal;
            this.btExit.ImagePressed = Peldatro.Intercom.Properties.Resources.ExitOver;
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(48, 48);
            this.btExit.Text = "Exit";
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // pbResize
            // 
            this.pbResize.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.pbResize.Image = Peldatro.Intercom.Properties.Resources.right_resize_ico_Normal.ToBitmap();
            this.pbResize.Name = "pbResize";
            this.pbResize.Size = new System.Drawing.Size(16, 48);
            this.pbResize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbResize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbResize_MouseDown);
            this.pbResize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbResize_MouseMove);
            this.pbResize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbResize_MouseUp);
            // 
            // IntercomForm
            // 
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.ClientSize = new System.Drawing.Size(640, 540);
            this.Controls.Add(this.pnlVideo);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.header);
            this.ForeColor = System.Drawing.SystemColors.Control;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(320, 280);
            this.Name = "IntercomForm";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.pnlVideo.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtons.PerformLayout();
            this.flpLeft.ResumeLayout(false);
            this.flpRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Peldatro.Intercom.Components.FormHeader header;
        private System.Windows.Forms.Panel pnlVideo;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel pnlNotification;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.FlowLayoutPanel flpLeft;
        private XCtrls_i.BitmapButton btTalk;
        private XCtrls_i.BitmapButton btOpen;
        private System.Windows.Forms.FlowLayoutPanel flpRight;
        private System.Windows.Forms.PictureBox pbIncoming;
        private XCtrls_i.BitmapButton btSnapshot;
        private XCtrls_i.BitmapButton btRecord;
        private XCtrls_i.BitmapButton btSound;
        private XCtrls_i.BitmapButton btSettings;
        private XCtrls_i.BitmapButton btExit;
        private System.Windows.Forms.PictureBox pbResize;
        private System.Windows.Forms.ToolTip tooltip;
    }
}
