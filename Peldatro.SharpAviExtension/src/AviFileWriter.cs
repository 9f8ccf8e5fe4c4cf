/*
 * Writes AVI files through an AviWriter from SharpAvi.Output, behind the BaseFileWriter contract.
 * OpenFile creates the writer and closes any earlier file first. AddVideoStream and AddAudioStream
 * register streams on that writer, and the WriteVideoFrame and WriteAudioFrame overloads append
 * frames and record first and last frame times and timestamps. CloseFile disposes the writer and
 * drops every stream reference. writerSyncObject guards the writer's lifecycle,
 * videoStreamSyncObject the video stream and audioStreamsSyncObject the audio list. Video and
 * audio frames can therefore be written at the same time, while CloseFile takes all three locks in
 * that order and waits for writes in progress.
 */
namespace Peldatro.SharpAviExtension
{
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;

    using Peldatro.AudioVideoFormats;
    using Peldatro.RecordFileStreamBase;
    
    using SharpAvi.Output;

    using VideoSource;

    /// <summary>
    /// Запись медиапотоков в формате Avi с использованием библиотеки SharpAviSlim
    /// </summary>
    public class AviFileWriter : BaseFileWriter
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until OpenFile succeeds and null again after CloseFile; CheckWriter turns a null
        /// writer into CheckWriterException, so streams can only be added to an open file.
        /// </summary>
        private AviWriter writer;
        /// <summary>
        /// Only one video stream is kept per file: a second AddVideoStream call replaces the
        /// reference to the first.
        /// </summary>
        private IExtAviVideoStream videoStream;
        /// <summary>
        /// Created by the first AddAudioStream call. A stream's position in this list is the
        /// streamId that the write methods and GetAudioStreamFormat take. CloseFile sets it back to
        /// null, so ids restart at 0 for the next file.
        /// </summary>
        private List<IExtAviAudioStream> audioStreams;
        private readonly object videoStreamSyncObject = new object();
        private readonly object audioStreamsSyncObject = new object();

        /// <summary>
        /// Frame-rate compensation settings read by GetVideoFramesCount; the constructor creates
        /// them with their defaults.
        /// </summary>
        private FileParams fileParams;
        public override FileParams GetFileParams()
        {
            return fileParams;
        }

        /// <inheritdoc/>
        public override long CurrentFileSize => writer?.CurrentFileSize ?? 0;
        /// <summary>
        /// Counts open files across all instances in the process. It goes up after each successful
        /// open and goes down only when disposing a writer returns without throwing. Changes go
        /// through Interlocked, but the public field can also be read or assigned directly.
        /// </summary>
        public static int OpenedFilesCount = 0;
        public override uint MaxFileSize => AviWriter.MaxFileSize;


        /// <summary>
        /// Конструктор без аргументов
        /// </summary>
        public AviFileWriter() : base()
        {
            fileParams = new FileParams();
            // DateTime.MinValue means that no timed frame has been written yet;
            // PostWriteVideoFrame and PostWriteAudioFrame replace it with the first non-null frame
            // time.
            this.FirstAudioFrameTime = this.FirstVideoFrameTime = DateTime.MinValue;
        }


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public AviFileWriter(string fileName) : this()
        {
            // With a null or empty name the instance has no file yet, and OpenFile must be called
            // before any stream is added.
            if (string.IsNullOrEmpty(fileName)) // Отложим открытие файла
            {
            }
            else
            {
                OpenFile(fileName);
            }
        }

        #region OpenFile

        /// <summary>
        /// Открытие файла на запись
        /// </summary>
        /// <param name="fileName">Путь к файлу</param>
        public override void OpenFile(string fileName)
        {
            // Reopening the same name is rejected, so a file cannot be replaced by a fresh writer
            // over itself; FileName is set only once the file is open, so a failed open can be
            // retried with the same name.
            if (string.IsNullOrEmpty(fileName) || FileName == fileName)
            {
                throw new ArgumentInvalidException("fileName");
            }

            lock (writerSyncObject)
            {
                try
                {
                    // Opening a second file on the same instance first finalizes the current one
                    // through CloseFile. That also drops its streams, so streams must be added
                    // again for the new file.
                    if (writer != null)     // Закроем предыдущий файл
                    {                       // перед открытием нового
                        CloseFile();
                    }

                    // If the constructor throws, writer stays null because the earlier file is
                    // already closed. FileName keeps its previous value, the counter is not
                    // incremented, and the error surfaces as FileOpeningException.
                    this.writer = new AviWriter(fileName) { EmitIndex1 = true };
                    FileName = fileName;
                    Interlocked.Increment(ref OpenedFilesCount); // Учитывем ссылку на открытый файл
                    if (log.IsDebugEnabled)
                    {
                        // А вдруг строка не влезает
                        try 
                        { 
                            log.DebugFormat(LogMessages.Log_OpenFile, fileName); 
                        }
                        catch { }
                    }
                }
                catch (ThreadAbortException)
                {
                    // A thread abort is rethrown as it is instead of being wrapped in
                    // FileOpeningException.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new FileOpeningException(fileName, ex);
                }
            }
        }

