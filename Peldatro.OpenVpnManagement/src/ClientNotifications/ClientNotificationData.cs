using System;
using System.Collections.Generic;

namespace Peldatro.OpenVpnManagement.ClientNotifications
{
	/// <summary>
	/// Уведомление интерфейса управления OpenVPN о клиенте: строка ">CLIENT:{тип},{CID}[,{KID}]"
	/// и, кроме ADDRESS, блок строк ">CLIENT:ENV,{имя}={значение}" до ">CLIENT:ENV,END".
	/// Уведомления, не имеющие своего класса, остаются этим базовым классом.
	/// </summary>
	public class ClientNotificationData
	{
		private readonly string firstLine;
		private readonly Dictionary<string, string> environment;

		internal ClientNotificationData(string firstLine, Dictionary<string, string> environment)
		{
			this.firstLine = firstLine;
			this.environment = environment;
		}

		/// <summary>
		/// Поле строки уведомления после типа (0 - CID, 1 - KID).
		/// </summary>
		protected long Argument(int index)
		{
			return long.Parse(firstLine.Split(',')[index + 1]);
		}

		/// <summary>
		/// Значение переменной окружения клиента или null.
		/// </summary>
		protected string Env(string name)
		{
			return environment.TryGetValue(name, out string value) ? value : null;
		}

		protected long EnvNumber(string name)
		{
			string value = Env(name);
			return value == null ? 0L : long.Parse(value);
		}

		public override string ToString()
		{
			return firstLine;
		}
	}

	/// <summary>
	/// >CLIENT:CONNECT,{CID},{KID} - клиент ждет решения об аутентификации.
	/// </summary>
	public class ClientConnectData : ClientNotificationData
	{
		internal ClientConnectData(string firstLine, Dictionary<string, string> environment) : base(firstLine, environment) { }

		public long ClientId => Argument(0);
		public long KeyId => Argument(1);
		public string UntrustedIP => Env("untrusted_ip");
		public int UntrustedPort => (int)EnvNumber("untrusted_port");
	}

	/// <summary>
	/// >CLIENT:ESTABLISHED,{CID} - клиент подключен и получил виртуальный адрес.
	/// </summary>
	public class ClientEstablishedData : ClientNotificationData
	{
		internal ClientEstablishedData(string firstLine, Dictionary<string, string> environment) : base(firstLine, environment) { }

		public string CommonName => Env("common_name");
		public string UntrustedIP => Env("untrusted_ip");
		public int UntrustedPort => (int)EnvNumber("untrusted_port");
		public string IfConfigPoolRemoteIP => Env("ifconfig_pool_remote_ip");
		public DateTime EstablishedTime => Env("time_unix") == null ? DateTime.MinValue : DateTimeOffset.FromUnixTimeSeconds(EnvNumber("time_unix")).LocalDateTime;
	}

	/// <summary>
	/// >CLIENT:REAUTH,{CID},{KID} - повторное согласование ключей подключенного клиента.
	/// </summary>
	public class ClientReauthData : ClientEstablishedData
	{
		internal ClientReauthData(string firstLine, Dictionary<string, string> environment) : base(firstLine, environment) { }

		public long ClientId => Argument(0);
		public long KeyId => Argument(1);
	}

	/// <summary>
	/// >CLIENT:DISCONNECT,{CID} - клиент отключен.
	/// </summary>
	public class ClientDisconnectData : ClientNotificationData
	{
		internal ClientDisconnectData(string firstLine, Dictionary<string, string> environment) : base(firstLine, environment) { }

		public string CommonName => Env("common_name");
		public string UntrustedIP => Env("untrusted_ip");
		public int UntrustedPort => (int)EnvNumber("untrusted_port");
		public string IfConfigPoolRemoteIP => Env("ifconfig_pool_remote_ip");
		public long ReceivedBytes => EnvNumber("bytes_received");
		public long SentBytes => EnvNumber("bytes_sent");
	}
}
