/*
 * Runs the older recorded-file search. It sends a command built from the search parameters and
 * parses each response packet into HH_FILE_INFO records. Each record is posted to FileInfoQueue as
 * soon as it is parsed, so a consumer can read while the command is still running.
 * SendCommandAsync makes a new queue for each run and completes it when the run ends. A packet
 * with an error code or no data ends the response.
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
	public class SDKFileSearchRequestV1 : SDKDeviceRequest
	{
		#region Fields

		private BufferBlock<HH_FILE_INFO> fileInfoQueue;

		#endregion

		#region Properties

		public ISourceBlock<HH_FILE_INFO> FileInfoQueue => fileInfoQueue;

		#endregion

		#region Methods

		protected override Boolean IsLastPacket(SDKPacket packet, SDKDeviceRequestState state)
		{
			if (packet.Header.nErrorCode != HHERR_CODE.HHERR_NOERROR || packet.Data.Length == 0)
				return true;

			int structSize = Marshal.SizeOf(typeof(HH_FILE_INFO));
			// A packet shorter than one record yields nothing, and more packets are awaited.
			if (packet.Data.Length < structSize)
				return false;

			HH_FILE_INFO fileInfo = packet.Data.ByteArrayToStructure<HH_FILE_INFO>(ByteArrayToStructureFlags.AllowLongerArray);

			// A name shorter than 12 characters is skipped and the packet is treated as not last.
			if (fileInfo.szFileName.Length < 12)	//"x_xxxxxxxx_x" minimum valid file name length
				return false;
			// When the dot sits five characters from the end, the last character is cut so the dot
			// moves to four from the end, e.g. "…_x.abcZ" becomes "…_x.abc". Names with no dot in
			// that place are then skipped.
			if (fileInfo.szFileName[fileInfo.szFileName.Length - 5] == '.')
				fileInfo.szFileName = fileInfo.szFileName.Remove(fileInfo.szFileName.Length - 1);
			if (fileInfo.szFileName[fileInfo.szFileName.Length - 4] != '.')
				return false;

			if (log.IsDebugEnabled)
				log.DebugFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), fileInfo);
			fileInfoQueue.Post(fileInfo);

			// After the first full record, each 16-byte entry carries a 12-character name tail.
			// Each entry makes a new record that copies the first one and swaps in the tail. For
			// example, data of structSize + 32 bytes yields two extra records, and a leftover
			// shorter than 16 bytes is ignored.
			for (var offset = structSize; offset + 16 <= packet.Data.Length; offset += 16)
			{
				fileInfo = new HH_FILE_INFO(fileInfo);

				var fileNameTail = System.Text.Encoding.Default.GetString(packet.Data, offset, 12);
				// A tail is used only if it has '_' at index 2 and at index 5. Other entries are
				// skipped without ending the packet.
				if (fileNameTail.Length == 12 && fileNameTail[2] == '_' && fileNameTail[5] == '_')
				{
					fileInfo.szFileName = fileInfo.szFileName.Remove(fileInfo.szFileName.Length - 12) + fileNameTail;
					// For names that start with '#' and have at least 117 characters, "hh:mm:ss"
					// is built from the tail. For tail "12_34_56…" that text is "12:34:56", and it
					// replaces 8 characters at positions 16, 36, 56, 76 and 96. Each Remove and
					// Insert pair keeps the length the same, so the later offsets stay valid.
					if (fileInfo.szFileName[0] == '#' && fileInfo.szFileName.Length >= 117)
					{
						var fileInfoDateTime = $"{fileNameTail[0]}{fileNameTail[1]}:{fileNameTail[3]}{fileNameTail[4]}:{fileNameTail[6]}{fileNameTail[7]}";
						fileInfo.szFileName =
							fileInfo.szFileName
									.Remove(16, 8)
									.Insert(16, fileInfoDateTime)
									.Remove(36, 8)
									.Insert(36, fileInfoDateTime)
									.Remove(56, 8)
									.Insert(56, fileInfoDateTime)
									.Remove(76, 8)
									.Insert(76, fileInfoDateTime)
									.Remove(96, 8)
									.Insert(96, fileInfoDateTime);
					}
					if (log.IsDebugEnabled)
						log.DebugFormat(LogMessages.DReq_ReceivedData, GetLogPrefix(state.RequestID), fileInfo);
					fileInfoQueue.Post(fileInfo);
				}
			}

			// A normal data packet never ends the response, so only an error or an empty packet
			// stops it.
			return false;
		}

		public async override Task<SDKPacketSequence> SendCommandAsync(CancellationToken ct = default(CancellationToken))
		{
			// The queue is made new on each call, so a consumer of an earlier run keeps its own
			// completed queue.
			fileInfoQueue = new BufferBlock<HH_FILE_INFO>();
			try
			{
				return await base.SendCommandAsync(ct).ConfigureAwait(continueOnCapturedContext: false);
			}
			finally
			{
				// The queue is completed in finally, so readers finish even when the send throws
				// or is canceled.
				fileInfoQueue.Complete();
			}
		}

		#endregion

		#region Constructors

		public SDKFileSearchRequestV1(SDKDeviceConnection connection, INNER_SEARCH_REC_FILE searchParams, TimeSpan timeout)
			: base(connection, BuildCommand(searchParams), new SDKDeviceRequestParams(totalTimeout: timeout))
		{
		}

		#endregion

		#region StaticMethods

		private static SDKPacket BuildCommand(INNER_SEARCH_REC_FILE searchParams)
		{
			var fixedStructSize = 260;
			byte[] packetStructFixed = searchParams.StructureToByteArray();
			// The new length is the serialized length minus 260 plus szDir.Length. For example, a
			// 300-byte struct with a 5-character szDir gives 45 bytes. Array.Resize keeps the
			// leading bytes and cuts the tail.
			Array.Resize(ref packetStructFixed, packetStructFixed.Length - fixedStructSize + searchParams.szDir.Length);

			// The header size is taken from the trimmed array, so SDKPacket's length check passes.
			var header = new COMM_HEAD(HHNET_CMD_TYPE.HHNET_REC_SEARCH_FILE, 0, 0, 0, (uint)packetStructFixed.Length);
			return new SDKPacket(header, packetStructFixed);
		}

		/// <summary>
		/// This always throws, so this request cannot be obtained as a shared instance.
		/// </summary>
		public static SDKFileSearchRequestV2 GetShared(SDKDeviceConnection connection, SDKPacket command, SDKDeviceRequestParams requestParams) => throw new InvalidOperationException();

		#endregion
	}
}
