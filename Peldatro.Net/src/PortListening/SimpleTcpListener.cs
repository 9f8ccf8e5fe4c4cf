/*
 * Accepts TCP connections on the configured port and passes each one to an
 * ITcpConnectionRecipient. Each finished accept lands in ReceiveCallback. That method ends the
 * accept, queues the next BeginAcceptTcpClient on a pool task under InternalDisposeLockObject, and
 * then hands the connection over on its own thread. After a successful handoff the same-type
 * exception handler is reset; a failed one is wrapped with the listener name and given to that
 * handler. If the next accept cannot be started, the recipient is told through FatalErrorRaise.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Peldatro.Net.PortListening {

	using log4net;
	using Log4net.Extensions;
	using Microsoft.ApplicationBlocks.ExceptionManagement;
    using VideoSource;

    /// <summary>
    /// Класс для прослушивания TCP-порта
    /// и дальнейшей передачи соединений-дескрипторов
    /// получателю сообщений, удовлетворяющему
    /// интерфейсу получателя соединений
    /// </summary>
    public class SimpleTcpListener : ListenerBase {

        #region свойства


        /// <summary>
        /// Принимающий сообщения объект
        /// </summary>
        protected readonly ITcpConnectionRecipient connectionRecipient;

        /// <summary>
        /// Конфигурация
        /// приёмника-прослушивателя порта
        /// </summary>
        protected IListenerConfiguration configuration;

        /// <summary>
        /// Обработчик однотипных исключений,
        /// возникающих при попытке передачи
        /// пакета получателю пакетов
        /// </summary>
        protected readonly SameTypeExceptionHandler sendPacketToRecipientExceptionHandler;

        #endregion


        /// <summary>
        /// The base gets the port and the first configured address, or null when the list is null
        /// or empty. A null configuration throws NullReferenceException in this base call, before
        /// the body runs.
        /// </summary>
        public SimpleTcpListener(IListenerConfiguration configuration, ITcpConnectionRecipient connectionRecipient)
            : base(configuration.ListeningPort, null, null, configuration.ListeningIPAddresses?.FirstOrDefault()) {
            this.configuration = configuration;
            this.connectionRecipient = connectionRecipient;
            sendPacketToRecipientExceptionHandler = new SameTypeExceptionHandler();
        }

        /// <summary>
        /// Обработчик события получения ассинхронного соединения
        /// </summary>
        protected override void ReceiveCallback(IAsyncResult result) {
            ReceiveState receiveState = null;

            TcpClient connection = null;
            IPEndPoint listenerEndPoint = null;

			// Once disposed, the callback neither ends this accept nor starts another, so the
			// accept loop stops here.
			if (!IsDisposed) {
				try {
					receiveState = (ReceiveState)result.AsyncState;
					connection = receiveState?.TcpListener?.EndAcceptTcpClient(result);

					listenerEndPoint = receiveState.TcpListener.LocalEndpoint as IPEndPoint;
				} catch (System.Threading.ThreadAbortException) { } catch (Exception ex) {
					// A failed accept is published with whatever is known, using an empty string
					// or 0 for missing parts. The loop is still re-armed below, because that step
					// does not depend on connection.
					ExceptionManager.Publish(new ClientAcceptEndException(
						connection?.Client?.RemoteEndPoint?.ToString() ?? "",
						receiveState?.Port ?? 0,
						receiveState?.Address?.ToString() ?? "", ex));
				}
			}

			if (!IsDisposed) {
				// The next accept is queued on a pool task, so it is posted without waiting for
				// the recipient to finish with this connection.
				Task.Run(() =>
				{
					lock (InternalDisposeLockObject) {
						// IsDisposed is checked again inside the lock, because disposal may have
						// happened while the task was queued.
						if (!IsDisposed && (receiveState != null)) {
							try {
								receiveState.TcpListener?.BeginAcceptTcpClient(ReceiveCallback, receiveState);
							} catch (System.Threading.ThreadAbortException) {
								return;
							} catch (Exception exception) {
								// If no new accept can be started, no further connections arrive,
								// so this is reported as fatal.
								FatalErrorRaise(exception);
							}
						}
					}
				});

				if (connection != null) {
					// The handoff runs on the callback thread and can overlap with the next accept
					// completing.
					AcceptConnection(connection, listenerEndPoint);
				}
			}
		}


		/// <summary>
		/// Оправляет полученное соединение на рассмотрение получателю
		/// </summary>
		/// <param name="connection">Соединение-дескриптор</param>
		/// <param name="listenerEndPoint">Локальный ip-адрес и номер порта прослушивателя</param>
		protected virtual void AcceptConnection(TcpClient connection, IPEndPoint listenerEndPoint) {
            if (connectionRecipient != null) {
                // Logging is guarded so that an exception while reading the remote endpoint, for
                // example from a closed socket, cannot stop the handoff.
                if (log.IsDebugEnabled) {
                    try {
                        log.DebugFormat(LogMessages.Log_TcpConnectionReceived, connection.Client.RemoteEndPoint as IPEndPoint);
                    } catch { /* just protection */ }
                }

				try
				{
                    connectionRecipient.AcceptConnection(connection, listenerEndPoint);

                    // Resetting after each success means the handler's state reflects only
                    // failures since the last successful handoff.
                    sendPacketToRecipientExceptionHandler?.Reset();
                }
                catch (System.Threading.ThreadAbortException) {
					return;
				}
				catch (Exception e)
				{
                    // The recipient's exception is wrapped with the listener name and not
                    // rethrown, so the accept loop goes on.
                    sendPacketToRecipientExceptionHandler?.HandleException(new AcceptConnectionByRecipientException(configuration.ListenerName, e));
                }
			}
        }


        /// <summary>
        /// Выводит информацию о каком-то фатальном сбое
        /// </summary>
        protected virtual void FatalErrorRaise(Exception fatalException) {
            if (connectionRecipient != null) {
                try {
                    // If the recipient's own handler throws, that failure is published, and the
                    // publish is guarded too, so nothing propagates to the accept task.
                    connectionRecipient.OnListenerFatalErrorRaise(this, new ListenerFatalErrorRaiseEventArgs(fatalException));
                } catch (System.Threading.ThreadAbortException) {
                    return;
                } catch (Exception e) {
                    try {
                        ExceptionManager.Publish(new FatalErrorReportingException(MethodBase.GetCurrentMethod().DeclaringType.Name, e));
                    } catch { /* just protection */ }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            if (disposing) {
                sendPacketToRecipientExceptionHandler?.Reset();
            }
        }


        #region Для логгирования работы класса

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
