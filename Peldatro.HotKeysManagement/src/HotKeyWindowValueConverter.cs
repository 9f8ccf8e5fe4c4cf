/*
 * Passes the bound values on as a shallow copy of the array, which the target can keep.
 * ConvertBack returns an array unchanged and wraps any other value in a one-element array.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Значение конвертера передается в окно для работы с Shortcut
    /// </summary>
    public class HotKeyWindowValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var val = value as object[];
            if (val != null)
                return val;
            else
                return new object[] { value };
        }
    }
}
