/*
 * Keeps a TCP session with an OpenVPN management interface, sends it commands and turns its
 * replies into client lists and client events. A background reader loop reads every incoming line.
 * Lines starting with the client-notification prefix are completed by the notification factory and
 * dispatched by runtime type to the OnClientNotification overloads. Those overloads acknowledge
 * authentications with client-auth-nt and raise ClientConnect or ClientDisconnect on the thread
 * pool. All other lines go into serviceResponse, which GetActiveClients polls for END after
 * sending status, falling back to the status file. restoreConnectionEvent blocks readers and
 * writers while RestoreConnection reconnects, and syncObject serializes writes and teardown.
 */
using Peldatro.OpenVpnManagement.ClientNotifications;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.OpenVpnManagement
{
  public class OpenVpnManagerInstance : CheckDisposable
  {
    #region Константы

    /// <summary>
    /// Header of the client-list section of status output; GetActiveClients parses nothing unless
    /// the response contains this exact line, and collects client rows only after it.
    /// </summary>
    private const string CLIENT_LIST_TITLE = "Common Name,Real Address,Bytes Received,Bytes Sent,Connected Since";
    /// <summary>
    /// Lines with this prefix are real-time notifications; the reader loop routes them to the
    /// notification factory instead of the status buffer.
    /// </summary>
    private const string CLIENT_NOTIFICATION_LINE_PREFIX = ">CLIENT:";
    /// <summary>
    /// Header of the routing-table section; rows after it add the virtual address and
    /// last-reference time to clients already parsed from the client list.
    /// </summary>
    private const string ROUTING_TABLE_TITLE = "Virtual Address,Common Name,Real Address,Last Ref";

    #endregion Константы

    #region Поля

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Клиент управления OpenVpn-сервером.
    /// </summary>
    private TcpClient openVpnConnector = null;

    /// <summary>
    /// TextWriter для передачи параметров (команд) OpenVpn-серверу.
    /// </summary>
    private StreamWriter openVpnConnectorWriter = null;

    /// <summary>
    /// StreamReader для получения данных от процесса, управляющего OpenVpn-сервером.
    /// </summary>
    private StreamReader openVpnConnectorReader = null;

    /// <summary>
    /// Besides being read, AlwaysFromFile on this object is set to true by GetActiveClients after
    /// the third consecutive status timeout, switching the instance to status-file mode.
    /// </summary>
    private readonly IOpenVPNConfiguration configuration;
    /// <summary>
    /// Consecutive live status requests that ended without END; reset to 0 on success, and above 2
    /// GetActiveClients reads only the status file.
    /// </summary>
    private int failureClientFixationNumber;
    /// <summary>
    /// Within this many seconds of the last refresh, ActiveClientsCount returns the cached
    /// clientCount instead of querying again.
    /// </summary>
    private readonly int minimumClientFixationIntervalSeconds;
    private readonly IServiceInstanceConfiguration serviceInstanceConfiguration;
    /// <summary>
    /// Each subscriber handler gets Reset after a successful call and HandleException after a
    /// failing one; the send-command handler is used the same way around writes.
    /// </summary>
    private readonly ISameTypeExceptionHandler clientConnectSubscriberExceptionHandler;
    private readonly ISameTypeExceptionHandler clientDisconnectSubscriberExceptionHandler;
    public int PortRequestsProcessedNumber;
    /// <summary>
    /// Set only at the end of ConnectToVpnServer and cleared under syncObject in
    /// DisconnectFromVpnServer, so OpenVpnManagerInstanceDisconnect fires once per established
    /// connection.
    /// </summary>
    private bool isOpenVpnManagerInstanceConnected;
    private readonly ISameTypeExceptionHandler sendCommandToOpenVpnServerExceptionHandler;

    #endregion Поля

    #region Свойства

    /// <summary>
    /// Taken from the instance configuration on each connect, then forced to true as soon as a
    /// connect, reauth or disconnect notification arrives.
    /// </summary>
    public bool ConnectionEventsSupported { get; private set; }

    /// <summary>
    /// Возвращает или задает признак того, что данный экземпляр сервера задан по умолчанию и может
    /// быть опознан по вхождению IP-адреса в приватные подсети.
    /// </summary>
    public bool IsDefault => serviceInstanceConfiguration.IsDefault;

    public int Port => serviceInstanceConfiguration.Port;

    /// <summary>
    /// Возвращает идентификатор экземпляра.
    /// </summary>
    public int ID { get; }

    /// <summary>
    /// Возвращает количество активных клиентов.
    /// Сбрасывает системный таймер обновления активных пользователей.
    /// </summary>
    public int ActiveClientsCount
    {
      get
      {
        // The previous refresh time is kept so that a failed refresh can restore it; the next read
        // then retries at once instead of waiting a full interval.
        DateTime tmp = lastClientFixationTime;

        // MinValue forces the first refresh. For example, with an interval of 60, a refresh 30 s
        // ago returns the cached count, and one 61 s ago triggers a new query.
        if (lastClientFixationTime == DateTime.MinValue || (DateTime.Now - lastClientFixationTime).TotalSeconds > minimumClientFixationIntervalSeconds)
        {
          try
          {
            // The time is stamped before the possibly slow query, so readers arriving during it
            // get the cached count instead of starting another query.
            lastClientFixationTime = DateTime.Now;
            clientCount = GetActiveClients()?.Count() ?? 0;
          }
          catch (ThreadAbortException) { } // Приложение завершается, можно прерывать операцию.
          catch (Exception ex)
          {
            // On failure clientCount keeps its last value, so callers still get the previous
            // count.
            lastClientFixationTime = tmp;
            ExceptionManager.Publish(ex);
          }
        }

        return clientCount;
      }
    }

    public int ActiveClientsCountWithPlanned
    {
      get
      {
        // Planned entries older than plannedClientTimeLimitSeconds are dropped. With a limit of
        // 30, an entry 31 s old is removed and one 29 s old is still counted.
        DateTime now = DateTime.Now;
        lock (plannedClients)
        {
          // Iterating backwards keeps RemoveAt from shifting entries that are still unvisited.
          for (int i = plannedClients.Count - 1; i > -1; i--)
          {
            if ((now - plannedClients[i]).TotalSeconds > plannedClientTimeLimitSeconds)
            {
              plannedClients.RemoveAt(i);
            }
          }
        }

        // Reading ActiveClientsCount here may itself start a live or file refresh.
        return ActiveClientsCount + plannedClients.Count;
      }
    }

    #endregion Свойства

    #region События

    /// <summary>
    /// Событие успешной аутентификации (подключения) клиента и присвоения ему виртуального
    /// IP-адреса.
    /// </summary>
    public event EventHandler<ClientConnectionArgs> ClientConnect;

    /// <summary>
    /// Событие отключения клиента.
    /// </summary>
    public event EventHandler<ClientConnectionArgs> ClientDisconnect;

    /// <summary>
    /// Raised synchronously from DisconnectFromVpnServer while syncObject is held; exceptions
    /// thrown by subscribers are swallowed.
    /// </summary>
    public event EventHandler<OpenVpnManagerInstanceDisconnectArgs> OpenVpnManagerInstanceDisconnect;

    #endregion События

    #region Методы

    /// <summary>
    /// Receives non-notification lines from the reader loop or the status file. It is cleared by
    /// GetStatus and LoadActiveClientsFromFile and locked on itself.
    /// </summary>
    private readonly List<string> serviceResponse = new List<string>();
    /// <summary>
    /// Measures how long GetActiveClients waits for END in the timed branch; the elapsed time is
    /// also logged on success.
    /// </summary>
    private readonly Stopwatch timeCounter = new Stopwatch();

    /// <summary>
    /// Time of the last status timeout; after a failure, live queries are retried only when more
    /// than 60 minutes have passed since it.
    /// </summary>
    private DateTime lastFailureClientFixationTime = DateTime.Now;
    private DateTime lastClientFixationTime = DateTime.MinValue;
    private int clientCount = 0;
    private readonly object syncObject = new object();
    /// <summary>
    /// Signaled in normal operation and reset while RestoreConnection reconnects, which blocks
    /// GetActiveClients, KillClientAsync and the reader loop. Dispose sets it to null, hence the
    /// null-conditional calls.
    /// </summary>
    private ManualResetEventSlim restoreConnectionEvent = new ManualResetEventSlim(true);
    /// <summary>
    /// Timestamps added by AddPlannedClient; the list is locked on itself.
    /// </summary>
    private readonly List<DateTime> plannedClients = new List<DateTime>();
    /// <summary>
    /// Default only; the constructor overwrites it from PlannedClientTimeLimit.
    /// </summary>
    private readonly int plannedClientTimeLimitSeconds = 30;

    /// <summary>
    /// Any failure, including a null argument, disposes the partial instance and is rethrown
    /// wrapped in ObjectCreatingException.
    /// </summary>
    public OpenVpnManagerInstance(IOpenVPNConfiguration openVpnConfig, IServiceInstanceConfiguration serviceInstanceConfiguration, int serverId, bool ignoreConnectionErrors = false)
    {
      try
      {
        ID = serverId;
        configuration = openVpnConfig ?? throw new ArgumentNullException(nameof(openVpnConfig));
        this.serviceInstanceConfiguration = serviceInstanceConfiguration ?? throw new ArgumentNullException(nameof(serviceInstanceConfiguration));
        minimumClientFixationIntervalSeconds = openVpnConfig.MinimumClientFixationInterval;
        plannedClientTimeLimitSeconds = openVpnConfig.PlannedClientTimeLimit;
        clientConnectSubscriberExceptionHandler = new SameTypeExceptionHandler();
        clientDisconnectSubscriberExceptionHandler = new SameTypeExceptionHandler();
        sendCommandToOpenVpnServerExceptionHandler = new SameTypeExceptionHandler(SameTypeExceptionHandlerFlags.BriefReset);

        // In file-only mode no connection and no reader thread are created, so status is read only
        // from the status file.
        if (!configuration.AlwaysFromFile)
        {
          try
          {
            ConnectToVpnServer(serviceInstanceConfiguration);
          }
          catch
          {
            // With ignoreConnectionErrors the failure is only logged. The reader thread still
            // starts and polls every 100 ms until a reader exists.
            if (!ignoreConnectionErrors)
            {
              throw;
            }
            else
            {
              log.WarnFormat(LogMessages.Log_OpenVpnConnectionFailure, serviceInstanceConfiguration.ManagementIP, serviceInstanceConfiguration.ManagementPort);
            }
          }

          // As a background thread it does not keep the process alive. Because the target is async
          // void, the loop moves to thread-pool threads after its first pending await.
          Thread thread = new Thread(ReadDataFromOpenVpnServiceAsync) { Name = "OpenVPN management", IsBackground = true };
          thread.Start();
        }
      }
      catch (Exception ex)
      {
        Dispose();
        throw new ObjectCreatingException(MethodBase.GetCurrentMethod().DeclaringType.Name, $"serverId={serverId}", ex);
      }
    }

    private async Task AcceptClientNotificationAsync(string firstNotificationLine)
    {
      try
      {
        // The factory reads the remaining lines of the notification from the same reader; this
        // runs inside the reader loop, so no other read competes for the stream.
        var clientNotificationData = await ClientNotificationDataFactory.ReadNotificationAsync(
          openVpnConnectorReader,
          firstNotificationLine,
          log).ConfigureAwait(false);

        // The dynamic cast picks the OnClientNotification overload matching the runtime type at
        // run time; types with no specific overload fall to the ClientNotificationData one.
        OnClientNotification((dynamic)clientNotificationData);
      }
      catch (Exception ex)
      {
        // A failed notification is published and not rethrown, so the reader loop keeps running.
        ExceptionManager.Publish(new AcceptClientNotificationException(firstNotificationLine, ex));
      }
    }

    /// <summary>
    /// The entry counts toward ActiveClientsCountWithPlanned until it is older than
    /// plannedClientTimeLimitSeconds.
    /// </summary>
    public void AddPlannedClient()
    {
      lock (plannedClients)
      {
        plannedClients.Add(DateTime.Now);
      }
    }

    private void ConnectToVpnServer(IServiceInstanceConfiguration serviceInstanceConfiguration)
    {
      // Skipping after disposal stops a reconnect loop from opening a new socket for a disposed
      // instance.
      if (IsDisposed)
      {
        return;
      }

      openVpnConnector = new TcpClient() { ExclusiveAddressUse = false };
      // Connect blocks and throws on failure. openVpnConnector is then already assigned while the
      // reader and writer stay unchanged and the connected flag stays false.
      openVpnConnector.Connect(serviceInstanceConfiguration.ManagementIP, serviceInstanceConfiguration.ManagementPort);
      NetworkStream netStream = openVpnConnector.GetStream();

      if (log.IsInfoEnabled)
      {
        try
        {
          log.InfoFormat(LogMessages.Log_OpenVpnServerInstanceConnected, serviceInstanceConfiguration.ManagementIP, serviceInstanceConfiguration.ManagementPort);
        }
        catch { }
      }

      openVpnConnectorReader = new StreamReader(netStream);
      // AutoFlush sends each WriteLine to the socket at once, which the line-based management
      // protocol needs for commands to take effect.
      openVpnConnectorWriter = new StreamWriter(netStream) { AutoFlush = true };

      ConnectionEventsSupported = serviceInstanceConfiguration.ConnectionEventsSupported;
      // The flag is set last, so it is true only once both streams exist.
      isOpenVpnManagerInstanceConnected = true;
    }

    private void DisconnectFromVpnServer()
    {
      // Holding syncObject keeps commands from being written while the streams are being torn
      // down.
      lock (syncObject)
      {
        if (isOpenVpnManagerInstanceConnected)
        {
          isOpenVpnManagerInstanceConnected = false;
          OnOpenVpnManagerInstanceDisconnect();
        }

        if (openVpnConnectorWriter != null)
        {
          try
          {
            // The exit command ends the management session before the socket is closed; a failure
            // here is ignored because teardown must continue.
            openVpnConnectorWriter.WriteLine("exit");
          }
          catch { }

          try
          {
            // Each resource is disposed in its own try and nulled in finally, so one failure does
            // not leave the others open. Writers that later see null skip sending.
            openVpnConnectorWriter?.Dispose();
          }
          catch { }
          finally
          {
            openVpnConnectorWriter = null;
          }
        }

        try
        {
          openVpnConnectorReader?.Dispose();
        }
        catch { }
        finally
        {
          openVpnConnectorReader = null;
        }

        try
        {
          openVpnConnector?.Dispose();
        }
        catch { }
        finally
        {
          openVpnConnector = null;
        }
      }
    }

    /// <summary>
    /// Возвращает список активных пользователей.
    /// </summary>
    /// <returns>Список активных пользователей.</returns>
    public IEnumerable<ClientInfo> GetActiveClients()
    {
      // The loop runs one pass; it repeats only after a ThreadAbortException, or an IOException
      // followed by a successful reconnect, and while not disposed.
      List<ClientInfo> users = new List<ClientInfo>();

      if (IsDisposed)
        throw new ObjectDisposedException(MethodBase.GetCurrentMethod().Name);

      do
      {
        // Blocks while RestoreConnection is reconnecting.
        restoreConnectionEvent?.Wait();
        if (IsDisposed)
          break;

        try
        {
          // The status file is used when file-only mode is configured or after more than two
          // consecutive timeouts.
          if (configuration.AlwaysFromFile || failureClientFixationNumber > 2)
          {
            LoadActiveClientsFromFile();
          }
          else
          {
            GetStatus();
            // A timeout of zero or less waits without limit until END arrives or the instance is
            // disposed.
            if (configuration.MillisecondsTimeout <= 0)
            {
              SpinWait.SpinUntil(() => serviceResponse.Contains("END") || IsDisposed);
            }
            else
            {
              // A live wait is tried when there were no failures, or the last one was over 60
              // minutes ago. Otherwise the status command is still sent, but the result comes from
              // the file.
              if (failureClientFixationNumber == 0 || (failureClientFixationNumber > 0 && (DateTime.Now - lastFailureClientFixationTime).TotalMinutes > 60))
              {
                timeCounter.Restart();
                SpinWait.SpinUntil(() => serviceResponse.Contains("END") || configuration.MillisecondsTimeout <= timeCounter.ElapsedMilliseconds || IsDisposed);
                timeCounter.Stop();

                // On timeout the file is used and the failure counted. Counts 1 and 2 allow
                // further live attempts after the 60-minute gap; count 3 sets AlwaysFromFile.
                if (!serviceResponse.Contains("END"))
                {
                  LoadActiveClientsFromFile();

                  lastFailureClientFixationTime = DateTime.Now;
                  if (++failureClientFixationNumber > 2)
                    configuration.AlwaysFromFile = true;
                }
                else
                {
                  failureClientFixationNumber = 0;
                  if (log.IsDebugEnabled)
                    log.Debug($"Список клиентов OpenVPN актуализирован. Продолжительность запроса {timeCounter.ElapsedMilliseconds} мс");
                }
              }
              else
              {
                LoadActiveClientsFromFile();
              }
            }
          }

          // The buffer is enumerated under its lock, so the reader loop cannot add lines during
          // parsing.
          if (serviceResponse.Contains(CLIENT_LIST_TITLE) && !IsDisposed)
          {
            bool adding = false;
            bool routing = false;
            lock (serviceResponse)
            {
              foreach (string line in serviceResponse)
              {
                try
                {
                  // Section markers are compared in upper case, headers exactly. Rows count as
                  // clients between the client-list header and ROUTING TABLE, and as routing
                  // between the routing header and GLOBAL STATS; END stops parsing.
                  if (line.ToUpper() == "END")
                    break;

                  if (line.ToUpper() == "ROUTING TABLE")
                    adding = false;

                  if (line.ToUpper() == "GLOBAL STATS")
                    routing = false;

                  if (line == CLIENT_LIST_TITLE)
                  {
                    adding = true;
                    continue;
                  }
                  else if (line == ROUTING_TABLE_TITLE)
                  {
                    routing = true;
                    continue;
                  }

                  if (adding)
                  {
                    // Client row fields: common name, real address as host:port, bytes received,
                    // bytes sent, connected-since time.
                    string[] arr = line.Split(',');
                    ClientInfo user = new ClientInfo()
                    {
                      commonName = arr[0],
                      bytesReceived = long.Parse(arr[2]),
                      bytesSent = long.Parse(arr[3]),
                      connectedSince = ParseDateTimeString(arr[4]),
                      VpnServerID = ID
                    };

                    // The host is the text before the first colon and the port the text after it.
                    // Without a colon, ind is -1 and Substring throws, which ends up as
                    // BadIpException with an empty buffer.
                    int ind = arr[1].IndexOf(':');

                    string buf = string.Empty;
                    try
                    {
                      buf = arr[1].Substring(0, ind);
                      user.realAddress = IPAddress.Parse(buf);
                    }
                    catch (Exception ex)
                    {
                      throw new BadIpException(buf, ex);
                    }
                    user.realPort = int.Parse(arr[1].Substring(ind + 1));

                    users.Add(user);
                  }
                  else if (routing)
                  {
                    // Routing row fields: virtual address, common name, real address as host:port,
                    // last reference time. A row is matched to a client only when address, port
                    // and name all agree.
                    string[] arr = line.Split(',');
                    int ind = arr[2].IndexOf(':');
                    IPAddress realAddress = IPAddress.Parse(arr[2].Substring(0, ind));
                    int realPort = int.Parse(arr[2].Substring(ind + 1));
                    string name = arr[1];
                    var user = users.Find(c => realAddress.Equals(c.realAddress) && name.Equals(c.commonName) && c.realPort == realPort);
                    if (user == null)
                    {
                      log.WarnFormat(LogMessages.Log_ClientInfoMissing, realAddress, realPort, name);
                    }
                    else
                    {
                      string buf = string.Empty;
                      try
                      {
                        buf = arr[0];
                        user.address = IPAddress.Parse(arr[0]);
                      }
                      catch (ThreadAbortException) { throw; }
                      catch (Exception ex)
                      {
                        throw new BadIpException(buf, ex);
                      }
                      user.lastRef = ParseDateTimeString(arr[3]);
                    }
                  }
                }
                catch (ThreadAbortException)
                {
                  throw;
                }
                catch (Exception ex)
                {
                  // A bad line is published and skipped, so the other rows are still returned.
                  ExceptionManager.Publish(new ServiceResponseLineParseException(Port, line, ex));
                }
              }
            }
          }
        }
        catch (ThreadAbortException)
        {
          // Приложение завершается, можно прерывать операцию.
          continue;
        }
        catch (Exception ex)
        {
          // When another thread is already reconnecting, RestoreConnection returns true at once,
          // and the retry then blocks on restoreConnectionEvent.
          if (ex is IOException && RestoreConnection())
            continue;

          // Any other failure, including file errors, reaches the caller wrapped with the port.
          throw new OpenVPNGetActiveClientsException(Port, ex);
        }

        break;
      } while (!IsDisposed);

      return users;
    }

    private void GetStatus()
    {
      string command = "status";
      if (!IsDisposed)
      {
        // Отправляем команду.
        try
        {
          // The buffer is cleared before sending, so the END check in GetActiveClients sees only
          // the reply to this command.
          lock (serviceResponse)
          {
            serviceResponse.Clear();
          }
          lock (syncObject)
          {
            openVpnConnectorWriter?.WriteLine(command);
          }
          sendCommandToOpenVpnServerExceptionHandler?.Reset();
        }
        catch (Exception ex)
        {
          // Send failures go to the exception handler instead of being thrown, so GetActiveClients
          // then waits for END until its timeout.
          sendCommandToOpenVpnServerExceptionHandler.HandleException(new SendCommandToOpenVpnServerException(command, $"{serviceInstanceConfiguration.ManagementIP}({serviceInstanceConfiguration.ManagementPort}", ex));
        }
      }
    }

    /// <summary>
    /// Nothing is awaited, so the method runs synchronously and returns a completed task.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
      if (IsDisposed)
        return;

      if (openVpnConnectorWriter != null)
      {
        try
        {
          lock (syncObject)
          {
            openVpnConnectorWriter?.WriteLine(command);
          }
          sendCommandToOpenVpnServerExceptionHandler?.Reset();
        }
        catch (IOException) when (RestoreConnection())
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
          sendCommandToOpenVpnServerExceptionHandler.HandleException(new SendCommandToOpenVpnServerException(command, $"{serviceInstanceConfiguration.ManagementIP}({serviceInstanceConfiguration.ManagementPort}", ex));
        }
      }
      else
      {
        // Without a writer no command is sent; only a reconnect is attempted.
        RestoreConnection();
      }
    }

    public bool KillClient(string clientId)
    {
      // Blocking on Result works because KillClientAsync completes synchronously.
      return KillClientAsync(clientId).Result;
    }

    public async Task<bool> KillClientAsync(string clientId)
    {
      // An id with CR or LF is refused, because a line break would let it append further commands
      // to the line-based protocol. A null id is sent as a bare kill.
      if (clientId != null && (clientId.IndexOf('\r') >= 0 || clientId.IndexOf('\n') >= 0))
        return false;

      while (!IsDisposed)
      {
        restoreConnectionEvent?.Wait();
        if (openVpnConnectorWriter == null)
          return false;

        try
        {
          lock (syncObject)
          {
            // Checked again under the lock, because DisconnectFromVpnServer can null the writer
            // after the first check.
            if (openVpnConnectorWriter == null)
              return false;
            openVpnConnectorWriter.WriteLine($"kill {clientId}");
          }
        }
        catch (IOException ex)
        {
          if (RestoreConnection())
            continue;

          ExceptionManager.Publish(new KillClientException(clientId, ex));
          return false;
        }
        catch (ThreadAbortException)
        {
          return false;
        }
        catch (Exception ex)
        {
          ExceptionManager.Publish(new KillClientException(clientId, ex));
          return false;
        }

        // True means only that the command was written. The server's reply goes through the reader
        // loop into serviceResponse and is not examined here.
        return true;
      }

      return false;
    }

    private void LoadActiveClientsFromFile()
    {
      // With no path configured, nothing is loaded and the buffer keeps what it had.
      if (!string.IsNullOrWhiteSpace(serviceInstanceConfiguration?.StatusFilePath))
      {
        try
        {
          if (File.Exists(serviceInstanceConfiguration.StatusFilePath))
          {
            lock (serviceResponse)
            {
              serviceResponse.Clear();

              // FileShare.ReadWrite allows reading while another process holds the status file
              // open for writing.
              using (FileStream fs = new FileStream(serviceInstanceConfiguration.StatusFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
              {
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                  string line;
                  while ((line = sr.ReadLine()) != null)
                  {
                    serviceResponse.Add(line);
                  }
                }
              }

              // A file without END counts as empty or incomplete; this and a missing file both
              // reach the caller inside GetActiveClientsFromFileException.
              if (serviceResponse.Count == 0 || !serviceResponse.Contains("END"))
              {
                throw new StatusFileIsEmptyException(serviceInstanceConfiguration.StatusFilePath);
              }
            }

            if (log.IsDebugEnabled)
              log.Debug($"Список активных клиентов актуализирован из Status-файла {serviceInstanceConfiguration.StatusFilePath}");
          }
          else
          {
            throw new StatusFileNotFoundException(serviceInstanceConfiguration.StatusFilePath);
          }
        }
        catch (ThreadAbortException) { } // Приложение завершается, можно прерывать операцию.
        catch (Exception ex)
        {
          throw new GetActiveClientsFromFileException(ex);
        }
      }
    }

    /// <summary>
    /// Answers a connect notification with client-auth-nt for its client and key ids. No event is
    /// raised here; ClientConnect follows the established notification.
    /// </summary>
    private void OnClientNotification(ClientConnectData clientConnectData)
    {
      ConnectionEventsSupported = true;
      lock (syncObject)
      {
        openVpnConnectorWriter?.WriteLine($"client-auth-nt {clientConnectData.ClientId} {clientConnectData.KeyId}");
      }

      if (log.IsInfoEnabled)
      {
        try
        {
          log.InfoFormat("Vpn-серверу отправлено подтверждение для подключения клиента {0}:{1} (CID: {2})", clientConnectData.UntrustedIP, clientConnectData.UntrustedPort, clientConnectData.ClientId);
        }
        catch { }
      }
    }

    private void OnClientNotification(ClientEstablishedData clientEstablishedData)
    {
      // IPAddress.Parse throws on a malformed address; the exception is published by
      // AcceptClientNotificationAsync.
      ClientInfo clientInfo = new ClientInfo
      {
        address = clientEstablishedData?.IfConfigPoolRemoteIP == null ? null : IPAddress.Parse(clientEstablishedData.IfConfigPoolRemoteIP),
        commonName = clientEstablishedData.CommonName,
        realAddress = clientEstablishedData?.UntrustedIP == null ? null : IPAddress.Parse(clientEstablishedData.UntrustedIP),
        realPort = clientEstablishedData.UntrustedPort,
        connectedSince = clientEstablishedData.EstablishedTime,
        VpnServerID = ID
      };
      OnClientConnect(clientInfo);
    }

    /// <summary>
    /// Fallback for notification types without a specific overload; they are only logged.
    /// </summary>
    private void OnClientNotification(ClientNotificationData clientNotificationData)
    {
      if (log.IsInfoEnabled)
      {
        try
        {
          log.Info($"Уведомление [{clientNotificationData}] игнорируется.");
        }
        catch { }
      }
    }

    private void OnClientNotification(ClientReauthData clientReauthData)
    {
      ConnectionEventsSupported = true;
      lock (syncObject)
      {
        openVpnConnectorWriter?.WriteLine($"client-auth-nt {clientReauthData.ClientId} {clientReauthData.KeyId}");
      }

      if (log.IsInfoEnabled)
      {
        try
        {
          log.InfoFormat("Vpn-серверу отправлено подтверждение для повторного согласования подключения клиента {0}:{1} (CID: {2})", clientReauthData.UntrustedIP, clientReauthData.UntrustedPort, clientReauthData.ClientId);
        }
        catch { }
      }

      // After acknowledging, the reauth is handled as an established connection, so ClientConnect
      // is raised again.
      OnClientNotification((ClientEstablishedData)clientReauthData);
    }

    private void OnClientNotification(ClientDisconnectData clientDisconnectData)
    {
      ConnectionEventsSupported = true;
      // Null-conditional defaults give zero counts and null addresses when fields are missing.
      ClientInfo clientInfo = new ClientInfo
      {
        address = clientDisconnectData?.IfConfigPoolRemoteIP == null ? null : IPAddress.Parse(clientDisconnectData.IfConfigPoolRemoteIP),
        commonName = clientDisconnectData?.CommonName,
        realAddress = clientDisconnectData?.UntrustedIP == null ? null : IPAddress.Parse(clientDisconnectData.UntrustedIP),
        realPort = clientDisconnectData?.UntrustedPort ?? 0,
        bytesSent = clientDisconnectData?.SentBytes ?? 0L,
        bytesReceived = clientDisconnectData?.ReceivedBytes ?? 0L,
        VpnServerID = ID
      };
      OnClientDisconnect(clientInfo);
    }

    private void OnClientConnect(ClientInfo clientInfo)
    {
      // Without a virtual address no event is raised, because subscribers get clientInfo keyed by
      // that address.
      if (clientInfo.address == null)
      {
        if (log.IsInfoEnabled)
        {
          try
          {
            log.InfoFormat("Событие отключения клиента {0}:{1} (vpn-ip: {2}) не вызывается.", clientInfo.realAddress, clientInfo.realPort, clientInfo.address);
          }
          catch { }
        }
      }
      else
      {
        // Асинхронный вызов события.
        EventHandler<ClientConnectionArgs> handler = ClientConnect;
        if (handler != null)
        {
          Task.Run(() =>
          {
            // Checked again inside the task, because disposal may happen before the task starts.
            if (!IsDisposed)
            {
              try
              {
                handler(this, new ClientConnectionArgs(clientInfo, configuration.VpnHostIP));
                clientConnectSubscriberExceptionHandler?.Reset();
                if (log.IsInfoEnabled)
                {
                  log.InfoFormat("Вызвано событие подключения (переподключения) клиента {0}:{1} (vpn-ip: {2})", clientInfo.realAddress, clientInfo.realPort, clientInfo.address);
                }
              }
              catch (Exception ex)
              {
                clientConnectSubscriberExceptionHandler?.HandleException(new ClientConnectionEventProcessingException("connect", $"{clientInfo.realAddress}:{clientInfo.realPort} (vpn-ip: {clientInfo.address})", ID, ex));
              }
            }
          });
        }
      }
    }

    private void OnClientDisconnect(ClientInfo clientInfo)
    {
      // Same rule as OnClientConnect: no virtual address, no event.
      if (clientInfo.address == null)
      {
        if (log.IsInfoEnabled)
        {
          try
          {
            log.InfoFormat("Событие отключения клиента {0}:{1} (vpn-ip: {2}) не вызывается.", clientInfo.realAddress, clientInfo.realPort, clientInfo.address);
          }
          catch { }
        }
      }
      else
      {
        // Асинхронный вызов события.
        EventHandler<ClientConnectionArgs> handler = ClientDisconnect;
        if (handler != null)
        {
          Task.Run(() =>
          {
            if (!IsDisposed)
            {
              try
              {
                handler(this, new ClientConnectionArgs(clientInfo, configuration.VpnHostIP));
                clientDisconnectSubscriberExceptionHandler?.Reset();
                if (log.IsInfoEnabled)
                {
                  try
                  {
                    log.InfoFormat("Вызвано событие отключения клиента {0}:{1} (vpn-ip: {2})", clientInfo.realAddress, clientInfo.realPort, clientInfo.address);
                  }
                  catch { }
                }
              }
              catch (Exception ex)
              {
                clientDisconnectSubscriberExceptionHandler?.HandleException(new ClientConnectionEventProcessingException("disconnect", $"{clientInfo.realAddress}:{clientInfo.realPort} (vpn-ip: {clientInfo.address})", ID, ex));
              }
            }
          });
        }
      }
    }

    private void OnOpenVpnManagerInstanceDisconnect()
    {
      // Called from DisconnectFromVpnServer with syncObject held; subscribers run synchronously
      // and their exceptions are swallowed.
      EventHandler<OpenVpnManagerInstanceDisconnectArgs> ss = OpenVpnManagerInstanceDisconnect;
      if (ss != null)
      {
        try
        {
          if (log.IsInfoEnabled)
          {
            try
            {
              log.Info($"Вызвано событие отключения экземпляра VPN-сервера {serviceInstanceConfiguration.ManagementIP}({serviceInstanceConfiguration.ManagementPort})");
            }
            catch { }
          }

          ss(this, new OpenVpnManagerInstanceDisconnectArgs(ID));
          clientConnectSubscriberExceptionHandler?.Reset();
        }
        catch { }
      }
    }

    /// <summary>
    /// Splits on spaces, dropping empty entries, and reorders tokens 0 to 4 as "t0, t2 t1 t4 t3"
    /// before DateTime.Parse. Fewer than five tokens makes string.Format throw; extra tokens are
    /// ignored.
    /// </summary>
    private DateTime ParseDateTimeString(string dateTimeAsString)
    {
      string[] arr = dateTimeAsString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      return DateTime.Parse(string.Format("{0}, {2} {1} {4} {3}", arr));
    }

    private async void ReadDataFromOpenVpnServiceAsync()
    {
      try
      {
        while (!IsDisposed)
        {
          // Waits out a reconnect in progress, then checks disposal so Dispose can release and end
          // the loop.
          restoreConnectionEvent?.Wait();
          if (IsDisposed)
            break;

          if (openVpnConnectorReader != null)
          {
            try
            {
              string buf = await openVpnConnectorReader.ReadLineAsync().ConfigureAwait(false);
              if (buf != null)
              {
                if (buf.StartsWith(CLIENT_NOTIFICATION_LINE_PREFIX))
                {
                  await AcceptClientNotificationAsync(buf).ConfigureAwait(false);
                }
                else
                {
                  lock (serviceResponse)
                  {
                    serviceResponse.Add(buf);
                  }
                }
              }
              else
              {
                // A null line means the server closed the stream. EndOfStreamException is an
                // IOException, so the catch below starts a reconnect.
                throw new EndOfStreamException();
              }
            }
            catch (ThreadAbortException)
            {
              break;
            }
            catch (IOException ex)
            {
              // When the reconnect fails, the error is published and the loop tries to read again.
              if (IsDisposed || RestoreConnection())
                continue;

              ExceptionManager.Publish(ex);
            }
            catch (ObjectDisposedException)
            {
            }
          }
          else
          {
            Thread.Sleep(100);
          }
        }
      }
      catch (ObjectDisposedException)
      {
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
    }

    /// <summary>
    /// Предпринимает попытку поднять связь с экземпляром сервера OpenVpn.
    /// </summary>
    private bool RestoreConnection()
    {
      // A non-signaled event means a reconnect is already running. True is returned at once, and
      // callers then block on the event until it finishes.
      if (!restoreConnectionEvent.Wait(0))
        return true;

      restoreConnectionEvent?.Reset();

      try
      {
        if (log.IsInfoEnabled)
          log.InfoFormat(LogMessages.Log_OpenVpnSeverReconnect);

        // Up to 50 attempts one second apart: --attempt runs 49 down to 0. After the 50th failure
        // attempt becomes -1, giving false. Disposal ends the loop early with true.
        int attempt = 50;
        while (--attempt >= 0 && !IsDisposed)
        {
          DisconnectFromVpnServer();
          try
          {
            ConnectToVpnServer(serviceInstanceConfiguration);
            break;
          }
          catch
          {
            Thread.Sleep(1000);
          }
        }

        if (attempt < 0)
        {
          if (log.IsInfoEnabled)
            log.InfoFormat(LogMessages.Log_OpenVpnSeverReconnectFailure, 50);

          return false;
        }
        else
        {
          if (!IsDisposed)
          {
            if (log.IsInfoEnabled)
              log.InfoFormat(LogMessages.Log_OpenVpnSeverReconnectSuccessfully);

            // After a successful reconnect the event stays reset for 15 more seconds, keeping
            // other users waiting before they reuse the connection.
            Thread.Sleep(15000);
          }
        }

        return true;
      }
      finally
      {
        // Set in finally, so waiting threads are released even if reconnecting throws.
        restoreConnectionEvent?.Set();
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Releases threads blocked on the event so they can see the disposal and exit their loops.
      restoreConnectionEvent?.Set();

      if (disposing)
      {
        DisconnectFromVpnServer();
      }

      plannedClients?.Clear();
      clientConnectSubscriberExceptionHandler?.Reset();
      clientDisconnectSubscriberExceptionHandler?.Reset();
      sendCommandToOpenVpnServerExceptionHandler?.Reset();

      restoreConnectionEvent?.Dispose();
      // Nulling the event makes later null-conditional Wait and Set calls do nothing instead of
      // touching a disposed object.
      restoreConnectionEvent = null;
    }

    #endregion Методы
  }
}
