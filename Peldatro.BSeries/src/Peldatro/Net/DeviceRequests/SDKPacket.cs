/*
 * Pairs an SDK header with its payload. The constructor treats null data as empty and requires the
 * payload length to equal header.nBufSize.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using log4net;
using System.Net.Sockets;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKPacket
	{
		#region Properties

		public COMM_HEAD Header { get; private set; }

		public byte[] Data { get; private set; }

		#endregion

		#region Constructors

		public SDKPacket(COMM_HEAD header, byte[] data = null)
		{
			if (data == null)
				data = new byte[0];
			// A header with nBufSize 0 and null data is accepted, while nBufSize 4 with null data
			// throws.
			if (data.Length != header.nBufSize)
				throw new ArgumentInvalidException(nameof(data));

			this.Header = header;
			this.Data = data;
		}

		#endregion
	}
}
