/*
 * Describes one configurable camera setting: its group, name, type, limits, display names and
 * configuration paths, and its current value either as a single value or as per-channel arrays for
 * the Mul types. Constructors size the per-channel arrays, equality compares identity plus the
 * value stored for that type, Clone produces an independent copy, and CopyToAllChannels spreads
 * one channel's value to the others. Display names come from the static GetLocalizedText delegate,
 * which must be assigned before SetLocalizedValueNames is called.
 */
using System;
using System.Globalization;
using System.Collections;

namespace Peldatro.Camera

{
    public class SettingsItemDescription
    {
        /// <summary>
        /// Fixed cultures used to fetch both translations of each value name and to choose which
        /// list becomes valuenames.
        /// </summary>
        private static CultureInfo enCulture = CultureInfo.CreateSpecificCulture("en-US");
        private static CultureInfo ruCulture = CultureInfo.CreateSpecificCulture("ru-RU");

        /// <summary>
        /// Берет локализованный текст из ресурсов
        /// text  - запрашиваемый текст
        /// culture  - формат локализации
        /// </summary>
        /// <returns>string</returns>
        public delegate string GetLocalizedTextDelegate(string text, CultureInfo culture);
        /// <summary>
        /// Делегат для получения локализованных строк из ресурсов
        /// приложения верхнего уровня
        /// </summary>
        public static GetLocalizedTextDelegate GetLocalizedText = null;

        /// <summary>
        /// defval is the value that == compares for Integer items, just as defstrval is for Str
        /// items.
        /// </summary>
        public int maxval;
        public int minval;
        public int defval;
        public int[] multiVal;//Допускается несколько видеовходов и соответствующий этому видеовходу массив настроек
        public int maxlen;//Максимальный размер строки
        public bool Check;
        public bool[] multiCheck;

        public string[] values;//пути конфигурации к значениям параметра
        public string[] valuenames;//Имена отображаемые для enum (детали см на примере yesno)
        public string[] enValueNames;//поддержка нескольких языков переключение на конкретный ValueNames
        public string[] ruValueNames;
        public string[] path;//пути конфигурации
        public string[] pathvisual;//Отображаемые сообшения для ComboBox
        public string[] pathnames;
        public string enPath;
        public string ruPath;

        /// <summary>
        /// For Enumeration items == compares selvalIndex together with values.
        /// </summary>
        public int selvalIndex;//Индекс для отображения и выбора в ComboBox (в случае типоа Enumeration)
        public int[] multiSel;//Индексов может быть несолько в лучае с дополнительными файлами конфигурации Б2К
        public string name;//Имя для отображения в группе настроек и для поиска по имени
        public string defstrval;
        public string[] multiStr;//Индексов может быть несолько в лучае с дополнительными файлами конфигурации Б2К
        public string group;//Группа, в которой содержится параметр настроек
        public string groupReal;
        public SettingsItemTypes type;
        /// <summary>
        /// Carries a CamSchedule for Schedule items; Clone deep-copies it only for that type and
        /// otherwise shares the reference.
        /// </summary>
        public object varObj;
        public object[] multiVarObj;


        /// <summary>
        /// Every per-channel array gets four slots regardless of type; Clone starts from this
        /// constructor, so any array that is null in the source keeps these four slots in the copy.
        /// </summary>
        public SettingsItemDescription()
        {
            maxval = maxlen = 2147483646;
            minval = defval = 0;
            Check = false;
            selvalIndex = 0;
            multiVal = new int[4];
            multiCheck = new bool[4];
            multiSel = new int[4];
            multiStr = new string[4];
            multiVarObj = new object[4];

            this.values = this.valuenames = null;
            pathvisual = null;
            this.name = this.group = this.defstrval = "";
            type = SettingsItemTypes.Integer;
        }
        public SettingsItemDescription(string group, string name, SettingsItemTypes type)
            : this(group, name, type, 1)
        {
        }

