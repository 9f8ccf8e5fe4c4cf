using System;
using System.Collections.Generic;

namespace VisualComponents.SettingsItems
{
    /// <summary>
    /// Contains a setting item data and functions to make visuilzer.
    /// </summary>
    public class SettingItem
    {

        #region Properties

        /// <summary>
        /// Gets of sets a name the item to display
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets setting item type
        /// </summary>
        public SettingType Type { get; set; }

        /// <summary>
        /// Gets or sets value of the item
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets values array for the combo box dropdown
        /// </summary>
        public string[] EnumValues { get; set; }

        /// <summary>
        /// Gets or sets max value for Numeric or length for String
        /// </summary>
        public Object Maximum { get; set; }

        /// <summary>
        /// Gets or sets min value
        /// </summary>
        public Object Minimum { get; set; }


        /// <summary>
        /// Gets or sets if value should be checked for validity
        /// </summary>
        public bool IsCheckValidValue { get; set; }

        /// <summary>
        /// Gets or sets the list of param names which depend on it if it has any;
        /// when it changes it enables or disables them
        /// </summary>
        public List<string> DependableItems { get; set; }

        /// <summary>
        /// Gets or sets decimal place numbers for float numbers
        /// </summary>
        public int DecimalPlaces { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public SettingItem()
        {
            this.Name = "";
            this.Type = SettingType.Numeric;
            this.Value = 0;
            this.EnumValues = null;
            this.DecimalPlaces = 0;
        }

        /// <summary>
        /// Constructor which implents Name, Type and VAlue parameters, enum(dropdown) values for enumeration else they would stay null
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="enumValues"></param>
        public SettingItem(string name, SettingType type, object value = null, string[] enumValues = null, bool isCheckValidValue = false)
        {
            this.Name = name;
            this.Type = type;
            // A null value is replaced by the type's default, so Value is never null after this
            // constructor unless the type has no case in GetDefaultValue.
            this.Value = value == null ? GetDefaultValue(type) : value;
            if (type == SettingType.Enumeration)
            {
                // An Enumeration always gets at least one entry, so the combo box and the equality
                // check both have an array to use.
                this.EnumValues = enumValues == null ? new string[] { "" } : enumValues;// default list to dropdown
            }
            this.IsCheckValidValue = isCheckValidValue;
            this.DecimalPlaces = 0;
        }

        object GetDefaultValue(SettingType type)
        {
            switch (type)
            {
                case SettingType.Boolean:
                    return false;
                case SettingType.Enumeration:
                    return -1;
                case SettingType.Numeric:
                    return 0;
                case SettingType.String:
                    return "";
                case SettingType.IPAddress:
                    return "...";
                case SettingType.DateTime:
                    // DateTime defaults to the moment the item is constructed.
                    return DateTime.Now;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Overrides == operator for the class SettingItem.
        /// </summary>
        /// <param name="setting1">Instance of the class SettingItem</param>
        /// <param name="setting2">Instance of the class SettingItem</param>
        /// <returns></returns>
        public static bool operator ==(SettingItem setting1, SettingItem setting2)
        {
            if (object.Equals(setting1, null) || object.Equals(setting2, null))
                return object.Equals(setting1, setting2);
            if (setting1.Type != setting2.Type || setting1.Name != setting2.Name)
                return false;
            bool isEqual = false;
            if (setting1.Type == SettingType.Enumeration)
            {
                bool sameEnumValues = setting1.EnumValues.Length == setting2.EnumValues.Length;
                if (sameEnumValues)
                {
                    for (int i = 0; i < setting1.EnumValues.Length; i++)
                    {
                        if (setting1.EnumValues[i] != setting2.EnumValues[i])
                        {
                            sameEnumValues = false;
                            break;
                        }
                    }
                }
                isEqual = setting1.Value.ToString().Equals(setting2.Value.ToString()) & sameEnumValues;
            }
            else
                isEqual = setting1.Value.ToString().Equals(setting2.Value.ToString());
            return isEqual;
        }

        /// <summary>
        /// Overrides != operator for the class SettingItem.
        /// </summary>
        /// <param name="setting1">Instance of the class SettingItem</param>
        /// <param name="setting2">Instance of the class SettingItem</param>
        /// <returns></returns>
        public static bool operator !=(SettingItem setting1, SettingItem setting2)
        {
            if (setting1 == setting2)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return (this.Name == null ? 0 : this.Name.GetHashCode()) ^ this.Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SettingItem item = obj as SettingItem;
            // This uses the overloaded ==, which takes its null branch here.
            if (item == null)
            {
                return false;
            }

            return item == this;
        }

        /// <summary>
        /// DependableItems and EnumValues are copied into new collections. Value, Minimum and
        /// Maximum are shared references. Returns null if copying fails.
        /// </summary>
        public SettingItem Clone()
        {
            SettingItem cloneParam = new SettingItem();
            try
            {
                cloneParam.Name = this.Name;
                cloneParam.Type = this.Type;
                cloneParam.Value = this.Value;
                cloneParam.Maximum = this.Maximum;
                cloneParam.Minimum = this.Minimum;
                cloneParam.DecimalPlaces = this.DecimalPlaces;
                cloneParam.IsCheckValidValue = this.IsCheckValidValue;
                if (this.DependableItems != null)
                    cloneParam.DependableItems = new List<string>(this.DependableItems);
                if (this.EnumValues != null)
                    cloneParam.EnumValues = (string[])this.EnumValues.Clone();
            }
            catch (Exception)
            {
                return null;
            }
            return cloneParam;
        }

        /// <summary>
        /// cloningList must not be null. Entries whose Clone failed are added as null.
        /// </summary>
        public static List<SettingItem> CloneSettingsList(List<SettingItem> cloningList)
        {
            List<SettingItem> clone = new List<SettingItem>();
            foreach (SettingItem item in cloningList)
            {
                clone.Add(item.Clone());
            }
            return clone;
        }
        #endregion
    }
}
