/*
 * Updates a camera's firmware from a local file. It checks that the file exists, then over one
 * shared HttpClient gets an auth nonce, authenticates on the device with that nonce, and passes
 * the file and nonce to the upgrade request.
 */
using Peldatro.Camera;
using Peldatro.SMSeries.Requests;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.SMSeries.Components
{
	internal class UpdateFirmwareManager : BaseSettingsManager
	{
		public UpdateFirmwareManager(IAMCamera device)
			: base(device)
		{
		}

		public async Task UpdateFirmwareAsync(string fullPath, CancellationToken token = default)
		{
			// An empty path throws ArgumentNullException too, not only null.
			if (string.IsNullOrEmpty(fullPath))
				throw new ArgumentNullException(nameof(fullPath));

			FileInfo fileInfo = new FileInfo(fullPath);
			if (!fileInfo.Exists)
				throw new FileNotFoundException(fullPath);

			AuthRequest authRequest = new AuthRequest(camera.conString, camera.NetworkTimeouts);
			UpgradeRequest updateRequest = new UpgradeRequest(camera.conString, camera.NetworkTimeouts);

			using (var httpClient = Peldatro.WebSourceView.HttpSource.GetHttpClient(camera.conString, camera.NetworkTimeouts, false, false, true))
			{
				// Stops the client from sending the Expect: 100-continue header, so request bodies
				// go out without waiting for an interim reply.
				httpClient.DefaultRequestHeaders.ExpectContinue = false;

				var authConf = await authRequest.GetAuthNonceAsync(httpClient, DateTime.UtcNow, token).ConfigureAwait(false);

				// If the device clock is ahead, for example 12:05 against a local 12:00, the
				// five-minute gap triggers a second nonce request that uses the device's time; a
				// device that is behind gives a negative gap and no retry.
				var diff = authConf.Item2 - DateTime.UtcNow;
				if (diff > TimeSpan.FromMinutes(1))
					authConf = await authRequest.GetAuthNonceAsync(httpClient, authConf.Item2, token).ConfigureAwait(false);

				await authRequest.AuthOnDeviceAsync(httpClient, authConf.Item1, token).ConfigureAwait(false);

				updateRequest.UpdateFirmware(httpClient, fileInfo, authConf.Item1, token);
			}
		}
	}
}
