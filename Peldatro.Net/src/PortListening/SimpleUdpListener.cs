/*
 * Receives UDP datagrams on the configured port and passes each one to an IUdpPacketRecipient,
 * together with the sender's endpoint and the receiving client. The constructor binds one
 * UdpClient per configured address, or one on all addresses when none are given. Each client
 * starts its own BeginReceive with itself as the async state. ReceiveCallback ends a receive,
 * re-arms the same client under InternalDisposeLockObject, and only then hands the packet over;
 * Dispose closes the clients under that same lock. Recipient failures go to a same-type exception
 * handler, which is created on the first packet and reset after each successful handoff.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Peldatro.Net.PortListening {

    using Log4net.Extensions;
    using log4net;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    /// <summary>
    /// Слушающий UDP-сообщения объект
    /// </summary>
    public class SimpleUdpListener : CheckDisposable {


        /// <summary>
        /// Конфигурация
        /// приёмника-прослушивателя порта
        /// </summary>
        protected IListenerConfiguration configuration;

        /// <summary>
        /// Holds one client per bound address; Dispose empties it and sets it to null.
        /// </summary>
        protected List<UdpClient> listeners;

        /// <summary>
        /// Принимающий сообщения объект
        /// </summary>
        protected IUdpPacketRecipient packetRecipient;

        /// <summary>
        /// Обработчик однотипных исключений,
        /// возникающих при попытке передачи
        /// пакета получателю пакетов
        /// </summary>
        protected SameTypeExceptionHandler sendPacketToRecipientExceptionHandler;

        /// <summary>
        /// Объект для синзронизации
        /// создания экземпляра класса-обработчика исключений 
        /// типа исключения отправки пакета получателю
        /// <see cref="SimpleUdpListener.sendPacketToRecipientExceptionHandler"/>
        /// </summary>
        protected object sendPacketToRecipientExceptionHandlerLockObject = new object();


        public SimpleUdpListener(IListenerConfiguration configuration, IUdpPacketRecipient packetRecipient) {

            // Any failure while binding disposes the partly built object, closing the clients
            // already bound, and is rethrown wrapped in ObjectCreatingException.
            try {
                this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
                this.packetRecipient = packetRecipient ?? throw new ArgumentNullException(nameof(packetRecipient));

                // Only ports 1 to 65535 are accepted. For example, 0, which would let the system
                // pick a port, and 70000 both throw.
                if ((configuration.ListeningPort <= 0) || (ushort.MaxValue < configuration.ListeningPort)) {
                    throw new ArgumentOutOfRangeExceptionWithRange(nameof(configuration.ListeningPort), configuration.ListeningPort, 1, ushort.MaxValue);
                }

                if (listeners == null) {
                    listeners = new List<UdpClient>();
                }

                // A null or empty address list falls back to a single client bound on all
                // addresses.
                if (0 < (configuration.ListeningIPAddresses?.Count() ?? 0)) {
                    foreach (var item in configuration.ListeningIPAddresses) {
                        // All clients share the port. A duplicate address would bind the same
                        // endpoint twice, which normally fails with SocketException and aborts
                        // construction.
                        listeners.Add(CreateListener(configuration, ReceiveCallback, item));
                    }
                } else {
                    listeners.Add(CreateListener(configuration, ReceiveCallback));
                }

            } catch (Exception e) {
                Dispose();
                throw new ObjectCreatingException(MethodBase.GetCurrentMethod().DeclaringType.Name, e);
            }
        }


        /// <summary>
        /// Создаёт экземпляр класса прослушивателя получаемых пакетов
        /// </summary>
        private UdpClient CreateListener(IListenerConfiguration configuration, AsyncCallback receiveCallback, IPAddress listeningIPAddress = null) {
            UdpClient listener;

            if (listeningIPAddress == null) {
                // The port-only constructor binds to any IPv4 address.
                listener = new UdpClient(configuration.ListeningPort);

                if (log.IsInfoEnabled) {
                    try {
                        log.InfoFormat(LogMessages.Log_AddUDPListener, configuration.ListeningPort);
                    } catch { /* just protection */ }
                }
            } else {
                listener = new UdpClient(new IPEndPoint(listeningIPAddress, configuration.ListeningPort));

                if (log.IsInfoEnabled) {
                    try {
                        log.InfoFormat(LogMessages.Log_AddUDPHostListener, configuration.ListeningPort, listeningIPAddress);
                    } catch { /* just protection */ }
                }
            }

            // The buffer size is only ever raised, never lowered. A configured 0 keeps the system
            // default, while a value above the current size replaces it.
            if (listener.Client.ReceiveBufferSize < configuration.ReceiveBufferSize) {
                listener.Client.ReceiveBufferSize = configuration.ReceiveBufferSize;
            }

            // Receiving starts before the client is returned or stored. The client itself is the
            // async state, which is how ReceiveCallback knows which socket completed.
            listener.BeginReceive(receiveCallback, listener);
            return listener;
        }


        /// <summary>
        /// Событие получения ассинхронного сообщения
        /// </summary>
        /// <method>
        /// <code>AcceptPacket</code>
        /// </method>
        private void ReceiveCallback(IAsyncResult asyncResult) {
            IPEndPoint remoteEndPoint = null;

            byte[] packet = null;
            UdpClient receiveListener = asyncResult.AsyncState as UdpClient;

            if (receiveListener != null) {

                try {
                    // After Dispose closes a client, its pending receive completes here with an
                    // exception. That is why publishing below is skipped once disposed.
                    packet = receiveListener.EndReceive(asyncResult, ref remoteEndPoint);

                } catch (ThreadAbortException) {
                    return;
                } catch (Exception e) {
                    if (!IsDisposed) {
                        try {
                            // remoteEndPoint may still be null here when EndReceive failed before
                            // filling it.
                            ExceptionManager.Publish(new AcceptProcessingException(receiveListener?.Client?.LocalEndPoint as IPEndPoint, remoteEndPoint, e));
                        } catch { /* just protection */ }
                    }
                }
            } else {
                receiveListener = null;
            }

            if (!IsDisposed) {
                lock (InternalDisposeLockObject) {
                    // The same client is re-armed even after a failed EndReceive, so one bad
                    // datagram does not stop reception. IsDisposed is rechecked inside the lock
                    // that Dispose holds while closing clients.
                    if (!IsDisposed && (receiveListener != null)) {
                        try {
                            receiveListener?.BeginReceive(ReceiveCallback, receiveListener);
                        } catch (ThreadAbortException) {
                            // сигнал уничтожения объекта
                        } catch (Exception exception) {
                            var fatalException = exception;
                            // A failure to re-arm is reported from a pool task, so the recipient's
                            // handler runs outside InternalDisposeLockObject. Without a new
                            // receive, this client gets no more packets.
                            Task.Run(() =>
                            {
                                FatalErrorRaise(fatalException);
                            });
                        }
                    }
                }

                if (packet != null) {
                    // The packet is handed over after the next receive is posted, so AcceptPacket
                    // can be called from several threads at once.
                    SendPacketToRecipient(receiveListener, remoteEndPoint, packet);
                }
            }
        }


        /// <summary>
        /// Оправляет полученное соединение на рассмотрение получателю
        /// </summary>
        /// <param name="packet">Принятый пакет UDB-данных</param>
        /// <param name="ipEndPoint">IP-адрес и порт отправителя запроса</param>
        /// <param name="listener">Экземпляр листенера</param>
        private void SendPacketToRecipient(UdpClient listener, IPEndPoint ipEndPoint, byte[] packet) {
            if (packetRecipient != null) {
                try {
                    // The handler is created on the first packet; once disposed, none is created.
                    CreateSendPacketToRecipientExceptionHandler();
                    if (log.IsDebugEnabled) {
                        try {
                            log.DebugFormat(LogMessages.Log_UdpRequestReceived, ipEndPoint, packet.Length);
                        } catch { /* just protection */ }
                    }

                    packetRecipient.AcceptPacket(ipEndPoint, packet, listener);

                    // Reset here and HandleException below run under the lock that Dispose uses
                    // for its own reset.
                    lock (InternalDisposeLockObject) {
                        sendPacketToRecipientExceptionHandler?.Reset();
                    }
                } catch (ThreadAbortException) {
                    return;
                } catch (Exception e) {
                    lock (InternalDisposeLockObject) {
                        if (!IsDisposed) {
                            sendPacketToRecipientExceptionHandler?.HandleException(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Выводит информацию о каком-то фатальном сбое
        /// </summary>
        private void FatalErrorRaise(Exception fatalException) {
            if (packetRecipient != null) {
                try {
                    // Failures in the recipient's own handler are published, and the publish is
                    // guarded, so nothing escapes to the pool task that called this method.
                    packetRecipient.OnListenerFatalErrorRaise(this, new ListenerFatalErrorRaiseEventArgs(fatalException));
                } catch (ThreadAbortException) {
                    return;
                } catch (Exception e) {
                    try {
                        ExceptionManager.Publish(new FatalErrorReportingException(MethodBase.GetCurrentMethod().DeclaringType.Name, e));
                    } catch { /* just protection */ }
                }
            }
        }


        /// <summary>
        /// Создать обработчик однотипных исключений,
        /// возникающих при попытке передать данные получателю
        /// </summary>
        protected virtual void CreateSendPacketToRecipientExceptionHandler() {
            // The unlocked null check avoids taking the lock on every packet. The second check
            // inside the lock keeps two racing callbacks from creating two handlers.
            if (!IsDisposed && (sendPacketToRecipientExceptionHandler == null)) {
                lock (sendPacketToRecipientExceptionHandlerLockObject) {

                    if (sendPacketToRecipientExceptionHandler == null) {
                        // The handler receives two things: a factory that wraps each exception
                        // with the listener name, and a formatter that builds a message from the
                        // listener name, the exception message and the sameTypeExceptionTotal it
                        // is given.
                        sendPacketToRecipientExceptionHandler = new SameTypeExceptionHandler(
                            exception => new SendPacketToRecipientException(configuration.ListenerName, exception),
                            (exceptionMessage, sameTypeExceptionTotal) => string.Format(LogMessages.Log_SendPacketToRecipientErrorsSequenceFixed, configuration.ListenerName, exceptionMessage, sameTypeExceptionTotal)
                        );
                    }
                }
            }
        }


        /// <summary>
        /// Освобождает управляемые и неуправляемые объекты
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            // The base is disposed first; the clients are then closed under
            // InternalDisposeLockObject, so ReceiveCallback cannot re-arm a client in between.
            base.Dispose(disposing);

            if (disposing) {
                lock (InternalDisposeLockObject) {
                    if (listeners != null) {
                        // Each Close is attempted even if an earlier one throws.
                        for (int i = 0; i < listeners.Count; ++i) {
                            try {
                                listeners[i].Close();
                            } catch {
                            }
                        }
                        listeners.Clear();
                    }

                    sendPacketToRecipientExceptionHandler?.Reset();
                }
            }
            // Both fields are cleared even when disposing is false.
            sendPacketToRecipientExceptionHandler = null;

            listeners = null;
        }


        #region Для логгирования работы класса

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
