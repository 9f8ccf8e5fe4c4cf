using System;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// readonly порт интерфейса параметров запроса HTTP
	/// </summary>
	public interface IReadOnlyHttpDeviceRequestParams : IReadOnlyDeviceRequestParams
	{
		/// <summary>
		/// если true, то в случае аутентификации будет использоваться BasicAuth
		/// </summary>
		Boolean UseBasicAuth { get; }
		/// <summary>
		/// логин аутентификации
		/// </summary>
		String Login { get; }
		/// <summary>
		/// пароль аутентификации
		/// </summary>
		String Password { get; }
	}
}
