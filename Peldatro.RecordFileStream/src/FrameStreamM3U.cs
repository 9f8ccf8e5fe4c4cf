using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.RecordFileStream.Properties;
using VideoSource;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Поток кадров из m3u-файла
	/// </summary>
	public class FrameStreamM3U : FrameStream
	{
		#region константы и переменные
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// текущий каталог для хранения временных копий файлов
		/// </summary>
		private readonly string fileTempPath = Path.GetTempPath();
		/// <summary>
		/// имя m3u-файла, измененное таким образом, чтобы оно соответствовало имени m3u-файла на камере или Archive Recorder
		/// </summary>
		private string playListUri = "";
		//m3u-файл обрабатывается по частям, каждая из которых передает один ts-файл для чтения кадров
		private class PartFrameStream
		{
			public FrameStream FrameStream { get; }
			public int SpecifiedDuration { get; }
			public DateTime Timetag { get; }
			/// <summary>
			/// общий размер фреймов в текущем ts-файле
			/// </summary>
			public long TotalBytes => FrameStream?.TotalBytes ?? 0;
			/// <summary>
			/// время азвписи первого фрейма
			/// </summary>
			public DateTime FirstFrameTime => FrameStream?.FirstFrameTime ?? DateTime.MinValue;
			/// <summary>
			/// время записи последнего фрейма
			/// </summary>
			public DateTime LastFrameTime => FrameStream?.LastFrameTime ?? DateTime.MinValue;
			/// <summary>
			/// полное имя ts-файла записи (локфльной копии)
			/// </summary>
			public string FileFullName => FrameStream.FileFullName??"";
			/// <summary>
			/// продолжительность, мс
			/// </summary>
			public long Duration => FrameStream?.Duration ?? 0;

			public PartFrameStream(FrameStream frameStream, int specifiedDuration)
			{
				FrameStream = frameStream;
				SpecifiedDuration = specifiedDuration;
				Timetag = DateTime.Now;
				// The segment's stream is opened as soon as it is wrapped, so its times and size
				// are available right away.
				frameStream.Open();
			}
		}
		/// <summary>
		/// Хранит локальные копии файлов. Ключ - полное имя файла, значение - полное имя копии (во временном каталоге)
		/// </summary>
		private Dictionary<string, string> tmpFiles = new Dictionary<string, string>();
		/// <summary>
		/// закончена манипуляция с копиями файлов 
		/// </summary>
		private ManualResetEventSlim tmpFilesEvent = new ManualResetEventSlim(true);
		/// <summary>
		/// требуется срочно прервать операции загрузки данных
		/// </summary>
		private ManualResetEvent stopLoadEvent = new ManualResetEvent(false);

		private List<PartFrameStream> frameStreamsTs = new List<PartFrameStream>();
		/// <summary>
		/// индекс в списке frameStreamsTs (PartFrameStream) кадров которого выдаются
		/// </summary>
		private int currentFrameStreamIndex = -1;
		/// <summary>
		/// загрузка ts-файла из m3u-потока завершена
		/// </summary>
		private ManualResetEventSlim frameStreamOpened = new ManualResetEventSlim(false);
		/// <summary>
		/// Загрузка всех ts-файлов, перечисленных в m3u-файле
		/// </summary>
		private ManualResetEventSlim loadFileFromPlayListComplete = new ManualResetEventSlim(false);

		/// <summary>
		/// One id per instance, sent with every HTTP request as X-Playback-Session-Id.
		/// </summary>
		private readonly string playerSessionId = Guid.NewGuid().ToString();

		/// <summary>
		/// источник отмены операций при закрытии файла
		/// </summary>
		private CancellationTokenSource closeFileTokenSource = new CancellationTokenSource();
		private CancellationToken closeFileToken;

		/// <summary>
		/// в m3u-плейлисте имеется ссылка на каждый ts-файл. Период расположения тегов этих ссылок #EXTINF:
		/// </summary>
		private static Regex fileDurationTemplate = new Regex(@"^#EXTINF:(?<duration>\d+){1}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		private DateTime previousVideoFrameTime = DateTime.MinValue;
		//минимальная продолжительность видеофреймов
		private int minVideoFrameDuration = int.MaxValue;
		#endregion

		#region события класса
		public class FrameStreamM3UEventArgs : EventArgs
		{
			private readonly DateTime eventTime;
			private readonly string sourceFileName;
			private readonly string copyFileName;
			private readonly DateTime firstFrameTime;
			private readonly DateTime lastFrameTime;
			private readonly long duration;
			/// <summary>
			/// время начала открытия ts-файла
			/// </summary>
			public DateTime EventTime => eventTime;
			/// <summary>
			/// имя открытого ts-файла
			/// </summary>
			public string SourceFileName => sourceFileName;
			/// <summary>
			/// имя локальной копии ts-файла
			/// </summary>
			public string CopyFileName => copyFileName;
			/// <summary>
			/// время первого фрейма в файле
			/// </summary>
			public DateTime FirstFrameTime => firstFrameTime;
			/// <summary>
			/// время последнего фрейма в файле
			/// </summary>
			public DateTime LastFrameTime => lastFrameTime;
			/// <summary>
			/// продолжительность ts-файла, мс
			/// </summary>
			public long Duration => duration;

			public FrameStreamM3UEventArgs(string sourceFileName, DateTime firstFrameTime, DateTime lastFrameTime, long duration = 0, string copyFileName = "")
			{
				eventTime = DateTime.Now;
				this.sourceFileName = sourceFileName;
				this.copyFileName = copyFileName;
				this.firstFrameTime = firstFrameTime;
				this.lastFrameTime = lastFrameTime;
				this.duration = duration;
			}
		}
		public delegate void FileLoadedDelegate(object sender, FrameStreamM3UEventArgs args);
		public event FileLoadedDelegate FileLoaded;
		public delegate void FilePlayBeginDelegate(object sender, FrameStreamM3UEventArgs args);
		public event FilePlayBeginDelegate FilePlayBegin;
		public delegate void FileDeleteDelegate(object sender, FrameStreamM3UEventArgs args);
		public event FileDeleteDelegate FileDelete;
		#endregion

		#region свойства
		/// <summary>
		/// имя плэйлиста с учетом его параметров GET-запроса
		/// </summary>
		private string fullPlayListUri
		{
			get
			{
				//В первых м3у-файлах на выходе из маркет-плэйса параметров не было.
				string result = playListUri;
				if (!string.IsNullOrWhiteSpace(UserSessionId))
				{
					result += $"{(!result.Contains("?") ? "?" : "&")}session={UserSessionId}";
				}
				return result;
			}
		}
		/// <summary>
		/// имя плэйлиста без параметров GET-запроса
		/// </summary>
		public override string FileName => playListUri;
		/// <summary>
		/// имя плэйлиста без параметров GET-запроса
		/// </summary>
		public override string FileFullName => playListUri;
		/// <summary>
		/// идентификатор пользовательской сессии, должен быть настроен в конструкторе и соответствовать сессии вошедшего на облако пользователя
		/// </summary>
		public string UserSessionId { get; set; }
		/// <summary>
		/// параметр доступа DVC-приложения
		/// </summary>
		public string ServiceAccessToken { get; set; }
		/// <summary>
		/// параметр запрашивающего видео облачного сервиса
		/// </summary>
		public string Signature { get; set; }
		/// <summary>
		/// пользовательский аккаунт вошедший на облако
		/// </summary>
		public string UserAccessToken { get; set; }
		#endregion

		/// <summary>
		/// Создание объекта для доступа к потоку кадров внешнего тс-файла
		/// </summary>
		public FrameStreamM3U(string playListUri) : this(playListUri, DateTime.Now) { }
		/// <summary>
		/// Создание объекта для доступа к потоку кадров внешнего тс-файла
		/// </summary>
		public FrameStreamM3U(string playListUri, DateTime firstFrameTime)
		{
			this.playListUri = playListUri;
			this.firstFrameTime = firstFrameTime;
			closeFileToken = closeFileTokenSource.Token;
		}

		/// <summary>
		/// Открытие потока кадров из файла
		/// </summary>
		public override void Open()
		{
			// Creators are loaded on every call, but the refresh and cleanup threads start only on
			// the first Open.
			FrameStreamFactory.LoadCreators();
			if (!isOpen)
			{
				isOpen = true;
				Refresh();
				new Thread(AutoRefresh)
				{
					CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
					CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
					IsBackground = true
				}.Start();

				new Thread(RemoveObsoleteFiles)
				{
					CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
					CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
					IsBackground = true
				}.Start();
			}
		}

		#region загрузка м3у-файлов и ts-файлов
		/// <summary>
		/// Загрузка первоначальной копии m3u-файла и его обработка
		/// </summary>
		public void Refresh()
		{
			try
			{
				//проверяем на неверный порядок вызова операций
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}
				//проверяем на корректность входного пути
				if (string.IsNullOrEmpty(playListUri))
				{
					throw new SourceNameParseException("");
				}

				//генерируем имя выходного файла
				string fileName = Path.Combine(fileTempPath, Path.GetRandomFileName());
				// The random temp name takes the playlist's extension. Slashes are turned into
				// backslashes so the URI is treated as a local path.
				fileName = fileName.Replace(Path.GetExtension(fileName), Path.GetExtension(playListUri.Replace("/", "\\")));
				LoadFile(fullPlayListUri, fileName);

				//если загружен хотя бы один файл
				if (tmpFiles.Count == 0 || !tmpFiles.ContainsKey(fullPlayListUri))
				{
					throw new PlaylistLoadException(fullPlayListUri);
				}

				//прослушиваем плейлист и подгружаем содержимое из него
				Task.Run(() =>
				{
					LoadFileFromPlayList(tmpFiles[fullPlayListUri]);
				});
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new FileOpeningException(FileFullName, ex);
			}
		}

		/// <summary>
		/// запуск в отдельном потоке операций с м3у-файлом
		/// </summary>
		private void AutoRefresh()
		{
			try
			{
				while (!stopLoadEvent.WaitOne(0) && !closeFileToken.IsCancellationRequested)
				{
					//ждем, когда завершится загрузка частей ts-файлов из потока m3u
					loadFileFromPlayListComplete.Wait(closeFileToken);

					lock (tmpFiles)
					{
						if (tmpFiles.ContainsKey(fullPlayListUri))
						{
							try
							{
								// The previous playlist copy is deleted and its entry blanked. The
								// empty value marks a failed reload, which the check after
								// LoadFile relies on.
								File.Delete(tmpFiles[fullPlayListUri]);
								tmpFiles[fullPlayListUri] = "";
							}
							catch { }
						}
					}

					DateTime refreshTime = DateTime.Now;
					string fileName = Path.Combine(fileTempPath, Path.GetRandomFileName());
					fileName = fileName.Replace(Path.GetExtension(fileName), Path.GetExtension(playListUri.Replace("/", "\\")));
					LoadFile(fullPlayListUri, fileName);

					if (tmpFiles.ContainsKey(fullPlayListUri) && !string.IsNullOrEmpty(tmpFiles[fullPlayListUri]))
					{
						//в отдельном треде выполняется загрузка списка файлов и подгрузка фреймов из ts-файлов
						LoadFileFromPlayList(tmpFiles[fullPlayListUri]);
					}

					// Each refresh cycle lasts at least 3 s. For example, a fetch that took 1200
					// ms is followed by a 1800 ms sleep.
					double duration = (DateTime.Now - refreshTime).TotalMilliseconds;
					if (duration < 3000)
					{
						Thread.Sleep((int)(3000 - duration));
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(new PlaylistAutoRefreshException(fullPlayListUri, e));
			}
		}

		/// <summary>
		/// Загрузка копии файла для локального доступа к нему
		/// </summary>
		/// <param name="sourceFileName">полный путь в процессе загрузки файла</param>
		/// <param name="destinationFileName">полный путь локально загруженного файла</param>
		private void LoadFile(string sourceFileName, string destinationFileName = "")
		{
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			if (log.IsDebugEnabled)
			{
				log.DebugFormat(Messages.Log_FileLoadStart, sourceFileName);
			}
			// Only a call that found the event set will set it again. LoadFileFromPlayList resets
			// the event before loading segments, so the nested LoadFile calls leave it reset until
			// the playlist pass ends.
			bool resetTmpFileEvent = tmpFilesEvent.IsSet;
			try
			{
				if (string.IsNullOrEmpty(destinationFileName))
				{
					destinationFileName = Path.Combine(fileTempPath, Path.GetRandomFileName());
					destinationFileName = destinationFileName.Replace(Path.GetExtension(destinationFileName), Path.GetExtension(sourceFileName.Replace("/", "\\")));
				}

				//блокируем чтение удаленно скопированного файла
				tmpFilesEvent.Reset();
				WebRequest request = WebRequest.Create(sourceFileName);
				if (request is HttpWebRequest)
				{
					LoadFileFromHttp((HttpWebRequest)request, destinationFileName);
				}
				else if (request is FileWebRequest)
				{
					LoadFileFromDiskFile(sourceFileName, destinationFileName);
				}
				else
				{
					throw new UnknownRequestTypeException(request.GetType(), sourceFileName);
				}

				lock (tmpFiles)
				{
					if (tmpFiles.ContainsKey(sourceFileName))
					{
						tmpFiles[sourceFileName] = destinationFileName;
					}
					else
					{
						tmpFiles.Add(sourceFileName, destinationFileName);
					}
				}
			}
			catch (ThreadAbortException) { return; }
			catch (Exception ex)
			{
				ExceptionManager.Publish(new LocalCopyFileException(sourceFileName, "FrameStreamM3U", ex));
			}
			finally
			{
				//разрешаем чтение удаленно скопированного файла
				if (resetTmpFileEvent)
				{
					tmpFilesEvent.Set();
				}
			}
		}

		private void LoadFileFromHttp(HttpWebRequest request, string destinationFileName)
		{
			long readCount = 0;
			long loadedFileLength = 0;
			try
			{
				request.ProtocolVersion = HttpVersion.Version11;
				request.Method = "GET";
				request.UserAgent = "FrameStreamM3U version 0.4";
				// An empty proxy sends requests directly instead of through the system default
				// proxy.
				request.Proxy = new WebProxy();

				// Every request from one player instance carries the same session id.
				request.Headers.Add("X-Playback-Session-Id", playerSessionId);
				//параметры доступа передаются только серверу плейлиста
				if (IsPlayListServer(request.RequestUri))
				{
					if (!string.IsNullOrWhiteSpace(ServiceAccessToken))
					{
						request.Headers.Add("X-Auth-Out-Key", ServiceAccessToken);
					}
					if (!string.IsNullOrWhiteSpace(Signature))
					{
						request.Headers.Add("X-Auth-Out-Signature", Signature);
					}
					if (!string.IsNullOrWhiteSpace(UserAccessToken))
					{
						request.Headers.Add("X-Access-Token", UserAccessToken);
					}
				}

				if (log.IsDebugEnabled)
				{
					log.DebugFormat(Messages.Log_StreamRequestSended, request.RequestUri);
				}

				using (WebResponse response = request.GetResponse())
				using (Stream responseStream = response.GetResponseStream())
				using (FileStream fileStream = new FileStream(destinationFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					loadedFileLength = response.ContentLength;
					byte[] buffer = new byte[20480];//20 kB
					// Reading stops once ContentLength bytes have arrived (a length of -1, as in a
					// chunked answer, sets no limit), the server closes the connection or the
					// stream is disposed.
					while (!IsDisposed && (loadedFileLength < 0 || readCount < loadedFileLength))
					{
						var waiter = responseStream.BeginRead(buffer, 0, buffer.Length, null, null);
						// Waiting on stopLoadEvent as well lets Dispose cut a stalled download
						// short. Index 1 means a stop was requested; the partial copy is kept and
						// is not added to tmpFiles.
						int signaledIndex = WaitHandle.WaitAny(new WaitHandle[] { waiter.AsyncWaitHandle, stopLoadEvent });
						if (signaledIndex == 0)
						{
							int count = responseStream.EndRead(waiter);
							if (count > 0)
							{
								readCount += count;
								fileStream.Write(buffer, 0, count);
								fileStream.Flush();
							}
							else
							{
								// A zero-byte read means the server closed the connection, so
								// the download ends; a shortfall is logged below.
								break;
							}
						}
						else
						{
							return;
						}
					}
				}
			}
			catch (ThreadAbortException) { return; }
			catch (Exception ex)
			{
				ExceptionManager.Publish(new TmpFileStreamReadException(request.RequestUri.ToString(), "FrameStreamM3U", readCount, loadedFileLength, ex));
			}
			finally
			{
				// A shortfall is logged whether the download was stopped or failed.
				if (readCount < loadedFileLength)
				{
					log.ErrorFormat(Messages.Log_FileLoadTermination, request.RequestUri, readCount, loadedFileLength);
				}
			}
		}

		private void LoadFileFromDiskFile(string sourceFileName, string destinationFileName)
		{
			File.Copy(sourceFileName, destinationFileName);
		}

		/// <summary>
		/// адрес находится на том же сервере, что и плейлист
		/// </summary>
		private bool IsPlayListServer(Uri requestUri)
		{
			Uri playList;
			return requestUri != null
				&& Uri.TryCreate(playListUri, UriKind.Absolute, out playList)
				&& Uri.Compare(playList, requestUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// ссылка плейлиста указывает на источник того же вида, что и сам плейлист
		/// (локальный плейлист - на файлы, сетевой плейлист - на http/https-ресурсы)
		/// </summary>
		private bool IsPlayListSegment(string segmentUri)
		{
			Uri playList, segment;
			if (!Uri.TryCreate(playListUri, UriKind.Absolute, out playList) || !Uri.TryCreate(segmentUri, UriKind.Absolute, out segment))
			{
				return false;
			}
			if (playList.IsFile)
			{
				return segment.IsFile;
			}
			// A network playlist accepts only http and https segments, so file links inside it are
			// skipped with a warning.
			return segment.Scheme == Uri.UriSchemeHttp || segment.Scheme == Uri.UriSchemeHttps;
		}

		/// <summary>
		/// загрузка ts-файлов согласно m3u-плейлиста
		/// </summary>
		/// <param name="playListFile">полное имя локальной копии m3u-файла</param>
		private void LoadFileFromPlayList(string playListFile)
		{
			try
			{
				if (string.IsNullOrEmpty(playListFile))
				{
					throw new UnknownPlaylistNameException();
				}
				if (loadFileFromPlayListComplete != null)
				{
					loadFileFromPlayListComplete.Reset();
				}
				// Keeping the event reset for the whole pass makes Dispose wait until playlist
				// processing ends before deleting copies.
				tmpFilesEvent.Reset();
				using (TextReader tr = new StreamReader(playListFile))
				{
					string path;
					int specifiedDuration = 0;
					PartFrameStream frameStream = null;
					//пока не ткнули
					while (!stopLoadEvent.WaitOne(0) && (path = tr.ReadLine()) != null)
					{
						Match fileDurationMatch = fileDurationTemplate.Match(path);
						if (fileDurationMatch.Success)
						{
							// Only the integer part of the #EXTINF value is taken, so
							// "#EXTINF:9.97," gives 9. The value applies to the next segment link.
							specifiedDuration = Convert.ToInt32(fileDurationMatch.Groups[1].Value);
						}
						//256598592С35-481_2008-01-01_02-55-02.ts
						else if (!path.StartsWith("#") && !tmpFiles.ContainsKey(path))
						{
							if (!IsPlayListSegment(path))
							{
								log.WarnFormat("пропущена ссылка плейлиста: {0}", path);
								continue;
							}
							//каждый ts-файл копируем на диск
							LoadFile(path);
							if (tmpFiles.ContainsKey(path))
							{
								//при обработке очередного ts-файла передаем само время его записи
								DateTime emulatedRecordTime = DateTime.Now;
								//проверяем на наличие первоначального кадра в индексе - так начинаем очередной цикл наблюдения
								lock (frameStreamsTs)
								{
									if (frameStreamsTs.Count > 0)
									{
										var previousFrameStream = frameStreamsTs.Last().FrameStream;
										// The next segment is stamped to start where the previous
										// one ends. Once a video frame gap has been measured, that
										// is the previous last frame plus the smallest gap; for
										// example, a last frame at 12:00:09.960 and a 40 ms gap
										// give 12:00:10.000. Before any gap is known, it is the
										// previous first frame plus its duration.
										emulatedRecordTime = (minVideoFrameDuration < int.MaxValue) ?
											previousFrameStream.LastFrameTime.AddMilliseconds(minVideoFrameDuration) :
											previousFrameStream.FirstFrameTime.AddMilliseconds(previousFrameStream.Duration);
									}
								}

								frameStream = new PartFrameStream(FrameStreamFactory.CreateFrameStream(tmpFiles[path], emulatedRecordTime), specifiedDuration);

								string fileName = Path.GetFileName(path);
								// Subscribers are called on the thread pool so a slow handler does
								// not delay loading of the next segment.
								Task.Factory.StartNew(new Action(() =>
								{
									OnFileLoaded(fileName, Path.GetFileName(frameStream.FileFullName), frameStream.FirstFrameTime, frameStream.LastFrameTime, frameStream.Duration);
								}));
								//запоминаем новый frameStream
								lock (frameStreamsTs)
								{
									frameStreamsTs.Add(frameStream);
								}
								// The first loaded segment releases GetFrame, GetNearIntraPosition
								// and GetNextFrame, which wait up to 30 s for it.
								frameStreamOpened.Set();
							}
						}
					}
				}
			}
			catch (ThreadAbortException) { return; }
			catch (Exception e)
			{
				ExceptionManager.Publish(new FilesByPlaylistLoadingException(playListFile, e));
			}
			finally
			{
				if (loadFileFromPlayListComplete != null)
				{
					loadFileFromPlayListComplete.Set();
				}
				tmpFilesEvent.Set();
			}
		}
		#endregion

		/// <summary>
		/// получение кадра из файла с позиции position
		/// </summary>
		/// <param name="position">позиция кадра в файле</param>
		/// <param name="frame">данные кадра</param>
		/// <returns></returns>
		public override bool GetFrame(long position, RawFrame frame)
		{
			if (!frameStreamOpened.IsSet && !frameStreamOpened.Wait(30000, closeFileToken))
			{
				throw new FileOpeningException(FileName);
			}
			bool result = false;
			lock (frameStreamsTs)
			{
				long currentOffset = 0;
				currentFrameStreamIndex = 0;
				while (currentFrameStreamIndex < frameStreamsTs.Count)
				{
					// Positions address all listed segments as one stream laid end to end. With
					// sizes 1000 and 1500, position 1200 reads offset 200 of the second segment. A
					// position equal to a segment's size still goes to that segment.
					if (position - currentOffset > frameStreamsTs[currentFrameStreamIndex].TotalBytes)
					{
						currentOffset += frameStreamsTs[currentFrameStreamIndex].TotalBytes;
					}
					else
					{
						result = frameStreamsTs[currentFrameStreamIndex].FrameStream.GetFrame(position - currentOffset, frame);
						if (result)
						{
							Task.Factory.StartNew(new Action(() =>
							{
								OnFilePlayBegin(currentFrameStreamIndex);
							}));
							break;
						}
					}
					++currentFrameStreamIndex;
				}
			}
			return result;
		}

		/// <summary>
		/// получение позиции ближайшего к wantedTime ключевого кадра в файле
		/// </summary>
		/// <param name="wantedTime">требуемое время</param>
		/// <param name="type">направление прокрутки кадров</param>
		/// <exception cref="System.ArgumentException">Type должен быть prev или next</exception>
		/// <returns>позиция кадра в файле или -1, если позиция не определена</returns>
		public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType type)
		{
			if (!frameStreamOpened.IsSet && !frameStreamOpened.Wait(30000, closeFileToken))
			{
				throw new FileOpeningException(FileName);
			}
			long result = -1;
			long offset = 0;
			lock (frameStreamsTs)
			{
				//пройтись по индексу нужно несмотря на то, что m3u-файлы между собой связаны очевидно. Нужно ощущение того, что ключевой кадр есть
				foreach (PartFrameStream partFrameStream in frameStreamsTs)
				{
					if (partFrameStream.LastFrameTime < wantedTime)
					{
						offset += partFrameStream.TotalBytes;
					}
					else
					{
						result = partFrameStream.FrameStream.GetNearIntraPosition(wantedTime, type);
						if (result > -1)
						{
							result += offset;
							break;
						}
					}
				}
				// When nothing at or after the wanted time has a key frame, the search falls back
				// to the previous key frame in the first segment.
				if (result == -1 && type != PositionSeekType.Previous)
				{
					result = frameStreamsTs[0].FrameStream.GetNearIntraPosition(wantedTime, PositionSeekType.Previous);
				}
			}
			return result;
		}

		/// <summary>
		/// поиск следующего кадра от текущей позиции
		/// </summary>
		/// <param name="frame">данные кадра</param>
		/// <param name="type">тип кадра</param>
		/// <returns></returns>
		public override bool GetNextFrame(RawFrame frame, FrameType type)
		{
			if (!frameStreamOpened.IsSet && !frameStreamOpened.Wait(30000, closeFileToken))
			{
				throw new FileOpeningException(FileName);
			}
			if (currentFrameStreamIndex == -1)
			{
				if (frameStreamsTs.Count == 0)
				{
					return false;
				}
				// Adding the negated value sets the index to 0.
				Interlocked.Add(ref currentFrameStreamIndex, -currentFrameStreamIndex);
				Task.Run(new Action(() =>
				{
					OnFilePlayBegin(currentFrameStreamIndex);
				}));
			}
			bool result = false;
			lock (frameStreamsTs)
			{
				if (currentFrameStreamIndex < frameStreamsTs.Count)
				{
					result = frameStreamsTs[currentFrameStreamIndex].FrameStream.GetNextFrame(frame, type);
				}
				// When the current segment runs out, play moves to the next one only if it has
				// already been loaded. On the last segment, false is returned until the playlist
				// adds more.
				if (!result && currentFrameStreamIndex < frameStreamsTs.Count - 1)
				{
					Interlocked.Increment(ref currentFrameStreamIndex);
					result = frameStreamsTs[currentFrameStreamIndex].FrameStream.GetNextFrame(frame, type);
					Task.Run(() =>
					{
						OnFilePlayBegin(currentFrameStreamIndex);
					});
				}
			}
			if (frame.IsVideo)
			{
				if (previousVideoFrameTime != DateTime.MinValue && previousVideoFrameTime < frame.FrameTime)
				{
					//продолжительность между текущим и предыдущим видеокадрами
					int frameDuration = (int)(frame.FrameTime - previousVideoFrameTime).TotalMilliseconds;
					// Gaps of one second or more are ignored, so pauses and jumps between segments
					// do not shrink the minimum. The minimum feeds the start-time stamping of
					// newly loaded segments.
					if (frameDuration < 1000 && frameDuration < minVideoFrameDuration)
					{
						minVideoFrameDuration = frameDuration;
						log.WarnFormat("!! пересчитана минимальная продолжительность видеофрейма: {0} мс", minVideoFrameDuration);
					}
				}
				previousVideoFrameTime = frame.FrameTime;
			}
			return result;
		}

		#region вызов событий
		private void OnFileLoaded(string sourceFileName, string copyFileName, DateTime firstFrameTime, DateTime lastFrameTime, long duration)
		{
			if (FileLoaded != null)
			{
				try
				{
					FileLoaded(this, new FrameStreamM3UEventArgs(sourceFileName, firstFrameTime, lastFrameTime, duration, copyFileName));
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new FileSavingException(sourceFileName, ex));
				}
			}
		}

		/// <summary>
		/// обработка события старта просмотра очередного ts-файла
		/// </summary>
		private void OnFilePlayBegin(int frameStreamIndex)
		{
			string sourceFileName = "";
			if (FilePlayBegin != null)
			{
				try
				{
					PartFrameStream frameStream = frameStreamsTs[frameStreamIndex];
					if (frameStream != null)
					{
						// The source name is found by looking up the copy path in tmpFiles. If no
						// entry matches, First throws, and the error is published as a subscriber
						// error.
						sourceFileName = Path.GetFileName(tmpFiles.First(f => f.Value == frameStream.FileFullName).Key);
						FilePlayBegin(this, new FrameStreamM3UEventArgs(sourceFileName, frameStream.FirstFrameTime, frameStream.LastFrameTime, frameStream.Duration, Path.GetFileName(frameStream.FileFullName)));
					}
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new FileStartPlaySubscribersProcessingException(sourceFileName, ex));
				}
			}
		}

		/// <summary>
		/// обработка события удаления локальной копии ts-файла
		/// </summary>
		private void OnFileDelete(string fileFullName)
		{
			string sourceFileName = "";
			if (FileDelete != null)
			{
				try
				{
					lock (tmpFiles)
					{
						foreach (string fileName in tmpFiles.Keys)
						{
							if (tmpFiles[fileName] == fileFullName)
							{
								sourceFileName = fileName;
								break;
							}
						}
					}
					if (!string.IsNullOrEmpty(sourceFileName))
					{
						FileDelete(this, new FrameStreamM3UEventArgs(Path.GetFileName(sourceFileName), DateTime.MinValue, DateTime.MinValue));
					}
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new FileDeleteSubscribersProcessingException(sourceFileName, ex));
				}
			}
		}
		#endregion

		/// <summary>
		/// Удаление из индекса ts-файлов, время хранения в индексе которых превышает 2 минут
		/// </summary>
		private void RemoveObsoleteFiles()
		{
			try
			{
				List<PartFrameStream> obsoleteFileStreams = new List<PartFrameStream>();
				while (!closeFileTokenSource.IsCancellationRequested)
				{
					for (int streamIndex = 0; streamIndex < frameStreamsTs.Count; streamIndex++)
					{
						// Timetag is set when the segment is loaded, and the check runs every 30
						// s, so a local copy lives about 2 to 2.5 minutes.
						if ((DateTime.Now - frameStreamsTs[streamIndex].Timetag).TotalMinutes > 2)
						{
							File.Delete(frameStreamsTs[streamIndex].FileFullName);
							obsoleteFileStreams.Add(frameStreamsTs[streamIndex]);
						}
					}
					foreach (PartFrameStream obsoleteFileStream in obsoleteFileStreams)
					{
						string fileFullName = obsoleteFileStream.FileFullName;
						try
						{
							//FrameStream.Dispose вырабатывает исключение
							obsoleteFileStream.FrameStream.Dispose();
						}
						catch { }
						lock (frameStreamsTs)
						{
							frameStreamsTs.Remove(obsoleteFileStream);
						}
						// Removing a segment from the front shifts the later ones down by one, so
						// the play index is moved back to keep pointing at the same segment.
						Interlocked.Decrement(ref currentFrameStreamIndex);
						OnFileDelete(fileFullName);
					}
					obsoleteFileStreams.Clear();
					Thread.Sleep(30 * 1000);
				}
			}
			catch { }
		}

		#region для тестирования
		public static long createdM3UFileCounter = 0;
		public static long disposedM3UFileCounter = 0;
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			//остановка подгрузочных потоков
			closeFileTokenSource?.Cancel();
			if (disposing)
			{
				//требование завершить операции подгрузки из thread-ов
				stopLoadEvent?.Set();

				//удаление копий файлов
				try
				{
					//ждем, когда завершится подгрузка файлов и фреймов из них
					if (tmpFilesEvent.Wait(5000))
					{
						lock (tmpFiles)
						{
							foreach (string file in tmpFiles.Keys)
							{
								try
								{
									if (!string.IsNullOrEmpty(tmpFiles[file]))
									{
										File.Delete(tmpFiles[file]);
									}
									if (log.IsDebugEnabled)
									{
										log.DebugFormat(Messages.Log_DeleteTmpFileCopy, file, tmpFiles[file]);
									}
								}
								catch { }
							}
						}
					}
					else
					{
						throw new TmpFileCopyDeleteTimeoutException(FileFullName, "FrameStreamM3U");
					}
				}
				catch (ThreadAbortException) { }
				catch (Exception ex)
				{
					ExceptionManager.Publish(new TmpFileCopyDeleteException(FileFullName, "FrameStreamM3U", ex));
				}
				finally
				{
					tmpFiles.Clear();
				}

				//удаление всех фреймстримов из индекса загрузки
				lock (frameStreamsTs)
				{
					for (int i = 0; i < frameStreamsTs.Count; i++)
					{
						try
						{
							//FrameStream.Dispose вырабатывает исключение
							frameStreamsTs[i].FrameStream.Dispose();
							File.Delete(frameStreamsTs[i].FileFullName);
						}
						catch { }
					}
					frameStreamsTs.Clear();
				}
			}
		}
		#endregion
	}
}
