/*
 * Runs one device discovery round over UDP on a single local interface. SendAsync gets a socket
 * bound to that interface through GetSocket, which retries while the port is busy or access is
 * denied, and through DoGetSocket, which subclasses extend with broadcast or multicast options. It
 * then sends the subclass's request bytes to the configured address and keeps receiving until the
 * token is cancelled. Each reply goes to the subclass's ParseSearchBuffer, and every non-null
 * result is collected and announced through DeviceFound. Errors are published through
 * ExceptionManager instead of thrown, so the caller gets back the devices gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;

namespace Peldatro.Camera.DeviceSearch
{
    public abstract class BaseSearchRequest : ISearchRequest
    {
        #region Constants and Fields

        protected readonly IDebugLog log = null;

        /// <summary>
        /// Сердия устройств под которые проводится поиск.
        /// </summary>
        protected readonly CamType deviceSeries = CamType.Unknown;

        private readonly DeviceSearchProtocol protocol = DeviceSearchProtocol.Unknown;

        /// <summary>
        /// Large enough for the biggest possible UDP datagram, so a single receive never truncates
        /// a reply.
        /// </summary>
        private const int MaxUdpSize = 65536;

        /// <summary>
        /// Supplies the destination address and send port, the local receive port and the optional
        /// socket receive buffer size.
        /// </summary>
        protected readonly SearchRequestParameters requestParams;

        #endregion

        protected BaseSearchRequest(CamType deviceSeries, DeviceSearchProtocol protocol, SearchRequestParameters requestParams)
        {
            this.deviceSeries = deviceSeries;
            this.protocol = protocol;
            this.requestParams = requestParams;

            log = DebugLogManager.GetLogger(GetType());
        }

        /// <summary>
        /// Асинхронно посылает запрос и ждет ответа от устройств заданной серии <see cref="deviceSeries"/> на указанном сетевом неинтерфейсе <param name="hostIP"></param>
        /// </summary>
        /// <param name="hostIP">IP-адрес сетевого неинтерфейса</param>
        /// <param name="cancelToken">Токен сигнализирующий об отмене посылк запроса</param>
        public async Task<IEnumerable<DeviceInfo>> SendAsync(IPAddress hostIP, CancellationToken cancelToken)
        {
            List<DeviceInfo> result = new List<DeviceInfo>();

            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.Log_BeginSearchOnAddress, deviceSeries, hostIP, protocol);

                using (Socket socket = GetSocket(hostIP, cancelToken))
                using (SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs())
                {
                    // Send a UDP datagram.
                    byte[] contentBytes = GetRequestContent();
                    socketArgs.SetBuffer(contentBytes, 0, contentBytes.Length);
                    // The request goes to requestParams.IP on SendPort, while replies arrive on
                    // the local ReceivePort the socket was bound to.
                    socketArgs.RemoteEndPoint = new IPEndPoint(requestParams.IP, requestParams.SendPort);

                    //NOTE: без этого таймаута при отмене операции будет присходить падение приложения c InvalidOperationException (UnhandledExceptionFilter)
                    await socket.SendToAsync(socketArgs, cancelToken).CompleteOnCancel(cancelToken).ConfigureAwait(false);

                    // One buffer is reused for every datagram. ParseSearchBuffer must copy
                    // whatever it keeps before returning, because the next receive overwrites it.
                    byte[] receiveBuffer = new byte[MaxUdpSize];

                    // Receiving stops only when the token is cancelled. The catches inside cover
                    // every exception type, so a bad reply or a failed receive is published and
                    // the loop goes on.
                    while (!cancelToken.IsCancellationRequested)
                    {
                        try
                        {
                            //NOTE: Почему-то вызывает странное поведение если не переустанавливать параметры сокета для приема каждый раз, когда
                            //      обрабатываются ранее полученные UDP-пакеты и взводится новая заявка на получение данных.
                            socketArgs.SetBuffer(receiveBuffer, 0, receiveBuffer.Length);

                            //NOTE: без этого таймаута при отмене операции будет присходить падение приложения c InvalidOperationException (UnhandledExceptionFilter)
                            await socket.ReceiveFromAsync(socketArgs, cancelToken).CompleteOnCancel(cancelToken).ConfigureAwait(false);
                            // Empty datagrams and replies that arrive after cancellation are
                            // dropped unparsed.
                            if ((socketArgs.BytesTransferred > 0) && !cancelToken.IsCancellationRequested)
                            {
                                DeviceInfo deviceInfo = ParseSearchBuffer(receiveBuffer, 0, socketArgs.BytesTransferred, socketArgs.RemoteEndPoint as IPEndPoint);
                                if (deviceInfo != null)
                                {
                                    if (log.IsVerboseEnabled)
                                        log.VerboseFormat("<<== [{0}] {1}", deviceInfo.IPAddress, deviceInfo);

                                    result.Add(deviceInfo);
                                    // Handlers run inline on this loop, so a slow handler delays
                                    // the next receive.
                                    InvokeDeviceFound(deviceInfo, cancelToken);
                                }
                            }
                        }
                        catch (SocketException ex)
                        {
                            ExceptionManager.Publish(
                                new DeviceSearchReadResponseException(deviceSeries, hostIP, protocol, ex.ErrorCode, ex));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(
                                new DeviceSearchProcessResponseException(deviceSeries, hostIP, protocol, ex));
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //==> задача отменена
            }
            catch (Exception ex)
            {
                // Failures outside the receive loop, such as socket creation or the send, end the
                // search. They are published and the list is returned as it stands.
                ExceptionManager.Publish(
                    new DevicesSeriesOnNetworkInterfacesFindException(deviceSeries, hostIP, protocol, ex));
            }
            finally
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.Log_EndSearchOnAddress, deviceSeries, hostIP, protocol);
            }

            return result;
        }

        public event EventHandler<DeviceFoundEventArgs> DeviceFound;

        /// <summary>
        /// Calls each subscriber on its own from a snapshot of the invocation list. One handler
        /// throwing does not stop the others or the search; its exception is published as
        /// GeneralEventProcessingException.
        /// </summary>
        private void InvokeDeviceFound(DeviceInfo deviceInfo, CancellationToken cancelToken)
        {
            if (DeviceFound != null)
            {
                var invocationList = DeviceFound.GetInvocationList();

                foreach (EventHandler<DeviceFoundEventArgs> handler in invocationList)
                {
                    try
                    {
                        handler(this, new DeviceFoundEventArgs(deviceInfo, cancelToken));
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException("DeviceFound", this, ex));
                    }
                }
            }
        }

        protected abstract byte[] GetRequestContent();

        /// <summary>
        /// A null result makes SendAsync skip the datagram.
        /// </summary>
        protected abstract DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint);

        /// <summary>
        /// Retries socket creation until it succeeds or the token is cancelled. Error 10013 (access
        /// denied) or 10048 (address in use) waits 100 ms and tries again; any other socket error
        /// is thrown.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        private Socket GetSocket(IPAddress hostIP, CancellationToken cancelToken)
        {
            Socket result = null;

            while (true)
            {
                Socket sock = null;
                try
                {
                    // Cancellation surfaces here as OperationCanceledException, which SendAsync
                    // treats as a normal end of the search.
                    cancelToken.ThrowIfCancellationRequested();
                    sock = DoGetSocket(hostIP);
                    result = sock;
                    break;
                }
                catch (SocketException ex)
                {
                    if (sock != null)
                    {
                        sock.Dispose();
                        sock = null;
                    }

                    if (ex.ErrorCode.In(10013, 10048)) //==> An attempt was made to access a socket in a way forbidden by its access permissions. | Only one usage of each socket address (protocol/network address/port) is normally permitted.
                    {
                        // WaitOne returns early if the token is cancelled, and the next pass then
                        // throws.
                        cancelToken.WaitHandle.WaitOne(100);
                    }
                    else
                        throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an IPv4 UDP socket bound to hostIP and ReceivePort. On any failure the socket is
        /// disposed before the exception is rethrown, so the caller only ever receives a fully set
        /// up socket.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        protected virtual Socket DoGetSocket(IPAddress hostIP)
        {
            Socket result = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                // A size of zero or less leaves the system default in place.
                if (requestParams.SocketReceiveBufferSize > 0)
                    result.ReceiveBufferSize = requestParams.SocketReceiveBufferSize;

                // ReuseAddress must be set before Bind to take effect. It lets this socket bind a
                // ReceivePort that another socket using the option already holds.
                result.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                result.Bind(new IPEndPoint(hostIP, requestParams.ReceivePort));
            }
            catch
            {
                result.Dispose();
                throw;
            }
            return result;
        }
    }
}
