/*
 * Runs the newer recorded-file search. Each response packet is cut into back-to-back FILE_INFO_EX
 * records, and each one is posted to FileInfoQueue as it is read. A record with a positive mark,
 * an error code or an empty packet ends the response. SendCommandAsync makes a new queue per run
 * and completes it when the run ends.
 */
using Peldatro.BSeries.SDK.Definitions;
using log4net;
using VideoSource;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Peldatro.BSeries.SDK.HelpersAndExtensions;


namespace Peldatro.Net.DeviceRequests
{
	public class SDKFileSearchRequestV2 : SDKDeviceRequest
	{
		#region Fields

		private BufferBlock<FILE_INFO_EX> fileInfoQueue;

		#endregion

		#region Properties

		public ISourceBlock<FILE_INFO_EX> FileInfoQueue => fileInfoQueue;

		#endregion

		#region Methods

		protected override Boolean IsLastPacket(SDKPacket packet, SDKDeviceRequestState state)
		{
			if (packet.Header.nErrorCode != HHERR_CODE.HHERR_NOERROR || packet.Data.Length == 0)
				return true;

			int structSize = Marshal.SizeOf(typeof(FILE_INFO_EX));
			// The loop reads whole records only, so a packet of 2.5 records yields two, and the
			// trailing half is ignored.
			for (var offset = 0; offset <= packet.Data.Length - structSize; offset += structSize)
			{
				FILE_INFO_EX fileInfo = new ArraySegment<byte>(packet.Data, offset, structSize).ByteArrayToStructure<FILE_INFO_EX>();
				if (log.IsDebugEnabled)
					log.DebugFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), fileInfo);
				fileInfoQueue.Post(fileInfo);
				// Once a record has a positive mark, the queue is closed at once, and the records
				// after it in the same packet are not read.
				if (fileInfo.mark > 0)
				{
					fileInfoQueue.Complete();
					return true;
				}
			}
			return false;
		}

		public async override Task<SDKPacketSequence> SendCommandAsync(CancellationToken ct = default(CancellationToken))
		{
			fileInfoQueue = new BufferBlock<FILE_INFO_EX>();
			try
			{
				return await base.SendCommandAsync(ct).ConfigureAwait(continueOnCapturedContext: false);
			}
			finally
			{
				fileInfoQueue.Complete();
			}
		}

		#endregion

		#region Constructors

		public SDKFileSearchRequestV2(SDKDeviceConnection connection, INNER_SEARCH_REC_FILE_EX searchParams, TimeSpan timeout)
			: base(connection, BuildCommand(searchParams), new SDKDeviceRequestParams(totalTimeout: timeout))
		{
		}

		#endregion

		#region StaticMethods

		private static SDKPacket BuildCommand(INNER_SEARCH_REC_FILE_EX searchParams)
		{
			// Unlike V1, the whole serialized struct is sent without trimming.
			byte[] packetStruct = searchParams.StructureToByteArray();

			var header = new COMM_HEAD(HHNET_CMD_TYPE.HHNET_REC_SEARCH_FILE_NEW, 0, 1, 0, (uint)packetStruct.Length);
			return new SDKPacket(header, packetStruct);
		}

		public static SDKFileSearchRequestV2 GetShared(SDKDeviceConnection connection, SDKPacket command, SDKDeviceRequestParams requestParams) => throw new InvalidOperationException();

		#endregion
	}
}
