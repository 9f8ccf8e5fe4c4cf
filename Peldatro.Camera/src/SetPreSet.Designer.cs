using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using System;
using System.Data;
namespace Peldatro.Camera
{
	partial class SetPreSet
	{
		private System.ComponentModel.IContainer components;

		#region ’ерова€ Microsoft
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// “ребуемый метод дл€ поддержки конструктора Ч не измен€йте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetPreSet));
			this.contextMenuStripPreset = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuAddToTour = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuAddPreset = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuDelPreset = new System.Windows.Forms.ToolStripMenuItem();
			this.presetDataSet = new System.Data.DataSet();
			this.dataTablePreset = new System.Data.DataTable();
			this.dataColumnPresetWaitTime = new System.Data.DataColumn();
			this.dataColumnPresetMacAddress = new System.Data.DataColumn();
			this.dataColumnPresetPID = new System.Data.DataColumn();
			this.dataColumnPresetNUMP = new System.Data.DataColumn();
			this.dataColumn6 = new System.Data.DataColumn();
			this.dataColumn1 = new System.Data.DataColumn();
			this.dataColumnPresetButtonNum = new System.Data.DataColumn();
			this.dataColumnButtonNumView = new System.Data.DataColumn();
			this.dataTableTour = new System.Data.DataTable();
			this.dataColumnTourTID = new System.Data.DataColumn();
			this.dataColumnByDefault = new System.Data.DataColumn();
			this.dataColumnTourMacAddress = new System.Data.DataColumn();
			this.dataColumnTourNUMT = new System.Data.DataColumn();
			this.dataColumn7 = new System.Data.DataColumn();
			this.dataColumn2 = new System.Data.DataColumn();
			this.dataTablePresetTour = new System.Data.DataTable();
			this.dataColumnPresetTourWaitTime = new System.Data.DataColumn();
			this.dataColumnPresetTourNUMP = new System.Data.DataColumn();
			this.dataColumnPresetTourNUMT = new System.Data.DataColumn();
			this.dataColumnPresetOrder = new System.Data.DataColumn();
			this.dataColumn8 = new System.Data.DataColumn();
			this.dataTablePresetTourView = new System.Data.DataTable();
			this.NUMP = new System.Data.DataColumn();
			this.NUMT = new System.Data.DataColumn();
			this.dataColumn4 = new System.Data.DataColumn();
			this.dataColumn5 = new System.Data.DataColumn();
			this.dataColumn3 = new System.Data.DataColumn();
			this.dataColumnPresetNameView = new System.Data.DataColumn();
			this.dataColumnPresetTWaitTimeView = new System.Data.DataColumn();
			this.dataColumnPresetOrderView = new System.Data.DataColumn();
			this.btnClose = new System.Windows.Forms.Button();
			this.dataColumnPresetTourNUMPView = new System.Data.DataColumn();
			this.dataColumnPresetTourNUMTView = new System.Data.DataColumn();
			this.btnPresetTourAdd = new System.Windows.Forms.Button();
			this.btnPresetTourUp = new System.Windows.Forms.Button();
			this.btnPresetTourDown = new System.Windows.Forms.Button();
			this.btnPresetTourDel = new System.Windows.Forms.Button();
			this.dataGridViewTourPreset = new System.Windows.Forms.DataGridView();
			this.PresetOrder = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PresetName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.WaitTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PresetTourNUMP = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PresetTourNUMT = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.contextMenuStripTour = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuAddPresetToTour = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuAddTour = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuRemovePresetFromTour = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuEditTour = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuDelTour = new System.Windows.Forms.ToolStripMenuItem();
			this.presetTourTabCntrl = new System.Windows.Forms.TabControl();
			this.presetTabPage = new System.Windows.Forms.TabPage();
			this.buttonNumUpDown = new System.Windows.Forms.NumericUpDown();
			this.dataGridViewPreset = new System.Windows.Forms.DataGridView();
			this.PresetNUMP = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PresetNamePreset = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ButtonNumView = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.waitTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.macAddressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.presetByDefault = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ButtonNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnGoToPreset = new System.Windows.Forms.Button();
			this.btnPresetDel = new System.Windows.Forms.Button();
			this.btnPresetAdd = new System.Windows.Forms.Button();
			this.tourTabPage = new System.Windows.Forms.TabPage();
			this.cbTourAutorun = new System.Windows.Forms.CheckBox();
			this.waitTimeUpDown = new System.Windows.Forms.NumericUpDown();
			this.btnTourStop = new System.Windows.Forms.Button();
			this.btnTourStart = new System.Windows.Forms.Button();
			this.cbTourDefault = new System.Windows.Forms.CheckBox();
			this.cmbTour = new System.Windows.Forms.ComboBox();
			this.btnTourAdd = new System.Windows.Forms.Button();
			this.btnTourDel = new System.Windows.Forms.Button();
			this.tourNameToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenuStripPreset.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.presetDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePreset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTableTour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTourView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourPreset)).BeginInit();
			this.contextMenuStripTour.SuspendLayout();
			this.presetTourTabCntrl.SuspendLayout();
			this.presetTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.buttonNumUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPreset)).BeginInit();
			this.tourTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.waitTimeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenuStripPreset
			// 
			resources.ApplyResources(this.contextMenuStripPreset, "contextMenuStripPreset");
			this.contextMenuStripPreset.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAddToTour,
            this.toolStripMenuAddPreset,
            this.toolStripMenuDelPreset});
			this.contextMenuStripPreset.Name = "contextMenuStripPreset";
			this.tourNameToolTip.SetToolTip(this.contextMenuStripPreset, resources.GetString("contextMenuStripPreset.ToolTip"));
			this.contextMenuStripPreset.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPreset_Opening);
			// 
			// toolStripMenuAddToTour
			// 
			resources.ApplyResources(this.toolStripMenuAddToTour, "toolStripMenuAddToTour");
			this.toolStripMenuAddToTour.Name = "toolStripMenuAddToTour";
			this.toolStripMenuAddToTour.Click += new System.EventHandler(this.toolStripMenuAddToTour_Click);
			// 
			// toolStripMenuAddPreset
			// 
			resources.ApplyResources(this.toolStripMenuAddPreset, "toolStripMenuAddPreset");
			this.toolStripMenuAddPreset.Name = "toolStripMenuAddPreset";
			this.toolStripMenuAddPreset.Click += new System.EventHandler(this.toolStripMenuAddPreset_Click);
			// 
			// toolStripMenuDelPreset
			// 
			resources.ApplyResources(this.toolStripMenuDelPreset, "toolStripMenuDelPreset");
			this.toolStripMenuDelPreset.Name = "toolStripMenuDelPreset";
			this.toolStripMenuDelPreset.Click += new System.EventHandler(this.toolStripMenuDelPreset_Click);
			// 
			// presetDataSet
			// 
			this.presetDataSet.DataSetName = "PresetDataSet";
			this.presetDataSet.Namespace = "Peldatro.Camera";
			this.presetDataSet.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("PresetTourToPresetTourView", "PresetTour", "Peldatro.Camera", "PresetTourView", "Peldatro.Camera", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, false),
            new System.Data.DataRelation("PresetToPresetTour", "Preset", "Peldatro.Camera", "PresetTour", "Peldatro.Camera", new string[] {
                        "NUMP"}, new string[] {
                        "NUMP"}, false),
            new System.Data.DataRelation("TourToPresetTour", "Tour", "Peldatro.Camera", "PresetTour", "Peldatro.Camera", new string[] {
                        "NUMT"}, new string[] {
                        "NUMT"}, false)});
			this.presetDataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTablePreset,
            this.dataTableTour,
            this.dataTablePresetTour,
            this.dataTablePresetTourView});
			// 
			// dataTablePreset
			// 
			this.dataTablePreset.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnPresetWaitTime,
            this.dataColumnPresetMacAddress,
            this.dataColumnPresetPID,
            this.dataColumnPresetNUMP,
            this.dataColumn6,
            this.dataColumn1,
            this.dataColumnPresetButtonNum,
            this.dataColumnButtonNumView});
			this.dataTablePreset.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMP"}, true)});
			this.dataTablePreset.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumnPresetNUMP};
			this.dataTablePreset.TableName = "Preset";
			// 
			// dataColumnPresetWaitTime
			// 
			this.dataColumnPresetWaitTime.AllowDBNull = false;
			this.dataColumnPresetWaitTime.Caption = "WaitTime";
			this.dataColumnPresetWaitTime.ColumnName = "WaitTime";
			this.dataColumnPresetWaitTime.DataType = typeof(int);
			this.dataColumnPresetWaitTime.DefaultValue = 0;
			// 
			// dataColumnPresetMacAddress
			// 
			this.dataColumnPresetMacAddress.AllowDBNull = false;
			this.dataColumnPresetMacAddress.Caption = "MacAddress";
			this.dataColumnPresetMacAddress.ColumnName = "MacAddress";
			this.dataColumnPresetMacAddress.DefaultValue = "";
			// 
			// dataColumnPresetPID
			// 
			this.dataColumnPresetPID.AllowDBNull = false;
			this.dataColumnPresetPID.Caption = "PID";
			this.dataColumnPresetPID.ColumnName = "PID";
			this.dataColumnPresetPID.DataType = typeof(long);
			this.dataColumnPresetPID.DefaultValue = ((long)(0));
			// 
			// dataColumnPresetNUMP
			// 
			this.dataColumnPresetNUMP.AllowDBNull = false;
			this.dataColumnPresetNUMP.Caption = "NUM";
			this.dataColumnPresetNUMP.ColumnName = "NUMP";
			this.dataColumnPresetNUMP.DataType = typeof(int);
			this.dataColumnPresetNUMP.DefaultValue = 0;
			// 
			// dataColumn6
			// 
			this.dataColumn6.AllowDBNull = false;
			this.dataColumn6.Caption = "PresetName";
			this.dataColumn6.ColumnName = "PresetName";
			this.dataColumn6.DefaultValue = "";
			// 
			// dataColumn1
			// 
			this.dataColumn1.AllowDBNull = false;
			this.dataColumn1.Caption = "byDefault";
			this.dataColumn1.ColumnName = "presetByDefault";
			this.dataColumn1.DataType = typeof(bool);
			this.dataColumn1.DefaultValue = false;
			// 
			// dataColumnPresetButtonNum
			// 
			this.dataColumnPresetButtonNum.AllowDBNull = false;
			this.dataColumnPresetButtonNum.Caption = "ButtonNum";
			this.dataColumnPresetButtonNum.ColumnName = "ButtonNum";
			this.dataColumnPresetButtonNum.DataType = typeof(int);
			this.dataColumnPresetButtonNum.DefaultValue = 0;
			// 
			// dataColumnButtonNumView
			// 
			this.dataColumnButtonNumView.AllowDBNull = false;
			this.dataColumnButtonNumView.Caption = "ButtonNumView";
			this.dataColumnButtonNumView.ColumnName = "ButtonNumView";
			this.dataColumnButtonNumView.DefaultValue = "";
			// 
			// dataTableTour
			// 
			this.dataTableTour.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnTourTID,
            this.dataColumnByDefault,
            this.dataColumnTourMacAddress,
            this.dataColumnTourNUMT,
            this.dataColumn7,
            this.dataColumn2});
			this.dataTableTour.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMT"}, true)});
			this.dataTableTour.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumnTourNUMT};
			this.dataTableTour.TableName = "Tour";
			// 
			// dataColumnTourTID
			// 
			this.dataColumnTourTID.AllowDBNull = false;
			this.dataColumnTourTID.Caption = "TID";
			this.dataColumnTourTID.ColumnName = "TID";
			this.dataColumnTourTID.DataType = typeof(long);
			this.dataColumnTourTID.DefaultValue = ((long)(0));
			// 
			// dataColumnByDefault
			// 
			this.dataColumnByDefault.AllowDBNull = false;
			this.dataColumnByDefault.Caption = "byDefault";
			this.dataColumnByDefault.ColumnName = "byDefault";
			this.dataColumnByDefault.DataType = typeof(bool);
			this.dataColumnByDefault.DefaultValue = false;
			// 
			// dataColumnTourMacAddress
			// 
			this.dataColumnTourMacAddress.AllowDBNull = false;
			this.dataColumnTourMacAddress.Caption = "MacAddress";
			this.dataColumnTourMacAddress.ColumnName = "MacAddress";
			this.dataColumnTourMacAddress.DefaultValue = "";
			// 
			// dataColumnTourNUMT
			// 
			this.dataColumnTourNUMT.AllowDBNull = false;
			this.dataColumnTourNUMT.Caption = "NUMT";
			this.dataColumnTourNUMT.ColumnName = "NUMT";
			this.dataColumnTourNUMT.DataType = typeof(int);
			this.dataColumnTourNUMT.DefaultValue = 0;
			// 
			// dataColumn7
			// 
			this.dataColumn7.AllowDBNull = false;
			this.dataColumn7.Caption = "TourName";
			this.dataColumn7.ColumnName = "TourName";
			this.dataColumn7.DefaultValue = "";
			// 
			// dataColumn2
			// 
			this.dataColumn2.AllowDBNull = false;
			this.dataColumn2.Caption = "autoRun";
			this.dataColumn2.ColumnName = "autoRun";
			this.dataColumn2.DataType = typeof(bool);
			this.dataColumn2.DefaultValue = false;
			// 
			// dataTablePresetTour
			// 
			this.dataTablePresetTour.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumnPresetTourWaitTime,
            this.dataColumnPresetTourNUMP,
            this.dataColumnPresetTourNUMT,
            this.dataColumnPresetOrder,
            this.dataColumn8});
			this.dataTablePresetTour.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, false),
            new System.Data.ForeignKeyConstraint("PresetToPresetTour", "Preset", new string[] {
                        "NUMP"}, new string[] {
                        "NUMP"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.None),
            new System.Data.ForeignKeyConstraint("TourToPresetTour", "Tour", new string[] {
                        "NUMT"}, new string[] {
                        "NUMT"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.None)});
			this.dataTablePresetTour.TableName = "PresetTour";
			// 
			// dataColumnPresetTourWaitTime
			// 
			this.dataColumnPresetTourWaitTime.AllowDBNull = false;
			this.dataColumnPresetTourWaitTime.Caption = "WaitTime";
			this.dataColumnPresetTourWaitTime.ColumnName = "WaitTime";
			this.dataColumnPresetTourWaitTime.DataType = typeof(int);
			this.dataColumnPresetTourWaitTime.DefaultValue = 0;
			// 
			// dataColumnPresetTourNUMP
			// 
			this.dataColumnPresetTourNUMP.AllowDBNull = false;
			this.dataColumnPresetTourNUMP.Caption = "NUMP";
			this.dataColumnPresetTourNUMP.ColumnName = "NUMP";
			this.dataColumnPresetTourNUMP.DataType = typeof(int);
			this.dataColumnPresetTourNUMP.DefaultValue = 0;
			// 
			// dataColumnPresetTourNUMT
			// 
			this.dataColumnPresetTourNUMT.AllowDBNull = false;
			this.dataColumnPresetTourNUMT.Caption = "NUMT";
			this.dataColumnPresetTourNUMT.ColumnName = "NUMT";
			this.dataColumnPresetTourNUMT.DataType = typeof(int);
			this.dataColumnPresetTourNUMT.DefaultValue = 0;
			// 
			// dataColumnPresetOrder
			// 
			this.dataColumnPresetOrder.AllowDBNull = false;
			this.dataColumnPresetOrder.Caption = "PresetOrder";
			this.dataColumnPresetOrder.ColumnName = "PresetOrder";
			this.dataColumnPresetOrder.DataType = typeof(int);
			this.dataColumnPresetOrder.DefaultValue = 0;
			// 
			// dataColumn8
			// 
			this.dataColumn8.AllowDBNull = false;
			this.dataColumn8.Caption = "MacAddress";
			this.dataColumn8.ColumnName = "MacAddress";
			this.dataColumn8.DefaultValue = "";
			// 
			// dataTablePresetTourView
			// 
			this.dataTablePresetTourView.Columns.AddRange(new System.Data.DataColumn[] {
            this.NUMP,
            this.NUMT,
            this.dataColumn4,
            this.dataColumn5,
            this.dataColumn3});
			this.dataTablePresetTourView.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("ForeignKey", "PresetTour", new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, new string[] {
                        "NUMT",
                        "NUMP",
                        "PresetOrder"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.Cascade)});
			this.dataTablePresetTourView.TableName = "PresetTourView";
			// 
			// NUMP
			// 
			this.NUMP.AllowDBNull = false;
			this.NUMP.Caption = "NUMP";
			this.NUMP.ColumnName = "NUMP";
			this.NUMP.DataType = typeof(int);
			this.NUMP.DefaultValue = 0;
			// 
			// NUMT
			// 
			this.NUMT.AllowDBNull = false;
			this.NUMT.Caption = "NUMT";
			this.NUMT.ColumnName = "NUMT";
			this.NUMT.DataType = typeof(int);
			this.NUMT.DefaultValue = 0;
			// 
			// dataColumn4
			// 
			this.dataColumn4.AllowDBNull = false;
			this.dataColumn4.Caption = "PresetOrder";
			this.dataColumn4.ColumnName = "PresetOrder";
			this.dataColumn4.DataType = typeof(int);
			this.dataColumn4.DefaultValue = 0;
			// 
			// dataColumn5
			// 
			this.dataColumn5.AllowDBNull = false;
			this.dataColumn5.Caption = "WaitTime";
			this.dataColumn5.ColumnName = "WaitTime";
			this.dataColumn5.DataType = typeof(int);
			this.dataColumn5.DefaultValue = 0;
			// 
			// dataColumn3
			// 
			this.dataColumn3.AllowDBNull = false;
			this.dataColumn3.Caption = "PresetName";
			this.dataColumn3.ColumnName = "PresetName";
			this.dataColumn3.DefaultValue = "";
			// 
			// dataColumnPresetNameView
			// 
			this.dataColumnPresetNameView.AllowDBNull = false;
			this.dataColumnPresetNameView.Caption = "PresetName";
			this.dataColumnPresetNameView.ColumnName = "PresetName";
			// 
			// dataColumnPresetTWaitTimeView
			// 
			this.dataColumnPresetTWaitTimeView.AllowDBNull = false;
			this.dataColumnPresetTWaitTimeView.Caption = "WaitTime";
			this.dataColumnPresetTWaitTimeView.ColumnName = "WaitTime";
			this.dataColumnPresetTWaitTimeView.DataType = typeof(int);
			this.dataColumnPresetTWaitTimeView.DefaultValue = 0;
			// 
			// dataColumnPresetOrderView
			// 
			this.dataColumnPresetOrderView.AllowDBNull = false;
			this.dataColumnPresetOrderView.Caption = "PresetOrder";
			this.dataColumnPresetOrderView.ColumnName = "PresetOrder";
			this.dataColumnPresetOrderView.DataType = typeof(int);
			this.dataColumnPresetOrderView.DefaultValue = 0;
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Name = "btnClose";
			this.tourNameToolTip.SetToolTip(this.btnClose, resources.GetString("btnClose.ToolTip"));
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// dataColumnPresetTourNUMPView
			// 
			this.dataColumnPresetTourNUMPView.AllowDBNull = false;
			this.dataColumnPresetTourNUMPView.Caption = "NUMP";
			this.dataColumnPresetTourNUMPView.ColumnName = "NUMP";
			this.dataColumnPresetTourNUMPView.DataType = typeof(int);
			this.dataColumnPresetTourNUMPView.DefaultValue = 0;
			// 
			// dataColumnPresetTourNUMTView
			// 
			this.dataColumnPresetTourNUMTView.AllowDBNull = false;
			this.dataColumnPresetTourNUMTView.Caption = "NUMT";
			this.dataColumnPresetTourNUMTView.ColumnName = "NUMT";
			this.dataColumnPresetTourNUMTView.DataType = typeof(int);
			this.dataColumnPresetTourNUMTView.DefaultValue = 0;
			// 
			// btnPresetTourAdd
			// 
			resources.ApplyResources(this.btnPresetTourAdd, "btnPresetTourAdd");
			this.btnPresetTourAdd.Name = "btnPresetTourAdd";
			this.tourNameToolTip.SetToolTip(this.btnPresetTourAdd, resources.GetString("btnPresetTourAdd.ToolTip"));
			this.btnPresetTourAdd.UseVisualStyleBackColor = true;
			this.btnPresetTourAdd.Click += new System.EventHandler(this.btnPresetTourAdd_Click);
			// 
			// btnPresetTourUp
			// 
			resources.ApplyResources(this.btnPresetTourUp, "btnPresetTourUp");
			this.btnPresetTourUp.Name = "btnPresetTourUp";
			this.tourNameToolTip.SetToolTip(this.btnPresetTourUp, resources.GetString("btnPresetTourUp.ToolTip"));
			this.btnPresetTourUp.UseVisualStyleBackColor = true;
			this.btnPresetTourUp.Click += new System.EventHandler(this.btnPresetTourUp_Click);
			// 
			// btnPresetTourDown
			// 
			resources.ApplyResources(this.btnPresetTourDown, "btnPresetTourDown");
			this.btnPresetTourDown.Name = "btnPresetTourDown";
			this.tourNameToolTip.SetToolTip(this.btnPresetTourDown, resources.GetString("btnPresetTourDown.ToolTip"));
			this.btnPresetTourDown.UseVisualStyleBackColor = true;
			this.btnPresetTourDown.Click += new System.EventHandler(this.btnPresetTourDown_Click);
			// 
			// btnPresetTourDel
			// 
			resources.ApplyResources(this.btnPresetTourDel, "btnPresetTourDel");
			this.btnPresetTourDel.Name = "btnPresetTourDel";
			this.tourNameToolTip.SetToolTip(this.btnPresetTourDel, resources.GetString("btnPresetTourDel.ToolTip"));
			this.btnPresetTourDel.UseVisualStyleBackColor = true;
			this.btnPresetTourDel.Click += new System.EventHandler(this.btnPresetTourDel_Click);
			// 
			// dataGridViewTourPreset
			// 
			resources.ApplyResources(this.dataGridViewTourPreset, "dataGridViewTourPreset");
			this.dataGridViewTourPreset.AllowUserToAddRows = false;
			this.dataGridViewTourPreset.AllowUserToDeleteRows = false;
			this.dataGridViewTourPreset.AllowUserToResizeColumns = false;
			this.dataGridViewTourPreset.AllowUserToResizeRows = false;
			this.dataGridViewTourPreset.AutoGenerateColumns = false;
			this.dataGridViewTourPreset.BackgroundColor = System.Drawing.Color.White;
			this.dataGridViewTourPreset.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridViewTourPreset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGridViewTourPreset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PresetOrder,
            this.PresetName,
            this.WaitTime,
            this.PresetTourNUMP,
            this.PresetTourNUMT});
			this.dataGridViewTourPreset.ContextMenuStrip = this.contextMenuStripTour;
			this.dataGridViewTourPreset.DataMember = "PresetTourView";
			this.dataGridViewTourPreset.DataSource = this.presetDataSet;
			this.dataGridViewTourPreset.EnableHeadersVisualStyles = false;
			this.dataGridViewTourPreset.Name = "dataGridViewTourPreset";
			this.dataGridViewTourPreset.ReadOnly = true;
			this.dataGridViewTourPreset.RowHeadersVisible = false;
			this.dataGridViewTourPreset.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.tourNameToolTip.SetToolTip(this.dataGridViewTourPreset, resources.GetString("dataGridViewTourPreset.ToolTip"));
			this.dataGridViewTourPreset.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTourPreset_CellClick);
			this.dataGridViewTourPreset.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewTourPreset_DataError);
			this.dataGridViewTourPreset.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewTourPreset_RowsAdded);
			this.dataGridViewTourPreset.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewTourPreset_RowsRemoved);
			this.dataGridViewTourPreset.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewTourPreset_Scroll);
			this.dataGridViewTourPreset.SelectionChanged += new System.EventHandler(this.dataGridViewTourPreset_SelectionChanged);
			this.dataGridViewTourPreset.DoubleClick += new System.EventHandler(this.dataGridViewTourPreset_DoubleClick);
			// 
			// PresetOrder
			// 
			this.PresetOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PresetOrder.DataPropertyName = "PresetOrder";
			this.PresetOrder.FillWeight = 12F;
			resources.ApplyResources(this.PresetOrder, "PresetOrder");
			this.PresetOrder.Name = "PresetOrder";
			this.PresetOrder.ReadOnly = true;
			// 
			// PresetName
			// 
			this.PresetName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PresetName.DataPropertyName = "PresetName";
			this.PresetName.FillWeight = 55F;
			resources.ApplyResources(this.PresetName, "PresetName");
			this.PresetName.Name = "PresetName";
			this.PresetName.ReadOnly = true;
			// 
			// WaitTime
			// 
			this.WaitTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.WaitTime.DataPropertyName = "WaitTime";
			this.WaitTime.FillWeight = 35F;
			resources.ApplyResources(this.WaitTime, "WaitTime");
			this.WaitTime.Name = "WaitTime";
			this.WaitTime.ReadOnly = true;
			// 
			// PresetTourNUMP
			// 
			this.PresetTourNUMP.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PresetTourNUMP.DataPropertyName = "NUMP";
			this.PresetTourNUMP.FillWeight = 30F;
			resources.ApplyResources(this.PresetTourNUMP, "PresetTourNUMP");
			this.PresetTourNUMP.Name = "PresetTourNUMP";
			this.PresetTourNUMP.ReadOnly = true;
			// 
			// PresetTourNUMT
			// 
			this.PresetTourNUMT.DataPropertyName = "NUMT";
			resources.ApplyResources(this.PresetTourNUMT, "PresetTourNUMT");
			this.PresetTourNUMT.Name = "PresetTourNUMT";
			this.PresetTourNUMT.ReadOnly = true;
			// 
			// contextMenuStripTour
			// 
			resources.ApplyResources(this.contextMenuStripTour, "contextMenuStripTour");
			this.contextMenuStripTour.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAddPresetToTour,
            this.toolStripMenuAddTour,
            this.toolStripMenuRemovePresetFromTour,
            this.toolStripMenuEditTour,
            this.toolStripMenuDelTour});
			this.contextMenuStripTour.Name = "contextMenuStripTour";
			this.tourNameToolTip.SetToolTip(this.contextMenuStripTour, resources.GetString("contextMenuStripTour.ToolTip"));
			this.contextMenuStripTour.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTour_Opening);
			// 
			// toolStripMenuAddPresetToTour
			// 
			resources.ApplyResources(this.toolStripMenuAddPresetToTour, "toolStripMenuAddPresetToTour");
			this.toolStripMenuAddPresetToTour.Name = "toolStripMenuAddPresetToTour";
			this.toolStripMenuAddPresetToTour.Click += new System.EventHandler(this.toolStripMenuAddPresetToTour_Click);
			// 
			// toolStripMenuAddTour
			// 
			resources.ApplyResources(this.toolStripMenuAddTour, "toolStripMenuAddTour");
			this.toolStripMenuAddTour.Name = "toolStripMenuAddTour";
			this.toolStripMenuAddTour.Click += new System.EventHandler(this.toolStripMenuAddTour_Click);
			// 
			// toolStripMenuRemovePresetFromTour
			// 
			resources.ApplyResources(this.toolStripMenuRemovePresetFromTour, "toolStripMenuRemovePresetFromTour");
			this.toolStripMenuRemovePresetFromTour.Name = "toolStripMenuRemovePresetFromTour";
			this.toolStripMenuRemovePresetFromTour.Click += new System.EventHandler(this.toolStripMenuRemovePresetFromTour_Click);
			// 
			// toolStripMenuEditTour
			// 
			resources.ApplyResources(this.toolStripMenuEditTour, "toolStripMenuEditTour");
			this.toolStripMenuEditTour.Name = "toolStripMenuEditTour";
			this.toolStripMenuEditTour.Click += new System.EventHandler(this.toolStripMenuEditTour_Click);
			// 
			// toolStripMenuDelTour
			// 
			resources.ApplyResources(this.toolStripMenuDelTour, "toolStripMenuDelTour");
			this.toolStripMenuDelTour.Name = "toolStripMenuDelTour";
			this.toolStripMenuDelTour.Click += new System.EventHandler(this.toolStripMenuDelTour_Click);
			// 
			// presetTourTabCntrl
			// 
			resources.ApplyResources(this.presetTourTabCntrl, "presetTourTabCntrl");
			this.presetTourTabCntrl.Controls.Add(this.presetTabPage);
			this.presetTourTabCntrl.Controls.Add(this.tourTabPage);
			this.presetTourTabCntrl.Name = "presetTourTabCntrl";
			this.presetTourTabCntrl.SelectedIndex = 0;
			this.tourNameToolTip.SetToolTip(this.presetTourTabCntrl, resources.GetString("presetTourTabCntrl.ToolTip"));
			this.presetTourTabCntrl.SelectedIndexChanged += new System.EventHandler(this.presetTourTabCntrl_SelectedIndexChanged);
			// 
			// presetTabPage
			// 
			resources.ApplyResources(this.presetTabPage, "presetTabPage");
			this.presetTabPage.Controls.Add(this.buttonNumUpDown);
			this.presetTabPage.Controls.Add(this.dataGridViewPreset);
			this.presetTabPage.Controls.Add(this.btnGoToPreset);
			this.presetTabPage.Controls.Add(this.btnPresetDel);
			this.presetTabPage.Controls.Add(this.btnPresetAdd);
			this.presetTabPage.Name = "presetTabPage";
			this.tourNameToolTip.SetToolTip(this.presetTabPage, resources.GetString("presetTabPage.ToolTip"));
			this.presetTabPage.UseVisualStyleBackColor = true;
			// 
			// buttonNumUpDown
			// 
			resources.ApplyResources(this.buttonNumUpDown, "buttonNumUpDown");
			this.buttonNumUpDown.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
			this.buttonNumUpDown.Name = "buttonNumUpDown";
			this.tourNameToolTip.SetToolTip(this.buttonNumUpDown, resources.GetString("buttonNumUpDown.ToolTip"));
			this.buttonNumUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.buttonNumUpDown.VisibleChanged += new System.EventHandler(this.buttonNumUpDown_VisibleChanged);
			this.buttonNumUpDown.Validating += new System.ComponentModel.CancelEventHandler(this.buttonNumUpDown_Validating);
			// 
			// dataGridViewPreset
			// 
			resources.ApplyResources(this.dataGridViewPreset, "dataGridViewPreset");
			this.dataGridViewPreset.AllowUserToAddRows = false;
			this.dataGridViewPreset.AllowUserToDeleteRows = false;
			this.dataGridViewPreset.AllowUserToResizeColumns = false;
			this.dataGridViewPreset.AllowUserToResizeRows = false;
			this.dataGridViewPreset.AutoGenerateColumns = false;
			this.dataGridViewPreset.BackgroundColor = System.Drawing.Color.White;
			this.dataGridViewPreset.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridViewPreset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGridViewPreset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PresetNUMP,
            this.PresetNamePreset,
            this.ButtonNumView,
            this.waitTimeDataGridViewTextBoxColumn,
            this.macAddressDataGridViewTextBoxColumn,
            this.pIDDataGridViewTextBoxColumn,
            this.presetByDefault,
            this.ButtonNum});
			this.dataGridViewPreset.ContextMenuStrip = this.contextMenuStripPreset;
			this.dataGridViewPreset.DataMember = "Preset";
			this.dataGridViewPreset.DataSource = this.presetDataSet;
			this.dataGridViewPreset.MultiSelect = false;
			this.dataGridViewPreset.Name = "dataGridViewPreset";
			this.dataGridViewPreset.ReadOnly = true;
			this.dataGridViewPreset.RowHeadersVisible = false;
			this.dataGridViewPreset.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.tourNameToolTip.SetToolTip(this.dataGridViewPreset, resources.GetString("dataGridViewPreset.ToolTip"));
			this.dataGridViewPreset.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellClick);
			this.dataGridViewPreset.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellContentClick);
			this.dataGridViewPreset.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPreset_CellDoubleClick);
			this.dataGridViewPreset.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewPreset_DataError);
			this.dataGridViewPreset.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewPreset_Scroll);
			this.dataGridViewPreset.SelectionChanged += new System.EventHandler(this.dataGridViewPreset_SelectionChanged);
			this.dataGridViewPreset.Click += new System.EventHandler(this.dataGridViewPreset_Click);
			this.dataGridViewPreset.DoubleClick += new System.EventHandler(this.dataGridViewPreset_DoubleClick);
			// 
			// PresetNUMP
			// 
			this.PresetNUMP.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PresetNUMP.DataPropertyName = "NUMP";
			this.PresetNUMP.FillWeight = 13F;
			resources.ApplyResources(this.PresetNUMP, "PresetNUMP");
			this.PresetNUMP.Name = "PresetNUMP";
			this.PresetNUMP.ReadOnly = true;
			// 
			// PresetNamePreset
			// 
			this.PresetNamePreset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.PresetNamePreset.DataPropertyName = "PresetName";
			this.PresetNamePreset.FillWeight = 65F;
			resources.ApplyResources(this.PresetNamePreset, "PresetNamePreset");
			this.PresetNamePreset.Name = "PresetNamePreset";
			this.PresetNamePreset.ReadOnly = true;
			// 
			// ButtonNumView
			// 
			this.ButtonNumView.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ButtonNumView.DataPropertyName = "ButtonNumView";
			this.ButtonNumView.FillWeight = 25F;
			resources.ApplyResources(this.ButtonNumView, "ButtonNumView");
			this.ButtonNumView.Name = "ButtonNumView";
			this.ButtonNumView.ReadOnly = true;
			// 
			// waitTimeDataGridViewTextBoxColumn
			// 
			this.waitTimeDataGridViewTextBoxColumn.DataPropertyName = "WaitTime";
			resources.ApplyResources(this.waitTimeDataGridViewTextBoxColumn, "waitTimeDataGridViewTextBoxColumn");
			this.waitTimeDataGridViewTextBoxColumn.Name = "waitTimeDataGridViewTextBoxColumn";
			this.waitTimeDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// macAddressDataGridViewTextBoxColumn
			// 
			this.macAddressDataGridViewTextBoxColumn.DataPropertyName = "MacAddress";
			resources.ApplyResources(this.macAddressDataGridViewTextBoxColumn, "macAddressDataGridViewTextBoxColumn");
			this.macAddressDataGridViewTextBoxColumn.Name = "macAddressDataGridViewTextBoxColumn";
			this.macAddressDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// pIDDataGridViewTextBoxColumn
			// 
			this.pIDDataGridViewTextBoxColumn.DataPropertyName = "PID";
			resources.ApplyResources(this.pIDDataGridViewTextBoxColumn, "pIDDataGridViewTextBoxColumn");
			this.pIDDataGridViewTextBoxColumn.Name = "pIDDataGridViewTextBoxColumn";
			this.pIDDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// presetByDefault
			// 
			this.presetByDefault.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.presetByDefault.DataPropertyName = "presetByDefault";
			this.presetByDefault.FillWeight = 40F;
			resources.ApplyResources(this.presetByDefault, "presetByDefault");
			this.presetByDefault.Name = "presetByDefault";
			this.presetByDefault.ReadOnly = true;
			// 
			// ButtonNum
			// 
			this.ButtonNum.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ButtonNum.DataPropertyName = "ButtonNum";
			this.ButtonNum.FillWeight = 30F;
			resources.ApplyResources(this.ButtonNum, "ButtonNum");
			this.ButtonNum.Name = "ButtonNum";
			this.ButtonNum.ReadOnly = true;
			// 
			// btnGoToPreset
			// 
			resources.ApplyResources(this.btnGoToPreset, "btnGoToPreset");
			this.btnGoToPreset.Name = "btnGoToPreset";
			this.tourNameToolTip.SetToolTip(this.btnGoToPreset, resources.GetString("btnGoToPreset.ToolTip"));
			this.btnGoToPreset.UseVisualStyleBackColor = true;
			this.btnGoToPreset.Click += new System.EventHandler(this.btnGoToPreset_Click);
			// 
			// btnPresetDel
			// 
			resources.ApplyResources(this.btnPresetDel, "btnPresetDel");
			this.btnPresetDel.Name = "btnPresetDel";
			this.tourNameToolTip.SetToolTip(this.btnPresetDel, resources.GetString("btnPresetDel.ToolTip"));
			this.btnPresetDel.UseVisualStyleBackColor = true;
			this.btnPresetDel.Click += new System.EventHandler(this.btnPresetDel_Click);
			// 
			// btnPresetAdd
			// 
			resources.ApplyResources(this.btnPresetAdd, "btnPresetAdd");
			this.btnPresetAdd.Name = "btnPresetAdd";
			this.tourNameToolTip.SetToolTip(this.btnPresetAdd, resources.GetString("btnPresetAdd.ToolTip"));
			this.btnPresetAdd.UseVisualStyleBackColor = true;
			this.btnPresetAdd.Click += new System.EventHandler(this.btnPresetAdd_Click);
			// 
			// tourTabPage
			// 
			resources.ApplyResources(this.tourTabPage, "tourTabPage");
			this.tourTabPage.Controls.Add(this.dataGridViewTourPreset);
			this.tourTabPage.Controls.Add(this.cbTourAutorun);
			this.tourTabPage.Controls.Add(this.waitTimeUpDown);
			this.tourTabPage.Controls.Add(this.btnTourStop);
			this.tourTabPage.Controls.Add(this.btnTourStart);
			this.tourTabPage.Controls.Add(this.cbTourDefault);
			this.tourTabPage.Controls.Add(this.cmbTour);
			this.tourTabPage.Controls.Add(this.btnPresetTourUp);
			this.tourTabPage.Controls.Add(this.btnPresetTourAdd);
			this.tourTabPage.Controls.Add(this.btnTourAdd);
			this.tourTabPage.Controls.Add(this.btnPresetTourDown);
			this.tourTabPage.Controls.Add(this.btnTourDel);
			this.tourTabPage.Controls.Add(this.btnPresetTourDel);
			this.tourTabPage.Name = "tourTabPage";
			this.tourNameToolTip.SetToolTip(this.tourTabPage, resources.GetString("tourTabPage.ToolTip"));
			this.tourTabPage.UseVisualStyleBackColor = true;
			// 
			// cbTourAutorun
			// 
			resources.ApplyResources(this.cbTourAutorun, "cbTourAutorun");
			this.cbTourAutorun.Name = "cbTourAutorun";
			this.tourNameToolTip.SetToolTip(this.cbTourAutorun, resources.GetString("cbTourAutorun.ToolTip"));
			this.cbTourAutorun.UseVisualStyleBackColor = true;
			this.cbTourAutorun.CheckedChanged += new System.EventHandler(this.cbTourAutorun_CheckedChanged);
			// 
			// waitTimeUpDown
			// 
			resources.ApplyResources(this.waitTimeUpDown, "waitTimeUpDown");
			this.waitTimeUpDown.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
			this.waitTimeUpDown.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.waitTimeUpDown.Name = "waitTimeUpDown";
			this.tourNameToolTip.SetToolTip(this.waitTimeUpDown, resources.GetString("waitTimeUpDown.ToolTip"));
			this.waitTimeUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.waitTimeUpDown.VisibleChanged += new System.EventHandler(this.waitTimeUpDown_VisibleChanged);
			// 
			// btnTourStop
			// 
			resources.ApplyResources(this.btnTourStop, "btnTourStop");
			this.btnTourStop.Name = "btnTourStop";
			this.tourNameToolTip.SetToolTip(this.btnTourStop, resources.GetString("btnTourStop.ToolTip"));
			this.btnTourStop.UseVisualStyleBackColor = true;
			this.btnTourStop.Click += new System.EventHandler(this.btnTourStop_Click);
			// 
			// btnTourStart
			// 
			resources.ApplyResources(this.btnTourStart, "btnTourStart");
			this.btnTourStart.Name = "btnTourStart";
			this.tourNameToolTip.SetToolTip(this.btnTourStart, resources.GetString("btnTourStart.ToolTip"));
			this.btnTourStart.UseVisualStyleBackColor = true;
			this.btnTourStart.Click += new System.EventHandler(this.btnTourStart_Click);
			// 
			// cbTourDefault
			// 
			resources.ApplyResources(this.cbTourDefault, "cbTourDefault");
			this.cbTourDefault.Name = "cbTourDefault";
			this.tourNameToolTip.SetToolTip(this.cbTourDefault, resources.GetString("cbTourDefault.ToolTip"));
			this.cbTourDefault.UseVisualStyleBackColor = true;
			this.cbTourDefault.CheckedChanged += new System.EventHandler(this.cbTourDefault_CheckedChanged);
			// 
			// cmbTour
			// 
			resources.ApplyResources(this.cmbTour, "cmbTour");
			this.cmbTour.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbTour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTour.Name = "cmbTour";
			this.tourNameToolTip.SetToolTip(this.cmbTour, resources.GetString("cmbTour.ToolTip"));
			this.cmbTour.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbTour_DrawItem);
			this.cmbTour.SelectionChangeCommitted += new System.EventHandler(this.cmbTour_SelectionChangeCommitted);
			this.cmbTour.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cmbTour_MouseDown);
			// 
			// btnTourAdd
			// 
			resources.ApplyResources(this.btnTourAdd, "btnTourAdd");
			this.btnTourAdd.Name = "btnTourAdd";
			this.tourNameToolTip.SetToolTip(this.btnTourAdd, resources.GetString("btnTourAdd.ToolTip"));
			this.btnTourAdd.UseVisualStyleBackColor = true;
			this.btnTourAdd.Click += new System.EventHandler(this.btnTourAdd_Click);
			// 
			// btnTourDel
			// 
			resources.ApplyResources(this.btnTourDel, "btnTourDel");
			this.btnTourDel.Name = "btnTourDel";
			this.tourNameToolTip.SetToolTip(this.btnTourDel, resources.GetString("btnTourDel.ToolTip"));
			this.btnTourDel.UseVisualStyleBackColor = true;
			this.btnTourDel.Click += new System.EventHandler(this.btnTourDel_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.Controls.Add(this.presetTourTabCntrl);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetPreSet";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.tourNameToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SetPreSet_FormClosing);
			this.contextMenuStripPreset.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.presetDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePreset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTableTour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTablePresetTourView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTourPreset)).EndInit();
			this.contextMenuStripTour.ResumeLayout(false);
			this.presetTourTabCntrl.ResumeLayout(false);
			this.presetTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.buttonNumUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPreset)).EndInit();
			this.tourTabPage.ResumeLayout(false);
			this.tourTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.waitTimeUpDown)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button btnClose;
		private System.Data.DataSet presetDataSet;
		private System.Data.DataTable dataTablePreset;
		private System.Data.DataTable dataTableTour;
		private System.Data.DataTable dataTablePresetTour;
		private System.Data.DataColumn dataColumnPresetWaitTime;
		private System.Data.DataColumn dataColumnPresetMacAddress;
		private System.Data.DataColumn dataColumnPresetPID;
		private System.Data.DataColumn dataColumnTourTID;
		private System.Data.DataColumn dataColumnByDefault;
		private System.Data.DataColumn dataColumnTourMacAddress;
		private System.Data.DataColumn dataColumnPresetTourWaitTime;
		private System.Data.DataColumn dataColumnPresetNUMP;
		private System.Data.DataColumn dataColumnTourNUMT;
		private System.Data.DataColumn dataColumnPresetTourNUMP;
		private System.Data.DataColumn dataColumnPresetTourNUMT;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripPreset;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddToTour;
		private System.Data.DataColumn dataColumnPresetOrder;
		private System.Data.DataTable dataTablePresetTourView;
		private System.Data.DataColumn dataColumnPresetNameView;
		private System.Data.DataColumn dataColumnPresetTWaitTimeView;
		private System.Data.DataColumn dataColumnPresetOrderView;
		private System.Data.DataColumn dataColumnPresetTourNUMPView;
		private System.Data.DataColumn dataColumnPresetTourNUMTView;
		private System.Data.DataColumn NUMP;
		private System.Data.DataColumn NUMT;
		private System.Data.DataColumn dataColumn4;
		private System.Data.DataColumn dataColumn5;
		private System.Data.DataColumn dataColumn6;
		private System.Data.DataColumn dataColumn7;
		private System.Data.DataColumn dataColumn3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddPreset;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuDelPreset;
		private System.Windows.Forms.Button btnPresetTourUp;
		private System.Windows.Forms.Button btnPresetTourDown;
		private System.Windows.Forms.Button btnPresetTourDel;
		private System.Windows.Forms.DataGridView dataGridViewTourPreset;
		private System.Windows.Forms.Button btnPresetTourAdd;
		private System.Data.DataColumn dataColumn8;
		private System.Windows.Forms.TabControl presetTourTabCntrl;
		private System.Windows.Forms.TabPage presetTabPage;
		private System.Windows.Forms.TabPage tourTabPage;
		private System.Windows.Forms.Button btnGoToPreset;
		private System.Windows.Forms.Button btnPresetDel;
		private System.Windows.Forms.DataGridView dataGridViewPreset;
		private System.Windows.Forms.Button btnPresetAdd;
		private System.Windows.Forms.Button btnTourDel;
		private System.Windows.Forms.Button btnTourAdd;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripTour;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddTour;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuDelTour;
		private System.Windows.Forms.CheckBox cbTourDefault;
		private System.Windows.Forms.Button btnTourStart;
		private System.Windows.Forms.Button btnTourStop;
		private System.Data.DataColumn dataColumn1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddPresetToTour;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuRemovePresetFromTour;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuEditTour;
		private System.Windows.Forms.NumericUpDown waitTimeUpDown;
		private System.Data.DataColumn dataColumnPresetButtonNum;
		private System.Windows.Forms.NumericUpDown buttonNumUpDown;
		private System.Data.DataColumn dataColumnButtonNumView;
		private System.Windows.Forms.CheckBox cbTourAutorun;
		private System.Data.DataColumn dataColumn2;
		private System.Windows.Forms.DataGridViewTextBoxColumn PresetNUMP;
		private System.Windows.Forms.DataGridViewTextBoxColumn PresetNamePreset;
		private System.Windows.Forms.DataGridViewTextBoxColumn ButtonNumView;
		private System.Windows.Forms.DataGridViewTextBoxColumn waitTimeDataGridViewTextBoxColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn macAddressDataGridViewTextBoxColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn pIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn presetByDefault;
		private System.Windows.Forms.DataGridViewTextBoxColumn ButtonNum;
		private System.Windows.Forms.ToolTip tourNameToolTip;
		private System.Windows.Forms.ComboBox cmbTour;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetOrder;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetName;
        private System.Windows.Forms.DataGridViewTextBoxColumn WaitTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetTourNUMP;
        private System.Windows.Forms.DataGridViewTextBoxColumn PresetTourNUMT;





	}
}
