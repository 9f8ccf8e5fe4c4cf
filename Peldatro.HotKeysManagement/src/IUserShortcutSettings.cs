namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// The data that is stored for each user shortcut. DbId is null until the record has been
    /// saved.
    /// </summary>
    public interface IUserShortcutSettings
    {

        /// <summary>
        /// Возвращает или задает идентификатор в БД, Nulllable для внесения BaseShortcutManager (нужно создать через InitializeShortcuts)
        /// </summary>
        long? DbId { get; set; }

        /// <summary>
        /// Возвращает идентификатор устройства камеры для которого создана горячая клавиша(в слечае глобальной команды возвращается ноль)
        /// </summary>
        int? CamId { get;}
        

        /// <summary>
        /// Определяет тип команды
        /// </summary>
        int CommandType { get; }
  
        /// <summary>
        /// Вирутальный ключ полученный из KeyDown event arg
        /// </summary>
        int VirtualKey { get; }

        /// <summary>
        /// Модификатор полученный из KeyDown event arg
        /// </summary>
        int ModifierKey { get; }

    }
}
