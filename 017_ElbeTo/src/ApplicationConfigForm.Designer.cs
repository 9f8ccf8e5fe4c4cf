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
            this.gbLanguage = new System.Windows.Forms.GroupBox();
            this.pLanguage = new System.Windows.Forms.Panel();
            this.tpShortKeys.SuspendLayout();
            this.gbNotice.SuspendLayout();
            this.tpSearch.SuspendLayout();
            this.gbInterfaces.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tpOther.SuspendLayout();
            this.gbLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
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
            this.tpShortKeys.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // gbNotice
            // 
            resources.ApplyResources(this.gbNotice, "gbNotice");
            this.gbNotice.Controls.Add(this.lblDefice);
            this.gbNotice.Controls.Add(this.lblNote);
            this.gbNotice.Name = "gbNotice";
            this.gbNotice.TabStop = false;
            // 
            // lblDefice
            // 
            resources.ApplyResources(this.lblDefice, "lblDefice");
            this.lblDefice.Name = "lblDefice";
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            this.lblNote.TextChanged += new System.EventHandler(this.lblNote_TextChanged);
            // 
            // lstbxActions
            // 
            resources.ApplyResources(this.lstbxActions, "lstbxActions");
            this.lstbxActions.FormattingEnabled = true;
            this.lstbxActions.Name = "lstbxActions";
            this.lstbxActions.SelectedIndexChanged += new System.EventHandler(this.lstbxActions_SelectedIndexChanged);
            // 
            // txtbxKeys
            // 
            resources.ApplyResources(this.txtbxKeys, "txtbxKeys");
            this.txtbxKeys.Name = "txtbxKeys";
            this.txtbxKeys.TextChanged += new System.EventHandler(this.txtbxKeys_TextChanged);
            this.txtbxKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtbxKeys_KeyDown);
            this.txtbxKeys.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtbxKeys_KeyUp);
            // 
            // btAccept
            // 
            resources.ApplyResources(this.btAccept, "btAccept");
            this.btAccept.Name = "btAccept";
            this.btAccept.UseVisualStyleBackColor = true;
            this.btAccept.Click += new System.EventHandler(this.btAccept_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tpSearch
            // 
            resources.ApplyResources(this.tpSearch, "tpSearch");
            this.tpSearch.Controls.Add(this.cBSubnetFilteringDisabled);
            this.tpSearch.Controls.Add(this.gbInterfaces);
            this.tpSearch.Name = "tpSearch";
            this.tpSearch.UseVisualStyleBackColor = true;
            // 
            // cBSubnetFilteringDisabled
            // 
            resources.ApplyResources(this.cBSubnetFilteringDisabled, "cBSubnetFilteringDisabled");
            this.cBSubnetFilteringDisabled.Name = "cBSubnetFilteringDisabled";
            this.cBSubnetFilteringDisabled.UseVisualStyleBackColor = true;
            this.cBSubnetFilteringDisabled.CheckedChanged += new System.EventHandler(this.cBSubnetFilteringDisabled_CheckedChanged);
            // 
            // gbInterfaces
            // 
            resources.ApplyResources(this.gbInterfaces, "gbInterfaces");
            this.gbInterfaces.Controls.Add(this.chkLstBxSubnets);
            this.gbInterfaces.Name = "gbInterfaces";
            this.gbInterfaces.TabStop = false;
            // 
            // chkLstBxSubnets
            // 
            resources.ApplyResources(this.chkLstBxSubnets, "chkLstBxSubnets");
            this.chkLstBxSubnets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.chkLstBxSubnets.CheckOnClick = true;
            this.chkLstBxSubnets.FormattingEnabled = true;
            this.chkLstBxSubnets.Name = "chkLstBxSubnets";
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
            // 
            // tpOther
            // 
            resources.ApplyResources(this.tpOther, "tpOther");
            this.tpOther.Controls.Add(this.gbLanguage);
            this.tpOther.Name = "tpOther";
            this.tpOther.UseVisualStyleBackColor = true;
            // 
            // gbLanguage
            // 
            resources.ApplyResources(this.gbLanguage, "gbLanguage");
            this.gbLanguage.Controls.Add(this.pLanguage);
            this.gbLanguage.Name = "gbLanguage";
            this.gbLanguage.TabStop = false;
            // 
            // pLanguage
            // 
            resources.ApplyResources(this.pLanguage, "pLanguage");
            this.pLanguage.Name = "pLanguage";
            // 
            // ApplicationConfigForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationConfigForm";
            this.ShowIcon = false;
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
    }
}
