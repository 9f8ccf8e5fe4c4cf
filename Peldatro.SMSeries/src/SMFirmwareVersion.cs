/*
 * Parses firmware version strings into numeric levels by splitting on dots and keeping only the
 * digits of each part. Comparison checks comparability first and then defers to the base class's
 * level comparison.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.SMSeries
{
    internal class SMFirmwareVersion : FirmwareVersion
    {
        public SMFirmwareVersion(string firmwareVersionString) : base(firmwareVersionString) { }

        protected override bool OnParseString(string firmwareVersionString)
        {
            try
            {
                // An empty string is rejected through the catch below, where it is published as a
                // FirmwareVersionParseException with PublishAndThrow.
                if (string.IsNullOrEmpty(firmwareVersionString)) throw new ArgumentException("firmwareVersionString");

                Prefix = "";
                Suffix = "";
                Levels = firmwareVersionString.Split('.').Select(str =>
                {
                    str = Regex.Replace(str, "[^0-9]", "");
                    uint d;
                    uint.TryParse(str, out d);
                    return d;
                }).ToArray();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new FirmwareVersionParseException(firmwareVersionString, GetType(), ex, PublishVariants.PublishAndThrow));
                return false;
            }
        }

        public override int CompareTo(FirmwareVersion other)
        {
            if (!IsComparable(other))
                throw new FirmwareIsNotComparableException(this, other, PublishVariants.PublishAndThrow);

            // The same instance is equal to itself without comparing any levels.
            if (ReferenceEquals(this, other)) return 0;

            return LevelsCompareTo(other);
        }

        /// <summary>
        /// Always returns a constructed instance. Success is read from IsParseSuccess, which the
        /// base class sets after parsing.
        /// </summary>
        public static bool TryParse(string firmwareVersionString, out SMFirmwareVersion firmware)
        {
            firmware = new SMFirmwareVersion(firmwareVersionString);
            return firmware.IsParseSuccess;
        }
    }
}
