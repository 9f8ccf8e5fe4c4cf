using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Receives key input while the user is entering a new shortcut.
    /// </summary>
    public interface IInputShortcutVM
    {
        /// <summary>
        /// Handel keys combination pressed by user. Depending on the situation the procedure can start remove 
        /// system shortcuts or compare incoming keyCombination with the reserved once.
        /// Calls by KeyDown event handler
        /// </summary>
        /// <param name="modifierKeys">Modifies (Alt, Ctrl window) pressed by user</param>
        /// <param name="e">KeyDown event args</param>
        /// <returns>False if keys combination is reserved or error has occured during dealing with hotkeys</returns>
        bool HandelUserInput(ModifierKeys modifierKeys, KeyEventArgs e);

    }
}
