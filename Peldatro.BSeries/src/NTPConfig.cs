/*
 * Holds the time synchronization settings (on/off, server address, time zone) and converts them to
 * and from the SDK's NTP_CONFIG struct. The time zone is kept as an index into two parallel static
 * tables of 35 entries each, one of UTC offsets and one of display names. TimeZone sets the index
 * directly with a range check, UtcDiffering picks the nearest index for a given offset, and
 * ToString formats the name at that index.
 */
namespace Peldatro.BSeries
{
    using System;
    using VideoSource;
    using log4net;

    /// <summary>
    /// Конфигурация функции синхронизации времени.
    /// </summary>
    public class NTPConfig : ICloneable
    {
        #region Static
      
        /// <summary>
        /// Shared logger, used to warn when UtcDiffering has to round an offset to a table entry.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(NTPConfig));

        /// <summary>
        /// Смещение времени часовых поясов.
        /// </summary>
        static TimeSpan[] timeShifts = { TimeSpan.FromHours(-12), TimeSpan.FromHours(-11), TimeSpan.FromHours(-10),
                                         TimeSpan.FromHours(-9), TimeSpan.FromHours(-8), TimeSpan.FromHours(-7),
                                         TimeSpan.FromHours(-6), TimeSpan.FromHours(-5), TimeSpan.FromHours(-5),
                                         TimeSpan.FromHours(-4), TimeSpan.FromHours(-3.5), TimeSpan.FromHours(-3),
                                         TimeSpan.FromHours(-2), TimeSpan.FromHours(-1), TimeSpan.FromHours(0),
                                         TimeSpan.FromHours(1), TimeSpan.FromHours(1), TimeSpan.FromHours(1),
                                         TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(2),
                                         TimeSpan.FromHours(3), TimeSpan.FromHours(3.5), TimeSpan.FromHours(4),
                                         TimeSpan.FromHours(4.5), TimeSpan.FromHours(5), TimeSpan.FromHours(5.5),
                                         TimeSpan.FromHours(6), TimeSpan.FromHours(7), TimeSpan.FromHours(8),
                                         TimeSpan.FromHours(9), TimeSpan.FromHours(9.5), TimeSpan.FromHours(10),
                                         TimeSpan.FromHours(11), TimeSpan.FromHours(12)};

        /// <summary>
        /// Имена часовых поясов.
        /// </summary>
        static string[] timeZoneNames = {TimeZoneMessages.GMTm12, TimeZoneMessages.GMTm11, TimeZoneMessages.GMTm10,
                                                TimeZoneMessages.GMTm9, TimeZoneMessages.GMTm8, TimeZoneMessages.GMTm7,
                                                TimeZoneMessages.GMTm6, TimeZoneMessages.GMTm5, TimeZoneMessages.GMTm5_2,
                                                TimeZoneMessages.GMTm4, TimeZoneMessages.GMTm3, TimeZoneMessages.GMTm3_2,
                                                TimeZoneMessages.GMTm2, TimeZoneMessages.GMTm1, TimeZoneMessages.GMT,
                                                TimeZoneMessages.GMTp1, TimeZoneMessages.GMTp1_2, TimeZoneMessages.GMTp1_3,
                                                TimeZoneMessages.GMTp1_4, TimeZoneMessages.GMTp2, TimeZoneMessages.GMTp2_2,
                                                TimeZoneMessages.GMTp3, TimeZoneMessages.GMTp3_2, TimeZoneMessages.GMTp4,
                                                TimeZoneMessages.GMTp4_2, TimeZoneMessages.GMTp5, TimeZoneMessages.GMTp5_2,
                                                TimeZoneMessages.GMTp6, TimeZoneMessages.GMTp7, TimeZoneMessages.GMTp8,
                                                TimeZoneMessages.GMTp9, TimeZoneMessages.GMTp9_2, TimeZoneMessages.GMTp10,
                                                TimeZoneMessages.GMTp11,TimeZoneMessages.GMTp12};

        #endregion Static

        #region Properties

        /// <summary>
        /// Состояние функции.
        /// </summary>
        public bool Enabled { get;set; }

        /// <summary>
        /// Адрес сервера времени.
        /// </summary>
        public string ServerURL { get; set; }

        /// <summary>
        /// Индекс часового пояса.
        /// </summary>
        public int timeZoneId;

        /// <summary>
        /// Часовой пояс.
        /// </summary>
        public int TimeZone
        {
            // timeZoneId indexes both timeShifts and timeZoneNames, so one index selects an offset
            // and its display name together.
            get { return timeZoneId; }
            set 
            {
                // Valid indices are 0 to 34; checking against both tables keeps the getters and
                // ToString inside either array. Some offsets repeat at several indices (+1:00 at
                // 15 to 18), told apart only by their names.
                if (value < 0 || value >= timeShifts.Length || value >= timeZoneNames.Length)
                {
                    throw new ArgumentOutOfRangeException("TimeZone");
                }
                
                timeZoneId = value;
            }
        }

