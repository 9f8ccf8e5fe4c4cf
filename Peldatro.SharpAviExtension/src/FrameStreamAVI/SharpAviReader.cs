using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;
using VideoSource;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
	/// <summary>
	/// Класс для чтения чанков *.avi файлов и работы с объектом FileStream.
	/// </summary>
	public class SharpAviReader : CheckDisposable
	{
		/// <summary>
		/// Максимальная длина фрейма видеопотока.
		/// </summary>
		private const int FRAME_MAX_LENGTH = 10 * 1000000; // 10MB

		/// <summary>
		/// Объект FileStream, инкапсулирующий файл с видеозаписью.
		/// </summary>
		FileStream fileStream;

		/// <summary>
		/// Объект синхронизации доступа к FileStream.
		/// </summary>
		readonly object fileStreamLockObject = new object();

		/// <summary>
		/// Файл был открыт с разрешением доступа на запись.
		/// </summary>
		FileAccess usedFileAccess = FileAccess.ReadWrite;

		/// <summary>
		/// Режим открытия файла (без таблицы дескрипторов).
		/// </summary>
		bool usedIndexTableSetting;

		/// <summary>
		/// Объект с методами доступа к RIFF чанкам в *.avi файле.
		/// </summary>
		RiffCHUNK riffChunk;

		/// <summary>
		/// Видеопоток.
		/// </summary>
		SharpAviReaderVideoStream videoStream;

		/// <summary>
		/// Аудипотоки.
		/// </summary>
		List<SharpAviReaderAudioStream> audioStreams;


		/// <summary>
		/// Название файла.
		/// </summary>
		public string FileName
		{
			get; private set;
		}

		/// <summary>
		/// Элемент коллекции записей из "idx1" блока RIFF чанков.
		/// </summary>
		internal IndexEntryCollection IndexEntries
		{
			get => riffChunk?.IndexEntries;
		}

		/// <summary>
		/// Смещение по которому располагается чанк внутри файла потока.
		/// </summary>
		public long DataChunkCorrectionOffset
		{
			get => riffChunk?.DataChunkCorrectionOffset ?? -1;
		}

		public SharpAviReader(string fileFullName)
		{
			if (string.IsNullOrEmpty(fileFullName))
			{
				throw new ArgumentNullException(nameof(fileFullName));
			}

			FileName = fileFullName;
		}


		/// <summary>
		/// Открывает файл.
		/// </summary>
		/// <param name="fileAccess">Флаг разрешения доступа.</param>
		/// <param name="withoutIndexTable">Файл должен быть открыт без таблицы дескрипторов.</param>
		public void OpenFile(FileAccess fileAccess = FileAccess.ReadWrite, bool withoutIndexTable = false)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				try
				{
					if (IsDisposed)
					{
						throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
					}

					// Если файл открыт с иными настройками - закрываем и открываем заново
					if (fileStream != null && fileAccess != usedFileAccess)
					{
						CloseFile();
					}

					if (riffChunk != null && withoutIndexTable != usedIndexTableSetting)
					{
						riffChunk = null;
					}

					if (fileStream == null)
					{
						// Other processes may read the file but not write it while it is open, and
						// reopening with a different access mode closes this handle first.
						fileStream = new FileStream(FileName, FileMode.Open, fileAccess, FileShare.Read);
						usedFileAccess = fileAccess;
					}

					// Если уже был считан RIFF контейнер, то файл повторно парсить не надо
					if (riffChunk == null)
					{
						// Начало
						fileStream.Seek(0, SeekOrigin.Begin);

						// Проверим на наличие заголовка RIFF (8 байт)
						byte[] buffer = new byte[8];
						// The first 8 bytes are a 4-byte ASCII tag and a little-endian 32-bit
						// length of the data that follows; the length is passed to the parser as
						// the container size.
						fileStream.Read(buffer, 0, 8);

						// Префикс, например, "RIFF"
						string prefix = Encoding.ASCII.GetString(buffer, 0, 4);

						// Размер данных, идущих за префиксом
						int dataLength = BitConverter.ToInt32(buffer, 4);

						// Проверка префикса на принадлежность "RIFF"
						if (prefix.ToUpper() != "RIFF")
						{
							throw new FrameStreamMetadataParsingException(FileName);
						}

						riffChunk = new RiffCHUNK(FileName);
						riffChunk.Parse(fileStream, dataLength, withoutIndexTable);

						// A failed parse leaves riffChunk null, which makes the finally block
						// close the file, so no half-opened state survives.
						if (riffChunk.IsParseError)
						{
							riffChunk = null;

							throw new FrameStreamMetadataParsingException(FileName);
						}

						// Recorded only after a successful parse, so the next call compares
						// against the setting that actually produced riffChunk.
						usedIndexTableSetting = withoutIndexTable;
					}
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception exception)
				{
					// Every failure, including the parsing exception thrown above, reaches the
					// caller wrapped in FileOpeningException.
					throw new FileOpeningException(FileName, exception);
				}
				finally
				{
					// riffChunk being null here means opening failed or a thread abort cut it
					// short, so the handle is released; errors from closing are ignored so they do
					// not hide the original exception.
					if (riffChunk == null)
					{
						try
						{
							CloseFile();
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// Возвращает видеопоток, если таковой был найден.
		/// <br/>
		/// <br/>
		/// После открытия <paramref name="SharpAviReader"/> получить объект видеопотока можно следующим образом:<br/>
		/// <code>
		/// using SharpAviReader aviReader = new(fileFullName);
		/// aviReader.OpenFile();
		/// SharpAviReaderVideoStream videoStream = aviReader.VideoStream;
		/// </code>
		/// </summary>
		/// <returns>Видеопоток, если таковой был. В противном случае - null.</returns>
		public SharpAviReaderVideoStream GetVideoStream()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				// Built once and cached; later calls return the same object until Dispose, and the
				// result stays null if the file has no video track.
				if (videoStream == null)
				{
					CheckRiffChunk();

					if (riffChunk.VideoChunk != null)
					{
						videoStream = new SharpAviReaderVideoStream(this, riffChunk.VideoChunk, riffChunk.VideoChunk.StreamSeqNum);
					}
				}

				return videoStream;
			}
		}

		/// <summary>
		/// Возвращает аудипотоки, если таковые были найдены.
		/// <br/>
		/// <br/>
		/// После открытия <paramref name="SharpAviReader"/> получить объект видеопотока можно следующим образом:<br/>
		/// <code>
		/// using SharpAviReader aviReader = new(fileFullName);
		/// aviReader.OpenFile();
		/// List< SharpAviReaderAudioStream > audioStreams = aviReader.GetAudioStreams();
		/// </code>
		/// </summary>
		/// <returns>Аудипотоки, если таковые были. В противном случае - null.</returns>
		public List<SharpAviReaderAudioStream> GetAudioStreams()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				// Stays null, not an empty list, when the file has no audio tracks, so callers
				// must check for null.
				if (audioStreams == null)
				{
					CheckRiffChunk();

					if (riffChunk.AudioChunks != null && 0 < riffChunk.AudioChunks.Count)
					{
						audioStreams = new List<SharpAviReaderAudioStream>(riffChunk.AudioChunks.Count);

						foreach (StrlCHUNK chunk in riffChunk.AudioChunks)
						{
							audioStreams.Add(new SharpAviReaderAudioStream(this, chunk, chunk.StreamSeqNum));
						}
					}
				}

				return audioStreams;
			}
		}

		/// <summary>
		/// Возвращает размер первого фрейма аудиопотока.
		/// </summary>
		/// <returns>Размер первого фрейма аудиопотока.</returns>
		public int GetFirstAudioFrameSize(int streamNumber)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				CheckRiffChunk();

				return riffChunk.GetFirstAudioFrameSize(streamNumber);
			}
		}

		/// <summary>
		/// Если класс <paramref name="riffChunk"/> не создан, то вызвать исключение <paramref name="NullReferenceException"/>.
		/// </summary>
		private void CheckRiffChunk()
		{
			if (riffChunk == null)
			{
				throw new NullReferenceException(
					string.Format(ErrorMessages.NullReferenceExceptionMessage, nameof(riffChunk)));
			}
		}

		/// <summary>
		/// Находит тип потока по смещению позиции.
		/// </summary>
		/// <param name="position">Смещение.</param>
		/// <returns>Тип потока.</returns>
		public SharpAviReaderStream GetStreamByFramePosition(long position)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				// Only streams already created by GetVideoStream or GetAudioStreams are searched;
				// positions of streams never requested return null.
				if (videoStream != null && videoStream.ContainsPosition(position))
				{
					return videoStream;
				}

				if (audioStreams != null)
				{
					foreach (SharpAviReaderAudioStream audioStream in audioStreams)
					{
						if (audioStream.ContainsPosition(position))
						{
							return audioStream;
						}
					}
				}

				return null;
			}
		}


		/// <summary>
		/// Read a video frame
		/// </summary>
		/// <param name="aviStream">Поток, из которого осуществляется чтение данных.</param>
		/// <param name="buffer">Буфер.</param>
		/// <returns>Количество прочтенных байт.</returns>
		public int ReadFromStream(SharpAviReaderStream aviStream, ref byte[] buffer)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				int frameLength = GetFrameLength(aviStream);

				if (0 < frameLength)
				{
					int bufferLength = GetBufferLength(aviStream);

					// Для буфера frameLength размер слишком большой, требуется резервация и создание нового буфера
					if (buffer == null || buffer.Length < bufferLength)
					{
						buffer = new byte[bufferLength];
					}

					lock (fileStreamLockObject)
					{
						if (fileStream == null)
						{
							throw new NullReferenceException(
								string.Format(ErrorMessages.NullReferenceExceptionMessage,
								nameof(fileStream)));
						}

						// CurrentFramePosition points at the chunk's 4-byte id, so the length
						// field starts 4 bytes later.
						long sourcePosition = aviStream.CurrentFramePosition + 4;

						if (fileStream.Position != sourcePosition)
						{
							fileStream.Seek(sourcePosition, SeekOrigin.Begin);
						}

						// Чтение первых четырех байт для проверки соответствия компоненту aviStream
						fileStream.Read(buffer, 0, 4);
						// The chunk length field is read to tell whether the position is at the
						// header or already at the payload; if the value does not equal the
						// expected frame length, the 4 bytes are taken as payload and the read is
						// rewound.
						int dataChunkSize = BitConverter.ToInt32(buffer, 0);

						// Если не соответствует компонету aviStream, то возвращаем указатель в начало
						if (dataChunkSize != frameLength)
						{
							fileStream.Seek(-4, SeekOrigin.Current);
						}

						// Reads exactly frameLength bytes into the start of the buffer,
						// overwriting the 4 header bytes read before.
						fileStream.Read(buffer, 0, frameLength);
					}
				}

				return frameLength;
			}
		}

		/// <summary>
		/// Read a video frame
		/// </summary>
		/// <param name="aviStream">Поток, из которого осуществляется чтение данных.</param>
		/// <param name="buffer">Буфер.</param>
		/// <param name="cancelToken">Token to cancel operation.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		/// <exception cref="NotEnoughBufferLengthException"></exception>
		public async Task<int> ReadFromStreamAsync(SharpAviReaderStream aviStream, byte[] buffer, CancellationToken cancelToken)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			if (buffer == null)
			{
				throw new ArgumentNullException(nameof(buffer));
			}

			// Чтение всегда в режиме ReadOnly, поэтому без проверки IsDisposed; доступ к файлу синхронизирован
			int frameLength = GetFrameLength(aviStream);

			if (0 < frameLength)
			{
				int bufferLength = GetBufferLength(aviStream);

				// Unlike the synchronous version, the buffer is not grown here; the caller must
				// size it with GetBufferLength.
				if (buffer.Length < bufferLength)
				{
					throw new NotEnoughBufferLengthException(buffer.Length, bufferLength);
				}

				cancelToken.ThrowIfCancellationRequested();

				lock (fileStreamLockObject)
				{
					if (fileStream == null)
					{
						throw new NullReferenceException(
							string.Format(ErrorMessages.NullReferenceExceptionMessage,
							nameof(fileStream)));
					}

					long sourcePosition = aviStream.CurrentFramePosition + 4;

					if (fileStream.Position != sourcePosition)
					{
						fileStream.Seek(sourcePosition, SeekOrigin.Begin);
					}

					// Чтение первых четырех байт для проверки соответствия компоненту aviStream
					fileStream.Read(buffer, 0, 4);
					int dataChunkSize = BitConverter.ToInt32(buffer, 0);

					// Если не соответствует компонету aviStream, то возвращаем указатель в начало
					if (dataChunkSize != frameLength)
					{
						fileStream.Seek(-4, SeekOrigin.Current);
					}

					fileStream.Read(buffer, 0, frameLength);
				}
			}

			return frameLength;
		}

		/// <summary>
		/// Возвращает длину требуемого для чтения потока буфера.
		/// Вычисленная длина потока уменьшает динамический диапазон выделения памяти требуемого потоку.
		/// </summary>
		/// <param name="aviStream">Поток, из которого осуществляется чтение данных.</param>
		/// <returns>Длина буфера.</returns>
		public int GetBufferLength(SharpAviReaderStream aviStream)
		{
			// The minimum of 4 leaves room for the 4-byte length field even for empty frames; for
			// example a 0-byte frame still needs a 4-byte buffer.
			return Math.Max(GetFrameLength(aviStream), 4);
		}

		/// <summary>
		/// Вычисляет длину фрейма.
		/// </summary>
		/// <param name="aviStream">Поток, из которого осуществляется чтение данных.</param>
		/// <returns>Длина фрейма.</returns>
		private int GetFrameLength(SharpAviReaderStream aviStream)
		{
			if (aviStream == null)
			{
				throw new ArgumentNullException(nameof(aviStream));
			}

			int dataChunkSize = 0;

			// A size of -1 means no current frame, and 0 is returned; a position of -1 is the
			// quiet end marker, while lower negative values are logged as errors.
			if (-1 < aviStream.CurrentFrameSize)
			{
				if (aviStream.CurrentFramePosition < 0)
				{
					if (aviStream.CurrentFramePosition < -1)
					{
						log.ErrorFormat(LogMessages.Log_InvalidFramePosition,
							aviStream.CurrentFramePosition, aviStream.Format, FileName);
					}

					return 0;
				}

				dataChunkSize = aviStream.CurrentFrameSize;

				// Frames above 10 000 000 bytes are treated as corrupt and reported as length 0
				// instead of allocating a buffer that large.
				if (FRAME_MAX_LENGTH < dataChunkSize)
				{
					log.ErrorFormat(LogMessages.Log_InvalidFrameLength, dataChunkSize, aviStream.Format, FileName);
					return 0;
				}
			}

			return dataChunkSize;
		}

		/// <summary>
		/// Возвращает статистику видеопотока.
		/// </summary>
		/// <returns>Коллекция статистик.</returns>
		public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				CheckRiffChunk();

				return riffChunk.GetFrameStatistic();
			}
		}

		/// <summary>
		/// Закрывает файл.
		/// </summary>
		public void CloseFile()
		{
			lock (fileStreamLockObject)
			{
				if (fileStream != null)
				{
					try
					{
						fileStream.Dispose();
					}
					catch
					{
						// nothing
					}
					finally
					{
						fileStream = null;
					}
				}
			}
		}

		/// <summary>
		/// Освобождает занятые ресурсы.
		/// </summary>
		/// <param name="disposing">
		/// Значение параметра для очистки неуправляемых ресурсов.
		/// Если параметр равен false, метод не очищает неуправляемые ресурсы.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// The base marks the object disposed first, so later calls that check IsDisposed throw
			// while the resources below are released.
			base.Dispose(disposing);

			if (disposing)
			{
				lock (InternalDisposeLockObject)
				{
					// The file is closed before the streams are disposed; errors from each stream
					// are swallowed so one failure does not keep the others open.
					CloseFile();
					riffChunk = null;

					try
					{
						videoStream?.Dispose();
					}
					catch
					{
						// nothing
					}
					finally
					{
						videoStream = null;
					}

					if (audioStreams != null)
					{
						for (int audioStreamIndex = 0; audioStreamIndex < audioStreams.Count; audioStreamIndex++)
						{
							try
							{
								audioStreams[audioStreamIndex].Dispose();
							}
							catch
							{
								// nothing
							}
						}

						audioStreams.Clear();
						audioStreams = null;
					}
				}
			}
		}


		/// <summary>
		/// log4net.ILog
		/// </summary>
		private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// Класс потока видео.
	/// </summary>
	public class SharpAviReaderVideoStream : SharpAviReaderStream
	{
		/// <summary>
		/// Флаг ключевого фрейма в записи "idx1" блока.
		/// </summary>
		private const int AVIIF_KEYFRAME = 0x10;

		/// <summary>
		/// Ширина видеопотока.
		/// </summary>
		public int Width => AviChunk?.Resolution?.Width ?? 0;

		/// <summary>
		/// Высота видеопотока.
		/// </summary>
		public int Height => AviChunk?.Resolution?.Height ?? 0;

		/// <summary>
		/// Текущий фрейм видеопотока.
		/// </summary>
		public override int FrameDuration
		{
			get
			{
				if (SamplesPerSecond <= 0)
				{
					return 0;
				}

				// Integer division in milliseconds; for example 25 samples per second gives 40 ms
				// and 30 gives 33 ms.
				return 1000 / SamplesPerSecond;
			}
		}

		/// <summary>
		/// Текущие выборки видеопотока.
		/// </summary>
		public override int CurrentSamples
		{
			get => base.CurrentSamples;

			set
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				lock (InternalDisposeLockObject)
				{
					if (IsDisposed)
					{
						throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
					}

					if (currentSamples != value)
					{
						currentSamples = value;

						if (AviChunk == null)
						{
							throw new NullReferenceException(
								string.Format(ErrorMessages.NullReferenceExceptionMessage, nameof(AviChunk)));
						}

						// Samples inside the track reposition by index; past the end the reader is
						// parked at the end and the time advances one frame per filler frame, and
						// once fillers run out the time is DateTime.MaxValue.
						if (currentSamples > -1 && currentSamples <= AviChunk.Length)
						{
							SetCurrentPositionBySample(currentSamples);

							currentTime = SamplesToTime(currentSamples);
						}
						else if (nextCompensatingFrameCount < CompensatingFramesTotal)
						{
							// Регистрируемся в конец файла для чтения компенсационных фреймов
							indexEntryPosition.Reset();

							currentTime = SamplesToTime(AviChunk.Length + nextCompensatingFrameCount);
						}
						else
						{
							currentTime = DateTime.MaxValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Текущий размер видеофрейма в байтах.
		/// </summary>
		public override int CurrentFrameSize
		{
			get
			{
				int result = base.CurrentFrameSize;

				// Past the end of the index the base size is -1; filler frames get the minimum
				// video frame size so GetFrameLength still returns a positive length.
				if (result == -1 && nextCompensatingFrameCount < CompensatingFramesTotal)
				{
					result = StreamStatistic.MinimumVideoFrameSizeLimit;
				}

				return result;
			}
		}


		/// <summary>
		/// Pre-allocated array (data is not important for faked frames)
		/// </summary>
		private readonly byte[] dummyBuffer = new byte[8];


		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="aviChunk">Чанк.</param>
		public SharpAviReaderVideoStream(SharpAviReader sharpAviReader, StrlCHUNK aviChunk,
			int streamSequenceNumber) : base(sharpAviReader, aviChunk, streamSequenceNumber)
		{
		}


		public override int GetSamplesPerFrame(byte[] frameBuffer, int frameLength)
		{
			// Every indexed video chunk counts as one sample, even an empty one; without an index
			// entry a chunk counts only if it has at least 1 byte.
			return indexEntryPosition?.Entry != null || 1 <= frameLength ? 1 : 0;
		}

		/// <summary>
		/// Если I-Frame существует, то зарегистрируется на него.<br/>
		/// Если I-Frame не существует, то зарегистрируется согласно направлению <paramref name="direct"/> и типом поиска <paramref name="direct"/>.
		/// </summary>
		/// <param name="wantedTime">Искомое время.</param>
		/// <param name="direct">Смещение регитсрации истиной.</param>
		/// <returns>Смещение фрейма от начала файла.</returns>
		public long GetNearIntraPosition(DateTime wantedTime, PositionSeekType direct)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				string streamHandlerChunkId = StreamIdToStrig();

				int sampleOffset = 0;

				long prevIndexEntryChunkOffset = 0;
				DateTime prevIndexEntryTime = DateTime.MinValue;

				if (aviReader == null)
				{
					throw new NullReferenceException(
						string.Format(ErrorMessages.NullReferenceExceptionMessage, nameof(aviReader)));
				}

				if (aviReader.IndexEntries == null)
				{
					throw new NullReferenceException(
						string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader.IndexEntries"));
				}

				// Scans this stream's index entries in order; sampleOffset counts every chunk, key
				// frame or not, so each key frame's time follows from its place in the stream.
				for (IndexEntry indexEntry = aviReader.IndexEntries.FindEntry(e => e.Value.id.StartsWith(streamHandlerChunkId));
					indexEntry != null; indexEntry = indexEntry.Next)
				{
					if ((indexEntry.Flags & AVIIF_KEYFRAME) == AVIIF_KEYFRAME)
					{
						DateTime indexEntryTime = SamplesToTime(sampleOffset);

						// Нашли фрейм с такой же меткой времени
						if (indexEntryTime == wantedTime)
						{
							// Смещение от начала avi файла
							return indexEntry.ChunkOffset + aviReader.DataChunkCorrectionOffset;
						}
						// Временная метка фрейма больше, чем искомая
						else if (wantedTime < indexEntryTime)
						{
							switch (direct)
							{
								// GetNextIntra here returns the key frame before the wanted time,
								// or -1 if the first key frame is already later.
								case PositionSeekType.After:
									return prevIndexEntryTime != DateTime.MinValue
										? prevIndexEntryChunkOffset + aviReader.DataChunkCorrectionOffset : -1;

								case PositionSeekType.Previous:
									return indexEntry.ChunkOffset + aviReader.DataChunkCorrectionOffset;

								default:
									// Default picks the closer of the two neighbouring key frames;
									// for example with frames at 10 s and 12 s and a wanted time
									// of 10.8 s the earlier one wins.
									return ((wantedTime - prevIndexEntryTime) < (indexEntryTime - wantedTime)
										? prevIndexEntryChunkOffset : indexEntry.ChunkOffset) 
										+ aviReader.DataChunkCorrectionOffset;
							}
						}

						prevIndexEntryTime = indexEntryTime;
						prevIndexEntryChunkOffset = indexEntry.ChunkOffset;
					}

					sampleOffset += GetSamplesPerFrame(null, indexEntry.ChunkLength);
				}

				// The wanted time is after the last key frame, so only these modes fall back to
				// the last key frame; GetPreviousIntra gets -1.
				if (direct == PositionSeekType.After || direct == PositionSeekType.KeyFrame) // True => wantedTime > last videoFrame.time
				{
					return prevIndexEntryTime != DateTime.MinValue
						? (prevIndexEntryChunkOffset + aviReader.DataChunkCorrectionOffset) : -1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Возвращяет указатель на буфер, содержащий данные фейкового фрейма, или null, по достижении конца.
		/// </summary>
		/// <returns>Указатель на буфер, содержащий данные фейкового фрейма, или null, по достижении конца.</returns>
		public override byte[] GetNextCompensatingFrame()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				if (nextCompensatingFrameCount < CompensatingFramesTotal)
				{
					// Filler frames share one 8-byte buffer whose content is never meaningful;
					// each call counts one filler until CompensatingFramesTotal is reached.
					nextCompensatingFrameCount++;

					return dummyBuffer;
				}

				return null;
			}
		}


		/// <summary>
		/// log4net.ILog
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// Класс потока аудио.
	/// </summary>
	public class SharpAviReaderAudioStream : SharpAviReaderStream
	{
		/// <summary>
		/// Формат аудиофрейма.
		/// </summary>
		public WaveFormatEx WaveFormat => AviChunk?.WaveFormatEx;

		/// <summary>
		/// Длительность аудиопотока.
		/// </summary>
		public override long Duration { get => preCalculatedDuration != -1 ? preCalculatedDuration : base.Duration; }

		/// <summary>
		/// Текущий фрейм аудиопотока.
		/// </summary>
		public override int FrameDuration
		{
			get
			{
				if (WaveFormat.nSamplesPerSec == 0)
				{
					return 0;
				}

				// Frame duration in ms is taken from the first frame's sample count; for example
				// 1024 samples at 44100 Hz give 23 ms through integer division.
				return GetSamplesPerFrame(null, FrameSize) * 1000 / WaveFormat.nSamplesPerSec;
			}
		}

		/// <summary>
		/// Текущие выборки аудиопотока.
		/// </summary>
		public override int CurrentSamples
		{
			get => base.CurrentSamples;

			set
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				lock (InternalDisposeLockObject)
				{
					if (IsDisposed)
					{
						throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
					}

					if (currentSamples != value)
					{
						currentSamples = value;

						if (AviChunk == null)
						{
							throw new NullReferenceException(
								string.Format(ErrorMessages.NullReferenceExceptionMessage, nameof(AviChunk)));
						}

						// WAVE tracks are bounded by their duration in milliseconds, since their
						// header length may be informational; other formats are bounded by the
						// sample count in the header.
						if ((Format == StreamFormat.PCM && SamplesToMilliseconds(currentSamples) <= Duration) ||
							(Format != StreamFormat.PCM && currentSamples > -1 && currentSamples <= AviChunk.Length))
						{
							SetCurrentPositionBySample(currentSamples);

							currentTime = SamplesToTime(currentSamples);
						}
						else if (nextCompensatingFrameCount < CompensatingFramesTotal)
						{
							// Регистрируемся в конец файла для чтения компенсационных фрейм
							indexEntryPosition.Reset();

							// Для wave-дескриптора файлов, записанных не нами,
							// значение указанное в полях dwRate, dwScale, dwLength справочное, т.е. необязательное
							if (Format == StreamFormat.PCM)
							{
								currentTime = SamplesToTime(currentSamples);
							}
							else
							{
								currentTime = SamplesToTime(AviChunk.Length)
								.AddMilliseconds(nextCompensatingFrameCount * FrameDuration);
							}
						}
						else
						{
							currentTime = DateTime.MaxValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Частота потока аудиоданных в секунду.
		/// </summary>
		public override int SamplesPerSecond => AviChunk?.WaveFormatEx.nSamplesPerSec ?? 0;

		/// <summary>
		/// Длина первого выделяемого буфера для чтения данных из потока аудиоданных.
		/// </summary>
		public int FrameSize
		{
			get; private set;
		}

		/// <summary>
		/// Текущий размер аудиофрейма в байтах.
		/// </summary>
		public override int CurrentFrameSize
		{
			get
			{
				int result = base.CurrentFrameSize;

				if (result == -1 && nextCompensatingFrameCount < CompensatingFramesTotal)
				{
					// Для wave-дескриптора файлов, записанных не нами, длительность аудиофрейма не фиксирована.
					// Определить размер последнего фрейма записи в этом случае почти невозможно, поэтому слегка искажаем это значение
					result = FrameSize;
				}

				return result;
			}
		}


		/// <summary>
		/// Pre-calculated player stream duration.
		/// </summary>
		private readonly long preCalculatedDuration = -1;

		/// <summary>
		/// Silence data
		/// </summary>
		private byte[] silenceBuffer;


		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="aviReader">Ссылка на экзепляр класса для чтения avi файлов.</param>
		/// <param name="aviChunk">Чанк.</param>
		/// <param name="streamNumber">Номер потока.</param>
		public SharpAviReaderAudioStream(SharpAviReader aviReader, StrlCHUNK aviChunk, int streamNumber)
			: base(aviReader, aviChunk, streamNumber)
		{
			if (WaveFormat == null)
			{
				throw new NullReferenceException(
					string.Format(ErrorMessages.NullReferenceExceptionMessage, nameof(WaveFormat)));
			}

			FrameSize = aviReader.GetFirstAudioFrameSize(streamNumber);

			if (Format == StreamFormat.PCM)
			{
				// For WAVE the duration is counted from index entries, not taken from the header.
				preCalculatedDuration = GetStreamDurationByIndices();
			}
		}

		/// <summary>
		/// Correct audio stream headers.
		/// </summary>
		protected override void RepairHeaders()
		{
			// WAVE, AAC and ADPCM headers are left as they are; the repairs below apply only to
			// other formats.
			if (Format == StreamFormat.PCM || Format == StreamFormat.AAC || Format == StreamFormat.ADPCM)
			{
				return;
			}

			// The expected byte rate is bits/8 × sample rate × channels; for example 16-bit, 8000
			// Hz mono gives 16000 bytes per second.
			int fixed_nAvgBytesPerSec = (int)(WaveFormat.wBitsPerSample / 8.0 * WaveFormat.nSamplesPerSec * WaveFormat.nChannels);

			if (fixed_nAvgBytesPerSec > 0 && fixed_nAvgBytesPerSec != WaveFormat.nAvgBytesPerSec)
			{
				try
				{
					log.DebugFormat(LogMessages.Log_FileHeadersRepair, aviReader.FileName,
						nameof(WaveFormat.nAvgBytesPerSec), WaveFormat.nAvgBytesPerSec, fixed_nAvgBytesPerSec);
				}
				catch { }

				WaveFormat.nAvgBytesPerSec = fixed_nAvgBytesPerSec;
			}

			// Rate/Scale must equal the sample rate; Scale is derived from Rate when that gives a
			// positive value, otherwise Scale is forced to at least 1 and Rate is rebuilt from it.
			if (AviChunk.Scale < 1 || AviChunk.Rate / AviChunk.Scale != WaveFormat.nSamplesPerSec)
			{
				int fixed_dwScale = WaveFormat.nSamplesPerSec > 0 ? AviChunk.Rate / WaveFormat.nSamplesPerSec : 0;

				if (fixed_dwScale > 0)
				{
					try
					{
						log.DebugFormat(LogMessages.Log_FileHeadersRepair, aviReader.FileName,
							"dwScale", AviChunk.Scale, fixed_dwScale);
					}
					catch { }

					AviChunk.Scale = fixed_dwScale;
				}
				else
				{
					if (AviChunk.Scale < 1)
					{
						fixed_dwScale = 1;

						try
						{
							log.DebugFormat(LogMessages.Log_FileHeadersRepair, aviReader.FileName,
								"dwScale", AviChunk.Scale, fixed_dwScale);
						}
						catch { }

						AviChunk.Scale = fixed_dwScale;
					}

					int fixed_dwRate = WaveFormat.nSamplesPerSec * AviChunk.Scale;

					if (fixed_dwRate > 0)
					{
						try
						{
							log.DebugFormat(LogMessages.Log_FileHeadersRepair, aviReader.FileName,
								"dwRate", AviChunk.Rate, fixed_dwRate);
						}
						catch { }

						AviChunk.Rate = fixed_dwRate;
					}
				}
			}

			string streamHandlerChunkId = StreamIdToStrig();

			// Runs only when each index entry of this stream is one chunk and the header length
			// counts chunks; the length is then turned into samples.
			if (aviReader.IndexEntries != null && AviChunk.Length <= aviReader.IndexEntries.Count() &&
				AviChunk.Length == aviReader.IndexEntries.Count(
					e => e.id.StartsWith(streamHandlerChunkId)))
			{
				int wChannelSamplesPerSec = WaveFormat.nSamplesPerSec;

				if (wChannelSamplesPerSec > 0)
				{
					double frameInChannelSamples = (double)WaveFormat.nAvgBytesPerSec / wChannelSamplesPerSec;

					if (frameInChannelSamples > 0)
					{
						// Bytes per sample is the byte rate over the sample rate; for example a
						// 320-byte first frame at 2 bytes per sample gives 160 samples per chunk.
						int frameLengthInSamples = (int)(aviReader.GetFirstAudioFrameSize(StreamSequenceNumber) / frameInChannelSamples);

						if (frameLengthInSamples > 0)
						{
							// restored audio stream length == video stream length
							int fixed_dwLength = AviChunk.Length * frameLengthInSamples;

							try
							{
								log.DebugFormat(LogMessages.Log_FileHeadersRepair, aviReader.FileName,
									"dwLength", AviChunk.Length, fixed_dwLength);
							}
							catch { }

							AviChunk.Length = fixed_dwLength;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines the number of samples in this audio frame.
		/// </summary>
		/// <param name="frameBuffer">Pointer to data buffer (can be NULL)</param>
		/// <param name="frameLength">The size in bytes of the buffer</param>
		/// <returns>The number of samples in the audio frame; 0 - in case of error</returns>
		public override int GetSamplesPerFrame(byte[] frameBuffer, int frameLength)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			if (frameLength == 0)
			{
				return 0;
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				// When the format parser cannot count samples, the count is derived from the given
				// frame's length, using the block alignment first and the sample bit width next.
				int result = Audio.UnitSamples(Format, frameBuffer, frameLength, 0, ExtraData);

				if (result == 0)
				{
					if (WaveFormat.nBlockAlign > 0)
					{
						result = frameLength / WaveFormat.nBlockAlign;
					}
					else if (WaveFormat.wBitsPerSample > 0)
					{
						result = frameLength * 8 / WaveFormat.wBitsPerSample;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Подсчитывает количество чанков в зарегистрированный потоки.
		/// </summary>
		/// <returns>Количество чанков в зарегистрированный потоке / длительность потока в мс.</returns>
		private long GetStreamDurationByIndices()
		{
			int chunkCount = 0;

			foreach (AVIINDEXENTRY idxEntry in aviReader.IndexEntries)
			{
				if (idxEntry.id == indexEntryPosition.Entry.Id)
				{
					chunkCount++;
				}
			}

			// Each chunk is counted as 1024 samples; for example 100 chunks at 44100 Hz give
			// round(2321.99) = 2322 ms.
			return (long)Math.Round(chunkCount * 1024.0 / WaveFormat.nSamplesPerSec * 1000.0, 0);
		}

		/// <summary>
		/// Переводит <paramref name="samples"/> в миллесекунды для разных аудиоформатов.
		/// <br/>
		/// Например,<br/> для WAVE - samples * 1000 / SamplesPerSecond,<br/> для PCM - samples * 1000 / nAvgBytesPerSec...
		/// </summary>
		/// <param name="samples">Выборки.</param>
		/// <returns>Выборки в миллисекундах.</returns>
		protected override int SamplesToMilliseconds(int samples)
		{
			switch (Format)
			{
				case StreamFormat.AAC:
				case StreamFormat.ADPCM:
					// For AAC and ADPCM the samples value is converted through the byte rate, not
					// the sample rate.
					return AviChunk == null || AviChunk.WaveFormatEx == null || AviChunk.WaveFormatEx.nAvgBytesPerSec == 0
					? 0 : (int)(samples * 1000f / AviChunk.WaveFormatEx.nAvgBytesPerSec);

				default:
					return SamplesPerSecond == 0 ? 0 : (int)(samples * 1000f / SamplesPerSecond);
			}
		}

		/// <summary>
		/// Переводит <paramref name="milliseconds"/> в выборки для разных аудиоформатов.
		/// <br/>
		/// Например,<br/> для WAVE - milliseconds * SamplesPerSecond / 1000,<br/> для PCM - milliseconds * nAvgBytesPerSec * 8 / wBitsPerSample / 1000 и т.д.
		/// </summary>
		/// <param name="milliseconds">Выборки.</param>
		/// <returns>Миллисекунды в выборках.</returns>
		protected override int MillisecondsToSamples(double milliseconds)
		{
			switch (Format)
			{
				case StreamFormat.PCM:
					return (int)(milliseconds * SamplesPerSecond / 1000.0);

				default:
					return base.MillisecondsToSamples(milliseconds);
			}
		}

		/// <summary>
		/// Возвращяет указатель на буфер, содержащий данные фейкового фрейма, или null, по достижении конца.
		/// </summary>
		/// <returns>Указатель на буфер, содержащий данные фейкового фрейма, или null, по достижении конца.</returns>
		public override byte[] GetNextCompensatingFrame()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
			}

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
				}

				if (nextCompensatingFrameCount < CompensatingFramesTotal)
				{
					// The silence frame is built once at the size of the first audio frame and
					// reused; if that size is 0 it stays null, so null is returned even while
					// fillers remain.
					if (silenceBuffer == null && FrameSize > 0)
					{
						silenceBuffer = new byte[FrameSize];

						Audio.FillEmptyFrame(Format, silenceBuffer, silenceBuffer.Length, 0);
					}

					nextCompensatingFrameCount++;

					return silenceBuffer;
				}

				return null;
			}
		}

		/// <summary>
		/// Освобождает занятые ресурсы.
		/// </summary>
		/// <param name="disposing">
		/// Значение параметра для очистки неуправляемых ресурсов.
		/// Если параметр равен false, метод не очищает неуправляемые ресурсы.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			silenceBuffer = null;
		}


		/// <summary>
		/// log4net.ILog
		/// </summary>
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
