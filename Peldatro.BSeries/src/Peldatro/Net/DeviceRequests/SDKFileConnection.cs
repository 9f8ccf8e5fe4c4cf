/*
 * Makes a file-socket device connection with its own header checks and no logon server info.
 * GetShared returns a shared instance for a key built from the type name, the parameter text and
 * the endpoint.
 */
using Peldatro.BSeries.SDK.Definitions;
using System;
using System.Net;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKFileConnection : SDKDeviceConnection
	{
		#region Methods

		protected override Object ExtractLogonServerInfo(SDKPacket packet) => null;

		protected override void CheckPacketHeader(COMM_HEAD header)
		{
			// The header is accepted only with flag 0x4567 or 0 and a buffer size of at most
			// 1259520 bytes. Any other header throws as malformed data.
			if (header.nFlag != 0x4567 && header.nFlag != 0)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(header.nFlag)}");
			if (header.nBufSize > 1259520)
				throw new RequestDataWrongFormatException(this, $"{header} => {nameof(header.nBufSize)}");
		}

		#endregion

		#region Constructor

		public SDKFileConnection(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
			: base(remoteEndPoint, SOCK_TYPE.SOCK_FILE, connectionParams)
		{
		}

		#endregion

		#region StaticMethods

		public static SDKFileConnection GetShared(IPEndPoint remoteEndPoint, SDKDeviceConnectionParams connectionParams)
		{
			if (remoteEndPoint == null)
				throw new ArgumentNullException(nameof(remoteEndPoint));
			if (connectionParams == null)
				throw new ArgumentNullException(nameof(connectionParams));

			// The key uses connectionParams.ToString, which shows the password only as a hash, so
			// parameters that print the same text share the same key.
			return (SDKFileConnection)SharedDeviceRequest.GetShared($"{nameof(SDKFileConnection)}, {connectionParams}, {remoteEndPoint}", () => new SDKFileConnection(remoteEndPoint, connectionParams));
		}

		#endregion
	}
}
