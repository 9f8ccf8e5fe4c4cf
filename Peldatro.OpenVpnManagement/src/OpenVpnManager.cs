using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using System.Collections;

namespace Peldatro.OpenVpnManagement
{
	/// <summary>
	/// Клиент управления OpenVPN сервером
	/// </summary>
	public class OpenVpnManager: CheckDisposable, IOpenVpnManager
	{
		/// <summary>
		/// Журнал OpenVpnManager
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// IP-адрес vpn-сервера по умолчанию
		/// </summary>
		private const string VPN_SERVER_DEFAULT_IP = "10.8.0.1";

		/// <summary>
		/// Последнее исключение получения активных клиентов с серверов
		/// </summary>
		static Exception lastGetActiveClientsException = null;
		/// <summary>
		/// Количество последовательных исключений получения активных клиентов с серверов
		/// </summary>
		static int getActiveClientsExceptionCount = 0;
		/// <summary>
		/// Время отправки диагностического сообщения об исключении получения активных клиентов с серверов
		/// </summary>
		static DateTime getActiveClientsExceptionReportTime = DateTime.MinValue;

		/// <summary>
		/// Произошло подключение клиента
		/// </summary>
		public event EventHandler<ClientConnectionArgs> ClientConnect;
		/// <summary>
		/// Произошло отключение клиента
		/// </summary>
		public event EventHandler<ClientConnectionArgs> ClientDisconnect;

		/// <summary>
		/// В один из экземпляров OpenVpnManager потоком чтения отправлено оповещение об отвале подключения (обычно говорит о перезапуске соответствующего сервера)
		/// </summary>
		public event EventHandler<OpenVpnManagerInstanceDisconnectArgs> OpenVpnManagerInstanceDisconnect;

		private readonly ISameTypeExceptionHandler clientConnectSubscriberExceptionHandler;
		private readonly ISameTypeExceptionHandler clientDisconnectSubscriberExceptionHandler;

		/// <summary>
		/// VPN сервер поддерживает события ClientConnect и ClientDisconnect для всех экземпляров
		/// </summary>
		public bool AllInstancesConnectionEventsSupported
		{
			get { return vpnServerInstances.All(s => s.ConnectionEventsSupported); }
		}

		/// <summary>
		/// Список ID экземпляров, поддерживающих события ClientConnect и ClientDisconnect
		/// </summary>
		public IEnumerable<int> ConnectionEventsSupportingInstances
		{
			get { return vpnServerInstances.Where(s => s.ConnectionEventsSupported).Select(s => s.ID); }
		}

		/// <summary>
		/// VPN адрес vpn-сервера (всех экземпляров)
		/// </summary>
		public string VpnHostIP
		{
			get { return Configuration?.VpnHostIP; }
		}
		public IOpenVPNConfiguration Configuration { get; }

		/// <summary>
		/// Для экземпляра по умолчанию превышено максимальное разрешенное количество подключений --> имело смысл перенаправить данный запрос другому экземпляру
		/// </summary>
		public bool IsDefaultInstanceOverflow
		{
			get
			{
				try
				{
					if (vpnServerInstances.Count <= 1)
						return false;

					var defInstance = vpnServerInstances.Find(servInst => servInst.IsDefault) ?? vpnServerInstances[0];
					return (Configuration.ClientsMaxCount <= defInstance.ActiveClientsCountWithPlanned);
				}
				catch (Exception excpt)
				{
					ExceptionManager.Publish(new IsDefaultServerOverflowException(excpt));
				}
				return false;
			}
		}
		
		private readonly List<OpenVpnManagerInstance> vpnServerInstances = new List<OpenVpnManagerInstance>();
		private readonly DateTime instancesInitializationStartTime = DateTime.MaxValue;
		private readonly int instancesInitWaitingDurationMilliseconds;

