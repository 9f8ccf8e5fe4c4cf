using System;
using System.Collections.Generic;
using System.Threading;

using log4net;

using SharpAvi.Output;

using DirectShowLib;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.SharpAviExtension
{
	/// <summary>
	/// Реализует функционал системы записи аудио/видео потоков в avi-файлы, на основе библиотеки SharpAvi. 
	/// </summary>
	public class Writer : IFileWriter
	{
		/// <summary>
		/// Объект записи AVI-файла.
		/// </summary>
		private AviWriter writer = null;
		/// <summary>
		/// Видео-поток.
		/// </summary>
		private IExtAviVideoStream videoStream = null;
		/// <summary>
		/// Аудио-потоки.
		/// </summary>
		private List<IExtAviAudioStream> audioStreams = null;

		private NativeFileParams fileParams = null;
		/// <summary>
		/// Имя файла, в который будет записана информация.
		/// </summary>
		public String FileName { get; private set; }

		public DateTime FirstAudioFrameTime { get; private set; }

		public DateTime LastAudioFrameTime { get; private set; }

		public Int64 LastAudioTimestamp { get; private set; }

		public DateTime FirstVideoFrameTime { get; private set; }

		public DateTime LastVideoFrameTime { get; private set; }

		public Int64 LastVideoTimestamp { get; private set; }

		public Int64 VideoDuration { get; private set; }

		public Int64 AudioDuration { get; private set; }

		/// <summary>
		/// Объект синхронизации для метода открытия файла и объекта записи AVI-файла.
		/// </summary>
		private readonly Object writerSyncObject = new Object();
		/// <summary>
		/// Объект синхронизации для добавления видео-потока.
		/// </summary>
		private readonly Object videoStreamSyncObject = new Object();
		/// <summary>
		/// Объект синхронизации для добавления аудио-потоков.
		/// </summary>
		private readonly Object audioStreamsSyncObject = new Object();
		/// <summary>
		/// Логгер.
		/// </summary>
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Количество открытых файлов
		/// </summary>
		public static int OpenedFilesCount = 0;

		/// <summary>
		/// Создает экземпляр класса Peldatro.SharpAviExtension.Writer.
		/// </summary>
		public Writer()
		{
			this.fileParams = new NativeFileParams();

			this.FirstAudioFrameTime = FirstVideoFrameTime = DateTime.MinValue;
		}
		/// <summary>
		/// Создает экземпляр класса Peldatro.SharpAviExtension.Writer.
		/// </summary>
		/// <param name="fileName">Имя файла, в который будет записана информация.</param>
		public Writer(String fileName) : this()
		{
			if (!String.IsNullOrEmpty(fileName))
				OpenFile(fileName);
		}

		public IFileParams GetFileParams()
		{
			return this.fileParams;
		}

		/// <summary>
		/// После создания экземпляра класса Peldatro.SharpAviExtension.Writer этот метод нужно вызвать, чтобы открылся необходимый для записи файл.
		/// Обновление свойств записанного файла происходит с задержкой, не стоит часто вызывать методы обновления свойств.
		/// </summary>
		/// <param name="fileName">Имя файла, в который будет записана информация.</param>
		public void OpenFile(String fileName)
		{
			if (String.IsNullOrEmpty(fileName) || this.FileName == fileName)
				throw new ArgumentInvalidException("fileName");

			// FileName is assigned only after the file opens, so if opening fails a later call
			// with the same name is accepted.
			lock (this.writerSyncObject)
				try
				{
					// Reopening on an open writer closes it first, which also drops the video and
					// audio streams; they must be added again after every OpenFile.
					if (this.writer != null)
						CloseFile();

					this.writer = new AviWriter(fileName)
					{
						// Создавать индекс обязательно
						EmitIndex1 = true
					};

					this.FileName = fileName;

					// OpenedFilesCount is shared by all Writer instances and is changed only with
					// Interlocked; CloseFile decrements it only when Dispose succeeds.
					Interlocked.Increment(ref OpenedFilesCount);

					if (log.IsDebugEnabled)
						try
						{
							log.DebugFormat(LogMessages.Log_OpenFile, fileName);
						}
						catch // Перестраховаться от любых ошибок при работе с логом
						{
						}
				}
				catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
				{
					// Rethrown as is, so an abort still ends the thread and is not wrapped in
					// FileOpeningException.
					throw;
				}
				catch (Exception ex)
				{
					// Every other failure, including one from CloseFile or the AviWriter
					// constructor, reaches the caller as FileOpeningException carrying the file
					// name.
					throw new FileOpeningException(fileName, ex);
				}
		}
		/// <summary>
		/// Добавляет видео-поток к AVI-файлу, в который будет произведена запись.
		/// </summary>
		/// <param name="width">Ширина кадра.</param>
		/// <param name="height">Высота кадра.</param>
		/// <param name="compression">Значние равное NO_COMPRESSION (0) инициализирует несжатый поток MAKE_FOURCC('D','I','B',' ').</param>
		/// <param name="frameRate">Кадровая частота.</param>
		public void AddVideoStream(Int32 width, Int32 height, Int32 compression, Int32 frameRate = 0)
		{
			lock (this.writerSyncObject)
			{
				CheckWriter();

				// Calling this again replaces the field, so only the most recently added video
				// stream is written to.
				this.videoStream = this.writer.AddEncodedVideoStream(width, height, compression);

				// Zero keeps the writer's current frame rate; any other value sets it for the
				// whole file.
				if (frameRate != 0)
					this.writer.FramesPerSecond = frameRate;

				if (log.IsDebugEnabled)
					try
					{
						log.DebugFormat(LogMessages.Log_AddVideoStream, this.FileName, width, height, compression, frameRate);
					}
					catch // Перестраховаться от любых ошибок при работе с логом
					{
					}
			}
		}
		/// <summary>
		/// Добавляет аудио-поток к AVI-файлу, в который будет произведена запись.
		/// </summary>
		public Int32 AddAudioStream(WaveFormatEx waveFormat, Byte[] codecSpecificParams = null)
		{
			// -1 is never returned: every path either throws or assigns a real index.
			Int32 streamId = -1;

			if (waveFormat == null)
				throw new ArgumentNullException("waveFormat");

			lock (this.writerSyncObject)
			{
				CheckWriter();

				IExtAviAudioStream audioStream = this.writer.AddEncodedAudioStream(waveFormat, codecSpecificParams);

				// Taken inside writerSyncObject; the lock order is writer first, then audio, and
				// CloseFile nests them in the same order, never the other way.
				lock (this.audioStreamsSyncObject)
				{
					if (this.audioStreams == null)
						this.audioStreams = new List<IExtAviAudioStream>();
				
					this.audioStreams.Add(audioStream);

					// The id is the position in the list, so the first stream is 0 and ids stay
					// valid until CloseFile clears the list.
					streamId = this.audioStreams.Count - 1;
				}

				if (log.IsDebugEnabled)
					try
					{
						log.DebugFormat(LogMessages.Log_AddAudioStream, this.FileName, streamId, waveFormat.wFormatTag, waveFormat.nChannels, waveFormat.wBitsPerSample, waveFormat.nSamplesPerSec);
					}
					catch // Перестраховаться от любых ошибок при работе с логом
					{
					}
			}

			return streamId;
		}
		/// <summary>
		/// Возвращает формат аудио-потока по заданному идентификатору.
		/// </summary>
		public WaveFormatEx GetAudioStreamFormat(Int32 streamId = 0)
		{
			lock (this.audioStreamsSyncObject)
			{
				CheckAudioStream(streamId);

				return this.audioStreams[streamId].WaveFormat;
			}
		}
		/// <summary>
		/// Проверить открыт ли файл для записи.
		/// </summary>
		private void CheckWriter()
		{
			if (this.writer == null)
				throw new CheckWriterException();
		}

		/// <summary>
		/// Returns how many copies of one frame to write, so a fixed frame rate holds when frames
		/// arrive late. For example, if the statistic returns 3, the same frame is written three
		/// times.
		/// </summary>
		Int32 GetVideoFramesCount(Int64 timestamp = 0, DateTime? frameTime = null)
		{
			Int32 frameCount = 1; // По-умолчанию всегда записывает один кадр

			// Without compensation enabled, or without a statistic, exactly one frame is written.
			if (this.fileParams.IsVideoFixedFramerateCompensationEnabled && this.fileParams.TimestampStatistic != null)
			{
				if (this.fileParams.IsNewAlignmentMethodFrameRate)
				{
					// A timestamp of 0 or below means no timestamp, and one frame is written. The
					// cast to UInt32 keeps only the low 32 bits of larger values.
					if (timestamp > 0)
						frameCount = (Int32)this.fileParams.TimestampStatistic.GetCountFrames((UInt32)timestamp);
				}
				else
				{
					if (frameTime != null)
						frameCount = (Int32)this.fileParams.TimestampStatistic.GetCountFrames(frameTime.Value);
				}
			}

			return frameCount;
		}

		/// <summary>
		/// Текущий размер файла
		/// </summary>
		public Int64 CurrentFileSize
		{
			get
			{
				// Reads writer under its lock and returns 0 when no file is open.
				lock (this.writerSyncObject)
					return this.writer == null ? 0 : this.writer.CurrentFileSize;
			}
		}
		/// <summary>
		/// Максимальный размер файла
		/// </summary>
		public UInt32 MaxFileSize
		{
			get
			{
				return AviWriter.MaxFileSize;
			}
		}
		/// <summary>
		/// Записать очередной кадр из видео-потока в файл.
		/// </summary>
		/// <param name="framePtr">Указатель на кадр видео-потока.</param>
		/// <param name="frameLength">Длина кадра.</param>
		/// <param name="isKeyFrame">Параметр задает является ли данный кадр ключевым. В некоторых форматах может игнорироваться.</param>
		/// <returns>true, если кадр записан.</returns>
		public Boolean WriteVideoFrame(IntPtr framePtr, Int32 frameLength, Boolean isKeyFrame = true, Int64 timestamp = 0, DateTime? frameTime = null)
		{
			Int32 framesCount = GetVideoFramesCount(timestamp, frameTime);

			return WriteVideoFrame(framePtr, frameLength, isKeyFrame, framesCount, frameTime, timestamp);
		}

		public Boolean WriteVideoFrame(Byte[] frameData, Int32 frameLength, Int32 startIndex = 0, Boolean isKeyFrame = true, Int64 timestamp = 0, DateTime? frameTime = null)
		{
			Int32 framesCount = GetVideoFramesCount(timestamp, frameTime);
			
			return WriteVideoFrame(frameData, frameLength, startIndex, isKeyFrame, framesCount, frameTime, timestamp);
		}
		/// <summary>
		/// Записать очередной кадр из видео-потока в файл.
		/// </summary>
		/// <param name="framePtr">Указатель на кадр видео-потока.</param>
		/// <param name="frameLength">Длина кадра.</param>
		/// <param name="isKeyFrame">Параметр задает является ли данный кадр ключевым. В некоторых форматах может игнорироваться.</param>
		/// <param name="count">Число записываемых идентичных кадров.</param>
		/// <returns>true, если кадр записан.</returns>
		private Boolean WriteVideoFrame(IntPtr framePtr, Int32 frameLength, Boolean isKeyFrame = true, Int32 count = 1, DateTime? frameTime = null, Int64 timestamp = 0)
		{
			if (framePtr == IntPtr.Zero)
				throw new ArgumentNullException("framePtr");

			// Zero-length video frames are allowed here, unlike audio frames, which must be longer
			// than zero.
			if (frameLength < 0)
				throw new ArgumentInvalidException("frameLength");

			// Only the video lock is held while writing, not writerSyncObject, so writes do not
			// block on adding audio streams.
			lock (this.videoStreamSyncObject)
				try
				{
					CheckVideoStream();

					this.videoStream.WriteFrame(framePtr, frameLength, isKeyFrame, count);

					// Runs only after a successful write, so the times and durations reflect
					// frames that were actually written.
					PostWriteVideoFrame(frameTime, timestamp);

					return true;
				}
				catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new WriteVideoFrameException(this.FileName, ex);
				}
		}

		private Boolean WriteVideoFrame(Byte[] frameData, Int32 frameLength, Int32 startIndex = 0, Boolean isKeyFrame = true, Int32 count = 1, DateTime? frameTime = null, Int64 timestamp = 0)
		{
			if (frameData == null)
				throw new ArgumentNullException("frameData");

			if (frameLength < 0)
				throw new ArgumentInvalidException("frameLength");

			lock (this.videoStreamSyncObject)
				try
				{
					CheckVideoStream();
					
					this.videoStream.WriteFrame(frameData, frameLength, startIndex, isKeyFrame, count);

					PostWriteVideoFrame(frameTime, timestamp);

					return true;
				}
				catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new WriteVideoFrameException(this.FileName, ex);
				}
		}

		private void PostWriteVideoFrame(DateTime? frameTime = null, Int64 timestamp = 0)
		{
			if (frameTime != null)
			{
				// DateTime.MinValue marks that no frame time has been seen yet. A frame whose own
				// time is MinValue would leave that mark in place.
				if (this.FirstVideoFrameTime == DateTime.MinValue)
					this.FirstVideoFrameTime = frameTime.Value;
				else
					this.VideoDuration = (Int64)(frameTime.Value - this.FirstVideoFrameTime).TotalMilliseconds;

				this.LastVideoFrameTime = frameTime.Value;
			}

			// This is overwritten on every write, even with the default 0.
			this.LastVideoTimestamp = timestamp;
		}
		/// <summary>
		/// Проверить настроен ли видео-поток на запись.
		/// </summary>
		private void CheckVideoStream()
		{
			if (this.videoStream == null)
				throw new CheckVideoStreamException(this.FileName);
		}
		/// <summary>
		/// Записать очередной кадр из аудио-потока в файл.
		/// </summary>
		/// <param name="framePtr">Указатель на кадр аудио-потока.</param>
		/// <param name="frameLength">Длина кадра.</param>
		/// <param name="streamId">Идентификационный номер аудио-потока в файле AVI.</param>
		/// <returns>true, если кадр записан.</returns>
		public Boolean WriteAudioFrame(IntPtr framePtr, Int32 frameLength, Int32 streamId = 0, Int64 timestamp = 0, DateTime? frameTime = null)
		{
			if (framePtr == IntPtr.Zero)
				throw new ArgumentNullException("framePtr");

			if (frameLength <= 0)
				throw new ArgumentInvalidException("frameLength");

			lock (this.audioStreamsSyncObject)
				try
				{
					// Only streamId values above the last index are rejected here. A negative id
					// passes this check and fails on the list indexer instead, and that failure is
					// wrapped in WriteAudioFrameException.
					CheckAudioStream(streamId);

					this.audioStreams[streamId].WriteFrame(framePtr, frameLength);

					PostWriteAudioFrame(frameTime, timestamp);

					return true;
				}
				catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new WriteAudioFrameException(this.FileName, streamId, ex);
				}
		}

		public Boolean WriteAudioFrame(Byte[] frameData, Int32 frameLength, Int32 startIndex = 0, Int32 streamId = 0, Int64 timestamp = 0, DateTime? frameTime = null)
		{
			if (frameData == null)
				throw new ArgumentNullException("frameData");

			if (frameLength <= 0)
				throw new ArgumentInvalidException("frameLength");

			lock (this.audioStreamsSyncObject)
				try
				{
					CheckAudioStream(streamId);

					this.audioStreams[streamId].WriteFrame(frameData, frameLength, startIndex);

					PostWriteAudioFrame(frameTime, timestamp);

					return true;
				}
				catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new WriteAudioFrameException(this.FileName, streamId, ex);
				}
		}

		void PostWriteAudioFrame(DateTime? frameTime = null, Int64 timestamp = 0)
		{
			if (frameTime != null)
			{
				// These times and the duration are shared by all audio streams, so they follow
				// whichever stream was written to.
				if (this.FirstAudioFrameTime == DateTime.MinValue)
					this.FirstAudioFrameTime = frameTime.Value;
				else
					this.AudioDuration = (Int64)(frameTime.Value - this.FirstAudioFrameTime).TotalMilliseconds;

				this.LastAudioFrameTime = frameTime.Value;
			}

			this.LastAudioTimestamp = timestamp;
		}

		/// <summary>
		/// Проверить настроен ли аудио-поток на запись.
		/// </summary>
		/// <param name="streamId">Идентификационный номер аудио-потока в файле AVI.</param>
		private void CheckAudioStream(Int32 streamId)
		{
			// Also throws when no audio stream was ever added or after CloseFile.
			if (this.audioStreams == null || this.audioStreams.Count - 1 < streamId)
				throw new CheckAudioStreamException(this.FileName, streamId);
		}
		/// <summary>
		/// Сохраняет все записанные данные в AVI-файл, удаляет временные файлы.
		/// </summary>
		public void CloseFile()
		{
			// Safe to call repeatedly; the writer part is skipped when no file is open, but the
			// streams are still cleared.
			lock (this.writerSyncObject)
			lock (this.videoStreamSyncObject)
			lock (this.audioStreamsSyncObject)
				if (this.writer != null)
					try
					{
						// Dispose finalizes the AVI; any failure is published, not thrown, so
						// callers of CloseFile never see it.
						this.writer.Dispose();

						Interlocked.Decrement(ref OpenedFilesCount);
					}
					catch (ThreadAbortException) // Нельзя "проглатывать", иначе прервать поток будет невозможно
					{
					}
					catch (Exception ex)
					{
						try
						{
							ExceptionManager.Publish(new FileSavingException(this.FileName, ex));
						}
						catch // Перестраховаться от любых ошибок при публикации
						{
						}
					}
					finally
					{
						// Cleared even when Dispose fails, so a later OpenFile does not try to
						// close the same writer again; its streams go with it.
						this.writer = null;
						this.videoStream = null;
						this.audioStreams = null;

						if (log.IsDebugEnabled)
							try
							{
								log.DebugFormat(LogMessages.Log_CloseFile, this.FileName);
							}
							catch // Перестраховаться от любых ошибок при работе с логом
							{
							}
					}

			// The streams are also released when no writer is open, each under its own lock.
			lock (this.videoStreamSyncObject)
				this.videoStream = null;

			lock (this.audioStreamsSyncObject)
				if (this.audioStreams != null)
				{
					this.audioStreams.Clear();

					this.audioStreams = null;
				}
		}
	}
}
