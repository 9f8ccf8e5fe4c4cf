/*
 * Presents date/time settings and two live clocks: an estimated device time and the computer's
 * local time. The device time is the value read from the model plus the UTC time elapsed since
 * model.DeviceDateTimeFilledAt. A one-second DispatcherTimer refreshes both clocks, and a
 * sync-mode change rechecks the visibility of the options that depend on it. Close stops the timer
 * and unsubscribes, and in PC_SYNC mode it also writes the computer's current time into the model.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using WpfCommon;

namespace Peldatro.DeviceSettings.Wpf
{
	public class DateTimeSettingsViewModel
	{
		BaseDateTimeSettings model;
		DateTime initialDeviceDateTime;

		public DateTimeSettingsViewModel(BaseDateTimeSettings model)
		{
			this.model = model;
			CurrentDeviceDateTime = new DateTimeOption();
			CurrentDeviceDateTime.RepresentationNotify = true;
			initialDeviceDateTime = model.DeviceDateTime.Value;
			// The computer clock is shown only while sync mode is PC_SYNC.
			CurrentComputerDateTime = new DateTimeOption(() => this.SyncMode.Value == DeviceDateTimeSyncMode.PC_SYNC);
			CurrentComputerDateTime.RepresentationNotify = true;
			model.SyncMode.PropertyChanged += SyncMode_PropertyChanged;

			// Fills both clocks at once so they show values before the first tick, which comes one
			// second later.
			Timer_Tick(this, EventArgs.Empty);
			timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromMilliseconds(1000);
			timer.Tick += Timer_Tick;
			timer.Start();
		}

		public bool HasChanges => model.HasChanges;

		public DateTimeOption CurrentDeviceDateTime { get; }
		public DateTimeOption CurrentComputerDateTime { get; }

		public DateTimeOption DeviceDateTime => model.DeviceDateTime;
		public TimeSpanOption TimeZone => model.TimeZone;
		public EnumOption<DeviceDateTimeSyncMode> SyncMode => model.SyncMode;
		public BooleanOption NtpServerSetManually => model.NtpServerSetManually;
		public StringOption NtpServerAddress => model.NtpServerAddress;
		public IntOption NtpServerPort => model.NtpServerPort;
		public TimeSpanOption NtpSyncInterval => model.NtpSyncInterval;

		DispatcherTimer timer;

		void Timer_Tick(object sender, EventArgs e)
		{
			// For example, if the device reported 10:00:00 and 90 seconds of UTC time have passed
			// since it was filled, this shows 10:01:30.
			CurrentDeviceDateTime.Value = initialDeviceDateTime + (DateTime.UtcNow - model.DeviceDateTimeFilledAt);
			CurrentComputerDateTime.Value = DateTime.Now;
		}

		void SyncMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DeviceDateTime.CheckVisibility();
			CurrentComputerDateTime.CheckVisibility();
			NtpServerSetManually.CheckVisibility();
			NtpServerAddress.CheckVisibility();
			NtpServerPort.CheckVisibility();
			NtpSyncInterval.CheckVisibility();
		}

		public void Close()
		{
			timer.Tick -= Timer_Tick;
			timer.Stop();
			model.SyncMode.PropertyChanged -= SyncMode_PropertyChanged;

			// SettingsViewModel calls Close before applying settings. In PC_SYNC mode the device
			// value therefore becomes the computer's local time at the moment of closing, not the
			// time loaded when the dialog opened, and the fill stamp is renewed to match.
			if (this.SyncMode.Value == DeviceDateTimeSyncMode.PC_SYNC)
			{
				DeviceDateTime.Value = DateTime.Now;
				model.DeviceDateTimeFilledAt = DateTime.UtcNow;
			}
		}
	}
}
