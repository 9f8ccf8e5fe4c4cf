/*
 * Describes this camera family's date and time settings as options that are built lazily. Each
 * property creates its option on first read and caches it in a base-class field, so later reads
 * return the same object. SyncMode drives the others: the manual date-time option is active only
 * in Manual mode, while the NTP address, port and interval are active only in NTP mode. A static
 * table converts between the device's time-zone indexes 1 to 30 and UTC offsets, and the time-zone
 * option offers the same 30 offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries
{
    public class TFRDateTimeSettings : BaseDateTimeSettings
    {
        public TFRDateTimeSettings(string model) : base(model)
        {
        }

        public TFRDateTimeSettings(BaseDateTimeSettings original) : base(original)
        {
        }

        /// <summary>
        /// Maps device time-zone indexes 1 through 30 to UTC offsets. The offsets ascend and are
        /// all distinct, so IndexFromTimeZone finds exactly one key per offset. Half-hour zones use
        /// matching signs: index 10 is -3 h plus -30 min, which is -3:30, not -2:30.
        /// </summary>
        private static Dictionary<int, TimeSpan> timeZoneDeviceIndexToNonDuplicateIndexMap = new Dictionary<int, TimeSpan>()
        {
            { 1, new TimeSpan(-12, 0, 0) },
            { 2, new TimeSpan(-11, 0, 0) },
            { 3, new TimeSpan(-10, 0, 0) },
            { 4, new TimeSpan(-9, 0, 0) },
            { 5, new TimeSpan(-8, 0, 0) },
            { 6, new TimeSpan(-7, 0, 0) },
            { 7, new TimeSpan(-6, 0, 0) },
            { 8, new TimeSpan(-5, 0, 0) },
            { 9, new TimeSpan(-4, 0, 0) },
            { 10, new TimeSpan(-3, -30, 0) },
            { 11, new TimeSpan(-3, 0, 0) },
            { 12, new TimeSpan(-2, 0, 0) },
            { 13, new TimeSpan(-1, 0, 0) },
            { 14, new TimeSpan(0, 0, 0) },
            { 15, new TimeSpan(1, 0, 0) },
            { 16, new TimeSpan(2, 0, 0) },
            { 17, new TimeSpan(3, 0, 0) },
            { 18, new TimeSpan(3, 30, 0) },
            { 19, new TimeSpan(4, 0, 0) },
            { 20, new TimeSpan(4, 30, 0) },
            { 21, new TimeSpan(5, 0, 0) },
            { 22, new TimeSpan(5, 30, 0) },
            { 23, new TimeSpan(6, 0, 0) },
            { 24, new TimeSpan(7, 0, 0) },
            { 25, new TimeSpan(8, 0, 0) },
            { 26, new TimeSpan(9, 0, 0) },
            { 27, new TimeSpan(9, 30, 0) },
            { 28, new TimeSpan(10, 0, 0) },
            { 29, new TimeSpan(11, 0, 0) },
            { 30, new TimeSpan(12, 0, 0) }
        };

        private readonly string ntpServerAddressDefault = "clock.isc.org";

        public override DateTimeOption DeviceDateTime
        {
            get
            {
                if (deviceDateTime == null)
                {
                    // The lambda is evaluated each time it is called, not when the option is
                    // built, so the manual date-time follows later changes to SyncMode. Calling it
                    // reads SyncMode, which builds that option if it does not exist yet.
                    Func<bool> dependsOn = () => SyncMode.Value == DeviceDateTimeSyncMode.Manual;
                    deviceDateTime = new DateTimeOption(dependsOn);
                }
                return deviceDateTime;
            }
        }

        public override TimeSpanOption TimeZone
        {
            get
            {
                if (timeZone == null)
                {
                    // These are the same 30 offsets as the static table, in the same order. Keep
                    // the two lists in step: an offset offered here that the table lacks would
                    // make IndexFromTimeZone throw when it is converted back to a device index.
                    var nonDuplicateTimeZones = new List<TimeSpan>
                    {
                        new TimeSpan(-12, 0, 0),
                        new TimeSpan(-11, 0, 0),
                        new TimeSpan(-10, 0, 0),
                        new TimeSpan(-9, 0, 0),
                        new TimeSpan(-8, 0, 0),
                        new TimeSpan(-7, 0, 0),
                        new TimeSpan(-6, 0, 0),
                        new TimeSpan(-5, 0, 0),
                        new TimeSpan(-4, 0, 0),
                        new TimeSpan(-3, -30, 0),
                        new TimeSpan(-3, 0, 0),
                        new TimeSpan(-2, 0, 0),
                        new TimeSpan(-1, 0, 0),
                        new TimeSpan(0, 0, 0),
                        new TimeSpan(1, 0, 0),
                        new TimeSpan(2, 0, 0),
                        new TimeSpan(3, 0, 0),
                        new TimeSpan(3, 30, 0),
                        new TimeSpan(4, 0, 0),
                        new TimeSpan(4, 30, 0),
                        new TimeSpan(5, 0, 0),
                        new TimeSpan(5, 30, 0),
                        new TimeSpan(6, 0, 0),
                        new TimeSpan(7, 0, 0),
                        new TimeSpan(8, 0, 0),
                        new TimeSpan(9, 0, 0),
                        new TimeSpan(9, 30, 0),
                        new TimeSpan(10, 0, 0),
                        new TimeSpan(11, 0, 0),
                        new TimeSpan(12, 0, 0),
                    };

                    var ranges = new List<OptionRangeItem<TimeSpan>>();
                    // Each range item gets a label callback that formats that item's offset
                    // through GetTimeZoneName, rather than a fixed string.
                    ranges.AddRange(nonDuplicateTimeZones.Select(x => new OptionRangeItem<TimeSpan>(x, y => GetTimeZoneName(y.Option))));

                    // The default is the offset stored under device index 17, which is +3:00, so
                    // the chosen default is looked up rather than written twice.
                    timeZone = new TimeSpanOption(ranges, timeZoneDeviceIndexToNonDuplicateIndexMap[17]);
                }

                return timeZone;
            }
        }

        public override EnumOption<DeviceDateTimeSyncMode> SyncMode
        {
            get
            {
                if (syncMode == null)
                {
                    var values = new List<DeviceDateTimeSyncMode>
                    {
                        DeviceDateTimeSyncMode.Manual,
                        DeviceDateTimeSyncMode.NTP
                    };
                    var ranges = new List<OptionRangeItem<DeviceDateTimeSyncMode>>();
                    ranges.AddRange(values.Select(x => new OptionRangeItem<DeviceDateTimeSyncMode>(x, y => y.Option.GetName())));

                    // Only Manual and NTP are offered. NTP is the default, so until this is
                    // changed the NTP-dependent options are active and the manual date-time is
                    // not.
                    syncMode = new EnumOption<DeviceDateTimeSyncMode>(ranges, DeviceDateTimeSyncMode.NTP);
                }

                return syncMode;
            }
        }

        public override StringOption NtpServerAddress
        {
            get
            {
                if (ntpServerAddress == null)
                {
                    Func<bool> dependsOn = () => SyncMode.Value == DeviceDateTimeSyncMode.NTP;
                    // The address starts from the class's fixed default and is active only while
                    // SyncMode is NTP.
                    ntpServerAddress = new StringOption(ntpServerAddressDefault, dependsOn);
                }

                return ntpServerAddress;
            }
        }

        public override TimeSpanOption NtpSyncInterval
        {
            get
            {
                if (ntpSyncInterval == null)
                {
                    var ranges = new List<OptionRangeItem<TimeSpan>>();
                    Func<bool> dependsOn = () => SyncMode.Value == DeviceDateTimeSyncMode.NTP;
                    // Built with an empty range list and a default of one hour, so no preset
                    // choices are attached to this option.
                    ntpSyncInterval = new TimeSpanOption(ranges, TimeSpan.FromHours(1), dependsOn);
                }

                return ntpSyncInterval;
            }
        }

        public override IntOption NtpServerPort
        {
            get
            {
                if (ntpServerPort == null)
                {
                    Func<bool> dependsOn = () => SyncMode.Value == DeviceDateTimeSyncMode.NTP;
                    // 123 is the standard NTP port; like the address, the option counts only in
                    // NTP mode.
                    ntpServerPort = new IntOption(123, Int32.MaxValue, 1, dependsOn);
                }
                return ntpServerPort;
            }
        }

        /// <summary>
        /// Converts a device index to its offset; for example, 18 gives +3:30. Any key outside 1 to
        /// 30 throws ArgumentInvalidException naming the parameter, rather than the dictionary's
        /// own KeyNotFoundException.
        /// </summary>
        public TimeSpan TimeZoneFromIndex(int timeZoneIndexOnDevice)
        {
            if (!timeZoneDeviceIndexToNonDuplicateIndexMap.ContainsKey(timeZoneIndexOnDevice))
            {
                throw new ArgumentInvalidException(nameof(timeZoneIndexOnDevice));
            }

            var nonDuplicateTimeZone = timeZoneDeviceIndexToNonDuplicateIndexMap[timeZoneIndexOnDevice];
            return nonDuplicateTimeZone;
        }

        public int IndexFromTimeZone(TimeSpan nonDuplicateTimeZone)
        {
            if (!timeZoneDeviceIndexToNonDuplicateIndexMap.ContainsValue(nonDuplicateTimeZone))
            {
                throw new ArgumentInvalidException(nameof(nonDuplicateTimeZone));
            }

            // Scans the table for the entry whose value equals the offset. The check above
            // guarantees a match, so FirstOrDefault never falls back to key 0. Example: +5:30
            // gives 22.
            var index = timeZoneDeviceIndexToNonDuplicateIndexMap.FirstOrDefault(x => x.Value == nonDuplicateTimeZone).Key;
            return index;
        }
    }
}
