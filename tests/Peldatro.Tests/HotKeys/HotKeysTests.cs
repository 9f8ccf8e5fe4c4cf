/*
 * Checks that shortcut commands built by a local factory, stored in a settings database and loaded
 * into the shared WinFormsShortcutManager, run when a KeyPreviewForm is given their keys. A test
 * stores rows with StoreShortcut and then calls LoadShortcuts, which hands the manager a database
 * reader and the factory. The factory builds one command per TestCommands value and keeps it in
 * Commands, so tests can clear or reset that command directly. Key presses go through
 * ProcessCmdKey and releases through Process_KeyUp, and factory.Executed records each command run.
 * Every test loads shortcuts itself, because the manager is a static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using Xunit;

namespace Peldatro.Tests.HotKeys
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH) and an X display (xvfb-run) for the form.
    // The shortcuts go the way RenveBex joins them: a factory builds the commands from the SHORTCUTS rows that
    // DBSettingsReaderWriter reads, WinFormsShortcutManager holds them, and KeyPreviewForm hands it the keys.
    public class HotKeysTests : IDisposable
    {
        /// <summary>
        /// Each value's integer is the CommandType matched against stored rows and passed to
        /// BindCommandToControl.
        /// </summary>
        private enum TestCommands
        {
            [Group("gCommon")]
            FullScreen = 0,
            [Group("gVideoMods")]
            SelectView1 = 1,
            [Group("gVideoMods")]
            SelectUserView = 2,
            [Group("gSelectedDevice")]
            PtzLeft = 3,
        }

        // As RenveBex's IPVShortCutFactory: the stored key of a command overrides its default; a stored row
        // without a key means the user cleared the shortcut.
        private class TestFactory : IShortcutFactoryWithDevice
        {
            /// <summary>
            /// Each command run with the parameter it received, in run order.
            /// </summary>
            public readonly List<Tuple<TestCommands, object>> Executed = new List<Tuple<TestCommands, object>>();
            /// <summary>
            /// Rebuilt on each load, so after a reload it holds new command objects, not the ones a
            /// test cleared or reset before.
            /// </summary>
            public readonly Dictionary<TestCommands, WinFormsShortcutCommand> Commands = new Dictionary<TestCommands, WinFormsShortcutCommand>();

            /// <summary>
            /// As an iterator, this method clears and refills Commands only while the caller
            /// enumerates the result.
            /// </summary>
            public IEnumerable<IShortcutCommand> GetApplicationShortcuts(List<IUserShortcutSettings> userSettings)
            {
                Commands.Clear();
                foreach (TestCommands com in Enum.GetValues(typeof(TestCommands)))
                {
                    // Only rows without a CamId and with this command's type count; a null list
                    // gives no row, so the command keeps its default.
                    var userSetting = userSettings?.FirstOrDefault(row => !row.CamId.HasValue && row.CommandType == (int)com);
                    // With no stored row the key is Keys.None; a row holding
                    // (int)(Control|Shift|F5) gives that combination.
                    Keys key = (Keys)(userSetting?.VirtualKey ?? (int)Keys.None);
                    // Defaults are Alt+Enter for FullScreen, Ctrl+1 for SelectView1 and Ctrl+` for
                    // SelectUserView; PtzLeft, the only other value, gets Ctrl+Left.
                    Keys defaultKey = com == TestCommands.FullScreen ? Keys.Enter | Keys.Alt
                                    : com == TestCommands.SelectView1 ? Keys.D1 | Keys.Control
                                    : com == TestCommands.SelectUserView ? Keys.Oemtilde | Keys.Control
                                    : Keys.Left | Keys.Control;
                    // A command counts as cleared only when a stored row exists and its key is
                    // None. The execute delegate appends to Executed, and the last delegate
                    // accepts only a MainTestForm parameter.
                    var command = new WinFormsShortcutCommand(userSetting?.DbId, com, Peldatro.HotKeysManagement.Resources.HotKeysUI.ResourceManager,
                                                              com == TestCommands.PtzLeft, defaultKey, key, userSetting != null && key == Keys.None,
                                                              param => Executed.Add(Tuple.Create(com, param)),
                                                              param => param is MainTestForm);
                    Commands[com] = command;
                    yield return command;
                }
            }

            public IEnumerable<IShortcutCommand> GetDeviceShortcuts(List<IUserShortcutSettings> userSettings, IEnumerable<IAMCamera> devices)
            {
                // No device commands, so only application shortcuts are tested.
                return new List<IShortcutCommand>();
            }
        }

        private class MainTestForm : KeyPreviewForm
        {
            /// <summary>
            /// Exposes the protected key handling; the result is true when a command took the key.
            /// </summary>
            public bool Press(Keys keys)
            {
                var msg = new Message();
                return ProcessCmdKey(ref msg, keys);
            }

            public void Release(Keys keys)
            {
                // Calls the key-up handler directly, which ends a held key in
                // HeldKeyRunsItsCommandOnceUntilReleased.
                Process_KeyUp(this, new KeyEventArgs(keys));
            }
        }

        /// <summary>
        /// A unique folder per test instance keeps each test's database apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "hotkeys-" + Guid.NewGuid().ToString("N"));
        private readonly string db;
        private readonly TestFactory factory = new TestFactory();
        private readonly MainTestForm form = new MainTestForm();

        public HotKeysTests()
        {
            Directory.CreateDirectory(dir);
            db = Path.Combine(dir, "SETTINGS.FDB");
        }

        public void Dispose()
        {
            // The form is disposed before its folder is deleted.
            form.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private void LoadShortcuts()
        {
            // The empty camera list means no device shortcuts are requested.
            WinFormsShortcutManager.Instance.InitializeApplicationShortcuts(new DBSettingsReaderWriter(db), factory, new List<IAMCamera>());
        }

        private void StoreShortcut(TestCommands command, Keys keys)
        {
            var writer = new DBSettingsReaderWriter(db);
            // The writer reads the stored rows before it saves the changed command.
            writer.GetUserShortcuts();
            writer.SaveChangedCommands(new List<IUserShortcutSettings> { new UserShortcutSetting(0, (int)command, (int)keys, null) });
        }

        [Fact]
        public void StoredShortcutRunsItsCommandInPlaceOfTheDefault()
        {
            StoreShortcut(TestCommands.SelectView1, Keys.Control | Keys.Shift | Keys.F5);
            LoadShortcuts();

            // The stored key replaces the default, so Ctrl+1 no longer runs SelectView1, and
            // Shift+F5 alone is not the stored combination.
            Assert.False(form.Press(Keys.Control | Keys.D1));
            Assert.False(form.Press(Keys.Shift | Keys.F5));
            Assert.True(form.Press(Keys.Control | Keys.Shift | Keys.F5));
            // FullScreen has no stored row, so its default Alt+Enter still works.
            Assert.True(form.Press(Keys.Alt | Keys.Enter));

            Assert.Equal(new List<TestCommands> { TestCommands.SelectView1, TestCommands.FullScreen }, factory.Executed.Select(e => e.Item1).ToList());
            // The command receives the form that handled the key.
            Assert.Same(form, factory.Executed[0].Item2);
        }

        [Fact]
        public void ClearedShortcutStaysClearedAndResetOneGetsItsDefaultBackAfterReload()
        {
            StoreShortcut(TestCommands.SelectView1, Keys.Control | Keys.F5);
            LoadShortcuts();
            factory.Commands[TestCommands.FullScreen].ClearShortcut();
            factory.Commands[TestCommands.SelectView1].ResetToDefault();
            // Saving writes the cleared FullScreen as a row without a key and returns SelectView1
            // to its default.
            WinFormsShortcutManager.Instance.SaveChangesToDB();

            LoadShortcuts();

            // After the reload the keyless row keeps FullScreen cleared, Ctrl+F5 is gone and
            // Ctrl+1 runs SelectView1 again.
            Assert.True(factory.Commands[TestCommands.FullScreen].IsCleared);
            Assert.False(form.Press(Keys.Alt | Keys.Enter));
            Assert.False(form.Press(Keys.Control | Keys.F5));
            Assert.True(form.Press(Keys.Control | Keys.D1));
            Assert.Equal(new List<TestCommands> { TestCommands.SelectView1 }, factory.Executed.Select(e => e.Item1).ToList());
        }

        [Fact]
        public void HeldKeyRunsItsCommandOnceUntilReleased()
        {
            LoadShortcuts();

            Assert.True(form.Press(Keys.Control | Keys.Left));
            Assert.True(form.Press(Keys.Control | Keys.Left));
            form.Release(Keys.Control | Keys.Left);

            // Two presses and one release give two runs: the first gets the form and true, the
            // second only the form.
            Assert.Equal(2, factory.Executed.Count);
            Assert.Equal(new object[] { form, true }, (object[])factory.Executed[0].Item2);
            Assert.Equal(new object[] { form }, (object[])factory.Executed[1].Item2);
        }

        [Fact]
        public void KeyIsLeftToTheWindowWhereTheCommandCannotRun()
        {
            LoadShortcuts();
            using (var plain = new PlainForm())
            {
                // PlainForm is not a MainTestForm, so the command's check refuses it, the key is
                // not handled and nothing runs.
                Assert.False(plain.Press(Keys.Alt | Keys.Enter));
            }
            Assert.Empty(factory.Executed);
        }

        private class PlainForm : KeyPreviewForm
        {
            public bool Press(Keys keys)
            {
                var msg = new Message();
                return ProcessCmdKey(ref msg, keys);
            }
        }

        [Fact]
        public void BoundButtonShowsItsShortcutInTheTooltip()
        {
            LoadShortcuts();
            using (var button = new Button())
            using (var tip = new ToolTip())
            {
                tip.SetToolTip(button, "User layout");
                WinFormsShortcutManager.Instance.BindCommandToControl((int)TestCommands.SelectUserView, button, tip);

                // Binding appends the shortcut in parentheses to the existing tooltip text.
                Assert.Equal("User layout (Ctrl+`)", tip.GetToolTip(button));
            }
        }

        [Fact]
        public void ClearedShortcutLeavesItsMenuItemAndTooltip()
        {
            LoadShortcuts();
            using (var item = new ToolStripMenuItem("Full screen"))
            using (var button = new Button())
            using (var tip = new ToolTip())
            {
                tip.SetToolTip(button, "User layout");
                WinFormsShortcutManager.Instance.BindCommandToControl((int)TestCommands.FullScreen, item);
                WinFormsShortcutManager.Instance.BindCommandToControl((int)TestCommands.SelectUserView, button, tip);

                factory.Commands[TestCommands.FullScreen].ClearShortcut();
                factory.Commands[TestCommands.SelectUserView].ClearShortcut();

                // Clearing after binding also takes the key off the menu item and out of the
                // tooltip.
                Assert.Equal(Keys.None, item.ShortcutKeys);
                Assert.DoesNotContain("Ctrl+`", tip.GetToolTip(button));
            }
        }
    }
}
