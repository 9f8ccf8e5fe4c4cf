/*
 * A WPF hotkey command that keeps default and user keys side by side. ShortcutKey and
 * ShortcutModifiers return the user pair once the command is changed or cleared, and the defaults
 * otherwise. The cleared flag is kept here on top of the base change tracking and feeds IsChanged.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    public class WpfShortcutCommand : BaseWpfShortcutCommand, IWPFShortcutCommand
    {
        private Key defaultKey;
        private ModifierKeys defaultModifiers;

        private string defaultShortcutString;

        private bool cleared = false;

        public WpfShortcutCommand(long? id, int commandType, ResourceManager resourceManager, bool needsInterruption,
            Key defaultKey, ModifierKeys defaultModifiers,
            Key userKey, ModifierKeys userModifiers,
            Action<object> execute, Predicate<object> canExecute = null) : base(id, commandType, resourceManager, execute, canExecute)
        {
            NeedsInterruption = needsInterruption;
            this.defaultKey = defaultKey;
            this.defaultModifiers = defaultModifiers;

            this.userKey = userKey;
            this.userModifiers = userModifiers;   
        }

        /// <summary>
        /// Converts a stored virtual-key code through KeyInterop and casts the stored modifier
        /// integer to ModifierKeys.
        /// </summary>
        public WpfShortcutCommand(long? id, int commandType, ResourceManager resourceManager, bool needsInterruption,
            Key defaultKey, ModifierKeys defaultModifiers,
            int userKey, int userModifiers,
            Action<object> execute, Predicate<object> canExecute = null) : base(id, commandType, resourceManager, execute, canExecute)
        {
            NeedsInterruption = needsInterruption;
            this.defaultKey = defaultKey;
            this.defaultModifiers = defaultModifiers;

            this.userKey = KeyInterop.KeyFromVirtualKey(userKey);
            this.userModifiers = (ModifierKeys)userModifiers;
        }

        public bool ShortcutAssignedToControl { get; private set; }

        public bool NeedsInterruption { get; private set; }
        public override bool IsChanged => base.IsChanged || cleared;

        public override bool IsCleared => cleared;

        public override Key ShortcutKey
        {
            get
            {
                // Example: with default Ctrl+F2 and nothing changed, this returns F2. After
                // clearing, it returns the user key left by the reset instead.
                if (IsChanged || cleared)
                {
                    return userKey;
                }
                else
                {
                    return defaultKey;
                }
            }
        }

        public override ModifierKeys ShortcutModifiers 
        { 
            get 
            {
                if (IsChanged || cleared)
                {
                    return userModifiers;
                }
                else
                {
                    return defaultModifiers;
                }
            }
        }

        public int? CamId => null;

       
        /// <summary>
        /// Возвращает представление горячей клавиши по умолчаниюв строковом типе
        /// </summary>
        public override string DefaultShortcutString
        {
            get
            {
                if (defaultShortcutString == null)
                {
                    // Built from the default pair on first read and cached, since the defaults are
                    // set only in the constructors.
                    defaultShortcutString = ParseKeys(defaultModifiers, defaultKey);
                }
                return defaultShortcutString;
            }
        }


        public override void ResetToDefault()
        {
            // The flag is dropped first so the command counts as changed only through the base
            // state afterwards.
            cleared = false;
            base.ResetToDefault();
        }

        public override void ClearShortcut()
        {
            if (!cleared)
            {
                // Resets through the base rather than this class's override and then marks
                // cleared. The user fields left by the reset are therefore what ShortcutKey
                // returns. A second call while cleared does nothing.
                base.ResetToDefault();
                cleared = true;
            }
        }


        public override void GetKeysFromCommand(out ModifierKeys mod, out Key key, bool getDefault = true)
        {
            // Returns the raw fields with no fallback. Asking for user keys on an unchanged
            // command gives whatever the user fields hold, not the defaults.
            mod = getDefault ? defaultModifiers : userModifiers;
            key = getDefault ? defaultKey : userKey;
        }



    }
}
