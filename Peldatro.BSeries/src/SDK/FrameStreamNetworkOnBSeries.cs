/*
 * Streams recorded video or snapshot files from a B-series device. FrameStreamNetworkOnBSeries
 * takes its time range from the file name and drives an SD loader that fills a temporary file. It
 * forwards the loader's progress, completion and error events, and waits in WaitForPreload until
 * enough data has arrived. For image files it hands the temporary file to
 * FrameStreamSnapshotOnBSeries. That class indexes snapshot files by the time in their names,
 * downloads each remote file block by block into a local folder, and decodes it as a bitmap. It
 * can also copy every snapshot to a destination folder, and deletes its local copies when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Camera;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.BSeries.SDCard;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries.SDK
{	
	#region FrameStreamNetworkOnBSeries
	/// <summary>
	/// Управление загрузкой файла в память и доступ к фреймам
	/// </summary>
	public class FrameStreamNetworkOnBSeries : FrameStreamNetwork, IPreloaded
	{
		/// <summary>
		/// The loader is owned by this stream and is disposed and set to null in Dispose, so
		/// members that use it check IsDisposed first.
		/// </summary>
		private ISDFileLoader _loader;
		private ConString _conString;
		private string _deviceName;
		public override long TotalBytes {
			get	{
				if(IsDisposed)
					return 0;

				return _loader.TotalBytes;
			}
		}

		public override bool IsFrameTypeStatic {
			get	{ return false; }
		}

		/// <summary>
		/// The file name must begin with two "yyyyMMddHHmmss" stamps split by '-', start then end.
		/// If the end is 15 minutes after the start, duration is 900000 ms. Any parse failure,
		/// including a missing second piece, is rethrown as SourceNameParseException.
		/// </summary>
		public FrameStreamNetworkOnBSeries(ConString conString, string devName, string fileName, FILE_INFO_EX hhFileInfo) : base(fileName)
		{
			IsHalfLoadingDisabled = false;

			_conString = conString;
			_deviceName = devName;

			try
			{
				string[] parts = fileName.Split('-');
				firstFrameTime = DateTime.ParseExact(parts[0], "yyyyMMddHHmmss", Thread.CurrentThread.CurrentCulture);
				lastFrameTime = DateTime.ParseExact(parts[1], "yyyyMMddHHmmss", Thread.CurrentThread.CurrentCulture);  
				duration = (long)(lastFrameTime - firstFrameTime).TotalMilliseconds;
			}
			catch(Exception e)
			{
				throw new SourceNameParseException(fileName, e);
			}
			this.ip = _conString.ip;
			this.channel = (int)_conString.channel;
			// The loader's events are wired before any BeginLoad call, so no progress or
			// completion is lost.
			_loader = new Peldatro.BSeries.SDCard.SDFileLoaderSDKv2(conString, hhFileInfo);
			_loader.ProgressChanged += new EventHandler<SDFileLoadArgs>(loader_ProgressChanged);
			_loader.LoadComplete += new EventHandler<SDFileLoadArgs>(loader_LoadComplete);		
		}

		/// <summary>
		/// Uses an empty device name and takes the file name from the device's file info.
		/// </summary>
		public FrameStreamNetworkOnBSeries(ConString conString, FILE_INFO_EX hhFileInfo) : this(conString, "", hhFileInfo.GetFileName(), hhFileInfo){}

		/// <summary>
		/// downloadedBytes is updated before the event is raised, so handlers see the new count.
		/// </summary>
		private void loader_ProgressChanged(object sender, SDFileLoadArgs e)
		{
			this.downloadedBytes = e.DownloadedBytes;
			OnLoadProgressChanged(new LoadProgressChangedArgs(e.DownloadedBytes));
		}

		/// <summary>
		/// An error is reported first, but OnLoadComplete still runs, so waiters are released on
		/// failure too.
		/// </summary>
		private void loader_LoadComplete(object sender, SDFileLoadArgs e)
		{						
			if(e.Error != null)
			{
				base.OnError(new FrameStreamErrorArgs(e.Error));
			}
			this.OnLoadComplete(e.DownloadedBytes);
		}

		public bool IsParallelLoadSupported {
			get	{ return false; }
		}
		
		public override bool IsLoaded {
			get	{
				if (IsDisposed) return false;
				
				// Loaded only when both the base flag and the loader agree.
				return base.IsLoaded && _loader.IsLoaded; 
			}
			protected set { base.IsLoaded = value; }
		}
		

		/// <summary>
		/// Saves the loader's wait handle and temporary file name, and CreateInternalFrameStream
		/// later reads the file name. A failure is wrapped, reported through OnError and also
		/// thrown.
		/// </summary>
		public override void BeginLoad()
		{
			if (IsDisposed) return;
			
			try 
			{
				tmpFileLoadingEvent = _loader.BeginLoad();
				tmpFileName = _loader.TmpFileName;
			} 
			catch (Exception e) 
			{
				FileOpeningException exception = new FileOpeningException(this.fileFullName, e);
				OnError(new FrameStreamErrorArgs(exception));
				throw exception;
			}
		}
		public bool EndLoad(int timeout)
		{
			if (IsDisposed) return false;
			
			return _loader.EndLoad(timeout);
		}
		/// <summary>
		/// Ожидание предварительной загрузки файла.
		/// </summary>
		protected override void WaitForPreload()
		{
			if (IsDisposed) return;
			
			// Elapsed time is measured by the clock rather than by summing sleeps, so slow wakeups
			// still count toward the timeout.
			DateTime start = DateTime.Now;

			int waitTimeMs = 100;
			int timeSpent = 0;
			// 1024 KB, so the byte threshold is 1048576.
			int downloadThresholdKb = 1024;

			// An image has to be fully loaded before it can be shown. The wait lasts up to
			// initialOpenTimeout seconds, checked every 100 ms; with a value of 5 that is about
			// 5000 ms.
			if (!IsDisposed && _loader.IsImage)
			{
				while (IsLoading
					   && !IsLoaded
					   && timeSpent < this.initialOpenTimeout * 1000)
				{
					Thread.Sleep(waitTimeMs);
					timeSpent = (int)(DateTime.Now - start).TotalMilliseconds;
				}
				// The load is ended only when the timeout ran out, not when the loop stopped
				// because loading finished.
				if (!IsDisposed && timeSpent >= this.initialOpenTimeout * 1000)
				{
					_loader.EndLoad(0);
					return;
				}
			}
			else
			{
				// Video smaller than the threshold is not waited for. Larger video waits until the
				// first MiB is in.
				if (!IsDisposed && _loader.TotalBytes > downloadThresholdKb * 1024)
				{
					while (!IsDisposed && IsLoading && _loader.DownloadedBytes < downloadThresholdKb * 1024 && timeSpent < this.initialOpenTimeout * 1000)
					{
						Thread.Sleep(waitTimeMs);
						timeSpent = (int)(DateTime.Now - start).TotalMilliseconds;
					}

					// Also covers loading that stopped early without reaching the threshold.
					if (!IsDisposed && _loader.DownloadedBytes < downloadThresholdKb * 1024)
						_loader.EndLoad(0);
				}
			}
		}
		
		/// <summary>
		/// For images, a snapshot stream is built over the single temporary file. Passing true
		/// makes it treat that name as a local file and delete it when the snapshot stream is
		/// disposed.
		/// </summary>
		protected override void CreateInternalFrameStream()
		{
			if (!IsDisposed && _loader.IsImage)
			{
				this.internalFrameStream = new FrameStreamSnapshotOnBSeries(this._conString, this._deviceName, new List<string>() {
				                                                            	tmpFileName
				                                                            }, true );
				this.internalFrameStream.GotFirstIntraFrame += internalFrameStream_GotFirstIntraFrame;
				// The temporary file may still be growing, so it is not marked complete.
				this.internalFrameStream.IsFileComplete = false;
			}
			else
				base.CreateInternalFrameStream();
		}

		void internalFrameStream_GotFirstIntraFrame(object sender, EventArgs e)
		{
			this.OnGotFirstIntraFrame();
		}

		/// <summary>
		/// Base cleanup runs first. A failure to close the temporary file is published rather than
		/// thrown, and the field is cleared in every case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			if (disposing && _loader != null)
			{
				try 
				{ 
					_loader?.Dispose(); 
				}
				catch (TmpFileStreamCloseException e) 
				{
					ExceptionManager.Publish(new FrameStreamDisposeException(GetType().Name, FileFullName, e));
				}
				finally
				{
					_loader = null;
				}
			}			
		}
	}
	#endregion
	
	#region FrameStreamSnapshotOnBSeries
	/// <summary>
	/// Управление загрузкой файла в память и доступ к фреймам
	/// </summary>
	public class FrameStreamSnapshotOnBSeries: FrameStreamSnapshot
	{
		/// <summary>
		/// Static, so SavePic runs one download at a time across all instances.
		/// </summary>
		private static readonly object accessLocker = new object();
		
		/// <summary>
		/// storageDir is shared by all instances and set once, as the system temp path plus this
		/// suffix.
		/// </summary>
		private const string storageDirSuffix = @"Peldatro\";
		private DirectSDKFileV1 directSDKFile;
		private long filePosition;
		private ConString conString;
		private long fileLength;
		private static string storageDir;

		//костылепротез для определения нужно ли сохранять в новом формате. 
		private bool _isNewSdk = false;
		
		public FrameStreamSnapshotOnBSeries(ConString conString, string devName, List<string> snapshotFileNames, bool isNewSdk = false)
		{
			this._isNewSdk = isNewSdk;
			this.snapshotFileNames = snapshotFileNames;
			this.conString = conString;
			this.ip = conString.ip;
			this.channel = (int)conString.channel;
			this.deviceName = devName;
			
			if (string.IsNullOrEmpty(storageDir))
			{
				storageDir = Path.GetTempPath() + storageDirSuffix;
			}
			if (this._isNewSdk)
			{
				foreach (string snapshotFile in snapshotFileNames)
				{
					this.tempFileNames.Add(snapshotFile,snapshotFile);
				}
				
			}
		}
		
		/// <summary>
		/// Maps each snapshot name to its local path. Every file listed here is deleted on Dispose,
		/// and SavePic removes entries when disk space runs low.
		/// </summary>
		private Dictionary<string, string> tempFileNames = new Dictionary<string, string>();
		
		public override void Open()
		{
			lock (InternalDisposeLockObject)
			{
				// Open runs once; later calls and calls after disposal do nothing.
				if (isOpen || IsDisposed) return;
				
				if (snapshotFileNames != null)
				{
					DateTime fileTime = DateTime.MinValue;

					if (_isNewSdk)
					{
						foreach (string fileName in snapshotFileNames)
						{
							// The time is the text after the last '_' up to the first '-'. A parse
							// failure here is not caught and leaves Open.
							string timeIncoded = fileName.Substring(fileName.LastIndexOf('_')+1).Split('-')[0];
							fileTime = DateTime.ParseExact(timeIncoded, @"yyyyMMddHHmmss", Thread.CurrentThread.CurrentCulture);
							// When two files share a time, the first one is kept.
							if (!this.snapshotFiles.ContainsKey(fileTime))
							{
								this.snapshotFiles.Add(fileTime, fileName);
							}
						}
					}
					else
					{
						// Names whose time cannot be read are published and removed from the list,
						// and i is stepped back so the next name is not skipped.
						for (int i = 0; i < snapshotFileNames.Count; i++)
						{
							string fileName = snapshotFileNames[i];
							fileTime = DateTime.MinValue;

							try
							{
								fileTime = DirectSDKFileV1.ExtractDateTimeFromFilePath(fileName);
								if (!this.snapshotFiles.ContainsKey(fileTime))
								{
									this.snapshotFiles.Add(fileTime, fileName);
								}
								fileTime = DateTime.MinValue;
							}
							catch(Exception e)
							{
								if (!(e is FileTimeParsingException))
									e = new FileTimeParsingException(fileName, e);

								ExceptionManager.Publish(e);
								snapshotFileNames.RemoveAt(i);
								i--;
							}
						}

					}

					if (this.snapshotFiles.Count > 0)
					{
						this.firstFrameTime = this.snapshotFiles.Keys.First();
						// The position is kept as the binary form of the first frame's DateTime.
						this.streamPosition = this.firstFramePosition = this.firstFrameTime.ToBinary();
						this.lastFrameTime = this.snapshotFiles.Keys.Last();
						this.duration = (long)(this.lastFrameTime - this.firstFrameTime).TotalMilliseconds;
					}
				}

				isOpen = true;
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			if (disposing)
			{
				// Both local copies and new-SDK temporary files are deleted.
				foreach (string file in tempFileNames.Values)
				{
					if (File.Exists(file))
						File.Delete(file);
				}

				// Prunes empty folders three levels deep (device, camera, date), matching the
				// ip\channel\date layout that LoadFile builds. Date folders without files go
				// first, then camera and device folders that are left with no subfolders.
				if (!_isNewSdk && Directory.Exists(storageDir))
				{

					DirectoryInfo dirInfo = new DirectoryInfo(storageDir);
					DirectoryInfo[] fnInfo = dirInfo.GetDirectories();
					if (fnInfo != null)
					{
						foreach (DirectoryInfo device in fnInfo)
						{
							DirectoryInfo[] camDir = device.GetDirectories();
							if (camDir == null || camDir.Length == 0)
							{
								device.Delete(true);
							}
							else
							{
								foreach (DirectoryInfo camera in camDir)
								{

									DirectoryInfo[] dateDir = camera.GetDirectories();
									if (dateDir == null || dateDir.Length == 0)
									{
										camera.Delete();
									}
									else
									{
										foreach (DirectoryInfo date in dateDir)
										{
											FileInfo[] files = date.GetFiles();
											if (files == null || files.Length == 0)
											{
												date.Delete(true);
											}
										}
										dateDir = camera.GetDirectories();
										if (dateDir == null || dateDir.Length == 0)
										{
											camera.Delete();
										}
									}
								}
							}
							camDir = device.GetDirectories();
							if (camDir == null || camDir.Length == 0)
							{
								device.Delete(true);
							}
						}
					}
				}

			}
		}
		
		protected override Bitmap LoadFile(string fileName)
		{
			// In old mode a file is downloaded on its first request to
			// storageDir\ip\channel\yyyy-MM-dd\name, and later requests reuse that copy.
			if (!this._isNewSdk&&!tempFileNames.ContainsKey(fileName))
			{
				DateTime fileTime = DirectSDKFileV1.ExtractDateTimeFromFilePath(fileName);
				string fileSaveName = conString.ip.ToString() + "\\" + conString.channel.ToString() + "\\" + fileTime.ToString("yyyy-MM-dd") + "\\" + Path.GetFileName(fileName);
				SavePic(storageDir + fileSaveName, fileName);
				tempFileNames.Add(fileName, storageDir + fileSaveName);
			}

			// In new mode only names passed to the constructor are present in the map.
			string filePath = tempFileNames[fileName];
			
			FileInfo fi = new FileInfo(filePath);
			// A missing or empty local file gives null instead of an exception.
			if (fi.Exists && fi.Length > 0)
			{
				try
				{
					using (Image sourceImage = Image.FromFile(filePath, true))//Побитовый перевод сохраняет байтовый формат - 3 байта на 1 пиксель. если использовать обычное приведение фреймов то по все трёх каналов усреднится значение в результате пиксели будут серыми
					{
						// Copying into a new Bitmap lets the source image be disposed, which
						// releases the file so Dispose can delete it.
						return new Bitmap(sourceImage);	//Приведение формата - 4 байта на 1 пиксель
					}
				}
				catch (ThreadAbortException ex)
				{
					// Thread aborts are passed on as they are; other errors are wrapped with the
					// file path.
					throw ex;
				}
				catch (Exception e)
				{
					throw new SnapshotLoadException(filePath, e);
				}
			}
			else
				return null;
		}

		
		public override void SaveFile(string destPath, string typeSuffix)
		{
			lock (cancelSave)
			{
				cancelSave = false;
				eraseCopied = false;
				isSavingFileNow = true;
				backedFileList.Clear();
			}
			try
			{
				// The cancel flag is checked before each file. When set, it is reset and the
				// method returns without finishing the rest.
				for (int i = 0; i < snapshotFileNames.Count; i++)
				{
					lock (cancelSave)
					{
						if ((bool)cancelSave)
						{
							cancelSave = false;
							return ;
						}
					}

					string fileName = snapshotFileNames[i];

					try
					{
						// In old mode '_' becomes '-' before the suffix is added: "cam_01.jpg"
						// with suffix "_a" becomes "cam-01_a.jpg".
						string file = Path.GetDirectoryName(destPath) + "\\" + ((_isNewSdk)? fileName.Replace(".jpg", typeSuffix + ".jpg") : Path.GetFileName(fileName).Replace('_', '-').Replace(".jpg", typeSuffix + ".jpg"));
						SavePic(file, fileName);
						backedFileList.Add(file);
						// Percent of files done: the first of four reports 25.
						savingProgressHandler?.Invoke((int)((((float)i + 1) / snapshotFileNames.Count) * 100));
					}
					catch (ThreadAbortException)
					{  }
					catch (RemoteSnapshotSaveCriticalException ex)
					{
						// A critical save error stops the whole run; other errors are published
						// and the loop goes on.
						throw ex;
					}
					catch (Exception e)
					{
						ExceptionManager.Publish(e);
					}
				}
			}
			finally
			{
				// When eraseCopied is set, every file copied in this run is deleted.
				if (eraseCopied)
				{
					foreach (string backedFile in backedFileList)
					{
						try
						{
							if (File.Exists(backedFile))
							{
								File.Delete(backedFile);
							}
						}
						catch
						{}
					}
					backedFileList.Clear();
				}
				
				isSavingFileNow = false;
			}
		}

		/// <summary>
		/// Загрузка файла в память и его написание на диск
		/// </summary>
		/// <param name="destPath"></param>
		public void SavePic(string destPath, string fileName)
		{
			lock (accessLocker)
			{
				try 
				{
					HHOPEN_FILE_INFO info = new HHOPEN_FILE_INFO();
					info.dwSocketTimeOut = 10 * 1000;
					info.hhFile.szFileName = fileName;

					Exception lastEx = null;

					DateTime startInitiation = DateTime.Now;
					// Opening the remote file is retried every 5 s. After 30 s a timeout exception
					// is thrown with the last error, and disposal during the wait returns quietly.
					while (directSDKFile == null)
					{
						if (IsDisposed) return;
						if ((DateTime.Now - startInitiation).TotalSeconds > 30)
							throw new RemoteFileOpeningException(this.ip, fileName, HHERR_CODE.HHERR_TIME_OUT, lastEx);
					
						try
						{
							directSDKFile = new DirectSDKFileV1(conString, info); 
						}
						catch (Exception exception) 
						{
							lastEx = exception;
							Thread.Sleep(5 * 1000);
						}
					}
					// The remote size comes from info once the remote file is open.
					fileLength = info.dwFileSize;

					bool isToDownload = true;
					
					// A local file of the same size is taken as already downloaded.
					if (File.Exists(destPath) && new FileInfo(destPath).Length == fileLength)
					{
						isToDownload = false;
					}

					if (!isToDownload) return;

					DirectoryInfo sourse = new DirectoryInfo(Path.GetDirectoryName(destPath));
					if (!sourse.Exists)
						sourse.Create();


					long freeBytesAvailable;
					long totalBytes;
					long totalFreeBytes;

					FSTools.GetDirFreeSpace(Path.GetTempPath(), out freeBytesAvailable, out totalBytes, out totalFreeBytes);

					// Needs free space of at least twice the file size. While short, it deletes
					// the first local copy in the map and checks again, and throws once none are
					// left.
					while (freeBytesAvailable < 2 * fileLength)
					{
						if (this.tempFileNames.Count > 0)
						{
							File.Delete(this.tempFileNames.Values.ToArray()[0]);
							this.tempFileNames.Remove(this.tempFileNames.Keys.ToArray()[0]);
						}
						else
							throw new NotEnoughSpaceOnDriveException(this.ip, this.FileFullName, freeBytesAvailable);

						FSTools.GetDirFreeSpace(storageDir, out freeBytesAvailable, out totalBytes, out totalFreeBytes);
					}

					uint remainingBytesCount = (uint)fileLength;
					// Reads in 256 KiB blocks, with the last block trimmed: 600000 bytes are read
					// as 262144, 262144 and 75712.
					uint bytesToRead = 262144;

					if (remainingBytesCount < bytesToRead)
						bytesToRead = remainingBytesCount;

					FileStream tmpFile = null;

					try
					{
						tmpFile = new FileStream(destPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
						while (remainingBytesCount > 0)
						{
							byte[] dataBlock = Read(bytesToRead, fileName);
							tmpFile.Write(dataBlock, 0, dataBlock.Length);
							tmpFile.Flush();
							remainingBytesCount -= bytesToRead;
							if (remainingBytesCount < bytesToRead)
								bytesToRead = remainingBytesCount;
						}
					}
					finally
					{
						tmpFile?.Close();
					}

					
					// The local file's times are set to the time in the remote file name.
					DateTime time = DirectSDKFileV1.ExtractDateTimeFromFilePath(fileName);
					FileInfo fi = new FileInfo(destPath);
					
					fi.CreationTime = time;
					fi.LastWriteTime = time;
					fi.LastAccessTime = time;
				}
				catch (ThreadAbortException)
				{
					return;
				}
				catch(Exception fatalError)
				{
					// An SDK error code anywhere in the exception chain is kept. A missing-memory
					// code is raised as critical, which makes SaveFile stop.
					SDKResponseCodeException sdkEx = fatalError.GetExceptionFromStack(e => e is SDKResponseCodeException) as SDKResponseCodeException;
					if (sdkEx != null)
					{
						HHERR_CODE errorCode = sdkEx.ErrorCode;
						fatalError = new RemoteSnapshotSaveException(ip, fileName, errorCode, fatalError);
						if (errorCode == HHERR_CODE.HHSDK_ERR_MEMORY_CAN_NOT_FOUND)
							fatalError = new RemoteSnapshotSaveCriticalException(ip, fileName, fatalError);
					}
					else
					{
						fatalError = new RemoteSnapshotSaveException(ip, fileName, fatalError);
					}

					throw fatalError;
				}
				finally 
				{
					// The remote handle is released on every exit so the next call opens it again.
					if (directSDKFile != null)
					{
						directSDKFile.Dispose();
						directSDKFile = null;
					}
				}
			}
		}
		/// <summary>
		/// Чтение блока данных из файла
		/// </summary>
		/// <param name="length"></param>
		/// <returns></returns>
		private byte[] Read(uint length, string fileName)
		{
			// Any block shorter than requested counts as a read failure, and filePosition only
			// advances after a full block.
			if (IsDisposed) return null;
			
			try
			{
				byte[] readResult = directSDKFile.Read(length, 1);
				
				if (readResult.Length != length)
					throw new RemoteFileReadException(ip, fileName, (Exception)null);

				filePosition += length;
				return readResult;
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (RemoteFileReadException)
			{
				throw;	
			}
			catch (Exception e)
			{
				throw new RemoteFileReadException(ip, fileName, e);
			}
		}
	}
	#endregion
}
