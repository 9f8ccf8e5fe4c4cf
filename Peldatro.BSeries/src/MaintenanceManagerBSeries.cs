/*
 * Exports camera settings by downloading a backup over HTTP and returning its raw bytes, and
 * imports them by uploading a backup as a stream to the camera's restore request.
 */
using System.IO;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries
{
	internal class MaintenanceManagerBSeries : BaseMaintenanceManager
	{
		public MaintenanceManagerBSeries(BSeriesBaseCamera camera) : base(camera)
		{
		}

		protected override byte[] ExportSettingsInternal(CancellationToken cancelToken)
		{
			CameraResponse response = HttpSource.GetCameraResponse("/cgi-bin/backup.cgi?action=download", camera.conString,
				camera.NetworkTimeouts, 0, cancelToken: cancelToken);
			// The raw response body is the backup itself, returned unparsed.
			return response.RawData;
		}


		protected override void ImportSettingsInternal(byte[] backup, CancellationToken cancelToken)
		{
			Stream stream = new MemoryStream(backup);

			// Both query flags sent with the restore are set to on.
			HttpSource.UploadFile("/cgi-bin/config_cgi?action=restore&sNetIPAddress=on&sNetSubnetMask=on", camera.conString, stream, cancelToken);
		}
	}
}
