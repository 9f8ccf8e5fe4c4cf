/*
 * Reads and writes date and time settings on TFR cameras by combining two device requests, the NTP
 * configuration and the system clock. Reading fetches the NTP settings for the camera model, then
 * overwrites their device date-time with the separately read system time and records when that
 * fill happened. Writing accepts only TFRDateTimeSettings and sends the NTP config first, then the
 * system time.
 */
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.BSeries.Components
{
	internal class TFRDateTimeSettingsManager : BaseSettingsManager, IDateTimeSettingsManager
	{
		public TFRDateTimeSettingsManager(IAMCamera camera) : base(camera)
		{
		}

		public async Task<BaseDateTimeSettings> GetDateTimeSettingsAsync(CancellationToken cancelToken = default)
		{
			var ntpRequest = new SysNtpTFRRequest(this.camera.conString, camera.NetworkTimeouts);
			var dateTimeHelper = new SysTimeTFRRequest(this.camera.conString, camera.NetworkTimeouts);
			var deviceSettings = await ntpRequest.GetNtpConfigAsync(camera.CamModel, cancelToken).ConfigureAwait(false);
			var deviceDateTime = deviceSettings.DeviceDateTime;
			var cameraTime = await dateTimeHelper.GetSysTimeAsync(cancelToken).ConfigureAwait(false);
			// The clock value from the second request replaces whatever date-time the NTP response
			// carried.
			deviceDateTime.Value = cameraTime;
			// The fill moment is taken in UTC after both requests have completed.
			deviceSettings.DeviceDateTimeFilledAt = DateTime.UtcNow;

			return deviceSettings;
		}

		public async Task SetDateTimeSettingsAsync(BaseDateTimeSettings set, CancellationToken cancelToken = default)
		{
			TFRDateTimeSettings tfrSet = (set as TFRDateTimeSettings);

			// Null or any other settings type throws here, before any request is sent.
			if (tfrSet == null)
				throw new InvalidOperationException($"{nameof(TFRDateTimeSettings)} is required");

			var ntpRequest = new SysNtpTFRRequest(this.camera.conString, camera.NetworkTimeouts);
			var dateTimeHelper = new SysTimeTFRRequest(this.camera.conString, camera.NetworkTimeouts);
			await ntpRequest.SetNtpConfigAsync(tfrSet, cancelToken).ConfigureAwait(false);
			await dateTimeHelper.SetSysTimeAsync(set.DeviceDateTime.Value, cancelToken).ConfigureAwait(false);
		}
	}
}
