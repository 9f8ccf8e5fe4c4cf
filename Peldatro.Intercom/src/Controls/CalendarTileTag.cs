namespace Peldatro.Intercom.Controls
{
    using System;

    /// <summary>
    /// Класс для хранения информации о тэге плитки календаря
    /// </summary>
    internal class CalendarTileTag
    {
        /// <summary>
        /// Дата начала интервала тайла
        /// </summary>
        public DateTime IntervalStartDate { get; set; }

        /// <summary>
        /// Выбрана ли ячейка
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Инициализирует экземпляр класса "КалендриТайлТэг"
        /// </summary>
        /// <param name="startDate">Дата начала интервала тайла</param>
        /// <param name="isSelected">Выбрана ли ячейка</param>
        public CalendarTileTag(DateTime startDate, bool isSelected = false)
        {
            // The tag keeps only the tile's start date; the end of its interval is not stored
            // here.
            IntervalStartDate = startDate;
            // Tiles are unselected unless the caller passes true.
            IsSelected = isSelected;
        }
    }
}
