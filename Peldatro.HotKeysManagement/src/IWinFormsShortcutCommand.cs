using System.Windows.Forms;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// WinForms command with a single Keys value for both modifiers and key.
    /// </summary>
    public interface IWinFormsShortcutCommand : IShortcutCommand
    {
        /// <summary>
        /// Возвращает сочетание клавиш для данной команды
        /// </summary>
        Keys Shortcut { get; }

    }
}
