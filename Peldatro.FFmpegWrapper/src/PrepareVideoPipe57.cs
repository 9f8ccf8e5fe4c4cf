/*
 * Turns incoming encoded video frames into outgoing ones. A frame either passes through unchanged
 * or is decoded and re-encoded, depending on whether input and output codec, resolution or bitrate
 * differ, or transcoding is forced. The constructor and ReInit make that choice by creating or
 * dropping the decoder and encoder. Each PrepareFrame call publishes pointer, length and key flag
 * of its result under syncObject, and advances a 90 kHz timestamp from frame times.
 * syncCodecObject serialises frame preparation, Reset, ReInit and disposal, so codecs are never
 * swapped or freed while a frame is in flight.
 */
using System;
using System.Linq;
using System.Threading;
using System.Text;
using System.Runtime.ExceptionServices;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.AudioVideoFormats;

using Peldatro.CameraStream;
using Peldatro.ApplicationEnviroment;


namespace Peldatro.FFmpegWrapper
{
	public class PrepareVideoPipe57 : IDisposable  
	{
		#region define fields
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Timestamp ticks per second; the frame duration is this divided by fps, e.g. 25 fps gives
		/// 3600 ticks.
		/// </summary>
		public const int CLOCK_RATE_DEFAULT = 90000;
		private PrepareVideoPipeParameters pipeParameters = null;
        public PrepareVideoPipeParameters PipeParameters { get { return pipeParameters; } }
        public FFmpeg57.AVCodecID InputCodecID { get { return pipeParameters.inStreamFormat.ToFFmpeg57CodecID(); } }
        public FFmpeg57.AVCodecID OutputCodecID { get { return pipeParameters.outStreamFormat.ToFFmpeg57CodecID(); } }
	
        /// <summary>
        /// Decoder and encoder are both null in pass-through mode. When transcoding, the
        /// constructor creates both; ReInit rebuilds either one on its own.
        /// </summary>
        private VideoDecoder57 decoder = null;
        private VideoEncoder57 encoder = null;
        

        public static long createdPrepareVideoPipeCounter = 0;
        public static long disposedPrepareVideoPipeCounter = 0;

        /// <summary>
        /// True when input and output resolutions differ; the decoder is then set up to scale its
        /// output to the output size.
        /// </summary>
        private bool isResolutionResized = false;
        /// <summary>
        /// Becomes true at the first decoded frame flagged as key. Until then a missing decoded
        /// picture is not logged. Cleared by Reset and whenever the decoder is rebuilt.
        /// </summary>
        private bool isFirstKeyFrameProcessed = false;

        /// <summary>
        /// Current capacity in bytes of inFramePtr; the buffer is only reallocated when a larger
        /// frame arrives.
        /// </summary>
        private int inFrameMaxLength = 0;

        /// <summary>
        /// Boxed flag read as (bool), set once by Dispose; PrepareFrame and Reset return early
        /// after that.
        /// </summary>
        private object isDisposed = false;
        /// <summary>
        /// syncObject guards only the published output fields, so the getters below can read them
        /// while a frame is being prepared under syncCodecObject.
        /// </summary>
        private object syncObject = new object();
        private object syncCodecObject = new object();

		#region define inFramePtr outFramePtr
		private IntPtr inFramePtr = IntPtr.Zero;
		/// <summary>
		/// Set by every PrepareFrame call that gets past the disposed check. In pass-through it is
		/// the input pointer itself, so it stays meaningful only as long as that input memory does.
		/// </summary>
		private IntPtr outFramePtr = IntPtr.Zero;
        public IntPtr OutFramePtr
        {
            get 
            {
                lock (syncObject)
                {
                    return outFramePtr;
                }
            }
        }

        /// <summary>
        /// Copies outFrameLength bytes into a new managed array under the same lock, so pointer and
        /// length always belong to the same frame. Returns null when there is no output.
        /// </summary>
        public byte[] OutFrameContent
        {
            get
            {
                lock (syncObject)
                {
                    if (outFrameLength == 0 || outFramePtr == IntPtr.Zero) return null;
                    byte[] buffer = new byte[outFrameLength];
                    System.Runtime.InteropServices.Marshal.Copy(outFramePtr, buffer, 0, buffer.Length);
                    return buffer;
                }
            }
        }

