namespace Peldatro.Camera
{
	/// <summary>
	/// Предоставляет возможности IMaintenanceCapabilities
	/// </summary>
	public interface IMaintenanceCapabilities
	{
		/// <summary>
		/// Поддерживается ли экспорт настроек
		/// </summary>
		bool ExportSettingsSupported { get; }
		/// <summary>
		/// Поддерживается ли импорт настроек
		/// </summary>
		bool ImportSettingsSupported { get; }
	}
}
