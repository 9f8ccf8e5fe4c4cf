using System;
using System.IO;

using Peldatro.AudioVideoFormats;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Базовый класс файловых писателей.
    /// </summary>
    public partial class BaseFileWriter : CheckDisposable, IFileWriter
    {
        /// <summary>
        /// Объект синхронизации писателя.
        /// </summary>
        protected readonly object writerSyncObject = new object();
        /// <summary>
        /// Поток файла.
        /// </summary>
        protected FileStream fileStream = null;
        /// <summary>
        /// Признак, что файл закрыт.
        /// </summary>
        protected bool isClosed = false;
        /// <summary>
        /// Начата запись файла.
        /// </summary>
        protected bool startedWriting = false;
        /// <summary>
        /// Размер файла записи.
        /// </summary>
        public virtual long CurrentFileSize
        {
            get => 0;
        }
        /// <summary>
        /// Максимальный размер файла записи.
        /// <para>Значение по умолчанию: 0 - неограниченный размер.</para>
        /// </summary>
        public virtual uint MaxFileSize
        {
            get => 0;
        }
        /// <summary>
        /// Имя файла.
        /// </summary>
        public virtual string FileName { get; protected set; }
        /// <summary>
        /// Время включения первого аудио-кадра файла.
        /// </summary>
        public virtual DateTime FirstAudioFrameTime { get; protected set; }
        /// <summary>
        /// Время включения последнего аудио-кадра файла.
        /// </summary>
        public virtual DateTime LastAudioFrameTime { get; protected set; }
        /// <summary>
        /// Timestamp последнего аудио-кадра файла. Используется для расчета AudioDuration.
        /// </summary>
        public virtual long LastAudioTimestamp { get; protected set; }

        /// <summary>
        /// Время включения первого видео-кадра файла.
        /// </summary>
        public virtual DateTime FirstVideoFrameTime { get; protected set; }
        /// <summary>
        /// Время включения последнего видео-кадра файла.
        /// </summary>
        public virtual DateTime LastVideoFrameTime { get; protected set; }
        /// <summary>
        /// Timestamp последнего видео-кадра файла. Используется для расчета VideoDuration.
        /// </summary>
        public virtual long LastVideoTimestamp { get; protected set; }
        /// <summary>
        /// Длительность записи звука в файле в миллисекундах.
        /// Длительность вычисляется, как "время включения последнего аудио-кадра" - "время включения первого аудио-кадра" в *.wav-файле.
        /// </summary>
        public virtual long AudioDuration
        {
            get => (long)(LastAudioFrameTime - FirstAudioFrameTime).TotalMilliseconds;
            protected set { }
        }
        /// <summary>
        /// Длительность записи видео в файле в миллисекундах.
        /// Длительность вычисляется, как "время включения последнего видео-кадра" - "время включения первого видео-кадра" в *.wav-файле.
        /// </summary>
        public virtual long VideoDuration
        {
            get => (long)(LastVideoFrameTime - FirstVideoFrameTime).TotalMilliseconds;
            protected set { }
        }

        /// <summary>
        /// Добавляет аудио-дорожку с указанным аудио-кодеком.
        /// </summary>
        /// <param name="waveFormat">Параметры формата потока WAV.</param>
        /// <param name="codecSpecificParams">Дополнительные кодек-специфичные параметры потока.</param>
        /// <returns>Идентификатор потока аудиоданных.</returns>
        public virtual int AddAudioStream(WaveFormatEx waveFormat, byte[] codecSpecificParams = null)
        {
            if (waveFormat == null) throw new ArgumentNullException($"{nameof(waveFormat)}");
            if ((int)waveFormat.nChannels < 1) throw new ArgumentOutOfRangeException($"{nameof(waveFormat)}", $"{nameof(waveFormat)}.{nameof(waveFormat.nChannels)}={waveFormat.nChannels}");
            if ((int)waveFormat.wBitsPerSample < 1) throw new ArgumentOutOfRangeException($"{nameof(waveFormat)}", $"{nameof(waveFormat)}.{nameof(waveFormat.wBitsPerSample)}={waveFormat.wBitsPerSample}");
            if ((int)waveFormat.nSamplesPerSec < 1) throw new ArgumentOutOfRangeException($"{nameof(waveFormat)}", $"{nameof(waveFormat)}.{nameof(waveFormat.nSamplesPerSec)}={waveFormat.nSamplesPerSec}");
            if (waveFormat.wFormatTag.ToStreamFormat() == StreamFormat.NONE) throw new ArgumentException($"{nameof(waveFormat)}.{nameof(waveFormat.wFormatTag)}()={waveFormat.wFormatTag.ToStreamFormat()}", nameof(waveFormat));

            lock (writerSyncObject)
            {
                CheckNotClosed();
                CheckNotStartedWriting();
            }

            return -1;
        }
        /// <summary>
        /// Добавляет субтитры.
        /// </summary>
        public virtual int AddSubtitleStream()
        {
            lock (writerSyncObject)
            {
                try
                {
                    CheckNotClosed();
                    CheckNotStartedWriting();
                }
                catch (Exception exc)
                {
                    throw new AddSubtitleStreamException(FileName, exc);
                }
            }

            return 0;
        }
        /// <summary>
        /// Добавляет видео-дорожку с указанным видео-кодеком.
        /// </summary>
        /// <param name="width">Ширина изображения.</param>
        /// <param name="height">Высота изображения.</param>
        /// <param name="compression">Параметр compression - это 4-байтный код, используемый для указания видеокодека.</param>
        /// <param name="frameRate">Частота видеокадров.</param>
        public virtual void AddVideoStream(int width, int height, int compression, int frameRate = 0)
        {
            if (width <= 0) throw new ArgumentOutOfRangeException($"{nameof(width)}", $"{nameof(width)}={width}");
            if (height <= 0) throw new ArgumentOutOfRangeException($"{nameof(height)}", $"{nameof(height)}={height}");
            if (compression.ToStreamFormat() == StreamFormat.NONE) throw new ArgumentException($"{nameof(compression)}.{nameof(AudioVideoFormats.ExtensionMethods.ToStreamFormat)}()={compression.ToStreamFormat()}", nameof(compression));
            if (frameRate < 0) throw new ArgumentOutOfRangeException($"{nameof(frameRate)}", $"{nameof(frameRate)}={frameRate}");

            lock (writerSyncObject)
            {
                CheckNotClosed();
                CheckNotStartedWriting();
            }
        }
        /// <summary>
        /// Закрывает файл.
        /// </summary>
        public virtual void CloseFile()
        {
            lock (writerSyncObject)
            {
                try
                {
                    fileStream?.Dispose();
                }
                finally
                {
                    fileStream = null;
                }
            }
        }
        /// <summary>
        /// Возвращает дополнительные параметры файла записи потока.
        /// </summary>
        public virtual FileParams GetFileParams()
        {
            return null;
        }
        /// <summary>
        /// Открывает файл записи потока.
        /// </summary>
        /// <param name="fileName">Полный путь к файлу.</param>
        public virtual void OpenFile(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            if (string.IsNullOrWhiteSpace(fileName) || FileName == fileName) throw new ArgumentException($"{nameof(fileName)}={fileName}", nameof(fileName));

            lock (writerSyncObject)
            {
                CheckNotStartedWriting();

                fileStream?.Dispose();
                fileStream = null;
                fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 1024 * 1024);
                FileName = fileName;
            }
        }

        /// <summary>
        /// Проверяет, что файл не закрыт.
        /// </summary>
        protected void CheckNotClosed()
        {
            if (isClosed)
                throw new CheckNotClosedException(FileName);
        }
        /// <summary>
        /// Проверяет, что запись не начата.
        /// </summary>
        protected void CheckNotStartedWriting()
        {
            if (startedWriting)
                throw new CheckNotStartedWritingException(FileName);
        }
        /// <summary>
        /// Проверяет, что файл открыт.
        /// </summary>
        protected void CheckOpen()
        {
            if (fileStream == null)
                throw new CheckOpenException(FileName);
        }
        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        /// <param name="disposing">Признак освобождения управляемых ресурсов.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            CloseFile();
        }
    }
}