        private int outFrameLength = 0;
        public int OutFrameLength
		{
            get
            {
                lock (syncObject)
                {
                    return outFrameLength;
                }
            }
		}

        private bool outFrameKey = false;
        public bool OutFrameKey
		{
            get
            {
                lock (syncObject)
                {
                    return outFrameKey;
                }
            }
		}
        #endregion
        
		#endregion
		

		#region methods public

        /// <summary>
        /// Zero in pass-through mode, where no encoder exists.
        /// </summary>
        public int GopSize
        {
            get
            {
                if (encoder == null) return 0;
                return encoder.GopSize;
            }
        }

       
        /// <summary>
        /// Null in pass-through mode; otherwise whatever the current encoder reports.
        /// </summary>
        public byte[] EncoderExtraData
        {
            get
            {
                if (encoder == null) return null;
                return encoder.CodecExtraData; 
            }
        }

        /// <summary>
        /// When true, encode calls from all pipes share the static encodingLock, so only one
        /// encodes at a time. Each attempt waits at most one second; on timeout that attempt is
        /// used up without encoding.
        /// </summary>
        public bool IsEncodingBlockEnabled { get; set; }
        /// <summary>
        /// Starts signalled so the first waiter passes at once; PrepareFrame sets it again in a
        /// finally block after each encode call.
        /// </summary>
        private static AutoResetEvent encodingLock = new AutoResetEvent(true);


        private int coderRecreatingByErrorCounter = 0; // Protects against looping of errors

		/// <summary>
		/// Running timestamp in 90 kHz ticks, starting at 0. The first frame with data leaves it at
		/// 0; only later frames add the gap to the previous one.
		/// </summary>
		private long timestamp = 0;
        public long CurrentTimestamp
        {
            get { return timestamp; }
        }

        /// <summary>
        /// 90000 divided by the truncated fps, or 0 when no fps is known.
        /// </summary>
        public int ReferenceFrameDuration { get; private set; }
        /// <summary>
        /// When set, each timestamp step is rounded to a multiple of ReferenceFrameDuration, and
        /// gaps under about 4.5 frames count as one frame.
        /// </summary>
        public bool IsReducedToReferenceDurationEnabled { get; set; }

        /// <summary>
        /// MinValue marks that no frame has been timed yet, so the first frame sets the base time
        /// without moving the timestamp.
        /// </summary>
        private DateTime previousPrepareTime = DateTime.MinValue;
        private long previousTimestamp = long.MinValue;

        /// <summary>
        /// When true, frames not larger than StreamStatistic.MinimumVideoFrameSizeLimit skip the
        /// codecs and are passed through as they are, even if transcoding is set up.
        /// </summary>
        public bool TransmitEmptyFrames { get; set; }

