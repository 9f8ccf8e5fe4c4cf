/*
 * Parses a BD firmware version string into three numeric levels, a leading non-digit prefix and a
 * trailing non-digit suffix, and only lets versions with the same suffix be compared.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;


namespace Peldatro.BDSeries
{
    [SerializableAttribute]
    public class FirmwareVersion_BD : Peldatro.Camera.FirmwareVersion {

        public static readonly string LevelsPattern = @"\d{8}";
        public static readonly Regex LevelsRegex = new Regex(LevelsPattern);

        public static readonly string PrefixPattern = @"^\D{0,}";
        public static readonly Regex PrefixRegex = new Regex(PrefixPattern);

        public static readonly string SuffixPattern = @"\D{0,}$";
        public static readonly Regex SuffixRegex = new Regex(SuffixPattern);
        
        public FirmwareVersion_BD(string firmwareVersionString) : base(firmwareVersionString) { }

        protected override bool OnParseString(string firmwareVersionString) {
            try {
                // Any string containing "transition", in any letter case, maps to the fixed
                // version 2012.06.02 with prefix "bw" and suffix "NSA".
                if (firmwareVersionString.ToLower().Contains("transition")) {
                    Levels = new uint[] { 2012, 06, 02 };
                    Prefix = "bw";
                    Suffix = "NSA";
                    return true;
                }
                // The eight digits are split 4/2/2, so "bw20120602NSA" gives levels 2012, 6 and 2,
                // with prefix "bw" and suffix "NSA".
                string levelsString = firmwareVersionString.Match(@"\d{8}").Value;
                uint major = Convert.ToUInt32(levelsString.Substring(0, 4));
                uint minor = Convert.ToUInt32(levelsString.Substring(4, 2));
                uint build = Convert.ToUInt32(levelsString.Substring(6, 2));
                Levels = new uint[]{major, minor, build};
                Prefix = firmwareVersionString.Match(PrefixRegex).Value;
                string suffix = firmwareVersionString.Match(SuffixRegex).Value;
                // A trailing "NSA_WIFI" is stored as "NSA", so those builds compare against plain
                // NSA ones.
                Suffix = (suffix == "NSA_WIFI") ? "NSA" : suffix;
                return true;
            }
            catch (Exception exception) {
                // Any failure, such as no run of eight digits leading to a Substring error, is
                // rethrown with the input string and the concrete type.
                throw new Peldatro.Camera.FirmwareVersionParseException(firmwareVersionString, this.GetType(), exception);
            }
        }

        public override bool IsComparable(Camera.FirmwareVersion other) {
            // The base comparison is reached only when both suffixes match.
            if (Suffix != other.Suffix) return false;
            return base.IsComparable(other);
        }
    }
}
