namespace ElbeTo
{
    partial class ApplicationConfigForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationConfigForm));
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tpShortKeys = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.gbNotice = new System.Windows.Forms.GroupBox();
            this.lblDefice = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.lstbxActions = new System.Windows.Forms.ListBox();
            this.txtbxKeys = new System.Windows.Forms.TextBox();
            this.btAccept = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tpSearch = new System.Windows.Forms.TabPage();
            this.cBSubnetFilteringDisabled = new System.Windows.Forms.CheckBox();
            this.gbInterfaces = new System.Windows.Forms.GroupBox();
            this.chkLstBxSubnets = new System.Windows.Forms.CheckedListBox();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tpOther = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbUseComToOpenIE = new System.Windows.Forms.CheckBox();
            this.gbLanguage = new System.Windows.Forms.GroupBox();
            this.pLanguage = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tpShortKeys.SuspendLayout();
            this.gbNotice.SuspendLayout();
            this.tpSearch.SuspendLayout();
            this.gbInterfaces.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tpOther.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gbLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.toolTip1.SetToolTip(this.btOK, resources.GetString("btOK.ToolTip"));
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.toolTip1.SetToolTip(this.btCancel, resources.GetString("btCancel.ToolTip"));
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // tpShortKeys
            // 
            resources.ApplyResources(this.tpShortKeys, "tpShortKeys");
            this.tpShortKeys.Controls.Add(this.label2);
            this.tpShortKeys.Controls.Add(this.gbNotice);
            this.tpShortKeys.Controls.Add(this.lstbxActions);
            this.tpShortKeys.Controls.Add(this.txtbxKeys);
            this.tpShortKeys.Controls.Add(this.btAccept);
            this.tpShortKeys.Controls.Add(this.label1);
            this.tpShortKeys.Name = "tpShortKeys";
            this.toolTip1.SetToolTip(this.tpShortKeys, resources.GetString("tpShortKeys.ToolTip"));
            this.tpShortKeys.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // gbNotice
            // 
            resources.ApplyResources(this.gbNotice, "gbNotice");
            this.gbNotice.Controls.Add(this.lblDefice);
            this.gbNotice.Controls.Add(this.lblNote);
            this.gbNotice.Name = "gbNotice";
            this.gbNotice.TabStop = false;
            this.toolTip1.SetToolTip(this.gbNotice, resources.GetString("gbNotice.ToolTip"));
            // 
            // lblDefice
            // 
            resources.ApplyResources(this.lblDefice, "lblDefice");
            this.lblDefice.Name = "lblDefice";
            this.toolTip1.SetToolTip(this.lblDefice, resources.GetString("lblDefice.ToolTip"));
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            this.toolTip1.SetToolTip(this.lblNote, resources.GetString("lblNote.ToolTip"));
            this.lblNote.TextChanged += new System.EventHandler(this.lblNote_TextChanged);
            // 
            // lstbxActions
            // 
            this.lstbxActions.FormattingEnabled = true;
            resources.ApplyResources(this.lstbxActions, "lstbxActions");
            this.lstbxActions.Name = "lstbxActions";
            this.toolTip1.SetToolTip(this.lstbxActions, resources.GetString("lstbxActions.ToolTip"));
            this.lstbxActions.SelectedIndexChanged += new System.EventHandler(this.lstbxActions_SelectedIndexChanged);
            // 
            // txtbxKeys
            // 
            resources.ApplyResources(this.txtbxKeys, "txtbxKeys");
            this.txtbxKeys.Name = "txtbxKeys";
            this.toolTip1.SetToolTip(this.txtbxKeys, resources.GetString("txtbxKeys.ToolTip"));
            this.txtbxKeys.TextChanged += new System.EventHandler(this.txtbxKeys_TextChanged);
            this.txtbxKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtbxKeys_KeyDown);
            this.txtbxKeys.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtbxKeys_KeyUp);
            // 
            // btAccept
            // 
            resources.ApplyResources(this.btAccept, "btAccept");
            this.btAccept.Name = "btAccept";
            this.toolTip1.SetToolTip(this.btAccept, resources.GetString("btAccept.ToolTip"));
            this.btAccept.UseVisualStyleBackColor = true;
            this.btAccept.Click += new System.EventHandler(this.btAccept_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // tpSearch
            // 
            resources.ApplyResources(this.tpSearch, "tpSearch");
            this.tpSearch.Controls.Add(this.cBSubnetFilteringDisabled);
            this.tpSearch.Controls.Add(this.gbInterfaces);
            this.tpSearch.Name = "tpSearch";
            this.toolTip1.SetToolTip(this.tpSearch, resources.GetString("tpSearch.ToolTip"));
            this.tpSearch.UseVisualStyleBackColor = true;
            // 
            // cBSubnetFilteringDisabled
            // 
            resources.ApplyResources(this.cBSubnetFilteringDisabled, "cBSubnetFilteringDisabled");
            this.cBSubnetFilteringDisabled.Name = "cBSubnetFilteringDisabled";
            this.toolTip1.SetToolTip(this.cBSubnetFilteringDisabled, resources.GetString("cBSubnetFilteringDisabled.ToolTip"));
            this.cBSubnetFilteringDisabled.UseVisualStyleBackColor = true;
            this.cBSubnetFilteringDisabled.CheckedChanged += new System.EventHandler(this.cBSubnetFilteringDisabled_CheckedChanged);
            // 
            // gbInterfaces
            // 
            resources.ApplyResources(this.gbInterfaces, "gbInterfaces");
            this.gbInterfaces.Controls.Add(this.chkLstBxSubnets);
            this.gbInterfaces.Name = "gbInterfaces";
            this.gbInterfaces.TabStop = false;
            this.toolTip1.SetToolTip(this.gbInterfaces, resources.GetString("gbInterfaces.ToolTip"));
            // 
            // chkLstBxSubnets
            // 
            resources.ApplyResources(this.chkLstBxSubnets, "chkLstBxSubnets");
            this.chkLstBxSubnets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.chkLstBxSubnets.CheckOnClick = true;
            this.chkLstBxSubnets.FormattingEnabled = true;
            this.chkLstBxSubnets.Name = "chkLstBxSubnets";
            this.toolTip1.SetToolTip(this.chkLstBxSubnets, resources.GetString("chkLstBxSubnets.ToolTip"));
            this.chkLstBxSubnets.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.chkLstBxSubnets_Format);
            // 
            // tcMain
            // 
            resources.ApplyResources(this.tcMain, "tcMain");
            this.tcMain.Controls.Add(this.tpSearch);
            this.tcMain.Controls.Add(this.tpShortKeys);
            this.tcMain.Controls.Add(this.tpOther);
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.toolTip1.SetToolTip(this.tcMain, resources.GetString("tcMain.ToolTip"));
            // 
            // tpOther
            // 
            resources.ApplyResources(this.tpOther, "tpOther");
            this.tpOther.Controls.Add(this.pictureBox1);
            this.tpOther.Controls.Add(this.cbUseComToOpenIE);
            this.tpOther.Controls.Add(this.gbLanguage);
            this.tpOther.Name = "tpOther";
            this.toolTip1.SetToolTip(this.tpOther, resources.GetString("tpOther.ToolTip"));
            this.tpOther.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::ElbeTo.Properties.Resources.info_16;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox1, resources.GetString("pictureBox1.ToolTip"));
            // 
            // cbUseComToOpenIE
            // 
            resources.ApplyResources(this.cbUseComToOpenIE, "cbUseComToOpenIE");
            this.cbUseComToOpenIE.Name = "cbUseComToOpenIE";
            this.toolTip1.SetToolTip(this.cbUseComToOpenIE, resources.GetString("cbUseComToOpenIE.ToolTip"));
            this.cbUseComToOpenIE.UseVisualStyleBackColor = true;
            // 
            // gbLanguage
            // 
            resources.ApplyResources(this.gbLanguage, "gbLanguage");
            this.gbLanguage.Controls.Add(this.pLanguage);
            this.gbLanguage.Name = "gbLanguage";
            this.gbLanguage.TabStop = false;
            this.toolTip1.SetToolTip(this.gbLanguage, resources.GetString("gbLanguage.ToolTip"));
            // 
            // pLanguage
            // 
            resources.ApplyResources(this.pLanguage, "pLanguage");
            this.pLanguage.Name = "pLanguage";
            this.toolTip1.SetToolTip(this.pLanguage, resources.GetString("pLanguage.ToolTip"));
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 15000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // ApplicationConfigForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationConfigForm";
            this.ShowIcon = false;
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.ApplicationConfigForm_Load);
            this.tpShortKeys.ResumeLayout(false);
            this.tpShortKeys.PerformLayout();
            this.gbNotice.ResumeLayout(false);
            this.gbNotice.PerformLayout();
            this.tpSearch.ResumeLayout(false);
            this.tpSearch.PerformLayout();
            this.gbInterfaces.ResumeLayout(false);
            this.tcMain.ResumeLayout(false);
            this.tpOther.ResumeLayout(false);
            this.tpOther.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gbLanguage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TabPage tpShortKeys;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbNotice;
        private System.Windows.Forms.Label lblDefice;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.ListBox lstbxActions;
        private System.Windows.Forms.TextBox txtbxKeys;
        private System.Windows.Forms.Button btAccept;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tpSearch;
        private System.Windows.Forms.GroupBox gbInterfaces;
        private System.Windows.Forms.CheckedListBox chkLstBxSubnets;
        private System.Windows.Forms.TabControl tcMain;
        private System.Windows.Forms.CheckBox cBSubnetFilteringDisabled;
        private System.Windows.Forms.TabPage tpOther;
        private System.Windows.Forms.GroupBox gbLanguage;
        private System.Windows.Forms.Panel pLanguage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox cbUseComToOpenIE;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