        /// <summary>
        /// Creates the codecs only when transcoding is needed, otherwise leaves the pipe in
        /// pass-through. A failure in either codec disposes what was built and throws
        /// PrepareVideoPipeInitException.
        /// </summary>
        public PrepareVideoPipe57(PrepareVideoPipeParameters pipeParameters)
		{
            this.pipeParameters = pipeParameters;

            // The bitrate only forces transcoding when both bitrates are known; e.g. input 2000
            // and output 0 alone does not.
            if (pipeParameters.isForcedTranscode || pipeParameters.inStreamFormat != pipeParameters.outStreamFormat || pipeParameters.inResolution != pipeParameters.outResolution 
                || ((pipeParameters.inStreamInfo.VideoBitrate > 0 && pipeParameters.outStreamInfo.VideoBitrate > 0) && pipeParameters.inStreamInfo.VideoBitrate != pipeParameters.outStreamInfo.VideoBitrate))
			{
				try
				{
					if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoDecoderCreated, pipeParameters.PipeName, Environment.NewLine, pipeParameters.inStreamFormat, pipeParameters.inResolution.Representation);
                    // The decoder always yields YUV420P pictures, while the encoder below is
                    // created with YUV422P.
                    this.decoder = new VideoDecoder57(pipeParameters.inStreamFormat.ToFFmpeg57CodecID(), pipeParameters.inResolution.Width, pipeParameters.inResolution.Height, 
                        FFmpeg57.AVPixelFormat.AV_PIX_FMT_YUV420P, pipeParameters.inStreamInfo.VideoCodecExtraData);
					this.isResolutionResized = pipeParameters.inResolution != pipeParameters.outResolution;
					if (isResolutionResized) decoder.InitSwsScale(pipeParameters.outResolution.Width, pipeParameters.outResolution.Height);
				}
				catch (Exception e)
				{
					Dispose();
					throw new PrepareVideoPipeInitException(e);
				}

				try
				{
					if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoEncoderCreated, pipeParameters.PipeName, Environment.NewLine, pipeParameters.outStreamFormat, pipeParameters.outResolution.Representation, pipeParameters.outFramerate, pipeParameters.gopGroupSize);
					this.encoder = new VideoEncoder57(
						pipeParameters.outStreamFormat,
						pipeParameters.outResolution,
						pipeParameters.outFramerate,
						pipeParameters.gopGroupSize,
						pipeParameters.isCodecGlobalHeaderUsed,
                        (int)pipeParameters.outStreamInfo.VideoBitrate,
						CommonPixelFormat.YUV422P);
				}
				catch (Exception e)
				{
					Dispose();
					throw new PrepareVideoPipeInitException(e);
				}
			}

