/*
 * Backs the shortcut settings list by holding one command view model per command, as created by
 * the shortcut manager. Each of those view models calls back into this class for conflict checks
 * and selection. Edits stay pending in the command view models until OK, which accepts each
 * pending change and then saves to the database once; Cancel rolls the changes back. Reset and
 * Clear act only on selected commands, and OK stays disabled while any command is marked
 * conflicted.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using WpfCommon;

namespace Peldatro.HotKeysManagement
{
    public class HotKeysSettingsViewModel : IShortcutAgregatorVM
    {
        /// <summary>
        /// true, если существуют конфликтующие назначения
        /// </summary>
        private bool conflictExist;

        /// <summary>
        /// Менеджер для настройки shortcut для камер
        /// </summary>
        private IShortcutManager manager;

        /// <summary>
        /// Filled once in the constructor; later edits change the items, not the collection.
        /// </summary>
        private WpfObservableRangeCollection<IShortcutCommandVM> commands = new WpfObservableRangeCollection<IShortcutCommandVM>();
        public WpfObservableRangeCollection<IShortcutCommandVM> Commands
        {
            get { return commands; }
        }

        #region Конструкторы

        public HotKeysSettingsViewModel(IShortcutManager hotKeyManager)
        {
            // A null manager falls back to the WPF ShortcutManager singleton when it is
            // initialized, and otherwise to the WinForms one.
            manager = hotKeyManager
                ??
                (ShortcutManager.Instance.IsInitialized ?
                 (IShortcutManager)ShortcutManager.Instance
                 : WinFormsShortcutManager.Instance);                           

            // Passing this makes the new view models call CheckForConflicts and
            // SelectEditableCommand on this instance.
            var comms = manager.CreateViewModelsForCommands<ShortcutCommandViewModel>(this);
            commands.AddRange(comms);
        }

        public HotKeysSettingsViewModel():this(null)
        {

        }

        #endregion

        #region Ok, cancel, reset, clear, open

        private SimpleCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Each command object is created on first read and reused after that.
                if (cancelCommand == null)
                    cancelCommand = new SimpleCommand(param => CancelCommandExecute(param));
                return cancelCommand;
            }
        }

        private void CancelCommandExecute(object sender)
        {
            //возвращаем все значаения, которые поменяли до открытия окна
            foreach (IShortcutCommandVM com in commands)
            {
                // Only changed commands are rolled back. The parameter is expected to be the
                // window, which is closed only when it is one.
                if (com.IsChanged)
                    com.RejectChanges();
            }

            var window = sender as Window;
            if (window != null)
                window.Close();
        }

        private SimpleCommand okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new SimpleCommand(param => OkCommandExecute(param), param => OkCommandCanExecute());
                return okCommand;
            }
        }

        bool OkCommandCanExecute()
        {
            // conflictExist is recomputed only by CheckForConflicts, so OK follows the result of
            // the last conflict check.
            return !conflictExist;
        }

        private void OkCommandExecute(object sender)
        {
            bool save = false;
            foreach (IShortcutCommandVM com in commands)
            {
                // Each command needing a save writes its pending change to its model.
                // SaveChangesToDB then runs once after the loop, and not at all when nothing
                // changed.
                if (com.NeedSaveChanges)
                {
                    com.AcceptChanges();
                    save = true;
                }
            }

            if (save)
                manager.SaveChangesToDB();

            var window = sender as Window;
            if (window != null)
                window.Close(); 
        }

        private SimpleCommand resetCommand;
        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    resetCommand = new SimpleCommand(param => ResetCommandExecute(),
                                                    param => ResetCommandCanExecute());
                }
                return resetCommand;
            }
        }

        private bool ResetCommandCanExecute()
        {
            // Enabled only while at least one selected command has a pending change.
            return commands.Any(c => c.IsSelected && c.IsChanged);
        }

        private void ResetCommandExecute()
        {
            foreach (var com in commands.Where(c => c.IsSelected && c.IsChanged))
            {
                com.Reset();
            }
        }

        private SimpleCommand clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    clearCommand = new SimpleCommand(param => ClearCommandExecute(),
                                                     param => ClearCommandCanExecute());
                }
                return clearCommand;
            }
        }

        private bool ClearCommandCanExecute()
        {
            // Enabled while some selected command still has a shortcut left to clear.
            return commands.Any(c => c.IsSelected && !c.IsCleared);
        }

        private void ClearCommandExecute()
        {
            foreach (var com in commands.Where(c => c.IsSelected && !c.IsCleared))
                com.Clear();
        }

        private SimpleCommand opendEditWindow;
        public ICommand EditCommand
        {
            get
            {
                if (opendEditWindow == null)
                    opendEditWindow = new SimpleCommand(param => EditCommandExecute(param),
                                                         param => EditCommandCanExecute(param));
                return opendEditWindow;
            }
        }

        private void EditCommandExecute(object param)
        {
            // The parameter is an array whose first item is the command to edit. The second item
            // goes to that command's OpenEditWindow, which uses it as the owner window when it is
            // one.
            var values = param as object[];
            var editableCommand = values[0] as IShortcutCommandVM;

            editableCommand.OpenEditWindow.Execute(values[1]);
        }

        private bool EditCommandCanExecute(object param)
        {
            // Disabled for null, for anything other than an object[], and when the first item is
            // null.
            if (param == null)
                return false;
            var values = param as object[];
            if (values == null)
                return false;

            return values[0] != null;
        }
        #endregion

        #region IShortcutAgregatorVM

        public void CheckForConflicts(IShortcutCommandVM com, ModifierKeys prefModifier = ModifierKeys.None, Key prefKey = Key.None)
        {
            // Marks com and every other command with the same shortcut as conflicted, or clears
            // com's own flag when it matches nobody.
            var similarCommands = commands.Where(c => c != com && c.IsSameShortcut(com)).ToList();
            if (similarCommands != null && similarCommands.Count > 0)
            {
                similarCommands.ForEach(c => c.IsConflicted = true);
                com.IsConflicted = true;
            }
            else
            {
                com.IsConflicted = false;
            }

            // prefKey is the shortcut com had before. If exactly one conflicted command still uses
            // it, that command has lost its partner and its flag is cleared. E.g. A and B both use
            // Ctrl+F; when A moves to Ctrl+G, only B matches Ctrl+F, so B is no longer conflicted.
            if (prefKey != Key.None)
            {
                similarCommands = commands.Where(c => c.IsConflicted && c.IsSameShortcut(prefKey, prefModifier)).ToList();
                if (similarCommands.Count == 1)
                {
                    similarCommands.First().IsConflicted = false;
                }
            }

            // Recomputed over all commands; this value drives OkCommandCanExecute.
            conflictExist = commands.Any(c => c.IsConflicted);
        }

        public List<IShortcutCommandVM> CheckForConflictsBeforeChange(IShortcutCommandVM com, ModifierKeys modifier, Key key)
        {
            // Returns the other commands already using key with modifier, or an empty list when
            // there are none. They are marked conflicted only when more than one matches.
            var similarCommands = commands.Where(c => c != com && c.IsSameShortcut(key, modifier)).ToList();
            if (similarCommands != null && similarCommands.Count > 1)
            {
                similarCommands.ForEach(c => c.IsConflicted = true);
            }

            return similarCommands;

        }

        public void SelectCommandForDevice(int deviceId)
        {
            // Selects each command bound to deviceId without deselecting the others. Commands with
            // no device id never match.
            foreach (IShortcutCommandVM com in commands.Where(c => c.DeviceId == deviceId))
            {
                com.IsSelected = true;
            }
        }

        public void SelectEditableCommand(IShortcutCommandVM commandVM)
        {
            // Deselects every other command and leaves commandVM's own selection as it is.
            foreach (IShortcutCommandVM com in commands)
                if (com != commandVM)
                    com.IsSelected = false;
        }

        #endregion
    }
}