		/// <summary>
		/// Клиент управления OpenVPN сервером
		/// </summary>
		/// <param name="ignoreConnectionErrors">Использовать ли строгую проверку соединения при создании сокета:
		/// если true - строгое соединение выполняется и в случае стандартного исключения SocketTimeoutException объект в любом случае возвращается
		/// EPOHPONScriptExecutorException не выбрасывается)</param>
		/// <param name="instancesInitWaitingDurationMilliseconds">Время ожидания до возвращения списка активных клиентов (необходимо для того, чтобы дождаться полной инициализации
		/// экземпляров OpenVpnManager. Служба Windows запускается не моментально при запуске компьютера)</param>
		/// <param name="configuration">
		/// Параметры конфигурации для экземпляра OpenVPN (если null, то настройки берутся из конфигурационного файла)
		/// </param>
		public OpenVpnManager(bool ignoreConnectionErrors = false, // выбор, использовать ли строгую проверку соединения при создании сокета
			                                                       // true - строгое соединение выполняется и в случае стандартного исключения SocketTimeoutException объект в любом случае возвращается
			                                                       // EPOHPONScriptExecutorException не выбрасывается
			int instancesInitWaitingDurationMilliseconds = 15000, // время ожидания до возвращения списка активных клиентов (необходимо для того, чтобы дождаться полной инициализации
			                                                      //  экземпляров OpenVpnManager (Служба Windows запускается не моментально при запуске компьютера)
			IOpenVPNConfiguration configuration = null) // параметры конфигурации для OpenVPN
		{
			try
			{
				//Запоминание используемой конфигурации
				try
				{
					Configuration = configuration ?? OpenVPNConfiguration.GetOpenVPNConnectionConfiguration();
				}
				catch (Exception ex)
				{
					throw new OpenVPNConfigurationException(ex);
				}

				//Инициализация экземпляров OpenVpnManager согласно конфигурационному файлу
				var i = 0;
				foreach (var instConf in Configuration.ServiceInstancesConfiguration)
				{
					var inst = new OpenVpnManagerInstance(Configuration,
						instConf,
						i++,
						ignoreConnectionErrors);
					inst.ClientConnect += VpnServerInstance_ClientConnect;
					inst.ClientDisconnect += VpnServerInstance_ClientDisconnect;
					inst.OpenVpnManagerInstanceDisconnect += VpnServerInstance_OpenVpnManagerInstanceDisconnect;

					vpnServerInstances.Add(inst);
				}

				this.instancesInitWaitingDurationMilliseconds = instancesInitWaitingDurationMilliseconds;
				this.instancesInitializationStartTime = DateTime.Now;

				clientConnectSubscriberExceptionHandler = new SameTypeExceptionHandler();
				clientDisconnectSubscriberExceptionHandler = new SameTypeExceptionHandler();

				if (log.IsInfoEnabled)
					log.InfoFormat(LogMessages.Log_OpenVpnManagerCreate,
									vpnServerInstances.Count);
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				Dispose();
				throw new ObjectCreatingException(MethodInfo.GetCurrentMethod().DeclaringType.Name,
												  "HostIP=" + (configuration != null ? configuration.HostIP : null),
												  exc);
			}
		}



		#region Handling instance events

		private void VpnServerInstance_ClientConnect(object sender, ClientConnectionArgs e)
		{
			var handler = ClientConnect;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch (Exception exc)
				{
					clientConnectSubscriberExceptionHandler?.HandleException(new ClientConnectionEventProcessingException(
						"connect",
						$"{e.ClientInfo.realAddress}:{e.ClientInfo.realPort} (vpn-ip: {e.ClientInfo.address})",
						e.ClientInfo.VpnServerID,
						exc));
				}
			}
		}

