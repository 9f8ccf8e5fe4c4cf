using System.Collections.Generic;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Manager for custom hotkeys use this interface only in you Shortcut manager
    /// </summary>
    public interface IShortcutManager
    {
        /// <summary>
        /// Создает ViewModel для каждой горячей клавиши.
        /// </summary>
        /// <typeparam name="T">тип ViewModel для Shortcut команд</typeparam>
        /// <param name="parent">родительский ViewModel</param>
        IEnumerable<T> CreateViewModelsForCommands<T>(object parent) where T : class;

        /// <summary>
        /// Сохранить все измененные команды сочетаний клавиш в хранилище данных.
        /// </summary>
        void SaveChangesToDB();
    }
}
