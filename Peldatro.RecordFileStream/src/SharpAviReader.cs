using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;
using VideoSource;
using Peldatro.CameraStream;

namespace Peldatro.RecordFileStream
{
	/// <summary>
	/// Класс для чтения файлов записи с использованием библиотеки SharpAvi.dll
	/// </summary>
	public class SharpAviReader : ICheckDisposable, IDisposable
	{
		#region Поля

		/// <summary>
		/// Сущность для чтения и записи файлов
		/// </summary>
		private FileStream fileStream;

		/// <summary>
		/// Объект для синхронизации доступа к FileStream
		/// </summary>
		private object fileStreamLockObject = new Object();

		/// <summary>
		/// Режим использования файла
		/// </summary>
		private FileAccess usedFileAccess = FileAccess.ReadWrite;

		/// <summary>
		/// Настройка об использовании списка индексов
		/// </summary>
		private bool usedIndexTableSetting;

		/// <summary>
		/// Класс для чтения списка чанков в файле записи
		/// </summary>
		private RiffCHUNK riffChunk;

		/// <summary>
		/// Класс для чтения видеопотоков из файла записи
		/// </summary>
		private SharpAviReaderVideoStream videoStream;

		/// <summary>
		/// Список классов для чтения аудиопотоков из файла записи
		/// </summary>
		private List<SharpAviReaderAudioStream> audioStreams;

		#endregion

		#region Свойства

		/// <summary>
		/// Имя файла записи
		/// </summary>
		public string FileName { get; private set; }

		/// <summary>
		/// Список индексов позиций фреймов
		/// </summary>
		public List<AVIINDEXENTRY> IndexEntries
		{
			get
			{
				// Before the file is opened, or after disposal, this returns null.
				if (this.riffChunk == null)
				    return null;

				return this.riffChunk.IndexEntries;
			}
		}

		/// <summary>
		/// Смещение данных фреймов относительно ffentries
		/// </summary>
		public Int64 DataChunkCorrectionOffset
		{
			get
			{
				// Before the file is opened, or after disposal, this returns -1.
				if (this.riffChunk == null)
				    return -1;

				return this.riffChunk.DataChunkCorrectionOffset;
			}
		}

		/// <summary>
		/// Признак того что ресурсы освобождены
		/// </summary>
		public Boolean IsDisposed { get; private set; }

		/// <summary>
		/// Объект для синхронизации Dispose
		/// </summary>
		public Object DisposeLockObject { get; private set; }

		/// <summary>
		/// Ведение журнала
		/// </summary>
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Конструкторы

		/// <summary>
		/// Иницилизация нового экземпляра.
		/// </summary>
		/// <param name="fileFullName">Полный путь к файлу записи (видеофайлу).</param>
		/// <exception cref="System.ArgumentNullException">Указан неверный аргумент.</exception>
		public SharpAviReader(String fileFullName)
		{
			this.DisposeLockObject = new Object();

			// An empty path is rejected with the same exception as null.
			if (String.IsNullOrEmpty(fileFullName))
				throw new ArgumentNullException("fileFullName");

			this.FileName = fileFullName;
		}

		/// <summary>
		/// Освобождает неуправляемые ресурсы и выполняет другие операции очистки.
		/// </summary>
		~SharpAviReader()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}

		#endregion

		#region Методы

