/*
 * Lists device recordings or snapshots for a time interval through the newer SDK file search. Each
 * result is wrapped in a FrameStreamNetworkOnBSeries built from its search record. Unlike the v1
 * searcher, it keeps every returned file of the requested kind without rechecking the interval.
 * Row times, size and motion flag come from the search record, not from the opened stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.RecordFileStreamBase;
using VideoSource;

namespace Peldatro.BSeries.SDCard
{
	/// <summary>
	/// Поиск записей на карте памяти устройства через SDK (HHNET_REC_SEARCH_FILE_NEW); файлы загружаются через SDFileLoaderSDKv2.
	/// </summary>
	public class SDFileSearcherSDKv2 : ISDFileSearcher
	{
		private readonly ConString conString;
		private readonly TimeSpan searchTimeout;

		public event EventHandler<GetFrameStreamsInProgressArgs> ProgressChanged;

		public SDFileSearcherSDKv2(ConString conString, int searchTimeoutMs)
		{
			this.conString = conString ?? throw new ArgumentNullException(nameof(conString));
			searchTimeout = TimeSpan.FromMilliseconds(searchTimeoutMs);
		}

		public List<FrameStream> GetFrameStreams(TimeSpanBound interval, bool snapshot, DataTable descriptions)
		{
			var result = new List<FrameStream>();
			var searchParams = new INNER_SEARCH_REC_FILE_EX
			{
				nRecType = snapshot ? HIDISK_RECTYPE_EX.HIDISK_RECTYPE_PHOTO : HIDISK_RECTYPE_EX.HIDISK_RECTYPE_ALL,
				nOpenChannel = (byte)conString.channel,
				nSubChannel = 0,
				rsvd = new byte[2],
				tmStart = SDFileSearcherSDKv1.ToDeviceTime(interval.lowBound),
				tmEnd = SDFileSearcherSDKv1.ToDeviceTime(interval.highBound)
			};

			foreach (FILE_INFO_EX fileInfo in DirectSDK.SearchFilesV2(conString, searchParams, searchTimeout))
			{
				// The photo flag must match the request both ways. A video search asks for all
				// record types and so drops snapshots, while a snapshot search drops anything
				// without the photo flag.
				if (fileInfo.nRecType.HasFlag(HIDISK_RECTYPE_EX.HIDISK_RECTYPE_PHOTO) != snapshot)
					continue;

				FrameStream fs;
				try
				{
					fs = new FrameStreamNetworkOnBSeries(conString, fileInfo);
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new RemoteFileEnumerationException(fileInfo.GetFileName(), conString, ex));
					continue;
				}
				result.Add(fs);

				DataRow dr = null;
				if (descriptions != null)
				{
					dr = descriptions.NewRow();
					// Start and end are cast to uint before conversion, so they are read as
					// seconds from 1970 on the device clock.
					dr["TIMETAG"] = SDFileSearcherSDKv1.FromDeviceTime((uint)fileInfo.tmStart);
					dr["DESTINATION"] = "";
					dr["FILENAME"] = fs.FileName;
					dr["FILESIZE"] = fileInfo.nRecSize;
					dr["DEVICEIP"] = conString.ip;
					dr["DEVICETYPE"] = "";
					dr["MOTIONDETECTION"] = (short)(fileInfo.nRecType.HasFlag(HIDISK_RECTYPE_EX.HIDISK_RECTYPE_MOTION) ? 1 : 0);
					dr["CLOSE_TIMETAG"] = SDFileSearcherSDKv1.FromDeviceTime((uint)fileInfo.tmEnd);
					dr["CHANNEL"] = (short)conString.channel;
					descriptions.Rows.Add(dr);
				}

				// The count passed is the number of streams kept so far, and the row is null when
				// no table was given.
				ProgressChanged?.Invoke(this, new GetFrameStreamsInProgressArgs(result.Count, fs, dr, snapshot));
			}

			return result;
		}

		public void Dispose()
		{
			ProgressChanged = null;
		}
	}
}
