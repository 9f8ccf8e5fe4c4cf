namespace Peldatro.Camera
{
	/// <summary>
	/// Предоставляет возможности IAudioCapabilities
	/// </summary>
	public interface IAudioCapabilities
	{
		/// <summary>
		/// Поддерживается ли захват звука
		/// </summary>
		bool AudioInSupported { get; }
		/// <summary>
		/// Поддерживается ли вывод звука
		/// </summary>
		bool AudioOutSupported { get; }
		/// <summary>
		/// Поддерживается ли настройка аудио
		/// </summary>
		bool AudioSettingsSupported { get; }
	}
}
