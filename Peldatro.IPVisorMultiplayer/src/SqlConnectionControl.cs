/*
 * A user control that collects SQL Server connection details, tests them, saves them to user
 * settings and lists the server instances visible on the network. The Load event fills the fields
 * from saved settings, and ConnectionString is rebuilt from the current field values on every
 * read. The Check button opens a connection and stores the outcome in Success, which raises
 * SuccessChanged for the host; the host calls SaveSettings to persist. The Refresh button runs
 * instance enumeration on a pool thread and sends every control update back through the context
 * captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.IPVisorMultiplayer
{
    // ReSharper disable once InconsistentNaming
    public partial class SqlConnectionControl : UserControl
    {
        /// <summary>
        /// Used by btRefresh_Click's worker to run control updates synchronously on the thread that
        /// created the control.
        /// </summary>
        private readonly SynchronizationContext syncContext;
        private bool _sucess;
        private List<string> serverInstances;

        public string ConnectionString
        {
            get
            {
                // Windows mode ignores the user and password boxes. For example, server
                // SRV\SQLEXPRESS, database Game and Windows mode give "Data
                // Source=SRV\SQLEXPRESS;Initial Catalog=Game;Integrated Security=True".
                if (!IsSqlAuthorization)
                    return new SqlConnectionStringBuilder
                    {
                        DataSource = Server,
                        InitialCatalog = Database,
                        IntegratedSecurity = true
                    }.ConnectionString;
                else
                    return new SqlConnectionStringBuilder
                    {
                        DataSource = Server,
                        InitialCatalog = Database,
                        UserID = SqlUser,
                        Password = SqlPassword
                    }.ConnectionString;
            }
        }

        public event EventHandler SuccessChanged;

        public bool Success
        {
            get { return _sucess; }

            // Raises SuccessChanged on every assignment, even when the value does not change, so a
            // repeated failed check notifies the host again.
            private set
            {
                _sucess = value;
                OnSuccessChanged();
            }
        }

        public bool IsSqlAuthorization
        {
            get { return rbSqlAuthorization.Checked; }
            // Both buttons are set explicitly so they never disagree. Any change flips
            // rbWindowsAuthorization and fires its CheckedChanged handler.
            private set
            {
                rbSqlAuthorization.Checked = value;
                rbWindowsAuthorization.Checked = !rbSqlAuthorization.Checked;
            }
        }

        public string Server
        {
            get { return cbInstance.Text; }
            private set { cbInstance.Text = value; }
        }

        public string Database
        {
            get { return tbDatabase.Text; }
            private set { tbDatabase.Text = value; }
        }

        public string SqlUser
        {
            get { return tbUserName.Text; }
            private set { tbUserName.Text = value; }
        }

        public string SqlPassword
        {
            get { return tbPassword.Text; }
            private set { tbPassword.Text = value; }
        }

        public SqlConnectionControl()
        {
            InitializeComponent();
            // Read after InitializeComponent, on the thread that builds the control.
            syncContext = SynchronizationContext.Current;
        }

        private void SqlConnectionControl_Load(object sender, EventArgs e)
        {
            LoadSettings();
        }

        protected virtual void OnSuccessChanged()
        {
            var handler = SuccessChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The only handler for the authentication mode. It is enough because the two radio buttons
        /// always change together, and it enables the credential boxes only in SQL mode.
        /// </summary>
        private void rbWindowsAuthorization_CheckedChanged(object sender, EventArgs e)
        {
            tbUserName.Enabled = IsSqlAuthorization;
            tbPassword.Enabled = IsSqlAuthorization;
        }

        private void CheckConnection()
        {
            try
            {
                // The 10-second timeout is appended after the builder's output, so a failed check
                // returns within about that time.
                using (var conn = new SqlConnection(ConnectionString + ";Connection Timeout=10;"))
                {
                    // A failed Open throws, so the failure message usually comes from the catch
                    // block and not from the State test below.
                    conn.Open();
                    Success = conn.State == ConnectionState.Open;

                    if (Success)
                        MessageBox.Show(Messages.ConnectionSuccessfully, Messages.ConnectionResult,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show(Messages.ConnectionFailed, Messages.ConnectionResult,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed connection string, ends here, so
                // CheckConnection never throws to btCheck_Click.
                Success = false;
                MessageBox.Show(ex.Message, Messages.ConnectionResult,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The password and the whole connection string are passed through Protect, so the settings
        /// can only be decrypted by the same Windows user.
        /// </summary>
        public void SaveSettings()
        {
            SqlConnectionSettings.Default.Server = Server;
            SqlConnectionSettings.Default.Database = Database;
            SqlConnectionSettings.Default.SqlUser = SqlUser;
            SqlConnectionSettings.Default.SqlPassword = Protect(SqlPassword);
            SqlConnectionSettings.Default.SqlAuthorization = IsSqlAuthorization;
            SqlConnectionSettings.Default.ConnectionString = Protect(ConnectionString);
            SqlConnectionSettings.Default.Save();
        }

        private void LoadSettings()
        {
            // Upgrade copies values from a previous application version's user settings. Clearing
            // the flag and saving means this runs only once.
            if (SqlConnectionSettings.Default.UpgradeRequired)
            {
                SqlConnectionSettings.Default.Upgrade();
                SqlConnectionSettings.Default.UpgradeRequired = false;
                SqlConnectionSettings.Default.Save();
            }

            Server = SqlConnectionSettings.Default.Server;
            Database = SqlConnectionSettings.Default.Database;
            SqlUser = SqlConnectionSettings.Default.SqlUser;
            SqlPassword = Unprotect(SqlConnectionSettings.Default.SqlPassword);
            // Set last, because changing it fires the CheckedChanged handler, which sets the
            // enabled state of the credential boxes that were just filled.
            IsSqlAuthorization = SqlConnectionSettings.Default.SqlAuthorization;
        }

        // The password and the connection string that holds it are stored encrypted for the current
        // Windows user (DPAPI), as Base64.
        private static string Protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        // A value saved before the encryption (plain text) is not Base64 of a protected block; it is
        // used as it stands and is stored encrypted at the next save.
        private static string Unprotect(string stored)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        /// <summary>
        /// Locks the inputs while a check runs; the buttons themselves are not touched.
        /// </summary>
        private void SetEnable(bool enable)
        {
            gbAuthorization.Enabled = enable;
            InstanceLabel.Enabled = enable;
            cbInstance.Enabled = enable;
            DatabaseLabel.Enabled = enable;
            tbDatabase.Enabled = enable;
        }

        private void btCheck_Click(object sender, EventArgs e)
        {
            SetEnable(false);

            // Runs on the UI thread and blocks it for up to the connection timeout. Because
            // CheckConnection catches all exceptions, SetEnable(true) is always reached.
            CheckConnection();

            SetEnable(true);
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            // Instance enumeration blocks until network replies are gathered, so it runs off the
            // UI thread.
            ThreadPool.QueueUserWorkItem(x =>
            {
                var beforeCursor = this.Cursor;
                try
                {
                    // Send waits until the UI thread has run the delegate, so the list is cleared
                    // before any new item is added.
                    syncContext.Send(p =>
                    {
                        btRefresh.Enabled = cbInstance.Enabled = false;
                        Cursor = Cursors.WaitCursor;
                        cbInstance.Items.Clear();
                    }, null);

                    serverInstances = new List<string>();
                    String intanceName;

                    // Returns a table with one row per responding server. Its ServerName and
                    // InstanceName columns are used below.
                    var sources = SqlDataSourceEnumerator.Instance.GetDataSources();
                    foreach (DataRow source in sources.Rows)
                    {
                        intanceName = source["InstanceName"] != DBNull.Value && !String.IsNullOrEmpty((string)source["InstanceName"]) ?
                                (string)source["InstanceName"] : String.Empty;

                        // For example, server SRV with instance SQLEXPRESS gives "SRV\SQLEXPRESS",
                        // while a null or empty instance name gives just "SRV" for a default
                        // instance.
                        var inst = (string)source["ServerName"] + (intanceName != String.Empty ? "\\" + intanceName : "");
                        serverInstances.Add(inst);

                        syncContext.Send(p =>
                        {
                            cbInstance.Items.Add(inst);
                        }, null);
                    }

                    syncContext.Send(p =>
                    {
                        Cursor = beforeCursor;
                        // Picks the first found instance only when the user has not typed or
                        // loaded a server, so saved values are kept.
                        if (String.IsNullOrEmpty(cbInstance.Text) && cbInstance.Items.Count > 0)
                            cbInstance.SelectedIndex = 0;
                    }, null);
                }
                catch (Exception ex)
                {
                    // Enumeration errors are published through the exception management block and
                    // are not shown to the user.
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    // Runs on success and on failure, so the Refresh button and instance box are
                    // always re-enabled and the cursor is restored.
                    syncContext.Send(p =>
                    {
                        Cursor = beforeCursor;
                        btRefresh.Enabled = cbInstance.Enabled = true;
                    }, null);
                }
            });
        }
    }
}
