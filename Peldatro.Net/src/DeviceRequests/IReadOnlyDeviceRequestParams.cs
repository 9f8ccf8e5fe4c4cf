using System;

namespace Peldatro.Net.DeviceRequests
{
	/// <summary>
	/// Read-only view of request settings, so a request cannot change the settings it was built
	/// from.
	/// </summary>
	public interface IReadOnlyDeviceRequestParams
	{
		/// <summary>
		/// если true и при совершении запроса возникла исключительная ситуация, то запрос будет совершен повторно
		/// </summary>
		Boolean RestartOnError { get; }
		/// <summary>
		/// если true и после совершения запроса данные получены успешно, то запрос будет совершен повторно - делается для непрерывного события AlarmIO
		/// </summary>
		Boolean RestartOnSuccess { get; }
		/// <summary>
		/// если RestartOnError == true или RestartOnSuccess == true, то повторный запрос будет совершен минимум через данный промежуток времени после завершения предыдущего запроса
		/// </summary>
		TimeSpan RestartMinInterval { get; }
		/// <summary>
		/// таймаут соединения с устройством - библиотека контролирует установление соединения с устройством
		/// </summary>
		TimeSpan ConnectTimeout { get; }
		/// <summary>
		/// таймаут выполнения неотложных запросов - библиотека контролирует начало получения данных
		/// </summary>
		TimeSpan ReadWriteTimeout { get; }
	}
}
