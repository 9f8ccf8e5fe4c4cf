/*
 * A modal editor for a list of root folders, each row holding a path, a login and a password,
 * shown in a read-only grid bound to the "RootFolders" table. Adding and editing go through
 * RootFolderDescriptionForm and refuse a path already in the grid (ignoring case) by selecting the
 * existing row instead. Deleting removes the matching data row after confirmation. Every change
 * sets isListChanged, and that flag decides whether the form closes with OK or Cancel. The same
 * actions are reachable from the buttons and from shortcuts raised by PeldatroMessageFilter while
 * this window is in the foreground.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using VideoSource;

using Peldatro.ApplicationEnviroment;

using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.FilePlayer
{
	/// <summary>
	/// Summary description for RootFolderForm.
	/// </summary>
	public class RootFolderForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Whether the folder list was changed
		/// </summary>
		private bool isListChanged = false;
		private System.ComponentModel.IContainer components;
		private DataGridView rootFolderList;
		private Button btnOK;
		private Button btnDel;
		private Button btnAdd;
		private Button btnCancel;
		/// <summary>
		/// Its "RootFolders" table has "folder" as a non-null, unique primary key, with
		/// "folderLogin" and "folderPassword" beside it.
		/// </summary>
		private DataSet rootFoldersDataSet;
		private DataTable rootFolders;
		private DataColumn dataColumn1;
		private Button btnEdit;
		private DataColumn dataColumn2;
		private DataGridViewTextBoxColumn folder;
		private DataGridViewTextBoxColumn folderLogin;
		private DataGridViewTextBoxColumn folderPassword;
		private DataColumn dataColumn3;

		/// <summary>
		/// Add, edit and delete all read and write the table through this field.
		/// </summary>
		public DataSet RootFoldersDataSet
		{
			get { return rootFoldersDataSet;}
			set { rootFoldersDataSet = value;}
		}


		#region Methods
		#region Constructors
		public RootFolderForm()
		{
			InitializeComponent();
			this.Icon = OEMResources.Items.FormIcon;
		} 
		#endregion

		#region Events handlers
		/// <summary>
		/// Subscribes to the shared shortcut event; FormClosing removes the same handler so a
		/// closed form stops receiving keys.
		/// </summary>
		private void RootFolderForm_Load(object sender, EventArgs e)
		{
			PeldatroMessageFilter.ShortcutPressedEvent +=new Peldatro.ApplicationEnviroment.ShortcutPressed(MessageFilter_ShortcutPressedEvent);
		}

		/// <summary>
		/// ExitWithSaving and ExitWithoutSaving clear isListChanged before closing, so this
		/// question appears only when the form is closed some other way with unsaved changes. Yes
		/// turns the close into OK, and No into Cancel.
		/// </summary>
		private void RootFolderForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(isListChanged)
				this.DialogResult = (MessageBox.Show(Messages.ChangeSavingQuestion, Messages.ChangeSavingConfirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) ? DialogResult.OK : DialogResult.Cancel;
			PeldatroMessageFilter.ShortcutPressedEvent -=new Peldatro.ApplicationEnviroment.ShortcutPressed(MessageFilter_ShortcutPressedEvent);
		}

		/// <summary>
		/// Returns true when the key was handled, so the filter can stop there, and false to let it
		/// pass. Keys are ignored unless this form's window is the foreground window. An exception
		/// from an action is published and still reported as handled.
		/// </summary>
		private bool MessageFilter_ShortcutPressedEvent(ShortcutKeys hotKey)
		{
			if(ToolsClass.GetForegroundWindow() != this.Handle)
				return false;
			try
			{
				switch(hotKey)
				{
					case ShortcutKeys.Ins:
					{
						AddFolder();
						return true;
					}
					case ShortcutKeys.Del:
					{
						DeleteFolder();
						return true;
					}
					case ShortcutKeys.E:
					{
						EditFolder();
						return true;
					}
					case ShortcutKeys.Alt_X:
					{
						ExitWithSaving();
						return true;
					}

					case ShortcutKeys.Escape:
					{
						ExitWithoutSaving();
						return true;
					}

				}
			}
			catch(Exception exc)
			{
				ExceptionManager.Publish(exc);
				return true;
			}

			return false;
		}
		#endregion

		private void btnAdd_Click(object sender, EventArgs e)
		{
			AddFolder();
		}

		/// <summary>
		/// The duplicate check compares lowercase paths against the dialog's result. Example: with
		/// "D:\Video" listed, entering "d:\video\" is stripped by the dialog to "d:\video". That
		/// matches, so the existing row is selected and nothing is added.
		/// </summary>
		private void AddFolder()
		{
			using(RootFolderDescriptionForm rootFolderMessageDialog = new RootFolderDescriptionForm())
			if((rootFolderMessageDialog.ShowDialog(this) == DialogResult.OK) && (rootFolderMessageDialog.FolderName.Trim().Length > 0))
			{
				DataGridViewRow currentRow = null;
				foreach(DataGridViewRow row in (IEnumerable)rootFolderList.Rows)
				{
					if(((string)row.Cells["folder"].Value).ToLower() == rootFolderMessageDialog.FolderName.ToLower())
					{
						currentRow = row;
						break;
					}
				}

				if(currentRow != null)
				{
					currentRow.Selected = true;
					return;
				}

				rootFoldersDataSet.Tables[@"RootFolders"].Rows.Add(new Object[]{rootFolderMessageDialog.FolderName, rootFolderMessageDialog.Username, rootFolderMessageDialog.Password});
				// The appended row is selected by taking the grid's last row.
				rootFolderList.Rows[rootFolderList.Rows.Count - 1].Selected = true;

				isListChanged = true;
				btnOK.Enabled = true;
			}
		}

		private void btnDel_Click(object sender, EventArgs e)
		{
			DeleteFolder();
		}

		/// <summary>
		/// The grid's selected path is matched exactly against data rows, skipping rows already
		/// marked Deleted by an earlier edit. Removing the bound grid row raises RowsRemoved, which
		/// marks the list as changed.
		/// </summary>
		private void DeleteFolder()
		{
			if((rootFolderList.SelectedRows.Count > 0) && (MessageBox.Show(Messages.RemoveFolderQuestion, Messages.FolderRemoveConfirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
			{
				String removeFolder = (string)rootFolderList.SelectedRows[0].Cells["folder"].Value;

				foreach(DataRow dtRow in rootFoldersDataSet.Tables["RootFolders"].Rows)
				{
					if((dtRow.RowState != DataRowState.Deleted) && ((string)dtRow["folder"] == removeFolder))
					{
						dtRow.Delete();
						btnOK.Enabled = true;
						break;
					}
				}
				// AcceptChanges commits every pending change in the set, including deletions left
				// by EditRootFolder, so the Rows.Count test below counts only live rows. Delete is
				// disabled once none remain.
				rootFoldersDataSet.AcceptChanges();
				
				this.btnDel.Enabled = rootFoldersDataSet.Tables["RootFolders"].Rows.Count > 0;
			}
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			EditFolder();
		}

		/// <summary>
		/// Does nothing without a selection; otherwise it passes the selected row's three cells to
		/// EditRootFolder.
		/// </summary>
		private void EditFolder()
		{
			if(rootFolderList.SelectedRows.Count <= 0) 
				return;

			EditRootFolder((string)rootFolderList.SelectedRows[0].Cells["folder"].Value, 
				(string)rootFolderList.SelectedRows[0].Cells["folderLogin"].Value,
				(string)rootFolderList.SelectedRows[0].Cells["folderPassword"].Value);
		}
		
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			ExitWithoutSaving();
		}

		/// <summary>
		/// Clearing the flag stops FormClosing from asking whether to save.
		/// </summary>
		private void ExitWithoutSaving()
		{
			this.DialogResult = DialogResult.Cancel;
			isListChanged = false;
			Close();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			ExitWithSaving();
		}

		/// <summary>
		/// Reports OK only when something changed, so closing an unchanged list returns Cancel.
		/// </summary>
		private void ExitWithSaving()
		{
			this.DialogResult = isListChanged ? DialogResult.OK : DialogResult.Cancel;
			isListChanged = false;
			Close();
		}

		/// <summary>
		/// Also fires when the bound rows first appear, which is what enables Delete and Edit for a
		/// preloaded list.
		/// </summary>
		private void rootFolderList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			btnDel.Enabled = btnEdit.Enabled = true;
		}

		/// <summary>
		/// Any grid row removal, including the one from delete-then-add during an edit, counts as a
		/// change.
		/// </summary>
		private void rootFolderList_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			isListChanged = true;
		}

		/// <summary>
		/// Change a row in a grid's Folder field
		/// </summary>
		/// <param name="editFolder">Full path to the edited folder that is stored in the row</param>
		/// <param name="login">user login</param>
		/// <param name="password">user password</param>
		private void EditRootFolder(string editFolder, string login, string password)
		{
			// The dialog starts prefilled with the row's values. An edit is applied only when the
			// returned path is non-blank and differs from editFolder ignoring case, and the new
			// path is not already in the grid. The edit is done as a delete of the old data row
			// plus an append, so the row moves to the end. No AcceptChanges follows here, so the
			// old row stays in the table as Deleted until DeleteFolder commits.
			using(RootFolderDescriptionForm rootFolderMessageDialog = new RootFolderDescriptionForm())
			{
			rootFolderMessageDialog.FolderName = editFolder;
			rootFolderMessageDialog.Username = login;
			rootFolderMessageDialog.Password = password;

			if((rootFolderMessageDialog.ShowDialog(this) == DialogResult.OK) && (rootFolderMessageDialog.FolderName.Trim().Length > 0) && (rootFolderMessageDialog.FolderName.Trim().ToLower() != editFolder.ToLower()))
			{
				DataGridViewRow currentRow = null;
				foreach(DataGridViewRow row in (IEnumerable)rootFolderList.Rows)
				{
					if(((string)row.Cells["folder"].Value).ToLower() == rootFolderMessageDialog.FolderName.ToLower())
					{
						currentRow = row;
						break;
					}
				}

				if(currentRow != null)
				{
					currentRow.Selected = true;
					return;
				}

				foreach(DataRow dtRow in rootFoldersDataSet.Tables["RootFolders"].Rows)
				{
					if((dtRow.RowState != DataRowState.Deleted) && ((string)dtRow["folder"] == editFolder))
					{
						dtRow.Delete();
						btnOK.Enabled = true;
						break;
					}
				}

				rootFoldersDataSet.Tables[@"RootFolders"].Rows.Add(new Object[]{rootFolderMessageDialog.FolderName, rootFolderMessageDialog.Username, rootFolderMessageDialog.Password});
				rootFolderList.Rows[rootFolderList.Rows.Count - 1].Selected = true;

				isListChanged = true;
				btnOK.Enabled = true;
			}
			}
		}

		/// <summary>
		/// RowIndex -1 is the column header, so double-clicking a header opens no editor.
		/// </summary>
		private void rootFolderList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex > -1)
			{
				EditRootFolder((string)rootFolderList.Rows[e.RowIndex].Cells["folder"].Value, 
					(string)rootFolderList.Rows[e.RowIndex].Cells["folderLogin"].Value, 
					(string)rootFolderList.Rows[e.RowIndex].Cells["folderPassword"].Value);
			}
		}
		#endregion

		#region IDisposable Members

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RootFolderForm));
			this.rootFolderList = new System.Windows.Forms.DataGridView();
			this.rootFoldersDataSet = new System.Data.DataSet();
			this.rootFolders = new System.Data.DataTable();
			this.dataColumn1 = new System.Data.DataColumn();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnDel = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.dataColumn2 = new System.Data.DataColumn();
			this.dataColumn3 = new System.Data.DataColumn();
			this.folder = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.folderLogin = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.folderPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.rootFolderList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rootFoldersDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rootFolders)).BeginInit();
			this.SuspendLayout();
			// 
			// rootFolderList
			// 
			this.rootFolderList.AllowUserToAddRows = false;
			this.rootFolderList.AllowUserToDeleteRows = false;
			this.rootFolderList.AllowUserToResizeColumns = false;
			this.rootFolderList.AllowUserToResizeRows = false;
			resources.ApplyResources(this.rootFolderList, "rootFolderList");
			this.rootFolderList.AutoGenerateColumns = false;
			this.rootFolderList.BackgroundColor = System.Drawing.Color.White;
			this.rootFolderList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rootFolderList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.rootFolderList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.folder,
            this.folderLogin,
            this.folderPassword});
			this.rootFolderList.DataMember = "RootFolders";
			this.rootFolderList.DataSource = this.rootFoldersDataSet;
			this.rootFolderList.EnableHeadersVisualStyles = false;
			this.rootFolderList.MultiSelect = false;
			this.rootFolderList.Name = "rootFolderList";
			this.rootFolderList.ReadOnly = true;
			this.rootFolderList.RowHeadersVisible = false;
			this.rootFolderList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.rootFolderList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.rootFolderList_CellDoubleClick);
			this.rootFolderList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.rootFolderList_RowsAdded);
			this.rootFolderList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.rootFolderList_RowsRemoved);
			// 
			// rootFoldersDataSet
			// 
			this.rootFoldersDataSet.DataSetName = "RootFoldersDataSet";
			this.rootFoldersDataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.rootFolders});
			// 
			// rootFolders
			// 
			this.rootFolders.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3});
			this.rootFolders.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "folder"}, true)});
			this.rootFolders.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumn1};
			this.rootFolders.TableName = "RootFolders";
			// 
			// dataColumn1
			// 
			this.dataColumn1.AllowDBNull = false;
			this.dataColumn1.Caption = "Folder\'s full path";
			this.dataColumn1.ColumnName = "folder";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnDel
			// 
			resources.ApplyResources(this.btnDel, "btnDel");
			this.btnDel.Name = "btnDel";
			this.btnDel.UseVisualStyleBackColor = true;
			this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnEdit
			// 
			resources.ApplyResources(this.btnEdit, "btnEdit");
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// dataColumn2
			// 
			this.dataColumn2.ColumnName = "folderLogin";
			// 
			// dataColumn3
			// 
			this.dataColumn3.ColumnName = "folderPassword";
			// 
			// folder
			// 
			this.folder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.folder.DataPropertyName = "folder";
			resources.ApplyResources(this.folder, "folder");
			this.folder.Name = "folder";
			this.folder.ReadOnly = true;
			// 
			// folderLogin
			// 
			this.folderLogin.DataPropertyName = "folderLogin";
			resources.ApplyResources(this.folderLogin, "folderLogin");
			this.folderLogin.Name = "folderLogin";
			this.folderLogin.ReadOnly = true;
			// 
			// folderPassword
			// 
			this.folderPassword.DataPropertyName = "folderPassword";
			resources.ApplyResources(this.folderPassword, "folderPassword");
			this.folderPassword.Name = "folderPassword";
			this.folderPassword.ReadOnly = true;
			// 
			// RootFolderForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnDel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.rootFolderList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RootFolderForm";
			this.Load += new System.EventHandler(this.RootFolderForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RootFolderForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.rootFolderList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rootFoldersDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rootFolders)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
