using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// A command with its current and default shortcut and its change or clear state. IsCleared
    /// implies IsChanged in both concrete classes.
    /// </summary>
    public interface IShortcutCommand : IUserShortcutSettings
    {
        /// <summary>
        /// Определяет можно канала обрабатывать непосредственно горячую клавишу либо на уровне формы.
        /// Для команды с обработкой на уровне формы необходимо реализовать контекстуальное меню.
        /// </summary>
        bool ShortcutAssignedToControl { get; }

        /// <summary>
        /// Определяет что горячая клавиша была изменена пользователем
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// Определяет шо горячая клавиша была очищена пользователем
        /// </summary>
        bool IsCleared { get; }

        /// <summary>
        /// Определяет нужна ли прерывающая команда для данной горячей клавиши.
        /// Так для одной горячей клавиши нужно сработать по два раза например - при нажатии и отжатии.
        /// Также это требуется при использовании ContextMenu (по причине обработки на уровне формы, при WPF и WindowsForms объединении)
        /// </summary>
        bool NeedsInterruption { get; }

        /// <summary>
        /// Возвращает или задает группу, которой принадлежит данная команда.
        /// Для grouping в GridView
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Возвращает или задает имя команды
        /// </summary>
        string CommandName { get; }

        /// <summary>
        /// Возвращает представление горячей клавиши в строковом типе
        /// </summary>
        string ShortCutString { get; }

        /// <summary>
        /// Возвращает представление горячей клавиши по умолчанию в строковом типе
        /// </summary>
        string DefaultShortcutString { get; }

        /// <summary>
        /// Проверка возможности выполнения комманды
        /// </summary>
        /// <param name="parameter">параметр, используемый при проверке возможности исполнения команды</param>
        /// <returns>возвращает true, если  команда может быть исполнена</returns>
        bool CanExecute(object parameter);

        /// <summary>
        /// Выполнение операции
        /// </summary>
        /// <param name="parameter">параметр</param>
        void Execute(object parameter);
        
        /// <summary>
        /// Совпадает ли данная комманда по сочетанию клавиш с методом переданным в аргумент
        /// </summary>
        /// <param name="com">команда соответствия</param>       
        bool IsSameShortcut(IShortcutCommand com);

        /// <summary>
        /// Совпадает ли данная комманда по сочетанию клавиш с передаными в аргументах клавишами.
        /// -1 подставляется, если проверка это значения отсуствует.
        /// </summary>
        /// <param name="key">клавиша</param>
        /// <param name="modifier">модификатор</param>
        bool IsSameShortcut(int key, int modifier = -1);

        /// <summary>
        /// Получить клавишу и модификатор из команды.
        /// </summary>
        /// <param name="mod">модификатор на выход</param>
        /// <param name="key">клавиша на выход</param>
        /// <param name="getDefault">получить значение по умолчанию (если false, то получит пользовательское)</param>
        void GetKeysFromCommand(out ModifierKeys mod, out Key key, bool getDefault = true);

        /// <summary>
        /// Устанваливает горячую клавишу
        /// </summary>
        /// <param name="modifier">модиикатор (Alt, Ctrl Shift)</param>
        /// <param name="key">клавиша</param>
        /// <param name="representation">строковое представление сочетания клавиш</param>
        void SetUserShortcut(ModifierKeys modifier, Key key, string representation);

        /// <summary>
        /// Сброс данной команды в состояние горячей клавиши по умолчанию
        /// </summary>
        void ResetToDefault();

        /// <summary>
        /// Очистка горячей клавиши для данной команды
        /// </summary>
        void ClearShortcut();
    }
}
