/*
 * Runs two-way audio to a camera through two worker threads. A DirectSoundCapturer writes local
 * 16-bit PCM into a SampleQueue and signals captureSemaphore. The capture thread then takes
 * 1024-byte blocks, encodes them with the codec matching the camera's audio format, queues copies
 * and signals sendSemaphore. The send thread dequeues each block and sends it over RTP from a free
 * local port to the camera's IP at the given talk port. The encoder can be replaced while running
 * through OutAudioFormat, under encoderLock. Dispose stops the capturer, wakes and stops both
 * threads, then frees the encoder, the sender and the port. A failed constructor runs Dispose
 * before rethrowing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using System.Runtime.Serialization;
using Peldatro.FFmpegWrapper;
using DirectShowLib;
using Peldatro.RTP;
using Peldatro.WaveWrapper;
using Peldatro.Net;
using Peldatro.DirectShowFilterInterfaces;
using Microsoft.DirectX.DirectSound;
using System.Net;
using System.Runtime.InteropServices;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Класс-исключение возникает в случае ошибки при инициализации обработчика аудио двусторонней связи
    /// </summary>
    [Serializable]
    public class TalkHandlerInitException : BaseApplicationException
    {
        /// <summary>
        /// Конструктор класса TalkHandlerInitException
        /// </summary>
        /// <param name="connParams">параметры подключения</param>
        public TalkHandlerInitException(ConString connParams)
            : base(string.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip))
        {
        }
        /// <summary>
        /// Конструктор класса TalkHandlerInitException
        /// </summary>
        /// <param name="connParams">параметры подключения</param>
        /// <param name="inner">внутреннее исключение</param>
        public TalkHandlerInitException(ConString connParams, Exception inner)
            : base(string.Format(ErrorMessages.TalkHandlerInitException, connParams == null ? "" : connParams.ip), inner)
        {
        }
        /// <summary>
        /// Конструктор класса TalkHandlerInitException
        /// </summary>
        /// <param name="info">информация о сериализации</param>
        /// <param name="context">контекст потока</param>
        protected TalkHandlerInitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Класс обработчика аудио для двусторонней связи
    /// </summary>
    public class TalkHandler : IDisposable
    {
        #region Закрытые поля

        /// <summary>
        /// Кодировщик аудиоданных
        /// </summary>
        private AudioEncoder audioEncoder;
        /// <summary>
        /// Декодировщик аудиоданных
        /// </summary>
        private AudioDecoder audioDecoder;
        /// <summary>
        /// Текущий кодек
        /// </summary>
        private FFmpeg52.CodecID codecId;
        /// <summary>
        /// Камера
        /// </summary>
        private Camera camera;
        /// <summary>
        /// Захватчик данных
        /// </summary>
        private DirectSoundCapturer directSoundCapturer;
        /// <summary>
        /// Захваченные данные
        /// </summary>
        private SampleQueue capturedSamples;
        /// <summary>
        /// Семафор очереди захваченных данных
        /// </summary>
        private Semaphore captureSemaphore = new Semaphore(0, 2500);
        /// <summary>
        /// Кол-во элементов захваченных данных, которое потребуется для записи в сессию
        /// </summary>
        private int samplesSize = 1024;
        /// <summary>
        /// Поток захвата
        /// </summary>
        private Thread captureThread;
        /// <summary>
        /// Остановить захват?
        /// </summary>
        private bool stopCapture = true;
        /// <summary>
        /// Отправитель
        /// </summary>
        private RTPSender sender;
        /// <summary>
        /// Очередь данных для отправки
        /// </summary>
        private Queue<byte[]> sendSamples = new Queue<byte[]>();
        /// <summary>
        /// Семафор очереди данных для отправки
        /// </summary>
        private Semaphore sendSemaphore = new Semaphore(0, 2500);
        /// <summary>
        /// Поток отправки
        /// </summary>
        private Thread sendThread;
        /// <summary>
        /// Остановить отправку?
        /// </summary>
        private bool stopSending = true;
        /// <summary>
        /// Локальный порт для приема аудиопотока от клиента
        /// </summary>
        private int clientTalkPort = 0;
        /// <summary>
        /// Синхронизация доступа к кодировщику
        /// </summary>
        private readonly object encoderLock = new object();
        #endregion

        #region Открытые свойства

        /// <summary>
        /// Формат исходящих аудиоданных
        /// </summary>
        public StreamFormat OutAudioFormat
        {
            get
            {
                return outAudioFormat;
            }
            set
            {
                // Assigning the current value does nothing, so no encoder is rebuilt; the initial
                // PCMU value is not applied through here.
                if (value != outAudioFormat)
                {
                    outAudioFormat = value;
                    // определяем кодек, соответствующий формату исходящих данных
                    if (camera.StreamInfo.AudioFormat == StreamFormat.PCMA)
                    {
                        codecId = FFmpeg52.CodecID.CODEC_ID_PCM_ALAW;
                    }
                    else if (camera.StreamInfo.AudioFormat == StreamFormat.PCMU)
                    {
                        codecId = FFmpeg52.CodecID.CODEC_ID_PCM_MULAW;
                    }
                    else if (camera.StreamInfo.AudioFormat == StreamFormat.G726)
                    {
                        codecId = FFmpeg52.CodecID.CODEC_ID_ADPCM_G726;
                    }
                    else
                        throw new UnknownEncodeAudioFormatException(camera.StreamInfo.AudioFormat.ToString(), camera.conString);
                    // созаем кодировщика
                    var newEncoder = new AudioEncoder(codecId, camera.StreamInfo.GetWaveFormat());
                    // The new encoder is built outside the lock and only the reference swap
                    // happens inside it. The capture thread encodes only while holding
                    // encoderLock, so after the swap the old encoder is no longer in use and can
                    // be disposed without racing an EncodeFrame call.
                    AudioEncoder oldEncoder;
                    lock (encoderLock)
                    {
                        oldEncoder = audioEncoder;
                        audioEncoder = newEncoder;
                    }
                    if (oldEncoder != null)
                        oldEncoder.Dispose();
                }
            }
        }
        /// <summary>
        /// Backing field for OutAudioFormat, starting at PCMU. The constructor does not set it; it
        /// picks the encoder codec from the camera's stream info instead.
        /// </summary>
        StreamFormat outAudioFormat = StreamFormat.PCMU;

        #endregion

        #region Открытые методы

        /// <summary>
        /// Обработчик аудио для двусторонней связи
        /// </summary>
        /// <param name="camera">камера</param>
        /// <param name="audioVideoParameters">параметры создания сессии</param>
        public TalkHandler(Camera camera, AudioVideoStreamParameters audioVideoParameters, int serverTalkPort, int payloadType)
        {
            // Any failure below, including an unknown camera audio format, a bad IP string or a
            // thread start error, goes to the catch. There Dispose releases whatever was already
            // created, and the error is rethrown wrapped in TalkHandlerInitException.
            try
            {
                this.camera = camera;

                #region запуск цепочки захвата

                // создаем буфер для записываемых семплов
                capturedSamples = capturedSamples = new SampleQueue(1048576);

                // создаем параметры аудиострима
                WaveFormat inWaveFormat = new WaveFormat();
                // This format describes what the local capturer produces: always 16-bit PCM, with
                // channels and rate taken from the stream parameters.
                inWaveFormat.FormatTag = WaveFormatTag.Pcm;
                inWaveFormat.Channels = (short)audioVideoParameters.audioChannels;
                inWaveFormat.SamplesPerSecond = audioVideoParameters.audioSamplesPerSec;
                inWaveFormat.BitsPerSample = 16;
                // Bytes per sample frame: channels times bytes per sample; for example 2 channels
                // of 16 bits give 2 * (16 / 8) = 4.
                inWaveFormat.BlockAlign = (short)(inWaveFormat.Channels * (inWaveFormat.BitsPerSample / 8));
                // Bytes per second: rate times frame size; for example 8000 samples per second
                // with a 4-byte frame gives 32000.
                inWaveFormat.AverageBytesPerSecond = inWaveFormat.SamplesPerSecond * inWaveFormat.BlockAlign;
                // создаем захватчика одновременно с этим инициализируя его параметрами
                directSoundCapturer = new DirectSoundCapturer(inWaveFormat, capturedSamples, 1024, 64, captureSemaphore);

                // создаем параметры аудиострима декодера на входе
                WaveFormatEx inDecoderWaveFormat = new WaveFormatEx();
                // Unlike the capture format, this one takes its tag and bit depth from the stream
                // parameters, and the encoder is created with it.
                inDecoderWaveFormat.wFormatTag = (short)audioVideoParameters.audioFormatTag;
                inDecoderWaveFormat.nSamplesPerSec = audioVideoParameters.audioSamplesPerSec;
                inDecoderWaveFormat.wBitsPerSample = (short)audioVideoParameters.audioBitsPerSample;
                inDecoderWaveFormat.nChannels = (short)audioVideoParameters.audioChannels;
                // The bit depth is rounded up to whole bytes before multiplying by channels; for
                // example 4 bits with 1 channel gives ceil(0.5) * 1 = 1 byte.
                inDecoderWaveFormat.nBlockAlign = (short)(Math.Ceiling((double)inDecoderWaveFormat.wBitsPerSample / 8) * inDecoderWaveFormat.nChannels);
                // определяем кодек, соответствующий формату исходящих данных
                if (camera.StreamInfo.AudioFormat == StreamFormat.PCMA)
                {
                    codecId = FFmpeg52.CodecID.CODEC_ID_PCM_ALAW;
                }
                else if (camera.StreamInfo.AudioFormat == StreamFormat.PCMU)
                {
                    codecId = FFmpeg52.CodecID.CODEC_ID_PCM_MULAW;
                }
                else if (camera.StreamInfo.AudioFormat == StreamFormat.G726)
                {
                    codecId = FFmpeg52.CodecID.CODEC_ID_ADPCM_G726;
                }
                else
                    throw new UnknownEncodeAudioFormatException(camera.StreamInfo.AudioFormat.ToString(), camera.conString);
                // созаем кодировщика
                audioEncoder = new AudioEncoder(codecId, inDecoderWaveFormat);

                #endregion

                #region запуск цепочки отправки

                // берем свободный локальный порт для передачи
                clientTalkPort = NetUtils.GetFreePorts(6001, 10000);

                // создаем отправителя с направлением отправки
                IPEndPoint localEP = new IPEndPoint(IPAddress.Any, clientTalkPort);
                // IPAddress.Parse throws a FormatException if the camera's IP string is not a
                // valid address, which sends control to the catch below.
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(this.camera.conString.ip), serverTalkPort);
                sender = new RTPSender(localEP, remoteEP, payloadType);

                // создаем поток для отправки
                sendThread = new Thread(new ThreadStart(SendMethod));
                sendThread.Name = "отправка аудио на " + camera.conString.ip;
                sendThread.CurrentUICulture = sendThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                // The flag is cleared before Start so the loop in SendMethod runs from its first
                // check.
                stopSending = false;
                // The send thread starts before the capture thread, so it is already waiting when
                // the first encoded block is queued.
                sendThread.Start();

                // создаем поток для захвата
                captureThread = new Thread(new ThreadStart(CaptureMethod));
                captureThread.Name = "захват аудио для " + camera.conString.ip;
                captureThread.CurrentUICulture = captureThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                // Cleared before Start so CaptureMethod's loop condition holds on entry; Dispose
                // sets it back to true to stop the loop.
                stopCapture = false;
                captureThread.Start();

                #endregion
            }
            catch (Exception ex)
            {
                // производим очистку данных
                this.Dispose();
                // пробрасываем исключение выше
                throw new TalkHandlerInitException(camera == null ? null : camera.conString, ex);
            }
        }

        /// <summary>
        /// Сохраняет захваченные данные в буфере
        /// </summary>
        /// <param name="ptrData">указатель на данные семпла</param>
        /// <param name="size">размер данных семпла</param>
        public void DataCaptured(IntPtr ptrData, int size)
        {
            // Copies size bytes from unmanaged memory into a managed array. The decoder gets a
            // one-byte array by ref and may replace it with its output, and whatever that array
            // holds afterwards is appended to capturedSamples.
            var allSamples = new byte[size];
            var notUsedBuffer = new byte[1];
            // копируем данные из неуправляемой памяти в управляемый массив
            Marshal.Copy(ptrData, allSamples, 0, size);
            // декодируем сэмпл
            audioDecoder.DecodeFrame(allSamples, ref notUsedBuffer);
            // запаковываем в массив
            capturedSamples.Write(notUsedBuffer, 0, notUsedBuffer.Length);
        }

        /// <summary>
        /// Непрерывно записывает данные в сессию, используя данные из внутреннего буфера класса
        /// </summary>
        private void CaptureMethod()
        {
            // audioData holds exactly one 1024-byte block. encodeBuffer is passed by ref, so the
            // encoder may replace it with a different array.
            var audioData = new byte[samplesSize];
            var encodeBuffer = new byte[4096];
            while (!stopCapture)
            {
                // Blocks until the capturer signals new data or Dispose releases the semaphore to
                // wake this thread for shutdown.
                captureSemaphore.WaitOne();
                try
                {
                    // After waking, the flag tells a shutdown release apart from a data signal, so
                    // the loop exits without touching the buffer.
                    if (stopCapture) break;

                    // проверяем объем данных в буфере
                    if (capturedSamples.Size >= samplesSize)
                    {
                        // читаем данные из буфера
                        if (capturedSamples.Read(audioData, 0, samplesSize) == samplesSize)
                        {
                            if (stopCapture) break;
                            // кодируем
                            bool encoded;
                            lock (encoderLock)
                            {
                                // A positive return counts as encoded output. The lock keeps
                                // OutAudioFormat from swapping or disposing the encoder during
                                // this call.
                                encoded = audioEncoder.EncodeFrame(audioData, ref encodeBuffer) > 0;
                            }
                            // The encoded array is cloned because encodeBuffer is reused on the
                            // next pass. Each enqueue is matched by one Release, so the send
                            // thread wakes once per queued block.
                            if (encoded)
                            {
                                lock (this.sendSamples)
                                    this.sendSamples.Enqueue((byte[])encodeBuffer.Clone());
                                // The semaphore holds at most 2500 pending signals; a Release past
                                // that throws, and the catch below publishes it.
                                sendSemaphore.Release();
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // Dispose aborts this thread after setting the flag, and the abort ends the
                    // loop here.
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are published and the loop continues with the next signal.
                    ExceptionManager.Publish(new TalkHandlerException(camera.conString, ex));
                }
            }
        }

        /// <summary>
        /// Непрерывно записывает данные в сессию, используя данные из отдельного потока
        /// </summary>
        private void SendMethod()
        {
            while (!stopSending)
            {
                // Woken once per block queued by CaptureMethod, or once by Dispose at shutdown.
                sendSemaphore.WaitOne();
                try
                {
                    // Shutdown wake-up: leaves without dequeuing, so any blocks still queued are
                    // not sent.
                    if (stopSending) break;

                    lock (this.sendSamples)
                    {
                        // The count check covers a wake-up that has no matching block, so Dequeue
                        // never runs on an empty queue.
                        if (this.sendSamples.Count > 0)
                        {
                            if (sender != null)
                            {
                                sender.SendData(this.sendSamples.Dequeue());
                            }
                            else
                            {
                                // With no sender the block is still removed, so the queue length
                                // keeps matching the semaphore count.
                                this.sendSamples.Dequeue();
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerException(camera.conString, ex));
                }
            }
        }

        /// <summary>
        /// Уничтожить объект
        /// </summary>
        public void Dispose()
        {
            // уничтожаем захватчика
            if (directSoundCapturer != null)
            {
                // The capturer is stopped first so no new data or signals arrive while the worker
                // threads shut down.
                try
                {
                    directSoundCapturer.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerDisposeException(camera == null ? null : camera.conString, ex));
                }
                finally
                {
                    directSoundCapturer = null;
                }
            }
            // прекращаем поток захвата
            if (captureThread != null)
            {
                try
                {
                    // The flag is set before the release so the woken thread sees it and leaves
                    // its loop.
                    stopCapture = true;
                    captureSemaphore.Release();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerDisposeException(camera == null ? null : camera.conString, ex));
                }
                finally
                {
                    // Abort runs in finally even if the release failed, and Join then waits for
                    // the thread to finish. This ensures the encoder is no longer in use when it
                    // is disposed below.
                    captureThread.Abort();
                    if (captureThread.IsAlive)
                        captureThread.Join();
                    captureThread = null;
                }
            }
            // прекращаем поток отправки
            if (sendThread != null)
            {
                try
                {
                    stopSending = true;
                    sendSemaphore.Release();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerDisposeException(camera == null ? null : camera.conString, ex));
                }
                finally
                {
                    // Same stop sequence as the capture thread. Once this thread has ended, the
                    // sender can be disposed without a SendData call in progress.
                    sendThread.Abort();
                    if (sendThread.IsAlive)
                        sendThread.Join();
                    sendThread = null;
                }
            }
            // уничтожаем кодировщик
            if (audioEncoder != null)
            {
                try
                {
                    // Disposed only after both threads have stopped, since the capture thread
                    // encodes with it.
                    audioEncoder.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerDisposeException(camera == null ? null : camera.conString, ex));
                }
                finally
                {
                    audioEncoder = null;
                }
            }
            // уничтожаем отправителя
            if (sender != null)
            {
                try
                {
                    sender.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new TalkHandlerDisposeException(camera == null ? null : camera.conString, ex));
                }
                finally
                {
                    sender = null;
                }
            }
            // освобождаем используемые клиенсткие порты
            if (clientTalkPort != 0)
                NetUtils.ReleasePort(clientTalkPort);
            // The semaphores are closed last, after both threads have ended and no longer wait on
            // them.
            captureSemaphore.Close();
            sendSemaphore.Close();
        }

        #endregion
    }
}
