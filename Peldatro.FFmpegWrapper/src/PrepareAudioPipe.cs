/*
 * Runs each incoming audio frame through up to three optional native stages (decode, resample,
 * encode) and collects the result in one of two alternating EncodedFramesBuffer instances. Which
 * stages exist depends on the input and output format, sample rate and channel count. ReInit
 * builds or keeps each stage by comparing the new parameters with the current PipeParameters, so
 * PipeParameters changes only after all three stages are set up. PrepareFrame fills the buffer
 * that is not currently published and, on success, publishes it through EncodedFrames; PCM left
 * over between calls waits in an unmanaged queue until a whole encoder frame is available.
 * CurrentTimestamp then advances a 90 kHz RTP clock by one encoder frame per read.
 */
using System;
using System.Threading;

using log4net;
using System.Reflection;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// ReInit and PrepareFrame both run under InternalDisposeLockObject and return early once
    /// IsDisposed is set.
    /// </summary>
    public class PrepareAudioPipe : CheckDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IAudioDecoder decoder;
        private IAudioResampler resampler;
        private IAudioEncoder encoder;

        /// <summary>
        /// Unmanaged staging block handed to the encoder. encoderInDataLength is its usable size.
        /// It only grows, and it is reallocated with 32 spare bytes when a larger encoder frame is
        /// needed.
        /// </summary>
        private IntPtr encoderInBufferPtr = IntPtr.Zero;
        private int encoderInDataLength = 0;
        /// <summary>
        /// Holds decoded or resampled PCM between calls so that input chunks of any size are cut
        /// into exact encoder frames; the remainder carries over to the next PrepareFrame.
        /// </summary>
        private VideoSource.UnmanagedByteQueue encoderInAudioQueue = new VideoSource.UnmanagedByteQueue(0);

        /// <summary>
        /// Set after the first error-driven decoder rebuild in DecodeFrame and never cleared, so
        /// that rebuild happens at most once per pipe.
        /// </summary>
        private bool isDecoderErrorRecreated;

        /// <summary>
        /// Timestamp accumulator used by CurrentTimestamp; den equal to zero marks it as not
        /// started, and ReInit resets it that way.
        /// </summary>
        private FFmpeg57.AVFrac fractionalNumber = new FFmpeg57.AVFrac();

        public PrepareAudioPipeParameters PipeParameters { get; private set;}
        
        public int EncoderBitsPerSample { get; private set; }
        
        public byte[] EncoderExtraData {
            get {
                return encoder?.CodecExtraData;
            }
        }
        public int EncodedFrameDuration { get; private set; }

        public StreamFormat InputStreamFormat {
            get {
                return this.PipeParameters.inStreamFormat;
            }
        }
        public StreamFormat OutputStreamFormat {
            get {
                return this.PipeParameters.outStreamFormat;
            }
        }

        public int EncoderSamplesPerFrame { get; private set; }
        /// <summary>
        /// Each read advances the clock by one encoder frame, so read it exactly once per frame
        /// sent. Returns long.MinValue without an encoder or with a frame size of 0 or 1.
        /// </summary>
        public long CurrentTimestamp {
            get {
                long retVal = long.MinValue;
                if (encoder != null && EncoderSamplesPerFrame > 1) {
                    // Starting num at half of den rounds each step to the nearest tick instead of
                    // truncating. With 8000 Hz and 160 samples, num = 4000 + 14,400,000 gives val
                    // = 1800 with remainder 4000, so reads give 1800, 3600 and so on; the first
                    // read is one frame, not zero.
                    if (fractionalNumber.den == 0) {
                        fractionalNumber.den = PipeParameters.outSamplesPerSec;
                        fractionalNumber.num = fractionalNumber.den / 2;
                        fractionalNumber.val = 0;
                    }

                    // The remainder carries over so fractional ticks are not lost. At 44100 Hz and
                    // 1024 samples each step is about 2089.8 ticks; reads give 2090 and then 4180,
                    // with remainders 13,050 and 4,050.
                    fractionalNumber.num += 90000 * EncoderSamplesPerFrame;
                    fractionalNumber.val += fractionalNumber.num / fractionalNumber.den;
                    fractionalNumber.num = fractionalNumber.num % fractionalNumber.den;

                    retVal = fractionalNumber.val;
                }

                return retVal;
            }
        }

        private readonly object encodedBufferCountingLock = new object();
        /// <summary>
        /// -1 means no published buffer; 0 or 1 is the index that PrepareFrame last filled
        /// successfully. It is written under encodedBufferCountingLock.
        /// </summary>
        private int readyEncodedFramesBufferNumber = -1;
        /// <summary>
        /// Returns the buffer from the last successful PrepareFrame, which stays intact while the
        /// next call fills the other buffer. Returns null after a failure, after a reinit or before
        /// any frame.
        /// </summary>
        public EncodedFramesBuffer EncodedFrames {
            get {
                if (readyEncodedFramesBufferNumber != -1)
                    return encodedFramesBuffers[readyEncodedFramesBufferNumber];

                return null;
            }
        }

        /// <summary>
        /// Fixed slot length for each encoded frame in the buffers; zero or less lets each frame
        /// keep its own length. Setting it updates both buffers at once.
        /// </summary>
        public int RequiredFrameLength {
            get {
                return requiredFrameLength;
            }
            set {
                requiredFrameLength = value;
                if (encodedFramesBuffers != null) {
                    for (int i = 0; i < encodedFramesBuffers.Length; i++) {
                        encodedFramesBuffers[i].RequiredFrameLength = requiredFrameLength;
                    }
                }
            }
        }

        /// <summary>
        /// True only for the PrepareFrame call in which the encoder first returned no output; later
        /// empty results are logged instead.
        /// </summary>
        public bool FirstСodingPhenomenonDetected { get; private set; }

        /// <summary>
        /// True when the last PrepareFrame call fed at least one whole frame to the encoder,
        /// whatever the encoder returned.
        /// </summary>
        public bool EncodingDone { get; private set; }

        private EncodedFramesBuffer[] encodedFramesBuffers;
        private int requiredFrameLength;

        /// <summary>
        /// Never reset, even by ReInit, so the first empty encoder output is reported once per
        /// pipe.
        /// </summary>
        private bool firstEncodingDone;

        public static long createdPrepareAudioPipeCounter = 0;
        public static long disposedPrepareAudioPipeCounter = 0;

        /// <summary>
        /// A failure inside ReInit disposes whatever stages were already built before the exception
        /// leaves the constructor.
        /// </summary>
        public PrepareAudioPipe(PrepareAudioPipeParameters pipeParameters) {
            try {
                ReInit(pipeParameters);
            }
            catch (PrepareAudioPipeInitException) {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Stages are compared with the current PipeParameters, so the order decoder, resampler,
        /// encoder and the assignment of PipeParameters after them matter: assigning earlier would
        /// make every comparison see no change. Any failure is wrapped in
        /// PrepareAudioPipeInitException and may leave some stages rebuilt and others old.
        /// </summary>
        public void ReInit(PrepareAudioPipeParameters newPipeParameters) {
            lock (InternalDisposeLockObject) {
                if (IsDisposed) return;

                string pipeParamsMsg = PipeParameters?.ToLongString();
                string newPipeParamsMsg = newPipeParameters?.ToLongString();

                if (String.IsNullOrEmpty(pipeParamsMsg)) {
                    pipeParamsMsg = "---";
                }
                if (String.IsNullOrEmpty(newPipeParamsMsg)) {
                    newPipeParamsMsg = "---";
                }
                log.DebugFormat(Messages.Log_AudioPipeBeginReinit, newPipeParameters.PipeName, pipeParamsMsg, newPipeParamsMsg);

                try {
                    IAudioEncoder previousEncoder = encoder;
                    InitDecoder(newPipeParameters);
                    InitResampler(newPipeParameters);
                    InitEncoder(newPipeParameters);

                    //контекст конвейера
                    PipeParameters = newPipeParameters;

                    // The two buffers are made on the first init and again whenever the encoder
                    // changes; otherwise later reinits reuse them along with their grown Content.
                    if (encodedFramesBuffers == null || !ReferenceEquals(previousEncoder, encoder)) {
                        encodedFramesBuffers = new EncodedFramesBuffer[2] { 
                            new EncodedFramesBuffer(encoder) { RequiredFrameLength = requiredFrameLength },
                            new EncodedFramesBuffer(encoder) { RequiredFrameLength = requiredFrameLength }
                        };
                    }

                    // Restarts the RTP clock, drops any published buffer and any queued PCM, so
                    // data made under the old parameters is not used with the new ones.
                    this.fractionalNumber.den = 0;

                    readyEncodedFramesBufferNumber = -1;

                    encoderInAudioQueue.Dispose();
                    encoderInAudioQueue = new VideoSource.UnmanagedByteQueue(0);

                    log.DebugFormat(Messages.Log_AudioPipeEndReinit, newPipeParameters.PipeName);
                }
                catch (Exception ex) {
                    throw new PrepareAudioPipeInitException(ex);
                }
            }
        }
        /// <summary>
        /// Pins the array only for this call. A null or empty array pins to a null pointer, so the
        /// call returns false. inFrameLength is not checked against the array length.
        /// </summary>
        public unsafe bool PrepareFrame(Byte[] inFrame, int inFrameLength) {
            fixed (byte* data = inFrame) {
                return PrepareFrame((IntPtr)data, inFrameLength);
            }
        }
        public bool PrepareFrame(IntPtr inFramePtr, int inFrameLength) {
            // Cleared before validation so a rejected call never reports encoding.
            EncodingDone = false;

            if (inFramePtr == IntPtr.Zero || inFrameLength <= 0)
                return false;

            lock (InternalDisposeLockObject) {
                if (IsDisposed) return false;

                bool frameCanBeUsed = false;
                FirstСodingPhenomenonDetected = false;

                // Writes into the buffer that is not published: ready 0 gives 1, while ready 1 or
                // -1 gives 0. A reader of EncodedFrames therefore keeps the previous frames while
                // this call runs.
                int encodedFramesBufferNumber = (readyEncodedFramesBufferNumber != -1 && readyEncodedFramesBufferNumber == 0) ? 1 : 0;
                // Clear only resets the frame count; Content keeps its bytes and size.
                encodedFramesBuffers[encodedFramesBufferNumber].Clear();
                try {
                    int decodedFrameLength = 0;
                    IntPtr decodedFramePtr = IntPtr.Zero;

                    if (decoder != null) {
                        // Two DecodeFrame calls, each with its own retries, so one frame can reach
                        // the decoder up to four times.
                        for (int i = 0; !frameCanBeUsed && i < 2; i++) {
                            decodedFramePtr = DecodeFrame(inFramePtr, inFrameLength, out decodedFrameLength);
                            frameCanBeUsed = decodedFramePtr != IntPtr.Zero && decodedFrameLength > 0;
                        }
                        if (!frameCanBeUsed && log.IsDebugEnabled)
                            log.ErrorFormat(Messages.Log_DecodedAudioFrameMissing, this.PipeParameters.PipeName);
                    }
                    else {
                        // No decoder means the input is PCM or is passed on in its own format, so
                        // it goes to the next stage unchanged.
                        decodedFramePtr = inFramePtr;
                        decodedFrameLength = inFrameLength;
                        frameCanBeUsed = true;
                    }

                    // Length in the input format, used for the frame duration.
                    int durationFrameLength = decodedFrameLength;
                    if (resampler != null && frameCanBeUsed) {
                        // The output pointer and length replace the decoded ones. The resampler
                        // works S16 to S16, so only rate and channel count change.
                        decodedFramePtr = resampler.ResampleFrame(decodedFramePtr, decodedFrameLength, out decodedFrameLength);
                        frameCanBeUsed = decodedFramePtr != IntPtr.Zero && decodedFrameLength > 0;
                        if (!frameCanBeUsed && log.IsDebugEnabled)
                            log.ErrorFormat(Messages.Log_EncodedAudioFrameMissing, this.PipeParameters.PipeName);
                    }

                    if (encoder != null && frameCanBeUsed) {
                        // Everything first goes through the queue, so a short chunk waits for the
                        // next call and a long one yields several encoder frames.
                        encoderInAudioQueue.Write(decodedFramePtr, decodedFrameLength);

                        // A frame size of 0 or 1 from the encoder is replaced by the sample count
                        // of the first chunk: 640 bytes of 16-bit mono give 640*8/(16*1) = 320
                        // samples.
                        if (EncoderSamplesPerFrame <= 1) {
                            EncoderSamplesPerFrame = decodedFrameLength * 8 / (EncoderBitsPerSample * encoder.Channels);
                        }

                        // Bytes per encoder frame: 1024 samples of 16-bit stereo give 1024*16/8*2
                        // = 4096. For M_JPEG a fixed 2048 bytes is used.
                        int neededFrameSize = (encoder.DstFormat == StreamFormat.MJPEG) ? 2048 :
                                              (EncoderSamplesPerFrame * EncoderBitsPerSample / 8 * encoder.Channels);

                        // Drains only whole frames. If the queue holds less than one, the loop
                        // does not run, frameCanBeUsed keeps its earlier value, and an empty
                        // buffer can be published with EncodingDone false.
                        while (neededFrameSize <= encoderInAudioQueue.Length) {
                            EncodingDone = true;
                            // The staging block only grows, and 32 spare bytes are added past the
                            // frame.
                            if (encoderInDataLength < neededFrameSize) {
                                encoderInDataLength = neededFrameSize;
                                if (encoderInBufferPtr != IntPtr.Zero) {
                                    System.Runtime.InteropServices.Marshal.FreeHGlobal(encoderInBufferPtr);
                                }
                                encoderInBufferPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(encoderInDataLength + 32);
                            }

                            int readed = encoderInAudioQueue.Read(encoderInBufferPtr, neededFrameSize);

                            decodedFramePtr = encoder.EncodeFrame(encoderInBufferPtr, readed, out decodedFrameLength);
                            // frameCanBeUsed reflects only the last encode in the loop; after the
                            // loop it is set from the number of frames added.
                            frameCanBeUsed = decodedFramePtr != IntPtr.Zero && decodedFrameLength > 0;
                            if (frameCanBeUsed) {
                                encodedFramesBuffers[encodedFramesBufferNumber].AddFrame(decodedFramePtr, decodedFrameLength);
                            }
                            else if (!firstEncodingDone) {
                                FirstСodingPhenomenonDetected = true;
                                firstEncodingDone = true;
                            }
                            else {
                                if (log.IsDebugEnabled)
                                    log.ErrorFormat(Messages.Log_EncodedAudioFrameMissing, this.PipeParameters.PipeName);
                            }

                        }
                        if (EncodingDone) {
                            frameCanBeUsed = encodedFramesBuffers[encodedFramesBufferNumber].FramesCount > 0;
                        }
                    }

                    // Without an encoder, the PCM or pass-through data becomes a single frame.
                    if (encoder == null && frameCanBeUsed) {
                        encodedFramesBuffers[encodedFramesBufferNumber].AddFrame(decodedFramePtr, decodedFrameLength);
                        // GetFrameDuration returns the stored value once it is positive, so the
                        // duration computed from the first frame stays for later frames.
                        EncodedFrameDuration = GetFrameDuration(durationFrameLength);
                    }
                }
                catch (System.Threading.ThreadAbortException) {
                    throw;
                }
                catch (Exception ex) {
                    readyEncodedFramesBufferNumber = -1;
                    throw new PrepareAudioPipeException(ex);
                }

                // Publishing the index is the last step, so EncodedFrames points at a buffer only
                // after it is fully filled.
                lock (encodedBufferCountingLock) {
                    readyEncodedFramesBufferNumber = frameCanBeUsed ? encodedFramesBufferNumber : -1;
                }

                return frameCanBeUsed;
            }
        }

        /// <summary>
        /// Milliseconds of audio in a PCM chunk of the input format, unless a duration is already
        /// known. At 8000 Hz, 16 bits and 1 channel the rate is 16000 bytes per second, so 320
        /// bytes give 320*1000/16000 = 20 ms. Returns 0 without stream info or with a non-positive
        /// byte rate.
        /// </summary>
        public int GetFrameDuration(int inFrameLength) {
            if (EncodedFrameDuration > 0)
                return EncodedFrameDuration;

            if (this.PipeParameters != null && this.PipeParameters.inStreamInfo != null) {
                int frameLengthCalc = this.PipeParameters.inStreamInfo.AudioSamplesPerSec * this.PipeParameters.inStreamInfo.AudioBitsPerSample * this.PipeParameters.inStreamInfo.AudioChannels / 8;
                
                if (frameLengthCalc <= 0)
                    return 0;

                return inFrameLength * 1000 / frameLengthCalc;
            }

            return 0;
        }

        /// <summary>
        /// The attribute lets these catch blocks receive corrupted-state exceptions, such as access
        /// violations raised by native stage code, so one failing stage does not stop release of
        /// the others. Each failure is published rather than thrown, and the field is nulled in
        /// finally. Catching ThreadAbortException does not end the abort; the runtime raises it
        /// again after the block.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (decoder != null) {
                    try {
                        decoder.Dispose();
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch(Exception ex) {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                            new PrepareAudioPipeDisposeException("decoder", ex));
                    }
                    finally {
                        decoder = null;
                    }
                }

                if (encoder != null) {
                    try {
                        encoder.Dispose();
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch (Exception ex) {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                            new PrepareAudioPipeDisposeException("encoder", ex));
                    }
                    finally {
                        encoder = null;
                    }
                }

                if (resampler != null) {
                    try {
                        resampler.Dispose();
                    }
                    catch (System.Threading.ThreadAbortException) { }
                    catch (Exception ex) {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                            new PrepareAudioPipeDisposeException("resampler", ex));
                    }
                    finally {
                        resampler = null;
                    }
                }
            }

            // The unmanaged block is freed on both the dispose and finalizer paths; FreeHGlobal
            // with IntPtr.Zero does nothing.
            IntPtr encoderInBufferPtr = this.encoderInBufferPtr;
            try {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(encoderInBufferPtr);
            }
            catch (Exception ex) {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new PrepareAudioPipeDisposeException("encoderInBufferPtr", ex));
            }
            finally {
                this.encoderInBufferPtr = IntPtr.Zero;
            }

            // The queue is a managed object, so it is released only when disposing.
            if (disposing && encoderInAudioQueue != null) {
                try {
                    encoderInAudioQueue.Dispose();
                }
                catch (System.Threading.ThreadAbortException) { }
                catch (Exception ex) {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                        new PrepareAudioPipeDisposeException("encoderInAudioQueue", ex));
                }
                finally {
                    encoderInAudioQueue = null;
                }
            }

            this.encodedFramesBuffers = null;
        }
        /// <summary>
        /// Three outcomes are possible. If the parameters changed or no longer need decoding, the
        /// old decoder is dropped and the create check runs. If a decoder exists and still fits, it
        /// is kept. If none exists, the create check decides. Logs in the first two branches use
        /// the old PipeParameters.
        /// </summary>
        private void InitDecoder(PrepareAudioPipeParameters newPipeParams) {
            if (this.IsDecoderDisposeRequired(newPipeParams)) {
                decoder.Dispose();
                decoder = null;
                
                log.DebugFormat(Messages.Log_AudioDecoderDisposed, PipeParameters.PipeName, Enum.GetName(typeof(StreamFormat), PipeParameters.inStreamFormat));
            }
            else if (decoder != null) {
                log.DebugFormat(Messages.Log_AudioDecoderNotRecreated, PipeParameters.PipeName, Enum.GetName(typeof(StreamFormat), PipeParameters.inStreamFormat));
                return;
            }

            // The same non-PCM format in and out, at the same rate and channels, needs no decoder,
            // so frames pass through still encoded. A change of rate, channels or format needs
            // one.
            if (this.IsDecoderCreateRequired(newPipeParams)) {
                decoder = CodecFactory.CreateAudioDecoder(new AudioDecoderParams(newPipeParams));

                log.DebugFormat(Messages.Log_AudioDecoderCreated, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), newPipeParams.inStreamFormat));
            }
            else {
                log.DebugFormat(Messages.Log_AudioDecoderNotNeeded, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), newPipeParams.inStreamFormat));
            }
        }
        /// <summary>
        /// Any change in the four rate and channel values rebuilds the resampler; otherwise an
        /// existing one is kept.
        /// </summary>
        private void InitResampler(PrepareAudioPipeParameters newPipeParams) {
            if (IsResamplerDisposeRequired(newPipeParams)) {
                resampler.Dispose();
                resampler = null;

                log.DebugFormat(Messages.Log_AudioResamplerDisposed,
                    PipeParameters.PipeName, PipeParameters.inSamplesPerSec, PipeParameters.outSamplesPerSec, PipeParameters.inChannels, PipeParameters.outChannels
                 );
            }
            else if (resampler != null) { 
                log.DebugFormat(Messages.Log_AudioResamplerNotRecreated,
                    PipeParameters.PipeName, PipeParameters.inSamplesPerSec, PipeParameters.outSamplesPerSec, PipeParameters.inChannels, PipeParameters.outChannels
                );
                return;
            }

            if (IsResamplerCreateRequired(newPipeParams)) {
                resampler = CodecFactory.CreateAudioResampler(
                    new AudioResamplerParams(newPipeParams, CommonSampleFormat.AV_SAMPLE_FMT_S16, CommonSampleFormat.AV_SAMPLE_FMT_S16)
                );

                log.DebugFormat(Messages.Log_AudioResamplerCreated, 
                    newPipeParams.PipeName,  newPipeParams.inSamplesPerSec, newPipeParams.outSamplesPerSec, newPipeParams.inChannels, newPipeParams.outChannels
                );
            }
            else {
                log.DebugFormat(Messages.Log_AudioResamplerNotNeeded,
                    newPipeParams.PipeName, newPipeParams.inSamplesPerSec, newPipeParams.outSamplesPerSec, newPipeParams.inChannels, newPipeParams.outChannels
                );
            }
        }
        /// <summary>
        /// The encoder is dropped when the output format, channel count or rate changes, or when
        /// encoding is no longer needed; otherwise an existing one is kept.
        /// </summary>
        private void InitEncoder(PrepareAudioPipeParameters newPipeParams) {
            if (IsEncoderDisposeRequired(newPipeParams)) {
                encoder.Dispose();
                encoder = null;
                log.DebugFormat(Messages.Log_AudioEncoderDisposed, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), PipeParameters.outStreamFormat), PipeParameters.outChannels);
            }
            else if (encoder != null) {
                log.DebugFormat(Messages.Log_AudioEncoderNotRecreated, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), PipeParameters.outStreamFormat), PipeParameters.outChannels);
                return;
            }

            if (IsEncoderCreateRequired(newPipeParams)) {
                encoder = CodecFactory.CreateAudioEncoder(new AudioEncoderParams(newPipeParams));
                
                log.DebugFormat(Messages.Log_AudioEncoderCreated, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), newPipeParams.outStreamFormat), newPipeParams.outChannels);

                // Allocated at the current size, which is zero for the first encoder; PrepareFrame
                // grows it before first use.
                if (encoderInBufferPtr == IntPtr.Zero) {
                    encoderInBufferPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(encoderInDataLength);
                }

                // Bits per sample come from SampleSize in bytes for AudioEncoder57. Otherwise they
                // come from bitrate divided by rate times channels, for example 128000 / (8000 *
                // 1) = 16.
                AudioEncoder57 audioEncoder57 = this.encoder as AudioEncoder57;
                if (audioEncoder57 != null) {
                    EncoderBitsPerSample = (audioEncoder57.SampleSize * 8);
                }
                else {
                    EncoderBitsPerSample = encoder.Bitrate / (encoder.SampleRate * encoder.Channels);
                }

                EncoderSamplesPerFrame = encoder.FrameSize;

                // Duration is in whole milliseconds: 8000 Hz with 160 samples gives 50 frames per
                // second and 20 ms, and 44100 Hz with 1024 samples gives 43 and 23 ms. A frame
                // size of 0 divides by 1, which gives 0 ms for rates above 1000 Hz, and
                // GetFrameDuration then computes the duration. Fewer than one frame per second
                // gives 1.
                int framesPerSec = newPipeParams.outSamplesPerSec / (EncoderSamplesPerFrame > 0 ? EncoderSamplesPerFrame : 1);
                EncodedFrameDuration = framesPerSec > 0 ? (1000 / framesPerSec) : 1;
            }
            else {
                log.DebugFormat(Messages.Log_AudioEncoderNotNeeded, newPipeParams.PipeName, Enum.GetName(typeof(StreamFormat), newPipeParams.outStreamFormat), newPipeParams.outChannels);
            }
        }
        /// <summary>
        /// Decoding is needed only for non-PCM input that must change rate, channels or format.
        /// </summary>
        private bool IsDecoderCreateRequired(PrepareAudioPipeParameters pipeParams) {
            return pipeParams.inStreamFormat != StreamFormat.PCM && (IsResamplerCreateRequired(pipeParams) || pipeParams.inStreamFormat != pipeParams.outStreamFormat);
        }
        private bool IsResamplerCreateRequired(PrepareAudioPipeParameters pipeParams) {
            return pipeParams.inChannels != pipeParams.outChannels || pipeParams.inSamplesPerSec != pipeParams.outSamplesPerSec;
        }
        /// <summary>
        /// Encoding is needed only for non-PCM output that differs from the input in rate, channels
        /// or format.
        /// </summary>
        private bool IsEncoderCreateRequired(PrepareAudioPipeParameters pipeParams) {
            return pipeParams.outStreamFormat != StreamFormat.PCM && (IsResamplerCreateRequired(pipeParams) || pipeParams.inStreamFormat != pipeParams.outStreamFormat);
        }
        /// <summary>
        /// Rebuilds when the input format changes, and drops the decoder when the pipe becomes pure
        /// pass-through.
        /// </summary>
        private bool IsDecoderDisposeRequired(PrepareAudioPipeParameters newPipeParams) {
            return decoder != null && this.PipeParameters != null &&
                   (PipeParameters.inStreamFormat != newPipeParams.inStreamFormat || (!IsResamplerCreateRequired(newPipeParams) && !IsEncoderCreateRequired(newPipeParams)));
        }
        private bool IsResamplerDisposeRequired(PrepareAudioPipeParameters newPipeParams) {
            return resampler != null && this.PipeParameters != null && 
                   (PipeParameters.inChannels != newPipeParams.inChannels || PipeParameters.outChannels != newPipeParams.outChannels ||
                    PipeParameters.inSamplesPerSec != newPipeParams.inSamplesPerSec || PipeParameters.outSamplesPerSec != newPipeParams.outSamplesPerSec);
        }
        private bool IsEncoderDisposeRequired(PrepareAudioPipeParameters newPipeParams) {
            return encoder != null && this.PipeParameters != null && 
                   (PipeParameters.outStreamFormat != newPipeParams.outStreamFormat || PipeParameters.outChannels != newPipeParams.outChannels || PipeParameters.outSamplesPerSec != newPipeParams.outSamplesPerSec || !IsEncoderCreateRequired(newPipeParams));
        }
 
        /// <summary>
        /// Tries up to attemptCount decoder calls. On the first failure in the pipe's life, by
        /// exception or empty output, it disposes the decoder (ignoring errors there), builds a new
        /// one from the current PipeParameters and clears the remembered exception; the next
        /// attempt reuses the same input. An exception not cleared that way is rethrown after the
        /// loop. Otherwise the last pointer, possibly IntPtr.Zero, is returned.
        /// </summary>
        private IntPtr DecodeFrame(IntPtr inFramePtr, int inFrameLength, out int decodedFrameLength, int attemptCount = 2) {
            decodedFrameLength = 0;

            bool successDecoded = false;
            int attempt = 0;
            IntPtr decodedFramePtr = IntPtr.Zero;
            Exception exDecode = null;

            while (!successDecoded && attempt < attemptCount) {

                try {
                    decodedFramePtr = decoder.DecodeFrame(inFramePtr, inFrameLength, out decodedFrameLength);
                    successDecoded = (decodedFramePtr != IntPtr.Zero) && (decodedFrameLength > 0);
                }
                catch (System.Threading.ThreadAbortException) {
                    throw;
                }
                catch (Exception ex) {
                    exDecode = ex;
                }

                if (!successDecoded && !isDecoderErrorRecreated) {
                    isDecoderErrorRecreated = true;

                    if (log.IsDebugEnabled)
                        log.ErrorFormat(Messages.Log_AudioDecoderRecreateByError, PipeParameters.PipeName);

                    try {
                        decoder.Dispose();
                    } catch(System.Threading.ThreadAbortException) {
                        throw;
                    }
                    catch { }

                    decoder = CodecFactory.CreateAudioDecoder(new AudioDecoderParams(PipeParameters));
                    exDecode = null;
                }

                attempt++;
            }

            if (exDecode != null)
                throw exDecode;

            return decodedFramePtr;
        }

        /// <summary>
        /// Holds the encoded frames of one PrepareFrame call: the bytes are packed in Content, and
        /// Frames holds a table of start and length pairs kept as Int16.
        /// </summary>
        public class EncodedFramesBuffer {
            private IAudioEncoder encoder;

            public Byte[] Content { get; private set; } 
            public int FramesCount { get; private set; }
            public Int16[,] Frames { get; private set; }
            public int RequiredFrameLength { get; set; }

            public EncodedFramesBuffer(IAudioEncoder encoder) {
                this.encoder = encoder;
                this.FramesCount = 0;
                // Room for 30 frames per call; a 31st AddFrame throws IndexOutOfRangeException,
                // which PrepareFrame wraps.
                this.Frames = new Int16[30, 2];
            }
            
            public void AddFrame(IntPtr framePtr, int framelength) {
                // A frame longer than the required length is cut to that length, and an error is
                // logged.
                if (RequiredFrameLength > 0 && framelength > RequiredFrameLength) {
                    log.ErrorFormat(Messages.Log_InsufficientAudioFrameLength, framelength, RequiredFrameLength);
                    framelength = RequiredFrameLength;
                }

                // Each slot begins where the previous slot ends, using the slot length, not the
                // copied length.
                Int16 frameStartIdx = (Int16)(FramesCount > 0 ? (Frames[FramesCount - 1, 0] + Frames[FramesCount - 1, 1]) : 0);
                // Example: with a required length of 160, frames of 150 and 160 bytes give slots
                // at 0 and 160, each 160 long, and 320 bytes of Content.
                int frameLength = RequiredFrameLength > 0 ? RequiredFrameLength : framelength;
                int neededByteStorageLength = frameStartIdx + frameLength;

                // Content only grows and is reused after Clear, so bytes past the current frames
                // can be stale.
                if (Content == null) {
                    Content = new Byte[neededByteStorageLength];
                }
                else if (Content.Length < neededByteStorageLength) {
                    Byte[] largeContent = Content;
                    Array.Resize(ref largeContent, neededByteStorageLength);
                    Content = largeContent;
                }

                System.Runtime.InteropServices.Marshal.Copy(framePtr, Content, frameStartIdx, framelength);

                // The tail of a short frame is filled by the encoder, which is called with the
                // slot end and the index of the last copied byte; for the 150-byte frame above
                // that is (Content, 160, 149). Without an encoder, the tail keeps whatever Content
                // held.
                if (framelength < frameLength && this.encoder != null) {
                    encoder.FillEmptyFrame(this.Content, neededByteStorageLength, frameStartIdx + framelength - 1);
                }

                Frames[FramesCount, 0] = frameStartIdx;
                Frames[FramesCount, 1] = (Int16)frameLength;

                FramesCount++;
            }
            public void Clear() {
                FramesCount = 0;
            }
        }

    }
}
