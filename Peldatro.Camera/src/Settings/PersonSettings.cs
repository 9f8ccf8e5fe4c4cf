/*
 * Settings record for one person. Clone gives an independent copy, equality compares content, and
 * ToString and GetDiffString render the record for logs. Equality covers every field except
 * InternalID, with the portrait optional. The nested AccessSettings and WiegandSettings are
 * compared with their own == operators and copied through their own Clone. Format and
 * FormatPortrait keep null and empty strings distinguishable in the text and shorten the portrait.
 */
using System;
using System.Text;

namespace Peldatro.Camera.Settings
{
    public class PersonSettings : ICloneable
    {
        public string Name { get; set; } = string.Empty;

        public string Surname { get; set; } = string.Empty;

        public string Patronymic { get; set; } = string.Empty;

        public int ID { get; set; }

        public int InternalID { get; set; }

        public string StaffNumber { get; set; } = string.Empty;

        public string Portrait { get; set; } = string.Empty;

        public PersonAccessListType PersonAccessListType { get; set; }

        public AccessSettings AccessSettings { get; set; }

        /// <summary>
        /// Starts as WiegandSettings.Empty rather than null. The copy constructor keeps that by
        /// falling back to Empty.
        /// </summary>
        public WiegandSettings WiegandSettings { get; set; } = WiegandSettings.Empty;

        public PersonSettings()
        { }

        /// <summary>
        /// Strings are immutable and shared. The two nested settings objects are cloned, so edits
        /// to the copy do not reach the original.
        /// </summary>
        private PersonSettings(PersonSettings other)
        {
            ID = other.ID;
            InternalID = other.InternalID;

            PersonAccessListType = other.PersonAccessListType;
            Name = other.Name;
            Surname = other.Surname;
            Patronymic = other.Patronymic;
            StaffNumber = other.StaffNumber;

            AccessSettings = (AccessSettings)other.AccessSettings?.Clone();

            Portrait = other.Portrait;

            WiegandSettings = (WiegandSettings)other.WiegandSettings?.Clone() ?? WiegandSettings.Empty;
        }

        /// <summary>
        /// Both null gives true and one null gives false. Otherwise the Equals overload that
        /// includes the portrait decides.
        /// </summary>
        public static bool operator ==(PersonSettings left, PersonSettings right)
        {
            if (object.Equals(left, null) || object.Equals(right, null))
                return object.Equals(left, right);

            return left.Equals(right);
        }

        public static bool operator !=(PersonSettings left, PersonSettings right)
        {
            return !(left == right);
        }

        /// <summary>
        /// A constant hash stays consistent with Equals while the mutable fields change. The cost
        /// is that every instance lands in the same hash bucket.
        /// </summary>
        public override int GetHashCode() => 1;

        public override bool Equals(object obj) => Equals(obj, true);

        /// <summary>
        /// InternalID is not compared, so two records that differ only in it are equal. Passing
        /// comparePortrait false ignores Portrait as well. Anything that is not a PersonSettings
        /// gives false.
        /// </summary>
        public bool Equals(object obj, bool comparePortrait)
        {
            if (!object.Equals(obj, null))
            {
                var personSettings = obj as PersonSettings;
                if (personSettings != null &&
                    ID == personSettings.ID &&
                    PersonAccessListType == personSettings.PersonAccessListType &&
                    Name == personSettings.Name &&
                    Surname == personSettings.Surname &&
                    Patronymic == personSettings.Patronymic &&
                    StaffNumber == personSettings.StaffNumber &&
                    AccessSettings == personSettings.AccessSettings &&
                    WiegandSettings == personSettings.WiegandSettings)
                {
                    if (!comparePortrait)
                        return true;

                    return Portrait == personSettings.Portrait;
                }
            }
            return false;
        }

