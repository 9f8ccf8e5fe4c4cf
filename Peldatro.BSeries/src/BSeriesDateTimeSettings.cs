/*
 * Describes a camera model's date, time and time-zone settings as option objects, and converts
 * between the device's own time-zone indices and positions in the TimeZone range. Each option
 * property builds its object on first read, stores it in a base-class field and returns that same
 * object afterwards. The manual date/time option and the NTP options get delegates that read
 * SyncMode, which ties them to its current value. TimeZoneFromIndex and IndexFromTimeZone both go
 * through the static index map and the TimeZone range, so the two must stay aligned.
 */
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Peldatro.DeviceStreamReceptionInterface;

namespace Peldatro.BSeries
{
  [Serializable]
  public class BSeriesDateTimeSettings : BaseDateTimeSettings
  {
    /// <summary>
    /// Maps each device time-zone index (0 to 34) to a position in the 30-entry TimeZone range (0
    /// to 29), and several device indices share one position. For example, device indices 15 to 18
    /// all map to 14, which is +1:00, and indices 7 and 8 both map to 7, which is -5:00. Adding,
    /// removing or reordering a TimeZone entry shifts what these values point to.
    /// </summary>
    private static Dictionary<int, int> timeZoneDeviceIndexToNonDuplicateIndexMap = new Dictionary<int, int>
    {
      { 0, 0 }, { 1, 1 }, { 2, 2 }, { 3, 3 }, { 4, 4 }, { 5, 5 }, { 6, 6 }, { 7, 7 }, { 8, 7 },
      { 9, 8 }, { 10, 9 }, { 11, 10 }, { 12, 11 }, { 13, 12 }, { 14, 13 }, { 15, 14 }, { 16, 14 },
      { 17, 14 }, { 18, 14 }, { 19, 15 }, { 20, 15 }, { 21, 16 }, { 22, 17 }, { 23, 18 }, { 24, 19 },
      { 25, 20 }, { 26, 21 }, { 27, 22 }, { 28, 23 }, { 29, 24 }, { 30, 25 }, { 31, 26 }, { 32, 27 },
      { 33, 28 }, { 34, 29 }
    };

    private BSeriesFirmwareVersion firmware;

    public BSeriesDateTimeSettings(BSeriesFirmwareVersion firmware, string model)
      : base(model)
    {
      this.firmware = firmware;
    }

    public BSeriesDateTimeSettings(BSeriesDateTimeSettings original)
      : base(original)
    {
      this.firmware = original.firmware;
    }

    public override DateTimeOption DeviceDateTime
    {
      get
      {
        // Created once; the delegate reads SyncMode each time it is invoked, which links this
        // option to the Manual mode.
        return this.deviceDateTime ?? (this.deviceDateTime = new DateTimeOption(() =>
            this.SyncMode.Value == DeviceDateTimeSyncMode.Manual));
      }
    }

    public override TimeSpanOption TimeZone
    {
      get
      {
        if (this.timeZone == null)
        {
          // The order and count of these entries must match the positions 0 to 29 used as values
          // in the index map. The -3:30 entry is built as new TimeSpan(-3, -30, 0), so both of its
          // parts are negative.
          var zones = new List<TimeSpan>()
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
          new TimeSpan(12, 0, 0)
        };
          var timezoneRange = new List<OptionRangeItem<TimeSpan>>();
          timezoneRange.AddRange(zones.Select(x => new OptionRangeItem<TimeSpan>(x, y => BaseDateTimeSettings.GetTimeZoneName(y.Option))));
          this.timeZone = new TimeSpanOption(timezoneRange);
        }

        return this.timeZone;
      }
    }

    public override EnumOption<DeviceDateTimeSyncMode> SyncMode
    {
      get
      {
        if (this.syncMode == null)
        {
          var range = new List<DeviceDateTimeSyncMode>()
        {
          DeviceDateTimeSyncMode.Manual,
          DeviceDateTimeSyncMode.PC_SYNC,
          DeviceDateTimeSyncMode.NTP
        };
          var syncModeRange = new List<OptionRangeItem<DeviceDateTimeSyncMode>>();
          syncModeRange.AddRange(range.Select(x => new OptionRangeItem<DeviceDateTimeSyncMode>(x, y => y.Option.GetName())));
          this.syncMode = new EnumOption<DeviceDateTimeSyncMode>(syncModeRange);
        }

        return this.syncMode;
      }
    }

