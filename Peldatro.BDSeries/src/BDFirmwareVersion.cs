/*
 * Parses BD firmware version strings into three numeric levels plus a prefix and a suffix, and
 * allows comparison only between versions whose prefix and suffix match.
 */
using System;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using static System.Text.RegularExpressions.RegexOptions;
using static System.Text.RegularExpressions.Regex;

namespace Peldatro.BDSeries {
	[Serializable]
	public class BDFirmwareVersion : FirmwareVersion {
		public BDFirmwareVersion(string firmwareVersionString) : base(firmwareVersionString) {}

		private static readonly Regex LevelsRegex = new Regex(@"\d{8}");
		private static readonly Regex PrefixRegex = new Regex(@"^\D{0,}");
		private static readonly Regex SuffixRegex = new Regex(@"(?<=[0-9])\D\w{1,3}(?=_|$)");	

		protected override bool OnParseString(string firmwareVersionString) {
			try {
				// A version string containing "transition", in any letter case, gets fixed levels,
				// prefix and suffix instead of being parsed.
				if (firmwareVersionString.ToLower().Contains("transition")) {
					Levels = new[] {2012U,6U,2U};
					Prefix = "bw";
					Suffix = "NSA";
					return true;
				}

				string s = LevelsRegex.Match(firmwareVersionString).Value;
				if (string.IsNullOrEmpty(s))
					throw new ArgumentNullException(nameof(Levels));
				// The first run of eight digits is split 4/2/2, so "20150307" yields levels 2015,
				// 3 and 7.
				Levels = new[] { Convert.ToUInt32(s.Substring(0, 4)), Convert.ToUInt32(s.Substring(4, 2)), Convert.ToUInt32(s.Substring(6, 2)) };

				Prefix = PrefixRegex.Match(firmwareVersionString).Value;
				if (string.IsNullOrEmpty(Prefix))
					throw new ArgumentNullException(nameof(Prefix));

				// The suffix is a non-digit plus one to three word characters, right after a digit
				// and before an underscore or the end; because \w also matches underscores, a
				// match that contains one is rejected.
				Suffix = SuffixRegex.Match(firmwareVersionString).Value;
				if (string.IsNullOrEmpty(Suffix) || Suffix.IndexOf('_')>-1)
					throw new ArgumentNullException(nameof(Suffix));
				return true;
			}
			catch (Exception e) {
				// Every failure, including the empty-match checks above, reaches callers as
				// FirmwareVersionParseException carrying the input string.
				throw new FirmwareVersionParseException(firmwareVersionString, GetType(), e, PublishVariants.BD);
			}
			
			
		}

		public override bool IsComparable(FirmwareVersion other) {
			if (Suffix != other.Suffix)
				return false;

			if (Prefix != other.Prefix)
				return false;
			return base.IsComparable(other);
		}
	}
}
