/*
 * Firmware update outcomes numbered from zero in declaration order, so DeviceNotFound is 0 and
 * DeviceInaccessibleWhenUpload is 4.
 */
namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Статус обновление прошивки устройства.
    /// </summary>
    public enum FirmwareUpdateProcessStatus : int
    {
        DeviceNotFound = 0,
        FirmwareUploadStarted,
        FirmwareUploadSuccess,
        FirmwareUploadError,
        DeviceInaccessibleWhenUpload,
    }
}
