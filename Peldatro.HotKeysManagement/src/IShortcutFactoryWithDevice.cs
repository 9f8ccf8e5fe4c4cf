using Peldatro.Camera;
using System.Collections.Generic;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Adds per-device commands to the application commands.
    /// </summary>
    public interface IShortcutFactoryWithDevice : IShortcutFactory
    {
        /// <summary>
        /// Создает набор команд для переданных устройств
        /// </summary>
        /// <returns>Возвращает набор команд. </returns>
        IEnumerable<IShortcutCommand> GetDeviceShortcuts(List<IUserShortcutSettings> userSettings, IEnumerable<IAMCamera> devices);
    }
}