        /// <summary>
        /// Разница часовых поясов в часах.
        /// </summary>
        public TimeSpan UtcDiffering 
        {
            get { return timeShifts[timeZoneId]; }
            set
            {
                // Offsets beyond ±12 hours are rejected; within that range every value lies
                // between two neighbouring entries, since the table runs from -12 to +12.
                if (value < TimeSpan.FromHours(-12) || value > TimeSpan.FromHours(12))
                    throw new ArgumentOutOfRangeException("UtcDiffering");
                // The loop stops at the first entry not below value, then picks whichever of it
                // and the previous entry is nearer, rounding a tie up. Example: +4:15 stops at
                // index 24 (+4:30); the midpoint with index 23 (+4:00) is +4:15, value is not
                // below it, so index 24 is chosen. Where an offset repeats, the first index of the
                // run wins, e.g. +1:00 gives 15.
                for (int i = 1; i < timeShifts.Length; i++)
                {
                    if (value <= timeShifts[i])
                    {
                        TimeSpan small = timeShifts[i];
                        TimeSpan big = timeShifts[i - 1];
                        TimeSpan middle = TimeSpan.FromHours(big.TotalHours + (small - big).TotalHours / 2);
                        if (value < middle)
                            timeZoneId = i - 1;
                        else
                            timeZoneId = i;

                        if (value != timeShifts[timeZoneId])
                        {
                            // Custom TimeSpan formats drop the sign, so the sign is written as a
                            // literal chosen by comparing value with zero.
                            log.WarnFormat(LogMessages.Log_RoundingWarning, value.ToString(value < TimeSpan.Zero ? "\\-hh\\:mm" : "\\+hh\\:mm"), "UtcDiffering", timeShifts[timeZoneId]);
                        }
                        
                        break;
                    }
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        public NTPConfig()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public NTPConfig(BSeries.SDK.Definitions.NTP_CONFIG startValue)
        {
            // Any nonzero ntpOpen counts as enabled. ntpTimeZone goes through the TimeZone setter,
            // so a value outside 0 to 34 throws ArgumentOutOfRangeException here.
            this.Enabled = startValue.ntpOpen != 0;
            this.ServerURL = ToolsClass.ByteToStr(startValue.ntpHost);
            this.TimeZone = startValue.ntpTimeZone;
        }

        #endregion Constructors

        #region IClonable Members

        /// <summary>
        /// Возвращает внутренние данные.
        /// </summary>
        public BSeries.SDK.Definitions.NTP_CONFIG InternalData
        {
            get
            {
                BSeries.SDK.Definitions.NTP_CONFIG internalData = new BSeries.SDK.Definitions.NTP_CONFIG();
                // Convert.ToByte writes 1 for enabled and 0 for disabled.
                internalData.ntpOpen = Convert.ToByte(Enabled);
                internalData.ntpTimeZone = TimeZone;
                if (ServerURL != null)
                {
                    // The host field is a 32-byte buffer: the address is cut to its first 32
                    // characters, converted and copied to the start, and the remaining bytes stay
                    // zero. With a null ServerURL the field keeps the default of a new NTP_CONFIG.
                    internalData.ntpHost = new byte[32];
                    byte[] hostBytes = ToolsClass.StrToByte(ServerURL.Substring(0,
                        Math.Min(ServerURL.Length, 32)));
                    Array.Copy(hostBytes, internalData.ntpHost, hostBytes.Length);
                }

                return internalData;
            }
        }

        /// <summary>
        /// Клонирует объект.
        /// </summary>
        /// <returns>Новый объект.</returns>
        public object Clone()
        {
            // The initializer goes through the TimeZone setter, so the copied index is
            // range-checked again.
            return new NTPConfig
            {
                Enabled = Enabled,
                TimeZone = TimeZone,
                ServerURL = ServerURL,               
            };
        }

        #endregion IClonable Members

        #region System.Object Members

        /// <summary>
        /// Преобразует к строке.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // A zero offset prints as (GMT); -3:30 prints as (GMT-03:30) and +5:30 as (GMT+05:30),
            // using the same literal-sign format as the rounding warning.
            TimeSpan shift = timeShifts[timeZoneId];
            string GMTString = "(GMT)";
            if (shift < TimeSpan.Zero)
                GMTString = "(GMT" + shift.ToString("\\-hh\\:mm")+")";
            else if (shift > TimeSpan.Zero)
                GMTString = "(GMT" + shift.ToString("\\+hh\\:mm") + ")";

            // The zone name at the same index is used as a format string, with the offset text as
            // argument {0}.
            return String.Format(timeZoneNames[timeZoneId], GMTString);
        }

        #endregion System.Object Members
    }
}
