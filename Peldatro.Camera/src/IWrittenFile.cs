using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Свойства файла записи
    /// </summary>
    public interface IWrittenFile
    {
        /// <summary>
        /// Полное имя файла записи
        /// </summary>
        string FullFileName { get; }

        /// <summary>
        /// Время открытия файла. То есть, время создания файла записи
        /// </summary>
        DateTime OpenTime { get; }

        /// <summary>
        /// Время закрытия файла
        /// </summary>
        DateTime CloseTime { get; }

        /// <summary>
        /// Признак затирания файла (да/нет)
        /// </summary>
        bool IsOverwritten { get; }
    }
}
