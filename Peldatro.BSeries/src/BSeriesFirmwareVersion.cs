/*
 * Parses B-series firmware version strings into a text prefix, numeric dot-separated levels and a
 * trailing suffix, and reads the platform from the sixth level. OnParseString fills Prefix, Levels
 * and Suffix with one regular expression. On failure it does not throw: it publishes a
 * FirmwareVersionParseException and returns false. Equals adds a fallback for versions the base
 * cannot compare, matching them by their raw string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Версия прошивки устройств серии B: [префикс]уровни через точку[суффикс],
    /// например "3.1.0.0.4.18.12", "CD1.0.0.0.4.18.7", "3.1.0.0.4.18.12T" (промежуточная).
    /// Шестой уровень - платформа (17, 18, 19, 25, 27).
    /// </summary>
    [Serializable]
    public class BSeriesFirmwareVersion : FirmwareVersion
    {
        private const int PlatformLevelIndex = 5;

        /// <summary>
        /// The prefix is any run of non-digits, the levels need at least one number, and the suffix
        /// takes the rest. For example, "CD1.0.0.0.4.18.7" gives prefix "CD", levels 1,0,0,0,4,18,7
        /// and an empty suffix.
        /// </summary>
        private static readonly Regex VersionRegex = new Regex(@"^(?<prefix>\D*)(?<levels>\d+(\.\d+)*)(?<suffix>.*)$");

        /// <summary>
        /// Платформа прошивки (см. FirmwarePlatform), 0 если не указана
        /// </summary>
        public virtual uint Platform
        {
            // With fewer than six levels, for example "3.1.0", this yields 0; "3.1.0.0.4.18.12T"
            // yields 18.
            get { return (Levels != null && Levels.Length > PlatformLevelIndex) ? Levels[PlatformLevelIndex] : 0; }
        }

        public BSeriesFirmwareVersion(string firmwareVersionString)
            : base(firmwareVersionString)
        { }

        protected override bool OnParseString(string firmwareVersionString)
        {
            try
            {
                // Null input throws at Trim, and empty or digit-free input fails the match; both
                // end in the catch block below.
                Match match = VersionRegex.Match(firmwareVersionString.Trim());
                if (!match.Success)
                {
                    throw new ArgumentException("firmwareVersionString");
                }

                this.Prefix = match.Groups["prefix"].Value.Trim();
                this.Suffix = match.Groups["suffix"].Value.Trim();
                // uint.Parse throws OverflowException on a level above uint.MaxValue, which is
                // caught below like any other parse failure.
                this.Levels = match.Groups["levels"].Value.Split('.').Select(uint.Parse).ToArray();
                return true;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new FirmwareVersionParseException(
                        firmwareVersionString, this.GetType(),
                        e, PublishVariants.WriteMessage));
                return false;
            }
        }

        /// <summary>
        /// Несравнимые версии (пустая, неразобранная) равны только при совпадении строк
        /// </summary>
        public override bool Equals(FirmwareVersion other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (!this.IsComparable(other))
            {
                // A null other gives false here; otherwise the exact, case-sensitive strings
                // decide.
                return !ReferenceEquals(other, null) && string.Equals(this.String, other.String);
            }

            return base.Equals(other);
        }
    }
}
