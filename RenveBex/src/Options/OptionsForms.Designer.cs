namespace RenveBex.Options
{
    partial class OptionsForms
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForms));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tpDevices = new System.Windows.Forms.TabPage();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chIp = new System.Windows.Forms.ColumnHeader();
            this.chModel = new System.Windows.Forms.ColumnHeader();
            this.btAddDevice = new System.Windows.Forms.Button();
            this.btRemoveDevices = new System.Windows.Forms.Button();
            this.lbGroup = new System.Windows.Forms.Label();
            this.cbGroups = new System.Windows.Forms.ComboBox();
            this.btAddGroup = new System.Windows.Forms.Button();
            this.btRemoveGroup = new System.Windows.Forms.Button();
            this.gbDevice = new System.Windows.Forms.GroupBox();
            this.lbOSDTitle = new System.Windows.Forms.Label();
            this.tbOSDTitle = new System.Windows.Forms.TextBox();
            this.btOSDTitle = new System.Windows.Forms.Button();
            this.lbSingleChannel = new System.Windows.Forms.Label();
            this.cbSingleChannel = new System.Windows.Forms.ComboBox();
            this.lbMultiChannel = new System.Windows.Forms.Label();
            this.cbMultiChannel = new System.Windows.Forms.ComboBox();
            this.lbMonitors = new System.Windows.Forms.Label();
            this.clbMonitors = new System.Windows.Forms.CheckedListBox();
            this.tpGeneral = new System.Windows.Forms.TabPage();
            this.btUserGrid = new System.Windows.Forms.Button();
            this.btAudioDevices = new System.Windows.Forms.Button();
            this.btNetworkTimeouts = new System.Windows.Forms.Button();
            this.btJoystickButtons = new System.Windows.Forms.Button();
            this.tpSecurity = new System.Windows.Forms.TabPage();
            this.securitySettings = new Peldatro.Security.SecuritySettingsTabControl();
            this.btClose = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tpDevices.SuspendLayout();
            this.gbDevice.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.tpSecurity.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tpDevices);
            this.tabControl.Controls.Add(this.tpGeneral);
            this.tabControl.Controls.Add(this.tpSecurity);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(600, 420);
            // 
            // tpDevices
            // 
            resources.ApplyResources(this.tpDevices, "tpDevices");
            this.tpDevices.Controls.Add(this.lvDevices);
            this.tpDevices.Controls.Add(this.btAddDevice);
            this.tpDevices.Controls.Add(this.btRemoveDevices);
            this.tpDevices.Controls.Add(this.lbGroup);
            this.tpDevices.Controls.Add(this.cbGroups);
            this.tpDevices.Controls.Add(this.btAddGroup);
            this.tpDevices.Controls.Add(this.btRemoveGroup);
            this.tpDevices.Controls.Add(this.gbDevice);
            this.tpDevices.Padding = new System.Windows.Forms.Padding(3);
            // 
            // lvDevices
            // 
            this.lvDevices.CheckBoxes = true;
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chName, this.chIp, this.chModel });
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HideSelection = false;
            this.lvDevices.Location = new System.Drawing.Point(6, 6);
            this.lvDevices.MultiSelect = false;
            this.lvDevices.Size = new System.Drawing.Size(410, 180);
            this.lvDevices.View = System.Windows.Forms.View.Details;
            this.lvDevices.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
            resources.ApplyResources(this.chName, "chName");
            this.chName.Width = 180;
            resources.ApplyResources(this.chIp, "chIp");
            this.chIp.Width = 120;
            resources.ApplyResources(this.chModel, "chModel");
            this.chModel.Width = 120;
            // 
            // btAddDevice, btRemoveDevices
            // 
            resources.ApplyResources(this.btAddDevice, "btAddDevice");
            this.btAddDevice.Location = new System.Drawing.Point(422, 6);
            this.btAddDevice.Size = new System.Drawing.Size(160, 25);
            this.btAddDevice.Click += new System.EventHandler(this.btAddDevice_Click);
            resources.ApplyResources(this.btRemoveDevices, "btRemoveDevices");
            this.btRemoveDevices.Location = new System.Drawing.Point(422, 37);
            this.btRemoveDevices.Size = new System.Drawing.Size(160, 25);
            this.btRemoveDevices.Click += new System.EventHandler(this.btRemoveDevices_Click);
            // 
            // lbGroup, cbGroups, btAddGroup, btRemoveGroup
            // 
            resources.ApplyResources(this.lbGroup, "lbGroup");
            this.lbGroup.AutoSize = true;
            this.lbGroup.Location = new System.Drawing.Point(422, 76);
            this.cbGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroups.Location = new System.Drawing.Point(422, 94);
            this.cbGroups.Size = new System.Drawing.Size(160, 21);
            this.cbGroups.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
            this.btAddGroup.Location = new System.Drawing.Point(422, 121);
            this.btAddGroup.Size = new System.Drawing.Size(160, 25);
            this.btAddGroup.Click += new System.EventHandler(this.btAddGroup_Click);
            resources.ApplyResources(this.btRemoveGroup, "btRemoveGroup");
            this.btRemoveGroup.Location = new System.Drawing.Point(422, 152);
            this.btRemoveGroup.Size = new System.Drawing.Size(160, 25);
            this.btRemoveGroup.Click += new System.EventHandler(this.btRemoveGroup_Click);
            // 
            // gbDevice
            // 
            resources.ApplyResources(this.gbDevice, "gbDevice");
            this.gbDevice.Controls.Add(this.lbOSDTitle);
            this.gbDevice.Controls.Add(this.tbOSDTitle);
            this.gbDevice.Controls.Add(this.btOSDTitle);
            this.gbDevice.Controls.Add(this.lbSingleChannel);
            this.gbDevice.Controls.Add(this.cbSingleChannel);
            this.gbDevice.Controls.Add(this.lbMultiChannel);
            this.gbDevice.Controls.Add(this.cbMultiChannel);
            this.gbDevice.Controls.Add(this.lbMonitors);
            this.gbDevice.Controls.Add(this.clbMonitors);
            this.gbDevice.Location = new System.Drawing.Point(6, 192);
            this.gbDevice.Size = new System.Drawing.Size(576, 196);
            // 
            // lbOSDTitle, tbOSDTitle, btOSDTitle
            // 
            resources.ApplyResources(this.lbOSDTitle, "lbOSDTitle");
            this.lbOSDTitle.AutoSize = true;
            this.lbOSDTitle.Location = new System.Drawing.Point(10, 28);
            this.tbOSDTitle.Location = new System.Drawing.Point(180, 25);
            this.tbOSDTitle.MaxLength = 64;
            this.tbOSDTitle.Size = new System.Drawing.Size(260, 20);
            resources.ApplyResources(this.btOSDTitle, "btOSDTitle");
            this.btOSDTitle.Location = new System.Drawing.Point(450, 23);
            this.btOSDTitle.Size = new System.Drawing.Size(110, 25);
            this.btOSDTitle.Click += new System.EventHandler(this.btOSDTitle_Click);
            // 
            // lbSingleChannel, cbSingleChannel, lbMultiChannel, cbMultiChannel
            // 
            this.lbSingleChannel.AutoSize = true;
            this.lbSingleChannel.Location = new System.Drawing.Point(10, 68);
            this.cbSingleChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSingleChannel.Location = new System.Drawing.Point(180, 65);
            this.cbSingleChannel.Size = new System.Drawing.Size(380, 21);
            this.cbSingleChannel.SelectedIndexChanged += new System.EventHandler(this.cbChannelProfile_SelectedIndexChanged);
            this.lbMultiChannel.AutoSize = true;
            this.lbMultiChannel.Location = new System.Drawing.Point(10, 103);
            this.cbMultiChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMultiChannel.Location = new System.Drawing.Point(180, 100);
            this.cbMultiChannel.Size = new System.Drawing.Size(380, 21);
            this.cbMultiChannel.SelectedIndexChanged += new System.EventHandler(this.cbChannelProfile_SelectedIndexChanged);
            // 
            // lbMonitors, clbMonitors
            // 
            this.lbMonitors.AutoSize = true;
            this.lbMonitors.Location = new System.Drawing.Point(10, 138);
            this.clbMonitors.CheckOnClick = true;
            this.clbMonitors.Location = new System.Drawing.Point(180, 135);
            this.clbMonitors.Size = new System.Drawing.Size(380, 50);
            this.clbMonitors.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbMonitors_ItemCheck);
            // 
            // tpGeneral
            // 
            resources.ApplyResources(this.tpGeneral, "tpGeneral");
            this.tpGeneral.Controls.Add(this.btUserGrid);
            this.tpGeneral.Controls.Add(this.btAudioDevices);
            this.tpGeneral.Controls.Add(this.btNetworkTimeouts);
            this.tpGeneral.Controls.Add(this.btJoystickButtons);
            this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
            // 
            // btUserGrid, btAudioDevices, btNetworkTimeouts, btJoystickButtons
            // 
            resources.ApplyResources(this.btUserGrid, "btUserGrid");
            this.btUserGrid.Location = new System.Drawing.Point(12, 16);
            this.btUserGrid.Size = new System.Drawing.Size(220, 28);
            this.btUserGrid.Click += new System.EventHandler(this.btUserGrid_Click);
            resources.ApplyResources(this.btAudioDevices, "btAudioDevices");
            this.btAudioDevices.Location = new System.Drawing.Point(12, 54);
            this.btAudioDevices.Size = new System.Drawing.Size(220, 28);
            this.btAudioDevices.Click += new System.EventHandler(this.btAudioDevices_Click);
            resources.ApplyResources(this.btNetworkTimeouts, "btNetworkTimeouts");
            this.btNetworkTimeouts.Location = new System.Drawing.Point(12, 92);
            this.btNetworkTimeouts.Size = new System.Drawing.Size(220, 28);
            this.btNetworkTimeouts.Click += new System.EventHandler(this.btNetworkTimeouts_Click);
            resources.ApplyResources(this.btJoystickButtons, "btJoystickButtons");
            this.btJoystickButtons.Location = new System.Drawing.Point(12, 130);
            this.btJoystickButtons.Size = new System.Drawing.Size(220, 28);
            this.btJoystickButtons.Click += new System.EventHandler(this.btJoystickButtons_Click);
            // 
            // tpSecurity
            // 
            resources.ApplyResources(this.tpSecurity, "tpSecurity");
            this.tpSecurity.Controls.Add(this.securitySettings);
            // 
            // securitySettings
            // 
            this.securitySettings.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // btClose
            // 
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btClose.Location = new System.Drawing.Point(512, 440);
            this.btClose.Size = new System.Drawing.Size(100, 25);
            // 
            // OptionsForms
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btClose;
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(624, 476);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.tabControl.ResumeLayout(false);
            this.tpDevices.ResumeLayout(false);
            this.gbDevice.ResumeLayout(false);
            this.gbDevice.PerformLayout();
            this.tpGeneral.ResumeLayout(false);
            this.tpSecurity.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tpDevices;
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chIp;
        private System.Windows.Forms.ColumnHeader chModel;
        private System.Windows.Forms.Button btAddDevice;
        private System.Windows.Forms.Button btRemoveDevices;
        private System.Windows.Forms.Label lbGroup;
        private System.Windows.Forms.ComboBox cbGroups;
        private System.Windows.Forms.Button btAddGroup;
        private System.Windows.Forms.Button btRemoveGroup;
        private System.Windows.Forms.GroupBox gbDevice;
        private System.Windows.Forms.Label lbOSDTitle;
        private System.Windows.Forms.TextBox tbOSDTitle;
        private System.Windows.Forms.Button btOSDTitle;
        private System.Windows.Forms.Label lbSingleChannel;
        private System.Windows.Forms.ComboBox cbSingleChannel;
        private System.Windows.Forms.Label lbMultiChannel;
        private System.Windows.Forms.ComboBox cbMultiChannel;
        private System.Windows.Forms.Label lbMonitors;
        private System.Windows.Forms.CheckedListBox clbMonitors;
        private System.Windows.Forms.TabPage tpGeneral;
        private System.Windows.Forms.Button btUserGrid;
        private System.Windows.Forms.Button btAudioDevices;
        private System.Windows.Forms.Button btNetworkTimeouts;
        private System.Windows.Forms.Button btJoystickButtons;
        private System.Windows.Forms.TabPage tpSecurity;
        private Peldatro.Security.SecuritySettingsTabControl securitySettings;
        private System.Windows.Forms.Button btClose;
    }
}
