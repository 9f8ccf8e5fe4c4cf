/*
 * Runs the media connection over UDP instead of TCP, keeping the base class flow and swapping its
 * transport steps. The connect step binds a local port and records the device endpoint instead of
 * connecting. Logon sends COMM_HEAD plus ACCEPT_HEAD in one datagram, and each reply is read as
 * one datagram and split into a header and a body. Media datagrams are read synchronously into a
 * 1500-byte buffer and parsed as NET_PACKET_HEAD plus payload. Closing sends
 * HHNET_CLOSE_UDPCHANNEL with the credentials.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net.DeviceRequests;
using log4net;

namespace Peldatro.Net.DeviceRequests;

public class SDKUdpMediaConnection : SDKTcpMediaConnection
{
	public SDKUdpMediaConnection(IPEndPoint remoteEndPoint, SDKMediaConnectionParams connectionParams)
		: base(remoteEndPoint, connectionParams)
	{
	}

	public static SDKUdpMediaConnection GetShared(IPEndPoint remoteEndPoint, SDKMediaConnectionParams connectionParams)
	{
		if (remoteEndPoint == null)
		{
			throw new ArgumentNullException("remoteEndPoint");
		}
		if (connectionParams == null)
		{
			throw new ArgumentNullException("connectionParams");
		}
		return (SDKUdpMediaConnection)SharedDeviceRequest.GetShared($"{typeof(SDKUdpMediaConnection).Name}, {connectionParams}, {remoteEndPoint}", () => new SDKUdpMediaConnection(remoteEndPoint, connectionParams));
	}

	protected override Socket CreateSocket()
	{
		return new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
	}

	protected override Task ConnectAsync(Socket socket, SocketAsyncEventArgs socketArgs, CancellationToken ct)
	{
		// Binds to any local address on a system-chosen port. No connect is made, so sends address
		// the device through socketArgs.RemoteEndPoint or an explicit SendTo target.
		socket.Bind(new IPEndPoint(IPAddress.Any, 0));
		socketArgs.RemoteEndPoint = RemoteEndPoint;
		return Task.FromResult(true);
	}

	protected override Task SendAcceptHeadAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, string login, string password, CancellationToken ct)
	{
		// nBufSize is set to the size of ACCEPT_HEAD because that structure is the only body after
		// the header. Credentials are used as passed in.
		COMM_HEAD commHead = new COMM_HEAD(HHNET_CMD_TYPE.HHNET_LOGON_SERVER, 0, 0, 0, (uint)Marshal.SizeOf(typeof(ACCEPT_HEAD)));
		ACCEPT_HEAD acceptHead = new ACCEPT_HEAD(login, password, "")
		{
			nSockType = ConnectionType,
			nMisc = ConnectionParams.Misc
		};
		if (log.IsDebugEnabled)
		{
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_SendingData, GetLogPrefix(requestID), commHead);
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_SendingData, GetLogPrefix(requestID), acceptHead);
		}
		byte[] buffer = new byte[Marshal.SizeOf(typeof(COMM_HEAD)) + Marshal.SizeOf(typeof(ACCEPT_HEAD))];
		// The header is written first, and its returned length is the offset where ACCEPT_HEAD
		// begins in the same datagram.
		int commHeadLength = MarshalEx.StructureToByteArray(commHead, new ArraySegment<byte>(buffer, 0, buffer.Length));
		_ = MarshalEx.StructureToByteArray(acceptHead, new ArraySegment<byte>(buffer, commHeadLength, buffer.Length - commHeadLength));
		socketArgs.SetBuffer(buffer, 0, buffer.Length);
		return socket.SendToAsync(socketArgs, ct).CompleteOnCancel(ct, SDKDeviceConnection.WriteTimeout);
	}

	protected override async Task<SDKPacket> ReceivePacketAsync(int requestID, Socket socket, SocketAsyncEventArgs socketArgs, CancellationToken ct)
	{
		// Each receive takes one whole datagram, so a reply must fit in these 12270 bytes.
		byte[] headerBuffer = new byte[12270];
		socketArgs.SetBuffer(headerBuffer, 0, headerBuffer.Length);
		await socket.ReceiveAsync(socketArgs, ct).CompleteOnCancel(ct, SDKDeviceConnection.ReadTimeout).ConfigureAwait(continueOnCapturedContext: false);
		if (ct.IsCancellationRequested)
		{
			return null;
		}
		int offset = 0;
		int bytesReceived = socketArgs.BytesTransferred;
		// A datagram shorter than COMM_HEAD cannot be parsed and is rejected before extraction.
		// After extraction, offset holds the header length.
		if (bytesReceived < Marshal.SizeOf(typeof(COMM_HEAD)))
		{
			throw new RequestDataWrongFormatException(this, "Packet size < Header size", null);
		}
		COMM_HEAD header = MarshalEx.ExtractStructureFromByteArray<COMM_HEAD>(headerBuffer, ref offset);
		if (log.IsDebugEnabled)
		{
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_ReceivedData, GetLogPrefix(requestID), header);
		}
		CheckPacketHeader(header);
		// nBufSize is unsigned, and widening it to long keeps the comparison exact. For example, a
		// header declaring 100 with only 80 bytes after it throws, while surplus bytes past
		// nBufSize are ignored.
		if (bytesReceived - offset < (long)(ulong)header.nBufSize)
		{
			throw new RequestDataWrongFormatException(this, "Data too short", null);
		}
		byte[] data = new byte[(int)header.nBufSize];
		Buffer.BlockCopy(headerBuffer, offset, data, 0, data.Length);
		return new SDKPacket(header, data);
	}

	protected override byte[] CreateBuffer()
	{
		return new byte[1500];
	}

	/// <summary>
	/// A blocking receive of one datagram into the buffer from CreateBuffer. The payload is copied
	/// out, so the buffer can be reused for the next call.
	/// </summary>
	protected override SDKMediaPacket ReceivePacket(int requestID, Socket socket, byte[] buffer)
	{
		int bytesReceived = socket.Receive(buffer);
		int offset = 0;
		if (bytesReceived < Marshal.SizeOf(typeof(NET_PACKET_HEAD)))
		{
			throw new RequestDataWrongFormatException(this, "Packet size < Header size", null);
		}
		NET_PACKET_HEAD header = MarshalEx.ExtractStructureFromByteArray<NET_PACKET_HEAD>(buffer, ref offset);
		CheckPacketHeader(header);
		// The declared nBufferSize must fit in what arrived after the header. Any trailing bytes
		// are dropped.
		if (bytesReceived - offset < header.nBufferSize)
		{
			throw new RequestDataWrongFormatException(this, "Data too short", null);
		}
		byte[] data = new byte[header.nBufferSize];
		Buffer.BlockCopy(buffer, offset, data, 0, data.Length);
		return new SDKMediaPacket(header, data);
	}

	protected override void CloseMediaConnection(SDKDeviceConnectionState state, Socket socket)
	{
		COMM_HEAD commHead = new COMM_HEAD(HHNET_CMD_TYPE.HHNET_CLOSE_UDPCHANNEL, 0, 0, 0, (uint)Marshal.SizeOf(typeof(ACCEPT_HEAD)));
		string login = ConnectionParams.Login;
		string password = ConnectionParams.Password;
		// Unlike the logon path, this method encrypts the credentials itself when
		// state.EncryptCredentials is set. nMisc is left unset here.
		if (state.EncryptCredentials)
		{
			login = SDKUtils.EncryptString(login);
			password = SDKUtils.EncryptString(password);
		}
		ACCEPT_HEAD acceptHead = new ACCEPT_HEAD(login, password, "")
		{
			nSockType = ConnectionType
		};
		if (log.IsDebugEnabled)
		{
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_SendingData, GetLogPrefix(state.RequestID), commHead);
			log.DebugFormat(Peldatro.Net.LogMessages.DReq_SendingData, GetLogPrefix(state.RequestID), acceptHead);
		}
		byte[] buffer = new byte[Marshal.SizeOf(typeof(COMM_HEAD)) + Marshal.SizeOf(typeof(ACCEPT_HEAD))];
		int commHeadLength = MarshalEx.StructureToByteArray(commHead, new ArraySegment<byte>(buffer, 0, buffer.Length));
		_ = MarshalEx.StructureToByteArray(acceptHead, new ArraySegment<byte>(buffer, commHeadLength, buffer.Length - commHeadLength));
		// A synchronous fire-and-forget datagram to the device. No reply is awaited.
		socket.SendTo(buffer, RemoteEndPoint);
	}
}
