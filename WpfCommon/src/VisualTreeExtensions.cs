using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WpfCommon
{
    /// <summary>
    /// Search of the visual tree below an element.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Every descendant of type T, depth first, the element itself excluded.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    yield return found;
                foreach (T descendant in child.FindChildren<T>())
                    yield return descendant;
            }
        }
    }
}
