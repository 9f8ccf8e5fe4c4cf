/*
 * A settings page showing one checkbox row per UserFunctions value. It lets an administrator
 * toggle those rights, switch protection on or off, change the logged-in user and set the lockdown
 * flag kept by ForMonoWork. A row's index equals its right's numeric enum value, so handlers
 * convert between row and right by casting. Each change goes through the static SetRight helper,
 * which updates both SecuritySettings and the grid cell, and is then followed by
 * SecuritySettings.Save. The control hooks AppEvents.LanguageChanged when it first becomes visible
 * and unhooks it when its owning form starts closing.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Security
{
    public partial class SecuritySettingsTabControl: UserControl
    {
        const int cbItems = 0;
        /// <summary>
        /// Set when the user declines to turn protection off, so the Click that follows the
        /// reverted CheckedChanged does not start Identification.
        /// </summary>
        bool isCanceled = false;
        Form owner;
        /// <summary>
        /// Guard flags, so each handler is attached at most once per control instance.
        /// </summary>
        bool localeChangedSubscribed;
        bool formClosingSubscribed;

        public SecuritySettingsTabControl()
        {
            InitializeComponent();
        }

        void OwnerFormClosing(object sender, FormClosingEventArgs e)
        {
            // Unhooking here stops the static event from keeping the control alive after its form
            // closes.
            AppEvents.LanguageChanged -= LocaleChanged;
            owner.FormClosing -= OwnerFormClosing;
            owner = null;
        }

        private void cbSecurity_CheckedChanged(object sender, EventArgs e)
        {
            // Only the checked-to-unchecked change while protection is on asks for confirmation;
            // checking the box is handled in cbSecurity_Click.
            if (!cbSecurity.Checked && SecuritySettings.IsEnable)
            {
                if (MessageBox.Show(Messages.SequreCheck, Messages.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    SecuritySettings.IsEnable = false;
                    SecuritySettings.Restore();
                    isCanceled = false;
                }
                else
                {
                    // Re-checking raises CheckedChanged again, but the condition is then false, so
                    // there is no second prompt.
                    cbSecurity.Checked = true;
                    isCanceled = true;
                }
            }
        }
        
        private void cbSecurity_Click(object sender, EventArgs e)
        {
            // Checking the box opens password setup, and cancelling that leaves the box unchecked.
            if (cbSecurity.Checked && !isCanceled)
            {
                cbSecurity.Checked = SecuritySettings.Identification();
            }
            
            AddUserToLabel();
        }

        private void SecuritySettingsControl_Load(object sender, System.EventArgs e)
        {
            try
            {
                RegulateRowIsEnableMinPlayer();
                cbSecurity.Checked = SecuritySettings.IsEnable;
                AddFunctionsToGrid();
                AddUserToLabel();
            }
            catch (Exception ex)
            {
                // Any failure while filling the page is published through ExceptionManager instead
                // of leaving Load.
                ExceptionManager.Publish(ex);
            }
        }

        private void LocaleChanged(object settings)
        {
            if (owner == null)
            {
                // The owning form may not have existed when the control became visible, so this
                // retries finding it.
                SubscribeToFormClosing();
            }

            if (dgViewFunctions.Columns.Count >= 1)
            {
                dgViewFunctions.Columns[1].HeaderText = Messages.GridHeaderText;
                for (int i = 0; i < dgViewFunctions.RowCount; i++)
                {
                    // Assumes row i holds the right whose enum value is i, as AddFunctionsToGrid
                    // arranges.
                    UserFunctions functionName = (UserFunctions) i;
                    dgViewFunctions[1, i].Value = Messages.ResourceManager.GetString(functionName.ToString(), ApplicationEnviroment.ApplicationEnviroment.AppCulture);
                }

            }

            AddUserToLabel();
        }

        private void SecuritySettingsTabControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!localeChangedSubscribed)
            {
                AppEvents.LanguageChanged += LocaleChanged;
                localeChangedSubscribed = true;
            }
 
            if (owner == null)
            {
                SubscribeToFormClosing();
            }            
        }

        private void SubscribeToFormClosing()
        {
            owner = this.FindForm();

            if (owner != null && !formClosingSubscribed)
            {
                formClosingSubscribed = true;
                owner.FormClosing += OwnerFormClosing;
            }
        }

        void AddFunctionsToGrid()
        {
            ResourceManager rm = new ResourceManager("Peldatro.Security.Messages", typeof(Messages).Assembly);
            int functionsCount = Enum.GetValues(typeof(UserFunctions)).Length;
            int enabledFunctionCount = 0;
            // Adds all rows at once, one per enum value, so a right's row is found with
            // (int)functionName.
            dgViewFunctions.Rows.Add(functionsCount);
            
            foreach (UserFunctions functionName in Enum.GetValues(typeof(UserFunctions)))
            {
                bool isFunctionEnabled = SecuritySettings.GetRight(functionName);
                string functionNameDescription = rm.GetString(functionName.ToString(), ApplicationEnviroment.ApplicationEnviroment.AppCulture);

                if (isFunctionEnabled)
                {
                    enabledFunctionCount++;
                }
                
                // DisplayIndex is used as the column index, which with the designer's column order
                // gives 0 for the checkbox column and 1 for the name column.
                dgViewFunctions[clmnValue.DisplayIndex, (int)functionName].Value = isFunctionEnabled;
                dgViewFunctions[clmnValueName.DisplayIndex, (int)functionName].Value = functionNameDescription;
            }

            // If this changes the box, cbMono_CheckedChanged runs and saves the flag back.
            cbMono.Checked = ForMonoWork.Get();
            bool monopolyWorkingEnable = cbMono.Checked;
            // With lockdown on, minimizing and exiting the main form are denied; with it off, both
            // are granted.
            SetMonopolParameters(!monopolyWorkingEnable);
            // Also persists the rights that GetRight defaulted to "False".
            SecuritySettings.Save();

            // The first two rows, minimize and exit of the main form, are hidden because only the
            // lockdown flag drives them.
            dgViewFunctions.Rows[0].Visible = false;
            dgViewFunctions.Rows[1].Visible = false;

            if (SecuritySettings.IsShellMode)
            {
                dgViewFunctions.Rows[(int)UserFunctions.IsEnableMinPlayer].Visible = false;
            }
            // Counted before SetMonopolParameters adjusts the first two rights; for example 17 of
            // 18 enabled leaves the box unchecked. If this changes the box,
            // cbSelect_CheckedChanged rewrites every right to match it.
            cbSelect.Checked = enabledFunctionCount == functionsCount;

        }

        void AddUserToLabel()
        {
            // With protection on, an Administrator can edit everything, while an Operator has
            // every editor disabled except btChangeUser, which keeps its earlier state. With
            // protection off, the page is read-only apart from the protection checkbox.
            if (SecuritySettings.IsEnable)
            {
                if (SecuritySettings.CurrentRole == UserRole.Administrator)
                {
                    tbUser.Text = Messages.Administrator;
                    dgViewFunctions.Enabled = true;
                    cbSecurity.Enabled = true;
                    cbMono.Enabled = true;
                    cbSelect.Enabled = true;
                    btChangeUser.Enabled = true;
                    
                }
                else
                {
                    tbUser.Text = Messages.Operator;
                    dgViewFunctions.Enabled = false;
                    cbSecurity.Enabled = false;
                    cbMono.Enabled = false;
                    cbSelect.Enabled = false;
                }
            }
            else
            {
                tbUser.Text = Messages.Administrator;
                btChangeUser.Enabled = false;
                dgViewFunctions.Enabled = false;
                cbMono.Enabled = false;
                cbSelect.Enabled = false;
            }
        }

        private void btChangeUser_Click(object sender, EventArgs e)
        {
            // After a successful login, the page is redrawn for the new role and the lockdown is
            // applied or lifted to suit it.
            if (SecuritySettings.Authentication())
            {
                AddUserToLabel();
                ForMonoWork.CheckMonopolyWorking();
                RegulateRowIsEnableMinPlayer();
            }
        }

        private void dgViewFunctions_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Coordinates are relative to the cell: X must be 3..17 and Y 4..16 in the value
                // column. For example, a click at (10, 10) toggles the right and one at (30, 10)
                // does nothing.
                if (e.X >= 3 && e.X <= 17 && e.Y >= 4 && e.Y <= 16 && e.ColumnIndex == clmnValue.Index && e.RowIndex >= 0)
                {
                    DataGridView dataGrid = (DataGridView)sender;
                    DataGridViewCell checkBox = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    int currentFunctionIndex = e.RowIndex;
                    // The new value is the inverse of the cell's value; the column is read-only,
                    // so only this code toggles it.
                    bool value = !(bool)checkBox.Value;

                    // Granting PTZ setup needs PTZ control, so after a warning PTZ control is
                    // granted as well.
                    if (currentFunctionIndex == (int)UserFunctions.IsEnablePTZSetup && value)
                    {
                        var controlFunction = UserFunctions.IsEnablePTZControl;
                        DataGridViewCell checkBoxPtzControl = dataGrid.Rows[(int)controlFunction].Cells[0];
                        {
                            if ((bool)checkBoxPtzControl.Value == false)
                            { 
                                if (MessageBox.Show(Messages.SelectPTZControl, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning) == DialogResult.OK)
                                {
                                    checkBoxPtzControl.Value = true;
                                    SetRight(controlFunction, (bool)checkBoxPtzControl.Value, checkBoxPtzControl);
                                }
                                else
                                {
                                    checkBox.Value = false;
                                }
                            }
                        }
                    }
                  
                    // Revoking PTZ control also revokes PTZ setup.
                    if (currentFunctionIndex == (int)UserFunctions.IsEnablePTZControl && !value)
                    {
                        var setup = UserFunctions.IsEnablePTZSetup;
                        DataGridViewCell checkBoxPtzSetup = dataGrid.Rows[(int)setup].Cells[0];
                        {
                            if ((bool)checkBoxPtzSetup.Value == true)
                            {
                                checkBoxPtzSetup.Value = false;
                                SetRight(setup, (bool)checkBoxPtzSetup.Value, checkBoxPtzSetup);
                            }
                        }
                    }

                    SetRight((UserFunctions)currentFunctionIndex, value, checkBox);
                    SecuritySettings.Save();
                }
            }
        }

        private void cbSelect_CheckedChanged(object sender, EventArgs e)
        {
            // Hidden rows are included, so the first two rights are set here too before
            // SetMonopolParameters overrides them from the lockdown flag.
            foreach(DataGridViewRow row in dgViewFunctions.Rows)
            {
                DataGridViewCell check = dgViewFunctions[clmnValue.Index, row.Index];
                bool value = cbSelect.Checked;
                UserFunctions function = (UserFunctions)row.Index;

                SetRight(function, value, check);
            }

            SetMonopolParameters(!cbMono.Checked);
            SecuritySettings.Save();
        }

        /// <summary>
        /// Keeps SecuritySettings and the grid in step; callers still have to call Save.
        /// </summary>
        static void SetRight(UserFunctions function, bool value, DataGridViewCell cell)
        {
            SecuritySettings.SetRight(function, value);
            cell.Value = value;
        }

        private void cbMono_CheckedChanged(object sender, EventArgs e)
        {
            bool monopolyEnable = cbMono.Checked;
            ForMonoWork.Save(monopolyEnable);
            // Runs after ForMonoWork.Save, because RegulateRowIsEnableMinPlayer reads the stored
            // flag rather than the checkbox.
            RegulateRowIsEnableMinPlayer();
            SetMonopolParameters(!monopolyEnable);
            SecuritySettings.Save();

        }

        public void RegulateRowIsEnableMinPlayer()
        {
            // The row shows when lockdown is off or protection is off; for example, lockdown on
            // with protection on hides it.
            bool needShow = !ForMonoWork.Get() || !SecuritySettings.IsEnable;

            // Makes the call a no-op before the grid has rows.
            if (dgViewFunctions.Rows.Count > (int)UserFunctions.IsEnableMinPlayer)
            {
                dgViewFunctions.Rows[(int)UserFunctions.IsEnableMinPlayer].Visible = needShow;
            }
        }

        /// <summary>
        /// A state of true grants minimizing and exiting the main form; callers pass the inverse of
        /// the lockdown flag.
        /// </summary>
        private void SetMonopolParameters(bool state)
        {
            int minMainFormIndex = (int)UserFunctions.IsEnableMinMainForm;
            int closeMainFormIndex = (int)UserFunctions.IsEnableExitMainForm;
            
            SetRight(UserFunctions.IsEnableMinMainForm, state, dgViewFunctions[clmnValue.Index, minMainFormIndex]);
            SetRight(UserFunctions.IsEnableExitMainForm, state, dgViewFunctions[clmnValue.Index, closeMainFormIndex]);
        }
    }
}
