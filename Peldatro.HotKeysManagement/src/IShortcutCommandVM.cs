using System;
using System.Windows.Input;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Row-level view-model: pending edits are held here until AcceptChanges or RejectChanges is
    /// called.
    /// </summary>
    public interface IShortcutCommandVM
    {
        /// <summary>
        /// Возвращает или задает имя команды
        /// </summary>
        string CommandName { get; }

        /// <summary>
        /// Возвращает или задает группу, которой принадлежит данная команда
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Возвращает представление горячей клавиши в строковом типе
        /// </summary>
        string ShortCutString { get; }

        /// <summary>
        /// Virtual code of pressed key recieved from KeyDown event args
        /// Depends from local keyboard language
        /// </summary>
        int VirtualKey { get; }

        /// <summary>
        /// Virtual code of modifier pressed with key recieved from KeyDown event args
        /// Depends from local keyboard language
        /// </summary>
        int ModifierKey { get; }

        /// <summary>
        /// Идентификатор оборудования
        /// </summary>
        Nullable<int> DeviceId { get;}

        /// <summary>
        /// Определяет что горячая клавиша была изменена пользователем
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// Определяет шо горячая клавиша была очищена пользователем
        /// </summary>
        bool IsCleared { get; }

        /// <summary>
        /// Определяет конфликтует ли команда с горачей клавишей
        /// </summary>
        bool IsConflicted { get; set; }
        
        /// <summary>
        /// Определяет выбрана ли данная команда для изменение в текущий момент
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Нужно ли сохранить изменения в горячей клвише данной команды
        /// </summary>
        bool NeedSaveChanges { get; }
        
        /// <summary>
        /// Запуск окна ввода комбинации клавиш
        /// </summary>
        ICommand OpenEditWindow { get; }

        /// <summary>
        /// Принять изменения команды сочитания клавиш
        /// </summary>
        void AcceptChanges();

        /// <summary>
        /// Отменить изменения команды сочитания клавиш
        /// </summary>
        void RejectChanges();

        /// <summary>
        /// Сброс данной команды в состояние горячей клавиши по умолчанию
        /// </summary>
        void Reset();

        /// <summary>
        /// Очистка горячей клавиши для данной команды
        /// </summary>
        void Clear();

        /// <summary>
        /// Устанваливает горячую клавишу и ее cтроковое представление для выбранной команды пользователя 
        /// </summary>
        /// <param name="modifier">модиикатор (Alt, Ctrl Shift)</param>
        /// <param name="key">клавиша</param>
        /// <param name="representation">строковое представление сочетания клавиш</param>
        void SetNewParams(ModifierKeys modifier, Key key, string representation);

        /// <summary>
        /// Сравнивает данное сочитание клавиш (с учетом модификатора)
        /// </summary>
        /// <param name="key">комбинацию клавиш</param>
        /// <param name="modifier">модификатор</param>
        /// <returns>возвращает true, если соответсвуют</returns>
        bool IsSameShortcut(Key key, ModifierKeys modifier);
        
        /// <summary>
        /// Совпадает ли данная комманда по сочетанию клавиш с методом переданным в аргумент
        /// </summary>
        /// <param name="com">команда соответствия</param>
        /// <returns>возвращает true, если соответсвуют</returns>
        bool IsSameShortcut(IShortcutCommandVM com);
    }
}
