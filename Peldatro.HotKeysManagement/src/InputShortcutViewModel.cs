/*
 * Drives the dialog in which one command gets a new shortcut. Each key press is filtered and
 * turned into a display string, then checked against the other commands through the parent
 * aggregator. The first conflicting command is exposed for display. Nothing reaches the command
 * until OK, which first clears a conflicting command the user chose to clear and then passes the
 * new keys on. Cancel only closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfCommon;

namespace Peldatro.HotKeysManagement
{
    public class InputShortcutViewModel : ObservableObject, IInputShortcutVM
    {
        #region Private Fields
        
        /// <summary>
        /// Команда для которой вызывается окно для назначения shortcut
        /// </summary>
        private IShortcutCommandVM command;

        /// <summary>
        /// Команда с конфликтующим назначением
        /// </summary>
        private IShortcutCommandVM conflictCommand;

        /// <summary>
        /// Команда, у которой будет очищен конфликтующий shortcut
        /// </summary>
        private IShortcutCommandVM commandToClear;

        /// <summary>
        /// группа комманд
        /// </summary>
        private IShortcutAgregatorVM parent;

        /// <summary>
        /// Строковое представление назначения пользователя
        /// </summary>
        private string userInput;

        /// <summary>
        /// последнее назначение пользователя
        /// </summary>
        private Key lastKey;
        /// <summary>
        /// lastKey and lastModifiers stay at None until a key that is neither a modifier nor
        /// reserved is pressed.
        /// </summary>
        private ModifierKeys lastModifiers;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Neither argument is checked. parent serves the conflict checks, and command is both read
        /// for its current shortcut and given the new one.
        /// </summary>
        public InputShortcutViewModel(IShortcutAgregatorVM parent, IShortcutCommandVM command)
        {
            this.parent = parent;
            this.command = command;
        }

        #region Свойства
        public string CurrentShortcut
        {
            get
            {
                // Before any accepted key press, the command's own current shortcut is shown.
                if (string.IsNullOrEmpty(userInput))
                    return command.ShortCutString;

                return userInput;
            }
        }

        public string CommandName
        {
            get { return command.CommandName; }
        }

        private IShortcutCommandVM ConflictCommand
        {
            get { return conflictCommand; }
            set
            {
                // Notifies the three properties derived from the conflicting command, and only
                // when it actually changes.
                if (conflictCommand != value)
                {
                    conflictCommand = value;
                    OnPropertyChanged("ConflictCommandName");
                    OnPropertyChanged("ConflictGroupName");
                    OnPropertyChanged("IsConflictExist");
                }
            }
        }

        public string ConflictCommandName
        {
            get
            {
                if (ConflictCommand != null)
                    return ConflictCommand.CommandName;
                else
                    return string.Empty;
            }
        }

        public string ConflictGroupName
        {
            get
            {
                if (ConflictCommand != null)
                    return ConflictCommand.Group;
                else
                    return string.Empty;
            }
        }

        public bool IsConflictExist
        {
            get { return ConflictCommand != null; }
        }

        public bool CanSetChanges
        {
            // OK needs a typed shortcut, no unresolved conflict and a string different from the
            // command's current one. Retyping the current shortcut therefore leaves OK disabled.
            get { return !string.IsNullOrEmpty(userInput) && !IsConflictExist && userInput != command.ShortCutString; }
        }

        #endregion

        #endregion

        #region Handle user input

        private Key GetRealKey(KeyEventArgs e)
        {
            // In these cases WPF reports the real key in another property, e.g. Alt+F arrives as
            // Key.System with SystemKey set to F.
            switch (e.Key)
            {
                case Key.System:
                    return e.SystemKey;

                case Key.ImeProcessed:
                    return e.ImeProcessedKey;

                case Key.DeadCharProcessed:
                    return e.DeadCharProcessedKey;

                default:
                    return e.Key;
            }

        }

        public bool HandelUserInput(ModifierKeys modifierKeys, KeyEventArgs e)
        {
            var key = GetRealKey(e);

            return HandelUserInput(modifierKeys, key);
        }

        public bool HandelUserInput(ModifierKeys modifierKeys, Key key)
        {
            //проигнорим нажатие клавиш модификаторов для назначений отдельно от нажатия основной клавиши
            //также выходим, если пользователь нажал клавиши alt, shift или ctrl с двух сторон
            if (key == Key.LeftShift || key == Key.RightShift ||
                key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.LeftAlt || key == Key.RightAlt)
            {
                // Returns false so that no reserved-key message appears; the earlier input stays
                // as it was.
                return false;
            }

            //проверим зарезервированные клавиши
            if (BaseShortcutManager.reservedKeys.Contains(key))
            {
                // true tells the window to show the reserved-key message; the input state is not
                // touched.
                return true;
            }

            userInput = BaseWpfShortcutCommand.ParseKeys(modifierKeys, key);

            lastModifiers = modifierKeys;
            lastKey = key;
            // A new combination drops any earlier choice to clear a conflicting command, since
            // that choice was made for the previous combination.
            commandToClear = null;

            OnPropertyChanged("CurrentShortcut");
            CheckForConflicts();
            // Raised after the conflict check, because CanSetChanges depends on the
            // ConflictCommand that the check sets.
            OnPropertyChanged("CanSetChanges");

            return false;
        }

        private void CheckForConflicts()
        {
            // The parent is asked only when the input differs from the current shortcut. It
            // returns the other commands already using that shortcut and may mark them conflicted
            // in the settings list. Typing the current shortcut again drops any shown conflict.
            if (userInput != command.ShortCutString)
            {
                var comms = parent.CheckForConflictsBeforeChange(command, lastModifiers, lastKey);
                ConflictCommand = comms?.FirstOrDefault();
            }
            else if (ConflictCommand != null)
                ConflictCommand = null;
        }

        #endregion

        #region Ok, cancel, clear conflict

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
            return CanSetChanges;
        }

        private void OkCommandExecute(object param)
        {
            // The conflicting command is cleared before the new keys are set. A cleared command
            // never matches a shortcut, so the conflict check run by SetNewParams no longer counts
            // it.
            if (commandToClear != null)
            {
                commandToClear.Clear();
            }

            // Skips applying when OK is reached with no accepted key press.
            if (lastKey != Key.None && !string.IsNullOrEmpty(userInput))
                command.SetNewParams(lastModifiers, lastKey, userInput);

            var window = param as Window;
            if (window != null)
                window.Close();
        }

        private SimpleCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new SimpleCommand(param => CancelCommandExecute(param));
                return cancelCommand;
            }
        }

        private void CancelCommandExecute(object param)
        {
            // Closing without OK leaves the command untouched, because changes are applied only in
            // OkCommandExecute.
            var window = param as Window;
            if (window != null)
                window.Close();
        }

        private SimpleCommand clearConflictCommand;
        public ICommand ClearConflictCommand
        {
            get
            {
                if (clearConflictCommand == null)
                    clearConflictCommand = new SimpleCommand(param => ClearConflictExecute());
                return clearConflictCommand;
            }
        }

        private void ClearConflictExecute()
        {
            // Only records the choice; the conflicting command is actually cleared at OK. Hiding
            // the conflict here lets CanSetChanges become true.
            if (ConflictCommand != null)
            {
                commandToClear = ConflictCommand;
                ConflictCommand = null;

                OnPropertyChanged("CanSetChanges");
            }
        }

        #endregion
    }
}