        #endregion OpenFile

        #region AddVideoStream

        /// <summary>
        /// Добавление потока с видеоданными в файл
        /// </summary>
        /// <param name="width">Ширина изображения</param>
        /// <param name="height">Высота изображения</param>
        public override void AddVideoStream(int width, int height, int compression, int frameRate = 0)
        {
            lock (writerSyncObject)
            {
                CheckWriter();

                this.videoStream = this.writer.AddEncodedVideoStream(width, height, compression);

                // A frameRate of 0 leaves the writer's current FramesPerSecond unchanged;
                // frameRate 25, for example, sets it to 25.
                if (frameRate != 0)
                {
                    this.writer.FramesPerSecond = frameRate;
                }

                if (log.IsDebugEnabled)
                {
                    // А вдруг строка не влезает
                    try 
                    {
                        log.DebugFormat(LogMessages.Log_AddVideoStream, FileName, width, height, compression, frameRate); 
                    }
                    catch { }
                }
            }
        }

        #endregion AddVideoStream

        #region AddAudioStream

        /// <summary>
        /// Добавление потока с аудиоданными в файл
        /// </summary>
        public override int AddAudioStream(WaveFormatEx waveFormat, byte[] codecSpecificParams = null)
        {
            int result = -1;
            if (waveFormat == null)
            {
                throw new ArgumentNullException("waveFormat");
            }
            
            lock (writerSyncObject)
            {
                CheckWriter();

                // The stream is created on the writer under writerSyncObject and then added to the
                // list under audioStreamsSyncObject, which is the same lock order CloseFile uses.
                IExtAviAudioStream audioStream = writer.AddEncodedAudioStream(waveFormat, codecSpecificParams);
                lock (audioStreamsSyncObject)
                {
                    if (audioStreams == null)
                    {
                        audioStreams = new List<IExtAviAudioStream>();
                    }
                    audioStreams.Add(audioStream);
                    // The returned id is the stream's list index: the first audio stream of a file
                    // gets 0, the second gets 1, and so on.
                    result = audioStreams.Count - 1;
                }

                if (log.IsDebugEnabled)
                {
                    // А вдруг строка не влезает
                    try 
                    { 
                        log.DebugFormat(LogMessages.Log_AddAudioStream, 
                            FileName, 
                            result, 
                            waveFormat.wFormatTag, 
                            waveFormat.nChannels, 
                            waveFormat.wBitsPerSample, 
                            waveFormat.nSamplesPerSec);
                    }
                    catch { }
                }
            }
            return result;
        }

        #endregion AddAudioStream

        #region GetAudioStreamFormat
        public override WaveFormatEx GetAudioStreamFormat(int streamId = 0)
        {
            // The default id 0 is the first audio stream. An id past the end of the list, or any
            // id before an audio stream was added, throws CheckAudioStreamException.
            lock (audioStreamsSyncObject)
            {
                CheckAudioStream(streamId);
                return audioStreams[streamId].WaveFormat;
            }            
        }
        #endregion GetAudioStreamFormat

        private void CheckWriter()
        {
            if (this.writer == null)
            {
                throw new CheckWriterException();
            }
        }

        /// <summary>
        /// Works out how many frames one incoming frame is written as. The result is 1 unless
        /// fixed-frame-rate compensation is enabled and timestamp statistics exist. In that case
        /// the new method asks TimestampStatistic using the timestamp cast to uint, and the old
        /// method asks it using frameTime, each only when its own input is present. With the new
        /// method and timestamp 0, for example, the frame is still written once.
        /// </summary>
        private int GetVideoFramesCount(long timestamp = 0, DateTime? frameTime = null)
        {
            int result = 1;
            if (fileParams.IsVideoFixedFramerateCompensationEnabled && fileParams.TimestampStatistic != null)
            {
                if (fileParams.IsNewAlignmentMethodFrameRate)
                {
                    if (timestamp > 0)
                    {
                        // Новый способ выравнивания fps для avi с имитацией таймстампов
                        result = (int)fileParams.TimestampStatistic.GetCountFrames((uint)timestamp, null);
                    }
                }
                else
                {
                    if (frameTime != null)
                    {
                        // Старый способ выравнивания fps для avi
                        result = (int)fileParams.TimestampStatistic.GetCountFrames(frameTime.Value);
                    }
                }
            }
            return result;
        }

