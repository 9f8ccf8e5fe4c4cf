using System;

namespace VideoSource
{
    /// <summary>
    /// Типы отдаваемых на экран сообщений
    /// </summary>
    [Flags]
    public enum UserMessageType
    {
        /// <summary>
        /// The values are powers of two so they can be combined as flags. None is 0, the empty
        /// combination.
        /// </summary>
        None = 0,
        /// <summary>
        /// Информационные
        /// </summary>
        Info = 1,
        /// <summary>
        /// Предупреждения
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Ошибки
        /// </summary>
        Error = 4,
        /// <summary>
        /// Сообщения требующие подтверждения
        /// </summary>
        Question = 8,
    }
}