		private void VpnServerInstance_ClientDisconnect(object sender, ClientConnectionArgs e)
		{
			var handler = ClientDisconnect;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch (Exception exc)
				{
					clientDisconnectSubscriberExceptionHandler?.HandleException(new ClientConnectionEventProcessingException("disconnect",
						$"{e.ClientInfo.realAddress}:{e.ClientInfo.realPort} (vpn-ip: {e.ClientInfo.address})",
						e.ClientInfo.VpnServerID,
						exc));
				}
			}
		}

		private void VpnServerInstance_OpenVpnManagerInstanceDisconnect(object sender, OpenVpnManagerInstanceDisconnectArgs e)
		{
			var handler = OpenVpnManagerInstanceDisconnect;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch
				{
					//никуда сообщение не отправляем
				}
			}
		}

		#endregion

		/// <summary>
		/// Возвращает IP-адрес vpn-сервера из списка OpenVPN по предоставленному IP-адресу (DeviceIP)
		/// </summary>
		/// <param name="deviceIp">DeviceIP</param>
		/// <returns>IP-адрес vpn-сервера</returns>
		public static string GetOpenVpnIpByDeviceIp(string deviceIp)
		{
			if (!IPAddress.TryParse(deviceIp, out _))
			{
				log.Warn($"{deviceIp} не является ip адресом. В качестве IP адреса vpn-сервера используется значение по умолчанию ({VPN_SERVER_DEFAULT_IP})");
				return VPN_SERVER_DEFAULT_IP;
			}
			var ipSplit = deviceIp.Split('.');
			if (ipSplit.Length != 4)
				return VPN_SERVER_DEFAULT_IP;
			ipSplit[3] = "1"; //сегмент .1 предназначен для интерфейса tap  openvpn
			return string.Join(".", ipSplit);
		}

		/// <summary>
		/// Получить список клиентов, подключённых к VPN в данный момент (включая клиентов, подключающихся в данный момент)
		/// </summary>
		/// <param name="withoutConnectionEventsSupporting">Возвращать только соединения с экземпляров, не поддерживающих события ClientConnect и ClientDisconnect,
		/// либо только с экземпляров, поддерживающих события ClientConnect и ClientDisconnect (default)</param>
		/// <returns>Список клиентов, подключённых к VPN в данный момент</returns>
		public List<ClientInfo> GetActiveClients(bool withoutConnectionEventsSupporting = false)
		{
			WaitInstancesInit();
			var result = new List<ClientInfo>();
			foreach (var serverInstance in vpnServerInstances)
			{
				if (withoutConnectionEventsSupporting && serverInstance.ConnectionEventsSupported)
					continue;
				try
				{
					var data = serverInstance.GetActiveClients();
					result.AddRange(data);
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					if ((null != lastGetActiveClientsException && lastGetActiveClientsException.GetType() == ex.GetType())
						&& (DateTime.Now - getActiveClientsExceptionReportTime).TotalHours < 1) //повторяющиеся исключения группируются и выводятся как минимум раз в 1 час
					{
						getActiveClientsExceptionCount++;
					}
					else
					{
						lastGetActiveClientsException = ex;
						if (getActiveClientsExceptionCount == 0)
							getActiveClientsExceptionCount++;
						log.WarnFormat(
							LogMessages.Log_GetActiveClientsFromServersWarning,
							serverInstance.ID,
							serverInstance.Port,
							getActiveClientsExceptionCount,
							ex.UnitedMessage());
						getActiveClientsExceptionReportTime = DateTime.Now;
						getActiveClientsExceptionCount = 0;
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Добавить планируемое подключение к экземпляру сервера по умолчанию (экземпляру по умолчанию или первому)
		/// </summary>
		public void AddDefaultInstancePlannedClient()
		{
			var defInstance = vpnServerInstances.Find(servInst => servInst.IsDefault) ?? vpnServerInstances.FirstOrDefault();
			defInstance?.AddPlannedClient();
		}

		/// <summary>
		/// Разорвать соединение с VPN клиентом
		/// </summary>
		/// <param name="clientId">Идентификатор клиента (его и только его устройства в Client EPON)</param>
		public void KillClient(string clientId, int serverId)
		{
			KillClientAsync(clientId, serverId).Wait();
		}

		/// <summary>
		/// Разорвать соединение с VPN клиентом (асинхронная версия)
		/// </summary>
		/// <param name="clientId">Идентификатор клиента (его и только его устройства в Client EPON)</param>
		public async Task KillClientAsync(string clientId, int serverId)
		{
			WaitInstancesInit();
			var inst = vpnServerInstances.Find(s => s.ID == serverId);
			if (inst != null)
			{
				await inst.KillClientAsync(clientId).ConfigureAwait(false);
			}
		}
		
		/// <summary>
		/// Метод оставлен для совместимости с ранее созданным кодом, создающим соответствующий объект.
		/// Так как список активных клиентов используется несколько раз, синхронизация с сервером полностью выполняется во время вызова GetAvailableClients (а не в конструкторе класса, как обычно)
		/// </summary>
		/// <returns></returns>
		public static List<ClientInfo> GetAvailableClients(List<ClientInfo> clientsParam)
		{
			return clientsParam.FindAll(c => c.address != null);
		}

		
		/// <summary>
		/// Получить номер порта для добавления клиента
		/// </summary>
		/// <returns>Номер порта для подключения</returns>
		public int GetPort()
		{
			WaitInstancesInit();
			var port = 1194;
			var portTest = int.MaxValue;
			var instanceActiveClientsCountWithPlanned = 0;
			OpenVpnManagerInstance instanceActiveClients=null;
			OpenVpnManagerInstance defaultInstanceActiveClients = null;
			var allIncremented = false;
			try
			{
				#region Activating default\first instance detecting

				if (vpnServerInstances.Count > 0)
				{
					defaultInstanceActiveClients = vpnServerInstances.Find(serv => serv.IsDefault) ??
						vpnServerInstances[0];
					var portRequestsOrder = Interlocked.Increment(ref defaultInstanceActiveClients.PortRequestsProcessedNumber);//сколько одновременных запросов обработано с конца прошлых получений активных клиентов

					if (defaultInstanceActiveClients.ActiveClientsCountWithPlanned + portRequestsOrder <= Configuration.ClientsMaxCount)//возвращаем базовый порт, если не превышено максимально допустимое для сервера principal активных клиентов с планируемыми и текущими запросами на портах
					{
						instanceActiveClients = defaultInstanceActiveClients;
						port = instanceActiveClients.Port;
					}
					else
					{
						//возвращаем порт сервера с первым вхождением минимального количества активных клиентов
						allIncremented = true;
						foreach (var servInst in vpnServerInstances)
						{
							if (servInst.ID != defaultInstanceActiveClients.ID)//первый\default сервер уже проверили
							{
								try
								{
									portRequestsOrder = Interlocked.Increment(ref servInst.PortRequestsProcessedNumber);
									instanceActiveClientsCountWithPlanned = servInst.ActiveClientsCountWithPlanned + portRequestsOrder;
									if (instanceActiveClientsCountWithPlanned < portTest)
									{
										instanceActiveClients = servInst;
										port = servInst.Port;
										portTest = instanceActiveClientsCountWithPlanned;
									}
								}
								catch (ThreadAbortException)
								{
									throw;
								}
								catch (Exception exc)
								{
									ExceptionManager.Publish(exc);
								}
							}
						}
					}
				}
				#endregion
			}
			catch (ThreadAbortException)
			{
				// передаем для прерывания дальнейшей обработки
			}
			catch (Exception exc)
			{
				ExceptionManager.Publish(new GetPortException(exc));
			}
			if (instanceActiveClients != null)
			{
				//Увеличение количества планируемых клиентов соответствующего сервера на 1
				instanceActiveClients.AddPlannedClient();
			}
			foreach (var serverInfo in vpnServerInstances)
			{
				if (allIncremented || serverInfo == defaultInstanceActiveClients)
					Interlocked.Decrement(ref serverInfo.PortRequestsProcessedNumber);
			}
			return port;
		}


		/// <summary>
		/// Дождаться возможного окончания инициализации экземпляров OpenVpnManager
		/// </summary>
		/// <param name="cancellationToken">Токен отмены ожидания</param>
		private void WaitInstancesInit(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (Configuration.AlwaysFromFile || 0 >= vpnServerInstances.Count || 0 >= instancesInitWaitingDurationMilliseconds)
				return;
			var remainingWaitingDurationMilliseconds = instancesInitWaitingDurationMilliseconds - (int)(DateTime.Now - instancesInitializationStartTime).TotalMilliseconds;
			if (remainingWaitingDurationMilliseconds > 10)
				Task.Delay(remainingWaitingDurationMilliseconds).Wait(cancellationToken);
		}


		/// <summary>
		/// Выполняет команду на vpn-сервере
		/// </summary>
		/// <param name="command">Команда</param>
		/// <param name="onlyConnectionEventsSupporting">Посылать команду только для экземпляров, поддерживающих события ClientConnect и ClientDisconnect</param>
		public async Task SendCommandToVpnServerAsync(string command, bool onlyConnectionEventsSupporting = false)
		{
			if (IsDisposed)
			{
				return;
			}

			WaitInstancesInit();

			var tasks = new List<Task>();
			foreach (var serv in vpnServerInstances)
			{
				if (!onlyConnectionEventsSupporting || serv.ConnectionEventsSupported)
					tasks.Add(serv.SendCommandAsync(command));
			}
			if (0 < tasks.Count)
				await Task.WhenAll(tasks).ConfigureAwait(false);
		}

		/// <summary>
		/// Освобождает управляемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				// Освобождаем управляемые ресурсы здесь...
				foreach (var inst in vpnServerInstances)
				{
					inst.ClientConnect -= VpnServerInstance_ClientConnect;
					inst.ClientDisconnect -= VpnServerInstance_ClientDisconnect;
					inst.OpenVpnManagerInstanceDisconnect -= VpnServerInstance_OpenVpnManagerInstanceDisconnect;
					inst.Dispose();

					clientConnectSubscriberExceptionHandler?.Reset();
					clientDisconnectSubscriberExceptionHandler?.Reset();
				}
				vpnServerInstances.Clear();
			}
		}

	}

}
