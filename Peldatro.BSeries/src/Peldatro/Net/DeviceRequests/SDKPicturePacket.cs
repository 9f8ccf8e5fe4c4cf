/*
 * Pairs a picture header with its payload and requires both to be non-null. The payload must be
 * non-empty, and its length must equal header.nBufferSize.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;
using System;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKPicturePacket
	{
		#region Properties

		public NET_PIC_HEAD Header { get; private set; }

		public byte[] Data { get; private set; }

		#endregion

		#region Constructors

		public SDKPicturePacket(NET_PIC_HEAD header, byte[] data)
		{
			if (header == null)
				throw new ArgumentNullException(nameof(header));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			// Empty data is rejected even when nBufferSize is 0, unlike SDKPacket, which accepts
			// an empty payload.
			if (data.Length == 0 || data.Length != header.nBufferSize)
				throw new ArgumentInvalidException(nameof(data));

			Header = header;
			Data = data;
		}

		#endregion
	}
}
