/*
 * Holds one access rule: a type, a validity window and a pass count. CheckValid throws when the
 * fields that the type relies on are inconsistent. NormalizationBoundaryValues moves window edges
 * that reach past the allowed limits onto the given replacement values, either in place or,
 * through GetAccessSetNormalBoundaryValues, on a copy. Equality compares all four fields, and
 * Clone copies them one by one.
 */
using System;
using System.Text;

namespace Peldatro.Camera.Settings {
	public class AccessSettings : ICloneable {
		public AccessType AccessType { get; set; }
		/// <summary>
		/// The defaults form a wide window whose begin lies before its end, so a new instance
		/// passes the Begin &lt; End check in CheckValid.
		/// </summary>
		public DateTime ValidBegin { get; set; } = new DateTime(1970, 1, 1, 0, 0, 0);
		public DateTime ValidEnd { get; set; } = new DateTime(2038, 1, 18, 23, 59, 59);
		public int PassCount { get; set; }

		public AccessSettings() { }

		private AccessSettings(AccessSettings other) {
			AccessType = other.AccessType;
			ValidBegin = other.ValidBegin;
			ValidEnd = other.ValidEnd;
			PassCount = other.PassCount;
		}

		#region operator ==
		public static bool operator ==(AccessSettings left, AccessSettings right) {
			// Static object.Equals is used for the null tests because comparing with == here would
			// call this operator again. When either side is null, the result is true only if both
			// are.
			if (Equals(left, null) || Equals(right, null)) return Equals(left, right);
			return left.Equals(right);
		}

		public static bool operator !=(AccessSettings left, AccessSettings right) {
			return !(left == right);
		}
		#endregion operator ==

		/// <summary>
		/// Returns the same value for every instance, so it stays consistent with Equals whatever
		/// the fields hold.
		/// </summary>
		public override int GetHashCode() => 1;

		public override bool Equals(object obj) {
			if (Equals(obj, null)) return false;

			var other = obj as AccessSettings;

			return !Equals(other, null)
				&& AccessType == other.AccessType
				&& ValidBegin == other.ValidBegin
				&& ValidEnd == other.ValidEnd
				&& PassCount == other.PassCount;
		}

		public object Clone() {
			return new AccessSettings(this);
		}

		public override string ToString() {
			var sb = new StringBuilder();
			sb.AppendFormat("{0}(", GetType().Name);
			sb.AppendFormat("{0}={1}", nameof(AccessType), AccessType);
			sb.AppendFormat(", {0}={1}", nameof(ValidBegin), ValidBegin);
			sb.AppendFormat(", {0}={1}", nameof(ValidEnd), ValidEnd);
			sb.AppendFormat(", {0}={1}", nameof(PassCount), PassCount);
			sb.Append(")");

			return sb.ToString();
		}

		/// <summary>
		/// Only the two window types and FixedNumber are checked, and any other type passes. The
		/// exception carries the bad value and the accepted range: ValidBegin to maxAllowableDt for
		/// a window end, or 1 to int.MaxValue for a zero PassCount.
		/// </summary>
		public void CheckValid(DateTime maxAllowableDt) {
			switch (AccessType) {
				case AccessType.TimePeriod:
				case AccessType.DailyTimePeriod:
					if (ValidBegin >= ValidEnd)
						throw new ArgumentOutOfRangeExceptionWithRange(nameof(ValidEnd), ValidEnd, ValidBegin, maxAllowableDt);

					break;
				case AccessType.FixedNumber:
					if (PassCount == 0)
						throw new ArgumentOutOfRangeExceptionWithRange(nameof(PassCount), PassCount, 1, int.MaxValue);

					break;
			}
		}

		public void NormalizationBoundaryValues(DateTime allowableMin, DateTime neededMin, DateTime allowableMax, DateTime neededMax) {
			switch (AccessType) {
				case AccessType.TimePeriod:
					if (ValidBegin <= allowableMin)
						ValidBegin = neededMin;

					if (ValidEnd >= allowableMax)
						ValidEnd = neededMax;

					break;
				case AccessType.DailyTimePeriod:
					// Daily windows compare calendar days only and replace just the day, keeping
					// the stored time of day. A begin at 08:30:00 on or before allowableMin's day
					// becomes 08:30:00 on neededMin's day, and fractions of a second are dropped.
					if (ValidBegin.Date <= allowableMin.Date)
						ValidBegin = new DateTime(neededMin.Year, neededMin.Month, neededMin.Day, ValidBegin.Hour, ValidBegin.Minute, ValidBegin.Second);

					if (ValidEnd.Date >= allowableMax.Date)
						ValidEnd = new DateTime(neededMax.Year, neededMax.Month, neededMax.Day, ValidEnd.Hour, ValidEnd.Minute, ValidEnd.Second);

					break;
			}
		}

		public AccessSettings GetAccessSetNormalBoundaryValues(DateTime allowableMin, DateTime neededMin, DateTime allowableMax, DateTime neededMax) {
			var copy = (AccessSettings)Clone();
			copy.NormalizationBoundaryValues(allowableMin, neededMin, allowableMax, neededMax);
			return copy;
		}
	}
}
