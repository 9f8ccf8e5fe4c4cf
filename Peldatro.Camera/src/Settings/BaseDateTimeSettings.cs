/*
 * Base for a camera's date, time zone and NTP synchronisation settings, held as change-tracking
 * options that derived types supply. AcceptChanges, Reset and RejectChanges pass the call to each
 * option. Clone builds a copy through the runtime type's copy constructor. Static helpers turn a
 * UTC offset into a label, and a time span into localized text whose plural word forms are chosen
 * per language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Peldatro.Camera.Settings {
	[Serializable]
	public class BaseDateTimeSettings : ICloneable {
		protected readonly string model;

		protected DateTimeOption deviceDateTime;
		protected TimeSpanOption timeZone;

		protected EnumOption<DeviceDateTimeSyncMode> syncMode;
		protected BooleanOption ntpServerSetManually;
		protected StringOption ntpServerAddress;
		protected IntOption ntpServerPort;
		protected TimeSpanOption ntpSyncInterval;

		public BaseDateTimeSettings(string model) {
			this.model = model;
		}

		/// <summary>
		/// Copies values through the virtual option properties, so those must already return
		/// options here, before any derived constructor body has run.
		/// </summary>
		public BaseDateTimeSettings(BaseDateTimeSettings original) {
			this.model = original.model;
			this.DeviceDateTime.Value = original.DeviceDateTime.Value;
			this.DeviceDateTimeFilledAt = original.DeviceDateTimeFilledAt;
			this.TimeZone.Value = original.TimeZone.Value;
			this.SyncMode.Value = original.SyncMode.Value;
			this.NtpServerSetManually.Value = original.NtpServerSetManually.Value;
			this.NtpServerAddress.Value = original.NtpServerAddress.Value;
			this.NtpServerPort.Value = original.NtpServerPort.Value;
			this.NtpSyncInterval.Value = original.NtpSyncInterval.Value;
		}

		public virtual bool HasChanges => DeviceDateTime.IsValueChanged
			|| TimeZone.IsValueChanged
			|| SyncMode.IsValueChanged
			|| NtpServerSetManually.IsValueChanged
			|| NtpServerAddress.IsValueChanged
			|| NtpServerPort.IsValueChanged
			|| NtpSyncInterval.IsValueChanged;

		public virtual DateTimeOption DeviceDateTime => deviceDateTime;
		public DateTime DeviceDateTimeFilledAt { get; set; }

		public virtual TimeSpanOption TimeZone => timeZone;

		public virtual EnumOption<DeviceDateTimeSyncMode> SyncMode => syncMode;
		public virtual BooleanOption NtpServerSetManually {
			// Created on first read with Value set to true when no derived type has set the field.
			get => ntpServerSetManually ?? (ntpServerSetManually = new BooleanOption(() => false, true) { Value = true });
		}

		public virtual StringOption NtpServerAddress => ntpServerAddress;
		/// <summary>
		/// Created on first read with 65535 and 0. Its predicate reads SyncMode on every call, so
		/// it follows later changes of the sync mode.
		/// </summary>
		public virtual IntOption NtpServerPort => ntpServerPort ?? (ntpServerPort = new IntOption(65535, 0, () => SyncMode.Value == DeviceDateTimeSyncMode.NTP));
		public virtual TimeSpanOption NtpSyncInterval => ntpSyncInterval;

		public virtual void AcceptChanges() {
			this.DeviceDateTime.AcceptChanges();
			this.TimeZone.AcceptChanges();
			this.SyncMode.AcceptChanges();
			this.NtpServerSetManually.AcceptChanges();
			this.NtpServerAddress.AcceptChanges();
			this.NtpServerPort.AcceptChanges();
			this.NtpSyncInterval.AcceptChanges();
		}

		public virtual void Reset() {
			this.DeviceDateTime.Reset();
			this.TimeZone.Reset();
			this.SyncMode.Reset();
			this.NtpServerSetManually.Reset();
			this.NtpServerAddress.Reset();
			this.NtpServerPort.Reset();
			this.NtpSyncInterval.Reset();
		}

		public virtual void RejectChanges() {
			this.DeviceDateTime.RejectChanges(false);
			this.TimeZone.RejectChanges(false);
			this.SyncMode.RejectChanges(false);
			this.NtpServerSetManually.RejectChanges(false);
			this.NtpServerAddress.RejectChanges(false);
			this.NtpServerPort.RejectChanges(false);
			this.NtpSyncInterval.RejectChanges(false);
		}

		public virtual object Clone() {
			// Calls the runtime type's public constructor that takes this instance, so every
			// derived type needs such a constructor or cloning fails.
			var copy = (BaseDateTimeSettings)Activator.CreateInstance(GetType(), this);

			return copy;
		}

		public static string GetTimeZoneName(TimeSpan timeZone) {
			// The custom format prints hours and minutes without a sign, so the sign is added by
			// hand: minus five and a half hours gives UTC-05:30, and zero gives UTC+00:00. Whole
			// days are not shown.
			return $"UTC{(timeZone < TimeSpan.Zero ? '-' : '+')}{timeZone.ToString(@"hh\:mm")}";
		}

		private static string GetCorrectPostNumeralWordForm(long n, CultureInfo culture, params string[] forms) {
			// The Russian rules also serve every language not listed, so unknown cultures must
			// supply three forms.
			switch (culture.TwoLetterISOLanguageName) {
				case "ru":
				default:
					#region Правила перевода числительного в русской локализации
					// - самое частое правило — к «5» и выше добавляется окончание «ов». Например, пять секунд, пятьдесят производств, сто двадцать производств.
					// - к «0» тоже добавляется «ов».Например ноль секунд, ноль производств.
					// Есть три правила - для 1, для 2, 3, 4 и для остальных. 

					// 1 производство, 21 секунда, 101 минута - единственное выражение
					// 2,3,4 производства, 22,23,24 секунды, 3455682 миллиона - два выражения
					// все остальные - три выражения.

					// 0 производств
					// числа, кончающееся на 11, 12, 13, 14 – все эти числа имеют окончание на «ов».
					if (forms.Length != 3)
						throw new ArgumentInvalidException(nameof(forms));

					// Numbers ending in 10 to 20 take the third form before the last digit is
					// looked at. So 12 and 112 give forms[2], while 21 gives forms[0] and 23 gives
					// forms[1].
					if (n % 100 >= 10 && n % 100 <= 20)
						return forms[2];

					switch (n % 10) {
						case 1:
							return forms[0];
						case 2:
						case 3:
						case 4:
							return forms[1];
						default:
							return forms[2];
					}
				#endregion
				// Unlike the Russian rule, only exactly 1 takes the first form here. So 21 falls
				// to the default and gives forms[2], while 22 gives forms[1].
				case "pl":
					#region Польское
					if (forms.Length != 3)
						throw new ArgumentInvalidException(nameof(forms));

					if (n == 1)
						return forms[0];

					if (n % 100 >= 10 && n % 100 <= 20)
						return forms[2];

					switch (n % 10) {
						case 2:
						case 3:
						case 4:
							return forms[1];
						default:
							return forms[2];
					}
				#endregion
				case "en":
					#region English
					if (forms.Length != 2)
						throw new ArgumentInvalidException(nameof(forms));

					// Two forms only: the singular for 1 and the plural for any other count,
					// including 0.
					return n == 1 ? forms[0] : forms[1];
				#endregion
			}
		}

		/// <summary>
		/// Each positive component, from days down to seconds, becomes a number followed by its
		/// word form. The forms come from ';'-separated resource lists in the current culture. Zero
		/// parts and milliseconds are left out, so 1 day, 0 hours and 5 seconds prints only the day
		/// and second parts.
		/// </summary>
		public static string GetHumanFriendlyTimeSpanInterval(TimeSpan timeSpan) {
			var culture = CultureInfo.CurrentCulture;
			var format = new List<string>();
			if (timeSpan.Days > 0)
				format.Add(timeSpan.Days + " " + GetCorrectPostNumeralWordForm(timeSpan.Days, culture, OptionsLocalize.timeSpan_days.Split(';')));

			if (timeSpan.Hours > 0)
				format.Add(timeSpan.Hours + " " + GetCorrectPostNumeralWordForm(timeSpan.Hours, culture, OptionsLocalize.timeSpan_hours.Split(';')));

			if (timeSpan.Minutes > 0)
				format.Add(timeSpan.Minutes + " " + GetCorrectPostNumeralWordForm(timeSpan.Minutes, culture, OptionsLocalize.timeSpan_minutes.Split(';')));

			if (timeSpan.Seconds > 0)
				format.Add(timeSpan.Seconds + " " + GetCorrectPostNumeralWordForm(timeSpan.Seconds, culture, OptionsLocalize.timeSpan_seconds.Split(';')));

			return string.Join(" ", format);
		}
	}
}
