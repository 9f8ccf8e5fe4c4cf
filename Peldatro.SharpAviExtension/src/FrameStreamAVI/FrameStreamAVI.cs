/*
 * Reads frames from a local AVI file through SharpAvi reader wrappers, and offers static helpers
 * that build AVI header or footer bytes and rebuild a damaged AVI by scanning its raw chunks. Open
 * runs OpenFile, which creates or reuses the reader, takes the video stream and the audio streams,
 * copies their format data into base-class fields and works out how many compensating frames
 * should pad the shorter stream. GetFirstFrame, GetNextFrame and GetFrame then pick a stream and
 * go through ReadFrame and FillFrame, which fill an AVIFrame and advance that stream's sample
 * counter. Synchronous reads, GetFrame, GetFrameStatistic and Dispose serialize on
 * InternalDisposeLockObject, while Open and Close use openFileSyncObject. RepairFile first scans
 * for the first intra video frame to learn the stream parameters, then copies every recognised
 * chunk from there into a new AVI writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;
using VideoSource;
using Peldatro.DifferentPublishExceptions;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;


namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    #region AVI-формат

    /// <summary>
    /// Класс, инкапсулирующий в себе методы операций с AVI-файлом.
    /// </summary>
    public class FrameStreamAVI : FrameStream
    {
        #region Поля

        /// <summary>
        /// Логгер класса.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Счётчик созданных AVI-файлов.
        /// </summary>
        public static long createdAviFileCounter = 0;

        /// <summary>
        /// Счётчик освобождённых AVI-файлов.
        /// </summary>
        public static long disposedAviFileCounter = 0;

        /// <summary>
        /// Объект класса, оболочки доступа к AVI-формату средствами SharpAvi.
        /// </summary>
        private SharpAviReader aviReader = null;

        /// <summary>
        /// Видеопоток локального AVI-файла.
        /// </summary>
        private SharpAviReaderVideoStream videoStream = null;

        /// <summary>
        /// Аудиопотоки локального AVI-файла.
        /// </summary>
        private List<SharpAviReaderAudioStream> audioStreams = null;

        /// <summary>
        /// Список существующих потоков.
        /// </summary>
        private List<SharpAviReaderStream> _existingStreams = null;

        /// <summary>
        /// Перечисление существующих потоков
        /// </summary>
        private IEnumerable<SharpAviReaderStream> ExistingStreams
        {
            // Returns a cached list of the open streams and rebuilds it when the cache is missing
            // or its count no longer matches the current video and audio streams. For example,
            // with one video stream and two audio streams the expected count is 3; if the cache
            // holds 0 entries because it was built before OpenFile ran, it is rebuilt.
            get
            {
                int c = (audioStreams == null ? 0 : audioStreams.Count)
                        + (videoStream == null ? 0 : 1);
                if (_existingStreams == null
                    || (_existingStreams != null && _existingStreams.Count != c))
                {
                    // Video is added before audio. Because LINQ OrderBy is a stable sort, callers
                    // that order this list by CurrentTime read video first when a video and an
                    // audio stream report the same time.
                    _existingStreams = new List<SharpAviReaderStream>();
                    if (videoStream != null)
                        _existingStreams.Add(videoStream);
                    if (audioStreams != null)
                        _existingStreams.AddRange(audioStreams);
                }

                return _existingStreams;
            }
        }

        #endregion


        #region Свойства

        /// <summary>
        /// Где текущая позиция потока.
        /// </summary>
        /// <exception cref="FrameStreamClosedException"></exception>
        public override long StreamPosition
        {
            // Reports the video stream's frame position, or -1 while there is no video stream, for
            // example before OpenFile has run or in an audio-only file. Audio positions are not
            // reflected here.
            get
            {
                return this.videoStream == null ? -1 : this.videoStream.CurrentFramePosition;
            }
            // After dispose the assignment is silently ignored rather than throwing.
            set
            {
                if (!IsDisposed)
                {
                    // A positive value is passed unchanged to the video stream and to every audio
                    // stream; zero or a negative value instead rewinds each stream through
                    // InitCurrentPosition.
                    if (value > 0)
                    {
                        if (this.videoStream != null)
                        {
                            videoStream.CurrentFramePosition = value;
                        }


                        if (audioStreams != null)
                        {
                            foreach (SharpAviReaderAudioStream s in audioStreams)
                                s.CurrentFramePosition = value;
                        }
                    }
                    else
                    {
                        if (this.videoStream != null)
                        {
                            this.videoStream.InitCurrentPosition();
                        }

                        if (audioStreams != null)
                        {
                            foreach (SharpAviReaderAudioStream s in audioStreams)
                                s.InitCurrentPosition();
                        }
                    }
                }
            }
        }

        #endregion


        #region Методы

        /// <summary>
        /// Конструктор класса FrameStreamAVI.
        /// </summary>
        /// <param name="fileInfo">Информация о файле.</param>
        public FrameStreamAVI(FileInfo fileInfo)
            : this(fileInfo, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Конструктор класса FrameStreamAVI.
        /// </summary>
        /// <param name="fileInfo">Информация о файле.</param>
        /// <param name="fileRegistrationTime">Дата и время регистрации файла.</param>
        public FrameStreamAVI(FileInfo fileInfo, DateTime fileRegistrationTime)
        {
            // Only stores file identity; the file is not touched until Open. A DateTime.MinValue
            // registration time means none was given, and OpenFile replaces it with the file's
            // creation time.
            try
            {
                this.firstFrameTime = fileRegistrationTime;
                this.fileInfo = fileInfo;
                // A null fileInfo fails here with a NullReferenceException, which the catch below
                // handles.
                this.FileName = fileInfo.Name;
                this.FileFullName = fileInfo.FullName;
            }
            catch
            {
                try
                {
                    // Disposal errors are swallowed so that the bare throw below rethrows the
                    // constructor's own exception with its stack trace intact.
                    Dispose();
                }
                catch
                {
                }

                throw;
            }
        }

        /// <summary>
        /// Конструктор класса FrameStreamAVI.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public FrameStreamAVI(string fileName)
            : this(new FileInfo(fileName), DateTime.MinValue)
        {
        }

        /// <summary>
        /// Конструктор класса FrameStreamAVI.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="fileRegistrationTime">Дата и время регистрации файла.</param>
        public FrameStreamAVI(string fileName, DateTime fileRegistrationTime)
            : this(new FileInfo(fileName), fileRegistrationTime)
        {
        }

        /// <summary>
        /// Открытие файла AVI.
        /// </summary>
        /// <param name="withAudioCompensation">Признак необходимости компенсировать рассинхронизацию аудиопотока по времени.</param>
        /// <param name="withoutIndexTable">Открытие файла без таблицы индексации.</param>
        /// <param name="withVideoCompensation">Признак необходимости компенсировать рассинхронизацию видеопотока по времени.</param>
        public override void Open(bool withAudioCompensation, bool withoutIndexTable, bool withVideoCompensation)
        {
            // The base call runs before OpenFile, which reads the WithoutIndexTable,
            // WithAudioCompensation and WithVideoCompensation properties.
            base.Open(withAudioCompensation, withoutIndexTable, withVideoCompensation);

            // Checking IsOpen under openFileSyncObject means repeated or concurrent Open calls
            // open the file once; isOpen is only set at the end of a successful OpenFile.
            lock (this.openFileSyncObject)
            {
                if (!IsOpen)
                {
                    this.OpenFile();
                }
            }
        }

        /// <summary>
        /// Открытие файла AVI.
        /// </summary>
        /// <exception cref="FileOpeningException"></exception>
        private void OpenFile()
        {
            // The first IsDisposed check avoids waiting for the lock; the second, under the lock,
            // catches a Dispose that completed while this thread was waiting, since Dispose takes
            // the same lock.
            if (IsDisposed)
                return;

            lock (this.InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                DateTime startDateTime = DateTime.Now;

                try
                {
                    // The reader is created once and kept across Close, so a later Open reuses the
                    // same SharpAviReader and only calls OpenFile on it again.
                    if (aviReader == null)
                    {
                        aviReader = new SharpAviReader(this.FileFullName);
                    }

                    aviReader.OpenFile(FileAccess.Read, WithoutIndexTable);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (FileOpeningException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    throw new FileOpeningException(this.FileFullName, PublishVariants.AddToILogger, exc);
                }
                finally
                {
                    // Runs in finally, so time spent on a failed open is also added to
                    // AnalizeMetadataDuration.
                    OperationStatistic.AnalizeMetadataDuration = OperationStatistic.AnalizeMetadataDuration.Add(DateTime.Now - startDateTime);
                }

                startDateTime = DateTime.Now;

                // Without a registration time the file's creation time becomes the time base for
                // every stream's StartTime below.
                if (this.firstFrameTime == DateTime.MinValue)
                {
                    this.firstFrameTime = this.fileInfo.CreationTime;
                }

                DateTime streamTime = DateTime.MinValue;

                // May be null for a file with only audio; every later use of videoStream is
                // guarded for that case.
                this.videoStream = aviReader.GetVideoStream();
                if (this.videoStream != null)
                {
                    // The position the reader starts at is kept as the position of the first
                    // frame.
                    this.firstFramePosition = this.videoStream.CurrentFramePosition;
                    this.videoCodecExtraData = videoStream.ExtraData;
                    this.duration = videoStream.Duration;
                    this.videoFormat = this.videoStream.Format;
                    this.videoFramerate = this.videoStream.SamplesPerSecond;
                    this.videoResolution = new VideoResolution(videoStream.Width, videoStream.Height);

                    // StartTime is assigned before LastFrameTime is read, so the last frame time
                    // recorded here is taken after the stream has its start time.
                    this.videoStream.StartTime = this.firstFrameTime;
                    streamTime = videoStream.LastFrameTime;
                }

                DateTime audioStreamTime = DateTime.MinValue;

                // Format, WaveFormat and extra data are copied from the first audio stream only,
                // even when the file holds several audio streams.
                audioStreams = aviReader.GetAudioStreams();
                if (audioStreams != null && audioStreams.Count > 0)
                {
                    audioFormat = audioStreams[0].Format;
                    waveFormatEx = audioStreams[0].WaveFormat;
                    audioCodecExtraData = audioStreams[0].ExtraData;

                    foreach (SharpAviReaderAudioStream s in audioStreams)
                    {
                        // If the video stream supplied no duration, the first audio stream with a
                        // nonzero duration provides it.
                        if (duration == 0)
                        {
                            duration = s.Duration;
                        }

                        s.StartTime = this.firstFrameTime;

                        // Positive when video lasts longer than this audio stream; zero when there
                        // is no video stream, so audio is then never padded.
                        var restMsec = videoStream == null ? 0 : videoStream.Duration - s.Duration;
                        if (this.WithAudioCompensation && restMsec > 0 && s.FrameDuration > 0)
                        {
                            // Example: video 10000 and audio 9000 with FrameDuration 40 give 1000
                            // / 40 = 25 compensating audio frames.
                            double emptyFramesTotal = (double)restMsec / (double)s.FrameDuration;
                            // Math.Max keeps at least one frame when the gap is shorter than one
                            // frame: a gap of 30 with FrameDuration 40 gives 0.75, truncated to 0,
                            // raised to 1.
                            s.CompensatingFramesTotal = Math.Max((int)emptyFramesTotal, 1);
                            if (0 < s.CompensatingFramesTotal)
                            {
                                if (log.IsDebugEnabled)
                                    log.DebugFormat("Для файла {0} в потоке {1} добавлены компенсационные аудиофреймы в количестве {2} (отклонение {3}).", fileInfo.Name, s.StreamSequenceNumber, s.CompensatingFramesTotal, emptyFramesTotal);
                            }
                        }

                        // audioStreamTime ends up as the latest LastFrameTime over all audio
                        // streams.
                        var s_streamTime = s.LastFrameTime;
                        if (audioStreamTime < s_streamTime)
                            audioStreamTime = s_streamTime;
                    }
                }

                // Video padding compares video with the longest audio stream and, unlike the audio
                // case, needs the gap to be at least one whole video frame.
                if (this.videoStream != null
                    && this.WithVideoCompensation)
                {
                    if (audioStreams?.Count > 0)
                    {
                        // Example: longest audio 10000 and video 9920 with FrameDuration 40 give a
                        // gap of 80 and 2 compensating video frames; a gap of 30 adds none.
                        var restMsec = audioStreams.Max(s => s.Duration) - videoStream.Duration;
                        if (videoStream.FrameDuration <= restMsec)
                        {
                            double emptyFramesTotal = (double)restMsec / (double)videoStream.FrameDuration;
                            videoStream.CompensatingFramesTotal = Math.Max((int)emptyFramesTotal, 1);
                            if (0 < videoStream.CompensatingFramesTotal)
                            {
                                if (log.IsDebugEnabled)
                                    log.Debug(string.Format("Для файла {0} добавлены компенсационные видеофреймы в количестве {1} (отклонение {2}).", fileInfo.Name, videoStream.CompensatingFramesTotal, emptyFramesTotal));
                            }
                        }
                    }
                }

                // The later of the video and audio last times is kept; it stays DateTime.MinValue
                // when neither stream exists.
                this.lastFrameTime = streamTime < audioStreamTime ? audioStreamTime : streamTime;
                OperationStatistic.AnalizeMetadataDuration = OperationStatistic.AnalizeMetadataDuration.Add(DateTime.Now - startDateTime);

                // Set only after all metadata has been read, so an exception earlier leaves the
                // stream closed and a later Open tries again.
                isOpen = true;
                if (log.IsDebugEnabled)
                {
                    // A failing debug log must not turn a successful open into a failure, so its
                    // exceptions are dropped.
                    try
                    {
                        log.DebugFormat(LogMessages.Log_FrameStreamOpen, this.FileFullName, MethodBase.GetCurrentMethod().DeclaringType);
                    }
                    catch
                    {
                    }
                }
            }

            // Runs outside the dispose lock and is skipped when either IsDisposed check returned
            // early.
            this.ParseFileName();
        }

        /// <summary>
        /// Формирование заголовка файла AVI.
        /// </summary>
        /// <param name="streamInfo">Характеристики потока.</param>
        /// <param name="frameDescriptors">Коллекция описателей фрейма.</param>
        /// <returns>Массив байт, содержащий данные заголовка файла.</returns>
        public static byte[] CreateMetaData(StreamInfo streamInfo, IEnumerable<FrameStatisticItem> frameDescriptors)
        {
            // A null chunk list makes the overload below serialize the full RIFF structure.
            return CreateMetaData(streamInfo, frameDescriptors, null);
        }

        /// <summary>
        /// Формирование заголовка файла AVI.
        /// </summary>
        /// <param name="streamInfo">Характеристики потока.</param>
        /// <param name="frameDescriptors">Коллекция описателей фрейма.</param>
        /// <param name="chunkList">Список наименований чанков.</param>
        /// <returns>Массив байт, содержащий данные заголовка файла.</returns>
        public static byte[] CreateMetaData(StreamInfo streamInfo, IEnumerable<FrameStatisticItem> frameDescriptors, List<string> chunkList)
        {
            try
            {
                // The RIFF chunk is built with form type "AVI " and size 0 from the stream
                // description and the frame descriptors.
                RiffCHUNK riff = new RiffCHUNK("AVI ", 0, streamInfo, frameDescriptors);

                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] aviBuffer = null;
                    // A non-empty list serializes only the named chunks; a null or empty list
                    // produces the whole structure.
                    if (chunkList != null && 0 < chunkList.Count)
                    {
                        aviBuffer = riff.ToByteArray(chunkList);
                    }
                    else
                    {
                        aviBuffer = riff.ToByteArray();
                    }

                    // A null buffer from the RIFF chunk yields null rather than an empty array.
                    if (aviBuffer != null)
                    {
                        ms.Write(aviBuffer, 0, aviBuffer.Length);
                        return ms.ToArray();
                    }

                    return null;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // The abort is turned into a null result here; the runtime re-raises
                // ThreadAbortException at the end of the catch block.
                return null;
            }
            catch (Exception exc)
            {
                // Other failures become a FrameStreamMetadataCreateException tagged with the
                // ".avi" extension.
                throw new FrameStreamMetadataCreateException(".avi", exc);
            }
        }

        /// <summary>
        /// Формирование заголовка файла AVI.
        /// </summary>
        /// <param name="streamInfo">Характеристики потока.</param>
        /// <param name="frameDescriptors">Коллекция описателей фрейма.</param>
        /// <returns>Массив байт, содержащий данные заголовка файла.</returns>
        public static byte[] CreateMetaDataHead(StreamInfo streamInfo, IEnumerable<FrameStatisticItem> frameDescriptors)
        {
            // Selects the RIFF form, the "hdrl" header list and the "movi" data list, so the frame
            // data can follow these bytes.
            var chunkList = new List<string>() { "AVI ", "hdrl", "movi" };
            return CreateMetaData(streamInfo, frameDescriptors, chunkList);
        }

        /// <summary>
        /// Формирование окончания файла AVI.
        /// </summary>
        /// <param name="streamInfo">Характеристики потока.</param>
        /// <param name="frameDescriptors">Коллекция описателей фрейма.</param>
        /// <returns>Массив байт, содержащий данные заголовка файла.</returns>
        public static byte[] CreateMetaDataFoot(StreamInfo streamInfo, IEnumerable<FrameStatisticItem> frameDescriptors)
        {
            // Selects only the "idx1" index chunk, which in the AVI layout follows the frame data.
            var chunkList = new List<string>() { "idx1" };
            return CreateMetaData(streamInfo, frameDescriptors, chunkList);
        }

        /// <summary>
        /// Чтение первого видеофрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий видеофрейм.</param>
        /// <param name="frameType">Требуемый тип результирующего фрейма. При указании 'FrameType.VideoI' происходит поиск ближайшего про-/интерполяционного фрейма.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        /// <exception cref="ObjectDisposedException"></exception>
        public override bool GetFirstFrame(RawFrame frame, FrameType frameType)
        {
            // Unlike GetNextFrame, which returns false after dispose, this method throws.
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
            }

            // Only the streams matching frameType are rewound: an Audio request leaves the video
            // position untouched before the read below.
            this.InitCurrentStreamPosition(frameType);
            return GetNextFrame(frame, frameType);
        }

        /// <summary>
        /// Чтение первого фрейма локального AVI-файла.
        /// </summary>
        /// <returns>Признак корректного выполнения операции.</returns>
        public override async Task<bool> GetFirstFrameAsync(RawFrame frame, FrameType frameType, CancellationToken cancelToken)
        {
            // Same rules as GetFirstFrame; the rewind is synchronous and only the read itself is
            // awaited.
            if (IsDisposed)
            {
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
            }

            this.InitCurrentStreamPosition(frameType);
            return await GetNextFrameAsync(frame, frameType, cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Инициализация текущей позиции потоков.
        /// </summary>
        /// <param name="frameType">Требуемый тип результирующего фрейма.</param>
        private void InitCurrentStreamPosition(FrameType frameType)
        {
            // Unknown rewinds every stream, Video and VideoI rewind only video, Audio only audio;
            // any other value, such as VideoP, rewinds nothing.
            if (frameType == FrameType.Unknown || frameType == FrameType.Video || frameType == FrameType.VideoI)
            {
                if (videoStream != null)
                {
                    videoStream?.InitCurrentPosition();
                }
            }

            if (frameType == FrameType.Unknown || frameType == FrameType.Audio)
            {
                if (audioStreams != null)
                {
                    foreach (SharpAviReaderAudioStream s in audioStreams)
                        s?.InitCurrentPosition();
                }
            }
        }

        /// <summary>
        /// Чтение следующего фрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <param name="type">Требуемый тип результирующего фрейма. При указании 'FrameType.VideoI' происходит поиск ближайшего про-/интерполяционного фрейма.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        public override bool GetNextFrame(RawFrame frame, FrameType type)
        {
            // Returns false instead of throwing when disposed or when the frame is not an
            // AVIFrame.
            bool success = false;

            if (IsDisposed)
                return success;

            var avi_frame = frame as AVIFrame;
            if (avi_frame == null)
                return success;

            // The lock is held for the whole read, so Dispose cannot release the reader while a
            // frame is being filled.
            lock (this.InternalDisposeLockObject)
            {
                var desiredType = CheckDesiredFrameType(type);

                if (desiredType == FrameType.Unknown)
                {
                    // Streams whose CurrentTime is DateTime.MaxValue are left out, and the rest
                    // are tried earliest first, which interleaves audio and video by time.
                    // Example: video at 0.40 s and audio at 0.20 s gives an audio frame; the first
                    // stream that produces a frame ends the loop.
                    var readers = ExistingStreams?.Where(x => x.CurrentTime != DateTime.MaxValue).OrderBy(x => x.CurrentTime);
                    foreach (SharpAviReaderStream s in readers)
                    {
                        success = ReadFrame(avi_frame, s);
                        if (success)
                            break;
                    }
                }
                else
                {
                    // Video and VideoI both take the next frame from the video stream through
                    // ReadFrame.
                    if (desiredType == FrameType.Video || desiredType == FrameType.VideoI)
                    {
                        success = ReadFrame(avi_frame, videoStream);
                    }

                    // A Video request never falls back to audio and neither does VideoI. Any other
                    // type that reaches here, such as Audio or VideoP, is served from the audio
                    // streams.
                    if (!success &&
                        type != FrameType.Video
                        && desiredType != FrameType.VideoI)
                    {
                        success = ReadAudioFrame(avi_frame);
                    }

                    if (!success &&
                        desiredType == FrameType.Audio
                        && type != FrameType.Audio)
                    {
                        success = ReadFrame(avi_frame, videoStream);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Асинхронное чтение следующего фрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <param name="type">Требуемый тип результирующего фрейма. При указании 'FrameType.VideoI' происходит поиск ближайшего про-/интерполяционного фрейма.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        public override async Task<bool> GetNextFrameAsync(RawFrame frame, FrameType type, CancellationToken cancelToken)
        {
            // Same selection as GetNextFrame, but this version does not take
            // InternalDisposeLockObject around the reads.
            bool success = false;

            if (IsDisposed)
                return success;

            var avi_frame = frame as AVIFrame;
            if (avi_frame == null)
                return success;

            FrameType desiredType = CheckDesiredFrameType(type);

            if (desiredType == FrameType.Unknown)
            {
                // Same time-ordered pass as the synchronous version; each stream's read is awaited
                // in turn until one succeeds.
                var readers = ExistingStreams?.Where(x => x.CurrentTime != DateTime.MaxValue).OrderBy(x => x.CurrentTime);
                foreach (SharpAviReaderStream s in readers)
                {
                    success = await ReadFrameAsync(avi_frame, s, cancelToken).ConfigureAwait(false);
                    if (success)
                        break;
                }
            }
            else
            {
                if (desiredType == FrameType.Video || desiredType == FrameType.VideoI)
                {
                    success = await ReadFrameAsync(avi_frame, videoStream, cancelToken).ConfigureAwait(false);
                }

                if (!success &&
                    type != FrameType.Video
                    && desiredType != FrameType.VideoI
                    )
                {
                    success = await ReadAudioFrameAsync(avi_frame, cancelToken).ConfigureAwait(false);
                }

                if (!success &&
                    desiredType == FrameType.Audio
                    && type != FrameType.Audio)
                {
                    success = await ReadFrameAsync(avi_frame, videoStream, cancelToken).ConfigureAwait(false);
                }
            }

            return success;
        }

        /// <summary>
        /// Определение подходящего типа фрейма для считывания.
        /// </summary>
        /// <param name="type">Требуемый тип результирующего фрейма.</param>
        private FrameType CheckDesiredFrameType(FrameType type)
        {
            // Turns a request that cannot be served into Unknown, so the caller falls back to the
            // time-ordered pass over all streams. Example: a Video request on an audio-only file
            // reads the earliest audio frame.
            var frameType = type;

            // Only a null audio list counts as missing; an empty list keeps Audio.
            if (frameType == FrameType.Audio && audioStreams == null)
                frameType = FrameType.Unknown;
            else if (frameType == FrameType.Video)
            {
                // A video stream with zero width or height is treated as no video.
                if (this.videoStream == null
                    || this.videoStream.Width == 0 || this.videoStream.Height == 0)
                {
                    frameType = FrameType.Unknown;
                }
            }

            return frameType;
        }

        /// <summary>
        /// Чтение следующего аудиофрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        private bool ReadAudioFrame(AVIFrame frame)
        {
            // Returns false when there are no audio streams, so the caller can fall back to
            // another stream.
            bool success = false;
            if (audioStreams == null)
                return success;

            // Finished streams are skipped and the others are tried earliest first; a stream that
            // yields nothing passes the turn to the next one.
            foreach (SharpAviReaderAudioStream s in audioStreams.Where(x => x.CurrentTime != DateTime.MaxValue).OrderBy(x => x.CurrentTime))
            {
                success = ReadFrame(frame, s);
                if (success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Асинхронное чтение следующего аудиофрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        private async Task<bool> ReadAudioFrameAsync(AVIFrame frame, CancellationToken cancelToken)
        {
            // Asynchronous twin of ReadAudioFrame with the same ordering and fallback.
            bool success = false;
            if (audioStreams == null)
                return success;

            foreach (SharpAviReaderAudioStream s in audioStreams.Where(x => x.CurrentTime != DateTime.MaxValue).OrderBy(x => x.CurrentTime))
            {
                success = await ReadFrameAsync(frame, s, cancelToken).ConfigureAwait(false);
                if (success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Чтение следующего фрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий видеофрейм.</param>
        /// <param name="dataStream">Поток локального AVI-файла.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        private bool ReadFrame(AVIFrame frame, SharpAviReaderStream dataStream)
        {
            try
            {
                bool success = false;
                // A CurrentFrameSize of -1 means there is nothing to read; the frame is left
                // untouched and false is returned.
                if (dataStream.CurrentFrameSize > -1)
                {
                    // The frame's own buffer is offered to the reader by ref, so it can be reused
                    // or replaced; FillFrame stores the buffer it receives back into
                    // frame.Content.
                    var frameBuffer = frame.Content;
                    int frameLength = aviReader.ReadFromStream(dataStream, ref frameBuffer);
                    success = FillFrame(frame, dataStream, frameBuffer, frameLength);
                }

                return success;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (ReadingNextFrameException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ReadingNextFrameException(IP, FileFullName, exc);
            }
        }

        /// <summary>
        /// Чтение следующего фрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий видеофрейм.</param>
        /// <param name="dataStream">Поток локального AVI-файла.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        private async Task<bool> ReadFrameAsync(AVIFrame frame, SharpAviReaderStream dataStream, CancellationToken cancelToken)
        {
            try
            {
                bool success = false;
                if (dataStream.CurrentFrameSize > -1)
                {
                    var frameBuffer = frame.Content;

                    // The size is asked for first so the frame's existing buffer is reused when
                    // large enough; a 4096-byte buffer for a 6000-byte frame is replaced by a new
                    // 6000-byte array. A size of 0 or less returns false without reading.
                    int frameSize = aviReader.GetBufferLength(dataStream);
                    if (0 < frameSize)
                    {
                        if (frameBuffer == null || frameBuffer.Length < frameSize)
                            frameBuffer = new byte[frameSize];

                        int frameLength = await aviReader.ReadFromStreamAsync(dataStream, frameBuffer, cancelToken).ConfigureAwait(false);
                        success = FillFrame(frame, dataStream, frameBuffer, frameLength);
                    }
                }

                return success;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (ReadingNextFrameException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ReadingNextFrameException(IP, FileFullName, exc);
            }
        }

        /// <summary>
        /// Чтение следующего фрейма локального AVI-файла.
        /// </summary>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <param name="dataStream">Программный класс-интерфейс работы с библиотекой SharpAvi для считывания данных потока.</param>
        /// <param name="content">Буфер с данными для заполнения.</param>
        /// <param name="frameLength">Длина считываемых в буфер данных.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        private bool FillFrame(AVIFrame frame, SharpAviReaderStream dataStream, byte[] content, int frameLength)
        {
            // A positive sample count means real data was read; otherwise the stream is asked for
            // a compensating frame, which is how the padding counted in OpenFile is handed out
            // after the real data.
            try
            {
                bool success = false;
                int samplesPerFrame = dataStream.GetSamplesPerFrame(content, frameLength);
                bool isReaderVideoStream = (dataStream is SharpAviReaderVideoStream);
                if (samplesPerFrame > 0)
                {
                    frame.Content = content;
                    // For video the conditional also assigns frame.Type, VideoI for a key frame
                    // and VideoP otherwise; audio data is filled as Audio.
                    frame.Fill(frameLength,
                               isReaderVideoStream
                               ? frame.Type = (dataStream.IsCurrentFrameKey ? FrameType.VideoI : FrameType.VideoP)
                               : FrameType.Audio,
                               dataStream.CurrentTime, this, dataStream.CurrentFramePosition);
                    success = true;
                }
                else
                {
                    // Null when the stream has no compensating frames left, in which case the read
                    // fails and false is returned.
                    var emptyFrame = dataStream.GetNextCompensatingFrame();
                    if (emptyFrame != null)
                    {
                        // The samples are recounted from the padding buffer so CurrentSamples
                        // below still advances for a compensating frame.
                        samplesPerFrame = dataStream.GetSamplesPerFrame(emptyFrame, emptyFrame.Length);
                        // Compensating video frames are always marked VideoP, never as key frames.
                        frame.Fill(emptyFrame, this, dataStream.CurrentFramePosition, isReaderVideoStream ? FrameType.VideoP : FrameType.Audio, dataStream.CurrentTime);
                        success = true;
                    }
                }

                if (success)
                {
                    if (isReaderVideoStream)
                    {
                        // Only video frames update streamTime; audio reads leave it unchanged.
                        this.streamTime = frame.FrameTime;
                        frame.StreamId = 0;

                        AddVideoMetadataToFrame((SharpAviReaderVideoStream)dataStream, frame);

                        // Video frames also carry the first audio stream's metadata, so a consumer
                        // of a single frame sees both formats.
                        if (audioStreams != null && audioStreams.Count > 0)
                            AddAudioMetadataToFrame(audioStreams[0], frame);
                    }
                    else
                    {
                        // Audio StreamId is the offset from the first audio stream: sequence
                        // numbers 1 and 2 become 0 and 1, while video always uses 0.
                        frame.StreamId = (short)(dataStream.StreamSequenceNumber - audioStreams[0].StreamSequenceNumber);

                        if (videoStream != null)
                            AddVideoMetadataToFrame(videoStream, frame);

                        AddAudioMetadataToFrame((SharpAviReaderAudioStream)dataStream, frame);
                    }

                    // The sample counter advances only after a successful fill, so a failed read
                    // leaves the stream's count unchanged.
                    dataStream.CurrentSamples += samplesPerFrame;
                }

                return success;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ReadingNextFrameException(IP, FileFullName, exc);
            }
        }

        /// <summary>
        /// Добавление видео метаданных для фрейма.
        /// </summary>
        /// <param name="stream">Программный класс-интерфейс видеопотока для считывания данных.</param>
        /// <param name="frame">Результирующий фрейм.</param>
        private void AddVideoMetadataToFrame(SharpAviReaderVideoStream stream, AVIFrame frame)
        {
            frame.VideoCodecExtraData = stream.ExtraData;
            frame.VideoFormat = stream.Format;
        }

        /// <summary>
        /// Добавление аудио метаданных для фрейма.
        /// </summary>
        /// <param name="stream">Программный класс-интерфейс аудиопотока для считывания данных.</param>
        /// <param name="frame">Результирующий фрейм.</param>
        private void AddAudioMetadataToFrame(SharpAviReaderAudioStream stream, AVIFrame frame)
        {
            frame.AudioCodecExtraData = stream.ExtraData;
            frame.EncodingType = stream.Format;
            frame.WaveFormat = stream.WaveFormat;
            // nAvgBytesPerSec is converted to bits per second: 8000 bytes per second gives an
            // AudioBitrate of 64000.
            frame.AudioBitrate = (uint)(frame.WaveFormat.nAvgBytesPerSec * 8);
        }

        /// <summary>
        /// Возвращает позицию ближайшего интрафрейма для заданного момента времени
        /// </summary>
        /// <param name="wantedTime">Момент времени</param>
        /// <param name="direct">Выбор ближайшего к wantedTime интрафрейма</param>
        /// <returns>Позиция ближайшего интрафрейма</returns>
        public override long GetNearIntraPosition(DateTime wantedTime, PositionSeekType direct)
        {
            // Returns -1 after dispose or without a video stream; otherwise the video stream's own
            // search decides the position.
            if (IsDisposed)
            {
                return -1;
            }

            if (this.videoStream != null)
            {
                return this.videoStream.GetNearIntraPosition(wantedTime, direct);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Получения указанного фрейма методом произвольного доступа.
        /// </summary>
        /// <param name="position">Позиция фрейма в файле.</param>
        /// <param name="frame">Результирующий фрейм.</param>
        /// <returns>Признак корректного выполнения операции.</returns>
        public override bool GetFrame(long position, RawFrame frame)
        {
            // Checked before and again under the lock, as in OpenFile, so a concurrent Dispose is
            // seen.
            if (IsDisposed)
            {
                return false;
            }

            lock (this.InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                if (aviReader != null)
                {
                    // The reader resolves which stream owns this frame position; null when no
                    // stream does, and the method then returns false.
                    SharpAviReaderStream dataStream = aviReader.GetStreamByFramePosition(position);

                    if (dataStream != null)
                    {
                        dataStream.CurrentFramePosition = position;

                        // When a video frame is requested, every audio stream is moved to that
                        // frame's time, so the next GetNextFrame continues audio from the same
                        // moment.
                        if (dataStream is SharpAviReaderVideoStream && audioStreams != null)
                        {
                            foreach (SharpAviReaderAudioStream s in audioStreams)
                                s.CurrentTime = dataStream.CurrentTime;
                        }

                        // The cast requires an AVIFrame; any other RawFrame type fails here with
                        // InvalidCastException.
                        return ReadFrame((AVIFrame)frame, dataStream);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Возвращает описатели каждого фрейма потока.
        /// </summary>
        /// <returns>Каждый элемент возвращаемого перечисления содержит позиционные характеристики кадра в потоке и дополнительную информацию.</returns>
        public override FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            // The statistic is built once and cached in frameStatistic; later calls return the
            // same collection, including the entries appended below.
            if (IsDisposed)
            {
                return null;
            }

            if (this.frameStatistic == null)
            {
                lock (this.InternalDisposeLockObject)
                {
                    if (IsDisposed)
                        return null;

                    try
                    {
                        DateTime startDateTime = DateTime.Now;
                        // Without a reader frameStatistic stays null and null is returned.
                        if (aviReader != null)
                        {
                            frameStatistic = aviReader.GetFrameStatistic();
                            base.OperationStatistic.CreateFrameStatisticDuration = DateTime.Now - startDateTime;
                        }

                        if (frameStatistic == null)
                            return null;

                        startDateTime = DateTime.Now;

                        UInt32 numVideoFrames = 0;
                        UInt32 numAudioFrames = 0;
                        int numSamples = 0;
                        // Maps an index into audioStreams to the number of samples seen so far,
                        // which gives each audio frame its start time.
                        Dictionary<int, int> audioStartSample = new Dictionary<int, int>();
                        int streamIndex = -1;
                        foreach (FrameStatisticItem item in frameStatistic)
                        {
                            numAudioFrames++;

                            if (item.type == FrameType.Audio && audioStreams != null)
                            {
                                // item.streamId is matched against StreamSequenceNumber to find
                                // the owning audio stream; items with no match keep their time and
                                // add no samples.
                                streamIndex = audioStreams.IndexOf(audioStreams.Find((s) => s.StreamSequenceNumber == item.streamId));
                                if (-1 < streamIndex)
                                {
                                    if (!audioStartSample.ContainsKey(streamIndex))
                                        audioStartSample[streamIndex] = 0;

                                    // The frame's time is taken from the samples before it, so the
                                    // first frame of each audio stream gets the time of sample 0.
                                    item.frameTime = audioStreams[streamIndex].SamplesToTime(audioStartSample[streamIndex]);
                                    numSamples = audioStreams[streamIndex].GetSamplesPerFrame(null, item.size);
                                    // When the stream cannot count samples, they are derived from
                                    // the byte size: 320 bytes at 8 bits per sample give 320
                                    // samples, at 16 bits 160; with no bit depth, 320 bytes and
                                    // nBlockAlign 2 also give 160.
                                    if (numSamples == 0)
                                    {
                                        if (audioStreams[streamIndex].WaveFormat.wBitsPerSample > 0)
                                        {
                                            numSamples = (item.size * 8 / audioStreams[streamIndex].WaveFormat.wBitsPerSample);
                                        }
                                        else if (audioStreams[streamIndex].WaveFormat.nBlockAlign > 0)
                                        {
                                            numSamples = (item.size / audioStreams[streamIndex].WaveFormat.nBlockAlign);
                                        }
                                    }
                                    audioStartSample[streamIndex] += numSamples;
                                }
                            }
                            else if (item.type != FrameType.Audio && videoStream != null)
                            {
                                // Video frames are timed by their ordinal, starting at 0; the
                                // counter keeps running so compensating video entries continue the
                                // sequence.
                                item.frameTime = videoStream.SamplesToTime((int)numVideoFrames++);
                            }
                        }

                        // Compensating audio entries are appended after the last real item, and
                        // their positions continue from where that item ends.
                        if (audioStreams != null && frameStatistic.Count > 0)
                        {
                            foreach (var audioStream in audioStreams)
                            {
                                streamIndex = audioStreams.IndexOf(audioStreams.Find((s) => s.StreamSequenceNumber == audioStream.StreamSequenceNumber));
                                if (!audioStartSample.ContainsKey(streamIndex))
                                    audioStartSample[streamIndex] = 0;

                                // The last item is read again for each audio stream, so entries
                                // for a second stream start after the entries just appended for
                                // the first.
                                FrameStatisticItem lastItem = frameStatistic.Last();
                                int streamPosition = lastItem.streamPosition + lastItem.size;

                                // Each appended entry is FrameSize bytes long and timed from the
                                // running sample count, as for real frames.
                                for (int i = 0; i < audioStream.CompensatingFramesTotal; i++)
                                {
                                    DateTime evaluatedFrameTime = audioStream.SamplesToTime(audioStartSample[streamIndex]);
                                    frameStatistic.Add(new FrameStatisticItem(FrameType.Audio, evaluatedFrameTime, streamPosition, audioStream.FrameSize, (short)audioStream.StreamSequenceNumber, fileInfo.FullName));

                                    numSamples = audioStream.GetSamplesPerFrame(null, audioStream.FrameSize);
                                    if (numSamples == 0)
                                    {
                                        if (audioStream.WaveFormat.wBitsPerSample > 0)
                                        {
                                            numSamples = (audioStream.FrameSize * 8 / audioStream.WaveFormat.wBitsPerSample);
                                        }
                                        else if (audioStream.WaveFormat.nBlockAlign > 0)
                                        {
                                            numSamples = (audioStream.FrameSize / audioStream.WaveFormat.nBlockAlign);
                                        }
                                    }

                                    audioStartSample[streamIndex] += numSamples;
                                    streamPosition += audioStream.FrameSize;
                                }
                            }
                        }

                        // Compensating video entries are appended after everything else as VideoP,
                        // stream id 0 and size MinimumVideoFrameSizeLimit. Example: after 250
                        // video frames, 2 compensating entries get ordinals 250 and 251.
                        if (videoStream != null && 0 < videoStream.CompensatingFramesTotal && 0 < frameStatistic.Count)
                        {
                            FrameStatisticItem lastItem = frameStatistic.Last();
                            int streamPosition = lastItem.streamPosition + lastItem.size;

                            for (int i = 0; i < videoStream.CompensatingFramesTotal; i++)
                            {
                                DateTime evaluatedFrameTime = videoStream.SamplesToTime((int)numVideoFrames++);
                                frameStatistic.Add(new FrameStatisticItem(FrameType.VideoP, evaluatedFrameTime, streamPosition, StreamStatistic.MinimumVideoFrameSizeLimit, 0, fileInfo.FullName));

                                streamPosition += StreamStatistic.MinimumVideoFrameSizeLimit;
                            }
                        }

                        base.OperationStatistic.ProcessingFrameStatisticDuration = DateTime.Now - startDateTime;
                    }
                    catch (System.Exception exc)
                    {
                        // Any failure while building or timing the statistic is rethrown as
                        // FrameStatisticUpdateException with the source IP and the file name.
                        throw new FrameStatisticUpdateException(IP, FileFullName, exc);
                    }
                }
            }

            return this.frameStatistic;
        }

        /// <summary>
        /// Формирование блока RIFF для локального AVI-файла.
        /// </summary>
        /// <param name="fileFullName">Полное имя файла.</param>
        /// <param name="fileAccess">Параметры доступа к файлу.</param>
        /// <returns>Объект класса RIFF блока AVI-файла. Если неудачно в результате выполнения операции, то возвращает значение NULL.</returns>
        /// <exception cref="FileNotFoundException"></exception>
        public static RiffCHUNK CreateRiffChunk(string fileFullName, FileAccess fileAccess = FileAccess.ReadWrite, bool withoutIndexTable = false)
        {
            RiffCHUNK riff = null;

            // FileMode.Open throws FileNotFoundException when the file does not exist.
            using (FileStream fs = new FileStream(fileFullName, FileMode.Open, fileAccess))
            {
                // The first eight bytes hold the four-character chunk id and a 32-bit size, read
                // with BitConverter in machine byte order.
                byte[] data = new byte[8];
                fs.Read(data, 0, 8);
                string fourcc = Encoding.ASCII.GetString(data, 0, 4);
                int size = BitConverter.ToInt32(data, 4);
                // The id is compared case-insensitively; any other id is logged as a warning and
                // null is returned without parsing.
                if (fourcc.ToUpper() == "RIFF")
                {
                    riff = new RiffCHUNK(Path.GetFileName(fileFullName));
                    riff.Parse(fs, size, withoutIndexTable);
                }
                else
                    log.WarnFormat(LogMessages.Log_InvalidAviFileHeader, fileFullName, fourcc);
            }

            return riff;
        }

        /// <summary>
        /// Создание копии экземпляра объекта класса FrameStreamAVI.
        /// </summary>
        /// <returns>Копия экземпляра объекта класса FrameStreamAVI.</returns>
        public override object Clone()
        {
            // The clone is built from the same path and registration time and is not opened;
            // CopyTo is then applied to it.
            FrameStreamAVI clone = new FrameStreamAVI(new FileInfo(this.fileInfo.FullName), this.firstFrameTime);
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Закрывает файл.
        /// </summary>
        public override void Close()
        {
            // The reader is closed but kept, so a later Open can reopen it through OpenFile; a
            // close failure is published, not thrown.
            lock (this.openFileSyncObject)
            {
                if (aviReader != null)
                {
                    try
                    {
                        aviReader.CloseFile();
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(new FileCloseException(this.FileFullName, exc));
                    }
                }

                // IsOpen is captured before base.Close so the close is logged only when the file
                // was actually open.
                var isOpen = base.IsOpen;
                base.Close();
                if (isOpen)
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat(LogMessages.Log_FrameStreamClose, this.FileFullName, MethodBase.GetCurrentMethod().DeclaringType);
                }
            }
        }

        /// <summary>
        /// Возвращает пустой фрейм для данного типа потока с кадрами.
        /// </summary>
        /// <returns>Пустой фрейм для данного типа потока с кадрами.</returns>
        public static RawFrame GetEmptyFrame()
        {
            return new AVIFrame();
        }

        /// <summary>
        /// Возвращает пустой фрейм для данного типа потока с кадрами.
        /// </summary>
        /// <returns>Пустой фрейм для данного типа потока с кадрами.</returns>
        public override RawFrame GetFrameBlank()
        {
            return GetEmptyFrame();
        }

        /// <summary>
        /// Освобождение занятых ресурсов.
        /// </summary>
        /// <param name="disposing">true для освобождения управляемых и неуправляемых ресурсов; false для освобождения только неуправляемых ресурсов.</param>
        protected override void Dispose(bool disposing)
        {
            // Runs the base disposal first and then takes InternalDisposeLockObject, so it waits
            // for a synchronous read or GetFrame in progress before releasing the reader.
            base.Dispose(disposing);

            if (disposing)
            {
                lock (this.InternalDisposeLockObject)
                {
                    if (aviReader != null)
                    {
                        try
                        {
                            // Errors while disposing the reader are ignored, and the field is
                            // cleared in every case.
                            aviReader?.Dispose();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            aviReader = null;
                        }
                    }
                }
            }
        }

        #endregion

        #region AVI Repair

        /// <summary>
        /// Восстановление локального AVI-файла.
        /// </summary>
        /// <param name="srcFileName">Исходный файл.</param>
        /// <param name="dstFileName">Полученный файл.</param>
        /// <param name="callback">Делегат, обрабатывающий события восстановления фреймов файла.</param>
        /// <exception cref="RepairFileException"></exception>
        public static bool RepairFile(string srcFileName, string dstFileName, RepairFrameCallback callback = null)
        {
            IFileWriter fileWriter = null;
            StreamInfo info = new StreamInfo();
            int audioFrames = 0;
            int videoIntraFrames = 0;
            int videoFrames = 0;

            try
            {
                // Header metadata is best effort: if the header cannot be read, info keeps its
                // defaults and the raw scan below fills in what it can.
                try
                {
                    GetMetaDataFromRepairFile(srcFileName, info);
                }
                catch
                {
                }

                using (FileStream fs = new FileStream(srcFileName, FileMode.Open, FileAccess.Read))
                {
                    // Returns where the first intra video frame's chunk header starts, so the copy
                    // below begins at a key frame; -1 means no intra frame was found.
                    int intraFrameStreamOffset = GetStreamInfoFromRepairFile(fs, info);
                    if (intraFrameStreamOffset == -1)
                    {
                        log.WarnFormat(LogMessages.Log_NoIntraVideoFramesFoundInRepairFile, srcFileName);
                        return false;
                    }

                    // The destination always gets one video stream; an audio stream is added only
                    // when an audio format is known.
                    fileWriter = new AviFileWriter(dstFileName);
                    fileWriter.AddVideoStream(info.Resolution.Width, info.Resolution.Height, info.VideoFormat.ToFOURCC(), (int)info.Fps);
                    if (info.AudioFormat != StreamFormat.NONE)
                        fileWriter.AddAudioStream(info.GetWaveFormat());

                    using (var frame = new StreamFrame(1, info.VideoFormat))
                    {
                        byte[] frameBuffer = null;
                        string id = null;
                        int frameLength;
                        int frameOffset;
                        // Unknown asks for both video and audio chunks; the loop ends when no
                        // further chunk can be found, which returns 0.
                        while ((frameLength = GetNextFrameFromRepairFile(fs, FrameType.Unknown, ref intraFrameStreamOffset, ref frameBuffer, out id, out frameOffset)) > 0)
                        {
                            var frameType = FrameType.Unknown;
                            try
                            {
                                // The last two characters of the chunk id choose the path: "dc"
                                // and "db" are video chunks, "wb" is audio, and unmatched ids are
                                // skipped.
                                switch (id.Substring(2, 2))
                                {
                                    case "dc":
                                        videoFrames++;
                                        frameType = WriteVideoFrameToRepairFile(fileWriter, info.VideoFormat, frameBuffer, frameLength);
                                        break;

                                    case "db":
                                        videoIntraFrames++;
                                        frameType = WriteVideoFrameToRepairFile(fileWriter, info.VideoFormat, frameBuffer, frameLength);
                                        break;

                                    case "wb": // аудио-фрейм
                                        audioFrames++;
                                        frameType = WriteAudioFrameToRepairFile(fileWriter, frameBuffer, frameLength);
                                        break;
                                }
                            }
                            catch (System.Threading.ThreadAbortException)
                            {
                                break;
                            }
                            catch (Exception exc)
                            {
                                ExceptionManager.Publish(exc);
                            }

                            if (frameType == FrameType.VideoI || frameType == FrameType.VideoP)
                            {
                                if (callback != null)
                                {
                                    try
                                    {
                                        frame.ParsingBuffer(frameBuffer, 0, frameLength, true);
                                        frame.Type = frameType;
                                        // The sequence number is the count of video chunks seen so
                                        // far, including chunks whose type was not recognised.
                                        OnFrameRepairEventArgs iArgs = new OnFrameRepairEventArgs(srcFileName, videoFrames + videoIntraFrames);
                                        callback(iArgs, frame);
                                    }
                                    catch (System.Threading.ThreadAbortException)
                                    {
                                    }
                                    catch (Exception exc)
                                    {
                                        ExceptionManager.Publish(new OnFrameRepairSubscriberException(srcFileName, exc));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                // Any other failure, including a failure to open the source, becomes a
                // RepairFileException naming the source file.
                throw new RepairFileException(srcFileName, exc);
            }
            finally
            {
                // The writer is closed when one was created, and close errors are ignored.
                if (fileWriter != null)
                {
                    try
                    {
                        fileWriter.CloseFile();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        fileWriter = null;
                    }

                    if (log.IsInfoEnabled)
                        log.InfoFormat(LogMessages.Log_FileRepairSuccess, dstFileName, info.VideoFormat, info.Resolution.Representation, (int)info.Fps, videoFrames + videoIntraFrames, info.AudioFormat, audioFrames);
                }
            }

            // True whenever the copy loop was reached; false is returned only when no intra video
            // frame was found.
            return true;
        }

        /// <summary>
        /// The frame type comes from parsing the bitstream for MPEG4 and H264; other formats leave
        /// it Unknown.
        /// </summary>
        private static FrameType WriteVideoFrameToRepairFile(IFileWriter aviWriter, StreamFormat videoFormat, byte[] frameBuffer, int frameLength)
        {
            var frameType = FrameType.Unknown;
            switch (videoFormat)
            {
                case StreamFormat.MPEG4:
                    frameType = MPEG4Core.GetFrameType(frameBuffer, frameLength);
                    break;

                case StreamFormat.H264:
                    frameType = H264Core.GetFrameType(frameBuffer, frameLength);
                    break;
            }

            // An unrecognised frame exactly MinimumVideoFrameSizeLimit bytes long is kept as a P
            // frame, the same size GetFrameStatistic gives compensating video entries.
            if (frameType == FrameType.Unknown)
            {
                if (frameLength == StreamStatistic.MinimumVideoFrameSizeLimit)
                    frameType = FrameType.VideoP;
            }

            if (frameType == FrameType.VideoI || frameType == FrameType.VideoP)
                aviWriter.WriteVideoFrame(frameBuffer, frameLength, 0, frameType == FrameType.VideoI);

            return frameType;
        }

        /// <summary>
        /// Audio chunks are written unchanged and always reported as Audio.
        /// </summary>
        private static FrameType WriteAudioFrameToRepairFile(IFileWriter aviWriter, byte[] frameBuffer, int frameLength)
        {
            aviWriter.WriteAudioFrame(frameBuffer, frameLength);
            return FrameType.Audio;
        }

        private static void GetMetaDataFromRepairFile(string fileName, StreamInfo streamInfo)
        {
            // Exceptions propagate to RepairFile, which ignores them; a non-RIFF header just
            // leaves streamInfo unchanged.
            RiffCHUNK riff = CreateRiffChunk(fileName, FileAccess.Read, false);
            if (riff == null)
                return;

            if (riff.VideoChunk != null)
            {
                streamInfo.VideoFormat = riff.VideoChunk.Format;
                if (riff.VideoChunk.Resolution != null)
                    streamInfo.Resolution = (VideoResolution)riff.VideoChunk.Resolution.Clone();
                // Frames per second is Rate divided by Scale, with a zero Scale treated as 1 and
                // the result raised to at least 1: Rate 25 and Scale 1 give 25.
                streamInfo.Fps = Math.Max(1, (riff.VideoChunk.Rate / (riff.VideoChunk.Scale == 0 ? 1 : riff.VideoChunk.Scale)));
            }

            if (riff.AudioChunk != null)
            {
                streamInfo.AudioFormat = riff.AudioChunk.Format;
                // Only positive header values replace the defaults in streamInfo.
                if (riff.AudioChunk.WaveFormatEx.wBitsPerSample > 0)
                    streamInfo.AudioBitsPerSample = riff.AudioChunk.WaveFormatEx.wBitsPerSample;
                if (riff.AudioChunk.WaveFormatEx.nChannels > 0)
                    streamInfo.AudioChannels = riff.AudioChunk.WaveFormatEx.nChannels;
                if (riff.AudioChunk.WaveFormatEx.nSamplesPerSec > 0)
                    streamInfo.AudioSamplesPerSec = riff.AudioChunk.WaveFormatEx.nSamplesPerSec;
            }
        }

        private static int GetStreamInfoFromRepairFile(FileStream stream, StreamInfo streamInfo)
        {
            string id = null;
            int frameOffset = 0;
            int dataLength = 0;
            int frameLength = 0;
            byte[] data = null;

            FrameType frameType = FrameType.Unknown;
            // Scans video chunks only, probing the stream parameters while any of format,
            // resolution or fps is still missing.
            while ((frameLength = GetNextFrameFromRepairFile(stream, FrameType.Video, ref frameOffset, ref data, out id, out dataLength)) > 0)
            {
                if (streamInfo.VideoFormat == StreamFormat.NONE || streamInfo.Resolution == null || streamInfo.Resolution.IsEmpty
                    || streamInfo.Fps == 0)
                {
                    // H264 is tried first and accepted only for a width and a height from 1 to
                    // 9999; fps falls back to 15 when still unknown.
                    H264SeqParameter h264Param = H264Core.GetH264SeqParameter(data, log);
                    if (h264Param != null && h264Param.Resolution != null
                        && 0 < h264Param.Resolution.Width && h264Param.Resolution.Width < 10000
                        && 0 < h264Param.Resolution.Height && h264Param.Resolution.Height < 10000)
                    {
                        streamInfo.VideoFormat = StreamFormat.H264;
                        streamInfo.Resolution = (VideoResolution)h264Param.Resolution.Clone();
                        if (streamInfo.Fps == 0)
                            streamInfo.Fps = 15;
                    }
                    else
                    {
                        // MPEG4 is the second choice, with only the upper bound of 9999 checked on
                        // width and height.
                        MPEG4StreamParameter mpeg4Param = MPEG4Core.GetMPEG4StreamParameters(data);
                        if (mpeg4Param != null && mpeg4Param.Resolution != null
                            && mpeg4Param.Resolution.Width < 10000 && mpeg4Param.Resolution.Height < 10000)
                        {
                            streamInfo.VideoFormat = StreamFormat.MPEG4;
                            streamInfo.Resolution = (VideoResolution)mpeg4Param.Resolution.Clone();
                            if (streamInfo.Fps == 0)
                                streamInfo.Fps = mpeg4Param.Fps;
                        }
                    }
                }

                switch (streamInfo.VideoFormat)
                {
                    case StreamFormat.MPEG4:
                        frameType = MPEG4Core.GetFrameType(data, frameLength);

                        break;
                    case StreamFormat.H264:
                        frameType = H264Core.GetFrameType(data, frameLength);

                        break;
                }

                // The scan stops at the first intra frame; if the chunks run out first, -1 is
                // returned.
                if (frameType == FrameType.VideoI)
                {
                    break;
                }
            }

            if (frameType != FrameType.VideoI)
                return -1;

            // Without a known audio format, finding any audio chunk after the intra frame makes
            // the repair assume PCMU, 8 bits, mono, 8000 samples per second.
            if (streamInfo.AudioFormat == StreamFormat.NONE)
            {
                int dataLength2 = 0;
                if (GetNextFrameFromRepairFile(stream, FrameType.Audio, ref frameOffset, ref data, out id, out dataLength2) > 0)
                {
                    streamInfo.AudioFormat = StreamFormat.PCMU;
                    streamInfo.AudioBitsPerSample = 8;
                    streamInfo.AudioChannels = 1;
                    streamInfo.AudioSamplesPerSec = 8000;
                }
            }

            // Holds the header offset of the intra frame chunk, not its length; the audio probe
            // above uses a separate output and does not change it.
            return dataLength;
        }

        /// <summary>
        /// Чтение следующего фрейма AVI-файла.
        /// </summary>
        /// <param name="stream">Поток AVI-файла.</param>
        /// <param name="requiredFrameType">Тип затребованного для чтения фрейма.</param>
        /// <param name="streamOffset">Смещение в потоке.</param>
        /// <param name="frameBuffer">Буффер для записи фрейма.</param>
        /// <param name="id">Идентификатор фрейма.</param>
        /// <param name="frameOffset">Смещение фрейма.</param>
        /// <returns>Длину полученного фрейма или 0, если операция не дала результат.</returns>
        private static int GetNextFrameFromRepairFile(FileStream stream, FrameType requiredFrameType, ref int streamOffset, ref byte[] frameBuffer, out string id, out int frameOffset)
        {
            // Each chunk header is eight bytes: a four-character id followed by a 32-bit payload
            // size.
            const int ID_SIZE = 8;

            int result = 0;

            id = "";
            byte[] data = new byte[ID_SIZE];

            // Seeks only when the stream is not already at the requested offset, so consecutive
            // calls continue without a seek.
            if (stream.Position != streamOffset)
                stream.Seek(streamOffset, SeekOrigin.Begin);

            frameOffset = streamOffset;

            // The loop needs room for a header; when a full header cannot be read, 0 is returned.
            while (streamOffset < stream.Length - 4 && stream.Read(data, 0, ID_SIZE) == ID_SIZE)
            {
                streamOffset += ID_SIZE;

                id = Encoding.ASCII.GetString(data, 0, 4);
                if (id.Substring(2, 2) == "dc" || id.Substring(2, 2) == "wb" || id.Substring(2, 2) == "db")
                {
                    result = BitConverter.ToInt32(data, 4);
                    // A recognised suffix counts only with stream prefix "00" or "01" and a size
                    // from 1 to 120000. Otherwise scanning resumes one byte after the start of
                    // this header: a header read at 1000 moves streamOffset to 1008, then back to
                    // 1001.
                    if ((id.Substring(0, 2) != "00" && id.Substring(0, 2) != "01")
                        || result <= 0 || 120000 < result)
                    {
                        streamOffset -= (ID_SIZE - 1);
                        stream.Seek(-(ID_SIZE - 1), SeekOrigin.Current);
                    }
                    else if (result == 16)
                    {
                        streamOffset += (result - ID_SIZE);
                        stream.Seek(result - ID_SIZE, SeekOrigin.Current);
                    }
                    else
                    {
                        if (id.Substring(2, 2) == "dc" || id.Substring(2, 2) == "db")
                        {
                            // The offset advances past the payload before the read, so after a
                            // returned frame the caller's offset points at the next header.
                            streamOffset += result;
                            if (requiredFrameType == FrameType.Video || requiredFrameType == FrameType.Unknown)
                            {
                                // The caller's buffer is reused when large enough and replaced
                                // when too small; the returned length, not the buffer length,
                                // marks the frame data.
                                if (frameBuffer == null || frameBuffer.Length < result)
                                    frameBuffer = new byte[result];

                                if (stream.Read(frameBuffer, 0, result) == result)
                                    return result;
                            }
                            else
                            {
                                // Video chunks are skipped when only audio is wanted.
                                stream.Seek(result, SeekOrigin.Current);
                            }
                        }
                        else // wb аудио-фрейм
                        {
                            // When audio is not requested, the payload is skipped with Seek, as
                            // in the video branch, so the stream position matches streamOffset.
                            streamOffset += result;
                            // Audio chunks are returned only when Audio or Unknown is requested,
                            // with the same buffer reuse as video.
                            if (requiredFrameType == FrameType.Audio || requiredFrameType == FrameType.Unknown)
                            {
                                if (frameBuffer == null || frameBuffer.Length < result)
                                    frameBuffer = new byte[result];

                                if (stream.Read(frameBuffer, 0, result) == result)
                                    return result;
                            }
                            else
                            {
                                stream.Seek(result, SeekOrigin.Current);
                            }
                        }
                    }
                }
                else
                {
                    // An unrecognised id moves the scan forward one byte from the previous header
                    // start, so chunks are found again after damaged data.
                    streamOffset -= (ID_SIZE - 1);
                    stream.Seek(-(ID_SIZE - 1), SeekOrigin.Current);
                }

                // Records where the next header will be read, so when a frame is returned,
                // frameOffset holds the start of that frame's header.
                frameOffset = streamOffset;
            }

            return 0;
        }

        /// <summary>
        /// Делегат на события после успешно (не корректно) начатого вывода фрейма.
        /// </summary>
        /// <param name="args">Параметры события <see cref="OnFrameRepairEventArgs"/>.</param>
        /// <param name="frame">Обрабатываемый фрейм.</param>
        public delegate void RepairFrameCallback(OnFrameRepairEventArgs args, StreamFrame frame);

        /// <summary>
        /// Класс параметров для события после успешно (не корректно) начатого вывода фрейма.
        /// </summary>
        public class OnFrameRepairEventArgs : EventArgs
        {
            /// <summary>
            /// Получает название обрабатываемого файла.
            /// </summary>
            public string FileName { get; private set; }

            /// <summary>
            /// Получает последовательный номер фрейма.
            /// </summary>
            public int FrameSeqNumber { get; private set; }

            /// <summary>
            /// Конструктор класса OnFrameRepairEventArgs.
            /// </summary>
            /// <param name="fileName">Название обрабатываемого файла.</param>
            /// <param name="frameSeqNumber">Последовательный номер фрейма.</param>
            public OnFrameRepairEventArgs(string fileName, int frameSeqNumber)
            {
                // Both values are set once here; their setters are private, so the arguments
                // cannot be changed by a subscriber.
                this.FileName = fileName;
                this.FrameSeqNumber = frameSeqNumber;
            }
        }

        #endregion
    }

    #endregion
}