		/// <summary>
		/// Открытие файла записи.
		/// </summary>
		/// <param name="fileAccess">Режим доступа к файлу (по умолчанию ReadWrite)</param>
		/// <param name="withoutIndexTable">Без чтения списка индексов</param>
		/// <exception cref="System.ObjectDisposedException">Объект уже освобожден.</exception>
		/// <exception cref="FileOpeningException">Ошибка при попытке открытия файла записи (видеофайла).</exception>
		public void OpenFile(FileAccess fileAccess = FileAccess.ReadWrite, Boolean withoutIndexTable = false)
		{
			// The state is checked before the lock to fail fast and checked again inside it,
			// because Dispose may run while this call waits.
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			lock (this.DisposeLockObject)
			{
				// A ThreadAbortException is caught without wrapping. The runtime raises it again
				// when the catch block ends, so the abort still propagates.
				try
				{
					if (this.IsDisposed)
						throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

					// Changing the access mode closes the open stream, so it is reopened below
					// with the new mode.
					if (this.fileStream != null && fileAccess != this.usedFileAccess)
						this.CloseFile();

					// Changing the index-table setting drops the parsed header and the cached streams,
					// so they are built again with the new setting.
					if (this.riffChunk != null && withoutIndexTable != this.usedIndexTableSetting)
					{
						this.riffChunk = null;
						this.videoStream = null;
						this.audioStreams = null;
					}

					if (this.fileStream == null)
					{
						// Other handles may read the file while it is open here, but not write it.
						this.fileStream = new FileStream(this.FileName, FileMode.Open, fileAccess, FileShare.Read);
						this.usedFileAccess = fileAccess;
					}

					if (this.riffChunk == null)
					{
						this.fileStream.Seek(0, SeekOrigin.Begin);
						Byte[] buffer = new Byte[8];
						this.fileStream.Read(buffer, 0, 8);
						String chunkTag = Encoding.ASCII.GetString(buffer, 0, 4);
						// The first 8 bytes are a 4-byte ASCII tag and a 4-byte chunk size.
						Int32 chunkSize = BitConverter.ToInt32(buffer, 4);

						// The tag is compared without regard to case.
						if (chunkTag.ToUpper() == "RIFF")
						{
							this.riffChunk = new RiffCHUNK(Path.GetFileName(this.FileName));
							this.riffChunk.Parse(this.fileStream, chunkSize, withoutIndexTable);

							if (this.riffChunk.IsParseError)
							{
								this.riffChunk = null;
								throw new FrameStreamMetadataParsingException(this.FileName);
							}
						}
						else
							throw new FrameStreamMetadataParsingException(this.FileName);

						// The setting is recorded only after a successful parse, so a failed
						// attempt is retried on the next call.
						this.usedIndexTableSetting = withoutIndexTable;
					}
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					// Every other failure, including a header that is not RIFF or does not parse,
					// reaches the caller as FileOpeningException.
					throw new FileOpeningException(this.FileName, ex);
				}
				finally
				{
					// If no header was parsed, the file is closed so that no open stream is left
					// without metadata. Close errors are ignored here so the original exception is
					// the one that propagates.
					if (this.riffChunk == null)
					{
						try
						{
							this.CloseFile();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Получить объект для работы с видеопотоком.
		/// </summary>
		/// <returns>Объект для работы с видеопотоком</returns>
		/// <exception cref="System.ObjectDisposedException">Объект уже освобожден.</exception>
		public SharpAviReaderVideoStream GetVideoStream()
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			SharpAviReaderVideoStream stream;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				// The video stream is created once and cached. It stays null when the file has no
				// video chunk.
				if (this.videoStream == null)
				{
					this.CheckRiffChunk();

					if (this.riffChunk.VideoChunk != null)
						this.videoStream = new SharpAviReaderVideoStream(this, this.riffChunk.VideoChunk, this.riffChunk.VideoChunk.StreamSeqNum);
				}

				stream = this.videoStream;
			}

			return stream;
		}

		/// <summary>
		/// Получить объекты для работы с аудиопотоками.
		/// </summary>
		/// <returns>Объекты для работы с аудиопотоками</returns>
		/// <exception cref="System.ObjectDisposedException">Объект уже освобожден.</exception>
		public List<SharpAviReaderAudioStream> GetAudioStreams()
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			List<SharpAviReaderAudioStream> streams;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				// With no audio chunks the list stays null, so the chunks are checked again on
				// every call. The returned list is the internal one.
				if (this.audioStreams == null)
				{
					this.CheckRiffChunk();

					if (this.riffChunk.AudioChunks != null && this.riffChunk.AudioChunks.Count > 0)
					{
						this.audioStreams = new List<SharpAviReaderAudioStream>(this.riffChunk.AudioChunks.Count);

						foreach (var audioChunk in this.riffChunk.AudioChunks)
							this.audioStreams.Add(new SharpAviReaderAudioStream(this, audioChunk, audioChunk.StreamSeqNum));
					}
				}

				streams = this.audioStreams;
			}

			return streams;
		}

		/// <summary>
		/// Получить информацию о размере сжатого первого фрейма аудиопотока на основании которой происходит кодирование видео
		/// </summary>
		/// <param name="streamNumber">Номер аудиопотока</param>
		/// <returns>Размер сжатого аудиофрейма в байтах</returns>
		/// <exception cref="System.ObjectDisposedException">Объект уже освобожден.</exception>
		public Int32 GetFirstAudioFrameSize(Int32 streamNumber)
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			Int32 firstAudioFrameSize;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				this.CheckRiffChunk();

				firstAudioFrameSize = this.riffChunk.GetFirstAudioFrameSize(streamNumber);
			}

