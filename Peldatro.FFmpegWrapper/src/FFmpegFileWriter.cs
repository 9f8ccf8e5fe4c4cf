/*
 * Writes audio and video frames into an output media file through the FFmpeg API. Compressed
 * frames either pass straight through or, when a decoder and encoder pair is present, are decoded
 * and re-encoded first; audio may also be resampled and cut to the encoder's frame size. The
 * constructors validate the file name and build the format context. Each Write method fills a
 * reused AVPacket for av_write_frame, and CloseFile, also run by Dispose, writes the trailer and
 * closes the output. With IsFrameWriteGlobalSyncEnabled set, writes from all instances are
 * serialized through one static event.
 */
using System;
using System.IO;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Core;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Класс записи аудио- и видеофреймов на устройство хранения.
    /// </summary>
    public partial class FFmpegFileWriter : CheckDisposable
    {
        #region Статические поля
        // ---------------------------------------------------------------
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // семафор, регулирующий доступ к функциям записи фреймов: реализует общую очередь записи для аудио- и видеофреймов
        static System.Threading.AutoResetEvent frameWriteLock = new System.Threading.AutoResetEvent(true);
        // время ожидания очереди записи фреймов
        private const int WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS = 1000;
        #endregion

        #region Поля класса
        // ---------------------------------------------------------------
        private string fileName = "";

        /// <summary>
        /// Имя файла для записи потока.
        /// </summary>
        public string FileName
        { get { return this.fileName; } }

        /// <summary>
        /// Source stream parameters passed to the constructor; SrcVideoFormat and SrcAudioFormat
        /// read their formats from it.
        /// </summary>
        private AudioVideoParameters audioVideoParameters;
        /// <summary>
        /// Guards CloseFile: the trailer and IO close run only while this is true, and CloseFile
        /// resets it, so repeated closes, including the one in Dispose, do nothing.
        /// </summary>
        private bool isFileOpen = false;

        // расширение имени файла (с разделительной точкой)
        private string fileExtension = "";
        /// <summary>
        /// Owns the output AVFormatContext and its streams; a null context or a missing stream
        /// makes the matching Write method return without writing.
        /// </summary>
        private FFmpegFormatContext formatContext = null;
        /// <summary>
        /// Video is transcoded only when both this decoder and videoEncoder are non-null; otherwise
        /// frames are written as received.
        /// </summary>
        private VideoDecoder57 videoDecoder = null;
        private VideoEncoder57 videoEncoder = null;
        /// <summary>
        /// Same rule for audio: both audioDecoder and audioEncoder must be set for the decode,
        /// resample and re-encode path.
        /// </summary>
        private AudioDecoder57 audioDecoder = null;
        private AudioEncoder57 audioEncoder = null;
        /// <summary>
        /// Single packet refilled by every WriteVideoFrame call; its fields are overwritten per
        /// frame and it is released with av_packet_free in Dispose.
        /// </summary>
        private unsafe FFmpeg57.AVPacket* videoPacket = null;
        /// <summary>
        /// Reused the same way for audio packets.
        /// </summary>
        private unsafe FFmpeg57.AVPacket* audioPacket = null;
        /// <summary>
        /// Optional stage between the audio decoder and encoder; when null, decoded samples go to
        /// the queue unchanged.
        /// </summary>
        private AudioResampler57 audioResampler = null;
        /// <summary>
        /// Holds decoded audio bytes between calls so the encoder can be fed blocks of its exact
        /// frame size; a remainder shorter than one encoder frame waits for the next
        /// WriteAudioFrame.
        /// </summary>
        private UnmanagedByteQueue audioQueue = new UnmanagedByteQueue(0);
        /// <summary>
        /// Bits per sample, used to turn the encoder's frame size in samples into bytes.
        /// </summary>
        private int encodeBitsPerSample = 0;
        private int audioFrameDuration = 0; // размер фрейма в аудиодорожке (для положения курсора дорожки)
        /// <summary>
        /// Destination for each block read from audioQueue before it is passed to the audio
        /// encoder; freed in Dispose whether or not disposing is true.
        /// </summary>
        private IntPtr bufferPtr = IntPtr.Zero; // для копирования данных в неуправляемую память

        /// <summary>
        /// Time base in which video packet dts values are expressed; VideoDuration rescales from
        /// it.
        /// </summary>
        private FFmpeg57.AVRational videoStreamTimeBase;    // база времени видеопотока
        private long curVideoDts;       // метка последнего записанного видеопакета
        /// <summary>
        /// long.MinValue means no video packet has been written yet; it is set once, from the first
        /// successful av_write_frame.
        /// </summary>
        private long firstVideoDts = long.MinValue;     // метка первого записанного видеопакета

        /// <summary>
        /// Taken from the first non-empty frame reaching WriteVideoFrame, before its write succeeds
        /// or fails.
        /// </summary>
        private DateTime firstVideoFrameTime = DateTime.MinValue;

        /// <summary>
        /// Время первого видеофрейма в файле.
        /// </summary>
        public DateTime FirstVideoFrameTime
        {
            get { return this.firstVideoFrameTime; }
        }

        // значения нужны для смещения временных меток текущих фреймов относительно первого фрейма записываемого потока
        private long initVideoPts = long.MinValue,   // начальное (на начало записи видеофайла) значение счётчика в видеофайле для видеофреймов
            initAudioPts = long.MinValue;   // начальное (на начало записи аудиофайла) значение счётчика в аудиофайле для аудиофреймов

        /// <summary>
        /// Начальное (на начало записи видеофайла) значение счётчика в видеофайле для видеофреймов.
        /// </summary>
        public long InitVideoPts
        {
            get { return this.initVideoPts; }
            set { this.initVideoPts = value; }
        }

        /// <summary>
        /// Начальное (на начало записи аудиофайла) значение счётчика в аудиофайле для аудиофреймов.
        /// </summary>
        public long InitAudioPts
        {
            get { return this.initAudioPts; }
            set { this.initAudioPts = value; }
        }

        private DateTime initVideoFrameTime = DateTime.MinValue;

        /// <summary>
        /// Время начала съёмки для записываемого видеофайла.
        /// Значение является общим для данного файла и его дочерних файлов (при использовании фрагментации файла).
        /// Значение передаётся вызывающей стороной при создании объекта записи.
        /// </summary>
        public DateTime InitVideoFrameTime
        {
            get { return this.initVideoFrameTime; }
            set { this.initVideoFrameTime = value; }
        }

        /// <summary>
        /// DateTime.MinValue means not yet set; AudioDuration returns 0 until both audio ends are
        /// set.
        /// </summary>
        private DateTime firstAudioFrameTime = DateTime.MinValue,   // время первого аудиофрейма в файле
            lastVideoFrameTime = DateTime.MinValue;    // время последнего видеофрейма в файле
        DateTime lastAudioFrameTime = DateTime.MinValue;    // время последнего аудиофрейма в файле
        /// <summary>
        /// One microsecond per tick; VideoDuration rescales dts into this base and divides by 1000
        /// to get milliseconds.
        /// </summary>
        FFmpeg57.AVRational constTimeBase = new FFmpeg57.AVRational() { num = 1, den = 1000000 };    // база времени для пакетов

        #endregion

        #region Свойства, общие для всех классов
        // ---------------------------------------------------------------
        public StreamFormat SrcVideoFormat
        {
            // Source formats come from the parameters given to the constructor, not from the
            // output context.
            get { return this.audioVideoParameters.videoFormat; }
        }

        /// <summary>
        /// Формат выходного видеопотока.
        /// </summary>
        public StreamFormat DstVideoFormat
        {
            // Yields the default StreamFormat once formatContext is null, for example after
            // Dispose.
            get { return this.formatContext == null ? default(StreamFormat) : this.formatContext.VideoFormat; }
        }

        /// <summary>
        /// Формат входного аудиопотока.
        /// </summary>
        public StreamFormat SrcAudioFormat
        {
            get { return this.audioVideoParameters.audioFormat; }
        }

        /// <summary>
        /// Формат выходного аудиопотока.
        /// </summary>
        public StreamFormat DstAudioFormat
        {
            get { return this.formatContext == null ? default(StreamFormat) : this.formatContext.AudioFormat; }
        }

        /// <summary>
        /// Суммарная продолжительность всех видеофреймов (в миллисекундах).
        /// </summary>
        public long VideoDuration
        {
            // Rescales the span between the first and last written dts into microseconds, then
            // divides by 1000. With a 1/90000 time base and a span of 900000 ticks, av_rescale_q
            // gives 10000000 and the result is 10000 ms. Before any write firstVideoDts counts as
            // zero, so the span is curVideoDts itself, which stays 0 until a write succeeds.
            get { return FFmpeg57.av_rescale_q(curVideoDts - (firstVideoDts == long.MinValue ? 0 : firstVideoDts), videoStreamTimeBase, constTimeBase) / 1000; }
        }

        /// <summary>
        /// Суммарная продолжительность всех аудиофреймов (в миллисекундах).
        /// </summary>
        public long AudioDuration
        {
            get
            {
                //Получаем продолжительность дорожки по времени первого и последнего аудиофреймов.
                if ((firstAudioFrameTime != DateTime.MinValue) && (lastAudioFrameTime != DateTime.MinValue))
                {
                    // Measured from frame times, not packet timestamps; both ends are FrameTime
                    // values of frames handed to WriteAudioFrame, including frames that were only
                    // queued for encoding.
                    return (long)(lastAudioFrameTime - firstAudioFrameTime).TotalMilliseconds;
                }

                return 0;
            }
        }

        /// <summary>
        /// When true, each frame write waits up to one second on the shared static frameWriteLock,
        /// so writes from all instances that enable it are serialized; a frame that times out is
        /// dropped with a warning.
        /// </summary>
        public bool IsFrameWriteGlobalSyncEnabled
        {
            get;
            set;
        }

        // ---------------------------------------------------------------
        #endregion

        #region Конструкторы
        // ---------------------------------------------------------------
        /// <summary>
        /// Каркас конструкторов.
        /// </summary>
        private FFmpegFileWriter(string fileName)
        {
            // Any failure, including the empty-name check, is first wrapped in
            // FileExtensionGetException and then, by the outer catch, in
            // ObjectConstructorException.
            try
            {
                this.fileName = fileName;
                IsFrameWriteGlobalSyncEnabled = false;

                try
                {
                    if (string.IsNullOrEmpty(fileName))
                        throw new EmptyFileNameException();

                    // Path.GetExtension keeps the leading dot, so "clip.mp4" gives ".mp4".
                    fileExtension = Path.GetExtension(fileName);
                }
                catch (Exception e)
                {
                    throw new FileExtensionGetException(fileName, e);
                }
            }
            catch (Exception e)
            {
                // Releases through the base Dispose before the exception leaves the constructor.
                base.Dispose();
                // A ThreadAbortException is not wrapped; the runtime raises it again when the
                // catch block ends.
                if (!(e is System.Threading.ThreadAbortException))
                    throw new ObjectConstructorException(MethodBase.GetCurrentMethod().DeclaringType.Name, e);
            }
        }

        /// <summary>
        /// Со смешиванием форматов входного и выходного потоков.
        /// </summary>
        /// <param name="videoFormat">Формат видеопотока записываемого файла.</param>
        /// <param name="audioFormat">Формат аудиопотока записываемого файла.</param>
        public FFmpegFileWriter(string fileName, AudioVideoParameters audioVideoParameters, StreamFormat videoFormat, StreamFormat audioFormat) : this(fileName)
        {
            // Runs only after the private constructor has validated the name; if that one threw,
            // this body is skipped. The format context is built from the caller's explicit output
            // formats, and Init is called only once it exists.
            try
            {
                this.audioVideoParameters = audioVideoParameters;
                formatContext = new FFmpegFormatContext(fileName, audioVideoParameters, videoFormat, audioFormat);
                Init();
            }
            catch (Exception e)
            {
                base.Dispose();
                if (!(e is System.Threading.ThreadAbortException))
                    throw new ObjectConstructorException(MethodBase.GetCurrentMethod().DeclaringType.Name, e);
            }
        }

        /// <summary>
        /// Без смешивания форматов входного и выходного потоков.
        /// </summary>
        public FFmpegFileWriter(string fileName, AudioVideoParameters audioVideoParameters) : this(fileName)
        {
            try
            {
                this.audioVideoParameters = audioVideoParameters;
                // Output formats are left to FFmpegFormatContext, which receives only the name and
                // the source parameters.
                formatContext = new FFmpegFormatContext(fileName, audioVideoParameters);
                Init();
            }
            catch (Exception e)
            {
                base.Dispose();
                if (!(e is System.Threading.ThreadAbortException))
                    throw new ObjectConstructorException(MethodBase.GetCurrentMethod().DeclaringType.Name, e);
            }
        }

        /// <summary>
        /// Запись картинки видеофрейма в файл.
        /// </summary>
        /// <param name="frame">Фрейм.</param>
        [HandleProcessCorruptedStateExceptions]
        public unsafe void WriteVideoFrame(BaseFrame frame)
        {
            // A file without a video stream silently ignores video frames.
            if (formatContext == null || formatContext.VideoStream == null)
                return;

            IntPtr pData = IntPtr.Zero;
            bool isGetBuffer = false;

            try
            {
                // Empty frames return before any state, including firstVideoFrameTime, is touched.
                if (frame.Length == 0)
                    return;

                int dataSize = 0;
                bool isKeyFrame = false;

                // DateTime.MinValue marks that no frame has been seen yet.
                if (this.firstVideoFrameTime == DateTime.MinValue)
                    this.firstVideoFrameTime = frame.FrameTime;

                // The same packet is filled for every frame, so each field this method relies on
                // must be set again here.
                var pVideoPkt = this.videoPacket;

                //Декодирование и/или перекодирование видеофрейма.
                if (videoDecoder != null && videoEncoder != null)
                {
                    FFmpeg57.AVFrame* decodedFrame = null;

                    if (frame.ContentPtr != IntPtr.Zero)
                        decodedFrame = videoDecoder.DecodeToAVFrame(frame.ContentPtr, frame.Length, frame.Type == FrameType.VideoI);
                    else
                        decodedFrame = videoDecoder.DecodeToAVFrame(frame.Content, frame.Length, frame.Type == FrameType.VideoI);

                    // If the decoder yields no picture, pData stays zero and nothing is written
                    // for this frame; otherwise the encoder supplies the data size and the
                    // key-frame flag.
                    if (decodedFrame != null)
                        pData = videoEncoder.EncodeFrame(decodedFrame->DataAsIntPtrArray, decodedFrame->LinesizeAsArray, out dataSize, out isKeyFrame);
                }
                //Сразу видеофрейм.
                else
                {
                    if (frame.Length > 0)
                    {
                        dataSize = frame.Length;

                        // A caller's pointer is written as is and never freed here; only a managed
                        // array is copied into newly allocated unmanaged memory, which isGetBuffer
                        // marks for release in finally.
                        if (frame.ContentPtr != IntPtr.Zero)
                            pData = frame.ContentPtr;
                        else if (frame.Content != null)
                        {
                            pData = Marshal.AllocHGlobal(dataSize);      // выделяем память в неуправляемой памяти для получения указателя

                            isGetBuffer = true;
                            Marshal.Copy(frame.Content, 0, pData, dataSize);     // копируем данные управляемого массива в неуправляемую память
                        }

                        // The key flag follows the frame type and the timestamps come from the
                        // frame: a TimeStamp of 3600 gives dts 3600 and pts 3601.
                        isKeyFrame = frame.Type == FrameType.VideoI;
                        pVideoPkt->dts = (long)frame.TimeStamp;
                        pVideoPkt->pts = pVideoPkt->dts + 1;
                    }
                }

                //Запись видеофрейма.
                if (pData != IntPtr.Zero && dataSize > 0)
                {
                    // Points the packet at the data without copying, so pData must stay valid
                    // until av_write_frame returns.
                    pVideoPkt->stream_index = formatContext.VideoStream->index;
                    pVideoPkt->data = (byte*)(void*)pData;
                    pVideoPkt->size = dataSize;

                    // Bit 1 is FFmpeg's key-frame flag; it is cleared explicitly for other frames
                    // because the packet keeps its flags from the previous call.
                    if (isKeyFrame)
                        pVideoPkt->flags |= 1;      // флаг ключевого кадра
                    else
                        pVideoPkt->flags &= ~1;

                    // With global sync off the lock is bypassed; with it on, a frame that cannot
                    // get the lock within WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS is dropped and
                    // only logged.
                    if (!IsFrameWriteGlobalSyncEnabled || frameWriteLock.WaitOne(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS))
                    {
                        try
                        {
                            int ret = FFmpeg57.av_write_frame(formatContext.FormatContext, pVideoPkt);
                            // av_write_frame returns 0 on success; only then are
                            // lastVideoFrameTime and the dts bookkeeping advanced, with
                            // firstVideoDts fixed once. A nonzero result is logged, not thrown.
                            if (ret == 0)
                            {
                                this.lastVideoFrameTime = frame.FrameTime;
                                curVideoDts = pVideoPkt->dts;
                                if (firstVideoDts == long.MinValue)
                                    firstVideoDts = curVideoDts;
                            }
                            else
                                log.WarnFormat("Ошибка записи очередного видеофрейма ({0}) в файл {1}.", ret, fileName);
                        }
                        finally
                        {
                            // In finally so the shared event is signaled again even if
                            // av_write_frame throws; it runs whether or not the wait was taken.
                            frameWriteLock.Set();
                        }
                    }
                    else
                        log.WarnFormat("Истекло время ожидания ({0}) в очереди операций записи видеофреймов файла {1}.", TimeSpan.FromMilliseconds(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS).ToString("c"), fileName);
                }
            }
            catch (Exception e)
            {
                // The HandleProcessCorruptedStateExceptions attribute lets an access violation
                // from native FFmpeg code reach this catch; it is turned into
                // FFmpegInternalException, and every error leaves wrapped in FileSavingException.
                Exception ex = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                throw new FileSavingException(fileName, ex);
            }
            finally
            {
                // Frees only the copy made here; caller pointers and encoder output are not owned
                // by this method.
                if (pData != IntPtr.Zero && isGetBuffer)
                {
                    try
                    {
                        Marshal.FreeHGlobal(pData);      //освобождение памяти, выделенной под буфер            
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Записывает очередной аудиофрейм в файл.
        /// </summary>
        /// <param name="frame">Фрейм.</param>
        [HandleProcessCorruptedStateExceptions]
        public unsafe void WriteAudioFrame(BaseFrame frame)
        {
            // Audio frames are ignored when the file has no audio stream.
            if (formatContext == null || formatContext.AudioStream == null)
                return;

            IntPtr pData = IntPtr.Zero;
            bool isGetBuffer = false;

            try
            {
                if (frame.Length == 0)
                    return;

                int dataSize = 0, bufferSize = 0;
                IntPtr pBuffer = IntPtr.Zero;

                if (this.firstAudioFrameTime == DateTime.MinValue)
                    this.firstAudioFrameTime = frame.FrameTime;

                var pAudioPkt = this.audioPacket;

                // Transcoding path: decode, optionally resample, queue, then encode in blocks of
                // the encoder's size.
                if (audioDecoder != null && audioEncoder != null)
                {
                    if (frame.ContentPtr != IntPtr.Zero)
                        pBuffer = audioDecoder.DecodeFrame(frame.ContentPtr, frame.Length, out bufferSize);
                    else
                        pBuffer = audioDecoder.DecodeFrame(frame.Content, frame.Length, out bufferSize);

                    if (pBuffer != IntPtr.Zero && bufferSize > 0)
                    {
                        if (audioResampler != null)
                        {
                            int outBufferSize = 0;
                            IntPtr outBuffer = audioResampler.ResampleFrame(pBuffer, bufferSize, out outBufferSize);
                            // If resampling produces nothing, the method returns early: nothing is
                            // queued or written and lastAudioFrameTime keeps its previous value.
                            if (outBuffer == IntPtr.Zero)
                                return;

                            pBuffer = outBuffer;
                            bufferSize = outBufferSize;
                        }

                        if (bufferSize > 0)
                            audioQueue.Write(pBuffer, bufferSize);

                        // Block size in bytes: an encoder FrameSize of 1024 samples with 16 bits
                        // per sample and 2 channels gives 1024 * 16 / 8 * 2 = 4096 bytes; with a
                        // FrameSize of 0 or 1 the whole queue is taken as one block.
                        int encodedSize = 0;

                        // определяем необходимый последнему энкодеру размер буфера для его очередного запуска: если в параметре размера фрейма нуль или единица, то кодирование возможно любым размером, иначе заданным в этот параметр
                        int encFrameSize = audioEncoder.FrameSize > 1 ? audioEncoder.FrameSize * encodeBitsPerSample / 8 * audioEncoder.Channels : audioQueue.Length;

                        // The block size is fixed before the loop, and an empty queue with a block
                        // size of 0 skips it. With 10000 queued bytes and 4096-byte blocks, two
                        // blocks are encoded and 1808 bytes remain for the next call.
                        while (encFrameSize > 0 && audioQueue.Length >= encFrameSize)
                        {
                            // извлекаем очередные данные для энкодера
                            bufferSize = audioQueue.Read(bufferPtr, encFrameSize);

                            // собственно, кодирование
                            pData = audioEncoder.EncodeFrame(bufferPtr, bufferSize, out encodedSize);
                            // Encoder output is written without copying and is not freed in
                            // finally, because isGetBuffer stays false on this path.
                            if (pData != IntPtr.Zero && encodedSize > 0)
                            {
                                pAudioPkt->stream_index = this.formatContext.AudioStream->index;
                                pAudioPkt->data = (byte*)(void*)pData;
                                pAudioPkt->size = encodedSize;

                                // When global sync is on, each encoded block takes the lock
                                // separately, so other writers may interleave between blocks of
                                // one input frame.
                                if (!IsFrameWriteGlobalSyncEnabled || frameWriteLock.WaitOne(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS))
                                {
                                    try
                                    {
                                        int result = FFmpeg57.av_write_frame(formatContext.FormatContext, pAudioPkt);
                                        if (result != 0)
                                            log.WarnFormat("Ошибка записи очередного аудиофрейма ({0}) в файл {1}.", result, fileName);
                                    }
                                    finally
                                    {
                                        frameWriteLock.Set();
                                    }
                                }
                                else
                                    log.WarnFormat("Истекло время ожидания ({0}) в очереди операций записи аудиофреймов файла {1}.", TimeSpan.FromMilliseconds(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS).ToString("c"), fileName);
                            }
                        }
                    }
                }
                else
                {
                    //Запись аудиофрейма без перекодирования.
                    if (frame.Length > 0)
                    {
                        // Pass-through: the received audio becomes one packet, using ContentPtr
                        // directly or an unmanaged copy of Content; with neither, size is set to 0
                        // and the write is skipped.
                        pAudioPkt->stream_index = this.formatContext.AudioStream->index;
                        pAudioPkt->size = frame.Length;

                        if (frame.ContentPtr != IntPtr.Zero)
                            pAudioPkt->data = (byte*)(void*)frame.ContentPtr;
                        else if (frame.Content != null)
                        {
                            pData = Marshal.AllocHGlobal(pAudioPkt->size);      // выделяем память в неуправляемой памяти для получения указателя
                            
                            isGetBuffer = true;
                            Marshal.Copy(frame.Content, 0, pData, pAudioPkt->size);      // копируем данные управляемого массива в неуправляемую память
                            pAudioPkt->data = (byte*)(void*)pData;
                        }
                        else
                            pAudioPkt->size = 0;

                        if (pAudioPkt->size > 0)
                        {
                            // dts and pts both take the frame's TimeStamp, unlike video
                            // pass-through, where pts is one higher.
                            pAudioPkt->dts = pAudioPkt->pts = (long)frame.TimeStamp;

                            if (!IsFrameWriteGlobalSyncEnabled || frameWriteLock.WaitOne(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS))
                            {
                                try
                                {
                                    int result = FFmpeg57.av_write_frame(formatContext.FormatContext, pAudioPkt);
                                    if (result != 0)
                                        log.WarnFormat("Ошибка записи очередного аудиофрейма ({0}) в файл {1}.", result, fileName);
                                }
                                finally
                                {
                                    frameWriteLock.Set();
                                }
                            }
                            else
                                log.WarnFormat("Истекло время ожидания ({0}) в очереди операций записи аудиофреймов файла {1}.", TimeSpan.FromMilliseconds(WRITE_FRAME_LOCK_TIMEOUT_MILLISECONDS).ToString("c"), fileName);
                        }
                    }
                }

                // используется для определения длительности аудиофайла по аудиофреймам
                this.lastAudioFrameTime = frame.FrameTime;
            }
            catch (Exception e)
            {
                // Same translation of access violations and FileSavingException wrapping as for
                // video.
                Exception ex = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                throw new FileSavingException(fileName, ex);
            }
            finally
            {
                // Frees only the copy of Content allocated on the pass-through path.
                if (pData != IntPtr.Zero && isGetBuffer)
                {
                    try
                    {
                        Marshal.FreeHGlobal(pData);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Закрытие файла, если он открыт.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CloseFile()
        {
            // Does nothing unless a format context exists and the file is marked open, so a second
            // call, such as the one from Dispose, has no effect.
            if (formatContext != null && isFileOpen)
            {
                unsafe
                {
                    if ((IntPtr)formatContext.FormatContext != IntPtr.Zero)
                    {
                        try
                        {
                            // A negative result counts as failure; it is published through
                            // ExceptionManager instead of thrown, so closing the IO context is
                            // still attempted.
                            if (FFmpeg57.av_write_trailer(formatContext.FormatContext) < 0)
                                throw new Peldatro.FFmpegWrapper.FFmpegFunctionCallException("av_write_trailer");
                        }
                        catch (Exception e)
                        {
                            Exception ex = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                            ExceptionManager.Publish(new TargetFileCloseException(fileName, "av_write_trailer", ex));
                        }
                    }

                    // pb is the output IO context of the format context; it is closed only when
                    // set.
                    if ((*formatContext.FormatContext).pb != IntPtr.Zero)
                    {
                        try
                        {
                            if (FFmpeg57.avio_close((*formatContext.FormatContext).pb) < 0)
                                throw new Peldatro.FFmpegWrapper.FFmpegFunctionCallException("avio_close");
                        }
                        catch (Exception e)
                        {
                            Exception ex = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                            ExceptionManager.Publish(new TargetFileCloseException(fileName, "avio_close", ex));
                        }
                    }
                }

                // Cleared even if the trailer or close failed, so no further close is attempted.
                isFileOpen = false;
            }
        }
        #endregion

        #region Методы, переопределенные в класссе (такие как Dispose)
        // ---------------------------------------------------------------

        /// <summary>
        /// Dispose(bool disposing) выполняется в двух различных сценариях.
        /// Если disposing равно true, метод был вызван пользовательским кодом и и удаляются управляемые и неуправляемые ресурсы.
        /// Если disposing равно false, метод был вызван средой выполнения из метода-завершителя и будут освобождены только неуправляемые ресурсы.
        /// </summary>
        /// <param name="disposing">
        /// Если обьект удаляется посредством IDisposable.Dispose(), disposing = true (из пользовательского кода)
        /// Если обьект удаляется посредством Destructor, disposing = false (ресурсы управляемого объекта (managed objects) не освобождаются).
        /// </param>
        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool disposing)
        {
            #region Форматный контекст

            // Closes the file first so the trailer is written while the format context and its
            // streams still exist.
            CloseFile();

            #endregion

            #region Декодеры и энкодеры

            // Managed components are disposed only when disposing is true; each has its own try,
            // so one failure is published and the rest are still released, and the field is nulled
            // in finally either way.
            if (disposing && videoDecoder != null)
            {
                try
                {
                    videoDecoder.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "videoDecoder", e));
                }
                finally
                {
                    videoDecoder = null;
                }
            }

            if (disposing && videoEncoder != null)
            {
                try
                {
                    videoEncoder.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "videoEncoder", e));
                }
                finally
                {
                    videoEncoder = null;
                }
            }

            if (disposing && audioDecoder != null)
            {
                try
                {
                    audioDecoder.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "audioDecoder", e));
                }
                finally
                {
                    audioDecoder = null;
                }
            }

            if (disposing && audioEncoder != null)
            {
                try
                {
                    audioEncoder.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "audioEncoder", e));
                }
                finally
                {
                    audioEncoder = null;
                }
            }

            if (disposing && audioResampler != null)
            {
                try
                {
                    audioResampler.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "audioResampler", e));
                }
                finally
                {
                    audioResampler = null;
                }
            }

            #endregion

            #region Буфер байт аудио

            try
            {
                // Unmanaged memory, so it is freed on both the Dispose and finalizer paths;
                // zeroing the field afterwards keeps a second Dispose from freeing the same block
                // again.
                Marshal.FreeHGlobal(bufferPtr);        //освобождение памяти, выделенной под буфер
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new FileWriterDisposeException(fileName, "bufferPtr", e));
            }
            finally
            {
                bufferPtr = IntPtr.Zero;
            }

            if (disposing && audioQueue != null)
            {
                try
                {
                    audioQueue.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "audioQueue", e));
                }
                finally
                {
                    audioQueue = null;
                }
            }

            #endregion

            #region Выходной формат видео и аудио

            // Disposed after CloseFile and after the codecs that were used with it.
            if (disposing && formatContext != null)
            {
                try
                {
                    formatContext.Dispose();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new FileWriterDisposeException(fileName, "formatContext", e));
                }
                finally
                {
                    formatContext = null;
                }
            }

            #endregion

            #region Пакеты

            // освобождаем выходные пакеты видео- и аудиопотоков
            if (videoPacket != null)
            {
                try
                {
                    // av_packet_free takes the address of the pointer, so the field is pinned with
                    // fixed; packets are freed on both paths because they are native allocations.
                    fixed (FFmpeg57.AVPacket** p = &videoPacket) FFmpeg57.av_packet_free(p);
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new RtpPacketizerDisposeException("videoPacket", e));
                }
                finally
                {
                    // Nulled in finally so a failed free is not retried on a later Dispose.
                    videoPacket = null;
                }
            }

            if (audioPacket != null)
            {
                try
                {
                    fixed (FFmpeg57.AVPacket** p = &audioPacket) FFmpeg57.av_packet_free(p);
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new RtpPacketizerDisposeException("audioPacket", e));
                }
                finally
                {
                    audioPacket = null;
                }
            }

            #endregion

        }

        #endregion
    }
}
