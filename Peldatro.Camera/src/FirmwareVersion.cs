/*
 * Wraps a firmware version string and, when a parser fills in numeric Levels, orders and compares
 * versions level by level. Setting String runs ParseString, which calls the virtual OnParseString.
 * This base version parses nothing, so Levels stays null and IsParseSuccess stays false. Equality
 * uses the levels when both sides have them and otherwise falls back to exact string equality,
 * while ordering throws when either side lacks levels.
 */
using System;
using System.Text.RegularExpressions;

namespace Peldatro.Camera
{
    [Serializable]
    public class FirmwareVersion : ICloneable, IComparable, IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
    {
        private string _string;

        /// <summary>
        /// Уровни (main,build,rev)
        /// </summary>
        public uint[] Levels { get; protected set; }

        /// <summary>
        /// Успешность разбора строки
        /// </summary>
        public bool IsParseSuccess { get; private set; }

        public string Prefix { get; protected set; }

        public string Suffix { get; protected set; }

        public FirmwareVersion() { }

        public FirmwareVersion(string firmwareVersionString)
            : this()
        {
            String = firmwareVersionString;
        }

        public string String
        {
            get
            {
                return _string;
            }
            protected set
            {
                // Parsing runs before _string is assigned, so inside OnParseString the String
                // property still returns the previous value and a parser must use its argument.
                ParseString(value);
                _string = value;
            }
        }

        private void ParseString(string firmwareVersionString)
        {
            // Null or empty input skips the parser and marks the parse as failed.
            if (string.IsNullOrEmpty(firmwareVersionString) == false)
            {
                IsParseSuccess = OnParseString(firmwareVersionString);
            }
            else
            {
                IsParseSuccess = false;
            }
        }

        protected virtual bool OnParseString(string firmwareVersionString)
        {
            return false;
        }

        /// <summary>
        /// Always produces an instance, even when parsing fails; the return value only reports
        /// IsParseSuccess.
        /// </summary>
        public static bool TryParse(string firmwareVersionString, out FirmwareVersion firmware)
        {
            firmware = new FirmwareVersion(firmwareVersionString);

            return firmware.IsParseSuccess;
        }

        public virtual bool IsComparable(FirmwareVersion other)
        {
            if (null == other)
            {
                return false;
            }

            if (null == Levels || null == other.Levels)
            {
                return false;
            }

            return true;
        }

        public virtual int CompareTo(FirmwareVersion other)
        {
            if (!IsComparable(other))
            {
                // Ordering requires Levels on both sides; otherwise
                // FirmwareIsNotComparableException is thrown instead of returning an order.
                throw new FirmwareIsNotComparableException(this, other, Peldatro.DifferentPublishExceptions.PublishVariants.Any);
            }

            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            return LevelsCompareTo(other);
        }

        public int LevelsCompareTo(FirmwareVersion other)
        {
            // Compares level by level and lets the first difference decide, and a longer version
            // with an equal prefix counts as greater. For example, [1,2,3] against [1,2] returns 1
            // at i = 2, [1,2] against [1,2,3] finishes the loop and returns -1, and [1,10] against
            // [1,9] returns 1 because levels are numbers, not text.
            for (int i = 0; i < Levels.Length; i++)
            {
                if (i == other.Levels.Length)
                {
                    return 1;
                }

                if (Levels[i] < other.Levels[i])
                {
                    return -1;
                }
                if (Levels[i] > other.Levels[i])
                {
                    return 1;
                }
            }
            return Levels.Length < other.Levels.Length ? -1 : 0;
        }

        #region Реализация интерфейса IComparable
        public int CompareTo(object obj)
        {
            //if object to compare is not version then invalid comparison
            if (null == obj || !(obj is FirmwareVersion))
            {
                // A null or non-FirmwareVersion argument places this instance before it instead of
                // throwing.
                return -1;
            }

            return CompareTo(obj as FirmwareVersion);
        }
        #endregion

        #region Реализация интерфейса IEquatable<FirmwareVersion>

        public virtual bool Equals(FirmwareVersion other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (!IsComparable(other))
            {
                // Without levels on both sides, versions are equal only when their raw strings
                // match exactly, case included.
                return !ReferenceEquals(other, null) && string.Equals(String, other.String);
            }

            // With levels, strings that differ but parse to the same levels count as equal.
            return 0 == CompareTo(other);
        }

        public override bool Equals(Object other)
        {
            if (null == other)
            {
                return false;
            }

            if (!(other is FirmwareVersion))
            {
                return false;
            }

            return Equals(other as FirmwareVersion);
        }

        /// <summary>
        /// Nulls on either side are handled before Equals is called, so two null references are
        /// equal.
        /// </summary>
        public static bool operator ==(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            if (ReferenceEquals(null, fwv1) && ReferenceEquals(null, fwv2))
            {
                return true;
            }
            else if (ReferenceEquals(null, fwv1) || ReferenceEquals(null, fwv2))
            {
                return false;
            }

            return fwv1.Equals(fwv2);
        }

        public static bool operator !=(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            return !(fwv1 == fwv2);
        }

        public static bool operator <(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            return fwv1.CompareTo(fwv2) < 0;
        }

        public static bool operator <=(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            return fwv1.CompareTo(fwv2) <= 0;
        }

        public static bool operator >(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            return fwv1.CompareTo(fwv2) > 0;
        }

        public static bool operator >=(FirmwareVersion fwv1, FirmwareVersion fwv2)
        {
            return fwv1.CompareTo(fwv2) >= 0;
        }

        #endregion

        public virtual object Clone()
        {
            // Shallow copy: the clone shares the Levels array with the original.
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return String;
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        public int GetHashCode(FirmwareVersion obj)
        {
            // The hash comes from the raw string; the parameter is not used.
            return String.GetHashCode();
        }


        public bool IsMatch(string pattern, RegexOptions matchOptions = RegexOptions.IgnoreCase)
        {
            // A new Regex is built on every call, and matching is case-insensitive by default.
            return IsMatch(new Regex(pattern, matchOptions));
        }

        public bool IsMatch(Regex regex)
        {
            return regex.IsMatch(String);
        }



    }
}
