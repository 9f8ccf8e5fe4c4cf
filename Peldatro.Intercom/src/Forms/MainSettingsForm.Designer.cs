namespace Peldatro.Intercom.Forms
{
    partial class MainSettingsForm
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
            this.gbIntercoms = new System.Windows.Forms.GroupBox();
            this.lbIntercoms = new System.Windows.Forms.ListBox();
            this.btAdd = new XCtrls_i.BitmapButton();
            this.btEdit = new XCtrls_i.BitmapButton();
            this.btDelete = new XCtrls_i.BitmapButton();
            this.btNetwork = new System.Windows.Forms.Button();
            this.btPassword = new System.Windows.Forms.Button();
            this.btImage = new System.Windows.Forms.Button();
            this.btOutputs = new System.Windows.Forms.Button();
            this.btRing1 = new System.Windows.Forms.Button();
            this.btRing2 = new System.Windows.Forms.Button();
            this.gbIntercom = new System.Windows.Forms.GroupBox();
            this.cbShowWindowOnCall = new System.Windows.Forms.CheckBox();
            this.cbHideOnInactivity = new System.Windows.Forms.CheckBox();
            this.nudHideTime = new System.Windows.Forms.NumericUpDown();
            this.cbShowCallNotification = new System.Windows.Forms.CheckBox();
            this.cbShowMissedNotification = new System.Windows.Forms.CheckBox();
            this.cbIncomingSound = new System.Windows.Forms.CheckBox();
            this.gbApp = new System.Windows.Forms.GroupBox();
            this.cbRunOnStartup = new System.Windows.Forms.CheckBox();
            this.cbTopMost = new System.Windows.Forms.CheckBox();
            this.cbPlayCallSound = new System.Windows.Forms.CheckBox();
            this.tbCallSound = new System.Windows.Forms.TextBox();
            this.btCallSound = new System.Windows.Forms.Button();
            this.cbPlayOpenSound = new System.Windows.Forms.CheckBox();
            this.tbOpenSound = new System.Windows.Forms.TextBox();
            this.btOpenSound = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.gbIntercoms.SuspendLayout();
            this.gbIntercom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHideTime)).BeginInit();
            this.gbApp.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbIntercoms
            // 
            this.gbIntercoms.Controls.Add(this.lbIntercoms);
            this.gbIntercoms.Controls.Add(this.btAdd);
            this.gbIntercoms.Controls.Add(this.btEdit);
            this.gbIntercoms.Controls.Add(this.btDelete);
            this.gbIntercoms.Controls.Add(this.btNetwork);
            this.gbIntercoms.Controls.Add(this.btPassword);
            this.gbIntercoms.Controls.Add(this.btImage);
            this.gbIntercoms.Controls.Add(this.btOutputs);
            this.gbIntercoms.Controls.Add(this.btRing1);
            this.gbIntercoms.Controls.Add(this.btRing2);
            this.gbIntercoms.Location = new System.Drawing.Point(12, 12);
            this.gbIntercoms.Name = "gbIntercoms";
            this.gbIntercoms.Size = new System.Drawing.Size(290, 376);
            this.gbIntercoms.Text = "Intercoms";
            // 
            // lbIntercoms
            // 
            this.lbIntercoms.Location = new System.Drawing.Point(10, 20);
            this.lbIntercoms.Name = "lbIntercoms";
            this.lbIntercoms.Size = new System.Drawing.Size(222, 160);
            this.lbIntercoms.SelectedIndexChanged += new System.EventHandler(this.lbIntercoms_SelectedIndexChanged);
            // 
            // btAdd
            // 
            this.btAdd.AutoUnclampOnTimeout = true;
            this.btAdd.ImageInactive = Peldatro.Intercom.Properties.Resources.IntercomAddInactive;
            this.btAdd.ImageMouseOver = Peldatro.Intercom.Properties.Resources.IntercomAddOver;
            this.btAdd.ImageNormal = Peldatro.Intercom.Properties.Resources.IntercomAddNormal;
            this.btAdd.ImagePressed = Peldatro.Intercom.Properties.Resources.IntercomAddPressed;
            this.btAdd.Location = new System.Drawing.Point(242, 20);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(36, 36);
            this.btAdd.Text = "Add";
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btEdit
            // 
            this.btEdit.AutoUnclampOnTimeout = true;
            this.btEdit.ImageInactive = Peldatro.Intercom.Properties.Resources.IntercomEditInactive;
            this.btEdit.ImageMouseOver = Peldatro.Intercom.Properties.Resources.IntercomEditOver;
            this.btEdit.ImageNormal = Peldatro.Intercom.Properties.Resources.IntercomEditNormal;
            this.btEdit.ImagePressed = Peldatro.Intercom.Properties.Resources.IntercomEditPressed;
            this.btEdit.Location = new System.Drawing.Point(242, 62);
            this.btEdit.Name = "btEdit";
            this.btEdit.Size = new System.Drawing.Size(36, 36);
            this.btEdit.Text = "Edit";
            this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
            // 
            // btDelete
            // 
            this.btDelete.AutoUnclampOnTimeout = true;
            this.btDelete.ImageInactive = Peldatro.Intercom.Properties.Resources.IntercomDelInactive;
            this.btDelete.ImageMouseOver = Peldatro.Intercom.Properties.Resources.IntercomDelOver;
            this.btDelete.ImageNormal = Peldatro.Intercom.Properties.Resources.IntercomDelNormal;
            this.btDelete.ImagePressed = Peldatro.Intercom.Properties.Resources.IntercomDellPressed;
            this.btDelete.Location = new System.Drawing.Point(242, 104);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(36, 36);
            this.btDelete.Text = "Delete";
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // btNetwork
            // 
            this.btNetwork.Location = new System.Drawing.Point(10, 190);
            this.btNetwork.Name = "btNetwork";
            this.btNetwork.Size = new System.Drawing.Size(268, 26);
            this.btNetwork.Click += new System.EventHandler(this.btNetwork_Click);
            // 
            // btPassword
            // 
            this.btPassword.Location = new System.Drawing.Point(10, 220);
            this.btPassword.Name = "btPassword";
            this.btPassword.Size = new System.Drawing.Size(268, 26);
            this.btPassword.Click += new System.EventHandler(this.btPassword_Click);
            // 
            // btImage
            // 
            this.btImage.Location = new System.Drawing.Point(10, 250);
            this.btImage.Name = "btImage";
            this.btImage.Size = new System.Drawing.Size(268, 26);
            this.btImage.Click += new System.EventHandler(this.btImage_Click);
            // 
            // btOutputs
            // 
            this.btOutputs.Location = new System.Drawing.Point(10, 280);
            this.btOutputs.Name = "btOutputs";
            this.btOutputs.Size = new System.Drawing.Size(268, 26);
            this.btOutputs.Click += new System.EventHandler(this.btOutputs_Click);
            // 
            // btRing1
            // 
            this.btRing1.Location = new System.Drawing.Point(10, 310);
            this.btRing1.Name = "btRing1";
            this.btRing1.Size = new System.Drawing.Size(268, 26);
            this.btRing1.Click += new System.EventHandler(this.btRing1_Click);
            // 
            // btRing2
            // 
            this.btRing2.Location = new System.Drawing.Point(10, 340);
            this.btRing2.Name = "btRing2";
            this.btRing2.Size = new System.Drawing.Size(268, 26);
            this.btRing2.Click += new System.EventHandler(this.btRing2_Click);
            // 
            // gbIntercom
            // 
            this.gbIntercom.Controls.Add(this.cbShowWindowOnCall);
            this.gbIntercom.Controls.Add(this.cbHideOnInactivity);
            this.gbIntercom.Controls.Add(this.nudHideTime);
            this.gbIntercom.Controls.Add(this.cbShowCallNotification);
            this.gbIntercom.Controls.Add(this.cbShowMissedNotification);
            this.gbIntercom.Controls.Add(this.cbIncomingSound);
            this.gbIntercom.Location = new System.Drawing.Point(312, 12);
            this.gbIntercom.Name = "gbIntercom";
            this.gbIntercom.Size = new System.Drawing.Size(300, 150);
            this.gbIntercom.Text = "Selected intercom";
            // 
            // cbShowWindowOnCall
            // 
            this.cbShowWindowOnCall.Location = new System.Drawing.Point(10, 20);
            this.cbShowWindowOnCall.Name = "cbShowWindowOnCall";
            this.cbShowWindowOnCall.Size = new System.Drawing.Size(280, 22);
            this.cbShowWindowOnCall.Text = "Show the window on a call";
            this.cbShowWindowOnCall.CheckedChanged += new System.EventHandler(this.cbShowWindowOnCall_CheckedChanged);
            // 
            // cbHideOnInactivity
            // 
            this.cbHideOnInactivity.Location = new System.Drawing.Point(10, 44);
            this.cbHideOnInactivity.Name = "cbHideOnInactivity";
            this.cbHideOnInactivity.Size = new System.Drawing.Size(210, 22);
            this.cbHideOnInactivity.Text = "Switch back after, s";
            // 
            // nudHideTime
            // 
            this.nudHideTime.Location = new System.Drawing.Point(226, 44);
            this.nudHideTime.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
            this.nudHideTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudHideTime.Name = "nudHideTime";
            this.nudHideTime.Size = new System.Drawing.Size(64, 22);
            this.nudHideTime.Value = new decimal(new int[] { 6, 0, 0, 0 });
            // 
            // cbShowCallNotification
            // 
            this.cbShowCallNotification.Location = new System.Drawing.Point(10, 68);
            this.cbShowCallNotification.Name = "cbShowCallNotification";
            this.cbShowCallNotification.Size = new System.Drawing.Size(280, 22);
            this.cbShowCallNotification.Text = "Notify of calls";
            this.cbShowCallNotification.CheckedChanged += new System.EventHandler(this.cbShowCallNotification_CheckedChanged);
            // 
            // cbShowMissedNotification
            // 
            this.cbShowMissedNotification.Location = new System.Drawing.Point(10, 92);
            this.cbShowMissedNotification.Name = "cbShowMissedNotification";
            this.cbShowMissedNotification.Size = new System.Drawing.Size(280, 22);
            this.cbShowMissedNotification.Text = "Notify of missed calls";
            // 
            // cbIncomingSound
            // 
            this.cbIncomingSound.Location = new System.Drawing.Point(10, 116);
            this.cbIncomingSound.Name = "cbIncomingSound";
            this.cbIncomingSound.Size = new System.Drawing.Size(280, 22);
            this.cbIncomingSound.Text = "Sound from the intercom";
            // 
            // gbApp
            // 
            this.gbApp.Controls.Add(this.cbRunOnStartup);
            this.gbApp.Controls.Add(this.cbTopMost);
            this.gbApp.Controls.Add(this.cbPlayCallSound);
            this.gbApp.Controls.Add(this.tbCallSound);
            this.gbApp.Controls.Add(this.btCallSound);
            this.gbApp.Controls.Add(this.cbPlayOpenSound);
            this.gbApp.Controls.Add(this.tbOpenSound);
            this.gbApp.Controls.Add(this.btOpenSound);
            this.gbApp.Location = new System.Drawing.Point(312, 168);
            this.gbApp.Name = "gbApp";
            this.gbApp.Size = new System.Drawing.Size(300, 182);
            this.gbApp.Text = "Application";
            // 
            // cbRunOnStartup
            // 
            this.cbRunOnStartup.Location = new System.Drawing.Point(10, 20);
            this.cbRunOnStartup.Name = "cbRunOnStartup";
            this.cbRunOnStartup.Size = new System.Drawing.Size(280, 22);
            this.cbRunOnStartup.Text = "Start with the system";
            // 
            // cbTopMost
            // 
            this.cbTopMost.Location = new System.Drawing.Point(10, 44);
            this.cbTopMost.Name = "cbTopMost";
            this.cbTopMost.Size = new System.Drawing.Size(280, 22);
            this.cbTopMost.Text = "Windows on top";
            // 
            // cbPlayCallSound
            // 
            this.cbPlayCallSound.Location = new System.Drawing.Point(10, 68);
            this.cbPlayCallSound.Name = "cbPlayCallSound";
            this.cbPlayCallSound.Size = new System.Drawing.Size(280, 22);
            this.cbPlayCallSound.Text = "Ring on a call";
            // 
            // tbCallSound
            // 
            this.tbCallSound.Location = new System.Drawing.Point(10, 92);
            this.tbCallSound.Name = "tbCallSound";
            this.tbCallSound.Size = new System.Drawing.Size(240, 22);
            // 
            // btCallSound
            // 
            this.btCallSound.Location = new System.Drawing.Point(256, 91);
            this.btCallSound.Name = "btCallSound";
            this.btCallSound.Size = new System.Drawing.Size(34, 24);
            this.btCallSound.Text = "...";
            this.btCallSound.Click += new System.EventHandler(this.btCallSound_Click);
            // 
            // cbPlayOpenSound
            // 
            this.cbPlayOpenSound.Location = new System.Drawing.Point(10, 124);
            this.cbPlayOpenSound.Name = "cbPlayOpenSound";
            this.cbPlayOpenSound.Size = new System.Drawing.Size(280, 22);
            this.cbPlayOpenSound.Text = "Sound on opening the door";
            // 
            // tbOpenSound
            // 
            this.tbOpenSound.Location = new System.Drawing.Point(10, 148);
            this.tbOpenSound.Name = "tbOpenSound";
            this.tbOpenSound.Size = new System.Drawing.Size(240, 22);
            // 
            // btOpenSound
            // 
            this.btOpenSound.Location = new System.Drawing.Point(256, 147);
            this.btOpenSound.Name = "btOpenSound";
            this.btOpenSound.Size = new System.Drawing.Size(34, 24);
            this.btOpenSound.Text = "...";
            this.btOpenSound.Click += new System.EventHandler(this.btOpenSound_Click);
            // 
            // btSave
            // 
            this.btSave.Location = new System.Drawing.Point(512, 360);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(100, 28);
            this.btSave.Text = "Save";
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // MainSettingsForm
            // 
            this.ClientSize = new System.Drawing.Size(624, 400);
            this.Controls.Add(this.gbIntercoms);
            this.Controls.Add(this.gbIntercom);
            this.Controls.Add(this.gbApp);
            this.Controls.Add(this.btSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainSettingsForm_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.MainSettingsForm_VisibleChanged);
            this.gbIntercoms.ResumeLayout(false);
            this.gbIntercom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudHideTime)).EndInit();
            this.gbApp.ResumeLayout(false);
            this.gbApp.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbIntercoms;
        private System.Windows.Forms.ListBox lbIntercoms;
        private XCtrls_i.BitmapButton btAdd;
        private XCtrls_i.BitmapButton btEdit;
        private XCtrls_i.BitmapButton btDelete;
        private System.Windows.Forms.Button btNetwork;
        private System.Windows.Forms.Button btPassword;
        private System.Windows.Forms.Button btImage;
        private System.Windows.Forms.Button btOutputs;
        private System.Windows.Forms.Button btRing1;
        private System.Windows.Forms.Button btRing2;
        private System.Windows.Forms.GroupBox gbIntercom;
        private System.Windows.Forms.CheckBox cbShowWindowOnCall;
        private System.Windows.Forms.CheckBox cbHideOnInactivity;
        private System.Windows.Forms.NumericUpDown nudHideTime;
        private System.Windows.Forms.CheckBox cbShowCallNotification;
        private System.Windows.Forms.CheckBox cbShowMissedNotification;
        private System.Windows.Forms.CheckBox cbIncomingSound;
        private System.Windows.Forms.GroupBox gbApp;
        private System.Windows.Forms.CheckBox cbRunOnStartup;
        private System.Windows.Forms.CheckBox cbTopMost;
        private System.Windows.Forms.CheckBox cbPlayCallSound;
        private System.Windows.Forms.TextBox tbCallSound;
        private System.Windows.Forms.Button btCallSound;
        private System.Windows.Forms.CheckBox cbPlayOpenSound;
        private System.Windows.Forms.TextBox tbOpenSound;
        private System.Windows.Forms.Button btOpenSound;
        private System.Windows.Forms.Button btSave;
        private System.Windows.Forms.ToolTip tooltip;
    }
}
