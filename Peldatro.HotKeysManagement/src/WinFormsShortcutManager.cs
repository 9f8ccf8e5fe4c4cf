using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;


namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Process-wide singleton that routes WinForms key data to the registered commands.
    /// </summary>
    public class WinFormsShortcutManager : BaseShortcutManager
    {
        static WinFormsShortcutManager instance;

        /// <summary>
        /// Command waiting for key-up; it is set only for commands that need interruption.
        /// </summary>
        IShortcutCommand executingCommand;

        public static WinFormsShortcutManager Instance
        {
            get
            {
                if (instance is null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new WinFormsShortcutManager();
                    }
                }
                return instance;
            }
        }

        WinFormsShortcutManager()
        {
        }



        /// <summary>
        /// Builds a WinForms Keys value from WPF input. For example, Ctrl plus Key.S gives Keys.S |
        /// Keys.Control. Key.None keeps the code at zero, so a modifier alone gives only modifier
        /// bits.
        /// </summary>
        public static Keys ConvertToWinFormsShortcut(ModifierKeys modifier, Key key)
        {
            Keys keys = Keys.None;

            if (key != Key.None)
            {
                keys = (Keys)KeyInterop.VirtualKeyFromKey(key);
            }

            if (modifier.HasFlag(ModifierKeys.Alt))
            {
                keys |= Keys.Alt;
            }

            if (modifier.HasFlag(ModifierKeys.Control))
            {
                keys |= Keys.Control;
            }

            if (modifier.HasFlag(ModifierKeys.Shift))
            {
                keys |= Keys.Shift;
            }

            return keys;
        }

        public bool ProcessWinFormsShortcut(Keys keyData, Form owner, bool KeyDown)
        {
            if (KeyDown)
            {
                // While a command that needs interruption is held, auto-repeated key-downs for the
                // same keys are swallowed instead of firing the command again.
                if (executingCommand != null && executingCommand.IsSameShortcut((int)keyData))
                return true;

                var command = commands.FirstOrDefault(c => c.IsSameShortcut((int)keyData));
                // Only the first matching command is used. Commands bound to a menu item are
                // skipped, because the menu handles their key itself.
                if (command != null && !command.ShortcutAssignedToControl && command.CanExecute(owner))
                {
                    if (command.NeedsInterruption)
                    {
                        // A key-down sends the pair {owner, true}; the matching key-up later sends
                        // {owner} alone, and the command tells the two apart by the array length.
                        command.Execute(new object[] { owner, KeyDown });
                        executingCommand = command;
                    }
                    else
                    {
                        command.Execute(owner);
                    }

                    return true;
                }
            }
            else if (executingCommand != null)
            {
                executingCommand.Execute(new object[] { owner });
                executingCommand = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Defige if some command should be executed on the current combination of keys
        /// </summary>
        /// <param name="modifier">Modifier such as Alt, Ctrl or Window</param>
        /// <param name="key">key</param>
        /// <returns> true if key combination is realated to some CommandShortcut (also some action was applied)
        /// false if key combination is unrelated to some CommandShortcut and CommandShortcut was not executed </returns>
        public bool ProcessWinFormsShortcut(ModifierKeys modifier, Key key)
        {
            return ProcessWinFormsShortcut(ConvertToWinFormsShortcut(modifier, key), null, true);
        }

        /// <summary>
        /// Add command to specified control together with tooltip placement (if specified)
        /// </summary>
        /// <param name="commandType">type of command to search in our shortcuts</param>
        /// <param name="control">control which should be attached to any commands</param>
        /// <param name="tip">ToolTip for control</param>
        public void BindCommandToControl(int commandType, Component control, ToolTip tip = null)
        {
            if (commands != null)
            {
                // Binding happens only when exactly one command has this type; if there is none or
                // more than one, nothing is bound.
                var list = commands.Where(c => c.CommandType == commandType).ToList();

                if (list.Count() == 1)
                {
                    if (list[0] is WinFormsShortcutCommand command)
                    {
                        command.BindControl(control, tip);
                    }
                }
            }
        }


    }
}
