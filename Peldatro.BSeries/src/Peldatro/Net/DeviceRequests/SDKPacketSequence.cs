/*
 * Collects the packets of one response in arrival order and keeps a running total of their data.
 * GetCombinedData joins all payloads into one array.
 */
using Peldatro.BSeries.SDK.Definitions;
using System;
using System.Collections.Generic;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKPacketSequence
	{
		#region Fields

		private List<SDKPacket> packets = new List<SDKPacket>();

		#endregion

		#region Properties

		public Int32 Count => packets.Count;

		public Int32 DataLength { get; private set; }

		/// <summary>
		/// Needs at least one packet, because the list indexer throws when the list is empty.
		/// </summary>
		public COMM_HEAD LastHeader => packets[packets.Count - 1].Header;

		#endregion

		#region Methods

		public void Add(SDKPacket packet)
		{
			packets.Add(packet);
			DataLength += packet.Data.Length;
		}

		public byte[] GetCombinedData()
		{
			// The payloads are copied in order. For example, payloads of 3 and 5 bytes give an
			// 8-byte array with the second payload starting at offset 3.
			byte[] data = new byte[DataLength];
			var offset = 0;
			foreach (var packet in packets)
			{
				packet.Data.CopyTo(data, offset);
				offset += packet.Data.Length;
			}
			return data;
		}
		#endregion
	}
}
