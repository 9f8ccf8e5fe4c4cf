using System;
using System.Collections.Generic;

namespace Peldatro.OpenVpnManagement
{
	/// <summary>
	/// Клиент управления OpenVPN сервером
	/// </summary>
	public interface IOpenVpnManager : IDisposable
	{
		List<ClientInfo> GetActiveClients(bool withoutConnectionEventsSupporting = false);
	}

	/// <summary>
	/// Параметры подключения к OpenVPN серверу (всех его экземпляров)
	/// </summary>
	public interface IOpenVPNConfiguration
	{
		string HostIP { get; }
		string VpnHostIP { get; }
		int MillisecondsTimeout { get; }
		bool AlwaysFromFile { get; set; }
		int ClientsMaxCount { get; }
		int PlannedClientTimeLimit { get; }
		int MinimumClientFixationInterval { get; }
		IEnumerable<IServiceInstanceConfiguration> ServiceInstancesConfiguration { get; }
	}

	/// <summary>
	/// Параметры одного экземпляра службы OpenVPN
	/// </summary>
	public interface IServiceInstanceConfiguration
	{
		int Port { get; }
		string ManagementIP { get; }
		int ManagementPort { get; }
		bool ConnectionEventsSupported { get; }
		string StatusFilePath { get; }
		bool IsDefault { get; }
	}
}
