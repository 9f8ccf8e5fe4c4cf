using System.Threading;


namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер обслуживания
	/// </summary>
	/// <remarks>
	/// Этот компонент обеспечивает экспорт-импорт настроек.
	/// </remarks>
	public interface IMaintenanceManager
	{
        /// <summary>
        /// Экспортировать настройки
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        DeviceSettingsBackup ExportSettings(CancellationToken cancelToken = default);
       
        /// <summary>
        /// Импортировать настройки
        /// </summary>
		/// <param name="backup">Данные восстановления настроек устройства</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        void ImportSettings(DeviceSettingsBackup backup, CancellationToken cancelToken = default);
	}
}
