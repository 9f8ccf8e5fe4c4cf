using System.Collections.Generic;
using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// View-model that collects the command view-models and resolves shortcut conflicts between
    /// them.
    /// </summary>
    public interface IShortcutAgregatorVM
    {
        /// <summary>
        /// Check if hotkey combination (if specified) present in current commands list.
        /// if there is not such combination free all conflicted hotkeys from given command
        /// if there is one - handel conflict by asking user or setting changed combination onece more
        /// (conflicted combination deleting is in callee code e.g SetNewParams)
        /// </summary>
        /// <param name="com">command which contains hotkey cobination requested for a check (use IsSamShortcut)</param>
        /// <param name="modifier">modifier key if given</param>
        /// <param name="key">key name if given</param>
        void CheckForConflicts(IShortcutCommandVM com, ModifierKeys modifier = ModifierKeys.None, Key key = Key.None);


        /// <summary>
        /// Check if hotkey combination (if specified) present in current commands list 
        /// and ask user about confirmation changing if such combination allready exists
        /// </summary>
        /// <param name="com">command to check</param>
        /// <param name="modifier">modifier key if specified</param>
        /// <param name="key">key name if specified</param>
        /// <returns>list of  conflicted commands if exist (empty list otherwise)</returns>
        List<IShortcutCommandVM> CheckForConflictsBeforeChange(IShortcutCommandVM com, ModifierKeys modifier, Key key);        

        /// <summary>
        /// Move camera from available to chosen
        /// </summary>
        /// <param name="deviceId">camera device</param>
        void SelectCommandForDevice(System.Int32 deviceId);

        /// <summary>
        /// после отложенной инициализации устанавливает систему ввода горячей клавиши для выбранной команды
        /// note this method was added for replacing input-making procedure in ShortCutGroupVM
        /// to be able have common input-making procedure in ShortCutAgregatorVM for Wpf and WinForms apps
        /// (in wpf app method calling from ShortCutGroupVM.EditIsShown, winform app calling by SelectEditableCommand function)
        /// </summary>
        /// <param name="commandVM">command which is to change by user</param>
        void SelectEditableCommand(IShortcutCommandVM commandVM);
    }
}
