using System;
using System.Collections.Generic;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Вспомогательные расширения записи.
    /// </summary>
    public static class ContainsInExtensions
    {
        /// <summary>
        /// Значение равно одному из перечисленных.
        /// </summary>
        public static bool ContainsIn<T>(this T value, params T[] values)
        {
            return Array.IndexOf(values, value) >= 0;
        }

        /// <summary>
        /// Возвращает элемент списка по индексу и удаляет его из списка.
        /// </summary>
        public static T GetAndRemove<T>(this List<T> list, int index)
        {
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }
    }
}
