/*
 * Wraps an accepted TcpClient as one client connection: the constructor takes its NetworkStream
 * and hands that same stream to a TcpClientReceiver and a TcpClientSender. IsConnectionLost is the
 * single switch that pushes a lost or restored state down to both and logs the change. Dispose
 * tears things down in the order receiver, sender, stream, client, under
 * InternalDisposeLockObject.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using log4net;


namespace Peldatro.Net
{
    /// <summary>
    /// Подключение клиента через TCP.
    /// </summary>
    public class TcpClientConnection : CheckDisposable, ITcpClientConnection
    {
        #region Поля/свойства

        /// <summary>
        /// Logger named after the declaring type, shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Protected so derived connections can reach the socket and the remote end point; Dispose
        /// sets tcpClient to null.
        /// </summary>
        protected TcpClient tcpClient;
        protected EndPoint clientEndPoint;
        private NetworkStream clientStream;

        /// <summary>
        /// Backing value for IsConnectionLost; it starts false.
        /// </summary>
        private bool isConnectionLost;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса TcpClientConnection.
        /// </summary>        
        /// <param name="tcpClient">Подключение клиента.</param>
        public TcpClientConnection(TcpClient tcpClient, int sendTimeoutMs = 0)
        {
            // Null is rejected before any socket property is touched.
            this.tcpClient = tcpClient ?? throw new ArgumentNullException(nameof(tcpClient));

            // Turns off Nagle's algorithm, so small writes go out without waiting to be coalesced.
            tcpClient.NoDelay = true;

            // Read once here; ClientEndPoint never rereads the socket, so it still answers after
            // Dispose.
            clientEndPoint = tcpClient.Client.RemoteEndPoint;

            clientStream = tcpClient.GetStream();

            // Receiver and Sender share this one stream, so closing the stream affects both.
            Receiver = new TcpClientReceiver(clientEndPoint, clientStream);
            // A timeout of zero or below falls back to 120000 ms; for example, 0 gives 120000 and
            // 5000 stays 5000.
            Sender = new TcpClientSender(clientEndPoint, clientStream, sendTimeoutMs > 0 ? sendTimeoutMs : 120000);

        }

        #endregion

        #region Свойства

        /// <summary>
        /// Процесс получения данных от клиента.
        /// </summary>
        public IClientReceiver Receiver { get; private set; }

        /// <summary>
        /// Процесс отправки данных клиенту.
        /// </summary>
        public IClientSender Sender { get; private set; }

        /// <summary>
        /// Получает адрес клиента.
        /// </summary>
        /// <returns>Конечная точка подключения клиента.</returns>
        public IPEndPoint ClientEndPoint
        {
            get
            {
                // Returns null if the remote end point is not an IPEndPoint.
                return clientEndPoint as IPEndPoint;
            }
        }

        public virtual bool IsConnectionLost
        {

            get
            {
                return isConnectionLost;
            }

            set
            {
                // Setting the same value again does nothing, so neither propagation nor the log
                // entry repeats.
                if (isConnectionLost != value)
                {
                    isConnectionLost = value;

                    // These null checks matter after Dispose, which clears Sender and Receiver.
                    if(Sender != null)
                    {
                        Sender.IsConnectionLost = isConnectionLost;
                    }

                    if (Receiver != null)
                    {
                        Receiver.IsConnectionLost = isConnectionLost;
                    }

                    if (value)
                    {
                        // Logging errors are swallowed, so changing the state never throws from
                        // here.
                        try
                        {
                            log.WarnFormat(LogMessages.Log_SetClientConnectionLost, ClientEndPoint);
                        }
                        catch { }
                    }
                    else
                    {
                        // Restoration is logged only at debug level, and only when that level is
                        // enabled.
                        if (log.IsDebugEnabled)
                        {
                            try
                            {
                                log.DebugFormat(LogMessages.Log_ClientConnectionRestored, ClientEndPoint);
                            }
                            catch { }
                        }

                        
                    }
                }
            }
        }

        #endregion

        #region Методы

        #region Protected

        protected override void Dispose(bool disposing)
        {
            // The base call runs before this cleanup.
            base.Dispose(disposing);

            // Each resource gets its own try/catch, so one failing Dispose does not skip the rest,
            // and each finally nulls the reference either way.
            lock (InternalDisposeLockObject)
            {
                try
                {
                    ((IDisposable)Receiver)?.Dispose();
                }
                catch(Exception ex)
                {
                }
                finally
                {
                    Receiver = null;
                }

                try
                {
                   ((IDisposable)Sender)?.Dispose();
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    Sender = null;
                }
                
                try
                {
                    clientStream?.Dispose();
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    clientStream = null;
                }

                try
                {
                    // The client is disposed last, after the stream taken from it and the receiver
                    // and sender built on that stream.
                    tcpClient.Dispose();
                }
                catch(Exception ex)
                {
                }
                finally
                {
                    tcpClient = null;
                }
            }          
        }

        #endregion

        #endregion

    }
}
