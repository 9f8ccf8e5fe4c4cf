/*
 * Exports and imports device settings backups for a camera, and leaves the device-specific
 * transfer to derived classes. Both public methods first require the camera to have a non-empty
 * model, marketing model and firmware version. Export wraps the raw bytes together with those
 * three values, and import refuses a backup whose values differ. Cancellation passes through
 * unchanged, other failures become MaintenanceException, and a successful import raises
 * ImportSettingsSuccessfull.
 */
using System;
using System.Threading;

namespace Peldatro.Camera
{
    public abstract class BaseMaintenanceManager : BaseSettingsManager, IMaintenanceManager
    {
        protected BaseMaintenanceManager(IAMCamera camera) : base(camera)
        {
        }

        /// <summary>
        /// Сохранить текущие настройки устройства в backup буфер
        /// </summary>
        public DeviceSettingsBackup ExportSettings(CancellationToken cancelToken = default(CancellationToken))
        {
            ThrowIfCameraPropertiesEmpty();

            try
            {
                // Derived classes supply the raw bytes. A null or empty array makes the
                // DeviceSettingsBackup constructor throw, and the catch below turns that into
                // MaintenanceException.
                var data = ExportSettingsInternal(cancelToken);

                return new DeviceSettingsBackup(camera.CamModel, camera.MarketingModel, camera.FirmwareVersion.String, data);
            }
            catch (OperationCanceledException)
            {
                // Rethrown as is, so callers can tell cancellation apart from failure.
                throw;
            }
            catch (Exception ex)
            {
                throw new MaintenanceException(string.Format(ErrorMessages.SettingsExportException, camera.conString.HttpHost), ex);
            }
        }

        /// <summary>
        /// Сохранить настройки backup буфера на устройстве
        /// </summary>
        public void ImportSettings(DeviceSettingsBackup backup, CancellationToken cancelToken = default(CancellationToken))
        {
            ThrowIfCameraPropertiesEmpty();

            // These checks run before the try block, so a mismatch surfaces directly as
            // SettingsBackupIncompatibleException and is not wrapped. All three values must match
            // exactly, by ordinal string comparison.
            if (camera.MarketingModel != backup.MarketingModel)
            {
                throw new SettingsBackupIncompatibleException(
                    camera.conString,
                    string.Format(ErrorMessages.SettingsBackupMarketingModelMismatch, camera.CamModel, backup.Model),
                    null
                );
            }

            if (camera.CamModel != backup.Model)
            {
                throw new SettingsBackupIncompatibleException(
                    camera.conString,
                    string.Format(ErrorMessages.SettingsBackupModelMismatch, camera.CamModel, backup.Model),
                    null
                );
            }

            if (camera.FirmwareVersion.String != backup.FirmwareVersion)
            {
                throw new SettingsBackupIncompatibleException(
                    camera.conString,
                    string.Format(ErrorMessages.SettingsBackupFirmwareMismatch, camera.CamModel, backup.Model),
                    null
                );
            }

            try
            {
                ImportSettingsInternal(backup.Data, cancelToken);

                // Raised only after ImportSettingsInternal returns. An exception thrown by a
                // handler falls into the general catch below and is reported as an import failure.
                ImportSettingsSuccessfull?.Invoke(this, EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (CameraErrorResponseException exception)
            {
                // An error reply from the camera during import is reported as an incompatible
                // backup, with an empty message and the camera error as the inner exception.
                throw new SettingsBackupIncompatibleException(
                    camera.conString,
                    string.Empty,
                    exception
                );
            }
            catch (Exception ex)
            {
                throw new MaintenanceException(string.Format(ErrorMessages.SettingsImportException, camera.conString.HttpHost), ex);
            }
        }

        /// <summary>
        /// Сохранить текущие настройки устройства в backup буфер
        /// </summary>
        protected abstract byte[] ExportSettingsInternal(CancellationToken cancelToken);

        /// <summary>
        /// Сохранить настройки backup буфера на устройстве
        /// </summary>
        protected abstract void ImportSettingsInternal(byte[] backup, CancellationToken cancelToken);

        public event EventHandler ImportSettingsSuccessfull;

        /// <summary>
        /// Throws PropertyInvalidException naming the first missing value, checked in the order
        /// model, marketing model, firmware version.
        /// </summary>
        private void ThrowIfCameraPropertiesEmpty()
        {
            if (camera.IsCamModelEmpty)
                throw new PropertyInvalidException(nameof(camera.CamModel));

            if (string.IsNullOrEmpty(camera.MarketingModel))
                throw new PropertyInvalidException(nameof(camera.MarketingModel));

            if (camera.FirmwareVersion == null || string.IsNullOrEmpty(camera.FirmwareVersion.String))
                throw new PropertyInvalidException(nameof(camera.FirmwareVersion));
        }
    }
}
