namespace Peldatro.Security
{
    partial class SecuritySettingsTabControl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecuritySettingsTabControl));
            this.cbSecurity = new System.Windows.Forms.CheckBox();
            this.btChangeUser = new System.Windows.Forms.Button();
            this.dgViewFunctions = new System.Windows.Forms.DataGridView();
            this.clmnValue = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.clmnValueName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.tbUser = new System.Windows.Forms.TextBox();
            this.lableRole = new System.Windows.Forms.Label();
            this.cbMono = new System.Windows.Forms.CheckBox();
            this.cbSelect = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgViewFunctions)).BeginInit();
            this.SuspendLayout();
            // 
            // cbSecurity
            // 
            resources.ApplyResources(this.cbSecurity, "cbSecurity");
            this.cbSecurity.Name = "cbSecurity";
            this.cbSecurity.UseVisualStyleBackColor = true;
            this.cbSecurity.CheckedChanged += new System.EventHandler(this.cbSecurity_CheckedChanged);
            this.cbSecurity.Click += new System.EventHandler(this.cbSecurity_Click);
            // 
            // btChangeUser
            // 
            resources.ApplyResources(this.btChangeUser, "btChangeUser");
            this.btChangeUser.Name = "btChangeUser";
            this.btChangeUser.UseVisualStyleBackColor = true;
            this.btChangeUser.Click += new System.EventHandler(this.btChangeUser_Click);
            // 
            // dgViewFunctions
            // 
            resources.ApplyResources(this.dgViewFunctions, "dgViewFunctions");
            this.dgViewFunctions.AllowUserToAddRows = false;
            this.dgViewFunctions.AllowUserToDeleteRows = false;
            this.dgViewFunctions.AllowUserToResizeColumns = false;
            this.dgViewFunctions.AllowUserToResizeRows = false;
            this.dgViewFunctions.BackgroundColor = System.Drawing.Color.White;
            this.dgViewFunctions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgViewFunctions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmnValue,
            this.clmnValueName});
            this.dgViewFunctions.Name = "dgViewFunctions";
            this.dgViewFunctions.RowHeadersVisible = false;
            this.dgViewFunctions.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgViewFunctions.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgViewFunctions_CellMouseClick);
            // 
            // clmnValue
            // 
            resources.ApplyResources(this.clmnValue, "clmnValue");
            this.clmnValue.Name = "clmnValue";
            this.clmnValue.ReadOnly = true;
            // 
            // clmnValueName
            // 
            resources.ApplyResources(this.clmnValueName, "clmnValueName");
            this.clmnValueName.Name = "clmnValueName";
            this.clmnValueName.ReadOnly = true;
            this.clmnValueName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.clmnValueName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.ThreeState = true;
            // 
            // tbUser
            // 
            resources.ApplyResources(this.tbUser, "tbUser");
            this.tbUser.Name = "tbUser";
            // 
            // lableRole
            // 
            resources.ApplyResources(this.lableRole, "lableRole");
            this.lableRole.Name = "lableRole";
            // 
            // cbMono
            // 
            resources.ApplyResources(this.cbMono, "cbMono");
            this.cbMono.Name = "cbMono";
            this.cbMono.UseVisualStyleBackColor = true;
            this.cbMono.CheckedChanged += new System.EventHandler(this.cbMono_CheckedChanged);
            // 
            // cbSelect
            // 
            resources.ApplyResources(this.cbSelect, "cbSelect");
            this.cbSelect.Name = "cbSelect";
            this.cbSelect.UseVisualStyleBackColor = true;
            this.cbSelect.CheckedChanged += new System.EventHandler(this.cbSelect_CheckedChanged);
            // 
            // SecuritySettingsTabControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbSelect);
            this.Controls.Add(this.cbMono);
            this.Controls.Add(this.lableRole);
            this.Controls.Add(this.tbUser);
            this.Controls.Add(this.dgViewFunctions);
            this.Controls.Add(this.btChangeUser);
            this.Controls.Add(this.cbSecurity);
            this.Name = "SecuritySettingsTabControl";
            this.Load += new System.EventHandler(this.SecuritySettingsControl_Load);
            this.VisibleChanged += new System.EventHandler(this.SecuritySettingsTabControl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dgViewFunctions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox cbSecurity;
        private System.Windows.Forms.Button btChangeUser;
        private System.Windows.Forms.DataGridView dgViewFunctions;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.TextBox tbUser;
        private System.Windows.Forms.Label lableRole;
        private System.Windows.Forms.CheckBox cbMono;
        private System.Windows.Forms.CheckBox cbSelect;
        private System.Windows.Forms.DataGridViewCheckBoxColumn clmnValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmnValueName;
    }
}