        /// <summary>
        /// Only the array matching a Mul type is sized to channelsNum; the other per-channel arrays
        /// stay null because this constructor does not chain to the default one. Example: MulInt
        /// with channelsNum 3 gives multiVal three zeros, while multiSel, multiStr, multiCheck and
        /// multiVarObj remain null.
        /// </summary>
        public SettingsItemDescription(string group, string name, SettingsItemTypes type, uint channelsNum)
        {
            this.group = group;
            this.name = name;
            this.type = type;
            // A channel count of 0 is raised to 1, so every Mul item has at least one channel
            // slot.
            if (channelsNum < 1) channelsNum = 1;

            switch (type)
            {
                case SettingsItemTypes.MulEnum:
                    this.multiSel = new int[channelsNum];
                    break;

                case SettingsItemTypes.MulInt:
                    this.multiVal = new int[channelsNum];
                    break;

                case SettingsItemTypes.MulStr:
                    this.multiStr = new string[channelsNum];
                    break;

                case SettingsItemTypes.MulCheck:
                    this.multiCheck = new bool[channelsNum];
                    break;

                case SettingsItemTypes.MulSchedule:
                    this.multiVarObj = new object[channelsNum];
                    break;

                default:
                    break;
            }

            // Same limits and defaults as the default constructor, set after the arrays are sized.
            maxval = maxlen = 2147483646;
            minval = defval = 0;
            Check = false;
            defstrval = "";
            selvalIndex = 0;
        }

