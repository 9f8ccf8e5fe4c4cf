/*
 * Accepts incoming TCP connections on one or more local addresses and hands each accepted client
 * to a queue that the caller shares. The constructor makes one listener per address through
 * CreateListener. CreateListener starts the listener and begins an asynchronous accept, passing a
 * ReceiveState that holds the listener and its endpoint. ReceiveCallback finishes each accept,
 * enqueues the client, signals the optional event and then begins the next accept, so each
 * listener keeps one accept pending until disposal. Dispose stops the listeners in the list and
 * clears it.
 */
using System;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Peldatro.Net
{
    public class ListenerBase : CheckDisposable
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Supplied by the caller; accepted clients are enqueued here and the consumer takes them
        /// over. If it is null, clients are still accepted but not queued.
        /// </summary>
        protected ConcurrentQueue<TcpClient> connectionQueue;
        /// <summary>
        /// Optional; set after each enqueue so a consumer can wait on it instead of polling the
        /// queue.
        /// </summary>
        protected ManualResetEventSlim connectionEnqueued;
        protected List<TcpListener> listeners = new List<TcpListener>();

        /// <summary>	Receive state for port listening </summary>
        protected class ReceiveState
        {
            /// <summary>	Gets the TCP listener object (.NET Framework class). </summary>
            /// <value>	The TCP listener object. </value>
            public TcpListener TcpListener { get; private set; }

            /// <summary>	Gets a local endpoint information. </summary>
            /// <value>	Local endpoint information. </value>
            public IPEndPoint LocalEndpoint { get; private set; }

            /// <summary>	Gets a local IP-address. </summary>
            /// <value>	The local IP-address. </value>
            public IPAddress Address { get; private set; }

            /// <summary>	Gets the local port number. </summary>
            /// <value>	The local port number. </value>
			public int Port { get; private set; }

            /// <summary>	Initializes a new instance </summary>
            /// <param name="listener"> The listener. </param>
            public ReceiveState(TcpListener listener)
            {
                TcpListener = listener;

                if (TcpListener != null)
                {
                    // The endpoint is captured once so that error reports in ReceiveCallback can
                    // still name the port and address when the accept itself failed. With a null
                    // listener, Address and Port keep their defaults of null and 0.
                    LocalEndpoint = (IPEndPoint)listener.LocalEndpoint;
                }
                if (LocalEndpoint != null)
                {
                    Address = LocalEndpoint.Address;
                    Port = LocalEndpoint.Port;
                }
            }
        }

        public ListenerBase(int port, ConcurrentQueue<TcpClient> connectionQueue, ManualResetEventSlim connectionEnqueued = null, IPAddress hostIp = null)
        {
            this.connectionQueue = connectionQueue;
            this.connectionEnqueued = connectionEnqueued;

            // With no explicit host, a listener is made for every non-IPv6 address the host name
            // resolves to, and then one for loopback. For example, a machine with one LAN IPv4
            // address ends up with two listeners on the same port.
            if (hostIp == null)
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily != AddressFamily.InterNetworkV6)
                    {
                        try
                        {
                            // Each address is tried on its own: a failure is published and the
                            // loop goes on, so the instance can end with fewer listeners than
                            // addresses, or with none.
                            CreateListener(address, port);
                        }
                        catch (Exception e)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.PortListenerCreateException(port, address.ToString(), e));
                        }
                    }
                }
                try
                {
                    CreateListener(IPAddress.Loopback, port);
                }
                catch (Exception e)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.PortListenerCreateException(port, IPAddress.Loopback.ToString(), e));
                }
            }
            else
            {
                try
                {
                    CreateListener(hostIp, port);
                }
                catch (Exception e)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.PortListenerCreateException(port, hostIp.ToString(), e));
                }
            }
        }

        private void CreateListener(IPAddress host, int port)
        {
            // Create a TCP listener.
            TcpListener tcpListener = new TcpListener(host, port);

            // Start listening for client requests
            try
            {
                tcpListener.Start();
            }
            catch
            {
                // If Start fails, the underlying socket is closed and the exception rethrown, so
                // the constructor publishes it.
                try { tcpListener.Server.Close(); } catch { }
                throw;
            }

            // Accept the connection.  
            // BeginAcceptTcpClient() creates the accepted client.
            try
            {
                // Starts the accept chain that ReceiveCallback keeps going; the same ReceiveState
                // is passed to every later accept on this listener.
                tcpListener.BeginAcceptTcpClient(new AsyncCallback(ReceiveCallback), new ReceiveState(tcpListener));
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                try { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.ClientAcceptBeginException(((IPEndPoint)tcpListener.LocalEndpoint).Port, ((IPEndPoint)tcpListener.LocalEndpoint).Address.ToString(), e)); } catch { }
            }
            // The listener is added even when beginning the accept failed, so Dispose still stops
            // it.
            listeners.Add(tcpListener);

			if (log.IsInfoEnabled)
				try { log.InfoFormat(LogMessages.Log_AddTCPListener, port, host); } catch { }
        }

        protected virtual void ReceiveCallback(IAsyncResult result)
        {
            ReceiveState rs = null;
            TcpClient tcpClient = null;
            try
            {
                rs = result.AsyncState as ReceiveState;
                // Once disposed, EndAcceptTcpClient is skipped, because stopping the listener in
                // Dispose completes the pending accept and calls back here.
                if (!IsDisposed)
                {
                    tcpClient = rs?.TcpListener?.EndAcceptTcpClient(result);
                    if (tcpClient != null)
                    {
                        connectionQueue?.Enqueue(tcpClient);
                        connectionEnqueued?.Set();

						if (log.IsDebugEnabled)
							try { log.DebugFormat(LogMessages.Log_AddedRequestToQueue, tcpClient?.Client?.RemoteEndPoint, connectionQueue?.Count ?? 0); } catch { }
					}
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                try { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.ClientAcceptEndException(tcpClient?.Client?.RemoteEndPoint?.ToString() ?? "", rs?.Port ?? 0, rs?.Address?.ToString() ?? "", e)); } catch { }
            }
            // The next accept is begun outside the first try, so a failed accept or enqueue does
            // not stop accepting on this listener. The IsDisposed check ends the chain after
            // disposal.
            try
            {
                if (!IsDisposed)
                {
                    rs?.TcpListener?.BeginAcceptTcpClient(new AsyncCallback(ReceiveCallback), rs);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                try { Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.ClientAcceptBeginException(rs?.Port ?? 0, rs?.Address?.ToString() ?? "", e)); } catch { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                lock (InternalDisposeLockObject)
                {
                    if (listeners != null)
                    {
                        foreach (TcpListener tcpListener in listeners)
                        {
                            // A Stop error is ignored so that one failing listener does not leave
                            // the rest running.
                            try { tcpListener.Stop(); } catch { }
                        }
                        listeners.Clear();
                    }
                    listeners = null;
                }
            }
        }
    }
}
