/*
 * Drives the static SecuritySettings state through its real dialogs. The User helper clicks
 * answers on a timer while the call under test waits in a modal loop. Each test gets a fresh
 * settings directory and starts from the static values a new process holds. The constructor sets
 * these values and Dispose restores them, since the state would otherwise carry over between
 * tests. A restart is imitated by clearing IsEnable, setting the role and calling
 * Authentication(false) again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Peldatro.Security;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.Security
{
    // Access control as RenveBex joins it: the program starts through SecuritySettings.Authentication(false),
    // its lock button calls AuthenticationMainForm(true), and the passwords and rights are kept in the
    // program's settings database (Peldatro.ApplicationEnviroment ApplicationEnviroment over Firebird embedded: libfbembed.so on
    // LD_LIBRARY_PATH). The dialogs are answered as a user would (an X display: xvfb-run).
    public class SecuritySettingsTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance, so each test's settings are kept in a directory no
        /// other test has used.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N"));

        public SecuritySettingsTests()
        {
            // Points the settings store at the fresh directory before anything reads from it.
            AppEnv.SettingsPath = dir;
            // What a process starting anew holds.
            SecuritySettings.settingsHashtable.Clear();
            // IsEnable, IsShellMode and CurrentRole are static, so without this each test would
            // inherit the previous test's values.
            SecuritySettings.IsEnable = false;
            SecuritySettings.IsShellMode = false;
            SecuritySettings.CurrentRole = UserRole.Administrator;
        }

        public void Dispose()
        {
            SecuritySettings.IsEnable = false;
            SecuritySettings.IsShellMode = false;
            SecuritySettings.CurrentRole = UserRole.Administrator;
            AppEnv.SettingsPath = null;
            // Any failure to delete is swallowed, so cleanup never fails a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// Searches all nested controls; Single throws if the name is missing or appears more than
        /// once.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Fills both password pairs and clicks OK; the dialog decides whether to accept and, when
        /// it refuses, fills in lbError.
        /// </summary>
        private static void SetPasswords(Form form, string administrator, string administratorConfirm, string operatorPassword, string operatorConfirm)
        {
            Find<TextBox>(form, "tbAdministrator").Text = administrator;
            Find<TextBox>(form, "tbAdministratorConfirm").Text = administratorConfirm;
            Find<TextBox>(form, "tbOperator").Text = operatorPassword;
            Find<TextBox>(form, "tbOperatorConfirm").Text = operatorConfirm;
            Find<Button>(form, "btOk").PerformClick();
        }

        /// <summary>
        /// SelectedIndex is set to the role's enum value, so the order of the role list must follow
        /// UserRole.
        /// </summary>
        private static void SignIn(Form form, UserRole role, string password)
        {
            Find<ComboBox>(form, "cbRole").SelectedIndex = (int)role;
            Find<TextBox>(form, "tbPassword").Text = password;
            Find<Button>(form, "btOk").PerformClick();
        }

        // Answers the modal dialogs in turn: each step runs on the dialog then on top, if it is of
        // the step's type. A dialog left open once the steps are done (or after 15 s) is cancelled,
        // so an unexpected dialog fails the test instead of hanging it.
        private sealed class User : IDisposable
        {
            private readonly Queue<KeyValuePair<Type, Action<Form>>> steps = new Queue<KeyValuePair<Type, Action<Form>>>();
            /// <summary>
            /// A WinForms timer ticks on the UI thread, so it keeps firing inside the message loop
            /// of the modal dialog that the tested call waits on.
            /// </summary>
            private readonly Timer timer = new Timer { Interval = 50 };
            /// <summary>
            /// Counts ticks only while a step is pending, because || stops before ++ticks when the
            /// queue is empty; 300 ticks of 50 ms give the 15 s limit, and the count is never reset
            /// for this User.
            /// </summary>
            private int ticks;
            public readonly List<Type> Cancelled = new List<Type>();

            public User Answer<T>(Action<Form> step) where T : Form
            {
                steps.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(T), step));
                return this;
            }

            public User()
            {
                timer.Tick += (s, e) =>
                {
                    // The last form that is open, visible and modal is the one on top.
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null)
                        return;
                    if (steps.Count == 0 || ++ticks >= 300)
                    {
                        Cancelled.Add(dialog.GetType());
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    else if (steps.Peek().Key == dialog.GetType())
                    {
                        // A dialog of the wrong type is left alone until a later tick. The step is
                        // dequeued before it runs, so if the dialog stays open, as after a refused
                        // password, the next tick passes the same dialog to the next step.
                        steps.Dequeue().Value(dialog);
                    }
                };
                timer.Start();
            }

            public int StepsLeft => steps.Count;

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void PasswordsSetAtTheLockButtonSignInTheirRole_AWrongOneIsRefused_AndTheyHoldAtTheNextStart()
        {
            string refusedWith = null;
            // Starts different from the expected Administrator, so the check below shows the value
            // was captured during the refusal.
            UserRole roleWhileRefused = UserRole.Operator;
            using (var user = new User()
                .Answer<IdentificationForm>(f => SetPasswords(f, "adm1", "adm1", "op1", "op1"))
                .Answer<AuthenticationForm>(f =>
                {
                    // The administrator password entered under the Operator role must be refused,
                    // which keeps the dialog open for the next step.
                    SignIn(f, UserRole.Operator, "adm1");
                    refusedWith = Find<Label>(f, "lbError").Text;
                    roleWhileRefused = SecuritySettings.CurrentRole;
                })
                .Answer<AuthenticationForm>(f => SignIn(f, UserRole.Operator, "op1")))
            {
                // With nothing stored yet, the lock button first asks for passwords and then for a
                // sign-in, as the three queued steps expect.
                Assert.True(SecuritySettings.AuthenticationMainForm(true));
                Assert.Equal(0, user.StepsLeft);
                Assert.Empty(user.Cancelled);
            }
            Assert.False(string.IsNullOrEmpty(refusedWith));
            // A refused sign-in leaves the role unchanged.
            Assert.Equal(UserRole.Administrator, roleWhileRefused);
            Assert.Equal(UserRole.Operator, SecuritySettings.CurrentRole);
            Assert.True(SecuritySettings.IsEnable);

            // The next start: the operator password is set, so the program asks.
            SecuritySettings.IsEnable = false;
            // Set to Operator, so the Administrator role asserted afterwards can only come from
            // the sign-in.
            SecuritySettings.CurrentRole = UserRole.Operator;
            using (var user = new User().Answer<AuthenticationForm>(f => SignIn(f, UserRole.Administrator, "adm1")))
            {
                Assert.True(SecuritySettings.Authentication(false));
                Assert.Equal(0, user.StepsLeft);
            }
            Assert.Equal(UserRole.Administrator, SecuritySettings.CurrentRole);

            // Cancelled at the next start: the program does not open.
            using (var user = new User())
            {
                // With no step queued, User cancels the sign-in dialog and Authentication returns
                // false.
                Assert.False(SecuritySettings.Authentication(false));
                Assert.Equal(new[] { typeof(AuthenticationForm) }, user.Cancelled);
            }
        }

        [Fact]
        public void WithoutAnOperatorPassword_TheProgramStartsAsOperatorWithoutAsking_TheAdministratorSignsInAtTheLockButton()
        {
            // Empty operator fields store no operator password, and the dialog accepts that.
            using (var user = new User().Answer<IdentificationForm>(f => SetPasswords(f, "adm2", "adm2", "", "")))
            {
                Assert.True(SecuritySettings.Identification());
                Assert.Equal(0, user.StepsLeft);
            }

            SecuritySettings.IsEnable = false;
            using (var user = new User())
            {
                // No dialog appears, and the program runs as Operator.
                Assert.True(SecuritySettings.Authentication(false));
                Assert.Empty(user.Cancelled);
            }
            Assert.Equal(UserRole.Operator, SecuritySettings.CurrentRole);

            using (var user = new User().Answer<AuthenticationForm>(f => SignIn(f, UserRole.Administrator, "adm2")))
            {
                // The lock button then asks for a sign-in, and the administrator password raises
                // the role.
                Assert.True(SecuritySettings.AuthenticationMainForm(true));
                Assert.Equal(0, user.StepsLeft);
            }
            Assert.Equal(UserRole.Administrator, SecuritySettings.CurrentRole);
        }

        [Fact]
        public void PasswordDialogRefusesAnEmptyAdministratorPasswordAndADifferentConfirmation_CancelLeavesAccessControlOff()
        {
            var refused = new List<string>();
            // Each refusal keeps the same dialog open, so the next queued step uses it; the last
            // step cancels.
            using (var user = new User()
                .Answer<IdentificationForm>(f => { SetPasswords(f, "", "", "op3", "op3"); refused.Add(Find<Label>(f, "lbError").Text); })
                .Answer<IdentificationForm>(f => { SetPasswords(f, "adm3", "adm", "op3", "op3"); refused.Add(Find<Label>(f, "lbError").Text); })
                .Answer<IdentificationForm>(f => { SetPasswords(f, "adm3", "adm3", "op3", "op"); refused.Add(Find<Label>(f, "lbError").Text); })
                .Answer<IdentificationForm>(f => Find<Button>(f, "btCancel").PerformClick()))
            {
                Assert.False(SecuritySettings.Identification());
                Assert.Equal(0, user.StepsLeft);
            }
            // All three refusals must set a non-empty error text.
            Assert.Equal(3, refused.Count(text => text.Length > 0));
            Assert.False(SecuritySettings.IsEnable);

            // Nothing was stored: the next start asks nothing and the role stays.
            using (var user = new User())
            {
                Assert.True(SecuritySettings.Authentication(false));
                Assert.Empty(user.Cancelled);
            }
            Assert.Equal(UserRole.Administrator, SecuritySettings.CurrentRole);
        }

        [Fact]
        public void RightsGivenByTheAdministratorHoldAfterARestart_ShellModeRefusesMinimizingEvenWhenGiven()
        {
            // As the rights grid of the settings stores them.
            SecuritySettings.SetRight(UserFunctions.IsEnableMinMainForm, true);
            SecuritySettings.SetRight(UserFunctions.IsEnableMinPlayer, true);
            SecuritySettings.SetRight(UserFunctions.ViewLog, true);
            SecuritySettings.SetRight(UserFunctions.DisconnectCameras, false);
            // Save writes the rights to the settings store; the change made after it exists only
            // in memory.
            SecuritySettings.Save();

            SecuritySettings.SetRight(UserFunctions.ViewLog, false);
            using (var user = new User())
            {
                // With no passwords set, Authentication(false) reads the stored rights back, so
                // ViewLog is true again.
                Assert.True(SecuritySettings.Authentication(false));
                Assert.Empty(user.Cancelled);
            }

            Assert.True(SecuritySettings.GetRight(UserFunctions.ViewLog));
            Assert.False(SecuritySettings.GetRight(UserFunctions.DisconnectCameras));
            // A right that was never set reads false.
            Assert.False(SecuritySettings.GetRight(UserFunctions.CanOpenIntercomDoor));
            Assert.True(SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm));

            // Started as the session's shell (-brv).
            SecuritySettings.IsShellMode = true;
            // Shell mode forces both minimize rights off whatever is stored, and leaves the other
            // rights unchanged.
            Assert.False(SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm));
            Assert.False(SecuritySettings.GetRight(UserFunctions.IsEnableMinPlayer));
            Assert.True(SecuritySettings.GetRight(UserFunctions.ViewLog));
        }

        // Options -> Security: a right's check box clicked in the rights grid (the press and release sent to the grid
        // as the window system sends them) stores the right and shows it; a second click takes both back.
        [Fact]
        public void ARightClickedInTheGridShowsAsItIsStored()
        {
            SecuritySettings.IsEnable = true;
            using (var form = new Form())
            {
                form.Controls.Add(new SecuritySettingsTabControl());
                // Showing the form and pumping messages creates the handles and lays out the grid,
                // so the cell rectangles are real.
                form.Show();
                Application.DoEvents();
                var grid = Find<DataGridView>(form, "dgViewFunctions");
                // The row index equals the enum value, so the grid's rows follow the order of
                // UserFunctions.
                int row = (int)UserFunctions.ViewLog;
                Rectangle box = grid.GetCellDisplayRectangle(0, row, false);
                // Packs the point as the window system does, y in the high 16 bits and x in the
                // low: a cell at X=0, Y=22 gives (32 << 16) | 12, a point inside the check box
                // cell.
                var at = (IntPtr)((box.Y + 10) << 16 | (box.X + 12));
                // WndProc is protected, so reflection passes the messages straight to the grid
                // without real mouse input.
                var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                Action click = () =>
                {
                    // Sends a press with the left-button flag in wParam, then a release with no
                    // flags, at the same point.
                    wndProc.Invoke(grid, new object[] { Message.Create(grid.Handle, 0x0201, (IntPtr)1, at) });
                    wndProc.Invoke(grid, new object[] { Message.Create(grid.Handle, 0x0202, IntPtr.Zero, at) });
                    // Lets the grid finish any work the click queued before the checks run.
                    Application.DoEvents();
                };

                click();
                Assert.True(SecuritySettings.GetRight(UserFunctions.ViewLog));
                // EditedFormattedValue shows the cell as it is displayed, including an edit that
                // has not been committed.
                Assert.Equal(true, grid[0, row].EditedFormattedValue);

                click();
                Assert.False(SecuritySettings.GetRight(UserFunctions.ViewLog));
                Assert.Equal(false, grid[0, row].EditedFormattedValue);
            }
        }
    }
}
