/*
 * Base for commands whose shortcut is a WPF Key plus separate ModifierKeys, raising
 * property-change notifications for data binding. Like the WinForms base, it wraps execute and
 * canExecute so exceptions are published silently, resolves the command name and group from
 * resources, and caches its display text. Unlike that base, VirtualKey and ModifierKey report the
 * key and the modifiers separately, and this pair is what the database writer stores.
 */
using System;
using System.Resources;
using System.Text;
using System.Windows.Input;
using WpfCommon;
using MessageBox = System.Windows.MessageBox;

namespace Peldatro.HotKeysManagement
{
    
    public abstract class BaseWpfShortcutCommand : ObservableObject
    {
        protected readonly Predicate<Object> canExecute;

        protected readonly Action<Object> execute;

        protected readonly object commandType;

        protected string commandNameKey, groupNameKey;

        /// <summary>
        /// Start of the trailing digits in commandNameKey, found lazily by CommandName; null until
        /// found.
        /// </summary>
        protected int? commandNameIndex;

        protected ResourceManager resourceManager;

        protected long? id;

        /// <summary>
        /// User key; Key.None means no user shortcut is set.
        /// </summary>
        protected Key userKey;

        protected ModifierKeys userModifiers;

        protected string shortcutString;

        protected static ModifierKeysConverter modConverter = new ModifierKeysConverter();

        protected static KeyConverter converter = new KeyConverter();

        protected BaseWpfShortcutCommand(long? id, object commandType, ResourceManager resourceManager, Action<object> execute, Predicate<object> canExecute)
        {
            this.id = id;
            this.commandType = commandType ?? throw new ArgumentNullException("commandType");
            commandNameKey = commandType.ToString();
            this.resourceManager = resourceManager ?? throw new ArgumentNullException("resourceManager");
            this.execute = execute ?? throw new ArgumentNullException("execute");
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Subscriptions are forwarded to CommandManager.RequerySuggested, so handlers fire
        /// whenever WPF requeries commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public long? DbId
        {
            get => id;
            set
            {
                // Assignable once, while null; later values are ignored.
                if (id == null)
                {
                    id = value;
                }
            }
        }

        public int CommandType
        {
            get => (int)commandType;
        }

        public virtual bool IsChanged => userKey != Key.None;

        public virtual bool IsCleared => !IsChanged;

        /// <summary>
        /// Virtual-key code of the key alone; 0 when no key is set.
        /// </summary>
        public int VirtualKey => KeyInterop.VirtualKeyFromKey(ShortcutKey);

        /// <summary>
        /// Numeric ModifierKeys value; 0 when there are no modifiers.
        /// </summary>
        public int ModifierKey => (int)ShortcutModifiers;

        /// <summary>
        /// Комбинация клавиш для данной команды.
        /// </summary>
        public virtual Key ShortcutKey => userKey;

        public virtual ModifierKeys ShortcutModifiers => userModifiers;

        public string CommandName
        {
            get
            {
                // Uses the same trailing-digit split as the WinForms base. "Preset12" formats
                // resource "Preset" with "12"; a one-letter prefix such as "A1" gives -1, and the
                // whole key is looked up.
                if (commandNameIndex == null)
                {
                    for (int i = commandNameKey.Length - 1; i >= 0; i--)
                    {
                        if (!Char.IsDigit(commandNameKey[i]))
                        {
                            commandNameIndex = i > 0 ? i + 1 : -1;
                            break;
                        }
                    }
                }
                if (commandNameIndex > 0)
                {
                    return string.Format(resourceManager.GetString(commandNameKey.Substring(0, commandNameIndex.Value)),
                                         commandNameKey.Substring(commandNameIndex.Value));
                }
                return resourceManager.GetString(commandNameKey);
            }
        }

        public virtual string Group
        {
            get
            {
                if (groupNameKey == null)
                {
                    // The group resource key is read from an attribute on the enum value once and
                    // then cached.
                    groupNameKey = HotKeyTools.GetGroupFromAttribute((Enum)commandType);
                }
                return resourceManager.GetString(groupNameKey);
            }
        }

        public virtual string ShortCutString
        {
            get
            {
                if (shortcutString == null)
                {
                    // Without a user key the default text is returned and nothing is cached.
                    if (userKey != Key.None)
                        shortcutString = ParseKeys(userModifiers, userKey);
                    else
                        return DefaultShortcutString;
                }

                return shortcutString;
            }
        }

        public virtual string DefaultShortcutString
        {
            get => String.Empty;
        }

        /// <summary>
        /// Преобразует клавишы в строку.
        /// </summary>
        /// <param name="modifier">Модифаер</param>
        /// <param name="key">Клавиша</param>
        /// <returns>Строковое представление клавиш</returns>
        public static string ParseKeys(ModifierKeys modifier, Key key)
        {
            StringBuilder str = new StringBuilder();
            // The converter's modifier text comes first, followed by '+' and the key name. For
            // example, Control with F5 becomes the modifier text followed by "+F5".
            if (modifier != ModifierKeys.None)
            {
                str.Append(modConverter.ConvertToString(modifier));
                str.Append('+');
            }
            // Return is named Enter explicitly instead of going through the converter.
            if (key == Key.Return)
            {
                str.Append("Enter");
            }
            else if (key >= Key.Multiply && key <= Key.Divide || key.ToString().StartsWith("Oem"))
            {
                // Keypad operators Multiply through Divide get a NumPad prefix. They and the Oem
                // keys are rendered as characters via HotKeyTools.
                if (key >= Key.Multiply && key <= Key.Divide)
                {
                    str.Append("NumPad");
                }
                str.Append(HotKeyTools.GetCharFromKey(key));
            }
            else
            {
                str.Append(converter.ConvertToString(key));
            }

            return str.ToString();
        }

        public bool CanExecute(object parameter)
        {
            if (canExecute == null)
                return true;

            // A throwing predicate is published silently, and the command reports that it cannot
            // execute.
            bool result = false;
            try
            {
                result = canExecute(parameter);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CommandCanExecuteException(CommandName, CommandType, ex));
            }
            return result;
        }

