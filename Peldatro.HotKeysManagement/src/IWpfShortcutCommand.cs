using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// WPF command that exposes key and modifiers separately, as WPF input bindings take them.
    /// </summary>
    public interface IWPFShortcutCommand : IShortcutCommand, ICommand
    {
        /// <summary>
        /// Возвращает сочетание клавиш для данной команды
        /// </summary>
        Key ShortcutKey { get; }

        /// <summary>
        /// Возвращает сочетание клавиш для данной команды
        /// </summary>
        ModifierKeys ShortcutModifiers { get; }

    }
}
