/*
 * Builds the date, time and clock-sync settings for a BD-series camera, exposing each setting as
 * an option object that is created on first read and then cached in its field. The firmware passed
 * at construction decides, by its Suffix, which time-zone offsets and NTP sync intervals are
 * offered. A null firmware or an unlisted suffix yields empty choice lists. The device date/time,
 * NTP address and NTP interval options take visibility callbacks that read SyncMode on every call,
 * so they show or hide as the chosen sync mode changes. Clone goes through the copy constructor.
 */
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.BDSeries
{/// <summary>Содержит информацию о времени и дате камеры и ее синхронизации со временем и датой встроенных часов таймера реального времени.</summary>
    [Serializable]
    public class BDSeriesDateTimeSettings : BaseDateTimeSettings
    {        
        /// <summary>
        /// Read only by the TimeZone and NtpSyncInterval getters to choose which values are
        /// offered. It may be null, which those getters treat as offering nothing.
        /// </summary>
        private BDFirmwareVersion firmware;

        public BDSeriesDateTimeSettings(BDFirmwareVersion firmware, string model) : base(model)
        {
            this.firmware = firmware;
        }

        public BDSeriesDateTimeSettings(BDSeriesDateTimeSettings original) : base(original)
        {
            // The copy refers to the same firmware object as the original; Clone relies on this
            // constructor.
            this.firmware = original.firmware;
        }

        #region IReadOnlySettings
        /// <summary>Возвращает текущую дату и время устройства.</summary>
        public override DateTimeOption DeviceDateTime
        {
            get 
            {
                // The first read creates the option and later reads return the same instance, so
                // state set on it persists between reads.
                if (this.deviceDateTime == null)
                { 
                    // The lambda reads SyncMode each time it is called instead of capturing the
                    // current mode, so visibility follows later mode changes. For example, the
                    // field is shown under Manual and hidden once NTP is selected. Reading
                    // SyncMode here also creates that option if it does not exist yet.
                    Func<bool> isVisible = () => { return this.SyncMode.Value == DeviceDateTimeSyncMode.Manual; };
                    this.deviceDateTime = new DateTimeOption(isVisible);
                }

                return this.deviceDateTime;
            }
        }

        /// <summary>Возвращает смещение часового пояса.</summary>
        public override TimeSpanOption TimeZone
        {
            get
            {
                if (this.timeZone == null)
                {
                    // Stays empty when firmware is null or its suffix matches no case below, which
                    // leaves a TimeZone option with no choices.
                    List<TimeSpan> data = new List<TimeSpan>();

                    if (this.firmware != null)
                    {
                        // Suffix matching is exact and case-sensitive, so "RSp" matches only that
                        // casing. The suffix groups here differ from those in NtpSyncInterval:
                        // "NSA" and "NSZ" get the wider zone list here but the shorter interval
                        // list there.
                        switch (this.firmware.Suffix)
                        {
                            case "NS":
                            case "NX":
                            case "RP":
                            case "RS":
                            case "T2":
                            case "SX":
                            case "ANS":
                            case "BNS":
                            case "RSp":
                                // These are 33 offsets from -12:00 to +13:00 in ascending order,
                                // including half-hour zones and +5:45. new TimeSpan(-3, -30, 0) is
                                // minus three and a half hours, because both components are
                                // negative.
                                data.AddRange(new[] {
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
                                new TimeSpan(5, 45, 0),
                                new TimeSpan(6, 0, 0),
                                new TimeSpan(6, 30, 0),
                                new TimeSpan(7, 0, 0),
                                new TimeSpan(8, 0, 0),
                                new TimeSpan(9, 0, 0),
                                new TimeSpan(9, 30, 0),
                                new TimeSpan(10, 0, 0),
                                new TimeSpan(11, 0, 0),
                                new TimeSpan(12, 0, 0),
                                new TimeSpan(13, 0, 0)
                            });
                                break;

                            case "NSA":
                            case "NSP":
                            case "NSQ":
                            case "NSX":
                            case "NSZ":
                            case "NSXp":
                                // These are 36 offsets: the list above plus -4:30, +11:30 and
                                // +14:00, still in ascending order.
                                data.AddRange(new[] {
                                new TimeSpan(-12, 0, 0),
                                new TimeSpan(-11, 0, 0),
                                new TimeSpan(-10, 0, 0),
                                new TimeSpan(-9, 0, 0),
                                new TimeSpan(-8, 0, 0),
                                new TimeSpan(-7, 0, 0),
                                new TimeSpan(-6, 0, 0),
                                new TimeSpan(-5, 0, 0),
                                new TimeSpan(-4, -30, 0),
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
                                new TimeSpan(5, 45, 0),
                                new TimeSpan(6, 0, 0),
                                new TimeSpan(6, 30, 0),
                                new TimeSpan(7, 0, 0),
                                new TimeSpan(8, 0, 0),
                                new TimeSpan(9, 0, 0),
                                new TimeSpan(9, 30, 0),
                                new TimeSpan(10, 0, 0),
                                new TimeSpan(11, 0, 0),
                                new TimeSpan(11, 30, 0),
                                new TimeSpan(12, 0, 0),
                                new TimeSpan(13, 0, 0),
                                new TimeSpan(14, 0, 0)
                            });
                                break;
                        }
                    }

                    var range = new List<OptionRangeItem<TimeSpan>>();

                    // Each offset becomes a range item whose label is computed from the item's own
                    // value by GetTimeZoneName. The items are offered in the order of the list
                    // above.
                    range.AddRange(data.Select(x =>
                        new OptionRangeItem<TimeSpan>(x, y => Peldatro.Camera.Settings.BaseDateTimeSettings
                            .GetTimeZoneName(y.Option))));

                    // Unlike the other options in this class that take callbacks, this one gets no
                    // visibility callback.
                    this.timeZone = new TimeSpanOption(range);
                }

                return this.timeZone;
            }
        }
        #endregion

        #region IWritableSettings
        /// <summary>Возвращает режим синхронизации.</summary>
        public override EnumOption<DeviceDateTimeSyncMode> SyncMode
        {
            get
            {
                if (this.syncMode == null)
                {

                    // The same three modes are offered in this order whatever the firmware suffix.
                    List<DeviceDateTimeSyncMode> data = new List<DeviceDateTimeSyncMode>
                        {
                            DeviceDateTimeSyncMode.Manual,
                            DeviceDateTimeSyncMode.PC_SYNC,
                            DeviceDateTimeSyncMode.NTP
                        };

                    var range = new List<OptionRangeItem<DeviceDateTimeSyncMode>>();

                    // Here y is the range item, and its label comes from GetName on the enum value
                    // it holds.
                    range.AddRange(data.Select(x =>
                        new OptionRangeItem<DeviceDateTimeSyncMode>(x, y => y.Option.GetName())));

                    this.syncMode = new EnumOption<DeviceDateTimeSyncMode>(range);
                }

                return this.syncMode;
            }
        }

        /// <summary>Возвращает IP адрес NTP сервера.</summary>
        public override StringOption NtpServerAddress
        {
            get
            {
                if (this.ntpServerAddress == null)
                {
                    // The address is shown only while NTP is the selected mode. The check runs on
                    // each call, like the callback in DeviceDateTime.
                    Func<bool> visibility = () => { return this.SyncMode.Value == DeviceDateTimeSyncMode.NTP; };                    
                    this.ntpServerAddress = new StringOption(visibility);
                }

                return this.ntpServerAddress;
            }
        }

        /// <summary>Возвращает период синхронизации c NTP сервером.</summary>
        public override TimeSpanOption NtpSyncInterval
        {
            get
            {
                if (this.ntpSyncInterval == null)
                {
                    // Stays empty when firmware is null or the suffix is unlisted, giving an
                    // interval option with no choices.
                    List<TimeSpan> data = new List<TimeSpan>();

                    if (this.firmware != null)
                    {
                        switch (this.firmware.Suffix)
                        {
                            case "NS":
                            case "NX":
                            case "RP":
                            case "RS":
                            case "T2":
                            case "SX":
                            case "ANS":
                            case "BNS":
                            case "NSA":
                            case "NSZ":
                            case "RSp":
                                // For example, suffix "NS" or "NSA" offers three intervals: 1
                                // hour, 1 day and 7 days.
                                data.AddRange( new TimeSpan[] {
                                    TimeSpan.FromHours(1),
                                    TimeSpan.FromDays(1),
                                    TimeSpan.FromDays(7)
                                }); break;

                            case "NSP":
                            case "NSQ":
                            case "NSX":
                            case "NSXp":
                                // These suffixes also allow a one-minute interval, giving four
                                // choices: 1 minute, 1 hour, 1 day and 7 days.
                                data.AddRange( new TimeSpan[] {                                
                                    TimeSpan.FromMinutes(1),
                                    TimeSpan.FromHours(1),
                                    TimeSpan.FromDays(1),
                                    TimeSpan.FromDays(7)
                                }); break;
                        }
                    }

                    var range = new List<OptionRangeItem<TimeSpan>>();

                    // Each label comes from GetHumanFriendlyTimeSpanInterval applied to the item's
                    // interval value.
                    range.AddRange(data.Select(x =>
                        new OptionRangeItem<TimeSpan>(x, y => Peldatro.Camera.Settings.BaseDateTimeSettings
                            .GetHumanFriendlyTimeSpanInterval(y.Option))));

                    // This uses the same NTP-only visibility rule as NtpServerAddress, through a
                    // separate lambda.
                    Func<bool> visibility = () => { return this.SyncMode.Value == DeviceDateTimeSyncMode.NTP; };
                    this.ntpSyncInterval = new TimeSpanOption(range, visibility);
                }

                return this.ntpSyncInterval;
            }
        }
        #endregion

        public override object Clone()
        {
            // The returned instance shares the firmware reference through the copy constructor.
            return new BDSeriesDateTimeSettings(this);
        }
    }
}
