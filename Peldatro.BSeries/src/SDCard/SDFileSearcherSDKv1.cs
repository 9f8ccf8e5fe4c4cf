/*
 * Lists recordings or snapshots stored on the device for a time interval through the older SDK
 * file search. Each found file is wrapped in a FrameStreamMP6onDevice. A file is kept only if its
 * first frame lies in the interval. Each kept file optionally gets a row in the caller's DataTable
 * and raises ProgressChanged with the running count. The device-time helpers are shared with the
 * v2 searcher.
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
	/// Поиск записей на карте памяти старых устройств через SDK (HHNET_REC_SEARCH_FILE); файлы читаются через FrameStreamMP6onDevice.
	/// </summary>
	public class SDFileSearcherSDKv1 : ISDFileSearcher
	{
		private static readonly DateTime DeviceTimeOrigin = new DateTime(1970, 1, 1);

		private readonly ConString conString;
		private readonly string deviceName;
		private readonly TimeSpan searchTimeout;

		public event EventHandler<GetFrameStreamsInProgressArgs> ProgressChanged;

		public SDFileSearcherSDKv1(ConString conString, string deviceName, int searchTimeoutMs)
		{
			this.conString = conString ?? throw new ArgumentNullException(nameof(conString));
			this.deviceName = deviceName ?? "";
			searchTimeout = TimeSpan.FromMilliseconds(searchTimeoutMs);
		}

		/// <summary>
		/// Время устройства: секунды от 1970 г. по часам устройства (без перевода часового пояса).
		/// </summary>
		internal static uint ToDeviceTime(DateTime time)
		{
			// Times at or before the origin map to 0, and times beyond the uint range map to
			// uint.MaxValue. Fractions are truncated, so 1970-01-01 00:01:30.7 gives 90.
			if (time <= DeviceTimeOrigin) return 0;
			double seconds = (time - DeviceTimeOrigin).TotalSeconds;
			return seconds >= uint.MaxValue ? uint.MaxValue : (uint)seconds;
		}

		internal static DateTime FromDeviceTime(uint time) => DeviceTimeOrigin.AddSeconds(time);

		public List<FrameStream> GetFrameStreams(TimeSpanBound interval, bool snapshot, DataTable descriptions)
		{
			var result = new List<FrameStream>();
			var searchParams = new INNER_SEARCH_REC_FILE
			{
				nChannel = (int)conString.channel,
				nRecType = snapshot ? HIDISK_RECTYPE_EX.HIDISK_RECTYPE_PHOTO : HIDISK_RECTYPE_EX.HIDISK_RECTYPE_ALL,
				tmStart = ToDeviceTime(interval.lowBound),
				tmEnd = ToDeviceTime(interval.highBound),
				szDir = ""
			};

			// A file that cannot be opened is published and skipped, so one bad file does not end
			// the whole search.
			foreach (HH_FILE_INFO fileInfo in DirectSDK.SearchFilesV1(conString, searchParams, searchTimeout))
			{
				FrameStream fs;
				try
				{
					fs = new FrameStreamMP6onDevice(conString, deviceName, fileInfo.szFileName);
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new RemoteFileEnumerationException(fileInfo.szFileName, conString, ex));
					continue;
				}
				// The stream's own first frame time is rechecked against the interval. A rejected
				// stream is disposed because it is never handed to the caller.
				if (!interval.Contains(fs.FirstFrameTime))
				{
					fs.Dispose();
					continue;
				}
				result.Add(fs);

				DataRow dr = null;
				if (descriptions != null)
				{
					dr = descriptions.NewRow();
					dr["TIMETAG"] = fs.FirstFrameTime;
					dr["DESTINATION"] = "";
					dr["FILENAME"] = fs.FileName;
					// TotalBytes is capped at int.MaxValue so that it fits an int.
					dr["FILESIZE"] = (int)Math.Min(fs.TotalBytes, int.MaxValue);
					dr["DEVICEIP"] = conString.ip;
					dr["DEVICETYPE"] = deviceName;
					dr["MOTIONDETECTION"] = (short)0;
					// The close time is the first frame time plus Duration in milliseconds, so
					// 10:00:00 plus 90000 gives 10:01:30.
					dr["CLOSE_TIMETAG"] = fs.FirstFrameTime.AddMilliseconds(fs.Duration);
					dr["CHANNEL"] = (short)conString.channel;
					descriptions.Rows.Add(dr);
				}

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
