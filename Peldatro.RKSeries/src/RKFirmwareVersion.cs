/*
 * Parses device firmware strings of the form levels-date and orders versions by them. The part
 * before the first hyphen becomes numeric levels, and the part after it an optional build date
 * read as year, month and day from exactly eight digits. Comparison uses the levels first and the
 * build date only when levels tie and both sides have a parsed date.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RKSeries
{
    internal class RKFirmwareVersion : FirmwareVersion
    {
        public DateTime BuildDate { get; private set; } = DateTime.MinValue;

        public RKFirmwareVersion(string firmwareVersionString) : base(firmwareVersionString)
        {
        }

        protected override bool OnParseString(string firmwareVersionString)
        {
            try
            {
                if (string.IsNullOrEmpty(firmwareVersionString)) throw new ArgumentException("firmwareVersionString");
                
                // Both are cleared because this format carries no prefix or suffix.
                Prefix = "";
                Suffix = "";

                // Only segments[0] and segments[1] are read; anything after a second hyphen is
                // ignored.
                string[] segments = firmwareVersionString.Split('-');
                //сегменты версии - 3.0.1
                Levels = segments[0].Split('.').Select(str =>
                {
                    // Non-digits are stripped from each level, e.g. "V3.0.1" gives 3, 0, 1; a
                    // level with no digits, or too large for uint, parses as 0.
                    str = Regex.Replace(str, @"[^0-9]", "");
                    uint res = 0;
                    uint.TryParse(str, out res);
                    return res;
                }).ToArray();

                //вторая часть версии - дата релиза
                if (segments.Length > 1)
                {
                    string dt = Regex.Replace(segments[1], @"[^0-9]", "");

                    // Any digit count other than eight leaves BuildDate at MinValue; an impossible
                    // month or day throws in the DateTime constructor and ends up in the catch.
                    if (dt.Length == 8)
                    {
                        int year = int.Parse(dt.Substring(0, 4));
                        int month = int.Parse(dt.Substring(4, 2));
                        int day = int.Parse(dt.Substring(6, 2));
                        BuildDate = new DateTime(year, month, day);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The failure is published and false returned; Levels may already hold the parsed
                // values.
                ExceptionManager.Publish(new FirmwareVersionParseException(firmwareVersionString, GetType(), ex, PublishVariants.Peer));
                return false;
            }
        }

        public override int CompareTo(FirmwareVersion other)
        {
            // Versions of any other firmware type throw instead of comparing.
            if (!(other is RKFirmwareVersion otherNvr)) throw new FirmwareIsNotComparableException(this, other, PublishVariants.Peer);

            if (!IsComparable(other)) throw new FirmwareIsNotComparableException(this, other, PublishVariants.Peer);
            if (ReferenceEquals(this, other)) return 0;

            var compareResult = LevelsCompareTo(other);

            // MinValue marks an unknown build date, so a missing date on either side leaves the
            // level result as final.
            if (compareResult == 0 && BuildDate != DateTime.MinValue && otherNvr.BuildDate != DateTime.MinValue)
            {
                return BuildDate.CompareTo(otherNvr.BuildDate);
            }
            return compareResult;
        }
    }
}
