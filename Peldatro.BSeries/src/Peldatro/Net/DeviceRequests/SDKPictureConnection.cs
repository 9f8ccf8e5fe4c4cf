/*
 * Fetches a picture from a device over the picture socket type and splits it into numbered
 * packets. ReadFromSocketAsync waits until the socket is readable, then ReceivePicturePacketAsync
 * reads a fixed-size NET_PIC_HEAD and its body, and each packet is raised through OnDataReceived.
 * GetPictureAsync subscribes a handler to InnerRequestStatusChangedOrDataReceived, starts a run,
 * enqueues an HHNET_REQUEST_PIC command, and collects the packets of one frame in order until the
 * last one arrives. The handler and the caller share runConnectionID, requestCompleted,
 * isCommandSent and responseSequence, and every access to them is taken under lockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using log4net;

namespace Peldatro.Net.DeviceRequests;

public class SDKPictureConnection : SDKDeviceConnection
{
	public SDKPictureConnectionParams ConnectionParams => (SDKPictureConnectionParams)base.RequestParams;

	/// <summary>
	/// Loops until cancelled. Each pass yields at most one packet to OnDataReceived, and the check
	/// after each await stops a cancelled read from passing on a null packet.
	/// </summary>
	protected override async Task ReadFromSocketAsync(SDKDeviceConnectionState state, Socket socket, CancellationToken ct)
	{
		using SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
		byte[] nullBuffer = new byte[0];
		while (!ct.IsCancellationRequested)
		{
			// A zero-length receive consumes no bytes. It only waits until data is available, so
			// this wait has no ReadTimeout, while the header and body reads that follow do.
			socketArgs.SetBuffer(nullBuffer, 0, 0);
			await socket.ReceiveAsync(socketArgs, ct).CompleteOnCancel(ct).ConfigureAwait(false);
			if (ct.IsCancellationRequested)
			{
				break;
			}
			SDKPicturePacket picturePacket = await ReceivePicturePacketAsync(state.RequestID, socket, socketArgs, ct).ConfigureAwait(continueOnCapturedContext: false);
			if (!ct.IsCancellationRequested)
			{
				OnDataReceived(state, picturePacket);
				continue;
			}
			break;
		}
	}

	protected async Task<SDKPicturePacket> ReceivePicturePacketAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, CancellationToken ct)
	{
		// The header buffer is exactly the marshalled size of NET_PIC_HEAD, and StrictSizeMatch
		// below requires that size to match.
		byte[] buffer = new byte[Marshal.SizeOf(typeof(NET_PIC_HEAD))];
		socketArgs.SetBuffer(buffer, 0, buffer.Length);
		await socket.ReceiveFullyAsync(socketArgs, ct).CompleteOnCancel(ct, SDKDeviceConnection.ReadTimeout).ConfigureAwait(false);
		if (ct.IsCancellationRequested)
		{
			return null;
		}
		NET_PIC_HEAD header = MarshalEx.ByteArrayToStructure<NET_PIC_HEAD>(buffer, ByteArrayToStructureFlags.StrictSizeMatch);
		if (log.IsDebugEnabled)
		{
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_ReceivedData, GetLogPrefix(requestID), header);
		}
		// Validation comes before the body allocation, so nBufferSize is known to be 1..1024 when
		// data is created.
		CheckPacketHeader(header);
		byte[] data = new byte[header.nBufferSize];
		socketArgs.SetBuffer(data, 0, data.Length);
		await socket.ReceiveFullyAsync(socketArgs, ct).CompleteOnCancel(ct, SDKDeviceConnection.ReadTimeout).ConfigureAwait(false);
		if (ct.IsCancellationRequested)
		{
			return null;
		}
		return new SDKPicturePacket(header, data);
	}

	/// <summary>
	/// Throws RequestDataWrongFormatException unless nNetFlag is 0x4567 and frameHead.picZero is 0,
	/// and unless nBufferSize is 1..1024. For example, a size of 0 or 1025 is rejected and 1024 is
	/// accepted.
	/// </summary>
	private void CheckPacketHeader(NET_PIC_HEAD header)
	{
		if (header.nNetFlag != 0x4567 || header.frameHead.picZero != 0)
		{
			throw new RequestDataWrongFormatException(this, $"{header} => {"nNetFlag"}/{"picZero"}", null);
		}
		if (header.nBufferSize <= 0 || 1024 < header.nBufferSize)
		{
			throw new RequestDataWrongFormatException(this, $"{header} => {"nBufferSize"}", null);
		}
	}

    public static Task<List<SDKPicturePacket>> GetPictureAsync(SDKPictureConnection connection, TimeSpan? timeout = null, CancellationToken ct = default(CancellationToken))
    {
        return connection.GetPictureAsync(timeout, ct);
    }

    public async Task<List<SDKPicturePacket>> GetPictureAsync(TimeSpan? timeout = null, CancellationToken ct = default(CancellationToken))
    {
        object lockObject = new object();
        int runConnectionID = 0;
        TaskCompletionSource<bool> requestCompleted = null;
        bool isCommandSent = false;
        List<SDKPicturePacket> responseSequence = new List<SDKPicturePacket>();
        if (!timeout.HasValue)
        {
            timeout = TimeSpan.FromSeconds(2.0);
        }
        SDKPacket command = new SDKPacket(new COMM_HEAD(HHNET_CMD_TYPE.HHNET_REQUEST_PIC, 0, 0, 0, 0u), null);
        // Status events: on Running, sends the command if it has not gone out yet. On Completed
        // with an auth error, fails the wait. On any other Completed, clears the sent flag and the
        // collected packets so that the next Running sends the command again. Data events from
        // another run, or arriving before the command is sent, are ignored.
        EventHandler<RequestEventArgs> handler = delegate(object sender, RequestEventArgs e)
        {
            if (e is InnerRequestStatusChangedEventArgs statusEvent)
            {
                if (statusEvent.Status == InnerRequestStatus.Running || statusEvent.Status == InnerRequestStatus.Completed)
                {
                    lock (lockObject)
                    {
                        if (runConnectionID != e.RequestID || requestCompleted == null || requestCompleted.Task.IsCompleted)
                        {
                            return;
                        }
                        if (statusEvent.Status == InnerRequestStatus.Completed && statusEvent.CompletionStatus == RequestCompletionStatus.Error && statusEvent.Error is RequestAuthErrorException)
                        {
                            requestCompleted.SetException(statusEvent.Error);
                        }
                        else if (statusEvent.Status == InnerRequestStatus.Completed)
                        {
                            isCommandSent = false;
                            responseSequence = new List<SDKPicturePacket>();
                        }
                        else if (!isCommandSent)
                        {
                            isCommandSent = EnqueueOutgoingPacket(runConnectionID, command);
                        }
                    }
                }
            }
            else if (e is DataReceivedEventArgs dataEvent && dataEvent.Data is SDKPicturePacket packet)
            {
                lock (lockObject)
                {
                    if (runConnectionID != e.RequestID || requestCompleted == null || requestCompleted.Task.IsCompleted || !isCommandSent)
                    {
                        return;
                    }
                    // A sequence only starts at nPacketNo 0. Earlier packets with a higher number
                    // are dropped while the list is empty. If nPacketCount is 1, that single
                    // packet finishes the request.
                    if (responseSequence.Count == 0)
                    {
                        if (packet.Header.nPacketNo == 0)
                        {
                            responseSequence.Add(packet);
                            if (packet.Header.nPacketCount == 1)
                            {
                                requestCompleted.SetResult(result: true);
                            }
                        }
                    }
                    else
                    {
                        // Packets of a different frame are skipped. Within the frame, numbers must
                        // rise by one. For example, with nPacketCount 3, the sequence 0,1,2
                        // completes at 2, while 0,2 fails with SDKPacketWrongOrderException.
                        if (packet.Header.nFrameNo != responseSequence.Last().Header.nFrameNo)
                        {
                            return;
                        }
                        if (packet.Header.nPacketNo != responseSequence.Last().Header.nPacketNo + 1)
                        {
                            requestCompleted.SetException(new SDKPacketWrongOrderException("\nPrevious packet: " + responseSequence.Last().Header?.ToString() + "\nCurrent packet: " + packet.Header?.ToString()));
                        }
                        else
                        {
                            responseSequence.Add(packet);
                            if (packet.Header.nPacketNo == packet.Header.nPacketCount - 1)
                            {
                                requestCompleted.SetResult(result: true);
                            }
                        }
                    }
                }
            }
        };
        try
        {
            // Subscribing, starting the run and storing its ID happen under the lock, so the
            // handler cannot act on a run before runConnectionID and requestCompleted are set. If
            // the first enqueue fails, the Running status retries it.
            lock (lockObject)
            {
                requestCompleted = new TaskCompletionSource<bool>();
                InnerRequestStatusChangedOrDataReceived += handler;
                runConnectionID = Run();
                isCommandSent = EnqueueOutgoingPacket(runConnectionID, command);
            }
            // Waits at most timeout, which is 2 seconds when the caller gave none. A fault set by
            // the handler surfaces here and goes to the catch block.
            await requestCompleted.Task.CompleteOnCancel(ct, timeout.Value).ConfigureAwait(continueOnCapturedContext: false);
            if (ct.IsCancellationRequested)
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            // RequestAuthErrorException passes through unchanged. Any other failure is wrapped in
            // RequestNetworkErrorException naming this connection.
            if (!(ex is RequestAuthErrorException))
            {
                ex = new RequestNetworkErrorException($"{this}.{"GetPictureAsync"}()", ex);
            }
            throw ex;
        }
        finally
        {
            // Clearing requestCompleted makes late events return early. The run is then cancelled
            // and the handler removed, whether the wait succeeded, failed or was cancelled.
            lock (lockObject)
            {
                requestCompleted = null;
                Cancel(runConnectionID);
                InnerRequestStatusChangedOrDataReceived -= handler;
            }
        }
        // Reached only after the wait finished without cancellation. An empty list means no packet
        // was collected, and that is reported as InvalidOperationException.
        if (responseSequence.Count == 0)
        {
            throw new InvalidOperationException();
        }
        return responseSequence;
    }

	protected override string GetFormattedRequestQuery()
	{
		return $"{"SDK"}://{base.RemoteEndPoint}/{base.ConnectionType}/ch{ConnectionParams.Channel}";
	}

	public override string GetLogPrefix(int requestID)
	{
		string logPrefix = base.GetLogPrefix(requestID);
		// Inserts "/ch{channel}" just before the last ']' of the base prefix, so "[x]" becomes
		// "[x/ch2]". The base prefix must contain a ']'.
		return logPrefix.Insert(logPrefix.LastIndexOf(']'), $"/ch{ConnectionParams.Channel}");
	}

	public override string ToString()
	{
		return $"{GetType().Name}(\"{GetFormattedRequestQuery()}\")";
	}

	public SDKPictureConnection(IPEndPoint remoteEndPoint, SDKPictureConnectionParams connectionParams)
		: base(remoteEndPoint, SOCK_TYPE.SOCK_PIC, connectionParams)
	{
	}

	public static SDKPictureConnection GetShared(IPEndPoint remoteEndPoint, SDKPictureConnectionParams connectionParams)
	{
		if (remoteEndPoint == null)
		{
			throw new ArgumentNullException("remoteEndPoint");
		}
		if (connectionParams == null)
		{
			throw new ArgumentNullException("connectionParams");
		}
		// Both arguments are required. The key is built from the type name, the parameter string
		// and the endpoint, and the lambda is the factory handed to SharedDeviceRequest for that
		// key.
		return (SDKPictureConnection)SharedDeviceRequest.GetShared($"{typeof(SDKPictureConnection).Name}, {connectionParams}, {remoteEndPoint}", () => new SDKPictureConnection(remoteEndPoint, connectionParams));
	}
}