    public override BooleanOption NtpServerSetManually
    {
      get
      {
        if (this.ntpServerSetManually == null)
        {
          this.ntpServerSetManually = new BooleanOption(() => this.NtpServerSetModeSupported &&
            this.SyncMode.Value == DeviceDateTimeSyncMode.NTP, true);
          // Set to true on first creation, so a fresh object reports a manually set NTP server
          // until the value is changed.
          this.ntpServerSetManually.Value = true;
        }

        return this.ntpServerSetManually;
      }
    }

    public bool NtpServerSetModeSupported { get; set; }

    public override StringOption NtpServerAddress
    {
      get
      {
        if (this.ntpServerAddress == null)
          this.ntpServerAddress = new StringOption(() => this.SyncMode.Value ==
            DeviceDateTimeSyncMode.NTP);

        return this.ntpServerAddress;
      }
    }
    public override TimeSpanOption NtpSyncInterval
    {
      get
      {
        if (this.ntpSyncInterval == null)
        {
          var syncRange = new List<TimeSpan>()
        {
          TimeSpan.FromMinutes(10),
          TimeSpan.FromMinutes(30),
          TimeSpan.FromHours(1),
          TimeSpan.FromHours(3),
          TimeSpan.FromHours(6),
          TimeSpan.FromHours(12),
          TimeSpan.FromHours(24)
        };
          var intervalRange = new List<OptionRangeItem<TimeSpan>>();
          intervalRange.AddRange(syncRange.Select(x => new OptionRangeItem<TimeSpan>(x, y => BaseDateTimeSettings.GetHumanFriendlyTimeSpanInterval(y.Option))));
          this.ntpSyncInterval = new TimeSpanOption(intervalRange, () => this.SyncMode.Value ==
            DeviceDateTimeSyncMode.NTP);
        }

        return this.ntpSyncInterval;
      }
    }

    /// <summary>
    /// Goes through the copy constructor, which copies the firmware reference and passes everything
    /// else to the base copy constructor.
    /// </summary>
    public override object Clone()
    {
      return new BSeriesDateTimeSettings(this);
    }

    public TimeSpan TimeZoneFromIndex(int timeZoneIndexOnDevice)
    {
      // Any index outside 0 to 34, negatives included, is rejected before the lookup. Example:
      // index 20 maps to position 15, whose range entry is +2:00.
      if(!timeZoneDeviceIndexToNonDuplicateIndexMap.ContainsKey(timeZoneIndexOnDevice))
        throw new ArgumentInvalidException("timeZoneIndexOnDevice");

      var nonDuplicateIndex = timeZoneDeviceIndexToNonDuplicateIndexMap[timeZoneIndexOnDevice];
      return TimeZone.Range[nonDuplicateIndex].Option;
    }

    public int IndexFromTimeZone(TimeSpan nonDuplicateTimeZone)
    {
      var nonDuplicateIndex = -1;
      // A linear search by exact TimeSpan equality; an offset that is not in the range, such as
      // +13:00, leaves the index at -1 and throws.
      for (var i = 0; i < TimeZone.Range.Count; ++i)
      {
        if (TimeZone.Range[i].Option == nonDuplicateTimeZone)
        {
          nonDuplicateIndex = i;
          break;
        }
      }

      if(nonDuplicateIndex == -1)
        throw new ArgumentInvalidException("nonDuplicateTimeZone");

      // Several device indices can share one position, so the smallest is returned. For +1:00
      // (position 14) the candidates are 15, 16, 17 and 18, which gives 15. First cannot fail
      // here, because every position from 0 to 29 appears as a map value.
      return timeZoneDeviceIndexToNonDuplicateIndexMap.Where(p => p.Value == nonDuplicateIndex).Select(p => p.Key)
        .OrderBy(value => value).First();
    }
  }
}