        #region WriteVideoFrame

        public override bool WriteVideoFrame(IntPtr framePtr, int frameLength, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = null)
        {
            // The computed count is passed to the stream's WriteFrame together with the frame
            // data.
            int count = GetVideoFramesCount(timestamp, frameTime);

            return WriteVideoFrame(framePtr, frameLength, isKeyFrame, count, frameTime, timestamp);

        }


        public override bool WriteVideoFrame(byte[] frameData, int frameLength, int startIndex = 0, bool isKeyFrame = true, long timestamp = 0, DateTime? frameTime = null)
        {
            int count = GetVideoFramesCount(timestamp, frameTime);
            return WriteVideoFrame(frameData, frameLength, startIndex, isKeyFrame, count, frameTime, timestamp);
        }

        /// <summary>
        /// Добавление кадра видеоданных
        /// </summary>
        /// <param name="framePtr">Указатель на кадр видеоданных</param>
        /// <param name="frameLength">Длина кадра видеоданных</param>
        /// <param name="isKeyFrame">Опорный кадр</param>
        /// <param name="count">Число кадров</param>
        /// <param name="frameTime">Время кадра</param>
        private bool WriteVideoFrame(
            IntPtr framePtr,
            int frameLength,
            bool isKeyFrame = true,
            int count = 1,
            DateTime? frameTime = null,
            long timestamp = 0)
        {
            // Argument checks run before the lock and outside the try, so they surface as plain
            // argument exceptions rather than WriteVideoFrameException.
            if (framePtr == IntPtr.Zero)
            {
                throw new ArgumentNullException("framePtr");
            }

            // A zero-length video frame is accepted here, while both audio writers reject length
            // 0.
            if (frameLength < 0)
            {
                throw new ArgumentInvalidException("frameLength");
            }

            lock (videoStreamSyncObject)
            {
                try
                {
                    // Inside the try, a missing video stream (CheckVideoStreamException) and any
                    // stream failure are wrapped in WriteVideoFrameException with the file name.
                    // The method either returns true or throws; it never returns false.
                    CheckVideoStream();

                    this.videoStream.WriteFrame(framePtr, frameLength, isKeyFrame, count);

                    // Times are recorded only after the stream write succeeded, so a failed frame
                    // does not move the first or last times.
                    PostWriteVideoFrame(frameTime, timestamp);
                    return true;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new WriteVideoFrameException(FileName, ex);
                }
            }
        }

        /// <summary>
        /// Same flow as the pointer overload; startIndex and frameLength are passed through to the
        /// stream's WriteFrame unchanged.
        /// </summary>
        private bool WriteVideoFrame(
            byte[] frameData,
            int frameLength,
            int startIndex = 0,
            bool isKeyFrame = true,
            int count = 1,
            DateTime? frameTime = null,
            long timestamp = 0
            )
        {
            if (frameData == null)
            {
                throw new ArgumentNullException("frameData");
            }

            if (frameLength < 0)
            {
                throw new ArgumentInvalidException("frameLength");
            }

            lock (videoStreamSyncObject)
            {
                try
                {
                    CheckVideoStream();

                    this.videoStream.WriteFrame(frameData, frameLength, startIndex, isKeyFrame, count);

                    PostWriteVideoFrame(frameTime, timestamp);
                    return true;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new WriteVideoFrameException(FileName, ex);
                }
            }
        }

        /// <summary>
        /// Учтём время первого видеокадра и последнего, статистику по таймстампам
        /// </summary>
        /// <param name="frameTime">Время кадра</param>
        private void PostWriteVideoFrame(DateTime? frameTime = null, long timestamp = 0)
        {
            // A null frameTime leaves both frame times untouched. LastVideoTimestamp, however, is
            // overwritten on every successful write, with 0 when no timestamp was given.
            if (frameTime != null)
            {
                // Only the first timed frame sets FirstVideoFrameTime: frames at t1 and then t2
                // leave First at t1 and Last at t2.
                if (FirstVideoFrameTime == DateTime.MinValue)
                {
                    FirstVideoFrameTime = frameTime.Value;
                }
                LastVideoFrameTime = frameTime.Value;
            }
            LastVideoTimestamp = timestamp;
        }

        private void CheckVideoStream()
        {
            if (this.videoStream == null)
            {
                throw new CheckVideoStreamException(FileName);
            }
        }

