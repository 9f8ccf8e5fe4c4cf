/*
 * Turns incoming compressed video frames into frames ready to send, either by passing the input
 * bytes through untouched or by decoding, optionally scaling and re-encoding them when the
 * parameters call for transcoding. The constructor and ReInit decide which mode applies and build
 * or drop the decoder and encoder. PrepareFrame then runs each frame under the dispose lock,
 * retries failed encodes with an encoder reset or one recreation, publishes the result under
 * syncObject and advances a 90 kHz timestamp. Readers take the result through OutFramePtr,
 * OutFrameLength, OutFrameKey or OutFrameContent after a PrepareFrame call and before the next one
 * replaces it, while Dispose releases both coders and the input copy buffer.
 */
using Peldatro.CameraStream;
using log4net;
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Видео кодер (декод + энкод с/без масштабирования)
    /// </summary>
    public class PrepareVideoPipe : CheckDisposable
    {
        /// <summary>
        /// Ticks per second of the frame timestamps; ReferenceFrameDuration divides it by the frame
        /// rate, so 25 fps gives 3600 ticks per frame.
        /// </summary>
        public const int CLOCK_RATE_DEFAULT = 90000;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

        public static long createdPrepareVideoPipeCounter = 0;
        public static long disposedPrepareVideoPipeCounter = 0;

        /// <summary>
        /// Parameters the current decoder and encoder were built from; ReInit compares new
        /// parameters against these and replaces them only at its very end.
        /// </summary>
        private PrepareVideoPipeParameters pipeParameters;
        /// <summary>
        /// Decoder and encoder stay null when the parameters need no transcoding; PrepareFrame then
        /// passes input through unchanged and GopSize reports 0.
        /// </summary>
        private VideoDecoder57 decoder = null!;
        private VideoEncoder57 encoder = null!;

        private bool isResolutionResized;
        /// <summary>
        /// Cleared whenever the decoder is reset or recreated; until a key frame has been decoded,
        /// a missing decoded frame is not logged, so frames arriving before the first key frame
        /// stay silent.
        /// </summary>
        private bool isFirstKeyFrameProcessed;

        /// <summary>
        /// Unmanaged copy of the last byte[] frame, reallocated only when a longer frame arrives
        /// and reused otherwise; freed in Dispose.
        /// </summary>
        private nint inFramePtr = IntPtr.Zero;
        private int inFrameMaxLength;
        private nint outFramePtr = IntPtr.Zero;
        /// <summary>
        /// Guards the published output triple (pointer, length, key flag) so the property getters
        /// read a consistent set while PrepareFrame swaps it.
        /// </summary>
        private readonly object syncObject = new();
        private int outFrameLength;
        private bool outFrameKey;
        /// <summary>
        /// Zero means the encoder may still be recreated after errors; RecreateCoderByError raises
        /// it to 1 and a successful reset in ProcessExceptionByEncode brings it back to 0, so at
        /// most one recreation happens between resets.
        /// </summary>
        private int coderRecreatingByErrorCounter;

        /// <summary>
        /// Wall-clock time of the last successful non-repeated frame; MinValue marks that no frame
        /// has been timed yet, so the first frame leaves the timestamp at its current value.
        /// </summary>
        private DateTime previousPrepareTime = DateTime.MinValue;
        private long previousTimestamp = long.MinValue;
        private long timestamp = 0;

        /// <summary>
        /// Static and initially signalled, so with IsEncodingBlockEnabled set, encodes from all
        /// pipes in the process run one at a time.
        /// </summary>
        private static AutoResetEvent encodingLock = new AutoResetEvent(true);

        /// <summary>
        /// Текущие параметры конвейера
        /// </summary>
        public PrepareVideoPipeParameters PipeParameters => pipeParameters;

        /// <summary>
        /// Формат кодека входного видеопотока
        /// </summary>
        public AudioVideoFormats.StreamFormat InputFormat => pipeParameters.inStreamFormat;

        /// <summary>
        /// Формат кодека выходного видеопотока
        /// </summary>
        public AudioVideoFormats.StreamFormat OutputFormat => pipeParameters.outStreamFormat;

        /// <summary>
        /// Points to the encoder's output in transcode mode, or directly at the input data in
        /// pass-through mode; after the byte[] overload that input is the internal copy buffer,
        /// which the next call overwrites or reallocates.
        /// </summary>
        public nint OutFramePtr
        {
            get
            {
                lock (syncObject) return outFramePtr;
            }
        }

        /// <summary>
        /// Copies the current output into a new managed array; returns null when there is no
        /// output, e.g. after a zero-length frame or an encode that produced nothing.
        /// </summary>
        public byte[]? OutFrameContent
        {
            get
            {
                lock (syncObject)
                {
                    if (outFrameLength == 0 || outFramePtr == IntPtr.Zero)
                        return null;
                    var result = new byte[outFrameLength];
                    Marshal.Copy(outFramePtr, result, 0, result.Length);
                    return result;
                }
            }
        }

        public int OutFrameLength
        {
            get
            {
                lock (syncObject) return outFrameLength;
            }
        }

        public bool OutFrameKey
        {
            get
            {
                lock (syncObject) return outFrameKey;
            }
        }

        /// <summary>
        /// Размер группы GOP кодера
        /// </summary>
        public int GopSize => encoder == null ? 0 : encoder.GopSize;

        /// <summary>
        /// Null in pass-through mode, since no encoder exists then.
        /// </summary>
        public byte[]? EncoderExtraData => encoder?.CodecExtraData;

        /// <summary>
        /// Режим выполнения кодирования видеокадров - блокирующий (true) или асинхронный (false)
        /// </summary>
        public bool IsEncodingBlockEnabled { get; set; }

        /// <summary>
        /// Текущий timestamp
        /// </summary>
        public long CurrentTimestamp => timestamp;

        /// <summary>
        /// Эталонная длительность кадра, автоматически определяется по частоте кадров выходного (или входного) потока
        /// </summary>
        public int ReferenceFrameDuration { get; private set; }

        /// <summary>
        /// Режим изменения длительности кадра - шаг кратен <see cref="ReferenceFrameDuration"/>
        /// </summary>
        public bool IsReducedToReferenceDurationEnabled { get; set; }

        /// <summary>
        /// Передавать на выход кодера пустые кадры (не декодировать и не кодировать)
        /// </summary>
        public bool TransmitEmptyFrames { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pipeParameters">Параметры для инициализации конвейера</param>
        public PrepareVideoPipe(PrepareVideoPipeParameters pipeParameters)
        {
            // Transcoding is needed when forced, when codec or resolution differ, or when both
            // bitrates are known (positive) and differ; otherwise no coders are created and frames
            // pass through. ReInit applies the same test.
            this.pipeParameters = pipeParameters;
            if (pipeParameters.isForcedTranscode
                || pipeParameters.inStreamFormat != pipeParameters.outStreamFormat
                || pipeParameters.inResolution != pipeParameters.outResolution
                || ((pipeParameters.inStreamInfo.VideoBitrate > 0) && (pipeParameters.outStreamInfo.VideoBitrate > 0) && (pipeParameters.inStreamInfo.VideoBitrate != pipeParameters.outStreamInfo.VideoBitrate)))
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat(Messages.Log_VideoDecoderCreated, pipeParameters.PipeName, Environment.NewLine,
                            pipeParameters.inStreamFormat, pipeParameters.inResolution.Representation);
                    // Decodes to YUV420P, the same pixel format the encoder below is given.
                    decoder = new VideoDecoder57(pipeParameters.inStreamFormat, pipeParameters.inResolution.Width, pipeParameters.inResolution.Height,
                        AudioVideoFormats.CommonPixelFormat.YUV420P,
                        pipeParameters.inStreamInfo.VideoCodecExtraData);
                    // When sizes differ the decoder scales its output to the output resolution, so
                    // the encoder receives frames at its own size.
                    isResolutionResized = pipeParameters.inResolution != pipeParameters.outResolution;
                    if (isResolutionResized)
                        decoder.InitSwsScale(pipeParameters.outResolution.Width, pipeParameters.outResolution.Height);
                }
                catch (Exception exception)
                {
                    // The caller never receives an instance when the constructor throws, so
                    // cleanup runs here before the exception is wrapped.
                    base.Dispose();
                    throw new PrepareVideoPipeInitException(exception);
                }
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat(Messages.Log_VideoEncoderCreated, pipeParameters.PipeName, Environment.NewLine,
                            pipeParameters.outStreamFormat, pipeParameters.outResolution.Representation, pipeParameters.outFramerate,
                            pipeParameters.gopGroupSize, pipeParameters.outStreamInfo.VideoBitrate);
                    encoder = new VideoEncoder57(pipeParameters.outStreamFormat, pipeParameters.outResolution, (int)pipeParameters.outFramerate,
                       pipeParameters.gopGroupSize, pipeParameters.isCodecGlobalHeaderUsed, (int)pipeParameters.outStreamInfo.VideoBitrate,
                        AudioVideoFormats.CommonPixelFormat.YUV420P);
                }
                catch (Exception exception)
                {
                    base.Dispose();
                    throw new PrepareVideoPipeInitException(exception);
                }
            }
            // Output fps wins and input fps is the fallback; e.g. 25 fps gives 90000 / 25 = 3600
            // ticks. A rate below 1 truncates to 0 and leaves ReferenceFrameDuration at 0, which
            // disables the reduction step and makes the non-increasing fallback use 90 ticks.
            float fps = pipeParameters.outStreamInfo.Fps;
            if (fps == 0)
                fps = pipeParameters.inStreamInfo.Fps;
            if((int)fps > 0)
                ReferenceFrameDuration = CLOCK_RATE_DEFAULT / (int)fps;
        }

        /// <summary>
        /// Checks IsDisposed before and again inside the lock so a concurrent dispose in between is
        /// noticed; resetting the decoder also re-arms the wait for the first key frame.
        /// </summary>
        public void Reset()
        {
            if (IsDisposed)
                return;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;
                if (decoder != null)
                {
                    decoder.Reset();
                    isFirstKeyFrameProcessed = false;
                }
                encoder?.Reset();
            }
        }

        /// <summary>
        /// Copies the managed frame into the reusable unmanaged buffer and processes it from there;
        /// the pointer overload re-enters the same lock, which Monitor allows on one thread. Here
        /// encodeAttemptMaxNumber comes last, but before frameTime in the other overloads.
        /// </summary>
        public unsafe bool PrepareFrame(byte[] inFrame, int inFrameLength, bool inIskeyFrame,
            Nullable<DateTime> frameTime = default, bool isRepeat = false,
            int encodeAttemptMaxNumber = 1)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;
                //кадр копируется в свой буфер: без перекодирования OutFramePtr указывает на него, а массив после возврата не закреплён
                if (inFrameLength > inFrameMaxLength)
                {
                    Marshal.FreeHGlobal(inFramePtr);
                    inFramePtr = Marshal.AllocHGlobal(inFrameLength);
                    inFrameMaxLength = inFrameLength;
                }
                // A zero length skips the copy; the pointer overload then gets either a null
                // buffer (nothing allocated yet), which clears the output and returns false, or
                // the existing buffer with length 0, which its length checks then handle.
                if (inFrameLength > 0)
                    Marshal.Copy(inFrame, 0, inFramePtr, inFrameLength);
                return PrepareFrame((byte*)inFramePtr, inFrameLength, inIskeyFrame,
                    encodeAttemptMaxNumber, frameTime, isRepeat);
            }
        }

        /// <summary>
        /// Uses the caller's memory without a copy; in pass-through mode OutFramePtr will alias
        /// that memory, so it must outlive any use of the output.
        /// </summary>
        public unsafe bool PrepareFrame(IntPtr inFramePtr, int inFrameLength, bool inIskeyFrame,
            int encodeAttemptMaxNumber = 1,
            Nullable<DateTime> frameTime = null, bool isRepeat = false)
        {
            return PrepareFrame((byte*)inFramePtr, inFrameLength, inIskeyFrame, encodeAttemptMaxNumber,
                frameTime, isRepeat);
        }

        /// <summary>
        /// Подготовить видеокадр для дальнейшей передачи
        /// </summary>
        /// <param name="frameData">Указатель на первый байт кадра</param>
        /// <param name="frameDataLength">Длина данных кадра в байтах (для чтения при обработке)</param>
        /// <param name="inIskeyFrame">Признак ключевого кадра</param>
        /// <param name="frameTime">Время кадра (если не задано, используется текущее время)</param>
        /// <param name="isRepeat">Признак повтора кадра - временная метка не изменяется</param>
        /// <param name="encodeAttemptMaxNumber">Количество попыток подготовки кадра для передачи (при ошибках пробует сбросить или пересоздать кодировщик)</param>
        /// <returns>Результат операции - успех/неудача</returns>
        public unsafe bool PrepareFrame(byte* frameData, int frameDataLength, bool inIskeyFrame,
            int encodeAttemptMaxNumber = 1,
            Nullable<DateTime> frameTime = default, bool isRepeat = false)
        {
            // All work, including the encoder swap on errors, runs under the dispose lock, so
            // Reset and ReInit can't change the coders mid-frame.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;
                // Results go into locals first and are published together under syncObject at the
                // end; a null frameData therefore yields an empty output and false.
                var result = false;
                var outframeKey = false;
                var outFrameLength = 0;
                nint outFramePtr = IntPtr.Zero;
                if (frameData != null)
                {
                    try
                    {
                        if (decoder != null)
                        {
                            // Frames at or under StreamStatistic.MinimumVideoFrameSizeLimit bypass
                            // the coders when TransmitEmptyFrames is set; otherwise every frame
                            // goes to the decoder, and a zero-length one is rejected just below.
                            if (frameDataLength > StreamStatistic.MinimumVideoFrameSizeLimit || TransmitEmptyFrames == false)
                            {
                                // Clears the published output right away because this return skips
                                // the publishing step at the end.
                                if (frameDataLength == 0)
                                {
                                    log.WarnFormat(Messages.Log_ZeroFrameLength, pipeParameters.PipeName);
                                    lock (syncObject)
                                    {
                                        this.outFramePtr = IntPtr.Zero;
                                        this.outFrameLength = 0;
                                        this.outFrameKey = false;
                                    }
                                    return false;
                                }
                                if (encoder != null)
                                {
                                    // A key frame that yields no picture is fed once more with the
                                    // same data; non-key frames get a single try.
                                    var frame = decoder.DecodeToAVFrame(frameData, frameDataLength, inIskeyFrame);
                                    if (frame == null && inIskeyFrame)
                                    {
                                        frame = decoder.DecodeToAVFrame(frameData, frameDataLength, inIskeyFrame);
                                    }
                                    if (frame != null)
                                    {
                                        // Only ever set here; Reset and ReInit clear it.
                                        isFirstKeyFrameProcessed |= inIskeyFrame;
                                        Exception? encodeException = null;
                                        int encodeAttemptIndex = 0;
                                        // Attempts run from 1 to encodeAttemptMaxNumber and stop
                                        // on the first non-zero output or on an exception the
                                        // error handler hands back. With a maximum of 3, attempts
                                        // 1 and 2 reset the encoder on error, and attempt 3 first
                                        // recreates it (once, while the counter is 0) and then
                                        // encodes.
                                        while (encodeException == null && ++encodeAttemptIndex <= encodeAttemptMaxNumber)
                                        {
                                            // The last of several attempts recreates the encoder
                                            // beforehand, but only if no recreation happened since
                                            // the last successful reset; otherwise it gives up
                                            // without encoding.
                                            if (encodeAttemptIndex == encodeAttemptMaxNumber && encodeAttemptMaxNumber > 1)
                                            {
                                                if (coderRecreatingByErrorCounter > 0)
                                                    break;
                                                encodeException = RecreateCoderByError();
                                                if (encodeException != null)
                                                    break;
                                            }
                                            // A wait that times out after one second skips this
                                            // attempt without encoding and moves on to the next
                                            // one.
                                            if (IsEncodingBlockEnabled == false || encodingLock.WaitOne(1000, false))
                                            {
                                                try
                                                {
                                                    // A zero pointer without an exception lets the loop
                                                    // encode the same frame again on the next attempt.
                                                    outFramePtr = encoder.EncodeAVFrame(frame, out outFrameLength, out outframeKey);
                                                    if (outFramePtr != IntPtr.Zero)
                                                        break;
                                                }
                                                catch (System.Threading.ThreadAbortException)
                                                {
                                                    return false;
                                                }
                                                catch (Exception exception)
                                                {
                                                    // Gets null to keep looping after a reset, or an
                                                    // exception that ends the loop and is thrown below;
                                                    // with a single allowed attempt the handler rethrows
                                                    // directly instead.
                                                    encodeException = ProcessExceptionByEncode(exception, encodeAttemptIndex, encodeAttemptMaxNumber);
                                                }
                                                finally
                                                {
                                                    // Signals the shared event again so the next waiting
                                                    // pipe can encode, whatever the outcome of this
                                                    // attempt.
                                                    if (IsEncodingBlockEnabled)
                                                        encodingLock.Set();
                                                }
                                            }
                                        }
                                        // Thrown inside the try, so the outer catch wraps it in
                                        // PrepareVideoPipeException.
                                        if (encodeException != null)
                                            throw encodeException;
                                        if (outFramePtr == IntPtr.Zero)
                                        {
                                            if (log.IsDebugEnabled)
                                                log.WarnFormat(Messages.Log_EncodedVideoFrameMissing, pipeParameters.PipeName);
                                        }
                                    }
                                    else
                                    {
                                        if (log.IsDebugEnabled && isFirstKeyFrameProcessed)
                                            log.WarnFormat(Messages.Log_DecodedVideoFrameMissing, pipeParameters.PipeName);
                                    }
                                    // Success means the encoder produced data; a frame that didn't
                                    // decode or encode returns false, and the empty output is
                                    // still published.
                                    result = outFramePtr != IntPtr.Zero;
                                }
                            }
                            else
                            {
                                outFramePtr = (nint)frameData;  //не копируем лишний раз на реплике, так как далее будет копирование
                                outFrameLength = frameDataLength;
                                outframeKey = inIskeyFrame;
                                result = true;
                            }
                        }
                        else
                        {
                            // Pass-through: without coders the output is the input itself, key
                            // flag included.
                            outFramePtr = (nint)frameData;  //не копируем лишний раз на реплике, так как далее будет копирование
                            outFrameLength = frameDataLength;
                            outframeKey = inIskeyFrame;
                            result = true;
                        }
                    }
                    catch (System.Threading.ThreadAbortException exception)
                    {
                        throw exception;
                    }
                    catch (Exception exception)
                    {
                        // Every other failure, including decoder errors and encode errors that
                        // ended the retries, surfaces as PrepareVideoPipeException; the published
                        // output keeps its previous values since the publishing step is skipped.
                        throw new PrepareVideoPipeException(exception);
                    }
                }
                lock (syncObject)
                {
                    this.outFramePtr = outFramePtr;
                    this.outFrameLength = outFrameLength;
                    this.outFrameKey = outframeKey;
                }
                // Timestamps advance only for frames that produced output and are not repeats; a
                // repeat keeps both the timestamp and the reference time.
                if (result && isRepeat == false)
                {
                    // A frameTime that is null or DateTime.MinValue falls back to the current
                    // local time.
                    DateTime prepareTime = (frameTime == null || frameTime == DateTime.MinValue) ? DateTime.Now : frameTime.Value;
                    if (previousPrepareTime != DateTime.MinValue)
                    {
                        // 90 ticks per millisecond matches the 90 kHz clock: a 40 ms gap adds
                        // 3600.
                        long deltaTimestamp = (long)((prepareTime - previousPrepareTime).TotalMilliseconds * 90d);
                        if (IsReducedToReferenceDurationEnabled && ReferenceFrameDuration > 0)
                        {
                            // Snaps the gap to a whole number of reference durations, at least 1,
                            // and folds anything under 5 into a single duration. With 3600 ticks,
                            // 7300 gives 2 and becomes 3600, while 18000 gives 5 and stays 18000,
                            // so gaps up to about 4.5 frame durations collapse to one.
                            int durationMultiplier = Math.Max((int)Math.Round(deltaTimestamp / (double)ReferenceFrameDuration, 0), 1);
                            //Сглаживаем стандартные интервалы 40, 80, 120...
                            if (durationMultiplier < 5)
                                durationMultiplier = 1;
                            deltaTimestamp = ReferenceFrameDuration * durationMultiplier;
                        }
                        // Keeps timestamps strictly increasing when the clock goes back or two
                        // frames share a time: the step becomes one reference duration, or 90
                        // ticks (1 ms) when there is none.
                        if (deltaTimestamp <= 0)
                        {
                            long fixedDelta = deltaTimestamp;
                            deltaTimestamp = ReferenceFrameDuration > 0 ? ReferenceFrameDuration : 90;
                            if (log.IsWarnEnabled)
                                log.WarnFormat(Messages.Log_TimestampsIncreasingFailure, pipeParameters.PipeName,
                                    prepareTime.ToString("HH:mm:ss.fff"), previousPrepareTime.ToString("HH:mm:ss.fff"),
                                    fixedDelta, deltaTimestamp);
                        }
                        timestamp += deltaTimestamp;
                    }
                    previousPrepareTime = prepareTime;
                    previousTimestamp = timestamp;
                }
                return result;
            }
        }

        /// <summary>
        /// Выполняет обработку исключения по результатам кодирования кадра в кодеке <see cref="encoder"/>
        /// и вычисляет следующую операцию - перевыпуск последней ошибки или продолжение/остановка попыток кодирования
        /// </summary>
        private Exception? ProcessExceptionByEncode(Exception exception, int attemptIndex, int attemptMaxNumber)
        {
            // Three outcomes by attempt number: before the last attempt, reset the encoder and
            // return null to try again, or return the reset's own exception to stop. At the last
            // of several attempts, return the original error, or recreate the encoder if none was
            // recreated yet. With a single attempt, rethrow the original error.
            Exception? result = null;
            if (attemptIndex < attemptMaxNumber)
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.ErrorFormat(Messages.Log_VideoEncoderResetByError,
                            exception.InnerException != null ? exception.InnerException.Message : exception.Message,
                            pipeParameters.PipeName);
                    encoder.Reset();
                    // A working reset allows one more recreation for later failures.
                    coderRecreatingByErrorCounter = 0;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    result = exc;
                }
            }
            else if (attemptMaxNumber > 1 && attemptIndex == attemptMaxNumber)
            {
                result = coderRecreatingByErrorCounter > 0 ? exception : RecreateCoderByError(exception);
            }
            else
                throw exception;
            return result;
        }

        /// <summary>
        /// Выполняет пересоздание кодера по ошибке кодирования
        /// </summary>
        private Exception? RecreateCoderByError(Exception? exception = null)
        {
            Exception? result = null;
            // Runs at most once until the counter is cleared; the counter is raised before
            // disposing, so a failed dispose or construction still counts as that one recreation.
            if (coderRecreatingByErrorCounter == 0)
            {
                coderRecreatingByErrorCounter++;
                if (log.IsDebugEnabled)
                    log.ErrorFormat(Messages.Log_VideoEncoderRecreateByError, exception == null ? "" :
                        exception.InnerException != null ? exception.InnerException.Message : exception.Message,
                        pipeParameters.PipeName);
                try
                {
                    // A dispose failure returns at once, and the finally leaves encoder null with
                    // no replacement; later frames then produce no output until ReInit builds a
                    // new encoder.
                    encoder.Dispose();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    return exc;
                }
                finally
                {
                    encoder = null!;
                }
                try
                {
                    // Built from the same parameters as before; a failure leaves encoder null and
                    // is returned to stop the attempt loop.
                    encoder = new VideoEncoder57(pipeParameters.outStreamFormat, pipeParameters.outResolution, (int)pipeParameters.outFramerate,
                       pipeParameters.gopGroupSize, pipeParameters.isCodecGlobalHeaderUsed, (int)pipeParameters.outStreamInfo.VideoBitrate,
                        AudioVideoFormats.CommonPixelFormat.YUV420P);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    result = exc;
                }
            }
            return result;
        }

        /// <summary>
        /// Переинициализировать конвейер
        /// </summary>
        /// <param name="newPipeParameters">Новые параметры для конвейера</param>
        public void ReInit(PrepareVideoPipeParameters newPipeParameters)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;
                // Same transcoding test as the constructor, applied to the new parameters.
                if (newPipeParameters.isForcedTranscode
                    || newPipeParameters.inStreamFormat != newPipeParameters.outStreamFormat
                    || newPipeParameters.inResolution != newPipeParameters.outResolution
                    || ((newPipeParameters.inStreamInfo.VideoBitrate > 0) && (newPipeParameters.outStreamInfo.VideoBitrate > 0) && (newPipeParameters.inStreamInfo.VideoBitrate != newPipeParameters.outStreamInfo.VideoBitrate)))
                {
                    //Проверяем, требуется ли пересоздать декодер
                    string decoderReinitReason = "";
                    if (pipeParameters.inStreamFormat != newPipeParameters.inStreamFormat)
                        decoderReinitReason += (string.IsNullOrEmpty(decoderReinitReason) ? "" : ", ")
                            + string.Format("{0}: {1} -> {2}", Messages.Codec, pipeParameters.inStreamFormat, newPipeParameters.inStreamFormat);
                    if (pipeParameters.inResolution != newPipeParameters.inResolution)
                        decoderReinitReason += (string.IsNullOrEmpty(decoderReinitReason) ? "" : ", ")
                            + string.Format("{0}: {1} -> {2}", Messages.Resolution, pipeParameters.inResolution.Representation,
                            newPipeParameters.inResolution.Representation);
                    // A changed output resolution also forces a new decoder, because scaling to
                    // that size is set up on the decoder.
                    if (string.IsNullOrEmpty(decoderReinitReason) == false || decoder == null || pipeParameters.outResolution != newPipeParameters.outResolution)
                    {
                        try
                        {
                            if (log.IsDebugEnabled)
                                log.DebugFormat(Messages.Log_VideoDecoderRecreated, pipeParameters.PipeName, decoderReinitReason);
                            // Nulled before construction so a failing constructor doesn't leave
                            // the disposed decoder in place.
                            decoder?.Dispose();
                            decoder = null!;
                            decoder = new VideoDecoder57(newPipeParameters.inStreamFormat, newPipeParameters.inResolution.Width,
                                newPipeParameters.inResolution.Height, false);
                            // Extra data is cloned so later changes to the stream info's array
                            // don't reach the decoder.
                            decoder.CodecExtraData = newPipeParameters.inStreamInfo.VideoCodecExtraData == null ?
                                null : (byte[])newPipeParameters.inStreamInfo.VideoCodecExtraData.Clone();
                            isFirstKeyFrameProcessed = false;
                            isResolutionResized = newPipeParameters.inResolution != newPipeParameters.outResolution;
                            if (isResolutionResized)
                                decoder.InitSwsScale(newPipeParameters.outResolution.Width, newPipeParameters.outResolution.Height);
                        }
                        catch (Exception exception)
                        {
                            // Leaves decoder null, the encoder untouched and pipeParameters
                            // unchanged, since the assignment at the end is never reached.
                            throw new PrepareVideoPipeInitException(exception);
                        }
                    }
                    else
                    {
                        if (log.IsDebugEnabled)
                            log.DebugFormat(Messages.Log_VideoDecoderNotRecreated, pipeParameters.PipeName);
                    }
                    //Проверяем, требуется ли пересоздать энкодер
                    string encoderReinitReason = "";
                    if (pipeParameters.outStreamFormat != newPipeParameters.outStreamFormat)
                        encoderReinitReason += (string.IsNullOrEmpty(encoderReinitReason) ? "" : ", ")
                            + string.Format("{0}: {1} -> {2}", Messages.Codec, pipeParameters.outStreamFormat, newPipeParameters.outStreamFormat);
                    if (pipeParameters.outResolution != newPipeParameters.outResolution)
                        encoderReinitReason += (string.IsNullOrEmpty(encoderReinitReason) ? "" : ", ")
                            + string.Format("{0}: {1} -> {2}", Messages.Resolution, pipeParameters.outResolution.Representation,
                            newPipeParameters.outResolution);
                    if (pipeParameters.gopGroupSize != newPipeParameters.gopGroupSize)
                        encoderReinitReason += (string.IsNullOrEmpty(encoderReinitReason) ? "" : ", ")
                            + string.Format("{0}: {1} -> {2}", Messages.GopGroupSize, pipeParameters.gopGroupSize, newPipeParameters.gopGroupSize);
                    // Bitrate or frame rate changes alone don't rebuild the encoder; only a change
                    // of codec, output resolution or GOP size does, or a missing encoder.
                    if (string.IsNullOrWhiteSpace(encoderReinitReason) == false || encoder == null)
                    {
                        try
                        {
                            if (log.IsDebugEnabled)
                            {
                                if (encoder == null)
                                    log.DebugFormat(Messages.Log_VideoEncoderCreated, newPipeParameters.PipeName, Environment.NewLine,
                                        newPipeParameters.outStreamFormat, newPipeParameters.outResolution.Representation,
                                       newPipeParameters.outFramerate, newPipeParameters.gopGroupSize, newPipeParameters.outStreamInfo.VideoBitrate);
                                else
                                    log.DebugFormat(Messages.Log_VideoEncoderRecreated, pipeParameters.PipeName, encoderReinitReason);
                            }
                            encoder?.Dispose();
                            encoder = new VideoEncoder57(newPipeParameters.outStreamFormat, newPipeParameters.outResolution, (int)newPipeParameters.outFramerate,
                                newPipeParameters.gopGroupSize, newPipeParameters.isCodecGlobalHeaderUsed, (int)newPipeParameters.outStreamInfo.VideoBitrate,
                                AudioVideoFormats.CommonPixelFormat.YUV420P);
                        }
                        catch (Exception exception)
                        {
                            // Cleanup runs before the wrapped exception leaves, and pipeParameters
                            // keep their old values.
                            base.Dispose();
                            throw new PrepareVideoPipeInitException(exception);
                        }
                    }
                    else
                    {
                        if (log.IsDebugEnabled)
                            log.DebugFormat(Messages.Log_VideoEncoderNotRecreated, pipeParameters.PipeName);
                    }
                }
                else if (decoder != null || encoder != null)
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat(Messages.Log_VideoFormatsMatch, pipeParameters.PipeName,
                            newPipeParameters.inStreamFormat, newPipeParameters.inResolution.Representation);
                    // No transcoding needed: both coders go away, and the finally blocks null them
                    // even when a Dispose throws, so later frames pass through.
                    if (decoder != null)
                        try
                        {
                            decoder.Dispose();
                        }
                        finally
                        {
                            decoder = null!;
                        }
                    if (encoder != null)
                        try
                        {
                            encoder.Dispose();
                        }
                        finally
                        {
                            encoder = null!;
                        }
                }
                // Stored last, so an exception above keeps the previous parameters, and the reason
                // checks above compared against the old values.
                pipeParameters = newPipeParameters;
            }
        }

        /// <summary>
        /// Errors from disposing the coders are published through ExceptionManager instead of
        /// thrown, and each coder is nulled either way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (decoder != null)
                {
                    try
                    {
                        decoder.Dispose();
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception exception)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                            new PrepareVideoPipeDisposeException("decoder", exception));
                    }
                    finally
                    {
                        decoder = null!;
                    }
                }
                if (encoder != null)
                {
                    try
                    {
                        encoder.Dispose();
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception exception)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                            new PrepareVideoPipeDisposeException("encoder", exception));
                    }
                    finally
                    {
                        encoder = null!;
                    }
                }
                // Only the input copy buffer is freed here; the output pointer refers to that
                // buffer, to caller memory or to memory returned by the encoder, and is not freed.
                Marshal.FreeHGlobal(inFramePtr);
                inFramePtr = IntPtr.Zero;
            }
        }
    }
}
