namespace Peldatro.Camera
{
    /// <summary>
    /// Тип элемента настроек
    /// </summary>
    public enum SettingsItemTypes
    {
        /// <summary>
        /// Перечисление
        /// </summary>
        Enumeration,
        /// <summary>
        /// Целое число
        /// </summary>
        Integer,
        /// <summary>
        /// Строка
        /// </summary>
        Str,
        /// <summary>
        /// Флаг
        /// </summary>
        Checkbox,
        /// <summary>
        /// Массив перечислений
        /// </summary>
        MulEnum,
        /// <summary>
        /// Массив целых чисел
        /// </summary>
        MulInt,
        /// <summary>
        /// Массив строк
        /// </summary>
        MulStr,
        /// <summary>
        /// Массив флагов
        /// </summary>
        MulCheck,
        /// <summary>
        /// Расписание
        /// </summary>
        Schedule,
        /// <summary>
        /// Массив расписаний
        /// </summary>
        MulSchedule
    }
}