        #endregion WriteVideoFrame

        #region WriteAudioFrame

        /// <summary>
        /// Audio writes lock only audioStreamsSyncObject, so they never wait for video writes. The
        /// frame goes to the stream whose list index equals streamId.
        /// </summary>
        public override bool WriteAudioFrame(IntPtr framePtr, int frameLength, int streamId = 0, long timestamp = 0, DateTime? frameTime = null)
        {
            if (framePtr == IntPtr.Zero)
            {
                throw new ArgumentNullException("framePtr");
            }

            // frameLength must be positive: 0 throws ArgumentInvalidException here, unlike the
            // video path.
            if (frameLength <= 0)
            {
                throw new ArgumentInvalidException("frameLength");
            }

            lock (audioStreamsSyncObject)
            {
                try
                {
                    CheckAudioStream(streamId);

                    audioStreams[streamId].WriteFrame(framePtr, frameLength);

                    PostWriteAudioFrame(frameTime, timestamp);
                    return true;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new WriteAudioFrameException(FileName, streamId, ex);
                }
            }
        }

        public override bool WriteAudioFrame(byte[] frameData, int frameLength, int startIndex = 0, int streamId = 0, long timestamp = 0, DateTime? frameTime = null)
        {
            if (frameData == null)
            {
                throw new ArgumentNullException("frameData");
            }

            if (frameLength <= 0)
            {
                throw new ArgumentInvalidException("frameLength");
            }

            lock (audioStreamsSyncObject)
            {
                try
                {
                    CheckAudioStream(streamId);

                    audioStreams[streamId].WriteFrame(frameData, frameLength, startIndex);

                    PostWriteAudioFrame(frameTime, timestamp);
                    return true;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new WriteAudioFrameException(FileName, streamId, ex);
                }
            }
        }
        
        /// <summary>
        /// Учтём время первого аудиокадра и последнего, статистику по таймстампам
        /// </summary>
        /// <param name="frameTime">Время кадра</param>
        private void PostWriteAudioFrame(DateTime? frameTime = null, long timestamp = 0)
        {
            // The first and last audio times are single fields shared by all audio streams, so the
            // first timed frame of any stream sets FirstAudioFrameTime.
            if (frameTime != null)
            {
                if (FirstAudioFrameTime == DateTime.MinValue)
                {
                    FirstAudioFrameTime = frameTime.Value;
                }
                LastAudioFrameTime = frameTime.Value;
            }
            LastAudioTimestamp = timestamp;
        }

        private void CheckAudioStream(int streamId)
        {
            // Valid ids run from 0 to Count - 1: with two audio streams, ids 0 and 1 pass and 2
            // throws.
            if (audioStreams == null || audioStreams.Count - 1 < streamId)
            {
                throw new CheckAudioStreamException(FileName, streamId);
            }
        }

        #endregion WriteAudioFrame

        #region CloseFile

        /// <summary>
        /// Закрытие открытых потоков для записи
        /// </summary>
        public override void CloseFile()
        {
            // Taking the writer, video and audio locks in that order keeps any frame write from
            // running while the writer is disposed and the stream references are cleared.
            lock (writerSyncObject)
            lock (videoStreamSyncObject)
            lock (audioStreamsSyncObject)
            {
                if (writer != null)
                {
                    try
                    {
                        ((IDisposable)writer).Dispose();
                        // Reached only when Dispose returns normally; if Dispose throws, the
                        // counter keeps its value.
                        Interlocked.Decrement(ref OpenedFilesCount);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // A disposal failure is published as FileSavingException and not rethrown,
                        // so CloseFile returns normally; errors from publishing are swallowed as
                        // well.
                        try
                        {
                            ExceptionManager.Publish(new FileSavingException(FileName, ex));
                        }
                        catch { }
                    }
                    finally
                    {
                        // The finally block runs whether or not disposal succeeded, so the writer
                        // and both stream references are null afterwards and a new OpenFile starts
                        // from an empty state.
                        writer = null;
                        videoStream = null;
                        audioStreams = null;

                        if (log.IsDebugEnabled)
                        {
                            // А вдруг строка не влезает
                            try { log.DebugFormat(LogMessages.Log_CloseFile, FileName); }
                            catch { }
                        }
                    }
                }
            }

            // Streams are also cleared when no writer is open, each under its own lock.
            lock (videoStreamSyncObject)
            {
                videoStream = null;
            }

            lock (audioStreamsSyncObject)
            {
                if (audioStreams != null)
                {
                    audioStreams.Clear();
                    audioStreams = null;
                }
            }
        }

        #endregion CloseFile
    }
}
