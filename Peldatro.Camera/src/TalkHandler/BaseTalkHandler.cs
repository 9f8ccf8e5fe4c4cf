/*
 * Moves audio from a frame provider to a camera device in the device's own format, and can pass
 * each frame to listeners. Start takes the device stream parameters and creates an internal
 * provider when none was set, using the factory or else a DirectSound one. It then opens the
 * device connection and subscribes to frames; Stop and Dispose undo this. Each frame is sent
 * straight to the device when its format and sample rate match, queued as PCM for a background
 * thread that encodes it in fixed chunks, or decoded first. Device sends are chained on one task
 * so they go out in order, and the dispose token ends the encoding thread.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.Camera.TalkHandler
{
    public class BaseTalkHandler : CheckDisposable, ITalkHandler
    {
        #region Log

        private ILog _log;

        /// <summary>
        /// The logger is made on first use for the runtime type, so a derived handler logs under
        /// its own name.
        /// </summary>
        protected ILog log { get { return _log ?? (_log = LogManager.GetLogger(GetType())); } }

        #endregion Log

        /// <summary>
        /// Guards audioEncoder between the encoding thread, which builds and uses it, and Start or
        /// Dispose, which release it.
        /// </summary>
        protected readonly object audioEncoderLockObject = new object();
        /// <summary>
        /// Guards audioDecoder while a frame is decoded and while the decoder is replaced or
        /// released.
        /// </summary>
        protected readonly object audioDecoderLockObject = new object();
        /// <summary>
        /// Used only to start the encoding thread once.
        /// </summary>
        protected readonly object processRawAudioThreadLockObject = new object();

        /// <summary>
        /// Never null after construction; its ip goes into log messages and wrapped exceptions.
        /// </summary>
        protected readonly ConString conString = null;

        /// <summary>
        /// Set by Start from the stream info; every provided frame's format and sample rate are
        /// compared with it, and the encoder and internal provider are built from it.
        /// </summary>
        protected AudioVideoStreamParameters outputParameters = default(AudioVideoStreamParameters);
        protected AudioVideoStreamParameters inputParameters = default(AudioVideoStreamParameters);

        protected IAudioEncoder audioEncoder = null;
        protected IAudioDecoder audioDecoder = null;

        protected int deviceFrameLength = 0;

        /// <summary>
        /// Made on the first enqueue; holds PCM bytes waiting to be cut into chunks for the
        /// encoder.
        /// </summary>
        protected UnmanagedByteQueue rawAudioQueue = null;
        /// <summary>
        /// Set after every write to the queue to wake the encoding thread; because it resets
        /// itself, several writes before a wake count as one, which works because the thread drains
        /// every whole chunk on each wake.
        /// </summary>
        protected AutoResetEvent rawAudioEqueuedSignal = new AutoResetEvent(false);
        /// <summary>
        /// Created once, on the first enqueue, and left running until the dispose token is
        /// cancelled.
        /// </summary>
        protected Thread processRawAudioThread = null;

        /// <summary>
        /// True when the provider came from SetFrameProvider; such a provider is only unsubscribed
        /// here and never disposed, so its caller keeps ownership.
        /// </summary>
        protected bool externalFrameProvider = false;

        private readonly object onRawFrameReceivedExceptionHandlerLockObject = new object();
        private readonly object sendFrameToDeviceExceptionHandlerLockObject = new object();
        private readonly object sendOnAsyncErrorExceptionHandlerLockObject = new object();
        private readonly object sendFrameToDeviceTaskLockObject = new object();
        /// <summary>
        /// Tail of the chain of pending device sends; it starts completed so the first send runs at
        /// once.
        /// </summary>
        private Task sendFrameToDeviceTask = Task.CompletedTask;

        /// <summary>
        /// Each of these handlers is created on first need and receives the failures of listeners,
        /// device sends or AsyncError listeners; a success calls Reset on it.
        /// </summary>
        protected SameTypeExceptionHandler onRawFrameReceivedExceptionHandler = null;
        protected SameTypeExceptionHandler sendFrameToDeviceExceptionHandler = null;
        protected SameTypeExceptionHandler sendOnAsyncErrorExceptionHandler = null;

        /// <summary>
        /// Cancelled in Dispose; its token's wait handle ends the encoding thread's wait.
        /// </summary>
        private CancellationTokenSource disposeTokenSource = new CancellationTokenSource();
        protected CancellationToken disposeCancelToken;

        #region Public members

        /// <summary>
        /// Returns the buffer size.
        /// </summary>
        public int BufferSize { get; protected set; }

        /// <summary>
        /// Returns the number of the buffer fill levels.
        /// </summary>
        public int BufferNotifyPositions { get; protected set; }

        /// <summary>
        /// Returns the frame provider.
        /// </summary>
        public IFrameProvider FrameProvider
        {
            get { return frameProvider; }
            private set { frameProvider = value; }
        }

        /// <summary>
        /// Returns the frame provider factory.
        /// </summary>
        public IFrameProviderFactory FrameProviderFactory
        {
            get { return frameProviderFactory; }
            private set { frameProviderFactory = value; }
        }

        /// <summary>
        /// Returns value indicating whether is handles sound usage.
        /// </summary>
        public bool Started { get; protected set; }

        /// <summary>
        /// Event raised as asynchronous error raised in the thread.
        /// </summary>
        public event EventHandler<TalkHandlerErrorEventArgs> AsyncError = null;

        /// <summary>
        /// Raised with a copy of each frame's audio; IsRaw is true when the bytes are the
        /// provider's PCM as given and false when they came out of the decoder.
        /// </summary>
        public event EventHandler<TalkHandlerFrameEventArgs> RawFrameReceived = null;

        protected IFrameProvider frameProvider = null;
        protected IFrameProviderFactory frameProviderFactory = null;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="conString">The connection string.</param>
        /// <param name="bufferSize">The buffer size.</param>
        /// <param name="bufferNotifyPositions">The number of the buffer fill levels.</param>
        public BaseTalkHandler(ConString conString, int bufferSize = 2048, int bufferNotifyPositions = 8)
        {
            disposeCancelToken = disposeTokenSource.Token;

            // Null is rejected; BufferSize and BufferNotifyPositions are stored unchecked and only
            // passed on when a provider is created.
            if (conString == null)
                throw new ArgumentNullException("conString");

            this.conString = conString;
            BufferSize = bufferSize;
            BufferNotifyPositions = bufferNotifyPositions;
        }

        /// <summary>
        /// Sets the frame provider.
        /// </summary>
        /// <param name="provider">The frame provider.</param>
        public virtual void SetFrameProvider(IFrameProvider provider)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

                // The current provider is released first: an internal one is disposed, while an
                // external one only loses the subscription.
                DisposeFrameProvider();

                frameProvider = provider;

                // Removing before adding keeps exactly one subscription if the same provider is
                // set again; frames arriving before Start are ignored because Started is still
                // false.
                frameProvider.FrameProvided -= Provider_FrameProvided;
                frameProvider.FrameProvided += Provider_FrameProvided;

                externalFrameProvider = true;
            }
        }

        /// <summary>
        /// Sets the frame provider factory.
        /// </summary>
        /// <param name="factory">The frame provider factory.</param>
        public void SetFrameProviderFactory(IFrameProviderFactory factory)
        {
            lock (InternalDisposeLockObject)
            {
                // The factory is used only when Start finds no provider, so it does not affect a
                // provider already in place.
                frameProviderFactory = factory;
            }
        }

        /// <summary>
        /// Starts audio handling.
        /// </summary>
        public virtual void Start(StreamInfo streamInfo)
        {
            #region Check arguments

            if (streamInfo == null)
                throw new ArgumentNullException("streamInfo");

            if (streamInfo.AudioFormat == StreamFormat.NONE)
                throw new ArgumentInvalidException("AudioFormat");

            #endregion Check arguments

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

                // A second Start while running does nothing, even with different stream info.
                if (Started)
                    return;

                outputParameters = streamInfo.GetStreamParameters();
                deviceFrameLength = streamInfo.AudioFrameLength;

                #region Encoding

                // An encoder left from an earlier run is kept only if its target format and sample
                // rate match the new output parameters; otherwise it is released and the encoding
                // thread builds a new one on its next wake.
                if (audioEncoder != null)
                    if (audioEncoder.DstFormat != outputParameters.audioFormat || audioEncoder.SampleRate != outputParameters.audioSamplesPerSec)
                        DisposeAudioEncoder();

                #endregion Encoding

                #region Internal frame provider creating

                // Stop leaves the provider reference null, so an external provider must be set
                // again before Start or an internal one is created here.
                if (frameProvider == null)
                {
                    frameProvider = CreateInternalProvider();
                    externalFrameProvider = false;
                }

                #endregion Internal frame provider creating

                try
                {
                    #region Device connection

                    OpenDeviceConnection();

                    #endregion Device connection
                }
                catch
                {
                    // If the connection cannot be opened, the provider is released and the
                    // exception rethrown, leaving Started false.
                    DisposeFrameProvider();

                    throw;
                }

                // Started is set before subscribing, so the first frame is not dropped by the
                // Started check in Provider_FrameProvided.
                Started = true;

                #region SubscribeToEvents

                frameProvider.FrameProvided -= Provider_FrameProvided;
                frameProvider.FrameProvided += Provider_FrameProvided;

                #endregion SubscribeToEvents
            }
        }

        /// <summary>
        /// Stops audio handling.
        /// </summary>
        public virtual void Stop()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (!Started)
                    return;

                DisposeFrameProvider();
                CloseDeviceConnection();

                Started = false;
            }
        }

        #endregion Public members

        /// <summary>
        /// Creates the internal frame provider.
        /// </summary>
        /// <returns>The internal frame provider.</returns>
        protected virtual IFrameProvider CreateInternalProvider()
        {
            // The provider is asked for audio in the device's output parameters, with BufferSize
            // as its preferred frame length; without a factory a DirectSound provider with no
            // preferred device is used.
            if (frameProviderFactory != null)
                return frameProviderFactory.CreateFrameProvider(outputParameters, BufferSize, BufferNotifyPositions);
            else
                return new DirectSoundFrameProviderFactory().CreateFrameProvider(outputParameters, BufferSize, BufferNotifyPositions);
        }

        /// <summary>
        /// Calls when the next frame is given by frame provider.
        /// Processes the frame and pushes it to Camera.
        /// </summary>
        /// <param name="sender">The frame provider.</param>
        /// <param name="e">The frame arguments (buffer presentation, length and the parameters of the presentation).</param>
        protected virtual void Provider_FrameProvided(object sender, FrameProvidedArgs e)
        {
            // This throws back into the provider's event call when frames still arrive after
            // disposal.
            if (IsDisposed)
                throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

            if (!Started)
                return;

            // A frame with neither a buffer nor a pointer, or with a length of zero or less, is
            // dropped.
            if ((e.FrameBuffer == null && e.FrameBufferPtr == IntPtr.Zero) ||
                e.FrameLength <= 0)
                return;

            lock (InternalDisposeLockObject)
            {
                // Rechecked under the lock because disposal may have happened after the first
                // check.
                if (IsDisposed)
                    throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);

                // Three routes: a frame in the device's format and sample rate is sent as
                // provided, and listeners get it directly if it is PCM or a decoded copy if not;
                // PCM in another format or rate is queued for the encoding thread and passed to
                // listeners directly; anything else is decoded. Example: the device wants PCM at
                // 8000 Hz and a PCM frame at 16000 Hz arrives, so the second route queues it.
                if (e.Parameters.audioFormat == outputParameters.audioFormat &&
    e.Parameters.audioSamplesPerSec == outputParameters.audioSamplesPerSec)
                {
                    SendFrameToDevice(e);

                    if (RawFrameReceived != null)
                        if (e.Parameters.audioFormat == StreamFormat.PCM)
                            OnRawFrameReceived(e);
                        else
                            DecodeAndProcessProvidedFrame(e);
                }
                else if (e.Parameters.audioFormat == StreamFormat.PCM)
                {
                    EnqueueProvidedFrameToRawAudioQueue(e);

                    if (RawFrameReceived != null)
                        OnRawFrameReceived(e);
                }
                else
                    DecodeAndProcessProvidedFrame(e);
            }
        }

        /// <summary>
        /// Decodes and processes provided data.
        /// </summary>
        /// <param name="e">The arguments of data provided.</param>
        protected virtual void DecodeAndProcessProvidedFrame(FrameProvidedArgs e)
        {
            lock (audioDecoderLockObject)
            {
                // The decoder is reused while the source format and sample rate stay the same; a
                // change releases it, and a new one is built from the frame's parameters.
                if (audioDecoder != null)
                    if (audioDecoder.SrcFormat != e.Parameters.audioFormat || audioDecoder.SampleRate != e.Parameters.audioSamplesPerSec)
                        DisposeAudioDecoder();

                if (audioDecoder == null)
                {
                    audioDecoder = CodecFactory.CreateAudioDecoder(new AudioDecoderParams(e.Parameters));
                    // Logging is wrapped so that a failure to format the message does not stop
                    // decoding.
                    try
                    {
                        log.DebugFormat(LogMessages.Log_TalkCreateDecoder, conString.ip,
                            e.Parameters.audioFormat, e.Parameters.WaveFormat.nSamplesPerSec, e.Parameters.WaveFormat.wBitsPerSample, e.Parameters.audioBitrate);
                    }
                    catch { }
                }

                IntPtr decodedFrame = IntPtr.Zero;
                int decodedFrameLength = 0;

                // The pointer is used when it is set; otherwise the managed buffer with its offset
                // is used.
                if (e.FrameBufferPtr != IntPtr.Zero)
                    decodedFrame = audioDecoder.DecodeFrame(e.FrameBufferPtr, e.FrameLength, out decodedFrameLength);
                else
                    decodedFrame = audioDecoder.DecodeFrame(e.FrameBuffer, e.FrameLength, out decodedFrameLength, e.FrameOffset);

                // Empty decoder output is skipped. A PCM device gets the decoded bytes directly;
                // for any other device format, the PCM is queued for re-encoding when the frame's
                // format or rate differs from the device's.
                if (decodedFrame != IntPtr.Zero && decodedFrameLength > 0)
                {
                    // A frame already in the device's format was sent as provided; it is decoded only for RawFrameReceived.
                    if (outputParameters.audioFormat == StreamFormat.PCM)
                        SendFrameToDevice(decodedFrame, decodedFrameLength);
                    else if (e.Parameters.audioFormat != outputParameters.audioFormat || e.Parameters.audioSamplesPerSec != outputParameters.audioSamplesPerSec)
                        EnqueueProvidedFrameToRawAudioQueue(new FrameProvidedArgs(decodedFrame, decodedFrameLength, default(AudioVideoStreamParameters)));

                    // Listeners get the decoded bytes with IsRaw false, including when the frame
                    // itself was already sent to the device as provided.
                    OnRawFrameReceived(decodedFrame, decodedFrameLength, false);
                }
            }
        }

        /// <summary>
        /// Sends provided frame to device.
        /// </summary>
        /// <param name="e">The arguments of data provided.</param>
        private void SendFrameToDevice(FrameProvidedArgs e)
        {
            if (e.FrameBufferPtr != IntPtr.Zero)
                SendFrameToDevice(e.FrameBufferPtr, e.FrameLength);
            else if (e.FrameBuffer != null)
                InnerSendFrameToDevice(e.FrameBuffer, e.FrameLength, e.FrameOffset);
        }

        /// <summary>
        /// Sends provided frame to device.
        /// </summary>
        /// <param name="dataPtr">The data pointer.</param>
        /// <param name="dataLength">The data length.</param>
        private void SendFrameToDevice(IntPtr dataPtr, int dataLength)
        {
            // The bytes are copied into a managed array so that the deferred send on the task
            // chain does not read the unmanaged memory after this call returns.
            if (dataPtr != IntPtr.Zero && dataLength > 0)
            {
                byte[] dataBuffer = new byte[dataLength];
                Marshal.Copy(dataPtr, dataBuffer, 0, dataLength);
                InnerSendFrameToDevice(dataBuffer, dataLength, 0);
            }
        }

        /// <summary>
        /// Sends provided frame to device.
        /// </summary>
        /// <param name="dataBuffer">The data buffer.</param>
        /// <param name="dataLength">The data length.</param>
        /// <param name="dataOffset">The data offset.</param>
        private void InnerSendFrameToDevice(byte[] dataBuffer, int dataLength, int dataOffset)
        {
            // Once disposed, no new sends are chained.
            if (IsDisposed)
                return;

            // Each send waits for the one before it, so the frames reach the device one at a time and in order.
            lock (sendFrameToDeviceTaskLockObject)
            {
                // Each continuation runs whatever the previous send's outcome, because its
                // exceptions are caught inside; it is scheduled on the thread pool.
                sendFrameToDeviceTask = sendFrameToDeviceTask.ContinueWith(previous =>
                {
                    CreateSendFrameToDeviceExceptionHandler();

                    // Sends chained before disposal are skipped once their turn comes.
                    if (IsDisposed)
                        return;

                    // Thread aborts and cancellations are swallowed without being recorded; other
                    // failures go to the handler and the chain continues.
                    try
                    {
                        SendSoundToDevice(dataBuffer, dataLength, dataOffset);
                        sendFrameToDeviceExceptionHandler?.Reset();
                    }
                    catch (ThreadAbortException) { }
                    catch (OperationCanceledException) { }
                    catch (Exception exc)
                    {
                        sendFrameToDeviceExceptionHandler?.HandleException(exc);
                    }
                }, TaskScheduler.Default);
            }
        }

        private void CreateSendFrameToDeviceExceptionHandler()
        {
            // Double-checked creation: the unlocked check skips the lock once the handler exists,
            // and the locked check stops two threads from each creating one.
            if (IsDisposed || sendFrameToDeviceExceptionHandler != null)
                return;

            lock (sendFrameToDeviceExceptionHandlerLockObject)
            {
                if (sendFrameToDeviceExceptionHandler != null)
                    return;

                // The handler gets a factory that wraps a failure in
                // TalkSendFrameToDeviceException with the device ip, and a formatter for a log
                // message with the failure text and a count of same-type failures.
                sendFrameToDeviceExceptionHandler = new SameTypeExceptionHandler(exception =>
                new TalkSendFrameToDeviceException(conString.ip, exception),
                (exceptionMessage, sameTypeExceptionTotal) =>
                string.Format(LogMessages.Log_SendFrameToDeviceErrorsSequenceFixed, conString.ip, exceptionMessage, sameTypeExceptionTotal));
            }
        }

        /// <summary>
        /// Opens device connection.
        /// </summary>
        protected virtual void OpenDeviceConnection() { }

        /// <summary>
        /// Sends sound to device (broadcast).
        /// </summary>
        /// <param name="content">The sound data buffer.</param>
        /// <param name="length">The sound data length.</param>
        /// <param name="offset">The sound data offset.</param>
        protected virtual void SendSoundToDevice(byte[] content, int length, int offset = 0) { }

        /// <summary>
        /// Closes device connection.
        /// </summary>
        protected virtual void CloseDeviceConnection() { }

        /// <summary>
        /// Enqueues data into the raw audio queue.
        /// When the queue length would be bigger than the certain value, the old data would be dequeued.
        /// </summary>
        /// <param name="e">The sound arguments.</param>
        private void EnqueueProvidedFrameToRawAudioQueue(FrameProvidedArgs e)
        {
            // Frames without data are ignored, as in Provider_FrameProvided.
            if (e.FrameLength <= 0 ||
                (e.FrameBufferPtr == IntPtr.Zero && e.FrameBuffer == null))
                return;

            // The queue is created on first use.
            if (rawAudioQueue == null)
                rawAudioQueue = new UnmanagedByteQueue(10);

            if (e.FrameBufferPtr != IntPtr.Zero)
                rawAudioQueue.Write(e.FrameBufferPtr, e.FrameLength);
            else
                rawAudioQueue.Write(e.FrameBuffer, e.FrameLength, e.FrameOffset);

            // Double-checked, so only one encoding thread is ever started.
            if (processRawAudioThread == null)
            {
                lock (processRawAudioThreadLockObject)
                {
                    if (processRawAudioThread == null)
                    {
                        // A background thread does not keep the process alive; it runs with the
                        // application culture.
                        processRawAudioThread = new Thread(ProcessRawAudioQueue)
                        {
                            IsBackground = true,
                            CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                            CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture
                        };

                        processRawAudioThread.Start();
                    }
                }
            }

            // Signalled after the write, so the woken thread finds the new bytes.
            rawAudioEqueuedSignal?.Set();
        }

        /// <summary>
        /// Calls the RawFrameReceived event raise.
        /// </summary>
        /// <param name="e">The source frame parameters.</param>
        private void OnRawFrameReceived(FrameProvidedArgs e)
        {
            // The pointer is preferred over the buffer; frames reported through this path are
            // marked IsRaw true.
            if (e.FrameBufferPtr != IntPtr.Zero)
                OnRawFrameReceived(e.FrameBufferPtr, e.FrameLength, true);
            else if (e.FrameBuffer != null)
                OnRawFrameReceived(e.FrameBuffer, e.FrameLength, e.FrameOffset, true);
        }

        /// <summary>
        /// Calls the RawFrameReceived event raise.
        /// </summary>
        /// <param name="dataBuffer">The data buffer.</param>
        /// <param name="dataLength">The data length.</param>
        private void OnRawFrameReceived(byte[] dataBuffer, int dataLength, int dataOffset, bool isRaw)
        {
            if (RawFrameReceived != null && dataBuffer != null && dataLength > 0)
            {
                // Listeners get their own copy of the dataLength bytes from dataOffset, so they
                // can keep it after the source buffer is reused.
                byte[] frame = new byte[dataLength];
                Buffer.BlockCopy(dataBuffer, dataOffset, frame, 0, dataLength);
                OnRawFrameReceived(new TalkHandlerFrameEventArgs(frame, isRaw));
            }
        }

        /// <summary>
        /// Calls the RawFrameReceived event raise.
        /// </summary>
        /// <param name="dataPtr">The data buffer.</param>
        /// <param name="dataLength">The data length.</param>
        private void OnRawFrameReceived(IntPtr dataPtr, int dataLength, bool isRaw)
        {
            if (RawFrameReceived != null && dataPtr != IntPtr.Zero && dataLength > 0)
            {
                byte[] dataBuffer = new byte[dataLength];
                Marshal.Copy(dataPtr, dataBuffer, 0, dataLength);
                OnRawFrameReceived(new TalkHandlerFrameEventArgs(dataBuffer, isRaw));
            }
        }

        /// <summary>
        /// Calls the RawFrameReceived event raise.
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected virtual void OnRawFrameReceived(TalkHandlerFrameEventArgs args)
        {
            // A cheap check before locking, repeated under the lock.
            if (IsDisposed)
                return;

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                // Listeners run while InternalDisposeLockObject is held, so Start, Stop and
                // further frames wait until they return.
                var handler = RawFrameReceived;
                if (handler != null)
                {
                    CreateOnRawFrameReceivedExceptionHandler();

                    try
                    {
                        handler(this, args);
                        onRawFrameReceivedExceptionHandler?.Reset();
                    }
                    catch (ThreadAbortException) { }
                    catch (OperationCanceledException) { }
                    catch (Exception exc)
                    {
                        // A listener's exception is recorded and not passed back to the caller.
                        onRawFrameReceivedExceptionHandler?.HandleException(exc);
                    }
                }
            }
        }

        private void CreateOnRawFrameReceivedExceptionHandler()
        {
            if (IsDisposed || onRawFrameReceivedExceptionHandler != null)
                return;

            lock (onRawFrameReceivedExceptionHandlerLockObject)
            {
                if (onRawFrameReceivedExceptionHandler != null)
                    return;

                onRawFrameReceivedExceptionHandler = new SameTypeExceptionHandler(exception =>
                new TalkRawFrameReceivedException(conString.ip, exception),
                (exceptionMessage, sameTypeExceptionTotal) =>
                string.Format(LogMessages.Log_RawFrameReceivedErrorsSequenceFixed, conString.ip, exceptionMessage, sameTypeExceptionTotal));
            }
        }

        /// <summary>
        /// Processes the raw audio queue.
        /// </summary>
        protected virtual void ProcessRawAudioQueue()
        {
            // rawFrameMaxLength starts at 0, so the first encoder creation allocates the chunk
            // buffer.
            int encodedFrameLength = default(int), rawFrameMaxLength = 0;
            IntPtr rawFramePtr = IntPtr.Zero;

            // This handler belongs to the thread alone and is reset when the thread ends.
            var exceptionHandler = new SameTypeExceptionHandler(exception =>
                new TalkProcessRawAudioQueueException(conString.ip, exception),
                (exceptionMessage, sameTypeExceptionTotal) =>
                string.Format(LogMessages.Log_ProcessRawAudioQueueErrorsSequenceFixed, conString.ip, exceptionMessage, sameTypeExceptionTotal));

            try
            {
                // Index 0 means new queued data; index 1 means the handler is being disposed.
                WaitHandle[] waitHandles = new WaitHandle[] { rawAudioEqueuedSignal, disposeCancelToken.WaitHandle };
                int processingFrameLength = 0;

                while (!IsDisposed)
                {
                    try
                    {
                        // When both are set, WaitAny reports index 0; the cancellation check under
                        // the lock then throws, the auto-reset signal is already consumed, and the
                        // next loop check or wait ends the loop.
                        if (WaitHandle.WaitAny(waitHandles) == 1)
                            break;

                        lock (audioEncoderLockObject)
                        {
                            disposeCancelToken.ThrowIfCancellationRequested();

                            // The encoder is built on this thread from the current output
                            // parameters, which also sets the chunk length; after Start releases a
                            // mismatched encoder, the next wake makes a new one.
                            if (audioEncoder == null)
                                CreateAudioEncoder(ref processingFrameLength, ref rawFramePtr, ref rawFrameMaxLength);

                            // Only whole chunks are encoded and a remainder waits for more data;
                            // with 2500 queued bytes and chunks of 1000, two chunks are encoded
                            // and 500 bytes stay queued.
                            while (rawAudioQueue.Length >= processingFrameLength)
                            {
                                // A short read skips encoding for that pass.
                                if (rawAudioQueue.Read(rawFramePtr, processingFrameLength) == processingFrameLength)
                                {
                                    IntPtr encodedFrame = audioEncoder.EncodeFrame(rawFramePtr, processingFrameLength, out encodedFrameLength);
                                    if (encodedFrame != IntPtr.Zero && encodedFrameLength > 0)
                                        SendFrameToDevice(encodedFrame, encodedFrameLength);

                                    exceptionHandler?.Reset();
                                }
                                disposeCancelToken.ThrowIfCancellationRequested();
                            }
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (OperationCanceledException) { }
                    catch (Exception exc)
                    {
                        // A failure in one pass goes to AsyncError listeners and to the local
                        // handler, and the thread goes back to waiting.
                        OnAsyncError(exc);
                        exceptionHandler?.HandleException(exc);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (OperationCanceledException) { }
            catch (Exception exc)
            {
                // Errors outside the loop are published with the device ip, and the thread ends.
                try
                {
                    ExceptionManager.Publish(new TalkProcessRawAudioQueueException(conString.ip, exc));
                }
                catch { }
            }
            finally
            {
                // The chunk buffer from AllocHGlobal is freed however the thread ends.
                if (rawFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(rawFramePtr);
                    }
                    catch { }
                    finally
                    {
                        rawFramePtr = IntPtr.Zero;
                    }
                }
                exceptionHandler?.Reset();
            }
        }

        /// <summary>
        /// Returns the processing frame length.
        /// </summary>
        /// <returns>The processing frame length.</returns>
        protected virtual int GetProcessingFrameLength()
        {
            // The chunk size in bytes for encoding; an override that returns 1 or less falls back
            // to 1000.
            return 1000;
        }

        private void CreateAudioEncoder(
            ref int processingFrameLength,
            ref IntPtr rawFramePtr, ref int rawFrameMaxLength)
        {
            if (IsDisposed)
                return;

            audioEncoder = CodecFactory.CreateAudioEncoder(new AudioEncoderParams(outputParameters));

            processingFrameLength = GetProcessingFrameLength();
            if (processingFrameLength <= 1)
                processingFrameLength = 1000;

            // The buffer is 32 bytes longer than a chunk and is only reallocated when too small;
            // with the default chunk of 1000 it holds 1032 bytes and is kept when the encoder is
            // rebuilt with the same chunk length.
            if (rawFrameMaxLength < processingFrameLength + 32)
            {
                if (rawFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(rawFramePtr);
                    }
                    catch { }
                }

                rawFrameMaxLength = processingFrameLength + 32;
                rawFramePtr = Marshal.AllocHGlobal(rawFrameMaxLength);
            }

            try
            {
                // Logging is wrapped so that a formatting failure does not stop encoder creation.
                log.DebugFormat(LogMessages.Log_TalkCreateEncoder, conString.ip,
                    outputParameters.audioFormat, outputParameters.WaveFormat.nSamplesPerSec, outputParameters.WaveFormat.wBitsPerSample,
                    outputParameters.audioBitrate, processingFrameLength);
            }
            catch { }
        }

        /// <summary>
        /// Calls the AsyncError event raise.
        /// </summary>
        /// <param name="asyncException">The thrown exception.</param>
        protected virtual void OnAsyncError(Exception asyncException)
        {
            // This follows the OnRawFrameReceived pattern; the encoding thread calls it only after
            // leaving the encoder lock, because the lock is released before the catch block runs.
            if (IsDisposed)
                return;

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                var handler = AsyncError;
                if (handler != null)
                {
                    CreateSendOnAsyncErrorExceptionHandler();

                    try
                    {
                        handler(this, new TalkHandlerErrorEventArgs(asyncException));
                        sendOnAsyncErrorExceptionHandler?.Reset();
                    }
                    catch (ThreadAbortException) { }
                    catch (OperationCanceledException) { }
                    catch (Exception exc)
                    {
                        sendOnAsyncErrorExceptionHandler?.HandleException(exc);
                    }
                }
            }
        }

        private void CreateSendOnAsyncErrorExceptionHandler()
        {
            if (IsDisposed || sendOnAsyncErrorExceptionHandler != null)
                return;

            lock (sendOnAsyncErrorExceptionHandlerLockObject)
            {
                if (sendOnAsyncErrorExceptionHandler != null)
                    return;

                sendOnAsyncErrorExceptionHandler = new SameTypeExceptionHandler(exception =>
                new TalkAsyncErrorException(conString.ip, exception),
                (exceptionMessage, sameTypeExceptionTotal) =>
                string.Format(LogMessages.Log_AsyncErrorsSequenceFixed, conString.ip, exceptionMessage, sameTypeExceptionTotal));
            }
        }

        /// <summary>
        /// The reference is cleared even if Dispose throws, and that exception is swallowed.
        /// </summary>
        private void DisposeAudioDecoder()
        {
            lock (audioDecoderLockObject)
            {
                if (audioDecoder != null)
                {
                    try
                    {
                        audioDecoder.Dispose();
                    }
                    catch { }
                    finally
                    {
                        audioDecoder = null;
                    }
                }
            }
        }

        private void DisposeAudioEncoder()
        {
            lock (audioEncoderLockObject)
            {
                if (audioEncoder != null)
                {
                    try
                    {
                        audioEncoder.Dispose();
                    }
                    catch { }
                    finally
                    {
                        audioEncoder = null;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the codec helpers, an exception from the provider's Dispose is not swallowed,
        /// though the reference is still cleared.
        /// </summary>
        private void DisposeFrameProvider()
        {
            if (frameProvider != null)
            {
                try
                {
                    frameProvider.FrameProvided -= Provider_FrameProvided;

                    if (!externalFrameProvider)
                        frameProvider.Dispose();
                }
                finally
                {
                    frameProvider = null;
                }
            }
        }

        #region CheckDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Started is cleared first so that frames still arriving are ignored by
                // Provider_FrameProvided.
                Started = false;

                // Cancelling wakes the encoding thread through the token's wait handle.
                disposeTokenSource?.Cancel();

                DisposeFrameProvider();
                CloseDeviceConnection();

                #region Raw audio queue Disposing

                if (rawAudioQueue != null)
                {
                    try
                    {
                        rawAudioQueue.Dispose();
                    }
                    catch { }
                    finally
                    {
                        rawAudioQueue = null;
                    }
                }

                #endregion Raw audio queue Disposing

                DisposeAudioDecoder();
                DisposeAudioEncoder();

                onRawFrameReceivedExceptionHandler?.Reset();
                sendFrameToDeviceExceptionHandler?.Reset();
                sendOnAsyncErrorExceptionHandler?.Reset();

                disposeTokenSource?.Dispose();
            }

            // These lines also run when disposing is false, so the handlers and the token source
            // are dropped on that path too.
            onRawFrameReceivedExceptionHandler = null;
            sendFrameToDeviceExceptionHandler = null;
            sendOnAsyncErrorExceptionHandler = null;

            disposeTokenSource = null;
        }

        #endregion CheckDisposable Members
    }
}
