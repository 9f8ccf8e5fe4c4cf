namespace Peldatro.JoystickManagement
{
    partial class ButtonSettingForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ButtonSettingForm));
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.ButtonGridView = new System.Windows.Forms.DataGridView();
            this.actionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.waitPressButtonTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ButtonGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // Ok
            // 
            resources.ApplyResources(this.Ok, "Ok");
            this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Ok.Name = "Ok";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // ButtonGridView
            // 
            this.ButtonGridView.AllowUserToAddRows = false;
            this.ButtonGridView.AllowUserToDeleteRows = false;
            this.ButtonGridView.AllowUserToResizeColumns = false;
            this.ButtonGridView.AllowUserToResizeRows = false;
            this.ButtonGridView.BackgroundColor = System.Drawing.Color.White;
            this.ButtonGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ButtonGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            this.ButtonGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ButtonGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.actionColumn,
            this.buttonColumn,
            this.KeyColumn});
            resources.ApplyResources(this.ButtonGridView, "ButtonGridView");
            this.ButtonGridView.MultiSelect = false;
            this.ButtonGridView.Name = "ButtonGridView";
            this.ButtonGridView.ReadOnly = true;
            this.ButtonGridView.RowHeadersVisible = false;
            this.ButtonGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ButtonGridView.StandardTab = true;
            this.ButtonGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ButtonGridView_CellDoubleClick);
            this.ButtonGridView.RowLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.ButtonGridView_RowLeave);
            this.ButtonGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ButtonGridView_KeyPress);
            // 
            // actionColumn
            // 
            this.actionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.actionColumn.FillWeight = 30F;
            this.actionColumn.Frozen = true;
            resources.ApplyResources(this.actionColumn, "actionColumn");
            this.actionColumn.Name = "actionColumn";
            this.actionColumn.ReadOnly = true;
            this.actionColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonColumn
            // 
            this.buttonColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.buttonColumn.FillWeight = 70F;
            resources.ApplyResources(this.buttonColumn, "buttonColumn");
            this.buttonColumn.Name = "buttonColumn";
            this.buttonColumn.ReadOnly = true;
            this.buttonColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // KeyColumn
            // 
            resources.ApplyResources(this.KeyColumn, "KeyColumn");
            this.KeyColumn.Name = "KeyColumn";
            this.KeyColumn.ReadOnly = true;
            // 
            // waitPressButtonTimer
            // 
            this.waitPressButtonTimer.Tick += new System.EventHandler(this.waitPressButtonTimer_Tick);
            // 
            // ButtonSettingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.ButtonGridView);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ButtonSettingForm";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ButtonSettingForm_FormClosed);
            this.Load += new System.EventHandler(this.ButtonSettingForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ButtonGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.DataGridView ButtonGridView;
        private System.Windows.Forms.Timer waitPressButtonTimer;
        private System.Windows.Forms.DataGridViewTextBoxColumn actionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn buttonColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn KeyColumn;
    }
}
