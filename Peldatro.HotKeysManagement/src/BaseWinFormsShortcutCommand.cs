/*
 * Base for commands whose shortcut is a single WinForms Keys value with the modifier bits folded
 * in. The constructor fixes the command type, resources and delegates. SetUserShortcut converts a
 * WPF modifier and key into that value, ParseKeys and ShortCutString turn it into display text,
 * and GetKeysFromCommand splits it back into WPF parts. CanExecute and Execute wrap the delegates
 * so that exceptions are published instead of thrown.
 */
using System;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using Peldatro.Camera;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Peldatro.HotKeysManagement
{
    public abstract class BaseWinFormsShortcutCommand
    {
        protected readonly Predicate<object> canExecute;

        protected readonly Action<object> execute;

        protected readonly object commandType;

        /// <summary>
        /// Database record id; null until the record is first stored.
        /// </summary>
        protected long? id;

        /// <summary>
        /// User-chosen combination; Keys.None means none is set, which IsChanged treats as
        /// unchanged.
        /// </summary>
        protected Keys userShortcut;

        /// <summary>
        /// Cached display text; null means it is rebuilt from userShortcut on the next read.
        /// </summary>
        protected string shortcutString;

        protected string commandNameKey, groupNameKey;

        protected int? commandNameKeyIndex;

        protected ResourceManager resourceManager;

        protected static KeysConverter converter = new KeysConverter();

        protected BaseWinFormsShortcutCommand(long? id, object commandType, ResourceManager resourceManager, Action<object> execute, Predicate<object> canExecute)
        {
            this.id = id;
            this.commandType = commandType ?? throw new ArgumentNullException("commandType");
            commandNameKey = commandType.ToString();
            this.resourceManager = resourceManager ?? throw new ArgumentNullException("resourceManager");
            this.execute = execute ?? throw new ArgumentNullException("execute");
            // canExecute may be null, which CanExecute treats as always true.
            this.canExecute = canExecute;
        }

        public int CommandType
        {
            get => (int)commandType;
        }

        public long? DbId
        {
            get => id;
            set
            {
                // The id can be set only once, while it is still null; later assignments are
                // ignored.
                if (id == null)
                {
                    id = value;
                }
            }
        }

        public virtual bool IsChanged => userShortcut != Keys.None;

        public virtual bool IsCleared => !IsChanged;

        /// <summary>
        /// Комбинация клавиш для данной команды.
        /// </summary>
        public virtual Keys Shortcut => userShortcut;

        public virtual int VirtualKey => (int)Shortcut;

        /// <summary>
        /// Always -1, because the modifiers live inside VirtualKey; the database writer stores -1
        /// as a null modifier on insert.
        /// </summary>
        public int ModifierKey => -1;

        //Название команды.

        public string CommandName
        {
            get
            {
                // Finds where the trailing digits start, so a numbered command can use a shared
                // format resource. For "Preset12" the loop stops at 't' (index 5), giving 6, and
                // resource "Preset" is formatted with "12". For "Zoom" the index is 4 and resource
                // "Zoom" is formatted with an empty string. A key made only of digits leaves the
                // index null, so the plain lookup below runs and the search repeats on every call.
                if (commandNameKeyIndex == null)
                {
                    for (int i = commandNameKey.Length - 1; i >= 0; i--)
                    {
                        if (!Char.IsDigit(commandNameKey[i]))
                        {
                            // A non-digit at index 0 yields -1, so a key like "A1" is looked up
                            // whole.
                            commandNameKeyIndex = i > 0 ? i + 1 : -1;
                            break;
                        }
                    }
                }
                if (commandNameKeyIndex > 0)
                {
                    return string.Format(resourceManager.GetString(commandNameKey.Substring(0, commandNameKeyIndex.Value)),
                                         commandNameKey.Substring(commandNameKeyIndex.Value));
                }
                return resourceManager.GetString(commandNameKey);
            }
        }

        /// <summary>
        /// Наименование группы, в которую входит команда.
        /// </summary>
        public virtual string Group
        {
            get
            {
                if (groupNameKey == null)
                {
                    // The group resource key comes from an attribute on the enum value and is
                    // cached after the first read.
                    groupNameKey = HotKeyTools.GetGroupFromAttribute((Enum)commandType);
                }
                return resourceManager.GetString(groupNameKey);
            }
        }

        /// <summary>
        /// Строковое представление комбинации клавиш, определённой пользователем.
        /// </summary>
        public virtual string ShortCutString
        {
            get
            {
                if (shortcutString == null)
                {
                    // Without a user shortcut the default text is returned and nothing is cached.
                    if (userShortcut != Keys.None)
                        shortcutString = ParseKeys(userShortcut);
                    else
                        return DefaultShortcutString;
                }

                return shortcutString;
            }
        }

        /// <summary>
        /// Строковое представление комбинации клавиш, определённой по-умолчанию для данной команды.
        /// </summary>
        public virtual string DefaultShortcutString
        {
            get => String.Empty;
        }

        /// <summary>
        /// Преобразует клавишы в строку.
        /// </summary>
        /// <param name="key">Клавиша</param>
        /// <returns>Строковое представление клавиш</returns>
        protected string ParseKeys(Keys key)
        {
            // Splits the Control, Alt and Shift bits out of key so they can be rendered first and
            // the remaining bits name one key. For example, Control|Shift|F5 gives modifier
            // Control|Shift and key F5.
            Keys modifier = Keys.None;
            StringBuilder str = new StringBuilder();

            if (key.HasFlag(Keys.Control))
            {
                modifier |= Keys.Control;
                key &= ~Keys.Control;
            }

            if (key.HasFlag(Keys.Alt))
            {
                modifier |= Keys.Alt;
                key &= ~Keys.Alt;
            }

            if (key.HasFlag(Keys.Shift))
            {
                modifier |= Keys.Shift;
                key &= ~Keys.Shift;
            }

            if (modifier != Keys.None)
            {
                str.Append(converter.ConvertToString(modifier));
                // Drops the last four characters of the converter's modifier text so the key name
                // follows it directly.
                str.Remove(str.Length - 4, 4);
            }

            // Keypad operator keys (Multiply through Divide) get a NumPad prefix. They and the Oem
            // keys are rendered as their character from HotKeyTools.
            if (key >= Keys.Multiply && key <= Keys.Divide || key.ToString().StartsWith("Oem"))
            {
                if (key >= Keys.Multiply && key <= Keys.Divide)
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

            // A throwing predicate is published silently and reported as false.
            bool result = false;
            try
            {
                result = canExecute(parameter);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CommandCanExecuteException(CommandName, (int)commandType, ex));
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
            userShortcut = WinFormsShortcutManager.ConvertToWinFormsShortcut(modifier, key);
            // If representation is null, ShortCutString rebuilds the text from the new keys.
            shortcutString = representation;
        }

        public virtual void ResetToDefault()
        {
            // Clears the user shortcut, so IsChanged becomes false and ShortCutString falls back
            // to the default text.
            if (IsChanged)
            {
                userShortcut = Keys.None;
                shortcutString = null;
            }
        }

        public virtual void ClearShortcut()
        {
            ResetToDefault();
        }

        public virtual void GetKeysFromCommand(out ModifierKeys mod, out Key key, bool getDefault = true)
        {
            mod = ModifierKeys.None;
            // No default combination exists here, so a default request yields None for both
            // outputs.
            if (getDefault)
            {
                key = Key.None;
                return;
            }
            else
            {
                var keys = userShortcut;
                if (keys.HasFlag(Keys.Control))
                {
                    keys &= ~Keys.Control;
                    mod |= ModifierKeys.Control;
                }

                if (keys.HasFlag(Keys.Alt))
                {
                    keys &= ~Keys.Alt;
                    mod |= ModifierKeys.Alt;
                }

                if (keys.HasFlag(Keys.Shift))
                {
                    keys &= ~Keys.Shift;
                    mod |= ModifierKeys.Shift;
                }

                // Once the modifier bits are removed, the remaining Keys value is the virtual-key
                // code, which KeyInterop maps to a WPF Key.
                key = KeyInterop.KeyFromVirtualKey((int)keys);
            }
        }

        public bool IsSameShortcut(IShortcutCommand com)
        {
            var winFormsCom = com as IWinFormsShortcutCommand;
            // Only another WinForms command can match; any other command type compares as
            // different.
            return winFormsCom != null ? winFormsCom.Shortcut == Shortcut : false;
        }

        public bool IsSameShortcut(int key, int modifier = -1)
        {
            // Zero means no key, and it never matches.
            if (key == 0)
            {
                return false;
            }
            if (modifier != -1)
            {
                // A WPF modifier value is converted to Keys modifier bits and combined with the
                // bare key code. The result is then comparable with VirtualKey, which holds both.
                key = (int)WinFormsShortcutManager.ConvertToWinFormsShortcut((System.Windows.Input.ModifierKeys)modifier,
                                                                              System.Windows.Input.Key.None) | key;
            }
            return key == VirtualKey;
        }
    }
}
