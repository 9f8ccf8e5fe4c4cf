/*
 * Holds optional criteria for picking a profile (key, video format and resolution) plus a nested
 * PriorityFields object that gives each criterion a weight. GetSumPriorityFields adds the weights
 * of the criteria actually set, and GetDetailedInformation prints only those criteria. Equality is
 * by value: the == operators handle nulls and then defer to Equals, which compares every field,
 * including the weights.
 */
using System;
using System.Text;
using Peldatro.AudioVideoFormats;

namespace Peldatro.Camera
{
    [Serializable]
    public class ProfileInfoSearchParams
    {
		public String ProfileKey { get; set; }

		public class PriorityFields
		{
		    public ushort ProfileKey { get; set; }
            public ushort VideoFormat { get; set; }
            public ushort Resolution { get; set; }

			/// <summary>
			/// Default weights rank ProfileKey 400 above VideoFormat 200 above Resolution 100.
			/// </summary>
			public PriorityFields()
			{
                Resolution = 100;
                VideoFormat = 200;
                //ушло вниз, высший приоритет :: после возможности переключения между последним профилем (EPTZ) и
                // выбранным профилем (по профиль кей) в интерфейсе пользователя!
                ProfileKey = 400;
			}

		    #region Diff/Comparing methods and props

			public static bool operator == (PriorityFields left, PriorityFields right)
			{
                // When either side is null, the static Object.Equals is true only if both are
                // null, and it does not re-enter this operator.
                if (Object.Equals(left, null) || Object.Equals(right, null))
                    return Object.Equals(left, right);

                return left.Equals(right);
			}

			public static bool operator !=(PriorityFields left, PriorityFields right)
			{
                return !(left == right);
			}

            public override int GetHashCode()
            {
                // XOR of the three weights, so 100, 100, 200 hashes the same as 200, 100, 100
                // (both give 200); Equals then tells them apart.
                return ProfileKey.GetHashCode() ^
                    VideoFormat.GetHashCode() ^
                    Resolution.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                var other = obj as PriorityFields;
                // Requires the exact same runtime type, so a subclass instance never equals a base
                // instance even when all fields match.
                return !Object.Equals(other, null) && obj.GetType() == GetType() &&
                    other.ProfileKey == ProfileKey && other.VideoFormat == VideoFormat && other.Resolution == Resolution;
            }

			#endregion
		}

		/// <summary>
		/// Формат сжатия видео
		/// </summary>
		public StreamFormat VideoFormat { get; set; }

        /// <summary>
        /// Разрешение восстанавливаемых файлов
        /// </summary>
        public VideoResolution Resolution { get; set; }

		public PriorityFields Priority { get; protected set; }

		public ProfileInfoSearchParams()
		{
			// NONE is what the rest of the class treats as an unset format; ProfileKey and
			// Resolution count as unset while null.
			VideoFormat = StreamFormat.NONE;
			Priority = new PriorityFields();
		}

		#region Diff/Comparing methods and props

		public static bool operator ==(ProfileInfoSearchParams left, ProfileInfoSearchParams right)
		{
            if (Object.Equals(left, null) || Object.Equals(right, null))
                return Object.Equals(left, right);

			return left.Equals(right);
		}

		public static bool operator !=(ProfileInfoSearchParams left, ProfileInfoSearchParams right)
		{
            return !(left == right);
		}

		public virtual uint GetSumPriorityFields()
		{
            // With VideoFormat and Resolution both set the sum is 200 + 100 = 300; ProfileKey's
            // weight is not added here even when ProfileKey is set.
            ushort sum = 0;
			if (VideoFormat != StreamFormat.NONE)
				sum += Priority.VideoFormat;

			if (Resolution != null)
				sum += Priority.Resolution;

		    return sum;
		}

        public override int GetHashCode()
        {
            int hashCode = 0;

            if (ProfileKey != null)
                hashCode ^= ProfileKey.GetHashCode();

            hashCode ^= VideoFormat.GetHashCode();

            if (Resolution != null)
                hashCode ^= Resolution.GetHashCode();

            if (Priority != null)
                hashCode ^= Priority.GetHashCode();

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ProfileInfoSearchParams;
            // Hash codes are compared first as a quick rejection before the field-by-field checks.
            return !Object.Equals(other, null) && obj.GetType() == GetType() &&
                obj.GetHashCode() == GetHashCode() &&
                String.Equals(ProfileKey, other.ProfileKey) &&
                VideoFormat == other.VideoFormat &&
                Object.Equals(Resolution, other.Resolution) &&
                Object.Equals(Priority, other.Priority);
        }

		#endregion


        #region Info funcs

        public virtual string GetDetailedInformation()
        {
            var propertyFormat = "  {0}: {1}" + Environment.NewLine;
            
            var sb = new StringBuilder(50);
            // The output begins with a newline and wraps the set criteria in braces, one indented
            // "label: value" line each.
            sb.AppendLine(Environment.NewLine + "{");
            if (ProfileKey != null)
                sb.AppendFormat(propertyFormat, Messages.ProfileKey, ProfileKey);

            if (VideoFormat != StreamFormat.NONE)
                sb.AppendFormat(propertyFormat, Messages.VideoFormat, VideoFormat.ToString());

            if (Resolution != null)
                sb.AppendFormat(propertyFormat, Messages.Resolution, Resolution.Representation);

            sb.Append("}");

            return sb.ToString();

        }

        #endregion
	}
}