            // Output fps is preferred, with input fps as fallback. The value is truncated before
            // dividing, e.g. 29.97 gives 29 and 90000 / 29 = 3103 ticks. Below 1 fps
            // ReferenceFrameDuration stays 0.
            float buffFPS = pipeParameters.outStreamInfo.Fps;
            if (buffFPS == 0) buffFPS = pipeParameters.inStreamInfo.Fps;
            if ((int)buffFPS > 0) ReferenceFrameDuration = CLOCK_RATE_DEFAULT / (int)buffFPS;
		}

        /// <summary>
        /// Resets the codecs in place without rebuilding them. The unlocked check is a quick exit;
        /// the check inside the locks is the one that counts.
        /// </summary>
        public void Reset()
        {
            if ((bool)isDisposed) return;

            lock (syncCodecObject)
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                    if (decoder != null)
                    {
                        decoder.Reset();
                        // The decoder starts over, so the first key frame has to be seen again
                        // before missing pictures are logged.
                        isFirstKeyFrameProcessed = false;
                    }
                    if (encoder != null)
                    {
                        encoder.Reset();
                    }
                }
            }
        }

        public unsafe bool PrepareFrame(byte[] inFrame, int inFrameLength, bool inIskeyFrame,
								DateTime? frameTime = null, bool isRepeat = false, int encodeAttemptMaxNumber = 1)
        {
            // The array is copied into the pipe's own unmanaged buffer, which only grows. In
            // pass-through, OutFramePtr then points into that buffer, not into the array, which
            // is no longer pinned once this call returns.
            lock (syncCodecObject)
            {
                if ((bool)isDisposed) return false;
                // The buffer only grows, e.g. frames of 1000 then 800 bytes reuse the 1000-byte
                // block. Freeing IntPtr.Zero before the first allocation does nothing.
                if (inFrameLength > inFrameMaxLength)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(inFramePtr);
                    inFramePtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(inFrameLength);
                    inFrameMaxLength = inFrameLength;
                }
                // A zero-length frame is not copied. If no buffer was ever allocated the pointer
                // passed on is zero, and the core overload then publishes an empty output and
                // returns false.
                if (inFrameLength > 0) System.Runtime.InteropServices.Marshal.Copy(inFrame, 0, inFramePtr, inFrameLength);
                return PrepareFrame(inFramePtr, inFrameLength, inIskeyFrame, encodeAttemptMaxNumber, frameTime, isRepeat);
            }
        }

        public unsafe bool PrepareFrame(IntPtr inFramePtr, int inFrameLength, bool inIskeyFrame,
                                        int encodeAttemptMaxNumber = 1, DateTime? frameTime = null, bool isRepeat = false)
		{
            // Only casts the pointer; all work happens in the byte* overload.
            return PrepareFrame((byte*)inFramePtr, inFrameLength, inIskeyFrame, encodeAttemptMaxNumber, frameTime, isRepeat);
        }

        /// <summary>
        /// Core overload. Without a decoder, or for small frames when TransmitEmptyFrames is set,
        /// it passes the input through. Otherwise it decodes, then encodes with retries. The result
        /// is published, and the timestamp advances when data came out and isRepeat is false.
        /// Returns true only when output data is available.
        /// </summary>
        public unsafe bool PrepareFrame(byte* frameData, int frameDataLength, bool inIskeyFrame,
                                int encodeAttemptMaxNumber = 1, DateTime? frameTime = null, bool isRepeat = false)
		{
			// IMPORTANT приходится все закрыть в единый блок т.к. при подготовке фрейма, это зацепляет 
			// все ресурсы, в тч и декодер, дополнив даже, что могут закрыться ресурсы и в других методах (например кодера 
			// в методе ResetCoder), что может быть причиной access violattion исключения
            lock (syncCodecObject)
            {
                // These start empty, so any path that produces nothing publishes a zero pointer
                // and length below.
                bool isDataReturn = false;
                IntPtr buffPtr = IntPtr.Zero;
                int buffLength = 0;
                bool buffIsKeyFrame = false;

                // A null input pointer skips all processing: the empty result is still published
                // and false is returned.
                if ((IntPtr)frameData != IntPtr.Zero)
                {
                    lock (isDisposed)
                    {
                        if ((bool)isDisposed)
                        {
                            return false;
                        }

                        try
                        {
                            // Takes the transcoding path only when a decoder exists and the frame
                            // is either larger than the limit or TransmitEmptyFrames is off. E.g.
                            // with TransmitEmptyFrames on, a zero-length frame goes to
                            // pass-through and returns true.
                            if (decoder != null && (frameDataLength > StreamStatistic.MinimumVideoFrameSizeLimit || !TransmitEmptyFrames))
                            {
                                // Zero-length frames on the transcoding path clear the output and
                                // return false without moving the timestamp.
                                if (frameDataLength == 0)
                                {
                                    log.WarnFormat(Messages.Log_ZeroFrameLength, pipeParameters.PipeName);
                                    lock (syncObject)
                                    {
                                        outFramePtr = IntPtr.Zero;
                                        outFrameLength = 0;
                                        outFrameKey = false;
                                    }
                                    return false;                                                                        
                                }
                                else if (encoder != null)
                                {
                                    FFmpeg57.AVFrame* inFrame = decoder.DecodeToAVFrame(frameData, frameDataLength, inIskeyFrame);
                                    
                                    if ((IntPtr)inFrame == IntPtr.Zero & inIskeyFrame)
                                    {
                                        // decoder сохраняет header в INIT, то он не может быть найден после того как 
                                        // свойство Reset иконтекст декодера захламляется несоотв данными,
                                        // это лечиться дополнительным декодированием
                                        inFrame = decoder.DecodeToAVFrame(frameData, frameDataLength, inIskeyFrame);
                                    }

                                    if ((IntPtr)inFrame != IntPtr.Zero)
                                    {
                                        // Sticky flag: once a key frame has decoded, later non-key
                                        // frames do not clear it.
                                        this.isFirstKeyFrameProcessed = this.isFirstKeyFrameProcessed || inIskeyFrame;

                                        Exception eex = null;  // Encoding exception
                                        int attempt = 0;
                                        // Attempts count from 1, so the default of 1 gives a
                                        // single try. E.g. with 3: attempts 1 and 2 encode, and an
                                        // exception resets the encoder before the next try.
                                        // Attempt 3 first recreates the encoder, or stops at once
                                        // if it was already recreated since the last reset after
                                        // an error. A null result without an exception also moves
                                        // on to the next attempt.
                                        while (eex == null && ++attempt <= encodeAttemptMaxNumber)
                                        {
                                            if (attempt == encodeAttemptMaxNumber && encodeAttemptMaxNumber > 1)
                                            {
                                                if (coderRecreatingByErrorCounter > 0) break; // Bremse
                                                eex = RecreateCoderByError();
                                                if (eex != null) break;
                                            }

                                            // If the shared lock is not obtained within one
                                            // second, this attempt passes without encoding and the
                                            // loop moves on.
                                            if (!IsEncodingBlockEnabled || encodingLock.WaitOne(1000))
                                            {
                                                try
                                                {
                                                    buffPtr = encoder.EncodeAVFrame(inFrame, out buffLength, out buffIsKeyFrame);
                                                    if (buffPtr != IntPtr.Zero) break;
                                                }
                                                catch (ThreadAbortException)
                                                {
                                                    return false;// пропуск кадра
                                                }
                                                catch (Exception eexx)
                                                {
                                                    eex = ProcessExceptionByEncode(eexx, attempt, encodeAttemptMaxNumber);
                                                }
                                                finally
                                                {
                                                    if (IsEncodingBlockEnabled) encodingLock.Set();
                                                }
                                            }
                                        }                                            
                                        // Thrown inside the outer try, so the caller receives it
                                        // wrapped in PrepareVideoPipeException.
                                        if (eex != null) throw eex;

                                        if (buffPtr == IntPtr.Zero && log.IsDebugEnabled)
                                        {
                                            log.WarnFormat(Messages.Log_EncodedVideoFrameMissing, pipeParameters.PipeName);
                                        }
                                    }
                                    else if (log.IsDebugEnabled && isFirstKeyFrameProcessed)
                                    {
                                        log.WarnFormat(Messages.Log_DecodedVideoFrameMissing, pipeParameters.PipeName);
                                    }
                                    // The transcoding path returns true only when the encoder
                                    // produced a buffer.
                                    isDataReturn = buffPtr != IntPtr.Zero ;
                                }                                   
                            }
                            else
                            {
                                // если декодера не существует, это означает что свойства PrepareVideoPipe совпали и можно 
                                // присвоить актуальному свойству ресурс, уже ранее созданный
                                buffPtr = (IntPtr)frameData;
                                // Pass-through publishes the input pointer as the output, so the
                                // output lives only as long as the caller's input memory.
                                buffLength = frameDataLength;
                                buffIsKeyFrame = inIskeyFrame;
                                isDataReturn = true; 
                            }
                        }
                        catch (ThreadAbortException te)
                        {
                            throw te;
                        }
                        catch (Exception e) 
                        {
                            throw new PrepareVideoPipeException(e);
                        }
				    }                   
                }
			
			    // Published even when nothing was produced, so a stale frame from an earlier call
			    // is never read as the current output.
			    lock (syncObject)
			    {
				    // данные можно даже не очищать
				    // 1) определение frameLength будет == 0
				    // 2) расчет остатков массивами  расчитан по кол-ву элеменитов, потому если на входе будет 0, то расчета не будет
				    // поэтро только очистка outFramePtr определяет исключение
				    outFramePtr = buffPtr;
				    outFrameLength = buffLength;
                    outFrameKey = buffIsKeyFrame;
			    }

                // Repeated frames and calls without output do not move the timestamp or the base
                // time.
                if (isDataReturn && !isRepeat)
                {
                    DateTime buffFrameTime;
                    // A null or default time falls back to the current clock.
                    if (frameTime != default(DateTime) && frameTime != null) buffFrameTime = (DateTime)frameTime;
                    else buffFrameTime = DateTime.Now;

                    // IMPORTANT для корректной работы возможно необходима обработка чтобы timestamp 
                    // не разрывался при смене сервера в ProxyOfCamera
                    if (previousPrepareTime != DateTime.MinValue)
                    {
                        // Milliseconds times 90 gives ticks, e.g. a 40 ms gap gives 3600.
                        long timestampDiff = (long)((buffFrameTime - previousPrepareTime).TotalMilliseconds*90.0);
                        if (IsReducedToReferenceDurationEnabled && ReferenceFrameDuration > 0)
                        {
                            // E.g. ReferenceFrameDuration 3600: a gap of 14000 rounds to 4, which
                            // is below 5, so it becomes 1 and the step is 3600. A gap of 20000
                            // rounds to 6, so the step is 21600.
                            int mult = Math.Max((int)Math.Round(((double)timestampDiff / ReferenceFrameDuration), 0), 1);
                            if (mult < 5) mult = 1;

                            timestampDiff = ReferenceFrameDuration*mult;
                        }

                        // на случай если по обычному времени медленно, но по emюedded проходит достаточно
                        if (timestampDiff <= 0)
                        {
                            long buffTimestampDiff = timestampDiff;
                            if (ReferenceFrameDuration > 0) timestampDiff = ReferenceFrameDuration;
                            else timestampDiff = 1 * 90;
                            log.WarnFormat(Messages.Log_TimestampsIncreasingFailure, pipeParameters.PipeName,
                                buffFrameTime.ToString("HH:mm:ss.fff"), previousPrepareTime.ToString("HH:mm:ss.fff"), buffTimestampDiff, timestampDiff);
                        }
                        timestamp += timestampDiff;
                    }

                    previousPrepareTime = buffFrameTime;
                    previousTimestamp = timestamp;
                }
            

                return isDataReturn;
            }
		}


        /// <summary>
        /// Called for an encode exception. Before the last attempt it resets the encoder, clears
        /// the recreation counter and returns null so the loop retries; a failing reset is returned
        /// instead. On the last of several attempts it returns the original error if the encoder
        /// was already recreated, or else the result of recreating it. With a single attempt, or
        /// beyond the limit, it rethrows the original.
        /// </summary>
        private Exception ProcessExceptionByEncode(Exception exception, int attemptIndex, int attemptMaxNumber)
        {
            Exception resultEx = null;
           
            if (attemptIndex < attemptMaxNumber)
            {
                try
                {
                    if (log.IsDebugEnabled) log.ErrorFormat(Messages.Log_VideoEncoderResetByError,
                        exception.InnerException != null ? exception.InnerException.Message : exception.Message, pipeParameters.PipeName);
                    encoder.Reset();
                    this.coderRecreatingByErrorCounter = 0; // Bremse reset
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    resultEx = e;
                }
            }
            else if (attemptMaxNumber > 1 && attemptIndex == attemptMaxNumber)
            {
                resultEx = coderRecreatingByErrorCounter > 0 ? exception : RecreateCoderByError(exception);
            }
            else
            {
                throw exception;
            }
            return resultEx;
        }

        /// <summary>
        /// Rebuilds the encoder at most once until coderRecreatingByErrorCounter is cleared again
        /// by a successful reset after an error. Returns null on success and the caught exception
        /// otherwise. If disposing the old encoder fails, it returns at once and encoder stays
        /// null.
        /// </summary>
        private Exception RecreateCoderByError(Exception exception = null)
        {
            Exception resultEx = null;
            if (this.coderRecreatingByErrorCounter == 0)
            {
                this.coderRecreatingByErrorCounter++;
                if (log.IsDebugEnabled) log.ErrorFormat(Messages.Log_VideoEncoderRecreateByError,
                    exception == null ? "" : (exception.InnerException != null ? exception.InnerException.Message : exception.Message), pipeParameters.PipeName);
                try
                {
                    encoder.Dispose();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    resultEx = e;
                    return resultEx;
                }
                finally
                {
                    encoder = null;
                }

                try
                {
                    // Built from the current pipeParameters, so it matches the last applied
                    // settings.
                    this.encoder = new VideoEncoder57(
                        pipeParameters.outStreamFormat,
                        pipeParameters.outResolution,
                        pipeParameters.outFramerate,
                        pipeParameters.gopGroupSize,
                        pipeParameters.isCodecGlobalHeaderUsed,
                        (int)pipeParameters.outStreamInfo.VideoBitrate,
                        CommonPixelFormat.YUV422P);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    resultEx = e;
                }
            }
            return resultEx;
        }

		/// <summary>
		/// Applies new parameters while no frame is in flight. The decoder is rebuilt on an input
		/// codec or resolution change, an output resolution change, or when it is absent. The
		/// encoder is rebuilt on an output codec, resolution or GOP change, or when it is absent.
		/// When no transcoding is needed, both are dropped and the pipe switches to pass-through.
		/// </summary>
		public void ReInit(PrepareVideoPipeParameters newPipeParameters)
		{
			// Holding syncCodecObject makes ReInit wait for any frame in flight, and keeps
			// PrepareFrame from using a codec while it is being replaced.
			lock (syncCodecObject)
			{
				// декодирование и кодирование
                if (newPipeParameters.isForcedTranscode || newPipeParameters.inStreamFormat != newPipeParameters.outStreamFormat || newPipeParameters.inResolution != newPipeParameters.outResolution
                    || ((newPipeParameters.inStreamInfo.VideoBitrate > 0 && newPipeParameters.outStreamInfo.VideoBitrate > 0) && newPipeParameters.inStreamInfo.VideoBitrate != newPipeParameters.outStreamInfo.VideoBitrate))
				{
					// декодер проверяем со стороны входного формата
                    string changeParametersDescription = "";
                    // The description lists only what changed; a non-empty description is what
                    // triggers a rebuild below.
                    if (pipeParameters.inStreamFormat != newPipeParameters.inStreamFormat) changeParametersDescription = 
                        (string.IsNullOrEmpty(changeParametersDescription) ? "" : changeParametersDescription + ", ") +
                         string.Format("{0}: {1} -> {2}", Messages.Codec, pipeParameters.inStreamFormat, newPipeParameters.inStreamFormat);
                    if (pipeParameters.inResolution != newPipeParameters.inResolution) changeParametersDescription =
                        (string.IsNullOrEmpty(changeParametersDescription) ? "" : changeParametersDescription + ", ") +
                        string.Format("{0}: {1} -> {2}", Messages.Resolution, pipeParameters.inResolution.Representation, newPipeParameters.inResolution.Representation);

                    // The output resolution is included because the decoder does the scaling to
                    // that size.
                    if (!string.IsNullOrEmpty(changeParametersDescription) || decoder == null || pipeParameters.outResolution != newPipeParameters.outResolution)
                    {
                        try
                        {
                            if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoDecoderRecreated, pipeParameters.PipeName, changeParametersDescription);
                            if (decoder != null) { decoder.Dispose(); decoder = null; }
                            // The extra data is cloned, so later changes to the caller's array do
                            // not reach the decoder.
                            this.decoder = new VideoDecoder57(newPipeParameters.inStreamFormat.ToFFmpeg57CodecID(), newPipeParameters.inResolution.Width,
                                                              newPipeParameters.inResolution.Height, false);                                    
                            ((VideoDecoder57)this.decoder).CodecExtraData = newPipeParameters.inStreamInfo.VideoCodecExtraData != null ? (byte[])newPipeParameters.inStreamInfo.VideoCodecExtraData.Clone() : null;   
                            isFirstKeyFrameProcessed = false;                      
                            this.isResolutionResized = newPipeParameters.inResolution != newPipeParameters.outResolution;
                            if (isResolutionResized) decoder.InitSwsScale(newPipeParameters.outResolution.Width, newPipeParameters.outResolution.Height);
                        }
                        catch (Exception e)
                        {
                            // The pipe is not disposed here, and pipeParameters keeps the old
                            // values because the assignment at the end is not reached; the old
                            // decoder has already been disposed.
                            throw new PrepareVideoPipeInitException(e);
                        }
                    }
                    else if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoDecoderNotRecreated, pipeParameters.PipeName);
					// кодер проверяем со стороны выходного формата
                    changeParametersDescription = "";
                    if (pipeParameters.outStreamFormat != newPipeParameters.outStreamFormat) changeParametersDescription = 
                        (string.IsNullOrEmpty(changeParametersDescription) ? "" : changeParametersDescription + ", ") +
                        string.Format("{0}: {1} -> {2}", Messages.Codec, pipeParameters.outStreamFormat, newPipeParameters.outStreamFormat);
                    if (pipeParameters.outResolution != newPipeParameters.outResolution) changeParametersDescription =
                        (string.IsNullOrEmpty(changeParametersDescription) ? "" : changeParametersDescription + ", ") +
                        string.Format("{0}: {1} -> {2}", Messages.Resolution, pipeParameters.outResolution.Representation, newPipeParameters.outResolution);
                    if (pipeParameters.gopGroupSize != newPipeParameters.gopGroupSize) changeParametersDescription =
                        (string.IsNullOrEmpty(changeParametersDescription) ? "" : changeParametersDescription + ", ") +
                        string.Format("{0}: {1} -> {2}", Messages.GopGroupSize, pipeParameters.gopGroupSize, newPipeParameters.gopGroupSize);

                    if (!string.IsNullOrEmpty(changeParametersDescription) || encoder == null)
					{
						try
						{
                            if (log.IsDebugEnabled)
                            {
                                if (encoder == null) log.DebugFormat(Messages.Log_VideoEncoderCreated, newPipeParameters.PipeName, Environment.NewLine,
                                            newPipeParameters.outStreamFormat, newPipeParameters.outResolution.Representation, newPipeParameters.outFramerate, newPipeParameters.gopGroupSize);
                                else log.DebugFormat(Messages.Log_VideoEncoderRecreated, pipeParameters.PipeName, changeParametersDescription);
                            }
                            // The old encoder is disposed before the new one is created, so the
                            // two never exist at the same time.
                            if (encoder != null) encoder.Dispose();
                            this.encoder = new VideoEncoder57(
								newPipeParameters.outStreamFormat,
                                newPipeParameters.outResolution,
                                newPipeParameters.outFramerate,
								newPipeParameters.gopGroupSize,
								newPipeParameters.isCodecGlobalHeaderUsed,
                                (int)newPipeParameters.outStreamInfo.VideoBitrate,
								CommonPixelFormat.YUV422P);
						}
						catch (Exception e)
						{
							// Unlike a decoder failure, an encoder failure disposes the whole
							// pipe, so later PrepareFrame calls return false.
							Dispose();
							throw new PrepareVideoPipeInitException(e);
						}
					}
                    else if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoEncoderNotRecreated, pipeParameters.PipeName);
                }
                else if (decoder != null || encoder != null)
                {
                    if (log.IsDebugEnabled) log.DebugFormat(Messages.Log_VideoFormatsMatch, pipeParameters.PipeName, newPipeParameters.inStreamFormat, newPipeParameters.inResolution.Representation);

                    if (decoder != null)
                    {
                        try
                        {
                            decoder.Dispose();
                        }
                        finally
                        {
                            decoder = null;
                        }
                    }
                    if (encoder != null)
                    {
                        try
                        {
                            encoder.Dispose();
                        }
                        finally
                        {
                            encoder = null;
                        }
                    }
                }

                // Stored only after the codecs were updated, so the next ReInit compares against
                // the settings that were last applied.
                pipeParameters = newPipeParameters;
            }
		}
		#endregion	


        /// <summary>
        /// Marks the pipe disposed first, so PrepareFrame and Reset return early. It then takes
        /// syncCodecObject, so it waits for a frame in flight before freeing the codecs and the
        /// input buffer. Errors are published through ExceptionManager rather than thrown, and a
        /// second call returns at once.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            if ((bool)isDisposed) return;
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
                isDisposed = true;
            }

            lock (syncCodecObject)
            {
                if (decoder != null)
                {
                    try
                    {
                        decoder.Dispose();
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new PrepareVideoPipeDisposeException("decoder", e));
                    }
                    finally
                    {
                        decoder = null;
                    }
                }
                if (encoder != null)
                {
                    try
                    {
                        encoder.Dispose();
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(new PrepareVideoPipeDisposeException("encoder", e));
                    }
                    finally
                    {
                        encoder = null;
                    }
                }
                if (inFramePtr != IntPtr.Zero)
                {
                    try
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(inFramePtr);
                    }
                    catch (Exception e)
                    {
                        // An access violation from freeing the input buffer is published as
                        // FFmpegInternalException with the original message.
                        Exception exxx = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                        ExceptionManager.Publish(new PrepareVideoPipeDisposeException("inFramePtr", exxx));
                    }
                    finally
                    {
                        inFramePtr = IntPtr.Zero;
                    }
                }
            }
        }
    }
}
