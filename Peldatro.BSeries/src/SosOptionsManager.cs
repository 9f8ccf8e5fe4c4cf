/*
 * Reads and writes the SOS options, which are split across two device request groups. The alarm
 * request supplies and stores most fields, and the intercom request handles only the call delay.
 * Each call builds new request objects from the camera's connection string and network timeouts.
 */
using Peldatro.BSeries.API;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using log4net;

namespace Peldatro.BSeries
{
	public class SosOptionsManager : BaseSettingsManager, ISosOptionsManager
	{
		public SosOptionsManager(BSeriesBaseCamera camera) : base(camera)
		{
		}

		public SosOptions GetSosOptions()
		{
			var alarmRequests = new IntercomAlarmCgiRequest(camera.conString, camera.NetworkTimeouts);
			var intercomRequests = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);
			var sosOptions = alarmRequests.GetSosOptions();
			// The delay from the alarm request's result is replaced by the intercom request's
			// value.
			sosOptions.CallDelay = intercomRequests.GetSosDelay();
			return sosOptions;
		}

		public void SetSosOptions(SosOptions options)
		{
			var alarmRequests = new IntercomAlarmCgiRequest(camera.conString, camera.NetworkTimeouts);
			var intercomRequests = new IntercomCgiRequest(camera.conString, camera.NetworkTimeouts);
			// Writes the alarm options first and the delay second, so a failure in the first call
			// leaves the delay unchanged.
			alarmRequests.SetSosOptions(options);
			intercomRequests.SetSosDelay(options.CallDelay);
		}
	}
}
