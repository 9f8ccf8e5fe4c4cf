/*
 * Backs up and restores device settings over HTTP. Export returns the raw body of the admin.cgi
 * export response as bytes. Import uploads such bytes back as a multipart file.
 */
using System.IO;
using System.Threading;
using Peldatro.WebSourceView;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Экспорт/импорт настроек устройства (admin.cgi ...system.maintenance, как reboot/loaddefault/loadfactory).
    /// </summary>
    public class MaintenanceManagerSVSeries : Peldatro.Camera.BaseMaintenanceManager
    {
        public MaintenanceManagerSVSeries(Camera camera) : base(camera)
        {
        }

        protected override byte[] ExportSettingsInternal(CancellationToken cancelToken)
        {
            return HttpSource.GetCameraResponse("/cgi-bin/admin/admin.cgi?action=export.system.maintenance", camera.conString, camera.NetworkTimeouts, 0, null, cancelToken).RawData;
        }

        protected override void ImportSettingsInternal(byte[] backup, CancellationToken cancelToken)
        {
            // The backup array is wrapped in a memory stream and sent as form field "file" with an
            // application/octet-stream content type.
            HttpSource.UploadFile("/cgi-bin/admin/admin.cgi?action=import.system.maintenance", camera.conString, new MemoryStream(backup), cancelToken,
                100000, "form-data; name=\"file\"; filename=\"filename\"", "application/octet-stream");
        }
    }
}