			return firstAudioFrameSize;
		}

		/// <summary>
		/// Проверка инициализации riffChunk
		/// </summary>
		/// <exception cref="NullReferenceException">riffChunk = null.</exception>
		private void CheckRiffChunk()
		{
			if (this.riffChunk == null)
				throw new NullReferenceException(String.Format(ErrorMessages.NullReferenceExceptionMessage, "riffChunk"));
		}

		/// <summary>
		/// Получить поток для работы, в текущей позиции фрейма
		/// </summary>
		/// <param name="position">Текущая позиции фрейма</param>
		/// <returns>Поток для работы</returns>
		public SharpAviReaderStream GetStreamByFramePosition(Int64 position)
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			SharpAviReaderStream stream;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				// Only streams already created by GetVideoStream or GetAudioStreams are searched.
				// The video stream is checked first, then the first matching audio stream wins,
				// and null means no match.
				if (this.videoStream != null && this.videoStream.ContainsPosition(position))
					stream = this.videoStream;
				else if (this.audioStreams != null)
				{
					stream = null;

					foreach (SharpAviReaderAudioStream audioStream in this.audioStreams)
					{
						if (audioStream.ContainsPosition(position))
						{
							stream = audioStream;
							break;
						}
					}
				}
				else
					stream = null;
			}

			return stream;
		}

		/// <summary>
		/// Прочитать текущий фрейм
		/// </summary>
		/// <param name="aviStream">Поток для работы, в текущей позиции фрейма</param>
		/// <param name="buffer">Буфер</param>
		/// <param name="samples">Полученное количество выборок</param>
		/// <param name="isKeyFrame">Является ли фрейм ключевым</param>
		/// <returns>Размер фрейма в байтах</returns>
		public Int32 StreamRead(SharpAviReaderStream aviStream, ref byte[] buffer, out Int32 samples, out Boolean isKeyFrame)
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			Int32 frameSize;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				if (aviStream == null)
					throw new ArgumentNullException("aviStream");

				frameSize = 0;
				samples = 0;
				isKeyFrame = false;

				// A size of -1 means the stream has no current frame. The method then returns 0
				// with zero samples and no key-frame flag.
				if (aviStream.CurrentFrameSize > -1)
				{
					frameSize = aviStream.CurrentFrameSize;
					// The stored position points at the chunk tag, so +4 skips it and lands on the
					// size field. For a frame at 1000 with size 512, the size is read from
					// 1004..1007 and the data from 1008. If the size field does not equal 512, the
					// read steps back to 1004 and treats those bytes as data.
					Int64 dataPosition = aviStream.CurrentFramePosition + 4;

					// The size field is read into the buffer before the data, so the buffer needs
					// at least 4 bytes even for a zero-length frame.
					Int32 bufferMinSize = Math.Max(frameSize, 4);

					// The caller's buffer is reused when it is large enough and replaced only when
					// too small. Bytes past frameSize keep older contents, so only the first
					// frameSize bytes are valid.
					if (buffer == null || buffer.Length < bufferMinSize)
						buffer = new Byte[bufferMinSize];
					
					lock (this.fileStreamLockObject)
					{
						if (this.fileStream == null)
							throw new NullReferenceException(String.Format(ErrorMessages.NullReferenceExceptionMessage, "fileStream"));

						if (this.fileStream.Position != dataPosition)
							this.fileStream.Seek(dataPosition, SeekOrigin.Begin);

						this.fileStream.Read(buffer, 0, 4);

						Int32 size = BitConverter.ToInt32(buffer, 0);

						if (size != frameSize)
							this.fileStream.Seek(-4, SeekOrigin.Current);

						this.fileStream.Read(buffer, 0, frameSize);
					}

					// The sample count is taken from the frame bytes just read, so this must come
					// after the data read.
					samples = aviStream.GetSamplesPerFrame(buffer, frameSize);

					isKeyFrame = aviStream.IsCurrentFrameKey;
				}
			}

			return frameSize;
		}

		/// <summary>
		/// Возвращает статистику фреймов по потокам файла записи
		/// </summary>
		/// <returns>Статистика фреймов</returns>
		/// <exception cref="System.ObjectDisposedException">Объект уже освобожден.</exception>
		public List<FrameStatisticItem> GetFrameStatistic()
		{
			if (this.IsDisposed)
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

			List<FrameStatisticItem> statistic;

			lock (this.DisposeLockObject)
			{
				if (this.IsDisposed)
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

				this.CheckRiffChunk();

				statistic = this.riffChunk.GetFrameStatistic();
			}

			return statistic;
		}

		/// <summary>
		/// Закрыть файл записи
		/// </summary>
		public void CloseFile()
		{
			lock (this.fileStreamLockObject)
			{
				if (this.fileStream != null)
				{
					try
					{
						this.fileStream.Dispose();
					}
					catch
					{
					}
					finally
					{
						this.fileStream = null;
					}
				}
			}
		}

		/// <summary>
		/// Similar to the IDisposable interface. Called when the stream is being closed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Освобождает неуправляемые ресурсы, используемые SharpAviReader, и необязательно освобождает управляемые ресурсы.
		/// </summary>
		/// <param name="disposing">SharpAviReader уничтожается.</param>
		protected void Dispose(Boolean disposing)
		{
			if (!this.IsDisposed)
			{
				lock (this.DisposeLockObject)
				{
					// The flag is set inside the lock, so calls waiting on the lock fail their
					// second check.
					this.IsDisposed = true;

					// The file is closed only on an explicit Dispose. On the finalizer path the
					// FileStream is left to its own finalization.
					if (disposing)
						this.CloseFile();

					this.riffChunk = null;

					if (this.videoStream != null)
					{
						try
						{
							this.videoStream.Dispose();
						}
						catch
						{
						}
						finally
						{
							this.videoStream = null;
						}
					}

					if (this.audioStreams != null)
					{
						for (Int32 i = 0; i < this.audioStreams.Count; i++)
						{
							try
							{
								// Each audio stream is disposed on its own, so one failure does
								// not stop the rest.
								this.audioStreams[i].Dispose();
							}
							catch
							{
							}
						}

						this.audioStreams.Clear();
						this.audioStreams = null;
					}
				}
			}
		}
		#endregion

	}
}