        /// <summary>
        /// Nulls are handled through Object.Equals so this operator does not call itself: two nulls
        /// are equal, one null is not. Otherwise type, group and name must match, and then only the
        /// value field belonging to that type is compared; limits, paths and display names are
        /// ignored.
        /// </summary>
        public static bool operator ==(SettingsItemDescription setting1, SettingsItemDescription setting2)
        {
            if (Object.Equals(setting1, null) || Object.Equals(setting2, null))
                return Object.Equals(setting1, setting2);

            if (setting1.type != setting2.type ||
                setting1.group != setting2.group ||
                setting1.name != setting2.name)
            {
                return false;
            }

            bool ret = false;
            switch (setting1.type)
            {
                case SettingsItemTypes.Checkbox:
                    ret = setting1.Check == setting2.Check;
                    break;

                case SettingsItemTypes.Enumeration:
                    ret = ((setting1.selvalIndex == setting2.selvalIndex) &&
                            (CheckMassives(setting1.values, setting2.values)));
                    break;

                case SettingsItemTypes.Integer:
                    ret = setting1.defval == setting2.defval;
                    break;

                case SettingsItemTypes.Str:
                    ret = setting1.defstrval == setting2.defstrval;
                    break;

                case SettingsItemTypes.MulEnum:
                    ret = (CheckMassives(setting1.multiSel, setting2.multiSel) &&
                            CheckMassives(setting1.values, setting2.values));
                    break;

                case SettingsItemTypes.MulInt:
                    ret = CheckMassives(setting1.multiVal, setting2.multiVal);
                    break;

                case SettingsItemTypes.MulStr:
                    ret = CheckMassives(setting1.multiStr, setting2.multiStr);
                    break;

                case SettingsItemTypes.MulCheck:
                    ret = CheckMassives(setting1.multiCheck, setting2.multiCheck);
                    break;

                case SettingsItemTypes.Schedule:
                    // The comparison is delegated to CamSchedule's own == after casting both
                    // objects.
                    ret = (CamSchedule)setting1.varObj == (CamSchedule)setting2.varObj;
                    break;

                case SettingsItemTypes.MulSchedule:
                    // Arrays of different length are unequal; otherwise slots are compared
                    // pairwise with CamSchedule's != and the loop stops at the first mismatch.
                    if (setting1.multiVarObj.Length != setting2.multiVarObj.Length)
                    {
                        ret = false;
                        break;
                    }
                    ret = true;
                    for (int i = 0; i < setting1.multiVarObj.Length; ++i)
                    {
                        if ((CamSchedule)setting1.multiVarObj[i] != (CamSchedule)setting2.multiVarObj[i])
                        {
                            ret = false;
                            break;
                        }
                    }
                    break;

                // A type with no case here leaves ret false, so such items never compare equal,
                // not even to themselves.
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Checks length first, then pairs elements in order with Object.Equals, so ints and bools
        /// compare by value and strings by content. Example: {1, 2} against {1, 3} fails on the
        /// second pair.
        /// </summary>
        private static bool CheckMassives<T>(T[] mass1, T[] mass2)
        {
            if (mass1.Length != mass2.Length) return false;
            IEnumerator secondItems = mass2.GetEnumerator();
            foreach (T item in mass1)
            {
                secondItems.MoveNext();
                if (!Object.Equals(item, secondItems.Current)) return false;
            }
            return true;
        }

        public static bool operator !=(SettingsItemDescription setting1, SettingsItemDescription setting2)
        {
            if (setting1 == setting2) return false;
            return true;
        }

        /// <summary>
        /// Hashes only type, group and name, which == requires to match, so equal items always get
        /// the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return type.GetHashCode() ^ (group == null ? 0 : group.GetHashCode()) ^ (name == null ? 0 : name.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // Because other is typed as SettingsItemDescription, both the null test and other ==
            // this go through the overloaded operator.
            SettingsItemDescription other = obj as SettingsItemDescription;
            if (other == null) return false;
            return other == this;

        }

        /// <summary>
        /// Arrays are copied, so edits to the clone's arrays do not reach the source; string
        /// elements are shared since they are immutable. Any exception during copying yields null
        /// instead of propagating, so callers must check the result.
        /// </summary>
        public SettingsItemDescription Clone()
        {
            SettingsItemDescription result = new SettingsItemDescription();
            try
            {
                result.Check = this.Check;
                result.defstrval = this.defstrval;
                result.defval = this.defval;
                result.group = this.group;
                result.groupReal = this.groupReal;
                result.maxlen = this.maxlen;
                result.maxval = this.maxval;
                result.minval = this.minval;
                result.name = this.name;

                if (this.path != null)
                    result.path = (string[])this.path.Clone();
                if (this.pathnames != null)
                    result.pathnames = (string[])this.pathnames.Clone();
                if (this.pathvisual != null)
                    result.pathvisual = (string[])this.pathvisual.Clone();
                result.selvalIndex = this.selvalIndex;
                result.type = this.type;
                result.ruPath = this.ruPath;
                result.enPath = this.enPath;
                if (this.enValueNames != null)
                {
                    result.enValueNames = new string[this.enValueNames.Length];
                    Array.Copy(this.enValueNames, result.enValueNames, this.enValueNames.Length);
                }
                if (this.ruValueNames != null)
                {
                    result.ruValueNames = new string[this.ruValueNames.Length];
                    Array.Copy(this.ruValueNames, result.ruValueNames, this.ruValueNames.Length);
                }
                // Only Schedule and MulSchedule get deep copies of their CamSchedule objects, with
                // null slots kept null; for other types varObj is shared. For MulSchedule, varObj
                // itself is not copied, and for the other types multiVarObj keeps the four empty
                // slots from the default constructor.
                if (this.type == SettingsItemTypes.Schedule)
                {
                    result.varObj = this.varObj == null ? null : ((CamSchedule)this.varObj).Clone();
                }
                else if (this.type == SettingsItemTypes.MulSchedule)
                {
                    result.multiVarObj = new object[this.multiVarObj.Length];
                    for (int i = 0; i < this.multiVarObj.Length; ++i)
                        result.multiVarObj[i] = this.multiVarObj[i] == null ? null : ((CamSchedule)this.multiVarObj[i]).Clone();
                }
                else
                    result.varObj = this.varObj;
                if (this.multiStr != null)
                    result.multiStr = (string[])this.multiStr.Clone();
                if (this.multiSel != null)
                    result.multiSel = (int[])this.multiSel.Clone();
                if (this.multiVal != null)
                    result.multiVal = (int[])this.multiVal.Clone();
                if (this.multiCheck != null)
                    result.multiCheck = (bool[])this.multiCheck.Clone();
                if (this.valuenames != null)
                    result.valuenames = (string[])this.valuenames.Clone();
                if (this.values != null)
                    result.values = (string[])this.values.Clone();
                return result;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Overwrites every other channel with the value at channelIndex; single-value types are
        /// left untouched. Example: MulInt with multiVal {5, 7, 9} and channelIndex 1 becomes {7,
        /// 7, 7}.
        /// </summary>
        public void CopyToAllChannels(int channelIndex)
        {
            switch (this.type)
            {
                case SettingsItemTypes.Checkbox:
                case SettingsItemTypes.Enumeration:
                case SettingsItemTypes.Integer:
                case SettingsItemTypes.Str:
                case SettingsItemTypes.Schedule:
                    break;

                case SettingsItemTypes.MulEnum:
                    Copy(multiSel, channelIndex);
                    break;

                case SettingsItemTypes.MulInt:
                    Copy(multiVal, channelIndex);
                    break;

                case SettingsItemTypes.MulStr:
                    Copy(multiStr, channelIndex);
                    break;

                case SettingsItemTypes.MulCheck:
                    Copy(multiCheck, channelIndex);
                    break;

                case SettingsItemTypes.MulSchedule:
                    // Each other slot gets its own CamSchedule clone, so a later edit to one
                    // channel's schedule does not affect the rest.
                    for (int i = 0; i < multiVarObj.Length; ++i)
                        if (i != channelIndex)
                            multiVarObj[i] = ((CamSchedule)multiVarObj[channelIndex]).Clone();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Plain element assignment; for the string and value-type arrays passed in here, that is
        /// enough to keep the slots independent.
        /// </summary>
        private void Copy<T>(T[] array, int index)
        {
            for (int i = 0; i < array.Length; ++i)
                if (i != index)
                    array[i] = array[index];
        }

        public void SetPaths(string ruPath, string enPath)
        {
            this.ruPath = ruPath;
            this.enPath = enPath;
        }

        /// <summary>
        /// Looks up each name once per culture and stores both lists, then points valuenames at the
        /// Russian list when the thread culture equals ru-RU and at the English list otherwise. Any
        /// failure, including an unassigned GetLocalizedText, is rethrown as SetValueNamesException
        /// carrying the item's name and group.
        /// </summary>
        public void SetLocalizedValueNames(params string[] names)
        {
            try
            {
                int len = names.Length;
                this.ruValueNames = new string[len];
                this.enValueNames = new string[len];
                
                for (int i = 0; i < len; i++)
                {

                    this.ruValueNames[i] = GetLocalizedText(names[i], ruCulture);
                    this.enValueNames[i] = GetLocalizedText(names[i], enCulture);
                }
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Equals(ruCulture))
                {
                    this.valuenames = ruValueNames;
                }
                else
                {
                    this.valuenames = enValueNames;
                }
            }
            catch (Exception ex)
            {
                throw new SetValueNamesException(this.name, this.group, ex);
            }
        }

        /// <summary>
        /// All three name fields receive the same array instance, regardless of culture, so a later
        /// change to one element shows in all of them.
        /// </summary>
        public void SetValueNames(params string[] names)
        {
            try
            {
                this.valuenames = names;
                this.enValueNames = names;
                this.ruValueNames = names;
            }
            catch (Exception ex)
            {
                throw new SetValueNamesException(this.name, this.group, ex);
            }
        }

        /// <summary>
        /// Stores the caller's array without copying it; for Enumeration and MulEnum items this
        /// array is part of what == compares.
        /// </summary>
        public void SetValues(params string[] values)
        {
            this.values = values;
        }
    }
}
