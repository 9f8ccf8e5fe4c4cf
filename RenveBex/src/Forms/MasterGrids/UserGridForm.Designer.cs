namespace RenveBex.Forms.MasterGrids
{
    partial class UserGridForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGridForm));
            this.gridHost = new System.Windows.Forms.Panel();
            this.gridPanel = new RenveBex.Forms.MasterGrids.Components.RepresentImagePanel.RepresentImagePanel();
            this.lbGroups = new System.Windows.Forms.Label();
            this.cbGroups = new System.Windows.Forms.ComboBox();
            this.lbMonitors = new System.Windows.Forms.Label();
            this.cbMonitors = new System.Windows.Forms.ComboBox();
            this.lbHeight = new System.Windows.Forms.Label();
            this.cbHeight = new System.Windows.Forms.ComboBox();
            this.lbWidth = new System.Windows.Forms.Label();
            this.cbWidth = new System.Windows.Forms.ComboBox();
            this.btCombine = new System.Windows.Forms.Button();
            this.btSprinkle = new System.Windows.Forms.Button();
            this.btSprinkleAll = new System.Windows.Forms.Button();
            this.btRemoveAll = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.lbChannels = new System.Windows.Forms.Label();
            this.lbCountCells = new System.Windows.Forms.Label();
            this.dgvDevices = new System.Windows.Forms.DataGridView();
            this.colId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cellMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCombine = new System.Windows.Forms.ToolStripMenuItem();
            this.miSprinkle = new System.Windows.Forms.ToolStripMenuItem();
            this.miRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.gridHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDevices)).BeginInit();
            this.cellMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridHost
            // 
            this.gridHost.Controls.Add(this.gridPanel);
            this.gridHost.Location = new System.Drawing.Point(12, 12);
            this.gridHost.Size = new System.Drawing.Size(640, 480);
            // 
            // gridPanel
            // 
            this.gridPanel.BackColor = System.Drawing.Color.DimGray;
            this.gridPanel.Location = new System.Drawing.Point(0, 0);
            this.gridPanel.Size = new System.Drawing.Size(640, 480);
            // 
            // lbGroups, cbGroups, lbMonitors, cbMonitors, lbHeight, cbHeight, lbWidth, cbWidth
            // 
            resources.ApplyResources(this.lbGroups, "lbGroups");
            this.lbGroups.Location = new System.Drawing.Point(664, 15);
            this.lbGroups.AutoSize = true;
            this.cbGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroups.Location = new System.Drawing.Point(760, 12);
            this.cbGroups.Size = new System.Drawing.Size(220, 21);
            resources.ApplyResources(this.lbMonitors, "lbMonitors");
            this.lbMonitors.Location = new System.Drawing.Point(664, 42);
            this.lbMonitors.AutoSize = true;
            this.cbMonitors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMonitors.Location = new System.Drawing.Point(760, 39);
            this.cbMonitors.Size = new System.Drawing.Size(220, 21);
            resources.ApplyResources(this.lbHeight, "lbHeight");
            this.lbHeight.Location = new System.Drawing.Point(664, 69);
            this.lbHeight.AutoSize = true;
            this.cbHeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbHeight.Items.AddRange(new object[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" });
            this.cbHeight.Location = new System.Drawing.Point(760, 66);
            this.cbHeight.Size = new System.Drawing.Size(60, 21);
            resources.ApplyResources(this.lbWidth, "lbWidth");
            this.lbWidth.Location = new System.Drawing.Point(832, 69);
            this.lbWidth.AutoSize = true;
            this.cbWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWidth.Items.AddRange(new object[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" });
            this.cbWidth.Location = new System.Drawing.Point(920, 66);
            this.cbWidth.Size = new System.Drawing.Size(60, 21);
            // 
            // btCombine, btSprinkle, btSprinkleAll, btRemoveAll, btSave, btClose
            // 
            resources.ApplyResources(this.btCombine, "btCombine");
            this.btCombine.Enabled = false;
            this.btCombine.Location = new System.Drawing.Point(664, 96);
            this.btCombine.Size = new System.Drawing.Size(154, 25);
            resources.ApplyResources(this.btSprinkle, "btSprinkle");
            this.btSprinkle.Enabled = false;
            this.btSprinkle.Location = new System.Drawing.Point(826, 96);
            this.btSprinkle.Size = new System.Drawing.Size(154, 25);
            resources.ApplyResources(this.btSprinkleAll, "btSprinkleAll");
            this.btSprinkleAll.Location = new System.Drawing.Point(664, 127);
            this.btSprinkleAll.Size = new System.Drawing.Size(154, 25);
            resources.ApplyResources(this.btRemoveAll, "btRemoveAll");
            this.btRemoveAll.Location = new System.Drawing.Point(826, 127);
            this.btRemoveAll.Size = new System.Drawing.Size(154, 25);
            resources.ApplyResources(this.btSave, "btSave");
            this.btSave.Location = new System.Drawing.Point(664, 467);
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(826, 467);
            this.btClose.Size = new System.Drawing.Size(154, 25);
            this.btSave.Size = new System.Drawing.Size(154, 25);
            // 
            // lbChannels, lbCountCells
            // 
            resources.ApplyResources(this.lbChannels, "lbChannels");
            this.lbChannels.Location = new System.Drawing.Point(664, 440);
            this.lbChannels.AutoSize = true;
            this.lbCountCells.Location = new System.Drawing.Point(760, 440);
            this.lbCountCells.AutoSize = true;
            this.lbCountCells.Text = "0";
            // 
            // dgvDevices
            // 
            this.dgvDevices.AllowUserToAddRows = false;
            this.dgvDevices.AllowUserToDeleteRows = false;
            this.dgvDevices.ReadOnly = true;
            this.dgvDevices.RowHeadersVisible = false;
            this.dgvDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.colId, this.colNumber, this.colName, this.colIp, this.colPort, this.colModel });
            this.dgvDevices.Location = new System.Drawing.Point(664, 158);
            this.dgvDevices.Size = new System.Drawing.Size(316, 270);
            this.colId.Visible = false;
            resources.ApplyResources(this.colNumber, "colNumber");
            this.colNumber.Width = 30;
            resources.ApplyResources(this.colName, "colName");
            resources.ApplyResources(this.colIp, "colIp");
            resources.ApplyResources(this.colPort, "colPort");
            this.colPort.Width = 50;
            resources.ApplyResources(this.colModel, "colModel");
            // 
            // cellMenu
            // 
            this.cellMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.miCombine, this.miSprinkle, this.miRemove });
            resources.ApplyResources(this.miCombine, "miCombine");
            resources.ApplyResources(this.miSprinkle, "miSprinkle");
            resources.ApplyResources(this.miRemove, "miRemove");
            // 
            // UserGridForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(992, 504);
            this.Controls.Add(this.gridHost);
            this.Controls.Add(this.lbGroups);
            this.Controls.Add(this.cbGroups);
            this.Controls.Add(this.lbMonitors);
            this.Controls.Add(this.cbMonitors);
            this.Controls.Add(this.lbHeight);
            this.Controls.Add(this.cbHeight);
            this.Controls.Add(this.lbWidth);
            this.Controls.Add(this.cbWidth);
            this.Controls.Add(this.btCombine);
            this.Controls.Add(this.btSprinkle);
            this.Controls.Add(this.btSprinkleAll);
            this.Controls.Add(this.btRemoveAll);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.lbChannels);
            this.Controls.Add(this.lbCountCells);
            this.Controls.Add(this.dgvDevices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.gridHost.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDevices)).EndInit();
            this.cellMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel gridHost;
        private RenveBex.Forms.MasterGrids.Components.RepresentImagePanel.RepresentImagePanel gridPanel;
        private System.Windows.Forms.Label lbGroups;
        private System.Windows.Forms.ComboBox cbGroups;
        private System.Windows.Forms.Label lbMonitors;
        private System.Windows.Forms.ComboBox cbMonitors;
        private System.Windows.Forms.Label lbHeight;
        private System.Windows.Forms.ComboBox cbHeight;
        private System.Windows.Forms.Label lbWidth;
        private System.Windows.Forms.ComboBox cbWidth;
        private System.Windows.Forms.Button btCombine;
        private System.Windows.Forms.Button btSprinkle;
        private System.Windows.Forms.Button btSprinkleAll;
        private System.Windows.Forms.Button btRemoveAll;
        private System.Windows.Forms.Button btSave;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Label lbChannels;
        private System.Windows.Forms.Label lbCountCells;
        private System.Windows.Forms.DataGridView dgvDevices;
        private System.Windows.Forms.DataGridViewTextBoxColumn colId;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colIp;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPort;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModel;
        private System.Windows.Forms.ContextMenuStrip cellMenu;
        private System.Windows.Forms.ToolStripMenuItem miCombine;
        private System.Windows.Forms.ToolStripMenuItem miSprinkle;
        private System.Windows.Forms.ToolStripMenuItem miRemove;
    }
}
