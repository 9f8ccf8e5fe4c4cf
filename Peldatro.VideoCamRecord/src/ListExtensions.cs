using System.Collections.Generic;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Вспомогательные расширения записи.
    /// </summary>
    public static class ListExtensions
    {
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
