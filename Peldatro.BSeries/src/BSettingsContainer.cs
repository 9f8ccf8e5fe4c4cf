/*
 * Extends the base settings container with camera-specific date and time settings. These are
 * created on first read from the stored firmware and model, and are cloned in the copy
 * constructor.
 */
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using System;
using System.Xml.Serialization;

namespace Peldatro.BSeries
{
  [Serializable]
  public class BSettingsContainer : BaseSettingsContainer
  {
    private BSeriesDateTimeSettings dateTimeSettings;

    public BSettingsContainer()
    {
    }

    public BSettingsContainer(BSettingsContainer original)
      : base(original)
    {
      // Reading DateTimeSettings creates the original's settings if they are missing, so the copy
      // always gets its own cloned object rather than null.
      this.dateTimeSettings = (BSeriesDateTimeSettings)original.DateTimeSettings.Clone();
    }

    public BSeriesFirmwareVersion FirmWare { get { return (BSeriesFirmwareVersion)this.firmWare; } }

    public override BaseDateTimeSettings DateTimeSettings { get { return this.BDateTimeSettings; } }

    public BSeriesDateTimeSettings BDateTimeSettings
    {
      get
      {
        if (dateTimeSettings == null)
          this.dateTimeSettings = new BSeriesDateTimeSettings(FirmWare, this.model);

        return dateTimeSettings;
      }
    }

    public override void Init(IAMCamera device)
    {
      base.Init(device);
    }

    public override object Clone()
    {
      return new BSettingsContainer(this);
    }
  }
}
