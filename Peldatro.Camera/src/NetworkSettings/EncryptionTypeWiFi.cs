using Microsoft.Extensions.Logging;
using log4net;

namespace Peldatro.Camera.NetworkSettings
{
	/// <summary>
	/// Тип шифрования WiFi
	/// </summary>
	public enum EncryptionTypeWiFi
	{
		/// <summary>
		/// Нет шифрования
		/// </summary>
		None,
		/// <summary>
		/// WEP (Wired Equivalent Privacy)
		/// </summary>
		WEP,
		/// <summary>
		/// WPA (Wi-fi Protected Access), Pre-Shared Key (WPA-PSK)
		/// </summary>
		WPA,
		/// <summary>
		/// WPA2 (Wi-Fi ProtectedAccess ver. 2), Pre-Shared Key (WPA2-PSK)
		/// </summary>
		WPA2
	}
}
