/*
 * A device connection of the talk socket type. It parses the logon reply body as LOGON_TALK_INFO
 * with an exact size match. It hides the base GetShared with a version that always throws
 * InvalidOperationException, so instances come only from the constructor.
 */
using System;
using System.Net;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.Net.DeviceRequests;

public class SDKTalkConnection : SDKDeviceConnection
{
	protected override object ExtractLogonServerInfo(SDKPacket packet)
	{
		return MarshalEx.ByteArrayToStructure<LOGON_TALK_INFO>(packet.Data, ByteArrayToStructureFlags.StrictSizeMatch);
	}

	public SDKTalkConnection(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
		: base(remoteEndPoint, SOCK_TYPE.SOCK_TALK, connectionParams)
	{
	}

	public new static SDKDeviceConnection GetShared(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
	{
		throw new InvalidOperationException();
	}
}
