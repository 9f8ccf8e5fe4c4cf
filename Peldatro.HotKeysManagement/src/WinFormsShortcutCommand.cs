/*
 * Holds one WinForms hotkey as a default and a user Keys value; Shortcut uses the user value when
 * it is set or the command is cleared. Setting, resetting or clearing rewrites the tooltip text
 * and menu-item keys of each component registered through BindControl. A menu-item binding marks
 * the command as handled by the control, so WinFormsShortcutManager skips it when matching key
 * presses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    public class WinFormsShortcutCommand : BaseWinFormsShortcutCommand, IWinFormsShortcutCommand
    {
        private Keys defaultShortcut;
        private string defaultShortcutString;

        /// <summary>
        /// True once the user removed the hotkey. It makes IsChanged true and stops Shortcut from
        /// falling back to the default.
        /// </summary>
        private bool cleared = false;
        /// <summary>
        /// Tooltip from the last BindControl call that passed one together with a Control. While it
        /// is null, no tooltip text is rewritten.
        /// </summary>
        private ToolTip tip;

        List<Component> bindedControls = new List<Component>();

        public WinFormsShortcutCommand(long? id, object commandType, ResourceManager resourceManager, bool needsInterruption,
            Keys defaultShortCut, Keys userShortCut,
            bool cleared, Action<object> execute, Predicate<object> canExecute = null) : base(id, commandType, resourceManager, execute, canExecute)
        {
            NeedsInterruption = needsInterruption;
            this.cleared = cleared;
            defaultShortcut = defaultShortCut;
            userShortcut = userShortCut;
        }

        public bool ShortcutAssignedToControl { get; private set; }

        public bool NeedsInterruption { get; private set; }

        public override bool IsChanged => base.IsChanged || cleared;

        public override bool IsCleared => cleared;

        public override Keys Shortcut
        {
            get
            {
                // Example: with default Ctrl+S and no user keys, this returns Ctrl+S. After
                // clearing, the user value is returned instead, so the default does not come back.
                if (cleared || (userShortcut != Keys.None))
                {
                    return userShortcut;
                }
                else
                {
                    return defaultShortcut;
                }
            }
        }

        public int? CamId => null;


        public override string DefaultShortcutString
        {
            get
            {
                if (defaultShortcutString == null)
                {
                    defaultShortcutString = ParseKeys(defaultShortcut);
                }
                return defaultShortcutString;
            }
        }

        public override void SetUserShortcut(ModifierKeys modifier, Key key, string representation)
        {
            Keys keys = WinFormsShortcutManager.ConvertToWinFormsShortcut(modifier, key);
            // Example: the default is Keys.Control|Keys.S and the user presses Ctrl+S. The
            // converted value equals the default, so the user value is reset rather than stored as
            // a copy of it.
            if (defaultShortcut == keys)
            {
                ResetToDefault();
            }
            else
            {
                // The old text is captured before the fields change. It is wrapped in parentheses
                // to match the form BindControl appends to the tooltip.
                string oldShortcut = tip != null ? "(" + ShortCutString + ")" : null;
                cleared = false;
                userShortcut = keys;
                shortcutString = representation;

                UpdateBindedControl(oldShortcut);
            }
        }
        
        public override void ResetToDefault()
        {
            if (IsChanged)
            {
                string oldShortcut = tip != null ? "(" + ShortCutString + ")" : null;

                userShortcut = Keys.None;
                shortcutString = null;
                cleared = false;

                UpdateBindedControl(oldShortcut);
            }
        }

        public override void ClearShortcut()
        {
            if (!cleared)
            {
                ResetToDefault();
                // Captured after the reset so it matches the tooltip text that the reset just
                // wrote. UpdateBindedControl then removes it because cleared is now true.
                string oldShortcut = tip != null ? "(" + ShortCutString + ")" : null;
                cleared = true;

                UpdateBindedControl(oldShortcut);
            }
        }

        public override void GetKeysFromCommand(out ModifierKeys mod, out Key key, bool getDefault = true)
        {
            // Splits the modifier flags out of the Keys value. Example:
            // Keys.Control|Keys.Shift|Keys.F5 gives Control|Shift and Key.F5. Note that getDefault
            // defaults to true.
            mod = ModifierKeys.None;

            Keys keys = getDefault ? defaultShortcut : userShortcut;

            if (keys.HasFlag(Keys.Control))
            {
                keys = keys & ~Keys.Control;

                mod |= ModifierKeys.Control;
            }
            if (keys.HasFlag(Keys.Alt))
            {
                keys = keys & ~Keys.Alt;

                mod |= ModifierKeys.Alt;
            }
            if (keys.HasFlag(Keys.Shift))
            {
                keys = keys & ~Keys.Shift;

                mod |= ModifierKeys.Shift;
            }

            key = KeyInterop.KeyFromVirtualKey((int)keys);
        }

        public void BindControl(Component component, ToolTip tip)
        {
            if (component is null) return;

            // The tooltip is handled before the duplicate check. Binding the same control again
            // can still refresh its tip, but it is never added to the list twice.
            if (tip != null && component is Control control)
            {
                this.tip = tip;

                string text = tip.GetToolTip(control);
                if (!text.Contains(ShortCutString))
                {
                    tip.SetToolTip(control, text + " (" + ShortCutString + ")");
                }
            }

            if (bindedControls.Contains(component)) return;

            bindedControls.Add(component);

            // Menu items carry the keys themselves. The flag set in BindToolStripMenuItem makes
            // the manager ignore this command's key presses.
            if (component is ToolStripMenuItem item)
            {
                BindToolStripMenuItem(item);
            }

            if (component is Button button)
            {
                BindButton(button);
            }
        }

        private void BindToolStripMenuItem(ToolStripMenuItem component)
        {
            component.ShortcutKeys = Shortcut;
            ShortcutAssignedToControl = true;
        }

        private void BindButton(Button button)
        {
            // Only a button tagged "AddEvent" is wired. Its Click runs the command with the form
            // that contains the button.
            switch (button.Tag)
            {
                case "AddEvent":
                    {
                        button.Click += (s, e) => { this.Execute(GetFromParent(button)); };
                        break;
                    }
                default:
                    break;
            }
        }

        private void UpdateBindedControl(string previousShortcut)
        {
            foreach (Component control in bindedControls)
            {
                if (control is ToolStripMenuItem item)
                {
                    if (ShortcutAssignedToControl)
                    {
                        item.ShortcutKeys = Shortcut;
                        continue;
                    }
                }

                if (tip != null && previousShortcut != null && control is Control c)
                {
                    // Replaces the old parenthesised shortcut with the new one, or removes it when
                    // cleared. Nothing happens if no old text was captured.
                    tip.SetToolTip(c, tip.GetToolTip(c).Replace(previousShortcut, cleared ? string.Empty : "(" + ShortCutString + ")"));
                }
            }

        }

        /// <summary>
        /// Walks up the Parent chain to the enclosing Form.
        /// </summary>
        private Control GetFromParent(Control c)
        {
            if (c.Parent is Form) return c.Parent;

            c = c.Parent;
            while (!(c is Form))
            {
                c = c.Parent;
            }
            return c;
        }
    }
}
