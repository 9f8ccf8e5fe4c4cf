/*
 * Progress and completion data for an SD card file download: the bytes written so far and any
 * error.
 */
using System;

namespace Peldatro.BSeries.SDCard
{
	public class SDFileLoadArgs : EventArgs
	{
		public long DownloadedBytes { get; private set; }

		public Exception Error { get; private set; }

		public SDFileLoadArgs(long downloadedBytes, Exception error)
		{
			DownloadedBytes = downloadedBytes;
			Error = error;
		}
	}
}
