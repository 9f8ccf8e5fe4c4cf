/*
 * Holds one apartment's intercom settings (door code, RFID registration code, call blocking and a
 * phone list) and compares or copies them. Equals checks the fields one by one, can skip Number,
 * and ignores empty phone entries. Clone gives the copy its own phone list, so editing one
 * object's list does not change the other's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoSource
{
    public class ApartmentOptions : ICloneable
    {
        public int Number { get; set; }

        public string DoorCode { get; set; }

        public bool IsDoorCodeEnabled { get; set; }

        public string RfidRegistrationCode { get; set; }

        public bool IsRfidRegistrationCodeEnabled { get; set; }

        public bool IsCMSCallBlocked { get; set; }

        public bool IsPhonesEnabled { get; set; }

        public List<string> Phones { get; private set; }

        /// <summary>
        /// Codes start as empty strings and Phones as an empty list, so Equals and Clone can read
        /// them on a fresh instance without null checks.
        /// </summary>
        public ApartmentOptions()
        {
            DoorCode = "";
            RfidRegistrationCode = "";
            Phones = new List<string>();
        }

        public override string ToString()
        {
            return $"{nameof(Number)} {Number}";
        }

        /// <summary>
        /// This is an overload, not an override of object.Equals, and other must not be null.
        /// Phones are compared in order after null or empty entries are dropped, e.g. ["1", "",
        /// "2"] equals ["1", "2"] but not ["2", "1"].
        /// </summary>
        public bool Equals(ApartmentOptions other, bool compareNumber = true)
        {
            if (compareNumber && Number != other.Number)
            {
                return false;
            }

            if (DoorCode != other.DoorCode
                || IsDoorCodeEnabled != other.IsDoorCodeEnabled
                || RfidRegistrationCode != other.RfidRegistrationCode
                || IsRfidRegistrationCodeEnabled != other.IsRfidRegistrationCodeEnabled
                || IsCMSCallBlocked != other.IsCMSCallBlocked
                || IsPhonesEnabled != other.IsPhonesEnabled)
            {
                return false;
            }

            List<string> thisPhones = Phones.Where(p => !string.IsNullOrEmpty(p)).ToList();
            List<string> otherPhones = other.Phones.Where(p => !string.IsNullOrEmpty(p)).ToList();

            if (thisPhones.Count != otherPhones.Count)
            {
                return false;
            }

            for (int i = 0; i < thisPhones.Count; i++)
            {
                if (thisPhones[i] != otherPhones[i])
                {
                    return false;
                }
            }

            return true;
        }

        #region ICloneable

        public object Clone()
        {
            // MemberwiseClone copies the scalar and string fields, but Phones would still refer to
            // this object's list, so it is replaced next.
            var clone = (ApartmentOptions)MemberwiseClone();

            clone.Phones = new List<string>();
            // The null-conditional makes the comparison false when Phones is null, which leaves
            // the clone with an empty list.
            if (0 < this.Phones?.Count)
            {
                clone.Phones.AddRange(this.Phones);
            }

            return clone;
        }

        #endregion
    }
}
