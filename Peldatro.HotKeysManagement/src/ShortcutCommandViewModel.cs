using System;
using System.Windows;
using System.Windows.Input;
using WpfCommon;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Команда с назначением горячих клавиш
    /// </summary>
    public class ShortcutCommandViewModel : ObservableObject, IShortcutCommandVM
    {

        #region private fields

        /// <summary>
        /// Основная модель инкапсулированная в viewModel
        /// </summary>
        private IShortcutCommand command;

        /// <summary>
        /// Признак, что в последствии можем назначить шорткат, после проверки возможных конфликтов
        /// </summary>
        private bool? isChanged = null;

        /// <summary>
        /// Признак, что назначение будет удалено
        /// </summary>
        private bool? isCleared = null;

        /// <summary>
        /// Признак, что команда конфликт с другой группой команд
        /// </summary>
        private bool isConflicted;

        //Выделена ли данная команда в списке (не ListBoxItem!)
        private bool isSelected;

        //Признак, что назначение будет сброшено
        private bool reseted = false;
        
        //назначение после назначения сочетания горячих клавиш пользователем
        private string newShortCutStr;

        private IShortcutAgregatorVM parent;

        private ModifierKeys newModifier;

        private Key newKey;

        #endregion


        #region Конструкторы и деинициализация
        /// <summary>
        /// Both arguments are required and are checked right away.
        /// </summary>
        public ShortcutCommandViewModel(IShortcutCommand command, IShortcutAgregatorVM parent)
        {
            this.command = command ?? throw new ArgumentNullException("command");
            this.parent = parent ?? throw new ArgumentNullException("parent");
        }

        #endregion 

        #region основные параметры назначения
        /// <summary>
        /// Группа команд
        /// </summary>
        public string Group
        {
            get { return command.Group; }
        }

        public string CommandName
        {
            get { return command.CommandName; }
        }

        /// <summary>
        /// Priority: a cleared command shows nothing, then an unsaved new entry, then the default
        /// if reset, otherwise the stored shortcut.
        /// </summary>
        public string ShortCutString
        {
            get
            {
                if (IsCleared)
                    return string.Empty;

                if (!string.IsNullOrEmpty(newShortCutStr))
                    return newShortCutStr;
                 
                return reseted ? command.DefaultShortcutString : command.ShortCutString;
            }
            private set
            {
                newShortCutStr = value;
                OnPropertyChanged("ShortCutString");
            }
        }


        /// <summary>
        /// Key.None means no pending edit, so the stored command values are used.
        /// </summary>
        public int VirtualKey
        {
            get
            {
                if (newKey != Key.None)
                    return KeyInterop.VirtualKeyFromKey(newKey);

                return command.VirtualKey;
            }
        }

        /// <summary>
        /// While a new key is pending its modifiers are used, even None; otherwise the stored
        /// modifiers.
        /// </summary>
        public int ModifierKey
        {
            get
            {
                if (newKey != Key.None)
                    return (int)newModifier;

                return command.ModifierKey;
            }
        }
        #endregion

        #region Изменения


        /// <summary>
        /// Нужно ли сохранять изменения в БД
        /// </summary>
        public bool NeedSaveChanges
        {
            // Any pending new key with its text, reset or clear needs saving; AcceptChanges checks
            // reset first, then clear.
            get
            {
                return newKey != Key.None && !string.IsNullOrEmpty(newShortCutStr)
                       || reseted
                       || IsCleared;
            }
        }

        /// <summary>
        /// Признак, что в последствии можем назначить шорткат, после проверки возможных конфликтов
        /// IsDeleted не учитывается
        /// </summary>
        public bool IsChanged
        {
            // Lazily filled from the model the first time it is read, then kept locally until it
            // is set again.
            get
            {
                if (!isChanged.HasValue)
                    isChanged = command.IsChanged;

                return isChanged == true;
            }
            private set
            {
                if (isChanged != value)
                {
                    isChanged = value;
                    OnPropertyChanged("IsChanged");
                }
            }
        }

        public bool IsCleared
        {
            get
            {
                if (!isCleared.HasValue)
                    isCleared = command.IsCleared;

                return isCleared == true;
            }
            private set
            {
                if (isCleared != value)
                {
                    isCleared = value;
                    OnPropertyChanged("IsCleared");
                }
            }
        }

        /// <summary>
        /// Проверка на конфликт назначения с другими командами
        /// указывает критичный ли конфликт - если команды из разных групп, ввести то же назначение нельзя
        /// определяется в viewModel, в GrpViewModel или в самом ShortcutCommandViewModel
        /// </summary>
        public bool IsConflicted
        {
            get { return isConflicted; }
            set
            {
                if (isConflicted != value)
                {
                    isConflicted = value;
                    OnPropertyChanged("IsConflicted");
                }
            }
        }

        /// <summary>
        /// Была выделена пользователем 
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        #endregion

        #region Properties для camera
        public int? DeviceId
        {
            get
            {
                return command.CamId;
            }
        }
        #endregion

        #region Методы по изменению назначения

        /// <summary>
        /// Вызывается при нажатии холячих клавиш пользователем
        /// </summary>
        /// <param name="modifier"></param>
        /// <param name="key"></param>
        /// <param name="representation"></param>
        public void SetNewParams(ModifierKeys modifier, Key key, string representation)
        {
            // Counts as a change only if the keys differ from the pending ones and the text
            // differs from what is shown now.
            IsChanged = (newModifier != modifier
                        || newKey != key) && this.ShortCutString != representation;
            if (IsChanged)
            {
                reseted = false;
                IsCleared = false;
                var oldModifier = newModifier;

                newModifier = modifier;
                var oldKey = newKey;
                newKey = key;

                ShortCutString = representation;
                // Passes the previous pending keys so a command that conflicted only with those
                // can be released.
                parent.CheckForConflicts(this, oldModifier, oldKey);
            }
        }

        /// <summary>
        /// Отмена всех важных изменений - также вызывается при нажатии CancelCommand на окне настройки
        /// </summary>
        public void RejectChanges()
        {
            // Null here puts ShortCutString back on the model's stored value.
            ShortCutString = null;
            newKey = Key.None;
            newModifier = ModifierKeys.None;
            IsChanged = false;
            reseted = false;
            IsCleared = false;
            OnPropertyChanged("IsChanged");
        }

        /// <summary>
        /// применение изменений при нажатии OK на окне настройки
        /// </summary>
        public void AcceptChanges()
        {
            if (reseted)
                command.ResetToDefault();
            else if (IsCleared)
                command.ClearShortcut();
            else
                command.SetUserShortcut(newModifier, newKey, newShortCutStr);
        }

        /// <summary>
        /// сброс назначения на по умолчанию через кнопку сброса
        /// </summary>
        public void Reset()
        {
            // The old shortcut is the pending one if there is one, otherwise the stored one, so
            // the conflict check can release whoever clashed with it.
            var oldModifier = ModifierKeys.None;
            var oldKey = Key.None;
            if (newKey != Key.None)
            {
                oldModifier = newModifier;
                oldKey = newKey;
            }
            else
            {
                command.GetKeysFromCommand(out oldModifier, out oldKey, false);
            }

            // Loads the default keys into the pending fields so conflict checks compare against
            // the default.
            command.GetKeysFromCommand(out newModifier, out newKey, true);

            // Set only when the model reports a change; if nothing changed there is nothing to
            // save.
            reseted = command.IsChanged;
            newShortCutStr = null; //если назначен новый шаблон
            IsChanged = false;
            IsCleared = false;
            OnPropertyChanged("ShortCutString");

            parent.CheckForConflicts(this, oldModifier, oldKey);
        }

        /// <summary>
        /// Keeps the previous pending keys before wiping them so the conflict check can free
        /// whatever clashed with them.
        /// </summary>
        public void Clear()
        {
            var oldModifier = newModifier;
            var oldKey = newKey;

            newModifier = ModifierKeys.None;
            newKey = Key.None;
            newShortCutStr = null;

            // IsChanged becomes true only for commands without a camera.
            IsChanged = !command.CamId.HasValue;
            reseted = false;
            IsCleared = true;
            OnPropertyChanged("ShortCutString");

            parent.CheckForConflicts(this, oldModifier, oldKey);
        }


        #endregion

        #region Логика назначений

        /// <summary>
        /// A cleared command never matches, so it cannot take part in a conflict.
        /// </summary>
        public bool IsSameShortcut(Key key, ModifierKeys modifier)
        {
            if (IsCleared)
                return false;

            //Если назначение еще не сохранено в БД
            if (newKey != Key.None)
            {
                return newKey == key && newModifier == modifier;
            }

            // The model compares by virtual key code, so the WPF key is converted first.
            return command.IsSameShortcut(KeyInterop.VirtualKeyFromKey(key), (int)modifier);
        }

        public bool IsSameShortcut(IShortcutCommandVM com)
        {
            if (IsCleared)
                return false;

            if (newKey != Key.None)
            {
                return com.IsSameShortcut(newKey, newModifier);
            }

            // com.VirtualKey and com.ModifierKey already give that command's pending keys if it
            // has any; a command cleared in the window has none.
            return !com.IsCleared && command.IsSameShortcut(com.VirtualKey, com.ModifierKey);
        }


        #endregion

        #region Открытие окна для назначения

        private SimpleCommand openEditWindow;
        public ICommand OpenEditWindow
        {
            get
            {
                if (openEditWindow == null)
                    openEditWindow = new SimpleCommand(param => OpenEditWindowExecute(param));
                return openEditWindow;
            }
        }

        private void OpenEditWindowExecute(object sender)
        {
            var editWindow = new InputShortcutWindow();

            //назначение нового владельца окна
            var owner = sender as Window;
            if (owner != null)
                editWindow.Owner = owner;

            //установим выделенное назначение
            parent.SelectEditableCommand(this);
            var viewModel = new InputShortcutViewModel(parent, this);
            editWindow.DataContext = viewModel;
            editWindow.ShowDialog();
        }
        #endregion
    }
}
