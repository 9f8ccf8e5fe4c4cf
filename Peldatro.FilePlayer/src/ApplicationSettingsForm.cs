/*
 * A modal settings dialog: the caller fills the public fields, shows the form, and reads them back
 * once DialogResult is OK. Load copies those fields into the controls, including a private copy of
 * the root-folder table and one radio button per supported culture built at run time. The storage
 * handlers edit that copy and set isDirectoriesSettingsChanged. Save checks the server field, then
 * writes every value back and marks recordStorageSettings as changed where the database or folder
 * values differ. Cancel leaves the fields as they were and returns Abort.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Globalization;
using System.Windows.Forms;

namespace Peldatro.FilePlayer
{
    using ApplicationEnviroment;
    using RecordStorage;
    using VideoSource;

    public partial class ApplicationSettingsForm : Form
    {
        /// <summary>
        /// Input and output fields. The caller sets them before showing the form, and btnSave_Click
        /// overwrites them only on OK.
        /// </summary>
        public string captureFrameFolder = "";
        /// <summary>
        /// Zero-based monitor index. The spinner shows it one-based within its range of 1 to 2, so
        /// 0 appears as 1.
        /// </summary>
        public decimal monitorNumber;
        public bool printerSelect;
        public bool isOsdOn;
        /// <summary>
        /// Load replaces a null value with a new instance, so Save can always write into it.
        /// </summary>
        public RecordStorageSettings recordStorageSettings;
        public CultureInfo culture = ApplicationEnviroment.DefaultCulture;

        /// <summary>
        /// Set by adding, removing or editing a root folder. It tells Save to copy the whole folder
        /// table back into recordStorageSettings.
        /// </summary>
        private bool isDirectoriesSettingsChanged;

        // список доступных SQL-серверов
        private List<string> serverInstances;

        public ApplicationSettingsForm()
        {
            InitializeComponent();

            #region All dictribution kits

            // The about tab is removed for every OEM version but one.
            if (OEMResources.Items.OemVersion != OEMResources.VersionItems.PeldatroProduct)
            {
                tabControl.TabPages.Remove(aboutTabPage);
            }
            if (OEMResources.Items.OemVersion == OEMResources.VersionItems.RCF)
            {
                txtBxDBName.Visible = false;
            }
            // The label texts from resources act as format strings, and the OEM values fill their
            // placeholders.
            label9.Text = String.Format(label9.Text, OEMResources.Items.IPVAndRCCopyrightLabel);

            developerMail.Text = OEMResources.Items.SupportMail;
            label20.Text = String.Format(label20.Text, OEMResources.Items.TradeMark);

            #endregion
        }

        /// <summary>
        /// In fixed data-source mode the storage tab is removed. Load and Save still pass the
        /// storage values through the hidden controls.
        /// </summary>
        public ApplicationSettingsForm(bool isFixedDataSourceMode)
            : this()
        {
            if (isFixedDataSourceMode == true)
            {
                tabControl.TabPages.Remove(storageTabPage);
            }
        }

#region Window handlers

        private void ApplicationSettingsForm_Load(object sender, EventArgs e)
        {
            txtBxCaptureFrameFolder.Text = captureFrameFolder;

            // Converts the zero-based field to the spinner's one-based range.
            nUpDwMonitorNumber.Value = monitorNumber + 1;

            rbBtnPrinterDefault.Checked = !printerSelect;
            rbBtnPrinterSelect.Checked = printerSelect;

            // инициализация настроек сохранения записи
            if (recordStorageSettings == null)
            {
                recordStorageSettings = new RecordStorageSettings();
            }

            txtBxDBName.Text = recordStorageSettings.DbName;
            txtBxDBLogin.Text = recordStorageSettings.DbLogin;
            txtBxDBPass.Text = recordStorageSettings.DbPass;
            cmbDBServer.Text = recordStorageSettings.DbServer;

            // ImportRow copies each row into the form's own table, so Cancel leaves the caller's
            // table untouched. This must come before the radio buttons are checked below, because
            // the file-system handler enables Remove and Edit from this row count.
            foreach (DataRow dir in recordStorageSettings.DirectoriesSettings.Rows)
            {
                rootFoldersDataSet.Tables["RootFolders"].ImportRow(dir);
            }

            // Setting Checked fires that option's CheckedChanged handler, which enables or
            // disables the matching controls. The SQL handler fills in only the database fields
            // that the lines above left empty.
            if (recordStorageSettings.FileRegistrationType == FileRegistrationType.Database)
            {
                registrSQLRadioButton.Checked = true;
            }
            else
            {
                if (recordStorageSettings.FileRegistrationType == FileRegistrationType.MySQLDatabase)
                {
                    rbMySQL.Checked = true;
                }
                else
                {
                    registrFileSystemRadioButton.Checked = true;
                }
            }

            // инициализация настроек показа OSD-панелей
            if (rbOsdOn.Enabled) rbOsdOn.Checked = isOsdOn;
            // Each OSD button is set only while it is enabled. A disabled pair keeps the designer
            // state.
            if (rbOsdOff.Enabled) rbOsdOff.Checked = !isOsdOn;

            #region Динамическое создание radiobutton-ов для выбора языка

            // Each culture button is placed at its index times 135 pixels, so the third one starts
            // at Left 270. Its Name is the culture name, and Save reads that back.
            int itemLeft = 0;
            int itemWidth = 135;
            panel3.SuspendLayout();
            foreach (CultureInfo cultureInfo in ApplicationEnviroment.SupportedCultures)
            {
                RadioButton cultureButton = new RadioButton();
                cultureButton.Name = cultureInfo.Name;
                cultureButton.Text = cultureInfo.NativeNameToTitleCase();
                panel3.Controls.Add(cultureButton);
                cultureButton.Left = itemLeft * itemWidth;
                itemLeft++;
                cultureButton.Width = itemWidth;
                // Only the button whose culture equals the current one becomes checked. Radio
                // buttons in the same panel act as one group.
                cultureButton.Checked = cultureInfo.Equals(culture);
            }
            panel3.ResumeLayout();

            #endregion
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Every database mode needs a server name. For example, SQL chosen with an empty
            // server box shows the error and returns before any field is written, and the dialog
            // stays open.
            if (cmbDBServer.Text == "" && !registrFileSystemRadioButton.Checked)
            {
                MessageBox.Show(Messages.EmptyValueForbidden, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            captureFrameFolder = txtBxCaptureFrameFolder.Text;

            // Converts back to zero-based, so a spinner value of 2 gives 1.
            monitorNumber = nUpDwMonitorNumber.Value - 1;

            printerSelect = rbBtnPrinterSelect.Checked;

            // A change in any one of the four connection values marks the settings as changed and
            // copies all four.
            if (recordStorageSettings.DbServer != cmbDBServer.Text || recordStorageSettings.DbLogin != txtBxDBLogin.Text ||
                recordStorageSettings.DbPass != txtBxDBPass.Text || recordStorageSettings.DbName != txtBxDBName.Text)
            {
                recordStorageSettings.IsRegFilesSettingsChanged = true;
                recordStorageSettings.DbServer = cmbDBServer.Text;
                recordStorageSettings.DbLogin = txtBxDBLogin.Text;
                recordStorageSettings.DbPass = txtBxDBPass.Text;
                recordStorageSettings.DbName = txtBxDBName.Text;
            }
            // SQL takes priority, then MySQL. Anything else, including no checked option, saves as
            // FileSystem.
            recordStorageSettings.FileRegistrationType = registrSQLRadioButton.Checked
                                                             ? FileRegistrationType.Database
                                                             : rbMySQL.Checked
                                                                   ? FileRegistrationType.MySQLDatabase
                                                                   : FileRegistrationType.FileSystem;
            if (isDirectoriesSettingsChanged)
            {
                // The caller's table is cleared and rebuilt from the form's copy, so removed and
                // edited rows are replaced as well as added ones.
                recordStorageSettings.DirectoriesSettings.Clear();
                foreach (DataRow dir in rootFoldersDataSet.Tables["RootFolders"].Rows)
                {
                    recordStorageSettings.DirectoriesSettings.ImportRow(dir);
                }
                recordStorageSettings.IsRegFilesSettingsChanged = true;
            }

            isOsdOn = rbOsdOn.Checked;

            // Casts every control in panel3, which Load fills only with culture radio buttons. If
            // several were checked, the last one would win.
            foreach (RadioButton cb in panel3.Controls)
            {
                if (cb.Checked)
                {
                    culture = new CultureInfo(cb.Name);
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Sets Abort, not the Cancel value from the designer. Callers therefore see Abort
            // whenever this handler runs.
            DialogResult = DialogResult.Abort;
            Close();
        }

#endregion Window handlers

        private void btnCaptureFolderSelect_Click(object sender, EventArgs e)
        {
            captureFrameFolderBrowserDialog.SelectedPath = txtBxCaptureFrameFolder.Text;
            // The text box changes only on OK and only when the chosen path differs from the
            // current one.
            if (captureFrameFolderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (txtBxCaptureFrameFolder.Text != captureFrameFolderBrowserDialog.SelectedPath)
                {
                    txtBxCaptureFrameFolder.Text = captureFrameFolderBrowserDialog.SelectedPath;
                }
            }
        }

#region Storage settings

        private void btnRefreshDBServers_Click(object sender, EventArgs e)
        {
            RefreshDBServers();
        }

        private void RefreshDBServers()
        {
            // The wait cursor covers the server enumeration, which blocks the UI thread. The
            // previous cursor is restored afterwards.
            Cursor prevCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            cmbDBServer.Items.Clear();
            if (rbMySQL.Checked)
            {
                // For MySQL the list holds just the default instance name, and no enumeration
                // runs.
                cmbDBServer.Items.Add(RecordSettingsConstants.MySQLServerInstanceDefaultName);
            }
            else
            {
                // Kept so that registrSQLRadioButton_CheckedChanged can refill the list later
                // without enumerating again.
                serverInstances = new List<string>();
                // обновление списка доступных SQL-серверов
                string serverName;
                foreach (DataRow dr in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    // A default instance has a null or empty InstanceName. For example, ServerName
                    // HOST with InstanceName SQLEXPRESS gives HOST\SQLEXPRESS, and with no
                    // instance name just HOST.
                    serverName = (dr["InstanceName"] != DBNull.Value) && (!String.IsNullOrEmpty((String) dr["InstanceName"]))
                                     ? (String) dr["InstanceName"]
                                     : String.Empty;
                    string inst = (String) dr["ServerName"] + (serverName != String.Empty ? "\\" + serverName : "");
                    serverInstances.Add(inst);
                    cmbDBServer.Items.Add(inst);
                }
            }
            Cursor = prevCursor;
            // The list was cleared above, so nothing is selected yet. The first entry is picked
            // whenever any servers were found.
            if ((cmbDBServer.SelectedIndex == -1) && (cmbDBServer.Items.Count > 0))
            {
                cmbDBServer.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Обработчик входа на вкладку "Работа с БД"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataBasePage_Enter(object sender, EventArgs e)
        {
            // Fills the list only on the first visit to the tab in a database mode. A saved server
            // is shown as it is, and otherwise the network is searched.
            if ((cmbDBServer.Items.Count == 0) && !registrFileSystemRadioButton.Checked)
            {
                if (recordStorageSettings.DbServer.Trim().Length > 0)
                {
                    cmbDBServer.Items.Add(recordStorageSettings.DbServer);
                }
                else
                {
                    RefreshDBServers();
                }
            }
        }

        private void registrFileSystemRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton) sender;
            // The folder grid and Add work only in file-system mode. Remove and Edit also need at
            // least one row.
            rootFolderList.Enabled =
                btnAdd.Enabled =
                    rb.Checked;
            btnRemove.Enabled =
                btnEdit.Enabled =
                    rb.Checked && rootFoldersDataSet.Tables["RootFolders"].Rows.Count > 0;
        }

        private void registrSQLRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton) sender;
            cmbDBServer.Enabled =
                btnRefreshDBServers.Enabled =
                    txtBxDBLogin.Enabled =
                        txtBxDBPass.Enabled =
                            rb.Checked;
            // Blank database name, login and password get defaults. The name box is then locked,
            // because SQL mode always uses the preset name.
            if (rb.Checked)
            {
                if (String.IsNullOrEmpty(txtBxDBName.Text))
                    txtBxDBName.Text = RecordSettingsConstants.SQLDBName;
                txtBxDBName.Enabled = false;
                if (String.IsNullOrEmpty(txtBxDBLogin.Text))
                    txtBxDBLogin.Text = "sa";
                if (String.IsNullOrEmpty(txtBxDBPass.Text))
                    txtBxDBPass.Text = "YOUR_DB_PASSWORD";
                if (serverInstances != null && serverInstances.Count > 0)
                {
                    // Adds the servers found by the last SQL search. The list is not cleared here
                    // first.
                    cmbDBServer.Items.AddRange(serverInstances.ToArray());
                    cmbDBServer.SelectedIndex = 0;
                }
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddFolder();
        }

        private void AddFolder()
        {
            // The dialog is disposed whether or not a folder is added. A blank name adds nothing.
            using (RootFolderDescriptionForm form = new RootFolderDescriptionForm())
            if (DialogResult.OK == form.ShowDialog(this) && form.FolderName.Trim().Length > 0)
            {
                /* Поиск среди существующих корневых папок папки form.FolderName. Если такая найдена, то ее выделяем.
                 * Если нет - модифицируем node-ы rootFolderList */
                DataGridViewRow rowWithSearchedFolder = null;
                foreach (DataGridViewRow row in rootFolderList.Rows)
                {
                    // Names are compared ignoring case, so a name matching an existing folder
                    // selects its row instead of adding a second one.
                    if (((String) row.Cells["dir"].Value).ToLower() == form.FolderName.ToLower())
                    {
                        rowWithSearchedFolder = row;
                        break;
                    }
                }
                if (rowWithSearchedFolder != null)
                {
                    rowWithSearchedFolder.Selected = true;
                }
                else
                {
                    // Values follow the designer column order: dir, dir_login, dir_pass,
                    // auto_clear_type, free_space_limit. New folders get the days-kept auto-clean
                    // with a zero limit, which leaves it off.
                    rootFoldersDataSet.Tables["RootFolders"].Rows.Add(
                        new object[] {form.FolderName, form.Username, form.Password, AutoCleanType.savingDays, 0}
                        );
                    // Relies on the new table row appearing last in the grid.
                    rootFolderList.Rows[rootFolderList.Rows.Count - 1].Selected = true;
                    isDirectoriesSettingsChanged = true;
                    btnEdit.Enabled =
                        btnRemove.Enabled =
                            (rootFoldersDataSet.Tables["RootFolders"].Rows.Count > 0);
                }
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            RemoveFolder();
        }

        private void RemoveFolder()
        {
            if (rootFolderList.SelectedRows.Count > 0)
            {
                if (
                    MessageBox.Show(
                        Messages.RemoveFolderQuestion, Messages.FolderRemoveConfirmation, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    String selectedFolder = (String) rootFolderList.SelectedRows[0].Cells["dir"].Value;
                    foreach (DataRow row in rootFoldersDataSet.Tables["RootFolders"].Rows)
                    {
                        if (row.RowState != DataRowState.Deleted)
                        {
                            if ((String) row["dir"] == selectedFolder)
                            {
                                row.Delete();
                                isDirectoriesSettingsChanged = true;
                                break;
                            }
                        }
                    }
                    // Delete only marks the row. AcceptChanges removes it for good, so the row
                    // count below counts only the remaining folders.
                    rootFoldersDataSet.AcceptChanges();
                    btnEdit.Enabled =
                        btnRemove.Enabled =
                            (rootFoldersDataSet.Tables["RootFolders"].Rows.Count > 0);
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (rootFolderList.SelectedRows.Count > 0)
            {
                // The cells are looked up by grid column name, which differs from the table column
                // names dir_login and dir_pass.
                EditRootFolder((String) rootFolderList.SelectedRows[0].Cells["dir"].Value,
                               (String) rootFolderList.SelectedRows[0].Cells["dirLogin"].Value,
                               (String) rootFolderList.SelectedRows[0].Cells["dirPassword"].Value);
            }
        }

        private void EditRootFolder(String editFolder, String username, String password)
        {
            // The dialog opens with the current values filled in.
            RootFolderDescriptionForm form = new RootFolderDescriptionForm();
            form.FolderName = editFolder;
            form.Username = username;
            form.Password = password;
            using (form)
            // The edit goes ahead only for a non-blank name that differs from the old one,
            // ignoring case, or when the login or password changed.
            if (DialogResult.OK == form.ShowDialog(this) &&
                form.FolderName.Trim().Length > 0 &&
                (form.FolderName.Trim().ToLower() != editFolder.ToLower() || form.Username != username || form.Password != password))
            {
                /* Поиск среди существующих корневых папок папки form.FolderName. Если такая найдена, то ее выделяем.
                 * Если нет - модифицируем node-ы rootFolderList */
                DataGridViewRow rowWithSearchedFolder = null;
                foreach (DataGridViewRow row in rootFolderList.Rows)
                {
                    // The edited folder's own row is skipped.
                    if ((String) row.Cells["dir"].Value != editFolder && ((String) row.Cells["dir"].Value).ToLower() == form.FolderName.ToLower())
                    {
                        rowWithSearchedFolder = row;
                        break;
                    }
                }
                // Checked before the edited row is removed, so a folder renamed to one already
                // listed keeps its row.
                if (rowWithSearchedFolder != null)
                {
                    rowWithSearchedFolder.Selected = true;
                    return;
                }
                object[] editedValues = null;
                foreach (DataRow row in rootFoldersDataSet.Tables["RootFolders"].Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        if ((String) row["dir"] == editFolder)
                        {
                            // A change of login or password alone keeps the folder's auto-clean fields.
                            if (form.FolderName.Trim().ToLower() == editFolder.ToLower())
                                editedValues = row.ItemArray;
                            // The old row is deleted and a new one is added at the end, so the
                            // edited folder moves to the bottom of the grid.
                            row.Delete();
                            isDirectoriesSettingsChanged = true;
                            break;
                        }
                    }
                }
                rootFoldersDataSet.AcceptChanges();
                // When editedValues is null after a rename, the nulls in the array make the two
                // auto-clean columns take their defaults, such as 0 for free_space_limit.
                rootFoldersDataSet.Tables["RootFolders"].Rows.Add(
                    new object[] {form.FolderName, form.Username, form.Password, editedValues?[3], editedValues?[4]} // здесь не нужно указывать остальные поля. 
                    // Они берутся по умолчанию - эти поля 
                    // важны только при создании папки
                    );
                rootFolderList.Rows[rootFolderList.Rows.Count - 1].Selected = true;
                isDirectoriesSettingsChanged = true;
            }
        }

        private void rbMySQL_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton) sender;
            cmbDBServer.Enabled =
                txtBxDBLogin.Enabled =
                txtBxDBPass.Enabled =
                btnRefreshDBServers.Enabled =
                txtBxDBName.Enabled =
                    rb.Checked;
            // Runs on both checking and unchecking, so the server list and text start empty in
            // either case. Checking MySQL then fills in the default instance name.
            cmbDBServer.Items.Clear();
            cmbDBServer.Text = "";
            if (rb.Checked)
            {
                RefreshDBServers();
            }
        }

#endregion

        private void developerMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Uses the support address shown in the link label.
            VisualComponents.Dialogs.StartDefaultMailClient(developerMail.Text);
        }
    }
}