        public override string ToString()
        {
            var result = new StringBuilder();

            result.AppendFormat("{0}(", GetType().Name);
            result.AppendFormat("{0}={1}", "ID", ID);
            result.AppendFormat(", {0}={1}", "InternalID", Format(InternalID));
            result.AppendFormat(", {0}={1}", "Surname", Format(Surname));
            result.AppendFormat(", {0}={1}", "Name", Format(Name));
            result.AppendFormat(", {0}={1}", "Patronymic", Format(Patronymic));
            result.AppendFormat(", {0}={1}", "StaffNumber", Format(StaffNumber));
            result.AppendFormat(", {0}={1}", "PersonAccessListType", PersonAccessListType);
            result.AppendFormat(", {0}={1}", "AccessSettings", Format(AccessSettings));
            result.AppendFormat(", {0}={1}", "WiegandSettings", Format(WiegandSettings));
            result.AppendFormat(", {0}={1}", "Portrait", FormatPortrait(Portrait));
            result.Append(")");

            return result.ToString();
        }

        public object Clone()
        {
            return new PersonSettings(this);
        }

        /// <summary>
        /// other must be non-null, as its members are read directly. Each differing field appends
        /// "Field: old -&gt; new", with ", " in front from the second difference on, because
        /// diffCount++ &gt; 0 is false only the first time. Example: ID 1 vs 2 and Name "A" vs "B"
        /// gives PersonSettingsDiff(ID: 1 -&gt; 2, Name: A -&gt; B). Identical records give
        /// PersonSettingsDiff(). Unlike Equals, the diff includes InternalID.
        /// </summary>
        public string GetDiffString(PersonSettings other)
        {
            var diffCount = 0;
            var result = new StringBuilder();

            result.Append(nameof(PersonSettings) + "Diff(");
            if (ID != other.ID)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(ID), ID, other.ID, diffCount++ > 0 ? ", " : "");
            if (InternalID != other.InternalID)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(InternalID), InternalID, other.InternalID, diffCount++ > 0 ? ", " : "");
            if (Surname != other.Surname)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(Surname), Format(Surname), Format(other.Surname), diffCount++ > 0 ? ", " : "");
            if (Name != other.Name)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(Name), Format(Name), Format(other.Name), diffCount++ > 0 ? ", " : "");
            if (Patronymic != other.Patronymic)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(Patronymic), Format(Patronymic), Format(other.Patronymic), diffCount++ > 0 ? ", " : "");
            if (StaffNumber != other.StaffNumber)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(StaffNumber), Format(StaffNumber), Format(other.StaffNumber), diffCount++ > 0 ? ", " : "");
            if (PersonAccessListType != other.PersonAccessListType)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(PersonAccessListType), PersonAccessListType, other.PersonAccessListType, diffCount++ > 0 ? ", " : "");
            // These two entries carry no field name, only the formatted old and new values.
            if (AccessSettings != other.AccessSettings)
                result.AppendFormat("{2}{0} -> {1}", Format(AccessSettings), Format(other.AccessSettings), diffCount++ > 0 ? ", " : "");
            if (WiegandSettings != other.WiegandSettings)
                result.AppendFormat("{2}{0} -> {1}", Format(WiegandSettings), Format(other.WiegandSettings), diffCount++ > 0 ? ", " : "");
            if (Portrait != other.Portrait)
                result.AppendFormat("{3}{0}: {1} -> {2}", nameof(Portrait), FormatPortrait(Portrait), FormatPortrait(other.Portrait), diffCount++ > 0 ? ", " : "");
            result.Append(")");

            return result.ToString();
        }

        /// <summary>
        /// Empty strings print as two quote characters, so they stay distinguishable from missing
        /// values, which print as null.
        /// </summary>
        private string Format(object obj)
        {
            if (obj == null)
                return "null";

            var str = obj as string;
            if (str != null && str == string.Empty)
                return "\"\"";

            return obj.ToString();
        }

        /// <summary>
        /// Shows at most the first 48 characters, then "..." and the full length counted in
        /// characters. A 100-character portrait prints its first 48 characters followed by "...
        /// (100 bytes)". A 10-character one prints whole with the same kind of suffix.
        /// </summary>
        private string FormatPortrait(string portrait)
        {
            if (portrait == null)
                return "null";
            if (portrait == string.Empty)
                return "\"\"";

            return string.Format("{0}... ({1} bytes)",
                                 portrait.Length <= 48 ? portrait : portrait.Substring(0, 48),
                                 portrait.Length);
        }
    }
}
