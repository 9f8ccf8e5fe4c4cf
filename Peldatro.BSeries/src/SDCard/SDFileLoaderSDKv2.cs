/*
 * Downloads an SD card file through DirectSDKFileV2.DownloadFileAsync. Each chunk from the SDK is
 * written to the temp file and reported as progress. When the task ends, a continuation reports
 * completion with the full or partial byte count. Closing waits up to a timeout for the task and
 * cancels it if it is still running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BSeries.SDCard
{
	public class SDFileLoaderSDKv2 : SDFileLoaderBase
	{
		#region Properties

		private Task<int> downloadTask;

		private CancellationTokenSource cts;

		private readonly FILE_INFO_EX remoteFileInfo;

		/// <summary>
		/// nRecSize is used as is for photos and multiplied by 1024 otherwise; a video with
		/// nRecSize 2048 totals 2,097,152 bytes.
		/// </summary>
		public override long TotalBytes => remoteFileInfo.nRecSize * (IsImage ? 1 : 1024);

		#endregion

		#region Construction and destruction

		public SDFileLoaderSDKv2(ConString conString, FILE_INFO_EX remoteFileInfo) : base(conString)
		{
			this.remoteFileInfo = remoteFileInfo;

			sdFileName = remoteFileInfo.GetFileName();
			IsImage = remoteFileInfo.nRecType.HasFlag(HIDISK_RECTYPE_EX.HIDISK_RECTYPE_PHOTO);
		}

		#endregion

		#region Загрузка

		protected override void BeginOpenSDFile()
		{
			try
			{
				base.BeginOpenSDFile();

				// Allows 1000 ms per size unit for photos and 2 ms per unit otherwise; nRecSize
				// 2048 gives 2048 s for a photo and 4.096 s for a video.
				TimeSpan timeout = TimeSpan.FromMilliseconds(remoteFileInfo.nRecSize * (IsImage ? 1000 : 2));

				cts = new CancellationTokenSource();
				var ct = cts.Token;

				downloadTask = DirectSDKFileV2.DownloadFileAsync(conString, remoteFileInfo, IntermediateResponseCallback, timeout, ct);

				// The continuation runs however the task ends, including fault or cancellation, so
				// completion is always reported.
				downloadTask
					.ContinueWith((task) => { ResponseCallback(task, ct); });
			}
			catch (Exception e)
			{
				// Signals the load event so IsLoading no longer stays true after a failed start,
				// then rethrows as an open failure.
				CloseSDFile(0);

				throw new TmpFileStreamOpenException(sdFileName, GetType().Name, e);
			}
		}

		protected override bool CloseSDFile(int timeout)
		{
			try
			{
				if (!IsLoading)
				{
					return true;
				}

				bool isDownloaded;
				// WaitAny returns -1 when the timeout passes first; the task is then cancelled and
				// the result is false. A timeout of 0 only checks whether the task has already
				// finished.
				if (downloadTask != null && Task.WaitAny(new[] { downloadTask }, timeout) != 0)
				{
					cts.Cancel();

					isDownloaded = false;
				}
				else
				{
					isDownloaded = true;
				}

				base.CloseSDFile(timeout);

				return isDownloaded;
			}
			catch (Exception e)
			{
				throw new TmpFileStreamCloseException(sdFileName, GetType().Name, e);
			}
		}

		/// <summary>
		/// A failed write publishes the error and cancels the download, so ResponseCallback reports
		/// a partial result.
		/// </summary>
		private void IntermediateResponseCallback(byte[] portionBytes)
		{
			try
			{
				WriteLocalTmpFile(portionBytes, portionBytes.Length);
				OnLoadProgressChanged();
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(new TmpFileStreamReadException(sdFileName, GetType().Name, currentlyDownloadedBytes, TotalBytes, e));
				cts.Cancel();
			}
		}

		private void ResponseCallback(Task<int> downloadTask, CancellationToken ct)
		{
			Exception error = null;
			try
			{
				// GetResult rethrows any fault or cancellation from the task, and the catch turns
				// it into the reported error.
				downloadTask.GetAwaiter().GetResult();

				downloadTask.Dispose();
			}
			catch (Exception e)
			{
				error = new TmpFileStreamOpenException(sdFileName, GetType().Name, e);
			}

			var isComplete = error == null && !ct.IsCancellationRequested;

			// Only a clean, uncancelled run reports TotalBytes, which lets OnLoadComplete mark the
			// file loaded; otherwise the bytes actually written are reported.
			OnLoadComplete(isComplete ? TotalBytes : DownloadedBytes, error);
		}

		#endregion
	}
}