        public void Execute(object parameter)
        {
            try
            {
                execute(parameter);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CommandExecutionException(CommandName, (int)commandType, ex));
            }
        }

        public virtual void SetUserShortcut(ModifierKeys modifier, Key key, string representation)
        {
            userModifiers = modifier;
            userKey = key;
            shortcutString = representation;

            // Raises change notifications for the three bound properties affected by the new
            // values.
            OnPropertyChanged("ShortcutKey");
            OnPropertyChanged("ShortcutModifiers");
            OnPropertyChanged("ShortCutString");
        }

        public virtual void ResetToDefault()
        {
            if (IsChanged)
            {
                // Clears both parts, so IsChanged turns false and ShortCutString falls back to the
                // default text on the next read.
                userModifiers = ModifierKeys.None;
                userKey = Key.None;
                shortcutString = null;
            }
        }

        public virtual void ClearShortcut()
        {
            ResetToDefault();
        }

        public virtual void GetKeysFromCommand(out ModifierKeys mod, out Key key, bool getDefault = true)
        {
            // No default combination exists here, so both outputs are None.
            if (getDefault)
            {
                mod = ModifierKeys.None;
                key = Key.None;
                return;
            }

            mod = userModifiers;
            key = userKey;
        }

        public bool IsSameShortcut(IShortcutCommand com)
        {
            var wpfCom = com as IWPFShortcutCommand;
            // Matches only another WPF command with the same key and the same modifiers.
            return wpfCom != null ? wpfCom.ShortcutKey == ShortcutKey && wpfCom.ShortcutModifiers == ShortcutModifiers : false;
        }

        public bool IsSameShortcut(int key, int modifier = -1)
        {
            // A command without a key never matches.
            if (VirtualKey == 0)
            {
                return false;
            }
            // Both parts must match exactly, so callers must pass the modifier as its numeric
            // ModifierKeys value, 0 for none.
            return key == VirtualKey && modifier == ModifierKey;
        }
    }
}
