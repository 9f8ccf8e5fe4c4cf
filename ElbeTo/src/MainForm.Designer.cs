namespace ElbeTo
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAppConfiguration = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOpenIE = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNetworkSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiReboot = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSetDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFirmwareUpgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiJournals = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEventsJournal = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiErrorsJournal = new System.Windows.Forms.ToolStripMenuItem();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.chModel = new System.Windows.Forms.ColumnHeader();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chFirmware = new System.Windows.Forms.ColumnHeader();
            this.chIP = new System.Windows.Forms.ColumnHeader();
            this.chMac = new System.Windows.Forms.ColumnHeader();
            this.chPort = new System.Windows.Forms.ColumnHeader();
            this.chSeries = new System.Windows.Forms.ColumnHeader();
            this.cmsDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmiOpenIE = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiNetworkSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiReboot = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiSetDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiFirmwareUpgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.nmiShow = new System.Windows.Forms.ToolStripMenuItem();
            this.nmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.tsslDevices = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslState = new System.Windows.Forms.ToolStripStatusLabel();
            this.msMain.SuspendLayout();
            this.cmsDevice.SuspendLayout();
            this.cmsNotifyIcon.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            //
            // msMain
            //
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiFile, this.tsmiDevice, this.tsmiJournals });
            this.msMain.Name = "msMain";
            //
            // tsmiFile
            //
            this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiAppConfiguration, this.tsmiExit });
            this.tsmiFile.Name = "tsmiFile";
            this.tsmiFile.Text = Messages.File;
            this.tsmiAppConfiguration.Name = "tsmiAppConfiguration";
            this.tsmiAppConfiguration.Text = Messages.Parameters;
            this.tsmiAppConfiguration.Click += new System.EventHandler(this.tsmiAppConfiguration_Click);
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Text = Messages.Exit;
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            //
            // tsmiDevice
            //
            this.tsmiDevice.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmiOpenIE, this.tsmiNetworkSettings, this.tsmiReboot, this.tsmiSetDefault, this.tsmiFirmwareUpgrade });
            this.tsmiDevice.Name = "tsmiDevice";
            this.tsmiDevice.Text = Messages.Device;
            this.tsmiOpenIE.Name = "tsmiOpenIE";
            this.tsmiOpenIE.Text = Messages.OpenIE;
            this.tsmiOpenIE.Click += new System.EventHandler(this.tsmiOpenIE_Click);
            this.tsmiNetworkSettings.Name = "tsmiNetworkSettings";
            this.tsmiNetworkSettings.Text = Messages.NetworkSettings;
            this.tsmiNetworkSettings.Click += new System.EventHandler(this.tsmiNetworkSettings_Click);
            this.tsmiReboot.Name = "tsmiReboot";
            this.tsmiReboot.Text = Messages.Reboot;
            this.tsmiReboot.Click += new System.EventHandler(this.tsmiReboot_Click);
            this.tsmiSetDefault.Name = "tsmiSetDefault";
            this.tsmiSetDefault.Text = Messages.SetDefaultSettings;
            this.tsmiSetDefault.Click += new System.EventHandler(this.tsmiSetDefault_Click);
            this.tsmiFirmwareUpgrade.Name = "tsmiFirmwareUpgrade";
            this.tsmiFirmwareUpgrade.Text = Messages.FirmwareUpgrade;
            this.tsmiFirmwareUpgrade.Click += new System.EventHandler(this.tsmiFirmwareUpgrade_Click);
            //
            // tsmiJournals
            //
            this.tsmiJournals.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiEventsJournal, this.tsmiErrorsJournal });
            this.tsmiJournals.Name = "tsmiJournals";
            this.tsmiJournals.Text = Messages.Journals;
            this.tsmiEventsJournal.Name = "tsmiEventsJournal";
            this.tsmiEventsJournal.Text = Messages.EventLog;
            this.tsmiEventsJournal.Click += new System.EventHandler(this.tsmiEventsJournal_Click);
            this.tsmiErrorsJournal.Name = "tsmiErrorsJournal";
            this.tsmiErrorsJournal.Text = Messages.ErrorLog;
            this.tsmiErrorsJournal.Click += new System.EventHandler(this.tsmiErrorsJournal_Click);
            //
            // lvDevices
            //
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.chModel, this.chName, this.chFirmware, this.chIP, this.chMac, this.chPort, this.chSeries });
            this.lvDevices.ContextMenuStrip = this.cmsDevice;
            this.lvDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HideSelection = false;
            this.lvDevices.MultiSelect = false;
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.UseCompatibleStateImageBehavior = false;
            this.lvDevices.View = System.Windows.Forms.View.Details;
            this.lvDevices.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
            this.lvDevices.DoubleClick += new System.EventHandler(this.tsmiOpenIE_Click);
            this.chModel.Text = Messages.ColModel;
            this.chModel.Width = 170;
            this.chName.Text = Messages.ColName;
            this.chName.Width = 120;
            this.chFirmware.Text = Messages.ColFirmware;
            this.chFirmware.Width = 110;
            this.chIP.Text = Messages.ColIP;
            this.chIP.Width = 110;
            this.chMac.Text = Messages.ColMac;
            this.chMac.Width = 130;
            this.chPort.Text = Messages.ColPort;
            this.chPort.Width = 90;
            this.chSeries.Text = Messages.ColSeries;
            this.chSeries.Width = 70;
            //
            // cmsDevice
            //
            this.cmsDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.cmiOpenIE, this.cmiNetworkSettings, this.cmiReboot, this.cmiSetDefault, this.cmiFirmwareUpgrade });
            this.cmsDevice.Name = "cmsDevice";
            this.cmiOpenIE.Name = "cmiOpenIE";
            this.cmiOpenIE.Text = Messages.OpenIE;
            this.cmiOpenIE.Click += new System.EventHandler(this.tsmiOpenIE_Click);
            this.cmiNetworkSettings.Name = "cmiNetworkSettings";
            this.cmiNetworkSettings.Text = Messages.NetworkSettings;
            this.cmiNetworkSettings.Click += new System.EventHandler(this.tsmiNetworkSettings_Click);
            this.cmiReboot.Name = "cmiReboot";
            this.cmiReboot.Text = Messages.Reboot;
            this.cmiReboot.Click += new System.EventHandler(this.tsmiReboot_Click);
            this.cmiSetDefault.Name = "cmiSetDefault";
            this.cmiSetDefault.Text = Messages.SetDefaultSettings;
            this.cmiSetDefault.Click += new System.EventHandler(this.tsmiSetDefault_Click);
            this.cmiFirmwareUpgrade.Name = "cmiFirmwareUpgrade";
            this.cmiFirmwareUpgrade.Text = Messages.FirmwareUpgrade;
            this.cmiFirmwareUpgrade.Click += new System.EventHandler(this.tsmiFirmwareUpgrade_Click);
            //
            // cmsNotifyIcon
            //
            this.cmsNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.nmiShow, this.nmiExit });
            this.cmsNotifyIcon.Name = "cmsNotifyIcon";
            this.nmiShow.Name = "nmiShow";
            this.nmiShow.Text = Messages.Show;
            this.nmiShow.Click += new System.EventHandler(this.tsmiShow_Click);
            this.nmiExit.Name = "nmiExit";
            this.nmiExit.Text = Messages.Exit;
            this.nmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            //
            // ssMain
            //
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsslDevices, this.tsslState });
            this.ssMain.Name = "ssMain";
            this.tsslDevices.Name = "tsslDevices";
            this.tsslState.Name = "tsslState";
            this.tsslState.Spring = true;
            this.tsslState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // MainForm
            //
            this.ClientSize = new System.Drawing.Size(820, 420);
            this.Controls.Add(this.lvDevices);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.msMain);
            this.MainMenuStrip = this.msMain;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.cmsDevice.ResumeLayout(false);
            this.cmsNotifyIcon.ResumeLayout(false);
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip msMain;
        private System.Windows.Forms.ToolStripMenuItem tsmiFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiAppConfiguration;
        private System.Windows.Forms.ToolStripMenuItem tsmiExit;
        private System.Windows.Forms.ToolStripMenuItem tsmiDevice;
        private System.Windows.Forms.ToolStripMenuItem tsmiOpenIE;
        private System.Windows.Forms.ToolStripMenuItem tsmiNetworkSettings;
        private System.Windows.Forms.ToolStripMenuItem tsmiReboot;
        private System.Windows.Forms.ToolStripMenuItem tsmiSetDefault;
        private System.Windows.Forms.ToolStripMenuItem tsmiFirmwareUpgrade;
        private System.Windows.Forms.ToolStripMenuItem tsmiJournals;
        private System.Windows.Forms.ToolStripMenuItem tsmiEventsJournal;
        private System.Windows.Forms.ToolStripMenuItem tsmiErrorsJournal;
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader chModel;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chFirmware;
        private System.Windows.Forms.ColumnHeader chIP;
        private System.Windows.Forms.ColumnHeader chMac;
        private System.Windows.Forms.ColumnHeader chPort;
        private System.Windows.Forms.ColumnHeader chSeries;
        private System.Windows.Forms.ContextMenuStrip cmsDevice;
        private System.Windows.Forms.ToolStripMenuItem cmiOpenIE;
        private System.Windows.Forms.ToolStripMenuItem cmiNetworkSettings;
        private System.Windows.Forms.ToolStripMenuItem cmiReboot;
        private System.Windows.Forms.ToolStripMenuItem cmiSetDefault;
        private System.Windows.Forms.ToolStripMenuItem cmiFirmwareUpgrade;
        private System.Windows.Forms.ContextMenuStrip cmsNotifyIcon;
        private System.Windows.Forms.ToolStripMenuItem nmiShow;
        private System.Windows.Forms.ToolStripMenuItem nmiExit;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripStatusLabel tsslDevices;
        private System.Windows.Forms.ToolStripStatusLabel tsslState;
    }
}
