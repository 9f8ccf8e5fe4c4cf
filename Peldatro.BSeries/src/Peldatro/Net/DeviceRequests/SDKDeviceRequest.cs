/*
 * Sends SDK command packets over an SDKDeviceConnection and collects the device's reply packets.
 * DoRun subscribes to connection events, starts a connection run and enqueues the command, then
 * waits on the shared request state until the reply is complete, the token is cancelled or the
 * total timeout elapses. The event handlers ignore events from other runs, enqueue the command
 * again after a Running status if it was not sent, and gather reply packets that carry the same
 * command code until IsLastPacket reports the end. All of this state is read and written under
 * DisposeLockObject. Static helpers send one command, fetch the logon server info, or upload an
 * update file in chunks through the same run, event and cancel sequence.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;

namespace Peldatro.Net.DeviceRequests
{
    public partial class SDKDeviceRequest : SharedDeviceRequest
    {
        public SDKDeviceConnection Connection { get; private set; }

        /// <summary>
        /// The packet that is sent. Its Header.nCommand is compared with each incoming packet, so
        /// only replies with the same command code are collected.
        /// </summary>
        public SDKPacket Command { get; private set; }

        /// <summary>
        /// Narrows the base parameters to the SDKDeviceRequestParams type that the constructor
        /// requires.
        /// </summary>
        public new SDKDeviceRequestParams RequestParams
        {
            get { return (SDKDeviceRequestParams)base.RequestParams; }
        }

        /// <summary>
        /// Blocks on the async run. The result is false only when the token was cancelled. Because
        /// of GetAwaiter().GetResult(), exceptions from DoRunAsync, such as an auth error set on
        /// RequestCompleted, surface here unwrapped rather than as an AggregateException.
        /// </summary>
        protected override bool DoRun(DeviceRequestState requestState, CancellationToken token)
        {
            DoRunAsync(requestState, token).GetAwaiter().GetResult();
            return !token.IsCancellationRequested;
        }

        private async Task DoRunAsync(DeviceRequestState requestState, CancellationToken token)
        {
            // The state always comes from CreateRequestState, so it is an SDKDeviceRequestState.
            SDKDeviceRequestState state = (SDKDeviceRequestState)requestState;

            SDKPacketSequence Response;

            // Subscribing, running and the first enqueue all happen under the lock that the
            // handlers also take. A handler on another thread therefore cannot see RunConnectionID
            // or IsCommandSent while they are half set.
            lock (state.DisposeLockObject)
            {
                Connection.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;

                // The returned id tags events from this run. The handlers drop any event whose
                // RequestID differs from it.
                state.RunConnectionID = Connection.Run();

                // If the enqueue fails, IsCommandSent stays false and the Running status handler
                // tries to send the command again.
                state.IsCommandSent = Connection.EnqueueOutgoingPacket(state.RunConnectionID, Command);

                // A command that expects no reply counts as complete once it has been enqueued.
                if (state.IsCommandSent && !RequestParams.WaitForResponse)
                {
                    state.RequestCompleted.SetResult(true);
                }
            }

            Response = null;

            try
            {
                // Ends on completion, on cancellation or when TotalTimeout elapses.
                await state.RequestCompleted.Task.CompleteOnCancel(token, RequestParams.TotalTimeout).ConfigureAwait(false);

                if (token.IsCancellationRequested)
                {
                    return;
                }
            }
            finally
            {
                // This runs on every exit path. It cancels the run, unsubscribes, and takes the
                // collected packets before resetting the state, so the same state object starts
                // clean for the next run.
                lock (state.DisposeLockObject)
                {
                    Connection.Cancel(state.RunConnectionID);

                    Connection.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;

                    state.RunConnectionID = 0;

                    state.IsCommandSent = false;

                    Response = state.Response;

                    state.Response = new SDKPacketSequence();

                    // A completed TaskCompletionSource cannot be reset, so each run needs a new
                    // one.
                    state.RequestCompleted = new TaskCompletionSource<bool>();
                }
            }

            // When nothing was collected, for example with a command that expects no reply or a
            // wait that ended empty, no running, data or completing notifications are raised.
            if (Response.Count > 0)
            {
                // These notifications run after the lock is released, so subscribers do not run
                // while holding DisposeLockObject.
                OnInnerRequestRunning(state);

                OnDataReceived(state, Response);

                OnInnerRequestCompleting(state);
            }
        }

        /// <summary>
        /// This is called after the packet has been added, so DataLength includes it. Example: with
        /// ResponseExpectedSize 1200 and packets of 512, 512 and 176 bytes, the first two give
        /// DataLength 512 and then 1024, which is below 1200. The 176-byte packet is last because
        /// its length is not 512. With ResponseExpectedSize 1024, the second 512-byte packet
        /// already ends the reply.
        /// </summary>
        protected virtual bool IsLastPacket(SDKPacket packet, SDKDeviceRequestState state)
        {
            return (packet.Data.Length != 512) ||
                   (RequestParams.ResponseExpectedSize == 0) ||
                   (state.Response.DataLength >= RequestParams.ResponseExpectedSize);
        }

        /// <summary>
        /// Any event that is not a status change is cast to DataReceivedEventArgs.
        /// </summary>
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            if (e is InnerRequestStatusChangedEventArgs)
            {
                InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
            }
            else // DataReceivedEventArgs
            {
                DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }

        private void InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Other statuses are ignored.
            if ((e.Status == InnerRequestStatus.Running) ||
                (e.Status == InnerRequestStatus.Completed))
            {
                SDKDeviceRequestState state = GetRequestState() as SDKDeviceRequestState;

                if (state == null)
                {
                    return;
                }

                lock (state.DisposeLockObject)
                {
                    // Drops events for a disposed state or for a run other than the current one.
                    if ((state.IsDisposed) ||
                        (state.RunConnectionID != e.RequestID))
                    {
                        return;
                    }
                    
                    // Once the request is complete, later events are ignored. Calling SetResult or
                    // SetException again on a finished TaskCompletionSource would throw
                    // InvalidOperationException.
                    if (state.IsRequestCompleted)
                    {
                        return;
                    }

                    // An auth failure ends the wait, and DoRun rethrows it.
                    if ((e.Status == InnerRequestStatus.Completed) &&
                        (e.CompletionStatus == RequestCompletionStatus.Error) && 
                        (e.Error is RequestAuthErrorException))
                    {
                        state.RequestCompleted.SetException(e.Error);
                    }
                    else if (e.Status == InnerRequestStatus.Completed)
                    {
                        // Any other completion discards the partial reply and marks the command as
                        // unsent. A later Running status for this run then sends the command again
                        // and the reply is collected afresh.
                        state.IsCommandSent = false;

                        state.Response = new SDKPacketSequence();
                    }
                    else
                    {
                        // The command is sent here when the first enqueue failed or when a
                        // Completed status has reset IsCommandSent.
                        if (!state.IsCommandSent)
                        {
                            state.IsCommandSent = Connection.EnqueueOutgoingPacket(state.RunConnectionID, Command);
                        }

                        if (state.IsCommandSent)
                        {
                            if (!RequestParams.WaitForResponse)
                            {
                                state.RequestCompleted.SetResult(true);
                            }
                        }
                    }
                }
            }
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // Requests that expect no reply ignore all incoming data.
            if (!RequestParams.WaitForResponse)
            {
                return;
            }

            SDKPacket packet = (SDKPacket)e.Data;

            if (packet.Header.nCommand == Command.Header.nCommand)
            {
                SDKDeviceRequestState state = GetRequestState() as SDKDeviceRequestState;

                if (state == null)
                {
                    return;
                }

                lock (state.DisposeLockObject)
                {
                    if ((state.IsDisposed) ||
                        (state.RunConnectionID != e.RequestID))
                    {
                        return;
                    }

                    if (state.IsRequestCompleted)
                    {
                        return;
                    }

                    // Packets that arrive before the command has been sent, or re-sent, are not
                    // part of its reply.
                    if (!state.IsCommandSent)
                    {
                        return;
                    }

                    state.Response.Add(packet);
                    
                    if (IsLastPacket(packet, state))
                    {
                        state.RequestCompleted.SetResult(true);
                    }
                }
            }
        }

        /// <summary>
        /// Отправляет команду через подключение и ожидает ответ устройства.
        /// </summary>
        /// <param name="ct">Токен отмены операции.</param>
        /// <returns>Пакеты ответа (пусто, если ответ не ожидается).</returns>
        public virtual async Task<SDKPacketSequence> SendCommandAsync(CancellationToken ct = default(CancellationToken))
        {
            // Runs this request through the base Run and listens to this request's own events, not
            // the connection's. The handler reads runID under the same lock that wraps the Run
            // call. Events raised on another thread while Run is in progress are therefore checked
            // against the assigned id.
            object lockObject = new object();
            int runID = 0;
            var result = new TaskCompletionSource<SDKPacketSequence>();

            EventHandler<RequestEventArgs> handler = (sender, e) =>
            {
                lock (lockObject)
                {
                    if (e.RequestID != runID)
                    {
                        return;
                    }
                }

                // The data event raised by DoRunAsync carries the whole collected
                // SDKPacketSequence. The first outcome wins, and the Try calls turn any later
                // status into a no-op.
                if (e is DataReceivedEventArgs dataArgs && dataArgs.Data is SDKPacketSequence sequence)
                {
                    result.TrySetResult(sequence);
                }
                else if (e is InnerRequestStatusChangedEventArgs statusArgs && statusArgs.Status == InnerRequestStatus.Completed)
                {
                    if (statusArgs.CompletionStatus == RequestCompletionStatus.Error)
                    {
                        result.TrySetException(statusArgs.Error);
                    }
                    else if (statusArgs.CompletionStatus == RequestCompletionStatus.Cancel)
                    {
                        result.TrySetCanceled();
                    }
                    else
                    {
                        // A successful completion with no data event yields an empty sequence, for
                        // example for a command that expects no reply.
                        result.TrySetResult(new SDKPacketSequence());
                    }
                }
            };

            // The handler is subscribed before Run, so events from the start of the run are not
            // missed.
            InnerRequestStatusChangedOrDataReceived += handler;
            try
            {
                lock (lockObject)
                {
                    runID = Run();
                }

                // Cancelling the token cancels the awaited task. The registration is released when
                // the wait ends.
                using (ct.Register(() => result.TrySetCanceled()))
                {
                    return await result.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                // The run is cancelled on every exit, including success, before the handler is
                // removed.
                Cancel(runID);
                InnerRequestStatusChangedOrDataReceived -= handler;
            }
        }

        /// <summary>
        /// Builds a one-off request and uses default parameters when none are given.
        /// </summary>
        public static Task<SDKPacketSequence> SendCommandAsync(
            SDKDeviceConnection connection, 
            SDKPacket command, 
            SDKDeviceRequestParams requestParams = null,
            CancellationToken ct = default(CancellationToken))
        {
            return new SDKDeviceRequest(connection, 
                                        command, 
                                        requestParams ?? new SDKDeviceRequestParams()).SendCommandAsync(ct);
        }

        /// <summary>
        /// Starts a connection run and waits up to 10 seconds for connection.LogonServerInfo to
        /// become non-null. The property is checked once after Run and again on each status event.
        /// It returns null on cancellation and throws when an auth or SDK response-code error
        /// arrives. It throws InvalidOperationException if the wait ends without cancellation and
        /// no info was captured.
        /// </summary>
        public static async Task<SDKPacket> GetLogonServerInfoAsync(
            SDKDeviceConnection connection,
            CancellationToken ct = default(CancellationToken))
        {
            TimeSpan timeout = TimeSpan.FromSeconds(10);

            object lockObject = new object();
            TaskCompletionSource<bool> requestCompleted = null;
            SDKPacket logonServerInfo = null;

            int runConnectionID = 0;

            EventHandler<RequestEventArgs> statusChangedHandler = (sender, e) =>
            {
                if (e is InnerRequestStatusChangedEventArgs)
                {
                    lock (lockObject)
                    {
                        // After the finally block sets requestCompleted to null, late events are
                        // ignored.
                        if (requestCompleted == null)
                        {
                            return;
                        }

                        if (logonServerInfo != null)
                        {
                            return;
                        }

                        logonServerInfo = connection.LogonServerInfo;

                        if (logonServerInfo != null)
                        {
                            requestCompleted.SetResult(true);

                            return;
                        }

                        InnerRequestStatusChangedEventArgs iArgs = (InnerRequestStatusChangedEventArgs)e;

                        // Only auth and response-code errors end the wait early. Other errors
                        // leave the wait running until the info appears or the timeout passes.
                        if ((iArgs.Status == InnerRequestStatus.Completed) &&
                            (iArgs.CompletionStatus == RequestCompletionStatus.Error))
                        {
                            if ((iArgs.Error is RequestAuthErrorException) ||
                                (iArgs.Error is Peldatro.BSeries.SDKResponseCodeException))
                            {
                                requestCompleted.TrySetException(iArgs.Error);
                            }
                        }
                    }
                }
            };
            
            try
            {
                requestCompleted = new TaskCompletionSource<bool>();

                connection.InnerRequestStatusChangedOrDataReceived += statusChangedHandler;

                runConnectionID = connection.Run();

                // The info may already be present before any status event arrives, so it is
                // checked here under the lock. TrySetResult is used because the handler may have
                // completed the wait first.
                lock (lockObject)
                {
                    if (logonServerInfo == null)
                    {
                        logonServerInfo = connection.LogonServerInfo;
                    }

                    if (logonServerInfo != null)
                    {
                        requestCompleted.TrySetResult(true);
                    }
                }
                
                await requestCompleted.Task.CompleteOnCancel(ct, timeout).ConfigureAwait(false);

                if (ct.IsCancellationRequested)
                {
                    return null;
                }
            }
            finally
            {
                lock (lockObject)
                {
                    // Setting requestCompleted to null under the lock stops the handler from
                    // touching it during teardown.
                    requestCompleted = null;

                    connection.Cancel(runConnectionID);

                    connection.InnerRequestStatusChangedOrDataReceived -= statusChangedHandler;
                }
            }

            if (logonServerInfo == null)
            {
                throw new InvalidOperationException();
            }

            return logonServerInfo;
        }

        /// <summary>
        /// Uploads a file in three stages. First a header packet carries the file name and size,
        /// then data packets of at most 1024 bytes each carry a sequence number and offset, and
        /// last a finish packet carries the update type and packet count. Each packet's send is
        /// awaited before the next one is queued. Progress is reported as a percentage, and any
        /// handler error stops the upload.
        /// </summary>
        public static async Task UpdateFileAsync(
            SDKDeviceConnection connection, 
            Peldatro.BSeries.SDK.Definitions.UPDATE_TYPE updateType, 
            string filePath, 
            IProgress<int> progress,
            CancellationToken ct = default(CancellationToken))
        {
            TimeSpan timeout = TimeSpan.FromSeconds(10);

            object lockObject = new object();
            SDKPacket packet = null;
            Task packetSent = null;
            // dataTransferStarted completes once the header packet has been enqueued, either right
            // after Run or on a later Running status.
            TaskCompletionSource<bool> dataTransferStarted = new TaskCompletionSource<bool>();
            TaskCompletionSource<bool> 
                eventHandlerError = new TaskCompletionSource<bool>();

            int runConnectionID = 0;

            EventHandler<RequestEventArgs> statusChangedHandler = (sender, e) =>
            {
                if (e is InnerRequestStatusChangedEventArgs)
                {
                    InnerRequestStatusChangedEventArgs iArgs = (InnerRequestStatusChangedEventArgs)e;

                    lock (lockObject)
                    {
                        if (e.RequestID != runConnectionID)
                        {
                            return;
                        }
                        
                        // Once the token is cancelled or the first error is recorded, the handler
                        // does nothing more.
                        if ((ct.IsCancellationRequested) ||
                            (eventHandlerError.Task.IsFaulted))
                        {
                            return;
                        }

                        if (iArgs.Status == InnerRequestStatus.Running)
                        {
                            // If the header enqueue after Run returned null, it is retried here.
                            // Because packet only changes after the header wait, it still holds
                            // the header packet at this point.
                            if (!dataTransferStarted.Task.IsCompleted)
                            {
                                packetSent = connection.EnqueueAndSendOutgoingPacketAsync(runConnectionID, packet, ct);

                                if (packetSent != null)
                                {
                                    dataTransferStarted.SetResult(true);
                                }
                                else
                                {
                                    eventHandlerError.TrySetException(new InvalidOperationException());
                                }
                            }
                        }
                        else if (iArgs.Status == InnerRequestStatus.Completed)
                        {
                            if ((iArgs.CompletionStatus == RequestCompletionStatus.Error))
                            {
                                if (iArgs.Error is RequestAuthErrorException)
                                {
                                    eventHandlerError.TrySetException(iArgs.Error);
                                }
                                else
                                {
                                    // Non-auth errors before the transfer starts are ignored, so a
                                    // later Running status can retry the header. After the
                                    // transfer has started, they abort the upload.
                                    if (dataTransferStarted.Task.IsCompleted)
                                    {
                                        eventHandlerError.TrySetException(iArgs.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            };

            try
            {
                using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    long fileSize = stream.Length;

                    // The header payload is the file name with a "C:\" prefix, as ASCII.
                    // Array.Resize then adds one zero byte. Example: "fw.bin" becomes "C:\fw.bin",
                    // which is 9 bytes, and the payload is 10 bytes.
                    byte[] bufferUpdate = System.Text.Encoding.ASCII.GetBytes(@"C:\" + Path.GetFileName(filePath));

                    Array.Resize(ref bufferUpdate, bufferUpdate.Length + 1);

                    packet = new SDKPacket(new COMM_HEAD(HHNET_CMD_TYPE.HHNET_UPDATE_FILE,
                                                         0,
                                                         3,
                                                         (int)fileSize,
                                                         (uint)bufferUpdate.Length), bufferUpdate);

                    // The handler is subscribed before Run, so the first Running status is not
                    // missed.
                    connection.InnerRequestStatusChangedOrDataReceived += statusChangedHandler;

                    runConnectionID = connection.Run();

                    // The first attempt is made under the lock, so the handler cannot enqueue the
                    // header at the same time.
                    lock (lockObject)
                    {
                        packetSent = connection.EnqueueAndSendOutgoingPacketAsync(runConnectionID, packet, ct);

                        if (packetSent != null)
                        {
                            dataTransferStarted.SetResult(true);
                        }
                    }

                    // Waits for either the header enqueue, bounded by 10 seconds, or a handler
                    // error. Awaiting the winner rethrows any error it holds.
                    Task taskAny = await Task.WhenAny(
                        dataTransferStarted.Task.CompleteOnCancel(ct, timeout), 
                        eventHandlerError.Task)
                        .ConfigureAwait(false);

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    await taskAny.ConfigureAwait(false);

                    // The local function captures the packetSent variable, so each call waits on
                    // the packet assigned most recently. A null packetSent becomes a task that
                    // never completes, so only a handler error or cancellation ends that wait. If
                    // the send itself was cancelled without the token, it waits for the handler's
                    // error and throws that instead.
                    async Task WaitForPacketSent()
                    {
                        if (packetSent == null)
                        {
                            packetSent = new TaskCompletionSource<bool>().Task;
                        }

                        Task completedTask = await Task.WhenAny(packetSent, eventHandlerError.Task.CompleteOnCancel(ct)).ConfigureAwait(false);

                        if (ct.IsCancellationRequested)
                        {
                            return;
                        }

                        if ((completedTask == packetSent) && packetSent.IsCanceled)
                        {
                            await eventHandlerError.Task.CompleteOnCancel(ct).ConfigureAwait(false);
                        }
                        else
                        {
                            await completedTask.ConfigureAwait(false);
                        }
                    }

                    await WaitForPacketSent().ConfigureAwait(false);
                    
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // Example: a 2500-byte file goes out as packets #1 (1024 bytes, offset 0), #2
                    // (1024 bytes, offset 1024) and #3 (452 bytes, offset 2048), with progress
                    // reported as 40, 81 and then 100. An empty file still sends one zero-length
                    // packet #1 and reports 100.
                    long remainingFileSize = fileSize;

                    int filePosition = 0;
                    int packetCount = 0;

                    do
                    {
                        // Each chunk is at most 1024 bytes, and the last chunk holds whatever
                        // remains.
                        int bufferSize = (int)Math.Min(remainingFileSize, 1024L);

                        byte[] buffer = new byte[bufferSize];
                        stream.Read(buffer, 0, buffer.Length);

                        // Data packets are numbered from 1. packetCount ends as the number of data
                        // packets sent.
                        packet = new SDKPacket(new COMM_HEAD(HHNET_CMD_TYPE.HDV5_U_RSC_DATA,
                                                             ++packetCount,
                                                             3,
                                                             filePosition,
                                                             (uint)bufferSize), buffer);

                        packetSent = connection.EnqueueAndSendOutgoingPacketAsync(runConnectionID, packet, ct);

                        await WaitForPacketSent().ConfigureAwait(false);
                        
                        if (ct.IsCancellationRequested)
                        {
                            return;
                        }

                        filePosition += bufferSize;
                        remainingFileSize -= bufferSize;

                        // Multiplying by 100L keeps the percentage arithmetic in long, so large
                        // files do not overflow int.
                        progress.Report(fileSize > 0 ? (int)((filePosition * 100L) / fileSize) : 100);

                        // After every 8th data packet, the upload pauses 40 ms, cancellable by the
                        // token.
                        if ((packetCount % 8) == 0)
                        {
                            await Task.Delay(40, ct).CompleteOnCancel().ConfigureAwait(false);

                            if (ct.IsCancellationRequested)
                            {
                                return;
                            }
                        }
                    } while (remainingFileSize > 0);

                    // send finish packet
                    byte[] fileLength = BitConverter.GetBytes(packetCount);
                    // The finish packet puts 65535 where data packets put the sequence number and
                    // the update type where they put the offset. Its payload is packetCount as 4
                    // bytes, which is 3 for the 2500-byte example.
                    packet = new SDKPacket(new COMM_HEAD(HHNET_CMD_TYPE.HHNET_UPDATE_FILE,
                                                         65535,
                                                         3,
                                                         (int)updateType,
                                                         (uint)fileLength.Length), fileLength);

                    packetSent = connection.EnqueueAndSendOutgoingPacketAsync(runConnectionID, packet, ct);

                    await WaitForPacketSent().ConfigureAwait(false);
                    
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }
            finally
            {
                // Runs on every exit path: it cancels the run and unsubscribes the handler.
                lock (lockObject)
                {
                    connection.Cancel(runConnectionID);

                    runConnectionID = 0;

                    connection.InnerRequestStatusChangedOrDataReceived -= statusChangedHandler;
                }
            }
        }

        /// <summary>
        /// Creates the state object for each run, which is why the casts to SDKDeviceRequestState
        /// in this class match.
        /// </summary>
        protected override DeviceRequestState CreateRequestState(int requestID)
        {
            return new SDKDeviceRequestState(requestID);
        }

        protected SDKDeviceRequestState GetRequestState()
        {
            return base.GetRequestState() as SDKDeviceRequestState;
        }

        protected override string GetFormattedRequestQuery()
        {
            return String.Format("SDK://{0}/{1}", Connection.RemoteEndPoint, Command.Header.CommandToString());
        }

        public override string GetLogPrefix(int requestID)
        {
            // Inserts "/" and the remote endpoint just before the last ']' of the base prefix, so
            // the endpoint appears inside that bracket.
            string lp = base.GetLogPrefix(requestID);

            return lp.Insert(lp.LastIndexOf(']'), 
                             String.Format("/{0}", Connection.RemoteEndPoint));
        }

        public override string ToString()
        {
            return String.Format("{0}(\"{1}\", {2})", 
                                 GetType().Name,
                                 Connection.RemoteEndPoint,
                                 Command.Header.CommandToString());
        }

        public SDKDeviceRequest(SDKDeviceConnection connection, SDKPacket command, SDKDeviceRequestParams requestParams)
            : base(requestParams)
        {
            // Both the connection and the command are required. The parameters are passed straight
            // to the base constructor.
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));

            Command = command ?? throw new ArgumentNullException(nameof(command));
        }

        /// <summary>
        /// Returns a request shared by callers that build the same key. The key is made from the
        /// type name, the parameters' string form, the command text, and the remote endpoint with
        /// the connection's ObjectID. Two connections to the same endpoint therefore get separate
        /// requests. The delegate builds a new request for the base GetShared to use when it needs
        /// one.
        /// </summary>
        public static SDKDeviceRequest GetShared(SDKDeviceConnection connection, SDKPacket command, SDKDeviceRequestParams requestParams)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            if (requestParams == null)
            {
                throw new ArgumentNullException(nameof(requestParams));
            }

            string connectionKey = string.Format("{0}/{1}", connection.RemoteEndPoint, connection.ObjectID);

            return (SDKDeviceRequest)GetShared(
                string.Format("{0}, {1}, {2}, {3}", typeof(SDKDeviceRequest).Name, requestParams, command.Header.CommandToString(), connectionKey),
                delegate
                {
                    return new SDKDeviceRequest(connection, command, requestParams);
                });
        }
    }
}
