/*
 * Completes a ">CLIENT:" notification whose first line the caller has already read. The type is
 * the text before the first comma, ENV lines are gathered into a map for every type but ADDRESS,
 * and the type picks the data class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using log4net;

namespace Peldatro.OpenVpnManagement.ClientNotifications
{
	/// <summary>
	/// Читает уведомления ">CLIENT:" интерфейса управления OpenVPN.
	/// </summary>
	public static class ClientNotificationDataFactory
	{
		private const string PREFIX = ">CLIENT:";
		private const string ENV_PREFIX = ">CLIENT:ENV,";
		private const string ENV_END = ">CLIENT:ENV,END";

		/// <summary>
		/// Дочитывает уведомление, первая строка которого уже прочитана, вместе с его блоком ENV.
		/// </summary>
		public static async Task<ClientNotificationData> ReadNotificationAsync(StreamReader reader, string firstNotificationLine, ILog log)
		{
			// ">CLIENT:CONNECT,5,1" becomes "CONNECT,5,1" with type CONNECT, and the data classes
			// split this stripped line. A first line shorter than the prefix throws here, outside
			// the handlers below.
			string line = firstNotificationLine.Substring(PREFIX.Length);
			string notificationType = line.Split(',')[0];
			var environment = new Dictionary<string, string>();
			try
			{
				if (notificationType != "ADDRESS")
				{
					int linesTotal = 0;
					string envLine;
					while ((envLine = await reader.ReadLineAsync().ConfigureAwait(false)) != ENV_END)
					{
						// If the stream ends before ENV,END, the exception reports how many block
						// lines were read.
						if (envLine == null)
							throw new TerminatedNotificationLineMissingException(notificationType, linesTotal);
						linesTotal++;

						int separator = envLine.IndexOf('=');
						// A repeated name keeps its last value; lines without the prefix or an '='
						// are logged and skipped.
						if (envLine.StartsWith(ENV_PREFIX) && separator > 0)
							environment[envLine.Substring(ENV_PREFIX.Length, separator - ENV_PREFIX.Length)] = envLine.Substring(separator + 1);
						else
							log.WarnFormat("Строка \"{0}\" внутри уведомления {1} пропущена", envLine, notificationType);
					}
				}
			}
			catch (TerminatedNotificationLineMissingException)
			{
				// Rethrown as is so the general handler below does not wrap it.
				throw;
			}
			catch (Exception ex)
			{
				throw new ReadNotificationException(notificationType, ex);
			}

			switch (notificationType)
			{
				case "CONNECT": return new ClientConnectData(line, environment);
				case "REAUTH": return new ClientReauthData(line, environment);
				case "ESTABLISHED": return new ClientEstablishedData(line, environment);
				case "DISCONNECT": return new ClientDisconnectData(line, environment);
				// Unknown types still return their raw line and environment.
				default: return new ClientNotificationData(line, environment);
			}
		}
	}
}
