/*
 * Describes one plate number with an optional validity period and defines value equality over the
 * number and both dates.
 */
using System;
using System.Text;

namespace Peldatro.Camera
{
    public class LicensePlateSettings : IEquatable<LicensePlateSettings>
    {
        /// <summary>
        /// Номер автомобиля в стране его регистрации
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Начало периода, в течение которого номер автомобиля будет включен в белый список
        /// </summary>
        /// <remarks>
        /// Может быть нулл
        /// </remarks>
        public DateTime? Begin { get; set; }

        /// <summary>
        /// Конец периода, в течения которого номер автомобиля будет включен в белый список
        /// </summary>
        /// <remarks>
        /// Может быть нулл
        /// </remarks>
        public DateTime? End { get; set; }

        public static bool operator == (LicensePlateSettings left, LicensePlateSettings right)
        {
            // object.Equals is used so this null check does not recurse into the overloaded ==;
            // when either side is null, the result is true only if both are.
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                return  object.Equals(left, right);
            }

            return left.Equals(right);
        }

        public static bool operator !=(LicensePlateSettings left, LicensePlateSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object other)
        {
            return other is LicensePlateSettings && this.Equals((LicensePlateSettings)other);
        }

        public override int GetHashCode()
        {
            // A constant hash keeps equal objects, whose numbers may differ only in letter case,
            // on equal hash codes.
            return 1;
        }

        public bool Equals(LicensePlateSettings other)
        {
            // Numbers compare case-insensitively through ToUpper, and two null numbers are equal;
            // each date must match exactly, with null equal only to null.
            if (!object.Equals(other, null)
                && this.Number?.ToUpper() == other.Number?.ToUpper()
                && this.Begin == other.Begin
                && this.End == other.End)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            var sb = new StringBuilder(
                String.Format("{0}(", GetType().Name));
            sb.AppendFormat("{0}={1}", nameof(Number), Number);
            if (null != Begin)
            {
                // Only the date part is printed, and a missing date prints as the text null.
                sb.AppendFormat(", {0}={1}", nameof(Begin), Begin.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                sb.AppendFormat(", {0}={1}", nameof(Begin), "null");
            }

            if (null != End)
            {
                sb.AppendFormat(", {0}={1}", nameof(End), End.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                sb.AppendFormat(", {0}={1}", nameof(End), "null");
            }

            sb.Append(")");
            return sb.ToString();
        }
    }
}
