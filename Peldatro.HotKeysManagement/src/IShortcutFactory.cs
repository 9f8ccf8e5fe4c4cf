using System.Collections.Generic;

namespace Peldatro.HotKeysManagement
{
    // Подразумевается создание параметров для стандартных сочетаний клавиш (например, для закрытия, открытия окон)
    public interface IShortcutFactory
    {
        /// <summary>
        /// Создает стандартный набор команд. Подходит для горячих клавиш, не зависящих от устройства (например, закрытие/открытие окна или вкл/выкл тревожного выхода)
        /// </summary>
        /// <returns>Возвращает набор команд. </returns>
        IEnumerable<IShortcutCommand> GetApplicationShortcuts(List<IUserShortcutSettings> userSettings);
        
    }
}
