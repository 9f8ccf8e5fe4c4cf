/*
 * Downloads a file from a camera's SD card into a local temporary file and reports progress and
 * completion. BeginLoad opens or reopens the temp file and calls BeginOpenSDFile, which subclasses
 * override to start the transfer. Chunks go to WriteLocalTmpFile, and the end goes to
 * OnLoadComplete, which calls EndLoad. A ManualResetEvent tracks the load: it is unsignalled while
 * loading and set by CloseSDFile. One lock guards the temp-file stream and another guards opening
 * and closing the remote file.
 */
using System;
using System.IO;
using System.Threading;

using Peldatro.Log4net.Extensions;
using VideoSource;

namespace Peldatro.BSeries.SDCard
{
	public abstract class SDFileLoaderBase : CheckDisposable, ISDFileLoader
	{
		#region Properties

		public abstract long TotalBytes { get; }

		public bool IsImage { get; protected set; }

		public string TmpFileName { get; protected set; }

		protected bool isLoaded;

		/// <summary>
		/// A stale flag alone does not count: the temp file must still exist on disk.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return (isLoaded && !string.IsNullOrEmpty(TmpFileName) && File.Exists(TmpFileName));
			}
			protected set
			{
				isLoaded = value;
			}
		}

		/// <summary>
		/// Loading means an event exists and is not yet set; WaitOne(0) tests this without
		/// blocking.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				if (remoteFileLoadingEvent == null)
				{
					return false;
				}

				return !remoteFileLoadingEvent.WaitOne(0);
			}
		}

		public long DownloadedBytes { get; protected set; }

		#endregion

		// Events
		public event EventHandler<SDFileLoadArgs> ProgressChanged;

		public event EventHandler<SDFileLoadArgs> LoadComplete;

		protected void OnLoadProgressChanged(Exception ex = null)
		{
			// Reports the temp stream position, or 0 if the stream is already closed.
			ProgressChanged?.Invoke(this, new SDFileLoadArgs(tmpFileWriteStream == null ? 0 : tmpFileWriteStream.Position, ex));
		}

		/// <summary>
		/// Closes everything first, then marks the file loaded only when the byte count exactly
		/// equals TotalBytes.
		/// </summary>
		protected void OnLoadComplete(long downloadedBytes, Exception ex = null)
		{
			EndLoad();

			if (downloadedBytes == TotalBytes)
			{
				IsLoaded = true;
			}

			LoadComplete?.Invoke(this, new SDFileLoadArgs(downloadedBytes, ex));
		}

		#region Construction and destruction

		protected IDebugLog log;

		protected ConString conString;

		protected ManualResetEvent remoteFileLoadingEvent;

		protected string sdFileName;

		protected FileStream tmpFileWriteStream;

		protected BinaryWriter tmpFileWriter;

		protected long currentlyDownloadedBytes;

		private object _tmpFileLock = new object();

		private object _sdFileLock = new object();

		protected SDFileLoaderBase(ConString conString)
		{
			log = DebugLogManager.GetLogger(GetType());
			this.conString = conString;
		}

		#endregion

		#region Загрузка

		/// <summary>
		/// Does nothing when the file is already loaded or loading, and returns the existing
		/// handle, which becomes signalled when the remote transfer ends.
		/// </summary>
		public WaitHandle BeginLoad()
		{
			if (!IsLoaded && !IsLoading)
			{
				OpenLocalTmpFile();

				lock (_sdFileLock)
				{
					BeginOpenSDFile();
				}

				if (log.IsInfoEnabled)
				{
					log.InfoFormat(global::Peldatro.BSeries.LogMessages.Log_SDFL_BeginOpenSDFile, sdFileName, conString.ip, GetType().Name);
				}
			}

			return remoteFileLoadingEvent;
		}

		private bool _isClosingSDFile;

		/// <summary>
		/// Closes the local file first, then the remote one. The _isClosingSDFile flag makes a call
		/// that arrives while another close is running skip CloseSDFile instead of waiting on the
		/// lock. It returns true unless CloseSDFile reports an incomplete download.
		/// </summary>
		public bool EndLoad(int timeout = 0)
		{
			bool isSDFileDownloaded = true;

			CloseLocalTmpFile();

			if (IsLoading)
			{
				if (!_isClosingSDFile)
				{
					lock (_sdFileLock)
					{
						try
						{
							_isClosingSDFile = true;
							isSDFileDownloaded = CloseSDFile(timeout);
						}
						finally
						{
							_isClosingSDFile = false;
						}
					}
				}

				if (log.IsInfoEnabled)
				{
					log.InfoFormat(global::Peldatro.BSeries.LogMessages.Log_SDFL_CloseSDFile, sdFileName, conString.ip, GetType().Name);
				}
			}

			return isSDFileDownloaded;
		}

		/// <summary>
		/// Incoming chunks count from byte 0 of the remote file, while a reopened temp file starts
		/// at its existing length. Bytes already on disk are skipped: with 1000 bytes present and
		/// 600-byte chunks, the first chunk is skipped (600 ≤ 1000) and the second writes its bytes
		/// 400–599 (200 bytes).
		/// </summary>
		protected void WriteLocalTmpFile(byte[] bytesToWrite, int length)
		{
			lock (_tmpFileLock)
			{
				if (tmpFileWriteStream != null && tmpFileWriter != null && tmpFileWriteStream.CanWrite)
				{
					currentlyDownloadedBytes += length;

					if (tmpFileWriteStream.Position >= currentlyDownloadedBytes)
					{
						return;
					}

					int alreadyWritten = (int)(tmpFileWriteStream.Position - (currentlyDownloadedBytes - length));

					tmpFileWriter.Write(bytesToWrite, alreadyWritten, length - alreadyWritten);
					DownloadedBytes = currentlyDownloadedBytes;

					if (log.IsTraceEnabled)
					{
						log.TraceFormat(LogMessages.Log_SDFL_WriteLocalTmpFile, length, TmpFileName, conString.ip);
					}
				}
			}
		}

		/// <summary>
		/// Creates a new temp file when none exists, or reopens the existing one in Append mode so
		/// a later BeginLoad resumes after the bytes already saved.
		/// </summary>
		private void OpenLocalTmpFile()
		{
			lock (_tmpFileLock)
			{
				if (tmpFileWriteStream == null)
				{
					currentlyDownloadedBytes = 0;

					if (string.IsNullOrEmpty(TmpFileName) || !File.Exists(TmpFileName))
					{
						// GetTempFileName creates an empty file; it is deleted and only its unique
						// name is reused with a different ending.
						string tmpFileName = Path.GetTempFileName();

						File.Delete(tmpFileName);

						if (IsImage)
						{
							// Photos keep the temp name without extension, then add "_" plus the
							// cleaned SD name and ".jpg"; other recordings have ".tmp" replaced by
							// ".264".
							TmpFileName = tmpFileName.Substring(0, tmpFileName.LastIndexOf('.')) + "_" + ToFileNamePart(sdFileName) + ".jpg";
						}
						else
						{
							TmpFileName = tmpFileName.Replace(".tmp", ".264");
						}

						tmpFileWriteStream = new FileStream(TmpFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
					}
					else
					{
						tmpFileWriteStream = new FileStream(TmpFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
					}

					tmpFileWriter = new BinaryWriter(tmpFileWriteStream);

					if (log.IsInfoEnabled)
					{
						log.InfoFormat(LogMessages.Log_SDFL_OpenLocalTmpFile, GetType().Name, TmpFileName, conString.ip, tmpFileWriteStream.Length);
					}
				}
			}
		}

		/// <summary>
		/// Replaces every character that Path.GetInvalidFileNameChars lists with '_'; null or empty
		/// input is returned unchanged.
		/// </summary>
		private static string ToFileNamePart(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}

			char[] invalidChars = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();

			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalidChars, chars[i]) >= 0)
				{
					chars[i] = '_';
				}
			}

			return new string(chars);
		}

		private void CloseLocalTmpFile()
		{
			lock (_tmpFileLock)
			{
				if (tmpFileWriter != null)
				{
					if (log.IsInfoEnabled)
					{
						log.InfoFormat(LogMessages.Log_SDFL_CloseLocalTmpFile, GetType().Name, TmpFileName, conString.ip, currentlyDownloadedBytes, (tmpFileWriteStream == null ? 0 : tmpFileWriteStream.Length));
					}

					tmpFileWriter.Close();
					tmpFileWriter.Dispose();
					tmpFileWriter = null;
				}

				if (tmpFileWriteStream != null)
				{
					tmpFileWriteStream.Close();
					tmpFileWriteStream.Dispose();
					tmpFileWriteStream = null;
				}
			}
		}

		/// <summary>
		/// Creates the new unsignalled event before disposing the old one, so the field never holds
		/// a disposed handle.
		/// </summary>
		protected virtual void BeginOpenSDFile()
		{
			if (remoteFileLoadingEvent != null)
			{
				ManualResetEvent tmp = remoteFileLoadingEvent;

				remoteFileLoadingEvent = new ManualResetEvent(false);

				tmp.Dispose();
			}
			else
			{
				remoteFileLoadingEvent = new ManualResetEvent(false);
			}
		}

		/// <summary>
		/// Setting the event ends IsLoading and releases anyone waiting on the handle from
		/// BeginLoad.
		/// </summary>
		protected virtual bool CloseSDFile(int timeout)
		{
			remoteFileLoadingEvent?.Set();

			return true;
		}

		#endregion

		/// <summary>
		/// Ends any running load before releasing the event, since EndLoad relies on that event
		/// through IsLoading.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (log.IsInfoEnabled)
			{
				log.InfoFormat(LogMessages.Log_SDFL_Dispose, GetType().Name, sdFileName, conString.ip);
			}

			if (disposing && IsLoading)
			{
				EndLoad();
			}

			if (disposing && remoteFileLoadingEvent != null)
			{
				remoteFileLoadingEvent.Dispose();
				remoteFileLoadingEvent = null;
			}

			base.Dispose(disposing);
		}
	}
}
