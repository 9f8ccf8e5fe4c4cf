/*
 * Builds SM-series device objects from a connection string. The sync and async paths query system
 * settings through the XML service unless the caller already gives SM_Series as the type. Both
 * then call CreateDevice, which fills a DeviceSM from the queried settings, or from the given
 * model alone for a known SM_Series type, and otherwise returns null.
 */
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.SMSeries.Requests;
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.SMSeries.DeviceFactory
{
    public class SMSeriesDeviceCreator : BaseDeviceCreator
	{
		public override int Priority { get; set; } = 20;
		protected override IAMCamera DoCreateDevice(
			ConString conString,
			CancellationToken token = default,
			string model = null,
			CamType type = CamType.Unknown,
			bool createGeneralizedDevice = false)
		{
			SysOptions systemSettings = null;

			// A known SM_Series type skips the network query, so that device gets no name or
			// firmware version.
			if (type != CamType.SM_Series)
			{
				XmlserviceRequest request = new XmlserviceRequest(conString, networkTimeouts);
				systemSettings = request.GetSystemSettings(token);
			}

			return CreateDevice(conString, model, type, systemSettings);
		}

		protected override async Task<IAMCamera> DoCreateDeviceAsync(
			ConString conString,
			CancellationToken token = default,
			string model = null,
			CamType type = CamType.Unknown,
			bool createGeneralizedDevice = false)
		{
			SysOptions systemSettings = null;

			if (type != CamType.SM_Series)
			{
				XmlserviceRequest request = new XmlserviceRequest(conString, networkTimeouts);
				systemSettings = await request.GetSystemSettingsAsync(token).ConfigureAwait(false);
			}

			return CreateDevice(conString, model, type, systemSettings);
		}

		private DeviceSM CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions)
		{
			if (sysOptions != null)
			{
				// The model comes from the device's SysModel, then the caller's model, then an
				// empty string. For example, a null SysModel with model "X" gives "X".
				return new DeviceSM(sysOptions.SysModel ?? model ?? string.Empty)
				{
					conString = conString,
					DeviceName = sysOptions.SysName,
					FirmwareVersion = new SMFirmwareVersion(sysOptions.SysVer),
				};
			}
			else if (type == CamType.SM_Series)
			{
				// Reached only when no settings were queried because the caller named SM_Series.
				return new DeviceSM(model ?? string.Empty)
				{
					conString = conString,
				};
			}
			else
				return null;
		}
	}
}
