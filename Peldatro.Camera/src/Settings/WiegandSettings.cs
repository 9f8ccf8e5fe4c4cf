/*
 * Holds how a Wiegand card number is set up: init mode, numeral system and number. Equality
 * compares all three values, and Clone copies them one by one.
 */
using System;
using System.Text;

namespace Peldatro.Camera.Settings {
	public class WiegandSettings : ICloneable {
		/// <summary>
		/// Builds a new instance on each read, so a caller can change the result without affecting
		/// later reads.
		/// </summary>
		public static WiegandSettings Empty => new WiegandSettings() { CardNumberInitMode = WiegandCardNumberInitMode.DoNotUse };

		public WiegandCardNumberInitMode CardNumberInitMode { get; set; } = WiegandCardNumberInitMode.ManualInput;
		public WiegandCardNumeralSystem NumeralSystem { get; set; } = WiegandCardNumeralSystem.DEC;
		public uint CardNumber { get; set; }

		public WiegandSettings() { }

		private WiegandSettings(WiegandSettings other) {
			CardNumberInitMode = other.CardNumberInitMode;
			NumeralSystem = other.NumeralSystem;
			CardNumber = other.CardNumber;
		}

		#region operator ==
		public static bool operator ==(WiegandSettings left, WiegandSettings right) {
			if (Equals(left, null) || Equals(right, null)) return Equals(left, right);
			return left.Equals(right);
		}

		public static bool operator !=(WiegandSettings left, WiegandSettings right) {
			return !(left == right);
		}
		#endregion operator ==

		/// <summary>
		/// Returns the same value for every instance, which stays consistent with Equals whatever
		/// the fields hold.
		/// </summary>
		public override int GetHashCode() => 1;

		public override bool Equals(object obj) {
			// The as cast turns null and objects of other types into null, which makes the result
			// false.
			var other = obj as WiegandSettings;
			return !Equals(other, null)
				&& CardNumberInitMode == other.CardNumberInitMode
				&& NumeralSystem == other.NumeralSystem
				&& CardNumber == other.CardNumber;
		}

		public object Clone() {
			return new WiegandSettings(this);
		}

		public override string ToString() {
			var sb = new StringBuilder();
			sb.AppendFormat("{0}(", GetType().Name);
			sb.AppendFormat("{0}={1}", nameof(CardNumberInitMode), CardNumberInitMode);
			sb.AppendFormat(", {0}={1}", nameof(NumeralSystem), NumeralSystem);
			sb.AppendFormat(", {0}={1}", nameof(CardNumber), CardNumber);
			sb.Append(")");

			return sb.ToString();
		}
	}
}
