/*
 * Defines a form whose designer-built DataSet holds monitors, view templates, monitor views,
 * cameras and their links as in-memory tables. Relations and foreign keys join them on MonitorID,
 * TemplateID, MonitorViewID and colCameraID, most cascading updates and deletes to child rows.
 * Each parent key has a unique constraint. The constructor builds this through
 * InitializeComponent, then sets the form icon.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.ViewManager
{
	/// <summary>
	/// Summary description for DatasetContainer.
	/// </summary>
	public class DatasetContainer : Form
	{
		#region Windows.Forms.Designer generated code
		/// <summary>
		/// Never assigned by InitializeComponent, so it stays null and Dispose checks it.
		/// </summary>
		private IContainer components;
        private DataSet SettingsDataset;
        private DataTable Monitor;
        private DataColumn colMonitorID;
        private DataColumn colResolution;
        private DataTable ViewTemplate;
        private DataTable MonitorView;
        private DataTable CameraMonitorView;
        private DataColumn colTemplateID;
        private DataColumn colTplName;
        private DataColumn colViewNum;
        private DataColumn colViewDescription;
        private DataColumn colMonitorViewID;
        private DataColumn colMonViewName;
        private DataColumn colTemplateIDRef;
        private DataColumn colMonitorIDRef;
        private DataColumn colMonitorViewIDRef;
        private DataColumn colCameraID;
        private DataColumn colPanelNum;
        private DataTable dtCamera;
        private DataColumn dataColumn1;
        private DataColumn dataColumn2;
        private DataColumn dataColumn3;
        private DataTable dtCameraMonitor;
        private DataColumn dataColumn4;
        private DataColumn dataColumn5;
        private DataTable dtCameraSignalAction;
        private DataColumn dataColumn6;
        public DatasetContainer() : base()
		{
			InitializeComponent();

			// Load UI Resources
			this.Icon = Items.FormIcon;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.SettingsDataset = new System.Data.DataSet();
            this.Monitor = new System.Data.DataTable();
            this.colMonitorID = new System.Data.DataColumn();
            this.colResolution = new System.Data.DataColumn();
            this.ViewTemplate = new System.Data.DataTable();
            this.colTemplateID = new System.Data.DataColumn();
            this.colTplName = new System.Data.DataColumn();
            this.colViewNum = new System.Data.DataColumn();
            this.colViewDescription = new System.Data.DataColumn();
            this.MonitorView = new System.Data.DataTable();
            this.colMonitorViewID = new System.Data.DataColumn();
            this.colMonViewName = new System.Data.DataColumn();
            this.colTemplateIDRef = new System.Data.DataColumn();
            this.colMonitorIDRef = new System.Data.DataColumn();
            this.CameraMonitorView = new System.Data.DataTable();
            this.colMonitorViewIDRef = new System.Data.DataColumn();
            this.colCameraID = new System.Data.DataColumn();
            this.colPanelNum = new System.Data.DataColumn();
            this.dtCamera = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dtCameraMonitor = new System.Data.DataTable();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dtCameraSignalAction = new System.Data.DataTable();
            this.dataColumn6 = new System.Data.DataColumn();
            ((System.ComponentModel.ISupportInitialize)(this.SettingsDataset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Monitor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonitorView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CameraMonitorView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCamera)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCameraMonitor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCameraSignalAction)).BeginInit();
            this.SuspendLayout();
            // 
            // SettingsDataset
            // 
            this.SettingsDataset.DataSetName = "NewDataSet";
            this.SettingsDataset.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Monitor_MonitorView", "Monitor", "MonitorView", new string[] {
                        "MonitorID"}, new string[] {
                        "MonitorID"}, false),
            new System.Data.DataRelation("MonitorView_CameraMonitorView", "MonitorView", "CameraMonitorView", new string[] {
                        "MonitorViewID"}, new string[] {
                        "MonitorViewID"}, false),
            new System.Data.DataRelation("ViewTemplate_MonitorView", "ViewTemplate", "MonitorView", new string[] {
                        "TemplateID"}, new string[] {
                        "TemplateID"}, false),
            new System.Data.DataRelation("Camera_CameraSignalAction", "Camera", "CameraSignalAction", new string[] {
                        "colCameraID"}, new string[] {
                        "colCameraID"}, false),
            new System.Data.DataRelation("Camera_CameraMonitor", "Camera", "CameraMonitor", new string[] {
                        "colCameraID"}, new string[] {
                        "colCameraID"}, false)});
            this.SettingsDataset.Tables.AddRange(new System.Data.DataTable[] {
            this.Monitor,
            this.ViewTemplate,
            this.MonitorView,
            this.CameraMonitorView,
            this.dtCamera,
            this.dtCameraMonitor,
            this.dtCameraSignalAction});
            // 
            // Monitor
            // 
            this.Monitor.Columns.AddRange(new System.Data.DataColumn[] {
            this.colMonitorID,
            this.colResolution});
            this.Monitor.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "MonitorID"}, false)});
            this.Monitor.TableName = "Monitor";
            // 
            // colMonitorID
            // 
            this.colMonitorID.AllowDBNull = false;
            this.colMonitorID.ColumnName = "MonitorID";
            this.colMonitorID.DataType = typeof(int);
            // 
            // colResolution
            // 
            this.colResolution.ColumnName = "Resolution";
            // 
            // ViewTemplate
            // 
            this.ViewTemplate.Columns.AddRange(new System.Data.DataColumn[] {
            this.colTemplateID,
            this.colTplName,
            this.colViewNum,
            this.colViewDescription});
            this.ViewTemplate.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "TemplateID"}, false)});
            this.ViewTemplate.TableName = "ViewTemplate";
            // 
            // colTemplateID
            // 
            this.colTemplateID.ColumnName = "TemplateID";
            this.colTemplateID.DataType = typeof(int);
            // 
            // colTplName
            // 
            this.colTplName.ColumnName = "Name";
            // 
            // colViewNum
            // 
            this.colViewNum.ColumnName = "ViewNum";
            this.colViewNum.DataType = typeof(int);
            // 
            // colViewDescription
            // 
            this.colViewDescription.ColumnName = "ViewDescription";
            this.colViewDescription.DataType = typeof(byte[]);
            // 
            // MonitorView
            // 
            this.MonitorView.Columns.AddRange(new System.Data.DataColumn[] {
            this.colMonitorViewID,
            this.colMonViewName,
            this.colTemplateIDRef,
            this.colMonitorIDRef});
            this.MonitorView.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Monitor_MonitorView", "Monitor", new string[] {
                        "MonitorID"}, new string[] {
                        "MonitorID"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.Cascade),
            new System.Data.ForeignKeyConstraint("ViewTemplate_MonitorView", "ViewTemplate", new string[] {
                        "TemplateID"}, new string[] {
                        "TemplateID"}, System.Data.AcceptRejectRule.Cascade, System.Data.Rule.Cascade, System.Data.Rule.Cascade),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "MonitorViewID"}, false)});
            this.MonitorView.TableName = "MonitorView";
            // 
            // colMonitorViewID
            // 
            this.colMonitorViewID.ColumnName = "MonitorViewID";
            this.colMonitorViewID.DataType = typeof(int);
            // 
            // colMonViewName
            // 
            this.colMonViewName.ColumnName = "Name";
            // 
            // colTemplateIDRef
            // 
            this.colTemplateIDRef.ColumnName = "TemplateID";
            this.colTemplateIDRef.DataType = typeof(int);
            // 
            // colMonitorIDRef
            // 
            this.colMonitorIDRef.ColumnName = "MonitorID";
            this.colMonitorIDRef.DataType = typeof(int);
            // 
            // CameraMonitorView
            // 
            this.CameraMonitorView.Columns.AddRange(new System.Data.DataColumn[] {
            this.colMonitorViewIDRef,
            this.colCameraID,
            this.colPanelNum});
            this.CameraMonitorView.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("MonitorView_CameraMonitorView", "MonitorView", new string[] {
                        "MonitorViewID"}, new string[] {
                        "MonitorViewID"}, System.Data.AcceptRejectRule.Cascade, System.Data.Rule.Cascade, System.Data.Rule.Cascade)});
            this.CameraMonitorView.TableName = "CameraMonitorView";
            // 
            // colMonitorViewIDRef
            // 
            this.colMonitorViewIDRef.ColumnName = "MonitorViewID";
            this.colMonitorViewIDRef.DataType = typeof(int);
            // 
            // colCameraID
            // 
            this.colCameraID.ColumnName = "CameraID";
            this.colCameraID.DataType = typeof(int);
            // 
            // colPanelNum
            // 
            this.colPanelNum.ColumnName = "PanelNum";
            this.colPanelNum.DataType = typeof(int);
            // 
            // dtCamera
            // 
            this.dtCamera.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3});
            this.dtCamera.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "colCameraID"}, false)});
            this.dtCamera.TableName = "Camera";
            // 
            // dataColumn1
            // 
            this.dataColumn1.ColumnName = "colCameraID";
            // 
            // dataColumn2
            // 
            this.dataColumn2.ColumnName = "colMacAddress";
            // 
            // dataColumn3
            // 
            this.dataColumn3.ColumnName = "colChannel";
            // 
            // dtCameraMonitor
            // 
            this.dtCameraMonitor.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn4,
            this.dataColumn5});
            this.dtCameraMonitor.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Camera_CameraMonitor", "Camera", new string[] {
                        "colCameraID"}, new string[] {
                        "colCameraID"}, System.Data.AcceptRejectRule.Cascade, System.Data.Rule.Cascade, System.Data.Rule.None)});
            this.dtCameraMonitor.TableName = "CameraMonitor";
            // 
            // dataColumn4
            // 
            this.dataColumn4.ColumnName = "colCameraID";
            // 
            // dataColumn5
            // 
            this.dataColumn5.ColumnName = "colMonitorID";
            // 
            // dtCameraSignalAction
            // 
            this.dtCameraSignalAction.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn6});
            this.dtCameraSignalAction.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Camera_CameraSignalAction", "Camera", new string[] {
                        "colCameraID"}, new string[] {
                        "colCameraID"}, System.Data.AcceptRejectRule.Cascade, System.Data.Rule.Cascade, System.Data.Rule.Cascade)});
            this.dtCameraSignalAction.TableName = "CameraSignalAction";
            // 
            // dataColumn6
            // 
            this.dataColumn6.ColumnName = "colCameraID";
            // 
            // DatasetContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "DatasetContainer";
            this.Text = "DatasetContainer";
            ((System.ComponentModel.ISupportInitialize)(this.SettingsDataset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Monitor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonitorView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CameraMonitorView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCamera)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCameraMonitor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtCameraSignalAction)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
