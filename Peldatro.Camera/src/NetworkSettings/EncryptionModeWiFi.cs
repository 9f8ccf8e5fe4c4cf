using Microsoft.Extensions.Logging;
using log4net;

namespace Peldatro.Camera.NetworkSettings
{
	/// <summary>
	/// Режим шифрования WiFi
	/// </summary>
	public enum EncryptionModeWiFi
	{
		/// <summary>
		/// Нет шифрования
		/// </summary>
		None,
		/// <summary>
		/// WPA. Протокол Temporal Key Integrity Protocol (TKIP)
		/// </summary>
		TKIP,
		/// <summary>
		/// WPA2. Протокол Advanced Encryption Standart (AES)
		/// </summary>
		AES,
		/// <summary>
		/// Открытый ключ
		/// </summary>
		OpenSystem,
		/// <summary>
		/// Закрытый ключ
		/// </summary>
		SharedKey,
		/// <summary>
		/// Автоматический тип шифрования
		/// </summary>
		AutomaticallySelect
	}
}
