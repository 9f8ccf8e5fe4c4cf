/*
 * Writes serialized objects or raw byte arrays to one client's NetworkStream, either blocking or
 * asynchronously. Blocking writes rely on the stream's WriteTimeout, while asynchronous writes
 * enforce the same limit with a one-shot timer that cancels a token linked to the caller's, and a
 * timer-caused cancellation becomes TimeoutException. Failures are wrapped with the client
 * endpoint, and a disposed stream during an async write marks the connection lost so later sends
 * return without writing. The stream is disposed here only when this class obtained it from a
 * TcpClient.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Net
{
    public class TcpClientSender : CheckDisposable, IClientSender
    {
        private readonly NetworkStream stream;
        private readonly EndPoint clientEndPoint;
        /// <summary>
        /// True only when the TcpClient constructor fetched the stream, which makes this object
        /// responsible for disposing it.
        /// </summary>
        private readonly bool isStreamWasRequested;
        private Timer writeTimeoutTimer;
        /// <summary>
        /// Cancellation source of the asynchronous write in progress; the timer callback cancels it
        /// when the deadline passes.
        /// </summary>
        private CancellationTokenSource writeTimeoutCancellationTokenSource;
        /// <summary>
        /// Deadline of the asynchronous write in progress; MaxValue means none is running.
        /// </summary>
        private DateTime writeEndTime = DateTime.MaxValue;

        public IPEndPoint ClientEndPoint => clientEndPoint as IPEndPoint;

        public bool IsConnectionLost { get; set; }

        /// <summary>
        /// A non-positive timeout keeps the stream's existing WriteTimeout. The timer is created
        /// without a due time and is armed only by SendFromBufferAsync.
        /// </summary>
        public TcpClientSender(EndPoint clientEndPoint, NetworkStream stream, int sendTimeoutMs = 120 * 1000)
        {            
            this.clientEndPoint = clientEndPoint ?? throw new ArgumentNullException(nameof(clientEndPoint));
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            if(0 < sendTimeoutMs)
                stream.WriteTimeout = sendTimeoutMs;
            writeTimeoutTimer = new Timer(WriteTimeoutTimerCallBack);
        }

        /// <summary>
        /// A null client yields a null endpoint, so the other constructor throws
        /// ArgumentNullException.
        /// </summary>
        public TcpClientSender(TcpClient tcpClient, int sendTimeoutMs = 120 * 1000)
            : this(tcpClient?.Client?.RemoteEndPoint, tcpClient?.GetStream(), sendTimeoutMs)
        {
            isStreamWasRequested = true;
        }

        /// <summary>
        /// Runs when the timer expires: cancels the write once the deadline has passed, and
        /// otherwise re-arms for the remaining milliseconds. ObjectDisposedException is caught
        /// because the source may already be disposed by the time the callback runs.
        /// </summary>
        private void WriteTimeoutTimerCallBack(object state)
        {
            CancellationTokenSource cts = writeTimeoutCancellationTokenSource;
            if (!IsDisposed && cts != null && writeEndTime != DateTime.MaxValue)
            {
                try
                {
                    double ms = (writeEndTime - DateTime.Now).TotalMilliseconds;
                    if(ms <= 0)
                        cts.Cancel();
                    else
                        writeTimeoutTimer.Change((int)ms, Timeout.Infinite);
                }
                catch(ObjectDisposedException) { }
            }
        }

        /// <summary>
        /// Blocking write bounded by the stream's WriteTimeout; a contentLength of -1 sends the
        /// whole buffer, and any other non-negative value sends that many bytes from the start.
        /// After a lost connection it returns without writing.
        /// </summary>
        public void SendFromBuffer(byte[] buffer, int contentLength = -1)
        {
            this.CheckDisposed(true);
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            if (!IsConnectionLost)
            {
                try
                {
                    int count = contentLength > -1 ? contentLength : buffer.Length;
                    stream.Write(buffer, 0, count);
                }
                catch (ThreadAbortException) { throw; }
                catch(Exception ex)
                {
                    this.CheckDisposed(true);
                    string errCode = "";
                    // The socket error code is passed along as text; other failures carry an empty
                    // code.
                    if (ex is SocketException socketException)
                        errCode = socketException.SocketErrorCode.ToString();
                    throw new SendDataException(ClientEndPoint, ex, errCode);
                }
            }
        }

        public void Send<T>(T value) where T : IBufferObject
        {
            this.CheckDisposed(true);
            byte[] buffer = ValueToByteArray<T>(value);
            SendFromBuffer(buffer, -1);
        }

        /// <summary>
        /// NetworkStream applies WriteTimeout only to synchronous writes, so the deadline is stored
        /// and the timer armed before the write starts; clearing both after success keeps a late
        /// tick from cancelling anything.
        /// </summary>
        public async Task SendFromBufferAsync(byte[] buffer, int contentLength = -1, CancellationToken cancelToken = default)
        {
            this.CheckDisposed(true);
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            if (!IsConnectionLost)
            {
                try
                {
                    using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken))
                    {
                        writeTimeoutCancellationTokenSource = cts;
                        writeEndTime = DateTime.Now.AddMilliseconds(stream.WriteTimeout);
                        writeTimeoutTimer.Change(stream.WriteTimeout, Timeout.Infinite);
                        int count = contentLength > -1 ? contentLength : buffer.Length;
                        await stream.WriteAsync(buffer, 0, count, cts.Token).ConfigureAwait(false);
                        writeTimeoutCancellationTokenSource = null;
                        writeEndTime = DateTime.MaxValue;
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancellation requested by the caller propagates unchanged; otherwise the
                    // timer caused it, which is reported as TimeoutException unless the sender was
                    // disposed, in which case it is swallowed.
                    if (cancelToken.IsCancellationRequested)
                        throw;
                    if(!IsDisposed)
                        throw new TimeoutException(string.Format(Peldatro.Net.ErrorMessages.SendFromBufferTimeoutException,
                            ClientEndPoint, stream.WriteTimeout));
                }
                catch (ThreadAbortException) { }
                catch (ObjectDisposedException)
                {
                    // A disposed stream is treated as a dropped connection: nothing is thrown and
                    // later sends are skipped.
                    IsConnectionLost = true;
                }
                catch (Exception ex)
                {
                    if (!IsDisposed)
                    {
                        string errCode = "";
                        if (ex is SocketException socketException)
                            errCode = socketException.SocketErrorCode.ToString();
                        throw new SendDataException(ClientEndPoint, ex, errCode);
                    }
                }
            }
        }

        public async Task SendAsync<T>(T value, CancellationToken cancelToken = default) where T : IBufferObject
        {
            this.CheckDisposed(true);
            byte[] buffer = ValueToByteArray<T>(value);
            await SendFromBufferAsync(buffer, -1, cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Null values throw ArgumentNullException; serialization errors are wrapped with the
        /// endpoint.
        /// </summary>
        private byte[] ValueToByteArray<T>(T value) where T: IBufferObject
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            try
            {
                return value.ToByteArray();
            }
            catch(Exception ex)
            {
                throw new SendMessageProcessingException(ClientEndPoint, ex);
            }
        }

        /// <summary>
        /// Stops the timer, and disposes the stream only when this object owns it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            writeTimeoutTimer?.Dispose();
            if(isStreamWasRequested)
                stream?.Dispose();            
        }
    }
}
