/*
 * Translates option values between three forms: the external string exchanged with the camera
 * (ExtValue), the internal string the view works with (InValue) and a text shown to the user. Rows
 * are kept in insertion order, and the mapped options read the first and last rows as range
 * bounds. Lookups scan rows in order and return the first match. GetInValueByExtValue falls back
 * to the numerically nearest row when no external value matches exactly. Each row's display text
 * is looked up in the localized resources when it starts with a letter.
 */
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.Camera.Settings
{
    public class MappingTable
    {
        public string Name { get; set; }

        public string Mods { get; private set; }

        /// <summary>
        /// Для типов mods = "float", mods = "bool" нужно использовать singleton MappingTable.
        /// </summary>
        /// <param name="mods"></param>
        public MappingTable(string mods)
        {
            Mods = mods;
        }

        /// <summary>
        /// Для типов mods = "enum" нужно использовать экземпляр MappingTable.
        /// </summary>
        /// <param name="mods"></param>
        /// <param name="defaultValStr"></param>
        public MappingTable(string mods, string defaultValStr) : this(mods)
        {
            DefaultValue = defaultValStr;
        }

        public MappingTable()
        {
             
        }

        /// <summary>
        /// Особая реализация диапазона для числовых типов.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="defaultVal"></param>
        public MappingTable(int min, int max, int defaultVal)
        {
            // Builds one row per integer from min to max inclusive, with all three forms equal;
            // min 1 and max 3 give rows "1", "2" and "3". If min is greater than max the table is
            // left empty, while DefaultValue is still set.
            for (var i = min; i <= max; i++)
            {
                items.Add(new MappingTableItem(i.ToString(), i.ToString(), i.ToString()));
            }
            DefaultValue = defaultVal.ToString();
        }

        public void Add(string extValue, string inValue, string representation)
        {
            items.Add(new MappingTableItem(extValue, inValue, representation));
        }

        public void Add(string extValue, string inValue)
        {
            items.Add(new MappingTableItem(extValue, inValue, inValue.ToString()));
        }

        public void Add(string[] values)
        {
            var extValue = values[0];
            var inValue = values[1];

            // The third element becomes the display text only when the array has exactly three
            // entries; otherwise the internal value is shown.
            if (values.Count() == 3)
            {
                items.Add(new MappingTableItem(extValue, inValue, values[2]));
                return;
            }

            items.Add(new MappingTableItem(extValue, inValue, inValue.ToString()));
        }

        public MappingTableItem this[int index]
        {
            get { return items[index]; }
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        List<MappingTableItem> items = new List<MappingTableItem>();

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public string DefaultValue { get; private set; }

        public string GetRepresentation(string inValue)
        {
            foreach (var item in items)
            {
                if (item.InValue == inValue)
                {
                    return item.Representation;
                }
            }

            // "??" is also what the mapped options show while they are not visible.
            return "??";
        }

        public string GetInValueByExtValue(string extValue, bool specialFormat = false)
        {
            var extValueInt = 0;
            var maxValueInt = 0;
            var maxValue = items[items.Count - 1].ExtValue;
            var parsedValue = extValue;

            // A "db" unit suffix in any case is stripped from the input and from the last row's
            // external value, but only when the input carries it, so both parse as integers. An
            // unparsable value counts as 0.
            if (parsedValue.ToLower().Contains("db"))
            {
                parsedValue = parsedValue.ToLower().Replace("db", "");
                maxValue = maxValue.ToLower().Replace("db", "");
            }

            if (int.TryParse(parsedValue, out var intValue))
            {
                extValueInt = intValue;
            }

            if (int.TryParse(maxValue, out intValue))
            {
                maxValueInt = intValue;
            }

            // For shutter-priority tables with specialFormat, an input above the last row's number
            // is matched by the first row whose display text ends with the raw input. When no row
            // matches, the method falls through to "-1".
            if (specialFormat && Name.Contains("shutterpriority") && maxValueInt < extValueInt)
            {
                var finalCombination = extValue.ToString();
                foreach (var item in items)
                {
                    if (item.Representation.EndsWith(finalCombination))
                    {
                        return item.InValue;
                    }
                }
            }
            else
            {
                MappingTableItem lastItem = null;
                foreach (var item in items)
                {
                    if (item.ExtValue == extValue)
                    {
                        return item.InValue;
                    }
                    if (lastItem == null)
                    {
                        lastItem = item;
                    }
                    else
                    {
                        // Otherwise a row whose numeric external value is strictly closer to the
                        // input replaces the current best, so ties keep the earlier row. With
                        // external values 0, 10, 20 and input "12", row 10 replaces row 0
                        // (distance 2 against 12) and row 20 does not (8 against 2), so the
                        // InValue of row 10 is returned.
                        if (int.TryParse(lastItem.ExtValue.ToLower().Replace("db", ""), out var previousValue)
                            && int.TryParse(item.ExtValue.ToLower().Replace("db", ""), out var currentValue)
                            && System.Math.Abs(extValueInt - previousValue) > System.Math.Abs(extValueInt - currentValue))
                        {
                            lastItem = item;
                        }
                    }
                }
                return lastItem.InValue;
            }

            return "-1";
        }

        /// <summary>
        /// Метод получения строкового значения от камеры.
        /// </summary>
        /// <param name="inValue">Значение выпадающего списка, выводимое на page.</param>
        /// <returns>Строковое значение для запроса к камере или null, если не определено.</returns>
        public string GetExtValueByInValue(string inValue)
        {
            // A two-row table returns an unknown internal value unchanged instead of an empty
            // string.
            if (items.Count == 2 && items.All(i => i.InValue != inValue))
            {
                return inValue;
            }

            foreach (var item in items)
            {
                if (item.InValue == inValue)
                {
                    return item.ExtValue;
                }
            }

            return string.Empty;
        }
    }

    public class MappingTableItem
    {
        public string ExtValue;
        public string InValue;
        public string Representation;

        public MappingTableItem(string extValue, string inValue, string representation)
        {
            ExtValue = extValue;
            InValue = inValue;
            // проверяем, является ли первый символ представления буквой, если да, то ищем данное значение в файле ресурсов 
            if (char.IsLetter(representation[0]))
            {
                // Text starting with a letter is treated as a resource key. A missing or empty
                // resource keeps the key itself as the display text.
                var localized = OptionsLocalize.ResourceManager.GetString(representation);
                Representation = string.IsNullOrEmpty(localized) ? representation : localized;
            }
            else
            {
                Representation = representation;
            }
        }

        public override string ToString()
        {
            return "ExtValue=" + ExtValue + " InValue=" + InValue + " Representation=" + Representation;
        }
    }
}
