namespace Peldatro.Camera
{
	/// <summary>
	/// Возможности сети
	/// </summary>
	public interface INetworkCapabilities
	{
		/// <summary>
		/// Поддерживается ли настройка Ethernet
		/// </summary>
		bool EthernetSettingsSupported { get; }
        /// <summary>
        /// Поддерживается ли настройка RTSP
        /// </summary>
		bool RtspSettingsSupported { get; }
		/// <summary>
		/// Поддерживается ли настройка WiFi
		/// </summary>
		bool WiFiSettingsSupported { get; }
	}
}
